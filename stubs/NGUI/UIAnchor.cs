// Stand-in for NGUI: UIAnchor (its offset only; nothing is placed on a screen here)
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
}
