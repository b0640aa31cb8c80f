// The game's own HTTP transport (Dorbetor framework) over the engine's WWW, run as a coroutine of ServerManager.
using System;
using System.Collections;
using UnityEngine;

namespace Dorbetor
{
	/// <summary>
	/// Connect queues Run as a coroutine on ServerManager, so a ServerManager instance must exist.
	/// Results reach the handler only through its loaded and error callbacks.
	/// </summary>
	public class UniWebConnector : HttpConnector
	{
		private const float DEFAULT_TIMEOUT = 60.0f;

		public UniWebConnector(HttpHandler handler)
			: base(handler)
		{
		}

		public static HttpConnector Factory(HttpHandler handler)
		{
			return new UniWebConnector(handler);
		}

		public override void Connect(string url)
		{
			MonoBehaviourSingleton<ServerManager>.GetInstance().StartCoroutine(Run(url));
		}

		private IEnumerator Run(string url)
		{
			// Waits one frame, so the request starts after the caller's code for this frame has
			// run.
			yield return null;
			WWW www = null;
			try
			{
				// Resolve throws when base_url is not an absolute address; that exception, like
				// one from the WWW constructor, is caught and ends as error 400.
				url = Http.Resolve(url);
				if (mHandler.method == HttpHandler.Method.POST)
				{
					WWWForm form = new WWWForm();
					if (mHandler.post != null)
					{
						foreach (var pair in mHandler.post)
						{
							form.AddField(pair.Key, pair.Value);
						}
					}
					www = new WWW(url, form);
				}
				else
				{
					www = new WWW(url);
				}
			}
			catch (Exception e)
			{
				Log.e("UniWebConnector: " + e.Message);
			}
			if (www == null)
			{
				OnError(400);
				yield break;
			}
			// The deadline is checked once per frame; passing it disposes the download and reports
			// 408.
			DateTime limit = DateTime.Now.AddSeconds(mHandler.timeout > 0 ? mHandler.timeout : DEFAULT_TIMEOUT);
			while (!www.isDone)
			{
				if (DateTime.Now > limit)
				{
					www.Dispose();
					OnError(408);
					yield break;
				}
				yield return null;
			}
			string error = www.error;
			byte[] data = string.IsNullOrEmpty(error) ? www.bytes : null;
			www.Dispose();
			// An error text that opens with a status reports that status; any other error reports
			// 400. On success the body is passed on, as an empty array if there was none.
			if (!string.IsNullOrEmpty(error))
			{
				int status = HTTP.Response.StatusFromError(error);
				OnError(status > 0 ? status : 400);
				yield break;
			}
			OnLoaded(data ?? new byte[0]);
		}
	}
}
