// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): plain, keeps track of the selected UI object; no device.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		[SerializeField]
		private GameObject m_FirstSelected;
		[SerializeField]
		private bool m_sendNavigationEvents = true;

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;

		/// <summary>The first enabled event system, or null when there is none.</summary>
		public static EventSystem current
		{
			get
			{
				// A destroyed event system (as after a reset of the engine) no longer counts.
				s_EventSystems.RemoveAll(es => es == null);
				return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
			}
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, null);
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// As in the engine, a selection made while another one is being made is refused.
			if (m_SelectionGuard)
				return;
			m_SelectionGuard = true;
			m_CurrentSelected = selected;
			m_SelectionGuard = false;
		}

		protected virtual void OnEnable()
		{
			if (!s_EventSystems.Contains(this))
				s_EventSystems.Add(this);
		}

		protected virtual void OnDisable()
		{
			s_EventSystems.Remove(this);
		}

		protected virtual void Start()
		{
			if (m_CurrentSelected == null && m_FirstSelected != null)
				SetSelectedGameObject(m_FirstSelected);
		}
	}
}
