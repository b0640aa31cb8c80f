/*
 * Keeps the shot button's sprite in step with the button press state and with fever. It switches
 * the colour tween to ping-pong while fever is on and to a single play when fever ends. init must
 * run before update, and update must be called every frame with the current fever flag.
 */
using UnityEngine;

[System.Serializable]
public class ShotButtonAnimation {

    public UISprite mShotButtonSprite;

    public TweenColor mTweenColor;

    public UIButtonMessage_bis mButtonMessage;

	private bool mIsPress;

	private bool mIsFever;

    public string mButtonOffStr = "frame_mainbutton_00";
    public string mButtonOnStr = "frame_mainbutton_01";
    public string mButtonOnFeverStr = "frame_mainbutton_02";

    public void init()
    {
        mShotButtonSprite.spriteName = mButtonOffStr;

        mIsPress = mButtonMessage.isPress();
    }

    public void update( bool isFever )
    {
		bool isPress = mButtonMessage.isPress();
		 
		if( isFever != mIsFever ){
			if( isFever ){
				mShotButtonSprite.spriteName = mButtonOnFeverStr;
				
				mTweenColor.enabled = true;
				mTweenColor.style = UITweener.Style.PingPong;
			}else{
				// Setting the stored press state to the opposite of the current one makes the
				// check below always see a change, so the normal sprite is restored on this same
				// call.
				mIsPress = !isPress;
				
				mTweenColor.enabled = true;
				mTweenColor.style = UITweener.Style.Once;
			}
			
			mIsFever = isFever;
		}
		
		// During fever the press state is not tracked, so the fever sprite stays.
		if( !isFever ){
			if( isPress != mIsPress ){
				if( isPress ){
					mShotButtonSprite.spriteName = mButtonOnStr;
				}else{
					mShotButtonSprite.spriteName = mButtonOffStr;
				}

				mIsPress = isPress;
			}
		}
    }
}
