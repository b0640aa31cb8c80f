// The start: the commands read from standard input, doing what a player's taps and the engine's frames would
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace GameHost
{
	public class Commands
	{
		private TextWriter mOut;
		// the frames run after a tap or a text, a third of a second
		const int AFTER = 10;

		public Commands(TextWriter output)
		{
			mOut = output;
		}

		// runs one line; false when it asks to quit
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			switch (words[0])
			{
			case "frames":
				PlayerLoop.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
				break;
			case "click":
				Click(words.Length > 1 ? line.Trim().Substring(6).Trim() : "");
				break;
			case "type":
				Type(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "");
				break;
			case "touch":
				Touch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "web":
				Web(words.Length > 1 ? int.Parse(words[1]) : 0);
				break;
			case "show":
				mOut.Write(Show());
				break;
			case "quit":
				return false;
			default:
				mOut.WriteLine("unknown command: " + words[0]);
				break;
			}
			return !PlayerLoop.QuitRequested;
		}

		// the active object at a path of names from a root of the scene
		public static GameObject Find(string path)
		{
			string[] names = path.Trim('/').Split('/', 2);
			foreach (GameObject root in PlayerLoop.Roots)
			{
				if (root.name != names[0] || !root.activeInHierarchy)
				{
					continue;
				}
				if (names.Length == 1)
				{
					return root;
				}
				Transform t = root.transform.Find(names[1]);
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public bool Click(string path)
		{
			GameObject go = Find(path);
			if (go == null)
			{
				mOut.WriteLine("no active object at " + path);
				return false;
			}
			if (!UICamera.Click(go))
			{
				mOut.WriteLine("not clickable: " + path);
				return false;
			}
			// a player's next look comes a moment later
			PlayerLoop.RunFrames(AFTER);
			return true;
		}

		public bool Type(string path, string text)
		{
			GameObject go = Find(path);
			UIInput input = go != null ? go.GetComponentInChildren<UIInput>() : null;
			if (input == null)
			{
				mOut.WriteLine("no input at " + path);
				return false;
			}
			input.value = text;
			input.Submit();
			PlayerLoop.RunFrames(AFTER);
			return true;
		}

		public void Touch(float x, float y)
		{
			Vector3 point = new Vector3(x, y, 0f);
			Input.SetMouse(point, true);
			PlayerLoop.RunFrames(1);
			Input.SetMouse(point, false);
			PlayerLoop.RunFrames(1);
		}

		public bool Web(int n)
		{
			NativeWebView view = NativeWebView.Current;
			if (view == null || n < 0 || n >= view.Links.Count)
			{
				mOut.WriteLine("no link " + n);
				return false;
			}
			view.Follow(n);
			PlayerLoop.RunFrames(2);
			return true;
		}

		// the active objects of the scene with their labels' text and sprites' names, and the open web page's links
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in PlayerLoop.Roots)
			{
				if (root.activeInHierarchy && (root.hideFlags & HideFlags.HideAndDontSave) == 0)
				{
					Show(sb, root.transform, 0);
				}
			}
			NativeWebView view = NativeWebView.Current;
			if (view != null)
			{
				sb.AppendLine("web page " + view.Url + " (" + view.Status + ")");
				for (int i = 0; i < view.Links.Count; i++)
				{
					sb.AppendLine("  [" + i + "] " + view.Links[i].text + " -> " + view.Links[i].href);
				}
			}
			return sb.ToString();
		}

		static void Show(StringBuilder sb, Transform t, int depth)
		{
			sb.Append(' ', depth * 2).Append(t.name);
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			}
			UISprite sprite = t.GetComponent<UISprite>();
			if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			{
				sb.Append(" [").Append(sprite.spriteName).Append(']');
			}
			sb.AppendLine();
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf && (child.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0)
				{
					Show(sb, child, depth + 1);
				}
			}
		}
	}
}
