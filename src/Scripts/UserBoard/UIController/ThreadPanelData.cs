/*
 * Holds one thread row from the thread list reply; each field's JsonField attribute names the key
 * it is read from, and SetData fills the passed instance from a hashtable keyed by those names
 * through JsonConverter.
 */
using UnityEngine;
using System.Collections;
using Ralnezo;
using UserBoard;

namespace UserBoard
{
	public class ThreadPanelData {
		
		[JsonField("thread_id", typeof(int))]
		public int mThreadID;
		
		[JsonField("title", typeof(string))]
		public string mTitle;
		
		[JsonField("description", typeof(string))]
		public string mDescription;
		
		[JsonField("mes_num", typeof(string))]
		public int mMessageNum;
		
		[JsonField("last_date", typeof(string))]
		public string mLastDate;
		
		[JsonField("owner_id", typeof(string))]
		public string mOwnerPublicID;
		
		[JsonField("owner_name", typeof(string))]
		public string mOwnerName;
		
		[JsonField("owner_image", typeof(string))]
		public string mOwnerImage;
		
		[JsonField("owner_guild", typeof(string))]
		public string mOwnerGuild;
		
		public static void SetData( Hashtable jsonHash, ref ThreadPanelData threadData )
		{
			JsonConverter.FromJson<ThreadPanelData>(jsonHash, ref threadData);
		}
	}
}
