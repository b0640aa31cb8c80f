/*
 * Plays a one-shot punch mark through a state machine. The mark slides and rotates from a start
 * pose to a goal pose over 0.1 s, a random sound plays, and the mark holds for 0.2 s. It then
 * fades out over 0.15 s and the object destroys itself. A negative x scale given through setScale
 * mirrors the path, and init restarts the sequence from state 0.
 */
using UnityEngine;

public class PunchMarkScript : MonoBehaviour
{
	public UISprite mPunchMark;
	public UISprite mPunchEffect;

	float mCount;
	int mStat;

	float mRot;

	void Start()
	{
	}

	public void init()
	{
		mStat = 0;
	}

	void positionControlAnim()
	{
		Vector3 start = new Vector3( 195.0f, -290.0f, 0.0f );
		Vector3 goal = new Vector3( -40.0f, 12.0f, 0.0f );
		
		float startRot = -30.0f;
		float goalRot = 36.0f;
		
		// per runs from 0 to 1 as mCount drops from 0.1 to 0. At mCount 0.05, per is 0.5, giving
		// position (77.5, -139) and rotation 3 degrees.
		float per = 1.0f - (10.0f * this.mCount);
		Vector3 pos = (goal-start) * per + start;
		float rot = (goalRot-startRot) * per + startRot;
		
		if( 0.0f > this.mPunchMark.transform.localScale.x )
		{
			pos.x = -pos.x;
			rot = -rot;
		}
		this.mPunchMark.gameObject.transform.localPosition = pos;
		this.mPunchMark.gameObject.transform.localEulerAngles = new Vector3( 0.0f, 0.0f, rot );

		this.mPunchMark.alpha = 1.0f;
	}

	void alphaControlAnim()
	{
		// The factor is 1/0.15, so alpha equals mCount/0.15; at 0.075 left, alpha is 0.5.
		float per = 1.0f - (6.66666666f * this.mCount);
		
		float alpha = -1.0f * per + 1.0f;
		
		this.mPunchMark.alpha = alpha;
	}

	public void setScale( Vector3 sc )
	{
		this.mPunchMark.transform.localScale = sc;

		// The effect sprite takes the scale only when it enlarges vertically.
		if( 1.0f < sc.y )
		{
			this.mPunchEffect.transform.localScale = sc;
		}
	}

	void Update ()
	{
		bool dest = false;

		switch( this.mStat )
		{
		case 0:
			this.mStat = 1;
			this.mCount = 0.1f;
			positionControlAnim();
			mPunchMark.gameObject.SetActive(true);
			break;
		case 1:
			{
				this.mCount -= Time.deltaTime;

				if( 0.0f > this.mCount )
				{
					this.mCount = 0.0f;
					this.mStat = 2;
				}
				positionControlAnim();
			}
			break;
		case 2:
			{
				mCount = 0.2f;
				mStat = 3;
				// The random value is truncated and added to 41 to choose among consecutive
				// sound-effect numbers.
				int se = 41 + (int)Random.Range(0.0f, 4.0f);
				GameContext.instance.playSE( AudioDB.Category.Game, se );
			}
			break;
		case 3:
			{
				this.mCount -= Time.deltaTime;
				
				if( 0.0f > this.mCount )
				{
					this.mCount = 0.0f;
					this.mStat = 4;
				}
			}
			break;
		case 4:
			this.mStat = 5;
			this.mCount = 0.15f;
			alphaControlAnim();
			break;
		case 5:
			{
				this.mCount -= Time.deltaTime;
				
				if( 0.0f > this.mCount )
				{
					mPunchMark.gameObject.SetActive(false);
					this.mCount = 0.0f;
					this.mStat = 6;
					dest = true;
				}
				alphaControlAnim();
			}
			break;
		}

		// Destruction happens after the fade finishes and the mark has been hidden.
		if( true == dest )
		{
			Destroy( this.gameObject );
		}
	}

}
