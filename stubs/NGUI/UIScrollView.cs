// Stand-in for NGUI: UIScrollView (moves its panel; no dragging)
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public float momentumAmount = 35f;
	public float dampenStrength = 9f;

	Vector3 mMomentum = Vector3.zero;
	UIPanel mPanel;
	bool mStartSaved;
	Vector3 mStartPos;
	Vector2 mStartClipOffset;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				// NGUI requires a panel beside a scroll view
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	void Awake()
	{
		SaveStart();
	}

	void SaveStart()
	{
		if (mStartSaved) return;
		mStartSaved = true;
		mStartPos = transform.localPosition;
		mStartClipOffset = panel.clipOffset;
	}

	void LateUpdate()
	{
		// The momentum of a finished drag dies down
		if (mMomentum.sqrMagnitude > 0.00000001f) NGUIMath.SpringDampen(ref mMomentum, dampenStrength, Time.deltaTime);
		else mMomentum = Vector3.zero;
	}

	public void MoveRelative(Vector3 relative)
	{
		SaveStart();
		Transform t = transform;
		t.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	// 'absolute' is a move in world space
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 s = NGUIMath.LossyScale(transform);
		Vector3 local = new Vector3(
			s.x != 0f ? absolute.x / s.x : 0f,
			s.y != 0f ? absolute.y / s.y : 0f,
			s.z != 0f ? absolute.z / s.z : 0f);
		MoveRelative(local);
	}

	// Back to where the content started, with no spring or momentum left
	public void ResetPosition()
	{
		SaveStart();
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		mMomentum = Vector3.zero;
		transform.localPosition = mStartPos;
		panel.clipOffset = mStartClipOffset;
	}
}
