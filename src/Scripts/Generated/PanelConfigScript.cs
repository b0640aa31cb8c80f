/*
 * Shows a settings panel whose on/off buttons mirror the BGM, sound effect and push notification
 * values in GameContext's config, with a mode machine driven from Update that runs two flows.
 * Saving waits on pNoteConfig when the news or event choice has changed, then opens a dialog; when
 * the dialog closes, the button states are written to PlayerPrefs and applied to GameContext.
 * Downloading asks for confirmation, creates a progress object, and runs the AssetBundleDownLoader
 * until it ends or the user aborts. It then removes the progress object and destroys the
 * downloader. The back key is off while pNoteConfig runs and while the download runs.
 */
using UnityEngine;
using System;
// タッチしたら　ボタン On/Off
public class PanelConfigScript : MonoBehaviour
{
    public OnOffButton mButtonBGM = null;
    public OnOffButton mButtonSE = null;
    public OnOffButton mButtonPNSnews = null;
    public OnOffButton mButtonPNSevent = null;
    public OnOffButton mButtonPNSfullHp = null;
    public GameObject mPNSObj = null;
    /// <summary>
    /// When false, Start does not load the stored push values into the buttons and hides mPNSObj
    /// instead.
    /// </summary>
    public bool mUsePNSPanel = true; // プッシュ通知が選択できるパネルを使用するかどうか
    public GameObject mProgressPrefab = null;
    private GameObject mProgressObj = null;
    // プッシュ通知のボタンを2列目に下げると同時に、FullHPのボタンをかくす為に使用
    public Transform mFullHpTransform = null;
    public Transform mNewsTransform = null;
    public Transform mEventTransform = null;

    /// <summary>
    /// Optional; when set, Awake moves it into the slot the event button had.
    /// </summary>
    public Transform mDownLoadTransform = null;

    /// <summary>
    /// Shifts the row by one slot: event takes the news position, news takes the full-HP position,
    /// and the full-HP button is hidden. Each position is read before it is overwritten, so the
    /// download transform has to move first. Assigning news before event would give event and news
    /// the same full-HP position.
    /// </summary>
    void Awake()
    {
        if (mDownLoadTransform)
            mDownLoadTransform.localPosition = mEventTransform.localPosition;
        mEventTransform.localPosition = mNewsTransform.localPosition;
        mNewsTransform.localPosition = mFullHpTransform.localPosition;
        mFullHpTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// These read the live button states, not the stored config, so they include changes that have
    /// not been saved yet.
    /// </summary>
    public bool mIsBGMEnable{get{ return mButtonBGM.mIsEnable; }}
    public bool mIsSEEnable{get{ return mButtonSE.mIsEnable; }}
    public bool mIsPNSnewsEnable{get{ return mButtonPNSnews.mIsEnable; }}
    public bool mIsPNSeventEnable{get{ return mButtonPNSevent.mIsEnable; }}
    public bool mIsPNSfullHpEnable { get { return mButtonPNSfullHp.mIsEnable; } }
    // Use this for initialization
    void Start()
    {
        // Buttons start from the stored config; with mUsePNSPanel false the three push buttons are
        // not set from it.
        mButtonBGM.setMode( GameContext.instance.mConfig._bgm );
        mButtonSE.setMode( GameContext.instance.mConfig._se );
        if (mUsePNSPanel)
        {
            mButtonPNSnews.setMode(GameContext.instance.mConfig._pushNews);
            mButtonPNSevent.setMode(GameContext.instance.mConfig._pushEvent);
            mButtonPNSfullHp.setMode(GameContext.instance.mConfig._pushFullHp);
        }
        else
        {
            mPNSObj.SetActive(false);
        }
        // Every later flow starts from MODE_WAIT, where nothing happens until a button handler
        // sets another mode.
        m_mode = new Util.Mode<PanelConfigScript, MODE>(this);
        m_mode.Set(MODE.MODE_WAIT);
        // Obtains the pNoteConfig singleton up front; the save flow later calls its static start,
        // isEnd and Result.
        MonoBehaviourSingleton<pNoteConfig>.GetInstance();
    }
    // Update is called once per frame
    void Update()
    {
        // Advances the current mode every frame; the MODE_*_Init/Proc/Term methods below are the
        // per-mode handlers for this helper.
        m_mode.Proc();
    }

    public float mCount;
    private enum MODE
    {
        MODE_WAIT,
        MODE_DL_CONFIRM,
        MODE_DL_DATA_CHECK,
        MODE_DL_START,
        MODE_DL_COMPLETE,
        MODE_PNOTE_WAIT,
        MODE_SAVE,
    }
    private Util.Mode<PanelConfigScript, MODE> m_mode;

    public void MODE_WAIT_Init()
    {
    }
    public void MODE_WAIT_Proc()
    {
    }
    public void MODE_WAIT_Term()
    {
    }
    public void MODE_PNOTE_WAIT_Init()
    {
        // The back key stays off until MODE_SAVE_Init turns it back on. The full-HP flag is not
        // passed, and the third argument is always true.
        GameContext.instance.EnableBackKey = false;
        pNoteConfig.start(mIsPNSnewsEnable, mIsPNSeventEnable, true);
    }
    public void MODE_PNOTE_WAIT_Proc()
    {
        // Polled every frame. Once pNoteConfig ends, its results overwrite the news and event
        // buttons, so the values saved are the ones pNoteConfig returned, not the ones the user
        // toggled.
        if (pNoteConfig.isEnd())
        {
            bool news, _event;
            pNoteConfig.Result(out news, out _event);
            if (news)
            {
                OnClickPNSnews_On();
            }
            else
            {
                OnClickPNSnews_Off();
            }
            if (_event)
            {
                OnClickPNSevent_On();
            }
            else
            {
                OnClickPNSevent_Off();
            }
            m_mode.Set(MODE.MODE_SAVE);
        }
    }

    public void MODE_SAVE_Init()
    {
        // The dialog's close callback does the actual save and then calls pressRevButton on the
        // main screen script.
        GameContext.instance.EnableBackKey = true;
        CommonDialog.GetInstance().Open(114);
		CommonDialog.GetInstance().SetClosedCallBack(()=>{
				// プレファレンスを保存
				savePlayerPref();
				GameContext.instance.getMainScreenScript().pressRevButton();
			});
    }
    public void MODE_SAVE_Proc()
    {
    }
    public void MODE_SAVE_Term()
    {
    }

    public void MODE_DL_CONFIRM_Init()
    {
        // Fills the dialog text's {0}, {1} and {2} placeholders with 20, 5 and 200, registering
        // the callback before Open. Button 0 goes back to MODE_WAIT and button 1 continues to
        // MODE_DL_DATA_CHECK.
        int Min3G = 20;
        int MinWiFi = 5;
        int DLMB = 200;
        CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
			{
				contents = String.Format(contents, Min3G, MinWiFi, DLMB);
			});
        CommonDialog.GetInstance().Open(146);
        CommonDialog.GetInstance().SetButton0_CallBack(()=>{ m_mode.Set(MODE.MODE_WAIT); return -1;});
        CommonDialog.GetInstance().SetButton1_CallBack(()=>{ m_mode.Set(MODE.MODE_DL_DATA_CHECK); return -1;});
    }
    public void MODE_DL_CONFIRM_Proc()
    {
    }
    public void MODE_DL_CONFIRM_Term()
    {
    }

