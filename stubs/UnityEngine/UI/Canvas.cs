// Stand-in for the Unity engine (UnityEngine.Canvas): plain, draws nothing. Keeps its sorting override and camera.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public bool overrideSorting { get; set; }

		public Camera worldCamera { get; set; }
	}
}
