/*
 * Draws a line segment around a pivot point that points in a given direction, with optional text,
 * and colors it by whether the direction points forward or back. Setting Direction rebuilds the
 * line, color, material and label at once. Start must run first, because the setters use the line
 * renderer and text mesh it fetches.
 */
using UnityEngine;

public class TargetDirectionIndicator : MonoBehaviour {
	public bool show;
	public Vector3 direction = new Vector3 (1f, 0f, 0f);
	public float length = 1.5f;
	public Color color = Color.blue;
	public Vector3 pivotPosition = new Vector3 (0, 0, 10f);
	public float marginFromCenter = 2;
	public Color inFrontColor = Color.blue;
	public Color behindColor = Color.yellow;
	public Material inFrontMaterial, behindMaterial;
	public string text = string.Empty;
	public Vector3 textRelativePosition = new Vector3(0, -0.5f, 0);
	private TextMesh textMesh;
	public SpaceshipControl targetShip;
	private LineRenderer lineRenderer;
	
	// Use this for initialization
	void Start () {
		lineRenderer = GetComponent<LineRenderer>();
		textMesh = GetComponentInChildren<TextMesh>();
		Visible = show;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public Vector3 Direction {
		get { return direction; }
		// Example: pivot (0,0,10), direction (1,0,0), margin 2 and length 1.5 give a line from
		// (2,0,10) to (3.5,0,10) and text at (2.75,-0.5,10).
		set { 
			direction = value;
			direction.Normalize();
			lineRenderer.SetPosition(0, pivotPosition + direction * marginFromCenter);
			lineRenderer.SetPosition(1, pivotPosition + direction * (marginFromCenter + length));
			
			// A positive z means the direction has a forward component; zero or negative counts as
			// behind.
			if (direction.z > 0) {
				color = inFrontColor;
				if (inFrontMaterial != null) {
					lineRenderer.material = inFrontMaterial;
				}
				lineRenderer.material.color = this.color;
			} else {
				color = behindColor;
				if (behindMaterial != null) {
					lineRenderer.material = behindMaterial;
				}
				lineRenderer.material.color = color;
			}
			
			if (text != string.Empty) {
				textMesh.GetComponent<Renderer>().enabled = true;
				textMesh.text = this.text;
				textMesh.transform.localPosition = pivotPosition + direction * (marginFromCenter + length / 2f) + textRelativePosition;
			} else {
				textMesh.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public bool Visible {
		get { return show; }
		set {
			show = value;
			lineRenderer.enabled = value;
			textMesh.GetComponent<Renderer>().enabled = value;
		}
	}

	/// <summary>
	/// Only stores the text, which is shown or hidden on the next Direction assignment, so set Text
	/// before Direction.
	/// </summary>
	public string Text {
		get { return text; }
		set { 
			text = value;
		}
	}
}
