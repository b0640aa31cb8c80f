// Stand-in for UnityEngine: WWW (real HTTP with HttpClient)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		readonly string mUrl;
		readonly ManualResetEventSlim mDoneEvent = new ManualResetEventSlim(false);
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		volatile bool mDone;
		byte[] mBytes = new byte[0];
		string mError;
		Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
		AssetBundle mAssetBundle;
		Texture2D mTexture;

		public WWW(string url) : this(url, (byte[])null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			mUrl = url;
			PlayerLoop.TrackRequest(this);
			Task.Run(() => Fetch(url, postData, headers));
		}

		WWW(string url, bool cached)
		{
			mUrl = url;
			mAssetBundle = new AssetBundle();
			// a cached bundle is there on the next frame, as Unity hands it over
			mReadyFrame = Time.frameCount + 1;
			Complete();
		}

		int mReadyFrame;

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath))
					{
						mBytes = File.ReadAllBytes(uri.LocalPath);
					}
					else
					{
						mError = "Couldn't open file " + uri.LocalPath;
					}
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							contentType = h.Value;
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await sClient.SendAsync(request, mCancel.Token).ConfigureAwait(false))
				{
					Dictionary<string, string> result = new Dictionary<string, string>();
					result["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						result[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					mResponseHeaders = result;
					mBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				mError = "Request aborted";
			}
			catch (Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				Complete();
			}
		}

		void Complete()
		{
			mDone = true;
			mDoneEvent.Set();
		}

		internal void WaitDone(TimeSpan timeout)
		{
			mDoneEvent.Wait(timeout);
		}

		public string url
		{
			get { return mUrl; }
		}

		public bool isDone
		{
			get { return mDone && Time.frameCount >= mReadyFrame; }
		}

		public float progress
		{
			// Progress jumps straight from 0 to 1 here, whereas Unity reports partial download
			// progress.
			get { return mDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return mDone ? 1f : 0f; }
		}

		public string error
		{
			get { return mDone ? mError : null; }
		}

		public byte[] bytes
		{
			get { return mDone ? mBytes : new byte[0]; }
		}

		public int bytesDownloaded
		{
			get { return bytes.Length; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return mDone ? mResponseHeaders : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				// The texture is a blank 2 by 2 that is never decoded from the downloaded bytes,
				// unlike Unity, which loads the image.
				if ((object)mTexture == null)
				{
					mTexture = new Texture2D(2, 2);
				}
				return mTexture;
			}
		}

		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		/// <summary>
		/// The body is empty, so tex is left unchanged, whereas Unity loads the downloaded image
		/// into it.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
		}

		public AssetBundle assetBundle
		{
			get
			{
				if ((object)mAssetBundle == null && mDone && mError == null)
				{
					mAssetBundle = new AssetBundle();
				}
				return mAssetBundle;
			}
		}

		public void Dispose()
		{
			if (!mDone)
			{
				mCancel.Cancel();
			}
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			// The encoding argument is ignored here.
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		public static string UnEscapeURL(string s, Encoding e)
		{
			return WebUtility.UrlDecode(s);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// Nothing is fetched from url, and the result is an empty bundle ready on the next
			// frame, unlike Unity, which downloads or reads the cache.
			Caching.MarkCached(url, version);
			return new WWW(url, true);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
		}
	}
}
