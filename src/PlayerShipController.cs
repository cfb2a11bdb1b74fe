using UnityEngine;

/// <summary>
/// Flies the player's ship from the keys while Active: throttle, turns, shots, fire mode and
/// target selection.
/// </summary>
public class PlayerShipController : MonoBehaviour {
	public bool Active = true;
	/// <summary>
	/// Throttle change per second while R or F is held.
	/// </summary>
	public float throttleRate = 1f;
	SpaceshipControl ship;

	void Start () {
		ship = GetComponent<SpaceshipControl> ();
	}

	void Update () {
		if (!Active) {
			return;
		}
		if (Input.GetKey (KeyCode.R)) {
			ship.SetThrottle (ship.selectedThrottle + throttleRate * Time.deltaTime);
		}
		if (Input.GetKey (KeyCode.F)) {
			ship.SetThrottle (ship.selectedThrottle - throttleRate * Time.deltaTime);
		}
		ship.RotatePitch (Axis (KeyCode.W, KeyCode.S));
		ship.RotateYaw (Axis (KeyCode.D, KeyCode.A));
		ship.RotateRoll (Axis (KeyCode.Q, KeyCode.E));
		if (Input.GetKey (KeyCode.Space) && ship.IsShootAvailable ()) {
			ship.DoShoot ();
		}
		if (Input.GetKeyDown (KeyCode.X)) {
			ship.SwitchFireMode ();
		}
		if (Input.GetKeyDown (KeyCode.T)) {
			ship.Target = ShipManager.instance.GetNextShip (ship, ship.Target);
		}
		if (Input.GetKeyDown (KeyCode.Y)) {
			ship.Target = ShipManager.instance.GetClosestEnemyShip (ship);
		}
	}

	/// <summary>
	/// 1 while the first key is held, -1 while the second is, 0 for both or neither.
	/// </summary>
	public static float Axis (KeyCode positive, KeyCode negative) {
		return (Input.GetKey (positive) ? 1f : 0f) - (Input.GetKey (negative) ? 1f : 0f);
	}
}
