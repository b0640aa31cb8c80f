/*
 * Filters log messages against one shared verbosity threshold and sends the ones that pass to the
 * Unity console. level sets the threshold. Each message method prints only when the threshold is
 * at or above its own severity. The threshold starts at NONE, so nothing prints until level is
 * called.
 */
namespace Dorbetor
{
	public class Log {
		/// <summary>
		/// Declaration order is the severity ranking: INFO, for example, lets e, w and i print but
		/// not d or v.
		/// </summary>
		public enum LEVEL {
			NONE,
			ERROR,
			WARNING,
			INFO,
			DEBUG,
			VERBOSE,
		}

		static LEVEL mLevel = LEVEL.NONE;
		public static void level(LEVEL l) {
			mLevel = l;
		}

		public static void e(string mes) {
			switch(mLevel) {
			case LEVEL.NONE:
				break;
			case LEVEL.ERROR:
			case LEVEL.WARNING:
			case LEVEL.INFO:
			case LEVEL.DEBUG:
			case LEVEL.VERBOSE:
				UnityEngine.Debug.LogError(mes);
				break;
			}
		}
		public static void w(string mes) {
			switch(mLevel) {
			case LEVEL.NONE:
			case LEVEL.ERROR:
				break;
			case LEVEL.WARNING:
			case LEVEL.INFO:
			case LEVEL.DEBUG:
			case LEVEL.VERBOSE:
				UnityEngine.Debug.LogWarning(mes);
				break;
			}
		}
		public static void i(string mes) {
			switch(mLevel) {
			case LEVEL.NONE:
			case LEVEL.ERROR:
			case LEVEL.WARNING:
				break;
			case LEVEL.INFO:
			case LEVEL.DEBUG:
			case LEVEL.VERBOSE:
				UnityEngine.Debug.Log(mes);
				break;
			}
		}
		/// <summary>
		/// d and v use the same plain Log channel as i, so only the threshold separates them.
		/// </summary>
		public static void d(string mes) {
			switch(mLevel) {
			case LEVEL.NONE:
			case LEVEL.ERROR:
			case LEVEL.WARNING:
			case LEVEL.INFO:
				break;
			case LEVEL.DEBUG:
			case LEVEL.VERBOSE:
				UnityEngine.Debug.Log(mes);
				break;
			}
		}
		public static void v(string mes) {
			switch(mLevel) {
			case LEVEL.NONE:
			case LEVEL.ERROR:
			case LEVEL.WARNING:
			case LEVEL.INFO:
			case LEVEL.DEBUG:
				break;
			case LEVEL.VERBOSE:
				UnityEngine.Debug.Log(mes);
				break;
			}
		}
	}
}
