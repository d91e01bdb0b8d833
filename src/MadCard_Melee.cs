/*
 * Holds a melee weapon card: category, traits, animations, sounds, executions, damage values,
 * buffs, break behaviour and trail materials, each name paired with a non-serialized resolved
 * value. It registers and looks itself up as a StatCard_Weapon in the Melee category, and
 * MadCard_RANGEDCOLLECTION and the ranged, thrown, addon and ammo cards derive from it, inheriting
 * any of these members they do not override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MadCard_Melee : MadCard_ITEM
{
    public string Category;
    [NonSerialized] public WeaponCategories Category_REF;

    public List<string> Traits;
    [NonSerialized] public List<WeaponTraits> Traits_REF;

    public float Scale;

    public string UsageAnimation;
    [NonSerialized] public StatCard_Animation UsageAnimation_REF;

    public string UsageAnimation2Hand;
    [NonSerialized] public StatCard_Animation UsageAnimation2Hand_REF;

    public string UsageAnimationDual;
    [NonSerialized] public StatCard_Animation UsageAnimationDual_REF;

    public int UsageAnimationLevel;

    public string ThrowAnimation;
    [NonSerialized] public StatCard_Animation ThrowAnimation_REF;

    public string PistolWhip;
    [NonSerialized] public StatCard_Animation PistolWhip_REF;

    public string UsageSounds;
    [NonSerialized] public StatCard_SoundPack UsageSounds_REF;

    public List<string> ExecutionsMainHand;
    [NonSerialized] public List<StatCard_Execution> ExecutionsMainHand_REF;

    public List<string> ExecutionsOffHand;
    [NonSerialized] public List<StatCard_Execution> ExecutionsOffHand_REF;

    public float MeleeDamage;

    public float MeleeDefense;

    public float MeleeArmorPiercing;

    public string MeleeDoT;
    [NonSerialized] public StatCard_DoT MeleeDoT_REF;

    /// <summary>
    /// UseEffects is stored as a Converter_SC JSON helper and resolved into a single
    /// Buffs_Manager.BuffData.
    /// </summary>
    public Converter_SC.BuffData_JSON UseEffects;
    [NonSerialized] public Buffs_Manager.BuffData UseEffects_REF;

    public int MeleeAmmo;

    public string BrokenExplosion;
    [NonSerialized] public StatCard_Explosion BrokenExplosion_REF;

    public string BrokenReplacement;
    [NonSerialized] public StatCard_Weapon BrokenReplacement_REF;

    public string MeleeDamageType;
    [NonSerialized] public DamageType MeleeDamageType_REF;

    public float SweepWidth;

    public string WallHit;
    [NonSerialized] public GameObject WallHit_REF;

    public string Trail;
    [NonSerialized] public Material Trail_REF;

    public string TrailHeavy;
    [NonSerialized] public Material TrailHeavy_REF;

    #region Bottom

    protected override bool RegisterMe()
    {
        // Registers under StatCard_Weapon; MadCard_Ranged and MadCard_Thrown inherit this, while
        // the addon and ammo cards register under their own types.
        return Converter_SC.RegisterCard(MyCard_Obj, typeof(StatCard_Weapon), OverrideCard);
    }

    public override StatCard_Base ReturnStatCard(string inName)
    {
        // Searches only the Melee weapon category; ranged and thrown cards override this with
        // their own category.
        return StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Weapon);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Weapon, this);
    }

    public override void ApplyObjRef()
    {
        // Uses the first non-null of a borrowed weapon card object, the GameObject of the
        // MadObj_Melee named ObjRef, or the current ObjRef_REF.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Weapon>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<MadObj_Melee>(ObjRef)?.gameObject ??
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Weapon>(Filename);

    /// <summary>
    /// Overrides the item priority of 5 with 6, which ranged, thrown, addon and ammo cards inherit.
    /// </summary>
    public override int TypePriority() => 6;

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Melee;

    #endregion
}
