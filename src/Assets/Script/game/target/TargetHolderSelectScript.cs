/*
 * Holds a list of target group objects set in the Inspector; the component itself has no
 * behaviour.
 */
using UnityEngine;

public class TargetHolderSelectScript : MonoBehaviour {
	  public GameObject[] mTargetGroupList;
	
}
