// Stand-in for UnityEngine: Shader
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();

		public int renderQueue { get; set; } = 2000;
		public bool isSupported { get { return true; } }

		// Every shader name is known: one shared Shader object per name
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Shader s;
			// Unity's Find returns null for a shader it lacks; here each new name just gets its
			// own Shader.
			if (!sShaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				sShaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!sPropertyIds.TryGetValue(name, out id))
			{
				id = sPropertyIds.Count + 1;
				sPropertyIds[name] = id;
			}
			return id;
		}
	}
}
