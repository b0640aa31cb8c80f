using UnityEngine;

// The fever cut-in: a slot spins, stops, stays a moment, then calls mCallScript.mMessage(0) and goes away.
public class CutInFeverScript : MonoBehaviour
{
	public MonoBehaviour mCallScript;
	public string mMessage;

	public float mSlotTime = 1.0f;
	public float mHoldTime = 0.5f;

	private float mCount;
	private bool mIsSlotStop;
	private bool mIsEnd;

	void Start()
	{
		mCount = mSlotTime;
	}

	public bool isSlotStop()
	{
		return mIsSlotStop;
	}

	void Update()
	{
		if ( mIsEnd )
		{
			return;
		}
		mCount -= Time.deltaTime;
		if ( mCount >= 0.0f )
		{
			return;
		}
		if ( !mIsSlotStop )
		{
			mIsSlotStop = true;
			mCount = mHoldTime;
			return;
		}
		mIsEnd = true;
		if ( mCallScript != null && !string.IsNullOrEmpty( mMessage ) )
		{
			mCallScript.SendMessage( mMessage, 0, SendMessageOptions.DontRequireReceiver );
		}
		Destroy( gameObject );
	}
}
