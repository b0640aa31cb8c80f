// Stand-in for NGUI: UIButtonOffset (nudges the button while it is pressed)
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
	public Vector3 hover = Vector3.zero;
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	public float duration = 0.2f;

	Transform mTweenTarget;
	Vector3 mPos;
	bool mStarted = false;

	public Transform tweenTarget
	{
		get { return mTweenTarget; }
		set { mTweenTarget = value; }
	}

	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			if (mTweenTarget == null) mTweenTarget = transform;
			mPos = mTweenTarget.localPosition;
		}
	}

	void OnDisable()
	{
		if (mStarted && mTweenTarget != null)
		{
			TweenPosition tc = mTweenTarget.GetComponent<TweenPosition>();
			if (tc != null)
			{
				tc.value = mPos;
				tc.enabled = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		// On release this stub goes back to rest; NGUI keeps the hover offset while the button
		// stays highlighted.
		TweenPosition.Begin(mTweenTarget.gameObject, duration, isPressed ? mPos + pressed : mPos).method = UITweener.Method.EaseInOut;
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		TweenPosition.Begin(mTweenTarget.gameObject, duration, isOver ? mPos + hover : mPos).method = UITweener.Method.EaseInOut;
	}
}
