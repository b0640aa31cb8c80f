/*
 * Plays the event result screen. Start copies the quest-end result and builds a reward list, then
 * five score rows count up one after another. After that the code walks the reward list, showing
 * the remaining distance and a pop-up for each reward reached, and finally waits for an OK press.
 * The row sequence is a chain of MODE steps that Update drives through m_mode. Nothing in this
 * class calls the _Enter/_Update/_Exit methods; they answer with send(...) event names that decide
 * what runs next. mCount is the shared countdown: Update lowers it by frame time, and each step
 * finishes once it drops below zero.
 */
using UnityEngine;
using Util;

public class EventResultScript : PlayMakerCustom.ActionBase {
	/// <summary>
	/// Seconds per frame at 60 fps, so 5.0f * _IntToFrame is about 0.083 s.
	/// </summary>
	private float _IntToFrame = (1.0f / 60.0f);

	/// <summary>
	/// 報酬を操作
	/// </summary>
	public EVResultNumDisp[]			mEVResultNumDisp;
	/// <summary>
	/// 報酬アイテムの下地
	/// </summary>
	public GameObject					mGetItemObj;
	public UILabel						mLabelGetItemName;
	private string						mTextGetItemName;
	public UILabel						mLabelGetItemNum;
	private string						mTextGetItemNum;
	public UILabel						mLabelDistance;
	private string						mTextDistance;
	/// <summary>
	/// 報酬エフェクト
	/// </summary>
	public GameObject							mItemGetAnimation;
	private GameObject							mItemGetAnimObj;
	/// <summary>
	/// 走行距離
	/// </summary>
	public int									mDistance;
	public int									mNextDistance;
	public Util.CountUp							mDistanceCountUp;
	
	private QuestEndData.BakusouResult			mBakusouResult;
	/// <summary>
	/// Holds the reward entries plus one trailing entry, taken from next or filled with a sentinel
	/// whose point is -1.
	/// </summary>
	private QuestEndData.BakusouReward[]		mReward;
	public EventBannerLoader					mEventBannerLoader = new EventBannerLoader();

	/// <summary>
	/// OKボタン
	/// </summary>
	public GameObject							mButtonObj;

	private evBakusouShinozakiScript			mEvBakusouShinozakiScript;
	private bool								mIsClick = false;

	/// <summary>
	/// Position in mReward for the item steps; only DispEnd_Enter moves it forward.
	/// </summary>
	private int									mItemIndex = -1;
	private float								mCount;
	/// <summary>
	/// Turns stored distance and point values into display units, so 12345 is shown as 12.345.
	/// </summary>
	private readonly float _multiPoint = 1.0f/1000.0f;
	private int									mTotalItemNum;

	private enum MODE {
		MODE_WAIT = 0,
		MODE_DISP_NUM00,
		MODE_DISP_NUM00calc,
		MODE_DISP_NUM01,
		MODE_DISP_NUM01calc,
		MODE_DISP_NUM02,
		MODE_DISP_NUM02calc,
		MODE_DISP_NUM03,
		MODE_DISP_NUM03calc,
		MODE_DISP_NUM04,
		MODE_DISP_NUM04calc,
	}
	Util.Mode<EventResultScript, MODE>		m_mode;

