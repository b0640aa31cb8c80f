/*
 * Holds a target's hit points between uses and reports whether the target should reappear. It is
 * hidden only when the value was set through resumeHP and is zero or below; the plain mHitPoint
 * setter never marks a change.
 */
using UnityEngine;

public class TargetResumeScript : MonoBehaviour {

	private bool _isParamChange = false;
	private float _HitPoint = -1f;


	public float mHitPoint {
		get { return _HitPoint; }
		set { _HitPoint = value; }
	}

	public float resumeHP {
		set {
			_HitPoint = value;
			_isParamChange = true;
		}	
	}

	public bool mIsParamChange {
		get { return _isParamChange; }
	}

	public bool mIsActive
	{
		get
		{
			bool is_aactive = true;    // 復活表示フラグ
			
			// 値が変更されていて、耐久値が0以下であれば復活表示しない.
			if (_isParamChange && (0 >= _HitPoint))
				is_aactive = false;

			return is_aactive;
		}
	}
}
