/*
 * Shows the current battle ranking ten entries per page, with jumps to the top page and to the
 * player's own page. Start proceeds only when the asset bundle manager is ready; it prebuilds ten
 * hidden rows and enters LOADING_HTTP, whose init sends a request for the current page's first
 * index. The response is merged into a cache keyed by rank position and sets CREATE_LIST, whose
 * init draws the current page from that cache and sets WAITING. A page change draws from the cache
 * when the page's first position is cached and refetches otherwise. Thumbnails load in coroutines
 * whose asset loaders are kept until OnDestroy releases them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ralnezo.SessionData;

public class BattleRankingLatestControl : MonoBehaviour {
	// ステート
	enum Mode
	{
		// 初期化処理
		LOADING_HTTP,
		CREATE_LIST,
		// 操作中
		WAITING
	}

	// ラベル
	public UILabel	mLabelCalcSpan;
	public UILabel	mLabelOrder;
	public UILabel	mLabelBP;
	public ButtonToggleComponent mBtnShowTop;
	public ButtonToggleComponent mBtnShowAroundMe;
	public ButtonToggleComponent mBtnPagePrev;
	public ButtonToggleComponent mBtnPageNext;
	public GameObject mListHolder;
	public GameObject mBottomArea;
	public GameObject mObjEmpty;
	public UISprite mSpriteBG;
	public UILabel mLabelPager;

	// リストアイテムプレファブ
	public GameObject mRankingUserListPrefab;
	// アイテムのコンポーネントリスト
	BattleRankingUserListComponent[] mUserListComponents = null;
	/// <summary>
	/// There is one loader per card image name, shared by every row showing that image and released
	/// only in OnDestroy.
	/// </summary>
	Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

	// 表示数
	const	int		PANEL_NUM	= 10;
	/// <summary>
	/// Pages are zero-based. mPageMe is the page holding the player's own entry and stays 0 until
	/// the server reports a non-negative position.
	/// </summary>
	int				mCurrentPage	= 0;	// 現在のページ
	int				mTotaleNum		= 0;	// 最大数
	int				mPageMe			= 0;	// 自分のページ番号

	/// <summary>
	/// Entries are cached by their zero-based overall position as a string, for example "23" is row
	/// 3 of page 2. Cached entries are never removed or overwritten.
	/// </summary>
	Dictionary<string, BattleRankingUserListData> mUserListData = new Dictionary<string, BattleRankingUserListData>();

	// オンメモリデータ
	// Mode Setting
	Util.Mode<BattleRankingLatestControl, Mode>	mMode			= null;


	void Start ()
	{
		// If this check fails, Start returns with mMode still null, so Update does nothing and no
		// request is sent.
		if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance () == false || AssetBundleManager.Ready () == false) {
			// 先行ロードの処理を行っていない場合はスルー
			return;
		}

		InitDisp();	// 基本レイアウトセット
		mCurrentPage = 0;	// ページ

		// 初期化処理待ち
		mMode = new Util.Mode<BattleRankingLatestControl, Mode>( this );
		mMode.Set( Mode.LOADING_HTTP );
	}
	
	void Update ()
	{
		if( mMode != null ) {
			mMode.Proc();
		}	
	}





	
	public void OnDestroy()
	{
		// Coroutines are stopped before the loaders are released, so no thumbnail coroutine is
		// left waiting on a released loader.
		StopAllCoroutines ();
		if(mUserListComponents != null)
		{
			foreach(BattleRankingUserListComponent item in mUserListComponents)
			{
				Destroy(item.gameObject);
			}
		}	
		mUserListComponents = null;

		if (mAssetLoadList != null) {
			foreach (string files in mAssetLoadList.Keys) {
				AssetBundleManager.Release (mAssetLoadList[files]);
			}
			mAssetLoadList.Clear ();
		}
	}


	/// <summary>
	/// 処理群
	/// </summary>
	void LOADING_HTTP_Init()
	{
		SendRequest();
	}

	void CREATE_LIST_Init()
	{
		ShowList();
		mMode.Set( Mode.WAITING );
	}


	/// <summary>
	/// 基本レイアウトセット
	/// </summary>
	void InitDisp()
	{
		// The ten rows are built once and reused for every page, spaced 195 units apart (row i at
		// y = -195*i).
		mUserListComponents = new BattleRankingUserListComponent[PANEL_NUM];
		for(int i = 0; i < PANEL_NUM; i++)
		{
			GameObject work = Instantiate(mRankingUserListPrefab) as GameObject;
			work.SetActive(false);
			mUserListComponents[i] = work.GetComponent<BattleRankingUserListComponent>();

			work.transform.parent = mListHolder.transform;
			// ローカルの座標
			work.transform.localPosition = new Vector3(0,-195*i,-10.0f );
		}

		mLabelCalcSpan.gameObject.SetActive(false);
		mLabelOrder.gameObject.SetActive(false);
		mLabelBP.gameObject.SetActive(false);
		mBottomArea.gameObject.SetActive(false);
		mObjEmpty.SetActive(false);
	}


	IEnumerator ShowThumbnail(UITexture uitex,string cardImage)
	{
		// ローディング中セット
		while (AssetBundleManager.Ready () == false) {
			yield return new WaitForEndOfFrame();
		}

		if (mAssetLoadList.ContainsKey(cardImage) == false) {
			mAssetLoadList.Add (cardImage, _Card.CardData.GetSmallCardAssetLoader (cardImage));
			AssetBundleManager.LoadStart<GameObject> (mAssetLoadList[cardImage]);
		}
		while (AssetBundleManager.IsLoaded (mAssetLoadList[cardImage]) == false) {
			yield return new WaitForEndOfFrame();
		}

		Texture2D tex = AssetBundleManager.GetObject<Texture2D> (mAssetLoadList[cardImage]);
		uitex.mainTexture = tex;
	}

	/// <summary>
	/// サーバーからランキング情報取得
	/// </summary>
	void SendRequest()
	{
		// ゲームコンテキストなし、もしくはセッションなしならスキップ
		if (GameContext.instance == null || GameContext.instance.mSession == null) return;

		//　送信内容 
		Hashtable hash = new Hashtable();
		JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
		hash = SessionData.SetMasterVersion(hash);
		// idx is the page's first position, for example page 3 requests from 30.
		hash.Add( "idx", mCurrentPage * PANEL_NUM );					// 取り出し開始位置

		// 暗号化
		string url = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);

		// 呼び出し
		ServerModule server = new ServerModule("battle/rankingLatest/" + url);
		server.SetCallBackOnLoadEnd(
			(im) => {
				ServerModule server2 = im as ServerModule;
				if (server2 != null) {
					// A destroyed component compares equal to null in Unity, so a late response is
					// ignored.
					if (this == null) return true;

					if (server2.Request.exception != null || ServerModule.isSuccess(server2) == false) {
						//ネットワーク失敗
						ShowNetworkErrorDialog();					
						return true;
					}
					//復号化
					string data = server2.Request.response.Text;
					data = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, data);
					AppDebug.Log(data);

					//　変換
					Hashtable ht = Dorbetor.NewJSON.JsonDecode(data) as Hashtable;
					// エラーチェック
					if (ht == null || ht.ContainsKey("err")) {
						//ネットワーク失敗
						ShowNetworkErrorDialog();					
						return true;
					}

					// ユーザーデータ取得
					Hashtable hashData =  ht["hash"] as Hashtable;
					if (hashData != null) {
						// 順番依存のためkeyはSvからクライアントの並びも指定する
						string[] keys = {
							"user_name",
							"image",
							"guild",
							"pt",
							"order",
							"me",
						};
						int iCntMax = keys.Length;

						foreach (DictionaryEntry item in hashData){
							//（先頭「w」文字省く）
							string id = item.Key.ToString().Substring(1);
							// 既にあるかチェック
							if( !mUserListData.ContainsKey(id) ){
								BattleRankingUserListData listData = new BattleRankingUserListData();
								Hashtable hashtable = new Hashtable();
								ArrayList dataSet = item.Value as ArrayList;
								for( int cnt = 0; cnt < iCntMax; cnt++ ){
									string keyName = keys[cnt];
									hashtable[keyName] = dataSet[cnt];
								}
								BattleRankingUserListData.SetData( hashtable, ref listData );
								mUserListData.Add(id, listData);
							}
						}
					}

					// ページ管理データ取得
					mTotaleNum = int.Parse(ht["total_num"].ToString());
					int seqMe = int.Parse(ht["seq_me"].ToString());
					Debug.Log( seqMe );
					if( seqMe >= 0 ){
						mPageMe = seqMe / PANEL_NUM;
					}

					// 集計期間情報
					Hashtable info = ht["info"] as Hashtable;
					mLabelCalcSpan.text = "集計期間： " + info["calc_span"].ToString();
					// A negative order means the player is not ranked, so the "around me" button
					// is disabled.
					if( int.Parse(info["order"].ToString()) < 0 ){
						// 存在はしているが順位や順位が付けられない場合-1
						Debug.Log("自分はランキング未参加");
						mLabelOrder.text  = "無し";
						mLabelBP.text = "-- pt";
						mBtnShowAroundMe.SetEnable(false);
					}else{
						mLabelOrder.text  = string.Format("{0:#,0} 位", int.Parse(info["order"].ToString()));
						mLabelBP.text = string.Format("{0:#,0} pt", int.Parse(info["pt"].ToString()));
					}

					mLabelCalcSpan.gameObject.SetActive(true);
					mLabelOrder.gameObject.SetActive(true);
					mLabelBP.gameObject.SetActive(true);
				}
				// The error branches return before this line, so after a failure the state stays
				// LOADING_HTTP while the retry dialog is shown.
				mMode.Set( Mode.CREATE_LIST );

				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(server);
	}

	void ShowList()
	{
		UIScrollView scrollView;
		scrollView = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		scrollView.ResetPosition();

		// 前ページのサムネイル読み込みを中断
		StopAllCoroutines ();
		for( int cnt=0; cnt<PANEL_NUM; cnt++ )
		{
			// アイテムのコンポーネントに文字列反映
			mUserListComponents[cnt].gameObject.SetActive(false);

			// All ten rows are hidden first; only rows whose position is cached are filled and
			// shown again, so a short final page shows fewer rows.
			string key = (mCurrentPage * PANEL_NUM + cnt).ToString();
			if( mUserListData.ContainsKey(key) ){
				mUserListComponents[cnt].SetData(mUserListData[key]);
				StartCoroutine (ShowThumbnail(mUserListComponents[cnt].mTexLeaderCard, mUserListData[key].mUserImage));
				mUserListComponents[cnt].gameObject.SetActive(true);
			}
		}

		// dispNum counts cached entries across all pages. Zero means the ranking is empty, which
		// shows the empty marker and hides every navigation control.
		int dispNum = mUserListData.Count;
		int showItem = 0;
		// 下部ボタンエリアのセットアップ
		if( dispNum > 0 ){
			Pager.Pager pager = new Pager.Pager(
				mTotaleNum, 
				PANEL_NUM
			);
			pager.SetCurrentIndex(mCurrentPage);

			mBtnPagePrev.SetEnable(pager.ExistPrevPage());
			mBtnPageNext.SetEnable(pager.ExistNextPage());
			mLabelPager.text = (mCurrentPage + 1) + " ページ";
			// The number of visible rows comes from the pager's inclusive start and end positions
			// for the current page.
			showItem = pager.GetCurrentEndPos()-pager.GetCurrentStartPos()+1;
		}else{
			Debug.Log("list empty");
			mObjEmpty.SetActive(true);
			showItem = 0;
			mBtnShowTop.gameObject.SetActive(false);
			mBtnShowAroundMe.gameObject.SetActive(false);
			mBtnPagePrev.gameObject.SetActive(false);
			mBtnPageNext.gameObject.SetActive(false);
			mLabelPager.gameObject.SetActive(false);
		}

		// リスト下部ボタンの配置
		Vector3 bottomPos = mBottomArea.transform.localPosition;
		// For 5 rows: bottom area at y = -975-305 = -1280; background height 975+247 = 1222,
		// centred at -185-611 = -796.
		bottomPos.y = -195*showItem - 305;
		mBottomArea.transform.localPosition = bottomPos;
		mBottomArea.gameObject.SetActive(true);

		// リストが空のとき用の背景枠
		mSpriteBG.height = 195*showItem+247;
		mSpriteBG.transform.localPosition = new Vector3(0, -185 - mSpriteBG.height/2, 0 );

	}


	//----------------------------------------------------------
	/// <summary>
	/// 上位表示ボタン
	/// </summary>
	void OnClickShowTop()
	{
		if( mMode.Get() != (int)Mode.WAITING ){
			return;
		}

		mCurrentPage = 0;
		changeShowList();
	}
	/// <summary>
	/// 自分周辺表示ボタン
	/// </summary>
	void OnClickShowArroundMe()
	{
		if( mMode.Get() != (int)Mode.WAITING ){
			return;
		}

		mCurrentPage = mPageMe;
		changeShowList();
	}
	/// <summary>
	/// ページャへ移動
	/// </summary>
	void OnClickPagerPrev()
	{
		if( mMode.Get() != (int)Mode.WAITING ){
			return;
		}

		// Relies on the enable state set from the pager in ShowList, which stops the page index
		// from moving past either end.
		if( ! mBtnPagePrev.enable ){
			return;
		}

		mCurrentPage--;
		changeShowList();
	}
	/// <summary>
	/// ページャへ移動
	/// </summary>
	void OnClickPagerNext()
	{
		if( mMode.Get() != (int)Mode.WAITING ){
			return;
		}

		if( ! mBtnPageNext.enable ){
			return;
		}

		mCurrentPage++;
		changeShowList();
	}

	/// <summary>
	/// 表示ページ変更
	/// </summary>
	void changeShowList()
	{
		// Only the page's first position is checked. If it is cached the page is redrawn at once;
		// otherwise LOADING_HTTP fetches starting from that position.
		int key = mCurrentPage * PANEL_NUM;
		if( mUserListData.ContainsKey(key.ToString()) ){
			ShowList();
		}else{
			mMode.Set(Mode.LOADING_HTTP);
		}
	}

	/// <summary>
	/// ネットワーク失敗ダイアログ
	/// </summary>
	void ShowNetworkErrorDialog()
	{
		// The retry dialog works as on the history screen: its first button queues another
		// SendRequest.
		CommonDialog.GetInstance().SetButton0_CallBack(
			() => {
				CommonDialog.GetInstance().SetNextCallBack(
					() => {
						SendRequest();
					return;});
				return -1;
			}
		);
		CommonDialog.ShowDialog( 157 );
	}
}
