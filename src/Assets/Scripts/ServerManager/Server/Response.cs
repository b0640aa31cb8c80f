// The game's own HTTP layer (namespace HTTP): the answer to a Request.
using System;
using System.IO;
using System.Text;

namespace HTTP
{
	public class Response
	{
		public Request request;
		public int status = 200;
		public byte[] bytes = new byte[0];

		public Response(Request request)
		{
			this.request = request;
		}

		public string Text
		{
			get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
		}

		public void ReadFromStream(Stream stream)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				bytes = memory.ToArray();
			}
			stream.Dispose();
			status = 200;
		}

		// The HTTP status at the head of an error text such as "503 Service Unavailable"; 0 when there is none.
		public static int StatusFromError(string error)
		{
			if (string.IsNullOrEmpty(error))
			{
				return 0;
			}
			string text = error.Trim();
			if (text.StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase))
			{
				int space = text.IndexOf(' ');
				text = space < 0 ? string.Empty : text.Substring(space + 1);
			}
			int end = 0;
			while (end < text.Length && char.IsDigit(text[end]))
			{
				end++;
			}
			int status;
			if (end == 3 && int.TryParse(text.Substring(0, 3), out status))
			{
				return status;
			}
			return 0;
		}
	}
}
