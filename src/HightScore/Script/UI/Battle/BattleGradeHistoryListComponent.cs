using UnityEngine;

public class BattleGradeHistoryListComponent : MonoBehaviour {
	public UILabel mLabelDateTime;
	public UILabel mLabelGrade;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetData( BattleGradeHistoryDatas.BattleGradeHistoryData item )
	{
		// The label's current text is the format template, so only the first call fills the
		// placeholder; a later call finds none and leaves the text as it is.
		mLabelDateTime.text = string.Format(mLabelDateTime.text, item.UpdateTimeFormat);
		mLabelGrade.text = string.Format(mLabelGrade.text, item.BattleGradeName);
	}
}
