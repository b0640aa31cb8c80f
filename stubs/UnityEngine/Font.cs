// Stand-in for UnityEngine: Font
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get; set; }
		/// <summary>
		/// Always true here; Unity reports whether the font is dynamic.
		/// </summary>
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; } = 16;
	}
}
