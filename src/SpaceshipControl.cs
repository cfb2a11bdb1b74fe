 /*
  * Drives one ship: its speed and rotation through physics, cannon fire, damage and destruction.
  * Start takes a new id from ShipManager and collects the cannon emplacements from child meshes
  * along with the ship's colliders. Start must run before any firing call, because those calls
  * read the lists it fills. FixedUpdate moves the rigidbody's speed toward the throttle setting on
  * every physics step, while the rotation calls add torque scaled by the stats. Firing picks
  * emplacements from lastCannonShot according to the fire mode, spawns blasters and sets both
  * per-cannon and global cooldowns, all measured in Time.fixedTime. Hits drain the shield and then
  * the hull, and at zero hull Explode hands the ship to ShipManager after one second.
  */
 using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mission;

public class SpaceshipControl : MonoBehaviour
{
	public enum FireMode
	{
		Single,
		Linked,
		Full
	}

	public FlightGroup flightGroup;

	[SerializeField] public ShipStats stats;
    public bool destroyed = false;

    public int id = -1;
    public string shipTypeName = "Misse";

	public List<WeaponInfo> weaponTypes;
	
	protected List<WeaponEmplacement> weaponEmplacements;
	protected Dictionary<string, WeaponInfo> weaponInfoDict;
	/// <summary>
	/// Index of the emplacement whose turn came last. The next Single shot uses the one after it,
	/// wrapping around the list.
	/// </summary>
	private int lastCannonShot = 0;
	public FireMode fireMode = FireMode.Single;

    public GameObject explosionPrefab;

    public int recentHits = 0;
    public float recentHitsTimespan = 5.0f;
	public float recentHitsStopwatch = Single.MinValue;

	public float selectedThrottle;
	public float speed;

	public Collider[] colliders;
	
	//Logical variables
	public SpaceshipTeam Team { get { return flightGroup.team; } }
	public ShipStats Stats { get { return stats;} set { stats = value;} }
    public bool Destroyed { get { return destroyed; } set { destroyed = value;} }

	public float AccRate { get { return Stats.accRate; } set { Stats.accRate = value;} }
	public float MassCompensation { get { return Stats.massCompensation; } set { Stats.massCompensation = value;} }
	public float MaxSpeed { get { return Stats.maxSpeed; } set { Stats.maxSpeed = value;} }
	public float MinSpeed { get { return Stats.minSpeed; } set { Stats.minSpeed = value;} }
	public float PitchRate { get { return Stats.pitchRate; } set { Stats.pitchRate = value;} }
	public float YawRate { get { return Stats.yawRate; } set { Stats.yawRate = value;} }
	public float RollRate { get { return Stats.rollRate; } set { Stats.rollRate = value;} }

	public float baseGlobalWeaponCooldown = 0.3f;
	/// <summary>
	/// Time.fixedTime after which the next shot is allowed. Starting at the lowest float lets the
	/// first shot go at once.
	/// </summary>
	private float globalWeaponCooleddownTime = Single.MinValue;
	
	// Pure logic-based calculated variables
	float GlobalAppliedWeaponCooldown { get {
		// Firing more cannons at once lengthens the pause: with the default 0.3 s, Linked waits
		// 0.6 s and Full waits 0.9 s.
		switch (fireMode)
		{
			case FireMode.Full:
				return baseGlobalWeaponCooldown * 3;
			case FireMode.Linked:
				return baseGlobalWeaponCooldown * 2;
			case FireMode.Single:
			default:
				return baseGlobalWeaponCooldown;
		}
	}}

	public IEnumerable<Vector3> NextEmplacementPositions { get { return GetNextEmplacementsToShoot().Select(weapon => weapon.mesh.transform.position); } }
	public SpaceshipControl Target { get; set; } // As reference

	/// <summary>
	/// These values come only from the first emplacement of the next volley. SetUpWeapons gives
	/// every emplacement the type cannon.
	/// </summary>
	public float BlasterSpeed { get { return GetWeaponInfo(GetNextEmplacementsToShoot().First()).AmmoSpeed; } }
	public float BlasterLifetime { get { return GetWeaponInfo(GetNextEmplacementsToShoot().First()).AmmoLifetime; } }

