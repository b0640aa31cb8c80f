// Stand-in for NGUI: UIImageButton (a button whose sprite shows its state)
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public bool pixelSnap = false;

	UISprite mTarget;
	bool mIsEnabled = true;

	public UISprite target
	{
		get
		{
			if (mTarget == null) mTarget = GetComponentInChildren<UISprite>();
			return mTarget;
		}
		set { mTarget = value; }
	}

	// Follows the collider when the button has one, as NGUI does
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			// Without a collider this stub returns the stored flag, while NGUI's UIImageButton
			// then reports false and its setter does nothing.
			return col != null ? col.enabled : mIsEnabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			bool changed = isEnabled != value;
			mIsEnabled = value;
			if (col != null) col.enabled = value;
			if (changed) UpdateImage();
		}
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target == null) return;
		if (isEnabled) SetSprite(UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
		else SetSprite(disabledSprite);
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null) SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (pressed) SetSprite(pressedSprite);
		else UpdateImage();
	}

	void SetSprite(string sprite)
	{
		if (target == null || string.IsNullOrEmpty(sprite)) return;
		target.spriteName = sprite;
		if (pixelSnap) target.MakePixelPerfect();
	}
}
