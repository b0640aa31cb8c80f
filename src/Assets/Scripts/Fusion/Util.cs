using UnityEngine;

namespace Fusion
{
	// Turns a screen button on or off for taps (the callers change its look).
	public class Util
	{
		public static void ActivateButton( GameObject button )
		{
			setEnable( button, true );
		}

		public static void InactivateButton( GameObject button )
		{
			setEnable( button, false );
		}

		static void setEnable( GameObject button, bool enable )
		{
			if ( button == null )
			{
				return;
			}
			Collider col = button.GetComponent<Collider>();
			if ( col != null )
			{
				col.enabled = enable;
			}
			UIButton uiButton = button.GetComponent<UIButton>();
			if ( uiButton != null )
			{
				uiButton.isEnabled = enable;
			}
		}
	}
}
