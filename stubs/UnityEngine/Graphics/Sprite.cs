// Stand-in for the Unity engine (UnityEngine.Sprite, SpriteRenderer): plain, no rendering.
// A blank placeholder sprite is made with `new Sprite()` (no size, 100 pixels per unit); the
// stand-in's asset loader can make a sized one with the internal `Sprite.Create`.
namespace UnityEngine
{
	public class Sprite : Object
	{
		Rect m_Rect;
		Vector2 m_Pivot;      // in pixels from the rect's bottom-left corner
		float m_PixelsPerUnit = 100f;

		public Sprite() { }

		internal static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			var sprite = new Sprite();
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.m_PixelsPerUnit = pixelsPerUnit;
			sprite.name = texture == null ? "" : texture.name;
			return sprite;
		}

		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		// Local bounds in world units, around the pivot.
		public Bounds bounds
		{
			get
			{
				float ppu = m_PixelsPerUnit == 0f ? 1f : m_PixelsPerUnit;
				var size = new Vector3(m_Rect.width / ppu, m_Rect.height / ppu, 0.2f);
				var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / ppu, (m_Rect.height * 0.5f - m_Pivot.y) / ppu, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}
}