	protected void SetUpWeapons()
	{
		// Keys are weapon type names, and two entries with the same type make ToDictionary throw.
		weaponInfoDict = weaponTypes.ToDictionary(t => t.weaponType, t => t);
		// Every child mesh whose name contains cannon, in any letter case, becomes an emplacement
		// of type cannon, in the order GetComponentsInChildren returns them.
		weaponEmplacements = GetComponentsInChildren<MeshFilter>().Where(m => m.name.ToLower().Contains("cannon")).Select(m => new WeaponEmplacement {position = m.transform.localPosition, weaponType = "cannon", mesh = m}).ToList();
	}

	public bool IsGlobalWeaponSystemReady { get { return Time.fixedTime > globalWeaponCooleddownTime; } }

	public bool IsShootAvailable()
	{
		return IsGlobalWeaponSystemReady && GetNextEmplacementsToShoot().All(cannon => cannon.IsReady);
	}

	public IEnumerable<WeaponEmplacement> GetNextEmplacementsToShoot()
	{
		switch (fireMode)
		{
			case FireMode.Single:
				// Example with 4 emplacements and lastCannonShot 1: the index is (1 + 1) % 4 = 2.
				return new [] { weaponEmplacements[(lastCannonShot + 1) % weaponEmplacements.Count] };
			case FireMode.Linked:
				// Takes every second emplacement, starting after the last shot. With 4
				// emplacements and lastCannonShot 0 it yields indices 1 and 3. With a single
				// emplacement Count/2 is 0 and the volley is empty.
				return Enumerable.Range(0, weaponEmplacements.Count/2).Select(index => (lastCannonShot + 1 + index*2) % weaponEmplacements.Count).Select(index => weaponEmplacements[index]);
			case FireMode.Full:
				return weaponEmplacements;
			default:
				return new[] { weaponEmplacements[(lastCannonShot + 1) % weaponEmplacements.Count] };
		}
	}
	
	public WeaponInfo GetWeaponInfo(WeaponEmplacement emplacement)
    {
		return weaponInfoDict[emplacement.weaponType];
	}

	/// <summary>
	/// Only the ready cannons in the volley fire and the rest are skipped, yet the rotation index
	/// and the global cooldown still advance.
	/// </summary>
	public void DoShoot()
	{
		var toShoot = GetNextEmplacementsToShoot();
        foreach (var cannon in toShoot)
        {
            if (cannon.IsReady)
            {
                var type = cannon.weaponType;
                var info = weaponInfoDict[type];
                var ammo = Instantiate(info.ammoPrefab, cannon.mesh.transform.position, Quaternion.identity) as BlasterMove;
                ammo.direction = transform.forward;
				ammo.weaponInfo = GetWeaponInfo(cannon);
				foreach (var col in colliders)
				{
					// Keeps each new blaster from colliding with the ship that fired it.
					Physics.IgnoreCollision(col, ammo.collider); 
				}
                cannon.FireUp();
            }
        }
		// Advances by one in every mode, so Linked alternates pairs: with 4 emplacements it fires
		// 1 and 3, then 2 and 0.
		lastCannonShot = (lastCannonShot + 1) % weaponEmplacements.Count;
		globalWeaponCooleddownTime = Time.fixedTime + GlobalAppliedWeaponCooldown;
	}

	public void SwitchFireMode()
	{
		switch(fireMode)
		{
			case FireMode.Single:
				fireMode = FireMode.Linked;
				break;
			case FireMode.Linked:
				fireMode = FireMode.Full;
				break;
			case FireMode.Full:
				fireMode = FireMode.Single;
				break;
		}
	}
	
	public void SwitchFireMode(FireMode mode)
	{
		fireMode = mode;
	}
	
	/// <summary>
	/// Returns 0 when the nose points straight at the predicted position, 1 at right angles and 2
	/// when pointing directly away. Single.MaxValue means there is no target.
	/// </summary>
	public float GetAimDeviation()
	{
		if (Target == null)
		{
			return Single.MaxValue;
		}
		
		var targetPosition = PredictTargetPosition();
		var targetDirection = (targetPosition - transform.position).normalized;
		
		return 1 - Vector3.Dot(transform.forward, targetDirection);
	}
	
