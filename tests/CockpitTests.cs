/*
 * Check the cockpit view through the stub GUI's draw record, the direction indicator's state and
 * the camera's place, after frames run through Scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

public class CockpitTests {
	static Rect[] Draws (string texture) {
		return GUI.draws.Where (draw => draw.Item1 == texture).Select (draw => draw.Item2).ToArray ();
	}

	[Fact]
	public void HudMarksTheTargetTheLeadAndEachCannon () {
		Start ();
		var enemy = EnemyAhead (200);
		Player.Target = enemy;
		var indicator = Engine.Components.OfType<TargetDirectionIndicator> ().Single ();
		// The three fire modes show 1, then 2, then 4 aim marks, one per cannon.
		foreach (var cannons in new[] { 1, 2, 4 }) {
			Engine.Frame ();
			Assert.Equal (cannons, Draws ("aim").Length);
			Player.SwitchFireMode ();
		}
		var reticle = Draws ("target").Single ();
		// An enemy straight ahead centres the reticle. On the 1024 by 768 screen the centre is
		// (512, 384), and the rectangle's corner lies 16 pixels below and left of it, at (496,
		// 368).
		Assert.True (Mathf.Max (System.Math.Abs (reticle.x - 496), System.Math.Abs (reticle.y - 368)) < 1);
		Assert.Single (Draws ("lead"));
		Assert.False (indicator.Visible);

		// At 60 degrees off the nose and 950 away the enemy is off screen. The indicator shows,
		// its text is the distance in thousands to two places (0.95), and the lead mark goes away.
		enemy.Position = Player.Position + (Player.Forward * 0.5f + Player.Right * 0.866f) * 950;
		Engine.Frame ();
		var distance = Approximate.Sqrt ((enemy.Position - Player.Position).sqrMagnitude);
		Assert.True (indicator.Visible);
		Assert.Equal ((distance / 1000f).ToString ("0.00"), indicator.Text);
		Assert.True (Vector3.Distance (indicator.GetComponentInChildren<TextMesh> ().transform.position, Camera.main.transform.position) < 15);
		Assert.Empty (Draws ("lead"));

		enemy.Position = Player.Position - Player.Forward * 200 + Player.Right * 50;
		Engine.Frame ();
		reticle = Draws ("target").Single ();
		// An enemy behind puts the reticle corner at (1008, -16), 16 pixels left of the right edge
		// and 16 below the bottom.
		Assert.Equal (new[] { 1008f, -16f }, new[] { reticle.x, reticle.y });
	}

	[Fact]
	public void BackspaceSwitchesBetweenFlyingAndWalking () {
		Start ();
		var control = Engine.Components.OfType<ControlManager> ().Single ();
		var ship = Player.GetComponent<PlayerShipController> ();
		Run (Time.fixedDeltaTime, KeyCode.Backspace);
		Assert.Equal (ControlManager.ControlMode.Character, control.controlMode);
		Assert.True (control.playerPuppeteer.ControlEnabled && !ship.Active);
		var forward = Player.Forward;
		// In character mode, one second of W walks the puppeteer 2 units forward while the ship
		// keeps its heading.
		Run (1, KeyCode.W);
		Assert.Equal (2, control.playerPuppeteer.transform.localPosition.z, 2);
		Assert.True (Player.Forward == forward);
		Run (Time.fixedDeltaTime, KeyCode.Backspace);
		Assert.True (ship.Active && !control.playerPuppeteer.ControlEnabled);

		Game.Build ();
		// In a fresh battle with the player's group set to 2, Backspace leads to OutsideShip
		// instead.
		ShipManager.instance.playerFlightGroupId = 2;
		Run (0.1f, KeyCode.Backspace);
		Assert.Equal (ControlManager.ControlMode.OutsideShip, Engine.Components.OfType<ControlManager> ().Single ().controlMode);
	}

	[Fact]
	public void CameraFollowsItsHookAndSteps () {
		Start ();
		var camera = Camera.main.transform;
		Run (1);
		// After a second the camera sits on the player's hook; pressing C moves it to the Puppet
		// inside.
		Assert.True (camera.position == Player.Position && camera.forward == Player.Forward);
		Run (Time.fixedDeltaTime, KeyCode.C);
		Assert.True (camera.position == Player.GetComponentInChildren<Puppet> ().transform.position);
	}
}
