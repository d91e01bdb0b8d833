/*
 * Describes a weapon addon card whose serialized fields are names, each paired with a
 * non-serialized resolved value, and passes lookup, value copying and object resolution to
 * StatCard_WeaponAddon helpers in Converter_SC and Converter_MO.
 */
using System;

[Serializable]
public class MadCard_Addon : MadCard_RANGEDCOLLECTION
{
    public string AddonType;
    [NonSerialized] public WeaponAddons AddonType_REF;

    #region Bottom

    /// <summary>
    /// Overrides the StatCard_Weapon registration inherited from MadCard_Melee, so addons register
    /// under their own type.
    /// </summary>
    protected override bool RegisterMe()
    {
        return Converter_SC.RegisterCard(MyCard_Obj, typeof(StatCard_WeaponAddon), OverrideCard);
    }

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_WeaponAddon>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_WeaponAddon);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_WeaponAddon, this);
    }

    public override void ApplyObjRef()
    {
        // Takes the first non-null of an object borrowed from another addon card, the GameObject
        // of the MadObj_Addon named ObjRef, or the current value, so a failed lookup keeps the
        // existing reference.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_WeaponAddon>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<MadObj_Addon>(ObjRef)?.gameObject?? 
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_WeaponAddon>(Filename);

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Addon;

    #endregion
}
