/*
 * Drives the gun pod, which swings back and forth between 0 and 120 degrees and is shown rotated
 * by a bias. shotBall spawns a normal ball, a last-shot ball or a fever ball. A shot is allowed
 * while balls remain (or the count is -1) and the per-swing shot allowance is not used up; fever
 * ignores both limits. Start copies tuning values from GameStatic and then calls init. The
 * per-swing count resets each time the angle rebounds off zero.
 */
using UnityEngine;

public class LauncherScript : MonoBehaviour
{
	public MuzzleFlash mMuzzleFlash;					// マズルフラッシュ.

	public GameObject mLastShotEffectObj;				// 最後の一球エフェクト.

	public GameObject mBallObject;						// 通常.

	public GameObject mFireBallObject;					// 放物線がかなりさがるファイアボール.

	public GameObject mRainbowBallObject;				// レインボー.

	public GameObject mGunPodObject;					// 砲台.

	public GameObject mGunPoint;						// 銃の放射ポジション.

	public TweenPosition mTweenPosition;				// 砲台の慣性トゥイーン（バネ）.

	public float mDefaultSwingPower;					// 砲台のスイング強さ標準値.

	private float mSwingDir = 1.0f;						// スイングの向き(1 or -1);

	private float mSwingAngle = 60.0f;					// 度数.

	/// <summary>
	/// Base shots allowed per swing. getCanShotNum adds the skill bonus to this and subtracts shots
	/// already fired in this swing.
	/// </summary>
	private int mCanShotNum = 4;						// １刻みの射出可能数.

	private float mSwingBias = 120.0f;					// 0 から 120 に変更するためのバイアス.

	/// <summary>
	/// -1 means unlimited and is never decremented. canShot only refuses when this is exactly 0.
	/// </summary>
	private int mRemains = -1;							// ボールの射出可能数

	private float mShootPower;							// 砲台のパワー.

	private int mShotNum;								// ショットした回数.

	private int mSwingCount;							// 砲台がスイングした回数.

	public TweenAlpha mTweenAlphaFlash;					// フラッシュ.

	private bool mIsEnd;								// ゲーム終了を検出したら true;

	private bool mIsLastShot;							// ラスト一球.

	private float mFeverRoll;							// フィーバー回転角度.

	public ParticleSystem mGuideLine;                       // ガイドライン.

	public bool mIsPause = true;							// 砲台を動かすか否か.

	public int mBallPower = 100;						// ボールのヒットポイント.

	public int mTargetBreakPower = 1;					// ターゲットへ与える破壊力.

	private float mRollSpeed = 111.0f;

	// Use this for initialization
	void Start ()
	{
		mSwingDir = 1.0f;
		mSwingAngle = 60.0f;

		mDefaultSwingPower = GameStatic.instance.mDefaultSwingPower;	// インスペクタで調整してもこっち優先.

		mShootPower = GameStatic.instance.mShootPower;		// インスペクタで調整してもこっち優先.

		mMuzzleFlash.init ();

		init ();
	}

	public void init()
	{
		setGuideLine( false );
		mSwingCount = 0;						// スイングカウントゼロ.
		mShotNum = 0;							// ショットリセット.
		mCanShotNum = 4;						// 前後左右で撃てなくなる.
		mIsLastShot = false;					// ラスト１球のフラグ.

		setShotRemains (-1);
	}

	// Update is called once per frame
	void Update ()
	{
		float deltaTime = GameContext.instance.deltaTime;

		if (mIsEnd) {
			// After the game ends the pod eases toward 60 degrees, closing 5% of the gap each
			// frame, and the bounce checks are skipped.
			mSwingAngle += (60.0f - mSwingAngle) * 0.05f;
		}else{
			if (mIsPause == false) {
			
				float _mPower = mDefaultSwingPower * GameContext.instance.mMemberData._SkillSwingPowerRate;
			
				// Power is scaled by 60 × deltaTime, so it acts as degrees per 1/60-second frame.
				// For example, power 2 at 60 fps adds 2 degrees.
				mSwingAngle += _mPower * mSwingDir * (60.0f * deltaTime);
			}
			
			// Reflects any overshoot back inside the range. For example, 123 becomes 117 and the
			// direction flips.
			if (mSwingAngle >= 120.0f) {
				mSwingAngle = 120.0f - (mSwingAngle - 120.0f);
				mSwingDir *= -1;
			}
			
			// Only the rebound at the zero end resets the per-swing shot count and counts one full
			// swing.
			if (0.0f >= mSwingAngle) {	// 折り返し.
				mSwingAngle = 0.0f - mSwingAngle;
				mSwingDir *= -1;
				mShotNum = 0;
				mSwingCount++;
			}
		}
		
		// The bias turns the 0–120 swing range into a z rotation of 120–240 degrees.
		mGunPodObject.transform.eulerAngles = new Vector3 (0, 0, mSwingAngle + mSwingBias);

		mMuzzleFlash.update ();

		// The fever flash keeps spinning at mRollSpeed degrees per second even while it is hidden.
		mFeverRoll += mRollSpeed * deltaTime;
		Vector3 v = new Vector3 (0.0f, 0.0f, mFeverRoll);
		mTweenAlphaFlash.gameObject.transform.localEulerAngles = v;
	}

