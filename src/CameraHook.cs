using UnityEngine;

/// <summary>
/// Marks a place where the camera can sit.
/// </summary>
public class CameraHook : MonoBehaviour {
}
