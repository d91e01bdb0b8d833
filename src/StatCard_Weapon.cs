/*
 * Card for melee weapons and the base for other held weapons: it stores category, traits,
 * animation sets, executions and melee combat values, builds its item through the melee catalog,
 * and picks a usage animation from core skill and hand count. Store generation prices and
 * registers whatever GenerateMe returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System;

#region Setup

[System.Serializable]
public class StatCard_Weapon : StatCard_Item
{
    public WeaponCategories Category;
    public List<WeaponTraits> Traits = new List<WeaponTraits>();
    public float Scale = 1;

    public StatCard_Animation UsageAnimation;
    public StatCard_Animation UsageAnimation2xHand;
    public StatCard_Animation UsageAnimationDual;
    public int UseageAnim_CoreLevelRequired = 3;
    public StatCard_Animation ThrowAnimation;
    public StatCard_Animation PistolWhipOverride;

    public StatCard_SoundPack UsageSounds;

    [Header("\tEXECUTIONS")]
    [Space(10)]
    public StatCard_Execution[] Executions_MainHand = new StatCard_Execution[] { };
    public StatCard_Execution[] Executions_OffHand = new StatCard_Execution[] { };

    public float MeleeDefense = 5;

    [Header(" >> VALUES: MELEE")]
    [Space(15)]
    public float MeleeDamage;
    public int MeleeAmmo = 100;
    public DamageType MeleeDamageType = DamageType.Slashing;
    public float MeleeArmorPiercing;
    public StatCard_DoT MeleeDoT;
    public Buffs_Manager.BuffData MeleeBuffEffect;
    public StatCard_Weapon BrokenReplacement;
    public StatCard_Explosion BrokenExplosion;
    public float SweepWidth = 1;
    public Material MeleeTrail;
    public Material MeleeTrail_Heavy;
    public GameObject WallHit;
    
    protected override Type ReturnCatalogType()
    {
        return typeof(StatCard_Weapon);
    }

    public override Item_Data GenerateMe()
    {
        return Catalog_Weapons.GenerateWeapon_Melee(this);
    }

    public override Item_Data GenerateForStore(int inTier)
    {
        // Subclasses that override GenerateMe go through this same price-and-register step.
        Item_Data_Held outData = GenerateMe() as Item_Data_Held;
        outData.SetPrice();
        outData.RegisterMe();
        return outData;
    }

    public bool CanUseUsageAnimation(int inCoreSkill, int inHandsToHold, out StatCard_Animation outAnimSet)
    {
        // Cleared first, so callers always see null when false is returned.
        outAnimSet = null;

        // Below the required core level, 3 by default, no usage animation is offered whatever the
        // hand count.
        if (inCoreSkill < UseageAnim_CoreLevelRequired)
            return false;

        // Hand count picks the set: 0 or 1 uses the single set, 2 the two-hand set, 3 or more the
        // dual set; a missing set for that case gives false.
        if (inHandsToHold <= 1)
        {
            if (UsageAnimation != null)
                outAnimSet = UsageAnimation.OrOverride();
        }
        else if (inHandsToHold == 2)
        {
            if (UsageAnimation2xHand != null)
                outAnimSet = UsageAnimation2xHand.OrOverride();
        }
        else
        {
            if (UsageAnimationDual != null)
                outAnimSet = UsageAnimationDual.OrOverride();
        }

        // True only when the chosen set exists and OrOverride returns a non-null value.
        return outAnimSet != null;
    }
    
    /// <summary>
    /// False by default; the thrown card overrides it.
    /// </summary>
    public virtual bool AmGrenadeSlot()
    {
        return false;
    }
}
#endregion
