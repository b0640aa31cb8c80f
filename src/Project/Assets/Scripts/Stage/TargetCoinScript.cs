/*
 * A one-hit pickup target. A ball passing through it grants a single reward to the game
 * controller, spawns a homing coin or fever effect and records its spent HP in the resume script.
 * It then deactivates itself.
 */
using UnityEngine;

public class TargetCoinScript : MonoBehaviour {
	public GameControllerScript mCtrl;
	public GameObject coinnEffectObj;
	private float mCount;
	public GameObject mCoinObj;
	private bool isDenad;
	public float mValue;
	public int mAddCoin=1000;
	public int mAddScore=1000;
	public float mAddFever=0.5f;
	public TargetControllerScript._PIN mPin;
	public TargetResumeScript mTargetResumeScript;
	
	private float mHitPoint=-1;										// HP
	private float mSpeed = 6f;
	
	// Use this for initialization
	void Awake () {
		// HP is fixed at 1 and copied to the resume script, whose mHitPoint is what
		// TargetHolderScript.makeResumeTargetData saves.
		mHitPoint = 1;
		mTargetResumeScript.mHitPoint = mHitPoint;
	}
	
	// Use this for initialization
	void Start () {
		// A pickup that the resume data marks inactive is hidden at once.
		if( !mTargetResumeScript.mIsActive ) {
			gameObject.SetActive(false);
			return ;
		}
		
		if( mCtrl == null ) {
			GameObject obj = GameObject.Find("AnchorGameScreen");
			if( obj ) {
				mCtrl = obj.GetComponent<GameControllerScript>();
			}
		}
		
		// A positive layout value (the record's AngleZ) replaces only the reward that matches the
		// pin; the other reward fields keep their defaults.
		if( mValue > 0 ) {
			switch( mPin ) {
			case TargetControllerScript._PIN._GOLD:
				mAddCoin = (int)mValue;
				break;
			case TargetControllerScript._PIN._SCORE:
				mAddScore = (int)mValue;
				break;
			case TargetControllerScript._PIN._FEVER:
				mAddFever = mValue;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider collision) {
		if( collision.gameObject.tag == "ball" ) {
			mCtrl.setExplosion(transform);
			mHitPoint--;
			mTargetResumeScript.mHitPoint = mHitPoint;
			
			// Only one reward is granted, tried in the order score, fever, coin, so a later one
			// applies only when those before it are zero or less.
			if( mAddScore > 0 ) {
				mCtrl.addScore(mAddScore);
			} else if( mAddFever > 0 ) {
				mCtrl.addFever(mAddFever);
			} else if( mAddCoin > 0 ) {
				mCtrl.addCoin(mAddCoin);
			}
			
			makeEffect();
			
			GameContext.instance.playSE( AudioDB.Category.Game, AudioDB.GameSE.chakarare.GetHashCode() );
			gameObject.SetActive(false);
		}
	}
	
	void makeEffect() {
		int n = 0;
		
		GameObject obj = null;
		// Gold, score and life pins get the coin effect and fever gets the fever effect; any other
		// pin spawns nothing.
		switch(  mPin ) {
		case TargetControllerScript._PIN._GOLD:
		case TargetControllerScript._PIN._SCORE:
		case TargetControllerScript._PIN._LIFE:
			obj = (GameObject)Instantiate( mCtrl.mEffectManagerScript.mHormingCoinPrefab ) as GameObject;
			break;
		case TargetControllerScript._PIN._FEVER:
			obj = (GameObject)Instantiate( mCtrl.mEffectManagerScript.mHormingFeverPrefab ) as GameObject;	
			break;
		}
		if( obj ) {
			obj.transform.parent = mCtrl.mEffectHolder.transform;
			obj.transform.position = transform.position;
			obj.GetComponent<HormingCointScript>().mWait = n * 0.025f;
			obj.GetComponent<HormingCointScript>().setPin( mPin );
			GameContext.instance.playSE( AudioDB.Category.Game, AudioDB.GameSE.chakarare.GetHashCode() );
		}
	}
}
