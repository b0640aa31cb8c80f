/*
 * Shows a breakout image over an enemy. effectStart parents the effect to the given transform,
 * places it 256 units down, sizes the texture, restarts the alpha and scale tweens and arms a
 * 10-second countdown. Update then deactivates the object. initialize hides everything, and
 * OnDisable drops the texture reference.
 */
using UnityEngine;

public class EnemyBreakoutEffectScript : MonoBehaviour
{

	public UITexture mTexture;
	public TweenAlpha mAlpha;
	public TweenScale mScale;

	float mCount;
	void OnDestroy()
	{
		this.mTexture = null;
	}

	void Start ()
	{
	
	}

	void OnDisable()
	{
		this.mTexture.mainTexture = null;
	}

	void Update ()
	{
		// The check comes before the decrement, so deactivation happens on the frame after the
		// count goes negative.
		if( 0.0f > this.mCount )
		{
			this.gameObject.SetActive( false );
		}

		this.mCount -= Time.deltaTime;
	}
	
	public void initialize()
	{
		this.mTexture.enabled = false;
		this.mAlpha.enabled = false;
		this.mScale.enabled = false;
		
		this.mCount = 0.0f;
	}
	
	public void effectStart( Transform trans, Texture texture )
	{
		this.transform.parent = trans;
		this.transform.localPosition = new Vector3( 0.0f, -256.0f, 0.0f );
		this.mTexture.enabled = true;
		this.mTexture.mainTexture = texture;
		// Width is half the source width, e.g. 1024 becomes 512. Height is fixed at 512.
		this.mTexture.width = texture.width >> 1;
		this.mTexture.height = 512;
		
		this.mAlpha.enabled = true;
		this.mAlpha.ResetToBeginning();
		
		this.mScale.enabled = true;
		this.mScale.ResetToBeginning();
		
		this.mCount = 10.0f;
	}
}
