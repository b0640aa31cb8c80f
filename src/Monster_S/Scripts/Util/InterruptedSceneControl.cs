/*
 * Runs an interruptible scene in stages, moving the mode from INVALID to READY. READY waits for
 * GameContext's resolution parameters and fits every child UIRoot and Camera. It then enables the
 * PlayMakerFSM and moves to EXEC. BeginScene first passes any stored JSON argument to the
 * InterruptedSceneArgInitializerBase component. OnEnd or AllSkipClick moves to END, which may
 * request a return URL and then sets the flag IsEnd reports. Awake disables the FSM, and in this
 * class only READY_Proc enables it again, after fitting.
 */
using UnityEngine;
using System.Collections.Generic;

using HutongGames.PlayMaker.Actions;

/// <summary>
/// 中断可能なシーンのベース実装
/// </summary>
public class InterruptedSceneControl : MonoBehaviour
{
	private enum STATE
	{
		INVALID = 0,	// 無効
		READY,			// データ解決
		EXEC,			// 実行中
		END,			// 終了
	}
	
	private Util.Mode<InterruptedSceneControl, STATE> mMode;

	/// <summary>
	/// Set in Start. BeginScene uses it to choose between jumping to EXEC and only disabling the
	/// FSM.
	/// </summary>
	private bool start = false;
	private bool end = false;
	/// <summary>
	/// Null means END finishes at once. Otherwise END sends a request to this URL and finishes when
	/// the request loads.
	/// </summary>
	private string mReturnServerUrl = null;

	PlayMakerFSM mPlayMakerFsm;
	/// <summary>
	/// PlayMaker input-reading action types, collected in Awake.
	/// </summary>
	private List<System.Type> ignoreSkipActions;

	/// <summary>
	/// When this is empty, BeginScene passes no argument to the initializer.
	/// </summary>
	private string mArgJson = string.Empty;

	void Awake()
	{
		this.mMode = new Util.Mode<InterruptedSceneControl, STATE>(this);
		this.mMode.Set(STATE.INVALID);
		mPlayMakerFsm = GetComponent<PlayMakerFSM>();
		if (mPlayMakerFsm == null)
		{
			AppDebug.LogError("mPlayMakerFsm is null");
		} else {
			mPlayMakerFsm.enabled = false;
		}
		this.ignoreSkipActions = new List<System.Type>();
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.AnyKey));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetAxis));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetAxisVector));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetButton));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetButtonDown));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetButtonUp));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetKey));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetKeyDown));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetKeyUp));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetMouseButton));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetMouseButtonDown));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetMouseButtonUp));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetMouseX));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.GetMouseY));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.MouseLook));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.MouseLook2));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.MousePick));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.MousePickEvent));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.ResetInputAxes));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.ScreenPick));
		this.ignoreSkipActions.Add(typeof(HutongGames.PlayMaker.Actions.TransformInputToWorldSpace));
	}

	void Start() {
		start = true;
	}

	void Update()
	{
		mMode.Proc();
	}

	// データ準備できるの待ち
	void INVALID_Init()
	{
		// INVALID has nothing to prepare, so READY follows immediately.
		mMode.Set(STATE.READY);
	}

	void READY_Proc()
	{
		// Returns every frame until GameContext and its resolution parameters exist, with no
		// timeout.
		if(!GameContext.Exists())
		{
			return;
		}
		
		if( GameContext.instance.mResolutionParam == null ){
			return;	
		}
		
		// Passing true includes inactive children, so hidden UI is fitted too.
		var uiroots = this.GetComponentsInChildren<UIRoot>(true);
		var cameras = this.GetComponentsInChildren<Camera>(true);
		
		foreach (var uiroot in uiroots)
		{
			GameContext.instance.mResolutionParam.FitUIRoot(uiroot);
		}
		
		foreach (var camera in cameras)
		{
			GameContext.instance.mResolutionParam.FitCamera(camera);
			
			int childCount = camera.transform.childCount;
			// Only the direct children of each camera are fitted as roots, not deeper descendants.
			for ( int i = 0; i < childCount; ++i )
			{
				GameContext.instance.mResolutionParam.FitRoot(camera.transform.GetChild(i));
			}
		}
		
		// The FSM starts only after fitting, so the scene logic sees the final layout.
		mPlayMakerFsm.enabled = true;
		
		mMode.Set(STATE.EXEC);
	}
	
	// 終了待ち
	void END_Init()
	{
		if( mReturnServerUrl != null )
		{
			ServerModule prog = new ServerModule(mReturnServerUrl);
			
			// end becomes true only when the request reports load end. Until then IsEnd stays
			// false.
			prog.SetCallBackOnLoadEnd((module) => {
				this.end = true;
				return true;
			});
			
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(prog);
		} else {
			this.end = true;
		}
	}
	
	/*!
	 * 終了時にリクエストするURLの設定
	 */
	public void Initialized( string _return_server_url )
	{
		mReturnServerUrl = _return_server_url;
	}

	public void setArgJson( string json )
	{
		mArgJson = json;
	}

	/*!
	 * 説明 : シーン再生
	 */
	public void BeginScene()
	{
		// The argument is passed before the mode changes, so GachaCmController, for example,
		// already has its characters before EXEC.
		if(mArgJson != string.Empty ){
			InterruptedSceneArgInitializerBase argInitializer = GetComponent<InterruptedSceneArgInitializerBase>();
			if ( argInitializer != null )
			{
				argInitializer.InitArgJson(mArgJson);
			}
		}

		// もし、startが完了していたら、そのまま実行
		if ( start ) {
			mMode.Set(STATE.EXEC);
		}
		// まだの場合は、フラグで再生させる
		else {
			// Before Start has run, the FSM is fetched again and kept disabled, and READY_Proc
			// enables it later.
			mPlayMakerFsm = GetComponent<PlayMakerFSM>();
			if (mPlayMakerFsm != null)
			{
				mPlayMakerFsm.enabled = false;
			}
		}
	}

	/*!
	 * 説明 : シーン終了（ユーザー操作
	 */
	public void OnEnd()
	{
		mMode.Set(STATE.END);
	}

    public bool IsEnd
	{
		// True only after END_Init found no return URL or the return request's callback has run.
		get { return end; }
	}

	public void AllSkipClick()
	{
		AppDebug.Log("all skip");
		// Skipping everything ends the scene the same way OnEnd does.
		this.mMode.Set(STATE.END);
	}

	public void BackGroundClick()
	{
		AppDebug.Log("collision");
	}
}
