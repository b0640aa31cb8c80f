// Stand-in for NGUI: UIWidget
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			// Unlike NGUI, whose pivot setter moves the transform so the widget keeps its place on
			// screen, this stub only stores the new pivot, so drawingDimensions shift around an
			// unmoved transform.
			mPivot = value;
			mChanged = true;
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			// NGUI keeps a widget at least 2 pixels wide
			int v = value < 2 ? 2 : value;
			if (mWidth != v)
			{
				mWidth = v;
				mChanged = true;
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int v = value < 2 ? 2 : value;
			if (mHeight != v)
			{
				mHeight = v;
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	// The widget's rectangle in its own space, from the pivot: x min, y min, x max, y max
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 p = pivotOffset;
			float x0 = -p.x * mWidth;
			float y0 = -p.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public void MarkAsChanged()
	{
		mChanged = true;
	}

	public void SetDirty()
	{
		mChanged = true;
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
		mChanged = true;
	}
}
