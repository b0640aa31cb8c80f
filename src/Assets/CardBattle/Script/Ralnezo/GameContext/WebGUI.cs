using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The game's web view: opens a page of the server in the native web view; a link of the page naming a registered function calls it
public class WebGUI
{
	public delegate Hashtable callfromjs(ArrayList args);
	public delegate void AppInitCallBack();
	public delegate void EndFunction(int code);

	public static AppInitCallBack _app_init_calcack;
	public static float g_Width;
	public static float g_Height;

	static Dictionary<string, callfromjs> sFunctions = new Dictionary<string, callfromjs>();
	static EndFunction sOnEnd;
	static NativeWebView sView;
	static bool sVisible = true;
	static bool sScroll = true;

	/// <summary>
	/// Closes any view already open, so at most one page is shown at a time. The init callback runs
	/// before the new view is opened.
	/// </summary>
	public static void Init(string url, Rect rect)
	{
		if (sView != null)
		{
			sView.Close();
		}
		sVisible = true;
		if (_app_init_calcack != null)
		{
			_app_init_calcack();
		}
		sView = NativeWebView.Open(url, rect);
		sView.OnCall = onCall;
		sView.OnLoaded = onLoaded;
	}

	public static void Reload()
	{
		if (sView != null)
		{
			sView.Reload();
		}
	}

	public static void Destroy()
	{
		if (sView != null)
		{
			sView.Close();
			sView = null;
		}
	}

	/// <summary>
	/// A second function registered under the same name replaces the first.
	/// </summary>
	public static void addFunction(string name, callfromjs func)
	{
		sFunctions[name] = func;
	}

	public static void delFunction(string name)
	{
		sFunctions.Remove(name);
	}

	// the page's load result: the HTTP status, or -1 when the page could not be reached
	public static void addOnEnd(EndFunction func)
	{
		sOnEnd = func;
	}

	public static void clearCallBack()
	{
		// This also drops the load-end handler, so later page loads report to nobody until
		// addOnEnd is called again.
		sFunctions.Clear();
		sOnEnd = null;
	}

	public static void visible(bool show)
	{
		sVisible = show;
	}

	public static void setScroll(bool scroll)
	{
		sScroll = scroll;
	}

	// a link "game:FUNC?a&b" calls FUNC with the arguments a and b (URL-decoded)
	static void onCall(string name, string argText)
	{
		callfromjs func;
		// An unknown name, or one registered as null, is logged and ignored.
		if (sFunctions.TryGetValue(name, out func) == false || func == null)
		{
			Debug.LogWarning("WebGUI: no function " + name);
			return;
		}
		ArrayList args = new ArrayList();
		if (string.IsNullOrEmpty(argText) == false)
		{
			// '+' becomes a space before unescaping, so "x&y+z%21" gives ["x", "y z!"] and a
			// literal plus must arrive as %2B. The function's returned table is dropped.
			foreach (string part in argText.Split('&'))
			{
				args.Add(Uri.UnescapeDataString(part.Replace('+', ' ')));
			}
		}
		func(args);
	}

	static void onLoaded(string url, int status)
	{
		if (sOnEnd == null)
		{
			return;
		}
		// A status of zero or below is reported as -1.
		sOnEnd(status > 0 ? status : -1);
	}
}
