/*
 * A toggle display that, when the mode changes, swaps the sprite names of its on and off sprites
 * and records the new mode.
 */
using System;
using UnityEngine;

[Serializable]
public class OnOffButton
{
	public UISprite mUISpriteOn;
	public UISprite mUISpriteOff;
	public bool mIsEnable = true;

	public void setMode( bool f )
	{
		if( mIsEnable != f )
		{
			string tmp = mUISpriteOn.spriteName;
			mUISpriteOn.spriteName = mUISpriteOff.spriteName;
			mUISpriteOff.spriteName = tmp;
			mIsEnable = f;
		}
	}
};
