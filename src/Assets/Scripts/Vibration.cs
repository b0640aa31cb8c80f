/*
 * Produces a per-frame shake offset in mVib. While a timed shake runs, each axis gets a random
 * value in ±4 times mVibration. Otherwise a directional recoil moves mVec by mSp up to 32, bounces
 * back at half speed and stops at 0, signed against the hit direction.
 */
using UnityEngine;

[System.Serializable]
public class Vibration
{
	public Vector3 mVib = Vector3.zero;
	
	private Vector3 mVibration;
	private float mCount = 0;
	private bool mIsVibrate = false;

	public Vector3 mSp = Vector3.zero;
	private Vector3 mVec = Vector3.zero;
	
	// 向き付きバイブ用の反射角加算値
	private float mDir_x = 1.0f;
	private float mDir_y = 1.0f;
	
	public void init()
	{
		mVib = Vector3.zero;
		mCount = 0;
		mIsVibrate = false;
		mDir_x = 0;
		mDir_y = 0;
	}

	public void setVib( Vector3 v, float c )
	{
		mVibration = v;
		mCount = c;
		mIsVibrate = true;

		mVib = Vector3.zero;

		mSp = Vector3.zero;
		mVec = Vector3.zero;

		mDir_x = 0;
		mDir_y = 0;
	}

	public void setVib( Vector3 v, float c, Vector3 pos )
	{
		// A hit at the origin gets a random direction instead.
		if ( pos.x == 0 && pos.y == 0 )
		{
			pos.x = ( Random.Range( -1f, 1f ) );
			pos.y = ( Random.Range( -1f, 1f ) );
		}
		
		Vector3 vc = pos.normalized;
		
		mDir_x = -1;
		mDir_y = -1;
		
		// The sign points away from the hit, and speed is 16 per frame times each axis's absolute
		// share.
		if ( 0 > vc.x )
		{
			mDir_x = 1;
			vc.x = -vc.x;
		}
		
		if ( 0 > vc.y )
		{
			mDir_y = 1;
			vc.y = -vc.y;
		}
		
		mSp = new Vector3( vc.x * 16, vc.y * 16, 0 );
		mVec = Vector3.zero;
		
		mCount = 0.1f;
		
	}
	
	public void update()
	{
		if ( mIsVibrate )
		{
			mCount -= Time.deltaTime;
			if ( 0 > mCount )
			{
				mVib = Vector3.zero;
				mIsVibrate = false;
			}
			else
			{
				mVib.x = Random.Range( -4f, 4f ) * mVibration.x; 
				mVib.y = Random.Range( -4f, 4f ) * mVibration.y; 
			}
		}
		else
		{
			mVec += mSp;
			// With speed 16, mVec goes 16, 32, then clamps at 32 with speed -8, then 24, 16, 8, 0,
			// and stops.
			if ( mVec.x > 32 )
			{
				mSp.x *= -0.5f;
				mVec.x = 32;
			}
			
			if ( 0 > mVec.x )
			{
				mSp.x = 0;
				mVec.x = 0;
			}
			
			if ( mVec.y > 32 )
			{
				mSp.y *= -0.5f;
				mVec.y = 32;
			}
			
			if ( 0 > mVec.y )
			{
				mSp.y = 0;
				mVec.y = 0;
			}		
			
			mVib = new Vector3(	mVec.x * mDir_x , mVec.y * mDir_y , 0 );
			
			
		}
	}
}
