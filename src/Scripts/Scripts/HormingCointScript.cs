/*
 * Animates a collected pin as a spinning coin. setPin picks the sprite pattern and the HUD target.
 * Start randomises the launch and begins in phase 1. There the coin moves by mForce each frame
 * while mGrv is added to its vertical speed, for mC plus mWait seconds. It then slides in a
 * straight line to the target over mC3 seconds and is destroyed. Fever pins trigger a fever scale
 * action on the player when they arrive.
 */
using UnityEngine;

public class HormingCointScript : MonoBehaviour
{
	public Vector3 mTarget;
	public TargetControllerScript._PIN mPin;

	int mStat = 0;
	float mCount = 1.0f;
	Vector3 mPos;
	Vector3 mForce = new Vector3( 4.0f, 16.0f, 0.0f );
	float mGrv = -0.9f;

	float mC = 0.50f;
	float mC2 = 0.50f;
	float mC3 = 0.25f;

	public AnimPatChangeScript mAnimPatChangeScript;
	public float mWait;
	public string[] patCoin;
	public string[] patScore;
	public string[] patFever;

	float mRollSpeed = 600.0f;
	Vector3 mAngle = new Vector3( 0.0f, 0.0f, 0.0f );

	public GameControllerScript mCtrl;

	void Awake()
	{
	}

	void Start()
	{
		this.mPos = this.transform.position;

		// Biases horizontal launch away from the coin's side. At x = 320 with force 4, a =
		// 320/80*0.25 = 1, so the range becomes -5 to 3.
		float a = this.mPos.x / (320.0f/this.mForce.x) * 0.25f;

		this.mForce.x = Random.Range( -this.mForce.x-a, this.mForce.x-a );
		// Vertical launch speed is picked between half and full, here 8 to 16.
		this.mForce.y = Random.Range( this.mForce.y*0.5f, this.mForce.y );
		
		this.mCount = this.mC + this.mWait;
		this.mStat = 1;
	}
	
	void Update ()
	{
		this.transform.localEulerAngles = this.mAngle;
		// Spins around y at mRollSpeed degrees per second; fever pins set the speed to 0 and do
		// not spin.
		this.mAngle.y += (Time.deltaTime * this.mRollSpeed);

		this.mCount -= Time.deltaTime;

		switch( this.mStat )
		{
		case 0:
			{
				if( 0.0f > this.mCount )
				{
					mCount = this.mC2;
					this.mGrv *= -1.0f;

					mStat++;
				}
				// Velocity and position advance once per frame, with gravity added to vertical
				// speed before moving.
				this.mForce.y += this.mGrv;

				this.mPos += this.mForce;

				this.transform.position = this.mPos;
			}
			break;
		case 1:
			{
				if( 0.0f > this.mCount )
				{
					mCount = this.mC3;

					mStat++;
				}
				this.mForce.y += this.mGrv;
				
				this.mPos += this.mForce;
				
				this.transform.position = this.mPos;
			}
			break;
		case 2:
			{
				// a rises from 0 to 1 as mCount drops from mC3 to 0; with 0.125 s left, a is 0.5.
				// mPos stays at the last flight position, so the move is a straight line to the
				// target with z forced to 0.
				float a = 1.0f - (this.mCount / this.mC3);

				this.transform.position = new Vector3( (this.mTarget.x - this.mPos.x)*a + this.mPos.x, (this.mTarget.y - this.mPos.y)*a + this.mPos.y, 0.0f );

				if( 0.0f > this.mCount )
				{
					// Fever pins notify the player script only when mCtrl is set; the coin is
					// destroyed either way.
					if( null != this.mCtrl )
					{
						if( ( this.mPin == TargetControllerScript._PIN._FEVER ) || ( this.mPin == TargetControllerScript._PIN._B_FEVER ) )
						{
							this.mCtrl.mPlayerScript.setFeverScaleAction();
						}
					}
					Destroy( this.gameObject );
				}
			}
			break;
		}
	}

	public void setPin( TargetControllerScript._PIN pin )
	{
		this.mPin = pin;
		switch( pin )
		{
		case TargetControllerScript._PIN._GOLD:
		case TargetControllerScript._PIN._B_GOLD:
			{
				this.mAnimPatChangeScript.txt = this.patCoin;

				this.mTarget = new Vector3( 216.0f, -444.0f, 0.0f );
			}
			break;
		case TargetControllerScript._PIN._SCORE:
		case TargetControllerScript._PIN._B_SCORE:
			{
				this.mAnimPatChangeScript.txt = this.patScore;

				this.mTarget = new Vector3( 72.0f, -444.0f, 0.0f );
			}
			break;
		// Fever pins keep whatever sprite pattern is already assigned.
		case TargetControllerScript._PIN._FEVER:
		case TargetControllerScript._PIN._B_FEVER:
			{
				this.mTarget = new Vector3( -112.0f, -400.0f, 0.0f );
				this.mRollSpeed = 0.0f;
			}
			break;
		}
	}

}
