/*
 * Shows the acceptable-policy help page in an embedded web view and returns to the menu when the
 * page asks to close. Start builds the view; the page's windowClose call sets mCloseWeb. On the
 * next Update, EndWeb tears the view down and sets mMode to STATE_BACK, whose init jumps to the
 * menu panel. OnDestroy forces the same teardown if the view is still open.
 */
using UnityEngine;
using System;
using System.Collections;


public class AcceptablePolicy : MonoBehaviour
{
    enum STATE
    {
        STATE_WEB,
        STATE_BACK,
    }


    bool mInitWeb;
    bool mCloseWeb;

    Util.Mode<AcceptablePolicy, STATE> mMode;

    // Use this for initialization
    void Start()
    {
        mMode = new Util.Mode<AcceptablePolicy, STATE>(this);
        InitWeb();
    }

    // Update is called once per frame
    void Update()
    {
        //////////////////
        // web処理終了
        EndWeb();

        mMode.Proc();
    }

    void OnDestroy()
    {
        //web処理終了
        if (!mCloseWeb){
            mCloseWeb = true;
        }

        AppDebug.Log("Policy Destroy:" + mCloseWeb.ToString());
        // Setting mCloseWeb first lets EndWeb tear down a view that is still open; if it was
        // already torn down, mInitWeb is false and EndWeb does nothing.
        EndWeb();
    }

    //////////////
    ///mode
    void STATE_BACK_Init()
    {
        GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._Menu);
    }

    void InitWeb()
    {
        if (mInitWeb)
        {
            return;
        }

        // パラメータを変換する
        Hashtable param = new Hashtable();
        // サーバー通信用に現在のSessionを詰める
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref param);

        // 現在適応中のマスターデータのバージョンを加えておく
        param = SessionData.SetMasterVersion(param);
        // JSONにしてから暗号化
        string session = NetworkSecurity.JsonEncode(param, Ralnezo.Security.Mode.X_OR);

        float screenSize = GameContext.instance.mMainPanel.screenSize;

        // URLの作成
        string urlname = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "help/acceptable_policy/" + session;
        // The encoded session is appended as the last path segment of the URL.
        AppDebug.Log(urlname);

        // The Rect is x 0, y 138, width 640 and height screenSize - 60 before convertRect;
        // screenSize 1136 gives height 1076.
        Rect size = new Rect(0, 138, 640, screenSize - 60);
        size = GameContext.instance.convertRect(size);
        AppDebug.Log(size.ToString());

        //////////////////////
        // WebのDisplay処理
        WebGUI.Init(urlname, size);
        WebGUI.addFunction("windowClose", new WebGUI.callfromjs(windowClose));
        WebGUI.addFunction("infoJumpFunction", new WebGUI.callfromjs(infoJumpFunction));

        // mInitWeb blocks a second InitWeb and must be true before EndWeb will tear anything down.
        mInitWeb = true;
        mMode.Set(STATE.STATE_WEB);
    }

    void EndWeb()
    {
        if (mInitWeb && mCloseWeb)
        {
            ////////////////////
            //////// 終了処理

            AppDebug.Log("Destroy:" + mCloseWeb.ToString());

            WebGUI.visible(true);
            mCloseWeb = false;
            WebGUI.delFunction("windowClose");
            WebGUI.delFunction("infoJumpFunction");
            WebGUI.Destroy();
            mInitWeb = false;
            mMode.Set(STATE.STATE_BACK);
        }

    }

    Hashtable windowClose(ArrayList args)
    {

        mCloseWeb = true;

        return null;
    }

    Hashtable infoJumpFunction(ArrayList args)
    {

        if (args.Count > 0){
            string url = args[0] as string;
            if (!String.IsNullOrEmpty(url)){
                if(url.Contains("http://") || url.Contains("https://")){
                    Application.OpenURL(url);
                }
            }
        }

        return null;
    }

};
