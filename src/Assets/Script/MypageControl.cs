/*
 * Drives the my page screen: it fetches page data from the server, shows the current deck's
 * characters and total power, fills the two event banners and the info and present badges, and
 * opens the info web page. Update steps a Util.Mode state machine: init sets INIT, INIT_Init sets
 * WAIT, sends the request and starts deck loading, and the request callback sets MYPAGE, which is
 * what IsReady and MypageBannerControl wait for. Parsed data lives in data, which BannerData, the
 * badges and the web page callbacks share. Loaded asset bundles are cached by image name and
 * released in OnDestroy, which also aborts a pending request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class MypageControl : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////////////
	public UITexture[] memberChara;
	public UISprite leaderAttrIcon;
	public TotalPowerComponent mTotalPower;
	public BoxCollider presentBtnCollider;
	public BoxCollider infoBtnCollider;
	public BoxCollider eventBannerRoot1;
	public BoxCollider eventBannerRoot2;
	public UISprite			infoNumSprite;
	public UILabel			infoNumLabel;
	public UISprite			presentNumSprite;
	public UILabel			presentNumLabel;
	public UITexture		eventBannerTexture1;
	public UITexture		eventBannerTexture2;
	public UISprite			infoBodySprite;
	public UISprite			presentBodySprite;

	////////////////////////////////////////////////////////////////////////////////
	MypageBannerControl bannerControl;	//Inspector設定するとエラーが起きる
	MypageRankingControl rankingControl;
	/// <summary>
	/// Set once the web page asks to jump to a game menu; from then on info clicks are ignored and
	/// MYPAGE_Proc keeps closing the web dialog.
	/// </summary>
	bool		closeFlag;

	////////////////////////////////////////////////////////////////////////////////
	PanelState._Stat jump_stat;
	
	////////////////////////////////////////////////////////////////////////////////
	MypageData data = null;
	/// <summary>
	/// Key of the pending request; the callback clears it, so OnDestroy only aborts a request that
	/// is still open.
	/// </summary>
	string requestKey = null;
	string backup_text = null;
	
	////////////////////////////////////////////////////////////////////////////////
    Dictionary<string, AssetBundleManager.AssetBundleLoading>
		mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

	////////////////////////////////////////////////////////////////////////////////
	Util.Mode<MypageControl, STATE> mMode;
	/// <summary>
	/// False before Start creates mMode and until the state machine reaches MYPAGE.
	/// </summary>
	public bool IsReady{
		get{
			if(mMode==null)
				return false;
			if(mMode.Get()!=(int)STATE.MYPAGE)
				return false;
			return true;
		}
	}

	/// <summary>
	/// Null when there is no data or the response had no usable "bns" list.
	/// </summary>
	public MypageBannerData[] BannerData{
		get{
			if(data==null)
				return null;
			return data.bannerData;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	void Awake(){
		// Buttons and event banners stay hidden until data arrives.
		ActiveMyPage(false);
		eventBannerRoot1.gameObject.SetActive(false);
		eventBannerRoot2.gameObject.SetActive(false);

		GameContext.instance.getMainScreenScript().
			mMainBackGroundCtrlScript.changeBGAnim(2);
		GameContext.instance.EnableBackKey = true;
	}

	void Start() {
		mMode = new Util.Mode<MypageControl, STATE>(this);
		init();
	}

	void init() {
		// 広告最新化
		GameContext.instance.getMainScreenScript().mADLinerScript.refreshData();
		
		// 初期化ね
		mMode.Set(STATE.INIT);

		if(GameContext.instance.mPlayerData.TutorialEnd){
			PlayerPrefs.SetInt("GuideStart",1);
		}
	}
	
	void Update(){
		mMode.Proc();
	}

	void OnDestroy(){
		if(GameContext.Exists() && GameContext.instance.getMainScreen()){
			GameContext.instance.getMainScreenScript().
				mMainBackGroundCtrlScript.changeBGAnim(1);
		}
		if(requestKey != null) {
			// 途中のリクエストはキャンセルし、リトライダイアログは表示させない
			MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(requestKey);
		}
		StopAllCoroutines();

		// バンドル解放
		foreach(var key in mAssetLoadList.Keys) {
			// Coroutines are stopped first so ShowCharaImage cannot add to or wait on loaders
			// while they are released.
			AssetBundleManager.Release(mAssetLoadList[key]);
		}
		mAssetLoadList.Clear();

		CloseWebGUI();
	}
	
	////////////////////////////////////////////////////////////////////////////////	
	void INIT_Init(){
		// The screen sits in WAIT until the request callback; without a session it goes straight
		// to MYPAGE with data left null, so the badges hide and the banner list is skipped.
		mMode.Set(STATE.WAIT);
		
		if(GameContext.instance == null || GameContext.instance.mSession == null){
			mMode.Set (STATE.MYPAGE);
			return;
		}
		
		// リクエスト送信
		Hashtable size = new Hashtable();
		JsonConverter.ToJsonFiled(GameContext.instance.mSession , ref size);
		size = SessionData.SetMasterVersion(size);
		string str = NetworkSecurity.JsonEncode(size, Ralnezo.Security.Mode.X_OR);
		// The session is encoded by NetworkSecurity.JsonEncode in X_OR mode and appended to the
		// request path.
		ServerModule m = new ServerModule("myPage/"+str, true/*base64 エンコードをしない*/);
		m.SetCallBackOnLoadEnd((IServerModule im)=>{
			var module = im as ServerModule;
			if(module != null){
				// A network exception and a timeout both offer a retry, which resends the same
				// module and stores its new key, or a game reboot.
				if( module.Request.exception != null ) {
					// 通信失敗時
					CommonDialog.GetInstance().SetButton0_CallBack(()=>{
						CommonDialog.GetInstance().SetNextCallBack(()=>{
							// リトライ
							requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
						});
						return CommonDialog.ButtonFunctionResult.FUNCTION_CALLED;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(()=>{
						CommonDialog.GetInstance().SetNextCallBack(()=>{
							// 再起動
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return CommonDialog.ButtonFunctionResult.FUNCTION_CALLED;
					});
					CommonDialog.GetInstance().Show(1);
					
				} else if( ServerModule.timeOut(module) ) {
					// サーバータイムアウト時
					CommonDialog.GetInstance().SetButton0_CallBack(()=>{
						// リトライ
						CommonDialog.GetInstance().SetNextCallBack(()=>{
							requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
						});
						return CommonDialog.ButtonFunctionResult.FUNCTION_CALLED;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(()=>{
						CommonDialog.GetInstance().SetNextCallBack(()=>{
							// 再起動
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return CommonDialog.ButtonFunctionResult.FUNCTION_CALLED;
					});
					CommonDialog.GetInstance().Show(1);
					
				} else if( ServerModule.isSuccess(module) ){
					// data is built from the session first, because ConvertFrom writes into it and
					// updateMyPageData reads it.
					data = new MypageData(GameContext.instance.mSession);
					
					string text = module.Request.response.Text;
					// The response is decrypted in the same X_OR mode before JSON decoding; text
					// that does not decode to a Hashtable leaves data without server values, but
					// the screen still moves to MYPAGE.
					text = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, text, null);
					AppDebug.Log(text);
					
					Hashtable json = Dorbetor.NewJSON.JsonDecode(text) as Hashtable;
					if(json!=null){
						// データの解析
						updateMyPageData(json);
					}

					mMode.Set (STATE.MYPAGE);
				} else {
					// サーバーから失敗が返ってきた. 大抵の場合不正が怪しいので再起動
					CommonDialog.GetInstance().SetButton0_CallBack(()=>{
						CommonDialog.GetInstance().SetNextCallBack(()=>{
							// 再起動
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return CommonDialog.ButtonFunctionResult.FUNCTION_CALLED;
					});
					CommonDialog.GetInstance().Show(2);
				}
			}
			
			// Runs for every outcome, including those that open a dialog; a retry stores its own
			// key later.
			requestKey = null;
			return true;
		});
		// Deck images start loading right after the request is sent, without waiting for the
		// response.
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
		
		// マイページに表示させるデータをロードする
		LoadDeckData();
	}

	/// <summary>
	/// Fills memberChara in step with the deck, so memberChara needs at least as many entries as
	/// the deck has cards. Slot 0 is the leader and loads the large image; a slot whose mUniqueID
	/// is "0" stays hidden.
	/// </summary>
	void LoadDeckData(){
		var decks = GameContext.instance.GetDeckMainCardData(GameContext.instance.mPlayerData.CurrentDeck);

		for(int i=0; i<decks.Length; i++){
			memberChara[i].gameObject.SetActive(false);
			if(decks[i].mUniqueID == "0")
				continue;
			bool isLarge = (i==0);
			StartCoroutine(ShowCharaImage( memberChara[i], decks[i].mImage, isLarge));
		}

		// Only these three attributes change the sprite; any other attribute leaves leaderAttrIcon
		// as it was.
		switch(decks[0].mAttr){
		case _Card.CardParam.ATTR.ATTR_TIGER:    leaderAttrIcon.spriteName = "mypage_element_tora";     break;
		case _Card.CardParam.ATTR.ATTR_FALCON:   leaderAttrIcon.spriteName = "mypage_element_hayabusa"; break;
		case _Card.CardParam.ATTR.ATTR_SCORPION: leaderAttrIcon.spriteName = "mypage_element_sasori";   break;
		}

		_Card.DeckStatus st = _Card.DeckStatus.Get(GameContext.instance.mPlayerData.CurrentDeck);
		mTotalPower.SetNum(st.totalPower);
	}

	/// <summary>
	/// Needs a non-null data: the success path creates it, and infoWindowClose can only follow
	/// OnInfoBtnClick, which returns when data is null. An event banner slot is shown only for a
	/// banner with a non-empty URL, and its icon only when IsShowIcon is true.
	/// </summary>
	void updateMyPageData(Hashtable jsonHash){
		GameContext.instance.UpdateBattleRankingCurrentTopFromJson(jsonHash);
		MypageData.ConvertFrom(jsonHash, ref data);

		if(data.bannerData1!=null && data.bannerData1.IsValid){
			var mb = eventBannerRoot1.GetComponent<MypageBanner>();
			mb.bannerData = data.bannerData1;
			eventBannerRoot1.gameObject.SetActive(true);

			var icon = eventBannerRoot1.GetComponentInChildren <UISprite>();
			if(icon!=null)
				icon.gameObject.SetActive(data.bannerData1.IsShowIcon);
		}
		if(data.bannerData2!=null && data.bannerData2.IsValid){
			var mb = eventBannerRoot2.GetComponent<MypageBanner>();
			mb.bannerData = data.bannerData2;
			eventBannerRoot2.gameObject.SetActive(true);

			var icon = eventBannerRoot2.GetComponentInChildren <UISprite>();
			if(icon!=null)
				icon.gameObject.SetActive(data.bannerData2.IsShowIcon);
		}
	}
	
	/// <summary>
	/// infoWindowClose runs this again to refresh the page after the info page closes, so the
	/// lookups and badges are redone each time.
	/// </summary>
	void MYPAGE_Init(){
		// スクリプトのキャッシュ
		bannerControl = FindObjectOfType(typeof(MypageBannerControl)) as MypageBannerControl;
		rankingControl = FindObjectOfType(typeof(MypageRankingControl)) as MypageRankingControl;
		
		// 表示ON
		ActiveMyPage(true);
		Badge();
	}
	
	/// <summary>
	/// A count of zero, or no data at all, hides that badge; any other value, negatives included,
	/// is shown as text.
	/// </summary>
	void Badge(){
		if(data != null) {
			if(data.info_num != 0) {
				infoNumSprite.gameObject.SetActive(true);
				infoNumLabel.text = data.info_num.ToString();
			} else {
				infoNumSprite.gameObject.SetActive(false);
			}

			if(data.present_num != 0) {
				presentNumSprite.gameObject.SetActive(true);
				presentNumLabel.text = data.present_num.ToString();
			} else {
				presentNumSprite.gameObject.SetActive(false);
			}

		} else {
			infoNumSprite.gameObject.SetActive(false);
			presentNumSprite.gameObject.SetActive(false);
		}
	}

	void MYPAGE_Proc(){
		// closeFlag is never cleared, so after a menu jump the web dialog is closed on every frame
		// while this screen lives.
		if(closeFlag){
			CloseWebGUI();
		}

	}

	void ActiveMyPage(bool active){
		infoBtnCollider.gameObject.SetActive(active);
		presentBtnCollider.gameObject.SetActive(active);
		infoBodySprite.enabled = active;
		presentBodySprite.enabled = active;
	}

	void EnableGUI(bool enable){
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// callback returns here instead of touching destroyed colliders.
		if (this == null) {
			return;
		}

		// Covers this object's collider, both buttons, both event banners and, when found, the
		// banner list and ranking children.
		collider.enabled = enable;
		presentBtnCollider.enabled = enable;
		infoBtnCollider.enabled = enable;
		eventBannerRoot1.enabled = enable;
		eventBannerRoot2.enabled = enable;

		if(bannerControl!=null)	bannerControl.EnableGUI(enable);
		if(rankingControl!=null) rankingControl.EnableGUI(enable);
		
	}


	void CloseWebGUI(){
		if (CommonWebDialog.Exist() && CommonWebDialog.GetInstance().IsShow()) {
			CommonWebDialog.GetInstance().ForceClose();
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	public void OnInfoBtnClick(){
		// Ignored once a menu jump has begun or before any data has arrived.
		if(closeFlag)
			return;
		
		if(data==null)
			return;
		
		// Input stays off while the web dialog is open; the closed callback turns it back on and
		// removes both page functions.
		EnableGUI(false);
		
		Hashtable size = new Hashtable();
		JsonConverter.ToJsonFiled(GameContext.instance.mSession , ref size);
		size = SessionData.SetMasterVersion(size);
		string str = NetworkSecurity.JsonEncode(size, Ralnezo.Security.Mode.X_OR);
		
		// The info URL is the server base URL plus "infoTop/" and the same encoded session used by
		// the my page request.
		string toURL = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "infoTop/" + str;
		AppDebug.Log(MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "infoTop/");
		
		CommonWebDialog.GetInstance().SetClosedCallBack(()=>{
			EnableGUI(true);
			WebGUI.delFunction("infoWindowClose");
			WebGUI.delFunction("infoJumpFunction");
		});
		// On opening, the rect is converted by GameContext and the page is given two callable
		// functions, infoJumpFunction and infoWindowClose.
		CommonWebDialog.GetInstance().SetOpeningCallBack((target_url, w)=>{
			w = GameContext.instance.convertRect(w);
			WebGUI.Init(target_url, w);
			WebGUI.addFunction( "infoJumpFunction", infoJumpFunction);
			WebGUI.addFunction( "infoWindowClose", infoWindowClose);
		});
		
		CommonWebDialog.GetInstance().Show(toURL);
	}
	
	/// <summary>
	/// The page passes an X_OR encrypted JSON string as its first argument; it is decrypted, passed
	/// to updateMyPageData, and the page is rebuilt through MYPAGE_Init. No arguments or a
	/// non-string first argument do nothing, and null is returned in every case.
	/// </summary>
	Hashtable infoWindowClose( ArrayList args ){
		if( args.Count > 0 ) {
			string val = args[0] as string;
			if( val != null ) {
				string text = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, val, null);
                Hashtable json = Dorbetor.NewJSON.JsonDecode(text) as Hashtable;

				updateMyPageData(json);
				
				MYPAGE_Init();
			}
		}
		return null;
	}
	
	Hashtable infoJumpFunction( ArrayList args ){
		if( args.Count > 0 ) {
			string url = args[0] as string;
			
			if( url != null ) {
				if(url.Contains("http://") || url.Contains("https://")){
					// メディアリンク等、ブラウザアプリで見なければならないもの
					Application.OpenURL(url);
				}else{
					// ゲーム内メニューへジャンプ
					closeFlag = true;
					// The dialog is closed first and the jump is handed to SetNextCallBack instead
					// of running here.
					CloseWebGUI();
					CommonWebDialog.GetInstance().SetNextCallBack(()=>{
						// IsDefined needs an exact member name, so a name differing only in case
						// is dropped even though Parse ignores case; unknown names jump nowhere.
						if(Enum.IsDefined(typeof(PanelState._Stat),url)){
							var url_stat = (PanelState._Stat)Enum.Parse(
								typeof(PanelState._Stat), url, true );
							
							// _Greeting is special: it jumps from the Tab05 menu holder to the
							// GreeHolder sub holder under the panel holder, while every other
							// state goes through jumpPanel.
							if(url_stat==PanelState._Stat._Greeting){
								var tabGreetTransform =  GameContext.instance.getMainScreenScript().
										mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab05");
								var greetingTransform =  GameContext.instance.getMainScreenScript().
									mPanelHolderScript.gameObject.transform.FindChild("SubHolder/GreeHolder");
								GameContext.instance.
									getMainScreenScript().
									mPanelHolderScript.jumpPanelFromTo(tabGreetTransform,greetingTransform);
							}else{
								GameContext.instance.getMainScreenScript().
									jumpPanel(url_stat);
							}
						}
					});
				}
			}
		}
		return null;
	}

	////////////////////////////////////////////////////////////////////////////////
	IEnumerator ShowCharaImage(UITexture targetTex, string cardImage, bool isLarge){
		// Waits for the bundle manager, then reuses or starts a loader for this image and polls
		// each frame until it has loaded.
		while(!AssetBundleManager.Ready()){
			yield return new WaitForEndOfFrame();
		}
		
		// キャッシュが無いなら生成する
		if(!mAssetLoadList.ContainsKey(cardImage)){
			// The first request for an image decides large or small loader; a later request for
			// the same name reuses it whatever its isLarge is.
			if (isLarge) {
				mAssetLoadList.Add(cardImage, _Card.CardData.GetLargeCardAssetLoader(cardImage) );
			} else {
				mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage) );
			}
			AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
		}
		
		while(!AssetBundleManager.IsLoaded(mAssetLoadList[cardImage])){
			yield return new WaitForEndOfFrame();
		}
		
		var tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);
		targetTex.mainTexture = tex;
		
		// 大きいカードの場合は50%サイズで表示
		if ( isLarge ) {
			// Large images are drawn 512 high at half the texture width, e.g. a 1024-wide texture
			// gets width 512.
			targetTex.height = 512;
			targetTex.width = targetTex.mainTexture.width / 2;
		}

		// Shown only now, since LoadDeckData hid the slot first.
		targetTex.gameObject.SetActive(true);
	}

	////////////////////////////////////////////////////////////////////////////////
	[Serializable]
	public class MypageBannerData
	{
		/// <summary>
		/// JsonConverter fills these fields from the keys in their JsonField attributes;
		/// icon_status is read as an int and taken as ICON_STATE.
		/// </summary>
		[JsonField("icon_status",typeof(int))]ICON_STATE	icon_status;
		[JsonField("texture_url",typeof(string))]string		banner_url = string.Empty;
		[JsonField("texture_name",typeof(string))]string	texture_name = string.Empty;
		[JsonField("comment",typeof(string))]string			comment = string.Empty;
		[JsonField("jump_menu",typeof(string))]string		jump_url = string.Empty;
		[JsonField("begin_date",typeof(string))]string		begin_time = string.Empty;
		[JsonField("end_date",typeof(string))]string		end_time = string.Empty;

		public MypageBannerData()
		{
		}

		/// <summary>
		/// Copies field by field; every field is a string or an enum value.
		/// </summary>
		public void Copy(MypageBannerData src){
			banner_url = src.banner_url;
			texture_name = src.texture_name;
			comment = src.comment;
			jump_url = src.jump_url;
			begin_time = src.begin_time;
			end_time = src.end_time;
			icon_status = src.icon_status;
		}

		public string Url{
			get{
				return banner_url;
			}
		}
		public string TextureName{
			get{
				return texture_name;
			}
		}
		public string Comment{
			get{
				return comment;
			}
		}
		public string JumpUrl{
			get{
				return jump_url;
			}
		}
		public DateTime BeginTime{
			get{
				// Parsed with the invariant "yyyy-MM-dd HH:mm:ss" format each time it is read; an
				// empty or differently formatted value throws FormatException.
				return DateTime.ParseExact(begin_time, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
			}
		}
		public DateTime EndTime{
			get{
				return DateTime.ParseExact(end_time, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
			}
		}
		public bool IsVisible{
			get{
				var now = DOCMTimeUtil.getLocalNow();
				// Half-open window: visible from BeginTime inclusive until EndTime exclusive,
				// compared by ticks against DOCMTimeUtil.getLocalNow.
				return BeginTime.Ticks <= now.Ticks && EndTime.Ticks > now.Ticks;
			}
		}
		public bool IsValid{
			get{
				// A banner counts as valid only with a non-empty texture URL.
				return !string.IsNullOrEmpty(banner_url);
			}
		}
		public bool IsShowIcon{
			get{
				// Only EVENT shows the icon; HIDE, EVENT_NOTICE and EVENT_END hide it.
				return icon_status == ICON_STATE.EVENT;
			}
		}

		/// <summary>
		/// The int from icon_status maps by position, so 0 is HIDE and 3 is EVENT.
		/// </summary>
		enum ICON_STATE{
			HIDE,
			EVENT_NOTICE,
			EVENT_END,
			EVENT,
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////
	[Serializable]
	public class MypageData : ServerPacketBase
	{
		[JsonField("ifn",typeof(int))]public int	info_num;
		[JsonField("psn",typeof(int))]public int	present_num;

		/// <summary>
		/// bannerData1 and bannerData2 feed the two fixed event banners, and bannerData feeds the
		/// scrolling list in MypageBannerControl.
		/// </summary>
		public MypageBannerData bannerData1;
		public MypageBannerData bannerData2;
		public MypageBannerData[] bannerData;

		public MypageData(Ralnezo.CmnAccount.SessionKey _sessionKey): base(_sessionKey)
		{
		}
		public MypageData(SessionData _sessionKey): base(_sessionKey)
		{
		}
		public MypageData(MypageData src): base(src)
		{
			Copy(src);
		}

		/// <summary>
		/// Deep copy: each banner is copied into a new object, and a null source field gives null.
		/// </summary>
		public void Copy(MypageData src){
			bannerData1 = null;
			if(src.bannerData1!=null){
				bannerData1 = new MypageBannerData();
				bannerData1.Copy(src.bannerData1);
			}
			bannerData2 = null;
			if(src.bannerData2!=null){
				bannerData2 = new MypageBannerData();
				bannerData2.Copy(src.bannerData2);
			}

			bannerData = null;
			if(src.bannerData!=null){
				int size = src.bannerData.Length;
				bannerData = new MypageBannerData[size];
				for(int i=0;i<size;i++){
					bannerData[i] = new MypageBannerData();
					bannerData[i].Copy(src.bannerData[i]);
				}
			}
		}

		/// <summary>
		/// Returns false and leaves data untouched when the hash has no "mypage_data"; otherwise
		/// fills data's own fields, then the banners. In "tbn", two or more entries fill both event
		/// banners and one fills only the first, with further entries ignored.
		/// </summary>
		public static bool ConvertFrom(Hashtable rjsonHash, ref MypageData data){
			if (rjsonHash.Contains ("mypage_data")) {
				var dataHash = (rjsonHash["mypage_data"] as Hashtable);
				JsonConverter.FromJson<MypageData> (dataHash, ref data);
							
				if(dataHash.ContainsKey("tbn")){
					var tbns = dataHash["tbn"] as ArrayList;
					if(tbns.Count >= 2){
						var tbn_data = tbns[0] as Hashtable;
						
						if(tbn_data != null){						
							data.bannerData1 = new MypageBannerData();
							JsonConverter.FromJson<MypageBannerData>(tbn_data, ref data.bannerData1);
						}
						
						tbn_data = tbns[1] as Hashtable;					
						
						if(tbn_data != null){						
							data.bannerData2 = new MypageBannerData();
							JsonConverter.FromJson<MypageBannerData>(tbn_data, ref data.bannerData2);
						}
					}else if(tbns.Count >= 1){
						var tbn_data = tbns[0] as Hashtable;
						if(tbn_data != null){						
							data.bannerData1 = new MypageBannerData();
							JsonConverter.FromJson<MypageBannerData>(tbn_data, ref data.bannerData1);
						}
					}
				}
				
				if(dataHash.ContainsKey("bns")){
					var banners = dataHash["bns"] as ArrayList;
					// Entries in "bns" fill the list by index; an entry that is not a Hashtable or
					// has no texture URL leaves its slot null. An empty list leaves bannerData as
					// it was.
					if(banners.Count>0){
						AppDebug.Log("banner:"+banners.Count);
						
						data.bannerData = new MypageBannerData[banners.Count];
						for(int i=0; i < banners.Count; i++){
							
							var json_data = banners[i] as Hashtable;
							if(json_data != null){						
								MypageBannerData tmpBannerData = new MypageBannerData();
								JsonConverter.FromJson<MypageBannerData>(json_data, ref tmpBannerData);
								if(tmpBannerData.IsValid){
									data.bannerData[i] = tmpBannerData;
								}
							}
						}
					}
				}
				return true;
			}
			return false;
		}
		
	}

	/// <summary>
	/// Steps of mMode: INIT sends the request, WAIT lasts until its callback, and MYPAGE is the
	/// ready, shown page.
	/// </summary>
	enum STATE{
		INIT,
		WAIT,
		MYPAGE,
	}
}
