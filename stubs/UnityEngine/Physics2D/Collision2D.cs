// Stand-in for the Unity engine (UnityEngine.Collision2D, ContactPoint2D): the contact passed to
// OnCollisionEnter2D by the physics step.
namespace UnityEngine
{
	public struct ContactPoint2D
	{
		private Vector2 m_Point;
		private Vector2 m_Normal;
		private Collider2D m_Collider;
		private Collider2D m_OtherCollider;

		internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_Collider = collider;
			m_OtherCollider = otherCollider;
		}

		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }
		public Collider2D collider { get { return m_Collider; } }
		public Collider2D otherCollider { get { return m_OtherCollider; } }
	}

	public class Collision2D
	{
		private readonly Collider2D m_Collider;
		private readonly Collider2D m_OtherCollider;
		private readonly ContactPoint2D[] m_Contacts;

		internal Collision2D(Collider2D collider, Collider2D otherCollider, ContactPoint2D[] contacts)
		{
			m_Collider = collider;
			m_OtherCollider = otherCollider;
			m_Contacts = contacts;
		}

		/// <summary>The other object's collider.</summary>
		public Collider2D collider { get { return m_Collider; } }
		/// <summary>This object's collider.</summary>
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		/// <summary>
		/// Gives the other collider's own object even when its body sits on a parent object; Unity
		/// gives the attached Rigidbody2D's object whenever the other collider has one.
		/// </summary>
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
	}
}