	public void shotBall(GameObject managerObj, bool isFever )
	{
		GameObject shotObj = null;

		bool is_shot = false;

		if (mRemains > 0 || mRemains == -1) {			// 残弾数があるとき.
			int num = getCanShotNum();
			if( num >= 1 ){
				is_shot = true;
			}
		}
		
		// Fever overrides both the remaining-ball check and the per-swing allowance.
		if (isFever) {						// フィーバー状態.
			is_shot = true;
		}

		if (is_shot) {							// ボールを撃てるとき.
			int ballPower = mBallPower;
			int breakPower = mTargetBreakPower;
			
			if (isFever) {						// フィーバー時は特別ボール.
				shotObj = (GameObject)Instantiate (mRainbowBallObject);
				// Fever balls keep the normal ball power but break targets with a power of 10.
				breakPower = 10;
            }else{
				if( mIsLastShot == true ){		// ラスト１球.
                    shotObj = (GameObject)Instantiate( mFireBallObject );
                }else{
                    shotObj = (GameObject)Instantiate( mBallObject );
                }
				
				// Only non-fever shots fired while the front enemy is alive are added to the
				// player's ball count.
				if( !GameContext.instance.getGameControllerScript().getEnemyControllerScript().isFrontDead() ){
					GameContext.instance.mPlayerStat.addBall( 1 );				// ボールを撃った.
				}
			}

			mMuzzleFlash.set ();

			shotObj.transform.parent = managerObj.transform;
			shotObj.transform.position = mGunPoint.transform.position;

			ShotParamScript sps = shotObj.GetComponent<ShotParamScript>();
			sps.mBallPower = ballPower;

			sps.mTargetBreakPower = breakPower;
			
			if (isFever) {
				sps.mShotStat = ShotParamScript.ShotStat._FEVER;			// フィーバーでボールを撃ったフラグを設定.
			}
			
			// The ball is launched along the gun point's up axis at the configured shoot power.
			shotObj.rigidbody.velocity = mGunPoint.transform.up * mShootPower;	// 射出パワー設定.
			
			if( mIsLastShot == true ){
				// Saves the pod's world z angle under this PlayerPrefs key and hides the last-shot
				// effect.
				PlayerPrefs.SetFloat( "SR_ShotVecZ", mGunPodObject.transform.eulerAngles.z );
				mLastShotEffectObj.SetActive(false);
			}
			
			// This counts against getCanShotNum until the next rebound at angle zero resets it.
			mShotNum ++;

			if (mRemains > 0) {
				mRemains--;
			}

			mTweenPosition.ResetToBeginning ();
			mTweenPosition.PlayForward ();
		}
	}
	
	public int GetSwingCount()
	{
		return mSwingCount;
	}
	
	public int getCanShotNum()
	{
		// For example, 4 base shots + 1 skill bonus − 2 already fired = 3 left this swing.
		return mCanShotNum + GameContext.instance.mMemberData._SkillCanShotPlus - mShotNum;
	}
	
	public void setCanShotNum( int n )
	{
		mCanShotNum = n;
	}

	/// <summary>
	/// Setting the count to exactly 1 marks the next shot as the last shot and shows its effect.
	/// Any other value hides the effect.
	/// </summary>
	public void setShotRemains( int n )
	{
		mRemains = n;

		mIsLastShot = false;

		if( mRemains == 1 ){
			mIsLastShot = true;
		}

		mLastShotEffectObj.SetActive( mIsLastShot );
	}

	public bool canShot()
	{
		bool b = true;

		if (mRemains == 0) {
			b = false;
		}

		return b;
	}

	public void setPause( bool isPause )
	{
		mIsPause = isPause;
	}
	
	public void setEnd( bool isEnd )
	{
		mIsEnd = isEnd;
	}
	
	public void startFever( bool isFever )
	{
		mTweenAlphaFlash.gameObject.SetActive (isFever);

		if (isFever) {
			mTweenAlphaFlash.ResetToBeginning();
			mTweenAlphaFlash.PlayForward();
		}
	}

	/// <summary>
	/// Sets the pod's rotation directly and copies the raw z into mSwingAngle. On its next frame,
	/// Update re-applies mSwingBias on top of that value.
	/// </summary>
	public void setResumeAngle( float z )
	{
		Vector3 a = Vector3.zero;
		a.z = z;
		mGunPodObject.transform.eulerAngles = a;
		mSwingAngle = a.z;
	}

	public void setGuideLine( bool isDisp )
	{
        mGuideLine.gameObject.SetActive(isDisp);

		if( isDisp ){
            // Advances the guide particles by 2 seconds before playing, so the line appears
            // already filled in.
            mGuideLine.Simulate(2.0f);
            mGuideLine.Play();
		}
	}
}
