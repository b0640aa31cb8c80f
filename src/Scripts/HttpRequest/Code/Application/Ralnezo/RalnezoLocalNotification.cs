// The game's own local notifications (Ralnezo framework): kept in a list; the stand-in shows none.
using System;
using System.Collections.Generic;

namespace Ralnezo
{
	public static class RalnezoLocalNotification
	{
		private class Message
		{
			public int id;
			public DateTime time;
			public string title;
			public string text;
		}

		private static readonly List<Message> sMessages = new List<Message>();

		public static void ClearSetting()
		{
			sMessages.Clear();
		}

		public static bool HasMessage(string title)
		{
			return sMessages.Exists(m => m.title == title);
		}

		public static void SetMessage(int id, DateTime time, string title, string text)
		{
			sMessages.RemoveAll(m => m.id == id && m.title == title);
			sMessages.Add(new Message { id = id, time = time, title = title, text = text });
		}
	}
}
