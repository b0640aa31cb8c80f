// Stand-in for NGUI: UIRoot (the heights the UI is laid out for)
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}
