/*
 * Describes one board message parsed from a JSON hashtable. Each JsonField attribute names a JSON
 * key and a type, and SetData hands the whole table to JsonConverter.FromJson to fill the
 * referenced instance.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// メッセージパネルのデータ構造
/// </summary>
namespace UserBoard
{
public class MessagePanelData
{
	/// ==========================
	///		ユーザーボードメッセージ用
	/// ==========================
	[JsonField("message_id", typeof(int))]
	public string mMessageID;
	
	[JsonField("seq", typeof(int))]
	public int mSeq;
	
	[JsonField("message", typeof(string))]
	public string mMessage;
	
	[JsonField("post_date", typeof(string))]
	public string mPostDate;
	
	/// <summary>
	/// An empty public_id is how MessagePanelComponent tells a system message apart.
	/// </summary>
	[JsonField("public_id", typeof(string))]
	public string mPublicID;
	
	[JsonField("user_name", typeof(string))]
	public string mUserName;
	
	[JsonField("user_image", typeof(string))]
	public string mUserImage;
	
	[JsonField("guild_name", typeof(string))]
	public string mGuildName;
	
	[JsonField("deletable", typeof(string))]
	public bool mDeletable;

	/// <summary>
	///  JSONデータをセットする
	/// </summary>
	public static void SetData(System.Collections.Hashtable jsonHash, ref MessagePanelData threadData)
	{
		JsonConverter.FromJson(jsonHash, ref threadData);
	}
}
} // namespace UserBoard
