/*
 * Start loads mTime into a countdown that Update reduces by each frame's time. On the frame it
 * drops below zero, Update sends mMessage with mValue to mCallScript and destroys the cut-in.
 * Before Start and after firing the count is negative, so Update does nothing. setTexture and
 * isSex only set the visuals.
 */
using UnityEngine;

// The skill cut-in: shows the leader card's picture for a while, then tells its caller
// (mCallScript.mMessage(mValue)) and goes away.
public class CutInScript : MonoBehaviour
{
	public MonoBehaviour mCallScript;
	public string mMessage;
	public int mValue;

	public UITexture mTexture;
	public GameObject mMaleObj;
	public GameObject mFemaleObj;
	public float mTime = 1.0f;

	private float mCount = -1.0f;

	void Start()
	{
		mCount = mTime;
	}

	public void setTexture( Texture tex )
	{
		if ( mTexture != null && tex != null )
		{
			mTexture.mainTexture = tex;
		}
	}

	public void isSex( bool isMale )
	{
		if ( mMaleObj != null )
		{
			mMaleObj.SetActive( isMale );
		}
		if ( mFemaleObj != null )
		{
			mFemaleObj.SetActive( !isMale );
		}
	}

	void Update()
	{
		if ( mCount < 0.0f )
		{
			return;
		}
		mCount -= Time.deltaTime;
		// With mTime 0 the count starts at 0, so the first Update fires it.
		if ( mCount < 0.0f )
		{
			if ( mCallScript != null && !string.IsNullOrEmpty( mMessage ) )
			{
				// DontRequireReceiver means a caller without that method gets no error logged.
				mCallScript.SendMessage( mMessage, mValue, SendMessageOptions.DontRequireReceiver );
			}
			Destroy( gameObject );
		}
	}
}
