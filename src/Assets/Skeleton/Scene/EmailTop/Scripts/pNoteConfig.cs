/*
 * Runs a one-shot update of the push notification settings as a state machine that advances once
 * per frame. start() stores the requested news and event flags and arms PUSH_INVALID, which then
 * moves to PUSH_SEND_REGIST. With at least one flag on, the device is registered through pNote,
 * then the news tag and the event tag are each sent as 1 or 0. With both flags off, the device
 * token is unregistered instead and no tags are sent. A failed request shows dialog 161, where one
 * button retries and the other leads to PUSH_ERROR, which restores the flags saved in the config.
 * The success and error paths both pass through PUSH_WAIT to PUSH_END, where isEnd() turns true
 * and Result() hands back the flags.
 */
using System;
using UnityEngine;
using Master;

public class pNoteConfig : MonoBehaviourSingleton<pNoteConfig> {

	// ===========================================================
	// public - 外部から操作するメソッドです -
	// ===========================================================

	// 登録
	public static void start(bool news_flag, bool event_flag, bool use_indicator)
	{
		// Calling this while a run is in progress sends the machine back to PUSH_INVALID, so the
		// sequence restarts with the new flags.
		MonoBehaviourSingleton<pNoteConfig>.GetInstance().Regist(news_flag, event_flag, use_indicator);
	}

	// 終わってる？
	public static bool isEnd()
	{
		// With no instance there is nothing to wait for, so callers see the work as finished.
		if (!MonoBehaviourSingleton<pNoteConfig>.IsInstance())
			return true;

		return MonoBehaviourSingleton<pNoteConfig>.GetInstance().isEndMode();
	}

	// 完了
	public static void Result(out bool news_flag, out bool event_flag)
	{
		// Until PUSH_ERROR runs, these are the requested flags; after an error they are the values
		// saved in the config.
		MonoBehaviourSingleton<pNoteConfig>.GetInstance().GetResult(out news_flag, out event_flag);
	}

// ==============================
//       privateメソッドここから
// ==============================

	// ===========================================================
	// Mono - unityの中のシステム的なメソッドです -
	// ===========================================================
	protected override void PostAwake ()
	{
		// The public methods named after a STATE with an _Init or _Proc suffix are the per-state
		// handlers for this Mode.
		mMode = new global::Util.Mode<pNoteConfig, STATE>( this );
		mMode.Set( STATE.PUSH_INVALID );
	}

	void Start () {
		// The saved config values are captured once, at Start, so that PUSH_ERROR can roll back to
		// them.
		_pushNewsRec		= GameContext.instance.mConfig._pushNews;
		_pushEventRec		= GameContext.instance.mConfig._pushEvent;
	}

	void Update () {
		mMode.Proc();
	}

	// ===========================================================
	// このオブジェクトのメソッド - _で始まる -
	// ===========================================================
	#region 開始

		private void Regist (bool news_flag, bool event_flag, bool _use_indicator)
		{
			mIsPNSnewsEnable = news_flag;
			mIsPNSeventEnable = event_flag;
			use_indicator = _use_indicator;
			regist_flag = true;
			// PUSH_INVALID_Proc waits on regist_flag; forcing PUSH_INVALID here means a call made
			// in another state restarts the sequence rather than being ignored.
			if (mMode.EnumMode != STATE.PUSH_INVALID)
			{
				mMode.Set( STATE.PUSH_INVALID );
			}
		}
		#endregion

		#region 終了待ち
		private bool isEndMode()
		{
			if (mMode.EnumMode == STATE.PUSH_END)
			{
				return true;
			}

			return false;;
		}
		#endregion

		#region 処理完了
		private void GetResult(out bool news_flag, out bool event_flag)
		{
			news_flag = mIsPNSnewsEnable;
			event_flag = mIsPNSeventEnable;
		}
		#endregion

	//! 無効
	public void PUSH_INVALID_Proc()
	{
		// Clearing the flag consumes the request, so registration starts once per start() call.
		if (regist_flag == true)
		{
			regist_flag = false;

			mMode.Set( STATE.PUSH_SEND_REGIST );
		}
	}

	public void PUSH_ERROR_Init()
	{
		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		Debug.Log("PUSH_ERROR");
		// push失敗したのでDBに保存された状態のconfig情報に置き換える
		mIsPNSnewsEnable	= _pushNewsRec;
		mIsPNSeventEnable	= _pushEventRec;

		// pNote is told the request timed out, guarded because no pNote instance may exist.
		if ( pNote.IsInstance() )
			pNote.GetInstance().TimeOut();

		// Going through PUSH_WAIT gives the error path the same exit to PUSH_END as the success
		// path.
		mMode.Set( STATE.PUSH_WAIT );
	}

