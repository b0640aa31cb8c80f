/*
 * Flip-book animation for an NGUI UISprite. Each frame, Update derives an index into the txt list
 * of sprite names, either from the global frame count or from this object's own elapsed time. It
 * swaps the sprite only when that index changes, and an empty name hides the sprite's object
 * instead.
 */
using UnityEngine;

public class AnimPatChangeScript : MonoBehaviour {
	public string[] txt;
	public float mChangeFrame = 1;//一秒間の切り替わり回数
	float mCount;
	public bool mRandomStart = true;
	public bool mIsLoop = true;
	public bool mAutoStart = true;
	
	public UISprite mSprite;
	
	public int mId = -1;
	
	float changeFrame;
	
	public bool mIsPixelPerfect = true;
	public bool mIsSync = true;
	// Use this for initialization
	void Start () {
		if(mRandomStart){
			// The random offset only matters when mIsSync is off, because sync mode reads
			// Time.frameCount rather than mCount.
			mCount = Random.value * 1000f;
		}
		if(mIsSync){
			// Sync mode: with mChangeFrame 4, changeFrame is 0.25 and the index steps once every
			// four rendered frames. Otherwise elapsed seconds are scaled by 60/mChangeFrame, so
			// mChangeFrame 4 gives 15 steps per second.
			changeFrame = 1f / mChangeFrame;
		}else{
			changeFrame = 60f / mChangeFrame;
		}
	}
	
	public void play(){
		mCount = 0f;
		mAutoStart = true;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(mAutoStart){
			mCount += Time.deltaTime;
		}
		int id = 0;
		if(mIsSync){
			id = (int)(Time.frameCount * changeFrame);
		}else{
			id = (int)(mCount * changeFrame);
		}
		// Without looping, the index holds on the last pattern. For example, with 5 names a raw id
		// of 9 shows index 4.
		if(!mIsLoop){
			if(id >= txt.Length){
				id = txt.Length - 1;
			}
		}
		id %= txt.Length;
		// mId starts at -1, so the first Update always applies a sprite.
		if(mId != id){
			if(txt[id] == string.Empty){
				mSprite.gameObject.SetActive(false);
			}else{
				mSprite.gameObject.SetActive(true);
				mSprite.spriteName = txt[id];
				if(mIsPixelPerfect){
					mSprite.MakePixelPerfect();
				}
			}
			mId = id;
		}
	}
    
    public void setAnimSpeed(float sp){
        mChangeFrame = sp;
    }
}
