// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, FilterMode): plain, no rendering.
// A blank placeholder texture is made with `new Texture2D()` (no size) or `new Texture2D(width, height)`.
using System;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D() : this(0, 0) { }
		public Texture2D(int width, int height)
		{
			base.width = Math.Max(0, width);
			base.height = Math.Max(0, height);
		}

		// Coordinates are clamped to the edge, as with a clamped texture; a texture without pixels reads clear.
		public Color GetPixel(int x, int y)
		{
			// Pixels are kept once one is set; until then every pixel reads clear.
			if (m_Pixels == null || m_Pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
			x = Math.Min(Math.Max(x, 0), width - 1);
			y = Math.Min(Math.Max(y, 0), height - 1);
			return m_Pixels[y * width + x];
		}

		// For the asset loader; the game's code only reads textures.
		internal void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			if (m_Pixels == null) m_Pixels = new Color[width * height];
			m_Pixels[y * width + x] = color;
		}
	}
}