	public void PUSH_WAIT_Init()
	{
		// On success paths, this is where the indicator shown by PUSH_SEND_REGIST_Init is hidden.
		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		Debug.Log("PUSH_WAIT");
			mMode.Set( STATE.PUSH_END );
	}

	public void PUSH_SEND_REGIST_Init()
	{
		if (use_indicator)
		{
			ConnectingScreen.ShowIndicator();
		}

		Debug.Log("PUSH_SEND_REGIST");

		// Both flags off means no notifications are wanted, so the device is unregistered and no
		// tags are sent.
		if ((mIsPNSeventEnable == false) && (mIsPNSnewsEnable == false))
		{
			mMode.Set( STATE.PUSH_SEND_UNREGIST );
			return;
		}
		// The retry button calls this method directly while the state stays PUSH_SEND_REGIST, so
		// each retry resets the error flag and restarts the 40-second window.
		error_recieved = false;
		request_time = DOCMTimeUtil.getLocalNow();
		pNote.GetInstance().pushAprove(MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID, GameContext.instance.mPlayerData.PublicId, new pNote.SendEndCallBack( PUSH_SEND_REGIST_Success ), new pNote.SendErrorCallBack( PUSH_SEND_REGIST_Error ));
	}

	public void PUSH_SEND_REGIST_Proc()
	{
		// Once an error is reported the dialog is up, so the timeout must not fire again on every
		// frame; the first frame after request_time plus 40 seconds reports it once.
		if (error_recieved == false)
		{
			DateTime now = DOCMTimeUtil.getLocalNow();

			if (now > request_time.AddSeconds(40))
			{
				PUSH_SEND_REGIST_Error(pNote.STATUS.REGISTOR_SENDING, "mine timeout");
			}
		}
	}

	private void PUSH_SEND_REGIST_Success(pNote.STATUS status)
	{
		Debug.Log("PUSH_SEND_REGIST SUCCESS");
		mMode.Set(STATE.PUSH_SEND_NEWS_TAG);
	}

