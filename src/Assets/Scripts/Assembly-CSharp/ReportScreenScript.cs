/*
 * Runs the report sequence as a set of state callbacks: each _Enter, _Update or _Exit method does
 * one step and answers with send("TRUE"), send("FALSE") or send("ok"). NetworkAccess_Enter or
 * NetworkAccessEvery_Enter sends the session to the server and keeps the still-encoded reply in
 * GameContext.instance.ReportOnceData. Later checks decrypt that cached text again to decide on
 * news, helped quests, login bonus and interrupt scenes. Web views share the openWeb and closeWeb
 * flags, and OnDestroy releases the pending request, the scene loads and the interrupt scene
 * object.
 */
using UnityEngine;
using System.Collections;

public class ReportScreenScript : PlayMakerCustom.ActionBase
{
    private bool mIsEnd = false;

    [SerializeField]
    private float mCount = 2f;

    /// <summary>
    /// openWeb is set when OpenWeb creates the web view, and closeWeb when the page calls
    /// windowClose; CloseWebGUI acts only when both are set, then clears both.
    /// </summary>
    private bool openWeb = false;
    private bool closeWeb = false;

    /// <summary>
    /// Key returned by ServerManager.Request for the latest report request; OnDestroy aborts it if
    /// it is still set.
    /// </summary>
    private string requestKey = null;
    /// <summary>
    /// Position in innterruptScenes of the scene being loaded or played; it moves forward past
    /// disabled, failed and finished entries.
    /// </summary>
    private int current_innterrupt_scene_index = 0;
    private ReportData.InterruptScene[] innterruptScenes = null;
    /// <summary>
    /// Load of the scene at the current index, released once its InterruptedSceneControl is taken,
    /// when the load reports an error, or in OnDestroy.
    /// </summary>
    private AssetBundleManager.AssetBundleLoading current_innterrupt_load = null;
    /// <summary>
    /// Handle for the entry after the current one, built by EventAnim_Enter and released by
    /// EventAnim_Update once IsLoaded reports it loaded.
    /// </summary>
    private AssetBundleManager.AssetBundleLoading innterrupt_pre_load = null;
    private InterruptedSceneControl current_innterrupt_scene = null;

    void Awake()
    {
        name = "Panel_ReportScreenPrefab";
    }

    void Start()
    {
        GameContext.instance.BlackClear();
    }

