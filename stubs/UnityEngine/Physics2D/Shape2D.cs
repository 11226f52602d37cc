// Stand-in for the Unity engine's 2D physics (Box2D inside the engine): the plain geometry of one collider
// in world space (a circle, or closed point loops read with the even-odd rule), used by the queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class Shape2D
	{
		internal bool isCircle;
		internal Vector2 center;
		internal float radius;
		internal readonly List<Vector2[]> loops = new List<Vector2[]>();
		internal Vector2 min;
		internal Vector2 max;

		internal static Shape2D Circle(Vector2 center, float radius)
		{
			Shape2D s = new Shape2D();
			s.isCircle = true;
			s.center = center;
			s.radius = Math.Abs(radius);
			s.min = new Vector2(center.x - s.radius, center.y - s.radius);
			s.max = new Vector2(center.x + s.radius, center.y + s.radius);
			return s;
		}

		internal static Shape2D Polygon(List<Vector2[]> worldLoops)
		{
			Shape2D s = new Shape2D();
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (Vector2[] loop in worldLoops)
			{
				if (loop == null || loop.Length == 0) continue;
				s.loops.Add(loop);
				foreach (Vector2 p in loop)
				{
					if (p.x < minX) minX = p.x;
					if (p.y < minY) minY = p.y;
					if (p.x > maxX) maxX = p.x;
					if (p.y > maxY) maxY = p.y;
				}
			}
			if (s.loops.Count == 0)
			{
				minX = minY = maxX = maxY = 0f;
			}
			s.min = new Vector2(minX, minY);
			s.max = new Vector2(maxX, maxY);
			s.center = new Vector2((minX + maxX) * 0.5f, (minY + maxY) * 0.5f);
			return s;
		}

		internal bool IsEmpty { get { return !isCircle && loops.Count == 0; } }

		internal bool BoundsOverlap(Vector2 otherMin, Vector2 otherMax)
		{
			return !(otherMax.x < min.x || otherMin.x > max.x || otherMax.y < min.y || otherMin.y > max.y);
		}

		internal bool ContainsPoint(Vector2 p)
		{
			if (isCircle) return (p - center).sqrMagnitude <= radius * radius;
			if (p.x < min.x || p.x > max.x || p.y < min.y || p.y > max.y) return false;
			bool inside = false;
			foreach (Vector2[] loop in loops)
			{
				for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
				{
					Vector2 a = loop[i], b = loop[j];
					if ((a.y > p.y) != (b.y > p.y))
					{
						float xCross = (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x;
						if (p.x < xCross) inside = !inside;
					}
				}
			}
			return inside || DistanceToEdges(p, out _) < 1E-05f;
		}

		/// <summary>The distance from p to the nearest edge (for a circle: to its rim), and the nearest point.</summary>
		internal float DistanceToEdges(Vector2 p, out Vector2 closest)
		{
			if (isCircle)
			{
				Vector2 d = p - center;
				float mag = d.magnitude;
				closest = mag > 1E-06f ? center + d / mag * radius : center + new Vector2(radius, 0f);
				return Math.Abs(mag - radius);
			}
			float best = float.MaxValue;
			closest = center;
			foreach (Vector2[] loop in loops)
			{
				for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
				{
					Vector2 c = ClosestOnSegment(loop[j], loop[i], p);
					float dist = (p - c).magnitude;
					if (dist < best)
					{
						best = dist;
						closest = c;
					}
				}
			}
			return best;
		}

		internal static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 <= 0f) return a;
			float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2);
			return a + ab * t;
		}

		/// <summary>The point of this shape nearest to p (p itself when inside).</summary>
		internal Vector2 ClosestPoint(Vector2 p)
		{
			if (ContainsPoint(p)) return p;
			Vector2 closest;
			DistanceToEdges(p, out closest);
			return closest;
		}

		internal bool OverlapsCircle(Vector2 c, float r)
		{
			if (!BoundsOverlap(new Vector2(c.x - r, c.y - r), new Vector2(c.x + r, c.y + r))) return false;
			if (isCircle) return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
			if (ContainsPoint(c)) return true;
			Vector2 closest;
			return DistanceToEdges(c, out closest) <= r;
		}

		internal bool Overlaps(Shape2D other)
		{
			if (IsEmpty || other.IsEmpty) return false;
			if (!BoundsOverlap(other.min, other.max)) return false;
			if (isCircle) return other.OverlapsCircle(center, radius);
			if (other.isCircle) return OverlapsCircle(other.center, other.radius);
			// Two outlines overlap when an edge of one crosses an edge of the other, or one lies inside the other.
			foreach (Vector2[] loopA in loops)
			{
				for (int i = 0, j = loopA.Length - 1; i < loopA.Length; j = i++)
				{
					foreach (Vector2[] loopB in other.loops)
					{
						for (int k = 0, l = loopB.Length - 1; k < loopB.Length; l = k++)
						{
							float t;
							if (SegmentHit(loopA[j], loopA[i], loopB[l], loopB[k], out t)) return true;
						}
					}
				}
			}
			return ContainsPoint(other.loops[0][0]) || other.ContainsPoint(loops[0][0]);
		}

		// Where segment p1-p2 crosses segment q1-q2, as the fraction t along p1-p2.
		private static bool SegmentHit(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, out float t)
		{
			t = 0f;
			Vector2 r = p2 - p1;
			Vector2 s = q2 - q1;
			float denom = r.x * s.y - r.y * s.x;
			if (Math.Abs(denom) < 1E-12f) return false;
			Vector2 qp = q1 - p1;
			t = (qp.x * s.y - qp.y * s.x) / denom;
			float u = (qp.x * r.y - qp.y * r.x) / denom;
			return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
		}

		// Beyond this distance from origin a cast of the given radius can no longer meet the shape.
		private float Reach(Vector2 origin, float r)
		{
			return (origin - center).magnitude + (max - min).magnitude + r + 1f;
		}

		/// <summary>
		/// The first point where the ray from origin along the unit direction dir meets the shape within
		/// maxDistance; a ray that starts inside hits at distance 0 with the normal facing back along it.
		/// </summary>
		internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = 0f;
			normal = -dir;
			if (IsEmpty) return false;
			if (ContainsPoint(origin)) return true;
			maxDistance = Math.Min(maxDistance, Reach(origin, 0f));
			if (isCircle)
			{
				Vector2 m = origin - center;
				float b = Vector2.Dot(m, dir);
				float c = m.sqrMagnitude - radius * radius;
				float disc = b * b - c;
				if (disc < 0f) return false;
				float t = -b - (float)Math.Sqrt(disc);
				if (t < 0f || t > maxDistance) return false;
				distance = t;
				normal = (origin + dir * t - center).normalized;
				return true;
			}
			Vector2 end = origin + dir * maxDistance;
			float best = float.MaxValue;
			foreach (Vector2[] loop in loops)
			{
				for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
				{
					float t;
					if (SegmentHit(origin, end, loop[j], loop[i], out t) && t * maxDistance < best)
					{
						best = t * maxDistance;
						Vector2 edge = loop[i] - loop[j];
						Vector2 n = new Vector2(-edge.y, edge.x).normalized;
						normal = Vector2.Dot(n, dir) > 0f ? -n : n;
					}
				}
			}
			if (best == float.MaxValue) return false;
			distance = best;
			return true;
		}

		/// <summary>
		/// The first distance along the unit direction dir at which a circle of radius r moving from origin
		/// touches the shape, within maxDistance.
		/// </summary>
		internal bool CircleCast(Vector2 origin, float r, Vector2 dir, float maxDistance, out float distance, out Vector2 point, out Vector2 normal)
		{
			distance = 0f;
			point = origin;
			normal = -dir;
			if (IsEmpty) return false;
			if (OverlapsCircle(origin, r))
			{
				point = ClosestPoint(origin);
				return true;
			}
			maxDistance = Math.Min(maxDistance, Reach(origin, r));
			if (isCircle)
			{
				// A ray against the circle grown by r.
				Shape2D grown = Circle(center, radius + r);
				Vector2 n;
				if (!grown.Raycast(origin, dir, maxDistance, out distance, out n)) return false;
				normal = n;
				point = center + (origin + dir * distance - center).normalized * radius;
				return true;
			}
			// March in steps no longer than half the radius, then narrow the first touching step down.
			float step = Math.Max(r * 0.5f, 0.01f);
			float prev = 0f;
			for (float t = step; ; t += step)
			{
				if (t > maxDistance) t = maxDistance;
				if (OverlapsCircle(origin + dir * t, r))
				{
					float lo = prev, hi = t;
					for (int i = 0; i < 24; i++)
					{
						float mid = (lo + hi) * 0.5f;
						if (OverlapsCircle(origin + dir * mid, r)) hi = mid;
						else lo = mid;
					}
					distance = hi;
					Vector2 c = origin + dir * hi;
					point = ClosestPoint(c);
					normal = (c - point).sqrMagnitude > 1E-12f ? (c - point).normalized : -dir;
					return true;
				}
				if (t >= maxDistance) return false;
				prev = t;
			}
		}
	}
}