    public void MODE_DL_DATA_CHECK_Init()
    {
        GameContext.instance.EnableBackKey = false;

        // Reuses an existing progress object; a new one is parented to the default screen at its
        // origin with unit scale.
        if (mProgressObj == null)
        {
            mProgressObj = GameObject.Instantiate(mProgressPrefab) as GameObject;

            mProgressObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
            mProgressObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			mProgressObj.transform.localScale    = Vector3.one;
        }
        // Resets the progress display each time, then moves straight on to MODE_DL_START.
        mProgressObj.GetComponent<DownloadProgressScript>().init();
        m_mode.Set(MODE.MODE_DL_START);
    }
    public void MODE_DL_START_Init()
    {
        // isEnableButton guards the one-time button reveal in the current-file callback, so it is
        // cleared before the download starts.
        isEnableButton = false;

        // DL開始前にリセット
        AssetBundleManager.Reset();

        // DLの開始
        MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().start(0);

        // There are two progress sources. The file-total callback gives a fraction for the check
        // stage. The current-file callback gives counts, e.g. cur 3 of total 12 gives 0.25, shown
        // as the percent after the downloading label.
        MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().SetFileTotalCallBack((per)=>
			{
				SetDownloadCheckPer(per);
			});
        MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().SetCurrentFileNumCallBack((cur, total)=>
			{
				float per = (float)cur / total;
				SetDownloadPer(per);
				// The first current-file report takes the progress object out of its prepare
				// state: the prepare text is cleared and its button is shown, once per download.
				if( isEnableButton == false)
				{
					mProgressObj.GetComponent<DownloadProgressScript>().setPrepareText(string.Empty);
					mProgressObj.GetComponent<DownloadProgressScript>().dispButton(true);
					isEnableButton = true;
				}
			});
    }

	void SetDownloadCheckPer(float per)
	{
            // Clamps per to at most 1 and shows it with no label. The text is the truncated
            // percent padded to width 3, e.g. 0.456 gives 45. Nothing is drawn once the progress
            // object is gone.
            if( per > 1.0f )
                per = 1.0f;
            if( per < 0 )
                per = 0;
            else
            {
                if (mProgressObj != null)
                {
                    int roundPer = (int)(per*100);
                    string strPer = string.Empty;
                    strPer = strPer + string.Format("{0, 3}", roundPer) + "％";
                    mProgressObj.GetComponent<DownloadProgressScript>().setText( strPer );
                    mProgressObj.GetComponent<DownloadProgressScript>().setProgressBar( per );
                }
            }
	}

