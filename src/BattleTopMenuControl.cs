/*
 * Runs the battle top menu screen. On start it asks the server for battle menu data, fills the
 * player, grade, ticket and medal labels from data already held in GameContext, and loads the lead
 * deck card image as the player icon. A Mode state machine is created in Start and stepped each
 * Update. The server callback moves it to STATE_EXEC on success or STATE_NETWORK_ERROR on failure,
 * and the button handlers move it to states whose Init methods jump to other panels. Pending
 * request keys and the asset loader are kept in fields so OnDestroy can abort or release them.
 */
using UnityEngine;
using System;
using System.Collections;
using PersistRenewal;
using Master;
using Ralnezo;
using Util;
public class BattleTopMenuControl : MonoBehaviour
{

	/// <summary>
	/// States of mMode. STATE_INVALID is set first and starts the server load. Every state except
	/// STATE_NETWORK_ERROR has a method in this class named STATE_&lt;name&gt;_Init.
	/// </summary>
	private enum STATE
	{
		STATE_INVALID,
		STATE_EXEC,

		STATE_PLAYER_SELECT,
		STATE_BATTLE_TICKET,
		STATE_BATTLE_HISTORY,
		STATE_BATTLE_RANK,
		STATE_MEDAL_EXCHANGE,

		STATE_NETWORK_ERROR
		
	};

	public UILabel playerNameLabal;
	public UILabel lvLabel;
	public UILabel battleGradeLabel;
	public UILabel battlePointLabel;
	public UILabel nextBattlePointLabel;
	public UILabel nextBattleWinNumLabel;
	public UITexture player_image_texture;
	
	public UILabel battleTiketNumLabel;

	public UISprite revengeIcon;
	public UISprite battleHistoryRevengeIcon;

	public UITexture medalExchangeImage;
	public UILabel medalNumLabel;
	public UILabel medal2NumLabel;

	public TweenTexturePartsRectangles flashTween;

	public GameObject freeLObject;

	public UITexture battle_top_banner;
	public MypageBanner battle_top_banner_dl;

	public GameObject rankingMenuTop;
	public UISprite rankingButton;

	/// <summary>
	/// Filled from the server response and read by STATE_EXEC_Init to decide whether to show the
	/// announcement dialog.
	/// </summary>
	private BattleRankingAnnounceData     mRankingAnnounceData = new BattleRankingAnnounceData();
	/// <summary>
	/// Key of the pending battle menu request, or null when none is pending. The request callback
	/// clears it, and OnDestroy aborts it if it is still set.
	/// </summary>
	private String requestKey;
	/// <summary>
	/// Same as requestKey, but for the medal exchange icon download started by updateMedalIcon.
	/// </summary>
	private String icon_requestKey;

	/// <summary>
	/// Loader for the player icon texture while it is still loading. It is null once the texture
	/// has been applied, the load has failed, or OnDestroy has released it.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading chara_loading = null;
	private Mode<BattleTopMenuControl, STATE> mMode;

	/// <summary>
	/// Starts false, so the ranking button stays disabled until the response's ranking_show says
	/// otherwise.
	/// </summary>
	private bool showRanking = false;

	/// <summary>
	/// Sets STATE_INVALID first, which starts the server load. It also hides both revenge icons and
	/// calls setRankingButton while showRanking is still false, so the ranking button starts off
	/// and cannot be pressed.
	/// </summary>
	void Start ()
	{
		mMode = new Mode<BattleTopMenuControl, STATE>(this);
		mMode.Set(STATE.STATE_INVALID);
		revengeIcon.gameObject.SetActive (false);
		battleHistoryRevengeIcon.gameObject.SetActive (false);

		freeLObject.SetActive (false);

		rankingMenuTop.collider.enabled = false;
		setRankingButton ();
	}
	/// <summary>
	/// Steps the state machine, then polls the icon loader in case the texture did not load
	/// synchronously in STATE_INVALID_Init.
	/// </summary>
	void Update ()
	{
		mMode.Proc();
		updateCharaIcon ();
	}

	/// <summary>
	/// Each singleton is checked with IsInstance first, so no abort or release is made when that
	/// manager no longer exists. The textures are detached from the widgets before the references
	/// are dropped.
	/// </summary>
	void OnDestroy() {

		if (MonoBehaviourSingleton<ServerManager>.IsInstance ()) 
		{
			if(requestKey != null)
			{
				ServerManager.GetInstance ().Abort (requestKey);
				requestKey = null;
			}
			if(icon_requestKey != null)
			{
				ServerManager.GetInstance ().Abort (icon_requestKey);
				icon_requestKey = null;
			}
		}

		if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance ()) {
			if (chara_loading != null) {
				AssetBundleManager.Release (chara_loading); chara_loading = null;
			}
		}

