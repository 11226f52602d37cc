// Stand-in for the Unity engine (UnityEngine.EventSystems.UIBehaviour): plain base of the UI components, no rendering.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>True while the component is enabled on an active object, as the engine reports it.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
