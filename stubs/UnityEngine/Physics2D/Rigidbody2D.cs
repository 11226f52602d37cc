// Stand-in for the Unity engine (UnityEngine.Rigidbody2D): a body moved by Physics2D.Simulate each fixed
// step by plain integration of its velocity (no gravity: the game is seen from above; no collision response).
namespace UnityEngine
{
	public enum RigidbodyType2D
	{
		Dynamic = 0,
		Kinematic = 1,
		Static = 2
	}

	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}

	public sealed class Rigidbody2D : Component
	{
		private Vector2 m_Velocity;
		private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
		private float m_Drag;
		private bool m_Simulated = true;
		private const float Mass = 1f;

		// Force added since the last step, and the position asked for by MovePosition.
		private Vector2 m_PendingForce;
		private bool m_HasMoveTarget;
		private Vector2 m_MoveTarget;

		public Rigidbody2D()
		{
			Physics2D.Register(this);
		}

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		public RigidbodyType2D bodyType
		{
			get { return m_BodyType; }
			set
			{
				m_BodyType = value;
				if (value == RigidbodyType2D.Static) m_Velocity = Vector2.zero;
			}
		}

		/// <summary>True for a kinematic body; setting false makes it dynamic.</summary>
		public bool isKinematic
		{
			get { return m_BodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		/// <summary>Linear drag: the velocity shrinks by 1 / (1 + drag * step) each step.</summary>
		public float drag { get { return m_Drag; } set { m_Drag = value; } }

		public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }

		/// <summary>Moves the body to the position in the next physics step.</summary>
		public void MovePosition(Vector2 position)
		{
			m_HasMoveTarget = true;
			m_MoveTarget = position;
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		/// <summary>A force acts over the next step; an impulse changes the velocity at once. Only dynamic bodies respond.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) m_Velocity += force / Mass;
			else m_PendingForce += force;
		}

		internal bool IsLive
		{
			get
			{
				GameObject go = gameObject;
				return !m_Destroyed && m_Simulated && !ReferenceEquals(go, null) && !go.m_Destroyed && go.m_InScene && go.activeInHierarchy;
			}
		}

		// One fixed step of plain integration.
		internal void Step(float dt)
		{
			Vector2 force = m_PendingForce;
			m_PendingForce = Vector2.zero;
			if (m_BodyType == RigidbodyType2D.Static)
			{
				m_HasMoveTarget = false;
				return;
			}
			if (m_BodyType == RigidbodyType2D.Dynamic)
			{
				m_Velocity += force / Mass * dt;
				if (m_Drag > 0f) m_Velocity *= 1f / (1f + m_Drag * dt);
			}
			Transform t = transform;
			Vector3 pos = t.position;
			if (m_HasMoveTarget)
			{
				m_HasMoveTarget = false;
				t.position = new Vector3(m_MoveTarget.x, m_MoveTarget.y, pos.z);
			}
			else if (m_Velocity.x != 0f || m_Velocity.y != 0f)
			{
				t.position = new Vector3(pos.x + m_Velocity.x * dt, pos.y + m_Velocity.y * dt, pos.z);
			}
		}
	}
}