		if (player_image_texture != null) {
			player_image_texture.mainTexture = null; player_image_texture = null;
		}
		if (medalExchangeImage != null) {
			medalExchangeImage.mainTexture = null; medalExchangeImage = null;
		}
		if (battle_top_banner != null) {
			battle_top_banner.mainTexture = null; battle_top_banner = null;
		}

		StopAllCoroutines ();
		
	}

	/// <summary>
	/// Sends the battle menu request. Before any response arrives, it fills the labels from local
	/// GameContext data and starts loading the icon.
	/// </summary>
	void STATE_INVALID_Init ()
	{
		// バトルトップサーバーから情報取得
		Hashtable postData = new Hashtable();
		// The session fields and master version are packed into a Hashtable, encoded with the X_OR
		// mode, and sent as part of the URL path after battle/menu/.
		JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref postData);
		postData = SessionData.SetMasterVersion(postData);
		string res = NetworkSecurity.JsonEncode(postData, Ralnezo.Security.Mode.X_OR);
		
		ServerModule modBattleTop = new ServerModule (
			"battle/menu/" + res
			, true
			);
		
		modBattleTop.SetCallBackOnLoadEnd( (IServerModule im) => {
			
			ServerModule mm = im as ServerModule;
			if (mm != null) {
				// Either a request exception or a non-success result counts as failure and shows a
				// dialog with a retry button and a reboot button.
				if (mm.Request.exception != null || ! ServerModule.isSuccess (mm)) {

					/// ダイアログのコールバック追加
					CommonDialog.GetInstance().SetButton0_CallBack( () => {
						// Retry resends the same modBattleTop, which still has this callback
						// attached, so a later success runs the else branch below.
						CommonDialog.GetInstance().SetNextCallBack( ()=>{	// 次のコール
							// サーバへのリクエスト
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request( modBattleTop );
						} );
						
						return -1;
		            } );

					CommonDialog.GetInstance().SetButton1_CallBack( () =>
					{
						CommonDialog.GetInstance().SetNextCallBack(()=>
						{	// 次のコール
							// 再起動
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});

					// ダイアログの表示
					CommonDialog.GetInstance().Show( CommonDialog.TYPE.REQUEST_RETRY_REBOOT );

					// STATE_NETWORK_ERROR has no Init method in this class, so the screen stays as
					// it is until a dialog button acts.
					mMode.Set( STATE.STATE_NETWORK_ERROR );

				} else {

					String jsonString = mm.Request.response.Text;
					AppDebug.Log(jsonString);
					// The response text is decrypted with the same X_OR mode, then decoded into a
					// Hashtable.
					string result = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, jsonString, null);
					AppDebug.Log(result);
					Hashtable response = Dorbetor.NewJSON.JsonDecode (result) as Hashtable;		

					// Runs before updateMedalIcon and updateBattleTopBanner, because both of those
					// read GameContext.instance.mBattleSystemData.
					GameContext.instance.updateBattleSystemData(response);
					GameContext.instance.UpdateGuildBounusFromJson( response );

					// ランキング発表
					BattleRankingAnnounceData.FromJson( response, ref mRankingAnnounceData );

					// ランキングボタン
					showRanking = false;
					// A missing key or text that bool.TryParse rejects leaves showRanking false.
					// Only "true" in any letter case turns it on.
					if(response.ContainsKey ("ranking_show")) {
						if(!bool.TryParse (response["ranking_show"].ToString(), out showRanking)) {
							Debug.LogError ("ranking_show is false");
						}
					} else {
						Debug.LogError ("not ranking_show");
					}
					setRankingButton ();

					// 各データの反映
					updateMedalIcon ();
					updateBattleTopBanner ();

					// Set last, so the ranking data and system data that STATE_EXEC_Init reads are
					// already updated.
					mMode.Set( STATE.STATE_EXEC );
				}
			}
			// Cleared on every completion, success or failure, so OnDestroy does not abort a
			// request that has already finished.
			this.requestKey = null;
			return true;
		} );
		// The label code below uses only GameContext data, not this response.
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request( modBattleTop );

		// 名前など
		playerNameLabal.text = GameContext.instance.mPlayerData.Name;
		lvLabel.text = "俺ランク:" + GameContext.instance.mPlayerData.Lv.ToString();

		int battlePoint = GameContext.instance.mPlayerData.BattlePoint;
		battlePointLabel.text = battlePoint.ToString() + "pt";

		// 次の昇段まで
		BattleGradeMaster.BattleGrade nextBattleGrade = GameContext.instance.mBattleGradeMaster.GetData( GameContext.instance.mPlayerData.BattleGrade );
		// Points still needed, clamped at zero. With NextPoint 1200 and 950 points this gives 250,
		// shown as "あと 250pt". With 1300 points it gives -100, which becomes 0.
		int nextpoint = nextBattleGrade.NextPoint - battlePoint;
		if (nextpoint < 0) {
			nextpoint = 0;
		}
		// 次の昇段まで
		int nextwin = nextBattleGrade.NextWin - GameContext.instance.mPlayerData.BattleWinNum;
		if (nextwin < 0) {
			nextwin = 0;
		}
		nextBattlePointLabel.text = "あと " + nextpoint.ToString() + "pt";
		nextBattleWinNumLabel.text = "あと " + nextwin.ToString() + "勝";

		// トーナメント参加増
		Item.ItemAssetData assetdata = GameContext.instance.GetAssetDataByCountGroup(Item.CountGroup.BATTLE_TICKET);
		// No asset data means the player holds no tickets, so "0枚" is shown. Otherwise the count
		// is joined to the item's unit; count 3 with unit "枚" shows "3枚".
		if (assetdata == null) {
			battleTiketNumLabel.text = "0枚";
		} else {
			battleTiketNumLabel.text = assetdata.mCount.ToString() + assetdata.mUnit;
		}

		// ランク
		battleGradeLabel.text = GameContext.instance.mPlayerData.BattleGradeName;
		assetdata = GameContext.instance.GetAssetDataByCountGroup (Item.CountGroup.BATTLE_MEDAL_SILVER);
		if (assetdata == null) {
			medalNumLabel.text = "0枚";
		} else {
			medalNumLabel.text = assetdata.mCount.ToString() + assetdata.mUnit;
		}
		assetdata = GameContext.instance.GetAssetDataByCountGroup (Item.CountGroup.BATTLE_MEDAL_GOLD);
		if (assetdata == null) {
			medal2NumLabel.text = "0枚";
		} else {
			medal2NumLabel.text = assetdata.mCount.ToString() + assetdata.mUnit;
		}

		_Card.CardData[] deckdatas = GameContext.instance.GetDeckMainCardData( GameContext.instance.mPlayerData.CurrentDeck );
		// Only the first card of the current deck's main cards is used for the icon, and only when
		// that entry exists.
		if (deckdatas != null && deckdatas.Length > 0 && deckdatas[0] != null) {
			chara_loading = _Card.CardData.GetSmallCardAssetLoader(deckdatas[0].mImage);
			Texture2D obj = AssetBundleManager.LoadStart<Texture2D>( chara_loading );
			// If LoadStart already returns the texture, it is applied and the loader is released
			// here. Otherwise chara_loading stays set and updateCharaIcon finishes the job from
			// Update.
			if( obj != null ) {
				this.player_image_texture.mainTexture = obj;
				AssetBundleManager.Release( chara_loading );chara_loading = null;
			}
		}
	}

	/// <summary>
	/// The collider, sprite and label text all follow showRanking, so the button looks and acts
	/// enabled only when ranking is shown.
	/// </summary>
	void setRankingButton() {
		rankingMenuTop.collider.enabled = showRanking;
		rankingButton.spriteName = showRanking ? "common_button_long_01" : "common_button_long_off_01";
		UILabel label = rankingButton.GetComponentInChildren (typeof(UILabel)) as UILabel;
		if (label != null) {
			label.text = showRanking ? "ランキングを見る" : "ランキング非開催";
		}
	}

	/// <summary>
	/// Called every frame. It does nothing once chara_loading is null, so the texture is applied at
	/// most once per loader.
	/// </summary>
	void updateCharaIcon() {
		if (chara_loading != null) {
			if (AssetBundleManager.IsLoaded (chara_loading)) {
				Texture2D obj = AssetBundleManager.GetObject<Texture2D>( chara_loading );
				if( obj != null )
				{
					this.player_image_texture.mainTexture = obj;
					AssetBundleManager.Release( chara_loading );chara_loading = null;
				}
			}
			else {
				// A failed load is logged and released, and the player icon keeps whatever texture
				// it had.
				if (chara_loading.isError) {
					Debug.Log(chara_loading.error_mess);
					AssetBundleManager.Release( chara_loading );chara_loading = null;
				}
			}
		}
	}

	/// <summary>
	/// Skips the download when the server gave no icon path.
	/// </summary>
	void updateMedalIcon() {
		if (String.IsNullOrEmpty (GameContext.instance.mBattleSystemData.MedalExchangeIcon)) {
			return;
		}
		// The icon URL is the contents base URL followed directly by the icon path, with no
		// separator added.
		String lurl = GameContext.instance.mSystemData.ContentsUrl + GameContext.instance.mBattleSystemData.MedalExchangeIcon;
		ContentsModule modBanner = new ContentsModule (lurl);
		modBanner.SetCallBackOnLoadEnd( (IServerModule mm) => {
			ContentsModule rm = mm as ContentsModule;
			if (rm != null) {
				if( rm.Request.texture != null ) {
					this.medalExchangeImage.mainTexture = rm.Request.texture;
				}else{
					// A missing texture hides the medal exchange image instead of leaving it
					// blank.
					rm.LogError( "not find banner:" + rm.Exception.ToString() );
					this.medalExchangeImage.gameObject.SetActive( false );
				}
			}
			icon_requestKey = null;
			return true;
		} );
		icon_requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request( modBanner );
	}

	/// <summary>
	/// With banner data present, the downloadable banner is shown and the static battle_top_banner
	/// texture is hidden. With none, both are left as they were.
	/// </summary>
	void updateBattleTopBanner() {
		if (GameContext.instance.mBattleSystemData.BattleTopBanner == null) {
			return;
		}
		((MypageBanner)battle_top_banner_dl).bannerData = GameContext.instance.mBattleSystemData.BattleTopBanner;
		((MypageBanner)battle_top_banner_dl).gameObject.SetActive(true);
		battle_top_banner.gameObject.SetActive(false);
	}
	

	/// <summary>
	/// Shows the ranking announcement only when the response marked it for display, then shows
	/// freeLObject according to the FreeBattle flag.
	/// </summary>
	void STATE_EXEC_Init ()
	{
		if (mRankingAnnounceData.mIsShow) {
			ShowRankingAnnounce (mRankingAnnounceData);
		}

		freeLObject.SetActive (GameContext.instance.mBattleSystemData.FreeBattle);
	}

	/// <summary>
	/// Instantiates the BattleRankingAnnounceContent prefab from Resources, attaches it to the
	/// shared dialog and passes it the announcement data.
	/// </summary>
	private void ShowRankingAnnounce( BattleRankingAnnounceData data ){
		// instantiate
		GameObject obj = Instantiate( Resources.Load("BattleRankingAnnounceContent") as GameObject ) as GameObject;
		CommonDialog.GetInstance().AttachChildren( obj.transform , true );
		// Forces unit scale after attaching, so the content is not shown at the parent's scale.
		obj.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
		
		BattleRankingAnnounceDialog script = obj.GetComponent<BattleRankingAnnounceDialog>();
		script.SetData( data );
		// Shows a 600 by 640 dialog. The third argument is false, so touching it does not close
		// it.
		CommonDialog.GetInstance().Show( 600 , 640 , false /*タッチで閉じる*/, false);
	}

	/// <summary>
	/// This and the four Init methods after it each send the panel holder to another panel: player
	/// select, shop (for tickets), battle history, battle ranking and medal exchange.
	/// </summary>
	void STATE_PLAYER_SELECT_Init ()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._BattlePlayerSelect );
	}

	void STATE_BATTLE_TICKET_Init ()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Shop );
	}

	void STATE_BATTLE_HISTORY_Init ()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._BattleHistory );
	}

	void STATE_BATTLE_RANK_Init ()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._BattleRanking );
	}

	void STATE_MEDAL_EXCHANGE_Init (){
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._BattleMedalExchange);
	}

	/// <summary>
	/// The click handlers only change the state. The panel jump happens in the matching
	/// STATE_*_Init method.
	/// </summary>
	public void PlayerSelectButtonClick(){
		mMode.Set (STATE.STATE_PLAYER_SELECT);
	}

	public void BattleTicketMenuButtonClick(){
		mMode.Set (STATE.STATE_BATTLE_TICKET);
	}

	public void BattleHistoryMenuButtonClick(){

		mMode.Set (STATE.STATE_BATTLE_HISTORY);

	}

	public void BattleRankingMenuButtonClick(){

		mMode.Set (STATE.STATE_BATTLE_RANK);
	}

	public void BattleMedalExchangeMenuButtonClick(){
		
		mMode.Set (STATE.STATE_MEDAL_EXCHANGE);
	}

	/// <summary>
	/// Stopping by name before starting keeps at most one RestartFlash running, so a repeated call
	/// restarts the one-second wait.
	/// </summary>
	public void FlashEnd()
	{
		StopCoroutine("RestartFlash");
		StartCoroutine("RestartFlash");
	}

	
	/// <summary>
	/// Hides the flash widget for one second, then shows it again and replays the tween from its
	/// start.
	/// </summary>
	private IEnumerator RestartFlash()
	{
		flashTween.cachedWidget.enabled = false;
		yield return new WaitForSeconds(1);

		flashTween.cachedWidget.enabled = true;
		flashTween.Reset();

        flashTween.ResetToBeginning();
        flashTween.PlayForward();
	}

}
