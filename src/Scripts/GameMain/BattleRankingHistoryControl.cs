/*
 * Shows the player's past battle ranking results and grade promotion/demotion history on one
 * screen, one list at a time. Start hides both lists and the header, then sends a single server
 * request. Its callback fills the header labels, builds row objects for both lists, moves the
 * state to WAITING and shows the list chosen by mDispMode. The two click handlers do nothing until
 * WAITING is reached. SwitchListing sizes the background and bottom area from the visible row
 * count and passes the new height to the enclosing panel. A failed request opens a dialog that
 * resends it.
 */
using UnityEngine;
using System.Collections;
using Ralnezo.SessionData;

public class BattleRankingHistoryControl : MonoBehaviour {
	// 表示モード列挙
	public enum DispMode { RANKING = 0, GRADE = 1 }
	// ステート
	enum Mode
	{
		// 初期化処理
		INITIALIZING,
		// 操作中
		WAITING,
	}

	// ラベル
	public UILabel mLabelCalcSpan;
	public UILabel mLabelOrder;
	public UILabel mLabelBP;
	// ボタン
	public ButtonToggleComponent mBtnShowRanking;
	public ButtonToggleComponent mBtnShowGrade;
	public ButtonToggleComponent mBtnGoLatest;
	// レイアウトホルダー
	public GameObject mListHolderRanking;
	public GameObject mListHolderGrade;
	public GameObject mObjEmpty;
	public GameObject mTopTextArea;
	public GameObject mBottomArea;
	public UISprite mBgBox;
	public UISprite mBgGray;

	// リストPrefab
	public GameObject mRankingHistoryListPrefab;
	public GameObject mGradeHistoryListPrefab;
	// オンメモリデータ
	BattleRankingHistoryListData[] mListDataRanking		= null;	// ランキング結果
	BattleGradeHistoryDatas mListDataGrade 		= null;	// 昇格降格
	// アイテムのコンポーネントリスト
	BattleRankingHistoryListComponent[] mRankingListComponents	= null;
	BattleGradeHistoryListComponent[]   mGradeHistoryComponents	= null;

	// 表示モード
	[HideInInspector]
	public DispMode mDispMode = DispMode.RANKING;
	// Mode Setting
	Util.Mode<BattleRankingHistoryControl, Mode>	mMode	= null;
	
	void Start ()
	{
		// The mode object is created before SendRequest so that the callback has something to set
		// to WAITING; until then the click handlers see INITIALIZING and return.
		mMode = new Util.Mode<BattleRankingHistoryControl, Mode>( this );
		mMode.Set( Mode.INITIALIZING );

		mDispMode = DispMode.RANKING;
		mTopTextArea.SetActive( false );

		// Both lists stay hidden until the response arrives and SwitchListing activates one.
		mListHolderRanking.SetActive(false);
		mListHolderGrade.SetActive(false);
		SendRequest();
	}
	
	void Update ()
	{
		if( mMode != null ) {
			mMode.Proc();
		}	
	}


	/// <summary>
	/// デストロイ
	/// </summary>
	public void OnDestroy()
	{
		
		// ランキング画面用オブジェクトの破棄
		if(mRankingListComponents != null)
		{
			// The rows built in SetList are destroyed here, and the array is cleared.
			foreach(BattleRankingHistoryListComponent item in mRankingListComponents)
			{
				Destroy(item.gameObject);
			}
		}	
		mRankingListComponents = null;


		if(mGradeHistoryComponents != null)
		{
			foreach(BattleGradeHistoryListComponent item in mGradeHistoryComponents)
			{
				Destroy(item.gameObject);
			}
		}	
		mGradeHistoryComponents = null;
	}
	/// <summary>
	/// サーバーから履歴データ情報取得
	/// </summary>
	void SendRequest()
	{
		// ゲームコンテキストなし、もしくはセッションなしならスキップ
		if (GameContext.instance == null || GameContext.instance.mSession == null) return;

		//　送信内容 
		Hashtable hash = new Hashtable();
		// The session fields plus the master version are gathered into one table, which is encoded
		// and appended to the request path.
		JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
		hash = SessionData.SetMasterVersion(hash);

		// 暗号化
		string url = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);

