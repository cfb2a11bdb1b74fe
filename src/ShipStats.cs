using System;

/// <summary>
/// A ship's flight rates, speed limits, shield and hull.
/// </summary>
[Serializable]
public class ShipStats {
	public float accRate;
	public float massCompensation;
	public float maxSpeed;
	public float minSpeed;
	public float pitchRate;
	public float yawRate;
	public float rollRate;
	public float shield;
	public float hull;
}
