// Stand-in for NGUI: UICenterOnChild (springs the scroll view so that the chosen child sits in the panel's centre)
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start()
	{
		Recenter();
	}

	void OnEnable()
	{
		if (mScrollView != null) Recenter();
	}

	// Centres on the active child nearest to the panel's centre, leaning the way the content was moving
	public void Recenter()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work");
				return;
			}
		}
		Transform trans = transform;
		if (trans.childCount == 0) return;

		Transform panelTrans = mScrollView.panel.transform;
		Vector3 panelCenter = mScrollView.panel.clipCenter;
		Vector3 momentum = mScrollView.currentMomentum * mScrollView.momentumAmount;
		Vector3 moveDelta = NGUIMath.SpringDampen(ref momentum, 9f, 2f);
		Vector3 pickingPoint = panelCenter - moveDelta * 0.01f;

		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 p = NGUIMath.ToAncestorSpace(panelTrans, t, Vector3.zero);
			p.z = pickingPoint.z;
			float sqrDist = (p - pickingPoint).sqrMagnitude;
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}
		CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || mScrollView == null)
		{
			mCenteredObject = null;
			return;
		}
		UIPanel panel = mScrollView.panel;
		Transform panelTrans = panel.transform;
		mCenteredObject = target.gameObject;

		Vector3 cp = NGUIMath.ToAncestorSpace(panelTrans, target, Vector3.zero);
		Vector3 localOffset = cp - panel.clipCenter;
		if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
		if (!mScrollView.canMoveVertically) localOffset.y = 0f;
		localOffset.z = 0f;

		SpringPanel.Begin(panel.gameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
	}
}
