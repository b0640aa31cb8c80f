/*
 * Sizes a bar target from its configured length and plays a hit sound when a ball strikes it hard.
 */
using UnityEngine;

public class TargetBarScript : MonoBehaviour {
	public GameControllerScript mCtrl;
	public TargetHolderScript mTargetHolderScript;
	public UISprite mSprite;
	public CapsuleCollider mCollision;
	public float mSize;
	public TargetControllerScript._PIN mPin;
	
	// Use this for initialization
	void Awake () {
	}

	// Use this for initialization
	void Start () {
		// Length is clamped to 110–400 before the capsule and sprite are sized, so a Scale of 50
		// becomes 110 and 500 becomes 400.
		if( 110f > mSize ) {
			mSize = 110f;
		}
		if( mSize > 400f ) {
			mSize = 400f;
		}
		
		mCollision.height = mSize;
		mSprite.width = (int)mSize;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnCollisionEnter(Collision collision) {
		if( collision.gameObject.tag == "ball" ) {
			// Only impacts with a relative speed above 10 units per second make a sound.
			if( collision.relativeVelocity.magnitude > 10 ) {
				GameContext.instance.playSE( AudioDB.Category.Game, AudioDB.GameSE.kyu1.GetHashCode() );
			}
		}
	}
	
	public void resetLife() {
	}
	
	private bool isEnemyDead( int id )  {
		return mCtrl.getEnemyControllerScript().isEnemyDead(id);
	}
}
