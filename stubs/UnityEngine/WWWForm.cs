// Stand-in for UnityEngine: WWWForm
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> mNames = new List<string>();
		readonly List<byte[]> mValues = new List<byte[]>();
		readonly List<string> mFileNames = new List<string>();
		readonly List<string> mTypes = new List<string>();
		readonly string mBoundary = "----UnityBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool mMultipart;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			mNames.Add(fieldName);
			mValues.Add(e.GetBytes(value ?? ""));
			mFileNames.Add(null);
			// The charset here is always utf-8, even when e is another encoding; Unity names the
			// charset of e.
			mTypes.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			mMultipart = true;
			mNames.Add(fieldName);
			mValues.Add(contents ?? new byte[0]);
			// Unlike Unity, which gives PNG-signed contents a .png name and image/png type when
			// none is passed, this stub always uses .dat and octet-stream.
			mFileNames.Add(fileName ?? fieldName + ".dat");
			mTypes.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = mMultipart ? "multipart/form-data; boundary=\"" + mBoundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (!mMultipart)
				{
					for (int i = 0; i < mNames.Count; i++)
					{
						string pair = (i > 0 ? "&" : "") + WWW.EscapeURL(mNames[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(mValues[i]));
						byte[] b = Encoding.UTF8.GetBytes(pair);
						ms.Write(b, 0, b.Length);
					}
					return ms.ToArray();
				}
				for (int i = 0; i < mNames.Count; i++)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(mBoundary).Append("\r\n");
					head.Append("Content-Type: ").Append(mTypes[i]).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(mNames[i]).Append('"');
					if (mFileNames[i] != null)
					{
						head.Append("; filename=\"").Append(mFileNames[i]).Append('"');
					}
					head.Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(mValues[i], 0, mValues[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + mBoundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
