/*
 * Drives a battle event result screen in two parts: a small serializable counter that animates a
 * number into a label's format template, and a PlayMaker action that counts up the distance
 * covered and then works through a list of rewards. Start takes a clone of the battle end result,
 * builds the reward array with one extra trailing slot for the next reward, and starts the banner
 * download. The _Enter/_Update handlers report progress with send. The MODE states run from Update
 * and share the mCount timer, which Update lowers by the frame time before each Proc.
 * DispEnd_Enter advances mItemIndex and sends "no" while entries remain.
 */
using UnityEngine;

/*-----------------------------------------------------------
 * @brief	: バトル結果数字カウントクラス
-----------------------------------------------------------*/
[System.Serializable]
public class battleEVResultNumDisp
{
	public GameObject mBaseObj;
	public UILabel mLabel;
	public string mText;
	public Util.CountUp mCountUp;
	private float mNum;

/*-----------------------------------------------------------
 * @brief  : 初期設定
-----------------------------------------------------------*/
	public void init()
	{
		mNum = 0.0f;
		// The label's design-time text becomes the format template, so it needs a {0} slot for the
		// number; init has to run before CountUp, which formats with mText.
		mText = mLabel.text;
		mLabel.text = string.Format( mText, mNum.ToString() );
		mBaseObj.SetActive( false );
	}

/*-----------------------------------------------------------
 * @brief  : 待ち時間セット
-----------------------------------------------------------*/
	public void setTime( float f, float t, float _count )
	{
		// f is the start value and t the target; _count is the duration, which callers here pass
		// as their mCount timer value in seconds.
		mCountUp.init( f, t, _count );	// 0からt数字カウントする
		mNum = t;
	}
	
/*-----------------------------------------------------------
 * @brief  : ベースオブジェアクティブする
-----------------------------------------------------------*/
	public void dispStart()
	{
		mBaseObj.SetActive( true );
	}

/*-----------------------------------------------------------
 * @brief  : カウントUP
-----------------------------------------------------------*/
	public void CountUp()
	{
		// Only the label is null-checked. The counter is read on every call, so calling this each
		// frame moves the label toward the target set in setTime.
		if( mLabel != null ){
			float f = mCountUp.get();
			mLabel.text = string.Format( mText, f.ToString() );
		}
	}
}


/*-----------------------------------------------------------
 * @brief  : バトル中のイベント結果クラス
-----------------------------------------------------------*/
public class BattleEventResultScript : PlayMakerCustom.ActionBase
{
	// 数値カウントアップ
	public battleEVResultNumDisp mEVResultNumDisp;	// 移動距離
	
	// アイテム
	public GameObject mGetItemObj;	// 取得アイテムオブジェクト
	public UILabel mLabelGetItemName;	// アイテム名ラベル
	private string mTextGetItemName;
	public UILabel mLabelGetItemNum;	// アイテム個数ラベル
	private string mTextGetItemNum;
	public UILabel mLabelPoint;	// 残り
	private string mTextPoint;
	
	// アイテム取得時の演出
	public GameObject mItemGetAnimation;	// プレハブ
	private GameObject mItemGetAnimObj;	// 読込オブジェクト
	private evBakusouShinozakiScript mEvBakusouShinozakiScript;
	private bool mIsClick;
	
	// ボタンタッチ待ちオブジェクト
	public GameObject mButtonObj;
	
	// イベントバナー
	public EventBannerLoader mEventBannerLoader = new EventBannerLoader();

	// ポイントの数字を数えるカウンタ
	public Util.CountUp mPointCountUp;
	
/*-----------------------------------------------------------
 * 関数
-----------------------------------------------------------*/
	private float _IntToFrame = 1/60.0f;	// フレームに変換
	/// <summary>
	/// Shared countdown in seconds: Update subtracts Time.deltaTime every frame, and the states
	/// treat any value below zero as expired.
	/// </summary>
	private float mCount;
	
	// 今取得すべきアイテム
	private int mItemIndex = -1;
	/// <summary>
	/// mItemIndex is the reward entry being processed, set to 0 by Start and advanced by
	/// DispEnd_Enter; mTotalItemNum is the array length it is checked against.
	/// </summary>
	private int mTotalItemNum;
	
