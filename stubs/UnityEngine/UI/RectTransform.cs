// Stand-in for the Unity engine (UnityEngine.RectTransform): plain, no layout system and no rendering.
// The rectangle follows the engine's rules: its size comes from the parent's rectangle, the anchors and
// sizeDelta; anchoredPosition is the pivot's place relative to the anchors and is kept in the
// transform's local position, so moving the transform moves the rectangle too.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { Change(() => m_AnchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { Change(() => m_AnchorMax = value); }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { Change(() => m_SizeDelta = value); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { Change(() => m_Pivot = value); }
		}

		/// <summary>The pivot's place relative to the point between the anchors (weighted by the pivot).</summary>
		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 local = localPosition;
				Vector2 reference = AnchorReference();
				return new Vector2(local.x - reference.x, local.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference();
				Vector3 local = localPosition;
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, local.z);
			}
		}

		/// <summary>The lower left corner relative to the lower left anchor.</summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				Change(() => m_SizeDelta -= offset, Vector2.Scale(offset, Vector2.one - pivot));
			}
		}

		/// <summary>The upper right corner relative to the upper right anchor.</summary>
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				Change(() => m_SizeDelta += offset, Vector2.Scale(offset, pivot));
			}
		}

		/// <summary>The rectangle in the object's own space, the pivot at the origin.</summary>
		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentRect().size;
				float width = parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
				float height = parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
				return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
			}
		}

		// The parent's rectangle in the parent's space; an object without a rect parent sits on an empty one.
		private Rect ParentRect()
		{
			RectTransform parentRect = parent as RectTransform;
			return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
		}

		private Vector2 AnchorReference()
		{
			Rect parentRect = ParentRect();
			Vector2 min = new Vector2(parentRect.x + parentRect.width * m_AnchorMin.x, parentRect.y + parentRect.height * m_AnchorMin.y);
			Vector2 max = new Vector2(parentRect.x + parentRect.width * m_AnchorMax.x, parentRect.y + parentRect.height * m_AnchorMax.y);
			return new Vector2(Mathf.Lerp(min.x, max.x, m_Pivot.x), Mathf.Lerp(min.y, max.y, m_Pivot.y));
		}

		// A change of anchors, size or pivot keeps anchoredPosition (moved by the given shift) and, as the
		// engine's layout does, the anchoredPosition of the rect objects below whose parent rectangle changed.
		private void Change(System.Action apply, Vector2 shift = default(Vector2))
		{
			Vector2 keep = anchoredPosition + shift;
			List<KeyValuePair<RectTransform, Vector2>> below = new List<KeyValuePair<RectTransform, Vector2>>();
			CollectBelow(this, below);
			apply();
			anchoredPosition = keep;
			foreach (KeyValuePair<RectTransform, Vector2> item in below)
				item.Key.anchoredPosition = item.Value;
		}

		private static void CollectBelow(Transform trans, List<KeyValuePair<RectTransform, Vector2>> below)
		{
			for (int i = 0; i < trans.childCount; i++)
			{
				Transform child = trans.GetChild(i);
				RectTransform rectChild = child as RectTransform;
				if (rectChild != null)
					below.Add(new KeyValuePair<RectTransform, Vector2>(rectChild, rectChild.anchoredPosition));
				CollectBelow(child, below);
			}
		}
	}
}
