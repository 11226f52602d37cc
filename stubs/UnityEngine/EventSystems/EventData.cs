// Stand-in for the Unity engine (UnityEngine.EventSystems: BaseEventData, PointerEventData): plain data, no device.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}

	/// <summary>What a pointer did: where it is and how far it moved since the last event.</summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
}
