/*
 * Serializable data card for an explosion: radius, damage, armor piercing, ragdoll force and Y
 * multiplier, dropoff, damage type, effect prefab, floor scar, wall and fall-damage flags, a sound
 * event and an optional DoT card. It has no logic.
 */
using UnityEngine;

[System.Serializable]
public class StatCard_Explosion : StatCard_Base
{
    public float Range;
    public float Damage;
    public float ArmorPiercing;
    public float Ragdoll;
    public float RagdollYMultiplier = 1;
    public float Dropoff;
    public DamageType Type = DamageType.Explosive;
    public GameObject ExplosionEffect;
    public StatCard_Textures FloorScar;
    public bool HitThroughWalls;
    public bool VictimsImmuneFallDamage = true;
    [FMODUnity.EventRef]
    public string ExplosionSound;
    public StatCard_DoT DamageOverTimeEffect;

}
