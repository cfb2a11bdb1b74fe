using Ai;
using UnityEngine;

/// <summary>
/// Flies its ship by an AiScheduler: every physics tick the scheduler thinks, then acts.
/// </summary>
public class AiShipController : MonoBehaviour {
	public AiScheduler scheduler;

	void Start () {
		scheduler = new AiScheduler (GetComponent<SpaceshipControl> ());
	}

	void FixedUpdate () {
		scheduler.Think ();
		scheduler.Act ();
	}
}
