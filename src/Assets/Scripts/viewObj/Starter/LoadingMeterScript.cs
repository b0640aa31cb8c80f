/*
 * Drives a loading gauge: setPer rotates the needle between mMin and mMax degrees and writes the
 * percentage into a label, using that label's starting text as the format.
 */
using UnityEngine;

public class LoadingMeterScript : MonoBehaviour {
	public	float		mMin;
	public	GameObject	mNeedleObj;
	public	UILabel		mLabelPerObj;
	public	UILabel		mLabelFileObj;

	public	float	mMax = 180f;

	string	mPerText;

	void	Start(){
		// The label's text from the scene is kept as the format string, so it must contain a {0}
		// placeholder.
		mPerText = mLabelPerObj.text;
		setPer(0f);
	}

	void	Update(){
	}

	public void setPer( float p ) {
		if( p > 1f )	p = 1f;

		float	a;
		// For example, with mMin 0 and mMax 180, p 0.5 gives a 90° needle and a label value of "
		// 50".
		a =  (mMax - mMin) * p + mMin;
		mNeedleObj.transform.localEulerAngles = new Vector3( 0, 0, a );
		int i = (int)(p * 100);
		mLabelPerObj.text = string.Format(mPerText, i.ToString().PadLeft(3) );
	}
}
