// Stand-in for the Unity engine (UnityEngine.Gizmos): editor drawing aids; nothing is drawn here.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
