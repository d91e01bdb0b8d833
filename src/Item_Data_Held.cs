/*
 * Weapon data for held items: melee stats, weapon traits, category and sweep width. It copies
 * melee ammo to and from the live Item_Held object through store_AmmoRemaining. It also reports
 * ammo, price, menu colour and sort order, and it blocks TooHeftyToWield weapons for small users.
 * Ranged subclasses replace the stat and ammo methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item_Data_Held : Item_Data
{
    public Melee_Stats myMeleeStats;
    public HashSet<WeaponTraits> myWeaponTraits = new HashSet<WeaponTraits>();
    public List<WeaponTraits> myTraits = new List<WeaponTraits>();

    public WeaponCategories myWeaponCat;
    public float mySweepWidth;

    public bool haveBeenModded;

    //Access
    public virtual Melee_Stats MyUsedStats_Melee()
    {
        return myMeleeStats;
    }
    public virtual void CalculateStats()
    {
        // Copies the unmodified values and needs myCard to be a StatCard_Weapon.
        mySize_Modded = mySize;
        myWeight_Modded = myWeight;
        myScale = ((StatCard_Weapon)myCard).Scale;
    }
    public override StatCard_Item LoadCardFromResources()
    {
        if (!myCard)
            return StatCard_Base.ReturnCardByName(myCardName, myWeaponCat);

        return myCard;
    }
    public override void GetDataFromMyWeaponObject()
    {
        if (!myItemObject)
            return;

        store_AmmoRemaining = ((Item_Held)myItemObject).myMeleeAmmo;
    }
    public override void ApplyDataToMyWeaponObject()
    {
        if (!myItemObject)
            return;

        ((Item_Held)myItemObject).SetMeleeAmmo(store_AmmoRemaining);
        // After the push the count lives only on the live object until GetDataFromMyWeaponObject
        // reads it back.
        store_AmmoRemaining = 0;
    }
    public override void RefreshAmmo(float inMags)
    {
        store_AmmoRemaining = myMeleeStats.myAmmoMelee;
    }

    //Basics
    public override bool CanDropToFloor()
    {
        return true;
    }
    public override void SetPrice()
    {
        myPrice = Market_Main.ReturnPrice(this);
    }
    public override bool HaveAmmo(bool includeSpriteAmmo)
    {
        // Counts stored magazines and rounds together, so 0 magazines with 3 rounds is true.
        if (store_MagsRemaining + (float)store_AmmoRemaining > 0)
            return true;

        //If checking live data on held items
        if (includeSpriteAmmo && myItemObject && myItemObject.amHeld.HaveAmmo())
            return true;

        return false;
    }
    public override Color ReturnMenuIconColor()
    {
        if (!amRegistered)
            return JunkColor;

        return (haveBeenModded) ? ModdedColor : Color.white;
    }
    public override string ReturnBonusString()
    {
        return "[" + myMeleeStats.myDmg + "]";
    }
    public override float ReturnSortOrder()
    {
        // Category first, with price as a fraction to order items within a category. For example,
        // category 3 at price 2500 gives 3.25.
        return ((int)myWeaponCat + myPrice / 10000f);
    }
    public override bool AmType_Weapon()
    {
        return true;
    }
    public override bool CanEquip(Char_Data inUser)
    {
        if (Catalog_Weapons.HasTrait(this, WeaponTraits.TooHeftyToWield))
        {
            //TooHefty + small = failure
            if(inUser.myScale < 2 && !Stats_Manager.HaveTrait(inUser, TraitList.HeftyOverride))
                return false;
        }

        return base.CanEquip(inUser);
    }
}
