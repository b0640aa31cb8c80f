/*
 * Plays the attached AudioSource as soon as it wakes and can fade its volume in or out over 0.25
 * s. changeState stores the target volumes through fade and calls Update at once, so the first
 * step happens in the same frame. A fade out ends by stopping the source and destroying the
 * GameObject; stop does the same at once.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioCtrl : MonoBehaviour
{
	public enum AUDIO_STATE
	{
		NORMAL,
		FADE_IN,
		FADE_OUT,
		STOP
	}
	
	private const float InvTime = 0.25f;
	
	private AudioSource m_audio_sourse;
	private float m_timeBuff;
	private float fromVol_;
	private float toVol_;
	
	private AUDIO_STATE state_;
	
	
	private void changeState(AUDIO_STATE state)
	{
		state_ = state;
		
		switch(state){
		case AUDIO_STATE.FADE_IN:
			fade(0.0f, 1.0f);
			Update();
			break;
		case AUDIO_STATE.FADE_OUT:
			fade(1.0f, 0.0f);
			Update();
			break;
		case AUDIO_STATE.STOP:
			m_audio_sourse.Stop();
			Destroy(this.gameObject);
			break;
		}
		
	}
	
	
	
	// Use this for initialization
	void Awake ()
	{
		m_timeBuff = 0f;
		m_audio_sourse = GetComponent<AudioSource>();
		state_ = AUDIO_STATE.NORMAL;
		
		m_audio_sourse.Play();
	}
	
	public void startFadeIn()
	{
		changeState(AUDIO_STATE.FADE_IN);
	}
	
	public void startFadeOut()
	{
		changeState(AUDIO_STATE.FADE_OUT);
	}
	
	public void stop()
	{
		changeState(AUDIO_STATE.STOP);
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(state_){
		case AUDIO_STATE.FADE_IN:
			m_timeBuff += Time.deltaTime;
			// After 0.1 s, rate is 0.4, so a fade in sets volume to 0.4; Mathf.Lerp clamps rates
			// above 1.
			float rate = m_timeBuff / InvTime;
			m_audio_sourse.volume = Mathf.Lerp(fromVol_, toVol_, rate);
			if(rate >= 1.0f) {
				m_timeBuff = 0f;
				m_audio_sourse.volume = toVol_;
				// Going back to NORMAL ends the fade; m_timeBuff was reset so a later fade starts
				// from zero.
				changeState(AUDIO_STATE.NORMAL);
             }
			break;
			
		case AUDIO_STATE.FADE_OUT:
			m_timeBuff += Time.deltaTime;
			float rate2 = m_timeBuff / InvTime;
			m_audio_sourse.volume = Mathf.Lerp(fromVol_, toVol_, rate2);
			if(rate2 >= 1.0f) {
				m_timeBuff = 0f;
				m_audio_sourse.Stop();
				// Destroying the GameObject also removes this component, so no further Update
				// runs.
				Destroy(this.gameObject);
    		}
    		break;
    	}
	}
	
	
	private void fade(float from_vol, float to_vol)
	{
		fromVol_ = from_vol;
		toVol_ = to_vol;
	}
}
