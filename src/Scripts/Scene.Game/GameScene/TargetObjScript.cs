/*
 * Runs a breakable target that balls hit. Each ball collision subtracts the ball's break power
 * from the hit points and swaps the sprite to match what remains. At zero, the target reports
 * damage, score, fever and its target count to the game controller, then deactivates. init sets
 * the scale to the base scale times the shared skill scale, restores the hit points and records
 * the swing origin, so it must run before the sideways sway has a sensible centre. Update sways
 * the target each frame; for damage-dealing targets it also reapplies the scale whenever the
 * shared skill scale changes.
 */
using UnityEngine;

public class TargetObjScript : MonoBehaviour {

	private float mMoveBias = 0f;
	private Vector3 mPos;
	
	public float mHitPoint = -1f;
	public float mHitPointBase = -1f;

	public float mDamagePoint = 0f;

	public int mEnemyIndex = -1;
	public int mTargetIndex = -1;
	public int mID = -1;

	public GameControllerScript mGameControllerScript;
	public TargetHolderScript mTargetHolderScript;
	public UISprite mSprite;
	public string[] mSpriteName;
	public TweenScale mTweenScale;

	public int mScore;
	public int mCoin;

	public TargetControllerScript._PIN mPin;

	public Vector3 mBaseScale = Vector3.one;
	float mSkillScale = 1f;
	readonly float _SkillScale = 1.25f;

	public float mEffectScale = 1f;

	float mBias = 0.015f;

	void Awake() {
		mHitPoint = mHitPointBase;
		spriteSet();
	}

	public void init( Vector3 sc ) {
		mBaseScale = sc;
		mSkillScale = GameContext.instance.mMemberData._SkillTargetScale;
		transform.localScale = mBaseScale * mSkillScale;
		resumeHP();
		swingInit();
	}
	
	void Start () {
		// A target configured with hit points but already at zero or below starts hidden and is
		// taken off its enemy's target count at once.
		if( mHitPointBase > 0 && mHitPoint <= 0 ) {
			gameObject.SetActive(false);
			if( mEnemyIndex >= 0 ) {
				mTargetHolderScript.subTotalTargetNum( mEnemyIndex );
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		swingUpdate();
		// Only damage-dealing targets follow later changes to the skill scale; the others keep the
		// scale set by init.
		if (mDamagePoint> 0) {
			float sk = GameContext.instance.mMemberData._SkillTargetScale;
			if (mSkillScale != sk) {
				mSkillScale = sk;
				transform.localScale = mBaseScale * mSkillScale;
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.tag=="ball") {
			// Sound id for a plain hit. It is still played when the target is already broken; the
			// branches below overwrite it or add to it.
			int se = 32;
			if( mHitPoint > 0 ) {
				ShotParamScript shotParam = collision.gameObject.GetComponent<ShotParamScript>();
				if (shotParam) {
					mHitPoint -= shotParam.mTargetBreakPower;
				}
				if(mHitPoint <= 0) {
					float power = 0;
					if (mDamagePoint > 0 && mGameControllerScript != null && shotParam) {
						power = shotParam.mBallPower;
						// Damage, the battle skill hooks and the combo sound need a ball with
						// positive power; a target broken by a powerless ball still pays score and
						// fever below.
						if (power > 0) {
							mGameControllerScript.Skill_BATTLING(mPin);
							if (mEnemyIndex >= 0 && !isEnemyDead(mEnemyIndex)) {
								float pw = GameContext.instance.mMemberData._dmgHit;
								// Enemy damage is the shared hit damage times this target's damage
								// points, e.g. 1.5 × 2 = 3.
								pw *= mDamagePoint;
								mGameControllerScript.addDamage(
									mEnemyIndex,
									pw,
									mEffectScale,
									transform.position,
									mPin,
									shotParam.mShotStat);
							}
							int hit = mGameControllerScript.getCombo();
							// The combo is capped at 4, so the sound id stays within 41 to 45; a
							// combo of 7 gives 45.
							if (hit > 4) hit = 4;

							if (mPin == TargetControllerScript._PIN._PIN_T) {
								se = 37;
							} else {
								se = 41 + hit;
							}
							mGameControllerScript.Skill_BATTLING_End();
						}
					}
					if (mScore > 0) mGameControllerScript.addScore( mScore );
					float feverpower = GameContext.instance.mPlayerStat._feverPower;
					mGameControllerScript.addFever( feverpower );

					// ターゲット個数把握
					if (power > 0 && mEnemyIndex >= 0) {
						bool bTgtOver = mTargetHolderScript.subTotalTargetNum( mEnemyIndex );

						// ミッション達成にカウント
						if (bTgtOver) {
							mGameControllerScript.allDestroyedTarget(mEnemyIndex);
						}
					}

					mGameControllerScript.setExplosion( transform );

					gameObject.SetActive(false);
				}else{
					spriteSet();
					if( mTweenScale != null ) {
						mTweenScale.ResetToBeginning();
						mTweenScale.PlayForward();
					}
					if (mPin == TargetControllerScript._PIN._PIN_T) {
						se = 35;
					} else {
						// The float overload of Random.Range can return its upper bound, so the
						// offset is mostly 0, 1 or 2 and only rarely 3.
						se += (int)Random.Range(0f, 3f);
					}
				}
			}
			// Contacts at a relative speed of 18 or less play no sound.
			if (collision.relativeVelocity.magnitude > 18f) {
				GameContext.instance.playSE( AudioDB.Category.Game, se );
			}
		} else if (collision.gameObject.tag == "bomb") {
			// ターゲットにボムが当たったら、エフェクトに切り替え（BGM戻る）を発行
			PlayerBombShotScript PBomb = collision.gameObject.GetComponent<PlayerBombShotScript>();
			if (PBomb) {
				PBomb.setBomb();
			}
		}
	}

	public void resetLife(){
		mHitPoint = mHitPointBase;
	}

	bool isEnemyDead( int id ) {
		return mGameControllerScript.getEnemyControllerScript().isEnemyDead( id );
	}

	void spriteSet(){
		if( mSprite != null ) {
			int l = mSpriteName.Length;
			// The sprite index is hit points minus one, clamped to the array. With 3 points and 4
			// names, index 2 is shown; at 0 points, index 0 is shown.
			int id = (int)Mathf.Clamp(mHitPoint-1, 0, l-1);
			mSprite.spriteName = mSpriteName[id];
		}
	}

	public void resumeHP() {
		mHitPoint = mHitPointBase;
		spriteSet();
	}

	#region SWING SHARE
	void swingInit() {
		mPos = transform.localPosition;
	}
	void swingUpdate() {
		// The phase grows by 0.9π per unit of playTime, so with mBias 0.015 the sway repeats every
		// 2.22 units and reaches ±mMoveBias around the recorded origin.
		float playTime = GameContext.instance.playTime * 60f;
		Vector3 pos = mPos;
		float play = Mathf.PI * playTime * mBias;
		pos.x +=   Mathf.Sin( play ) * mMoveBias;
		transform.localPosition = pos;
	}
	public void setMoveBias( float bias ) {
		mMoveBias = bias;
	}
	#endregion
}
