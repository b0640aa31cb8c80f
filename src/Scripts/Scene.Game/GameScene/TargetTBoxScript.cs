/*
 * Runs a breakable treasure box whose reward kind comes from its pin and whose amount comes from
 * mValue. Start turns that value into a coin, score or fever reward, or hides the box's parent
 * when the resume record says the box is already broken. Each ball hit lowers the hit points,
 * copies them into the resume record, replays the tweens and places a hit effect at the contact
 * point. The last hit pays one reward, opens the box and spawns homing coins with a repeating
 * sound. After about a second of spinning flashes, the parent object is deactivated.
 */
using UnityEngine;

public class TargetTBoxScript : MonoBehaviour {

	public float mHitPoint = -1f;
	public float mHitPointBase = -1f;
	
	float mSECount = -1;
	
	float mCloseCount = -1;
	
	public GameControllerScript mCtrl;
	public GameObject mEffectObj;
	public UILabel mTextL;
	public GameObject mGetPanelL;
	public UILabel mTextR;
	public GameObject mGetPanelR;
	UILabel mText;
	float mCount = 0f;
	bool isDenad = false;

	int mAddCoin = 0;
	int mAddScore = 0;
	float mAddFever = 0f;

	public int mEVPoint = 0;
	public float mValue = 0f;

	public GameObject mCloseObj;
	public GameObject mOpenObj;
	public TweenRotation mTweenRotation;
	public TweenScale mTweenScale;

	public Transform mFlashA;
	public Transform mFlashB;

	Vector3 mAngle = new Vector3( 0,0,0 );
	public float angle = 192f;

	public TargetControllerScript._PIN mPin;

	public int mIndex = -1;
	public int mTargetIndex = -1;
	public TargetResumeScript mTargetResumeScript;
	float mTime;

	void Awake() {
		// Whatever hit points the inspector set become the base, and the resume record starts from
		// them.
		mHitPointBase = this.mHitPoint;
		mTargetResumeScript.mHitPoint = mHitPoint;
	}

	public void init() {
		resumeHP();
	}
	
	void Start () {
		bool isDown = false;
		#region 復活処理チェック
		if (!mTargetResumeScript.mIsActive) {
			isDown = true;
		}
		#endregion

		mCtrl = GameContext.instance.getGameControllerScript();
		if (isDown) {
			transform.parent.gameObject.SetActive(false);
		} else {

			// Pins not listed here leave all three rewards at zero, so breaking such a box pays
			// nothing.
			if (mValue > 0) {
				switch (mPin) {
				case TargetControllerScript._PIN._GOLD:
				case TargetControllerScript._PIN._B_GOLD:
					mAddCoin = (int)mValue;
					break;

				case TargetControllerScript._PIN._SCORE:
				case TargetControllerScript._PIN._B_SCORE:
					mAddScore = (int)mValue;
					break;

				case TargetControllerScript._PIN._FEVER:
				case TargetControllerScript._PIN._B_FEVER:
					mAddFever = mValue;
					break;
				}
			}

			mCloseObj.SetActive(true);
			mOpenObj.SetActive(false);
		}
		
		if (mGetPanelL != null) {
			// The reward label goes on the side opposite the box: a parent with positive x shows
			// the left panel.
			if (transform.parent.transform.localPosition.x > 0) {
				mGetPanelL.SetActive(true);
				mText = mTextL;
			} else {
				mGetPanelR.SetActive(true);
				mText = mTextR;
			}
		}
	}

	void OnEnable () {
		// A box re-enabled while its close countdown is still running is hidden again at once.
		if (mCloseCount > 0) {
			transform.parent.gameObject.SetActive(false);
		}
	}

