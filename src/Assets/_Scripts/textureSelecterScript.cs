/*
 * Loads a texture from Resources under "CaptionTexture/" by index into the UI texture. A click
 * latches mIsClick until init clears it.
 */
using UnityEngine;


public class TextureSelecterScript : MonoBehaviour
{
    public string[] mTexture;
    public bool mIsClick;

    public UITexture mTextureUI;
    public Object mTexObj;

    public void init()
    {
        mIsClick = false;
    }

	void Start ()
    {
	}

    void OnDestroy ()
    {
    }

    public void selectTexture(int id)
    {
        string fileName = "CaptionTexture/" + mTexture[id];
        mTexObj = Resources.Load(fileName);
        // When the load returns nothing, the previously shown texture stays in place.
        if (mTexObj)
        {
            mTextureUI.mainTexture = mTexObj as Texture;
        }
    }

    public void OnClickButton()
    {
        mIsClick = true;
    }

    public bool isClick()
    {
        return mIsClick;
    }
}
