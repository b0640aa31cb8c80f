// Stand-in for NGUI: UICamera (NGUI's event system: here a tap is delivered to an object by Click)
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	// Touch screens have no hover: only an object the pointer rests on is highlighted
	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	// A tap on the object: press, release and click, sent to its components as NGUI sends them.
	// Nothing happens when the object is inactive or its collider or button is disabled.
	public static bool Click(GameObject go)
	{
		return Press(go) && Release(go);
	}

	// The finger down on the object (a held press goes on until Release)
	public static bool Press(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIImageButton imageButton = go.GetComponent<UIImageButton>();
		if (imageButton != null && !imageButton.isEnabled) return false;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;

		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// The finger up on the object: the release and the click
	public static bool Release(GameObject go)
	{
		if (go != null) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