	// イベントリザルト
	private BattleEndData.BestSquadsResult mResult;
	/// <summary>
	/// Holds the rewards already earned, followed by one trailing entry: the next reward, or a
	/// placeholder whose point is -1 when there is none.
	/// </summary>
	private BattleEndData.BestSqueadReward[] mReward;

	// ポイント変換
	private int mPoint;
	/// <summary>
	/// mPoint starts as total minus distanceCovered, for example 1200 - 300 = 900, and
	/// DispDistance_Update moves it up. mNextPoint is the point threshold of the reward being
	/// shown.
	/// </summary>
	private int mNextPoint;
	
/*-----------------------------------------------------------
 * @brief  : 初期化
-----------------------------------------------------------*/
	void Awake()
	{
		// ステートの初期化
		m_mode = new Util.Mode<BattleEventResultScript,MODE>(this);
		// Starts in WAIT, which has no handlers; nothing counts until DispState_Enter switches to
		// MODE_DISP_NUM00.
		m_mode.Set(MODE.MODE_WAIT);
	}

	void Start()
	{
		mEVResultNumDisp.init();	// 数字レベル設定
		
		mTextGetItemName = mLabelGetItemName.text;
		mTextGetItemNum = mLabelGetItemNum.text;
		mTextPoint = mLabelPoint.text;
		
		mGetItemObj.SetActive( false );	// 取得物は消しておく
		mLabelGetItemName.text = string.Empty;
		mLabelGetItemNum.text = string.Empty;
		mLabelPoint.text = string.Empty;

		mResult = new BattleEndData.BestSquadsResult();
		mResult = GameContext.instance.mBattleEndData.bestSquadsResult.Clone() as BattleEndData.BestSquadsResult;

		// 報酬アイテムを移し替える.
		mPoint = mResult.total - mResult.distanceCovered;
		
		// count is the number of earned rewards plus one. With three rewards the array gets four
		// entries: indices 0 to 2 are copied and index 3 holds the next reward.
		int count = 0;
		if( mResult.rewards != null ){
			count += mResult.rewards.Length;
		}
		count++;
		
		mReward = new BattleEndData.BestSqueadReward[count];
		if( mResult.rewards != null ){
			for( int i = 0; mResult.rewards.Length > i; i++ ){
				mReward[i] = new BattleEndData.BestSqueadReward();	// エディタ上で確保しないのでnewする
				mReward[i] = mResult.rewards[i];
			}
		}
		// 次報酬のを追加
		int n = count-1;
		// The last slot is always filled. It holds mResult.next, or a placeholder with point -1,
		// an empty name and count 0, which ItemCheck_Enter rejects and DispDistance_Enter shows as
		// all achieved.
		if( mResult.next != null ){
			mReward[n] = new BattleEndData.BestSqueadReward();	// エディタ上で確保しないのでnewする
			mReward[n] = mResult.next;
		}else{	// nullだったら、取得しない.
			mReward[n] = new BattleEndData.BestSqueadReward();	// エディタ上で確保しないのでnewする
			mReward[n].point = -1;
			mReward[n].name = string.Empty;
			mReward[n].num = 0;
		}
		
		// Starts mNextPoint at the last entry's threshold; DispDistance_Enter overwrites it for
		// each item.
		mNextPoint = mReward[n].point;
		
		mItemIndex = 0;
		mTotalItemNum = mReward.Length;
		
		mButtonObj.SetActive( false );
		
		// バナーゲット
		string fileName = mResult.texture_url;
		mEventBannerLoader.load( fileName );
	}
	
/*-----------------------------------------------------------
 * @brief  : 毎フレーム呼ばれる
-----------------------------------------------------------*/	
	void Update()
	{
		mCount -= Time.deltaTime;
		m_mode.Proc();
	}

	// 破棄されるときに呼ばれます.
	void OnDestroy()
	{
		// Aborts the banner request if it is still pending when this object is destroyed.
		mEventBannerLoader.release();
	}
/*-----------------------------------------------------------
 * ステート
-----------------------------------------------------------*/
	enum MODE {
		MODE_WAIT,
		MODE_DISP_NUM00,
		MODE_DISP_NUM00calc,
	}
	
