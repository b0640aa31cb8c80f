// The start: the commands read from standard input, doing what a player's taps and the engine's frames would
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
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

		// runs one line; false when it asks to quit. A "#" that starts a word begins a comment to the end of the line
		public bool Run(string line)
		{
			line = Regex.Replace(line, "(^|\\s)#.*", string.Empty);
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
			case "hold":
				Hold(words.Length > 1 ? line.Trim().Substring(5).Trim() : "");
				break;
			case "back":
				Back();
				break;
			case "web":
				Web(words.Length > 1 ? int.Parse(words[1]) : 0, words.Length > 2 ? words[2] : null);
				break;
			case "url":
				LaunchUrl(words.Length > 1 ? words[1] : "");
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

		// the active object at a path of names from a root of the scene; NAME#N is the Nth (from 0) active one of that name
		public static GameObject Find(string path)
		{
			string[] names = path.Trim('/').Split('/');
			Transform t = Pick(PlayerLoop.Roots.Select(root => root.transform), names[0]);
			for (int i = 1; i < names.Length && t != null; i++)
			{
				t = Pick(t.Cast<Transform>(), names[i]);
			}
			return t != null ? t.gameObject : null;
		}

		static Transform Pick(IEnumerable<Transform> candidates, string name)
		{
			int index = 0;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
			{
				name = name.Substring(0, hash);
			}
			foreach (Transform t in candidates)
			{
				if (t.name == name && t.gameObject.activeInHierarchy && index-- == 0)
				{
					return t;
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

		// a press held on the object for the time a held press takes (UIButtonMessage_PressHoldOrClick's half a second), then released
		public bool Hold(string path)
		{
			GameObject go = Find(path);
			if (go == null || !UICamera.Press(go))
			{
				mOut.WriteLine("no active object at " + path);
				return false;
			}
			PlayerLoop.RunFrames(20);
			UICamera.Release(go);
			PlayerLoop.RunFrames(AFTER);
			return true;
		}

		// the device's back key, down for a frame
		public void Back()
		{
			Input.SetKey(KeyCode.Escape, true);
			PlayerLoop.RunFrames(1);
			Input.SetKey(KeyCode.Escape, false);
			PlayerLoop.RunFrames(AFTER);
		}

		// the address the app is opened from, as the phone hands it to the app (read at the next boot or report)
		public static void LaunchUrl(string url)
		{
			PlayerPrefs.SetString("UrlScheme", url);
			PlayerPrefs.Save();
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

		// follows link n, or fills form n's field with the text and sends it
		public bool Web(int n, string text = null)
		{
			NativeWebView view = NativeWebView.Current;
			if (view == null || n < 0 || n >= view.Links.Count)
			{
				mOut.WriteLine("no link " + n);
				return false;
			}
			view.Follow(n, text);
			PlayerLoop.RunFrames(2);
			return true;
		}

		// the active objects of the scene with their labels' text and sprites' names, and the open web page's text and links
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in PlayerLoop.Roots)
			{
				if (root.activeInHierarchy && (root.hideFlags & HideFlags.HideAndDontSave) == 0)
				{
					Show(sb, root.transform, 0, -1);
				}
			}
			NativeWebView view = NativeWebView.Current;
			if (view != null)
			{
				sb.AppendLine("web page " + view.Url + " (" + view.Status + ")");
				foreach (string text in view.Text.Split('\n'))
				{
					sb.AppendLine("  " + text);
				}
				for (int i = 0; i < view.Links.Count; i++)
				{
					sb.AppendLine("  [" + i + "] " + view.Links[i].text + " -> " + view.Links[i].href);
				}
			}
			return sb.ToString();
		}

		// a name repeated among its shown siblings is marked with its index, as a path picks it (NAME#N)
		static void Show(StringBuilder sb, Transform t, int depth, int index)
		{
			sb.Append(' ', depth * 2).Append(t.name);
			if (index >= 0)
			{
				sb.Append('#').Append(index);
			}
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
			List<Transform> shown = new List<Transform>();
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf && (child.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0)
				{
					shown.Add(child);
				}
			}
			foreach (Transform child in shown)
			{
				List<Transform> same = shown.FindAll(c => c.name == child.name);
				Show(sb, child, depth + 1, same.Count > 1 ? same.IndexOf(child) : -1);
			}
		}
	}
}
