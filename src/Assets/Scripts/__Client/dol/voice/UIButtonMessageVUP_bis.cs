/*
 * Forwards NGUI hover, press, click or double-click events as a SendMessage call to a target
 * object, or to the target and every object below it, passing this button's GameObject. A cooldown
 * gates every send. Each enable, init or successful send restarts _Count from mCount, and Update
 * opens the gate once it reaches zero. Holding the press can repeat sends at a fixed interval.
 * mIsOneClickOnly blocks further sends until init runs or the component is re-enabled.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/UIButtonMessageVUP_bis")]
public class UIButtonMessageVUP_bis : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick
	}

	public GameObject target;

	public string functionName;

	public UIButtonMessageVUP_bis.Trigger trigger;

	public bool includeChildren;

	private bool mStarted;

	private bool mHighlighted;

	private float _Count;

	private bool mIsClickOK;

	private bool mIsSend;

	public float mCount = 0.25f;

	public AudioDB.Common mTouchSE = AudioDB.Common.SE_btn_tap;

	public AudioDB.Common mDeciSE = AudioDB.Common.SE_btn_decide;

	public bool mIsOneClickOnly;

	public bool mOnPress;

	public float mShotIntervalBase = 1f;

	public float mShotInterval = -1f;

	private void Start()
	{
		this.mStarted = true;
		this.init();
	}

	public void init()
	{
		this._Count = this.mCount;
		this.mIsClickOK = false;
		this.mIsSend = false;
	}

	private void Update()
	{
		// _Count keeps falling below zero. The gate stays open until init resets it: with mCount
		// 0.25, a click 0.1s after enabling is ignored.
		this._Count -= Time.deltaTime;
		if (0f >= this._Count)
		{
			this.mIsClickOK = true;
		}
		if (this.mOnPress)
		{
			// The interval is reset to mShotIntervalBase on every frame without a press. With a
			// base of 1, holding fires the first repeat after about 1s, then once per second. A
			// base of zero or less never repeats.
			if (this.mShotInterval > 0f)
			{
				this.mShotInterval -= Time.deltaTime;
				if (0f > this.mShotInterval)
				{
					this.mShotInterval = this.mShotIntervalBase;
					// Forces the gate open so a repeat skips the cooldown, though mIsSend still
					// blocks it.
					this.mIsClickOK = true;
					this.Send();
					this.mIsClickOK = false;
				}
			}
		}
		else
		{
			this.mShotInterval = this.mShotIntervalBase;
		}
	}

	private void OnEnable()
	{
		if (this.mStarted && this.mHighlighted)
		{
			this.OnHover(UICamera.IsHighlighted(base.gameObject));
		}
		this._Count = this.mCount;
		this.mIsClickOK = false;
		this.mIsSend = false;
	}

	private void OnHover(bool isOver)
	{
		if (base.enabled)
		{
			if ((isOver && this.trigger == UIButtonMessageVUP_bis.Trigger.OnMouseOver) || (!isOver && this.trigger == UIButtonMessageVUP_bis.Trigger.OnMouseOut))
			{
				this.Send();
			}
			this.mHighlighted = isOver;
		}
	}

	private void OnPress(bool isPressed)
	{
		if (base.enabled)
		{
			this.mOnPress = isPressed;
			// The touch sound plays on every press, whatever the trigger or gate state.
			if (isPressed && this.mTouchSE != AudioDB.Common.NONE && GameContext.Exists())
			{
				GameContext.instance.playSE(AudioDB.Category.Common, (int)this.mTouchSE);
			}
			if ((isPressed && this.trigger == UIButtonMessageVUP_bis.Trigger.OnPress) || (!isPressed && this.trigger == UIButtonMessageVUP_bis.Trigger.OnRelease))
			{
				this.Send();
			}
		}
	}

	private void OnClick()
	{
		if (base.enabled && this.trigger == UIButtonMessageVUP_bis.Trigger.OnClick)
		{
			this.Send();
		}
	}

	private void OnDoubleClick()
	{
		if (base.enabled && this.trigger == UIButtonMessageVUP_bis.Trigger.OnDoubleClick)
		{
			this.Send();
		}
	}

	private void Send()
	{
		if (this.mIsSend)
		{
			return;
		}
		if (!this.mIsClickOK)
		{
			return;
		}
		// The decide sound plays even when functionName is empty and nothing is sent.
		if (this.mDeciSE != AudioDB.Common.NONE)
		{
			GameContext.instance.playSE(AudioDB.Category.Common, (int)this.mDeciSE);
		}
		if (string.IsNullOrEmpty(this.functionName))
		{
			return;
		}
		if (this.mIsOneClickOnly)
		{
			this.mIsSend = true;
		}
		if (this.target == null)
		{
			// The fallback is stored, so later sends keep using this object.
			this.target = base.gameObject;
		}
		if (this.includeChildren)
		{
			// The result includes the target itself as well as all its descendants.
			Transform[] componentsInChildren = this.target.GetComponentsInChildren<Transform>();
			int i = 0;
			int num = componentsInChildren.Length;
			while (i < num)
			{
				Transform transform = componentsInChildren[i];
				transform.gameObject.SendMessage(this.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
				i++;
			}
		}
		else
		{
			this.target.SendMessage(this.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
		}
		// Restarts the cooldown, so the next send must wait mCount seconds.
		this.init();
	}

	public bool isPress()
	{
		return this.mOnPress;
	}

	public void setTarget(GameObject t)
	{
		this.target = t;
	}
}
