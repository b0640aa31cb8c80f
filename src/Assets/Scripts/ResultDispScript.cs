/*
 * Runs the result screen shown after a quest or VS battle. Panels slide in, each deck card's Dachi
 * experience and the player's total experience count up, and then bonus dialogs, a rank-up cut-in
 * and a guest panel can appear before the end is signalled. The public methods ending in _Enter,
 * _Update and _Exit are the hooks for the states of the PlayMakerCustom.ActionBase this class
 * extends, and they report outcomes through send as strings. scene00_Enter fills every label and
 * parks the panels off screen. scene00_Update then polls card thumbnails and calls
 * mResultMode.Proc, which steps through the RESULT_STATE stages via their matching _Init, _Proc
 * and _Term methods. Most stages advance on a frame counter, while GoNext, endRankup and dialog
 * callbacks supply the waits for the player.
 */
using UnityEngine;

/// <summary>
/// All durations below are counts of 60 fps frames, because every _Proc adds Time.deltaTime * 1000
/// / 16.667 to its counter. For example, a 30 fps update adds about 2 per call. In each pair, the
/// first constant is the slide or reveal time and the second is when the stage moves on.
/// </summary>
public class ResultDispScript : PlayMakerCustom.ActionBase {
    private const int mFrameInTime = 6;
    private const int mFrameInTime2 = 25;
    private const int mTitleInTime = 6;
    private const int mTitleInTime2 = 25;
    private const int mMemberInTime = 6;
    private const int mMemberInTime2 = 26;

    /// <summary>
    /// UP_DACHIDO grows the per-card values over Time1 frames, shows the sum after Time1, shows the
    /// value after Time1+Time2 and leaves after all three (90 frames).
    /// </summary>
    private const int mUpDachidoTime1 = 60;//大地度成長時間
    private const int mUpDachidoTime2 = 10;
    private const int mUpDachidoTime3 = 20;
    private const int mUpQuestExpTime1 = 10;
    private const int mUpQuestExpTime2 = 14;//クエスト経験値成長時間


    /// <summary>
    /// TOTAL_BASE_IN and TOTAL_VALUE_IN slide in over their Time1 and leave once the counter passes
    /// Time1+Time2, that is 20 and 41 frames.
    /// </summary>
    private const int mTotalBaseInTime1 = 6;
    private const int mTotalBaseInTime2 = 14;

    private const int mTotalValueInTime1 = 6;
    private const int mTotalValueInTime2 = 35;

    private const int mDispOreRankTime1 = 5;
    private const int mDispOreRankTime2 = 5;

    private const int mDispBarTime1 = 5;
    private const int mDispBarTime2 = 5;

    private const int mFillGaugeTime = 12;

    private const int mButtonInTime = 6;

    private const int mDachidoOutTime = 6;

    /// <summary>
    /// Stages of the scene00 result sequence, listed in roughly the order they run. Each stage
    /// moves on by calling mResultMode.Set from its own _Proc, from an _Init, or from a callback.
    /// </summary>
    private enum RESULT_STATE {
        QUEST_REWARD_LOAD = 0,
        QUEST_REWARD,
        FRAME_IN,
        TITLE_IN,
        MEMBER_IN,
        UP_DACHIDO,
        UP_QUEST_EXP,
        TOTAL_BASE_IN,
        TOTAL_VALUE_IN,
        DISP_ORE_RANK,
        DISP_BAR,
        FILL_GAUGE,
        MABU_BONUS,
        BUTTON_IN,
        DACHIDO_OUT,
        RANKUP_INIT,
        RANKUP,
        GUEST,
        END,
        DUMMY,
    };

    /// <summary>
    /// Set by GoNext and cleared only in scene00_Enter and scene02_Enter. A GoNext that arrives
    /// during an earlier stage therefore already counts when BUTTON_IN or DUMMY checks it.
    /// </summary>
    private bool mCanGo;

    private Transform mBeMabu;
    private Transform mDachiDoUp;
    private Transform mLevelUp;

    /// <summary>
    /// One entry per deck main card; slots with no card stay null. scene00_Update nulls an entry
    /// once its texture has been copied to the matching mThumbnails entry.
    /// </summary>
    private Fusion.CardPack[] mCardPacks;
    private Transform[] mThumbnails;

    /// <summary>
    /// The five Chara0..Chara4 children under DachiDo/Charas, indexed like the deck's main cards.
    /// </summary>
    private Transform[] mCharas;
    [SerializeField]
    private Transform[] mUpIcons;

    [SerializeField]
    private Transform mDachiRoot;
    [SerializeField]
    private Transform mDachiExpLabel;
    [SerializeField]
    private Transform mQuestExpLabel;
    [SerializeField]
    private Transform mTotalExpLabel;
    [SerializeField]
    private Transform mDachiExpValue;
    [SerializeField]
    private Transform mQuestExpValue;
    [SerializeField]
    private Transform mTotalExpValue;
    [SerializeField]
    private Transform mFrameTrns;
    [SerializeField]
    private Transform mTitleTrns;
    [SerializeField]
    private Transform mMemberTrns;
    [SerializeField]
    private Transform mNaviTrns;
    [SerializeField]
    private Transform mDachidoSumTrns;
    [SerializeField]
    private Transform mQuestExp;
    [SerializeField]
    private Transform mTotalBaseTrns;
    [SerializeField]
    private Transform mTotalValueTrns;
    [SerializeField]
    private GameObject mOreRankBase;
    [SerializeField]
    private GameObject mOreRankText;
    [SerializeField]
    private GameObject mBarBase;
    [SerializeField]
    private GameObject mBarText;
    [SerializeField]
    private UILabel mOreRankLabel;
    [SerializeField]
    private Transform mButtonTrns;

