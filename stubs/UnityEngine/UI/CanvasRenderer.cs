// Stand-in for the Unity engine (UnityEngine.CanvasRenderer): plain, draws nothing. Keeps the colour and
// alpha that a UI graphic is shown with, and runs the graphic's cross-fades by the engine's clock.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = new Color(1f, 1f, 1f, 1f);

		// The running cross-fade, if any: from, to, start time, length, which clock, which channels.
		private bool m_Tweening;
		private Color m_TweenFrom;
		private Color m_TweenTo;
		private float m_TweenStart;
		private float m_TweenDuration;
		private bool m_TweenIgnoreTimeScale;
		private bool m_TweenRGB;
		private bool m_TweenAlpha;

		public void SetColor(Color color)
		{
			m_Tweening = false;
			m_Color = color;
		}

		public Color GetColor()
		{
			UpdateTween();
			return m_Color;
		}

		public void SetAlpha(float alpha)
		{
			Color color = GetColor();
			color.a = alpha;
			SetColor(color);
		}

		public float GetAlpha()
		{
			return GetColor().a;
		}

		// Starts a fade of the chosen channels from the current colour to the target; a running fade is replaced.
		internal void StartTween(Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
		{
			Color from = GetColor();
			m_Tweening = false;
			if (!useRGB && !useAlpha)
				return;
			m_TweenFrom = from;
			m_TweenTo = target;
			m_TweenStart = Now(ignoreTimeScale);
			m_TweenDuration = duration;
			m_TweenIgnoreTimeScale = ignoreTimeScale;
			m_TweenRGB = useRGB;
			m_TweenAlpha = useAlpha;
			m_Tweening = true;
			UpdateTween();
		}

		// Leaves the colour where a running fade has brought it.
		internal void StopTween()
		{
			UpdateTween();
			m_Tweening = false;
		}

		private static float Now(bool ignoreTimeScale)
		{
			return ignoreTimeScale ? Time.unscaledTime : Time.time;
		}

		private void UpdateTween()
		{
			if (!m_Tweening)
				return;
			float t = m_TweenDuration > 0f ? Mathf.Clamp01((Now(m_TweenIgnoreTimeScale) - m_TweenStart) / m_TweenDuration) : 1f;
			Color lerped = Color.Lerp(m_TweenFrom, m_TweenTo, t);
			Color color = m_Color;
			if (m_TweenRGB)
			{
				color.r = lerped.r;
				color.g = lerped.g;
				color.b = lerped.b;
			}
			if (m_TweenAlpha)
				color.a = lerped.a;
			m_Color = color;
			if (t >= 1f)
				m_Tweening = false;
		}
	}
}
