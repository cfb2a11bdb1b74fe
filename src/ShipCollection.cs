using System;
using System.Collections.Generic;
using System.Linq;
using Mission;

/// <summary>
/// The ships in play; a destroyed ship is never returned.
/// </summary>
[Serializable]
public class ShipCollection {
	private List<SpaceshipControl> ships = new List<SpaceshipControl> ();

	private IEnumerable<SpaceshipControl> LiveShips { get { return ships.Where (ship => ship != null && !ship.Destroyed); } }

	public void Add (SpaceshipControl ship) {
		ships.Add (ship);
	}

	public void Remove (SpaceshipControl ship) {
		ships.Remove (ship);
	}

	public IEnumerable<SpaceshipTeam> GetTeams () {
		return LiveShips.Select (ship => ship.Team).Distinct ();
	}

	public SpaceshipControl GetClosestOfTeam (SpaceshipControl observer, IEnumerable<SpaceshipTeam> teams) {
		return LiveShips.Where (ship => ship != observer && teams.Contains (ship.Team))
			.OrderBy (ship => (ship.Position - observer.Position).sqrMagnitude).FirstOrDefault ();
	}

	/// <summary>
	/// The ship after the current one, round the list; the first when there is no current one.
	/// </summary>
	public SpaceshipControl GetNextShip (SpaceshipControl requesterShip, SpaceshipControl currentShip) {
		var others = LiveShips.Where (ship => ship != requesterShip).ToList ();
		return others.Count == 0 ? null : others[(others.IndexOf (currentShip) + 1) % others.Count];
	}
}
