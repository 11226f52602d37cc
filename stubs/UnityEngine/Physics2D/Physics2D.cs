// Stand-in for the Unity engine (UnityEngine.Physics2D): queries answered by plain geometry from the live
// 2D colliders (enabled, on active objects in the scene), layer masks honoured; and Simulate, the fixed
// step that moves the bodies and sends the trigger and collision messages. The engine stand-in calls
// Simulate(Time.fixedDeltaTime) after FixedUpdate through EngineHost.PhysicsStep.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		/// <summary>Whether queries report trigger colliders (true, as in the engine's default settings).</summary>
		public static bool queriesHitTriggers = true;

		private static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		private static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();

		// Pairs touching after the last step, and whether each pair is a trigger pair.
		private static Dictionary<ContactKey, bool> s_Contacts = new Dictionary<ContactKey, bool>();

		static Physics2D()
		{
			EngineHost.PhysicsStep += () => Simulate(Time.fixedDeltaTime);
			EngineHost.ResetStaticState += ResetState;
		}

		private static void ResetState()
		{
			s_Colliders.Clear();
			s_Bodies.Clear();
			s_Contacts = new Dictionary<ContactKey, bool>();
			queriesHitTriggers = true;
		}

		internal static void Register(Collider2D collider) { s_Colliders.Add(collider); }
		internal static void Register(Rigidbody2D body) { s_Bodies.Add(body); }

		// ---- queries ----

		/// <summary>The nearest collider met by the ray, or a hit that converts to false.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = RayHits(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Fills results with the colliders met on the line from start to end, nearest first; returns how many.</summary>
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
		{
			Vector2 delta = end - start;
			return Fill(RayHits(start, delta, delta.magnitude, layerMask), results);
		}

		/// <summary>Fills results with the colliders met by a circle swept along the direction, nearest first; returns how many.</summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero) distance = 0f;
			foreach (Collider2D c in Queried(layerMask))
			{
				float d;
				Vector2 point, normal;
				if (c.WorldShape().CircleCast(origin, radius, dir, distance, out d, out point, out normal))
				{
					hits.Add(new RaycastHit2D(c, point, normal, d, Fraction(d, distance)));
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return Fill(hits, results);
		}

		/// <summary>Fills results with the colliders that contain the point; returns how many.</summary>
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int count = 0;
			foreach (Collider2D c in Queried(layerMask))
			{
				if (count >= results.Length) break;
				if (c.WorldShape().ContainsPoint(point)) results[count++] = c;
			}
			return count;
		}

		/// <summary>Fills results with the colliders that touch the circle; returns how many.</summary>
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int count = 0;
			foreach (Collider2D c in Queried(layerMask))
			{
				if (count >= results.Length) break;
				if (c.WorldShape().OverlapsCircle(point, radius)) results[count++] = c;
			}
			return count;
		}

		private static List<RaycastHit2D> RayHits(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero) distance = 0f;
			foreach (Collider2D c in Queried(layerMask))
			{
				float d;
				Vector2 normal;
				if (c.WorldShape().Raycast(origin, dir, distance, out d, out normal))
				{
					hits.Add(new RaycastHit2D(c, origin + dir * d, normal, d, Fraction(d, distance)));
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static float Fraction(float d, float distance)
		{
			return distance > 0f && !float.IsInfinity(distance) ? d / distance : 0f;
		}

		private static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
		{
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++) results[i] = hits[i];
			return count;
		}

		// Live colliders on the mask's layers, triggers only when queries hit triggers.
		private static List<Collider2D> Queried(int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && !queriesHitTriggers) continue;
				list.Add(c);
			}
			return list;
		}

		// Drops destroyed colliders from the registry and returns the live ones.
		private static List<Collider2D> LiveColliders()
		{
			s_Colliders.RemoveAll(c => c.m_Destroyed || (!ReferenceEquals(c.gameObject, null) && c.gameObject.m_Destroyed));
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in s_Colliders)
			{
				if (c.IsLive) list.Add(c);
			}
			return list;
		}

		// ---- the fixed step ----

		/// <summary>
		/// Runs one physics step: moves every live body (MovePosition, else velocity), then sends
		/// OnTriggerEnter2D/Stay2D/Exit2D and OnCollisionEnter2D/Stay2D/Exit2D for the touching pairs in
		/// which at least one collider has a body. Returns true when it ran.
		/// </summary>
		public static bool Simulate(float step)
		{
			if (step <= 0f) return false;

			s_Bodies.RemoveAll(b => b.m_Destroyed || (!ReferenceEquals(b.gameObject, null) && b.gameObject.m_Destroyed));
			foreach (Rigidbody2D body in s_Bodies.ToArray())
			{
				if (body.IsLive) body.Step(step);
			}

			// Shapes and bodies after the move.
			List<Collider2D> live = LiveColliders();
			Dictionary<Collider2D, Shape2D> shapes = new Dictionary<Collider2D, Shape2D>();
			Dictionary<Collider2D, Rigidbody2D> bodies = new Dictionary<Collider2D, Rigidbody2D>();
			List<Collider2D> withBody = new List<Collider2D>();
			foreach (Collider2D c in live)
			{
				shapes[c] = c.WorldShape();
				Rigidbody2D rb = c.attachedRigidbody;
				if (rb != null && rb.IsLive)
				{
					bodies[c] = rb;
					withBody.Add(c);
				}
			}

			Dictionary<ContactKey, bool> now = new Dictionary<ContactKey, bool>();
			foreach (Collider2D a in withBody)
			{
				Rigidbody2D bodyA = bodies[a];
				foreach (Collider2D b in live)
				{
					if (ReferenceEquals(a, b)) continue;
					Rigidbody2D bodyB;
					bool bHasBody = bodies.TryGetValue(b, out bodyB);
					// A pair of two bodied colliders is seen from both sides: keep one.
					if (bHasBody && a.GetInstanceID() > b.GetInstanceID()) continue;
					if (bHasBody && ReferenceEquals(bodyA, bodyB)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !IsDynamic(bodyA) && !(bHasBody && IsDynamic(bodyB))) continue;
					if (!shapes[a].Overlaps(shapes[b])) continue;
					now[new ContactKey(a, b)] = trigger;
				}
			}

			Dictionary<ContactKey, bool> before = s_Contacts;
			s_Contacts = now;

			foreach (KeyValuePair<ContactKey, bool> pair in now)
			{
				bool wasTouching = before.ContainsKey(pair.Key);
				Send(pair.Key, pair.Value, wasTouching ? "Stay2D" : "Enter2D", shapes);
			}
			foreach (KeyValuePair<ContactKey, bool> pair in before)
			{
				if (!now.ContainsKey(pair.Key)) Send(pair.Key, pair.Value, "Exit2D", null);
			}
			return true;
		}

		private static bool IsDynamic(Rigidbody2D body) { return body.bodyType == RigidbodyType2D.Dynamic; }

		private static void Send(ContactKey key, bool trigger, string phase, Dictionary<Collider2D, Shape2D> shapes)
		{
			if (trigger)
			{
				Deliver(key.a, "OnTrigger" + phase, key.b);
				Deliver(key.b, "OnTrigger" + phase, key.a);
				return;
			}
			Deliver(key.a, "OnCollision" + phase, MakeCollision(key.a, key.b, shapes));
			Deliver(key.b, "OnCollision" + phase, MakeCollision(key.b, key.a, shapes));
		}

		// The collision as seen by self: the contact is the point of self's shape nearest to the other's centre.
		private static Collision2D MakeCollision(Collider2D self, Collider2D other, Dictionary<Collider2D, Shape2D> shapes)
		{
			ContactPoint2D[] contacts = new ContactPoint2D[0];
			Shape2D selfShape, otherShape;
			if (shapes != null && shapes.TryGetValue(self, out selfShape) && shapes.TryGetValue(other, out otherShape))
			{
				Vector2 point = selfShape.ClosestPoint(otherShape.center);
				Vector2 normal = (selfShape.center - otherShape.center).normalized;
				contacts = new[] { new ContactPoint2D(point, normal, other, self) };
			}
			return new Collision2D(other, self, contacts);
		}

		// To the collider's object, and to its body's object when that is another one; never to destroyed objects.
		private static void Deliver(Collider2D target, string message, object argument)
		{
			if (target == null) return;
			GameObject go = target.gameObject;
			if (go == null) return;
			go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D rb = target.attachedRigidbody;
			if (rb != null && rb.gameObject != null && !ReferenceEquals(rb.gameObject, go))
			{
				rb.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			}
		}

		// An unordered pair of colliders.
		private struct ContactKey : IEquatable<ContactKey>
		{
			internal readonly Collider2D a;
			internal readonly Collider2D b;

			internal ContactKey(Collider2D first, Collider2D second)
			{
				if (first.GetInstanceID() <= second.GetInstanceID())
				{
					a = first;
					b = second;
				}
				else
				{
					a = second;
					b = first;
				}
			}

			public bool Equals(ContactKey other) { return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b); }
			public override bool Equals(object obj) { return obj is ContactKey k && Equals(k); }
			public override int GetHashCode() { return a.GetInstanceID() * 397 ^ b.GetInstanceID(); }
		}
	}
}
