/*
 * Runs the main screen. Tab and panel navigation is forwarded to PanelHolderScript, and the
 * matching menu button is relit after each change. The top status bar (name, level, experience,
 * currencies, battle tickets, guild emblem, stamina) follows the player data. Each frame, Update
 * compares live data with the snapshot in mMainTopData.recordeData and rebuilds the whole bar only
 * when something differs; otherwise it refreshes just the stamina. Background reports are polled
 * one request at a time: background_requestkey holds the pending key, blocks new requests until
 * the callback clears it, and is aborted in OnDestroy.
 */
using UnityEngine;
using System.Collections;

//メイン画面スクリプト
public class MainScreenScript : MonoBehaviour
{
    public PanelStateScript mPanelStateScript;

    //デフォルトで表示させるTabPrefab
    public GameObject mDefaultTabObj;

    //生成表示に使用するプレハブ
    public GameObject mTabHolder;

    //パネルフォルダー
    public PanelHolderScript mPanelHolderScript;

    //ステータスアップポイントを分配するためのクラス
    public PanelAddStatScript mPanelAddStatScript;

    //バックグラウンド
    public MainBackGroundCtrlScript mMainBackGroundCtrlScript;

    //表示に使うグリッド
    public MainTop mMainTopData = new MainTop();

    public UIGrid_bis mUIGrid_bis;

    //バトルパネルなどを表示するプレイフィールド座標
    public Transform mFrontPanel;

    //オーバーレイ表示をしたい場合はここを使う
    public Transform mFrontTopPanel;

    public ADLinerScript mADLinerScript;

    public HelpPanelScript mHelpPanelScript;

    //ボタンスクリプト
    public MenuButtonScript[] mMenuButtonScript;

    //メインカメラ
    public Camera mMainCamera;

    /// <summary>
    /// ギルドエンブレム用ローダー
    /// </summary>
    private AssetBundleManager.AssetBundleLoading guildEmblemLoader;

    /// <summary>
    /// 背景更新用リクエストキー
    /// </summary>
    private string background_requestkey;

    public UIScrollView mUIScrollView;
    public HowToMngScript mHowToMngScript;
    public UIPanel mSidebarPanel;
    public UISprite mBarRear;
    public UISprite mBarFront;
    public UIPanel mScrollBarPanel;
    public UIScrollBar mScrollBar;

    /// <summary>
    /// mScrollValue is the scroll value seen last frame. mScrollAlpha is a countdown set to 3 on
    /// any movement and clamped to 1 for display.
    /// </summary>
    float mScrollValue;
    float mScrollAlpha;

    void Awake()
    {
    }

    void Start()
    {
        MainTopInit();
    }

    void Update()
    {
        // The top bar check runs first, then the background report poll, then the scroll bar fade.
        MainTopUpdate();
        MainBackGroundUpdate();
        updateScrollBar();
    }

    void OnDestroy()
    {
        if (string.IsNullOrEmpty(this.background_requestkey) == false)
        {
            // Aborts the pending background request only while the ServerManager singleton still
            // exists.
            if (MonoBehaviourSingleton<ServerManager>.IsInstance() == true && this.background_requestkey != null)
            {
                MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(this.background_requestkey);
            }
            this.background_requestkey = null;
        }
    }

    public void init()
    {
        //タブの選択待機状態に
        mPanelHolderScript.makeDefaultTab();
        // Resets the background to mode 1 and hides the tiger object, alongside the default tab.
        mMainBackGroundCtrlScript.init();

        mHelpPanelScript.gameObject.SetActive(false);
        mADLinerScript.refreshData();
    }

    public void close()
    {
        cleanPanel();
    }

    //パネルの掃除
    public void cleanPanel()
    {
        if (mPanelHolderScript != null)
        {
            //タブ表示フォルダー削除
            GameContext.instance.cleanTabHolder();
            //パネルフォルダー内容を見つけ次第削除をする
            mPanelHolderScript.cleanPanel();
        }
    }

