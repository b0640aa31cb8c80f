//-------------------------------------
// レポート情報
//-------------------------------------

using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Parsing helpers for the report response. The static checks read flags and the irc list from the
/// Hashtable, and isInterruptScene fills _InterruptScenes with one entry per irc element.
/// </summary>
public class ReportData
{
    /// <summary>
    /// One forced-scene entry from the irc list. JsonConverter fills it from the short keys abn,
    /// pfn, et, pm and arg.
    /// </summary>
    [Serializable]
    public class InterruptScene
    {
        public InterruptScene()
        {
        }

        /// <summary>
        /// All five JSON-backed fields are copied, so the copy reports the same EndTime and Enable
        /// as src.
        /// </summary>
        public void Copy(InterruptScene src)
        {
            this.assetbundleName = src.assetbundleName;
            this.sceneName = src.sceneName;
            this.end_time = src.end_time;
            this.end_url = src.end_url;
            this.arg_json = src.arg_json;
        }

        [JsonFieldAttribute("abn", typeof(string))] private string assetbundleName = string.Empty;	// 参照するアセットバンドル名
        [JsonFieldAttribute("pfn", typeof(string))] private string sceneName = string.Empty;				// シーン名(Prefab名)
        [JsonFieldAttribute("et", typeof(string))] private string end_time = string.Empty;				// 終了時刻
        [JsonFieldAttribute("pm", typeof(string))] private string end_url = string.Empty;				// 終了時投げるURL
        [JsonFieldAttribute("arg", typeof(string))] private string arg_json = string.Empty;				// 引数用json

        public string AssetBundleName { get { return assetbundleName; } }
        public string SceneName { get { return sceneName; } }
        /// <summary>
        /// end_time must be exactly in the form yyyy-MM-dd HH:mm:ss under the invariant culture.
        /// Any other text, including the empty default, makes ParseExact throw a FormatException.
        /// </summary>
        public DateTime EndTime { get { return DateTime.ParseExact(end_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo); } }
        public bool Enable
        {
            get
            {
                // Compared against local DateTime.Now: the entry is enabled only while its end
                // time is strictly later than now, so an end time equal to now already counts as
                // disabled.
                DateTime now = DateTime.Now;
                if (EndTime.Ticks > now.Ticks)
                {
                    return true;
                }
                return false;
            }
        }
        public string EndRequestUrl { get { return end_url; } }
        public string ArgJson { get { return arg_json; } }
    }

    /// <summary>
    /// Null after an isInterruptScene call that found no irc entries.
    /// </summary>
    public InterruptScene[] _InterruptScenes = null;

    public ReportData()
    {
    }

    /// <summary>
    /// 実際に投げる配信情報があるかどうか
    /// </summary>
    public static bool contains(Hashtable jsonHash)
    {
        // True when either the login bonus flag is true or the irc list has at least one entry.
        // Missing keys count as nothing to deliver.
        bool is_data = false;

        if (jsonHash.ContainsKey("loginbounus_access"))
        {
            // ログインボーナス
            bool loginBunus = (bool)jsonHash["loginbounus_access"];
            if (loginBunus) { is_data = true; }
        }
        if (jsonHash.ContainsKey("irc"))
        {
            // 強制シーン
            ArrayList ircArray = jsonHash["irc"] as ArrayList;
            if (ircArray.Count > 0) { is_data = true; }
        }

        return is_data;
    }

    /// <summary>
    /// 実際に投げる配信情報があるかどうか
    /// </summary>
    public static bool background_contains(Hashtable jsonHash)
    {
        // Same check for background polling, but its_access takes the place of the irc list, and
        // an its_access value that is not a bool is ignored.
        bool is_data = false;

        // ログインボーナス
        if (jsonHash.ContainsKey("loginbounus_access"))
        {
            bool loginBunus = (bool)jsonHash["loginbounus_access"];
            if (loginBunus) { is_data = true; }
        }
        if (jsonHash.ContainsKey("its_access"))
        {
            // 終了時シーンのフラグ
            if (jsonHash["its_access"] is bool)
            {
                bool its_access = (bool)jsonHash["its_access"];
                if (its_access) { is_data = true; }
            }
        }

        return is_data;
    }

    /// <summary>
    /// 強制シーン取得
    /// </summary>
    public static bool isInterruptScene(ref ReportData _ReportData, Hashtable jsonHash)
    {
        // Reset first, so a response without entries leaves null rather than scenes from an
        // earlier call.
        _ReportData._InterruptScenes = null;
        if (jsonHash.ContainsKey("irc"))
        {
            // 強制シーン
            ArrayList ircArray = jsonHash["irc"] as ArrayList;
            if (ircArray.Count > 0)
            {
                // The array has one slot per irc element. Elements that are not Hashtables leave
                // their slot null, so readers must skip null slots.
                _ReportData._InterruptScenes = new InterruptScene[ircArray.Count];
                for (int i = 0; i < ircArray.Count; i++)
                {
                    Hashtable _ircArray = ircArray[i] as Hashtable;
                    if (_ircArray != null)
                    {
                        InterruptScene copy = new InterruptScene();
                        JsonConverter.FromJson<InterruptScene>(_ircArray, ref copy);
                        _ReportData._InterruptScenes[i] = copy;
                    }
                }
                // Returns true whenever irc has at least one element, even if every slot ended up
                // null.
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ログインボーナス
    /// </summary>
    public static bool isLoginbounus(Hashtable jsonHash)
    {
        // A missing key means no login bonus.
        if (jsonHash.ContainsKey("loginbounus_access"))
        {
            // ログインボーナス
            return (bool)jsonHash["loginbounus_access"];
        }
        return false;
    }

    /// <summary>
    /// 切断時のお知らせ
    /// </summary>
    public static bool isLatestNews(Hashtable jsonHash)
    {
        // A missing key means there is no news to show.
        if (jsonHash.ContainsKey("latestnews_access"))
        {
            return (bool)jsonHash["latestnews_access"];
        }
        return false;
    }
}
