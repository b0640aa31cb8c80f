/*
 * Spawns audio prefabs as children of this object and tracks them in one of two ways, chosen by
 * m_is_se: as music in a dictionary keyed by clip name, or as effects in a first-in-first-out
 * queue capped at m_array_max. play instantiates a prefab, registers it through AddTable and
 * parents it. The name-based calls act only in music mode. allStop empties whichever store is in
 * use and calls stop on each entry's AudioCtrl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//! サウンドパック管理クラス
public class AudioManager : MonoBehaviour
{

	//! SEのとき true
	public bool m_is_se = false;
	//! 同時発音数
	public int m_array_max = 10;

	//! 音源ハッシュテーブル
	private Dictionary<string,GameObject>	m_audio_table = new Dictionary<string,GameObject>();
	//! 音源キュー
	private Queue<GameObject>	m_audio_queue = new Queue<GameObject>();

	//! オーディオ効果再生
	public GameObject play(GameObject audio_prefab,float pitch)
	{
		//インスタンス生成
		GameObject obj = (GameObject)Instantiate(audio_prefab);
		
		AddTable(obj,pitch);

		//階層化
		obj.transform.parent = transform;
		
		return obj;
	}

	//! オーディオをテーブルに加える
	private void AddTable(GameObject audio,float pitch)
	{
		//コンポーネント取得
		AudioSource source	= audio.GetComponent<AudioSource>();
		AudioCtrl	ctrl	= audio.GetComponent<AudioCtrl>();

		source.pitch = pitch;
		//強制終了
		if( !source || !ctrl )
			return;




		//登録
		if( !m_is_se )
		{
			//管理登録数をオーバー
			if( m_array_max <= m_audio_table.Count )
				return;

			//オブジェクト登録
			audio.name = source.clip.name;//クリップ名登録
			GameObject old_obj = null;
			// Music mode keeps one entry per clip name, so playing the same clip again stops the
			// earlier object and overwrites its slot. The capacity check runs first, so with
			// m_array_max 10 and 10 entries even a same-name replacement is not registered.
			if( m_audio_table.TryGetValue(audio.name,out old_obj) && old_obj )
				old_obj.GetComponent<AudioCtrl>().stop();
			m_audio_table[audio.name] = audio;
		}
		else
		{
			//管理登録数をオーバー
			if( m_array_max <= m_audio_queue.Count )
			{
				//先頭削除
				GameObject first_obj = m_audio_queue.Dequeue();
				AudioCtrl first_ctrl	= first_obj.GetComponent<AudioCtrl>();
				first_ctrl.stop();
			}
			// Once the queue holds m_array_max objects, the oldest is dequeued and stopped before
			// the new one is added. With the default 10, the 11th play stops the first.
			m_audio_queue.Enqueue(audio);
		}

	}

	// オーディオ取得
	public GameObject getAudio(string audio_name)
	{
		//情報見つけた時以外は NULL
		GameObject	obj	= null;

		//音源情報取得
		if( !m_is_se )
		{
			m_audio_table.TryGetValue(audio_name,out obj);
		}

		//オーディオ返却 
		return obj;
	}

	//　フェードインスタート
	public void startFadeIn(string audio_name)
	{
		if( !m_is_se )
		{
			//BGMのとき
			GameObject	bgm_obj = null;
			
			//音源情報取得
			if(m_audio_table.TryGetValue(audio_name,out bgm_obj))
			{
				AudioCtrl ctrl		= bgm_obj.GetComponent<AudioCtrl>();
				ctrl.startFadeIn();
			}
		}
	}

	//　フェードアウトスタート
	public void startFadeOut(string audio_name)
	{
		if( !m_is_se )
		{
			//BGMのとき
			GameObject	bgm_obj = null;
			
			//音源情報取得
			if(m_audio_table.TryGetValue(audio_name,out bgm_obj))
			{
				//テーブルから削除
				m_audio_table.Remove(audio_name);
				
				// The entry is removed before the fade starts, so getAudio and stop no longer find
				// the name while it fades out; startFadeIn leaves its entry in place.
				AudioCtrl ctrl		= bgm_obj.GetComponent<AudioCtrl>();
				ctrl.startFadeOut();
			}
		}
	}

	//　オーディオ停止
	public void stop(string audio_name)
	{
		if( !m_is_se )
		{
			//BGMのとき
			GameObject	bgm_obj = null;
			
			//音源情報取得
			if(m_audio_table.TryGetValue(audio_name,out bgm_obj))
			{
				//テーブルから削除
				m_audio_table.Remove(audio_name);
				
				AudioCtrl ctrl		= bgm_obj.GetComponent<AudioCtrl>();
				ctrl.stop();
			}
		}
	}

	//　全オーディオ停止
	public void allStop()
	{
		if( !m_is_se )
		{
			List<GameObject> objs = new List<GameObject>(m_audio_table.Values);

			//テーブルから削除
			m_audio_table.Clear();

			foreach(GameObject obj in objs)
			{
				AudioCtrl ctrl = obj.GetComponent<AudioCtrl>();
				ctrl.stop();
			}
		}
		else
		{
			while( m_audio_queue.Count != 0 )
			{
				GameObject obj = m_audio_queue.Dequeue();
				AudioCtrl ctrl = obj.GetComponent<AudioCtrl>();
				ctrl.stop();
			}
		}
	}
}
