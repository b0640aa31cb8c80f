// Stand-in for NGUI: UIButton (whether it takes clicks)
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mIsEnabled = true;

	// Follows the collider when the button has one, as NGUI does
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mIsEnabled;
		}
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}
}
