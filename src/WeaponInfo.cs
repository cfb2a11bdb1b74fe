/*
 * Describes a weapon type: its blaster prefab, its damage per hit, and the projectile speed and
 * lifetime read from that prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponInfo
{
	[SerializeField] public BlasterMove ammoPrefab;
	public string weaponType = "cannon";
	public int damage = 5; //used only in dealing damage	
	
	public float AmmoLifetime { get { return ammoPrefab.lifetime; } }
	public float AmmoSpeed { get  { return ammoPrefab.speed; } }
}
