/*
 * Runs a battle top menu screen. It asks the server for battle menu data, shows the ticket count,
 * and shows the first-ranked player with that player's card image. A Mode state machine is created
 * in Start and stepped each Update. The server callback moves it to STATE_EXEC or
 * STATE_NETWORK_ERROR, and button handlers move it to states whose Init methods jump to other
 * panels, including a ranking reward tab. Request keys and the card image loader are kept in
 * fields so OnDestroy can abort or release them.
 */
using UnityEngine;
using System;
using System.Collections;
using PersistRenewal;
using Master;
using Ralnezo;
using Util;
public class BattleTopMenuControlVer103 : MonoBehaviour
{

	/// <summary>
	/// States of mMode. STATE_INVALID starts the server load. Every state except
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
		STATE_RANKING_REWARD,

		STATE_NETWORK_ERROR
		
	};



	public UILabel battleTiketNumLabel;

	public UITexture medalExchangeImage;


	public TweenTexturePartsRectangles flashTween;

	public GameObject freeLObject;

	public MypageBanner battle_top_banner_dl;

	public GameObject rankingMenuTop;
	public UISprite rankingButton;
	public BattleRankingUserListComponent rank1_playerIcon;
	/// <summary>
	/// Filled from the server response and read by STATE_EXEC_Init.
	/// </summary>
	private BattleRankingAnnounceData     mRankingAnnounceData = new BattleRankingAnnounceData();
	/// <summary>
	/// Pending request keys, or null when none is pending. Each is cleared by its own callback and
	/// aborted by OnDestroy if it is still set.
	/// </summary>
	private String requestKey;
	private String icon_requestKey;

	private AssetBundleManager.AssetBundleLoading chara_loading = null;
	private Mode<BattleTopMenuControlVer103, STATE> mMode;

	private bool showRanking = false;
	/// <summary>
	/// Stays false unless the response holds battle_top_banner_enable. updateBattleTopBanner passes
	/// it on to the banner.
	/// </summary>
	private bool battle_top_banner_enable;

	/// <summary>
	/// Sets STATE_INVALID to start the load, and calls setRankingButton with showRanking false so
	/// ranking starts disabled. It also resets GameContext's selected battle deck index to -1.
	/// </summary>
	void Start ()
	{
		mMode = new Mode<BattleTopMenuControlVer103, STATE>(this);
		mMode.Set(STATE.STATE_INVALID);

		freeLObject.SetActive (false);

		rankingMenuTop.collider.enabled = false;
		setRankingButton ();

		// 初期化
		GameContext.instance.mBattleSelectDeckIndex = -1;
	}
	/// <summary>
	/// Steps the state machine, then polls the first-ranked player's card image loader.
	/// </summary>
	void Update ()
	{
		mMode.Proc();
		updateCharaIcon ();
	}

	/// <summary>
	/// Aborts pending requests and releases the loader only when the matching singleton still
	/// exists, then detaches the medal texture.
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

		if (medalExchangeImage != null) {
			medalExchangeImage.mainTexture = null; medalExchangeImage = null;
		}

		StopAllCoroutines ();
		
	}

	/// <summary>
	/// Sends the battle menu request and fills the ticket label from local GameContext data without
	/// waiting for the response.
	/// </summary>
	void STATE_INVALID_Init ()
	{
		// バトルトップサーバーから情報取得
		Hashtable postData = new Hashtable();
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
				// Either a request exception or a non-success result shows a dialog with a retry
				// button and a reboot button.
				if (mm.Request.exception != null || ! ServerModule.isSuccess (mm)) {

					/// ダイアログのコールバック追加
					CommonDialog.GetInstance().SetButton0_CallBack( () => {
						// Retry resends the same module with this callback still attached, so a
						// later success runs the else branch.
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

					// STATE_NETWORK_ERROR has no Init method in this class, so nothing more
					// happens until a dialog button acts.
					mMode.Set(STATE.STATE_NETWORK_ERROR);

				} else {
					
					String jsonString = mm.Request.response.Text;
					AppDebug.Log(jsonString);
					// The response is decrypted with the X_OR mode used for the request, then
					// decoded into a Hashtable.
					string result = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, jsonString, null);
					AppDebug.Log(result);
					Hashtable response = Dorbetor.NewJSON.JsonDecode (result) as Hashtable;		
					
					GameContext.instance.updateBattleSystemData(response);
					GameContext.instance.UpdateGuildBounusFromJson( response );
					
					// ランキング発表
					BattleRankingAnnounceData.FromJson( response, ref mRankingAnnounceData );

					// ランキング１位
					string[] fieldNames = {"user_name", "image", "guild", "pt", "order", "me"};
					int fieldNum = (int)fieldNames.Length;
					BattleRankingUserListData rankingUser = new BattleRankingUserListData();
					Hashtable rankingHashtable = new Hashtable();
					// ranking1 is read by position. Entry 0 becomes user_name, 1 image, 2 guild, 3
					// pt, 4 order and 5 me, so it needs at least six entries in that order. When
					// the key is absent, rankingUser stays a fresh default object.
					ArrayList rankingArray = response["ranking1"] as ArrayList;
					if (rankingArray != null) {
						for(int i = 0 ; i < fieldNum; ++i) {
							String key = fieldNames[i];
							rankingHashtable[key] = rankingArray[i];
						}
						BattleRankingUserListData.SetData(rankingHashtable, ref rankingUser);
					}
					// Called even when ranking1 was absent, with the default data.
					rank1_playerIcon.SetData(rankingUser);
					// The return value of LoadStart is not used, so the texture is applied only
					// when updateCharaIcon sees the load finish.
					chara_loading = _Card.CardData.GetSmallCardAssetLoader(rankingUser.mUserImage);
					AssetBundleManager.LoadStart<Texture2D>( chara_loading );

					// ランキングボタン
					showRanking = false;
					if(response.ContainsKey ("ranking_show")) {
						if(!bool.TryParse (response["ranking_show"].ToString(), out showRanking)) {
							Debug.LogError ("ranking_show is false");
						}
					} else {
						Debug.LogError ("not ranking_show");
					}
					// Parsed before updateBattleTopBanner is called below, which reads it.
					// bool.Parse accepts "True" or "false" in any letter case.
					if(response.ContainsKey ("battle_top_banner_enable")) {
						battle_top_banner_enable = bool.Parse(response["battle_top_banner_enable"].ToString());
					}
					setRankingButton ();
					
					// 各データの反映
					updateMedalIcon ();
					updateBattleTopBanner ();
					
					// Set last, so STATE_EXEC_Init sees the updated announcement and system data.
					mMode.Set( STATE.STATE_EXEC );
				}
			}
			// Cleared on every completion, so OnDestroy does not abort a finished request.
			this.requestKey = null;
			return true;
		} );
		// The ticket label code below uses only local GameContext data.
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request( modBattleTop );

		// トーナメント参加増
		Item.ItemAssetData assetdata = GameContext.instance.GetAssetDataByCountGroup(Item.CountGroup.BATTLE_TICKET);
		// No asset data shows "0枚". Otherwise the count is joined to the unit; count 2 with unit
		// "枚" shows "2枚".
		if (assetdata == null) {
			battleTiketNumLabel.text = "0枚";
		} else {
			battleTiketNumLabel.text = assetdata.mCount.ToString() + assetdata.mUnit;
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
	/// Applies the loaded texture to the first-ranked player's leader card and releases the loader.
	/// A failed load is logged and released.
	/// </summary>
	void updateCharaIcon() {
		if (chara_loading != null) {
			if (AssetBundleManager.IsLoaded (chara_loading)) {
				Texture2D obj = AssetBundleManager.GetObject<Texture2D>( chara_loading );
				if( obj != null )
				{
					this.rank1_playerIcon.mTexLeaderCard.mainTexture = obj;
					AssetBundleManager.Release( chara_loading );chara_loading = null;
				}
			}
			else {
				if (chara_loading.isError) {
					Debug.Log(chara_loading.error_mess);
					AssetBundleManager.Release( chara_loading );chara_loading = null;
				}
			}
		}
	}

	/// <summary>
	/// Skips the download when there is no icon path. The URL is the contents base URL followed by
	/// the icon path, and the image is hidden if no texture comes back.
	/// </summary>
	void updateMedalIcon() {
		if (String.IsNullOrEmpty (GameContext.instance.mBattleSystemData.MedalExchangeIcon)) {
			return;
		}
		String lurl = GameContext.instance.mSystemData.ContentsUrl + GameContext.instance.mBattleSystemData.MedalExchangeIcon;
		ContentsModule modBanner = new ContentsModule (lurl);
		modBanner.SetCallBackOnLoadEnd( (IServerModule mm) => {
			ContentsModule rm = mm as ContentsModule;
			if (rm != null) {
				if( rm.Request.texture != null ) {
					this.medalExchangeImage.mainTexture = rm.Request.texture;
				}else{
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
	/// Shows the downloadable banner when banner data exists and sets its forced jump from
	/// battle_top_banner_enable.
	/// </summary>
	void updateBattleTopBanner() {
		if (GameContext.instance.mBattleSystemData.BattleTopBanner == null) {
			return;
		}
		((MypageBanner)battle_top_banner_dl).bannerData = GameContext.instance.mBattleSystemData.BattleTopBanner;
		((MypageBanner)battle_top_banner_dl).gameObject.SetActive(true);

		((MypageBanner)battle_top_banner_dl).SetForceJumpEnable( this.battle_top_banner_enable );
	}
	
	/// <summary>
	/// Shows the ranking announcement only when the response marked it for display, and shows
	/// freeLObject according to FreeBattle.
	/// </summary>
	void STATE_EXEC_Init ()
	{
		if (mRankingAnnounceData.mIsShow) {
			ShowRankingAnnounce (mRankingAnnounceData);
		}

		freeLObject.SetActive (GameContext.instance.mBattleSystemData.FreeBattle);
	}

	/// <summary>
	/// Instantiates the BattleRankingAnnounceContent prefab, attaches it to the shared dialog at
	/// unit scale, and shows a 600 by 640 dialog that touching does not close.
	/// </summary>
	private void ShowRankingAnnounce( BattleRankingAnnounceData data ){
		// instantiate
		GameObject obj = Instantiate( Resources.Load("BattleRankingAnnounceContent") as GameObject ) as GameObject;
		CommonDialog.GetInstance().AttachChildren( obj.transform , true );
		obj.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
		
		BattleRankingAnnounceDialog script = obj.GetComponent<BattleRankingAnnounceDialog>();
		script.SetData( data );
		CommonDialog.GetInstance().Show( 600 , 640 , false /*タッチで閉じる*/, false);
	}

	/// <summary>
	/// This and the following four Init methods each send the panel holder to one panel: player
	/// select, shop, history, ranking or medal exchange.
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
	/// Finds BattleHolder and a nested Tab01 under the panel holder by hierarchy path and jumps
	/// from the first to the second, so these paths must match the scene's object names.
	/// </summary>
	void STATE_RANKING_REWARD_Init (){
		Transform parent = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("BattleHolder");
		Transform parent2 = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("BattleHolder/InnerHolder/Tab01/BattleRankingTop/InnerHolder/Tab01");
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(parent, parent2);
	}

	/// <summary>
	/// The click handlers only set a state. The matching STATE_*_Init method performs the panel
	/// jump.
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

	public void RankingRewardMenuButtonClick() {
		mMode.Set (STATE.STATE_RANKING_REWARD);
	}

	/// <summary>
	/// Stopping by name before starting keeps a single RestartFlash running and restarts its
	/// one-second wait.
	/// </summary>
	public void FlashEnd()
	{
		StopCoroutine("RestartFlash");
		StartCoroutine("RestartFlash");
	}
	
	
	/// <summary>
	/// Hides the flash widget for one second, then shows it again and replays the tween from the
	/// beginning.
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
