/*
 * Character panel used on stage selection that lets the player cycle loadouts (held and thrown
 * weapons) and wardrobes (armor). InitLoadouts builds both lists: an active curse forces one
 * cursed entry each, while unlocked equipment adds a null entry plus either every card in debug
 * builds or the career's owned ones. The stage set's own loadout and wardrobe are always included.
 * Arrow buttons wrap the indices and call SelectLoadout or SelectWardrobe, which clear the preview
 * clone, record the choice's name in the character data and re-equip it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Character_StageSelect : UI_Character
{
	public Button[] LoadoutArrows = new Button[2], WardrobeArrows = new Button[2];
	public Button RemoveSquadmateButton;
	List<StatCard_Loadout> allLoadouts;
	List<StatCard_Loadout_Wardrobe> allWardrobes;
	/// <summary>
	/// Indices into the two lists; the default indices mark the stage set's own entries for the
	/// green tint.
	/// </summary>
	int selectedLoadout, selectedWardrobe, defaultLoadout, defaultWardrobe;
	public GameObject[] LockedGearIcons = new GameObject[2];

	public override void CreateCharacter(Char_Data inChar, bool inLockedFromDelete)
	{
		base.CreateCharacter(inChar, inLockedFromDelete);
		if(textCharName)
			textCharName.text = myData.myNameShort;
	}

	public void InitLoadouts(StageCharacterSet inCharacterSet, bool unlockEquipment)
	{
		allLoadouts = new List<StatCard_Loadout>();
		allWardrobes = new List<StatCard_Loadout_Wardrobe>();
		if(SpecialEvents.Cursed_Spawner.CurseIsActive())
		{
			// The curse locks equipment and leaves single-entry lists at index 0.
			unlockEquipment = false;
			allLoadouts.Add(SpecialEvents.Cursed_Spawner.currentCurse.CursedLoadout);
			allWardrobes.Add(SpecialEvents.Cursed_Spawner.currentCurse.CursedWardrobe);
			selectedLoadout = defaultLoadout = 0;
			selectedWardrobe = defaultWardrobe = 0;
		}
		else
		{
			if(unlockEquipment && Game_Manager.currentCareer != null)
			{
				// A null entry means unarmed for loadouts and default gear for wardrobes.
				allLoadouts.Add(null);
				allWardrobes.Add(null);
				if(Debug.isDebugBuild)
				{
					allLoadouts.AddRange(StatCard_Base.ReturnAllCardsByType<StatCard_Loadout>());
					allWardrobes.AddRange(StatCard_Loadout_Wardrobe.ReturnAllWardrobes());
				}
				else
				{
					allLoadouts.AddRange(StatCard_Loadout.ReturnAllCardsFromStrings(Game_Manager.currentCareer.myLoadouts));
					allWardrobes.AddRange(StatCard_Loadout_Wardrobe.ReturnAllCardsFromStrings(Game_Manager.currentCareer.myWardrobes));
				}
			}

			// The stage set's entry is added if missing so the IndexOf below always finds it.
			if(!allLoadouts.Contains(inCharacterSet.GetLoadoutOrOverride()))
				allLoadouts.Add(inCharacterSet.GetLoadoutOrOverride());
			if(!allWardrobes.Contains(inCharacterSet.GetWardrobeOrOverride()))
				allWardrobes.Add(inCharacterSet.GetWardrobeOrOverride());

			selectedLoadout = defaultLoadout = allLoadouts.IndexOf(inCharacterSet.GetLoadoutOrOverride());
			selectedWardrobe = defaultWardrobe = allWardrobes.IndexOf(inCharacterSet.GetWardrobeOrOverride());
		}
		// Arrows are hidden when there is nothing to cycle or equipment is locked.
		if(allLoadouts.Count <= 1 || !unlockEquipment)
		{
			LoadoutArrows[0].gameObject.SetActive(false);
			LoadoutArrows[1].gameObject.SetActive(false);
		}
		if(allWardrobes.Count <= 1 || !unlockEquipment)
		{
			WardrobeArrows[0].gameObject.SetActive(false);
			WardrobeArrows[1].gameObject.SetActive(false);
		}
		LockedGearIcons[0].SetActive(!unlockEquipment);
		LockedGearIcons[1].SetActive(!unlockEquipment);
		SetLoadoutAndWardrobeVisible(true);
		// Outside the curse path the index already points at the stage set's entry, so this only
		// fires when the cursed entry differs from it.
		if(allLoadouts[selectedLoadout] != inCharacterSet.GetLoadoutOrOverride()) SelectLoadout(allLoadouts[selectedLoadout]);
		if(allWardrobes[selectedWardrobe] != inCharacterSet.GetWardrobeOrOverride()) SelectWardrobe(allWardrobes[selectedWardrobe]);
	}

	public StatCard_Loadout ReturnCurrentLoadout()
	{
		return allLoadouts[selectedLoadout];
	}
	public StatCard_Loadout_Wardrobe ReturnCurrentWardrobe()
	{
		if(allWardrobes == null || allWardrobes.Count < selectedWardrobe)
			return null;
		return allWardrobes[selectedWardrobe];
	}

	public void SelectLoadout(StatCard_Loadout inLoadout)
	{
		// Clears both held sets in both hands, plus the thrown item, before equipping.
		for(int h = 0; h < 2; h++)
			for(int hand = 0; hand < 2; hand++)
				myDummyClone.DestroyHeld(h, hand);
		myDummyClone.DestroyThrown();
		if(!inLoadout)
		{
			AdditionalTitles[0].text = "[ UNARMED ] ";
			// A null loadout is stored as "NONE".
			myData.mySelectedLoadout = "NONE";
		}
		else
		{
			AdditionalTitles[0].text = "[ " + inLoadout.FullName + " ] ";
			myData.mySelectedLoadout = inLoadout.name;
			// Stockpile slots 0–3 map to (set, hand) as (0,0), (0,1), (1,0), (1,1), and slot 4 is
			// thrown; missing or null slots are skipped.
			if(inLoadout.WeaponsStockpile.Count > 0 && inLoadout.WeaponsStockpile[0])
				EquipItem(Catalog_Weapons.GenerateHeld(inLoadout.WeaponsStockpile[0]), 0, 0);
			if (inLoadout.WeaponsStockpile.Count > 1 && inLoadout.WeaponsStockpile[1])
				EquipItem(Catalog_Weapons.GenerateHeld(inLoadout.WeaponsStockpile[1]), 0, 1);
			if (inLoadout.WeaponsStockpile.Count > 2 && inLoadout.WeaponsStockpile[2])
				EquipItem(Catalog_Weapons.GenerateHeld(inLoadout.WeaponsStockpile[2]), 1, 0);
			if (inLoadout.WeaponsStockpile.Count > 3 && inLoadout.WeaponsStockpile[3])
				EquipItem(Catalog_Weapons.GenerateHeld(inLoadout.WeaponsStockpile[3]), 1, 1);
			if (inLoadout.WeaponsStockpile.Count > 4 && inLoadout.WeaponsStockpile[4])
				EquipThrown(Catalog_Weapons.GenerateWeapon_Thrown(inLoadout.WeaponsStockpile[4] as StatCard_Thrown));
		}
		UpdateEquipmentIcons();
		// Tinted green when showing the stage default and another choice exists.
		if(allLoadouts.Count > 1 && inLoadout == allLoadouts[defaultLoadout])
			AdditionalTitles[0].text = "<color=#99FF99>" + AdditionalTitles[0].text + "</color>";
	}
	public void UpdateEquipmentIcons()
	{
		ClearItemIcons();
		SetItem(myDummyClone.ReturnHeld_Item(0));
		SetItem(myDummyClone.ReturnHeld_Item(1));
		SetItem(myDummyClone.ReturnStowed_Item(0));
		SetItem(myDummyClone.ReturnStowed_Item(1));
		SetItem(myDummyClone.ReturnThrown_Item());
	}
	public void SetLoadoutAndWardrobeVisible(bool amUnlocked)
	{
		AdditionalTitles[0].gameObject.SetActive(amUnlocked);
		AdditionalTitles[1].gameObject.SetActive(amUnlocked);
	}
	static public void SelectWardrobe_PreGenerate(Char_Data inData, StatCard_Loadout_Wardrobe inWardrobe)
	{
		if (!inWardrobe)
		{
			inData.mySelectedWardrobe = "NONE";
		}
		else
		{
			inData.mySelectedWardrobe = inWardrobe.name;
			inData.ReplaceArmor(inWardrobe.ReturnWardrobeArmorList(inData.myCard));
		}
	}
	public void SelectWardrobe_Name(StatCard_Loadout_Wardrobe inWardrobe)
	{
		if(!inWardrobe)
		{
			AdditionalTitles[1].text = "[ DEFAULT GEAR ] ";
		}
		else
		{
			AdditionalTitles[1].text = "[ " + inWardrobe.FullName + " ] ";
		}
		if(allWardrobes.Count > 1 && inWardrobe == allWardrobes[defaultWardrobe])
			AdditionalTitles[1].text = "<color=#99FF99>" + AdditionalTitles[1].text + "</color>";
	}
	public void SelectWardrobe(StatCard_Loadout_Wardrobe inWardrobe)
	{
		// Clears the model and data armor and restores the card defaults before applying the
		// wardrobe, then spawns it on the clone.
		myDummyClone.DespawnAllArmor();
		myData.DestroyAllWornArmor();
		StatCard_Character.ResetCharacterDefaultArmor(myData);
		SelectWardrobe_PreGenerate(myData, inWardrobe);
		SelectWardrobe_Name(inWardrobe);
		EquipAllArmor();
		ResetCorpus(inWardrobe);
	}

	public void EquipAllArmor()
	{
		// Spawned armor is moved to UI layers and given the preview lights.
		Char_DataAssigner.GiveAllArmor(myDummyClone);
		foreach(var item in myDummyClone.myArmorSlots.Values)
		{
			SetLayersToUI(item.gameObject);
			SetLights(item.gameObject);
		}
	}

	public void Button_NextLoadout(int inDir)
	{
		// Wraps both ways; for example, with 4 entries index 3 plus 1 gives 0, and index 0 minus 1
		// gives 3.
		selectedLoadout += inDir;
		if(selectedLoadout < 0)
		{
			selectedLoadout = allLoadouts.Count - 1;
		}
		else if(selectedLoadout >= allLoadouts.Count)
		{
			selectedLoadout = 0;
		}
		SelectLoadout(allLoadouts[selectedLoadout]);
	}

	public void Button_NextWardrobe(int inDir)
	{
		// Same wraparound as loadouts, applied to the wardrobe list.
		selectedWardrobe += inDir;
		if(selectedWardrobe < 0)
		{
			selectedWardrobe = allWardrobes.Count - 1;
		}
		else if(selectedWardrobe >= allWardrobes.Count)
		{
			selectedWardrobe = 0;
		}
		SelectWardrobe(allWardrobes[selectedWardrobe]);
	}
}
