/*
 * Check the small helpers apart from the battle: each test resets the engine or calls helpers
 * directly, and builds only the objects it needs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HelperTests {
	[Fact]
	public void ComponentBinderCopiesAMemberAndRebinds () {
		Engine.Reset ();
		var first = new GameObject ("First").AddComponent<CharacterPuppeteer> ();
		var second = new GameObject ("Second").AddComponent<CharacterPuppeteer> ();
		first.walkSpeed = 7;
		second.walkSpeed = 9;
		var label = GameObject.CreatePrefab ("Label").AddComponent<TargetDirectionIndicator> ();
		var binder = new GameObject ("Binder").AddComponent<ComponentBinder> ();
		// Bound as a string, walkSpeed 7 lands in the label's Text as "7". Rebound as an object
		// value to length, the second puppeteer's 9 arrives unchanged. The unset targetShip
		// becomes an empty string.
		binder.source = new ComponentBinder.BindingEnd { gameObject = first.gameObject, componentName = "CharacterPuppeteer", member = "walkSpeed" };
		binder.target = new ComponentBinder.BindingEnd { gameObject = label.gameObject, componentName = "TargetDirectionIndicator", member = "Text" };
		Engine.Frame ();
		Assert.Equal ("7", label.text);
		binder.source.gameObject = second.gameObject;
		binder.target.member = "length";
		binder.BindMode = ComponentBinder.BindValueMode.BindObjectValue;
		Engine.Frame ();
		Assert.Equal (9, label.length);
		binder.source = new ComponentBinder.BindingEnd { gameObject = label.gameObject, componentName = "TargetDirectionIndicator", member = "targetShip" };
		binder.target.member = "Text";
		binder.BindMode = ComponentBinder.BindValueMode.BindValueToString;
		Engine.Frame ();
		Assert.Equal (string.Empty, label.text);
	}

	[Fact]
	public void ModelAndInteriorHideBlowUpAndExplosionsGo () {
		Engine.Reset ();
		// A fixed seed keeps the random break-up repeatable.
		UnityEngine.Random.InitState (3);
		var model = new GameObject ("Model").AddComponent<ShipModelManager> ();
		var interior = model.gameObject.AddComponent<ShipInterior> ();
		for (int i = 0; i < 40; i++) {
			var part = new GameObject ("Part");
			part.transform.parent = model.transform;
			part.AddComponent<MeshRenderer> ();
		}
		var explosion = new GameObject ("Explosion");
		explosion.AddComponent<ParticleSystem> ().duration = 1;
		explosion.AddComponent<ExplosionSelfDestruct> ();
		Engine.Frame ();
		var renderers = model.GetComponentsInChildren<MeshRenderer> ();
		// Hiding the model disables all 40 part renderers, and showing the interior enables them
		// again.
		model.Visible = false;
		Assert.DoesNotContain (renderers, r => r.enabled);
		interior.Visible = true;
		Assert.All (renderers, r => Assert.True (r.enabled));
		model.BlowToPieces ();
		// Breaking up detaches between 10 and 30 of the 40 parts from the model.
		Assert.InRange (renderers.Count (r => r.transform.parent == null), 10, 30);
		// The explosion's particle duration is 1, so it survives 0.9 s and is gone by 1.1 s.
		Engine.Run (0.9f);
		Assert.False (explosion == null);
		Engine.Run (0.2f);
		Assert.True (explosion == null);
	}

	[Fact]
	public void TurnToTargetTakesTheShortWayRound () {
		// Heading 0 faces +z, so (100, 0, 10) lies to the right and (-100, 0, -10) to the left. At
		// heading 170 the nose points almost along -z and (-20, 0, -100) lies slightly right, so
		// the right turn crosses 180 rather than going the long way. A positive y spin is a right
		// turn.
		foreach (var turn in new[] { new { heading = 0f, point = new Vector3 (100, 0, 10), right = true }, new { heading = 0f, point = new Vector3 (-100, 0, -10), right = false }, new { heading = 170f, point = new Vector3 (-20, 0, -100), right = true } }) {
			Engine.Reset ();
			var ship = new GameObject ("Ship");
			var body = ship.AddComponent<Rigidbody> ();
			ship.transform.rotation = Quaternion.Euler (0, turn.heading, 0);
			SteeringHelper.TurnToTarget (ship.transform, turn.point, 5);
			Engine.Frame ();
			Assert.Equal (turn.right, body.angularVelocity.y > 0);
		}
	}

	[Fact]
	public void ApproximationsAndPointers () {
		Assert.Equal (0, Approximate.Sqrt (0));
		Assert.Equal (0, Approximate.Sqrt2 (0));
		// Both square roots are exact at 0 and within 7 percent of the true root from 0.04 up to
		// 950 squared.
		foreach (var value in new[] { 0.04f, 2f, 950f * 950f }) {
			Assert.InRange (Approximate.Sqrt (value) / Mathf.Sqrt (value), 0.93f, 1.07f);
			Assert.InRange (Approximate.Sqrt2 (value) / Mathf.Sqrt (value), 0.93f, 1.07f);
		}
		var store = 1;
		// The pointer reads and writes through the given delegates: setting it changes store, and
		// a later change to store shows through the int conversion.
		var pointer = Pointer.Create (() => store, v => store = v);
		pointer.Value = 5;
		Assert.Equal (5, store);
		store = 6;
		Assert.Equal (6, (int)pointer);
	}
}
