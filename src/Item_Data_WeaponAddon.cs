/*
 * Addon data with an addon type and a location that AttachAddon sets. It reports false for
 * AmType_Weapon, so FixFromStorage sends it to the addon stat branch. Menus show it with no bonus
 * text and white colour.
 */
using System;
using UnityEngine;

[Serializable]
public class Item_Data_WeaponAddon : Item_Data_RangedCategory
{
    public WeaponAddons myAddonType;
    public AddonLocations myLocation;

    //Basics
    public override string ReturnBonusString()
    {
        return "";
    }
    public override float ReturnSortOrder()
    {
        // Type first, then price. For example, type 2 at price 50 gives 2.5.
        return ((int)myAddonType + myPrice / 100f);
    }
    public override bool AmType_WeaponAddon()
    {
        return true;
    }
    public override bool AmType_Weapon()
    {
        return false;
    }
    public override StatCard_Item LoadCardFromResources()
    {
        if (!myCard)
            return StatCard_Base.ReturnCardByName <StatCard_WeaponAddon>(myCardName);

        return (StatCard_WeaponAddon)myCard;
    }
    public override void SetPrice()
    {
        myPrice = Market_Main.ReturnPrice(this);
    }
    public override Color ReturnMenuIconColor()
    {
        return Color.white;
    }
    public override bool CanDropToFloor()
    {
        return false;
    }
}
