/*
 * A guild card used in guild lists. setGuildData stores the parent and a BattleUserData, fills the
 * guild labels and the rank colour, enables the card's own click components and starts loading the
 * leader image. Start turns those click components off if no data was set first. Panel and
 * respect-button clicks forward userData to the parent via SendMessage. The image loader is polled
 * in Update and released when it completes, fails or the card is destroyed.
 */
using UnityEngine;

public class GuildPanelScript : MonoBehaviour
{
    public UITexture head_image;                                    //!< リーダーの画像.
    
    public UILabel rankNameLabel;                       //!< ギルドランクネーム.
    public UISprite rangBg;
    public UILabel guildNameLabel;                    //!< ギルド名.
    public UILabel guildMemberNumLabel;          //!< ギルドメンバー人数.
    public UILabel guildActiveStateLabel;           //!< ギルド活動状態.
    public UILabel guildFollwerNumLabel;        //<! ギルド応援数
    public UILabel guildHeadNameLabel;                                    //!< ギルド王名前.
    public UIImageButton respectButton;                                    //!< -リスペクトリストへの追加・削除.

    /// <summary>
    /// Press-offset and message components on the card itself; EnableSelfClick switches them on and
    /// off together.
    /// </summary>
    public UIButtonOffset this_offset;
    public UIButtonMessage_bis this_mes;

    private AssetBundleManager.AssetBundleLoading image_loader;
    private BattleUserData userData;
    private MonoBehaviour parentControl;

    void Start()
    {
        // Unity runs Start before the first Update, so data set right after Instantiate is already
        // in place here; a card never given data cannot be pressed.
        if (userData == null)
        {
            EnableSelfClick(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (image_loader != null)
        {
            if (AssetBundleManager.IsLoaded(image_loader))
            {
                Texture2D tex = AssetBundleManager.GetObject<Texture2D>(image_loader) as Texture2D;
                // The result is assigned directly, without the null check the row panels use.
                head_image.mainTexture = tex;
                AssetBundleManager.Release(image_loader);
                image_loader = null;
            }
            else if (image_loader.isError)
            {
                AssetBundleManager.Release(image_loader);
                image_loader = null;
            }
        }
    }
    void OnDestroy()
    {
        if (image_loader != null)
        {
            AssetBundleManager.Release(image_loader);
            image_loader = null;
        }

    }
    void EnableSelfClick(bool enable)
    {
        this_offset.enabled = enable;
        this_mes.enabled = enable;
    }

    /// <summary>
    /// パネル自体を押したとき.
    /// </summary>
    public void PanelClick()
    {
        if (parentControl != null)
        {
            // Sends the stored data to the parent; DontRequireReceiver avoids an error if the
            // parent has no handler.
            parentControl.SendMessage("PanelClick", userData, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// テレビ画面向こう側が「尊敬するギルドリストへ追加ボタン」を押すと反応するように.
    /// </summary>
    public void RespectButtonClick()
    {
        if (parentControl != null)
        {
            parentControl.SendMessage("RespectButtonClick", userData, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Set guild data.
    /// </summary>
    public void setGuildData(MonoBehaviour parent, BattleUserData data)
    {
        parentControl = parent;
        userData = data;
        guildNameLabel.text = data.GuildName;
        // The label's existing text is the format pattern. Its {0} receives the follower count and
        // the result replaces the pattern.
        guildFollwerNumLabel.text = string.Format(guildFollwerNumLabel.text, data.GuildFollwerNum.ToString());
        // Shown as current over maximum, for example "8/20".
        guildMemberNumLabel.text = data.GuildMemberNum.ToString() + "/" + data.GuildMemberMax.ToString();
        rankNameLabel.text = data.GuildRankName;
        // The rank number is turned into the background colour by UserAccountData.UserGuildData.
        rangBg.color = UserAccountData.UserGuildData.GetGuildRankColor(data.GuildRank);
        guildActiveStateLabel.text = data.GuildActiveStateStr;
        // The head-name label takes the record's Name.
        guildHeadNameLabel.text = data.Name;

        // Clicking is enabled only once data exists, which undoes the switch-off done in Start.
        EnableSelfClick(true);

        image_loader = _Card.CardData.GetSmallCardAssetLoader(data.LeaderImage);
        AssetBundleManager.LoadStart<Texture2D>(image_loader);
    }
};
