// Stand-in for the Unity engine (UnityEngine.CircleCollider2D): a circle of the given radius around the offset;
// the radius grows with the larger of the transform's X and Y scales.
using System;

namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		private float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Shape2D WorldShape()
		{
			Vector3 scale = transform.lossyScale;
			float s = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
			return Shape2D.Circle(ToWorld(offset), m_Radius * s);
		}
	}
}
