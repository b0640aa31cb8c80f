// The game's own one-call server request: adds the session, packs the table with the wire codec, sends it through ServerManager and hands back the decoded answer.
using System.Collections;

namespace Util
{
	/// <summary>
	/// One request at a time per instance: Start stores the module and both call-backs, and
	/// OnLoadEnd clears mModule first, so IsRequesting is true only while an answer is awaited; a
	/// second Start before the answer replaces the stored call-backs.
	/// </summary>
	public class Request
	{
		// Called with the answer when it carries "err"; true when the caller has dealt with it.
		public delegate bool ErrorDelegate(Hashtable rjsonHash);
		public delegate void RecvDelegate(Hashtable rjsonHash);

		private ServerModule mModule = null;
		private ErrorDelegate mError = null;
		private RecvDelegate mRecv = null;

		public bool IsRequesting()
		{
			return mModule != null;
		}

		public void Start(string path, Hashtable hash, ErrorDelegate error, RecvDelegate recv)
		{
			// The caller's table is cloned so the session fields added below do not end up in it;
			// a null table sends only the session fields.
			Hashtable send = hash != null ? (Hashtable)hash.Clone() : new Hashtable();
			if (GameContext.Exists() && GameContext.instance.mSession != null)
			{
				JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref send);
			}
			// The encoded table becomes its own path segment, so "shop" and "shop/" both give
			// "shop/" followed by the encoded text.
			if (!path.EndsWith("/"))
			{
				path += "/";
			}
			mError = error;
			mRecv = recv;
			string enc = NetworkSecurity.JsonEncode(send, Ralnezo.Security.Mode.X_OR);
			mModule = new ServerModule(path + enc);
			mModule.SetCallBackOnLoadEnd(OnLoadEnd);
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mModule);
		}

		private bool OnLoadEnd(IServerModule module)
		{
			ServerModule sm = module as ServerModule;
			mModule = null;
			if (sm == null)
			{
				return true;
			}
			// Any transport failure shows the network-error dialog, and neither call-back runs.
			if (sm.Request == null || sm.Request.exception != null || !ServerModule.isSuccess(sm))
			{
				AppDebug.LogWarning("Util.Request: network error " + ServerModule.getErrorcode(sm));
				CommonDialog.ShowDialog(CommonDialog.eMode.NETWORK_ERROR);
				return true;
			}
			string dec = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, sm.Request.response.Text, null);
			Hashtable reply = Dorbetor.NewJSON.JsonDecode(dec) as Hashtable;
			if (reply == null)
			{
				AppDebug.LogWarning("Util.Request: answer not readable");
				CommonDialog.ShowDialog(CommonDialog.eMode.NETWORK_ERROR);
				return true;
			}
			// A missing, null or empty "err" counts as success; a non-string value is turned into
			// text first, so the error handler always sees a string, e.g. 3 becomes "3".
			if (reply.ContainsKey("err") && reply["err"] != null && reply["err"].ToString().Length > 0)
			{
				if (!(reply["err"] is string))
				{
					reply["err"] = reply["err"].ToString();
				}
				// With no handler, or one that returns false, the network-error dialog is shown.
				bool handled = mError != null && mError(reply);
				if (!handled)
				{
					CommonDialog.ShowDialog(CommonDialog.eMode.NETWORK_ERROR);
				}
				return true;
			}
			if (mRecv != null)
			{
				mRecv(reply);
			}
			return true;
		}
	}
}
