// The game's own HTTP entry (Dorbetor framework): the base address and the transport every HttpHandler goes through.
using System;

namespace Dorbetor
{
	public static class Http
	{
		public static string base_url = string.Empty;

		private static HttpConnector.Creater sCreater = null;

		public static void Init(HttpConnector.Creater creater)
		{
			sCreater = creater;
		}

		// Sends the handler; a relative url is taken from base_url.
		public static void connect(HttpHandler handler)
		{
			if (sCreater == null)
			{
				sCreater = UniWebConnector.Factory;
			}
			sCreater(handler).Connect(handler.url ?? string.Empty);
		}

		// a relative url is taken from base_url as it stands when the transport sends
		public static string Resolve(string url)
		{
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				url = new Uri(new Uri(base_url), url).AbsoluteUri;
			}
			return url;
		}
	}
}
