using UnityEngine;

// One item of the pull-down list: a tap on it selects it
public class PullDownPanelController : MonoBehaviour
{
	public UILabel mLabel;

	int mIndex;

	public void Set(int index, string text)
	{
		mIndex = index;
		if (mLabel == null)
		{
			mLabel = gameObject.AddComponent<UILabel>();
		}
		mLabel.text = text;
	}

	public int GetIndex()
	{
		return mIndex;
	}

	public string GetText()
	{
		return mLabel != null ? mLabel.text : string.Empty;
	}

	public void OnClick()
	{
		PullDownDialog dialog = PullDownDialog._instance;
		if (dialog != null)
		{
			dialog.Select(this);
		}
	}
}
