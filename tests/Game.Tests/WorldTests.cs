using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// World: scripted events, mission and arena waves, rooms and areas, cutscenes (jobs 31-35).
public class WorldTests : GameTest
{
	static Event_System.Condition Condition(Event_Ticket t, ConditionTypes type, string s1 = null, int amount = 1)
	{
		var c = Event_System.CreateCondition(type, t);
		c.myParameters.String1 = s1;
		c.myParameters.Amount = amount;
		return c;
	}

	static Event_Manager Events(params Event_Ticket[] tickets)
	{
		Event_Manager.ResetGlobalValues();
		var cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		cluster.AllEvents.AddRange(tickets);
		var go = new GameObject("Event_Manager");
		go.SetActive(false);
		go.AddComponent<Event_Manager>().LocalEvents = cluster;
		go.SetActive(true);
		return go.GetComponent<Event_Manager>();
	}

	static void Start()
	{
		Boot();
		Frames(2);
		Squad_Main.ClearAllSquads();
	}

	// Job 31: a global int reaching its goal fires the event, whose action sets a global bool.
	[Fact]
	public void Event_fires_when_global_condition_is_met()
	{
		Start();
		var ticket = new Event_Ticket { Name = "OpenDoor" };
		var keys = Condition(ticket, ConditionTypes.IntegerIs, "keys");
		keys.myParameters.Int2 = 2;
		var act = Event_System.CreateAction(ActionTypes.BooleanSet, ticket);
		act.myParameters.String1 = "door";
		act.myParameters.myBoolOp = PriteVan.BoolOps.True;
		Event_Manager manager = Events(ticket);

		Event_Manager.SetGlobalValue_Int("keys", 1, PriteVan.MathOps.Add);
		Frames(2);
		Assert.False(Event_Manager.GetGlobalValue_Boolean("door"));
		Event_Manager.SetGlobalValue_Int("keys", 1, PriteVan.MathOps.Add);
		Frames(3);
		Assert.True(Event_Manager.GetGlobalValue_Boolean("door"));
		Assert.Empty(manager.allEvents);
	}

	// Job 31: an event's slow-motion action, given a time scale, slows time down.
	[Fact]
	public void Slow_motion_action_with_a_scale_slows_time()
	{
		Start();
		var act = Event_System.CreateAction(ActionTypes.SlowMo, new Event_Ticket { Name = "Slow" });
		act.myParameters.Int1 = 50;
		Event_ActionFunctions.Act_SlowMo(act);
		Frames(2);
		Assert.True(Time.timeScale < 1f && Game_Manager.AmSlowMo(), "time scale " + Time.timeScale);
	}

	// A repeating tracked event fires on every Amount-th report and starts counting afresh.
	[Fact]
	public void Repeating_tracked_event_fires_each_time_its_count_is_reached()
	{
		Start();
		var ticket = new Event_Ticket { Name = "Tick", RepeatEvent = true };
		Condition(ticket, ConditionTypes.TrackedEvent, "bell", 2);
		var act = Event_System.CreateAction(ActionTypes.IntegerSet, ticket);
		act.myParameters.String1 = "rings";
		act.myParameters.Int1 = 1;
		act.myParameters.myMathOp = PriteVan.MathOps.Add;
		Events(ticket);

		for (int i = 0; i < 5; i++)
			Event_Manager.CheckCondition(ConditionTypes.TrackedEvent, new Parameters_ConditionCheck("bell") { AmountChange = 1 });
		Frames(8);
		Assert.Equal(2, Event_Manager.GetGlobalValue_Int("rings"));
	}

	// A dynamic-method action runs a public static method of a game class, and of no class outside the game.
	[Fact]
	public void Dynamic_method_action_runs_static_methods_of_game_classes_only()
	{
		Start();
		var ticket = new Event_Ticket { Name = "Run" };
		Condition(ticket, ConditionTypes.TrackedEvent, "go");
		var game = Event_System.CreateAction(ActionTypes.RunDynamicMethod, ticket);
		game.myParameters.Location = "Event_Manager";
		game.myParameters.String1 = "SetGlobalValue_Int";
		game.myParameters.String2 = "'ran', 1, PriteVan.MathOps.Add";
		var other = Event_System.CreateAction(ActionTypes.RunDynamicMethod, ticket);
		other.myParameters.Location = "System.Environment";
		other.myParameters.String1 = "SetEnvironmentVariable";
		other.myParameters.String2 = "'DYNAMIC_RAN', 'yes'";
		Events(ticket);

		Event_Manager.CheckCondition(ConditionTypes.TrackedEvent, new Parameters_ConditionCheck("go") { AmountChange = 1 });
		Frames(3);
		Assert.Equal(1, Event_Manager.GetGlobalValue_Int("ran"));
		Assert.Null(System.Environment.GetEnvironmentVariable("DYNAMIC_RAN"));
	}

