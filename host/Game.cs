/*
 * Reads lines of the form SECONDS [KEY ...] from standard input; for each valid line it holds
 * those keys, advances the scene by that time and prints its state. Build resets the engine, seeds
 * the random numbers and makes every object, so it runs before the first line is read. Status
 * depends on what Build made: it looks up the ControlManager, the main camera's CameraControl and
 * the TargetDirectionIndicator. It then walks the ships through ShipManager.instance and lists the
 * GUI draws of the last frame. Ships exist here only as prefabs handed to the ship manager as
 * prototypes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does the part of Unity and of the scene. It declares the layer, builds the scene's
/// objects and prefabs, runs the frame loop with the keys read from standard input and prints
/// what the screen would show.
/// </summary>
public static class Game {
	public static void Main () {
		// Fixing the culture makes printed decimals and parsed times use a dot whatever the
		// machine's settings.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Build ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			var words = line.Split (new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			float seconds;
			KeyCode key;
			if (words.Length == 0) {
				continue;
			}
			// A negative or unparsable time is rejected. Zero is allowed and runs no frame,
			// because Engine.Run rounds seconds / 0.02 to a frame count: 1 gives 50 frames and 0
			// gives none.
			if (!float.TryParse (words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
				Console.WriteLine ("bad line, SECONDS [KEY ...] expected: " + line);
				continue;
			}
			// Enum.TryParse also accepts numeric strings such as 99, which IsDefined then rejects,
			// so only KeyCode names pass. The first bad word is reported and the whole line is
			// skipped, frames included.
			var bad = words.Skip (1).FirstOrDefault (w => !Enum.TryParse (w, out key) || !Enum.IsDefined (typeof(KeyCode), key));
			if (bad != null) {
				Console.WriteLine ("bad line, no such key " + bad + ": " + line);
				continue;
			}
			// The keys replace those of the previous line, so a key must be repeated on every line
			// it should stay held. A line with no keys releases them all.
			Input.SetKeys (words.Skip (1).Select (w => (KeyCode)Enum.Parse (typeof(KeyCode), w)).ToArray ());
			Engine.Run (seconds);
			// Printed after the frames, so the GUI lines are the draws of the last frame only.
			Console.Write (Status ());
		}
	}

	/// <summary>
	/// The scene: the ship manager first, the camera with the direction indicator, the HUD.
	/// </summary>
	public static void Build () {
		// Reset empties components, destroys, keys and draws and sets the frame count to 0, so a
		// rebuild starts from time 0.
		Engine.Reset ();
		// A fixed seed makes every run with the same input print the same output.
		UnityEngine.Random.InitState (1);
		// Ship puts each ship prototype on layer 8, and this gives that layer the name
		// ShipExterior.
		LayerMask.names[8] = "ShipExterior";
		// Created first, so its Awake, sent by AddComponent, runs before that of every other scene
		// component.
		var manager = new GameObject ("ShipManager").AddComponent<ShipManager> ();
		var bolt = GameObject.CreatePrefab ("Bolt");
		var blaster = bolt.AddComponent<BlasterMove> ();
		blaster.speed = 150;
		blaster.lifetime = 3;
		var boltCollider = bolt.AddComponent<SphereCollider> ();
		boltCollider.radius = 1;
		boltCollider.isTrigger = true;
		bolt.AddComponent<Rigidbody> ();
		var explosion = GameObject.CreatePrefab ("Explosion");
		explosion.AddComponent<ParticleSystem> ().duration = 2;
		explosion.AddComponent<ExplosionSelfDestruct> ();
		// The first prototype gets four cannons plus an interior with a pilot; the second gets two
		// cannons and no interior.
		manager.shipPrototypes = new[] { Ship ("MisseFighter", 4, blaster, explosion), Ship ("MawFighter", 2, blaster, explosion) };
		manager.playerFlightGroupId = 0;
		manager.playerFlightGroupMember = 0;

		var camera = new GameObject ("Main Camera");
		camera.AddComponent<Camera> ();
		camera.AddComponent<CameraControl> ();
		var indicator = Child (camera, "TargetDirectionIndicator", Vector3.zero);
		indicator.AddComponent<LineRenderer> ();
		var label = Child (indicator, "Label", Vector3.zero);
		label.AddComponent<TextMesh> ();
		label.AddComponent<MeshRenderer> ();

		var hud = new GameObject ("HUD");
		var tracking = hud.AddComponent<TargetTrackingAssist> ();
		tracking.targetTrackingReticleTexture = new Texture { name = "target" };
		tracking.aimAssistReticleTexture = new Texture { name = "lead" };
		tracking.targetDirectionIndicator = indicator.AddComponent<TargetDirectionIndicator> ();
		hud.AddComponent<PaintPlayerAimReticle> ().reticleTexture = new Texture { name = "aim" };
		var control = hud.AddComponent<ControlManager> ();
		var interior = new GameObject ("PhysicsInterior");
		// The player's interior is a scene object of its own, apart from any ship's Interior
		// child, and its Character child carries the CharacterPuppeteer.
		control.playerPhysicsShipInterior = interior.AddComponent<ShipInterior> ();
		Child (interior, "Character", Vector3.zero).AddComponent<CharacterPuppeteer> ();
		control.exteriorCamera = camera.GetComponent<Camera> ();
	}

	/// <summary>
	/// Builds a ship prefab on layer 8 with fixed stats, one weapon firing the given bolt, a body,
	/// a collider of radius 8, a model and the given number of cannons.
	/// </summary>
	static SpaceshipControl Ship (string type, int cannons, BlasterMove bolt, GameObject explosion) {
		var ship = GameObject.CreatePrefab (type);
		ship.layer = 8;
		var control = ship.AddComponent<SpaceshipControl> ();
		control.shipTypeName = type;
		control.stats = new ShipStats { accRate = 20, maxSpeed = 40, minSpeed = 0, pitchRate = 3, yawRate = 3, rollRate = 3, shield = 10, hull = 20 };
		control.weaponTypes = new List<WeaponInfo> { new WeaponInfo { ammoPrefab = bolt } };
		control.explosionPrefab = explosion;
		var body = ship.AddComponent<Rigidbody> ();
		body.mass = 10;
		body.angularDrag = 2;
		ship.AddComponent<SphereCollider> ().radius = 8;
		ship.AddComponent<AudioSource> ();
		ship.AddComponent<CameraHook> ();
		var model = Child (ship, "Model", Vector3.zero);
		model.AddComponent<ShipModelManager> ();
		model.AddComponent<MeshRenderer> ();
		for (int i = 0; i < cannons; i++) {
			// Sides alternate and every third and fourth cannon sits higher: cannon 0 goes to (-4,
			// 0, 5), 1 to (4, 0, 5), 2 to (-4, 2, 5) and 3 to (4, 2, 5).
			var cannon = Child (model, "Cannon" + i, new Vector3 (i % 2 == 0 ? -4 : 4, i < 2 ? 0 : 2, 5));
			cannon.AddComponent<MeshFilter> ();
			cannon.AddComponent<MeshRenderer> ();
		}
		// Only a four-cannon ship gets an interior with a pilot that carries a second camera hook.
		if (cannons == 4) {
			var inside = Child (ship, "Interior", Vector3.zero);
			inside.AddComponent<ShipInterior> ();
			var pilot = Child (inside, "Pilot", new Vector3 (0, 1, 2));
			pilot.AddComponent<Puppet> ();
			pilot.AddComponent<CameraHook> ();
		}
		return control;
	}

	/// <summary>
	/// The parent is set before the local position, so the position is taken relative to the
	/// parent. Parenting under a prefab also takes the child out of the scene.
	/// </summary>
	static GameObject Child (GameObject parent, string name, Vector3 localPosition) {
		var child = new GameObject (name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	public static string Status () {
		var s = new StringBuilder ();
		// First throws when there is no ControlManager, as happens before Build.
		var control = Engine.Components.OfType<ControlManager> ().First ();
		var camera = Camera.main.GetComponent<CameraControl> ();
		s.AppendFormat ("time {0:0.00}  mode {1}", Time.time, control.controlMode);
		// The character position is printed only while the player is not outside the ship.
		if (control.controlMode != ControlManager.ControlMode.OutsideShip) {
			s.Append ("  character at " + control.playerPuppeteer.transform.localPosition);
		}
		s.AppendFormat ("  camera on {0} at {1}\n", camera.CurrentHook == null ? "-" : camera.CurrentHook.name, camera.transform.position);
		foreach (var ship in ShipManager.instance.flightGroups.SelectMany (fg => fg.members)) {
			// A ship without an AiShipController is shown as the player; the others show their
			// scheduler's current task.
			var ai = ship.GetComponent<AiShipController> ();
			s.AppendFormat ("ship {0,2} {1,-6} team {2,-6} {3} at {4} speed {5:0.0} throttle {6:0.00} shield {7:0} hull {8:0} {9,-6} target {10,2} {11}\n",
				ship.id, ship.flightGroup.name, ship.Team, ship.shipTypeName, ship.Position, ship.Speed, ship.selectedThrottle, ship.Stats.shield, ship.Stats.hull,
				ship.fireMode, ship.Target == null ? "-" : ship.Target.id.ToString (), ai == null ? "player" : ai.scheduler.CurrentTask);
		}
		foreach (var draw in GUI.draws) {
			s.AppendFormat ("gui {0} {1}\n", draw.Item1, draw.Item2);
		}
		var indicator = Engine.Components.OfType<TargetDirectionIndicator> ().First ();
		s.AppendFormat ("indicator {0} {1}\n", indicator.Visible ? "shown" : "hidden", indicator.Visible ? indicator.Text : "");
		return s.ToString ();
	}
}
