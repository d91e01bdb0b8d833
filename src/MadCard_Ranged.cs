/*
 * Holds a ranged weapon card's firing mode, reload rule and allowed, default and core addon and
 * group names, and maps everything onto StatCard_Ranged. Lookup runs in the weapon's own category,
 * and object resolution borrows another ranged card's object or takes the GameObject of a named
 * MadObj_Ranged.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MadCard_Ranged : MadCard_RANGEDCOLLECTION
{
    public bool AmAutomatic;

    public bool AmBreach;

    public float AutomaticWarmup;

    public string ReloadRule;
    [NonSerialized] public ReloadRules ReloadRule_REF;

    public bool InfiniteReloads;

    /// <summary>
    /// Addons and groups come in three pairs, allowed, default and core, each a name list with a
    /// resolved list beside it.
    /// </summary>
    public List<string> AllowedAddons;
    [NonSerialized] public List<StatCard_WeaponAddon> AllowedAddons_REF;

    public List<string> AllowedGroups;
    [NonSerialized] public List<StatCard_WeaponAddonGroup> AllowedGroups_REF;

    public List<string> DefaultAddons;
    [NonSerialized] public List<StatCard_WeaponAddon> DefaultAddons_REF;

    public List<string> DefaultGroups;
    [NonSerialized] public List<StatCard_WeaponAddonGroup> DefaultGroups_REF;

    public List<string> CoreAddons;
    [NonSerialized] public List<StatCard_WeaponAddon> CoreAddons_REF;

    public List<string> CoreGroups;
    [NonSerialized] public List<StatCard_WeaponAddonGroup> CoreGroups_REF;

    public string EmptyMagSFX;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        // Uses the resolved category unless it is None, in which case the Category string is
        // converted with Melee and false passed to ConvertToEnum.
        return StatCard_Base.ReturnCardByName<StatCard_Weapon>(Category_REF != WeaponCategories.None ? Category_REF : Converter_SC.ConvertToEnum(Category, WeaponCategories.Melee, false), inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Ranged);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Ranged, this);
    }

    public override void ApplyObjRef()
    {
        // Keeps the existing ObjRef_REF when both the borrow and the MadObj_Ranged lookup return
        // null.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Ranged>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<MadObj_Ranged>(ObjRef)?.gameObject ??
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Ranged>(Filename);

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Ranged;

    #endregion
}
