// Stand-in for the Unity engine (UnityEngine.Rendering): plain, no rendering. The game's files
// import the namespace but call none of its members; SortingGroup is the one type it holds here.
namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour { }
}
