// Stand-in for the Unity engine namespaces UnityEngine.Profiling and UnityEngine.Serialization:
// some files import them (using lines) without calling anything in them; each namespace holds its
// engine type so that the import resolves.
using System;

namespace UnityEngine.Profiling
{
	/// <summary>The engine's profiler; no member is called by the project.</summary>
	public static class Profiler
	{
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>Marks a field's former serialized name (used by the engine when reading old data).</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public string oldName { get; private set; }
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
	}
}
