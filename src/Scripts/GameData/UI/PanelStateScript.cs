using UnityEngine;

// Marks a panel object with the screen it shows, so that the panel holder knows the state when it is shown
public class PanelStateScript : MonoBehaviour
{
	public PanelState._Stat mStat = PanelState._Stat.NONE;
}
