// The game's own account client (Ralnezo framework): makes an account or logs in with the saved one and hands back the session.
using System.Collections;

namespace Ralnezo
{
	/// <summary>
	/// create and login share Send and report through ResultDelegate: ERROR when no readable answer
	/// came, FAILED when the server answered with an error (or, for login, without a sid), OK
	/// otherwise; only OK replaces session_key.
	/// </summary>
	public class CmnAccount
	{
		public enum RetMes
		{
			OK,
			FAILED,
			ERROR,
		}

		public class LoginKey
		{
			public string uuid = null;
		}

		public class SessionKey
		{
			public string sid = null;
		}

		public delegate void ResultDelegate(RetMes mes, CmnAccount account, int net_error_code);

		public const string CREATE_PATH = "createAccount/";
		public const string LOGIN_PATH = "login/";

		public LoginKey login_key = new LoginKey();
		public SessionKey session_key = null;
		/// <summary>
		/// Reset to 0 by create; holds the network code on ERROR, or the number parsed from "err"
		/// on FAILED.
		/// </summary>
		public int CreateErrorCode = 0;

		// iPhone:0, Android:1; the stand-in plays the Android build.
		public static int getPlatformInt()
		{
			return 1;
		}

		// Asks the server for a new account: its uuid and a session.
		public void create(ResultDelegate result, int timeout)
		{
			Hashtable send = new Hashtable();
			send.Add("platform", getPlatformInt());
			send.Add("os_types", DeviceInfo.DeviceString);
			CreateErrorCode = 0;
			Send(CREATE_PATH, send, (Hashtable reply, int code) =>
			{
				if (reply == null)
				{
					CreateErrorCode = code;
					result(RetMes.ERROR, this, code);
					return;
				}
				if (HasError(reply))
				{
					int err;
					// For example, "err" of "12" stores 12, while a non-numeric "err" stores the
					// network code; the result call-back still gets the network code.
					CreateErrorCode = int.TryParse(reply["err"].ToString(), out err) ? err : code;
					result(RetMes.FAILED, this, code);
					return;
				}
				// Text gives null for a missing key, so an answer without uuid or sid still
				// reports OK with null values.
				login_key.uuid = Text(reply, "uuid");
				session_key = new SessionKey();
				session_key.sid = Text(reply, "sid");
				result(RetMes.OK, this, code);
			});
		}

		// Logs in with login_key.uuid; FAILED when the server does not know it.
		public void login(ResultDelegate result, int timeout)
		{
			Hashtable send = new Hashtable();
			// login_key.uuid has to be set beforehand, by an earlier create or a saved value.
			send.Add("uuid", login_key.uuid);
			send.Add("platform", getPlatformInt());
			send.Add("os_types", DeviceInfo.DeviceString);
			Send(LOGIN_PATH, send, (Hashtable reply, int code) =>
			{
				if (reply == null)
				{
					result(RetMes.ERROR, this, code);
					return;
				}
				// An answer without a sid, or with an empty one, is treated the same as one
				// carrying "err".
				if (HasError(reply) || string.IsNullOrEmpty(Text(reply, "sid")))
				{
					result(RetMes.FAILED, this, code);
					return;
				}
				session_key = new SessionKey();
				session_key.sid = Text(reply, "sid");
				result(RetMes.OK, this, code);
			});
		}

		private delegate void ReplyDelegate(Hashtable reply, int code);

		private static void Send(string path, Hashtable send, ReplyDelegate done)
		{
			ServerModule module = new ServerModule(path + NetworkSecurity.JsonEncode(send, Security.Mode.X_OR));
			module.SetCallBackOnLoadEnd((IServerModule m) =>
			{
				ServerModule sm = m as ServerModule;
				// The code is read before the checks so both failures and answers pass it on.
				int code = ServerModule.getErrorcode(sm);
				if (sm.Request == null || sm.Request.exception != null || !ServerModule.isSuccess(sm))
				{
					done(null, code);
					return true;
				}
				string dec = Security.decrypt(Security.Mode.X_OR, sm.Request.response.Text, null);
				Hashtable reply = Dorbetor.NewJSON.JsonDecode(dec) as Hashtable;
				// An answer that decodes to no table is reported as null with code 400, so callers
				// take the same ERROR path as a network failure.
				done(reply, reply == null ? 400 : code);
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
		}

		private static bool HasError(Hashtable reply)
		{
			// For example, "err" of null or "" is no error, while 0 is one, since its text "0" is
			// not empty.
			return reply.ContainsKey("err") && reply["err"] != null && reply["err"].ToString().Length > 0;
		}

		private static string Text(Hashtable reply, string key)
		{
			return reply.ContainsKey(key) && reply[key] != null ? reply[key].ToString() : null;
		}
	}
}
