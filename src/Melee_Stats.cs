/*
 * Plain melee numbers. CalculateStats takes the damage type, None by default, from a bayonet or
 * the weapon.
 */
using System;
using UnityEngine;

[Serializable]
public class Melee_Stats
{
    public DamageType myDmgType = DamageType.None;
    public float myDmg;
    public float myDefense;
    public float myArmorPiercing;
    public int myAmmoMelee;
}
