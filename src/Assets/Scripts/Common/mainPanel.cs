/*
 * Serializable layout values for the main panel: a settable screen size, a fixed head position of
 * -140 and a Vector4 rect.
 */
using UnityEngine;

[System.Serializable()] 
public class mainPanel {
	public float mScreenSize = 0.0f;

	float mHeadPosition = -140.0f;
	public float headPosition{
		get{ return mHeadPosition;}
	}

	Vector4 mRect = new Vector4(0,0,0,0);
	
	public float screenSize
	{
		get{
			return mScreenSize;
		}
		set{
			mScreenSize = value;
		}
	}

	public Vector4 _rect
	{
		get{ return mRect; }
		set{ mRect = value;}
	}
}
