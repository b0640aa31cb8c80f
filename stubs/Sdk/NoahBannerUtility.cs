// Stand-in for the Noah ad SDK: NoahBannerUtility (a banner that is never drawn, so never clicked)
using NoahUnity;
using UnityEngine;

public class NoahBannerUtility : MonoBehaviour
{
	public enum PivotAlignment
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
	}

	public Noah.BannerSize BannerType = Noah.BannerSize.SMALL;
	public Noah.BannerEffect BannerEffect = Noah.BannerEffect.none;
	public PivotAlignment Pivot = PivotAlignment.BottomCenter;
	public Vector2 OffsetPos;

	bool mEnabled;

	public void enableBanner()
	{
		mEnabled = true;
	}

	public void disableBanner()
	{
		mEnabled = false;
	}

	public void updateBanner()
	{
		// no banner is drawn
	}

	public bool isClickBanner()
	{
		return false;
	}
}
