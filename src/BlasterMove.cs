using UnityEngine;

/// <summary>
/// A blaster bolt: flies along its direction at its speed, hits the first other ship whose
/// collider it enters and is gone after its lifetime.
/// </summary>
public class BlasterMove : MonoBehaviour {
	public float speed = 150f;
	public float lifetime = 3f;
	public Vector3 direction = Vector3.forward;
	public WeaponInfo weaponInfo;

	void Start () {
		rigidbody.velocity = direction * speed;
		Destroy (gameObject, lifetime);
	}

	void OnTriggerEnter (Collider other) {
		var ship = other.GetComponent<SpaceshipControl> ();
		if (ship != null) {
			ship.GetHit (weaponInfo);
			Destroy (gameObject);
		}
	}
}
