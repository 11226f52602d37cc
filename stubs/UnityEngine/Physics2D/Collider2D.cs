// Stand-in for the Unity engine (UnityEngine.Collider2D): base of the 2D collider shapes; its world
// geometry answers the Physics2D queries and the trigger/contact messages of the physics step.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		private bool m_IsTrigger;
		private Vector2 m_Offset;
		private PhysicsMaterial2D m_SharedMaterial;

		public Collider2D()
		{
			Physics2D.Register(this);
		}

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public PhysicsMaterial2D sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

		/// <summary>The Rigidbody2D on this object or the nearest parent that has one, or null.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get { return ReferenceEquals(gameObject, null) ? null : GetComponentInParent<Rigidbody2D>(); }
		}

		/// <summary>The world-space box around the collider.</summary>
		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				Vector2 size = s.max - s.min;
				float z = ReferenceEquals(gameObject, null) ? 0f : transform.position.z;
				return new Bounds(new Vector3((s.min.x + s.max.x) * 0.5f, (s.min.y + s.max.y) * 0.5f, z), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>Whether the world point lies inside the collider.</summary>
		public bool OverlapPoint(Vector2 point)
		{
			return WorldShape().ContainsPoint(point);
		}

		// True while the collider takes part in physics: alive, enabled, on an active object in the scene.
		internal bool IsLive
		{
			get
			{
				GameObject go = gameObject;
				return !m_Destroyed && m_Enabled && !ReferenceEquals(go, null) && !go.m_Destroyed && go.m_InScene && go.activeInHierarchy;
			}
		}

		// The collider's geometry in world space; each shape overrides this.
		internal virtual Shape2D WorldShape()
		{
			return Shape2D.Polygon(new System.Collections.Generic.List<Vector2[]>());
		}

		// A local point of the collider (offset already added) in world space.
		internal Vector2 ToWorld(Vector2 local)
		{
			Vector3 p = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
			return new Vector2(p.x, p.y);
		}
	}
}
