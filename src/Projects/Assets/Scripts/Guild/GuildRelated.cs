/*
 * Shared guild helpers and the packets for guild creation, search and the respect list.
 * Activity-state text is held in string arrays indexed by number, and GuildEmblem builds asset
 * bundle paths and loaders from an emblem number. Packet classes extend SessionData and mark their
 * fields with JsonField for JsonConverter. The two result classes parse replies:
 * GuildSearchResultData turns positional arrays into keyed Hashtables before handing them to
 * BattleUserData.ConvertFromJson, and RespectGuildListData reads nested user_data objects. Copy
 * methods and copy constructors duplicate the packet's own fields on top of the base session copy.
 */
using UnityEngine;
using System.Collections.Generic;
using Ralnezo;
using static Ralnezo.CmnAccount;

/// <summary>
/// ギルド活動状態.
/// </summary>
public class GuildActiveStateStatic
{
    /// <summary>
    /// ギルド活動状態文字列.
    /// </summary>
    public static string[] ActiveStatusString = new string[] { "未設定", "まったり", "ふつう", "バリバリ" };

    /// <summary>
    /// プルダウン用のリスト.
    /// </summary>
    public static string[] ActiveStatusPulldownList = new string[] { "気にしない", "まったり", "ふつう", "バリバリ" };

    /// <summary>
    /// ギルド活動状態文字列取得.
    /// </summary>
    public static string IndexToString(int index)
    {
        // Not bounds-checked, so an index outside 0 to 3 throws IndexOutOfRangeException.
        return (string)ActiveStatusString[index].Clone();
    }
};

///////////////////////////////////////
public class GuildEmblem
{
    public static string GetEmblemAssetPath(string imageNum)
    {
        // Example: imageNum "3" gives "GuildIcon/emblem3.unity3d".
        return "GuildIcon/emblem" + imageNum + ".unity3d";
    }
    public static string GetEmblemAssetFileName(string imageNum)
    {
        // Example: imageNum "3" gives "GuildIcon/emblem3.png".
        return "GuildIcon/" + GetEmblemFileName(imageNum);
    }
    public static string GetEmblemFileName(string imageNum)
    {
        return "emblem" + imageNum + ".png";
    }
    public static AssetBundleManager.AssetBundleLoading GetEmblemAssetLoader(string imageNum)
    {
        // Pairs the bundle path with the bare file name inside it, such as "emblem3.png". It only
        // builds the loader; starting the load, for example with AssetBundleManager.LoadStart as
        // the panels do, is left to the caller.
        AssetBundleManager.AssetBundleLoading abl = new AssetBundleManager.AssetBundleLoading(GetEmblemAssetPath(imageNum), GetEmblemFileName(imageNum));
    
        return abl;
    }

};

/// <summary>
/// ギルド作成.
/// </summary>
public class GuildCreatePacket : SessionData
{
    /// <summary>
    /// ギルド作成名.
    /// </summary>
    [JsonField("name", typeof(string))]
    private string name = string.Empty;

    /// <summary>
    /// ギルド活動状態.
    /// </summary>
    [JsonField("active_state", typeof(int))]
    private int active_state = 0;

    /// <summary>
    /// コメント.
    /// </summary>
    [JsonField("comment", typeof(string))]
    private string comment = string.Empty;

    public GuildCreatePacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public GuildCreatePacket(SessionData _sessionKey) : base(_sessionKey) { }
    public GuildCreatePacket(GuildCreatePacket src) : base(src)
    {
        this.Copy(src);
    }
    public void Copy(GuildCreatePacket src)
    {
        this.name = src.name;
        this.active_state = src.active_state;
        this.comment = src.comment;
    }

    /// <summary>
    /// Name.
    /// </summary>
    public string Name
    {
        // Write-only, like ActiveState and Comment; values are set before the packet is serialized
        // and are never read back here.
        set
        {
            this.name = value;
        }
    }

    public int ActiveState
    {
        set
        {
            this.active_state = value;
        }
    }

    public string Comment
    {
        set
        {
            this.comment = value;
        }
    }
};

/// <summary>
/// ギルド検索.
/// </summary>
public class GuildSearchPacket : SessionData
{
    /// <summary>
    /// ギルド活動状態.
    /// </summary>
    [JsonField("active_state", typeof(int))]
    protected int active_state = 0;
    /// <summary>
    /// ランダム検索かどうか.
    /// </summary>
    [JsonField("random", typeof(bool))]
    protected bool random = false;
    [JsonField("name", typeof(string))]
    protected string name = string.Empty;