    //タブを生成する
    public void makeTab(PanelButtonState state)
    {
        //前面、背面から見つけ次第削除する
        mPanelHolderScript.makeTab(state);
        // Relights the menu buttons to match the state the holder is in after the change.
        currentButtonCheck();
    }

    //パネルを生成する
    //前のパネルを削除せずに遷移するときはoldTransに前のパネルデータを入れておく必要がある
    public bool makePanel(Transform trans, Transform oldTrans = null)
    {
        mPanelHolderScript.makePanel(trans, oldTrans);
        // Same relight as in makeTab, so the highlighted button always follows the current state.
        currentButtonCheck();


        return true;
    }

    //パネルを戻す
    public bool returnPanel(Transform trans)
    {
        mPanelHolderScript.returnPanel(trans);
        currentButtonCheck();


        return true;
    }

    //戻るボタンを押した
    public void pressRevButton()
    {
        if (mPanelHolderScript != null)
        {
            mPanelHolderScript.pressRevButton();
        }
    }

    //jumpするぞ
    public bool jumpPanel(PanelState._Stat state)
    {
        return mPanelHolderScript.jumpPanel(state);
    }

    //Tabをゲットするぜ
    public GameObject getCurrentTab()
    {
        return mPanelHolderScript.getCurrentTab();
    }

    //現在のパネルのステータスを取得する
    public PanelState._Stat getCurrentStat()
    {
        return mPanelHolderScript.mCurrentStat;
    }

    //パネルステータスを取得する
    public PanelState._Stat getStat()
    {
        return mPanelHolderScript.mStat;
    }

    /// <summary>
    /// ヘルプボタンの有効を取得
    /// </summary>
    public bool enableGuideHelp( PanelState._Stat stat )
    {
        return mPanelHolderScript.enableGuideHelp( stat );
    }

    //QuestListPanel更新
    //ルーレットチェック、ミッションクリアチェック...ボスデッキ作ったかチェック関係
    public void updateQuestSelectPanelStatus()
    {
        if (mPanelHolderScript)
        {
            mPanelHolderScript.updateQuestSelectPanelStatus();
        }
    }

    public Transform getFrontPanel()
    {
        return mFrontPanel;
    }

    //ボタン点灯表示
    private void currentButtonCheck()
    {
        // Turns every button off first, so at most one stays lit.
        for (int i = 0; mMenuButtonScript.Length > i; i++)
        {
            mMenuButtonScript[i].onSprite(false);
        }

        PanelState._Stat state = mPanelHolderScript.getCurrentState();
        // Only states from _Battle through _Other light a button, at index state - 1; a state with
        // value 3 lights mMenuButtonScript[2]. Other states leave every button off.
        if (state >= PanelState._Stat._Battle && state <= PanelState._Stat._Other)
        {
            int id = (int)state - 1;
            mMenuButtonScript[id].onSprite(true);
        }
    }

