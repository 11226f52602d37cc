// Stand-in for the Unity engine (UnityEngine.UI.Image): plain, draws nothing. Keeps its sprite and fill amount.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>How much of a filled image shows, from 0 to 1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		/// <summary>Sizes the rectangle to the sprite's pixels (at the canvas' 100 pixels per unit), anchors joined.</summary>
		public override void SetNativeSize()
		{
			if (m_Sprite == null)
				return;
			float pixelsPerUnit = m_Sprite.pixelsPerUnit / 100f;
			Rect spriteRect = m_Sprite.rect;
			RectTransform rt = rectTransform;
			if (rt == null || pixelsPerUnit <= 0f)
				return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(spriteRect.width / pixelsPerUnit, spriteRect.height / pixelsPerUnit);
		}
	}
}
