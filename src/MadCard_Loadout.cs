/*
 * Serializable loadout card listing weapon names and other loadouts to borrow from, with the
 * resolved cards kept beside them at runtime, and mapping them onto StatCard_Loadout through
 * Converter_SC.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MadCard_Loadout : MadCard_ASSET
{
    public int Tier;

    public List<string> Weapons;
    [NonSerialized] public List<StatCard_Weapon> Weapons_REF;

    public List<string> BorrowLoadouts;
    [NonSerialized] public List<StatCard_Loadout> BorrowLoadouts_REF;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Loadout>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Loadout);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Loadout, this);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Loadout>(Filename);

    /// <summary>
    /// Fixed at 15, tied with the wardrobe card for the highest value here.
    /// </summary>
    public override int TypePriority() => 15;

    #endregion
}
