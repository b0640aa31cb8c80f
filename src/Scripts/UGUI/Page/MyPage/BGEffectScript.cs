/*
 * Animates one background sprite as a state machine driven by a timer. setBackGroundAnimation sets
 * a start delay of id × 0.5 s, the starting state and an optional sprite name. Update runs the
 * current state's step whenever mCount drops below zero. States 0 and 1 alternate a fade-in and
 * fade-out while shrinking from a random size. States 3 and 4 fade grey to black at a random size
 * and angle, with a random pause of up to 2 s. State 2 is a single random delay before state 0.
 */
using UnityEngine;

public class BGEffectScript : MonoBehaviour 
{
	public float mCount = 3.0f;
	private int mStat;
	public int mPositionMode;
	
	public TweenColor mTweenColor;
	public TweenScale mTweenScale;
	
	public Color StartColor;
	public Color CenterColor;
	public Color EndColor;
	
	
	
	public UISprite mSprite;
	string mSprName;
	
	// Use this for initialization
	void Start () 
	{
		// A state of -1 matches no case, so nothing animates until setBackGroundAnimation is
		// called.
		mStat = -1;
		mSprite.color = new Color(0, 0, 0, 0);
	}
	
	public void setBackGroundAnimation(int id, int AnimID, string name)
	{
		// For example, id 4 waits 2 seconds before the first step.
		mCount = id * 0.5f;
		mSprite.color = new Color(0, 0, 0, 0);	//	不可視領域のスタートのため、完全透過状態にしておく
		
		//	各ごとにアニメタイプを分ける
		mStat = AnimID;
		mSprName = name;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (0 > mCount)
		{
			switch (mStat)
			{
			case 0:
				// The 0.9 s fade-in plus state 1's 2.1 s fade-out equals the 3 s shrink, so the
				// sprite reaches size 0 as it reaches EndColor.
				mCount = 0.9f;
				mTweenColor.color = StartColor;
				TweenColor.Begin(gameObject, mCount, CenterColor);
				float _size = Random.Range(150.0f, 500.0f);
				mTweenScale.scale = new Vector3(_size, _size, 1.0f);
				TweenScale.Begin(gameObject, 3.0f, new Vector3(0, 0, 1.0f));

				gameObject.transform.localPosition = GetRandomPosition();

				// A pending sprite name is applied only at the start of a loop and then cleared,
				// so it is applied once.
				if ( mSprName != null)
				{
					mSprite.spriteName = mSprName;
					mSprName = null;
				}
				

				mStat =  1;
				break;
			case 1:
				mCount = 2.1f;
				mTweenColor.color = CenterColor;
				TweenColor.Begin(gameObject, mCount, EndColor);
	            mStat =  0;
			break;
			
			case 2:
				mCount = Random.value * 2;
				mStat =  0;
			break;
			
			case 3:
				mCount = 3.0f;
				mTweenColor.color = new Color(0.3f, 0.3f, 0.3f, 1);
				TweenColor.Begin(gameObject, mCount, new Color(0, 0, 0, 1));
				float _size2 = Random.Range(70.0f, 500.0f);
				mTweenScale.scale = new Vector3(_size2, _size2,1.0f);
				TweenScale.Begin(gameObject, 3.0f, new Vector3(_size2, _size2, 1.0f));

				gameObject.transform.localPosition = GetRandomPosition();
				gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Random.Range(0.0f, 360.0f));

				if ( mSprName != null)
				{
					mSprite.spriteName = mSprName;
					mSprName = null;
				}

				mStat =  4;
				break;
			
			case 4:
				mCount = Random.value * 2;
				mStat =  3;
			break;
			
			}
		}

		mCount -= Time.deltaTime;
	}

	Vector3 GetRandomPosition()	//	ユニットの位置は動的生成されたオブジェクトの位置を取得することで出ているため、将来的には他画面、対戦での流用を見越して調整しやすいようにオブジェクトではなくコードでposition情報を持っておく
	{
		Vector3 mCacheVec = new Vector3();

		switch (mPositionMode)
		{
		// Mode 0 and any unknown mode share this range.
		case 0:
		default:
            float midX0 = Random.Range(-320.0f, 320.0f);
            float midY0 = Random.Range(-300.0f, 150.0f);
            mCacheVec = new Vector3(midX0, midY0, 1.0f);

            break;

		case 1:
			float midX1 = Random.Range(-300.0f, 300.0f);
			float midY1 = Random.Range(-300.0f, 150.0f);
			mCacheVec = new Vector3(midX1, midY1, 1.0f);
			
			break;
			
		case 2:
			float midX = Random.Range(-320.0f, 320.0f);
			float midY = Random.Range(-250.0f, 350.0f);
			mCacheVec = new Vector3(midX, midY, 1.0f);
			break;
		}
		return mCacheVec;
	}
	
}
