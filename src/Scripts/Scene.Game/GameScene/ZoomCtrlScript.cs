/*
 * Zooms the cameras toward the ball and slows global time as the ball nears the target. Each frame
 * it measures the ball's distance to the target's edge and turns it into a fraction, per, between
 * mNear and mFar. From per it derives the camera offset, the orthographic size and a time slow
 * factor, easing offset and zoom halfway toward their goals. resetZoom restores the cameras and
 * Time settings and stops further tracking; OnDestroy calls it so the global time scale is
 * restored.
 */
using UnityEngine;

public class ZoomCtrlScript : MonoBehaviour {

	private float mLength;
	private Vector2 tgt;
	private Vector2 ball;
	private float mTargetScale;

	private SlowMotion mSlowMotion;
	private bool isSlow;
	private bool isSlowEnd;

	public class SlowMotion
	{
		private float _timeScale;
		private float _fixedDeltaTime;
		private float _maximumDeltaTime;

		public SlowMotion()
		{
			// The current Time settings are captured once here. Every slow factor divides these
			// values and reset returns to them; a factor of 17 makes time run at 1/17 speed.
			_timeScale = Time.timeScale;
			_fixedDeltaTime = Time.fixedDeltaTime;
			_maximumDeltaTime = Time.maximumDeltaTime;
		}

		public void setSlowFactor( float slowFactor )
		{
			Time.timeScale = _timeScale / slowFactor;
			Time.fixedDeltaTime = _fixedDeltaTime / slowFactor;
			Time.maximumDeltaTime = _maximumDeltaTime / slowFactor;
		}

		public void reset()
		{
			Time.timeScale = _timeScale;
			Time.fixedDeltaTime = _fixedDeltaTime;
			Time.maximumDeltaTime = _maximumDeltaTime;
		}
	}

	public Camera mCam;
	public Camera mMCam;
	public UIAnchor mAnchor;
	public Transform mTargetTransform;
	public Transform mBallTransform;

    public float mNear;
	public float mFar = 50f;
	public float mZoom = 1f;
	public float orthographicSize = 480;
	public float mSlowValue = 32;

	private Vector2 mOffset = Vector2.zero;
	private bool isStart = true;
	private bool isEnable = true;
	private float mSlowFactor = 1f;
	private float per = 1;

	// Use this for initialization
	void Start () {
		orthographicSize = mCam.orthographicSize;
		if(mTargetTransform) {
			tgt = new Vector2(mTargetTransform.localPosition.x, mTargetTransform.localPosition.y);
			// Half the target's x scale serves as its radius and is subtracted from the distance
			// in Update.
			mTargetScale = mTargetTransform.localScale.x * 0.5f;
		}
		mSlowMotion = new SlowMotion();
		mLength = 1000;
		per = 1;
		mOffset = Vector2.zero;
		mZoom = 1;
		
	}
	
	// Update is called once per frame
	void Update () {
		if ( isStart ) {
			Vector2 ofs = Vector2.zero;
			if (mBallTransform) {
				ball = new Vector2(mBallTransform.localPosition.x, mBallTransform.localPosition.y);
			}
			Vector2 dlt = tgt - ball;
			float len = dlt.magnitude - mTargetScale;

			mLength = len;

			if( mFar >= mLength )
			{
				if(mLength > mNear) {
					// per is 0 at mNear and 1 at mFar. With near 0 and far 50, a distance of 25
					// gives 0.5.
					per = Mathf.Clamp01( (mLength - mNear) / (mFar - mNear) );
					isSlow = true;
				}else{
					per = 0;
				}

				// スピードが出ている時のズームは100以下として設定
				float speed = mBallTransform.rigidbody.velocity.magnitude;
				// Below speed 100, per is forced to 1, so slow ball motion gets no zoom, offset or
				// slowdown.
				if (100 > speed) per = 1;

				ofs = ball * ( 1 - per );

				// With mSlowValue 32, per 0.5 gives a factor of 17 and per 0 gives 33.
				mSlowFactor = 1 + (1 - per) * mSlowValue;
				mSlowMotion.setSlowFactor( mSlowFactor );
			}
			
			// zm runs from 0.5 at per 0 to 1 at per 1, so a full zoom halves the orthographic
			// size.
			float zm = 0.5f * per + 0.5f;
			
		    // The ball position is divided by 320 and 568 and halved to become an anchor-relative
		    // offset.
		    Vector2 targetOfs = new Vector2( -ofs.x / 320f*0.5f, -ofs.y / 568f*0.5f);
			// Each frame closes half of the remaining gap: an offset moving from 0 toward 0.2 goes
			// 0.1, 0.15, 0.175.
			mOffset += (targetOfs - mOffset) * 0.5f;
			mZoom += (zm - mZoom) * 0.5f;
		}

		mAnchor.relativeOffset = mOffset;
		mCam.orthographicSize = orthographicSize * mZoom;
		mMCam.orthographicSize = orthographicSize * mZoom;
	}
	
	public void resetZoom() {
		mOffset = Vector2.zero;
		mZoom = 1;
		mAnchor.relativeOffset = Vector2.zero;
		mCam.orthographicSize = orthographicSize;
		mMCam.orthographicSize = orthographicSize;
		mSlowMotion.reset();
		// Clearing isStart freezes the reset values, because Update then only reapplies them.
		isStart = false;
		per = 1;
	}

	// 念の為、Destroy時もリセット処理を掛ける.
	void OnDestroy()
	{
		resetZoom();
	}
}
