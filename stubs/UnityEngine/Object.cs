// Stand-in for the Unity engine, not Unity: objects, components, the transform hierarchy and
// Instantiate, with only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class SerializeField : Attribute {}

	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		/// <summary>
		/// As in Unity, a destroyed object equals null.
		/// </summary>
		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static void Destroy (Object obj, float t = 0f) {
			Engine.Destroy (obj, t);
		}

		/// <summary>
		/// Clones the hierarchy: public and [SerializeField] fields are copied, serializable classes
		/// and lists deep-copied, references into the hierarchy pointed at the clones.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			var copy = Clone (source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields (pair.Key, pair.Value, map);
				}
			}
			foreach (var c in copy.Tree ().SelectMany (g => g.components).ToList ()) {
				Engine.Add (c);
			}
			return map[original];
		}

		static GameObject Clone (GameObject source, Dictionary<Object, Object> map) {
			var g = new GameObject (source.name, true) { layer = source.layer };
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (var c in source.components.Skip (1)) {
				var clone = (Component)Activator.CreateInstance (c.GetType (), true);
				clone.gameObject = g;
				g.components.Add (clone);
				map[c] = clone;
			}
			foreach (var child in source.transform.children) {
				var childCopy = Clone (child.gameObject, map).transform;
				childCopy.parentTransform = g.transform;
				g.transform.children.Add (childCopy);
			}
			return g;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map) {
			foreach (var f in SerializedFields (from.GetType ())) {
				f.SetValue (to, CopyValue (f.GetValue (from), map));
			}
		}

		static object CopyValue (object v, Dictionary<Object, Object> map) {
			var o = v as Object;
			Object mapped;
			if ((object)o != null) {
				return map.TryGetValue (o, out mapped) ? mapped : o;
			}
			var list = v as IList;
			if (list != null) {
				var copy = v is Array ? Array.CreateInstance (v.GetType ().GetElementType (), list.Count) : (IList)Activator.CreateInstance (v.GetType ());
				for (int i = 0; i < list.Count; i++) {
					if (v is Array) {
						copy[i] = CopyValue (list[i], map);
					} else {
						copy.Add (CopyValue (list[i], map));
					}
				}
				return copy;
			}
			if (v == null || v is string || v.GetType ().IsValueType) {
				return v;
			}
			var n = Activator.CreateInstance (v.GetType (), true);
			CopyFields (v, n, map);
			return n;
		}

		/// <summary>
		/// A new component gets fresh instances for its null serializable fields, as the serializer
		/// gives them.
		/// </summary>
		internal static void FillSerializedFields (Component c) {
			foreach (var f in SerializedFields (c.GetType ())) {
				var t = f.FieldType;
				if (f.GetValue (c) == null && t != typeof(string) && !typeof(Object).IsAssignableFrom (t)) {
					f.SetValue (c, t.IsArray ? Array.CreateInstance (t.GetElementType (), 0) : Activator.CreateInstance (t, true));
				}
			}
		}

		static IEnumerable<FieldInfo> SerializedFields (Type t) {
			for (; t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (var f in t.GetFields (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					// Readonly fields pass this test and get copied and filled, unlike in Unity,
					// whose serializer skips them.
					if ((f.IsPublic || f.IsDefined (typeof(SerializeField))) && !f.IsNotSerialized && IsSerializable (f.FieldType)) {
						yield return f;
					}
				}
			}
		}

		static bool IsSerializable (Type t) {
			if (t.IsArray) {
				return IsSerializable (t.GetElementType ());
			}
			if (t.IsGenericType) {
				// List<T> is the only generic type that passes, yet an array or list of arrays or
				// lists passes too, unlike in Unity, whose serializer skips nested collections.
				return t.GetGenericTypeDefinition () == typeof(List<>) && IsSerializable (t.GetGenericArguments ()[0]);
			}
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom (t)
				|| (t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(object).Assembly);
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool inScene;
		public int layer;
		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject (string name) : this (name, true) {}

		internal GameObject (string name, bool inScene) {
			this.name = name;
			this.inScene = inScene;
			AddComponent<Transform> ();
		}

		/// <summary>
		/// A prefab: kept out of the scene, so it never runs; its clones do.
		/// </summary>
		public static GameObject CreatePrefab (string name) {
			return new GameObject (name, false);
		}

		public T AddComponent<T> () where T : Component {
			var c = (T)Activator.CreateInstance (typeof(T), true);
			c.gameObject = this;
			components.Add (c);
			Engine.Add (c);
			return c;
		}

		public T GetComponent<T> () where T : class {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public Component GetComponent (string type) {
			return components.FirstOrDefault (c => c.GetType ().Name == type);
		}

		/// <summary>
		/// includeInactive is ignored and every object of the tree is searched; in Unity, false
		/// leaves out inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) where T : class {
			return Tree ().SelectMany (g => g.components.OfType<T> ()).ToArray ();
		}

		internal IEnumerable<GameObject> Tree () {
			yield return this;
			foreach (var child in transform.children.ToList ()) {
				foreach (var g in child.gameObject.Tree ()) {
					yield return g;
				}
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem> (); } }

		public T GetComponent<T> () where T : class {
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponents<T> () where T : class {
			return gameObject.components.OfType<T> ().ToArray ();
		}

		public T GetComponentInChildren<T> () where T : class {
			return GetComponentsInChildren<T> ().FirstOrDefault ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) where T : class {
			return gameObject.GetComponentsInChildren<T> ();
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield now; the frame loop resumes it.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) {
			var co = new Coroutine { owner = this, routine = routine };
			if (Engine.Resume (co)) {
				Engine.coroutines.Add (co);
			}
			return co;
		}
	}

	public class Transform : Component {
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();

		/// <summary>
		/// Keeps the world position and rotation; a child of a prefab leaves the scene with it.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				var p = position;
				var r = rotation;
				if ((object)parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if ((object)value != null) {
					value.children.Add (this);
					foreach (var g in gameObject.Tree ()) {
						g.inScene = value.gameObject.inScene;
					}
				}
				position = p;
				rotation = r;
			}
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

		public Vector3 position {
			// Positions and rotations compose without any scale; a Unity Transform also applies
			// its parents' scale to a child's local position.
			get { return (object)parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * localPos; }
			set { localPos = (object)parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void LookAt (Vector3 worldPosition, Vector3 worldUp) {
			rotation = Quaternion.LookRotation (worldPosition - position, worldUp);
		}

		public Vector3 InverseTransformDirection (Vector3 direction) {
			return Quaternion.Inverse (rotation) * direction;
		}
	}
}