	//! モード初期化
	private Util.Mode<BattleEventResultScript,MODE> m_mode;

	// 数字表示.
/*-----------------------------------------------------------
 * @brief	: 移動距離表示開始
-----------------------------------------------------------*/
	public void DispState_Enter()
	{
		m_mode.Set(MODE.MODE_DISP_NUM00);
	}
	public void DispState_Update()
	{
	}
	public void DispState_Exit()
	{
	}
	
	// カウンター計算
	public void MODE_DISP_NUM00_Init(){
		// _IntToFrame is 1/60, so 5 frames is about 0.083 seconds before the distance starts
		// counting.
		mCount = 5.0f*_IntToFrame;
		mEVResultNumDisp.dispStart();
	}
	public void MODE_DISP_NUM00_Proc(){
		if( 0 > mCount ){
			m_mode.Set(MODE.MODE_DISP_NUM00calc);
		}
	}
	// 計算数値
	public void MODE_DISP_NUM00calc_Init(){
		mCount = 5.0f*_IntToFrame;
		// Counts distanceCovered up from 0 over the same 5-frame span; the state sends "ok" once
		// mCount falls below zero.
		mEVResultNumDisp.setTime( 0, mResult.distanceCovered, mCount );
	}
	// 移動距離の数字表示.
	public void MODE_DISP_NUM00calc_Proc(){
		mEVResultNumDisp.CountUp();
		if( 0 > mCount ){
			send("ok");
			m_mode.Set(MODE.MODE_WAIT);	// 終了
		}
	}
	
