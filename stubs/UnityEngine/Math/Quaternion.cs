// Stand-in for the Unity engine (UnityEngine.Quaternion): plain rotation maths with the engine's rules
// (Euler angles in degrees, applied Z first, then X, then Y).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Rotation of z degrees about Z, then x about X, then y about Y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AxisRotation(y, 1) * AxisRotation(x, 0) * AxisRotation(z, 2);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// Rotation of the given degrees about one of the X (0), Y (1) or Z (2) axes.
		private static Quaternion AxisRotation(float degrees, int axis)
		{
			double half = degrees * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			float c = (float)Math.Cos(half);
			switch (axis)
			{
				case 0: return new Quaternion(s, 0f, 0f, c);
				case 1: return new Quaternion(0f, s, 0f, c);
				default: return new Quaternion(0f, 0f, s, c);
			}
		}

		/// <summary>The Euler angles in degrees, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				double sinX = 2.0 * (w * x - y * z);
				if (sinX > 1.0) sinX = 1.0;
				if (sinX < -1.0) sinX = -1.0;
				double ex = Math.Asin(sinX);
				double ey, ez;
				if (Math.Abs(sinX) < 0.9999999)
				{
					ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				}
				else
				{
					// Looking straight up or down: Y and Z turn about the same axis, so Z is taken as 0.
					ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
					ez = 0.0;
				}
				return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
			}
			set { this = Euler(value); }
		}

		private static float WrapDegrees(double radians)
		{
			double deg = radians * 180.0 / Math.PI;
			deg %= 360.0;
			if (deg < 0.0) deg += 360.0;
			float result = (float)deg;
			return result >= 360f ? 0f : result;
		}

		/// <summary>Rotation of angle degrees about the given axis.</summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n == Vector3.zero) return identity;
			double half = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>The shortest rotation that turns the direction fromDirection into toDirection.</summary>
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = fromDirection.normalized;
			Vector3 to = toDirection.normalized;
			if (from == Vector3.zero || to == Vector3.zero) return identity;
			float dot = Mathf.Clamp(Vector3.Dot(from, to), -1f, 1f);
			Vector3 axis = Vector3.Cross(from, to);
			if (axis.sqrMagnitude < 1E-12f)
			{
				if (dot > 0f) return identity;
				// Opposite directions: half a turn about any axis at right angles to them.
				axis = Vector3.Cross(from, Vector3.right);
				if (axis.sqrMagnitude < 1E-12f) axis = Vector3.Cross(from, Vector3.up);
				return AngleAxis(180f, axis);
			}
			return AngleAxis((float)(Math.Acos(dot) * 180.0 / Math.PI), axis);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		/// <summary>The rotation whose Z axis points along forward and whose Y axis leans towards upwards.</summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-12f) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			// Columns of the rotation matrix are r, u, f.
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return q;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		/// <summary>Rotates the point by this rotation.</summary>
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		// Same rotation when the dot product is (almost) 1, as in the engine.
		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
