/*
 * Holds the saved state of an inventory item: weight, size, durability, price, traits and stored
 * ammo counts. It also links that state to its stat card and to the live item objects in the
 * scene. Subclasses override the virtual hooks for card loading, pricing, ammo transfer and type
 * checks, and FixFromStorage uses those type checks to reapply card stats to the matching
 * subclass. Prices pass through StorePrice, which returns zero for Worthless items and a fifth of
 * the price when selling, while token prices come from the card tier alone. The card and scene
 * links are non-serialized, so they are not saved with the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item_Data : DataObject
{
    [NonSerialized]
    public StatCard_Item myCard;

    public float myWeight = 1;
    public HashSet<ItemTraits> myItemTraits = new HashSet<ItemTraits>();

    //Inits
    protected override void Init(StatCard_Base inCard)
    {
        base.Init(inCard);
        // The as-cast leaves myCard null when the card is some other StatCard_Base type.
        // TokenPrice, ReturnMenuIcon, CanEquip and CanBuyByTier all read myCard without a check.
        myCard = inCard as StatCard_Item;
    }

    //Registry
    public void RegisterMe()
    {
        // The subclasses use this flag: unregistered armor is destroyed on unequip, and
        // unregistered armor or held items show JunkColor in menus.
        amRegistered = true;
    }

    //Access
    public void AssignLinkedItem(Item_Main inItem)
    {
        // Every linked item points back to this data, but only a primary object becomes
        // myItemObject, which the ammo transfer methods in subclasses read and write.
        inItem.myData = this;
        if (!inItem.AmSecondaryObject)
            myItemObject = inItem;
    }
    public void AssignLinkedDummyItem(Item_Main inItem)
    {
        inItem.myData = this;
        // The dummy link is kept apart from myItemObject, so ammo transfers never touch it.
        myDummyItem = inItem;
    }
    public virtual StatCard_Item LoadCardFromResources()
    {
        // The base has no card source; the armor, held and addon subclasses look their card up by
        // name.
        return null;
    }
    public bool ReturnIsType(Type inType)
    {
        // True for this exact type or any type it derives from, so an Item_Data_RangedWeapon
        // answers true for typeof(Item_Data_Held).
        return inType.IsAssignableFrom(GetType());
    }

    //Text Local
    public float mySize;
    public float mySize_Modded;
    public float myScale = 1;
    public float myWeight_Modded;
    protected static string[] sizeString = new string[] { "Micro", "Tiny", "Small", "Medium", "Large", "Huge", "Massive", "Giant" };
    protected static Color ModdedColor = new Color(1, 0.7f, 0.3f);
    protected static Color JunkColor = new Color(1, 0, 0);

    public static string ReturnSizeString(float inSize)
    {
        // Floors the size to an index and clamps it at the last entry, for sizes of 0 and up. For
        // example, 2.6 gives index 2, "SMALL", and anything from 7 upward gives "GIANT".
        return sizeString[Mathf.Min(sizeString.Length - 1, Mathf.FloorToInt(inSize))].ToUpper();
    }

    public bool amQuest;
    public bool amRegistered;
    public float myDurability;
    public float myDurCurrent;
    public List<ItemTraits> myBasicTraits = new List<ItemTraits>();
    public int myPrice = 0;
    public int store_AmmoRemaining;
    public float store_MagsRemaining;
    public ItemRanks myRank;

    [NonSerialized]
    public Item_Main myItemObject;
    [NonSerialized]
    public Item_Main myDummyItem;

    public string myUseSoundPath;

    //Virtual Calls
    public virtual void FixFromStorage()
    {
        // Ranged is tested before the plain weapon check because ranged weapons inherit
        // AmType_Weapon true from Item_Data_Held. Each branch casts myCard to the card type that
        // branch expects.
        if (AmType_Armor())
        {
            Catalog_Armor.ApplyStatsToArmor((Item_Data_Armor)this, (StatCard_Armor)myCard, false, false);
        }
        else if (AmType_Ranged())
        {
            // Thrown weapons carry a StatCard_Thrown, so they take their own overload.
            if (((Item_Data_RangedWeapon)this).myWeaponCat == WeaponCategories.Thrown)
            {
                Catalog_Weapons.ApplyStatsToWeapon((Item_Data_RangedWeapon)this, (StatCard_Thrown)myCard, false);
            }
            else
            {
                Catalog_Weapons.ApplyStatsToWeapon((Item_Data_RangedWeapon)this, (StatCard_Ranged)myCard, false);
            }
        }
        else if (AmType_Weapon())
        {
            Catalog_Weapons.ApplyStatsToWeapon((Item_Data_Held)this, (StatCard_Weapon)myCard, false);
        }
        else if (AmType_WeaponAddon())
        {
            Catalog_Weapons.ApplyStatsToWeapon((Item_Data_WeaponAddon)this, (StatCard_WeaponAddon)myCard, false);
        }
    }
    public virtual void GetDataFromMyWeaponObject()
    {
    }
    public virtual void ApplyDataToMyWeaponObject()
    {
    }
    public virtual void RefreshAmmo(float inMags)
    {
    }
    public bool IsMelee()
    {
        // The AmType_Weapon test guards the cast, and addons fail it because they override it to
        // false.
        return (AmType_Weapon() && ((Item_Data_Held)this).myMeleeStats != null);
    }

    //Basic Calls
    public virtual bool ReturnDestroyOnUnequip()
    {
        return false;
    }
    public virtual void SetPrice()
    {
        myPrice = 0;
    }
    public int StorePrice(bool amSelling)
    {
        // Worthless overrides everything, including the sell discount.
        if (myBasicTraits.Contains(ItemTraits.Worthless))
            return 0;

        if(amSelling)
            return myPrice / 5;

        return myPrice;
    }
    public int StorePrice(bool amSelling, Market_Main.Currency inCurrency)
    {
        // Tokens ignore both amSelling and the Worthless trait.
        if (inCurrency == Market_Main.Currency.Tokens)
            return TokenPrice();

        return StorePrice(amSelling);
    }
    public int TokenPrice()
    {
        // Tiers 0 to 7 cost 1 token, tiers 8 to 15 cost 2, and tier 17 costs 3.
        return (1 + Mathf.FloorToInt(myCard.Tier / 8f));
    }
    public virtual bool CanDropToFloor()
    {
        return false;
    }
    public virtual bool HaveAmmo(bool includeSpriteAmmo)
    {
        return false;
    }
    public override Sprite ReturnMenuIcon()
    {
        return myCard.MenuIcon;
    }
    public override int ReturnCost()
    {
        return StorePrice(false);
    }
    public override string ReturnCostString(bool amOwned)
    {
        // amOwned is passed as amSelling, so owned items show their sell price.
        return TextFormatter.ConvertToDollars(StorePrice(amOwned));
    }
    public override bool CanAfford(Char_Data inBuyer)
    {
        // Compares the raw myPrice, not StorePrice, so neither the Worthless trait nor the sell
        // divisor applies here.
        return inBuyer.myCash >= myPrice;
    }
    public override bool CanAfford_Tokens(Char_Data inBuyer)
    {
        return inBuyer.myTokens >= TokenPrice();
    }
    public override string ReturnMenuIconName()
    {
        return base.ReturnMenuIconName();
    }
    public override bool CanEquip(Char_Data inUser)
    {
        // Magic-genre items need the Arcane special trait; any other genre passes to true.
        if (myCard.Genre == ItemGenre.Magic && !Stats_Manager.HaveSpecialTrait(inUser, SkillsList.Arcane))
            return false;

        return true;
    }
    public override bool CanBuyByTier(Career_Data inCareer)
    {
        return inCareer.highestTier >= myCard.Tier;
    }

    //Co-Inits
    public Item_Data SetAsStarterGear()
    {
        // A zero price and registration mean starter armor shows normal colours and is not
        // destroyed on unequip for being unregistered.
        myPrice = 0;
        RegisterMe();

        return this;
    }
}
