/*
 * A breakable heart target. Balls wear its HP down by their break power. When it breaks it plays
 * shrink and fade tweens, adds life to the player and disables its collider, then hides its parent
 * half a second later.
 */
using UnityEngine;


public class TargetHeartScript : MonoBehaviour {
	public GameControllerScript mCtrl;
	private float mCount;
	private bool isDenad;
	public float mValue;			//ライフの数値化するか？
	public TweenScale mTweenScale;
	public TweenAlpha mTweenAlpha;
	public TargetControllerScript._PIN mPin;
	public GameObject mEffectObj;
	public TargetResumeScript mTargetResumeScript;
	
	public float mHitPoint=-1;										// HP
	public float mHitPointBase=-1;									// ベースHP
	public float mAddLife=100;										// 増加する定数
	private float mCloseCount=-1;
	
	// Use this for initialization
	void Awake () {
		// The inspector HP is kept as the base and copied to the resume script for saving.
		mHitPointBase = mHitPoint;
		mTargetResumeScript.mHitPoint = mHitPoint;
	}
	
	// Use this for initialization
	void Start () {
		if( !mTargetResumeScript.mIsActive ) {
			transform.parent.gameObject.SetActive(false);
			return ;
		}
		
		if( mCtrl == null ) {
			GameObject obj = GameObject.Find("AnchorGameScreen");
			if( obj ) {
				mCtrl = obj.GetComponent<GameControllerScript>();
			}
		}
		
		if( mValue > 0 ) {
			mAddLife = mValue;
		}
	}

	
	// Update is called once per frame
	void Update () {
		// mCloseCount stays at -1 until the heart breaks; then it counts 0.5 s down and hides the
		// parent once it drops below zero.
		if( mCloseCount > 0 ) {
			mCloseCount-=Time.deltaTime;
			if( 0 > mCloseCount ) {
				transform.parent.gameObject.SetActive( false );
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		// Hits after HP reaches zero are ignored, e.g. HP 3 with power 2 breaks on the second hit
		// at -1.
		if( mHitPoint > 0 ) {
			if( collision.gameObject.tag == "ball" ) {
				ShotParamScript scr = collision.gameObject.GetComponent<ShotParamScript>();
				if( scr ) {
					mHitPoint-= scr.mTargetBreakPower;
					mTargetResumeScript.mHitPoint = mHitPoint;
					
					if( 0 >= mHitPoint ) {
						mTweenScale.ResetToBeginning();
						mTweenScale.PlayForward();
						mTweenAlpha.ResetToBeginning();
						mTweenAlpha.PlayForward();
						if( mEffectObj ) {
							mEffectObj.SetActive(true);
						}
						
						// Life is added and Skill_BATTLING called only with a positive mAddLife;
						// Skill_BATTLING_End runs either way.
						if( mAddLife > 0 ) {
							GameContext.instance.mPlayerStat.addLife( mAddLife );
							mCtrl.reflectionLife();
							mCtrl.Skill_BATTLING(mPin);
						}
						
						mCtrl.setExplosion(transform.parent);
						GameContext.instance.playSE( AudioDB.Category.Game, AudioDB.GameSE.fever_renda.GetHashCode() );
						collider.enabled = false;
						mCloseCount = 0.5f;						// CloseCounter 
						
						makeEffect();
						
						mCtrl.Skill_BATTLING_End();
					}
				}
			}
		}
	}
	
	void makeEffect() {
	}
}
