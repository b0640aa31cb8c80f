/*
 * Screen that lists the guild invitations the player has sent, ten per page, and lets an
 * invitation be cancelled. Start creates a Util.Mode state helper, hides the counters and pager,
 * and sets STATE_SEND; Update calls mMode.Proc every frame. STATE_SEND_Init fetches the history
 * from the server. On success the reply is decrypted, parsed into history_datas, the player data
 * is refreshed, and the mode becomes STATE_INVALID. STATE_INVALID_Init then shows the counts and
 * rebuilds the rows. A row's cancel press reaches CancelClick, and a confirmed dialog stores
 * cancel_data and moves to STATE_CANCEL_SEND, whose reply is handled the same way; network
 * failures show a retry-or-reboot dialog and set STATE_NETWORK_ERROR.
 */
using UnityEngine;
using System.Collections.Generic;

using Ralnezo;

public class GuildMemberInvitationHistory : MonoBehaviour
{
    /** UI項目. */
    public UILabel guildNameLabel;
    public UILabel memberNumLabel;
    public UILabel nowInvNumLabel;
    public UILabel remainInvLabel;
    public UIImageButton invitationButton;
    public GameObject warnLabel;
    public GameObject historyGameObject;
    public GameObject history_list_root;
    public GameObject page_root;
    public UIImageButton prevButton;
    public UIImageButton nextButton;
    /// <summary>
    /// Rows per page. current_start is the index of the first row shown; PrevClick and NextClick
    /// move it by this step, and CreateList clamps it.
    /// </summary>
    private const int page_num = 10;
    private int current_start;

    enum STATE
    {
        /// <summary>
        /// Idle state after data arrives; its Init fills the labels and the list.
        /// </summary>
        STATE_INVALID,                                               //何も無い.
        STATE_SEND,                                                    //データをサーバから取得する.
        STATE_CANCEL_SEND,                                   //勧誘の取消しをサーバに送る.
        /// <summary>
        /// Set while the retry/reboot dialog is open; no _Init method for it appears here.
        /// </summary>
        STATE_NETWORK_ERROR,                                   //通信エラー.
    };

    //現在の情報.
    private GuildMemberInvateHistoryUserDataList history_datas;
    /// <summary>
    /// Row chosen for cancellation. It is assigned only when the confirm button is pressed, and
    /// STATE_CANCEL_SEND_Init reads its PublicId.
    /// </summary>
    private GuildMemberUserData cancel_data;

    ///モード用の.
    private Util.Mode<GuildMemberInvitationHistory, STATE> mMode;

    #region Monobeiour function
    void Start()
    {
        mMode = new Util.Mode<GuildMemberInvitationHistory, STATE>(this);
        // The mode is set first, then the counters and pager are hidden until server data arrives.
        mMode.Set(STATE.STATE_SEND);
        page_root.SetActive(false);
        warnLabel.SetActive(false);
        nowInvNumLabel.gameObject.SetActive(false);
        remainInvLabel.gameObject.SetActive(false);
        //完全に初期化.
        history_datas = new GuildMemberInvateHistoryUserDataList();

        UserAccountData player_data = GameContext.instance.mPlayerData;

        guildNameLabel.text = player_data.GuildName;
        // Member count shown as current over maximum, for example "12/30".
        memberNumLabel.text = player_data.GuildMemberNum.ToString() + "/" + player_data.GuildMemberMax.ToString();
    }

    void Update()
    {
        mMode.Proc();
    }

    #endregion

    #region network proc

    void STATE_INVALID_Init()
    {
        int now_invi_num = history_datas.NowInvitaionNum;
        // Remaining slots are the guild maximum minus current members minus pending invitations;
        // for example 30 - 25 - 3 = 2 gives "あと2人勧誘できます".
        int remain_invi_num = GameContext.instance.mPlayerData.GuildMemberMax - GameContext.instance.mPlayerData.GuildMemberNum - now_invi_num;

        nowInvNumLabel.text = string.Format("{0}人", now_invi_num.ToString());
        // Only exactly 0 shows the red MAX message; every other value goes into the count text.
        if (remain_invi_num == 0)
        {
            remainInvLabel.text = "[ff0000]勧誘人数がMAXです！";
        }
        else
        {
            remainInvLabel.text = string.Format("あと{0}人勧誘できます", remain_invi_num.ToString());
        }

        nowInvNumLabel.gameObject.SetActive(true);
        remainInvLabel.gameObject.SetActive(true);

        // Old rows are cleared before new ones are built, so the list is rebuilt from
        // history_datas each time.
        DeleteList();
        CreateList();
        // Re-enables the invite button, which both send states disable while a request is in
        // flight.
        invitationButton.isEnabled = true;
    }