	//---------------------------
	// プライベート
	private int getNextPoint(){
	
		// Returns the points still needed for the current reward, clamped at zero. With mNextPoint
		// 1000 and mPoint 900 it returns 100; with mPoint 1100 it returns 0.
		int num = mNextPoint-mPoint;
		if( 0 > num ){ num = 0; }
		
		return( num );
	}
	
/*-----------------------------------------------------------
 * @brief	: アイテムチェック.
-----------------------------------------------------------*/
	public void ItemCheck_Enter(){
		//　取得不能?　スキップ.
		int num = mReward[mItemIndex].point;
		// A reward counts as obtained only when its threshold is positive and total reaches it.
		// The -1 placeholder and any next reward not yet reached send "no".
		if( mResult.total >= num && 0 < num ){
			send("getItem");
		}else{
			send("no");
		}
	}
/*-----------------------------------------------------------
 * @brief	: 距離表示計算
-----------------------------------------------------------*/
	// カウンター計算
	public void DispDistance_Enter(){
		mGetItemObj.SetActive( true );
		
		// 次のアイテムを算出する
		mNextPoint = mReward[mItemIndex].point;
		int num = mNextPoint;
		// A threshold of zero or less, as in the placeholder, shows the all-achieved text with
		// "--" as the count.
		if( 0 >= mNextPoint ){
			mLabelGetItemName.text = string.Empty;
			mLabelGetItemNum.text = string.Format( mTextGetItemNum, "--" );
			mLabelPoint.text = "全達成";
		}else{
			// 次のまで、どれくらい？
			float lem = getNextPoint();
			mLabelGetItemName.text = string.Format( mTextGetItemName, mReward[mItemIndex].name );
			mLabelGetItemNum.text = string.Format( mTextGetItemNum, mReward[mItemIndex].num.ToString() );
			mLabelPoint.text = string.Format( mTextPoint, lem.ToString() );
			
			// トータルを超えているならば切る.
			if( mNextPoint > mResult.total ){
				// The count-up target is clamped to total. With mPoint 900, threshold 1500 and
				// total 1200, the counter runs from 900 to 1200 and the remaining shown drops from
				// 600 to 300.
				num = mResult.total;
			}
		}
		
		// 60 frames at 1/60 each gives one second for the point count-up.
		mCount = 60.0f * _IntToFrame;	// 1秒
		mPointCountUp.init( mPoint, num, mCount );
		
	}
	public void DispDistance_Update(){
		
		// カウント中
		if( mNextPoint > 0 ){
			// mPoint follows the counter, so getNextPoint shows a shrinking remainder each frame.
			// For a non-positive threshold this block is skipped and the label keeps its fixed
			// text.
			mPoint = (int)mPointCountUp.get();	// 数値取得
			int lem = getNextPoint();

			mLabelPoint.text = string.Format( mTextPoint, lem.ToString() );
		}
		
		// 終了
		if( 0 > mCount ){
			// When the second is up, mPoint is set to the threshold itself, so the next item's
			// count starts from there even if the counter was clamped to total.
			mPoint = mNextPoint;
			send("ok");
		}
	}
	
/*-----------------------------------------------------------
 * @brief	: アイテム取得演出
-----------------------------------------------------------*/
	public void GetItem_Enter(){
	
		// 配置
		Transform root = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
		// The effect prefab is spawned under the game controller's effect holder at the local
		// origin; GetItem_Exit destroys it.
		mItemGetAnimObj = Instantiate( mItemGetAnimation ) as GameObject;
		mItemGetAnimObj.transform.parent = root;
		mItemGetAnimObj.transform.localPosition = Vector3.zero;
		// ジェネレート
		mEvBakusouShinozakiScript = mItemGetAnimObj.GetComponent<evBakusouShinozakiScript>();
		
		// 能力値表示部 移動距離	
		string txt1 = mEvBakusouShinozakiScript.mLabelDistance.text;
		int dist = mReward[ mItemIndex ].point;
		// Fills the effect's distance label template with this reward's threshold, and its reward
		// label with the name, "×" and the count.
		mEvBakusouShinozakiScript.mLabelDistance.text = string.Format( txt1, dist.ToString() );
		string name = mReward[ mItemIndex ].name;
		string num = mReward[ mItemIndex ].num.ToString();
		mEvBakusouShinozakiScript.mLabelRewardItem.text = name + "×" + num;
		
		// サウンド鳴らす
		GameContext.instance.playSE( AudioDB.Category.Game, 55 );	// イベント用チャイム.
		
		// あんまりボタンタッチしないので、待っています.
		mCount = 1.0f;	// 1秒間猶予
	}
	public void GetItem_Update(){
		// Sends "ok" once the spawned effect's script reports a click; the OK sound plays on that
		// frame.
		if( mEvBakusouShinozakiScript.mIsClick ){
			GameContext.instance.playSE(AudioDB.Category.Common,3);	// OK音
			send( "ok" );
		}
	}
	public void GetItem_Exit(){
		// Destroys the effect when leaving the state and clears the reference, so a second exit
		// does nothing.
		if( mItemGetAnimObj ){
			Destroy( mItemGetAnimObj );
			mItemGetAnimObj = null;
		}
	}
	
/*-----------------------------------------------------------
 * @brief	: 次の報酬へ
-----------------------------------------------------------*/
	public void DispEnd_Enter(){
		// 次に進む?
		mItemIndex++;
		// 報酬回数おびたら終了しますよ
		if( mTotalItemNum > mItemIndex ){
			// "no" is sent while an entry remains, and "ok" once the index reaches mTotalItemNum.
			// With four entries, the fourth call sends "ok".
			send( "no" );	// 数字から処理しなおします
		}else{
			send( "ok" );
		}
	}
	
/*-----------------------------------------------------------
 * @brief	: ボタン待ち
-----------------------------------------------------------*/
	public void ButtonWait_Enter(){
		
		GameContext.instance.playSE( AudioDB.Category.Game, 22 );	// 押して下さい.　
		
		mButtonObj.SetActive( true );
	}
	public void ButtonWait_Update(){
		
		// mIsClick is set only by OnClickOkButton. From then on, the "ok" message goes to the game
		// controller on every update of this state.
		if( mIsClick ){
			GameContext.instance.getGameControllerScript().sendOkMessage("ok");
		}
	}
	public void ButtonWait_Exit(){
	}
	
	public void OnClickOkButton(){
		mIsClick = true;
	}
	
}
