/*
 * Session request data for one quest, extending SessionData with the quest master id, which is
 * serialized under quest_mst_id and stays -1 until SetQuestData reads it from a PlayerStat.
 */
using System;
using UnityEngine;

public class QuestHelperRequest : SessionData
{

	/// <summary>
	/// クエストのマスターID
	/// </summary>
	[JsonField( "quest_mst_id", typeof( Int32 ) )]
	private int quest_mst_id = -1;

	public QuestHelperRequest( Ralnezo.CmnAccount.SessionKey _sessionKey ) : base( _sessionKey ) { }

	public QuestHelperRequest( SessionData _sessionKey ) : base( _sessionKey ) { }

	/// <summary>
	/// The base part is copied by the base constructor, then Copy adds the quest id.
	/// </summary>
	public QuestHelperRequest( QuestHelperRequest src ) : base( src ) { Copy( src ); }

	public void Copy( QuestHelperRequest src )
	{
		this.quest_mst_id = src.quest_mst_id;
	}

	/// <summary>
	/// ゲーム中データの設定
	/// </summary>
	/// <param name="data"></param>
	public void SetQuestData( PlayerStat data )
	{
		this.quest_mst_id = data.mStageID.QuestMstID;
	}

}