		// 呼び出し
		ServerModule server = new ServerModule("battle/rankingHistory/" + url);
		server.SetCallBackOnLoadEnd(
			(im) => {
				ServerModule server2 = im as ServerModule;
				if (server2 != null) {
					// A destroyed MonoBehaviour compares equal to null in Unity, so a response
					// that arrives after the screen is gone is dropped.
					if (this == null) return true;

					// Transport failures, unsuccessful status, an undecodable body or an "err" key
					// all open the retry dialog instead of touching the UI.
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


					// "info" and its four fields are read without checks; int.Parse throws if
					// order, pt or is_fixed is not an integer string.
					Hashtable info = ht["info"] as Hashtable;
					string calc_span = info["calc_span"].ToString();
					int order = int.Parse(info["order"].ToString());
					int points = int.Parse(info["pt"].ToString());
					int isFixed = int.Parse(info["is_fixed"].ToString());
					// There are three header states: an empty span means there is no ranking at
					// all (latest button disabled); order -1 means the player did not take part;
					// otherwise the values get thousands separators, for example order 12345
					// becomes "12,345 位".
					if( calc_span == string.Empty ){
						// 集計期間データがないのでランキングデータなし
						Debug.Log("ランキングが存在しない");
						mBtnGoLatest.SetEnable(false);
						mLabelCalcSpan.text = string.Empty;
						mLabelOrder.text = "無し";
						mLabelBP.text = "-- pt";
					}else{
						mLabelCalcSpan.text = "集計期間： " + calc_span;
						if( order == -1 ){
							// 存在はしているが順位や順位が付けられない場合-1
							Debug.Log("自分は不参加");
							mLabelOrder.text  = "無し";
							mLabelBP.text = "-- pt";
						}else{
							mLabelOrder.text  = string.Format("{0:#,0} 位", order);
							mLabelBP.text = string.Format("{0:#,0} pt", points);
						}
						// 現在表示しているランキングが集計中か
						if( isFixed == 0 ){
							Debug.Log("集計中");
							// When is_fixed is 0, the order label is overwritten with "(集計中)" even
							// if a rank was just written, and the jump-to-latest button is
							// disabled.
							mBtnGoLatest.SetEnable(false);
							mLabelOrder.text  = "(集計中)";
						}
					}
					mTopTextArea.SetActive( true );

					// リストデータ取得
					ArrayList itemArray = ht["usr_battle_ranking_history"] as ArrayList;
					// A missing history array becomes an empty array rather than null, so SetList
					// and SwitchListing can read Length directly.
					if (itemArray != null) {
						int count = itemArray.Count;
						mListDataRanking = new BattleRankingHistoryListData[count];
						for (int i = 0; i < count; i++) {
							mListDataRanking[i] = new BattleRankingHistoryListData();
							BattleRankingHistoryListData.SetData(itemArray[i] as Hashtable, ref mListDataRanking[i] );
						}
					} else {
						mListDataRanking = new BattleRankingHistoryListData[0];
					}
					// リストデータ取得
					mListDataGrade = new BattleGradeHistoryDatas();
					BattleGradeHistoryDatas.ConvertFromJson( ref mListDataGrade, ht );

					// SetList must run before SwitchListing, which reads both lists' counts.
					// Setting WAITING afterwards is what unlocks the toggle buttons.
					SetList();
					// 処理待ち
					mMode.Set( Mode.WAITING );

					// ランキング表示か昇格降格を表示するか
					SwitchListing();
				}
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(server);
	}
	/// <summary>
	/// スイッチ情報セット
	/// </summary>
	void SetList()
	{
		// ランキング履歴
		int num = mListDataRanking.Length;
		// Every history entry gets its own row under the ranking holder, stacked 82 units apart:
		// row i sits at y = -82*i, so row 3 is at -246, with z at -10.
		mRankingListComponents = new BattleRankingHistoryListComponent[num];
		for (int i=0; i<num; i++)
		{ 
			GameObject work = Instantiate(mRankingHistoryListPrefab) as GameObject;
			mRankingListComponents[i] = work.GetComponent<BattleRankingHistoryListComponent>();

			work.transform.parent = mListHolderRanking.transform;
			// ローカルの座標
			work.transform.localPosition = new Vector3(0, -82 * i, -10.0f );
			mRankingListComponents[i].SetData(mListDataRanking[i]);
		}

		// グレード履歴
		num = mListDataGrade.Num;
		// Grade rows use the same 82-unit spacing under their own holder.
		mGradeHistoryComponents = new BattleGradeHistoryListComponent[num];
		for( int i=0; i<num; i++ ){ 
			GameObject work = Instantiate(mGradeHistoryListPrefab) as GameObject;
			mGradeHistoryComponents[i] = work.GetComponent<BattleGradeHistoryListComponent>();

			work.transform.parent = mListHolderGrade.transform;
			// ローカルの座標
			work.transform.localPosition = new Vector3(0, -82 * i, -10.0f );
			mGradeHistoryComponents[i].SetData(mListDataGrade.GetData(i));
		}
	}


	//----------------------------------------------------------
	/// <summary>
	/// ランキング情報表示ボタン
	/// </summary>
	void OnClickShowRanking()
	{
		// The click is ignored until the response has been processed.
		if( mMode.Get() != (int)Mode.WAITING ){
			// 開始ボタンは連打できないようにする
			return;
		}

		mDispMode = DispMode.RANKING;
		SwitchListing();
	}
	/// <summary>
	/// 昇格降格表示ボタン
	/// </summary>
	void OnClickShowGrade()
	{
		if( mMode.Get() != (int)Mode.WAITING ){
			// 開始ボタンは連打できないようにする
			return;
		}

		mDispMode = DispMode.GRADE;
		SwitchListing();
	}

	void SwitchListing()
	{
		// The button for the list being shown is disabled and the other is enabled, so the pair
		// acts as a toggle.
		mBtnShowRanking.SetEnable(mDispMode != DispMode.RANKING? true : false);
		mBtnShowGrade.SetEnable(mDispMode != DispMode.GRADE? true : false);

		mListHolderRanking.SetActive( mDispMode == DispMode.RANKING? true : false );
		mListHolderGrade.SetActive( mDispMode == DispMode.GRADE? true : false );
		// データなし表示
		int itemNum = (mDispMode == DispMode.RANKING)? mListDataRanking.Length : mListDataGrade.Num;
		mObjEmpty.SetActive( itemNum == 0 );

		// An empty list still reserves one row's height. For 3 rows: box height 138+246=384,
		// centred at -413-123=-536; gray height 424; bottom area at -502-246=-748.
		if( itemNum == 0 ){ itemNum = 1; }	// 空の場合も１行分の高さ
		mBgBox.height = 138 + 82*itemNum;
		mBgBox.transform.localPosition = new Vector3(0, -413 - 82*itemNum/2, 0 );
		mBgGray.height = 178 + 82*itemNum;
		mBgGray.transform.localPosition = new Vector3(0, -413 - 82*itemNum/2, 0 );

		mBottomArea.transform.localPosition = new Vector3(0, -502 - 82*itemNum, 0 );

		// 枠サイズの変更送信
		UIScrollView scrollView;
		// The scroll view is searched for upward from the parent and must exist. The panel holder
		// is resized to 502+82*itemNum, for example 748 for 3 rows.
		scrollView = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		scrollView.ResetPosition();
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(502 + 82*itemNum);
	}

	/// <summary>
	/// 本周ランキングへボタン
	/// </summary>
	void OnClickRankingLatest()
	{
		// 最先端へ移動
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._BattleRankingLatest);
	}

	/// <summary>
	/// ネットワーク失敗ダイアログ
	/// </summary>
	void ShowNetworkErrorDialog()
	{
		// The dialog's first button registers a follow-up callback that calls SendRequest again,
		// so the user can retry as often as the request fails.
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
