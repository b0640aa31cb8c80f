using UnityEngine;

/// <summary>
/// An animated object and the names of its animations, indexed by animation id.
/// </summary>
[System.Serializable]
public class AnimationListItem
{
	public GameObject obj;
	public string[] anim = new string[0];
}
