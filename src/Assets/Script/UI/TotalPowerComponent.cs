/*
 * Shows a title sprite beside a number display; SetNum sets the number, measures its scaled width,
 * then moves both parts so their combined width is centered.
 */
using UnityEngine;

public class TotalPowerComponent : MonoBehaviour 
{
	public UISprite mTitle;
	public ComboNumDispScript mNum;

	public void SetNum(int num)
	{
		mNum.setNum(num);
		mNum.ForceUpdate();
		
		// The width runs from the number's left offset to the right edge of its base sprite, times
		// the display's x scale.
		float numWidth = (-mNum.mLeftPos.x + mNum.mBaseObj.GetComponent<UISprite>().width) * mNum.transform.localScale.x;
		
		
		float totalWidth = mTitle.width + numWidth;
		
		Vector3 at = mTitle.transform.localPosition;
		mTitle.transform.localPosition = new Vector3(mTitle.width - (totalWidth/2), at.y, at.z);
		
		Vector3 bt = mNum.transform.localPosition;
		mNum.transform.localPosition = new Vector3(mTitle.width - ((totalWidth/2) - numWidth) , bt.y, bt.z);
		
	}

}
