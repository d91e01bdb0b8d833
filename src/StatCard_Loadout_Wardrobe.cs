/*
 * Card describing an outfit that changes a character's armor: pieces to add, uniform wearables,
 * slots to empty, and corpus settings. ReturnWardrobeArmorList builds the final slot-to-armor map
 * from the character type's defaults, and SpawnMyGear generates the raw items.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatCard_Loadout_Wardrobe : StatCard_Base
{
	[Header("\t\tGEAR")]
	public StatCard_Armor[] OutfitPieces = new StatCard_Armor[0];
	public UniformWearable[] UniformPieces = new UniformWearable[0];
	public Catalog_Armor.ArmorSlots[] EmptySlots = new Catalog_Armor.ArmorSlots[0];
	[Header("\t\tCORPUS")]
	public StatCard_Corpus[] BonusCorpus = new StatCard_Corpus[0];
	public bool WipeDefaultCorpus = false;

	static public StatCard_Loadout_Wardrobe ReturnWardrobeByName (string inName)
	{
		return ReturnCardByName<StatCard_Loadout_Wardrobe>(inName);
	}
	static public StatCard_Loadout_Wardrobe[] ReturnAllWardrobes ()
	{
		return ReturnAllCardsByType<StatCard_Loadout_Wardrobe>();
	}

	/// <summary>
	/// Order matters: defaults first, then the listed slots are emptied, then outfit pieces and
	/// then uniform pieces go through AddOrReplaceArmor. A slot that is both emptied and listed in
	/// an outfit ends up filled.
	/// </summary>
	public Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> ReturnWardrobeArmorList(StatCard_Character inType)
	{
		Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> newDict = new Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor>();

		
		var def = inType.ReturnDefaultArmor();
		foreach (var unit in def)
		{
			StatCard_Character.AddOrReplaceArmor(newDict, unit);
		}

		for (int i = 0; i < EmptySlots.Length; i++)
		{
			if (newDict.ContainsKey(EmptySlots[i]))
				newDict.Remove(EmptySlots[i]);
		}

		for (int i = 0; i < OutfitPieces.Length; i++)
		{
			// The as cast yields null if a piece's data is not armor.
			StatCard_Character.AddOrReplaceArmor(newDict, OutfitPieces[i].GenerateMe() as Item_Data_Armor);
		}
		for (int i = 0; i < UniformPieces.Length; i++)
		{
			StatCard_Character.AddOrReplaceArmor(newDict, UniformPieces[i].GenerateUniform());
		}

		return newDict;
	}



    static public List<StatCard_Loadout_Wardrobe> ReturnAllCardsFromStrings(List<string> inWardrobes)
    {
        List<StatCard_Loadout_Wardrobe> loadouts = new List<StatCard_Loadout_Wardrobe>();

        for (int i = 0; i < inWardrobes.Count; i++)
        {
            // Names that match no wardrobe still add an entry.
            loadouts.Add(ReturnWardrobeByName(inWardrobes[i]));
        }

        return loadouts;
    }

    public List<T> SpawnMyGear<T>() where T : Item_Data
    {
        List<T> newList = new List<T>();
        foreach (var gun in OutfitPieces)
        {
            // Outfit items come first and uniform items after. The as cast yields null for any
            // item that is not a T.
            newList.Add(gun.GenerateMe() as T);
        }
        foreach (var gun in UniformPieces)
        {
            newList.Add(gun.GenerateUniform() as T);
        }
        return newList;
    }
}
