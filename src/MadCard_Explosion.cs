/*
 * Serializable explosion card holding range, damage, piercing, ragdoll and drop-off values plus
 * names of a damage type, crater textures, damage-over-time card and effect object, each paired
 * with a non-serialized resolved value, and mapping them onto StatCard_Explosion through
 * Converter_SC.
 */
using System;
using UnityEngine;

[Serializable]
public class MadCard_Explosion : MadCard_ASSET
{
    public float Range;

    public float Damage;

    public float ArmorPiercing;

    public float Ragdoll;

    public float DropOff;

    public float RagdollYMultiplier;

    public string DamageType;
    [NonSerialized] public DamageType DamageType_REF;

    public string Crater;
    [NonSerialized] public StatCard_Textures Crater_REF;

    public bool HitThroughWalls;

    public bool VictimsImmuneFallDamage;

    /// <summary>
    /// ExplosionSound is kept as a plain string with no resolved companion.
    /// </summary>
    public string ExplosionSound;

    public string DoT;
    [NonSerialized] public StatCard_DoT DoT_REF;

    public string Effect;
    [NonSerialized] public GameObject Effect_REF;

    #region Bottom
    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Explosion>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Explosion);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Explosion, this);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Explosion>(Filename);

    /// <summary>
    /// Fixed at 1, the lowest priority returned by any card in these files.
    /// </summary>
    public override int TypePriority() => 1;
    #endregion
}
