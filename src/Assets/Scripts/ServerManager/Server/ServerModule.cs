using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HTTP;

/// <summary>
/// ServerManagerのモジュールです、ServerManager.Request()で呼び出し設定してください。
/// </summary>
public class ServerModule : ServerModuleBase, IServerModule
{
	public delegate bool InterruptCallBack(ServerModule module);
	public const int INTERRUPTERR_503 = 503;	// maintenance
	public const int RESFAIL_1000_UPDATE = 1000;	// "err" of a reply: the game version is out of date
	/// <summary>
	/// Static, so one interrupt callback serves every ServerModule until it is replaced.
	/// </summary>
	private static InterruptCallBack _InterruptCallBackFunction = null;

	private Request request = null;
	public Request Request { get { return request; } }

	private string mCache = string.Empty;

	public ServerModule(string page)
		: base(page)
	{
		//APIキャッシュの取得
		mCache = Dorbetor.HttpHandler.GetCache();
	}

	public ServerModule(string page, bool _showIndicator)
		: base(page, _showIndicator)
	{
		// The cache value is read when the module is built and sent later as the DorbetorCacheKey
		// header.
		mCache = Dorbetor.HttpHandler.GetCache();
	}

	public IEnumerator SetRequest(string _baseUri, ServerManager.OnLoadEndDelegate endfunc)
	{
		if (showIndicator == true)
		{
			ConnectingScreen.ShowIndicator();
		}

		if (string.IsNullOrEmpty(_baseUri))
		{
			Debug.LogError("_baseUri is null");
		}
		System.Uri baseUri = new System.Uri(_baseUri);
		System.Uri pageUri = new System.Uri(baseUri, requestUri);

		Debug.Log("[ServerManager]:request:" + pageUri.AbsoluteUri);
		request = new Request("GET", pageUri.AbsoluteUri);
		request.headers.Add("DorbetorCacheKey", mCache);
		
		if (pageUri.AbsoluteUri.Contains("file:///"))
		{
			FileInfo fileinfo = new FileInfo(pageUri.AbsolutePath);
			if (!fileinfo.Exists)
			{
				request.exception = new FileNotFoundException("file not found exception", fileinfo.FullName);
			}
			else
			{
				try
				{
					request.response = new Response(request);
					request.response.ReadFromStream(fileinfo.OpenRead());
				}
				catch (Exception ee)
				{
					request.response = null;
					request.exception = ee;
				}
			}
		}
		else
		{
			DateTime request_time = DOCMTimeUtil.getLocalNow();
			DateTime re_clone = request_time;
			request.Send();

			// Polls each frame; after 60 s the state is forced to Timeout, which getErrorcode
			// reports as 408.
			while (request.isDone == false)
			{
				DateTime now = DOCMTimeUtil.getLocalNow();
				if (now > request_time.AddSeconds(60))
				{
					request.state = RequestState.Timeout;
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		bool recive = false;
		if (_InterruptCallBackFunction != null)
		{
			recive = _InterruptCallBackFunction(this);
		}

		// When the interrupt callback returns true, the module's own callback is skipped entirely;
		// otherwise SetRequest waits a frame at a time until that callback returns true.
		if (recive == false)
		{
			while (OnLoadEnd(this) == false)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		if (showIndicator == true)
		{
			ConnectingScreen.HideIndicator();
		}
		endfunc(this);
		// request is cleared after the manager is notified, so the static helpers give meaningful
		// codes only inside the callbacks; afterwards getErrorcode returns 400.
		request = null;
	}

	public override bool Abort()
	{
		if (request != null)
		{
			request.Abort();
		}
		request = null;

		if (base.Abort()) return true;
		return false;
	}

	public override void onPauseCancel()
	{
		request.state = RequestState.Timeout;
		request.exception = new Exception("OnPauseException");
		OnLoadEnd(this);
	}

	public string ReadJson(string _baseUri, string _requestPage)
	{
		return string.Empty;
	}
	public static bool timeOut(ServerModule m)
	{
		if (m.request != null)
		{
			if (m.request.state == RequestState.Timeout)
			{
				return true;
			}
			else
			if (m.request.state == RequestState.Done)
			{
				return m.request.response != null && m.request.response.status == 408;
			}
		}
		return false;
	}

	public static bool isSuccess(ServerModule m)
	{
		int code = getErrorcode(m);
		// Counts 200 through 300 inclusive and 304 as success, so 204 passes while 301 or 408 do
		// not.
		if ((200 <= code && code <= 300) || code == 304)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the request to a code: no request gives 400, Timeout gives 408, Done with an exception
	/// gives 400, Done otherwise gives the response status, and any other state gives -1.
	/// </summary>
	public static int getErrorcode(ServerModule m)
	{
		if (m.request == null)
		{
			AppDebug.LogError("not request");
			return 400;
		}

		if (m.request.state == RequestState.Timeout)
		{
			return 408;
		}
		else if (m.request.state == RequestState.Done)
		{
			if (m.request.exception != null)
			{
				return 400;
			}
			return m.request.response.status;
		}
		else
		{
			return -1;
		}
	}

	/// <summary>
	/// 割り込み札
	/// 多重通信流れ時なんとか流れないとやってらんねー
	/// </summary>
	public static void SetInterruptCallBack(InterruptCallBack event_function)
	{
		_InterruptCallBackFunction = event_function;
	}

	bool IServerModule.OnLoadEnd(IServerModule mofule)
	{
		return OnLoadEnd(mofule);
	}
}
