// Stand-in for NGUI: NGUIMath (the helpers the other stand-ins use)
using UnityEngine;

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float dampeningFactor = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float totalDampening = Mathf.Pow(dampeningFactor, ms);
		Vector3 vTotal = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
		velocity = velocity * totalDampening;
		return vTotal * 0.06f;
	}

	// A point given in the space of 'child' expressed in the space of 'ancestor' (a parent somewhere above it)
	public static Vector3 ToAncestorSpace(Transform ancestor, Transform child, Vector3 point)
	{
		Transform t = child;
		Vector3 p = point;
		while (t != null && t != ancestor)
		{
			p = t.localRotation * Vector3.Scale(p, t.localScale) + t.localPosition;
			t = t.parent;
		}
		return p;
	}

	// The scale from 'child' space to world space
	public static Vector3 LossyScale(Transform child)
	{
		Vector3 s = Vector3.one;
		for (Transform t = child; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
		return s;
	}

	// The bounds (min, max) of the widgets under 'root' in the space of 'root'
	public static bool CalculateRelativeWidgetBounds(Transform root, bool considerInactive, out Vector3 min, out Vector3 max)
	{
		// NGUI's method of this name returns a Bounds. This stub instead gives min and max through
		// out parameters and returns whether any widget was found.
		min = Vector3.zero;
		max = Vector3.zero;
		bool found = false;
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(considerInactive);
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!considerInactive && !w.enabled) continue;
			Vector4 d = w.drawingDimensions;
			Vector3[] corners =
			{
				new Vector3(d.x, d.y, 0f), new Vector3(d.x, d.w, 0f),
				new Vector3(d.z, d.w, 0f), new Vector3(d.z, d.y, 0f),
			};
			for (int c = 0; c < 4; ++c)
			{
				Vector3 p = ToAncestorSpace(root, w.transform, corners[c]);
				if (!found)
				{
					min = p;
					max = p;
					found = true;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		return found;
	}
}
