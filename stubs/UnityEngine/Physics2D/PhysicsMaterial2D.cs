// Stand-in for the Unity engine (UnityEngine.PhysicsMaterial2D): a named physics material asset; the plain
// physics step has no friction or bounce, so it only carries its name.
namespace UnityEngine
{
	public sealed class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D() { }

		public PhysicsMaterial2D(string name) { this.name = name; }
	}
}
