// Stand-in for NGUI: UITexture
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMaterial;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				mChanged = true;
			}
		}
	}

	public Material material
	{
		get { return mMaterial; }
		set
		{
			if (mMaterial != value)
			{
				mMaterial = value;
				mChanged = true;
			}
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				mChanged = true;
			}
		}
	}

	// Sizes the widget to the part of the texture that it shows
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		int w = Mathf.RoundToInt(tex.width * mRect.width);
		int h = Mathf.RoundToInt(tex.height * mRect.height);
		if ((w & 1) == 1) ++w;
		if ((h & 1) == 1) ++h;
		width = w;
		height = h;
	}
}
