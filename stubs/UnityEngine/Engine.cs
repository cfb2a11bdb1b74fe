// Stand-in for the Unity engine, not Unity: the frame loop (Awake, Start, FixedUpdate, the physics
// step, Update, coroutines, OnGUI, destroys), time, keys and random numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The part of the engine that runs the scene: one fixed step of 0.02 s a frame.
	/// </summary>
	public static class Engine {
		internal static List<Component> all = new List<Component> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		static Dictionary<Object, float> destroys = new Dictionary<Object, float> ();
		static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo> ();

		public static IEnumerable<Component> Components { get { return all.Where (c => !c.destroyed && c.gameObject.inScene); } }

		public static void Reset () {
			all.Clear ();
			coroutines.Clear ();
			destroys.Clear ();
			Time.frameCount = 0;
			Physics.Reset ();
			Input.SetKeys ();
			GUI.draws.Clear ();
		}

		internal static void Add (Component c) {
			Object.FillSerializedFields (c);
			if (c.gameObject.inScene && !(c is Transform)) {
				all.Add (c);
				Send (c, "Awake");
			}
		}

		internal static void Send (Component c, string message, params object[] args) {
			var key = Tuple.Create (c.GetType (), message);
			MethodInfo m;
			if (!methods.TryGetValue (key, out m)) {
				for (var t = c.GetType (); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
					m = t.GetMethod (message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				}
				methods[key] = m;
			}
			if (m != null) {
				// An exception thrown inside a script method escapes here and ends the run; Unity
				// instead logs it and goes on with the frame.
				m.Invoke (c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Length == 0 ? null : args, null);
			}
		}

		static void Each (string message) {
			foreach (var c in Components.OfType<MonoBehaviour> ().ToList ()) {
				if (!c.destroyed && c.started) {
					Send (c, message);
				}
			}
		}

		public static void Run (float seconds) {
			for (int i = (int)Math.Round (seconds / Time.fixedDeltaTime); i > 0; i--) {
				Frame ();
			}
		}

		public static void Frame () {
			Time.frameCount++;
			// Start in the order the components were made, those made during Start included.
			for (int i = 0; i < all.Count; i++) {
				var c = all[i] as MonoBehaviour;
				if (c != null && !c.started && !c.destroyed && c.gameObject.inScene) {
					c.started = true;
					Send (c, "Start");
				}
			}
			Each ("FixedUpdate");
			Physics.Step ();
			Each ("Update");
			foreach (var co in coroutines.ToList ()) {
				if (co.owner.destroyed || (Time.time >= co.resumeAt && Time.frameCount > co.frame && !Resume (co))) {
					coroutines.Remove (co);
				}
			}
			GUI.draws.Clear ();
			Each ("OnGUI");
			foreach (var pair in destroys.Where (d => d.Value <= Time.time + 1e-4f).ToList ()) {
				destroys.Remove (pair.Key);
				var g = pair.Key as GameObject;
				if (g == null) {
					pair.Key.destroyed = true;
					((Component)pair.Key).gameObject.components.Remove ((Component)pair.Key);
					continue;
				}
				if ((object)g.transform.parentTransform != null) {
					g.transform.parentTransform.children.Remove (g.transform);
				}
				foreach (var o in g.Tree ().ToList ()) {
					o.destroyed = true;
					o.components.ForEach (c => c.destroyed = true);
				}
			}
			all.RemoveAll (c => c.destroyed);
			Input.down.Clear ();
		}

		internal static void Destroy (Object obj, float t) {
			float due;
			if (obj != null && (!destroys.TryGetValue (obj, out due) || due > Time.time + t)) {
				destroys[obj] = Time.time + t;
			}
		}

		internal static bool Resume (Coroutine co) {
			if (!co.routine.MoveNext ()) {
				return false;
			}
			var wait = co.routine.Current as WaitForSeconds;
			co.resumeAt = Time.time + (wait == null ? 0f : wait.seconds) - 1e-4f;
			co.frame = Time.frameCount;
			return true;
		}
	}

	public static class Time {
		public static int frameCount;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// Each frame runs exactly one fixed step, so time, fixedTime and deltaTime all move in
		/// 0.02 s steps. In Unity, deltaTime follows the real frame length, and a frame may run
		/// several fixed steps or none.
		/// </summary>
		public static float time { get { return frameCount * fixedDeltaTime; } }
		public static float fixedTime { get { return time; } }
		public static float deltaTime { get { return fixedDeltaTime; } }
	}

	public enum KeyCode { Backspace, Space, A, C, D, E, F, Q, R, S, T, W, X, Y }

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode> ();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode> ();

		/// <summary>
		/// The keys held from now on; each counts as pressed down in the next frame.
		/// </summary>
		public static void SetKeys (params KeyCode[] keys) {
			held = new HashSet<KeyCode> (keys);
			// Every key given here counts as newly pressed for one frame, even if it was already
			// held, and Frame clears the set at its end. Unity reports a key down only in the
			// frame it goes from up to down.
			down = new HashSet<KeyCode> (keys);
		}

		public static bool GetKey (KeyCode key) {
			return held.Contains (key);
		}

		public static bool GetKeyDown (KeyCode key) {
			return down.Contains (key);
		}
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static void InitState (int seed) {
			random = new System.Random (seed);
		}

		public static float Range (float min, float max) {
			return min + (float)random.NextDouble () * (max - min);
		}

		public static int Range (int min, int max) {
			return min < max ? random.Next (min, max) : min;
		}
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);

		public static float Sqrt (float f) {
			return (float)Math.Sqrt (f);
		}

		public static float Max (float a, float b) {
			return Math.Max (a, b);
		}

		public static float Min (float a, float b) {
			return Math.Min (a, b);
		}

		public static float Clamp (float value, float min, float max) {
			return Math.Min (max, Math.Max (min, value));
		}
	}

	public static class Debug {
		/// <summary>
		/// Draws nothing: there is no renderer.
		/// </summary>
		public static void DrawLine (Vector3 start, Vector3 end, Color color = default(Color)) {}
	}
}