	/// <summary>
	/// The indicator is hidden before the dialog opens. Button 0 re-sends through
	/// PUSH_SEND_REGIST_Init and button 1 moves to PUSH_ERROR, each deferred through
	/// SetNextCallBack.
	/// </summary>
	private void PUSH_SEND_REGIST_Error(pNote.STATUS state, string error_message)
	{
		Debug.Log("PUSH_SEND_REGIST ERROR:"+error_message);

		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		CommonDialog.GetInstance().SetButton0_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						PUSH_SEND_REGIST_Init();
					}
				);
				return -1;
			}
			);
		CommonDialog.GetInstance().SetButton1_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_ERROR );
					}
				);
				return -1;
			}
			);
		CommonDialog.GetInstance().Show(161);
		// Setting this flag stops the Proc timeout check from this frame on.
		error_recieved = true;
	}

	private void SystemError(pNote.STATUS state, string message)
	{
		mMode.Set(STATE.PUSH_ERROR);
	}

	/// <summary>
	/// Unregistering has its own timeout and dialog; the indicator is not shown here because
	/// PUSH_SEND_REGIST_Init already showed it before switching to this state.
	/// </summary>
	public void PUSH_SEND_UNREGIST_Init()
	{
		Debug.Log("PUSH_SEND_UNREGIST");

		error_recieved = false;
		request_time = DOCMTimeUtil.getLocalNow();
		pNote.GetInstance().unRegistDeviceToken(new pNote.SendEndCallBack( PUSH_SEND_UNREGIST_Success ), new pNote.SendErrorCallBack( PUSH_SEND_UNREGIST_Error ));
	}

	public void PUSH_SEND_UNREGIST_Proc()
	{
		if (error_recieved == false)
		{
			DateTime now = DOCMTimeUtil.getLocalNow();

			if (now > request_time.AddSeconds(40))
			{
				PUSH_SEND_UNREGIST_Error(pNote.STATUS.UNREGISTOR_SENDING, "timeout");
			}
		}
	}

	private void PUSH_SEND_UNREGIST_Success(pNote.STATUS status)
	{
		Debug.Log("PUSH_SEND_UNREGIST SUCCESS");
		// Unregistering sends no tags, so success goes straight to PUSH_WAIT.
		mMode.Set(STATE.PUSH_WAIT);
	}

	private void PUSH_SEND_UNREGIST_Error(pNote.STATUS state, string error_message)
	{
		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		CommonDialog.GetInstance().SetButton0_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						PUSH_SEND_UNREGIST_Init();
					}
				);
				return -1;
			}
			);
		CommonDialog.GetInstance().SetButton1_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_ERROR );
					}
				);
				return -1;
			}
		);
		CommonDialog.GetInstance().Show(161);
		error_recieved = true;
	}

	public void PUSH_SEND_NEWS_TAG_Init()
	{
		Debug.Log("PUSH_SEND_NEWS_TAG");

		// Sends 1 when news is enabled and 0 when it is not; success chains on to the event tag.
		pNote.GetInstance().RegistTag(
			(int)pNote.PUSH_TAG.NEWS
			, mIsPNSnewsEnable == true ? 1 : 0
			, new pNote.SendEndCallBack( PUSH_SEND_NEWS_TAG_Success )
			, new pNote.SendErrorCallBack( PUSH_SEND_NEWS_TAG_Error )
		);
	}

	private void PUSH_SEND_NEWS_TAG_Success(pNote.STATUS status)
	{
		Debug.Log("PUSH_SEND_NEWS_TAG SUCCESS");
		mMode.Set( STATE.PUSH_SEND_EVENT_TAG );
	}

	/// <summary>
	/// Retrying a failed tag restarts from PUSH_SEND_REGIST, so the device is registered again
	/// before both tags are resent; tag states have no _Proc, so no timeout covers them.
	/// </summary>
	private void PUSH_SEND_NEWS_TAG_Error(pNote.STATUS state, string error_message)
	{
		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		CommonDialog.GetInstance().SetButton0_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_SEND_REGIST );
					}
				);
				return -1;
			}
			);
		CommonDialog.GetInstance().SetButton1_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_ERROR );
					}
				);
				return -1;
			}
		);
		CommonDialog.GetInstance().Show(161);
	}

	public void PUSH_SEND_EVENT_TAG_Init()
	{
		Debug.Log("PUSH_SEND_EVENT_TAG");

		pNote.GetInstance().RegistTag(
			(int)pNote.PUSH_TAG.EVENT
			, mIsPNSeventEnable == true ? 1 : 0
			, new pNote.SendEndCallBack( PUSH_SEND_EVENT_TAG_Success )
			, new pNote.SendErrorCallBack( PUSH_SEND_EVENT_TAG_Error )
		);
	}

	private void PUSH_SEND_EVENT_TAG_Success(pNote.STATUS status)
	{
		Debug.Log("PUSH_SEND_EVENT_TAG SUCCESS");
		// Sending the event tag is the last step of the register path.
		mMode.Set(STATE.PUSH_WAIT);
	}

	private void PUSH_SEND_EVENT_TAG_Error(pNote.STATUS state, string error_message)
	{
		if (use_indicator)
		{
			ConnectingScreen.HideIndicator();
		}

		CommonDialog.GetInstance().SetButton0_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_SEND_REGIST );
					}
				);
				return -1;
			}
			);
		CommonDialog.GetInstance().SetButton1_CallBack(
			() =>
			{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>
					{
						mMode.Set( STATE.PUSH_ERROR );
					}
				);
				return -1;
			}
		);
		CommonDialog.GetInstance().Show(161);
	}

	// ===========================================================
	// private - このクラスの中だけで使用するメソッドです -
	// ===========================================================
	#region モードリスト
	private enum STATE
	{
		PUSH_INVALID,//無効状態
		PUSH_WAIT,//完了待ち
		PUSH_SEND_REGIST,
		PUSH_SEND_UNREGIST,
		PUSH_SEND_NEWS_TAG,
		PUSH_SEND_EVENT_TAG,
		PUSH_ERROR,
		PUSH_END,
	};
	#endregion モードリスト
	/// <summary>
	/// Holds the current STATE, which changes through mMode.Set and is stepped by Proc in Update.
	/// </summary>
	private Util.Mode<pNoteConfig, STATE> mMode;

	private bool _pushNewsRec;
	private bool _pushEventRec;
	/// <summary>
	/// These flags are set by start, returned by Result and overwritten with the saved values on
	/// error.
	/// </summary>
	private bool mIsPNSnewsEnable;
	private bool mIsPNSeventEnable;
	private bool regist_flag = false;
	/// <summary>
	/// Stays true while an error dialog is open, which suppresses the timeout check.
	/// </summary>
	private bool error_recieved = false;
	private bool use_indicator = true;

	/// <summary>
	/// Holds the time of the last register or unregister send, which the 40-second timeout counts
	/// from.
	/// </summary>
	private DateTime request_time = DateTime.Now;
	private const int timeout = 40;
}
