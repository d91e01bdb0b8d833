using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Menus (jobs 5-7, 11): the career list's load and delete, keyboard and pad input, hiring and firing recruits, lootboxes.
public class MenuTests : GameTest
{
	public override void Dispose()
	{
		UI_CharSelect.CloseCharSelect(false);
		UI_MenuButtons.CloseCurrentMenu();
		Game_Manager.DeselectCareer();
		Game_Manager.ClearPauseGame();
		base.Dispose();
	}

	static UI_MainMenu_Button MenuButton(GameObject go)
	{
		UI_MainMenu_Button b = go.AddComponent<UI_MainMenu_Button>();
		b.button = go.AddComponent<Button>();
		b.myLabel = UI<Text>(go, "Label");
		b.myOffLabel = UI<Text>(go, "OffLabel");
		return b;
	}

	// The character select camera prefab: the carousel under its root, with a template slot whose dummy marks where
	// each character's menu copy stands.
	static void CharSelectPrefab()
	{
		GameObject cam = Asset("Camera_CharSelect");
		UI_CharSelect menu = UI<UI_CharSelect>(cam, "CharSelect");
		GameObject m = menu.gameObject;
		menu.ExtraDetailsText = UI<Text>(m, "Details");
		menu.ModsText = UI<Text>(m, "Mods");
		menu.SelectButton = MenuButton(Child(m, "Select"));
		menu.DeleteButton = MenuButton(Child(m, "Delete"));
		menu.CharacterStats = UI<UI_Stats_Character>(m, "Stats");
		menu.lightSelected = UI<Light>(m, "LightSelected");
		menu.lightBG = UI<Light>(m, "LightBG");
		UI_Character slot = menu.templateCharacter = UI<UI_Character>(m, "Template");
		slot.textCharName = UI<Text>(slot.gameObject, "Name");
		slot.textCharTitle = UI<Text>(slot.gameObject, "Title");
		slot.iconCharOrigin = UI<Image>(slot.gameObject, "Icon");
		slot.myDummy = Child(slot.gameObject, "Dummy");
		slot.LoadFailObj = Child(slot.gameObject, "LoadFail");
		EngineLoop.Assets["Cameras/Camera_CharSelect"] = cam;
	}

	static UI_Ref_Storage Slot(GameObject parent, string name)
	{
		UI_Ref_Storage r = UI<UI_Ref_Storage>(parent, name);
		r.Text = new List<Text> { UI<Text>(r.gameObject, "Text") };
		r.Images = new List<Image> { UI<Image>(r.gameObject, "Selected"), UI<Image>(r.gameObject, "Icon1"), UI<Image>(r.gameObject, "Icon2") };
		r.Buttons = new List<Button> { r.gameObject.AddComponent<Button>() };
		return r;
	}

	// The scene's game camera (a menu scene holds one too), the confirmation menu prefab and the screen transition.
	internal static void MenuPrefabs()
	{
		GameCamera();
		GameObject p = Asset("UI_MenuButtons");
		UI_MenuButtons menu = p.AddComponent<UI_MenuButtons>();
		menu.textObjects = new List<Text> { UI<Text>(p, "Title"), UI<Text>(p, "Text") };
		menu.buttonClose = UI<Button>(p, "Close");
		menu.ListArea = Child(p, "List");
		menu.prefabButton = Slot(p, "Button");
		menu.prefabButton.gameObject.AddComponent<UI_MainMenu_Button>().button = menu.prefabButton.Buttons[0];
		// The option list: its area sized by a layout element, a scroll view whose content stacks the entries.
		menu.ListArea.AddComponent<VerticalLayoutGroup>();
		menu.ListArea.AddComponent<LayoutElement>();
		ScrollRect scroll = UI<ScrollRect>(menu.ListArea, "Scroll");
		scroll.verticalScrollbar = UI<Scrollbar>(scroll.gameObject, "Bar");
		scroll.verticalScrollbar.handleRect = UI<RectTransform>(scroll.verticalScrollbar.gameObject, "Handle");
		GameObject content = UI<VerticalLayoutGroup>(scroll.gameObject, "Content").gameObject;
		menu.listButtonSelectCount = UI<Text>(p, "Count");
		menu.coreContainer = UI<RectTransform>(p, "Core");
		menu.coreContainer.gameObject.AddComponent<LayoutElement>();
		menu.prefabListButton_Small = Slot(content, "ListSmall");
		menu.prefabListButton_Med = Slot(content, "ListMed");
		foreach (UI_Ref_Storage r in new[] { menu.prefabListButton_Small, menu.prefabListButton_Med })
		{
			r.gameObject.AddComponent<UI_MainMenu_Button_List>().button = r.Buttons[0];
			r.gameObject.AddComponent<LayoutElement>();
		}
		EngineLoop.Assets["UI/UI_MenuButtons"] = p;
		TransitionPrefab();
		CharSelectPrefab();
	}

