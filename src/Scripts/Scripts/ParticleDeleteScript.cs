/*
 * Destroys its object once 0.1 seconds have passed and the attached particle system has no live
 * particles left.
 */
using UnityEngine;

public class ParticleDeleteScript : MonoBehaviour
{
	float mCount = 0.1f;

	void Start ()
	{
	}
	
	void Update ()
	{
		this.mCount -= Time.deltaTime;

		if( 0.0f > this.mCount )
		{
			if( 0 >= this.particleSystem.particleCount )
			{
				Destroy( this.gameObject );
			}
		}
	}

}
