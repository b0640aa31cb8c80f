/*
 * Builds a panel button that shows a row of card sprites whose IDs cycle through 1 to 15, offset
 * by five per panel index. A click spawns a card stat display for the chosen card under the
 * current tab and then resets the button.
 */
using UnityEngine;

public class PanelCardButtonScript : PanelButtonScript
{
	public GameObject mCardStatDispObj;
	public UISprite[] mUISprite;
	
	public int[]	mCardID;

	void Awake()
	{
		int start = mPanelButtonState.mIndex * 5;
		for( int n = mUISprite.Length, i = 0 ; n > i ; ++i )
		{
			// Wraps into 1..15. For example, index 2 gives start 10, so i = 0..4 yields 11 to 15.
			// mCardID must be at least as long as mUISprite.
			mCardID[i] = ( start + i ) % 15 + 1;
			string param = "Card";
			param = param + mCardID[i].ToString("0000");
			mUISprite[i].spriteName = param;
		}
	}
	
	// Use this for initialization
	void Start(){
		init();
	}
	public override void	exInit(){
	}

	private void setCardButton( int cardListIndex )
	{
	}
	
	public override void	exUpdate(){

		if( mIsClick )
		{
			GameObject tp = (GameObject)Instantiate( mCardStatDispObj );
			GameObject holder = GameContext.instance.getMainScreenScript().getCurrentTab();
			if( holder != null )
			{
				// mDecideID comes from whichever OnClickSelect0N handler set the click.
				tp.GetComponent<PanelMemberStatDispScript>().setCardID( mCardID[mDecideID] );
				tp.transform.parent = holder.transform;
				tp.transform.localPosition = Vector3.zero;
				tp.transform.localScale = Vector3.one;

				TabScrollScript tabScroll = tp.GetComponent<TabScrollScript>();
				if( tabScroll != null )
				{
					tabScroll.setPanelHolder( tp );
					tabScroll.startScroll();
				}

				init();
			}
		}
	}

}
