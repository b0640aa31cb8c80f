/*
 * Shows the code input list page in a web view sized like the guild view and lets the page
 * navigate through a single "jump" call. Start creates the view, and EndWeb tears it down once
 * mCloseWeb is set, which only OnDestroy does in this class.
 */
using UnityEngine;
using System;
using System.Collections;
using Dorbetor;
using Ralnezo;

public class CodeInputPanelController : MonoBehaviour {
	private bool mInitWeb;
	private bool mCloseWeb;
	public Rect window_size = new Rect(0.0f, 0.0f, 640.0f, 980.0f);

	// Use this for initialization
	void Start () {
		InitWeb ();
	}
	
	// Update is called once per frame
	void Update () {
		EndWeb ();
	}

	void OnDestroy()
	{
		if (mCloseWeb == false)
		{
			mCloseWeb = true;
		}
		EndWeb ();
	}
	
	void InitWeb()
	{
		if (mInitWeb == true)
		{
			return;
		}
		Hashtable ht = new Hashtable ();
		JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref ht);
		ht = SessionData.SetMasterVersion(ht);
		string param = NetworkSecurity.JsonEncode (ht, Security.Mode.X_OR);

		float height = GameContext.instance.mMainPanel.screenSize;
		string url = MonoBehaviourSingleton<ServerManager>.GetInstance ().BaseUrl + "atom/inputCodeList/" + param;
		AppDebug.Log (url);
		Rect w = new Rect (window_size.x, window_size.y, window_size.width, height + window_size.height);
		w = GameContext.instance.convertRect (w);
		WebGUI.Init (url, w);
		WebGUI.addFunction ("jump", jump);
		mInitWeb = true;
	}
	
	void EndWeb()
	{
		if ((mInitWeb == true) && (mCloseWeb == true))
		{
			AppDebug.Log("CodeInputPanelController Destroy:" + mCloseWeb.ToString());
			mCloseWeb = false;
			WebGUI.delFunction ("jump");
			WebGUI.Destroy ();
			mInitWeb = false;
		}
	}

	Hashtable jump(ArrayList args)
	{
		if (args.Count > 0) 
		{
			string arg = args [0] as string;
			if (!string.IsNullOrEmpty(arg))
			{
				if (arg.Contains("http://") || arg.Contains("https://"))
				{
					Application.OpenURL(arg);
				}
				else
				{
					PanelState._Stat stat = PanelState._Stat._null;
					try
					{
						// The parse ignores case; an unknown name throws and is logged, stat stays
						// _null and no jump happens.
						stat = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), arg, true);
					}
					catch(Exception e)
					{
                        AppDebug.LogError(e.ToString());
					}
					if (stat != PanelState._Stat._null) 
					{
						GameContext.instance.getMainScreenScript().jumpPanel(stat);
					}
				}
			}
		}
		return null;
	}
}