    // 俺ランクアップ用
    [SerializeField]
    private Transform mRankupRoot;
    [SerializeField]
    private Animation mRankupCut01Ref;      //カットイン1のアニメーション
    [SerializeField]
    private GameObject mRankupCut01;        //カットイン1
    [SerializeField]
    private Transform mRankupFrame;         //俺ランクアップ表示の元になるフレーム
    [SerializeField]
    private UILabel mRankupRankLabel;       //俺ランクアップ表示(左)の俺ランク表示部分
    [SerializeField]
    private UILabel mRankupSrcLabel;        //俺ランクアップ表示(左)のパラメータ部分
    [SerializeField]
    private UILabel mRankupDstLabel;        //俺ランクアップ表示(右)のパラメータ部分
    [SerializeField]
    private GameObject mRankupSkipButton;   //俺ランクアップスキップボタン
    [SerializeField]
    private Transform mRankupLabelFolder;   //俺ランクアップスキップできるのラベルオブジェクト

    [SerializeField]
    private UILabel mClearLabel;

    /// <summary>
    /// On-screen positions saved before the title and navi panels are pushed 840 units left, so the
    /// slide-in can offset from them and the _Term methods can restore them exactly.
    /// </summary>
    private Vector3 mTitleTrnsPos;
    private Vector3 mNaviTrnsPos;

    /// <summary>
    /// True only when scene00's Init_Enter saw story mode with EncountBattle set;
    /// IsEncountBattle_Update and Exit_Enter read it.
    /// </summary>
    private bool mIsEndountBattle = false;

    /// <summary>
    /// Slot whose bonus text OpeningMabuFunction formats; MABU_BONUS_Proc sets it just before
    /// opening the dialog.
    /// </summary>
    private int mMabuIndex = 0;

    [SerializeField]
    private Transform[] mDachiNothing;
    [SerializeField]
    private Fusion.GaugeController mDachiGauge;
    [SerializeField]
    private TweenRotation mTweenRotateNavio;

    /// <summary>
    /// Created fresh in scene00_Enter, so scene00_Update must not run before scene00_Enter.
    /// </summary>
    private Util.Mode<ResultDispScript, RESULT_STATE> mResultMode;

    /// <summary>
    /// Experience from clearing alone: the quest total minus the summed Dachi experience.
    /// </summary>
    private int mClearExp;

    /// <summary>
    /// Frame counter reset by most stage _Init methods and read by their _Proc methods.
    /// </summary>
    private float mCount;
    private float mCount2;

    /// <summary>
    /// Which quest reward the QUEST_REWARD dialog is currently showing.
    /// </summary>
    private int mIndex;

    /// <summary>
    /// Null when the quest end data has no rewards, which sends QUEST_REWARD_LOAD straight on to
    /// FRAME_IN.
    /// </summary>
    private QuestRewardLoader mQuestRewardLoader;

    /// <summary>
    /// mDachiIndex is the slot MABU_BONUS is looking at. mDachiExpSum is the Dachi experience total
    /// computed in scene00_Enter and reused by FILL_GAUGE.
    /// </summary>
    private int mDachiIndex;
    private int mDachiExpSum;

    /// <summary>
    /// Instance of the encounter prefab, kept so EncountDisp_Exit can destroy it and
    /// EncountDisp_Enter does not create a second one.
    /// </summary>
    private GameObject mNewChallenger;

    public Transform mBGTransform;

    // Use this for initialization
    void Start () {
        // Looked up once; of these, DUMMY_Proc uses mDachiDoUp and mLevelUp for its page change.
        mBeMabu = transform.FindChild("BeMabu");
        mDachiDoUp = transform.FindChild("DachiDo");
        mLevelUp = transform.FindChild("LevelUp");
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Public trigger for the player pressing on; BUTTON_IN, DUMMY and scene02 wait on the flag it
    /// sets.
    /// </summary>
    public void GoNext() {
        mCanGo = true;
    }

    /// <summary>
    /// The encounter flag is recomputed on every entry, so a false case clears a value left from an
    /// earlier run.
    /// </summary>
    public void Init_Enter()
    {
        mIsEndountBattle = false;
        if (GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_STORY
            && GameContext.instance.mPlayerStat.EncountBattle)
        {
            mIsEndountBattle = true;
        }
    }
    /// <summary>
    /// The Init state only records the encounter flag and immediately reports "ok".
    /// </summary>
    public void Init_Update()
    {
        send("ok");
    }
    public void Init_Exit()
    {
    }

    public void NetworkAccess_Update()
    {
        send("TRUE");
    }

    /// <summary>
    /// Sets up everything scene00_Update and the RESULT_STATE stages rely on. It shows each filled
    /// slot with its pre-quest kizuna value, fills the experience and rank labels and the gauge
    /// from before the quest, pushes the panels off screen, and starts the sequence at
    /// QUEST_REWARD_LOAD.
    /// </summary>
    public void scene00_Enter() {
        mCanGo = false;

        // キャラ管理用のオブジェクトのアクティブを外す
        mCharas = new Transform[5];
        // All five character objects start hidden; the loop below reactivates only slots with a
        // main card.
        for (int cnt=0; cnt<5; ++cnt) {
            mCharas[cnt] = transform.FindChild("DachiDo/Charas/Chara" + cnt);
            mCharas[cnt].gameObject.SetActive(false);
        }

        // In VS battle mode the battle result is copied into the shared quest end data first. This
        // repeats before every read in this class, so both modes read the same fields.
        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }

        // mCards is indexed in step with mCharas, mDachiNothing and qed.DachiList, so it must hold
        // no more than five cards.
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        
        // 主力カードの取得
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);

        // カードパックの取得
        mCardPacks = new Fusion.CardPack[mCards.Length];
        mThumbnails = new Transform[mCards.Length];

        // 取得したデータから相棒情報を取得する
        int dachiExpSum = 0;
        // A negative mCardID marks an empty slot. That slot keeps its character hidden, gets no
        // card pack, and adds nothing to the Dachi sum.
        for (int cnt=0; cnt<mCards.Length; ++cnt) {
            if (mCards[cnt].mCardID < 0) {
                continue;
            }

            // 主力カードがあるやつだけアクティブにする
            mCharas[cnt].gameObject.SetActive(true);
            // Hides the placeholder for a filled slot; empty slots keep theirs.
            mDachiNothing[cnt].gameObject.SetActive(false);

            // 親密度+
            dachiExpSum += qed.DachiList[cnt].exp;

            // 親密度
            setKizunaPoint(cnt, qed.DachiList[cnt].current_kizuna_point - qed.DachiList[cnt].exp, qed.DachiList[cnt].max_kizuna_point, 0);

            // The card pack loads the thumbnail texture over later frames; scene00_Update polls
            // it.
            mCardPacks[cnt] = new Fusion.CardPack();
            mCardPacks[cnt].SetCardData(mCards[cnt], false);

            mThumbnails[cnt] = transform.FindChild("DachiDo/Charas/Chara" + cnt + "/Thumbnail");
        }
        mDachiExpSum = dachiExpSum;