	void SetDownloadPer(float per)
	{
            // Same as SetDownloadCheckPer, except the percent follows the downloading label.
            if( per > 1.0f )
                per = 1.0f;
            if( per < 0 )
                per = 0;
            else
            {
                if (mProgressObj != null)
                {
                    int roundPer = (int)(per*100);
                    string strPer = "ダウンロード中";
                    strPer = strPer + string.Format("{0, 3}", roundPer) + "％";
                    mProgressObj.GetComponent<DownloadProgressScript>().setText( strPer );
                    mProgressObj.GetComponent<DownloadProgressScript>().setProgressBar( per );
                }
            }
	}

    public void MODE_DL_START_Proc()
    {
        // An abort from the progress object stops the downloader. Either way MODE_DL_COMPLETE
        // follows, and its Term destroys the downloader singleton.
        if( mProgressObj.GetComponent<DownloadProgressScript>().IsAbort )
        {
            MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().abort();
            m_mode.Set(MODE.MODE_DL_COMPLETE);
        }
        else
        {
            if (MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().End)
            {
                m_mode.Set(MODE.MODE_DL_COMPLETE);
            }
        }
    }
    public void MODE_DL_START_Term()
    {
        // Every path out of MODE_DL_START removes the progress object.
        closeProgress();
    }

    void closeProgress()
    {
        if (mProgressObj != null)
        {
            GameObject.Destroy(mProgressObj);
            // Nulls the field so MODE_DL_DATA_CHECK_Init creates a fresh object next time.
            mProgressObj = null;
        }
    }

    public void MODE_DL_COMPLETE_Init()
    {
        // Returns at once to MODE_WAIT; the AssetBundleDownLoader singleton is destroyed in this
        // mode's Term.
        GameContext.instance.EnableBackKey = true;
        m_mode.Set(MODE.MODE_WAIT);
    }
    public void MODE_DL_COMPLETE_Proc()
    {
    }
    public void MODE_DL_COMPLETE_Term()
    {
        MonoBehaviourSingleton<AssetBundleDownLoader>.Destroy();
    }

    /// <summary>
    /// The button handlers only change the on/off display; nothing is stored until savePlayerPref
    /// runs.
    /// </summary>
    public void OnClickBGM_On()
    {
        mButtonBGM.setMode(true);
    }
    public void OnClickBGM_Off()
    {
        mButtonBGM.setMode(false);
    }
    public void OnClickSE_On()
    {
        mButtonSE.setMode(true);
    }
    public void OnClickSE_Off()
    {
        mButtonSE.setMode(false);
    }
    public void OnClickPNSnews_On()
    {
        mButtonPNSnews.setMode(true);
    }
    public void OnClickPNSnews_Off()
    {
        mButtonPNSnews.setMode(false);
    }
    public void OnClickPNSevent_On()
    {
        mButtonPNSevent.setMode(true);
    }
    public void OnClickPNSevent_Off()
    {
        mButtonPNSevent.setMode(false);
    }
    public void OnClickPNSfullHp_On()
    {
        mButtonPNSfullHp.setMode(true);
    }
    public void OnClickPNSfullHp_Off()
    {
        mButtonPNSfullHp.setMode(false);
    }
    public void OnClickDownload_On()
    {
        m_mode.Set( MODE.MODE_DL_CONFIRM );
    }
    public void OnClickSaveConfig_On()
    {
        // Only a change in news or event, compared with the stored config, goes through
        // pNoteConfig. A change to full HP alone goes straight to MODE_SAVE.
        if (mIsPNSnewsEnable != GameContext.instance.mConfig._pushNews
            || mIsPNSeventEnable != GameContext.instance.mConfig._pushEvent)
        {
            m_mode.Set(MODE.MODE_PNOTE_WAIT);
        }
        else
        {
            m_mode.Set(MODE.MODE_SAVE);
        }
    }

    public void savePlayerPref()
    {
        // Writes BGM and SE as 1 or 0, and the push flags as one bit mask: news 1, event 2, full
        // HP 4. For example, news on, event off and full HP on gives 1 + 0 + 4 = 5, which is
        // stored under ConfigPNS and passed to enablePNS.
        PlayerPrefs.SetInt("ConfigBGM", mIsBGMEnable ? 1 : 0);
        PlayerPrefs.SetInt("ConfigSE", mIsSEEnable ? 1 : 0);
        GameContext.instance.enableBGM(mIsBGMEnable);
        GameContext.instance.enableSE(mIsSEEnable);

        int pns = (mIsPNSnewsEnable ? 1 : 0) + ((mIsPNSeventEnable ? 1 : 0) * 2) + ((mIsPNSfullHpEnable ? 1 : 0) * 4);
        PlayerPrefs.SetInt("ConfigPNS", pns);
        GameContext.instance.enablePNS(pns);
    }

    /// <summary>
    /// True once the current download has shown the progress button; see MODE_DL_START_Init.
    /// </summary>
    bool isEnableButton = false;
}
