using UnityEngine;

// Writes the name of a tab or panel button into its label
public class TabNameSetScript : MonoBehaviour
{
	public UILabel mLabel;

	public void setTabName(string name)
	{
		if (mLabel == null)
		{
			mLabel = gameObject.AddComponent<UILabel>();
		}
		mLabel.text = name;
	}
}
