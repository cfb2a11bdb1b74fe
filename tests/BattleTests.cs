/*
 * Build the battle and drive it through simulated time, checking its rules through public ship
 * state. Most tests use Scene.Start, which by default destroys the AI controllers so that only
 * held keys and direct calls move ships. Bolts are counted as live BlasterMove components.
 */
using System.Linq;
using Ai;
using Mission;
using UnityEngine;
using Xunit;
using static Scene;

public class BattleTests {
	[Fact]
	public void BattleStartsWithFourGroupsOnTheirLines () {
		Game.Build ();
		Engine.Frame ();
		var groups = ShipManager.instance.flightGroups;
		Assert.Equal (new[] { "Blue", "Red", "Green", "Yellow" }, groups.Select (fg => fg.name));
		Assert.Equal (new[] { SpaceshipTeam.Blue, SpaceshipTeam.Red, SpaceshipTeam.Green, SpaceshipTeam.Yellow }, groups.Select (fg => fg.members.Select (ship => ship.Team).Distinct ().Single ()));
		Assert.All (groups, fg => Assert.Equal (3, fg.members.Count));
		var blue = groups[0].members;
		// Rounding to tens absorbs small offsets: an x of -503 gives -50.3, which rounds to -50
		// and reads -500, so the three Blue ships must sit 30 apart along x.
		Assert.Equal (new[] { -500f, -530f, -560f }, blue.Select (ship => (float)System.Math.Round (ship.Position.x / 10) * 10));
		Assert.All (blue, ship => Assert.True (Vector3.Dot (ship.Forward, Vector3.right) > 0.99f));
		Assert.Same (blue[0], Player);
		Assert.NotNull (Player.GetComponent<PlayerShipController> ());
		Assert.Equal (11, groups.SelectMany (fg => fg.members).Count (ship => ship.GetComponent<AiShipController> () != null));
		Assert.Equal (2, Camera.main.GetComponent<CameraControl> ().hooks.Length);
		// Each group carries exactly one order, a TeamDestroyedGoal that must not list the group's
		// own team.
		Assert.All (groups, fg => Assert.DoesNotContain (fg.team, ((TeamDestroyedGoal)fg.orders.Single ()).Teams));
	}

	[Fact]
	public void ThrottleStepsSpeedBetweenTheLimits () {
		Start ();
		// One second with R held, then two more with no keys, lets the speed settle within 0.5 of
		// MaxSpeed.
		Run (1, KeyCode.R);
		Run (2);
		Assert.InRange (Player.Speed, Player.MaxSpeed - 0.5f, Player.MaxSpeed);
		Player.MinSpeed = 5;
		Run (1, KeyCode.F);
		Run (2);
		Assert.Equal (5, Player.Speed);
		var target = Ship (4);
		target.speed = 20;
		Player.MatchSpeedWithTarget (target);
		// A target at speed 20 asks for throttle 0.5, while a stopped target still leaves 0.3
		// rather than 0.
		Assert.Equal (0.5f, Player.selectedThrottle);
		target.speed = 0;
		Player.MatchSpeedWithTarget (target);
		Assert.Equal (0.3f, Player.selectedThrottle);
	}

	[Fact]
	public void PlayerKeysFlyTheShipOnlyWhileActive () {
		Start ();
		Run (1, KeyCode.R, KeyCode.A);
		Assert.True (Player.selectedThrottle > 0.99f);
		Assert.True (Player.Forward.z > 0.1f, "A yaws left");
		Run (Time.fixedDeltaTime, KeyCode.Y);
		Assert.Same (ShipManager.instance.GetClosestEnemyShip (Player), Player.Target);
		var closest = Player.Target;
		Run (Time.fixedDeltaTime, KeyCode.T);
		Assert.NotSame (closest, Player.Target);
		Run (Time.fixedDeltaTime, KeyCode.X);
		Assert.Equal (SpaceshipControl.FireMode.Linked, Player.fireMode);
		// With the controller inactive and rotation stopped, none of F, W, X, Y or Space may
		// change throttle, heading, target, fire mode or the bolt count.
		Player.GetComponent<PlayerShipController> ().Active = false;
		Player.StopRotating ();
		var forward = Player.Forward;
		var target = Player.Target;
		Run (0.5f, KeyCode.F, KeyCode.W, KeyCode.X, KeyCode.Y, KeyCode.Space);
		Assert.True (Player.selectedThrottle > 0.99f && Player.Forward == forward && Player.Target == target && Bolts == 0);
		Assert.Equal (SpaceshipControl.FireMode.Linked, Player.fireMode);
	}