        // 俺経験値獲得数
        mClearExp = qed.Exp - dachiExpSum;
        setExp(dachiExpSum, mClearExp, qed.Exp);

        // 俺ランク
        UserAccountData pad = GameContext.instance.mPlayerData;
        // If the player ranked up, the rank from before the quest is shown first so FILL_GAUGE can
        // count it up.
        int oreRank = pad.Lv;
        if (qed.rankUpData != null) {
            oreRank = qed.rankUpData.oldLv;
        }
        setOreRank(oreRank);

        // 次のランクまで
        int allExp = qed.expList[1] - qed.expList[0];
        int level = qed.prevExp - qed.expList[0];
        int toNext = qed.expList[1] - qed.prevExp;
        setToNext(toNext);

        // ゲージ設定
        mDachiGauge.SetValue((int)((float)level / (float)allExp * 100f));

        // Modeの生成
        mResultMode = new Util.Mode<ResultDispScript, RESULT_STATE>(this);
        // Only sets the first stage; its _Init and _Proc run through mResultMode, which
        // scene00_Update drives.
        mResultMode.Set(RESULT_STATE.QUEST_REWARD_LOAD);

        // 位置調整
        Vector3 trnsPos = mDachiRoot.localPosition;
        trnsPos.x = 0f;
        mDachiRoot.localPosition = trnsPos;

        // Frame and button are placed at an absolute x of -840; the title, navi and total panels
        // are shifted 840 from their saved or current x; the member panel is shifted right.
        trnsPos = mFrameTrns.localPosition;
        trnsPos.x = -840f;
        mFrameTrns.localPosition = trnsPos;

        trnsPos = mTitleTrns.localPosition;
        mTitleTrnsPos = trnsPos;
        trnsPos.x -= 840f;
        mTitleTrns.localPosition = trnsPos;

        trnsPos = mMemberTrns.localPosition;
        trnsPos.x += 840f;
        mMemberTrns.localPosition = trnsPos;

        trnsPos = mNaviTrns.localPosition;
        mNaviTrnsPos = trnsPos;
        trnsPos.x -= 840f;
        mNaviTrns.localPosition = trnsPos;

        trnsPos = mTotalBaseTrns.localPosition;
        trnsPos.x -= 840f;
        mTotalBaseTrns.localPosition = trnsPos;

        trnsPos = mTotalValueTrns.localPosition;
        trnsPos.x -= 840f;
        mTotalValueTrns.localPosition = trnsPos;

        trnsPos = mButtonTrns.localPosition;
        trnsPos.x = -840f;
        mButtonTrns.localPosition = trnsPos;

