/*
 * Embedded web help page. Start builds a URL from the server base URL, post_url and the encoded
 * session, sizes the window, and opens WebGUI with two script callbacks. The page's windowClose
 * callback sets the close flag and switches the mode to STATE_END; STATE_END_Init jumps back to
 * the panel saved in guide_back_status. EndWeb, run at the start of each Update, tears the view
 * down once both flags are set. OnDestroy forces the close flag, so the view is removed even if
 * the page never closed itself.
 */
using UnityEngine;
using System.Collections;

public class HelpTop : MonoBehaviour
{

    //WEBURL
    public string post_url = string.Empty;

    //初期化状況
    private bool mInitWeb = false;
    //ウィンドウを閉じるか？
    private bool mCloseWeb = false;
    //表示座標
    private Rect w;

    /// <summary>
    /// InitWeb adds the screen size to this height: with screenSize 1136, 980 becomes 2116 before
    /// convertRect.
    /// </summary>
    public Rect window_size = new Rect(0, 0, 640, 980);

    /// <summary>
    /// 状態遷移用変数
    /// </summary>
    private enum STATE
    {
        STATE_WEB,      //WEB処理
        STATE_END,      //終了処理
    }

    /// ノードの状態遷移を管理するモード
    private Util.Mode<HelpTop, STATE> mMode = null;

    void Awake()
    {
        //モード初期化
        mMode = new Util.Mode<HelpTop, STATE>(this);
        //通常モードに移行
        mMode.Set(STATE.STATE_WEB);
    }
    void Start()
    {
        InitWeb();
    }
    void Update()
    {
        // Teardown runs before the mode update, so a close requested during the last frame is
        // handled at the start of this one.
        EndWeb();
        //モード更新
        mMode.Proc();
    }
    void OnDestroy()
    {
        // Forcing the flag lets the EndWeb call below destroy the view if it is still open.
        if (mCloseWeb == false)
        {
            mCloseWeb = true;
        }
        AppDebug.Log("GuildTop Destroy:" + mCloseWeb);

        EndWeb();
    }

    void STATE_END_Init()
    {
        GameContext.instance.getMainScreenScript().jumpPanel(GameContext.instance.guide_back_status);
    }

    //WEB初期化
    void InitWeb()
    {
        //初期化
        if (mInitWeb == true)
            return;

        //URLを作る
        System.Collections.Hashtable datainput = new System.Collections.Hashtable();
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref datainput);
        datainput = SessionData.SetMasterVersion(datainput);
        string str = NetworkSecurity.JsonEncode(datainput, Ralnezo.Security.Mode.X_OR);

        float touchMax = GameContext.instance.mMainPanel.screenSize;
        //渡すurl

        string webURL = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + post_url + str;
        AppDebug.Log(webURL);

        //Y位置からLayer計算
        w = new Rect(window_size.x, window_size.y, window_size.width, touchMax + window_size.height);
        AppDebug.Log(w.ToString());
        w = GameContext.instance.convertRect(w);
        AppDebug.Log(w.ToString());

        WebGUI.Init(webURL, w);

        // These names must match what the page calls; EndWeb unregisters both.
        WebGUI.addFunction("windowClose", new WebGUI.callfromjs(windowClose));
        WebGUI.addFunction("infoJumpFunction", new WebGUI.callfromjs(infoJumpFunction));
        
        mInitWeb = true;
        //通常モードに移行
        mMode.Set(STATE.STATE_WEB);
    }

    //WEB終了処理
    void EndWeb()
    {
        // Runs only when a view is open and a close was requested, and it clears both flags so the
        // teardown happens once.
        if (mInitWeb == true && mCloseWeb == true)
        {
            //遷移のチラつき塞ぐ
            AppDebug.Log("GuildTop Destroy:" + mCloseWeb);
            //ここで見えないように消さないとメインメニュー表示のチラつきが起こる
            WebGUI.visible(true);
            mCloseWeb = false;
            WebGUI.delFunction("windowClose");
            WebGUI.delFunction("infoJumpFunction");
            WebGUI.Destroy();
            mInitWeb = false;
        }
    }
    
    //ウインドウ操作(info表示)
    Hashtable infoJumpFunction(ArrayList args)
    {
        if (args.Count > 0)
        {
            string param = args[0] as string;
            if (string.IsNullOrEmpty(param) == false)
            {
                if (param.Contains("http://") || param.Contains("https://"))
                {
                    Application.OpenURL(param);
                }
            }
        }
        return null;
    }

    //ウインドウを閉じる
    Hashtable windowClose(ArrayList args)
    {
        // Only sets the flag and the mode; the view itself is destroyed by EndWeb on the next
        // Update.
        mCloseWeb = true;
        mMode.Set(STATE.STATE_END);
        return null;
    }
}
