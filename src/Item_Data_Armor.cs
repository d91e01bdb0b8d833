/*
 * Armor data covering slot, protection, encumbrance, armor traits and tint or material choices.
 * Its overrides decide destroy-on-unequip, menu colour, sort order and whether a user can equip it
 * given what already fills that slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item_Data_Armor : Item_Data
{
    public Catalog_Armor.ArmorSlots myArmorSlot;
    public float myProtection;
    public float myEncumbrance;
    public HashSet<ArmorTraits> myArmorTraits = new HashSet<ArmorTraits>();

    /// <summary>
    /// Each tint and glass array holds four floats.
    /// </summary>
    public float[] myTint = new float[4];
    public float[] myTint2 = new float[4];
    public float[] myGlass = new float[4];
    public int altMatIndex = -1;
    public int altMeshIndex = -1;
    public string swatch_Tint = "";
    public string swatch_Glass = "";
    public bool haveBeenTinted;

    public List<ArmorTraits> myTraits = new List<ArmorTraits>();

    //Access
    public string MOD_ReturnSlotName_CustomEnum()
    {
        return Storage_GameAssets.ReturnEnumName<Catalog_Armor.ArmorSlots>((int)myArmorSlot).ToString();
    }
    public override StatCard_Item LoadCardFromResources()
    {
        // When the card link is missing, it is looked up again by card name and armor slot.
        if (!myCard)
            return StatCard_Base.ReturnCardByName(myCardName, myArmorSlot);

        return (StatCard_Armor)myCard;
    }
    public override bool ReturnDestroyOnUnequip()
    {
        // Hair-slot armor is never destroyed. Any other armor is destroyed when it has
        // DestroyOnUnequip or is not registered.
        if (ArmorNotAnItem())
            return false;

        if ((myArmorTraits != null && myArmorTraits.Contains(ArmorTraits.DestroyOnUnequip)) || !amRegistered)
            return true;

        return false;
    }
    public bool ArmorNotAnItem()
    {
        return (myArmorSlot == Catalog_Armor.ArmorSlots.Hair);
    }

    //Basics
    public override void SetPrice()
    {
        myPrice = Market_Main.ReturnPrice(this);
    }
    public override bool CanDropToFloor()
    {
        return false;
    }
    public override Color ReturnMenuIconColor()
    {
        if (!amRegistered)
            return JunkColor;

        return (haveBeenTinted) ? ModdedColor : Color.white;
    }
    public override string ReturnBonusString()
    {
        return "[" + myProtection + "]";
    }
    public override float ReturnSortOrder()
    {
        // The +1000 sorts armor after held weapons. For example, slot 2 at price 5000 gives
        // 1002.5.
        return ((int)myArmorSlot + myPrice / 10000f + 1000);
    }
    public override bool AmType_Armor()
    {
        return true;
    }
    public override bool CanEquip(Char_Data inUser)
    {
        // Allowed when the slot is empty or its current piece can be unequipped, and the base
        // genre check also passes.
        return ((!inUser.armorSlots.ContainsKey(myArmorSlot) || inUser.armorSlots[myArmorSlot].CanUnequip()) && base.CanEquip(inUser));
    }
    public override bool CanUnequip()
    {
        if (myArmorTraits.Contains(ArmorTraits.NeverUnequip))
            return false;

        return true;
    }
}
