using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Start, menus, careers (jobs 1-7): boot, new Story and Arena careers, continue, load, delete, options and key bindings.
public class CareerTests : GameTest
{
	string CareerDir(GameModes inMode) => Path.Combine(DataPath, "Careers", inMode.ToString());

	// At the main menu: the boot scene loaded.
	static void MainMenu()
	{
		Boot();
		Frames(2);
	}

	// A card as the player's Resources folder holds it.
	static T Card<T>(string inPath) where T : ScriptableObject
	{
		T card = ScriptableObject.CreateInstance<T>();
		card.name = inPath.Substring(inPath.LastIndexOf('/') + 1);
		EngineLoop.Assets[inPath] = card;
		return card;
	}

	static StatCard_Character HeroCard(string inName)
	{
		StatCard_Character card = Card<StatCard_Character>("Stats/Character/" + inName);
		card.CorpusBlocks = new[] { Card<StatCard_Corpus>("Stats/Corpus/Hero") };
		return card;
	}

	static Char_Data Hero(string inName)
	{
		Char_Data hero = Char_Data.CreateCharacter(HeroCard("Arena"));
		hero.myName = hero.myNameShort = inName;
		return hero;
	}

	// What UI_CharCreator.CreateCharacter does once a name and origin are picked.
	static Career_Data NewArenaCareer(string inName)
	{
		Career_Data career = Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Arena, new[] { Hero(inName) }), false);
		Game_Manager.SaveCareer(career);
		return career;
	}

	// Job 1: the start program boots once per process, as the player does: catalogs, the Beta build's mods from the
	// data folder's Mods, options created in the data folder, controllers; SteamManager's check (the game was not
	// started by Steam) then quits the game.
	[Fact]
	public void Boot_StartProgram_InitializesThenSteamCheckQuits()
	{
		string mod = Directory.CreateDirectory(Path.Combine(DataPath, "Mods", "EventMod")).FullName;
		File.WriteAllText(Path.Combine(mod, "info.json"), "{\"Name\":\"EventMod\",\"Description\":\"test mod\"}");
		File.WriteAllText(Path.Combine(mod, "events.txt"), "{\"Type\":\"Event\",\"Filename\":\"ModEvent\"}");
		string log = RunStartProgram();

		Assert.Contains("GAME INITIALIZED: " + Game_Manager.ReturnGameVersion(), log);
		Assert.Contains("Connecting 0</color>: <color=white>KEYBOARD", log);
		Assert.Contains("the game quit", log);
		Assert.DoesNotContain("Exception", log);
		Assert.True(File.Exists(Path.Combine(DataPath, "GameOptions", "GameOptions.dat")));
		Assert.Contains("EventMod", File.ReadAllText(Path.Combine(DataPath, "Mods", "enabled.txt")));
	}

	// Job 2: a new Story career is selected, the first stage is picked and puts its character in the squad, the
	// career is saved (a .car file and the player log), and the intro scene loads.
	[Fact]
	public void NewStory_SavesSelectsAndPicksFirstStage()
	{
		MainMenu();
		StatCard_Stage_CAMPAIGN first = Card<StatCard_Stage_CAMPAIGN>("Stats/Stage/Story/S_Outs_1");
		first.RequiredCharacters.Add(new StageCharacterSet { MyCharacter = HeroCard("Hank") });
		SceneBuilder.TransitionPrefab();

		Game_Manager.GameTransitions.NewGame(GameModes.Story);
		Transitions_Main.currentTransition.RunTask_Ready();
		Frames(1);

		Career_Data career = Game_Manager.currentCareer;
		Assert.Equal(GameModes.Story, Game_Manager.currentGameMode);
		Assert.True(File.Exists(Path.Combine(CareerDir(GameModes.Story), career.uniqueID + ".car")));
		Assert.Equal(career.uniqueID, Saves_Manager.Load_PlayerLog(GameModes.Story).lastPlayedCareer);
		Assert.Equal(first, Stage_Manager.currentStage);
		Assert.Equal("Hank", Saves_Manager.Load_Career(GameModes.Story, career.uniqueID).chars_Core[0].myCard.name);
		Assert.Empty(EngineLoop.Exceptions);
		Assert.Equal("Story_0_Intro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	// Jobs 3 and 4: an Arena career saved with its character is continued from the player log into its start scene.
	[Fact]
	public void ArenaCareer_SavedThenContinued()
	{
		MainMenu();
		Career_Data made = NewArenaCareer("Hank");
		Game_Manager.DeselectCareer();
		SceneBuilder.TransitionPrefab();

		Assert.True(Game_Manager.GameTransitions.ContinueGame(GameModes.Arena));

		Assert.Equal(made.uniqueID, Game_Manager.currentCareer.uniqueID);
		Assert.Equal("Hank", Game_Manager.currentCareer.chars_Core[0].myName);
		Assert.Equal(Career_Data.ReturnDefaultStartScene(made), Game_Manager.currentScene);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Continue finds nothing when the logged career is gone; careers of modes that keep no progress are never saved.
	[Fact]
	public void Continue_FailsForDeletedCareer_UnsavedModesWriteNothing()
	{
		MainMenu();
		Saves_Manager.Delete_Career(NewArenaCareer("Gone"));
		Assert.False(Saves_Manager.CheckExists_PlayerLog(GameModes.Arena));
		Assert.False(Game_Manager.GameTransitions.ContinueGame(GameModes.Arena));

		Game_Manager.SaveCareer(Career_Data.CreateCareer(GameModes.Tutorial));
		Assert.False(Directory.Exists(CareerDir(GameModes.Tutorial)) && Directory.GetFiles(CareerDir(GameModes.Tutorial)).Length > 0);
	}

	// Job 4: a player log left empty (a write cut short) offers no Continue instead of failing.
	[Fact]
	public void Continue_NotOfferedForEmptyPlayerLog()
	{
		MainMenu();
		NewArenaCareer("Hank");
		string log = Saves_Manager.ReturnDirectory(Saves_SteamCloud.FileDirectory_SteamUser() + Saves_Manager.FileDirectory_PlayerLog()).FullName + Saves_Manager.FileNameAndType_PlayerLog(GameModes.Arena);
		File.WriteAllBytes(log, new byte[0]);
		Assert.False(Saves_Manager.CheckExists_PlayerLog(GameModes.Arena));
	}

	// Job 1: a second manager in the scene destroys itself and leaves the first one in charge.
	[Fact]
	public void Boot_DuplicateManagerLeavesTheFirstInCharge()
	{
		MainMenu();
		Game_Manager first = Game_Manager.currentManager;
		new GameObject("Game_Manager").AddComponent<Game_Manager>();
		Frames(2);
		Assert.Same(first, Game_Manager.currentManager);
	}

	// Saved key bindings of another length than the defaults (an older options file) fall back to the defaults.
	[Fact]
	public void Keybindings_WrongLengthListFallsBackToDefaults()
	{
		MainMenu();
		UI_Options.TakeKeybindingsFromList(new System.Collections.Generic.List<KeyCode> { KeyCode.Z, KeyCode.Y });
		Assert.Equal(UI_Options.DefaultKeys[0], UI_Options.keys_Attack[0]);
		Assert.Equal(UI_Options.DefaultKeys[9], UI_Options.key_Dodge);
	}

	// Jobs 5 and 6: the load list holds every saved career, newest first; deleting one removes its file.
	[Fact]
	public void LoadList_HoldsSavedCareers_DeleteRemovesOne()
	{
		MainMenu();
		Career_Data a = NewArenaCareer("Alpha");
		Career_Data b = NewArenaCareer("Beta");

		Career_Data[] all = Saves_Manager.LoadAllCareers(GameModes.Arena);
		Assert.Equal(2, all.Length);

		Saves_Manager.Delete_Career(a);
		all = Saves_Manager.LoadAllCareers(GameModes.Arena);
		Assert.Single(all);
		Assert.Equal(b.uniqueID, all[0].uniqueID);
	}

	// A menu panel as the main menu scene holds it: a widget under it for each widget field; sliders carry their label.
	static T Panel<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		foreach (var f in typeof(T).GetFields())
		{
			if (f.IsStatic || !typeof(Component).IsAssignableFrom(f.FieldType))
				continue;
			GameObject w = new GameObject(f.Name);
			w.transform.SetParent(go.transform);
			Component c = w.AddComponent(f.FieldType);
			if (c is Slider)
				w.AddComponent<UI_Ref_Storage>().Text = new System.Collections.Generic.List<Text> { w.AddComponent<Text>() };
			if (c is UI_Button b)
				b.button = w.AddComponent<Button>();
			f.SetValue(panel, c);
		}
		return panel;
	}

	// Job 7: a volume, a toggle and a rebound key are saved by the panel's Save and read back when the panel opens
	// again.
	[Fact]
	public void Options_ToggleAndKeybind_SavedAndReloadedOnOpen()
	{
		MainMenu();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		UI_MainMenu_Panel_Options panel = Panel<UI_MainMenu_Panel_Options>();
		panel.Slider_MasterVol.maxValue = 100;
		panel.gameObject.SetActive(true);
		Assert.True(panel.Toggle_Blood.isOn);

		panel.Slider_MasterVol.value = 75;
		panel.Main_Menu_Options_MasterVolume(panel.Slider_MasterVol);

		panel.Toggle_Blood.isOn = false;
		panel.Event_Options_Game_Blood(panel.Toggle_Blood);
		Assert.True(panel.ApplyTab.button.interactable);

		UI_MainMenu_Panel_Keybind keys = Panel<UI_MainMenu_Panel_Keybind>();
		keys.gameObject.SetActive(true);
		Button dodge = new GameObject("Keybind_Dodge").AddComponent<Button>();
		new GameObject("Key").AddComponent<Text>().transform.SetParent(dodge.transform);
		keys.PressKeybindButton(dodge);
		EngineLoop.PressedKeys.Add(KeyCode.V);
		Frames(1);
		EngineLoop.PressedKeys.Clear();
		Assert.Equal(KeyCode.V, UI_Options.key_Dodge);

		panel.ClickSaveOptions();
		Assert.False(panel.ApplyTab.button.interactable);
		UI_Options.key_Dodge = KeyCode.Space;
		Game_Manager.gameOptions.Game_Blood_On = true;
		panel.Slider_MasterVol.value = 100;

		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		Assert.False(panel.Toggle_Blood.isOn);
		Assert.False(Game_Manager.gameOptions.Game_Blood_On);
		Assert.Equal(75f, panel.Slider_MasterVol.value);
		Assert.Equal(KeyCode.V, UI_Options.key_Dodge);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
