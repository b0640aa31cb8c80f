/*
 * Damage-number popup. It shakes around its starting local position for 0.4 seconds, then waits 1
 * more second, then squashes vertically while widening until it destroys itself. setNum fills in
 * the combo number display and moves the holder using the display's left position.
 */
using UnityEngine;

public class PlayerDamageScript : MonoBehaviour
{
	private Vector3 mVibration = Vector3.zero;

    private float mScale = 1.0f;

    private float mWait = 1.0f;

	private float mCount;
	
	private Vector3 mLocalPos;

    public ComboNumDispScript mComboNumDispScript;

    public Transform mHolder;

    public GameObject mCriticalObject;          // クリティカルのときはActiveにしイヌオブジェクト.

	// Use this for initialization
	void Start ()
	{
		mLocalPos = this.transform.localPosition;
		
		mVibration = Vector3.zero;
		
		mCount = 0.4f;
		
		// A vibration of (8, 8) gives random offsets of up to ±32 on each axis.
		mVibration = new Vector3 (4.0f, 4.0f, 0) * 2.0f;

        // クリティカル.
        bool b = GameContext.instance.mPlayerStat.mIsCritical;
        mCriticalObject.SetActive(b);
	}
	
	// Update is called once per frame
	void Update ()
	{
		mVib = Vector3.zero;
		
		if (mCount > 0.0f) {
			
			// While the game's time scale is zero, no random offset is drawn, so the popup sits at
			// its resting position.
			if( GameContext.instance.timeScale > 0 ){
				mVib.x = Random.Range (-4.0f, 4.0f) * mVibration.x;
				mVib.y = Random.Range (-4.0f, 4.0f) * mVibration.y;
			}
			
			mCount -= Time.deltaTime;
			
			
			if (0.0f > mCount) {
				this.transform.localPosition = mLocalPos;
			}else{
				this.transform.localPosition = mLocalPos + mVib;
			}

		}else{
            mWait -= Time.deltaTime;

            if (0.0f > mWait) {

                Vector3 v = Vector3.one;

                // Scale falls 15 per second, so the squash takes about 0.067 seconds. For example,
                // at mScale 0.5, x is 1.25 and y is 0.5.
                mScale -= Time.deltaTime * 15.0f;

                if (0.0f > mScale) {
                    Destroy(this.gameObject);
                }else{
                    v.x = (1.0f - mScale) * 0.5f + 1.0f;
                    v.y = mScale;
                    this.transform.localScale = v;
                }
            }
        }
	}

    public void setNum(int n)
    {
        mComboNumDispScript.setNum(n);
        mComboNumDispScript.numUpdate();
        Vector3 v = Vector3.zero;
        v = mComboNumDispScript.mLeftPos;
        // The holder moves by minus half of the display's left x. For example, a left x of -40
        // puts the holder at x 20.
        v.x *= -0.5f;
        mHolder.localPosition = v;
    }
	
	Vector3 mVib = Vector3.zero;
}
