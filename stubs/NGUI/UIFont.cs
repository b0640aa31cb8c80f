// Stand-in for NGUI: UIFont (a bitmap font, known here by its name only)
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