	// Use this for initialization
	void Awake() {
		m_mode = new Mode<EventResultScript, MODE>(this);
		m_mode.Set(MODE.MODE_WAIT);
	}
	void Start () {
		for( int i=0; mEVResultNumDisp.Length > i; i++ ) {
			mEVResultNumDisp[i].init();
		}

		mTextGetItemName = mLabelGetItemName.text;
		mTextGetItemNum = mLabelGetItemNum.text;
		mTextDistance = mLabelDistance.text;
		mGetItemObj.SetActive(false);
		mLabelGetItemName.text = string.Empty;
		mLabelGetItemNum.text = string.Empty;
		mLabelDistance.text = string.Empty;

		mBakusouResult = new QuestEndData.BakusouResult();
		mBakusouResult = GameContext.instance.mQuestEndData.bakusouResult.Clone() as QuestEndData.BakusouResult;
		// Distance before this run, where the count-up starts: total 5000 and distanceCovered 1200
		// give 3800.
		mDistance = mBakusouResult.total - mBakusouResult.distanceCovered;

		int n=0;
		if( null != mBakusouResult.rewards ) {
			n += mBakusouResult.rewards.Length;
		}
		// One extra slot for the trailing next-or-sentinel entry.
		n ++;
		mReward = new QuestEndData.BakusouReward[n];
		if( null != mBakusouResult.rewards ) {
			for( int i=0; mBakusouResult.rewards.Length > i; i++ ) {
				mReward[i] = new QuestEndData.BakusouReward();
				mReward[i] = mBakusouResult.rewards[i];
			}
		}
		// Index of the trailing entry, right after the copied rewards.
		int min = n -1;
		if( null != mBakusouResult.next ) {
			mReward[min] = new QuestEndData.BakusouReward();
			mReward[min] = mBakusouResult.next;
		} else {
			mReward[min] = new QuestEndData.BakusouReward();
			// A point of -1 makes ItemCheck_Enter answer "no" and makes DispDistance_Enter show
			// the all-achieved text.
			mReward[min].point = -1;
			mReward[min].name = string.Empty;
			mReward[min].num = 0;
		}
		// Starts at the trailing entry's point; DispDistance_Enter overwrites it for each entry
		// shown.
		mNextDistance = mReward[min].point;
		mItemIndex = 0;
		// Counts the trailing entry too, so two rewards give 3.
		mTotalItemNum = mReward.Length;

		mButtonObj.SetActive(false);

		string url = mBakusouResult.texture_url;
		// The loader is released in OnDestroy.
		mEventBannerLoader.load(url);
	}
	
	void Update () {
		// Lowered every frame before the mode step runs, so durations set in Init methods pass in
		// real time whatever the frame rate.
		mCount -= Time.deltaTime;
		m_mode.Proc();
	}
	
	void OnDestroy()
	{
		mEventBannerLoader.release();
	}

	/// <summary>
	/// 報酬表示
	/// </summary>
	public void DispState_Enter()
	{
		// Starts the five-row chain; the last row sends "ok" and sets MODE_WAIT again.
		m_mode.Set(MODE.MODE_DISP_NUM00);
	}
	public void DispState_Update()
	{
	}
	public void DispState_Exit()
	{
	}

	/// <summary>
	/// 走破距離
	/// </summary>
	public void MODE_DISP_NUM00_Init()
	{
		// Each row is shown, waits about five frames, then counts up during about five more
		// frames.
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[0].dispStart();
	}
	
