/*
 * Holds the references for one map view. setTexture shows a character image at half its source
 * width and a fixed height, and setText swaps the message, restarts its fade tweens and plays a
 * sound effect.
 */
using UnityEngine;

[System.Serializable]
public class WorldViewMap {
	public GameObject mMapObj ;
	public UILabel mLabelMss ;
	public UITexture mTextureChara ;
	public TweenAlpha mAlpha ;
    public GameObject mBloodObj;
    public TweenAlpha mAlphaSkip;

	public void setTexture(Texture tex) {
		mTextureChara.mainTexture = tex ;
		// The displayed width is half the source: a 1024-pixel texture is shown 512 wide.
		int width = tex.width >> 1 ;		// 実は２枚と検索割り
        
        mTextureChara.width = width ;
		mTextureChara.height = 512 ;

		texDisp (true);
	}
	

	public void texDisp(bool isDisp) {
		mTextureChara.gameObject.SetActive (isDisp);
	}

	public void setText(string txt) {
		mLabelMss.text = txt ;
		mAlpha.enabled = true;
		mAlpha.ResetToBeginning() ;

        // The skip tween is optional; an unassigned one is passed over.
        if (mAlphaSkip)
        {
            mAlphaSkip.enabled = true;
            mAlphaSkip.ResetToBeginning();
        }

		GameContext.instance.playSE (AudioDB.Category.Game, 1) ;
	}

	public void isDisp(bool isDisp) {
		mLabelMss.gameObject.SetActive (isDisp) ;
	}
}
