/*
 * Builds and refreshes character data from a character stat card. GenerateCharacter creates the
 * data object, copies the card's values through ResetCharacterValuesToStatCard, then resets the
 * default armor. The reset recalculates armor first, fills in name, stats, trait sets, tints and
 * natural weapons, and finishes with UpdateStatsFromAttributes so derived stats see the new
 * attributes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Catalog_Characters {
	
	public enum Types
	{
		Character, Turret
	}
	
	public static Char_Data GenerateCharacter(StatCard_Character inCard) {
		Char_Data outDude = DataObject.NewData<StatCard_Character, Char_Data>(ref inCard);
		Catalog_Characters.ResetCharacterValuesToStatCard(outDude, inCard);
		StatCard_Character.ResetCharacterDefaultArmor(outDude);
		return outDude;
	}
	
	public static void ResetCharacterValuesToStatCard(Char_Data inDude, StatCard_Character inCard)
	{

		inDude.CleanAndRecalculateArmor();
		inDude.myName = inCard.FullName;
		inDude.myNameShort = inCard.ShortName;
		inDude.myLevel = inCard.Level;
		inDude.myScale = inCard.Scale;
		inDude.myTitle = inCard.Title;
		inDude.myAttributes = SetBaseAttributes(inCard.Attributes);
		inDude.myTacbarMult = inCard.TacBar;
		// Speed.x is stored as an offset from 1, e.g. 1.25 becomes a bonus of 0.25; y and z are
		// acceleration and deceleration.
		inDude.mySpeedBonus = inCard.Speed.x - 1;
		inDude.mySpeedAccel = inCard.Speed.y;
		inDude.mySpeedDeAccel = inCard.Speed.z;
		inDude.myHealth = inCard.Health;
		inDude.myToughness = inCard.Toughness;
		inDude.countWornArmor = inCard.CountWornArmor;
		inDude.countAmmoLikePlayer = inCard.CountAmmoLikePlayer;
		inDude.mySkills = inCard.ReturnAllSkills();
		// Each card list is copied into a new set, so duplicate entries collapse to one.
		inDude.myBehaviors = new HashSet<BehaviorList>(inCard.Behaviors);
		inDude.myTraits = new HashSet<TraitList>(inCard.Traits);
		inDude.myVocations = new HashSet<VocationList>(inCard.Vocations);
		inDude.mySpecialTraits = new HashSet<SkillsList>();
		
		inDude.myBlood = inCard.Blood;
		inDude.SetBloodFromStorage();
		
		// A card tint list replaces the character's tint only when it has entries.
		if (inCard.VariableTint.Count > 0)
		{
			inDude.myTint = StatCard_Armor.ReturnRandomColor(inCard.VariableTint);
		}
		if (inCard.VariableTint2.Count > 0)
		{
			inDude.myTint2 = StatCard_Armor.ReturnRandomColor(inCard.VariableTint2);
		}
		
		inDude.myUnarmed = Catalog_Weapons.GenerateWeapon(inCard.Fist);
		inDude.myKick = Catalog_Weapons.GenerateWeapon(inCard.Kick);
		inDude.myHeadbutt = Catalog_Weapons.GenerateWeapon(inCard.Headbutt);
		for (int i = 0; i < inCard.SpecialSkills_Modded.Length; i++)
		{
			// Empty entries in SpecialSkills_Modded are skipped.
			if (inCard.SpecialSkills_Modded[i])
			{
				inDude.mySpecialTraits.Add(inCard.SpecialSkills_Modded[i].Skill);
			}
		}
		
		// This runs after attributes and skills are assigned, so derived stats are computed from
		// the card's values.
		inDude.UpdateStatsFromAttributes(true);
		inDude.ReplaceCorpusTrack(inCard);
	}

	public static StatCard_Character ReturnCardForType(string inType)
	{
		return StatCard_Base.ReturnCardByName<StatCard_Character>(inType);
	}
	
	/// <summary>
	/// Pairs values by index with Stats_Manager.MainAttributes, so inAttributes[0] goes to the
	/// first main attribute. A shorter array throws an index error; extra values are ignored.
	/// </summary>
	public static Dictionary<AttributeList, int> SetBaseAttributes(int[] inAttributes)
	{
		Dictionary<AttributeList, int> attributeDic = new Dictionary<AttributeList, int>();
		for (int i = 0; i < Stats_Manager.MainAttributes.Length; i++)
		{
			attributeDic.Add(Stats_Manager.MainAttributes[i], inAttributes[i]);
		}
		return attributeDic;
	}
}