	void Update () {

		if (mCloseCount > 0) {
			mAngle.z += Time.deltaTime * angle;
			mFlashA.localEulerAngles = mAngle;
			mFlashB.localEulerAngles = -mAngle;
			mCloseCount -= Time.deltaTime;
			// mCloseCount is set to 1 at the break, so the flashes spin for about one second
			// before the parent is hidden.
			if (0 > mCloseCount) {
				transform.parent.gameObject.SetActive(false);
			}
		}

		if (mSECount > 0) {
			float diff = Time.time - mTime;
			// The coin sound repeats at most once per 0.1 s while mSECount runs, so about ten
			// times over its one second.
			if (diff > 0.1f) {
				GameContext.instance.playSE( AudioDB.Category.Game, 8 );
				mTime = Time.time;
			}
			mSECount -= Time.deltaTime;
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (mHitPoint <= 0) return;

		if(collision.gameObject.tag=="ball") {
			ShotParamScript shotParam = collision.gameObject.GetComponent<ShotParamScript>();
			if (shotParam) {
				mHitPoint -= shotParam.mTargetBreakPower;
				mTargetResumeScript.mHitPoint = mHitPoint;

				mTweenRotation.ResetToBeginning();
				mTweenRotation.PlayForward();
				mTweenScale.ResetToBeginning();
				mTweenScale.PlayForward();

				GameObject eff = mCtrl.mEffectManagerScript.makeBoxHit();
				Vector3 pos = collision.contacts[0].point;
				eff.transform.localPosition = Vector3.zero;
				// Only the contact's x and y are kept; the effect is placed at a fixed z of -100.
				pos.z = -100;
				eff.transform.position = pos;
				Vector3 v = pos - transform.position;
				// Atan2(x, y) gives the angle of the contact away from the box's up axis, and 90
				// degrees are subtracted for the effect's x rotation. A contact straight to the
				// right gives 90 − 90 = 0.
				float r = Mathf.Atan2(v.x, v.y);
				Vector3 ang = new Vector3( Mathf.Rad2Deg * r - 90, 90,0 );
				eff.transform.localEulerAngles =  ang;

				if(mHitPoint <= 0) {

					// At most one reward is paid, checked in the order score, fever, coin.
					if (mAddScore > 0) {
						mCtrl.addScore(mAddScore);
					} else if (mAddFever > 0) {
						mCtrl.addFever(mAddFever);
					} else if (mAddCoin > 0) {
						mCtrl.addCoin(mAddCoin);
					}

					if (mEffectObj != null) {
						makeEffect();
					}
					mCtrl.setExplosion( transform.parent );

					GameContext.instance.playSE( AudioDB.Category.Game, 7 );

					// Disabling the collider stops further ball contacts while the open box is
					// shown.
					this.collider.enabled = false;
					mCloseObj.SetActive(false);
					mOpenObj.SetActive(true);
					
					mCloseCount = 1;

					if (mText != null) {
						mText.text = mEVPoint.ToString() + "m";
					}

					// シナリオイベントの場合は、情報を上げる.
					if (GameContext.instance.mBakusouEventTresureBoxParam != null && mIndex >= 0)
					{
						GameContext.instance.mBakusouEventTresureBoxParam.mParam[ mIndex ].SetOpen(true);
						GameContext.instance.mPlayerStat.setEventPointGetList(mIndex, true);
					}
				}else{
					GameContext.instance.playSE( AudioDB.Category.Game, 6 );
				}
			}
		}
	}

	void makeEffect() {
		for (int i = 0; i < 10; ++i) {
			GameObject obj = (GameObject)Instantiate(mEffectObj);
			obj.transform.parent = mCtrl.mEffectHolder.transform;
			obj.transform.position = transform.parent.transform.position;
			// Each coin waits 0.025 s longer than the one before, so the ten coins launch over
			// 0.225 s.
			obj.GetComponent<HormingCointScript>().mWait = i * 0.025f;
			obj.GetComponent<HormingCointScript>().setPin( mPin );
		}

		mSECount = 1f;
		mTime = Time.time;
	}

	public void resumeHP() {
		mHitPoint = mHitPointBase;
	}
}
