/*
 * Bottom menu button. Awake collects the child sprites and uses the first two as off and on
 * images, and onSprite swaps them. badgeStat shows a count badge for the battle, menu, guild and
 * album bonus states, recomputed each frame from the GameContext badge counts or the battle ticket
 * count. OnClickButton asks MainScreenScript to open this button's tab unless a system data reload
 * is pending.
 */
using UnityEngine;

[System.Serializable]
public class badgeStat
{
    public GameObject mSprite;
    public UILabel mLabelNum;
    private PanelState._Stat mStat;
    /// <summary>
    /// -1 never matches a real count, so the first update always sets the badge visibility.
    /// </summary>
    private int mNum = -1;

    public void init(PanelState._Stat stat)
    {
        if (mSprite)
        {
            mSprite.SetActive(false);
            // Only these four states are stored. Other states, or a missing sprite, leave mStat
            // unchanged.
            switch (stat)
            {
                case PanelState._Stat._Battle:
                case PanelState._Stat._Menu:
                case PanelState._Stat._Guild:
                case PanelState._Stat._AlbumBonus:
                mStat = stat;
                break;
            }
        }
    }

    public void update()
    {
        if (mStat == PanelState._Stat._Error)
        {
            return;
        }

        bool flag = false;
        int num = 0;

        switch (mStat)
        {
            case PanelState._Stat._Menu:
                // The menu badge sums the guild board count and the album bonus count.
                num = GameContext.instance.mMenuBadgeNum.GuildBbsCount + GameContext.instance.mMenuBadgeNum.AlbumBonus;
                break;

            case PanelState._Stat._AlbumBonus:
                num = GameContext.instance.mMenuBadgeNum.AlbumBonus;
                break;

            case PanelState._Stat._Guild:
                num = GameContext.instance.mMenuBadgeNum.GuildBbsCount;
                break;

            case PanelState._Stat._Battle:
                Item.ItemAssetData dat = GameContext.instance.GetAssetDataByCountGroup(Item.CountGroup.BATTLE_TICKET);
                if (dat != null)
                {
                    num = dat.mCount;
                    // The ticket count is written to the label only when positive; otherwise the
                    // label keeps its last text.
                    if (num > 0)
                    {
                        flag = true;
                        mLabelNum.text = num.ToString();
                    }
                }
                break;
        }

        // Visibility changes only when the count changes. Tickets going from 2 to 0 leave flag
        // false and hide the badge.
        if (num != mNum)
        {
            mNum = num;
            if (mNum > 0)
            {
                flag = true;
            }
            mSprite.SetActive(flag);
        }
    }
}

public class MenuButtonScript : MonoBehaviour
{
    public PanelButtonState mPanelButtonState;

    //Sprite切替表示用
    public UISprite[] mSprite;
    //バッジ表示系
    public badgeStat mBadgeStat;

    public MenuButtonScript()
        : base()
    {
    }

    // Use this for initialization
    void Awake()
    {
        mSprite = gameObject.GetComponentsInChildren<UISprite>();
        // The first collected sprite starts as the visible off image and the second as the hidden
        // on image; with fewer than two, nothing is swapped.
        if(mSprite.Length >= 2)
        {
            mSprite[0].enabled = true;
            mSprite[1].enabled = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        mBadgeStat.init(mPanelButtonState.mStat);
    }

    // Update is called once per frame
    void Update()
    {
        mBadgeStat.update();
    }

    #region ボタンイベント登録用
    //ボタンを押した
    public void OnClickButton()
    {
        //読み込みセーブがまだ終わっていない
        if (GameContext.instance.mSystemDataUpdateReserve)
        {
            GameContext.instance.mSystemDataUpdate = true;
            return;
        }

        PanelState._Stat stat = mPanelButtonState.mStat;
        if (stat == PanelState._Stat._Quest)
        {
            // The quest button always resets the category to normal stages before opening its tab.
            GameContext.instance.mQuestCategory = QuestDataList.Category.Normal_Stage;
        }

        GameContext.instance.getMainScreenScript().makeTab(mPanelButtonState);
    }

    #endregion

    //操作ボタン表示
    public void onSprite(bool flag)
    {
        if (mSprite.Length >= 2)
        {
            mSprite[0].enabled = !flag;
            mSprite[1].enabled = flag;
        }
    }
}
