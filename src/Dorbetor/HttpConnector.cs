// The game's own HTTP transport base (Dorbetor framework): carries out one HttpHandler.
namespace Dorbetor
{
	public abstract class HttpConnector
	{
		/// <summary>
		/// The factory Http.connect calls for each handler: the one given to Http.Init, or
		/// UniWebConnector.Factory if none was given.
		/// </summary>
		public delegate HttpConnector Creater(HttpHandler handler);

		protected HttpHandler mHandler;

		protected HttpConnector(HttpHandler handler)
		{
			mHandler = handler;
		}

		public HttpHandler Handler { get { return mHandler; } }

		public abstract void Connect(string url);

		/// <summary>
		/// Does nothing when the handler has no loaded callback.
		/// </summary>
		protected void OnLoaded(byte[] data)
		{
			if (mHandler.loaded != null)
			{
				mHandler.loaded(data);
			}
		}

		/// <summary>
		/// Passes the handler along, so one error callback can tell requests apart.
		/// </summary>
		protected void OnError(int code)
		{
			if (mHandler.error != null)
			{
				mHandler.error(code, mHandler);
			}
		}
	}
}
