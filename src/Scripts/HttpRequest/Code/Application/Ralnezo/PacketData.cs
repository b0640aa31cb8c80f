/*
 * Packet classes for JSON server traffic, filled through the JsonField attributes on their fields.
 * PacketBaseData adds error and version fields. SessionData adds the session id plus helpers for
 * master versions and time parsing. Each subclass adds its own fields and a copy constructor that
 * chains to the base copy, then calls its own Copy. Through a copy, only the session id and the
 * fields listed in each Copy travel; the error and version fields keep their defaults.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PacketBaseData
{
	public enum RESET_ERROR_ID
	{
		ERROR_SYSTEM_BASE = 10000,
	}

	[JsonField("err", typeof(String))]
	protected string err = null;
	/// <summary>
	/// Maps a null error to an empty string, so callers can compare it without a null check.
	/// </summary>
	public string Error { get { return (String.IsNullOrEmpty(err)) ? String.Empty : err; } }
	public int ErrorId
	{
		get
		{
			int v = 0;
			if (String.IsNullOrEmpty(err)) return v;
			// TryParse leaves v at 0 on failure, so a non-numeric error such as "abc" logs a
			// warning and yields 0, the same as no error.
			if (!int.TryParse(err, out v)){ AppDebug.LogWarning("parse error:"+Error); }
			return v;
		}
	}

	[JsonField("gv")]
    protected string app_version = String.Empty;
    [JsonField("revision")]
    protected string app_revision = String.Empty;
    public virtual string Version { get { return app_version; } }
    public virtual string Revision { get { return app_revision; } }

	public bool isResetError
	{
		get
		{
			int err_id = ErrorId;
			// The literal matches ERROR_SYSTEM_BASE. For example, err "10003" parses to 10003 and
			// counts as a reset error, while "500" or an unparsable value does not.
			if( err_id >= 10000 )
				return true;
			return false;
		}
	}

}

public class SessionData : PacketBaseData
{
	[JsonField("sid", typeof(String))]
    protected string sid;
    public string sId { get { return sid; } }

    public SessionData(Ralnezo.CmnAccount.SessionKey _sessionKey) { sid = _sessionKey.sid; }
    public SessionData(SessionData _sessionKey) { sid = _sessionKey.sid; }

    /// <summary>
    /// For each of the three stored PlayerPrefs versions, adds a "_check" entry holding the stored
    /// int as a string. An entry the caller already put in the table is never overwritten. The same
    /// table is changed in place and returned.
    /// </summary>
    public static System.Collections.Hashtable SetMasterVersion(System.Collections.Hashtable session_data)
    {
		if( UnityEngine.PlayerPrefs.HasKey("card_master_version") && session_data.ContainsKey("card_master_version_check") == false )
			session_data.Add("card_master_version_check", UnityEngine.PlayerPrefs.GetInt("card_master_version").ToString() );

		if( UnityEngine.PlayerPrefs.HasKey("quest_master_version") && session_data.ContainsKey("quest_master_version_check") == false )
			session_data.Add("quest_master_version_check", UnityEngine.PlayerPrefs.GetInt("quest_master_version").ToString() );

		if( UnityEngine.PlayerPrefs.HasKey("master1_version") && session_data.ContainsKey("master1_version_check") == false )
			session_data.Add("master1_version_check", UnityEngine.PlayerPrefs.GetInt("master1_version").ToString() );

		return session_data;
    }

    public System.DateTime ConvertTimeFromString(string _Time)
    {
        return ConvertTimeFrom(_Time);
    }

    public static System.DateTime ConvertTimeFrom(string _Time)
    {
        // Null, empty, the all-zero timestamp and unparsable text all map to DateTime(0), which is
        // DateTime.MinValue, so callers can test for that one value.
        if (String.IsNullOrEmpty(_Time))
            return new System.DateTime(0);
        if (_Time.Equals("0000-00-00 00:00:00"))
            return new System.DateTime(0);
        System.DateTime date;

        // TryParse without a culture argument uses the current culture's date format.
        if (!System.DateTime.TryParse(_Time, out date))
        {
            AppDebug.LogError(_Time);
            return new System.DateTime(0);
        }

        return date;
    }

}

[System.Serializable]
public class WebSessionData : SessionData
{
    [JsonField("w_ratio", typeof(double))]
    protected float w_ratio = 1.0f;
    [JsonField("screen_width", typeof(int))]
    protected int screen_width = 640;

    public WebSessionData(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
    public WebSessionData(SessionData _sessionKey) : base(_sessionKey) { }
    public WebSessionData(WebSessionData src) : base(src) { Copy(src); }

    /// <summary>
    /// Copies only this level's fields; the session id comes from the base constructor.
    /// </summary>
    public void Copy(WebSessionData src)
    {
        w_ratio = src.w_ratio;
        screen_width = src.screen_width;
    }
    public float WidthRatio { get { return w_ratio; } set { w_ratio = value; } }
    public int ScreenWidth { get { return screen_width; } set { screen_width = value; } }
}

public class ServerPacketBase : SessionData
{
    [JsonField("serverTimeSpan", typeof(int))]
    protected int mServer_timeSpan;
    /// <summary>
    /// Widens the stored int to long.
    /// </summary>
    public long ServerTimeSpan { get { return mServer_timeSpan; } }

    [JsonField("serverTime", typeof(String))]
    protected string mServer_time = String.Empty;
    public string ServerTimeStr { get { return mServer_time; } }
    public DateTime ServerTime { get { return ConvertTimeFromString(mServer_time); } }

    //スタミナの回復時間
    [JsonField("stamina_recovery_time", typeof(int))]
    protected int stamina_recovery_time = int.MaxValue;
    public int StaminaRecoveryTime { get { return stamina_recovery_time; } }


    public ServerPacketBase(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
    public ServerPacketBase(SessionData _sessionKey) : base(_sessionKey) { }
    public ServerPacketBase(ServerPacketBase src) : base(src) { Copy(src); }

    public void Copy(ServerPacketBase src)
    {
        mServer_timeSpan = src.mServer_timeSpan;
        mServer_time = src.mServer_time;
        stamina_recovery_time = src.stamina_recovery_time;
    }
}

public class SystemInitData : ServerPacketBase
{
    [JsonField("curl")]
    private string contentsUrl = String.Empty;
    public string ContentsUrl { get { return contentsUrl; } }
    [JsonField("abv", typeof(int))]
    private int assetbundle_version = 1;
    public int AssetBundleVersion { get { return assetbundle_version; } }
    [JsonField("abcv", typeof(int))]
    private int assetbundle_clear_version = 1;
    public int AssetBundleClearVersion { get { return assetbundle_clear_version; } }
    [JsonField("pabc", typeof(int))]
    private int assetbundle_clear_force = 0;
    public int AssetBundleClearForce { get { return assetbundle_clear_force; } }
    [JsonField("aurl")]
    private string assetBundleUrl = String.Empty;
    public string AssetBundleUrl { get { return assetBundleUrl; } }

    [JsonField("update_minutes_1", typeof(int))]
    private int update_minutes_1 = 0;
    public int UpdateMinutesSpan1 { get { return update_minutes_1; } }

    [JsonField("maintenance_now", typeof(bool))]
    private bool maintenance_now = false;

    public bool IsMaintenance { get { return maintenance_now; } set { maintenance_now = value; } }

    List<string> mDisablePanelList = null;
    bool gameversion_update = false;
    public bool UpdateGameVersion
	{
		get
		{
			// An empty version from the server never asks for an update. A version that differs
			// from the client's game version always asks for one, whatever the setter stored. Only
			// when the two versions match does the stored flag decide.
			if(string.IsNullOrEmpty(app_version)) { return false; }
			if(!app_version.Equals(Ralnezo.ServerConnector.GetGameVersion())) { return true; }
			return gameversion_update;
		}
		set{ gameversion_update = value; }
	}

    /// <summary>
    /// Joins the server version and revision with a colon, for example "1.2" and "45" give
    /// "1.2:45".
    /// </summary>
    public string VersionText { get { return  Version + ":" + Revision; } }

    public SystemInitData (Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
    public SystemInitData(SessionData _sessionKey) : base(_sessionKey) { }
    public SystemInitData(SystemInitData src) : base(src) { Copy(src); }

    public void Copy(SystemInitData src)
    {
        // Calls the ServerPacketBase copy so the server time and stamina fields come across too.
        base.Copy(src);
        contentsUrl = src.contentsUrl;
        assetbundle_version = src.assetbundle_version;
        assetbundle_clear_version = src.assetbundle_clear_version;
        assetBundleUrl = src.assetBundleUrl;
        update_minutes_1 = src.update_minutes_1;
        maintenance_now = src.maintenance_now;
        gameversion_update = src.gameversion_update;
        // The panel list is shared by reference, not duplicated.
        mDisablePanelList = src.mDisablePanelList;
        assetbundle_clear_force = src.assetbundle_clear_force;
    }

	public bool InvisiblePanel(PanelState._Stat stat)
    {
        if (mDisablePanelList != null)
        {
            // Matches by the enum member's name, so the server's panel_flags strings must spell
            // state names exactly.
            string stat_name = stat.ToString();
            return mDisablePanelList.Contains(stat_name);
        }
        return false;
    }

    public static void ConvertFromJson(ref SystemInitData data, System.Collections.Hashtable rjsonHash)
    {
        // Fills the scalar fields first; the panel list is not covered by a JsonField and is built
        // by hand below.
        JsonConverter.FromJson<SystemInitData>(rjsonHash, ref data);

        //無効になっているパネルの情報
        if (rjsonHash.ContainsKey("panel_flags"))
        {
            // When the key is present, the old list is dropped even if the new value is empty or
            // not an ArrayList. When the key is absent, the previous list is kept.
            data.mDisablePanelList = null;
            ArrayList arrays = rjsonHash["panel_flags"] as ArrayList;
            if (arrays != null && arrays.Count > 0)
            {
                data.mDisablePanelList = new List<string>();
                // The foreach casts each element to string, so a non-string entry throws
                // InvalidCastException.
                foreach (string judge in arrays)
                {
                    data.mDisablePanelList.Add(judge);
                }
            }
        }
    }
}

public class CreateNameData : SessionData
{
    [JsonField("name")]
    protected string name = String.Empty;

    [JsonField("local_region_id", typeof(int))]
    protected int local_region_id = 0;

    [JsonField("local_region_name", typeof(String))]
    protected string local_region_name = String.Empty;

    public string Name { get { return name; } set { name = value; } }
    public int LocalRegionId { get { return local_region_id; } set { local_region_id = value; } }
    /// <summary>
    /// Read-only here, so only the JSON fill or Copy sets it.
    /// </summary>
    public string LocalRegionName { get { return local_region_name; } }

    public CreateNameData(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
    public CreateNameData(SessionData _sessionKey) : base(_sessionKey) { }
    public CreateNameData(CreateNameData src) : base(src) { Copy(src); }

    public void Copy(CreateNameData src)
    {
        name = src.name;
        local_region_id = src.local_region_id;
        local_region_name = src.local_region_name;
    }

}
