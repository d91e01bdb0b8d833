/*
 * Serializable card holding one ammo type's projectile behaviour, spawned effect prefabs, FMOD
 * event paths and linked buff, explosion and damage-over-time cards. It stores values only and
 * reports its runtime type to the catalog.
 */
using UnityEngine;
using System;

[Serializable]
public class StatCard_Ammo : StatCard_WeaponStats_Base
{
    [Header(" >> VALUES: AMMO")]
    public int DefaultPickupAmount = 15;
    public DamageType DamageType;
    public int Shots = 1;
    public float Speed = 120f;
    public Vector2 SpeedBoost = new Vector2(0f, 0f);
    public float ShotSpread;
    public float Heatseek;
    public float GravityMultiplier;
    /// <summary>
    /// Any nonzero multiplier, negative ones included, turns gravity on, and exactly 0 turns it
    /// off.
    /// </summary>
    public bool UseGravity { get { return GravityMultiplier != 0f; } }
    public float ExplodeInSeconds = -1f;
    public float AOERange;
    public bool BecomeDebrisOnHit;
    public bool ImpactUsesBulletNormal;

    public GameObject Casing;
    public GameObject Bullet;
    [Tooltip("On a hit, create one of these.")]
    public GameObject ImpactSplosion;
    public GameObject HitCharacterSplosion;
    public GameObject DeflectBulletEffect;

    [Tooltip("On fire/throw, create one of these at muzzle point/hand.")]
    public GameObject Flare;

    [FMODUnity.EventRef]
    public string ImpactSound;
    [FMODUnity.EventRef]
    public string CasingSound;
    public bool NoSFXOnHit;

    public Buffs_Manager.BuffData BuffEffect;
    public StatCard_Explosion Explosion;
    public StatCard_DoT DamageOverTimeEffect;

    #region Generation
    protected override Type ReturnCatalogType()
    {
        // Returns the runtime type rather than a fixed one, so a subclass reports its own type.
        return GetType();
    }
    #endregion
}
