/*
 * Shakes a gauge object around its resting local position for a short time after setDamage is
 * called. init must run first, because it captures that resting position, and update must then be
 * called every frame to apply and end the shake.
 */
using UnityEngine;

[System.Serializable]
public class GaugeObject {

    public GameObject mGaugeObject;

    private Vector3 mVibration = Vector3.zero;

    private float mCount;

    private Vector3 mLocalPos;

    // Use this for initialization
    public void init()
    {
		mLocalPos = mGaugeObject.transform.localPosition;
		
		mVibration = Vector3.zero;
    }

    // Update is called once per frame
    public void update()
    {
		mVib = Vector3.zero;
		
		// The shake only runs while the countdown set by setDamage is still positive. Once it runs
		// out, the object stays where it was last placed.
		if (mCount > 0.0f) {
			
			mVib.x = Random.Range (-4.0f, 4.0f) * mVibration.x;
			mVib.y = Random.Range (-4.0f, 4.0f) * mVibration.y;
			
			mCount -= Time.deltaTime;
			
			// On the frame the countdown crosses zero, the object snaps back to the captured
			// resting position.
			if (0.0f > mCount) {
				mGaugeObject.transform.localPosition = mLocalPos;
			}else{
				mGaugeObject.transform.localPosition = mLocalPos + mVib;
			}
			
		}
    }

    public void setDamage()
    {
		// Shakes for 0.4 seconds. The offsets reach up to ±32 on x (±4 × 8) and ±16 on y (±4 × 4).
		mCount = 0.4f;
		mVibration = new Vector3 (8.0f, 4.0f, 0);
    }
	
	Vector3 mVib = Vector3.zero;

}