    void STATE_SEND_Init()
    {
        invitationButton.isEnabled = false;

        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
        // The request body is only the session fields plus the master version; it is encoded in
        // X_OR mode and appended to the URL path.
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hashtable);
        hashtable = SessionData.SetMasterVersion(hashtable);

        //暗号化.
        string mess = NetworkSecurity.JsonEncode(hashtable, Ralnezo.Security.Mode.X_OR);

        //ネットワーク初期化データ.
        ServerModule module = new ServerModule("guildMemberInvHistory/" + mess);
        // Runs when the request ends. An exception or a failed isSuccess check opens dialog 1;
        // otherwise the reply is parsed.
        module.SetCallBackOnLoadEnd(rm =>
        {
            ServerModule m = rm as ServerModule;
            if (m != null)
            {
                //エラー有り.
                if (m.Request.exception != null || ServerModule.isSuccess(m) == false)
                {
                    //リトライ.
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            // Retry sends the same module object again, so the same encoded
                            // payload goes out and this same callback handles the new result.
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().SetButton1_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            //リブート.
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(1);
                    // The mode stays here until a retry succeeds, which sets STATE_INVALID through
                    // this callback, or until the game reboots.
                    mMode.Set(STATE.STATE_NETWORK_ERROR);
                }
                else
                {
                    //データ通信成功.
                    string mess2 = m.Request.response.Text;
                    AppDebug.Log(mess2);
                    //暗号解除.
                    string start_json2 = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, mess2);
                    AppDebug.Log(start_json2);
                    System.Collections.Hashtable rjson = Dorbetor.NewJSON.JsonDecode(start_json2) as System.Collections.Hashtable;
                    // Refills history_datas. The player data update also refreshes the member
                    // counts that STATE_INVALID_Init reads.
                    GuildMemberInvateHistoryUserDataList.ConvertFromJson(ref history_datas, rjson);
                    GameContext.instance.UpdatePlayerDataFromJson(rjson);
                    mMode.Set(STATE.STATE_INVALID);
                }
            }
            // The callback returns true on every path, including when rm is not a ServerModule.
            return true;
        });

        MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);

    }

    void STATE_CANCEL_SEND_Init()
    {
        invitationButton.isEnabled = false;

        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();

        // The cancel packet carries the current session plus the target's PublicId, which SetCount
        // writes into the packet.
        GuildMemberInvitationCancelPacket send_data = new GuildMemberInvitationCancelPacket(GameContext.instance.mSession);
        send_data.SetCount(cancel_data.PublicId);
        JsonConverter.ToJsonFiled(send_data, ref hashtable);
        hashtable = SessionData.SetMasterVersion(hashtable);

        //暗号化.
        string mess = NetworkSecurity.JsonEncode(hashtable, Ralnezo.Security.Mode.X_OR);

        //ネットワーク初期化データ.
        ServerModule module = new ServerModule("guildMemberInvCancel/" + mess);
        module.SetCallBackOnLoadEnd(rm =>
        {
            ServerModule m = rm as ServerModule;
            if (m != null)
            {
                //エラー有り.
                if (m.Request.exception != null || ServerModule.isSuccess(m) == false)
                {
                    //リトライ.
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().SetButton1_CallBack(() =>
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() =>
                        {
                            //リブート.
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });
                        return -1;
                    });
                    CommonDialog.GetInstance().Show(1);
                    mMode.Set(STATE.STATE_NETWORK_ERROR);
                }
                else
                {
                    //データ通信成功.
                    string mess2 = m.Request.response.Text;
                    AppDebug.Log(mess2);
                    //暗号解除.
                    string start_json2 = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, mess2);
                    AppDebug.Log(start_json2);
                    System.Collections.Hashtable rjson = Dorbetor.NewJSON.JsonDecode(start_json2) as System.Collections.Hashtable;
                    // The cancel reply is parsed into history_datas in the same way as the fetch
                    // reply, and the list is then rebuilt from it.
                    GuildMemberInvateHistoryUserDataList.ConvertFromJson(ref history_datas, rjson);
                    GameContext.instance.UpdatePlayerDataFromJson(rjson);
                    mMode.Set(STATE.STATE_INVALID);
                }
            }
            return true;
        });

        MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);

    }
    #endregion

    #region button event
    /// <summary>
    /// もどるを押したとき.
    /// </summary>
    public void InvitationClick()
    {
        // Leaves this screen for the invitation panel.
        GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._GuildMemberInvitation);
    }

    /// <summary>
    /// 取消しを押したとき.
    /// </summary>
    public void CancelClick(GuildMemberInvateHistoryUserData data)
    {
        // cancel_data and the state change are deferred to button 1, so closing the dialog any
        // other way leaves both unchanged.
        CommonDialog.GetInstance().SetButton1_CallBack(() =>
        {
            cancel_data = data;
            mMode.Set(STATE.STATE_CANCEL_SEND);
            return -1;
        });

        CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
        {
            // The text of dialog 46 is used as a format pattern; its {0} is replaced by the
            // invitee's name.
            comment = string.Format(comment, data.Name);
        });
        CommonDialog.GetInstance().Show(46);
    }
    #endregion

    #region function

    /// <summary>
    /// ページネーション作成.
    /// </summary>
    void CreateList()
    {
        // Example: 23 entries with current_start 20 gives object_num 3. Rows are placed at y 0,
        // -200 and -400, and the pager at -200*3-100 = -700. Prev is enabled, and Next is disabled
        // because 20+3 is not below 23.
        int num = history_datas.Num;
        // PrevClick can push the start below zero; it is clamped to the first page here.
        if (current_start < 0)
        {
            current_start = 0;
        }

        // Never more than page_num rows, and fewer on the last page.
        int object_num = num - current_start;
        object_num = Mathf.Min(object_num, page_num);

        for (int i = current_start; i < current_start + object_num; ++i)
        {
            int local_i = i - current_start;
            GameObject copy = Instantiate(historyGameObject) as GameObject;
            // Each row is parented under history_list_root so that DeleteList can find it later.
            copy.transform.parent = history_list_root.transform;
            copy.transform.localPosition = new Vector3(0, -200 * local_i, 0);
            GuildMemberInvitationHistoryPanel panelScript = copy.GetComponent<GuildMemberInvitationHistoryPanel>();
            if (panelScript != null)
            {
                // The panel gets this screen as its parent so its cancel button can send
                // CancelClick back here.
                panelScript.setHistoryData(this, history_datas.GetData(i));
            }
        }

        // No rows to show: the start is reset, the pager is hidden and the empty-list warning is
        // shown.
        if (object_num == 0)
        {
            current_start = 0;
            page_root.SetActive(false);
            warnLabel.gameObject.SetActive(true);
        }
        else
        {
            warnLabel.gameObject.SetActive(false);

            float y_pos = -200 * object_num - 100;
            page_root.SetActive(true);
            page_root.transform.localPosition = new Vector3(0, y_pos, 0);

            // With ten entries or fewer everything fits on one page, so both arrows are off.
            if (num <= page_num)
            {
                prevButton.isEnabled = false;
                nextButton.isEnabled = false;
            }
            else
            {
                if (current_start == 0)
                {
                    prevButton.isEnabled = false;
                    // On the first page, Next is enabled only when entries remain beyond those
                    // shown.
                    if (object_num < num)
                    {
                        nextButton.isEnabled = true;
                    }
                    else
                    {
                        nextButton.isEnabled = false;
                    }
                }
                else
                {
                    prevButton.isEnabled = true;
                    if (current_start + object_num < num)
                    {
                        nextButton.isEnabled = true;
                    }
                    else
                    {
                        nextButton.isEnabled = false;
                    }
                }
            }
        }


    }

    void DeleteList()
    {
        List<GameObject> deleteList = new List<GameObject>();

        // Children are collected into a list first and then destroyed; Unity's Destroy takes
        // effect at the end of the frame.
        int child_num = history_list_root.transform.childCount;

        for (int i = 0; i < child_num; ++i)
        {
            Transform children = history_list_root.transform.GetChild(i);
            deleteList.Add(children.gameObject);
        }

        foreach (var data in deleteList)
        {
            Destroy(data);
        }
    }

    /// <summary>
    /// <<.
    /// </summary>
    public void PrevClick()
    {
        // Moves back one page; DeleteList and CreateList then redraw from the new start.
        current_start -= page_num;
        DeleteList();
        CreateList();
    }
    /// <summary>
    /// >>.
    /// </summary>
    public void NextClick()
    {
        // Moves forward one page; CreateList disables Next once the last entry is visible.
        current_start += page_num;
        DeleteList();
        CreateList();
    }
    #endregion
}
