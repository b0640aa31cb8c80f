using UnityEngine;

/// <summary>
/// Destroys its object once mCount seconds have passed. The default is 2.
/// </summary>
public class VictoryAnimationScript : MonoBehaviour {
	public float mCount = 2f;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		mCount -= Time.deltaTime;
		if ( 0 > mCount ) Destroy( gameObject );
	}
}
