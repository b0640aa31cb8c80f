// Stand-in for NGUI: UIPanel (its alpha and clipping region)
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	Vector4 mClipRange = Vector4.zero;
	Vector2 mClipOffset = Vector2.zero;
	bool mChanged = true;

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mAlpha != v)
			{
				mAlpha = v;
				mChanged = true;
			}
		}
	}

	// Clip region: centre x, centre y, width, height
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			mClipRange = value;
			mChanged = true;
		}
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			mClipOffset = value;
			mChanged = true;
		}
	}

	// The centre of the visible region in the panel's own space
	public Vector3 clipCenter
	{
		get { return new Vector3(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, 0f); }
	}

	public void SetDirty()
	{
		mChanged = true;
	}
}
