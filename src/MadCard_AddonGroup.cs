/*
 * Serializable card for an addon group that lists addon names and tether names, with the resolved
 * addons kept beside them at runtime, and copies values to and from StatCard_WeaponAddonGroup
 * through Converter_SC.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MadCard_AddonGroup : MadCard_ASSET
{
    public List<string> Addons;
    [NonSerialized] public List<StatCard_WeaponAddon> Addons_REF;

    public List<string> TetherTo;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_WeaponAddonGroup>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_WeaponAddonGroup);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_WeaponAddonGroup, this);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_WeaponAddonGroup>(Filename);

    /// <summary>
    /// Returns a fixed 7, between the 6 of armor and melee cards and the 10 of characters.
    /// </summary>
    public override int TypePriority() => 7;

    #endregion
}
