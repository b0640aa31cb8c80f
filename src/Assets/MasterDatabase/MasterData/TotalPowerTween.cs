/*
 * Alternates a TweenColor between its start color and a target color. Each ChangeColor call made
 * at the start picks the next of three colors and plays forward, and any other call plays back.
 */
using UnityEngine;

public class TotalPowerTweenColorRepeater : MonoBehaviour {
    TweenColor mTween;
    Color[] mTopColors = new Color[] {
        new Color (220f/255f, 0f, 0f,1f),
        new Color (55f/255f,0.3773f,1f,1f),
        new Color (0.0673f,220f/255f,0,1f)
    };
    int mIndex;
	
	void Awake(){
        mTween = GetComponent<TweenColor>();
        if(mTween == null){
            Debug.LogError("Not Found TweenColor.");
        }
	}
	
	public void ChangeColor(){
		if(mTween.tweenFactor <= 0f){
            // mIndex starts at 0, so the first forward play uses index 1, then 2, then 0.
            mIndex = (mIndex+1)%mTopColors.Length;
			mTween.to = mTopColors[mIndex];
			mTween.PlayForward();
		}else{
			mTween.PlayReverse();
		}
	}
}