    /// <summary>
    /// Rebuilds the whole top bar from the current player data and refreshes the snapshot. It runs
    /// from Start and whenever IsMainTopUpdate reports a difference.
    /// </summary>
    void MainTopInit()
    {
        if (mMainTopData == null)
        {
            AppDebug.LogError("Broken mainTopData");
            return;
        }

        if (GameContext.instance == null)
        {
            return;
        }
        UserAccountData user = GameContext.instance.mPlayerData;

        if (user == null)
        {
            return;
        }

        //EditCoinの更新
        int giftPoint = GameContext.instance.GetAssetCount(Item.CountGroup.GOLD_SKULL);
        mMainTopData.Cp = giftPoint;
        //コピー作成
        if (mMainTopData.recordeData == null)
        {
            mMainTopData.recordeData = new UserAccountData(user);
        }
        else
        {
            mMainTopData.recordeData.Copy(user);
        }

        // nextLv and thisLv act as thresholds, with thisLv 0 at level 1. If GetNextLvExp gives
        // 1000 for the current level and 600 for the previous one, and Exp is 800, the label reads
        // "あと 200" and the gauge is 200/400 = 0.5, so 70 of 140 pixels.
        int nextLv = GameContext.instance.GetNextLvExp(mMainTopData.recordeData.Lv);
        int thisLv = mMainTopData.recordeData .Lv > 1 ? GameContext.instance.GetNextLvExp(mMainTopData.recordeData .Lv - 1) : 0;
        int up = nextLv - mMainTopData.recordeData .Exp;

        //ユーザー名
        mMainTopData.mNameLabel.text = mMainTopData.recordeData.Name;
        //LV
        mMainTopData.mLvLabel.text = mMainTopData.recordeData.LvDispString;
        //LVあと..
        mMainTopData.mLvRemainLabel.text = "あと " + up.ToString();
        //経験値ゲージ
        float gauge = (float)(mMainTopData.recordeData.Exp - thisLv) / (float)(nextLv - thisLv);
        mMainTopData.mLvGauge.width = (int)((float)gauge * mMainTopData.lv_max_width);

        //ギルドIDがなければ異常EMBLEMIDを入れる
        string guildEmblemId = "_999999";
        if (GameContext.instance.mPlayerData.BelongGuld == true)
        {
            guildEmblemId = user.GuildEmblemId;
        }

        // Releases any earlier loader before starting a new one, so only one emblem download is
        // tracked and polled.
        if (this.guildEmblemLoader != null)
        {
            //もし以前に登録されたダウンロード機能があれば解除しておく
            AssetBundleManager.Release(this.guildEmblemLoader);
            this.guildEmblemLoader = null;
        }

        this.guildEmblemLoader = GuildEmblem.GetEmblemAssetLoader(guildEmblemId);
        AssetBundleManager.LoadStart<Texture2D>(this.guildEmblemLoader);

        Item.ItemAssetMstData mst = GameContext.instance.GetAssetMstByCountGroup(Item.CountGroup.BATTLE_TICKET);

        mMainTopData.battleTickt = GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_TICKET);
        // Shows the ticket count over the master maximum, such as "3/5".
        mMainTopData.mBattleTicket.text = mMainTopData.battleTickt.ToString() + "/" + mst.mMaxCount.ToString();
        mMainTopData.mSkullLabel.text = mMainTopData.Cp.ToString();
        mMainTopData.mZeniLabel.text = mMainTopData.recordeData.Gp.ToString();

        mMainTopData.mStaminaMaxValueLabel.text = "/" + mMainTopData.recordeData.MaxStamina.ToString();

