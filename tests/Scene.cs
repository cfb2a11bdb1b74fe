using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The host's scene, run frame by frame with the keys held.
/// </summary>
static class Scene {
	public static SpaceshipControl Player { get { return ShipManager.instance.playerShip; } }
	public static int Bolts { get { return Engine.Components.OfType<BlasterMove> ().Count (); } }

	public static SpaceshipControl Ship (int id) {
		return ShipManager.instance.flightGroups.SelectMany (fg => fg.members).Single (ship => ship.id == id);
	}

	/// <summary>
	/// Red's first ship, put ahead of the player and flying the same way.
	/// </summary>
	public static SpaceshipControl EnemyAhead (float distance) {
		var enemy = Ship (4);
		enemy.Position = Player.Position + Player.Forward * distance;
		enemy.transform.rotation = Player.transform.rotation;
		return enemy;
	}

	public static void Run (float seconds, params KeyCode[] keys) {
		Input.SetKeys (keys);
		Engine.Run (seconds);
	}

	/// <summary>
	/// The battle after its first frame, with the AI pilots taken out when asked.
	/// </summary>
	public static void Start (bool pilots = false) {
		Game.Build ();
		Engine.Frame ();
		foreach (var ai in Engine.Components.OfType<AiShipController> ().Where (ai => !pilots)) {
			Object.Destroy (ai);
		}
		Engine.Frame ();
	}
}
