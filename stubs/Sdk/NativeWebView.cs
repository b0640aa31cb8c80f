// Stand-in for the native web view plugin: loads the page by real HTTP, keeps it and follows its links
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

// A GET form is kept among the links as "form: FIELD" with its action; Follow(n, text) sends the text in its field.
// A link "game:FUNC?ARGS" is what the page's script would call: OnCall(FUNC, ARGS), ARGS as written
// (still URL-encoded). Other links load their page (relative ones against the page's address).
// A load ends on a later frame with OnLoaded(url, HTTP status); status 0 means no answer.
public class NativeWebView
{
	static readonly HttpClient sHttp = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
	static readonly Regex sAnchor = new Regex("<a\\b([^>]*)>(.*?)</a\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex sHref = new Regex("\\bhref\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", RegexOptions.IgnoreCase);
	static readonly Regex sForm = new Regex("<form\\b([^>]*)>(.*?)</form\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex sAction = new Regex("\\baction\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);
	static readonly Regex sField = new Regex("<input\\b(?![^>]*type\\s*=\\s*\"?submit)[^>]*\\bname\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);
	static readonly Regex sTag = new Regex("<[^>]*>");
	static readonly Regex sSpace = new Regex("\\s+");
	static readonly Regex sBreak = new Regex("<(?:br|/p|/h\\d|/li|/div|/tr|/form|/title)\\b[^>]*>", RegexOptions.IgnoreCase);
	static NativeWebView sCurrent;

	readonly List<(string text, string href)> mLinks = new List<(string text, string href)>();
	string mUrl;
	string mHtml = string.Empty;
	int mStatus;
	int mLoad;
	bool mLoading;
	bool mClosed;

	public Rect Rect;
	public bool Visible = true;
	public Action<string, string> OnCall;
	public Action<string, int> OnLoaded;

	public static NativeWebView Current
	{
		get { return sCurrent; }
	}

	public static NativeWebView Open(string url, Rect rect)
	{
		if (sCurrent != null)
		{
			sCurrent.Close();
		}
		NativeWebView view = new NativeWebView();
		view.Rect = rect;
		sCurrent = view;
		view.Load(url);
		return view;
	}

	public string Url
	{
		get { return mUrl; }
	}

	public string Html
	{
		get { return mHtml; }
	}

	public int Status
	{
		get { return mStatus; }
	}

	public bool IsLoading
	{
		get { return mLoading; }
	}

	public List<(string text, string href)> Links
	{
		get { return mLinks; }
	}

	// the page's text as it reads: its words without the tags, a line for each paragraph, heading or line break
	public string Text
	{
		get
		{
			int body = mHtml.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
			List<string> lines = new List<string>();
			foreach (string part in sBreak.Replace(sSpace.Replace(body < 0 ? mHtml : mHtml.Substring(body), " "), "\n").Split('\n'))
			{
				string line = Plain(part);
				if (line.Length > 0)
				{
					lines.Add(line);
				}
			}
			return string.Join("\n", lines);
		}
	}

	static string Plain(string html)
	{
		return sSpace.Replace(WebUtility.HtmlDecode(sTag.Replace(html, " ")), " ").Trim();
	}

	public void Load(string url)
	{
		if (mClosed)
		{
			return;
		}
		int load = ++mLoad;
		mUrl = url;
		mLoading = true;
		Task<(int, string)> fetch = Fetch(url);
		SdkDispatcher.When(fetch, () =>
		{
			if (mClosed || load != mLoad)
			{
				return;
			}
			(int status, string html) = fetch.Result;
			if (status == 0)
			{
				Debug.LogWarning("[NativeWebView] " + url + ": " + html);
				html = string.Empty;
			}
			mStatus = status;
			mHtml = html;
			ParseLinks();
			mLoading = false;
			if (OnLoaded != null)
			{
				OnLoaded(url, status);
			}
		});
	}

	public void Reload()
	{
		if (mUrl != null)
		{
			Load(mUrl);
		}
	}

	// follows link n (0 is the first of Links); a form's field gets the text
	public void Follow(int n, string text = null)
	{
		if (mClosed || n < 0 || n >= mLinks.Count)
		{
			Debug.LogWarning("[NativeWebView] no link " + n);
			return;
		}
		string href = mLinks[n].href;
		if (mLinks[n].text.StartsWith("form: ", StringComparison.Ordinal))
		{
			href += Uri.EscapeDataString(text ?? string.Empty);
		}
		if (href.StartsWith("game:", StringComparison.OrdinalIgnoreCase))
		{
			string call = href.Substring(5);
			int q = call.IndexOf('?');
			string func = q < 0 ? call : call.Substring(0, q);
			string args = q < 0 ? string.Empty : call.Substring(q + 1);
			if (OnCall != null)
			{
				OnCall(func, args);
			}
			return;
		}
		Uri target;
		Uri baseUri;
		if (Uri.TryCreate(href, UriKind.Absolute, out target) || (mUrl != null && Uri.TryCreate(mUrl, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, href, out target)))
		{
			if (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
			{
				Load(target.AbsoluteUri);
				return;
			}
		}
		Debug.Log("[NativeWebView] link not followed: " + href);
	}

	public void Close()
	{
		mClosed = true;
		mLoading = false;
		if (sCurrent == this)
		{
			sCurrent = null;
		}
	}

	static async Task<(int, string)> Fetch(string url)
	{
		try
		{
			using (HttpResponseMessage res = await sHttp.GetAsync(url).ConfigureAwait(false))
			{
				string body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
				return ((int)res.StatusCode, body);
			}
		}
		catch (Exception e)
		{
			return (0, e.Message);
		}
	}

	void ParseLinks()
	{
		mLinks.Clear();
		List<Match> found = new List<Match>(sAnchor.Matches(mHtml));
		found.AddRange(sForm.Matches(mHtml));
		found.Sort((x, y) => x.Index.CompareTo(y.Index));
		foreach (Match a in found)
		{
			if (a.Value.StartsWith("<form", StringComparison.OrdinalIgnoreCase))
			{
				Match action = sAction.Match(a.Groups[1].Value);
				Match field = sField.Match(a.Groups[2].Value);
				if (action.Success && field.Success)
				{
					string url = WebUtility.HtmlDecode(action.Groups[1].Value);
					mLinks.Add(("form: " + field.Groups[1].Value, url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(field.Groups[1].Value) + "="));
				}
				continue;
			}
			Match h = sHref.Match(a.Groups[1].Value);
			if (!h.Success)
			{
				continue;
			}
			string href = h.Groups[1].Success ? h.Groups[1].Value : h.Groups[2].Success ? h.Groups[2].Value : h.Groups[3].Value;
			mLinks.Add((Plain(a.Groups[2].Value), WebUtility.HtmlDecode(href)));
		}
	}
}