        //スタミナ更新
        UpdateStamina();
    }

    void MainTopUpdate()
    {
        // A full rebuild happens only on a detected change; otherwise only stamina is refreshed,
        // since it changes with time alone.
        if (IsMainTopUpdate())
        {
            MainTopInit();
        }
        else
        {
            UpdateStamina();
        }
    }

    /// <summary>
    /// Besides deciding whether to rebuild, this check applies the emblem texture once it has
    /// loaded and resets the emblem parent's layer. It returns true when the skull count, Gp,
    /// tickets, emblem id, name, level, experience, stamina timestamp, max stamina or stamina
    /// differs from the snapshot.
    /// </summary>
    bool IsMainTopUpdate()
    {
        if (mMainTopData == null)
        {
            AppDebug.LogError("Broken mainTopData");
            return false;
        }

        //ギルドエンブレム
        //エンブレムの読み込み待ち(ホーム、エンブレム画像未取得解消)
        if (this.guildEmblemLoader != null)
        {
            // Polled every frame until the texture arrives; releasing and nulling the loader
            // afterwards stops the polling.
            Texture2D tex = AssetBundleManager.GetObject<Texture2D>(this.guildEmblemLoader);
            if (tex != null)
            {
                //エンブレムの読み込み完了
                //データを表示に反映
                mMainTopData.mGuildEmblemIcon.mainTexture = tex;
                //もうダウンロード確認する必要がないので、解除(ダウンロード完了しても毎フレーム確認するから重要)
                AssetBundleManager.Release(this.guildEmblemLoader);
                this.guildEmblemLoader = null;
            }
        }
        //　GuildEmblemIconにエンブレム取得前(ダウンロード中)のデフォルトエンブレムを表示
        if (mMainTopData.mGuildEmblemIcon.transform.parent != null)
        {
            // Forces the emblem's parent onto layer 0 every frame, whether or not the texture has
            // arrived.
            mMainTopData.mGuildEmblemIcon.transform.parent.gameObject.layer = 0;
        }

        if (GameContext.instance == null)
        {
            return false;
        }
        UserAccountData user = GameContext.instance.mPlayerData;

        if (user == null)
        {
            return false;
        }

        //EditCoinの更新
        int Cp = GameContext.instance.GetAssetCount(Item.CountGroup.GOLD_SKULL);
        if (mMainTopData.recordeData == null)
        {
            // Creates a missing snapshot and returns true, so MainTopInit fills the bar on the
            // same frame.
            mMainTopData.recordeData = new UserAccountData(user);
            return true;
        }

        if (Cp != mMainTopData.Cp)
            return true;

        if (user.Gp != mMainTopData.recordeData.Gp)
            return true;

        int battle = GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_TICKET);

        if (battle != mMainTopData.battleTickt)
            return true;

        if (user.GuildEmblemId != mMainTopData.recordeData.GuildEmblemId)
            return true;

        if (user.Name != mMainTopData.recordeData.Name)
            return true;

        if (user.Lv != mMainTopData.recordeData.Lv)
            return true;
        if (user.Exp != mMainTopData.recordeData.Exp)
            return true;

        if (user.StaminaLastDateTime != mMainTopData.recordeData.StaminaLastDateTime)
            return true;

        if (user.MaxStamina != mMainTopData.recordeData.MaxStamina)
            return true;

        if (user.Stamina != mMainTopData.recordeData.Stamina)
            return true;

        return false;
    }

    /// <summary>
    /// Takes current stamina from the player data and the system recovery time. With 30 of 120 and
    /// a 140-pixel bar, the gauge is 0.25 * 140 = 35 pixels. At full stamina the label reads "MAX";
    /// otherwise its text depends on staminaState.
    /// </summary>
    private void UpdateStamina()
    {
        if (GameContext.instance == null)
        {
            return;
        }

        if (GameContext.instance.mPlayerData == null)
        {
            return;
        }

        int stamina = GameContext.instance.mPlayerData.GetCurrentStamina(
            GameContext.instance.mSystemData.StaminaRecoveryTime);

        mMainTopData.mStaminaValueLabel.text = stamina.ToString();

        float gauge = (float)stamina / (float)GameContext.instance.mPlayerData.MaxStamina;

        int width = (int)(gauge * mMainTopData.stamina_max_width);
        mMainTopData.mStaminaGauge.width = width;

        if (stamina == GameContext.instance.mPlayerData.MaxStamina)
        {
            mMainTopData.mStaminaMaxRemainTimeLabel.text = "MAX";
        }
        else
        {
            // Each mode reads its time from the snapshot, not the live player data.
            switch (mMainTopData.staminaState)
            {
                case MainTop.STAMINA_DISP.REMAIN_TOTAL:
                    mMainTopData.mStaminaMaxRemainTimeLabel.text = "あと " +
                        mMainTopData.recordeData.GetRemainMaxStaminaString(GameContext.instance.mSystemData.StaminaRecoveryTime);
                    break;
                case MainTop.STAMINA_DISP.FULL_TIME:
                    mMainTopData.mStaminaMaxRemainTimeLabel.text = mMainTopData.recordeData.GetFullStaminaTimeString(
                        GameContext.instance.mSystemData.StaminaRecoveryTime) + "にMAX";
                    break;
                case MainTop.STAMINA_DISP.REMAIN_AT_NEXT:
                    mMainTopData.mStaminaMaxRemainTimeLabel.text = "次まで " + mMainTopData.recordeData.GetNextStaminaTimeString(
                        GameContext.instance.mSystemData.StaminaRecoveryTime);
                    break;
            }
        }
    }

    public void StaminaClick()
    {
        // Cycles REMAIN_TOTAL, REMAIN_AT_NEXT, FULL_TIME and back to REMAIN_TOTAL, wrapping modulo
        // the MAX count of 3.
        int ns = (int)mMainTopData.staminaState;
        ns = (ns + 1) % (int)MainTop.STAMINA_DISP.MAX;
        mMainTopData.staminaState = (MainTop.STAMINA_DISP)ns;
    }

    /// <summary>
    /// Sends a background report only when GameContext exists, no request is pending, the tutorial
    /// is finished and ReportSendData.IsUpdateCheck agrees. The response can flag a system data
    /// reload, and it updates the ticker, the menu badge counts and the ad liner.
    /// </summary>
    void MainBackGroundUpdate()
    {
        if (GameContext.Exists() == false)
        {
            return;
        }

        if (this.background_requestkey != null)
        {
            return;
        }

        if (GameContext.instance.mPlayerData == null)
        {
            return;
        }
        if (GameContext.instance.mPlayerData.TutorialEnd == false)
        {
            return;
        }
        if (ReportSendData.IsUpdateCheck(GameContext.instance.mSystemData))
        {
            //チェックしない
            GameContext.instance.mSystemDataUpdateReserve = false;
            //読み込みに行く
            System.Collections.Hashtable datainput = new System.Collections.Hashtable();
            ReportSendData data = new ReportSendData(GameContext.instance.mSession);
            JsonConverter.ToJsonFiled(data, ref datainput);

            datainput = SessionData.SetMasterVersion(datainput);
            // The session hash, with the master version added, is encoded in X_OR mode and
            // appended to the request path.
            string str = NetworkSecurity.JsonEncode(datainput, Ralnezo.Security.Mode.X_OR); //コードの暗号化
            //パス(後からの編集も大丈夫な様に文字列を作る)
            string path = "reportBackground/" + str;

            ServerModule module = new ServerModule(path, false);
            module.SetCallBackOnLoadEnd(
                (IServerModule m) =>
                {
                    ServerModule mod = m as ServerModule;
                    if (mod != null)
                    {
                        // On failure the error is only logged, and control still reaches the stamp
                        // and key reset below.
                        if (mod.Request.exception != null || ServerModule.isSuccess(mod) == false)
                        {
                            Debug.LogError(mod.Request.exception);
                        }
                        else if (ServerModule.isSuccess(mod) == true)
                        {
                            //成功
                            string str2 = mod.Request.response.Text;
                            AppDebug.Log(str2);
                            // The response text is decrypted with the same mode before it is
                            // parsed as a JSON hashtable.
                            string stdstr = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str2, null);
                            AppDebug.Log(stdstr);
                            Hashtable table = (Dorbetor.NewJSON.JsonDecode(stdstr) as Hashtable);

                            //マスタ更新チェック
                            if (ReportData.background_contains(table) == true)
                            {
                                GameContext.instance.mSystemDataUpdateReserve = true;
                            }

                            // 起動時にメッセージが届いているかチェック
                            if (AtomManager.isValidScheme())
                            {
                                GameContext.instance.mSystemDataUpdateReserve = true;
                            }

                            BackGroundReport.Ticker(ref GameContext.instance.ticker_string, table);
                            BackGroundReport.isMenuBadgeNum(ref GameContext.instance.mMenuBadgeNum, table);
                            mADLinerScript.refreshData();
                        }
                    }

                    // Runs on success and on failure, so the pending key always clears and the
                    // next poll can start once IsUpdateCheck allows.
                    ReportSendData.LoginUpdateStamp();
                    this.background_requestkey = null;

                     return true;
                 }
            );
            // The returned key marks the request as pending and blocks further polls until the
            // callback clears it.
            this.background_requestkey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
        }
    }

    int GetNowStamina(UserAccountData ud)
    {
        return ud.GetCurrentStamina(GameContext.instance.mSystemData.StaminaRecoveryTime);
    }

    public void OnClickHelpClose()
    {
        closeHelpWin();
    }

    //HelpWin表示
    public void openHelpWin(string webAddr)
    {
        mHelpPanelScript.setAddr(webAddr);
        mHelpPanelScript.gameObject.SetActive(true);
    }
    //HelpWin表示終了
    private void closeHelpWin()
    {
        mHelpPanelScript.gameObject.SetActive(false);
    }
    //サイドバーセット
    public void setSideBar(float size)
    {
        mSidebarPanel.gameObject.SetActive(true);
        Vector4 vec = mSidebarPanel.baseClipRegion;

        Vector3 tmp = mSidebarPanel.transform.position;
        tmp.y = mUIGrid_bis.transform.position.y -size;
        mSidebarPanel.transform.position = tmp;
        

        size += 64;
        float dlSize = GameContext.instance.mMainPanel.screenSize - size;
        vec.y = -(dlSize * 0.5f);
        vec.w = dlSize;
        mSidebarPanel.baseClipRegion = vec;

        mBarRear.height = (int)dlSize;
        mBarFront.height = (int)dlSize;
    }

    //スクロールバー初期化
    public void initScrollBar()
    {
        // After scrollValue is set to 0, mScrollValue would also be 0. It is bumped to 1 so the
        // next updateScrollBar sees a change and shows the bar.
        mScrollBar.barSize = 1;
        mScrollBar.scrollValue = 0; // 必ず0でなければならない。trueはscrollValueで設定される
        mScrollValue = -mScrollBar.scrollValue;

        //比較結果が変わらないといけないので多少数字いじってます！
        if (mScrollValue == 0)
        {
            mScrollValue = 1;
        }
    }
    //スクロールバー表示設定
    public void setActiveScrollBar(bool isActive)
    {
        mScrollBar.gameObject.SetActive(isActive);
    }
    //スクロールバーのフェード動作
    public void updateScrollBar()
    {
        // Movement resets the countdown to 3, which displays as alpha 1. After about two still
        // seconds the countdown drops below 1, and the bar fades out over roughly the next second.
        float uniqueScrollValue = mScrollBar.scrollValue;
        if (mScrollValue != uniqueScrollValue)
        {
            mScrollAlpha = 3;
        }
        else
        {
            mScrollAlpha -= Time.deltaTime;
        }
        mScrollValue = uniqueScrollValue;
        float alpha = mScrollAlpha;
        if (alpha >= 1)
        {
            alpha = 1;
        }
        mScrollBarPanel.alpha = alpha;
    }

    //ボタンスプライト表示
    public void onButtonSprite(PanelState._Stat stat)
    {
        // Lights the button at index stat - 1 for stat values 1 to 6 and turns the rest off. This
        // needs at least six buttons and uses the given stat, not the holder's current state.
        for (int i = 1; 6 >= i; i++)
        {
            int index = i - 1;
            bool flag = false;
            if(i == (int)stat)
            {
                flag = true;
            }

            mMenuButtonScript[index].onSprite(flag);
        }
    }

    //名前でGameObjectを検索してTransformを返します
    public Transform findChild(string str)
    {
        Transform tr = null;
        // GameObject.Find searches the whole scene for an active object with that name, not only
        // this object's children.
        GameObject obj = GameObject.Find(str);
        if(obj)
        {
            tr = obj.transform;
        }

        return tr;
    }
}
