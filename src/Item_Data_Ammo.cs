/*
 * Describes ammunition: pellet count, spread, speed, gravity, homing, area range, impact and
 * casing sounds, damage type and an optional buff with its chance and duration. It derives from
 * the ranged category, so it carries its own Ranged_Stats. Item_Data_RangedWeapon.CalculateStats
 * adds those stats into the weapon and may adjust the projectile fields below with addon bonuses.
 */
using System;
using UnityEngine;

[Serializable]
public class Item_Data_Ammo : Item_Data_RangedCategory
{
    [NonSerialized]
    public StatCard_Explosion myCard_Explosion;
    [NonSerialized]
    public StatCard_DoT myCard_DoT;
    [NonSerialized]
    public GameObject myCasing;
    [NonSerialized]
    public GameObject myBullet;
    [NonSerialized]
    public GameObject myRicochet;
    [NonSerialized]
    public GameObject myHitCharEffect;
    [NonSerialized]
    public GameObject myFlare;

    /// <summary>
    /// CalculateStats divides the weapon's damage by this pellet count.
    /// </summary>
    public int myShots;
    public float myShotSpread;
    public float mySpeed;
    public float myHeatseek;
    public float gravity;
    public bool useGravity;
    public float mySpeedBoost;
    public float mySpeedBoostMax;
    public float myAOERange;
    public bool becomeDebrisOnHit;
    public bool impactUsesBulletNormal;
    public float explodeTime;

    public string myImpactSoundPath;
    public string myCasingSoundPath;

    public bool noSFXonHit;

    public DamageType myDamageType;

    public bool canTacDodgeMe;

    public Buffs_Manager.BuffEffects myBuffEffect_Type;
    public float myBuffEffect_Chance;
    public float myBuffEffect_Duration;

    //Extend
    public override bool AmType_Ammo()
    {
        return true;
    }
}
