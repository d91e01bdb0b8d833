/*
 * Adds base ranged weapon numbers to the weapon card: damage, armour piercing, recoil, accuracy,
 * loudness and range.
 */
using UnityEngine;

[System.Serializable]
public class StatCard_WeaponStats_Base : StatCard_Weapon
{
    [Header(" >> VALUES: BASE RANGED")]
    public float Damage;
    public float ArmorPiercing;
    public float Recoil;
    public float Accuracy;
    public float Loudness; // Bloom in new system!
    public float Range; // Distance makeup
}
