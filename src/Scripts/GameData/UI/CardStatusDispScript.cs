/*
 * Shows the details of one card. setCardID loads the large card texture, picks one of four
 * attribute backgrounds at random and sets the mini card sprite. At start, exInit hooks up an
 * optional TabScrollScript and hides the sibling "holder" transform. When mIsClick is set,
 * exUpdate re-inits, shows that holder again and asks the parent stat panel (registered through
 * setParent) to close its status.
 */
using UnityEngine;
using System.Text;

public class CardStatusDispScript : PanelButtonScript
{
    private PanelMemberStatDispScript mPanelMemberStatDispScript;

    private Texture m_tex_body;
    //差分id
    public int m_skinIndex;
    //カードid
    public int mCardID;

    public UITexture mBigCardTex;
    public UISprite mBGUISprite;
    public UISprite mMiniCard;

    public Transform mParentTab;

    public CardStatusDispScript()
        : base()
    {
    }

    private void Start()
    {
        exInit();
    }

    private void OnDestroy()
    {
        mBigCardTex = null;
    }

    public override void exInit()
    {
        TabScrollScript scr = GetComponent<TabScrollScript>();
        if (scr)
        {
            scr.setPanelHolder(gameObject);
            scr.startScroll();
        }

        Transform parent = transform.parent;
        // exInit needs the parent to have a child named "holder", because the result is used
        // without a null check.
        mParentTab = parent.Find("holder");
        mParentTab.gameObject.SetActive(false);
    }

    public override void exUpdate()
    {
        if (mIsClick)
        {
            init();
            if (mParentTab)
            {
                mParentTab.gameObject.SetActive(true);
            }

            mPanelMemberStatDispScript.closeStatus();
        }
    }

    public void setParent(PanelMemberStatDispScript scr)
    {
        // Only the first registered parent is kept, and later calls are ignored.
        if (mPanelMemberStatDispScript == null)
        {
            mPanelMemberStatDispScript = scr;
        }
    }

    public void setCardID(int cardID)
    {
        mCardID = cardID;
        StringBuilder path = GameStatic.TempStrBuilder;
        // The builder is a shared static, so its length is reset before each use.
        path.Length = 0;
        // D4 pads to four digits, so card 12 loads "CardTexture/BigCard_0012".
        path.AppendFormat("CardTexture/BigCard_{0:D4}", cardID);
        m_tex_body = AssetBundleManager.ResourcesLoad(path.ToString()) as Texture;
        mBigCardTex.mainTexture = m_tex_body;

        // Scales Random.value by four and truncates it to an index into the four attribute sprite
        // names.
        int no = (int)(Random.value * 4);
        string[] color = {"AttributeWhite", "AttributeGreen", "AttributeBlue", "AttributeRed"};
        mBGUISprite.spriteName = color[no];

        string path2 = "Card";
        // Uses the same four-digit padding, so card 7 gets the sprite "Card0007".
        path2 += cardID.ToString("0000");
        mMiniCard.spriteName = path2;
    }
}
