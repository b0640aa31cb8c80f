// The game's own HTTP layer (namespace HTTP): one request, carried out by the engine's WWW.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HTTP
{
	/// <summary>
	/// One HTTP call: set headers, call Send, then poll isDone until it is true. If Send itself
	/// threw, exception holds the cause and response stays null.
	/// </summary>
	public class Request
	{
		public string method = "GET";
		public Uri uri;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public Response response = null;
		public Exception exception = null;
		public RequestState state = RequestState.Waiting;

		private WWW mWWW = null;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		// True once the answer (or a failure) is in; the answer is then in response.
		public bool isDone
		{
			// Polling is what completes the request: the first poll that finds the WWW done runs
			// Finish, so response stays null until isDone is read.
			get
			{
				if (state == RequestState.Done || state == RequestState.Timeout)
				{
					return true;
				}
				if (mWWW == null || !mWWW.isDone)
				{
					return false;
				}
				Finish();
				return true;
			}
		}

		public void Send()
		{
			state = RequestState.Reading;
			try
			{
				// A non-null empty body makes WWW send a POST; a null body makes it a GET.
				mWWW = new WWW(uri.AbsoluteUri, method == "POST" ? new byte[0] : null, headers);
			}
			catch (Exception e)
			{
				exception = e;
				state = RequestState.Done;
			}
		}

		public void Abort()
		{
			if (mWWW != null)
			{
				mWWW.Dispose();
				mWWW = null;
			}
			// A finished request stays Done; any other request becomes Timeout, including one that
			// was never sent.
			if (state != RequestState.Done)
			{
				state = RequestState.Timeout;
			}
		}

		private void Finish()
		{
			WWW www = mWWW;
			mWWW = null;
			response = new Response(this);
			response.status = 200;
			string error = www.error;
			// An error text starting with a status, such as "404 Not Found", becomes that status
			// with no exception. Any other error sets exception and status 0.
			if (!string.IsNullOrEmpty(error))
			{
				int status = Response.StatusFromError(error);
				if (status > 0)
				{
					response.status = status;
				}
				else
				{
					exception = new Exception(error);
					response.status = 0;
				}
			}
			byte[] bytes = null;
			// Reading bytes can throw after a failure; the response then holds an empty array.
			try
			{
				bytes = www.bytes;
			}
			catch (Exception)
			{
			}
			response.bytes = bytes ?? new byte[0];
			www.Dispose();
			state = RequestState.Done;
		}
	}
}
