/*
 * Shows one character at a time in a profile screen that pauses the game, with three sub-windows
 * (stats, inventory, skills) and a character view. OpenProfile checks that no profile or other
 * menu is open, clones a prefab from Resources and calls Init on its UI_Profile. Init stores the
 * character, roster, context and alternate inventory in shared fields, then calls ShowWindow.
 * ShowWindow fully initialises a sub-window only until it appears in initListUI, which sub-windows
 * join through InitUIElement; after that it calls their refresh methods. Update maps keys to
 * window toggles, and NextCharacter cycles the roster by re-running Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_Profile : MonoBehaviour
{
	[Header("References")]
	[HideInInspector] public ProfileWindows myWindow;
	[HideInInspector] public ProfileContext myContext;

	public Char_Data currentChar;
	public Inventory_Main altInventory;
	public List<Char_Data> currentRoster;

	[Header("Window References")]
	public UI_Stats linkUI_Stats;
	public UI_Inventory linkUI_Inventory;
	public UI_Character linkUI_Character;
	public UI_Skills linkUI_Skills;

	[Header("Top - Basic")]
	public RectTransform menuBarTop;
	public Text valueCash, textCharName;
	public Button buttonPrevChar, buttonNextChar;

	public static UI_Profile currentProfile;

	public enum ProfileWindows
	{
		Stats,
		Inventory,
		Skills
	};

	public enum ProfileContext
	{
		Store,
		Storage,
		Base,
		Combat,
		Loot
	}

	public static void OpenProfile(Char_Data inChar, ProfileWindows inDefaultWindow, ProfileContext inProfileContext, Inventory_Main inAltInventory)
	{
		// Only one profile may exist; currentProfile is set in Init, so a second call while one is
		// open does nothing.
		if (currentProfile)
			return;
		if (!Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.UseInventoryMenu))
			return;
		if (UI_MenuButtons.currentMenu || UI_Menu.currentMenu)
			return;
		// The squad roster is copied into a new list, or a one-item list is built when the
		// character has no squad, so browsing never edits the squad's own list.
		GameObject newProfile = Instantiate(Resources.Load("Cameras/Camera_Profile")) as GameObject;
		newProfile.GetComponentInChildren<UI_Profile>().Init(inChar, inChar.mySquad != null ? new List<Char_Data>(inChar.mySquad.myRoster) : new List<Char_Data> { inChar }, inDefaultWindow, inProfileContext, inAltInventory);
	}

	public void CloseProfile()
	{
	}

	public static bool ReturnProfileOpen()
	{
		// Uses UnityEngine.Object's implicit bool conversion, so this is true only while the
		// stored profile is a live object.
		return currentProfile;
	}

	/// <summary>
	/// Holds the sub-windows that have registered; ShowWindow checks it to choose between a first
	/// Init and a refresh.
	/// </summary>
	HashSet<MonoBehaviour> initListUI = new HashSet<MonoBehaviour>();

	public void Init(Char_Data inChar, List<Char_Data> inRoster, ProfileWindows inDefaultWindow, ProfileContext inProfileContext, Inventory_Main inAltInventory)
	{
		// NextCharacter also calls Init on every switch, so all of these steps, PauseGame
		// included, run again each time.
		currentProfile = this;
		Game_Manager.PauseGame(this);
		myContext = inProfileContext;
		currentChar = inChar;
		currentRoster = inRoster;
		altInventory = inAltInventory;
		ShowWindow(inDefaultWindow);
		UpdateCash();
		// Stats and Skills tabs can be clicked only in the Combat and Base contexts; the Inventory
		// tab can always be clicked.
		linkUI_Stats.myProfileButton.interactable = inProfileContext == ProfileContext.Combat || inProfileContext == ProfileContext.Base;
		linkUI_Inventory.myProfileButton.interactable = true;
		linkUI_Skills.myProfileButton.interactable = inProfileContext == ProfileContext.Combat || inProfileContext == ProfileContext.Base;
		textCharName.text = inChar.myName;
		// Characters outside the career's core list get (grey + white) / 2, which is 0.75 on each
		// colour channel with alpha 1, a light grey.
		textCharName.color = Game_Manager.currentCareer.chars_Core.Contains(inChar) ? Color.white : (Color.grey + Color.white) / 2;
		SetArrows(inChar);
	}

	public void InitUIElement(MonoBehaviour inUI)
	{
		initListUI.Add(inUI);
	}

	public void SetArrows(Char_Data inChar)
	{
		// Both arrows share one state: they are enabled only when the character's squad has two or
		// more members.
		buttonNextChar.interactable = buttonPrevChar.interactable = inChar.mySquad != null && inChar.mySquad.myRoster.Count > 1;
	}

	void Update()
	{
		if (UI_Keystrokes.ReserveButton_MenuCancel())
			OnClickExit();
		if (Input.GetKeyDown(KeyCode.F3) || Input.GetKeyDown(KeyCode.I))
		{
			if (myWindow == ProfileWindows.Inventory)
				OnClickExit();
			else
				OnClickInventory();
		}
		if (Input.GetKeyDown(KeyCode.F4) || Input.GetKeyDown(KeyCode.O))
		{
			if (myWindow == ProfileWindows.Skills)
				OnClickExit();
			else
				OnClickSkills();
		}
		if (Input.GetKeyDown(KeyCode.F5) || Input.GetKeyDown(KeyCode.P))
		{
			if (myWindow == ProfileWindows.Stats)
				OnClickExit();
			else
				OnClickStats();
		}
		if (Input.GetButtonDown("Use"))
			CloseProfile();
	}

	public void ShowWindow(ProfileWindows inWindow)
	{
		// Set first so that Update's toggles and NextCharacter see the new window.
		myWindow = inWindow;
		if (inWindow == ProfileWindows.Skills)
			linkUI_Skills.OpenMe();
		else
			linkUI_Skills.CloseMe();
		if (inWindow == ProfileWindows.Stats)
			linkUI_Stats.OpenMe();
		else
			linkUI_Stats.CloseMe();
		if (inWindow == ProfileWindows.Inventory)
			linkUI_Inventory.OpenMe();
		else
			linkUI_Inventory.CloseMe();
		// The character view is shown alongside Stats and Inventory and hidden for Skills.
		if (inWindow != ProfileWindows.Skills)
			linkUI_Character.OpenMe();
		else
			linkUI_Character.CloseMe();
		// The character view is built only on the first ShowWindow; NextCharacter rebuilds it
		// later.
		if (!initListUI.Contains(linkUI_Character))
		{
			linkUI_Character.LinkToUIProfile(this);
			linkUI_Character.CreateCharacter(currentChar, true);
		}
		if (inWindow == ProfileWindows.Stats)
		{
			if (!initListUI.Contains(linkUI_Stats))
				linkUI_Stats.Init(currentChar, this);
			else
				linkUI_Stats.UpdateMe_CharacterRefresh(currentChar);
		}
		else if (inWindow == ProfileWindows.Inventory)
		{
			if (!initListUI.Contains(linkUI_Inventory))
				linkUI_Inventory.Init(new Inventory_Main[2] { null, altInventory }, this, myContext);
			else
				linkUI_Inventory.UpdateMe_CharacterRefresh(new Inventory_Main[2] { null, altInventory }, myContext);
		}
		else if (inWindow == ProfileWindows.Skills)
		{
			if (!initListUI.Contains(linkUI_Skills))
				linkUI_Skills.Init(currentChar, this);
			else
				linkUI_Skills.UpdateMe_CharacterRefresh(currentChar);
		}
	}

	public void UpdateCash()
	{
		// Reads currentChar, so it must run after currentChar changes, as it does in Init.
		valueCash.text = TextFormatter.ConvertToDollars(currentChar.myCash, true);
	}

	private void Start()
	{
		CheckTestingCharacter();
	}

	public void CheckTestingCharacter()
	{
	}
	public void OnClickExit()
	{
		CloseProfile();
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close);
	}

	public void OnClickStats()
	{
		ShowWindow(ProfileWindows.Stats);
		// Clearing the selection keeps the clicked tab button from holding keyboard focus.
		EventSystem.current.SetSelectedGameObject(null);
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
	}

	public void OnClickInventory()
	{
		ShowWindow(ProfileWindows.Inventory);
		EventSystem.current.SetSelectedGameObject(null);
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
	}

	public void OnClickSkills()
	{
		ShowWindow(ProfileWindows.Skills);
		EventSystem.current.SetSelectedGameObject(null);
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
	}

	public void OnClickDeselect()
	{
		// Acts only when an inventory icon is currently selected.
		if (linkUI_Inventory.selectedIcon)
			linkUI_Inventory.selectedIcon.DeselectMe();
	}

	public void NextCharacter(int inDir)
	{
		// Wraps at both ends. With 3 characters, index 0 with inDir -1 gives -1, which becomes 2,
		// and index 2 with +1 gives 3, which becomes 0. A character missing from the roster gives
		// IndexOf -1, so +1 lands on index 0.
		int currentIndex = currentRoster.IndexOf(currentChar);
		int nextIndex = currentIndex + inDir;
		if (nextIndex < 0)
			nextIndex = currentRoster.Count - 1;
		if (nextIndex > currentRoster.Count - 1)
			nextIndex = 0;
		Init(currentRoster[nextIndex], currentRoster, myWindow, myContext, altInventory);
		// Rebuilt here because ShowWindow builds the character view only once.
		linkUI_Character.LinkToUIProfile(this);
		linkUI_Character.CreateCharacter(currentRoster[nextIndex], true);
		if (myWindow == ProfileWindows.Inventory && initListUI.Contains(linkUI_Inventory))
			linkUI_Inventory.UpdateMe_CharacterRefresh(new Inventory_Main[2] { null, altInventory }, myContext);
		if (myWindow == ProfileWindows.Skills && initListUI.Contains(linkUI_Skills))
			linkUI_Skills.UpdateMe_CharacterRefresh(currentRoster[nextIndex]);
		if (myWindow == ProfileWindows.Stats && initListUI.Contains(linkUI_Stats))
			linkUI_Stats.UpdateMe_CharacterRefresh(currentRoster[nextIndex]);
	}
}
