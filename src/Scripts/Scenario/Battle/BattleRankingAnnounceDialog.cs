/*
 * Fills the battle ranking announcement dialog from a BattleRankingAnnounceData and closes it,
 * either returning to the battle top or first jumping to the latest ranking panel.
 */
using UnityEngine;

public class BattleRankingAnnounceDialog : MonoBehaviour
{
	public UILabel mLabelBP;
	public UILabel mLabelNotice;
	public GameObject mArea1;
	public GameObject mArea100;
	public GameObject mArea1000;
	public GameObject mArea10000;
	public UILabel mLabelOrder1;
	public UILabel mLabelOrder100;
	public UILabel mLabelOrder1000;
	public UILabel mLabelOrder10000;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(BattleRankingAnnounceData data)
	{
		// The labels' authored text is the format template, so only the first SetData call fills
		// it; after that, the placeholder has already been replaced.
		mLabelBP.text = string.Format(mLabelBP.text, data.mPoint);
		mLabelNotice.text = string.Format(mLabelNotice.text, data.mCalcSpan);

		mArea1.SetActive(false);
		mArea100.SetActive(false);
		mArea1000.SetActive(false);
		mArea10000.SetActive(false);
		
		// Picks one of four areas by order: 42 goes to mArea1, 250 to mArea100, 5000 to mArea1000
		// and 12000 to mArea10000. mArea10000 is the only area whose text gets the 位 suffix.
		if (data.mOrder < 100)
		{
			mArea1.SetActive(true);
			mLabelOrder1.text = data.mOrder.ToString();
		}
		else if (data.mOrder < 1000)
		{
			mArea100.SetActive(true);
			mLabelOrder100.text = data.mOrder.ToString();
		}
		else if (data.mOrder < 10000)
		{
			mArea1000.SetActive(true);
			mLabelOrder1000.text = data.mOrder.ToString();
		}
		else
		{
			mArea10000.SetActive(true);
			mLabelOrder10000.text = data.mOrder + "位";
		}
	}

	public void OnClickGoBattleTop()
	{
		CommonDialog.Close();
		Destroy(this.gameObject);
	}

	public void OnClickGoRanking()
	{
		CommonDialog.Close();

		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._BattleRankingLatest);

		Destroy(this.gameObject);
		
	}
}
