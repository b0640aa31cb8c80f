/*
 * Replays its AudioSource clip again and again after a random wait.
 */
using UnityEngine;

public class AudioAmbientEx : MonoBehaviour {
	private float count_ = 0;
	void Update () {
		if( count_ < 0f ) {
			if(audio) {
				audio.PlayOneShot( audio.clip );
				// A clip of 3 s waits 1.5 to 2.5 s, so each shot starts before the last one ends.
				if( audio.clip.length > 1f ) {
					count_ = UnityEngine.Random.Range( audio.clip.length -1.5f , audio.clip.length - 0.5f );
				}else{
					count_ = UnityEngine.Random.Range( 0.0f , 1.0f );
				}
			}
		}
		else {
			count_ -= Time.deltaTime;
		}
	}
}
