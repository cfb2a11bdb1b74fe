// Stand-in for the Unity engine, not Unity: rigidbodies that integrate velocity and torque, sphere
// colliders that send OnTriggerEnter when they start to overlap, layers and sphere casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Each fixed step spins and moves every rigidbody, then sends OnTriggerEnter both ways for
	/// each newly overlapping pair of enabled sphere colliders; unlike Unity, there is no gravity,
	/// linear drag or contact response.
	/// </summary>
	public enum ForceMode { Force, Acceleration }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1, angularDrag = 0.05f;
		internal Vector3 angularAcceleration;

		/// <summary>
		/// World torque; Force divides by the mass, Acceleration does not.
		/// </summary>
		public void AddTorque (Vector3 torque, ForceMode mode = ForceMode.Force) {
			// Force mode divides by the mass here, while Unity divides torque by the inertia
			// tensor.
			angularAcceleration += mode == ForceMode.Force ? torque / mass : torque;
		}

		public void AddRelativeTorque (Vector3 torque, ForceMode mode = ForceMode.Force) {
			AddTorque (transform.rotation * torque, mode);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public struct RaycastHit {
		public float distance;
	}

	public struct LayerMask {
		/// <summary>
		/// The layer names, as the project's settings declare them.
		/// </summary>
		public static readonly string[] names = new string[32];
		public int value;

		public static int NameToLayer (string layerName) {
			return Array.IndexOf (names, layerName);
		}

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
	}

	public static class Physics {
		static HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>> ();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>> ();

		internal static void Reset () {
			ignored.Clear ();
			touching.Clear ();
		}

		public static void IgnoreCollision (Collider a, Collider b) {
			ignored.Add (Tuple.Create (a, b));
			ignored.Add (Tuple.Create (b, a));
		}

		static IEnumerable<SphereCollider> Spheres { get { return Engine.Components.OfType<SphereCollider> ().Where (c => c.enabled); } }

		internal static void Step () {
			float dt = Time.fixedDeltaTime;
			foreach (var body in Engine.Components.OfType<Rigidbody> ().ToList ()) {
				body.angularVelocity = (body.angularVelocity + body.angularAcceleration * dt) * Math.Max (0, 1 - body.angularDrag * dt);
				body.angularAcceleration = Vector3.zero;
				if (body.angularVelocity != Vector3.zero) {
					body.transform.rotation = Quaternion.AngleAxis (body.angularVelocity.magnitude * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
				}
				body.transform.position += body.velocity * dt;
			}
			var spheres = Spheres.Select (c => new { c, p = c.transform.position }).ToList ();
			var now = new HashSet<Tuple<Collider, Collider>> ();
			for (int i = 0; i < spheres.Count; i++) {
				for (int j = i + 1; j < spheres.Count; j++) {
					var a = spheres[i].c;
					var b = spheres[j].c;
					var pair = Tuple.Create<Collider, Collider> (a, b);
					float reach = a.radius + b.radius;
					// isTrigger is never read, so any two overlapping spheres fire; Unity needs a
					// trigger collider and a rigidbody.
					if (a.gameObject == b.gameObject || (spheres[i].p - spheres[j].p).sqrMagnitude > reach * reach || ignored.Contains (pair)) {
						continue;
					}
					now.Add (pair);
					if (!touching.Contains (pair)) {
						Trigger (a, b);
						Trigger (b, a);
					}
				}
			}
			touching = now;
		}

		static void Trigger (Collider self, Collider other) {
			foreach (var script in self.GetComponents<MonoBehaviour> ()) {
				Engine.Send (script, "OnTriggerEnter", other);
			}
		}

		/// <summary>
		/// Sweeps a sphere along the direction; the nearest enabled collider on the mask's layers
		/// that it meets gives the hit distance. Colliders that the sphere starts in are passed over.
		/// </summary>
		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			direction = direction.normalized;
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (var c in Spheres.Where (s => (layerMask & (1 << s.gameObject.layer)) != 0)) {
				var toCenter = c.transform.position - origin;
				float along = Vector3.Dot (toCenter, direction), reach = radius + c.radius;
				float miss = toCenter.sqrMagnitude - along * along;
				float distance = along - (float)Math.Sqrt (Math.Max (0, reach * reach - miss));
				if (miss <= reach * reach && distance >= 0 && distance <= maxDistance && distance < hitInfo.distance) {
					hitInfo.distance = distance;
				}
			}
			return hitInfo.distance != float.MaxValue;
		}
	}
}
