/*
 * Holds an ammo card's bullet, effect and sound settings as serialized values and asset names,
 * each name paired with a non-serialized resolved object, and maps them onto StatCard_Ammo through
 * Converter_SC. Because it extends MadCard_RANGEDCOLLECTION it also carries every ranged and melee
 * field, and since it does not override ApplyObjRef it uses the MadCard_Melee weapon lookup for
 * its object, while registration, lookup and value copying here target the ammo card type.
 */
using System;
using UnityEngine;

[Serializable]
public class MadCard_Ammo : MadCard_RANGEDCOLLECTION
{
    public int AmmoBoxSize;

    ///Bullet settings
    public string DamageType;
    [NonSerialized] public DamageType DamageType_REF;

    public int Shots;

    public float Spread;

    public float ShotSpeed;

    public Vector2 SpeedBoost;

    public float HeatSeek;

    public float GravityMult;

    public float AOERange;

    public float ExplodeTimer;

    public bool BecomeDebris;

    public bool UseBulletNormal;

    public string Casing;
    [NonSerialized] public GameObject Casing_REF;

    public string Bullet;
    [NonSerialized] public GameObject Bullet_REF;

    public string Impact;
    [NonSerialized] public GameObject Impact_REF;

    public string Hit;
    [NonSerialized] public GameObject Hit_REF;

    public string Deflect;
    [NonSerialized] public GameObject Deflect_REF;

    public string Flare;
    [NonSerialized] public GameObject Flare_REF;

    public string ImpactSound;

    public string CasingSound;

    public bool NoSFXOnHit;

    public string Explosion;
    [NonSerialized] public StatCard_Explosion Explosion_REF;

    public string DoT;
    [NonSerialized] public StatCard_DoT DoT_REF;

    #region Bottom

    /// <summary>
    /// Registers under StatCard_Ammo instead of the StatCard_Weapon type that MadCard_Melee would
    /// otherwise use.
    /// </summary>
    protected override bool RegisterMe()
    {
        return Converter_SC.RegisterCard(MyCard_Obj, typeof(StatCard_Ammo), OverrideCard);
    }

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Ammo>(inName);
    }

    public override void Apply_RootCardValues()
    {
        // The as cast yields null when MyCard_Obj is not a StatCard_Ammo, so Converter_SC receives
        // null instead of an invalid cast exception being thrown.
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Ammo);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Ammo, this);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Ammo>(Filename);

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Ammo;

    #endregion
}
