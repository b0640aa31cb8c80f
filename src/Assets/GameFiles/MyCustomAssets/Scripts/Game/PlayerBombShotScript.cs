/*
 * Player ball projectile that removes itself when its lifetime runs out or it falls below a fixed
 * y position. setBomb turns the ball into its explosion by hiding the ball and trail visuals and
 * showing the bomb object.
 */
using UnityEngine;

public class PlayerBombShotScript : MonoBehaviour
{
	public float mLifeTime;										// 弾の寿命.

	public GameObject mBomb;

	private bool mIsBomb = false;

	public GameObject mBallObj;

	public GameObject mTrailObj;

	private float mLimit = -320.0f;							// -335 がエリアの限界的な位置なので、ギリギリで消し去る目的のための判定用値.

	// Use this for initialization
	void Awake ()
	{
		// Lifetime is taken from GameStatic in Awake, so the value set in the inspector is
		// replaced.
		mLifeTime = GameStatic.instance.mBallLifeTime;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		bool b = false;

		mLifeTime -= Time.deltaTime;			// 寿命を減らす.
		
		if (0.0f > mLifeTime) {					// ０以下になったらお払い箱.
			b = true;
		}

		// Anything at or below y = -320 counts as off the play area.
		if (mLimit >= this.transform.position.y) {
			b = true;
		}

		if (b) {
			isDead();
		}
	}
	
	public void isDead()
	{
		Destroy (this.gameObject);
	}

	public void setBomb()
	{
		// Runs only when a bomb object is assigned. It also disables the collider so the ball
		// stops taking part in collisions.
		if (mBomb) {
			this.collider.enabled = false;
            mBomb.SetActive(true);
			mBallObj.SetActive( false );
			mTrailObj.SetActive( false );
		}
	}
}
