using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContentsModule : ServerModuleBase, IServerModule
{
	private WWW request = null;
	public WWW Request { get { return request; } }

	private Exception exception = null;
	public Exception Exception { get { return exception; } }

	public ContentsModule(string page)
		: base(page)
	{
	}

	public override string ManagerControlKey
	{
		get
		{
			// Adding the instance hash code makes the key differ per instance, so several requests
			// for the same page can be queued side by side.
			return base.ManagerControlKey + GetHashCode();
		}
	}

	private long start_time = 0;
	private long timeout = 30;
	public IEnumerator SetRequest(string _baseUri, ServerManager.OnLoadEndDelegate endfunc)
	{
		System.Uri pageUri = new System.Uri(requestUri);
		if (pageUri.AbsoluteUri.Contains("http://") ||
			pageUri.AbsoluteUri.Contains("https://"))
		{
			request = new WWW(pageUri.AbsoluteUri);

			DateTime st = DOCMTimeUtil.getLocalNow();
			AppDebug.Log(st.ToString());
			this.start_time = st.Ticks;
			// 30 s is 300,000,000 ticks of 100 ns, added to the start time.
			long timeoutlimit = start_time + TimeSpan.FromSeconds(timeout).Ticks;
			st = new DateTime(timeoutlimit);
			AppDebug.Log(st.ToString());
            while (Request.isDone == false)
			{
				yield return new WaitForEndOfFrame();
				long now = DOCMTimeUtil.getLocalNow().Ticks;
                if (timeoutlimit < now)
                {
                    st = new DateTime(now);
                    AppDebug.Log(st.ToString());
                    exception = new Exception("timeout");
                    break;
                }
			}
		}
		else
		{
			exception = new Exception("not connected");
		}

		// A WWW error replaces any timeout exception set above.
		if (Request != null && Request.error != null && Request.error.Length > 0)
		{
			exception = new Exception(Request.error);
		}

		while (OnLoadEnd(this) == false)
		{
			yield return new WaitForEndOfFrame();
		}
		endfunc(this);
		request = null;
	}

	public override bool Abort()
	{
		if (request != null)
		{
			request.Dispose();
		}
		request = null;

		if (base.Abort()) return true;
		return false;
	}

	/// <summary>
	/// Marks the result as a pause cancel and calls the callback once, without waiting for it to
	/// return true.
	/// </summary>
	public override void onPauseCancel()
	{
		exception = new Exception("OnPauseException");
		OnLoadEnd(this);
	}

	bool IServerModule.OnLoadEnd(IServerModule mofule)
	{
		return OnLoadEnd(mofule);
	}
}
