// Stand-in for NGUI: SpringPanel (moves a panel to a position over a few frames)
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;

	void Start()
	{
		mPanel = GetComponent<UIPanel>();
	}

	void Update()
	{
		AdvanceTowardsPosition();
	}

	protected virtual void AdvanceTowardsPosition()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Transform t = transform;
		// This stub uses the scaled game time, so the spring stops when Time.timeScale is 0;
		// NGUI's SpringPanel moves on real, unscaled time.
		float delta = Time.deltaTime;
		bool trigger = false;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		t.localPosition = after;
		Vector3 offset = after - before;
		if (mPanel != null)
		{
			Vector2 cr = mPanel.clipOffset;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipOffset = cr;
		}
		if (trigger && onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
