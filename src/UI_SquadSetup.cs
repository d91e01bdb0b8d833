/*
 * Builds the row of squad character cards on a stage menu and keeps it in step with the career's
 * favorite list. Each card is a clone of a hidden prefab held in allCharacterUI, whose order is
 * the squad order that ReturnFinalDudeList hands back. One CreateNewSquad overload builds cards
 * from stage character sets with loadout choices and no add button; the other builds them from
 * career characters under a squadmate cap. Adding or removing a squadmate updates chars_Favorites,
 * re-evaluates the add button and re-runs the grid layout. While a squadmate is being picked, the
 * linked menu is hidden behind a character select screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SquadSetup : MonoBehaviour
{
	public UI_Character_StageSelect myDummyPrefab;

	public GridLayoutGroup CharactereHolder;

	public Button AddSquadmateButton;

	private List<UI_Character_StageSelect> allCharacterUI = new List<UI_Character_StageSelect>();

	/// <summary>
	/// Stays -1 until the career overload of CreateNewSquad sets it, and with -1 the add-button
	/// test fails for any card count.
	/// </summary>
	private int localMaxSquadmateCap = -1;

	public UI_StageMenu myLinkedMenu;

	private void Awake()
	{
		myDummyPrefab.gameObject.SetActive(value: false);
	}

	public void WipeCharacters()
	{
		// Destroys the front card each pass until the list is empty, so an empty list does
		// nothing.
		while (allCharacterUI.Count > 0)
		{
			UnityEngine.Object.Destroy(allCharacterUI[0].gameObject);
			allCharacterUI.RemoveAt(0);
		}
	}

	public void CreateNewSquad(List<StageCharacterSet> inCharacterSets, Career_Data inCareer, bool unlockSwapEquipment)
	{
		WipeCharacters();
		foreach (StageCharacterSet inCharacterSet in inCharacterSets)
		{
			Char_Data character = Char_Data.CreateCharacter(inCharacterSet.MyCharacter);
			UI_Character_StageSelect.SelectWardrobe_PreGenerate(character, inCharacterSet.GetWardrobeOrOverride());
			CreateCharacter_Loadout(character, inCharacterSet, unlockSwapEquipment, playerSelectable: true);
		}
		SetAddSquadmateButtonActive(amActive: false);
		ResetCharacterPositions();
	}

	public void CreateNewSquad(List<Char_Data> inSquad, Career_Data inCareer, bool unlockSwapEquipment, int maxDudes)
	{
		// The cap is the smaller of the career limit and maxDudes, e.g. a career limit of 5 with
		// maxDudes 3 gives 3.
		localMaxSquadmateCap = Mathf.Min(inCareer.ReturnMaxSquadmates(), maxDudes);
		WipeCharacters();
		foreach (Char_Data item in inSquad)
		{
			// Reference comparison: only cards whose character is the same object as inSquad[0]
			// are player-selectable and so get no remove button.
			CreateCharacter_Default(item, (object)item == (object)inSquad[0]);
		}
		SetAddSquadmateButtonActive(inCareer);
		ResetCharacterPositions();
	}

	private void AddDudeToSquad(Char_Data inDude, Career_Data inCareer, bool playerSelectable)
	{
		CreateCharacter_Default(inDude, playerSelectable);
		inCareer.chars_Favorites.Add(inDude);
		SetAddSquadmateButtonActive(inCareer);
		ResetCharacterPositions();
	}

	private bool RemoveDudeFromSquad(Char_Data inDude, Career_Data inCareer, bool overrideLockedCharacter)
	{
		UI_Character_StageSelect dude = allCharacterUI.Find((UI_Character_StageSelect o) => (object)o.myData == (object)inDude);
		// An unknown character, or a locked one without the override, leaves the squad and
		// favorites untouched and returns false.
		if (!dude || (!overrideLockedCharacter && dude.lockedFromDelete))
		{
			return false;
		}
		allCharacterUI.Remove(dude);
		UnityEngine.Object.Destroy(dude.gameObject);
		inCareer.chars_Favorites.Remove(inDude);
		SetAddSquadmateButtonActive(inCareer);
		ResetCharacterPositions();
		return true;
	}

	private UI_Character_StageSelect GenerateDummy(Char_Data inDude, bool playerSelectable)
	{
		UI_Character_StageSelect dummy = UnityEngine.Object.Instantiate(myDummyPrefab);
		UI_Ref_Storage.MatchNewToOriginal(dummy.transform, myDummyPrefab.transform);
		dummy.CreateCharacter(inDude, playerSelectable);
		allCharacterUI.Add(dummy);
		return dummy;
	}

	public void CreateCharacter_Loadout(Char_Data inDude, StageCharacterSet scs, bool unlockSwapEquipment, bool playerSelectable)
	{
		UI_Character_StageSelect characterUI = GenerateDummy(inDude, playerSelectable);
		characterUI.InitLoadouts(scs, unlockSwapEquipment);
		characterUI.SelectLoadout(characterUI.ReturnCurrentLoadout());
		characterUI.SelectWardrobe_Name(characterUI.ReturnCurrentWardrobe());
		characterUI.ResetCorpus(characterUI.ReturnCurrentWardrobe());
		// Only cards that are not player-selectable show a remove button.
		characterUI.RemoveSquadmateButton.gameObject.SetActive(!playerSelectable);
	}

	public void CreateCharacter_Default(Char_Data inDude, bool playerSelectable)
	{
		UI_Character_StageSelect characterUI = GenerateDummy(inDude, playerSelectable);
		characterUI.SetLoadoutAndWardrobeVisible(amUnlocked: false);
		characterUI.UpdateEquipmentIcons();
		characterUI.ResetCorpus(characterUI.ReturnCurrentWardrobe());
		characterUI.RemoveSquadmateButton.gameObject.SetActive(!playerSelectable);
	}

	public void ResetCharacterPositions()
	{
		int slotCount = allCharacterUI.Count;
		// A visible add button takes a grid slot, so it counts toward the layout.
		if (AddSquadmateButton.gameObject.activeSelf)
		{
			slotCount++;
		}
		// Under 4 slots gives one constraint; otherwise slotCount / 5 is integer division before
		// the ceiling, so 4 to 14 slots give 2 and 15 to 19 give 3.
		int constraintCount = ((slotCount < 4) ? 1 : Mathf.Max(2, Mathf.CeilToInt(slotCount / 5)));
		// Each slot beyond two shrinks the scale by 0.04, capped at 1: 2 slots give 1, while 5
		// slots give 0.88 and cells of 246.4 by 344.
		float scale = Mathf.Min(1f, 1f - (float)(slotCount - 2) * 0.04f);
		CharactereHolder.constraintCount = constraintCount;
		CharactereHolder.cellSize = new Vector2(280f * scale, 80f + 300f * scale);
		foreach (UI_Character_StageSelect characterUI in allCharacterUI)
		{
			characterUI.transform.localScale = Vector3.one / 2f * scale;
		}
		AddSquadmateButton.transform.localScale = Vector3.one / 2f * scale;
		// Moving the add button to the last sibling keeps it after the cards in the layout order.
		AddSquadmateButton.transform.SetAsLastSibling();
	}

	public void ApplyLoadoutsToRealCharacters(Career_Data inCareer)
	{
		foreach (UI_Character_StageSelect characterUI in allCharacterUI)
		{
			// Looks up the career's character for each card's card data and copies the chosen
			// loadout and wardrobe onto it; a null result is skipped.
			Char_Data character = inCareer.CreateOrReturnSquadmateByCard(characterUI.myData.myCard, resetStats: false);
			if (character != null)
			{
				character.mySelectedLoadout = characterUI.myData.mySelectedLoadout;
				character.mySelectedWardrobe = characterUI.myData.mySelectedWardrobe;
			}
		}
	}

	private void SetAddSquadmateButtonActive(Career_Data inCareer)
	{
		// Count minus one is compared to the cap, so with a cap of 3 the button shows for up to 3
		// cards and hides at 4, and only while some hired character is not already a favorite.
		SetAddSquadmateButtonActive(allCharacterUI.Count - 1 < localMaxSquadmateCap && inCareer.chars_Hired.FindAll((Char_Data o) => !inCareer.chars_Favorites.Contains(o)).Count > 0);
	}

	private void SetAddSquadmateButtonActive(bool amActive)
	{
		AddSquadmateButton.gameObject.SetActive(amActive);
	}

	public List<Char_Data> ReturnFinalDudeList()
	{
		List<Char_Data> dudes = new List<Char_Data>();
		for (int i = 0; i < allCharacterUI.Count; i++)
		{
			dudes.Add(allCharacterUI[i].myData);
		}
		return dudes;
	}

	public void Button_AddSquadmate(UI_StageMenu linkedMenu)
	{
		if (!linkedMenu)
		{
			Debug.LogWarning("Button not linked to a menu!");
			return;
		}
		// Candidates are hired characters not already favorites; with none, nothing opens.
		List<Char_Data> availableDudes = linkedMenu.selectedCareer.chars_Hired.FindAll((Char_Data o) => !linkedMenu.selectedCareer.chars_Favorites.Contains(o));
		if (availableDudes.Count != 0)
		{
			UI_CharSelect.CreateCharSelect(availableDudes, 0, "SELECT", null, CharSelectDelegate_SelectDude, CharSelectDelegate_Close, CharSelectDelegate_SetDetails, null, showStats: true, showBrokenCharacters: false);
			// The linked menu stays hidden until CharSelectDelegate_Close shows it again.
			myLinkedMenu.gameObject.SetActive(value: false);
		}
	}

	private void CharSelectDelegate_SelectDude(Char_Data inDude)
	{
		// Added squadmates are not player-selectable, so their cards get a remove button.
		AddDudeToSquad(inDude, myLinkedMenu.selectedCareer, playerSelectable: false);
		UI_CharSelect.CloseCharSelect();
	}

	private void CharSelectDelegate_Close()
	{
		myLinkedMenu.gameObject.SetActive(value: true);
	}

	private void CharSelectDelegate_SetDetails(Char_Data inDude, UI_CharSelect inSelectScreen)
	{
	}

	public void Button_RemoveSquadmate(UI_Character_StageSelect inChar)
	{
		// Locked cards are not removed, and the false result is ignored.
		RemoveDudeFromSquad(inChar.myData, myLinkedMenu.selectedCareer, overrideLockedCharacter: false);
	}
}
