using UnityEngine;

/// <summary>
/// Marks the pilot inside a ship's interior.
/// </summary>
public class Puppet : MonoBehaviour {
}
