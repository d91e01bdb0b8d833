/*
 * Shared base for ranged, thrown, addon and ammo cards, adding firing, reload, sound and bonus
 * projectile values plus an ammo type name to the melee fields, with no behaviour of its own.
 */
using System;
using UnityEngine;

public class MadCard_RANGEDCOLLECTION : MadCard_Melee
{
    public float Damage;

    public float ArmorPiercing;

    public float Recoil;

    public float Accuracy;

    public float Loudness;

    public float Range;

    public int Ammo;

    public int BonusRounds;

    public float Recovery;

    public float Reliability;

    public float Reload;

    public float Stability;

    public float ROF;

    public int BurstFire;

    public string SoundPath;

    public int BonusShots;

    public float BonusSpread;

    public float BonusSpeed;

    public float BonusHeatseek;

    public float BonusGravity;

    public Vector2 BonusSpeedBoost;

    public float BonusAOERange;

    /// <summary>
    /// Only the name is serialized; AmmoType_REF holds the resolved StatCard_Ammo.
    /// </summary>
    public string AmmoType;
    [NonSerialized] public StatCard_Ammo AmmoType_REF;

}
