using UnityEngine;

// The tutorial's summary pages: each tap shows the next page; after the last one it is over.
public class TutorialSummaryScript : MonoBehaviour
{
	public GameObject[] mPages;

	private int mIndex;
	private bool mIsEnd;

	void Start()
	{
		showPage();
	}

	public bool isEnd()
	{
		return mIsEnd;
	}

	public void OnClick()
	{
		if ( mIsEnd )
		{
			return;
		}
		mIndex++;
		if ( mPages == null || mIndex >= mPages.Length )
		{
			mIsEnd = true;
			return;
		}
		showPage();
	}

	void showPage()
	{
		if ( mPages == null )
		{
			return;
		}
		for ( int i = 0; i < mPages.Length; i++ )
		{
			if ( mPages[i] != null )
			{
				mPages[i].SetActive( i == mIndex );
			}
		}
	}
}
