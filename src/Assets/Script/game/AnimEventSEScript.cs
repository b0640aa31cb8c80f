/*
 * Plays sound effects through a pool of four AudioSources that Awake adds to this object. Plays
 * rotate through the pool so up to four clips can overlap, and each play is muted when the game
 * context's SE setting is off.
 */
using UnityEngine;

public class AnimEventSEScript : MonoBehaviour
{
	AudioClip m_a;
	
	int mID = 0;
	AudioSource[] mAudio = new AudioSource[4];
	void Awake()
	{
		for(int i=0;mAudio.Length > i;i++){
			mAudio[i] = gameObject.AddComponent("AudioSource") as AudioSource;
			// surpress wake up sound
			mAudio[i].playOnAwake = false;
		}
	}

	public void Init()
	{
	}

	public void StopSound()
	{
		for(int i=0;mAudio.Length > i;i++){
			mAudio[i].Stop();
		}
	}

	public void PlaySound(AudioClip a)
	{
		if(a){
			mAudio[mID].clip = a;
			mAudio[mID].Play();
			if(GameContext.Exists()){
				mAudio[mID].mute = !GameContext.instance.mConfig._se;
			}
            // Advances the round-robin index. After index 3 it wraps to 0, so a fifth PlaySound
            // reuses the first source and cuts off whatever it was playing.
            mID++;
            if(mID >= mAudio.Length){
                mID = 0;
            }
		}
	}
    
    /// <summary>
    /// Loads a clip into the current source without playing it or advancing mID, so a following
    /// PlayRandom plays that same source.
    /// </summary>
    public void AddSource(AudioClip a){
        if(a){
            mAudio[mID].clip = a;
        }
    }
	
	public void PlayRandom()
	{
        mAudio[mID].Play();
        if(GameContext.Exists()){
            mAudio[mID].mute = !GameContext.instance.mConfig._se;
        }	
    }
}
