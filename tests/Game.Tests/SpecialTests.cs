using System;
using System.Collections.Generic;
using System.Reflection;
using SpecialEvents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Popups, narration, the HUD (job 38); slasher quest, curse, spawn randomizer (job 39); using an interactive (job 37).
public class SpecialTests : GameTest
{
	// Job 38: a bonus popup floats between the camera and its source, shows its text and ends after its lifespan.
	[Fact]
	public void Popup_ShowsTextThenEndsAfterLifespan()
	{
		Room_Main room = Stage();
		GameObject prefab = PopupPrefab(UI_Popup.PopupType.Bonus);
		GameObject source = Child(room.gameObject, "Source", 3, 1, 2);

		Popup.Popup_Base popup = UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, source.transform, null, null, "+5 XP", 30, 1, Vector3.up);
		Assert.IsType<Popup.Popup_Bonus>(popup);
		Assert.Equal("+5 XP", popup.myPopup.myText.text);
		Vector3 toSource = (source.transform.position - Cam_Main.gameCam.myTransform.position).normalized;
		Vector3 toPopup = (popup.transform.position - Cam_Main.gameCam.myTransform.position).normalized;
		Assert.True(Vector3.Angle(toSource, toPopup) < 5f);
		Frames(10);
		Assert.True(popup);
		Frames(40);
		Assert.False(popup);
		NoExceptions();
	}

	static UI_Narration NarrationPrefab()
	{
		GameObject prefab = Asset("UI_Narration");
		prefab.AddComponent<Canvas>();
		UI_Narration n = prefab.AddComponent<UI_Narration>();
		n.NoIconTextures.Add(new Texture2D(4, 4));
		n.myRefs = Fill(Child(prefab, "Refs").AddComponent<UI_Ref_Storage>(), 0);
		Fill(n);
		EngineLoop.Assets["UI/UI_Narration"] = prefab;
		Cam_UI camUI = new GameObject("UICam").AddComponent<Cam_UI>();
		camUI.myCam = camUI.gameObject.AddComponent<Camera>();
		camUI.QuadrantAnimator = camUI.gameObject.AddComponent<Animator>();
		camUI.enabled = false;
		return n;
	}

	// Job 38: narration shows queued lines in turn, each for its timed span, and closes once the last line's
	// closing animation ends.
	[Fact]
	public void Narration_ShowsLinesInTurnThenCloses()
	{
		Stage();
		NarrationPrefab();
		StatCard_Chatter chatter = Card<StatCard_Chatter>("Chatter");
		chatter.Size = 4;
		UI_Narration.NarrationEntry first = UI_Narration.NarrateLine(chatter, "Boss", "Get moving.", VoiceTypes.Pain);
		UI_Narration.NarrationEntry second = UI_Narration.NarrateLine(chatter, "Boss", "Now!", VoiceTypes.Pain);
		Assert.True(UI_Narration.ReturnNarrationRunning(first));
		Assert.False(UI_Narration.ReturnNarrationRunning(second));
		UI_Narration canvas = UnityEngine.Object.FindObjectOfType<UI_Narration>();
		Assert.Equal(31, canvas.myRefs.Text[1].fontSize);

		Frames(300);
		Assert.True(first.amComplete);
		Assert.True(UI_Narration.ReturnNarrationRunning(second));
		Assert.Equal("Now!", canvas.myRefs.Text[1].text);
		Frames(300);
		Assert.True(second.amComplete);
		// The closing animation's event, as the engine calls it.
		typeof(UI_Narration).GetMethod("EntryIsDoneEnding", BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes).Invoke(canvas, null);
		Frames(2);
		Assert.False(UI_Narration.NarrationIsPlaying());
		Assert.False(canvas);
		NoExceptions();
	}

	// The stage's HUD (UI_Game) with the parts its Awake and Start read, woken.
	static UI_Game Hud()
	{
		GameObject hud = new GameObject("UI_Game");
		hud.SetActive(false);
		UI_Game ui = hud.AddComponent<UI_Game>();
		ui.prefab_PlayerStats = Fill(Child(hud, "PlayerStats").AddComponent<UI_Game_PlayerStats>());
		ui.BossfightPrefab = Fill(Child(Child(hud, "Bosses"), "Boss").AddComponent<UI_Ref_Storage>());
		ui.myCamUI = Child(hud, "CamUI").AddComponent<Cam_UI>();
		ui.myCamUI.QuadrantAnimator = ui.myCamUI.gameObject.AddComponent<Animator>();
		ui.myCamUI.enabled = false;
		Fill(ui, 2);
		hud.SetActive(true);
		return ui;
	}

	// Job 38: the HUD shows one notification at a time, hides it after its run and shows the next after a gap.
	[Fact]
	public void Hud_ShowsNotificationsOneAtATime()
	{
		Stage();
		Game_Manager.MapLoadedReadyAndCutscenesComplete = true;
		UI_Game ui = Hud();
		Frames(100);

		UI_Game.NewNotification("Door unlocked");
		UI_Game.NewNotification("Alarm!");
		Assert.True(ui.NotificationPrefab.gameObject.activeSelf);
		Assert.Equal("Door unlocked", ui.NotificationPrefab.Text[0].text);
		Assert.Single(ui.PendingNotifications);
		Frames(250);
		Assert.False(ui.NotificationPrefab.gameObject.activeSelf);
		Frames(80);
		Assert.True(ui.NotificationPrefab.gameObject.activeSelf);
		Assert.Equal("Alarm!", ui.NotificationPrefab.Text[0].text);
		Assert.Empty(ui.PendingNotifications);
		NoExceptions();
	}

	// Job 38: a mission's HUD panel grows open, and once the mission ends it shrinks away and is removed.
	[Fact]
	public void Hud_MissionPanelClosesWhenMissionEnds()
	{
		Stage();
		UI_Game ui = Hud();
		Frames(2);

		SubClass.MissionPanel panel = UI_Game.NewMissionPanel(new Mission_Manager.MissionProgressTracker(null));
		Frames(200);
		Assert.True(panel.transform.localScale.x > 0.99f);
		panel.EndMission();
		Frames(200);
		Assert.False(panel);
		NoExceptions();
	}

	// Job 37: a character uses an instant interactive: its purpose completes and its completion action runs once.
	[Fact]
	public void Interactive_TryUseMeCompletesPurpose()
	{
		Room_Main room = Stage();
		PopupPrefab(UI_Popup.PopupType.ProgressBar);
		Combatant_Character user = Spawn(room, "User", Vector3.zero, Factions.Player);
		GameObject go = Child(room.allInteract, "Lever", 1);
		go.SetActive(false);
		Interactive_Main lever = go.AddComponent<Interactive_Main>();
		lever.allPurposes.Add(new InteractivePurpose { Get_TextUse = "Pull", Get_TimeGoal = 0 });
		int done = 0;
		lever.CompletionAction += (u, o) => { if (u == user) done++; };
		go.SetActive(true);
		Frames(2);

		lever.TryUseMe(user);
		Frames(2);
		Assert.Equal(1, done);
		Assert.False(lever.HaveActivePurpose());
		lever.TryUseMe(user);
		Assert.Equal(1, done);
		NoExceptions();
	}

	// Job 37: a breakable target that takes only unarmed users takes an unarmed character.
	[Fact]
	public void Target_taking_only_unarmed_users_takes_an_unarmed_one()
	{
		Room_Main room = Stage();
		Combatant_Character user = Spawn(room, "User", Vector3.zero, Factions.Player);
		GameObject go = Child(room.allInteract, "Crate", 1);
		Interactive_Target crate = go.AddComponent<Interactive_Target>();
		crate.AllowSources = true;
		crate.DamageSources.Add(DamageSource.Unarmed);
		Frames(2);
		Assert.True(user.AmUnarmed);
		Assert.True(crate.UserIsValid(user));
		NoExceptions();
	}

	// Job 39: a spawn randomizer sends its squads, within their points budget, in through its
	// entrance, until it has its total.
	[Fact]
	public void SpawnRandomizer_SendsSquadsThroughEntrance()
	{
		Room_Main room = Stage(open: false);
		Entrance_Base entrance = Door(room, "Door", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Open(room);
		GameObject go = Child(room.allEvents, "Randomizer");
		go.SetActive(false);
		Spawn_Randomizer rand = go.AddComponent<Spawn_Randomizer>();
		rand.Faction = Factions.Enemy;
		rand.StartAlert = AI_Wakeup.AlertStatus.Patrol;
		rand.ShoppingList.AddRange(new[] { CharacterCard("Grunt", 2), CharacterCard("Brute", 6) });
		rand.SpendingLimit = 8;
		rand.MinMaxUnitsPerSquad = new Vector2(3, 3);
		rand.SecondsBetweenSpawns = 1;
		rand.ChanceUseDefault = 1;
		rand.SpawnEntrances.Add(entrance);
		go.SetActive(true);
		Frames(600);

		List<Squad_Main> squads = new List<Squad_Main>(Squad_Main.allSquadsByFaction[Factions.Enemy]).FindAll(s => s.myRandomizer == rand);
		Assert.Equal(2, squads.Count);
		foreach (Squad_Main s in squads)
		{
			Assert.Equal(3, s.myRoster.Count);
			Assert.True(new List<Char_Data>(s.myRoster).FindAll(d => d.myCard.Level == 6).Count <= 1);
		}
		NoExceptions();
	}

	// Job 39: a curse in the hub sends, after its wait, as many characters as SpawnCount lacks beyond those it has
	// adopted and that still live; it ends when the player leaves the hub.
	[Fact]
	public void Curse_SpawnsShortfallAndEndsOutsideHub()
	{
		Room_Main room = Stage();
		PopupPrefab(UI_Popup.PopupType.Image);
		Combatant_Character player = Spawn(room, "Player", Vector3.zero, Factions.Player);
		Controller_Base.PlayerOne = player;
		StatCard_Stage hub = Card<StatCard_Stage>("Hub");
		hub.AmHub = true;
		Stage_Manager.currentStage = hub;
		GameObject spawner = Child(room.allCharacters, "Adopted", 3);
		spawner.SetActive(false);
		Char_DataAssigner adopted = spawner.AddComponent<Char_DataAssigner>();
		adopted.myType = CharacterCard("Bandit");
		adopted.myControlType = Controller_Base.ControllerType.Empty;
		spawner.SetActive(true);
		GameObject go = new GameObject("Curse");
		go.SetActive(false);
		Cursed_Spawner curse = go.AddComponent<Cursed_Spawner>();
		curse.SpawnDudes = new[] { CharacterCard("Cultist") };
		curse.SpawnCount = new Vector2Int(3, 3);
		curse.WaitToSpawn_Seconds = new Vector2(1, 1);
		curse.AdoptAsMine.Add(adopted);
		go.SetActive(true);
		Frames(40);
		Assert.Same(curse, Cursed_Spawner.currentCurse);

		Frames(30);
		Squad_Main squad = new List<Squad_Main>(Squad_Main.allSquadsByFaction[Factions.Enemy]).Find(s => s.squadName.StartsWith("CurseSquad_"));
		Assert.Equal(2, squad.myRoster.Count);
		Stage_Manager.currentStage = null;
		Frames(60);
		Assert.False(Cursed_Spawner.CurseIsActive());
		NoExceptions();
	}

	// Job 39: the slasher quest loaded from a save resumes at the shrine stage, rolls the shrine; entering the shrine
	// rolls the graffiti objectives across the overworld scenes and moves on to the graffiti phase and its mission.
	[Fact]
	public void Slasher_LoadedQuestAdvancesAtShrine()
	{
		GameObject prefab = Asset("Slasher_Manager");
		Slasher_Manager manager = prefab.AddComponent<Slasher_Manager>();
		manager.Scenes_OverworldNames.AddRange(new[] { "Story_Hub_A", "Story_Hub_B", "Story_Hub_C" });
		manager.mySlasher = CharacterCard("Slasher");
		Room_Main room = Stage();
		EngineLoop.Assets["GameManagers/Slasher_Manager"] = prefab;
		Game_Manager.currentCareer = Career_Data.CreateCareer(GameModes.Story);
		new GameObject("Missions").AddComponent<Mission_Manager>();
		Combatant_Character hero = Spawn(room, "Hero", Vector3.zero, Factions.Player);

		QuestData saved = new QuestData(QuestData.QuestIDs.S3LF_Eater, Slasher_Manager.QUESTLOAD_LoadFromSave, Game_Manager.currentCareer, true);
		saved.SetProgress((int)Slasher_Manager.SlasherProgress.SLSHR_Shrine_1);
		Slasher_Manager.QUESTLOAD_LoadFromSave(saved);
		Assert.Equal(Slasher_Manager.SlasherProgress.SLSHR_Shrine_1, Slasher_Manager.activeProgress);
		Assert.Single(saved.FixedLocation_Scene);
		Assert.Contains(saved.FixedLocation_Scene[0], manager.Scenes_OverworldNames);

		Frames(1);
		Slasher_Manager.Toggleable_SlasherListener shrine = Array.Find(UnityEngine.Object.FindObjectsOfType<Slasher_Manager.Toggleable_SlasherListener>(), o => o.myType == Slasher_Manager.Toggleable_SlasherListener.SlasherToggles.Shrine);
		shrine.SetActivator(hero, null);
		shrine.SetState(true);
		Assert.Equal(Slasher_Manager.SlasherProgress.SLSHR_Phase2_GRAF, Slasher_Manager.activeProgress);
		Assert.Equal(5, saved.QuestObj_Scene.Count);
		Assert.All(manager.Scenes_OverworldNames, s => Assert.InRange(saved.QuestObj_Scene.FindAll(o => o == s).Count, 1, 2));
		Assert.True(Career_Data.CheckWorldChangeRecord(Slasher_Manager.SlasherProgress.SLSHR_Phase2_GRAF));
		Slasher_Manager.EndEvent();
		NoExceptions();
	}
}