	[Fact]
	public void VolleysFollowTheFireModeAndCooldowns () {
		Start ();
		Player.DoShoot ();
		// Bolts live about three seconds, so every volley below is still flying when counted: 1
		// from the first mode, 2 more after one switch and 4 after another, 7 in all.
		Assert.Equal (1, Bolts);
		Assert.False (Player.IsShootAvailable ());
		Run (0.32f);
		Player.SwitchFireMode ();
		Assert.True (Player.IsShootAvailable ());
		Player.DoShoot ();
		Assert.Equal (3, Bolts);
		Run (0.62f);
		Player.SwitchFireMode ();
		Assert.True (Player.IsGlobalWeaponSystemReady);
		// After 0.62 s the global weapon system is ready, yet this mode refuses a shot until 0.4 s
		// more have passed.
		Assert.False (Player.IsShootAvailable ());
		Run (0.4f);
		Player.DoShoot ();
		Assert.Equal (7, Bolts);
		Run (0.8f);
		Assert.False (Player.IsShootAvailable ());
	}

	[Fact]
	public void BoltsFlyAlongTheNoseHitOtherShipsAndExpire () {
		Start ();
		// Ship 4 sits 60 ahead, so the bolt fired in the first 0.1 s reaches it within 0.5 s, is
		// gone, and halves its shield from 10 to 5.
		var enemy = EnemyAhead (60);
		Run (0.1f, KeyCode.Space);
		Assert.Equal (1, Bolts);
		Run (0.5f);
		Assert.Equal (0, Bolts);
		Assert.Equal (5, enemy.Stats.shield);
		Assert.Equal (10, Player.Stats.shield);
		// Moved 300 to the side, the enemy is out of the bolt's path. After 2.9 s the bolt must
		// lie within 2 units of start + Forward × BlasterSpeed × 2.9, and by 3.1 s it has expired.
		enemy.Position = Player.Position + Player.Right * 300;
		Player.DoShoot ();
		var bolt = Engine.Components.OfType<BlasterMove> ().Single ().transform;
		var start = bolt.position;
		Run (2.9f);
		Assert.True (Vector3.Distance (start + Player.Forward * Player.BlasterSpeed * 2.9f, bolt.position) < 2);
		Run (0.2f);
		Assert.Equal (0, Bolts);
	}

	[Fact]
	public void DamageTakesShieldThenHullThenTheShip () {
		Start ();
		var ship = Ship (4);
		var group = ship.flightGroup;
		var cannon = new WeaponInfo { damage = 5 };
		// Four hits of 5 take 20 in all: first the shield's 10, then 10 of the hull's 20.
		for (int i = 0; i < 4; i++) {
			ship.GetHit (cannon);
		}
		Assert.Equal (0, ship.Stats.shield);
		Assert.Equal (10, ship.Stats.hull);
		Run (5.1f);
		Assert.Equal (3, ship.recentHits);
		ship.GetHit (new WeaponInfo { damage = 50 });
		ship.GetHit (cannon);
		Assert.Single (Engine.Components.OfType<ExplosionSelfDestruct> ());
		// The dying ship stays in its group through 0.9 s and is gone by 1.1 s, leaving 2 of 3
		// members; its explosion lasts about one more second.
		Run (0.9f);
		Assert.Contains (ship, group.members);
		Run (0.2f);
		Assert.True (ship == null);
		Assert.Equal (2, group.members.Count);
		Assert.Single (Engine.Components.OfType<ExplosionSelfDestruct> ());
		Run (1f);
		Assert.Empty (Engine.Components.OfType<ExplosionSelfDestruct> ());
	}