	public Vector3 PredictTargetPosition()
	{
		if (Target == null)
		{
			return Vector3.forward * Single.MaxValue;
		}
		
		var distanceSquare = ShipManager.instance.GetSquareDistanceToShip(this, Target);
		
		// Example: a squared distance of 160000 is 400 units, which at blaster speed 200 takes 2
		// s, so a target moving at 50 along its forward axis is aimed 100 units ahead.
		var travelTime = Mathf.Sqrt(distanceSquare) / BlasterSpeed; 
		
		return Target.Position + Target.Forward * Target.Speed * travelTime;
	}

    public int RecentHits { get { return recentHits; } set { recentHits = value; } }
    public float RecentHitsStopwatch { get { return recentHitsStopwatch; } set { recentHitsStopwatch = value; } }
    public float RecentHitsTimespan { get { return recentHitsTimespan; } set { recentHitsTimespan = value; } }

    /// <summary>
    /// Damage empties the shield first and spills the remainder onto the hull: shield 3 and damage
    /// 5 leave the shield at 0 and the hull 2 lower.
    /// </summary>
    public void GetHit(WeaponInfo weaponInfo)
    {
        recentHits++;

        var damage = weaponInfo.damage;
        Stats.shield -= damage;
        if (Stats.shield < 0)
        {
            Stats.hull += Stats.shield;
            Stats.shield = 0;
        }
        if (Stats.hull <= 0)
        {
            Stats.hull = 0;
            Explode();
        }
    }

    public void Explode()
    {
        // Ensures that only the first call to Explode starts an explosion and a delayed
        // destruction.
        if(Destroyed)
            return;
        Destroyed = true;

        GameObject explosion = null;
        if (explosionPrefab != null)
        {
            explosion = Instantiate(explosionPrefab, transform.position, transform.rotation) as GameObject;
            explosion.transform.parent = transform;
        }
        // Runs even without an explosion prefab, so the ship is still removed after the delay.
        StartCoroutine(WaitAndDestroy(explosion));
    }

    private IEnumerator WaitAndDestroy(GameObject explosion)
    {
        yield return new WaitForSeconds(1);
        if (explosion != null)
        {
            // Detaches the explosion so it is no longer a child of the ship when ShipManager
            // removes the ship.
            explosion.transform.parent = null; 
        }
        ShipManager.instance.DestroyShip(this);
    }
	
	private ShipInterior interiorComponent;
	public ShipInterior InteriorComponent { get {return interiorComponent; } }
	
	public Vector3 Position { get { return transform.position;} set { transform.position = value;} }
	public Vector3 Forward { get { return transform.forward;} }
	public Vector3 Up { get { return transform.up;} }
	public Vector3 Right { get { return transform.right;} }
	public float Speed { get { return speed;} }

	public float length = 15;

    protected Bounds bounds;
	public Bounds Bounds { 
		get {
            // default(Bounds) marks a value not yet computed. With no MeshRenderer children the
            // result stays default and is recomputed on every access.
            if (bounds == default(Bounds))
            {
                var rendererBounds = base.gameObject.GetComponentsInChildren<MeshRenderer>().Select(renderer => renderer.bounds);
                foreach (var childBound in rendererBounds)
                {
                    if (this.bounds == default(Bounds))
                    {
                        this.bounds = childBound;
                    }
                    else
                    {
                        this.bounds.Encapsulate(childBound);
                    }
                }
            }
            return bounds;
		}
	}

    protected Vector3 center;
	/// <summary>
	/// Vector3.zero doubles as the not-yet-computed marker, so a center exactly at the origin is
	/// looked up again each time.
	/// </summary>
	public Vector3 Center { get { return center == Vector3.zero ? center = Bounds.center : center; } }

    /// <summary>
    /// While Time.fixedTime is below this value, FixedUpdate leaves the rigidbody's velocity to the
    /// physics engine instead of forcing it.
    /// </summary>
    public float collisionLostControlTill = Single.MinValue;

