// Stand-in for NGUI: NGUITools
using UnityEngine;

public static class NGUITools
{
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Fits the box collider around the widgets on and below its object
	public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive = false)
	{
		if (box == null) return;
		Vector3 min;
		Vector3 max;
		if (!NGUIMath.CalculateRelativeWidgetBounds(box.transform, considerInactive, out min, out max))
		{
			min = Vector3.zero;
			max = Vector3.zero;
		}
		Vector3 size = max - min;
		box.center = (min + max) * 0.5f;
		box.size = new Vector3(size.x, size.y, 0f);
	}
}