    public GuildSearchPacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public GuildSearchPacket(SessionData _sessionKey) : base(_sessionKey) { }
    public GuildSearchPacket(GuildSearchPacket src) : base(src)
    {
        this.Copy(src);
    }
    public void Copy(GuildSearchPacket src)
    {
        this.name = src.name;
        this.active_state = src.active_state;
        this.random = src.random;
    }
    public string Name
    {
        get
        {
            return name;
        }
        set 
        { 
            this.name = value;
        }
    }
    public int ActiveState
    {
        get
        {
            return this.active_state;
        }
        set 
        { 
            this.active_state = value;
        }
    }

    public bool Random
    {
        get
        {
            return this.random;
        }
        set 
        { 
            this.random = value;
        }
    }
};

/// <summary>
/// ギルド検索結果.
/// </summary>
public class GuildSearchResultData : GuildSearchPacket
{
    /// <summary>
    /// ギルドデータ.
    /// </summary>
    public List<BattleUserData> guildData = new List<BattleUserData>();

    public GuildSearchResultData(SessionKey _sessionKey) : base(_sessionKey) { }
    public GuildSearchResultData(SessionData _sessionKey) : base(_sessionKey) { }
    public GuildSearchResultData(GuildSearchResultData src) : base(src)
    {
        this.Copy(src);
    }
    public void Copy(GuildSearchResultData src)
    {
        // Copies only the inherited search fields; guildData is not copied, so the copy's list
        // starts empty.
        base.Copy(src);
    }
    /// <summary>
    /// リストの数.
    /// </summary>
    public int Num
    {
        get
        {
            return this.guildData.Count;
        }
    }
    /// <summary>
    /// データを取得する.
    /// </summary>
    public BattleUserData GetData(int i)
    {
        // Throws ArgumentOutOfRangeException for i outside 0 to Num-1.
        return this.guildData[i];
    }

    /// <summary>
    /// JSONからGuildSearchResultDataを取得する.
    /// </summary>
    public static void ConvertFromJson(
        ref GuildSearchResultData searchData,
        System.Collections.Hashtable rjson
        )
    {
        // Cleared first so repeated parsing replaces the results instead of appending.
        searchData.guildData.Clear();
        // Key names in the order the server sends values. Element i of each search entry becomes
        // memberDataParam[i], and index 4 is a nested array that is itself keyed by
        // guildMemberParam.
        string[] memberDataParam = {
                                   "name",
                                   "lv",
                                   "public_id",
                                   "leader_image",
                                   "guild_data",
                                   "team_id",
                               };
        int memberDataParamNum = memberDataParam.Length;

        string[] guildMemberParam = {
                                   "name",
                                    "active_state",
                                   "rank",
                                   "current_member_num",
                                   "member_max_num",
                                   "rank_name",
                                    "follower_max",
                                    "follower_num",
                                    "guild_post"
                               };
        int guildMemberParamNum = guildMemberParam.Length;


        // Fills the inherited name, active_state and random fields from the top level of the
        // reply.
        JsonConverter.FromJson<GuildSearchResultData>(rjson, ref searchData);
        if (rjson.ContainsKey("guild_search_data"))
        {
            System.Collections.ArrayList searchList = rjson["guild_search_data"] as System.Collections.ArrayList;
            if (searchList != null)
            {
                // Each entry must be an ArrayList; any other element type throws
                // InvalidCastException in the foreach.
                foreach (System.Collections.ArrayList data in searchList)
                {
                    System.Collections.Hashtable parser = new System.Collections.Hashtable();
                    //メンバー用.
                    for (int i = 0; i < memberDataParamNum; ++i)
                    {
                        System.String pid = memberDataParam[i];
                        // Index 4 matches "guild_data". Example: [name, lv, pid, img, [gname,
                        // state, rank, cur, max, rname, fmax, fnum, post], team] becomes {name,
                        // lv, public_id, leader_image, guild_data:{name, active_state, ...},
                        // team_id}.
                        if (i == 4)
                        {
                            System.Collections.ArrayList ary = data[i] as System.Collections.ArrayList;
                            System.Collections.Hashtable sub_parser = new System.Collections.Hashtable();
                            for (int j = 0; j < guildMemberParamNum; j++)
                            {
                                System.String pid2 = guildMemberParam[j];
                                // The nested array needs at least nine elements, or indexing
                                // throws.
                                sub_parser[pid2] = ary[j];
                            }
                            parser[pid] = sub_parser;
                        }
                        else
                        {
                            parser[pid] = data[i];
                        }
                    }

                    // A blank SessionKey is used only to construct the object before the parsed
                    // fields are filled in.
                    BattleUserData tmp = new BattleUserData(new SessionKey());
                    BattleUserData.ConvertFromJson(ref tmp, parser);
                    searchData.guildData.Add(tmp);
                }
            }
        }
    }
};

