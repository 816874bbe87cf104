// Stand-in for UnityEngine.Shader: a named shader (one object per name).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.name = name;
				shaders[name] = s;
			}
			return s;
		}
	}
}
