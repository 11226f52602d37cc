// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): plain, no content layout. Keeps the
// vertical scroll position (1 top, 0 bottom); a pointer drag moves it by the dragged share of the view's height.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		private float m_VerticalNormalizedPosition = 1f;
		private bool m_Dragging;

		public float verticalNormalizedPosition
		{
			get { return m_VerticalNormalizedPosition; }
			set { m_VerticalNormalizedPosition = value; }
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive())
				return;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive())
				return;
			RectTransform view = transform as RectTransform;
			float height = view == null ? 0f : view.rect.height;
			if (height > 0f)
				verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - eventData.delta.y / height);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
		}
	}
}
