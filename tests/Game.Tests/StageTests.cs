using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using Xunit;
using static SceneBuilder;

// Stages and progression: launch, end, skills, headquarters, cloud saves and achievements (jobs 8-12).
public class StageTests : GameTest
{
	static T Card<T>(string name) where T : StatCard_Base
	{
		T card = ScriptableObject.CreateInstance<T>();
		card.name = name;
		card.FullName = name;
		return card;
	}

	static GameObject root;

	// A UI element; while a prefab is being built it goes under the prefab's root.
	static T UI<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		if (root) go.transform.SetParent(root.transform, false);
		return go.AddComponent<T>();
	}

	static UI_Ref_Storage Refs(int texts = 0, int images = 0)
	{
		UI_Ref_Storage refs = UI<UI_Ref_Storage>("Refs");
		refs.Text = new List<Text>();
		refs.Images = new List<Image>();
		for (int i = 0; i < texts; i++) refs.Text.Add(UI<Text>("Text" + i));
		for (int i = 0; i < images; i++) refs.Images.Add(UI<Image>("Image" + i));
		return refs;
	}

	// A prefab as the player's Resources hold it, kept on an inactive shelf so that it does not wake itself.
	static T Prefab<T>(string path) where T : Component
	{
		GameObject shelf = new GameObject("Shelf");
		shelf.SetActive(false);
		root = new GameObject(path);
		root.transform.SetParent(shelf.transform, false);
		EngineLoop.Assets[path] = root;
		return root.AddComponent<T>();
	}

	static void EndScreenAndTransitionPrefabs()
	{
		UI_StageEnd_Story end = Prefab<UI_StageEnd_Story>("UI/StageEnd_Story");
		end.myAnimator = root.AddComponent<Animator>();
		end.myTextObjects = new[] { UI<Text>("Title"), UI<Text>("Retry"), UI<Text>("GiveUp") };
		end.myRefObjects = new[] { Refs(images: 1) };
		end.Popup_Kills = Refs(texts: 1);
		end.Popup_Time = Refs(texts: 1);
		end.BonusPopupPrefab = UI<UI_StageEnd_BonusPopup>("BonusPopup");
		end.CountUpDing = root.AddComponent<StudioEventEmitter_Belvelia>();
		foreach (Transitions_Main.TransitionType type in Enum.GetValues(typeof(Transitions_Main.TransitionType)))
			SceneBuilder.TransitionPrefab(type);
		root = null;
	}

	// The story stage menu as the player's Resources hold it: a camera root with the panel under it.
	static void StageMenuPrefab()
	{
		Prefab<Transform>("Cameras/Camera_StageMenu_Story");
		UI_StageMenu_Story menu = UI<UI_StageMenu_Story>("StageMenu");
		menu.Mission_Title = UI<Text>("Title");
		menu.Mission_Tier = UI<Text>("Tier");
		menu.Mission_Description = UI<Text>("Description");
		menu.Mission_Objectives = UI<Text>("Objectives");
		menu.buttonLaunch = UI<Button>("Launch");
		menu.buttonCancel = UI<Button>("Cancel");
		UI_Difficulty difficulty = menu.DifficultyPanel = UI<UI_Difficulty>("Difficulty");
		for (int i = 0; i < 4; i++)
		{
			difficulty.AllToggles.Add(UI<Toggle>("Toggle" + i));
			difficulty.AllCheckmarks.Add(UI<Image>("Check" + i));
		}
		difficulty.Text_Difficulty = UI<Text>("DifficultyName");
		difficulty.LockMadness = UI<Image>("Lock");
		difficulty.Linked_StageMenu = menu;
		menu.SquadSetup = UI<UI_SquadSetup>("Squad");
		menu.SquadSetup.myDummyPrefab = UI<UI_Character_StageSelect>("Dummy");
		menu.SquadSetup.CharactereHolder = UI<GridLayoutGroup>("Holder");
		menu.SquadSetup.AddSquadmateButton = UI<Button>("Add");
		root = null;
	}

	// A story stage card as the inspector leaves it (scene fields blank, not null).
	static StatCard_Stage_Story StoryStage(string name)
	{
		StatCard_Stage_Story stage = Card<StatCard_Stage_Story>(name);
		stage.SceneName = name + "_Scene";
		stage.NeverWonScene = stage.ForbidScene = stage.PreReqScene = stage.VictoryScene = stage.EndStageScene = "";
		StatCard_Character hero = Card<StatCard_Character>("Hank");
		hero.Type = Catalog_Characters.Types.Character;
		hero.CorpusBlocks = new[] { Card<StatCard_Corpus>("Hero") };
		stage.RequiredCharacters.Add(new StageCharacterSet { MyCharacter = hero });
		return stage;
	}

	static Career_Data StoryCareer()
	{
		Boot();
		Frames(3);
		return Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Story), true);
	}

	// Job 8: the stage menu (as a stage starter's Use or the mission map opens it) lists the objectives; picking a
	// difficulty and launching selects the stage at it and starts the transition to the stage's scene.
	[Fact]
	public void Stage_menu_launch_selects_stage_and_loads_its_scene()
	{
		Career_Data career = StoryCareer();
		StageMenuPrefab();
		EndScreenAndTransitionPrefabs();
		StatCard_Stage_Story stage = StoryStage("S_Launch");
		stage.RequiredCharacters.Clear();
		stage.AdditionalObjectives.Add("");
		stage.AdditionalObjectives.Add("Kill them all");

		UI_StageMenu menu = UI_StageMenu.CreateStageMenu(stage);
		Assert.Equal("S_Launch", menu.Mission_Title.text);
		Assert.Equal("1) Kill them all\n", menu.Mission_Objectives.text);
		Assert.True(Game_Manager.ReturnPaused());
		menu.DifficultyPanel.Event_SelectDifficulty(menu.DifficultyPanel.AllToggles[2]);
		menu.buttonLaunch.onClick.AddListener(menu.LaunchLevel);
		menu.buttonLaunch.onClick.Invoke();

		Assert.Same(stage, Stage_Manager.currentStage);
		Assert.Equal(GameDifficulty.Hard, Stage_Manager.currentDifficulty);
		Assert.Equal(GameDifficulty.Hard, career.ReturnStageDataByCard(stage).currentDifficulty);
		Assert.Equal("S_Launch_Scene", Game_Manager.currentScene);
		Assert.True(Transitions_Main.ReturnTransitionRunning());
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 9: a won story stage is recorded with its time and prize, the end screen opens offering to go on, and
	// closing it leaves the stage: the career is saved with the win and the game heads back to the career's start scene.
	[Fact]
	public void Stage_end_records_win_and_prize_then_continue_saves_and_leaves()
	{
		Career_Data career = StoryCareer();
		new GameObject("Wave_Manager").AddComponent<Wave_Manager>();
		EndScreenAndTransitionPrefabs();
		StatCard_Stage_Story stage = StoryStage("S_Test");
		stage.Prize_Loadout.Add(Card<StatCard_Loadout>("L_Prize"));
		Stage_Manager.StageSelectedFromMenu(stage, GameDifficulty.Hard);
		Frames(3);

		Stage_Manager.EndStage(StageCompletion.Victory, 90f);
		Assert.Null(Stage_Manager.currentStage);
		Assert.True(career.HaveBeatenStage(stage, GameDifficulty.Hard));
		Assert.Equal(90f, career.ReturnStageDataByCard(stage).bestTime);
		Assert.Contains("L_Prize", career.myLoadouts);
		Assert.Equal(StageCompletion.Victory, Stage_Manager.lastStageData.completion);
		Assert.Equal("[ PRESS ANY KEY ]", UI_StageEnd.currentEndScreen.myTextObjects[1].text);

		UI_StageEnd.currentEndScreen.CloseMe();
		Frames(2);
		Assert.True(Transitions_Main.ReturnTransitionRunning());
		Assert.Equal(career.StartScene, Game_Manager.currentScene);
		Career_Data saved = Saves_Manager.Load_Career(GameModes.Story, career.uniqueID);
		Assert.True(saved.HaveBeatenStage(stage, GameDifficulty.Hard));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 9, retry: a failed stage counts as played, not won, and retrying from the checkpoint plays it again.
	[Fact]
	public void Stage_failure_then_retry_replays_the_same_stage()
	{
		Career_Data career = StoryCareer();
		new GameObject("Wave_Manager").AddComponent<Wave_Manager>();
		EndScreenAndTransitionPrefabs();
		StatCard_Stage_Story stage = StoryStage("S_Test");
		Stage_Manager.StageSelectedFromMenu(stage, GameDifficulty.Easy);
		Frames(2);

		Stage_Manager.EndStage(StageCompletion.Failure, 30f);
		Assert.False(career.HaveBeatenStage(stage));
		Assert.Equal(1, career.ReturnStageDataByCard(stage).timesPlayed);

		UI_ButtonEvents.ScreenEnd_RetryMission_Static();
		Assert.Same(stage, Stage_Manager.currentStage);
		Assert.Equal(GameDifficulty.Easy, Stage_Manager.currentDifficulty);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A stage's record keeps the fastest time and fewest kills over its runs (-1 meaning none yet); a linked stage
	// shares the win, a side mission's win leaves the highest tier, and only a first win names the last stage.
	[Fact]
	public void Stage_record_keeps_best_time_and_kills_and_shares_wins_with_linked_stages()
	{
		Career_Data career = StoryCareer();
		StatCard_Stage_Story stage = StoryStage("S_Main"), invasion = StoryStage("S_Invasion"), side = StoryStage("S_Side");
		stage.Tier = 3;
		stage.LinkedStageVictory.Add(invasion);
		side.Tier = 5;
		side.Traits.Add(StatCard_Stage.StageTraits.SideMission);
		Career_Data.SetStagePlayed(stage, GameDifficulty.Normal, new StageSaveData(0f, 120f, 3), false);
		Career_Data.SetStagePlayed(stage, GameDifficulty.Normal, new StageSaveData(0f, 90f, 7), true);
		Assert.Equal("S_Main", career.record_LastStage);
		Career_Data.SetStagePlayed(side, GameDifficulty.Normal, new StageSaveData(0f, 10f, 1), true);
		Career_Data.SetStagePlayed(stage, GameDifficulty.Normal, new StageSaveData(0f, 100f, 5), true);
		StageSaveData record = career.ReturnStageDataByCard(stage);
		Assert.Equal(90f, record.bestTime);
		Assert.Equal(3, record.bestKills);
		Assert.Equal(3, record.timesPlayed);
		Assert.Equal(2, record.timesWon);
		Assert.True(career.HaveBeatenStage(invasion));
		Assert.Equal(3, career.highestTier);
		Assert.Equal("S_Side", career.record_LastStage);
	}

	static StatCard_Skill Skill(string name, XP.Types type, int cost, Catalog_Skills.SkillGroups group)
	{
		StatCard_Skill skill = Card<StatCard_Skill>(name);
		skill.SkillTree = Card<StatCard_SkillTree>(type + "Tree");
		skill.SkillTree.XP_Type = new[] { type };
		skill.SkillTree.Attributes = new[] { AttributeList.Strength, AttributeList.Dexterity };
		skill.SkillTree.Group = group;
		skill.PreReqSkills = new StatCard_Skill[0];
		skill.XP_Cost = cost;
		skill.CoreRank = 0;
		skill.SkillTree.CoreSkills.Add(skill);
		return skill;
	}

	static Char_Data Fighter()
	{
		Boot();
		Frames(2);
		StatCard_Character card = Card<StatCard_Character>("Fighter");
		card.CorpusBlocks = new[] { Card<StatCard_Corpus>("Hero") };
		return Char_Data.CreateCharacter(card);
	}

	// The skills window as the profile screen holds it, with the templates its icons are cloned from.
	static UI_Skills SkillsWindow(Char_Data fighter)
	{
		root = new GameObject("SkillsWindow");
		UI_Skills window = root.AddComponent<UI_Skills>();
		window.LinkToUIProfile(UI<UI_Profile>("Profile"));
		window.valueTitle = UI<Text>("WindowTitle");
		foreach (XP.Types type in new[] { XP.Types.Unarmed, XP.Types.Melee, XP.Types.Ranged, XP.Types.Acrobatic })
			EngineLoop.Assets["Stats/XP/" + type] = Card<StatCard_XP>(type.ToString());
		window.skillIconRef = Refs(texts: 3, images: 3);
		window.skillIconRef.Colors = new List<Color> { Color.red, Color.green };
		window.skillIconRef.Transforms = new List<RectTransform> { UI<RectTransform>("Owned"), UI<RectTransform>("Unfinished") };
		window.skillIconRef.Buttons = new List<Button> { window.skillIconRef.gameObject.AddComponent<Button>() };
		window.rectCostIcon = UI<RectTransform>("Cost");
		Image icon = UI<Image>("Icon");
		icon.gameObject.AddComponent<RectTransform>();
		icon.transform.SetParent(window.rectCostIcon, false);
		UI<Text>("Value").transform.SetParent(icon.transform, false);
		window.XPIconRef = Refs(texts: 1, images: 1);
		window.attributeBuy = Refs();
		UI_Ref_Storage attribute = Refs(texts: 1);
		window.attributeBuy.Buttons = new List<Button> { attribute.gameObject.AddComponent<Button>() };
		window.skillName = UI<Text>("Name");
		window.skillType = UI<Text>("Type");
		window.skillTier = UI<Text>("Tier");
		window.skillDescription = UI<Text>("Description");
		window.skillInstructions = UI<Text>("Instructions");
		window.skillAttributeGain = UI<Text>("Gain");
		window.skillImage = UI<Image>("SkillImage");
		window.skillBGs = new Image[0];
		window.rectPrereqName = UI<Text>("Prereq").gameObject.AddComponent<RectTransform>();
		window.skillBuyButton = UI<Button>("Buy");
		root = null;
		window.PrepIcons();
		return window;
	}

	// Job 10: learning a ready skill from the skills window spends its XP, raises the level and offers an attribute
	// increase (+2 from the character's focus tree); picking the attribute applies it.
	[Fact]
	public void Stage_skills_learn_spends_xp_levels_up_and_applies_attribute()
	{
		Char_Data fighter = Fighter();
		StatCard_Skill skill = Skill("Haymaker", XP.Types.Melee, 100, Catalog_Skills.SkillGroups.Melee);
		fighter.Skill_Focus = Catalog_Skills.SkillGroups.Melee;
		fighter.GiveXP(XP.Types.Melee, 150);
		fighter.CalculateLevel();
		UI_Skills window = SkillsWindow(fighter);
		window.UpdateMe_CharacterRefresh(fighter);
		UI_Skills.SkillIcon icon = UI_Skills.SkillIcon.NewIcon(skill, UI_Skills.SkillIcon.StepsOfOwnership.Ready);
		window.ClickIcon(icon.myButton);
		Assert.True(window.skillBuyButton.interactable);

		window.ClickLearn();
		Assert.Contains("Haymaker", fighter.mySkillCards);
		Assert.Equal(50, fighter.myXP[XP.Types.Melee].current);
		Assert.Equal(2, fighter.myLevel);
		Assert.True(window.myAttributeMenu.gameObject.activeSelf);
		int strength = fighter.myAttributes.ContainsKey(AttributeList.Strength) ? fighter.myAttributes[AttributeList.Strength] : 0;
		Button strengthButton = null;
		foreach (var pair in window.myAttributeMenu.listButtons) if (pair.Value == AttributeList.Strength) strengthButton = pair.Key;
		window.ClickAttribute(strengthButton);
		Assert.Equal(strength + 2, fighter.myAttributes[AttributeList.Strength]);
		Assert.Empty(fighter.pendingAttributeIncrease);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 10: the skill catalog is built past a core skill that keeps the card's default empty prerequisite slot.
	[Fact]
	public void Stage_skills_catalog_skips_an_empty_prerequisite_slot()
	{
		Boot();
		StatCard_Skill skill = Skill("Jab", XP.Types.Unarmed, 100, Catalog_Skills.SkillGroups.Unarmed);
		skill.PreReqSkills = new StatCard_Skill[1];
		EngineLoop.Assets["Stats/Skill/Core/Jab"] = skill;
		Catalog_Skills.DefineAllSkillPrerequisites();
		Assert.Empty(Catalog_Skills.skillsByPrereq_Core[skill]);
		Assert.Contains(Catalog_Skills.coreSkillsByGroup[Catalog_Skills.SkillGroups.Unarmed], o => o.myCard == skill);
		EngineLoop.Assets.Remove("Stats/Skill/Core/Jab");
		Catalog_Skills.DefineAllSkillPrerequisites();
	}

	// BuySkill refuses a skill the character cannot afford or already owns, and a weakness-tree skill queues no
	// attribute increase.
	[Fact]
	public void Stage_skills_buy_refuses_short_xp_and_repeats_and_weakness_gives_no_attribute()
	{
		Char_Data fighter = Fighter();
		StatCard_Skill skill = Skill("Dodge", XP.Types.Acrobatic, 100, Catalog_Skills.SkillGroups.Acrobatic);
		fighter.Skill_Weakness = Catalog_Skills.SkillGroups.Acrobatic;
		fighter.GiveXP(XP.Types.Acrobatic, 99);
		Assert.False(Catalog_Skills.BuySkill(fighter, skill, true, true, true, false));
		Assert.DoesNotContain("Dodge", fighter.mySkillCards);
		fighter.GiveXP(XP.Types.Acrobatic, 101);
		Assert.True(Catalog_Skills.BuySkill(fighter, skill, true, true, true, false));
		Assert.False(Catalog_Skills.BuySkill(fighter, skill, true, true, true, false));
		Assert.Equal(100, fighter.myXP[XP.Types.Acrobatic].current);
		Assert.True(fighter.pendingAttributeIncrease == null || fighter.pendingAttributeIncrease.Count == 0);
	}

	// Job 11: buying a headquarters upgrade charges the career's cash, raises its arena rank and switches the
	// level's objects; a level the career cannot afford is refused without charge.
	[Fact]
	public void Stage_headquarters_upgrade_charges_cash_and_raises_rank()
	{
		Char_Data boss = Fighter();
		boss.myCash = 500;
		Career_Data career = Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Arena, new[] { boss }), false);
		SceneBuilder.GameCamera();
		SceneBuilder.PopupPrefab();
		GameObject built = new GameObject("Bunks"), scaffold = new GameObject("Scaffold");
		Headquarters_Upgradeable bunks = new GameObject("BunkUpgrade").AddComponent<Headquarters_Upgradeable>();
		bunks.myUpgradeValue = Headquarters_Upgradeable.UpgradeValues.HirelingCap;
		bunks.myUpgrades = new List<Headquarters_Upgradeable.UpgradeLevel>
		{
			new Headquarters_Upgradeable.UpgradeLevel { Cost = 300, OnObjects = new List<GameObject> { built }, OffObjects = new List<GameObject> { scaffold }, PoofObjects = new List<GameObject>() },
			new Headquarters_Upgradeable.UpgradeLevel { Cost = 400, OnObjects = new List<GameObject>(), OffObjects = new List<GameObject>(), PoofObjects = new List<GameObject>() },
		};
		Frames(2);
		Assert.False(built.activeSelf);

		Assert.True(bunks.PurchaseUpgrade());
		Assert.Equal(200, boss.myCash);
		Assert.Equal(1, career.arenaStats.Rank_Hireling_OwnMax);
		Assert.True(built.activeSelf);
		Assert.False(scaffold.activeSelf);
		Assert.False(bunks.PurchaseUpgrade());
		Assert.Equal(200, boss.myCash);
		Assert.Equal(1, career.arenaStats.Rank_Hireling_OwnMax);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A buff that alters its bonus sets the amount; altering it again does not add up.
	[Fact]
	public void Stage_bonus_alter_sets_the_amount()
	{
		Char_Data boss = Fighter();
		Bonus_Manager.Bonus bonus = Bonus_Manager.GiveBonus(boss, BonusType.MaxHirelingLevel, 2f, false, boss);
		Bonus_Manager.AlterBonus(boss, bonus, 5f);
		Bonus_Manager.AlterBonus(boss, bonus, 5f);
		Assert.Equal(15f, Bonus_Manager.ReturnValueWithBonus(boss, BonusType.MaxHirelingLevel, 10f));
		Bonus_Manager.RemoveBonuses(boss, boss);
		Assert.Equal(10f, Bonus_Manager.ReturnValueWithBonus(boss, BonusType.MaxHirelingLevel, 10f));
	}

	// Job 12: with Steam off, saves stay local (under the last known Steam user's folder), nothing goes to or comes
	// from the cloud, and achievements and stats are neither set nor read.
	[Fact]
	public void Stage_cloud_saves_and_achievements_stay_local_with_steam_off()
	{
		Boot();
		Frames(2);
		string lastUser = Game_Manager.gameOptions.lastSteamID;
		Game_Manager.gameOptions.lastSteamID = "1234";
		Career_Data career = Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Story), true);
		Game_Manager.gameOptions.lastSteamID = lastUser;
		Assert.False(Saves_SteamCloud.CloudSavesOn);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "1234", "Careers", "Story", career.uniqueID + ".car")));
		Saves_SteamCloud.PullAllCloudSaves();
		Assert.False(Saves_SteamCloud.HaveSaveDiscrepencies);

		Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Mag_1);
		Steam_Achievements.AddStat(Steam_Achievements.MPN_Stats.Kills_Total, 5);
		Assert.False(Steam_Achievements.HaveAchievement(Steam_Achievements.MPN_Achievements.Defeat_Mag_1));
		Assert.Equal(0, Steam_Achievements.GetStat(Steam_Achievements.MPN_Stats.Kills_Total));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
