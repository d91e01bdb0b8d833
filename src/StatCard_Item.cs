/*
 * Base card for items. It adds store, tier, weight, icon and buff data on top of StatCard_Entity.
 * GenerateMe returns null here, and GenerateForStore just calls it, so subclasses supply the
 * actual item data. A static lookup finds a card by name, trying weapons first and collectibles
 * second.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StatCard_Item : StatCard_Entity
{
	[Space(10), Header("\tITEM VALUES")]
	public GameObject DestroyedRef;
	[Range(0, 100)]
	public float Weight = 0;
	public int Tier = 0;
	public Store ForSale = Store.NONE;
	public int CustomPrice = 0;

	public Sprite MenuIcon;
	public bool ItemEnabled = true;
	public float Size = 1;
	public ItemGenre Genre = ItemGenre.Professional;

	[Space(10), Header("\tBUFFS & STATUS CONDITIONS"), SerializeField]
	public List<BonusStats> myBuffs = new List<BonusStats>();

	public bool TierValidForStore ()
	{
		return TierValidForStore(Tier);
	}
	static public bool TierValidForStore(int inTier)
	{
		// Inclusive range, so 0 and 100 both pass.
		return inTier >= 0 && inTier <= 100;
	}
	public virtual Item_Data GenerateMe ()
	{
		return null;
	}
	public virtual Item_Data GenerateForStore (int inTier = 0)
	{
		return GenerateMe();
	}
	public virtual bool CanTakeAttachments ()
	{
		return false;
	}
	
    static public StatCard_Item ReturnItemByName_Weapon_Collect( string inName )
    {
        // StatCard_Weapon is matched first, so a weapon wins when a collectible shares its name.
        // The result is null if neither is found.
        StatCard_Item item = ReturnCardByName<StatCard_Weapon>(inName);
        if ( item == null)
        item = ReturnCardByName<StatCard_Collectible>(inName);
        
        return item;
    }

	public enum Store
	{
		/// <summary>
		/// NONE is pinned to 100, and the other stores take 0 through 5.
		/// </summary>
		Quartermaster, Blackmarket, Hairstyles, Arcane, ArenaWave, Fence, NONE = 100
	}
}
