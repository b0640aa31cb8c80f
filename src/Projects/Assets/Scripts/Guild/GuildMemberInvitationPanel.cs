/*
 * Selectable row in the guild member invitation list. SetData stores the parent, the member record
 * and the starting check state, fills the labels, starts the leader image load and draws the
 * checkbox. The check flag changes in two ways: InvCheckButton toggles it and reports the new
 * value to the parent as "SelectFook", and AllCheckButton forces it on without any message. The
 * parent reads the row back through IsCheck and Data. The image loader is polled in Update and
 * released when it finishes, fails or the row is destroyed.
 */
using UnityEngine;

/**.
 * @class   : GuildMemberInvitationPanel
 **/
public class GuildMemberInvitationPanel : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel locateLabel;
    public UILabel lvLabel;
    public UILabel gradeLabel;
    public UILabel guildNameLabel;
    public UILabel lastLoginDateLabel;
    public UISprite chekMarkSprite;
    public UITexture chara_image;

    /// <summary>
    /// チェック状態.
    /// </summary>
    private bool check;
    private AssetBundleManager.AssetBundleLoading abls;
    private MonoBehaviour parent;
    private GuildMemberUserData data;

    #region Monobeiour function
    // Update is called once per frame
    void Update()
    {
        if (abls != null)
        {
            if (AssetBundleManager.IsLoaded(abls))
            {
                Texture2D tex = AssetBundleManager.GetObject<Texture2D>(abls) as Texture2D;
                if (tex != null)
                {
                    chara_image.mainTexture = tex;
                }
                AssetBundleManager.Release(abls);
                abls = null;
            }
            else if (abls.isError)
            {
                AssetBundleManager.Release(abls);
                abls = null;
            }
        }
    }
    void OnDestroy()
    {
        if (abls != null)
        {
            AssetBundleManager.Release(abls);
            abls = null;
        }
    }
    #endregion

    /// <summary>
    /// データをセット.
    /// </summary>
    public void SetData(MonoBehaviour _parent, GuildMemberUserData _data, bool initCheck)
    {
        parent = _parent;
        data = _data;
        check = initCheck;
        nameLabel.text = _data.Name;
        // Region name comes from local master data by region id.
        LocalRegionMst regionMst = GameContext.instance.GetLocalReagionData(_data.LocalRegionId);
        locateLabel.text = regionMst.mName;
        lvLabel.text = "俺ランク " + _data.Lv.ToString();
        gradeLabel.text = _data.BattleGradeName;
        guildNameLabel.text = _data.GuildName;
        lastLoginDateLabel.text = _data.LastLoginDate;
        abls = _Card.CardData.GetSmallCardAssetLoader(data.LeaderImage);
        AssetBundleManager.LoadStart<Texture2D>(abls);
        // Draws the checkbox to match the initCheck value passed in.
        CheckMark(check);
    }
    /// <summary>
    /// チェックマークをつける.
    /// </summary>
    void CheckMark(bool enable)
    {
        // true shows the ticked checkbox sprite and false the empty one.
        chekMarkSprite.spriteName = (enable) ? "common_checkbox_01" : "common_checkbox_off";
    }

    /// <summary>
    /// チェックされてますか？.
    /// </summary>
    public bool IsCheck
    {
        get { return check; }
    }

    /// <summary>
    /// パネルデータ.
    /// </summary>
    public GuildMemberUserData Data
    {
        get { return data; }
    }
    /// <summary>
    /// パネルそのものを押した. 全選択用.
    /// </summary>
    public void AllCheckButton()
    {
        // Only ever sets the flag and never clears it, and unlike InvCheckButton it sends nothing
        // to the parent.
        check = true;
        CheckMark(check);
    }
    /// <summary>
    /// 賛成ボタンを押したとき.
    /// </summary>
    public void InvCheckButton()
    {
        // Flips the state, redraws the box, then reports the new value.
        check = !check;
        CheckMark(check);
        // Uses the default SendMessage options, so the parent is expected to have a SelectFook
        // method taking a bool.
        parent.SendMessage("SelectFook", check);
    }

    /// <summary>
    /// 俺プロフィールをクリックした時.
    /// </summary>
    public void ProfileButton()
    {
        AnyoneProfileFloatPanel.GetInstance().SetPublicId(data.PublicId);
        AnyoneProfileFloatPanel.GetInstance().Show();
    }

    /// <summary>
    /// ギルドプロフィールをクリックした時.
    /// </summary>
    public void GuildProfileButton()
    {
        // Opens the guild profile only for members in a guild and only when it is not already
        // showing.
        if (data.BelongGuld && GuildProfile.GetInstance().IsShow() == false)
        {        
            GuildProfile.GetInstance().Show(data.TeamId);
        }
    }
}
