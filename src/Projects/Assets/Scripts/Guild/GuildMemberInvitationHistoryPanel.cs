/*
 * One row in the sent-invitation history list. setHistoryData stores the parent screen and the
 * record, fills the labels and starts an asynchronous load of the leader's small card image.
 * Update polls that load every frame; when it finishes or fails, the texture is applied if one
 * arrived and the loader is released and cleared, and OnDestroy releases a load that is still
 * pending. The cancel button sends the record back to the parent as a "CancelClick" message, and
 * the profile button opens the shared profile panel for the invitee.
 */
using UnityEngine;

/**.
 * @class   : GuildMemberInvitationHistoryPanel
 **/
public class GuildMemberInvitationHistoryPanel : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel locateLabel;
    public UILabel lvLabel;
    public UILabel gradeLabel;
    public UILabel guildNameLabel;
    public UILabel lastLoginDateLabel;
    public UILabel InvitedDateLabel;
    public UITexture chara_image;

    private AssetBundleManager.AssetBundleLoading abls;
    private MonoBehaviour parent;
    private GuildMemberInvateHistoryUserData data;
    #region Monobeiour function
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A null abls means there is nothing to wait for, so polling stops after the first
        // completion or error.
        if (abls != null)
        {
            if (AssetBundleManager.IsLoaded(abls))
            {
                Texture2D tex = AssetBundleManager.GetObject<Texture2D>(abls) as Texture2D;
                if (tex != null)
                {
                    chara_image.mainTexture = tex;
                }
                // The loader is released once the texture has been taken from it, and then cleared
                // so later frames skip this block.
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
        // Rows can be destroyed mid-load, for example when the list page changes, so a pending
        // loader is released here.
        if (abls != null)
        {
            AssetBundleManager.Release(abls);
            abls = null;
        }
    }
    #endregion
    
    /// <summary>
    /// セットする.
    /// </summary>
    public void setHistoryData(MonoBehaviour _parent, GuildMemberInvateHistoryUserData _data)
    {
        parent = _parent;
        data = _data;
        // "[u]" is NGUI markup that underlines the name.
        nameLabel.text = "[u]" + _data.Name;
        // The region id is looked up in local master data to get its display name.
        LocalRegionMst regionMst = GameContext.instance.GetLocalReagionData(_data.LocalRegionId);
        locateLabel.text = regionMst.mName;
        lvLabel.text = "俺ランク " + _data.Lv.ToString();
        gradeLabel.text = _data.BattleGradeName;
        guildNameLabel.text = _data.GuildName;
        lastLoginDateLabel.text = _data.LastLoginDate;
        InvitedDateLabel.text = _data.InvitedDate;
        abls = _Card.CardData.GetSmallCardAssetLoader(data.LeaderImage);
        AssetBundleManager.LoadStart<Texture2D>(abls);
    }

    /// <summary>
    /// 取り消しを押したとき.
    /// </summary>
    public void CancelClick()
    {
        // DontRequireReceiver means a parent without CancelClick raises no error; parent is null
        // until setHistoryData has run.
        if (parent != null)
            parent.SendMessage("CancelClick", data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// 俺プロフィールをクリックした時.
    /// </summary>
    public void ProfileButton()
    {
        AnyoneProfileFloatPanel.GetInstance().SetPublicId(data.PublicId);
        AnyoneProfileFloatPanel.GetInstance().Show();
    }
}