	// A failing checkpoint condition stops the check, so a later tracked condition gains nothing.
	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 1)]
	public void Checkpoint_condition_holds_back_later_progress(bool checkpoint, int expected)
	{
		Start();
		var ticket = new Event_Ticket { Name = "Gate" };
		var gate = Condition(ticket, ConditionTypes.BooleanIs, "gate");
		gate.myParameters.Bool1 = true;
		gate.CheckpointCondition = checkpoint;
		Condition(ticket, ConditionTypes.TrackedEvent, "step", 5);
		Event_Manager manager = Events(ticket);

		Event_Manager.CheckCondition(ConditionTypes.TrackedEvent, new Parameters_ConditionCheck("step") { AmountChange = 1 });
		Frames(2);
		Assert.Equal(expected, manager.allEvents[0].Conditions[1].Amount_Progress);
	}

	static StatCard_Character Grunt()
	{
		var card = ScriptableObject.CreateInstance<StatCard_Character>();
		card.name = card.ShortName = "Grunt";
		card.CorpusBlocks = new[] { ScriptableObject.CreateInstance<StatCard_Corpus>() };
		return card;
	}

	static WaveSpawn Wave(StatCard_Character card, int total)
	{
		var spawn = new WaveSpawn { MaxSquadSize = 4 };
		spawn.UnitTypes.Add(new WaveCharacter { Type = card, Total = total });
		return spawn;
	}

	// Kills every unit of the tandem's current wave the way Combatant_Base.KillMe reports a death.
	static void ClearCurrentWave(Wave_Tandem tandem)
	{
		WaveContainer wave = tandem.myWaves[0];
		while (wave.remainingSquads.Count > 0)
		{
			Squad_Main squad = wave.ReturnNextSquadAndRemove();
			foreach (Char_Data data in new List<Char_Data>(squad.myRoster))
			{
				var go = new GameObject(data.myName);
				go.SetActive(false);
				var dude = go.AddComponent<Combatant_Character>();
				dude.myData = data;
				dude.myWave = wave;
				squad.BroadcastDeath(data);
				Wave_Manager.CharacterKilled(dude);
			}
		}
	}

	// Job 32: waves are generated into squads, and clearing one brings on the next. (A mission tandem also drives
	// the stage HUD's kill counter, UI_Game, which this test does not build.)
	[Fact]
	public void Mission_wave_cleared_advances_to_the_next()
	{
		Start();
		Events();
		var go = new GameObject("Wave_Manager");
		go.AddComponent<Wave_Manager>();
		Wave_Tandem tandem = Wave_Manager.GiveWaves(new[] { Wave(Grunt(), 5), Wave(Grunt(), 2) }, Factions.Enemy, null, Wave_Manager.TandemTypes.NewTandem, null, AI_Wakeup.AlertStatus.Alert);
		Assert.Equal(2, tandem.myWaves.Count);
		Assert.Equal(5, tandem.ReturnKillsRemaining());
		Wave_Manager.BeginWaves(tandem);
		Wave_Manager.currentManager.SpawningPaused = true;

		ClearCurrentWave(tandem);
		Assert.Equal(1, tandem.wavesComplete);
		Assert.Equal(2, tandem.ReturnKillsRemaining());
	}

	// Job 32: a wave of eight unit types (more than the debug string's seven colours) still generates all its units.
	[Fact]
	public void Wave_with_eight_unit_types_generates_every_unit()
	{
		Start();
		WaveSpawn spawn = Wave(Grunt(), 1);
		for (int i = 0; i < 7; i++)
			spawn.UnitTypes.Add(new WaveCharacter { Type = Grunt(), Total = 1 });
		int units = 0;
		foreach (Squad_Main squad in Wave_Generator.GenerateWave(spawn, Factions.Enemy, AI_Wakeup.AlertStatus.Alert))
			units += squad.myRoster.Count;
		Assert.Equal(8, units);
	}

	// Job 32: a unit type whose card has no short name (the card default) still generates its units.
	[Fact]
	public void Wave_of_a_card_without_short_name_generates_its_units()
	{
		Start();
		StatCard_Character grunt = Grunt();
		grunt.ShortName = "";
		int units = 0;
		foreach (Squad_Main squad in Wave_Generator.GenerateWave(Wave(grunt, 2), Factions.Enemy, AI_Wakeup.AlertStatus.Alert))
			units += squad.myRoster.Count;
		Assert.Equal(2, units);
	}

	// Job 32: a weapon stock of four drawn from a three-weapon loadout arms four of six units, not six.
	[Fact]
	public void Wave_weapon_stock_holds_its_count_past_one_loadout()
	{
		Start();
		WaveSpawn spawn = Wave(Grunt(), 6);
		var loadout = ScriptableObject.CreateInstance<StatCard_Loadout>();
		for (int i = 0; i < 3; i++)
			loadout.WeaponsStockpile.Add(SceneBuilder.Melee("Bat" + i, WeaponCategories.Melee));
		spawn.WeaponStock.Add(new WeaponLoadout { Loadout = loadout, Count = 4 });
		int armed = 0;
		foreach (Squad_Main squad in Wave_Generator.GenerateWave(spawn, Factions.Enemy, AI_Wakeup.AlertStatus.Alert))
			foreach (Char_Data data in squad.myRoster)
				armed += data.ReturnHoldingAnyItem_MainHand() ? 1 : 0;
		Assert.Equal(4, armed);
	}

	// Job 32: with no path node near the player, a wave's units come in through a door of the player's room.
	[Fact]
	public void Mission_wave_spawns_through_a_door_when_the_player_has_no_node()
	{
		Room_Main room = Stage(open: false);
		Entrance_Base door = Door(room, "Door", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Open(room);
		PopupPrefab(UI_Popup.PopupType.Alert);
		Controller_Base.PlayerOne = Spawn(room, "Player", Vector3.zero, Factions.Player);
		Events();
		new GameObject("Wave_Manager").AddComponent<Wave_Manager>();
		StatCard_Character grunt = CharacterCard("Grunt");
		grunt.ShortName = "Grunt";
		Wave_Tandem tandem = Wave_Manager.GiveWaves(new[] { Wave(grunt, 1) }, Factions.Enemy, null, Wave_Manager.TandemTypes.NewTandem, null, AI_Wakeup.AlertStatus.Alert);
		Wave_Manager.BeginWaves(tandem);
		Frames(30);

		Assert.Same(door, new List<Char_Data>(tandem.activeSquads[0].myRoster)[0].ReturnMyCombatant().lastEntrance);
		NoExceptions();
	}

	// Job 33: the player starts an arena wave from the stage's sequence; clearing it pays out and readies the next.
	[Fact]
	public void Arena_wave_cleared_ends_the_run_of_that_wave()
	{
		Start();
		Events();
		new GameObject("Wave_Manager").AddComponent<Wave_Manager>();
		var hud = new GameObject("UI_Game");
		hud.SetActive(false);
		UI_Game.currentUI_Game = hud.AddComponent<UI_Game>();
		UI_Game.currentUI_Game.Kills = hud.AddComponent<Text>();
		UI_Game.currentUI_Game.KillsPlus = hud.AddComponent<Text>();
		UI_Game.currentUI_Game.GameDifficulty = hud.AddComponent<Text>();
		UI_Game.currentUI_Game.CombatLock = hud.AddComponent<Animator>();
		var room = new GameObject("Arena");
		room.SetActive(false);
		Cam_Main.currentRoom = room.AddComponent<Room_Main>();
		var stage = ScriptableObject.CreateInstance<StatCard_Stage_Arena>();
		var sequence = new Arena_Wave_Sequence { TotalWaves = 2, Bosses = new SingleCharacter[0] };
		sequence.Units = new[] { new WaveCharacter_Arena { UnitType = new WaveCharacter { Type = Grunt(), Total = 3 } } };
		stage.WaveSequences.Add(sequence);
		Stage_Manager.currentStage = stage;
		Arena_Manager.SetCurrentCheckpoint(0);
		Arena_Manager.StageStart();

		Arena_Manager.PlayerStartsWave();
		Assert.True(Arena_Manager.WavesActive());
		Wave_Tandem tandem = Wave_Manager.currentManager.TandemsToSpawn[0];
		Assert.Equal(3, tandem.ReturnKillsRemaining());
		Wave_Manager.currentManager.SpawningPaused = true;
		ClearCurrentWave(tandem);
		Wave_Manager.currentManager.SpawningPaused = false;
		Frames(90);
		Assert.False(Arena_Manager.WavesActive());
		Assert.False(Arena_Manager.SafeToQuit());
		Assert.Empty(Wave_Manager.currentManager.TandemsToSpawn);
	}

	// Job 33: a boss-only arena wave (its units come to zero) builds a squad for the boss, also where the unit's card
	// has no short name (the card default).
	[Fact]
	public void Arena_wave_with_only_a_boss_spawns_the_boss()
	{
		Start();
		Events();
		new GameObject("Wave_Manager").AddComponent<Wave_Manager>();
		var room = new GameObject("Arena");
		room.SetActive(false);
		Cam_Main.currentRoom = room.AddComponent<Room_Main>();
		var stage = ScriptableObject.CreateInstance<StatCard_Stage_Arena>();
		var sequence = new Arena_Wave_Sequence { TotalWaves = 1, Bosses = new[] { new SingleCharacter { Type = Grunt() } } };
		StatCard_Character unnamed = Grunt();
		unnamed.ShortName = "";
		sequence.Units = new[] { new WaveCharacter_Arena { UnitType = new WaveCharacter { Type = unnamed, Total = 0 } } };
		stage.WaveSequences.Add(sequence);
		Stage_Manager.currentStage = stage;
		Arena_Manager.SetCurrentCheckpoint(0);
		Arena_Manager.StageStart();

		Arena_Manager.PlayerStartsWave();
		Assert.Equal(1, Wave_Manager.currentManager.TandemsToSpawn[0].ReturnKillsRemaining());
	}
}
