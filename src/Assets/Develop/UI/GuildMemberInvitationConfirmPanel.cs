/*
 * Shows one user on the invitation confirmation list. SetData fills the labels from a
 * GuildMemberUserData and starts loading the leader card's small image through AssetBundleManager.
 * Update polls that load each frame; when it finishes, any texture found is applied and the loader
 * is released, and on error the loader is only released. OnDestroy releases a load that is still
 * pending.
 */
using UnityEngine;

public class GuildMemberInvitationConfirmPanel : MonoBehaviour {

    public UILabel nameLabel;
    public UILabel locateLabel;
    public UILabel lvLabel;
    public UILabel gradeLabel;
    public UILabel guildNameLabel;
    public UILabel lastLoginDateLabel;

    // ユーザーアイコン
    public UITexture chara_image; // キャラクター画像
    /// <summary>
    /// Non-null only while the image load is pending; releasing the loader always sets it back to
    /// null.
    /// </summary>
    private AssetBundleManager.AssetBundleLoading abls = null;

    MonoBehaviour parent;

    GuildMemberUserData data;

    void Update()
    {
        if (abls != null)
        {

            if (AssetBundleManager.IsLoaded(abls))
            {

                var tex = AssetBundleManager.GetObject<Texture2D>(abls);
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

    public void SetData(MonoBehaviour _parent, GuildMemberUserData _data)
    {
        parent = _parent;
        data = _data;

        nameLabel.text = _data.Name;

        // The region id is resolved to its master entry for the display name.
        LocalRegionMst localRegion = GameContext.instance.GetLocalReagionData(_data.LocalRegionId);
        locateLabel.text = localRegion.mName;
        lvLabel.text = "俺ランク " + _data.Lv;
        gradeLabel.text = _data.BattleGradeName;
        guildNameLabel.text = _data.GuildName;
        lastLoginDateLabel.text = _data.LastLoginDate;

        // The load starts here; Update picks up the result once AssetBundleManager reports it
        // loaded.
        abls = _Card.CardData.GetSmallCardAssetLoader(data.LeaderImage);
        AssetBundleManager.LoadStart<Texture2D>(abls);

    }

    /// <summary>
    /// The user passed to SetData.
    /// </summary>
    public GuildMemberUserData Data
    {
        get { return this.data; }
    }

    public void ProfileButton() {
    }

    public void GuildProfileButton() {
    }
}