	[Fact]
	public void AiPilotsDestroyEnemiesAndTakeNewTargets () {
		// With the pilots kept, 30 s of battle must lose and damage ships, and each live AI ship's
		// task text must include its target's id.
		Start (true);
		Run (30);
		var ships = ShipManager.instance.flightGroups.SelectMany (fg => fg.members).ToList ();
		Assert.True (ships.Count < 12);
		Assert.Contains (ships, ship => ship.Stats.shield < 10 || ship.Stats.hull < 20);
		Assert.All (ships.Where (ship => ship != Player && !ship.Destroyed), ship => Assert.Contains (ship.Target.id.ToString (), ship.GetComponent<AiShipController> ().scheduler.CurrentTask));
	}

	[Fact]
	public void SchedulerTakesTheClosestLiveEnemyOrNone () {
		Start ();
		var self = Ship (2);
		var scheduler = new AiScheduler (self);
		var enemies = ShipManager.instance.flightGroups.SelectMany (fg => fg.members).Where (ship => ship.Team != SpaceshipTeam.Blue)
			.OrderBy (ship => Vector3.Distance (ship.Position, self.Position)).ToList ();
		scheduler.Think ();
		Assert.Same (enemies[0], self.Target);
		enemies[0].Destroyed = true;
		scheduler.Act ();
		scheduler.Think ();
		Assert.Same (enemies[1], self.Target);
		enemies.ForEach (ship => ship.Destroyed = true);
		scheduler.Act ();
		scheduler.Think ();
		Assert.Equal ("(No Task)", scheduler.CurrentTask);
	}

	[Fact]
	public void EvasionStartsAfterMoreThanThreeRecentHits () {
		Start ();
		var self = Ship (5);
		var task = new DestroyEnemyShipTask (new AiScheduler (self), null, Ship (7));
		// Three recent hits do not start evasion; four do, and Decide then drops the count to 1.
		self.recentHits = 3;
		task.Decide ();
		Assert.False (task.Evading);
		self.recentHits = 4;
		task.Decide ();
		Assert.True (task.Evading);
		Assert.Equal (1, self.recentHits);
	}

	[Fact]
	public void AimTorqueTapersInsideThreeMarginsAndBoundsHoldTheRenderers () {
		Start ();
		var self = Ship (5);
		var task = new DestroyEnemyShipTask (new AiScheduler (self), null, Ship (7));
		// Each cosine sets the angle between nose and aim: 0.9 is about 26 degrees off and 0 is
		// 90. After one frame, the smaller error must give the slower spin.
		var turns = new[] { 0.9f, 0f }.Select (cosine => {
			self.StopRotating ();
			new AimAtDirectionAction (task, self.Forward * cosine + self.Up * Mathf.Sqrt (1 - cosine * cosine)).Perform ();
			Engine.Frame ();
			return self.rigidbody.angularVelocity.magnitude;
		}).ToArray ();
		Assert.True (turns[0] < turns[1]);
		foreach (var renderer in self.GetComponentsInChildren<MeshRenderer> ()) {
			renderer.bounds = new Bounds { center = renderer.transform.position, extents = new Vector3 (1, 1, 1) };
		}
		Assert.True (Vector3.Distance (self.Bounds.center, self.Position) < 5 && self.Bounds.extents.x < 6);
	}

	[Fact]
	public void ActionSetKeepsHeldActionsByTypeAndPriority () {
		Start ();
		var task = new DestroyEnemyShipTask (new AiScheduler (Ship (5)), null, Ship (7));
		var set = new AiActionSet ();
		var held = new LookAtTargetAction (task, Ship (7)) { Priority = 10 };
		// The held action is a look at priority 10; an aim at default priority and another look at
		// priority 20 both leave it in place.
		set.Add (held);
		set.Add (new AimAtTargetAction (task, Ship (7)));
		set.Add (new LookAtTargetAction (task, Ship (8)) { Priority = 20 });
		Assert.Same (held, set.Single ());
		var aim = new AimAtTargetAction (task, Ship (7)) { Priority = 20 };
		set.Add (aim);
		Assert.Same (aim, set.Single ());
		// Completed actions give way: a new look replaces the finished aim, and once that look
		// completes the set enumerates empty.
		aim.Completed = true;
		var look = new LookAtTargetAction (task, Ship (7));
		set.Add (look);
		Assert.Same (look, set.Single ());
		look.Completed = true;
		Assert.Empty (set);
	}
}
