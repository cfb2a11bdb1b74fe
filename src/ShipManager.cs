/*
 * Spawns and tracks every ship in the scene and serves as the global lookup for ships. Awake
 * publishes the singleton. Start builds the prototype table, creates four flight groups, spawns
 * their ships through FillFlightGroup, picks the player ship, wires the camera hooks and then
 * gives each group its orders. Each spawned ship gets either a player controller or an AI
 * controller. DestroyShip removes a ship from both its group's members and shipList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mission;

public class ShipManager : MonoBehaviour {
	public static ShipManager instance;
	protected int lastShipId;
	/// <summary>
	/// Increments and returns under a lock, so each read yields a new id; the first read returns
	/// lastShipId + 1.
	/// </summary>
	public int NewShipId { get { lock (this) { lastShipId++; return lastShipId; } } }

	public Dictionary<string, SpaceshipControl> shipsTypes;
	public SpaceshipControl[] shipPrototypes;
	public SpaceshipControl playerShip;
	public int playerFlightGroupId;
	public int playerFlightGroupMember;
	public ShipCollection shipList;
	public List<FlightGroup> flightGroups = new List<FlightGroup> ();

	void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Prototypes are keyed by shipTypeName, and two prototypes with the same name make
		// ToDictionary throw.
		shipsTypes = shipPrototypes.ToDictionary(ship => ship.shipTypeName);
		
		var fg0 = new FlightGroup {name = "Blue", size = 3, waves = 1, team = SpaceshipTeam.Blue, shipType = "MisseFighter", startingPosition = new Vector3(-500, 0, 0)};
		var fg1 = new FlightGroup {id = 1, name = "Red", size = 3, waves = 1, shipType = "MisseFighter", startingPosition = new Vector3(500, 0, 0)};
		var fg2 = new FlightGroup {id = 2, name = "Green", size = 3, waves = 1, team = SpaceshipTeam.Green, shipType = "MawFighter", startingPosition = new Vector3(0, 0, 500)};
		var fg3 = new FlightGroup {id = 3, name = "Yellow", size = 3, waves = 1, team = SpaceshipTeam.Yellow, shipType = "MawFighter", startingPosition = new Vector3(0, 0, -500)};
		
		flightGroups.Add (fg0);
		flightGroups.Add (fg1);
		flightGroups.Add (fg2);
		flightGroups.Add (fg3);

		foreach (var fg in flightGroups) {
			FillFlightGroup (fg);
		}

		// The player is the member at index playerFlightGroupMember of the group whose id matches
		// playerFlightGroupId. FillFlightGroup uses the same rule to attach the player controller.
		playerShip = flightGroups.Where (fg => fg.id == playerFlightGroupId).SelectMany (fg => fg.members)
			.Skip (playerFlightGroupMember).FirstOrDefault ();

		CameraControl cc = Camera.main.GetComponent<CameraControl> ();
		var hooks = new List<CameraHook>();
		// The camera gets the ship's hook and, if the ship carries a puppet, the puppet's hook as
		// well.
		hooks.Add (playerShip.GetComponent<CameraHook> ());
		var puppet = playerShip.GetComponentInChildren<Puppet>();
		if (puppet != null) {
			hooks.Add(puppet.GetComponent<CameraHook>());
		}
		cc.hooks = hooks.ToArray();
		
		// Each order is a TeamDestroyedGoal naming three teams, which AiScheduler uses to pick the
		// closest target.
		fg0.orders.Add (new TeamDestroyedGoal (SpaceshipTeam.Red, SpaceshipTeam.Green, SpaceshipTeam.Yellow));
		fg1.orders.Add (new TeamDestroyedGoal (SpaceshipTeam.Blue, SpaceshipTeam.Green, SpaceshipTeam.Yellow));
		fg2.orders.Add (new TeamDestroyedGoal (SpaceshipTeam.Red, SpaceshipTeam.Blue, SpaceshipTeam.Yellow));
		fg3.orders.Add (new TeamDestroyedGoal (SpaceshipTeam.Red, SpaceshipTeam.Green, SpaceshipTeam.Blue));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Ships line up behind the starting position, on the side away from startingLookAt, spaced two
	/// prototype lengths apart; with a length of 10, ship 2 stands 40 units back. An unknown
	/// shipType makes the dictionary lookup throw.
	/// </summary>
	public void FillFlightGroup(FlightGroup fg) {
		var prototype = shipsTypes [fg.shipType];
		float shipDistance = prototype.length * 2f;
		for (int i = 0; i < fg.size; i++) {
			Vector3 startingPosition = fg.startingPosition;
			Vector3 direction = (fg.startingLookAt - fg.startingPosition).normalized;
			startingPosition = startingPosition - direction * shipDistance * i;
			var ship = (GameObject.Instantiate (prototype.gameObject, startingPosition, Quaternion.identity) as GameObject)
				.GetComponent<SpaceshipControl>();
			ship.flightGroup = fg;
			ship.transform.LookAt(fg.startingLookAt, Vector3.up);
			fg.members.Add (ship);
			shipList.Add (ship);

			if (fg.id == playerFlightGroupId && i == playerFlightGroupMember) {
				MakeShipPlayerControlled (ship);
			} else {
				MakeShipAiControlled (ship);
			}
		}
	}

	public void DestroyShip(SpaceshipControl ship) {
		// Destroyed is set first, and AI actions holding this ship check that flag to stop
		// targeting it.
		ship.Destroyed = true;
		ship.flightGroup.members.Remove (ship);
		shipList.Remove (ship);
		GameObject.Destroy (ship.gameObject);
	}

	public PlayerShipController MakeShipPlayerControlled(SpaceshipControl ship) {
		return ship.gameObject.AddComponent<PlayerShipController>();
	}
	
	public AiShipController MakeShipAiControlled(SpaceshipControl ship) {
		return ship.gameObject.AddComponent<AiShipController>();
	}
	
	public SpaceshipControl GetNextShip(SpaceshipControl requesterShip, SpaceshipControl currentShip) {
		return shipList.GetNextShip (requesterShip, currentShip);
	}
	
	public SpaceshipControl GetClosestEnemyShip(SpaceshipControl observer) {
		// Enemies are all teams in shipList other than the team of the observer's flight group.
		var enemyTeams = shipList.GetTeams ().Where (t => t != observer.flightGroup.team);
		return shipList.GetClosestOfTeam (observer, enemyTeams);
	}

	public SpaceshipControl GetClosestShipOfTeam(SpaceshipControl observer, IEnumerable<SpaceshipTeam> teamFilter) {
		return shipList.GetClosestOfTeam (observer, teamFilter);
	}

	public float GetSquareDistanceToShip(SpaceshipControl ship1, SpaceshipControl ship2) {
		return (ship1.transform.position - ship2.transform.position).sqrMagnitude;
	}
}
