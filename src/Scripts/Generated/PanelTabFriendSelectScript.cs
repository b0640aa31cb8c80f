using UnityEngine;

// The tab of the helper selection: shows the name of the chosen sort key
public class PanelTabFriendSelectScript : MonoBehaviour
{
	public UILabel mSortLabel;
	public string[] mSortNames = new string[0];

	public void setSortText(int index)
	{
		if (mSortLabel == null)
		{
			return;
		}
		mSortLabel.text = index >= 0 && index < mSortNames.Length ? mSortNames[index] : index.ToString();
	}
}
