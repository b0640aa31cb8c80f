/*
 * Defines the request packet for the guild bulletin board and the record for one board message
 * read from a reply. GuildBoardPacket extends SessionData and marks its fields with JsonField so
 * the JSON converter can send them. setData fills the packet from the player's account and a
 * paging position, and getData reads the paging values back. GuildBoardData holds one message as
 * strings and exposes read-only getters, two of which convert the raw value: the post time is
 * formatted for display and the delete flag becomes a bool.
 */
using Ralnezo;
using static Ralnezo.CmnAccount;
using UnityEngine;


/// <summary>
/// ギルド掲示板用通信パケット.
/// </summary>
public class GuildBoardPacket : SessionData
{
    /// <summary>
    /// Serialized as an int through the JsonField attribute, so the server sees -1 for PREV, 0 for
    /// INVALID and 1 for NEXT.
    /// </summary>
    public enum UPDATE_STATUS
    {
        PREV = -1,
        INVALID = 0,
        NEXT = 1
    };

    [JsonField("update_status", typeof(int))]
    protected UPDATE_STATUS update_status;
    [JsonField("offset", typeof(int))]
    protected int offset = 0;                                                                                //!< オフセット.

    [JsonField("guild_id", typeof(string))]
    protected string guild_id = "0";                                                                    //!< ギルドのユニークID.


    public GuildBoardPacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public GuildBoardPacket(SessionData _sessionKey) : base(_sessionKey) { }
    /// <summary>
    /// base(src) copies the session part, then Copy adds the three board fields.
    /// </summary>
    public GuildBoardPacket(GuildBoardPacket src)
        : base(src)
    {
        this.Copy(src);
    }
    /// <summary>
    /// Copies field by field; the strings share references, which is harmless because strings are
    /// immutable.
    /// </summary>
    public void Copy(GuildBoardPacket src)
    {
        this.update_status = src.update_status;
        this.offset = src.offset;
        this.guild_id = src.guild_id;
    }
    /// <summary>
    /// The guild is identified by the account's TeamId, not by a separate guild id property.
    /// </summary>
    public void setData(UserAccountData data, int _offset, UPDATE_STATUS _update_status)
    {
        update_status = _update_status;
        offset = _offset;
        guild_id = data.TeamId;
    }
    /// <summary>
    /// Returns values through ref parameters; guild_id is not handed back.
    /// </summary>
    public void getData(ref int _offset, ref UPDATE_STATUS _update_status)
    {
        _offset = offset;
        _update_status = update_status;
    }
};
/// <summary>
/// ギルド掲示板用データ.
/// </summary>
public class GuildBoardData
{
    /// <summary>
    /// Raw server flag; any nonzero value makes EnableDelete true.
    /// </summary>
    [JsonField("enable_delete", typeof(int))]
    protected int enable_delete = 0;

    [JsonField("message_id", typeof(string))]
    protected string bbs_message_id = "0";                                                   //!< メッセージのユニークID.

    [JsonField("public_id", typeof(string))]
    protected string public_id = "0";                                                                   //!< ユーザーを識別.

    [JsonField("name", typeof(string))]
    protected string name = string.Empty;                                                              //!< ユーザー名.

    [JsonField("message", typeof(string))]
    protected string message = string.Empty;                                                       //!< メッセージ本体.

    [JsonField("post_time", typeof(string))]
    protected string post_time = string.Empty;                                                 //!< 掲示板に投稿された時間.

    [JsonField("image", typeof(string))]
    protected string image = string.Empty;                                                        //!< ユーザー画像.

    public GuildBoardData()
    { }
    /// <summary>
    /// メッセージのユニークID.
    /// </summary>
    public string BbsMessageId
    {
        get { return bbs_message_id; }
    }
    /// <summary>
    /// ユーザーを識別.
    /// </summary>
    public string PublicId
    {
        get { return public_id; }
    }
    /// <summary>
    /// ユーザー名.
    /// </summary>
    public string Name
    {
        get { return name; }
    }
    /// <summary>
    /// メッセージ本体.
    /// </summary>
    public string Message
    {
        get { return message; }
    }
    /// <summary>
    /// 掲示板に投稿された時間.
    /// </summary>
    public string PostTime
    {
        get
        {
            // A null or empty time gives the dash placeholder, so ConvertTimeFrom is never called
            // on an empty string.
            if (string.IsNullOrEmpty(this.post_time))
            {
                return "----/--/-- --:--";
            }
            else
            {
                // The server string is parsed by SessionData.ConvertTimeFrom, then printed as
                // four-digit year, two-digit month and day, and 24-hour hours and minutes.
                System.DateTime dt = SessionData.ConvertTimeFrom(this.post_time);
                return dt.ToString("yyyy/MM/dd HH:mm");
            }
        }
    }
    /// <summary>
    /// ユーザー画像.
    /// </summary>
    public string Image
    {
        get { return image; }
    }
    /// <summary>
    /// 削除できるか.
    /// </summary>
    public bool EnableDelete
    {
        get { 
            // Negative values count as deletable too, because only zero is treated as false.
            if (enable_delete != 0)
            {
                return true;
            }
            return false;
        }
    }
}
