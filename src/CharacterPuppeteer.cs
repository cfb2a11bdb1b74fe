using UnityEngine;

/// <summary>
/// Walks its character with W/A/S/D while ControlEnabled.
/// </summary>
public class CharacterPuppeteer : MonoBehaviour {
	public bool ControlEnabled;
	public float walkSpeed = 2f;

	void Update () {
		if (!ControlEnabled) {
			return;
		}
		var step = new Vector3 (PlayerShipController.Axis (KeyCode.D, KeyCode.A), 0, PlayerShipController.Axis (KeyCode.W, KeyCode.S));
		transform.localPosition += step * walkSpeed * Time.deltaTime;
	}
}
