//-------------------------------------
// レポート情報
//-------------------------------------

using UnityEngine;
using System.Collections;
using System;

public class BackGroundReport
{
    [Serializable]
    public class MenuBadgeNum 
    {
        [JsonFieldAttribute("guild_bbs", typeof(int))]		private	int guild_bbs	= new int();
        [JsonFieldAttribute("album_bonus", typeof(int))]	private	int album_bonus	= new int();

        public int GuildBbsCount { get { return guild_bbs; } }
        public int AlbumBonus { get { return album_bonus; } }
    }

	[JsonFieldAttribute("ticker", typeof(string))] private string ticker = string.Empty;

    /// <summary>
    /// ティッカー
    /// </summary>
    public static void Ticker(ref string ticker_string,Hashtable jsonHash)
    {
        // Cleared first, so a response without a ticker key yields an empty string rather than the
        // caller's earlier text.
        ticker_string = string.Empty;

        if (jsonHash.Contains("ticker"))
        {
            // The value's ToString result is stored as it is.
            ticker_string = jsonHash["ticker"].ToString();
        }
    }

    /// <summary>
    /// メニューのバッジ数
    /// </summary>
    public static bool isMenuBadgeNum(ref MenuBadgeNum _data, Hashtable jsonHash)
    {
        bool flag = false;
        // The result only reports whether menu_badge_num was present; the mypage_data step below
        // runs in either case.
        if (jsonHash.ContainsKey("menu_badge_num"))
        {
            Hashtable work = jsonHash["menu_badge_num"] as Hashtable;
            JsonConverter.FromJson<MenuBadgeNum>(work, ref _data);

            flag = true;
        }

        convertMyPagedataFromReportdata(jsonHash);

        return flag;
    }

    public static void convertMyPagedataFromReportdata(Hashtable rjson)
    {
        if (rjson.Contains("mypage_data"))
        {
            // mypage_data alone is wrapped in a new Hashtable, encoded with
            // NetworkSecurity.JsonEncode in X_OR mode, and stored in
            // GameContext.instance.mypageData. An empty encoding leaves the previous value in
            // place.
            Hashtable work = new Hashtable();
            work["mypage_data"] = rjson["mypage_data"];

            Debug.Log("updatemypage");
            string s = NetworkSecurity.JsonEncode(work, Ralnezo.Security.Mode.X_OR);
            if(!string.IsNullOrEmpty(s) && s.Length > 0){ GameContext.instance.mypageData = s;}
        }
    }
}
