using UnityEngine;

// Tells the screen's shape: a tall (16:9 or longer) screen is high resolution, a 3:2 one low.
public class DefaultScreenFitScript : MonoBehaviour
{
	public enum ResoType
	{
		LOW_RESO,
		HIGH_RESO,
	}

	public const float HIGH_RESO_ASPECT = 1136.0f / 640.0f;

	public ResoType getAspect()
	{
		if ( Screen.width <= 0 )
		{
			return ResoType.LOW_RESO;
		}
		float aspect = (float)Screen.height / (float)Screen.width;
		return ( aspect >= HIGH_RESO_ASPECT - 0.01f ) ? ResoType.HIGH_RESO : ResoType.LOW_RESO;
	}
}
