// Stand-in for the Unity engine (UnityEngine.Shader): plain, no rendering. Shaders are known by name only.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		// Every name gives the same shader object each time, as a loaded shader would.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				Shader shader;
				if (!s_Shaders.TryGetValue(name, out shader))
				{
					shader = new Shader();
					shader.name = name;
					s_Shaders[name] = shader;
				}
				return shader;
			}
		}
	}
}
