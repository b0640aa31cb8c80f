using UnityEngine;

/// <summary>
/// Holds the navigator's balloon animation and label, which QuestOpeningScript fills in.
/// </summary>
public class NavioScript : MonoBehaviour
{
	public Animation 	mAnim;
	public UILabel 		mLabel;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
