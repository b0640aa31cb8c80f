/*
 * Provides the data and request types for several guild features, plus the screen that edits a
 * guild's settings. The data types cover member invitation search and history, invitation send and
 * cancel, per-attribute guild bonuses, and anyone-guild lookups; most fill themselves from nested
 * server JSON and then chain to their parent's converter. GuildBounusParam parses bonus entries
 * and writes their values onto the party members and totals in _Member.MemberData. GuildResetting
 * is a MonoBehaviour that uses a state mode to confirm edits in a dialog before sending anything.
 * On confirm it sends the edited name, activity index and comment in an encoded request, then
 * updates player data from the response or shows an error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ralnezo;
using static Ralnezo.CmnAccount;
using Mirebex.Lib.AppFramework;
using Mirebex.Lib.AppDevKit;

/// <summary>
/// ユーザデータクラス。
/// UserAccountDataから継承。
/// このクラスを他のUserAccountData親クラスから継承に適しています。
/// </summary>
public class GuildMemberUserData : UserAccountData
{
	/// <summary>
	/// Both fields are read by JsonConverter from the same table as the UserAccountData fields.
	/// </summary>
	[JsonField("lastlogindate", typeof(string))]
	protected string lastlogindate = string.Empty;
	[JsonField("leader_image", typeof(string))]
	protected string leader_image = string.Empty;

	public GuildMemberUserData(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberUserData(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberUserData(GuildMemberUserData src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildMemberUserData src)
	{
		lastlogindate = src.lastlogindate;
		leader_image = src.leader_image;
		base.Copy(src);
	}

	public string LastLoginDate
	{
		get
		{
			// A missing or empty login date is shown as a fixed "unknown" text instead of a blank.
			if(string.IsNullOrEmpty(lastlogindate))
			{
				return "最終ログイン時間：不明";
			}
			return lastlogindate;
		}
	}
	
	public string LeaderImage{get{return leader_image;}}

	/// <summary>
	/// Fills this class's JsonField values first, then passes the same object, as a UserAccountData
	/// reference, to the parent converter so that the inherited fields come from the same table.
	/// </summary>
	public static void ConvertFromJson(ref GuildMemberUserData battle_data, Hashtable rjson)
	{		
	    JsonConverter.FromJson<GuildMemberUserData>(rjson, ref battle_data);
		UserAccountData userdata = battle_data as UserAccountData;
		UserAccountData.ConvertFromJson(ref userdata,rjson);
	}
}

/// <summary>
/// 連合メンバー勧誘検索（リスト）パケットベース
/// </summary>
public class GuildMemberInvitationSearchPacket : SessionData
{
	[JsonField("search_count", typeof(int))]
	int search_count;
	
	public GuildMemberInvitationSearchPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationSearchPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationSearchPacket(GuildMemberInvitationSearchPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildMemberInvitationSearchPacket src)
	{
		search_count = src.search_count;
	}

	/// <summary>
	/// Stores the number of results to request; it is the only field this packet adds.
	/// </summary>
	public void SetCount(int num)
	{
		search_count = num;
	}
}

/// <summary>
/// 連合メンバー勧誘検索（リスト）パケットベース
/// </summary>
public class GuildMemberInvitationDataList
{
	[JsonField("now_invitaion_num", typeof(int))]
	protected int now_invitaion_num;
	List<GuildMemberUserData> inv_data = new List<GuildMemberUserData>();

	public GuildMemberInvitationDataList()
	{
	}

	public int NowInvitaionNum{get{return now_invitaion_num;}}
	public int Num{get{return inv_data.Count;}}

	public GuildMemberUserData GetData(int i)
	{
		return inv_data[i];
	}

	/// <summary>
	/// If "guild_member_invitation_data" is absent, data is left untouched. The count is read from
	/// the nested table. The list is cleared and rebuilt only when "invtaion_data" exists;
	/// otherwise the previous entries are kept.
	/// </summary>
	public static void ConvertFromJson(ref GuildMemberInvitationDataList data, Hashtable rjson)
	{
		if(rjson.ContainsKey("guild_member_invitation_data"))
		{
			Hashtable member_data = rjson["guild_member_invitation_data"] as Hashtable;
			JsonConverter.FromJson<GuildMemberInvitationDataList>(member_data, ref data);

			if(member_data.ContainsKey("invtaion_data"))
			{
				data.inv_data.Clear();
				ArrayList guildmember = member_data["invtaion_data"] as ArrayList;

				foreach(Hashtable guildmemberitem in guildmember)
				{
					// Each entry gets a fresh SessionKey because it is only a parsed record, not a
					// request.
					GuildMemberUserData data_tmp = new GuildMemberUserData(new SessionKey());
					GuildMemberUserData.ConvertFromJson(ref data_tmp, guildmemberitem);	
					data.inv_data.Add(data_tmp);
				}
			}
		}
	}
}

/// <summary>
/// 連合メンバー勧誘送信パケット
/// </summary>
public class GuildMemberInvitationCommitPacket : SessionData
{
	/// <summary>
	/// This array has no JsonField attribute, so ToJson adds it to the request by hand.
	/// </summary>
	string[] search_ids;
	[JsonField("message", typeof(string))]
	string message = string.Empty;
	
	public GuildMemberInvitationCommitPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationCommitPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationCommitPacket(GuildMemberInvitationCommitPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildMemberInvitationCommitPacket src)
	{
		// Cloning keeps a copy from sharing the source's array. A null array stays null.
		if(src.search_ids != null)
		{
			search_ids = src.search_ids.Clone() as string[];
		}
		else
		{
			search_ids = src.search_ids;
		}
	}

	/// <summary>
	/// Collects the PublicId of each selected user in array order; passing 3 users gives a
	/// 3-element id array. The message is stored alongside.
	/// </summary>
	public void SetCount(GuildMemberUserData[] data, string _message)
	{
		message = _message;
		search_ids = new string[data.Length];
		int count = 0;
		foreach(GuildMemberUserData iter in data)
		{
			search_ids[count] = iter.PublicId;
			count++;
		}
	}

	/// <summary>
	/// Serializes the JsonField members, adds the master version, then appends the ids under
	/// "invitation_public_ids" before X_OR encoding. SetCount must have run first, because building
	/// an ArrayList from a null array throws ArgumentNullException.
	/// </summary>
	public static string ToJson(ref GuildMemberInvitationCommitPacket pack)
	{	
		Hashtable rjson = new Hashtable();
		JsonConverter.ToJsonFiled(pack, ref rjson);
		rjson = SessionData.SetMasterVersion(rjson);
		
		ArrayList id_list = new ArrayList(pack.search_ids);
		rjson.Add("invitation_public_ids", id_list);
		string json = NetworkSecurity.JsonEncode(rjson, Ralnezo.Security.Mode.X_OR);
		return json;
	}
}

/// <summary>
/// 連合メンバー勧誘取り消しパケット
/// </summary>
public class GuildMemberInvitationCancelPacket : SessionData
{
	[JsonField("cancel_id", typeof(string))]
	string cancel_id = string.Empty;
	
	public GuildMemberInvitationCancelPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationCancelPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvitationCancelPacket(GuildMemberInvitationCancelPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildMemberInvitationCancelPacket src)
	{
		cancel_id = src.cancel_id;
	}

	/// <summary>
	/// The given public id becomes the cancel_id sent to the server.
	/// </summary>
	public void SetCount(string public_id)
	{
		cancel_id = public_id;
	}
}



/// <summary>
/// ユーザデータクラス。
/// UserAccountDataから継承。
/// このクラスを他のUserAccountData親クラスから継承に適しています。
/// </summary>
public class GuildMemberInvateHistoryUserData : GuildMemberUserData
{
	[JsonField("invitedate", typeof(string))]
	protected string invitedate = string.Empty;

	public GuildMemberInvateHistoryUserData(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvateHistoryUserData(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public GuildMemberInvateHistoryUserData(GuildMemberInvateHistoryUserData src):base(src)
	{
		Copy(src);
	}

	public new void Copy(GuildMemberInvateHistoryUserData src)
	{
		invitedate = src.invitedate;
		base.Copy(src);
	}

	public string InvitedDate
	{
		get
		{
			// With no invite date, a placeholder "-- hours ago, invited" text is shown instead.
			if(string.IsNullOrEmpty(invitedate))
			{
				return "--時間前に\n勧誘しました。";
			}
			return invitedate;
		}
	}
	
	/// <summary>
	/// Converts in three layers on the same object: this class's invitedate, then
	/// GuildMemberUserData's fields, whose converter in turn fills the UserAccountData fields.
	/// </summary>
	public static void ConvertFromJson(ref GuildMemberInvateHistoryUserData user_data, Hashtable rjson)
	{		
	    JsonConverter.FromJson(rjson, ref user_data);
		GuildMemberUserData userdata = user_data as GuildMemberUserData;
		GuildMemberUserData.ConvertFromJson(ref userdata,rjson);
	}
}

/// <summary>
/// 連合メンバー勧誘履歴リスト
/// </summary>
public class GuildMemberInvateHistoryUserDataList
{
	[JsonField("now_invitaion_num", typeof(int))]
	protected int now_invitaion_num;
	List<GuildMemberInvateHistoryUserData> inv_data = new List<GuildMemberInvateHistoryUserData>();

	public GuildMemberInvateHistoryUserDataList()
	{
	}

	public int NowInvitaionNum{get{return now_invitaion_num;}}
	public int Num{get{return inv_data.Count;}}

	public GuildMemberInvateHistoryUserData GetData(int i)
	{
		return inv_data[i];
	}

	/// <summary>
	/// Follows the same pattern as the invitation list, under
	/// "guild_member_invitation_history_data". The entries are only replaced when "invtaion_data"
	/// is present.
	/// </summary>
	public static void ConvertFromJson(ref GuildMemberInvateHistoryUserDataList data, Hashtable rjson)
	{
		if(rjson.ContainsKey("guild_member_invitation_history_data"))
		{
			Hashtable member_data = rjson["guild_member_invitation_history_data"] as Hashtable;
			JsonConverter.FromJson<GuildMemberInvateHistoryUserDataList>(member_data, ref data);

			if(member_data.ContainsKey("invtaion_data"))
			{
				data.inv_data.Clear();
				ArrayList guildmember = member_data["invtaion_data"] as ArrayList;

				foreach(Hashtable guildmemberitem in guildmember)
				{
					GuildMemberInvateHistoryUserData data_tmp = new GuildMemberInvateHistoryUserData(new SessionKey());
					GuildMemberInvateHistoryUserData.ConvertFromJson(ref data_tmp, guildmemberitem);	
					data.inv_data.Add(data_tmp);
				}
			}
		}
	}
}


/// <summary>
/// 連合のメンバーのボーナスのクラス
/// </summary>
public class GuildBounusParam
{
	/// <summary>
	/// The JSON gives doubles, which are stored as floats. Each total starts at 1.0, and that value
	/// remains when a field is absent or after a clear.
	/// </summary>
	[JsonField("total_main_offence", typeof(double))]
	protected float total_main_offence = 1.0f;
	[JsonField("total_main_defence", typeof(double))]
	protected float total_main_defence = 1.0f;
	[JsonField("total_main_life", typeof(double))]
	protected float total_main_life = 1.0f;
	[JsonField("total_sub_offence", typeof(double))]
	protected float total_sub_offence = 1.0f;
	[JsonField("total_sub_defence", typeof(double))]
	protected float total_sub_defence = 1.0f;
	[JsonField("total_sub_life", typeof(double))]
	protected float total_sub_life = 1.0f;

	protected List<GuildBounusData> main_datalist = new List<GuildBounusData>();
	protected List<GuildBounusData> sub_datalist = new List<GuildBounusData>();

	/// <summary>
	/// Applies every main bonus entry to every main member and every sub entry to every sub member,
	/// then copies the six totals onto member_data. A null member_data changes nothing. Later
	/// entries of the same kind overwrite earlier values on a matching card, because getBounusData
	/// assigns rather than combines.
	/// </summary>
	public void UpdateBounus(ref _Member.MemberData member_data)
	{
		if (member_data != null)
		{
			int main_member_length = member_data.mMainMember.Length;
			int sub_member_length = member_data.mSubMember.Length;
	
			foreach(GuildBounusData bonus_iter in main_datalist)
			{
				for(int member_count = 0; member_count < main_member_length; member_count++)
				{
					bonus_iter.getBounusData(ref member_data.mMainMember[member_count]);
				}
			}

			foreach(GuildBounusData bonus_iter in sub_datalist)
			{
				for(int member_count = 0; member_count < sub_member_length; member_count++)
				{
					bonus_iter.getBounusData(ref member_data.mSubMember[member_count]);
				}
			}

			member_data._atkTotalMainGuildbounus = total_main_offence;
			member_data._defTotalMainGuildbounus = total_main_defence;
			member_data._hitTotalMainPointGuildbounus = total_main_life;
			member_data._atkTotalSubGuildbounus = total_sub_offence;
			member_data._defTotalSubGuildbounus = total_sub_defence;
			member_data._hitTotalSubPointGuildbounus = total_sub_life;
		}
    }

	/// <summary>
	/// With "guild_bounus", it builds a new parameter object and its entry lists from the server
	/// data and applies them. With "guild_bounus_clear", it applies a fresh object with no entries,
	/// so only the totals are reset to 1.0 and the per-member values are not touched. With neither
	/// key, both references stay unchanged.
	/// </summary>
	public static void ConvertFromJson(ref GuildBounusParam _GuildBounusParam, ref _Member.MemberData member_data, Hashtable rjson)
	{
		if(rjson.ContainsKey("guild_bounus"))
		{
			Hashtable RootData = rjson["guild_bounus"] as Hashtable;
			_GuildBounusParam = new GuildBounusParam();
			JsonConverter.FromJson<GuildBounusParam>(RootData, ref _GuildBounusParam);

			// "main_data" and "sub_data" are each optional; when one is missing, its list stays
			// empty.
			if(RootData.Contains("main_data"))
			{
				ArrayList guilddata = RootData["main_data"] as ArrayList;
				foreach(Hashtable guilddataitem in guilddata)
				{
					GuildBounusData	data = new GuildBounusData();
					JsonConverter.FromJson<GuildBounusData>(guilddataitem, ref data);	
					_GuildBounusParam.main_datalist.Add(data);
				}
			}

			if(RootData.Contains("sub_data"))
			{
				ArrayList guilddata = RootData["sub_data"] as ArrayList;
				foreach(Hashtable guilddataitem in guilddata)
				{
					GuildBounusData	data = new GuildBounusData();
					JsonConverter.FromJson<GuildBounusData>(guilddataitem, ref data);	
					_GuildBounusParam.sub_datalist.Add(data);
				}
			}

			_GuildBounusParam.UpdateBounus(ref member_data);
		}
		else if(rjson.ContainsKey("guild_bounus_clear"))
		{
			_GuildBounusParam = new GuildBounusParam();
			_GuildBounusParam.UpdateBounus(ref member_data);
		}
	}

	public class GuildBounusData
	{
		[JsonField("attribute", typeof(int))]
		protected _Card.CardParam.ATTR mAttr;
		[JsonField("bounus_kind", typeof(int))]
		protected BounusKind bounus_kind;
		[JsonField("bounus_value", typeof(double))]
		protected float bounus_value = 1.0f;

		/// <summary>
		/// Skips cards that are not enabled, then writes the bonus value to the field chosen by
		/// bounus_kind, but only when the card's attribute flags include this entry's attribute.
		/// INVALID changes nothing.
		/// </summary>
		public void getBounusData(ref _Member.MemberParam member_param)
		{
			if(member_param._CardData.EnableCard == false || member_param._CardData.EnableUserCard == false)
			{
				return;
			}
			
			//対象属性のカード
			if(Util.EnumBit.FlagCheck<_Card.CardParam.ATTR>(member_param._CardData.mAttr , mAttr))
            {
				switch(bounus_kind)
				{
				case BounusKind.LIFE:
					member_param._hitPointGuildbounus = bounus_value;
					break;
				case BounusKind.DEFENCE:
					member_param._defGuildbounus = bounus_value;
					break;
				case BounusKind.OFFENCE:
					member_param._atkGuildbounus = bounus_value;
					break;
				}
            }
		}

		public enum BounusKind
		{
			INVALID,
			LIFE,
			OFFENCE,
			DEFENCE
		}
	}
}

/// <summary>
/// 誰でも連合リクエストパケットベース
/// </summary>
public class AnyoneGuildPacket : SessionData
{
	[JsonField("team_id", typeof(string))]
	protected string team_id = string.Empty;
	
	public AnyoneGuildPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildPacket(AnyoneGuildPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(AnyoneGuildPacket src)
	{
		team_id = src.team_id;
	}
	
	public void SetGuildId(string _guild_id)
	{
		team_id = _guild_id;
	}
}

/// <summary>
/// 誰でも連合ユーザデーターパケットクラス。
/// UserAccountDataから継承。
/// </summary>
[Serializable]
public class AnyoneGuildData : UserAccountData
{
	/// <summary>
	/// Read as an int from JSON and stored as a RespectState, so the numbers follow the enum order
	/// below.
	/// </summary>
	[JsonField("respect_status", typeof(int))]
	protected RespectState respect_status;
	[JsonField("leader_image", typeof(string))]
	protected string leader_image = string.Empty;

	public AnyoneGuildData(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildData(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildData(AnyoneGuildData src):base(src)
	{
		Copy(src);
	}

	public new void Copy(AnyoneGuildData src)
	{
		leader_image = src.leader_image;
		respect_status = src.respect_status;
		base.Copy(src);
	}

	public string LeaderImage{get{return leader_image;}}
	public RespectState RespectStatus{get{return respect_status;}}

	/// <summary>
	/// Reads only from "anyone_guild" → "user_data". If either level is missing, _data is left as
	/// it was. Otherwise it fills this class's fields and then the UserAccountData fields from that
	/// inner table.
	/// </summary>
	public static void ConvertFromJson(ref AnyoneGuildData _data, Hashtable rjson)
	{		
		if(rjson.Contains("anyone_guild"))
		{
			Hashtable any_data = rjson["anyone_guild"] as Hashtable;
			if(any_data.Contains("user_data"))
			{
				Hashtable rootdata = any_data["user_data"] as Hashtable;
				
			    JsonConverter.FromJson<AnyoneGuildData>(rootdata, ref _data);
				UserAccountData userdata = _data as UserAccountData;
				UserAccountData.ConvertFromJson(ref userdata,rootdata);
			}
		}
	}

	/// <summary>
	/// Maps a server error id to a respect state; for example, "28" becomes
	/// RESPECT_MAX_GUILD_LIMIT. A non-numeric string, or any id other than 18 or 28–31, falls back
	/// to NOT_EXIST_GUILD. ENABLE_RESPECT is never returned here.
	/// </summary>
	public static RespectState ErrorIDToStatus(string err)
	{
		int errid = 0;
		if(int.TryParse(err, out errid) == true)
		{
			switch(errid)
			{
			case 18://存在しない連合レグナスＩＤです
				return RespectState.NOT_EXIST_GUILD;
			case 28://同一連合からの一日の尊敬回数の上限数を超過
				return RespectState.RESPECT_MAX_GUILD_LIMIT;
			case 29://全連合からの一日の尊敬回数の上限数を超過
				return RespectState.RESPECT_MAX_MINE_LIMNIT;
			case 30://尊敬したい人と自分の連合のリーダーが同じ
				return RespectState.SAME_GUILD_AND_HEAD;
			case 31://一戦でも尊敬対象にしたことがある
				return RespectState.ALREADY_RESPECT;
			}
		}
		return RespectState.NOT_EXIST_GUILD;
	}

	public enum RespectState
	{
		ENABLE_RESPECT,
		ALREADY_RESPECT,
		RESPECT_MAX_MINE_LIMNIT,
		RESPECT_MAX_GUILD_LIMIT,
		SAME_GUILD_AND_HEAD,
		NOT_EXIST_GUILD
	}
}

/// <summary>
/// 誰でも連合リクエストパケットベース
/// </summary>
public class AnyoneGuildCampaPacket : AnyoneGuildPacket
{
	[JsonField("campa_gp", typeof(int))]
	int campa_gp;

	public AnyoneGuildCampaPacket(SessionKey _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildCampaPacket(SessionData _sessionKey):base(_sessionKey)
	{
	}

	public AnyoneGuildCampaPacket(AnyoneGuildCampaPacket src):base(src)
	{
		Copy(src);
	}

	public new void Copy(AnyoneGuildCampaPacket src)
	{
		campa_gp = src.campa_gp;
		base.Copy(src);
	}
	
	/// <summary>
	/// Only sets the GP value. The guild id still comes from SetGuildId on the base class.
	/// </summary>
	public void SetCampa(int gp)
	{
		campa_gp = gp;
	}
}


/// <summary>
/// setting scene
/// GuildResetting
/// </summary>
public class GuildResetting : MonoBehaviour
{
	/// <summary>
	/// The *_Init methods below are named to pair with these states. mMode.Set switches states, and
	/// mMode.Proc runs once per frame from Update.
	/// </summary>
	enum STATE
	{
		STATE_INVALID,
		
		STATE_DIALOG,
		STATE_DIALOG_WARN,
		STATE_DIALOG_ACTIVE_PULL_DOWN,
		STATE_SEND,
		STATE_SEND_END,
		STATE_NETWORK_ERROR,
	}
	
	public UILabel nameLabel = null;
	public UILabel commnetLabel = null;
	public UILabel activeLabel = null;
	public UIImageButton decideButton = null;
	/// <summary>
	/// An index into GuildActiveStateStatic.ActiveStatusString that is sent as the packet's
	/// ActiveState.
	/// </summary>
	public int selectActiveIndex;
	public UILabel nameLengthLabel = null;
	public UILabel commentLengthLabel = null;

	public UIInput nameInput = null;
	public UIInput commentInput = null;

	Util.Mode<GuildResetting, STATE> mMode;



	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		mMode = new Util.Mode<GuildResetting, STATE>(this);
		decideButton.isEnabled = false;
		nameLabel.text = GameContext.instance.mPlayerData.GuildName;
		activeLabel.text = GameContext.instance.mPlayerData.GuildActiveStateStr;
		// The stored activity text is looked up in the fixed string list. If it is not found,
		// IndexOf returns -1 and selectActiveIndex keeps its existing value.
		int activeIndex = Array.IndexOf(GuildActiveStateStatic.ActiveStatusString, GameContext.instance.mPlayerData.GuildActiveStateStr);
		if(activeIndex >= 0)
		{
			selectActiveIndex = activeIndex;
		}
		commnetLabel.text = GameContext.instance.mPlayerData.GuildComment;
	}
	
	/// <summary>
	/// Besides stepping the mode, each frame refreshes both length counters and re-checks whether
	/// the decide button may be enabled.
	/// </summary>
	void Update()
	{
		mMode.Proc();
		NameInputChange();
		CommentInputChange();
		GuildNameEnter();
	}

	void STATE_INVALID_Init()
	{
		GuildNameEnter();
	}

	/// <summary>
	/// In the confirm dialog, button 0 and the close button cancel, button 1 sends, and
	/// OnOpeningDialog fills the name, activity and comment into the dialog text.
	/// </summary>
	void STATE_DIALOG_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(DialogClose_Click);
		CommonDialog.GetInstance().SetButton1_CallBack(DialogSend_Click);
		CommonDialog.GetInstance().SetCloseButton_CallBack(DialogClose_Click);
		CommonDialog.GetInstance().SetOpeningCallBack(OnOpeningDialog);
		CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.GUILD_RESETTING_CONFIRM);
	}

	/// <summary>
	/// The empty-name warning still lets the user send with button 0; only closing the dialog
	/// cancels.
	/// </summary>
	void STATE_DIALOG_WARN_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(DialogSend_Click);
		CommonDialog.GetInstance().SetCloseButton_CallBack(DialogClose_Click);
		CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.NO_NAME_CONFIRM);
	}

	void STATE_SEND_END_Init()
	{
		// Closing the completion dialog returns the screen to its idle state.
		CommonDialog.GetInstance().SetButton0_CallBack
		(()=> 
			{
				mMode.Set(STATE.STATE_INVALID);
				return -1;
				}
		);
		CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.GUILD_RESETTING_COMPLETE);
	}

	/// <summary>
	/// Builds the request from the current label texts and selectActiveIndex, X_OR encodes it and
	/// appends it to the "guildResetting/" path. It then registers the response handler, starts the
	/// request and enters STATE_SEND. The handler later moves the state to SEND_END on success or
	/// NETWORK_ERROR on a failed transfer.
	/// </summary>
	int DialogSend_Click()
	{
		Hashtable rjson = new Hashtable();
		ServerModule module = null;

		GuildCreatePacket pack = new GuildCreatePacket(GameContext.instance.mSession);
		pack.Name = nameLabel.text;
		pack.ActiveState = selectActiveIndex;
		pack.Comment = commnetLabel.text;
				
		JsonConverter.ToJsonFiled(pack, ref rjson);
		rjson = SessionData.SetMasterVersion(rjson);		
		string json = NetworkSecurity.JsonEncode(rjson, Ralnezo.Security.Mode.X_OR);
		module = new ServerModule("guildResetting/" + json);
		module.SetCallBackOnLoadEnd
		(
			(IServerModule m) =>
			{
				ServerModule serverModule = m as ServerModule;
				if(serverModule != null)
				{
					// A transport exception or an unsuccessful module result shows the
					// communication error dialog. Button 0 retries and button 1 reboots the game.
					if(serverModule.Request.exception != null || !ServerModule.isSuccess(serverModule))
					{
						//リトライボタンの呼び出しをダイアログのフレームが出た時に行う
						CommonDialog.GetInstance().SetButton0_CallBack
						(
							()=>
							{
								// The retry is deferred until the dialog has moved on. It re-sends
								// the same module, so the request encoded at click time is resent.
								CommonDialog.GetInstance().SetNextCallBack
								(
									()=>
									{
										MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
									}
								);
								return -1;
							}
						);
						
						CommonDialog.GetInstance().SetButton1_CallBack
						(
							()=>
							{
								CommonDialog.GetInstance().SetNextCallBack
								(
									()=>
									{
										GameContext.instance.sceneControllerScript.rebootGame();
									}
								);
								return -1;
							}
						);
						
						CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.COMMUNICATION_ERROR_EVENT);
						
						mMode.Set(STATE.STATE_NETWORK_ERROR);
					}
					else
					{
						string text_en = serverModule.Request.response.Text;
						AppDebug.Log(text_en);
						// The response is decoded with the same X_OR mode that was used to encode
						// the request.
						string text = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR,text_en);
						AppDebug.Log(text);
						var jsonData = Dorbetor.NewJSON.JsonDecode(text) as Hashtable;
						bool is_err = false;
						// Only "err" values 1, 2, 3 and 6 are handled here, each with its own
						// dialog. In those cases player data is not updated and the state is not
						// advanced.
						if(jsonData.ContainsKey("err"))
						{
							string err_type = jsonData["err"] as	string;
							if(err_type.Equals("1"))
							{
								is_err = true;
								CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.PARAMETER);
							}
							else if(err_type.Equals("2"))
							{
								is_err = true;
								CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.PROPRIETY);
							}
							else if(err_type.Equals("3"))
							{
								is_err = true;
								CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.UNKNOWN_WORD);
							}
							else if(err_type.Equals("6"))
							{
								is_err = true;
								CommonDialog.GetInstance().Show(CommonDialog.DIALOG_ID.GUILD_NAME_ERROR);
							}
						}
						if(!is_err)
						{
							// Player data is refreshed from the response before the completion
							// dialog opens.
							GameContext.instance.UpdatePlayerDataFromJson(jsonData);
							mMode.Set(STATE.STATE_SEND_END);
						}
					}
				}
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
		mMode.Set(STATE.STATE_SEND);
		
		return -1;
	}

	int DialogClose_Click()
	{
		mMode.Set(STATE.STATE_INVALID);
		return -1;
	}

	public void GuildNameEnter()
	{
		// Keeps the decide button enabled only while the name has at least one non-space
		// character.
		decideButton.isEnabled = ValidateName();
	}
	
	public void GuildCommentEnter()
	{
	}
	
	/// <summary>
	/// Opens the activity pull-down and enters its state. Picking an item stores both its index and
	/// its text, closes the pull-down and returns to the idle state.
	/// </summary>
	public void GuildActiveClick()
	{
		PullDownDialog.GetInstance().SetOpeningCallBack(PullDownOpening);
		
		PullDownDialog.GetInstance().SetSelectItemFunction
		(
			(PullDownPanelController pullDownPanelController) =>
			{
				selectActiveIndex = pullDownPanelController.GetIndex();
				activeLabel.text = pullDownPanelController.GetText();

				//情報閉じる
				PullDownDialog.GetInstance().Close();
				
				mMode.Set(STATE.STATE_INVALID);
				return 0;
			}
		);
		PullDownDialog.GetInstance().Show();
		mMode.Set(STATE.STATE_DIALOG_ACTIVE_PULL_DOWN);
	}
	
	public void GuildResettingButtonClick()
	{
		// An empty name routes to the warning dialog instead of the confirm dialog.
		if(!ValidateName())
		{
			mMode.Set(STATE.STATE_DIALOG_WARN);
		}
		else
		{
			mMode.Set(STATE.STATE_DIALOG);
		}
	}

	bool ValidateName()
	{
		string temp = nameLabel.text;
		temp = temp.Replace(" ", string.Empty);
		temp = temp.Replace("　", string.Empty);
		//名前はDBの文字数とAPI側の文字数チェックがあるために長さチェック１文字で大丈夫
		if(temp.Length <= 0)
		{
			return false;
		}
		return true;
	}
	
	public void NameInputChange()
	{
		// Shows the current length against the limit; for example, 5 characters with a limit of 20
		// gives "5/20".
		nameLengthLabel.text = nameInput.value.Length.ToString() + "/" + nameInput.characterLimit.ToString();
	}
	
	public void CommentInputChange()
	{
		commentLengthLabel.text = commentInput.value.Length.ToString() + "/" + commentInput.characterLimit.ToString();
	}

	void	OnOpeningDialog( ref string title, ref string comment, ref string button0, ref string button1, ref string button2 )
	{
		// Inserts the name, activity text and comment into the {0}, {1} and {2} placeholders of
		// the dialog text.
		comment = string.Format( comment,	nameLabel.text, activeLabel.text, commnetLabel.text );
	}
	static void	PullDownOpening( ref string title, ref string[] panelList, ref int selectedIndex )
	{
		title = "連合活動方針";
		// The pull-down uses the same string list that Start searches, so a selected index lines
		// up with those strings. It passes -1 as the selected index rather than the current
		// selectActiveIndex.
		panelList = GuildActiveStateStatic.ActiveStatusString;
		selectedIndex = -1;
	}
}
