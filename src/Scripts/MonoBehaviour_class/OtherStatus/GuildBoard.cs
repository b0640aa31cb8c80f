/*
 * Models a guild board list read from server JSON, plus the request packets that post a message to
 * the board or delete one from it. GuildBoardDataList takes a total count and the entries under
 * "guild_board_data". Its TotalNum feeds GuildBoardCommitPacket.SetData, which adds the user's
 * public and team ids and the message text. GuildBoardDeletePacket.SetData takes a single board
 * entry's message id and an explicit total instead. Both packets share the count and id fields of
 * GuildBoardCommitBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ralnezo;
using static Ralnezo.CmnAccount;
using Mirebex.Lib.AppFramework;
using Mirebex.Lib.AppDevKit;

//!-----------------------------------------------
//! 賑わいボード(漓〇画面)のデータ
//!-----------------------------------------------

/// <summary>
/// 賑わいボードリストパケットベース
/// </summary>
public class GuildBoardDataList : GuildBoardPacket
{
	/// <summary>
	/// The server-side message total, which can be larger than the number of entries loaded into
	/// board_data.
	/// </summary>
	[JsonField("total_message_num", typeof(int))]
	protected int total_message_num;
	List<GuildBoardData> board_data = new List<GuildBoardData>();

	public GuildBoardDataList(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardDataList(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardDataList(GuildBoardDataList src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildBoardDataList src)
	{
		total_message_num = src.total_message_num;
		
		base.Copy(src);
	}

	public int TotalNum{get{return total_message_num;}}
	public int Num{get{return board_data.Count;}}

	/// <summary>
	/// Returns true only when current_index is past the loaded count. With 10 entries loaded, index
	/// 11 gives true, while indexes 10 and below give false.
	/// </summary>
	public bool IsNextReqest(int current_index)
	{
		if(board_data.Count < current_index)
		{
			return true;
		}
		return false;
	}

	public GuildBoardData GetData(int i)
	{
		return board_data[i];
	}

	/// <summary>
	/// Fills boardData in place: the scalar JsonField values come first, then one GuildBoardData
	/// per table in "guild_board_data". If that key is missing or is not an ArrayList, the list
	/// ends up empty.
	/// </summary>
	public static void ConvertFromJson(ref GuildBoardDataList boardData, Hashtable rjson)
	{
		// The list is cleared first so that converting a new page into the same object replaces
		// the old entries instead of appending to them.
		boardData.board_data.Clear();

		JsonConverter.FromJson<GuildBoardDataList>(rjson, ref boardData);

		if(rjson.ContainsKey("guild_board_data"))
		{
			ArrayList guildboard = rjson["guild_board_data"] as ArrayList;

			if(guildboard!=null)
			{
				foreach(Hashtable guildboarditem in guildboard)
				{
					GuildBoardData data = new GuildBoardData();
					JsonConverter.FromJson<GuildBoardData>(guildboarditem, ref data);	
					boardData.board_data.Add(data);
				}
			}
		}
	}	
}

/// <summary>
/// 賑わいボードのコミットベースパケット
/// </summary>
public class GuildBoardCommitBase : SessionData
{
	/// <summary>
	/// The string ids default to "0" and the count to 0 until SetData is called.
	/// </summary>
	[JsonField("total_num_count", typeof(int))]
	protected int total_num_count = 0;
	[JsonField("public_id", typeof(string))]
	protected string public_id = "0";
	[JsonField("guild_id", typeof(string))]
	protected string guild_id = "0";

	public GuildBoardCommitBase(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardCommitBase(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardCommitBase(GuildBoardCommitBase src):base(src)
	{
		Copy(src);
	}

	public void Copy(GuildBoardCommitBase src)
	{
		total_num_count = src.total_num_count;
		public_id = src.public_id;
		guild_id = src.guild_id;
	}	
}

/// <summary>
/// 賑わいボードにデータを送るためのパケット
/// </summary>
public class GuildBoardCommitPacket : GuildBoardCommitBase
{
	[JsonField("message", typeof(string))]
	protected string message = string.Empty;

	public GuildBoardCommitPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardCommitPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardCommitPacket(GuildBoardCommitPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildBoardCommitPacket src)
	{
		message = src.message;
		base.Copy(src);
	}

	/// <summary>
	/// Copies the list's server total, the user's PublicId and TeamId, and the text into the fields
	/// that get serialized for the post request.
	/// </summary>
	public void SetData(GuildBoardDataList result_data, UserAccountData user_data, string _message)
	{
		total_num_count = result_data.TotalNum;
		public_id = user_data.PublicId;
		guild_id = user_data.TeamId;
		message = _message;
	}
}

/// <summary>
/// 賑わいボードから要素を削除するパケット
/// </summary>
public class GuildBoardDeletePacket : GuildBoardCommitBase
{
	[JsonField("bbs_message_id", typeof(string))]
	protected string bbs_message_id = "0";

	public GuildBoardDeletePacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardDeletePacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildBoardDeletePacket(GuildBoardDeletePacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildBoardDeletePacket src)
	{
		bbs_message_id = src.bbs_message_id;
		base.Copy(src);
	}

	/// <summary>
	/// Unlike the commit packet, the total is passed in by the caller. The message id comes from
	/// the one entry being deleted.
	/// </summary>
	public void SetData(GuildBoardData result_data, UserAccountData user_data, int total_num)
	{
		total_num_count = total_num;
		public_id = user_data.PublicId;
		guild_id = user_data.TeamId;
		bbs_message_id = result_data.BbsMessageId;
	}
}
