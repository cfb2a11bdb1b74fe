/*
 * Draws the player's target-tracking overlay on each GUI pass. It places a reticle at the target's
 * screen position, clamped to the screen edges, and a direction indicator with the distance when
 * the target is far off the nose. It also draws a lead reticle where blaster fire would meet the
 * target. With no target or camera, it only hides the indicator.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetTrackingAssist : MonoBehaviour {
	SpaceshipControl Self;
	public Texture targetTrackingReticleTexture, aimAssistReticleTexture;
	public TargetDirectionIndicator nearbyEnemyIndicatorPrototype, targetDirectionIndicator;
	Dictionary<SpaceshipControl, TargetDirectionIndicator> nearbyIndicators;

	// Use this for initialization
	void Start () {
		Self = ShipManager.instance.playerShip;
	}

	void OnGUI() {
		var target = Self.Target;
		if (target == null || Camera.main == null) {
			if (targetDirectionIndicator != null) {
				targetDirectionIndicator.Visible = false;
			}
			return;
		}
		
		var screenTarget = Camera.main.WorldToScreenPoint(target.transform.position);
		if (screenTarget.y < 0) {
			screenTarget.y = 0;
		}
		if (screenTarget.y > Screen.height) {
			screenTarget.y = Screen.height;
		}
		if (screenTarget.x < 0) {
			screenTarget.x = 0;
		}
		if (screenTarget.x > Screen.width) {
			screenTarget.x = Screen.width;
		}
		if (screenTarget.z <= 0) { // if the ship is behind us, set it in the corner
			// The reticle goes to the corner opposite the projected point; for example, a point in
			// the right half goes to x = 0.
			screenTarget.x = (screenTarget.x > Screen.width / 2 ? 0 : Screen.width);
			screenTarget.y = (screenTarget.y > Screen.height / 2 ? 0 : Screen.height);
		}
		GUI.DrawTexture (new Rect (screenTarget.x - 16, Screen.height - screenTarget.y - 16, 32, 32), targetTrackingReticleTexture, ScaleMode.ScaleToFit, true);
		if (targetDirectionIndicator != null) {
			var relativeShip = target.transform.position - Self.transform.position;
			var relativeShipDir = Self.transform.InverseTransformDirection (relativeShip);
			var distance = Approximate.Sqrt (relativeShip.sqrMagnitude);
			// The indicator shows only when the target is more than 30 degrees off the nose. The
			// text is the distance in thousands of units with two decimals, so 2346 units shows
			// 2.35.
			if (Vector3.Angle (Vector3.forward, relativeShipDir) > 30) {
				targetDirectionIndicator.Text = string.Format ("{0:0.00}", distance / 1000f);
				targetDirectionIndicator.Direction = relativeShipDir;
				if (!targetDirectionIndicator.Visible) {
					targetDirectionIndicator.Visible = true;
				}
			} else {
				targetDirectionIndicator.Text = string.Empty;
				if (targetDirectionIndicator.Visible) {
					targetDirectionIndicator.Visible = false;
				}
			}
		}

		var targetPos = target.transform.position;
		var targetSpeed = target.speed;
		var targetForward = target.transform.forward;
		var distancePlayerToTarget = Vector3.Distance (Self.transform.position, targetPos);
		var blasterSpeed = Self.BlasterSpeed;
		var secondsBlasterReachesTarget = distancePlayerToTarget / blasterSpeed;
		var blasterLifetime = Self.BlasterLifetime;
		// The lead point is the target's position advanced along its forward axis by its speed
		// times the blaster's flight time. At 600 units and a blaster speed of 300 the flight
		// takes 2 seconds, so a target moving at 50 leads by 100 units. It is drawn only if the
		// target is in front and the blaster lives long enough to reach it.
		if (screenTarget.z >= 0 && blasterLifetime >= secondsBlasterReachesTarget) {
			var expectedPosition = targetPos + targetForward * targetSpeed * secondsBlasterReachesTarget;
			screenTarget = Camera.main.WorldToScreenPoint (expectedPosition);
			GUI.DrawTexture (new Rect (screenTarget.x - 8, Screen.height - screenTarget.y - 8, 16, 16), aimAssistReticleTexture, ScaleMode.ScaleToFit, true);
		}

	}
}
