// Stand-in for the Unity engine (UnityEngine.Light): plain, no rendering. A light keeps its settings.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}
}
