using System.Collections.Generic;
using UnityEngine;
using Mission;

/// <summary>
/// A group of ships of one type and team, lined up at a start point and facing a look-at point,
/// with the orders that its AI pilots follow.
/// </summary>
public class FlightGroup {
	public int id;
	public string name;
	public int size;
	public int waves;
	public SpaceshipTeam team;
	public string shipType;
	public Vector3 startingPosition;
	public Vector3 startingLookAt;
	public List<SpaceshipControl> members = new List<SpaceshipControl> ();
	public List<MissionGoal> orders = new List<MissionGoal> ();
}
