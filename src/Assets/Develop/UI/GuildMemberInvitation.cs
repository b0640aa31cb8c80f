/*
 * Lists players the guild can invite. With no cached list in GameContext.mGuildInvitationDatas,
 * Start hides the counters and enters STATE_SEND to fetch candidates from guildMemberInvSearch.
 * Otherwise it reuses the list handed back from the confirmation screen and goes straight to
 * STATE_INVALID. STATE_INVALID_Init rebuilds one row per candidate, recomputes remaining invite
 * capacity and button states, then clears both GameContext handoff fields. Row checks feed the
 * selection count, and InvitationClick checks capacity, stores the list and the checked users in
 * GameContext and jumps to the confirmation panel, which later jumps back here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildMemberInvitation : MonoBehaviour {
    public UILabel guildNameLabel;
    public UILabel memberNumLabel;
    public UILabel nowInvNumLabel;
    public UILabel remainInvLabel;
    public UILabel remainInvLabel2;
    public UILabel selectNumLabel;

    public UIImageButton historyButton;
    public UIImageButton reserachButton;
    public UIImageButton allCheckButton;
    public UIImageButton invtationButton;

    public GameObject option_offset;
    public GameObject panel_orginal;
    public GameObject panel_offset;
    public GameObject warnLabel;

    /// <summary>
    /// Candidates currently listed, filled by a search reply or taken over from GameContext.
    /// </summary>
    GuildMemberInvitationDataList result_datas;

    enum STATE
    {
        STATE_INVALID,
        STATE_SEND,
        
        STATE_GREED_SEND,

        STATE_NETWORK_ERROR,
    }
    
    /// <summary>
    /// Drives the screen between fetching (STATE_SEND), showing the list (STATE_INVALID) and the
    /// network error state.
    /// </summary>
    private Util.Mode<GuildMemberInvitation, STATE> mMode;
    
    // 呼ばれる回数　
    int count;

    void Start()
    {
        mMode = new Util.Mode<GuildMemberInvitation, STATE>(this);

        // A null cache means a fresh visit, so candidates must be fetched before anything is
        // listed.
        if (GameContext.instance.mGuildInvitationDatas == null)
        {
            mMode.Set(STATE.STATE_SEND);

            var data = GameContext.instance.mPlayerData;
            guildNameLabel.text = data.GuildName;
            memberNumLabel.text = data.GuildMemberNum + "/" + data.GuildMemberMax;

            // Invite counters stay hidden until STATE_INVALID_Init has real numbers to show.
            nowInvNumLabel.gameObject.SetActive(false);
            remainInvLabel.gameObject.SetActive(false);
            remainInvLabel2.gameObject.SetActive(false);

            // Gives result_datas an object before the first reply arrives, for ConvertFromJson to
            // fill.
            result_datas = new GuildMemberInvitationDataList();

            warnLabel.SetActive(false);

            // 連合メンバー招待のボタンクリック時にここを呼んでいるため
            // 初期化時にパネルはなし
            panel_offset.SetActive(false);
            option_offset.SetActive(false);
        }
        else
        {
            // Reuses the list carried through the confirmation screen instead of searching again.
            result_datas = GameContext.instance.mGuildInvitationDatas;
            mMode.Set(STATE.STATE_INVALID);
        }
        DisEnableButton();
    }

    void Update ()
    {
        mMode.Proc();
    }

    /// <summary>
    /// Redraws the whole screen from result_datas and player data; it runs after each successful
    /// search and on entry with a cached list.
    /// </summary>
    private void STATE_INVALID_Init() { 

        var data = GameContext.instance.mPlayerData;
        guildNameLabel.text = data.GuildName;
        memberNumLabel.text = data.GuildMemberNum + "/" + data.GuildMemberMax;

        DeleteList();
        CreateList();

        historyButton.isEnabled = true;
        reserachButton.isEnabled = true;
        
        // Check-all is usable only when there is at least one candidate.
        bool invIsEnabled = result_datas.Num == 0 ? false : true;
        
        int nowInvCount = result_datas.NowInvitaionNum;
        nowInvNumLabel.text = string.Format("{0}人", nowInvCount);
        
        // 連合人数がマックス
        if (GameContext.instance.mPlayerData.GuildMemberMax <= GameContext.instance.mPlayerData.GuildMemberNum) {
            invIsEnabled = false;
            remainInvLabel.text = "[ff0000]" + "所属人数がMAXです！";
            remainInvLabel2.text = remainInvLabel.text;

        }else{
            // This local count shadows the count field that is incremented below. Example: max 30,
            // members 25, pending invites 3 gives 2, "あと2人勧誘できます". With 6 pending, 30-25-6 = -1 is
            // clamped to 0 and the invite-limit notice replaces it.
            int count = GameContext.instance.mPlayerData.GuildMemberMax - GameContext.instance.mPlayerData.GuildMemberNum - nowInvCount;
            if (count < 0) {
                count = 0;
            }
            if (count == 0) {
                invIsEnabled = false;
                remainInvLabel.text = "[ff0000]" + "勧誘人数がMAXです！";
                remainInvLabel2.text = remainInvLabel.text;
            }else{
                remainInvLabel.text = string.Format("あと{0}人勧誘できます", count);
                remainInvLabel2.text = remainInvLabel.text;	
            }
        }
        
        allCheckButton.isEnabled = invIsEnabled;

        // A selection carried back from the confirmation screen restores the count label and
        // re-enables the invite button.
        if(GameContext.instance.mGuildInvitationSelectDatas != null)
        {
            selectNumLabel.text = "選択人数：" + string.Format("{0}人", GameContext.instance.mGuildInvitationSelectDatas.Length);
            invtationButton.isEnabled = true;
        }
        else
        {
            selectNumLabel.text = "選択人数：0人";
        }

        nowInvNumLabel.gameObject.SetActive(true);
        remainInvLabel.gameObject.SetActive(true);
        remainInvLabel2.gameObject.SetActive(true);

        // 履歴ボタンで招待者一覧が更新できないので
        count++;

        // Cleared only after CreateList has used the selection to precheck rows, so a later Start
        // without a new handoff fetches a fresh list.
        GameContext.instance.mGuildInvitationSelectDatas = null;
        GameContext.instance.mGuildInvitationDatas = null;
    }

    /// <summary>
    /// Locks the buttons and rows, then sends the search. On success the reply is converted into
    /// result_datas, player data is refreshed and STATE_INVALID redraws the list; on failure a
    /// retry-or-reboot dialog appears.
    /// </summary>
    private void STATE_SEND_Init()
    {
        DisEnableButton();
        Hashtable hash = new Hashtable();

        var packet = new GuildMemberInvitationSearchPacket(GameContext.instance.mSession);
        // The count field starts at 0 and only STATE_INVALID_Init increments it. So the search on
        // a fresh visit sends 0, and every later search sends how many times the list has been
        // drawn.
        packet.SetCount(count);

        JsonConverter.ToJsonFiled( packet , ref hash);

        hash = SessionData.SetMasterVersion(hash);
        string postData = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);

        ServerModule module = new ServerModule("guildMemberInvSearch/" + postData);
        module.SetCallBackOnLoadEnd((m) => {

            ServerModule reqModule = m as ServerModule;
            if (reqModule != null) {
                if( reqModule.Request.exception != null || !ServerModule.isSuccess(reqModule)) {

                    CommonDialog.GetInstance().SetButton0_CallBack ( () => {

                        CommonDialog.GetInstance().SetNextCallBack( () => {
                            // Retry re-sends the same module, so its reply comes back through this
                            // same callback.
                            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
                        });

                        return -1;
                    });

                    CommonDialog.GetInstance().SetButton1_CallBack ( () => {

                        CommonDialog.GetInstance().SetNextCallBack( () => {
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });

                        return -1;
                    });

                    CommonDialog.GetInstance().Show(1);

                    mMode.Set(STATE.STATE_NETWORK_ERROR);

                } else {

                    string responseText = reqModule.Request.response.Text;
                    AppDebug.Log(responseText);
                    string json_hash = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR,responseText,null);
                    AppDebug.Log(json_hash);
                    Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode(json_hash) as Hashtable;

                    // The reply both fills the candidate list and updates player data; the guild
                    // counts used for capacity come from the latter.
                    GuildMemberInvitationDataList.ConvertFromJson(ref result_datas, rjsonHash);
                    GameContext.instance.UpdatePlayerDataFromJson(rjsonHash);

                    mMode.Set(STATE.STATE_INVALID);
                }
            }
            return true;
        });
        MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
    }

    // 連合招待リストのOn Off
    private void DisEnableButton(){
        
        // isActs is always false, so this only disables: the four buttons and every BoxCollider
        // under the row container, which stops rows reacting while a search is pending.
        bool isActs = false;
        
        historyButton.isEnabled =  isActs;
        reserachButton.isEnabled = isActs;
        allCheckButton.isEnabled = isActs;
        invtationButton.isEnabled = isActs;

        var datas = panel_offset.GetComponentsInChildren<BoxCollider>();

        foreach( var data in datas ){

            data.enabled = isActs;

        }
    }

    /// <summary>
    /// グループ招待の一括ON
    /// </summary>
    public void AllCheckClick() {

        // Tells every active row to check itself, then sets the count label to the number of rows.
        // The invite button is enabled when there is at least one row.
        var hoge = panel_offset.GetComponentsInChildren<GuildMemberInvitationPanel>();

        foreach (var data in hoge) {

            data.AllCheckButton();

        }

        selectNumLabel.text = "選択人数：" + string.Format("{0}人", hoge.Length);
        if (hoge.Length > 0) {
            invtationButton.isEnabled = true;
        }
    }

    /// <summary>
    /// 連合員招待確認画面へ
    /// </summary>
    public void InvitationClick() {

        // Collects the users of every row whose IsCheck is set.
        List<GuildMemberUserData> list = new List<GuildMemberUserData>();

        var hoge = panel_offset.GetComponentsInChildren<GuildMemberInvitationPanel>();

        foreach (var panel in hoge) {
            if (panel.IsCheck) {
                list.Add(panel.Data);
            }
        }

        int nowInvCount = result_datas.NowInvitaionNum;
        // Same capacity formula as the label, without the clamp. Example: max 30, members 25,
        // pending 3 gives 2, so three checked users show dialog 91 and the screen stays put.
        int count = GameContext.instance.mPlayerData.GuildMemberMax - GameContext.instance.mPlayerData.GuildMemberNum - nowInvCount;

        if (list.Count > count) {
            CommonDialog.GetInstance().Show(91);
            return;
        }

        // Hands both the full list and the selection to the confirmation screen. Coming back from
        // there, Start takes the cached path and rechecks these users.
        GameContext.instance.mGuildInvitationDatas = result_datas;
        GameContext.instance.mGuildInvitationSelectDatas = list.ToArray();
        GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._GuildMemberInvitationConfirm);

    }

    /// <summary>
    /// 招待対象者を再抽出
    /// </summary>
    public void ReserachClick() {
        // Runs the search again; the request now carries the count field's current, nonzero value.
        mMode.Set(STATE.STATE_SEND);
    }

    /// <summary>
    /// 履歴一覧ボタン
    /// </summary>
    public void HistoryClick() {
        GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._GuildMemberInvitationHistory);
    }

    /// <summary>
    /// Recounts the checked rows from scratch, updates the count label and enables the invite
    /// button only while at least one row is checked.
    /// </summary>
    private void SelectFook(bool check)
   {
       int cout = 0;

       var hoge = panel_offset.GetComponentsInChildren<GuildMemberInvitationPanel>();

       foreach (var data in hoge) {
           if (data.IsCheck) {
               cout++;
           }
       }

       selectNumLabel.text = "選択人数：" + string.Format("{0}人", cout);

       if (cout > 0) {
           invtationButton.isEnabled = true;
       } else {
           invtationButton.isEnabled = false;
       }
   }

    /// <summary>
    /// リスト作成
    /// </summary>
    private void CreateList() {
        // Instantiates one row per candidate below panel_offset, placing row i at y = -200*i. A
        // row starts checked when its PublicId matches a user in the selection carried back in
        // GameContext.
        int length = result_datas.Num;

        for (int i = 0; i < length; i++) {
            int num = i;


            var offset = GameObject.Instantiate(panel_orginal) as GameObject;
            offset.transform.parent = panel_offset.transform;
            offset.transform.localPosition = new Vector3(0, -200 * num, 0);

            GuildMemberInvitationPanel panel = offset.GetComponent<GuildMemberInvitationPanel>();
            if (panel != null) { 

                var check = false;
                var data = result_datas.GetData(i);
                if(GameContext.instance.mGuildInvitationSelectDatas != null){
                    foreach( var user in GameContext.instance.mGuildInvitationSelectDatas){

                        if(data.PublicId == user.PublicId){
                            check = true;
                            break;
                        }

                    }
                }
                panel.SetData(this, data, check);
            }
        }

        // An empty list hides the option block and shows the warning label instead.
        if (length == 0) {
            option_offset.SetActive(false);
            warnLabel.SetActive(true);
        
        } else {
            warnLabel.SetActive(false);
            panel_offset.gameObject.SetActive(true);

            // The option block sits 50 units below where the next row would go; for example, 3
            // rows put it at y = -650.
            var height = (-200 * length) - 50;

            option_offset.SetActive(true);
            option_offset.transform.localPosition = new Vector3(0, height, 0);
        }
        
        // Marks the enclosing NGUI panel dirty so it redraws the newly added rows.
        UIPanel parent_panel = NGUITools.FindInParents<UIPanel>(this.transform);
        if (parent_panel != null) {
            parent_panel.SetDirty();
        }

    }

    /// <summary>
    /// リストの破棄
    /// </summary>
    private void DeleteList() {

        // Collects the children first, then destroys them. Unity's Destroy takes effect after the
        // current frame's update, so old rows still exist beside the ones CreateList adds until
        // then.
        var list = new List<GameObject>();

        for (int i = panel_offset.transform.childCount, j = 0; j < i; j++) {
            var transform = panel_offset.transform.GetChild(j);
            list.Add(transform.gameObject);
        }

        foreach (var del in list) {
            GameObject.Destroy(del);
        }
    }

}
