/*
 * Switches emission of one particle system on and off on request; Start turns it off.
 */
using UnityEngine;

public class ScreenGimickScript : MonoBehaviour
{
    public ParticleSystem mHellFire;

    void Start()
    {
        effectStop();
    }
	
	// Update is called once per frame
	void Update ()
    {

	}

    public void effectStart()
    {
        mHellFire.enableEmission = true;
    }
    public void effectStop()
    {
        mHellFire.enableEmission = false;
    }
}
