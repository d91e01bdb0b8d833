/*
 * Builds and describes card-backed data records. The static NewData factory creates an instance of
 * the requested subclass, and Init copies the card's name fields and assigns an ID derived from
 * the card name. Subclasses override the virtual hooks (icon, cost, affordability, equip checks,
 * AmType tests), whose defaults here return null, 0, empty strings, white, true or false. The
 * MyCard accessors cast this instance to Item_Data or Skill_Data to reach a typed card.
 */
using UnityEngine;
using System;

[Serializable]
public class DataObject {

    public string myCardName;

    /// <summary>
    /// Excluded from serialization, so a deserialized record has no icon link until one is assigned
    /// again.
    /// </summary>
    [NonSerialized]
    public UI_ItemIcon linkedIcon;
    public string myName;
    public string myNameShort;
    public string myUniqueID;

    protected virtual void Init(StatCard_Base inCard) {
        myCardName = inCard.name;
        myNameShort = inCard.ShortName;
        myName = inCard.FullName;
        // The ID is built from myCardName, so it has to be set before this call.
        AssignUniqueID();
    }

    /// <summary>
    /// The card is passed by ref because FixForOverride may swap it for another card, and the
    /// caller's variable sees that swap. The other overload then builds from the possibly swapped
    /// card.
    /// </summary>
    public static O NewData<T,O>(ref T inCard) where T : StatCard_Base where O : DataObject, new() {
        StatCard_Base.FixForOverride<T>(ref inCard);
        return NewData<O>(inCard);
    }

    public static O NewData<O>(StatCard_Base inCard) where O : DataObject, new() {
        O item = new O();
        item.Init(inCard);
        return item;
    }
    
    /// <summary>
    /// Assigns an ID to records that arrive with a null or empty one, such as loaded data; an
    /// existing ID is kept.
    /// </summary>
    public void CheckForID() {
        if (myUniqueID == "" || myUniqueID == null) AssignUniqueID();
    }

    protected virtual void AssignUniqueID() {
        // The ID starts from the card name plus '#', so the string passed to the formatter differs
        // only by card name.
        myUniqueID = TextFormatter.ReturnUniqueString_Simple(myCardName + "#");
    }

    public virtual Sprite ReturnMenuIcon() {
        return null;
    }
    
	public virtual Color ReturnMenuIconColor() { return Color.white; }

    public virtual int ReturnCost() { return 0; }
    public virtual string ReturnCostString(bool amOwned) { return ""; }
    public virtual string ReturnBonusString() { return ""; }
    /// <summary>
    /// Tokens go to CanAfford_Tokens, which by default falls back to the plain check; any other
    /// currency goes straight to CanAfford(inBuyer).
    /// </summary>
    public virtual bool CanAfford(Char_Data inBuyer, Market_Main.Currency inCurrency) { return inCurrency == Market_Main.Currency.Tokens ? CanAfford_Tokens(inBuyer) : CanAfford(inBuyer); }
	public virtual bool CanAfford_Tokens(Char_Data inBuyer) { return CanAfford(inBuyer);}
    public virtual bool CanAfford(Char_Data inBuyer) { return true; }

	public virtual bool CanEquip(Char_Data inUser){ return true;}
	public virtual bool CanUnequip(){ return true; }
    
	public virtual bool IconValid(Char_Data inBuyer) { return true; }

    public virtual string ReturnMenuIconName() { return myName; }
    public virtual bool CanBuyByTier(Career_Data inCareer) { return true; }
    public virtual float ReturnSortOrder() { return 0; }

    public virtual bool AmType_Weapon() { return false; }
    public virtual bool AmType_Ranged() { return false; }
    public virtual bool AmType_Thrown() { return false; }
    public virtual bool AmType_Ammo() { return false; }
    public virtual bool AmType_Armor() { return false; }
    public virtual bool AmType_WeaponAddon() { return false; }
    public virtual bool AmType_Skill() { return false; }
    public virtual bool AmType_Character() { return false; }
    public virtual bool AmType_ColorSwatch() { return false; }
    public virtual bool AmType_Skin() { return false; }

    /// <summary>
    /// These need this record to be an Item_Data; on any other type the cast gives null and the
    /// member access throws. An item whose card is a different type gets null back.
    /// </summary>
    public StatCard_Weapon MyCard_Weapon() { return (this as Item_Data).myCard as StatCard_Weapon; }
    public StatCard_Ranged MyCard_Ranged() { return (this as Item_Data).myCard as StatCard_Ranged; }
    public StatCard_Thrown MyCard_Thrown() { return (this as Item_Data).myCard as StatCard_Thrown; }
    public StatCard_Armor MyCard_Armor() { return (this as Item_Data).myCard as StatCard_Armor; }
    public StatCard_Ammo MyCard_Ammo() { return (this as Item_Data).myCard as StatCard_Ammo; }
    public StatCard_WeaponAddon MyCard_WeaponAddon() { return (this as Item_Data).myCard as StatCard_WeaponAddon; }
    /// <summary>
    /// Requires a Skill_Data, whose myCard is returned as is.
    /// </summary>
    public StatCard_Skill MyCard_Skill() { return (this as Skill_Data).myCard; }
}
