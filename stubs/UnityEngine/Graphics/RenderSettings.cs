// Stand-in for the Unity engine (UnityEngine.RenderSettings): plain, no rendering. Keeps the scene's ambient light.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
	}
}
