// The game's own HTTP call description (Dorbetor framework): address, method, post fields and the callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace Dorbetor
{
	/// <summary>
	/// Built by the caller and handed to Http.connect. The connector reads url, method, post and
	/// timeout, and answers through loaded or error.
	/// </summary>
	public class HttpHandler
	{
		public enum Method
		{
			GET,
			POST,
		}

		public delegate void LoadedDelegate(byte[] data);
		public delegate void ErrorDelegate(int error_code, HttpHandler handle);

		private const string CACHE_KEY = "DorbetorCacheKey";

		public string url;
		public Method method;
		/// <summary>
		/// Form fields for POST only; null sends an empty form.
		/// </summary>
		public Dictionary<string, string> post;
		public Dictionary<string, string> headers;
		/// <summary>
		/// A value of 0 or less makes UniWebConnector wait 60 seconds; the short constructor passes
		/// -1.
		/// </summary>
		public int timeout;
		public LoadedDelegate loaded;
		public ErrorDelegate error;

		public HttpHandler(string url, Method method)
			: this(url, method, null, -1, null, null, null)
		{
		}

		public HttpHandler(string url, Method method, Dictionary<string, string> post, int timeout, Dictionary<string, string> headers, LoadedDelegate loaded, ErrorDelegate error)
		{
			this.url = url;
			this.method = method;
			this.post = post;
			this.timeout = timeout;
			this.headers = headers;
			this.loaded = loaded;
			this.error = error;
		}

		// The key of this install's API cache, kept in PlayerPrefs.
		public static string GetCache()
		{
			// The first call makes a 32-hex-digit GUID and stores it, so later calls on the same
			// install return the same key.
			string key = PlayerPrefs.GetString(CACHE_KEY, string.Empty);
			if (string.IsNullOrEmpty(key))
			{
				key = System.Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(CACHE_KEY, key);
			}
			return key;
		}
	}
}
