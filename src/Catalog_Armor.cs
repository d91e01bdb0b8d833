/*
 * Builds armor item data from armor stat cards and shows or hides body parts under worn armor.
 * GenerateArmor creates the data object, and ApplyStatsToArmor copies the card's stats. It
 * optionally rolls tint colors and caps the alternate material and mesh indices to the card's
 * sets. CloneArmor regenerates an item from the original's card without rolling colors, then
 * copies price and appearance and merges in missing traits. SetAllBodyPartsActiveByArmor walks the
 * equipped armor and toggles the matching body parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Catalog_Armor : Object
{
	/// <summary>
	/// Values are explicit and not contiguous: after 11 they jump to 25, 50 and 100.
	/// </summary>
	public enum ArmorSlots
	{
		Hat = 0,
		Face = 1,
		Mouth = 2,
		Armor = 3,
		Outfit = 4,
		Back = 5,
		Belt = 6,
		Gloves = 7,
		Boots = 8,
		FullHead = 9,
		Ear = 10,
		Shoulders = 11,
		Hair = 25,
		Augment = 50,
		NONE = 100
	}

	public static Item_Data_Armor CloneArmor(Item_Data_Armor inOriginal)
	{
		// Colors are not rolled here because the original's tints are copied over right after.
		Item_Data_Armor newItem = GenerateArmor(inOriginal.myCard as StatCard_Armor, false);
		newItem.myPrice = inOriginal.myPrice;
		newItem.myTint = inOriginal.myTint;
		newItem.myTint2 = inOriginal.myTint2;
		newItem.myGlass = inOriginal.myGlass;
		newItem.altMatIndex = inOriginal.altMatIndex;
		newItem.altMeshIndex = inOriginal.altMeshIndex;
		newItem.swatch_Tint = inOriginal.swatch_Tint;
		newItem.swatch_Glass = inOriginal.swatch_Glass;
		newItem.haveBeenTinted = inOriginal.haveBeenTinted;
		// Only traits the new item does not already hold are appended, so generation and copying
		// never add the same trait twice.
		newItem.myTraits.AddRange(inOriginal.myTraits.FindAll(o => !newItem.myTraits.Contains(o)));
		newItem.myBasicTraits.AddRange(inOriginal.myBasicTraits.FindAll(o => !newItem.myBasicTraits.Contains(o)));
		return newItem;
	}

	public static Item_Data_Armor GenerateArmor(StatCard_Armor inCard)
	{
		return GenerateArmor(inCard, true);
	}
	
	public static Item_Data_Armor GenerateArmor(StatCard_Armor inCard, bool generateColors)
	{
		if (inCard == null)
		{
			return null;
		}
		Item_Data_Armor newItem = DataObject.NewData<StatCard_Armor, Item_Data_Armor>(ref inCard);
		ApplyStatsToArmor(newItem, inCard, false, generateColors);
		return newItem;
	}
	
	public static void ApplyStatsToArmor(Item_Data_Armor inArmor, StatCard_Armor inCard, bool amNew, bool generateColors)
	{
		inArmor.myArmorSlot = inCard.Slot;
		// Only the x component of ArmorRating is used as protection.
		inArmor.myProtection = inCard.ArmorRating.x;
		inArmor.myEncumbrance = inCard.Encumbrance;
		inArmor.myWeight = inCard.Weight;
		inArmor.mySize = inCard.Size; 

		// Each tint is rolled only when the card has candidates; otherwise the item keeps its
		// existing value.
		if (generateColors)
		{
			if (inCard.Tint_Primary.Count > 0)
			{
				inArmor.myTint = inCard.SelectTintColor();
			}

			if (inCard.Tint_Secondary.Count > 0)
			{
				inArmor.myTint2 = inCard.SelectSecondaryColor();
			}
			if (inCard.Tint_Glass.Count > 0)
			{
				inArmor.myGlass = inCard.SelectGlassColor();
			}
		}

		// Caps only the upper bound, e.g. 3 material sets with altMatIndex 5 gives 2; a card with
		// no sets gives -1.
		if (inArmor.altMatIndex > inCard.MaterialSets.Count - 1)
		{
			inArmor.altMatIndex = inCard.MaterialSets.Count - 1;
		}

		if (inArmor.altMeshIndex > inCard.MeshSets.Count - 1)
		{
			inArmor.altMeshIndex = inCard.MeshSets.Count - 1;
		}
		// A new set copies the card's traits, so duplicates collapse and later edits to the item's
		// set leave the card's list alone.
		inArmor.myArmorTraits = new HashSet<ArmorTraits>(inCard.Traits);
		inArmor.myCardName = inCard.name;
		inArmor.myCard = inCard;
	}

	/// <summary>
	/// A tint counts as set when it has at least four components with a positive sum, e.g.
	/// {0,0,0,0} is false and {0.2,0,0,0} is true.
	/// </summary>
	public static bool ReturnTintIsAlreadySet(float[] inTint)
	{
		return inTint != null && inTint.Length >= 4 && inTint[0] + inTint[1] + inTint[2] + inTint[3] > 0;
	}

	public static void CheckAndApplyOffsetAnimationEffects(Item_Armor inArmor)
	{
	}
	
	public static void SetAllBodyPartsActiveByArmor(Combatant_Base inDude, bool armorEquipped)
	{
		foreach(Item_Armor armor in inDude.myArmorSlots.Values)
		{
			// Only cards flagged DisablePartOnEquip affect body parts.
			if (armor.myData.MyCard_Armor().DisablePartOnEquip)
			{
				SetBodyPartActiveByArmor(armor.mySlot, armorEquipped, inDude.myBodyPartsBySlot);
			}
		}
	}
	
	public static void SetBodyPartActiveByArmor(Catalog_Armor.ArmorSlots inSlot, bool armorEquipped, Dictionary<ModelParts, Part_BodyPart> myBodyParts)
	{
		// When armorEquipped is true the covered part is hidden; Gloves and Boots toggle both
		// sides, and other slots change nothing. A missing part key throws from the dictionary
		// indexer.
		switch (inSlot)
		{
			case ArmorSlots.Outfit :
				myBodyParts[ModelParts.Body].gameObject.SetActive(!armorEquipped);
				break;
			case ArmorSlots.FullHead :
				myBodyParts[ModelParts.Head].gameObject.SetActive(!armorEquipped);
				break;
			case ArmorSlots.Gloves :
				myBodyParts[ModelParts.Hand_L].gameObject.SetActive(!armorEquipped);
				myBodyParts[ModelParts.Hand_R].gameObject.SetActive(!armorEquipped);
				break;
			case ArmorSlots.Boots :
				myBodyParts[ModelParts.Foot_L].gameObject.SetActive(!armorEquipped);
				myBodyParts[ModelParts.Foot_R].gameObject.SetActive(!armorEquipped);
				break;
			default:
				break;
		}
	}
}