	// The open menu's n-th button, pressed as a click does once the menu has opened.
	internal static void Press(int n)
	{
		foreach (UI_MenuButtons.StandardButton b in Object.FindObjectsOfType<UI_MenuButtons.StandardButton>())
			if (b.name == "Button" + n)
			{
				UI_MenuButtons.currentMenu.RunButtonAction(b);
				return;
			}
		Assert.Fail("no button " + n);
	}

	// The arena hero card as the player's Resources hold it, so a loaded career finds it by name.
	static StatCard_Character HeroCard()
	{
		StatCard_Character card = CharacterCard("Arena");
		EngineLoop.Assets["Stats/Character/Arena"] = card;
		EngineLoop.Assets["Stats/Corpus/Flesh"] = card.CorpusBlocks[0];
		foreach (StatCard_Weapon w in new[] { card.Fist, card.Kick, card.Headbutt })
			EngineLoop.Assets["Stats/Weapon/Unarmed/" + w.name] = w;
		return card;
	}

	static Career_Data ArenaCareer(string name, int cash = 0)
	{
		Char_Data hero = Char_Data.CreateCharacter(HeroCard());
		hero.myName = hero.myNameShort = name;
		hero.myCash = cash;
		Career_Data career = Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Arena, new[] { hero }), false);
		Game_Manager.SaveCareer(career);
		return career;
	}

	// The main menu with its Arena new/continue/load panel open.
	static UI_MainMenu_Panel_NewContLoad ArenaPanel()
	{
		GameObject go = new GameObject("MainMenu");
		go.SetActive(false);
		UI_MainMenu main = go.AddComponent<UI_MainMenu>();
		UI_MainMenu_Panel_NewContLoad panel = UI<UI_MainMenu_Panel_NewContLoad>(go, "Arena");
		panel.myGameMode = GameModes.Arena;
		main.mySubPanels.Add(panel);
		Game_Manager.currentManager.sceneIsMenu = true;
		go.SetActive(true);
		panel.TurnOn();
		return panel;
	}

	// Job 5: Load lists the saved careers in the character select; selecting one logs it as last played, selects it
	// and heads to its start scene.
	[Fact]
	public void Load_lists_careers_and_selecting_one_starts_it()
	{
		BootInto();
		ArenaCareer("Alpha");
		ArenaCareer("Beta");
		MenuPrefabs();
		UI_MainMenu_Panel_NewContLoad panel = ArenaPanel();

		panel.Button_Load();
		UI_CharSelect select = UI_CharSelect.currentSelect;
		Assert.NotNull(select);
		Assert.False(panel.gameObject.activeSelf);
		Assert.True(select.SelectButton.button.interactable);
		Career_Data first = Saves_Manager.LoadAllCareers(GameModes.Arena)[0];
		Assert.Contains(first.record_LastStage ?? "", select.ExtraDetailsText.text);

		select.SelectCharacter();
		Assert.Equal(first.uniqueID, Game_Manager.currentCareer.uniqueID);
		Assert.Equal(first.uniqueID, Saves_Manager.Load_PlayerLog(GameModes.Arena).lastPlayedCareer);
		Assert.Equal(Career_Data.ReturnDefaultStartScene(first), Game_Manager.currentScene);
		Assert.True(Transitions_Main.ReturnTransitionRunning());
		NoExceptions();
	}

	// Job 6: deleting the last listed career through its confirmation removes its file, clears the player log's entry,
	// closes the list and returns to the main menu panel.
	[Fact]
	public void Delete_last_career_clears_log_and_returns_to_menu()
	{
		BootInto();
		Career_Data gone = ArenaCareer("Gone");
		Saves_Manager.Save_PlayerLog(GameModes.Arena, gone.uniqueID);
		MenuPrefabs();
		UI_MainMenu_Panel_NewContLoad panel = ArenaPanel();
		panel.Button_Load();

		UI_CharSelect.currentSelect.DeleteCharacter();
		Press(0);
		Frames(1);

		Assert.Empty(Saves_Manager.LoadAllCareers(GameModes.Arena));
		Assert.Equal("CLEARED", Saves_Manager.Load_PlayerLog(GameModes.Arena).lastPlayedCareer);
		Assert.Null(UI_CharSelect.currentSelect);
		Assert.True(panel.gameObject.activeSelf);
		NoExceptions();
	}

	// Job 6: with a null entry (no save) ahead in the list, deleting the second shown career deletes that one, not the
	// first.
	[Fact]
	public void Delete_removes_the_shown_career_when_a_null_entry_is_skipped()
	{
		BootInto();
		Career_Data first = ArenaCareer("First");
		Career_Data second = ArenaCareer("Second");
		MenuPrefabs();
		UI_CharSelect.CreateCharSelect(new List<Char_Data> { null, first.chars_Core[0], second.chars_Core[0] }, 1, "SELECT", null,
			UI_CharSelect.DefaultCharacterSelectMethod, null, UI_CharSelect.Format_CareerCharacters, UI_CharSelect.DeleteCharacter_Default);

		UI_CharSelect.currentSelect.DeleteCharacter();
		Press(0);
		Frames(1);

		Career_Data[] left = Saves_Manager.LoadAllCareers(GameModes.Arena);
		Assert.Single(left);
		Assert.Equal(first.uniqueID, left[0].uniqueID);
		NoExceptions();
	}

	// Job 7: keys pressed through the engine loop move the character select (right arrow: the second career is the one
	// selected); with no pad connected the keyboard is player one's control, and the squad leader reserves it.
	[Fact]
	public void Keys_move_the_list_and_the_keyboard_controls_player_one()
	{
		BootInto();
		ArenaCareer("Alpha");
		ArenaCareer("Beta");
		MenuPrefabs();
		Assert.True(Game_Manager.GameTransitions.LoadGame(GameModes.Arena, null));

		EngineLoop.PressedKeys.Add(KeyCode.RightArrow);
		Frames(1);
		EngineLoop.PressedKeys.Clear();
		Frames(1);
		UI_CharSelect.currentSelect.SelectCharacter();
		Career_Data career = Game_Manager.currentCareer;
		Assert.Equal(Saves_Manager.LoadAllCareers(GameModes.Arena)[1].uniqueID, career.uniqueID);

		Assert.True(Joystick_Manager.PlayerOneIsKeyboard());
		Assert.Equal(1, Joystick_Manager.ReturnActiveControlsCount());
		career.InitPlayerSquad(true);
		Assert.True(career.chars_Core[0].AmReservingPlayerController());
		NoExceptions();
	}

	// Job 11: the hire screen lists the recruit pool; hiring one charges the boss and moves the recruit to the
	// hirelings; with the roster (one at rank 0) then full, the next recruit cannot be picked.
	[Fact]
	public void Hire_screen_hires_a_recruit_until_the_roster_is_full()
	{
		BootInto();
		MenuPrefabs();
		Career_Data career = ArenaCareer("Boss", 5000);
		Char_Data first = Char_Data.CreateCharacter(HeroCard()), second = Char_Data.CreateCharacter(HeroCard());
		Career_Data.Hireling_AddRecruitToPool(first);
		Career_Data.Hireling_AddRecruitToPool(second);
		int cost = Market_Main.ReturnHireCost(first, true);

		Headquarters_Manager.Event_OpenHireScreen(null, true);
		UI_CharSelect select = UI_CharSelect.currentSelect;
		Assert.True(select.SelectButton.button.interactable);
		select.SelectCharacter();

		Assert.Equal(5000 - cost, career.chars_Core[0].myCash);
		Assert.Equal(new[] { first }, career.chars_Hired);
		Assert.Equal(new[] { second }, career.chars_ForSale);
		Assert.False(select.SelectButton.button.interactable);
		Assert.Contains("ROSTER FULL", select.ExtraDetailsText.text);
		NoExceptions();
	}

	// Job 11: the fire screen lists the hirelings; firing the last one through its confirmation takes him off the
	// roster and closes the screen.
	[Fact]
	public void Fire_screen_fires_the_last_hireling_after_confirmation()
	{
		BootInto();
		MenuPrefabs();
		Career_Data career = ArenaCareer("Boss");
		Char_Data hireling = Char_Data.CreateCharacter(HeroCard());
		Career_Data.Hireling_HireRecruit(hireling);

		Headquarters_Manager.Event_OpenFireScreen(null, true);
		UI_CharSelect.currentSelect.SelectCharacter();
		Assert.Contains(hireling, career.chars_Hired);
		Press(0);

		Assert.Empty(career.chars_Hired);
		Assert.False(hireling.lockedIntoSquad);
		Assert.Null(UI_CharSelect.currentSelect);
		Assert.Null(UI_MenuButtons.currentMenu);
		NoExceptions();
	}

	// Job 11: firing a dead hireling (no combatant in the scene) from the doctor's recover screen leaves his
	// registered gear in the warchest.
	[Fact]
	public void Firing_a_dead_hireling_from_the_doctor_keeps_his_gear()
	{
		BootInto();
		MenuPrefabs();
		Career_Data career = ArenaCareer("Boss");
		Char_Data hireling = Char_Data.CreateCharacter(HeroCard());
		Item_Data_Held gun = (Item_Data_Held)Gun().GenerateMe();
		gun.RegisterMe();
		hireling.itemSlots[0][0] = gun;
		career.chars_Died.Add(hireling);

		Headquarters_Manager.Event_Doctor_Hireling(null, true);
		UI_CharSelect.currentSelect.DeleteCharacter();
		Press(0);

		Assert.Empty(career.chars_Died);
		Assert.True(career.myWarchest.Contains(gun));
		NoExceptions();
	}

	// The player menu's item list (buy and sell screens) with its icon template; the open player menu deals in no
	// currency, so icons show no price.
	static UI_ItemList ItemList()
	{
		GameObject menu = new GameObject("PlayerMenu");
		menu.SetActive(false);
		UI_PlayerMenu.currentPlayerMenu = menu.AddComponent<UI_PlayerMenu>();
		UI_PlayerMenu.currentPlayerMenu.CurrentMenuData = new UI_PlayerMenu.MenuData("Buy", UI_PlayerMenu.MenuTypes.Buy);
		GameObject go = new GameObject("ItemList");
		go.SetActive(false);
		UI_ItemList list = go.AddComponent<UI_ItemList>();
		UI_ItemIcon icon = list.itemPrefab = UI<UI_ItemIcon>(go, "Icon");
		icon.Images = new List<Image>();
		for (int i = 0; i < 5; i++)
			icon.Images.Add(UI<Image>(icon.gameObject, "Image" + i));
		icon.Text = new List<Text> { UI<Text>(icon.gameObject, "Name"), UI<Text>(icon.gameObject, "Price"), UI<Text>(icon.gameObject, "Extra") };
		go.SetActive(true);
		return list;
	}

	// Job 11: two icons taken off the item list in one frame (before the sort renumbers them) remove those two.
	[Fact]
	public void Item_list_removes_the_icons_asked_for()
	{
		BootInto();
		UI_ItemList list = ItemList();
		StatCard_Ranged gun = Gun();
		for (int i = 0; i < 3; i++)
			list.AddIcon(gun.GenerateMe(), i);
		UI_ItemIcon first = list.AllIcons[0], second = list.AllIcons[1], third = list.AllIcons[2];

		list.RemoveIcon(first);
		list.RemoveIcon(second);
		Assert.Equal(new[] { third }, list.AllIcons);
		NoExceptions();
	}

	// Job 7: Home and End pressed on an empty item list select nothing and throw nothing.
	[Fact]
	public void Home_and_End_on_an_empty_item_list_do_nothing()
	{
		BootInto();
		UI_ItemList list = ItemList();
		EngineLoop.PressedKeys.Add(KeyCode.Home);
		Frames(1);
		EngineLoop.PressedKeys.Clear();
		EngineLoop.PressedKeys.Add(KeyCode.End);
		Frames(1);
		Assert.Null(list.SelectedItem);
		NoExceptions();
	}

	// Job 7: in the doctor's menu the down and up arrows step through its option list.
	[Fact]
	public void Arrows_step_through_a_menu_list()
	{
		BootInto();
		MenuPrefabs();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		Headquarters_Manager.Event_Doctor(null);
		List<UI_MenuButtons.ListButton> entries = UI_MenuButtons.currentMenu.GetListButtons();
		KeyCode[] keys = { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.UpArrow };
		int[] selected = { 0, 1, 0 };
		for (int i = 0; i < keys.Length; i++)
		{
			EngineLoop.PressedKeys.Add(keys[i]);
			Frames(1);
			EngineLoop.PressedKeys.Clear();
			Frames(1);
			Assert.Equal(entries[selected[i]].gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
		}
		NoExceptions();
	}

	// Job 11: a lootbox generator throws its boxes into the room, each bursting after its countdown into its items; a
	// box placed outside any room is removed without bursting.
	[Fact]
	public void Lootboxes_burst_into_items_inside_a_room_only()
	{
		Room_Main room = Stage();
		StatCard_Ranged gun = Gun();
		GameObject prefab = Asset("Lootbox");
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<Lootbox_Object>().SecondsUntilSplode = 1f;
		Lootbox_Generator generator = UI<Lootbox_Generator>(room.gameObject, "Generator");
		generator.myLootboxes.Add(prefab.GetComponent<Lootbox_Object>());
		generator.ItemsToGive.Add(gun);
		generator.ItemCountPerBox = 2;
		generator.CreateCount = 2;
		generator.TimeBetweenSpawn = 0.1f;
		Lootbox_Object stray = new GameObject("Stray").AddComponent<Lootbox_Object>();
		stray.ItemsToSpawn.Add(gun);

		generator.SpawnBoxes();
		Frames(10);
		Assert.Equal(2, room.allDebris.GetComponentsInChildren<Lootbox_Object>().Length);
		Assert.True(stray == null);
		Frames(60);
		Assert.Empty(Object.FindObjectsOfType<Lootbox_Object>());
		Assert.Equal(4, room.listWeapons.Count);
		Assert.True(generator.enabled);
		NoExceptions();
	}

	// Job 11: tier lists cleared after a mods commit are built again, so the quartermaster's stock has its guns.
	[Fact]
	public void Cleared_tier_lists_are_built_again()
	{
		StatCard_Ranged gun = Gun();
		gun.ForSale = StatCard_Item.Store.Quartermaster;
		gun.Tier = 2;
		EngineLoop.Assets["Stats/Weapon/Pistol/Pistol"] = gun;
		Boot();
		Frames(2);
		StatCard_Base.RegisterAllUnmoddedCardCatalogs();
		Market_Main.DefineItemListsByTier();

		Market_Main.ClearAllTierLists();
		Market_Main.DefineItemListsByTier();
		Assert.Contains(gun, Market_Main.TierList_Ranged[2]);
		NoExceptions();
	}
}
