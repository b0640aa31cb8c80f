/*
 * Swaps the default object for the effect object when effectStart is called, and drops its texture
 * reference on destroy.
 */
using UnityEngine;

public class getItemScript : MonoBehaviour 
{
	public GameObject		mDefaultObj;
	public GameObject		mEffectiveObj;
	public UILabel			mLabel;
	public UITexture		mTexture;

	public void effectStart()
	{
		mDefaultObj.SetActive(false);
		mEffectiveObj.SetActive(true);
	}

	void OnDestroy()
	{
		mTexture = null;
	}
}
