/*
 * Fills one ranking history row: each label's existing text acts as a format string, filled with
 * the span's start and end, or with the points and then the order.
 */
using UnityEngine;

public class BattleRankingHistoryListComponent : MonoBehaviour {

	// ラベル
	public UILabel	mLabelCalcSpan;
	public UILabel	mLabelBP;
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}


	public void SetData( BattleRankingHistoryListData item )
	{
		mLabelCalcSpan.text = string.Format(mLabelCalcSpan.text, item.mCalcSpanFrom, item.mCalcSpanTo); 
		mLabelBP.text		= string.Format(mLabelBP.text, item.mPoint, item.mOrder); 
	}
}
