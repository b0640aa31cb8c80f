/*
 * Binds a CPK archive from the streaming assets folder and plays background music from it through
 * a CRI Atom player. Start puts mMode in STATE_BIND_CPK and Update calls mMode.Proc every frame,
 * while the methods named after each STATE hold that state's work: bind, create the player, then
 * wait. BindCpk runs as a coroutine and stores bindId only on success, and isLoadEnd becomes true
 * in STATE_WAIT. play, stop, pause and setVolume do nothing until the player exists.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;

public class AdxManager : MonoBehaviour {

	private CriFsBinder binder;
	/// <summary>
	/// Zero means nothing is bound; UnbindCpk and STATE_BIND_CPK_Proc both test for it.
	/// </summary>
	private uint bindId = 0;
	private string localCpkFilePath;
	private CriAtomExPlayer mAtomPlayer;
	private CriAtomExPlayback mAtomPlaybak;
	private bool mIsLoadEnd =false;

	private Util.Mode<AdxManager, STATE> mMode;
	private enum STATE {
		STATE_BIND_CPK = 0,
		STATE_LOAD_CPK,
		STATE_WAIT,
	}
	
	void Start(){
		mMode = new Util.Mode<AdxManager, STATE>(this);
		mMode.Set(STATE.STATE_BIND_CPK);
	}
	
	void Update(){
		mMode.Proc();
	}


	void OnDestroy()
	{
		if (binder != null)
		{
			binder.Dispose();
			binder = null;
		}
	}
	
	private IEnumerator BindCpk(string path, int cursor)
	{
		UnbindCpk();
		
		CriFsBindRequest request = CriFsUtility.BindCpk(binder, path);
		yield return request.WaitForDone(this);
		
		if (request.error == null)
		{
			bindId = request.bindId;
			Debug.Log("Completed to bind CPK. (path=" + path + ")");
		}
		else
		{
			// On failure bindId stays 0, so STATE_BIND_CPK_Proc never advances and isLoadEnd stays
			// false.
			bindId = 0;
			Debug.LogWarning("Failed to bind CPK. (path=" + path + ")");
		}
	}
	
	private void UnbindCpk()
	{
		if (bindId > 0)
		{
			CriFsBinder.Unbind(bindId);
			bindId = 0;
		}
	}
	
	
	private void STATE_BIND_CPK_Init()
	{
		binder = new CriFsBinder();
		localCpkFilePath = System.IO.Path.Combine(CriWare.streamingAssetsPath, "CPK/GachiDama.cpk");
		StartCoroutine(BindCpk(localCpkFilePath, 1));
	}
	
	private void STATE_BIND_CPK_Proc()
	{
		if (bindId != 0)
		{
			mMode.Set(STATE.STATE_LOAD_CPK);
		}
	}
	
	
	private void STATE_LOAD_CPK_Init()
	{
		mAtomPlayer = new CriAtomExPlayer(256, 2);
		mAtomPlayer.SetFormat(CriAtomEx.Format.HCA);
	}
	
	private void STATE_LOAD_CPK_Proc()
	{
		mMode.Set(STATE.STATE_WAIT);
	}
	

	
	private void STATE_WAIT_Init()
	{
		mIsLoadEnd = true;
	}

	public bool isLoadEnd() {
		return mIsLoadEnd;
	}


	
	void OnDisable()
	{
		UnbindCpk();
		if (binder != null) {
			binder.Dispose();
		}
		binder = null;
		
		if (mAtomPlayer != null) {
			mAtomPlayer.Dispose();
		}
	}

	public void mute(bool isMute) {
		// Muting sets volume to exactly 0 or 1, replacing any level set earlier through setVolume.
		float v = isMute ? 0.0f : 1.0f;
		setVolume (v);
	}
	
	//volume
	public void setVolume(float vol) {
		if (mAtomPlayer != null) {
			mAtomPlayer.SetVolume(vol);
			// Update pushes the new volume onto the playback already started by play.
			mAtomPlayer.Update(mAtomPlaybak);
		}
	}
	
	public void play(AudioDB.BGM id) {
		// Stopping first leaves one track playing; the file name from AudioDB is resolved inside
		// the bound binder.
		stop();

		if (mAtomPlayer != null) {
			mAtomPlayer.SetFile(binder, AudioDB.getFileName(id));
			mAtomPlaybak = mAtomPlayer.Start();
		}
	}
	
	public void stop() {
		if (mAtomPlayer != null) {
			mAtomPlayer.Stop();
		}
	}
	
	public void pause(bool isPause) {
		if (mAtomPlayer != null) {
			if (isPause) {
				mAtomPlayer.Pause();
			}
			else {
				mAtomPlayer.Resume(CriAtomEx.ResumeMode.PausedPlayback);
			}
		}
	}
}
