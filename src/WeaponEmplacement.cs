using System;
using UnityEngine;

[Serializable]
public class WeaponEmplacement
    {
        public MeshFilter mesh; //required reference
        public string weaponType = "cannon"; //required string reference to WeaponInfo to identify the weapon type
        public int weaponAmmo = 10; //ammo of the shooter
        public float weaponCooldown = 1.0f; //cooldown of the shooter
        protected float weaponCooleddown = Single.MinValue; //used to store cooldown

		public Vector3 shootingDirection = Vector3.forward; //not implemented
		public Vector3 position = Vector3.zero; //not implemented

		/// <summary>
		/// Needs the cooldown to have elapsed and ammo above zero. FireUp only restarts the
		/// cooldown and leaves weaponAmmo unchanged.
		/// </summary>
		public bool IsReady { get { return Time.fixedTime > weaponCooleddown && weaponAmmo > 0; } }
        
        public void FireUp()
        {
            weaponCooleddown = Time.fixedTime + weaponCooldown;
        }
		
		public void AddCooldown(float amount)
		{
			// Replaces the current cooldown, counted from now, rather than adding to it.
			weaponCooleddown = Time.fixedTime + amount;
		}
    }