/// <summary>
/// ギルド検索の結果の中にある、投票ギルドの追加.
/// </summary>
public class GuildSearchRespectAddPacket : GuildSearchPacket
{
    /// <summary>
    /// Public id of the guild head to add. The inherited search fields are sent along with it.
    /// </summary>
    [JsonField("public_id", typeof(string))]
    protected string public_id = "0";

    public GuildSearchRespectAddPacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public GuildSearchRespectAddPacket(SessionData _sessionKey) : base(_sessionKey) { }
    public GuildSearchRespectAddPacket(GuildSearchRespectAddPacket src) : base(src)
    {
        this.Copy(src);
    }
    public void Copy(GuildSearchRespectAddPacket src)
    {
        this.public_id = src.public_id;
        // Copies its own field, then base.Copy copies name, active_state and random.
        base.Copy(src);
    }
    /// <summary>
    /// 追加したいギルド長のpublic_id.
    /// </summary>
    public string HeadPublicId
    {
        set
        {
            this.public_id = value;
        }
    }

};

/// <summary>
/// 自分の投票ギルドリスト取得.
/// </summary>
public class RespectGuildListPacket : SessionData
{
    /// <summary>
    /// Paging position sent with the list request.
    /// </summary>
    [JsonField("offset", typeof(int))]    //!< 現在のオフセット.
    public int offset = 0;
    public RespectGuildListPacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public RespectGuildListPacket(SessionData _sessionKey) : base(_sessionKey) { }
};

/// <summary>
/// 自分の投票ギルドリスト結果.
/// </summary>
public class RespectGuildListData 
{
    /// <summary>
    /// Paging position read back from the reply by JsonConverter.FromJson.
    /// </summary>
    [JsonField("offset", typeof(int))]    //!< 現在のオフセット.
    public int offset = 0;
    /// <summary>
    /// ギルドデータ.
    /// </summary>
    public List<BattleUserData> guildData = new List<BattleUserData>();

    public RespectGuildListData()
    { }
    /// <summary>
    /// リストの数.
    /// </summary>
    public int Num
    {
        get
        {
            return this.guildData.Count;
        }
    }
    /// <summary>
    /// データを取得する.
    /// </summary>
    public BattleUserData GetData(int i)
    {
        return this.guildData[i];
    }

    /// <summary>
    /// JSONからRespectGuildListDataを取得する.
    /// </summary>
    public static void ConvertFromJson(
        ref RespectGuildListData searchData,
        System.Collections.Hashtable rjson
        )
    {
        // Cleared first so a new reply replaces the previous list.
        searchData.guildData.Clear();        
        JsonConverter.FromJson<RespectGuildListData>(rjson, ref searchData);
        if (rjson.ContainsKey("respect_data"))
        {
            System.Collections.ArrayList searchList = rjson["respect_data"] as System.Collections.ArrayList;
            if (searchList != null)
            {
                // Entries must be Hashtables; entries without a user_data key are skipped without
                // an error.
                foreach (System.Collections.Hashtable data in searchList)
                {
                    if (data.ContainsKey("user_data"))
                    {
                        System.Collections.Hashtable userData = data["user_data"] as System.Collections.Hashtable;                                                
                        BattleUserData tmp = new BattleUserData(new SessionKey());
                        BattleUserData.ConvertFromJson(ref tmp, userData);
                        searchData.guildData.Add(tmp);
                    }
                }
            }
        }
    }
};

/// <summary>
/// 投票ギルドリストから外す人数のパケット.
/// </summary>
public class RespectGuildListRemovePacket : SessionData
{
    /// <summary>
    /// 解除したいギルドのテッム.
    /// </summary>
    [JsonField("team_id", typeof(string))]
    public string team_id = string.Empty;

    public RespectGuildListRemovePacket(SessionKey _sessionKey) : base(_sessionKey) { }
    public RespectGuildListRemovePacket(SessionData _sessionKey) : base(_sessionKey) { }
};
