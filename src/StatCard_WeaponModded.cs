/*
 * Builds a ranged weapon through the modded-weapon catalog, then removes the add-on in each listed
 * empty slot and merges this card's traits into the weapon.
 */
using System.Collections.Generic;
using UnityEngine;

#region Setup

[System.Serializable]
public class StatCard_WeaponModded : StatCard_Weapon
{
    [Space(20)]
    [Header("\t** THIS WEAPON WILL NOT USE THE ABOVE STATS! **")]
    [Space(20)]
    [Header("\tWEAPON MODS")]
    [Space(5)]
    public StatCard_Ranged LinkedWeapon;
    public List<StatCard_WeaponAddon> Addons = new List<StatCard_WeaponAddon>();
    public List<AddonLocations> EmptySlots = new List<AddonLocations>();

    public override Item_Data GenerateMe()
    {
        Item_Data_RangedWeapon outData = Catalog_Weapons.GenerateWeapon_Modded(this);
        for (int i = 0; i < EmptySlots.Count; i++)
        {
            // Each slot in EmptySlots is removed, with true passed as the second argument.
            outData.RemoveAddon(EmptySlots[i], true);
        }
        if (Traits.Count > 0)
        {
            // UnionWith adds the card's traits without duplicating any the weapon already has.
            outData.myWeaponTraits.UnionWith(Traits);
        }
        return outData;
    }
}
#endregion
