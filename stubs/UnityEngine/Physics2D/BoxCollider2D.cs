// Stand-in for the Unity engine (UnityEngine.BoxCollider2D): a rectangle of the given size around the offset,
// turned and scaled with the transform.
using System.Collections.Generic;

namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		private Vector2 m_Size = new Vector2(1f, 1f);

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape2D WorldShape()
		{
			Vector2 h = m_Size * 0.5f;
			Vector2 o = offset;
			Vector2[] corners =
			{
				ToWorld(new Vector2(o.x - h.x, o.y - h.y)),
				ToWorld(new Vector2(o.x + h.x, o.y - h.y)),
				ToWorld(new Vector2(o.x + h.x, o.y + h.y)),
				ToWorld(new Vector2(o.x - h.x, o.y + h.y))
			};
			return Shape2D.Polygon(new List<Vector2[]> { corners });
		}
	}
}
