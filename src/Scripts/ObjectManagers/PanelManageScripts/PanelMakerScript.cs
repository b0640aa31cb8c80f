using UnityEngine;

// Carries the description of the panel button that a list node (a quest stage or area) makes
public class PanelMakerScript : MonoBehaviour
{
	public PanelMakeList mPanelMakeList = new PanelMakeList();

	public PanelMakeList getPanelMakeList()
	{
		return mPanelMakeList;
	}
}
