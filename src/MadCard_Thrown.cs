/*
 * Thrown weapon card that looks itself up in the Thrown weapon category, copies values through
 * StatCard_Thrown and registers under StatCard_Weapon via the inherited MadCard_Melee method.
 */
using System;

[Serializable]
public class MadCard_Thrown : MadCard_RANGEDCOLLECTION
{
    public bool AmHeld;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Thrown, inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Thrown);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Thrown, this);
    }

    public override void ApplyObjRef()
    {
        // Borrows from StatCard_Thrown cards but falls back to a MadObj_Ranged lookup, then to the
        // current ObjRef_REF.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Thrown>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<MadObj_Ranged>(ObjRef)?.gameObject ??
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Thrown>(Filename);

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Thrown;

    #endregion
}