	void Start ()
    {
        id = ShipManager.instance.NewShipId;

        SetUpWeapons();
        // A mass compensation of zero falls back to the rigidbody's mass, so torques scale with
        // how heavy the ship is.
        if (MassCompensation == 0)
        {
            MassCompensation = rigidbody.mass;
        }

		interiorComponent = GetComponentInChildren<ShipInterior>();
		
		colliders = GetComponents<Collider>().Concat(GetComponentsInChildren<Collider>()).Where(col => col != null).ToArray();
	}

    void Update()
    {
        // One hit is forgotten every recentHitsTimespan seconds, and the count never goes below
        // zero.
        if (recentHitsStopwatch < Time.fixedTime)
        {
            recentHits = recentHits > 0 ? recentHits - 1 : 0;
            recentHitsStopwatch = Time.fixedTime + recentHitsTimespan;
        }
    }
    
	void FixedUpdate ()
    {
		// Starts from the actual velocity, so collisions and other forces count before speed is
		// stepped toward the throttle target.
		speed = rigidbody.velocity.magnitude;
		
        // Each step moves speed by AccRate times the step length toward MaxSpeed times throttle:
        // with MaxSpeed 100, throttle 0.5, AccRate 20 and a 0.02 s step, a speed of 40 becomes
        // 40.4.
        if (speed < (MaxSpeed * selectedThrottle))
        {
            speed += AccRate * Time.fixedDeltaTime;
        }
        if (speed > (MaxSpeed * selectedThrottle))
        {
            speed -= AccRate * Time.fixedDeltaTime;
        }
        if (speed > MaxSpeed)
        {
            speed = MaxSpeed;
        }
        else if (speed < MinSpeed)
        {
            speed = MinSpeed;
        }

        if (collisionLostControlTill < Time.fixedTime)
        {
            // Sets the velocity along the nose, which drops any sideways drift.
            rigidbody.velocity = transform.forward*speed;
        }
    }

	public void SetThrottle(float newThrottle)
	{
		selectedThrottle = Mathf.Max(0, Mathf.Min(1, newThrottle));
		// Engine pitch follows the throttle, from 0.5 at zero throttle to 1.5 at full.
		audio.pitch = selectedThrottle + 0.5f;
	}

	/// <summary>
	/// Torque about the local x axis, scaled by PitchRate and MassCompensation. The yaw and roll
	/// methods use the local y and z axes in the same way.
	/// </summary>
	public void RotatePitch(float power)
    {
        rigidbody.AddRelativeTorque(new Vector3(power * PitchRate * MassCompensation, 0, 0));
    }

    public void RotateYaw(float power)
    {
        rigidbody.AddRelativeTorque(new Vector3(0, power * YawRate * MassCompensation, 0));
    }

    public void RotateRoll(float power)
    {
        rigidbody.AddRelativeTorque(new Vector3(0, 0, power * RollRate * MassCompensation));
    }

	public void RotateRollPitchYaw(float rollPower, float pitchPower, float yawPower)
	{
        rigidbody.AddRelativeTorque(new Vector3(pitchPower * PitchRate * MassCompensation, yawPower * YawRate * MassCompensation, rollPower * RollRate * MassCompensation));
	}
	
	public void StopRotating()
    {
        rigidbody.angularVelocity = Vector3.zero;
    }
	
	public void AddTorque(Vector3 torque)
	{
        // Unlike the Rotate methods, this torque is in world space, and as an acceleration it
        // ignores the rigidbody's mass.
        rigidbody.AddTorque(torque, ForceMode.Acceleration);
	}
	
	public void MatchSpeedWithTarget(SpaceshipControl target)
	{
		// Throttle is the target's speed as a fraction of this ship's MaxSpeed, but never below
		// 0.3: a target at 20 with MaxSpeed 100 gives 0.3.
		SetThrottle(Mathf.Max(0.3f, Mathf.Min(1, target.Speed/MaxSpeed)));
	}

	#region types used in console

    public override string ToString()
    {
        return string.Format("[SpaceshipControl: Id={0}, Team={1} ]", id, Team);
    }

    #endregion
}
