// Stand-in for the Unity engine (UnityEngine.LineRenderer, TrailRenderer): plain, no rendering.
// A line keeps its points, widths and colours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		// Two points, as a new line has.
		readonly Vector3[] m_Positions = new Vector3[2];
		float m_StartWidth = 1f, m_EndWidth = 1f;
		Color m_EndColor = new Color(1f, 1f, 1f, 1f);

		public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition: index out of bounds.");
			m_Positions[index] = position;
		}

		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; m_EndColor = end; }
	}

	public sealed class TrailRenderer : Renderer { }
}
