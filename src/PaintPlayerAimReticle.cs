/*
 * Draws one reticle per weapon emplacement, at the point a shot fired straight along the ship's
 * forward axis would reach at the target's distance. Nothing is drawn without a target or a main
 * camera.
 */
using UnityEngine;

public class PaintPlayerAimReticle : MonoBehaviour {
	public Texture reticleTexture;
	public SpaceshipControl playerShip;
	
	// Use this for initialization
	void Start () {
		playerShip = ShipManager.instance.playerShip;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnGUI() {
		if (playerShip.Target == null || Camera.main == null) {
			return;
		}

		foreach (var emplacementPosition in playerShip.NextEmplacementPositions) {
			var target = playerShip.Target;
			float distance = (target == null ? 100f : Approximate.Sqrt (Vector3.SqrMagnitude (playerShip.transform.position - target.transform.position)));
			var screenPoint = Camera.main.WorldToScreenPoint(emplacementPosition + playerShip.transform.forward * distance);
			// GUI y runs downward while screen points run upward, hence Screen.height minus y. The
			// 16-pixel offsets center the 32-pixel texture.
			GUI.DrawTexture(new Rect (screenPoint.x - 16, Screen.height - screenPoint.y - 16, 32, 32), reticleTexture, ScaleMode.ScaleToFit, true);
		}
	}
}
