// Stand-in for the Unity engine (UnityEngine.UI.Graphic): plain, draws nothing. Keeps its colour and
// material; its cross-fades change the colour of its CanvasRenderer over time, as in the engine.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;

		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private Color m_Color = new Color(1f, 1f, 1f, 1f);

		private CanvasRenderer m_CanvasRenderer;

		/// <summary>The material that UI graphics share when none is set.</summary>
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
				return s_DefaultUI;
			}
		}

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}

		/// <summary>The CanvasRenderer on the same object; one is added when there is none, as the engine requires it.</summary>
		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null)
						m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return m_CanvasRenderer;
			}
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>Sizes the graphic to its content; a graphic without own content keeps its size.</summary>
		public virtual void SetNativeSize()
		{
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		/// <summary>Fades the CanvasRenderer's colour (the chosen channels) to the target over the duration.</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			CanvasRenderer renderer = canvasRenderer;
			if (renderer == null || (!useRGB && !useAlpha))
				return;
			if (renderer.GetColor().Equals(targetColor))
			{
				renderer.StopTween();
				return;
			}
			// The engine runs the fade on this object: an inactive object jumps to the end at once.
			if (!gameObject.activeInHierarchy)
				duration = 0f;
			renderer.StartTween(targetColor, duration, ignoreTimeScale, useRGB, useAlpha);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}
	}
}
