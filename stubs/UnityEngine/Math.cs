// Stand-in for the Unity engine, not Unity: vectors, rotations (left-handed, +z forward, +y up,
// +x right, Euler angles applied z, x, then y), colours, bounds and rectangles.
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3 (0, 0, 0), forward = new Vector3 (0, 0, 1), up = new Vector3 (0, 1, 0), right = new Vector3 (1, 0, 0);

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float this[int i] {
			// Any index other than 0 or 1 reads or writes z here; Unity throws for an index
			// outside 0 to 2.
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt (sqrMagnitude); } }
		public Vector3 normalized { get { return Normalize (this); } }

		public void Normalize () {
			this = Normalize (this);
		}

		public static Vector3 Normalize (Vector3 v) {
			float m = v.magnitude;
			return m > 1e-5f ? v / m : zero;
		}

		public static float SqrMagnitude (Vector3 v) {
			return v.sqrMagnitude;
		}

		public static float Dot (Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance (Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		/// <summary>
		/// The angle in degrees between two directions.
		/// </summary>
		public static float Angle (Vector3 from, Vector3 to) {
			// A zero vector normalizes to zero here, so the dot product is 0 and the angle comes
			// out as 90. Unity returns 0 when either vector is that short.
			return (float)Math.Acos (Math.Max (-1f, Math.Min (1f, Dot (from.normalized, to.normalized)))) * Mathf.Rad2Deg;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override string ToString () {
			return string.Format ("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static readonly Quaternion identity = new Quaternion (0, 0, 0, 1);

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			axis = axis.normalized * (float)Math.Sin (angle * Mathf.Deg2Rad / 2);
			return new Quaternion (axis.x, axis.y, axis.z, (float)Math.Cos (angle * Mathf.Deg2Rad / 2));
		}

		public static Quaternion Euler (float x, float y, float z) {
			return AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		}

		public static Quaternion Inverse (Quaternion q) {
			return new Quaternion (-q.x, -q.y, -q.z, q.w);
		}

		/// <summary>
		/// The rotation whose forward is the given direction and whose up is as close to the given
		/// up as it can be.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards) {
			var f = forward.normalized;
			if (f == Vector3.zero) {
				return identity;
			}
			var r = Vector3.Cross (upwards, f);
			if (r.sqrMagnitude < 1e-10f) {
				r = Vector3.Cross (Vector3.forward, f);
			}
			r = r.normalized;
			var u = Vector3.Cross (f, r);
			float trace = r.x + u.y + f.z, s;
			if (trace > 0) {
				s = (float)Math.Sqrt (trace + 1) * 2;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z) {
				s = (float)Math.Sqrt (1 + r.x - u.y - f.z) * 2;
				return new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z) {
				s = (float)Math.Sqrt (1 + u.y - r.x - f.z) * 2;
				return new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			s = (float)Math.Sqrt (1 + f.z - r.x - u.y) * 2;
			return new Quaternion ((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
		}

		/// <summary>
		/// Degrees from 0 to 360, in Unity's order: z, then x, then y.
		/// </summary>
		public Vector3 eulerAngles {
			get {
				double sinX = -2 * (y * z - w * x), ex, ey, ez = 0;
				if (Math.Abs (sinX) < 0.9999) {
					ex = Math.Asin (sinX);
					ey = Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					ez = Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				} else {
					ex = Math.Sign (sinX) * Math.PI / 2;
					ey = Math.Atan2 (-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				}
				return new Vector3 (Wrap (ex), Wrap (ey), Wrap (ez));
			}
		}

		static float Wrap (double radians) {
			var degrees = (float)(radians * Mathf.Rad2Deg);
			return degrees < 0 ? degrees + 360 : degrees;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			var t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public static readonly Color red = new Color (1, 0, 0), blue = new Color (0, 0, 1), yellow = new Color (1, 0.92f, 0.016f), magenta = new Color (1, 0, 1);

		public Color (float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Bounds {
		public Vector3 center, extents;

		public void Encapsulate (Bounds bounds) {
			var min = new Vector3 (Math.Min (center.x - extents.x, bounds.center.x - bounds.extents.x), Math.Min (center.y - extents.y, bounds.center.y - bounds.extents.y), Math.Min (center.z - extents.z, bounds.center.z - bounds.extents.z));
			var max = new Vector3 (Math.Max (center.x + extents.x, bounds.center.x + bounds.extents.x), Math.Max (center.y + extents.y, bounds.center.y + bounds.extents.y), Math.Max (center.z + extents.z, bounds.center.z + bounds.extents.z));
			center = (min + max) / 2;
			extents = (max - min) / 2;
		}

		public static bool operator == (Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator != (Bounds a, Bounds b) { return !(a == b); }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString () {
			// Prints bare whole numbers, unlike Unity, which labels the values x:, y:, width: and
			// height:.
			return string.Format ("({0:0}, {1:0}, {2:0}, {3:0})", x, y, width, height);
		}
	}
}
