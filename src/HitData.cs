/*
 * Describes one hit for combat resolution, holding damage, armor piercing, type and source, hit
 * geometry, faction, attacker, weapon stats and behaviour flags. SetValues fills the core fields
 * and returns the instance, so it chains onto a new HitData. CloneValues copies a fixed subset of
 * fields from another instance, and Clone applies it to a fresh object.
 */
using UnityEngine;

public class HitData
{
    public float myDamageBase      = 0.0f;
    public float myDamageBonus     = 0.0f;
    public float myArmorPiercing   = 0.0f;
    public DamageType   myDamageType  = DamageType.None;
    public DamageSource myDamageSource = DamageSource.Ranged;
    public bool         ignoreInvincible;

    public Vector3      myDir = Vector3.zero;

    /// <summary>
    /// Bullet_Particle sets this to -1 for particle hits.
    /// </summary>
    public int          myRangeMod = 0;

    public Vector3      myHitLocation = Vector3.zero;
    public Vector3      myNormal      = Vector3.zero;
    public PartLogger   myHitPart     = null;
    public Factions     myFaction     = Factions.None;
    public Target_Object mySource     = null;

    public Weapon_Stats  myWeaponStats = null;

    public float        myTacDamage = 0.0f;
    public float        myDamage = 0.0f;

    public Combat_CharacterHit.HitSeverity myHitSeverity;

    public bool noBleed     = false;
    public bool amHeadshot  = false;
    public bool amHeavy     = false;
    public bool noKill      = false;
    public bool noStun      = false;
    public bool noDamage    = false;
    public bool noDeflect   = false;

    public bool hurtTeammates = false;

    public bool knockdownHit = false;

    public bool amDashAttack = false;

    public Combat_CharacterHit.HitResult myHitResult = null;


    public HitData SetValues(float inDamage, float inArmorPiercing, DamageType inDamageType, DamageSource inDamageSources, Vector3 inDir, int inRangeMod, Vector3 inHitLocation, Vector3 inNormal, Factions inTeam, Target_Object inSource, Weapon_Stats inWeaponSource)
    {
        // Current damage starts equal to the base value; myDamageBonus is left as it was.
        myDamage = myDamageBase = inDamage;
        myArmorPiercing = inArmorPiercing;
        myDamageType = inDamageType;
        myDamageSource = inDamageSources;
        myDir = inDir;
        myRangeMod = inRangeMod;

        myHitLocation = inHitLocation;
        myNormal = inNormal;
        myFaction = inTeam;
        mySource = inSource;
        myWeaponStats = inWeaponSource;
        return this;
    }

    /// <summary>
    /// Only the listed fields are copied, so myDamageBonus, myTacDamage, myHitPart, myHitSeverity,
    /// myHitResult, ignoreInvincible, noBleed and amHeadshot keep whatever the receiver already
    /// held. Reference fields such as mySource and myWeaponStats end up pointing at the same
    /// objects as the original.
    /// </summary>
    public HitData CloneValues(HitData inOriginal)
    {
        myDamage = inOriginal.myDamage;
        myDamageBase = inOriginal.myDamageBase;
        myDamageType = inOriginal.myDamageType;
        myDamageSource = inOriginal.myDamageSource;
        myDir = inOriginal.myDir;
        myRangeMod = inOriginal.myRangeMod;

        myHitLocation = inOriginal.myHitLocation;
        myNormal = inOriginal.myNormal;
        myFaction = inOriginal.myFaction;
        mySource = inOriginal.mySource;
        myWeaponStats = inOriginal.myWeaponStats;

        amHeavy = inOriginal.amHeavy;

        noKill      = inOriginal.noKill;
        noDamage    = inOriginal.noDamage;
        noDeflect   = inOriginal.noDeflect;

        hurtTeammates = inOriginal.hurtTeammates;

        noStun = inOriginal.noStun;

        knockdownHit = inOriginal.knockdownHit;

        amDashAttack = inOriginal.amDashAttack;

        myArmorPiercing = inOriginal.myArmorPiercing;

        return this;
    }

    //Copies the hit values into a new instance of HitData
    public HitData Clone()
    {
        // Starting from a new instance means every field CloneValues skips is at its declared
        // default in the copy.
        return new HitData().CloneValues(this);
    }
}