	public void MODE_DISP_NUM00_Proc()
	{
		if( 0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM00calc);
		}
	}
	public void MODE_DISP_NUM00calc_Init()
	{
		// フレームレートで非表示になってしまう対策
		mCount = 5.0f * _IntToFrame;
		// The row counts from 0 to clearPoint in display units during the fresh five-frame window
		// set just above.
		mEVResultNumDisp[0].setTime(0.0f, (float)mBakusouResult.clearPoint * _multiPoint, mCount );
	}
	
	public void MODE_DISP_NUM00calc_Proc()
	{
		mEVResultNumDisp[0].CountUp();
		if( 0.0f > mCount ) {
			 m_mode.Set(MODE.MODE_DISP_NUM01);
		}
	}

	/// <summary>
	/// 達成度ボーナス
	/// </summary>
	public void MODE_DISP_NUM01_Init()
	{
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[1].dispStart();
	}
	
	public void MODE_DISP_NUM01_Proc()
	{
		if( 0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM01calc);
		}
	}
	public void MODE_DISP_NUM01calc_Init()
	{
		// フレームレートで非表示になってしまう対策
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[1].setTime(0.0f, (float)mBakusouResult.achievementBonus * _multiPoint, mCount );
	}
	
	public void MODE_DISP_NUM01calc_Proc()
	{
		mEVResultNumDisp[1].CountUp();
		if( 0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM02);
		}
	}

	/// <summary>
	/// 宝箱ボーナス
	/// </summary>
	public void MODE_DISP_NUM02_Init()
	{
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[2].dispStart();
	}
	
	public void MODE_DISP_NUM02_Proc()
	{
		if( 0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM02calc);
		}
	}
	public void MODE_DISP_NUM02calc_Init()
	{
		// フレームレートで非表示になってしまう対策
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[2].setTime(0.0f, (float)mBakusouResult.treasureBonus * _multiPoint, mCount );
	}
	
	public void MODE_DISP_NUM02calc_Proc()
	{
		mEVResultNumDisp[2].CountUp();
		if(0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM03);
		}
	}

	/// <summary>
	/// 倍率
	/// </summary>
	public void MODE_DISP_NUM03_Init()
	{
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[3].dispStart();
	}
	
	public void MODE_DISP_NUM03_Proc()
	{
		if(0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM03calc);
		}
	}
	public void MODE_DISP_NUM03calc_Init()
	{
		// フレームレートで非表示になってしまう対策
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[3].setTime(0.0f, (float)mBakusouResult.multiple * _multiPoint, mCount );
	}
	
	public void MODE_DISP_NUM03calc_Proc()
	{
		mEVResultNumDisp[3].CountUp();
		if( 0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM04);
		}
	}

	/// <summary>
	/// 合計距離
	/// </summary>
	public void MODE_DISP_NUM04_Init()
	{
		// 合計時間を頭と同じタイミングにしたいので、頭と同じ時間を追加している
		mCount = 10.0f * _IntToFrame;
		// The fifth row shows the total distance, and the row value counts up to distanceCovered.
		mEVResultNumDisp[4].dispStart();
	}
	
	public void MODE_DISP_NUM04_Proc()
	{
		if(0.0f > mCount ) {
			m_mode.Set(MODE.MODE_DISP_NUM04calc);
		}
	}
	public void MODE_DISP_NUM04calc_Init()
	{
		// フレームレートで非表示になってしまう対策
		mCount = 5.0f * _IntToFrame;
		mEVResultNumDisp[4].setTime(0.0f, (float)mBakusouResult.distanceCovered * _multiPoint, mCount );
	}

	public void MODE_DISP_NUM04calc_Proc()
	{
		mEVResultNumDisp[4].CountUp();
		if(0.0f > mCount ) {
			// The number sequence is done, so control goes back to the event flow through "ok".
			send("ok");
			m_mode.Set(MODE.MODE_WAIT);
		}
	}

	//-------------------------------------------------//
	/// <summary>
	/// 報酬表示するか
	/// </summary>
	/// 
	public void ItemCheck_Enter()
	{
		// A reward counts as reached only when its point is positive and no greater than total:
		// with total 5000, a point of 4500 sends "getItem", while 6000 or the -1 sentinel sends
		// "no".
		int d = mReward[mItemIndex].point;
		if( mBakusouResult.total >= d && 0 < d ) {
			send("getItem");
		} else {
			send("no");
		}
	}
	//-------------------------------------------------//
	//-------------------------------------------------//
	private int		getNextDistance()
	{
		// Remaining distance to the next point, floored at 0: a next point of 4500 and mDistance
		// 3800 give 700, shown as 0.700.
		int b = mNextDistance - mDistance;
		if( 0 > b ) {
			b = 0;
		}
		return b;
	}
	/// <summary>
	/// 合計値表示
	/// </summary>
	public void DispDistance_Enter()
	{
		mGetItemObj.SetActive(true);
		mNextDistance = mReward[mItemIndex].point;
		int max = mNextDistance;
		// A point of zero or below marks the trailing sentinel, so no reward name or distance is
		// formatted.
		if( 0 >= mNextDistance ) {
			mLabelGetItemName.text = string.Empty;
			mLabelGetItemNum.text = string.Format(mTextGetItemNum, "--");
			mLabelDistance.text = "全達成";
		} else {
			float distance = (float)( getNextDistance() ) * _multiPoint;
			mLabelGetItemName.text = string.Format(mTextGetItemName, mReward[mItemIndex].name);
			mLabelGetItemNum.text = string.Format(mTextGetItemNum, mReward[mItemIndex].num.ToString());
			mLabelDistance.text = string.Format(mTextDistance, distance.ToString("f3"));
			// The count-up stops at total when the next point lies beyond it, so it never passes
			// the distance actually reached.
			if( mNextDistance > mBakusouResult.total ) {
				max = mBakusouResult.total;
			}
		}

		mCount = 60.0f * _IntToFrame;
		// Counts from mDistance up to max over 60 frames, which is one second.
		mDistanceCountUp.init(mDistance, max, mCount );
	}
	
	public void DispDistance_Update()
	{
		// Skipped for the sentinel entry, so the all-achieved label stays in place.
		if( mNextDistance > 0.0f ) {
			mDistance = (int)mDistanceCountUp.get();
			// 残り距離
			float distance = (float)( getNextDistance() ) * _multiPoint;
			mLabelDistance.text = string.Format(mTextDistance, distance.ToString("f3"));
		}
		if( 0.0f > mCount ) {
			// Snaps to the entry's point, so the next entry starts counting from here.
			mDistance = mNextDistance;
			send("ok");
		}
	}
	//-------------------------------------------------//

	//-------------------------------------------------//
	/// <summary>
	/// 報酬表示
	/// </summary>
	public void GetItem_Enter()
	{
		// エフェクト表示
		Transform effectTransform = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
		// The spawned effect is parented under the game controller's effect holder and placed at
		// its origin.
		mItemGetAnimObj = (GameObject)Instantiate(mItemGetAnimation);
		mItemGetAnimObj.transform.parent = effectTransform;
		mItemGetAnimObj.transform.localPosition = Vector3.zero;
		mEvBakusouShinozakiScript = mItemGetAnimObj.GetComponent<evBakusouShinozakiScript>();
		string t = mEvBakusouShinozakiScript.mLabelDistance.text;
		float p = (float)mReward[mItemIndex].point * _multiPoint;
		// The prefab label's own text is the format template; a point of 4500 is shown as 4.50.
		mEvBakusouShinozakiScript.mLabelDistance.text = string.Format(t, (p).ToString("f2") );
		string name = mReward[mItemIndex].name;
		string num = mReward[mItemIndex].num.ToString();
		mEvBakusouShinozakiScript.mLabelRewardItem.text = name + "×" + num;

		// SE
		GameContext.instance.playSE(AudioDB.Category.Game,55);

		mCount = 1.0f;
	}
	
	public void GetItem_Update()
	{
		// Waits for the click flag on the spawned effect's script.
		if( true == mEvBakusouShinozakiScript.mIsClick ) {
			// SE
			GameContext.instance.playSE(AudioDB.Category.Common,3);

			send("ok");
		}
	}

	public void GetItem_Exit()
	{
		// Destroys the effect when leaving this state, so each reward spawns a fresh one.
		if (mItemGetAnimObj) {
			Destroy(mItemGetAnimObj);
			mItemGetAnimObj = null;
		}
	}
	//-------------------------------------------------//

	//-------------------------------------------------//
	/// <summary>
	/// 報酬情報始め
	/// </summary>
	public void DispEnd_Enter()
	{
		// Sends "no" while entries remain; with three entries, indexes 0, 1 and 2 are handled, and
		// reaching 3 sends "ok".
		mItemIndex++;
		if( mTotalItemNum > mItemIndex )
		{
			send("no");
		} else {
			send("ok");
		}
	}
	//-------------------------------------------------//

	//-------------------------------------------------//
	/// <summary>
	/// OKボタン表示
	/// </summary>
	public void ButtonWait_Enter()
	{
		// SE
		GameContext.instance.playSE(AudioDB.Category.Game,22);

		// The button was hidden in Start and only appears now.
		mButtonObj.SetActive(true);
	}
	
	public void ButtonWait_Update()
	{
		// The flag is never cleared, so once clicked the ok message is sent on every update of
		// this state.
		if( true == mIsClick ) {
			GameContext.instance.getGameControllerScript().sendOkMessage("ok");
		}
	}

	public void ButtonWait_Exit()
	{
	}
	//-------------------------------------------------//

	public void OnClickOkButton()
	{
		// Set by the OK button and read in ButtonWait_Update.
		mIsClick = true;
	}
}
