//-------------------------------------
// レポートGET時に、送信する情報
//-------------------------------------

using UnityEngine;
using System;
using Ralnezo;

/// <summary>
/// Request payload for fetching the report. Beyond the session fields from SessionData it adds only
/// update_type, and its static helpers use a PlayerPrefs timestamp to decide whether a new update
/// check is due.
/// </summary>
public class ReportSendData : SessionData
{
    public ReportSendData(Ralnezo.CmnAccount.SessionKey _sessionKey)
         : base(_sessionKey)
    {
    }
    public ReportSendData(SessionData _sessionKey)
         : base(_sessionKey)
    {
    }

    public ReportSendData(ReportSendData src)
         : base(src)
    {
        // Only update_type is copied here; the session fields come from the base copy constructor.
        Copy(src);
    }

    public void Copy(ReportSendData src)
    {
        update_type = src.update_type;
    }

    public enum UpdateType
    {
        invalid = 0,
        update_minutes_1 = 1,	// 設定された時刻の最短時間間隔で取りに行く
        update_minutes_2,
        update_minutes_3
    }

    [JsonFieldAttribute("update_type", typeof(int))]  private UpdateType update_type = new UpdateType();


    /// <summary>
    /// アップデートチェック
    /// プレファレンスに、小指定時刻を保存しておき、その値からチェックを行う
    /// </summary>
    private static bool check_update_time(DateTime now, int UpdateMinutesSpan, string key)
    {
        string stored_update_time = PlayerPrefs.GetString(key);
        // The stored string is a tick count written either by isUpdateCheck or by
        // LoginUpdateStamp.
        Int64 stored_update_time_tick = Int64.Parse(stored_update_time);
        // The stored tick value is already the due time, because LoginUpdateStamp adds the span
        // when it writes the stamp, so it is compared directly with the current time.
        if (now.Ticks > stored_update_time_tick)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// アップデートチェック
    /// プレファレンスに、小指定時刻を保存しておき、その値からチェックを行う
    /// </summary>
    private static bool isUpdateCheck(DateTime now,int UpdateMinutesSpan,string key, UpdateType result_type)
    {
        // 初期起動時
        if (PlayerPrefs.HasKey(key) == false)
        {
            // On first run the key is created with the current time and the check is reported as
            // due, so the very first call returns true.
            PlayerPrefs.SetString(key, now.Ticks.ToString());
            return true;
        }

        return check_update_time(now,UpdateMinutesSpan,key);
    }

    /// <summary>
    /// アップデート監視
    /// </summary>
    public static bool IsUpdateCheck(SystemInitData data)
    {
        DateTime now = TORMEREXTimeUtil.getLocalNow();

        // Only the first span and the update_minits_1 key are checked; the key string must match
        // the one LoginUpdateStamp writes.
        if (isUpdateCheck(now, data.UpdateMinutesSpan1, "update_minits_1", UpdateType.update_minutes_1)) { return true; }
        return false;
    }

    /// <summary>
    /// アップデート検知情報の更新
    /// </summary>
    public static void LoginUpdateStamp()
    {
        DateTime now = TORMEREXTimeUtil.getLocalNow();

        // The stamp holds the next due time. With a span of 5 minutes stamped at 12:00,
        // update_minits_1 holds the ticks of 12:05, and IsUpdateCheck returns true only once the
        // local time is past that.
        now = now.AddMinutes(GameContext.instance.mSystemData.UpdateMinutesSpan1);
        PlayerPrefs.SetString("update_minits_1", now.Ticks.ToString());
    }
}
