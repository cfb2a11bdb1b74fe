// Stand-in for the Unity engine, not Unity: the camera's projection, the screen, a record of the GUI
// draws of the frame, and plain holders for art, sound and particles. There is no renderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Component {
		public float fieldOfView = 60;

		public static Camera main { get { return Engine.Components.OfType<Camera> ().FirstOrDefault (); } }

		/// <summary>
		/// Pixels from the bottom left, z the depth; a point behind the camera comes out mirrored.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 position) {
			var local = transform.InverseTransformDirection (position - transform.position);
			float scale = Screen.height / 2f / (float)Math.Tan (fieldOfView * Mathf.Deg2Rad / 2) / local.z;
			return new Vector3 (Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
		}
	}

	public static class Screen {
		public static int width = 1024, height = 768;
	}

	public enum ScaleMode { ScaleToFit }

	public static class GUI {
		/// <summary>
		/// The draws of the last OnGUI pass: texture name and rectangle.
		/// </summary>
		public static readonly List<Tuple<string, Rect>> draws = new List<Tuple<string, Rect>> ();

		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) {
			draws.Add (Tuple.Create (image.name, position));
		}
	}

	public class Texture : Object {}

	public class Material : Object {
		public Color color;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Bounds bounds;
	}

	public class MeshRenderer : Renderer {}

	public class MeshFilter : Component {}

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];
		public Material material = new Material ();

		public void SetPosition (int index, Vector3 position) {
			positions[index] = position;
		}
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioSource : Component {
		public float pitch = 1;
	}

	public class ParticleSystem : Component {
		public float duration = 5;
	}
}