        // The clear-experience caption depends on whether the experience came from a VS battle.
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            mClearLabel.text = "撃破経験値";
        } else
        {
            mClearLabel.text = "クエストクリア経験値";
        }
    }

    /// <summary>
    /// Starts loading reward assets only when the quest end data lists rewards. The connecting
    /// indicator shown here is hidden again in QUEST_REWARD_LOAD_Term.
    /// </summary>
    private void QUEST_REWARD_LOAD_Init() {
        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        if (qed.questReward != null) {
            mQuestRewardLoader = new QuestRewardLoader();
            mQuestRewardLoader.Start();
        } else {
            mQuestRewardLoader = null;
        }

        ConnectingScreen.ShowIndicator();
    }

    /// <summary>
    /// Ticks the loader every frame and moves on once the loader can return a QuestRewardDialog.
    /// With no loader it skips the reward display entirely.
    /// </summary>
    private void QUEST_REWARD_LOAD_Proc() {
        if (mQuestRewardLoader != null) {
            mQuestRewardLoader.Update();
            if (mQuestRewardLoader.GetQuestRewardDialog() != null) {
                mResultMode.Set(RESULT_STATE.QUEST_REWARD);
            }
        } else {
            mResultMode.Set(RESULT_STATE.FRAME_IN);
        }
    }

    private void QUEST_REWARD_LOAD_Term() {
        ConnectingScreen.HideIndicator();
    }

    /// <summary>
    /// Fills the reward dialog with the first reward, index 0.
    /// </summary>
    private void QUEST_REWARD_Init() {
        mIndex = 0;
        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        if (qed.questReward != null) {
            QuestRewardDialog dialog = QuestRewardDialog.GetInstance();
            // The second SetImage argument is false only for rewards whose assetType is 3.
            dialog.SetImage(qed.questReward[mIndex].image, qed.questReward[mIndex].assetType != 3);
            dialog.SetNum(qed.questReward[mIndex].num);
            dialog.SetMessage(qed.questReward[mIndex].message);
        }
    }

    /// <summary>
    /// Steps through the rewards one per closed dialog. With three rewards, the third close bumps
    /// mIndex to 3, which is not below the length, so the dialog is ended and the frame slides in.
    /// </summary>
    private void QUEST_REWARD_Proc() {
        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        if (qed.questReward != null) {
            if (QuestRewardDialog.GetInstance().IsEnd() == true) {
                // The pre-increment moves mIndex to the next reward before the length check.
                if (qed.questReward.Length > ++mIndex) {
                    QuestRewardDialog.GetInstance().SetImage(qed.questReward[mIndex].image, qed.questReward[mIndex].assetType != 3);
                    QuestRewardDialog.GetInstance().SetNum(qed.questReward[mIndex].num);
                    QuestRewardDialog.GetInstance().SetMessage(qed.questReward[mIndex].message);
                } else {
                    QuestRewardDialog.GetInstance().EndDialog();
                    mResultMode.Set(RESULT_STATE.FRAME_IN);
                }
            }
        } else {
            mResultMode.Set(RESULT_STATE.FRAME_IN);
        }
    }

    private void QUEST_REWARD_Term() {
    }

    /// <summary>
    /// The frame starts at x = -840 from scene00_Enter and the sound plays as it moves.
    /// </summary>
    private void FRAME_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 22);
    }

    private void FRAME_IN_Proc() {
        // For example, x = -840 * (1 - par) gives -840 at par 0, -420 at par 0.5 and 0 once par is
        // clamped to 1 after 6 frames. The stage holds until 25 frames have passed.
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mFrameInTime;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mFrameTrns.localPosition;
        trnsPos.x = -840f * (1 - par);
        mFrameTrns.localPosition = trnsPos;

        if (mCount >= mFrameInTime2) {
            mResultMode.Set(RESULT_STATE.TITLE_IN);
        }
    }

    /// <summary>
    /// Snaps the frame exactly to x = 0, since the last counted frame may not land on par 1.
    /// </summary>
    private void FRAME_IN_Term() {
        Vector3 trnsPos = mFrameTrns.localPosition;
        trnsPos.x = 0f;
        mFrameTrns.localPosition = trnsPos;
    }

    private void TITLE_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 56);
    }

    private void TITLE_IN_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mTitleInTime;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mTitleTrns.localPosition;
        // Offset from the saved title position rather than from 0, so the title ends where the
        // scene placed it.
        trnsPos.x = -840f * (1 - par) + mTitleTrnsPos.x;
        mTitleTrns.localPosition = trnsPos;

        if (mCount >= mTitleInTime2) {
            mResultMode.Set(RESULT_STATE.MEMBER_IN);
        }
    }

    /// <summary>
    /// Restores the saved title position exactly.
    /// </summary>
    private void TITLE_IN_Term() {
        mTitleTrns.localPosition = mTitleTrnsPos;
    }

    private void MEMBER_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 22);
    }

    /// <summary>
    /// Member slides in from the right while navi slides in from the left, both over 6 frames. The
    /// stage moves on at 26 frames.
    /// </summary>
    private void MEMBER_IN_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mMemberInTime;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mMemberTrns.localPosition;
        trnsPos.x = 840f * (1 - par);
        mMemberTrns.localPosition = trnsPos;

        trnsPos = mNaviTrns.localPosition;
        trnsPos.x = -840f * (1 - par) + mNaviTrnsPos.x;
        mNaviTrns.localPosition = trnsPos;


        if (mCount >= mMemberInTime2) {
            mResultMode.Set(RESULT_STATE.UP_DACHIDO);
        }
    }

    /// <summary>
    /// Member is snapped to x = 0 and navi back to its saved position.
    /// </summary>
    private void MEMBER_IN_Term() {
        Vector3 trnsPos = mMemberTrns.localPosition;
        trnsPos.x = 0f;
        mMemberTrns.localPosition = trnsPos;

        mNaviTrns.localPosition = mNaviTrnsPos;
    }

    /// <summary>
    /// Turns on the rising icon for each slot that has a card and gained positive experience.
    /// </summary>
    private void UP_DACHIDO_Init() {
        // アイコンの表示/非表示の切替をする
        int dachiSum = 0; // 大地度
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        for (int i = 0; i < mCards.Length; ++i) {
            // 主力カードのあるやつだけ処理する
            if (mCards[i].mCardID <= 0 || qed.DachiList[i].exp <= 0) {
                continue;
            }
            dachiSum += qed.DachiList[i].exp;
            mUpIcons[i].gameObject.SetActive(true);
        }
        mCount = 0f;
        mCount2 = 0f;
    }

    /// <summary>
    /// Counts each slot's kizuna value from its pre-quest level up to its current level over 60
    /// frames, animates the rising icons, then reveals the sum labels.
    /// </summary>
    private void UP_DACHIDO_Proc() {
        // Returning here also stops the counters, so the animation pauses while a common dialog is
        // open.
        if (CommonDialog.GetInstance().IsShow()) return;

        mCount += Time.deltaTime * 1000f / 16.667f;
        mCount2 += Time.deltaTime * 1000f / 16.667f;

        // 主力カードの取得
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }

        // mCountによって変動させるやつ
        float par = mCount / (float)mUpDachidoTime1;
        if (par > 1f) {
            par = 1f;
        }

        // 上昇値をmCount / mUpDachidoTime1で重み付けする
        for (int i = 0; i < mCards.Length; ++i) {
            if (qed.DachiList[i] == null) continue;
            
            // この式じゃないといけない
            int dachiExp = qed.DachiList[i].exp;
            // Truncated share of the gain. For example, exp 30 at mCount 30 gives par 0.5 and
            // shows +15, then +30 from frame 60 on.
            int dachiExpByte = (int)((float)dachiExp * par);

            setKizunaPoint(i, qed.DachiList[i].current_kizuna_point - qed.DachiList[i].exp + dachiExpByte, qed.DachiList[i].max_kizuna_point, dachiExpByte);

            Vector3 trnsPos = mUpIcons[i].localPosition;
            // The icon cycles through 19 one-pixel steps upward from y = -76, repeating every 19
            // frames.
            int val = (int)mCount % (9 + 10);
            trnsPos.y = -76 + val;
            mUpIcons[i].localPosition = trnsPos;
            UISprite spr = mUpIcons[i].gameObject.GetComponent<UISprite>();
            // Opacity is 1 for val up to 11 and then fades: val 14 gives about 0.57 and val 18
            // gives 0.
            float col = 1 - (val - 11) / 7f;
            if (col < 0f) {
                col = 0f;
            } else if (col > 1f) {
                col = 1f;
            }
            spr.color = new Color(1f, 1f, 1f, col);
            
            // Once the displayed value reaches the maximum the icon is hidden, matching
            // setKizunaPoint switching that slot to its max marker.
            if (qed.DachiList[i].current_kizuna_point - qed.DachiList[i].exp + dachiExpByte == qed.DachiList[i].max_kizuna_point) {
                spr.color = new Color(1f, 1f, 1f, 0f);
            }
        }

        // The reveals and the exit all compare against cumulative times: 60, then 70, then 90
        // frames.
        if (mCount > mUpDachidoTime1) {
            mDachidoSumTrns.gameObject.SetActive(true);
        }

        if (mCount > (mUpDachidoTime1 + mUpDachidoTime2)) {
            mDachiExpValue.gameObject.SetActive(true);
        }

        
        if (mCount > (mUpDachidoTime1 + mUpDachidoTime2 + mUpDachidoTime3)) {
            mResultMode.Set(RESULT_STATE.UP_QUEST_EXP);
        }
    }

    /// <summary>
    /// Hides every slot's +gain label and rising icon before the total experience stages.
    /// </summary>
    private void UP_DACHIDO_Term() {
        // アップ処理をなしにする
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);

        for (int cnt=0; cnt<mCards.Length; ++cnt) {
            mCharas[cnt].FindChild("Up").gameObject.SetActive(false);
            mUpIcons[cnt].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opening callback for the bonus dialog shown in MABU_BONUS_Proc. It treats the incoming
    /// comment as a format string and fills it with the slot's name, bonus and bonus_count. Title
    /// and button texts are left untouched.
    /// </summary>
    private void OpeningMabuFunction(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) {

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }

        // コメント
        string oldComment = comment;
        // The dialog text is expected to use placeholders {0}, {1} and {2} in that order.
        string newComment = string.Format(oldComment, qed.DachiList[mMabuIndex].name,
                                                 qed.DachiList[mMabuIndex].bonus, qed.DachiList[mMabuIndex].bonus_count);

        comment = newComment;
    }

    private void ClosedMabuFunction() {

    }

    /// <summary>
    /// Shows the quest experience row; its value appears after 10 frames and the stage ends after
    /// 24.
    /// </summary>
    private void UP_QUEST_EXP_Init() {
        // クエスト経験値
        mCount = 0f;
        mQuestExp.gameObject.SetActive(true);
        
    }

    private void UP_QUEST_EXP_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;

        if (mCount > mUpQuestExpTime1) {
            mQuestExpValue.gameObject.SetActive(true);
        }

        if (mCount > (mUpQuestExpTime1 + mUpQuestExpTime2)) {
            mResultMode.Set(RESULT_STATE.TOTAL_BASE_IN);
        }
    }

    private void UP_QUEST_EXP_Term() {
    }

    /// <summary>
    /// The total base panel slides in over 6 frames and the stage moves on after 20.
    /// </summary>
    private void TOTAL_BASE_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 23);
    }

    private void TOTAL_BASE_IN_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mTotalBaseInTime1;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mTotalBaseTrns.localPosition;
        trnsPos.x = -840f * (1 - par);
        mTotalBaseTrns.localPosition = trnsPos;


        if (mCount > (mTotalBaseInTime1 + mTotalBaseInTime2)) {
            mResultMode.Set(RESULT_STATE.TOTAL_VALUE_IN);
        }
    }

    private void TOTAL_BASE_IN_Term() {
        Vector3 trnsPos = mTotalBaseTrns.localPosition;
        trnsPos.x = 0f;
        mTotalBaseTrns.localPosition = trnsPos;
    }

    /// <summary>
    /// The total value panel slides in over 6 frames and the stage moves on after 41.
    /// </summary>
    private void TOTAL_VALUE_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 56);
    }

    private void TOTAL_VALUE_IN_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mTotalValueInTime1;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mTotalValueTrns.localPosition;
        trnsPos.x = -840f * (1 - par);
        mTotalValueTrns.localPosition = trnsPos;

        if (mCount > (mTotalValueInTime1 + mTotalValueInTime2)) {
            mResultMode.Set(RESULT_STATE.DISP_ORE_RANK);
        }
    }

    private void TOTAL_VALUE_IN_Term() {
        Vector3 trnsPos = mTotalValueTrns.localPosition;
        trnsPos.x = 0f;
        mTotalValueTrns.localPosition = trnsPos;
    }
    /// <summary>
    /// The rank base shows at once, its text after 5 frames, and the stage ends after 10; DISP_BAR
    /// follows the same timing.
    /// </summary>
    private void DISP_ORE_RANK_Init() {
        mCount = 0f;
        mOreRankBase.SetActive(true);
    }

    private void DISP_ORE_RANK_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;

        if (mCount > mDispOreRankTime1) {
            mOreRankText.SetActive(true);
        }
        if (mCount > (mDispOreRankTime1 + mDispOreRankTime2)) {
            mResultMode.Set(RESULT_STATE.DISP_BAR);
        }
    }

    private void DISP_ORE_RANK_Term() {
    }

    private void DISP_BAR_Init() {
        mCount = 0f;
        mBarBase.SetActive(true);
        
    }

    private void DISP_BAR_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;

        if (mCount > mDispBarTime1) {
            mBarText.SetActive(true);
        }
        if (mCount > (mDispBarTime1 + mDispBarTime2)) {
            mResultMode.Set(RESULT_STATE.FILL_GAUGE);
        }
    }

    private void DISP_BAR_Term() {
    }

    /// <summary>
    /// The gauge fill restarts its own counter at 0.
    /// </summary>
    private void FILL_GAUGE_Init() {
        mCount = 0f;
    }

    /// <summary>
    /// Over 12 frames, counts the gained experience onto prevExp and walks expList to find the
    /// level the running total falls in. It updates the rank, the amount to next and the gauge each
    /// frame.
    /// </summary>
    private void FILL_GAUGE_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        UserAccountData pad = GameContext.instance.mPlayerData;
        int oreRank = pad.Lv;
        if (qed.rankUpData != null) {
            oreRank = qed.rankUpData.oldLv;
        }
        // Equals the quest total, because mClearExp was derived as Exp minus mDachiExpSum.
        int gainedExp = (mClearExp + mDachiExpSum);

        // gainedExpとmCountを用いて、
        float par = mCount / mFillGaugeTime;
        if (par > 1f) {
            par = 1f;
        }

        int accountGainedExp = (int)(gainedExp * par);

        // 俺ランクのの現在のゲージと、残り必要経験値の計算
        int resultListPos = 0;
        float gおgauge = 0f;
        int rest = 0;
        // Each boundary passed raises the shown rank by one. expList must hold a bound above
        // prevExp plus the full gain, or the index runs past its end.
        while (true) {
            // Example: expList 100, 200 and 350 with prevExp 150 and gain 120 give a total of 270.
            // The first bound leaves rest -70, so the rank rises; the next leaves rest 80, and the
            // gauge is (270-200)/(350-200), about 0.47.
            rest = qed.expList[resultListPos + 1] - (qed.prevExp + accountGainedExp);
            // Landing exactly on a bound gives rest 0, which counts as reaching the next level.
            if (rest > 0) {
                gおgauge = (float)(qed.prevExp + accountGainedExp - qed.expList[resultListPos]) / (float)(qed.expList[resultListPos + 1] - qed.expList[resultListPos]);
                break;
            }
            ++resultListPos;
            ++oreRank;
        }

        setOreRank(oreRank);
        setToNext(rest);
        setExp(mDachiExpSum, mClearExp, mClearExp + mDachiExpSum);
        // SetValue2 takes the fraction scaled by 1000, so 0.467 is passed as 466.
        mDachiGauge.SetValue2((int)(gおgauge * 1000f));

        if (mCount >= mFillGaugeTime) {
            mResultMode.Set(RESULT_STATE.MABU_BONUS);
        }
    }

    private void FILL_GAUGE_Term() {
    }

    /// <summary>
    /// Finds the first slot with a card and nonzero experience. If there is none, mDachiIndex stays
    /// 0.
    /// </summary>
    private void MABU_BONUS_Init() {
        mCount = 0f;

        mDachiIndex = 0;

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);
        for (int i = 0; i < mCards.Length; ++i) {
            if (mCards[i].mCardID < 0 || qed.DachiList[i].exp == 0) {
                continue;
            }
            mDachiIndex = i;
            break;
        }
    }

    /// <summary>
    /// Handles one slot per call: shows the bonus dialog if the slot's be_mabu is set, then moves
    /// to the next qualifying slot, or to BUTTON_IN after the last.
    /// </summary>
    private void MABU_BONUS_Proc() {
        // While a dialog is executing nothing advances, so each bonus dialog is closed before the
        // next slot is examined.
        if (CommonDialog.GetInstance().IsExec()) {
            return;
        }

        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        int deckNum = GameContext.instance.mPlayerData.CurrentDeck;
        _Card.CardData[] mCards = GameContext.instance.GetDeckMainCardData(deckNum);
        // Slot 0 is examined even when MABU_BONUS_Init found no qualifying slot.
        if (qed.DachiList[mDachiIndex].be_mabu != 0) {
            mMabuIndex = mDachiIndex;
            CommonDialog.GetInstance().SetOpeningCallBack(OpeningMabuFunction);
            CommonDialog.GetInstance().SetClosedCallBack(ClosedMabuFunction);
            CommonDialog.GetInstance().Show(24);
        }

        bool f = true;
        // The search starts after the current slot, so each qualifying slot is visited once in
        // index order.
        for (int i = mDachiIndex + 1; i < mCards.Length; ++i) {
            if (mCards[i].mCardID < 0 || qed.DachiList[i].exp == 0) {
                continue;
            }
            mDachiIndex = i;
            f = false;
            break;
        }

        if (f) {
            mDachiIndex = 0;
            mResultMode.Set(RESULT_STATE.BUTTON_IN);
        }
    }

    private void MABU_BONUS_Term() {
    }

    /// <summary>
    /// Also starts the navi rotation tween, which nothing in this class turns off again.
    /// </summary>
    private void BUTTON_IN_Init() {
        mCount = 0f;
        GameContext.instance.playSE(AudioDB.Category.Game, 22);
        mTweenRotateNavio.enabled = true;
    }

    private void BUTTON_IN_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mButtonInTime;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mButtonTrns.localPosition;
        trnsPos.x = -840f * (1 - par);
        mButtonTrns.localPosition = trnsPos;

        // The button finishes sliding after 6 frames, but the stage waits with no time limit for
        // GoNext.
        if (mCanGo == true) {
            mResultMode.Set(RESULT_STATE.DACHIDO_OUT);
        }
    }

    private void BUTTON_IN_Term() {
    }

    /// <summary>
    /// The Dachi root slides out to the right: x = 840 * par, reaching 840 after 6 frames.
    /// </summary>
    private void DACHIDO_OUT_Init() {
        mCount = 0f;
    }

    private void DACHIDO_OUT_Proc() {
        mCount += Time.deltaTime * 1000f / 16.667f;
        float par = mCount / (float)mDachidoOutTime;
        if (par > 1f) {
            par = 1f;
        }
        Vector3 trnsPos = mDachiRoot.localPosition;
        trnsPos.x = 840 * par;
        mDachiRoot.localPosition = trnsPos;

        if (mCount > mDachidoOutTime) {
            QuestEndData qed = GameContext.instance.mQuestEndData;
            if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
            {
                qed.Copy(GameContext.instance.mBattleEndData);
            }
            // The rank-up cut-in runs only when the server reported a rank-up; otherwise the
            // sequence goes straight to the guest step.
            if (qed.rankUpData != null) {
                mResultMode.Set(RESULT_STATE.RANKUP_INIT);
            } else {
                mResultMode.Set(RESULT_STATE.GUEST);
            }
        }
    }

    /// <summary>
    /// The root is deactivated once it is fully off screen.
    /// </summary>
    private void DACHIDO_OUT_Term() {
        mDachiRoot.gameObject.SetActive(false);
    }

    // 俺ランクアップカットインを表示し、
    // 1秒後に左右のステータスをそれぞれ表示する
    private void RANKUP_INIT_Init() {
        mRankupRoot.gameObject.SetActive(true);
        mRankupCut01.gameObject.SetActive(true);

        QuestEndData qed = GameContext.instance.mQuestEndData;
        
        setRankUpTextAll(qed.rankUpData.newLv,
            qed.rankUpData.oldStamina, qed.rankUpData.newStamina,
            qed.rankUpData.oldCost, qed.rankUpData.newCost,
            qed.rankUpData.oldRespect, qed.rankUpData.newRespect,
            qed.rankUpData.oldSupport, qed.rankUpData.newSupport,
            qed.rankUpData.oldSubdeckNum, qed.rankUpData.newSubdeckNum);
        
        GameContext.instance.playSE(AudioDB.Category.Game, 55);

        // アニメーションが直接書き替えられるのを防ぐために
        // アニメーションの最後の形にする
        Animation[] ani = mRankupRoot.gameObject.GetComponentsInChildren<Animation>();
        foreach(Animation a in ani){
            a.Sample();
        }
        
    }

    /// <summary>
    /// Each frame keeps the skip label folder 170 units above the animated frame and at its scale,
    /// so it follows the cut-in. The stage has no exit of its own; endRankup moves on.
    /// </summary>
    private void RANKUP_INIT_Proc() {
        Vector3 trns = mRankupFrame.localPosition;
        Vector3 scale = mRankupFrame.localScale;
        Vector3 this_trns = new Vector3(0, 170, 0);
        mRankupLabelFolder.gameObject.transform.localPosition = trns + this_trns;
        mRankupLabelFolder.gameObject.transform.localScale = scale;
    }

    private void RANKUP_INIT_Term() {
        mRankupRoot.gameObject.SetActive(false);
        mRankupCut01.gameObject.SetActive(false);
    }

    private void RANKUP_Init() {
        
    }

    private void RANKUP_Proc() {
    }

    private void RANKUP_Term() {
    }

    /// <summary>
    /// Public exit from the rank-up display; it moves to GUEST from whatever stage is current.
    /// </summary>
    public void endRankup() {
        mResultMode.Set(RESULT_STATE.GUEST);
    }

    
    
    /// <summary>
    /// The guest panel is shown only in story mode with helper data that allows respect and with
    /// guild respect enabled for the player. Any other case ends the sequence at once.
    /// </summary>
    private void GUEST_Init() {

        QuestHelperPlayerData helperData = GameContext.instance.mPlayerStat.mStageID.getQuestHelperData();
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_STORY
            && helperData != null && helperData.canRespect == true
            && GameContext.instance.mPlayerData.EnableGuildRespect == true)
        {
            string publicId = GameContext.instance.mPlayerStat.mStageID.getQuestHelperPublicId();
            GuestPanel.GetInstance().SetPublicId(publicId);
            GuestPanel.GetInstance().SetName(helperData.Name);
            GuestPanel.GetInstance().SetGuildName(helperData.GuildName);
            GuestPanel.GetInstance().SetLeaderCard(helperData.LeaderCardData);
            GuestPanel.GetInstance().EnableBackGround(false);
            // Closing the panel is the only way this stage ends, because GUEST_Proc does nothing.
            GuestPanel.GetInstance().SetClosedCallBack(guestPanelClosedFunc);
            GuestPanel.GetInstance().Show();
        } else {
            mResultMode.Set(RESULT_STATE.END);
        }
        
    }

    private void GUEST_Proc() {
    }

    private void GUEST_Term() {

    }

    private void guestPanelClosedFunc() {
        mResultMode.Set(RESULT_STATE.END);
    }

    /// <summary>
    /// Reports "end" to the enclosing state once, on entry.
    /// </summary>
    private void END_Init() {
        send("end");
    }

    private void END_Proc() {
    }

    private void END_Term() {
    }

    private void DUMMY_Init() {

    }

    /// <summary>
    /// Waits for GoNext. With a rank-up it reports "yes" and turns the page from the Dachi view to
    /// the LevelUp view; otherwise it reports "end".
    /// </summary>
    private void DUMMY_Proc() {

        if (mCanGo == true) {
            QuestEndData qed = GameContext.instance.mQuestEndData;
            if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
            {
                qed.Copy(GameContext.instance.mBattleEndData);
            }
            Fusion.PageChanger page = mDachiDoUp.gameObject.GetComponent<Fusion.PageChanger>();
            if (qed.rankUpData != null) {
                send("yes");
                page.mSecondPage = mLevelUp.gameObject;
                page.StartPageChange();
            } else {
                send("end");
            }
        }

    }

    private void DUMMY_Term() {

    }

    /// <summary>
    /// Polls each pending card pack, then advances the current result stage.
    /// </summary>
    public void scene00_Update() {
        for (int cardPackCnt = 0; cardPackCnt < mCardPacks.Length; ++cardPackCnt) {
            if (mCardPacks[cardPackCnt] != null) {
                mCardPacks[cardPackCnt].Update();
                // Once a texture is ready it is copied to the slot's thumbnail and the pack is
                // dropped, so each slot is assigned once and no longer polled.
                if (mCardPacks[cardPackCnt].GetTexture() != null) {
                    UITexture thumbSprite = mThumbnails[cardPackCnt].gameObject.GetComponent<UITexture>();
                    thumbSprite.mainTexture = mCardPacks[cardPackCnt].GetTexture();

                    mCardPacks[cardPackCnt] = null;
                }
            }
        }

        mResultMode.Proc();
    }

    /// <summary>
    /// Drops the packs and thumbnail references; scene00_Update must not run again until
    /// scene00_Enter rebuilds them.
    /// </summary>
    public void scene00_Exit() {

        for (int cardPackCnt = 0; cardPackCnt < mCardPacks.Length; ++cardPackCnt) {
            mThumbnails[cardPackCnt] = null;
            mCardPacks[cardPackCnt] = null;
        }

        mThumbnails = null;
        mCardPacks = null;
    }

    public void scene01_Enter() {
    }

    public void scene01_Update() {
    }

    public void scene01_Exit() {
    }

    /// <summary>
    /// Fills the LevelUp texts only when a rank-up exists, then waits for GoNext in scene02_Update
    /// before reporting "ok".
    /// </summary>
    public void scene02_Enter() {
        mCanGo = false;
        QuestEndData qed = GameContext.instance.mQuestEndData;
        if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            qed.Copy(GameContext.instance.mBattleEndData);
        }
        if (qed.rankUpData != null) {
            setRankUpText(qed.rankUpData.newLv);
            setStaminaUpText(qed.rankUpData.oldStamina, qed.rankUpData.newStamina);
            setSubdeckText(qed.rankUpData.oldSubdeckNum, qed.rankUpData.newSubdeckNum);
        }
    }

    public void scene02_Update() {
        if (mCanGo == true) {
            send("ok");
        }
    }

    public void scene02_Exit() {
    }

    // ----

    private void setKizunaPoint(int index, int val, int max, int up) {
        UILabel label = mCharas[index].FindChild("Info/Value").gameObject.GetComponent<UILabel>();
        if (val != max) {
            label.text = val.ToString() + "/" + max.ToString();
            if (up != 0) {
                label = mCharas[index].FindChild("Up").gameObject.GetComponent<UILabel>();
                label.gameObject.SetActive(true);
                label.text = "+" + up.ToString();
            }
        } else {
            label.text = string.Empty;
            mCharas[index].FindChild("max").gameObject.SetActive(true);
            label = mCharas[index].FindChild("Up").gameObject.GetComponent<UILabel>();
            label.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the three experience labels; clear and Dachi get a leading "+" and the total does
    /// not.
    /// </summary>
    private void setExp(int dachiExp, int clearExp, int totalExp) {
        UILabel label = transform.FindChild("DachiDo/Info/clear/clearExpValue").gameObject.GetComponent<UILabel>();
        label.text = "+" + clearExp.ToString();
        label = transform.FindChild("DachiDo/Info/dachido/dachiExpValue").gameObject.GetComponent<UILabel>();
        label.text = "+" + dachiExp.ToString();
        label = transform.FindChild("DachiDo/Info/total/text/totalValue").gameObject.GetComponent<UILabel>();
        label.text = totalExp.ToString();
    }

    private void setToNext(int toNext) {
        UILabel label = transform.FindChild("DachiDo/Info/rank/exp/Next").gameObject.GetComponent<UILabel>();
        label.text = "次のレベルまで　" + toNext.ToString();
    }

    private void setRankUpText(int newLv) {
        UILabel label = transform.FindChild("LevelUp/RunkUpText").gameObject.GetComponent<UILabel>();
        label.text = "俺ランクが" + newLv.ToString() + "になりました";
    }

    private void setStaminaUpText(int oldStamina, int newStamina) {
        UILabel label = transform.FindChild("LevelUp/StaminaUpText").gameObject.GetComponent<UILabel>();
        label.text = "体力:" + oldStamina.ToString() + "→" + newStamina.ToString();
    }

    private void setSubdeckText(int oldNum, int newNum) {
        UILabel label = transform.FindChild("LevelUp/SubdeckUp").gameObject.GetComponent<UILabel>();
        label.text = "応援部隊:" + oldNum.ToString() + "→" + newNum.ToString();
    }

    /// <summary>
    /// The left column lists the old stamina, cost, respect, support and subdeck values, one per
    /// line. The right column lists the new ones in the same order, each prefixed with an NGUI
    /// color tag: yellow fff600 when the value changed and white when it did not.
    /// </summary>
    private void setRankUpTextAll(int newLv, int oldStamina, int newStamina, int oldCost, int newCost, int oldRespect, int newRespect, int oldSupport, int newSupport, int oldNum, int newNum)
    {        
        mRankupRankLabel.text = newLv.ToString();

        mRankupSrcLabel.text = oldStamina.ToString() + "\n"
            + oldCost.ToString() + "\n"
            + oldRespect.ToString() + "\n"
            + oldSupport.ToString() + "\n"
            + oldNum.ToString();
        
        mRankupDstLabel.text = (oldStamina != newStamina ? "[fff600]" : "[ffffff]") + newStamina.ToString() + "\n"
             + (oldCost != newCost ? "[fff600]" : "[ffffff]") + newCost.ToString() + "\n"
            + (oldRespect != newRespect ? "[fff600]" : "[ffffff]") + newRespect.ToString() + "\n"
            + (oldSupport != newSupport ? "[fff600]" : "[ffffff]") + newSupport.ToString() + "\n"
            + (oldNum != newNum ? "[fff600]" : "[ffffff]") + newNum.ToString();
        
    }

    private void setOreRank(int rank) {
        mOreRankLabel.text = "現在の俺ランク " + rank;
    }
    /// <summary>
    /// Reports the encounter flag recorded in Init_Enter as "TRUE" or "FALSE".
    /// </summary>
    public void IsEncountBattle_Update()
    {
        string flag = "FALSE";
        if (mIsEndountBattle)
        {
            flag = "TRUE";
        }
        send(flag);
    }

    /// <summary>
    /// The prefab is loaded from Resources and parented under mBGTransform only if no instance
    /// exists yet.
    /// </summary>
    public void EncountDisp_Enter()
    {
        if (mNewChallenger == null)
        {
            GameObject encountPrefab = Resources.Load("QuestResult/NewChallengerPrefab") as GameObject;
            mNewChallenger = Instantiate(encountPrefab) as GameObject;
            mNewChallenger.transform.parent = mBGTransform.transform;
        }
    }

    /// <summary>
    /// Destroys the instance and clears the field so a later EncountDisp_Enter creates a fresh one.
    /// </summary>
    public void EncountDisp_Exit()
    {
        if (mNewChallenger != null)
        {
            Destroy(mNewChallenger);
            mNewChallenger = null;
        }
    }
    /// <summary>
    /// The flag is fixed at true, so this always reports "TRUE".
    /// </summary>
    public void IsGuestDataDisp_Update()
    {
        bool isGuestDataDisp = true;

        if (isGuestDataDisp)
        {
            send("TRUE");
        }
        else
        {
            send("FALSE");
        }
    }
    public void GuestDataDisp_Enter()
    {

    }
    public void GuestDataDisp_Update()
    {
        send("ok");
    }

    public void GuestDataDisp_Exit()
    {

    }

    /// <summary>
    /// The exit message goes to the game controller rather than through send: "TRUE" after an
    /// encounter battle, "ok" otherwise.
    /// </summary>
    public void Exit_Enter()
    {
        GameControllerScript ctrl = GameContext.instance.getGameControllerScript();
        if (mIsEndountBattle)
        {
            ctrl.sendOkMessage("TRUE");
        }
        else
        {
            ctrl.sendOkMessage("ok");
        }
    }

    /// <summary>
    /// The error display state reports "ok" immediately on entry.
    /// </summary>
    public void ErrDIsp_Enter()
    {
        send("ok");
    }

}
