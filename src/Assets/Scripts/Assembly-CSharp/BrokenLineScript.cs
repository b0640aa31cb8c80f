/*
 * Draws a rectangle centred on this object from four edge sprites. Every frame, in the editor too,
 * it places and sizes them from mWidth and mHeight, so a setSize call shows on the next Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BrokenLineScript : MonoBehaviour {

    public UISprite mSpriteT;
    public UISprite mSpriteB;
    public UISprite mSpriteL;
    public UISprite mSpriteR;

    public float mWidth = 1;
    public float mHeight = 1;
	void Start () {
	}

    void Update()
    {
        float hh = mHeight * 0.5f;
        float lh = mHeight * -0.5f;
        float lw = mWidth * -0.5f;
        float rw = mWidth * 0.5f;
        mSpriteT.transform.localPosition = new Vector3(0, hh, 0);
        mSpriteB.transform.localPosition = new Vector3(0, lh, 0);
        // Side sprites sit 6 units in from each edge, and their width takes mHeight.
        mSpriteL.transform.localPosition = new Vector3(lw+6, 0, 0);
        mSpriteR.transform.localPosition = new Vector3(rw-6, 0, 0);
        mSpriteT.width  = (int)mWidth;
        mSpriteB.width = (int)mWidth;
        mSpriteL.width  = (int)mHeight;
        mSpriteR.width = (int)mHeight;
    }

    public void setSize(float w,float h)
    {
        mWidth = w;
        mHeight = h;
    }
}
