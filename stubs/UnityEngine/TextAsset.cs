// Stand-in for UnityEngine: TextAsset
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;

		public TextAsset()
		{
			mBytes = new byte[0];
		}

		public TextAsset(string text)
		{
			mBytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			mBytes = bytes ?? new byte[0];
		}

		public byte[] bytes
		{
			get { return mBytes; }
		}

		public string text
		{
			get
			{
				int start = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, start, mBytes.Length - start);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
