/*
 * Keeps the collider on for a single LateUpdate pass, turns it off on the next, then destroys the
 * parent object after 0.5 seconds, which gives a one-frame hit window.
 */
using UnityEngine;

public class PlayerShotBombEffectScript : MonoBehaviour
{
    bool isCollisionOn;
    int stat = 0;

    float mCount = 0.5f;
	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void LateUpdate ()
    {
        switch (stat)
        {
            case 0:
                collider.enabled = true;
                stat = 1;
                break;
            case 1:
                collider.enabled = false;
                stat = 2;
                break;
            case 2:
                mCount -= Time.deltaTime;
                if (0.0f > mCount)
                {
                    Destroy(transform.parent.gameObject);
                }
                break;
        }
	}
}
