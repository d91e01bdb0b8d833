/*
 * Groups add-on cards into a stockpile, drops null entries when the asset is enabled, and can
 * merge in the stockpiles of tethered groups.
 */
using System.Collections.Generic;
using UnityEngine;

#region Setup

public class StatCard_WeaponAddonGroup : StatCard_Base
{
    public List<StatCard_WeaponAddon> AddonStockpile = new List<StatCard_WeaponAddon>();

    private void OnEnable()
    {
        if (AddonStockpile.Count > 0)
            AddonStockpile.RemoveAll(x => x == null);
    }

    public List<StatCard_WeaponAddon> ReturnStockpile()
    {
        // An untethered group returns its own list, so changes by callers reach it; a tethered
        // group returns a new list with its own add-ons first, then each tethered group's.
        if (!Converter_SC.AddonGroup_AmTethered(this))
            return AddonStockpile;

        List<StatCard_WeaponAddon> outAddons = new List<StatCard_WeaponAddon>(AddonStockpile);

        foreach (StatCard_WeaponAddonGroup Group in Converter_SC.AddonGroup_ReturnTethered(this))
        {
            outAddons.AddRange(Group.AddonStockpile);
        }

        return outAddons;
    }
}
#endregion
