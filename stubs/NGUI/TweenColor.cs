// Stand-in for NGUI: TweenColor (the colour of the widget on the object, else of the first one below it)
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	/// <summary>
	/// Only widgets are found here; NGUI's TweenColor also tweens lights and materials.
	/// </summary>
	UIWidget target
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	public Color value
	{
		get { return target != null ? target.color : Color.black; }
		set
		{
			if (target != null) target.color = value;
		}
	}

	// The older name of value
	public Color color
	{
		get { return value; }
		set { this.value = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}