    void OnDestroy()
    {
        if (current_innterrupt_scene != null)
        {
            Destroy(current_innterrupt_scene.gameObject);
            current_innterrupt_scene = null;
        }

        // The IsInstance checks let teardown skip a manager that is not present rather than
        // reaching for it.
        if (MonoBehaviourSingleton<ServerManager>.IsInstance() && requestKey != null) {
            MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(requestKey);
            requestKey = null;
        }

        if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance()) {
            if (current_innterrupt_load != null) {
                AssetBundleManager.Release(current_innterrupt_load);
                current_innterrupt_load = null;
            }
            if (innterrupt_pre_load != null) {
                AssetBundleManager.Release(innterrupt_pre_load);
                innterrupt_pre_load = null;
            }
        }
        // Closes the web view only if the page already called windowClose; otherwise both flags
        // stay as they are.
        CloseWebGUI(); 

    }

    void Update()
    {

    }

    public bool isEnd()
    {
        return mIsEnd;
    }

    public void Init_Enter()
    {
        // Clears web flags left from an earlier pass so that OpenWeb will build a new view.
        openWeb = false;
        closeWeb = false;
    }

    public void Init_Update()
    {
        send("ok");
    }

    public void Init_Exit()
    {
    }

    public void isFirst_Enter()
    {
        // Counted on entry so that isFirst_Update sees 1 on the first pass and 2 or more on each
        // later one.
        GameContext.instance.mPlayLoop++;
    }

    public void isFirst_Update()
    {
        if (GameContext.instance.mPlayLoop > 1)
        {
            send("FALSE");
            return;
        }

        send("TRUE");
    }

    public void NetworkAccess_Enter()
    {
        // Without a GameContext the request is skipped and the step answers TRUE at once.
        if (GameContext.Exists() == false)
        {
            send("TRUE");
            return;
        }

        // Cleared first so that later steps find no cached reply until this request succeeds.
        GameContext.instance.ReportOnceData = null;

        var session = new System.Collections.Hashtable();
        // The session is copied into a hashtable, stamped with the master version, encoded and put
        // into the request path after reportOnce/.
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref session);
        session = SessionData.SetMasterVersion(session);

        var txt = NetworkSecurity.JsonEncode(session, Ralnezo.Security.Mode.X_OR);
        var serverModule = new ServerModule("reportOnce/" + txt);


        serverModule.SetCallBackOnLoadEnd((IServerModule m) =>
        {
            ServerModule sm = m as ServerModule;
            if (sm != null)
            {
                // Any exception or unsuccessful result shows a dialog: button 0 passes the same
                // module to ServerManager.Request again, and button 1 reboots the game.
                if (sm.Request.exception != null || !ServerModule.isSuccess(sm))
                {
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
                        });
                        return -1;
                    });
                    //再起動
                    CommonDialog.GetInstance().SetButton1_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            //リスタートの為、処理を最後まで実行させない
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR);
                }
                else if (ServerModule.timeOut(sm))
                {
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
                        });
                        return -1;
                    });
                    //再起動
                    CommonDialog.GetInstance().SetButton1_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            //リスタートの為、処理を最後まで実行させない
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR);
                }
                else if (ServerModule.isSuccess(sm))
                {
                    string ret_txt = sm.Request.response.Text;
                    AppDebug.Log(ret_txt);
                    // The cache keeps the reply still encoded; this branch and every later reader
                    // decrypt it again.
                    GameContext.instance.ReportOnceData = ret_txt;

                    // Decrypted with the same X_OR mode used to encode the request, then parsed
                    // into a hashtable that feeds player data, ticker text and the menu badge
                    // count.
                    var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, ret_txt, null);
                    AppDebug.Log(secret_string);
                    var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
                    //データ登録 
                    GameContext.instance.UpdatePlayerDataFromJson(jsonTbl);

                    //データ登録 
                    BackGroundReport.Ticker(ref GameContext.instance.ticker_string, jsonTbl);
                    BackGroundReport.isMenuBadgeNum(ref GameContext.instance.mMenuBadgeNum, jsonTbl);

                    //マスターデータバージョン管理
                    ReportSendData.LoginUpdateStamp();

                    send("TRUE");
                }
                else
                {
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            GameContext.instance.sceneControllerScript.rebootGame();
                            send("FALSE");
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_REBOOT);
                }
            }
            return true;
        });
        
        // The key is kept so that OnDestroy can abort the request if the object goes away first.
        requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(serverModule);
    }

    public void isNewsEvent_Enter()
    {
        //もしNewsがあれば
        if (!string.IsNullOrEmpty(GameContext.instance.ReportOnceData))
        {
            // Reads the reply cached by a network step and answers TRUE when
            // ReportData.isLatestNews finds news in it.
            var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, GameContext.instance.ReportOnceData, null);
            AppDebug.Log(secret_string);
            var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
            if (ReportData.isLatestNews(jsonTbl))
            {
                send("TRUE");
                return;

            }
            send("FALSE");
        }
    }

    public void isNewsEvent_Update()
    {

    }


    public void isNewsEvent_Exit()
    {
    }


    public void NewsEvent_Enter()
    {
        var session = new System.Collections.Hashtable();
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref session);
        session = SessionData.SetMasterVersion(session);

        var txt = NetworkSecurity.JsonEncode(session, Ralnezo.Security.Mode.X_OR);
        // The encoded session is appended to BaseUrl after infoLogin/, the same way the request
        // paths are built.
        string url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "infoLogin/" + txt;


        // Both callbacks are registered before Show: the opening callback creates the WebGUI in
        // the converted rect and exposes infoJumpFunction, and the closing callback removes it and
        // answers ok.
        CommonWebDialog.GetInstance().SetOpeningCallBack((string target_url, Rect w) =>
        {
            w = GameContext.instance.convertRect(w);
            WebGUI.Init(target_url, w);
            WebGUI.addFunction("infoJumpFunction", this.infoJumpFunction);

        });

        CommonWebDialog.GetInstance().SetClosedCallBack(() =>
        {
            WebGUI.delFunction("infoJumpFunction");
            send("ok");
        });

        CommonWebDialog.GetInstance().Show(url);
    }

    public void NewsEvent_Update()
    {
    }

    public void NewsEvent_Exit()
    {
    }
    System.Collections.Hashtable infoJumpFunction(System.Collections.ArrayList args)
    {

        if (args.Count > 0)
        {
            string url = args[0] as string;

            if (url != null)
            {
                if (url.Contains("http://") || url.Contains("https://"))
                {
                    Application.OpenURL(url);
                }

            }
        }
        return null;
    }



    public void isNewsHelpReport_Enter()
    {
        // With no cached reply there is nothing to report, so the step answers TRUE without a
        // dialog.
        if (string.IsNullOrEmpty(GameContext.instance.ReportOnceData))
        {
            send("TRUE");
            return;
        }

        var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, GameContext.instance.ReportOnceData, null);
        AppDebug.Log(secret_string);
        var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;

        var q = new ReportLoginOnceData.QuestHelpedData();
        // Fills q from the cached reply; a HelpedNum of 0 also skips the dialog.
        ReportLoginOnceData.QuestHelpedData.ConvertFromJson(ref q, jsonTbl);

        if (q.HelpedNum == 0)
        {
            send("TRUE");
            return;
        }

        CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
        {
            // Fills the dialog text's {0} and {1} with the helped count and HelpdZeni; for
            // example, HelpedNum 3 and HelpdZeni 1500 put 3 in {0} and 1500 in {1}.
            comment = string.Format(comment, q.HelpedNum.ToString(), q.HelpdZeni.ToString());
        });

        CommonDialog.GetInstance().SetButton0_CallBack(() =>
        {
            // Every path through this step ends in TRUE; the dialog only delays it until button 0
            // is pressed.
            send("TRUE");
            return -1;
        });
        CommonDialog.GetInstance().Show(GameText.Id.NEWSBOARD_HELPED_DIALOG_COMMENT);
    }

    public void NewsHelpReport_Enter()
    {
    }

    public void NewsHelpReport_Update()
    {
        // There is nothing to wait for here, so it answers ok on the first update.
        send("ok");
    }

    public void NewsHelpReport_Exit()
    {
    }

    public void NetworkAccessEvery_Enter()
    {
        //ONCE通信済みの場合は通信しない(通信必須時は通信する)
        if (!string.IsNullOrEmpty(GameContext.instance.ReportOnceData))
        {
            var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, GameContext.instance.ReportOnceData, null);
            AppDebug.Log(secret_string);
            var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
            // With a cached reply no request is made: the step answers TRUE if ReportData.contains
            // finds report data or PurchaseManager.IsLastTransaction returns true, and FALSE
            // otherwise.
            if (ReportData.contains(jsonTbl))
            {
                send("TRUE");
                return;
            }
            else if(PurchaseManager.IsLastTransaction())
            {
                send("TRUE");
                return;
            }
            send("FALSE");
            return;
        }

        if (GameContext.Exists() == false)
        {
            send("TRUE");
            return;
        }

        GameContext.instance.ReportOnceData = null;

        var session = new System.Collections.Hashtable();
        // Unlike NetworkAccess_Enter, the session is wrapped in ReportSendData before serialising
        // and is sent after report/.
        var param = new ReportSendData(GameContext.instance.mSession);
        JsonConverter.ToJsonFiled(param, ref session);
        session = SessionData.SetMasterVersion(session);

        var txt = NetworkSecurity.JsonEncode(session, Ralnezo.Security.Mode.X_OR);
        var serverModule = new ServerModule("report/" + txt);
        serverModule.SetCallBackOnLoadEnd((IServerModule m) =>
        {
            ServerModule sm = m as ServerModule;
            if (sm != null)
            {
                // An exception shows the retry or reboot dialog; choosing reboot also answers
                // FALSE.
                if (sm.Request.exception != null)
                {
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
                        });
                        return -1;
                    });
                    //再起動
                    CommonDialog.GetInstance().SetButton1_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            GameContext.instance.sceneControllerScript.rebootGame();
                            send("FALSE");
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR);
                }
                else
                {
                    if (ServerModule.timeOut(sm))
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
                            });
                            return -1;
                        });
                        //再起動
                        CommonDialog.GetInstance().SetButton1_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                                send("FALSE");
                            });
                            return -1;
                        });
                        CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR);
                    }
                    else if (ServerModule.isSuccess(sm))
                    {
                        // On success the reply is cached and decoded and the ticker and badge data
                        // are refreshed, but unlike NetworkAccess_Enter, player data is not
                        // updated here.
                        string ret_txt = sm.Request.response.Text;
                        AppDebug.Log(ret_txt);
                        GameContext.instance.ReportOnceData = ret_txt;


                        var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, ret_txt, null);
                        AppDebug.Log(secret_string);
                        var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
                        //データ登録 
                        BackGroundReport.Ticker(ref GameContext.instance.ticker_string, jsonTbl);
                        BackGroundReport.isMenuBadgeNum(ref GameContext.instance.mMenuBadgeNum, jsonTbl);

                        // Same rule as the cached path above: report data or a true
                        // IsLastTransaction answers TRUE.
                        if (ReportData.contains(jsonTbl))
                        {
                            send("TRUE");
                        }else if(PurchaseManager.IsLastTransaction())
                        {
                            send("TRUE");
                        }
                        else
                        {
                            send("FALSE");
                        }
                    }
                    else
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack(() =>
                        {
                            // Here button 0 sends the module again straight from the button
                            // callback, not through SetNextCallBack as the other branches do.
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
                            return -1;
                        });
                        //再起動
                        CommonDialog.GetInstance().SetButton1_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                                send("FALSE");
                            });
                            return -1;
                        });
                        CommonDialog.GetInstance().Show(GameText.Id.REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR);
                    }
                    //マスターデータバージョン管理
                    ReportSendData.LoginUpdateStamp();
                }
            }
            return true;
        });
        
        requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(serverModule);
    }


    public void isNewsLoginBonus_Enter()
    {
        var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, GameContext.instance.ReportOnceData, null);
        AppDebug.Log(secret_string);
        var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
        // Answers TRUE when ReportData.isLoginbounus finds a login bonus in the cached reply.
        if (ReportData.isLoginbounus(jsonTbl))
        {
            send("TRUE");
            return;
        }
        send("FALSE");
    }

    public void isNewsLoginBonus_Update()
    {
    }


    public void isNewsLoginBonus_Exit()
    {
    }

    public void NewsLoginBonus_Enter()
    {
        var session = new System.Collections.Hashtable();
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref session);
        session = SessionData.SetMasterVersion(session);

        var txt = NetworkSecurity.JsonEncode(session, Ralnezo.Security.Mode.X_OR);
        // The bonus page URL is built like the news one, with loginBounus/ before the encoded
        // session.
        var targetUrl = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "loginBounus/" + txt;

        OpenWeb(targetUrl);
    }

    public void NewsLoginBonus_Update()
    {
        // Polls the flag set by the page's windowClose call; CloseWebGUI clears both flags before
        // ok is sent.
        if (closeWeb)
        {
            CloseWebGUI();
            send("ok");
        }
    }


    public void NewsLoginBonus_Exit()
    {
    }

    public void isNewsGacha_Enter()
    {
        // AtomManager is created here and owned by the gacha steps: on FALSE it is destroyed at
        // once, and on TRUE NewsGacha_Exit destroys it.
        AtomManager.Init();
        bool result = AtomManager.SendUrlScheme();
        if (result == false)
        {
            send("FALSE");
            AtomManager.Destroy();
        }
        else
        {
            send("TRUE");
        }
    }

    public void isNewsGacha_Update()
    {
    }


    public void isNewsGacha_Exit()
    {
    }

    public void NewsGacha_Enter()
    {
    }

    public void NewsGacha_Update()
    {
        // Waits until AtomManager stops waiting, then answers ok.
        if (!AtomManager.IsWaiting())
            send("ok");
    }


    public void NewsGacha_Exit()
    {
        AtomManager.Destroy();
    }


    public void isEventAnim_Enter()
    {
        var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, GameContext.instance.ReportOnceData, null);
        AppDebug.Log(secret_string);
        var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
        var values = new ReportData();
        // Keeps a copy of the interrupt scene list for EventAnim; Clone copies the array, but the
        // entries themselves are shared.
        if (ReportData.isInterruptScene(ref values, jsonTbl))
        {
            innterruptScenes = values._InterruptScenes.Clone() as ReportData.InterruptScene[];
            send("TRUE");
            return;
        }
        send("FALSE");
    }

    public void isEventAnim_Update()
    {
    }


    public void isEventAnim_Exit()
    {
    }

    public void EventAnim_Enter()
    {
        // No list from isEventAnim means there is nothing to play.
        if (innterruptScenes == null)
        {
            send("ok");
            return;
        }

        ReportData.InterruptScene inster = null;
        // Skips disabled entries from the current index, and running off the end answers ok. For
        // example, with [disabled, A, B] and index 0, the loop stops at 1 and loads A.
        while (true)
        {
            if (current_innterrupt_scene_index >= innterruptScenes.Length)
            {
                send("ok");
                return;
            }

            inster = innterruptScenes[current_innterrupt_scene_index];
            if (inster.Enable)
                break;

            current_innterrupt_scene_index += 1;
        }

        string assetBundle = inster.AssetBundleName;
        string objectName = inster.SceneName;
        current_innterrupt_load = new AssetBundleManager.AssetBundleLoading(assetBundle, objectName, AssetBundleManager.DataType.GENUIN);
        AssetBundleManager.LoadStart<GameObject>(current_innterrupt_load);

        // Prepares a handle for the next entry whatever its Enable flag; when A is the last entry,
        // no handle is made.
        innterrupt_pre_load = null;
        if (current_innterrupt_scene_index + 1 < innterruptScenes.Length)
        {
            inster = innterruptScenes[current_innterrupt_scene_index + 1];
            assetBundle = inster.AssetBundleName;
            objectName = inster.SceneName;
            innterrupt_pre_load = new AssetBundleManager.AssetBundleLoading(assetBundle, objectName, AssetBundleManager.DataType.GENUIN);
        }
    }

    /// <summary>
    /// Each frame handles one stage: a playing scene that reports IsEnd is destroyed and the next
    /// entry is entered, a finished load yields the scene, and a failed load is released and
    /// skipped.
    /// </summary>
    public void EventAnim_Update()
    {
        if (current_innterrupt_scene != null)
        {
            if (current_innterrupt_scene.IsEnd)
            {
                Destroy(current_innterrupt_scene.gameObject);
                current_innterrupt_scene = null;
                current_innterrupt_scene_index += 1;
                EventAnim_Enter();
            }
        }
        else if (current_innterrupt_load != null)
        {
            bool is_loaded = AssetBundleManager.IsLoaded(current_innterrupt_load);
            if (is_loaded == true)
            {
                GameObject prefab = AssetBundleManager.GetObject<GameObject>(current_innterrupt_load);
                // TextManager fills the labels in the prefab before the scene control is
                // initialised with the entry's end-request URL and optional ArgJson.
                MonoBehaviourSingleton<TextManager>.GetInstance().SetLabels(prefab);
                current_innterrupt_scene = prefab.GetComponent<InterruptedSceneControl>();
                if (current_innterrupt_scene != null)
                {
                    current_innterrupt_scene.Initialized(innterruptScenes[current_innterrupt_scene_index].EndRequestUrl);
                    string argJson = innterruptScenes[current_innterrupt_scene_index].ArgJson;
                    if (argJson != string.Empty)
                    {
                        current_innterrupt_scene.setArgJson(argJson);
                    }

                    AssetBundleManager.Release(current_innterrupt_load);
                    current_innterrupt_load = null;
                }
            }
            else if (current_innterrupt_load.isError)
            {
                AssetBundleManager.Release(current_innterrupt_load);
                current_innterrupt_load = null;
                current_innterrupt_scene_index += 1;
                EventAnim_Enter();
            }
        }

        // The next entry's handle is released as soon as it reports loaded, independent of the
        // current scene's stage.
        if (innterrupt_pre_load != null)
        {
            bool is_loaded = AssetBundleManager.IsLoaded(innterrupt_pre_load);
            if (is_loaded == true)
            {
                AssetBundleManager.Release(innterrupt_pre_load);
                innterrupt_pre_load = null;
            }
        }
    }


    public void EventAnim_Exit()
    {
    }

    public void isPresentBox_Enter()
    {
        // Answers TRUE only when PurchaseManager.IsLastTransaction returns true.
        if(PurchaseManager.IsLastTransaction())
        {
            send("TRUE");
        }
        else
        {
            send("FALSE");
        }
    }

    public void isPresentBox_Update()
    {
    }


    public void isPresentBox_Exit()
    {
    }

    public void PresentBox_Enter()
    {
        // useDialog is called before VerifyReceipt; PresentBox_Update then polls
        // IsFinishedPurchaseSequence each frame and answers ok once it is true.
        PurchaseManager.useDialog();
        PurchaseManager.VerifyReceipt();
    }

    public void PresentBox_Update()
    {
        if (PurchaseManager.IsFinishedPurchaseSequence())
        {
            send("ok");
        }
    }


    public void PresentBox_Exit()
    {
    }

    public void ReportExit_Update()
    {

        // Polled each frame until GameContext.instance.BlackOut() returns true; the cached reply
        // is then dropped so that the next report pass starts without it, and the scene controller
        // gets ok.
        if (GameContext.instance.BlackOut())
        {
            GameContext.instance.ReportOnceData = null;
            if (GameContext.instance.sceneControllerScript != null)
            {
                GameContext.instance.sceneControllerScript.sendOkMessage("ok");
            }
        }
    }

    public void OpenWeb(string url)
    {
        // Guarded by openWeb, so repeated calls while a view exists do nothing.
        if (!openWeb)
        {
            // An orthographic size is half the view height, so the rect is 640 wide and full
            // height; for example, size 568 gives 640 by 1136 before convertRect.
            float h = GameContext.instance.mResolutionParam.orthographicSize * 2;
            Rect w = new Rect(0, 0, 640, h);

            AppDebug.Log(url);
            w = GameContext.instance.convertRect(w);
            WebGUI.Init(url, w);

            // Registers the functions the page may call, windowClose, updateUserData and log;
            // CloseWebGUI removes the same three.
            WebGUI.addFunction("windowClose", this.windowClose);
            WebGUI.addFunction("updateUserData", this.updateUserData);
            WebGUI.addFunction("log", this.log);
            openWeb = true;
        }
    }
    void CloseWebGUI()
    {
        // Tears down only after the page has asked to close, then resets both flags so that
        // OpenWeb can open again.
        if (openWeb && closeWeb)
        {
            WebGUI.delFunction("windowClose");
            WebGUI.delFunction("updateUserData");
            WebGUI.delFunction("log");
            WebGUI.Destroy();
            openWeb = false;
            closeWeb = false;
        }
    }
    /// <summary>
    /// Page-side logging: writes the first argument through AppDebug.Log when it is a string.
    /// </summary>
    System.Collections.Hashtable log(System.Collections.ArrayList args)
    {
        if (args.Count > 0)
        {
            string msg = args[0] as string;
            if (msg != null)
            {
                AppDebug.Log(msg);
            }
        }

        return null;
    }


    System.Collections.Hashtable windowClose(System.Collections.ArrayList args)
    {
        // Only sets the flag; NewsLoginBonus_Update or OnDestroy does the actual teardown.
        closeWeb = true;
        return null;
    }


    System.Collections.Hashtable updateUserData(System.Collections.ArrayList args)
    {
        if (args.Count > 0)
        {
            string str = args[0] as string;
            // The page passes data encoded like the server replies; it is decrypted, parsed and
            // applied to both player and asset data, and non-string or empty arguments are
            // ignored.
            if (!string.IsNullOrEmpty(str))
            {
                var secret_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str, null);
                AppDebug.Log(secret_string);
                var jsonTbl = Dorbetor.NewJSON.JsonDecode(secret_string) as System.Collections.Hashtable;
                //データ登録 
                GameContext.instance.UpdatePlayerDataFromJson(jsonTbl);
                GameContext.instance.UpdateAssetDataFromJson(jsonTbl);
            }

        }

        return null;
    }



}
