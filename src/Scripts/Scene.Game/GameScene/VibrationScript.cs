/*
 * Shakes an object around its start position after an initial wait. For mCount seconds, each frame
 * adds a random offset of up to ±4 times mVibration on x and y. When the time runs out it puts the
 * object back, and on the next frame it destroys the object.
 */
using UnityEngine;

public class VibrationScript : MonoBehaviour {
	public Vector3 mVibration;
	public float mWait = 1f;
	public float mCount = 0;
	
	Vector3 mLocalPos;
	
	Vector3 mVib = Vector3.zero;
	
	void Start () {
		mLocalPos = transform.localPosition;
	}
	
	void Update () {
		mWait -= Time.deltaTime;
		
		if(0 > mWait) {
			mVib = Vector3.zero;
			if(mCount > 0) {
				mVib.x = Random.Range(-4f, 4f)*mVibration.x;
				mVib.y = Random.Range(-4f, 4f)*mVibration.y;
				
				mCount -= Time.deltaTime;
				if(0 > mCount) {
					transform.localPosition = mLocalPos;
				}else{
					transform.localPosition = mLocalPos + mVib;
				}
			}else{
				Destroy(gameObject);
			}
		}
	}
}
