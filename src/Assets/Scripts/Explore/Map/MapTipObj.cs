/*
 * Describes one map piece parsed from a "name,x,y[,scaleX[,scaleY]]" segment. init stores the
 * parsed values and the parent transform. objectSetup must run after init: it looks the child up
 * by name, moves it, shows it and scales its SprFlash child.
 */
using UnityEngine;

[System.SerializableAttribute]
public class MapTipObj
{
	public MapTipObj()
	{
	
	}
	
	public void init(Transform holder,string _s)
	{
		string[] split = _s.Split(',');
		mName = split[0];
		// Invariant culture keeps '.' as the decimal separator whatever the device locale. A
		// segment with fewer than three fields throws here.
		mPos.x = System.Convert.ToSingle(split[1], System.Globalization.CultureInfo.InvariantCulture);
		mPos.y = System.Convert.ToSingle(split[2], System.Globalization.CultureInfo.InvariantCulture);
		mPos.z = 0f;
		
		// Missing scale fields leave mScale at its Vector3.one default, so a single scale field
		// sets only x.
		if (split.Length >= 4)
		{
			if (split[3] != null)
			{
				mScale.x = System.Convert.ToSingle(split[3], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		if (split.Length >= 5)
		{
			if (split[4] != null)
			{
				mScale.y = System.Convert.ToSingle(split[4], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		mHolder = holder;
		mTrans = null;
	}
	
	public void objectSetup()
	{
		if (mName != string.Empty)
		{
			// If no child matches the name, the piece is skipped without any error.
			mTrans = mHolder.Find(mName);
			if (mTrans != null)
			{
				mTrans.localPosition = mPos;
				
				mTrans.gameObject.SetActive(true);
				Transform sprFlash = mTrans.Find("SprFlash");
				if (sprFlash)
				{
					sprFlash.localScale = mScale;
				}
			}
		}
	}
	
	public Vector3 mPos;
	public string mName;
	public Transform mTrans;
	public Transform mHolder;
	public Vector3 mScale = Vector3.one;
}
