/*
 * Plain record for one bookmarked user, built from a decoded JSON hashtable. Each JsonField
 * attribute maps a response key and its type to a field, and SetData passes the mapping to
 * JsonConverter.FromJson.
 */
namespace BookmarkUser
{
	using UnityEngine;
	using System.Collections;
	public class BookmarkedUserData
	{
		[JsonField ("public_id", typeof(string))]
		public string mPublicID;
		[JsonField ("user_name", typeof(string))]
		public string mUserName;
		[JsonField ("user_image", typeof(string))]
		public string mUserImage;
		[JsonField ("lv", typeof(int))]
		public int mLv;
		[JsonField ("guild_name", typeof(string))]
		public string mGuildName;
		[JsonField ("last_login", typeof(string))]
		public string mLastLogin;

		public static void SetData (Hashtable jsonHash, ref BookmarkedUserData bookmarkedUserData)
		{
			JsonConverter.FromJson<BookmarkedUserData> (jsonHash, ref bookmarkedUserData);
		}
	}
}
