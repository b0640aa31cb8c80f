// Stand-in for NGUI: UISprite (a sprite known by its name; no atlas is drawn)
using UnityEngine;

public class UISprite : UIWidget
{
	string mSpriteName;
	float mFillAmount = 1f;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mChanged = true;
			}
		}
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				mChanged = true;
			}
		}
	}
}
