using UnityEngine;

/// <summary>
/// Keeps the camera on one of its hooks; C steps to the next hook.
/// </summary>
public class CameraControl : MonoBehaviour {
	public CameraHook[] hooks;
	public int currentHook;

	public CameraHook CurrentHook { get { return hooks[currentHook]; } }

	void Update () {
		if (Input.GetKeyDown (KeyCode.C)) {
			currentHook = (currentHook + 1) % hooks.Length;
		}
		if (CurrentHook != null) {
			transform.position = CurrentHook.transform.position;
			transform.rotation = CurrentHook.transform.rotation;
		}
	}
}
