using System.Collections.Generic;
using Cutscene;
using UnityEngine;
using Xunit;
using static SceneBuilder;

// Rooms and areas (job 34) and cutscenes (job 35).
public class RoomTests : GameTest
{
	// A target dummy as a scene places it in the room's characters: it gives itself to the room on Start.
	static Automaton_Empty Dummy(Room_Main room, string serial)
	{
		GameObject g = Child(room.allCharacters, serial);
		g.tag = "Character";
		g.AddComponent<CapsuleCollider>();
		AnimController_Base anim = g.AddComponent<AnimController_Base>();
		anim.myChest = anim.myHead = g.transform;
		Automaton_Empty dummy = g.AddComponent<Automaton_Empty>();
		dummy.SerialNumber = serial;
		dummy.myFaction = Factions.Enemy;
		dummy.myController = new Controller_Base();
		return dummy;
	}

	// Job 34: a character in the room gives itself to it (room, serial); an area's purpose tracking its serial completes
	// when it enters, and the area, left without purposes, switches off.
	[Fact]
	public void Room_takes_characters_and_area_purpose_completes()
	{
		BootInto();
		Room_Main room = Room();
		Automaton_Empty dummy = Dummy(room, "Dummy1");
		Event_Area area = Area<Event_Area>(room);
		area.allPurposes.Add(new EventAreaPurpose { TrackThisType = EventAreaPurpose.TrackType.SerialNumber, Track_SerialNumber = "Dummy1" });
		room.gameObject.SetActive(true);
		Frames(2);
		Assert.Same(room, dummy.myRoom);
		Assert.True(room.CheckSerialInMe("Dummy1"));
		Assert.True(area.enabled);

		Assert.True(area.TriggerEnter(dummy.myCollider));
		Assert.True(area.CheckSerialInMe("Dummy1"));
		Assert.Empty(area.allPurposes);
		Assert.False(area.enabled);
		NoExceptions();
	}

	static T Area<T>(Room_Main room) where T : Event_Area
	{
		GameObject g = Child(room.allEvents, "Area");
		g.AddComponent<BoxCollider>();
		T area = g.AddComponent<T>();
		area.PlayerOnly = false;
		return area;
	}

	// Job 34, off-limits kind: a stray matching Teleport goes back in through a linked entrance; one matching only
	// Remove leaves the game.
	[Fact]
	public void Off_limits_area_returns_essentials_through_its_entrance_and_removes_the_rest()
	{
		Room_Main room = Stage(open: false);
		Entrance_Base door = Door(room, "Gate", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Event_Area_OffLimits area = Area<Event_Area_OffLimits>(room);
		area.Teleport = OffLimitZone.AffectCharacters.Essentials;
		area.Remove = OffLimitZone.AffectCharacters.Everyone;
		area.linkedEntrances.Add(door);
		Open(room);
		Combatant_Character vip = Spawn(room, "Vip", Vector3.zero), grunt = Spawn(room, "Grunt", new Vector3(2, 0, 0));
		vip.amEssential = true;

		Assert.True(area.TriggerEnter(vip.myCollider));
		Assert.True(area.TriggerEnter(grunt.myCollider));
		Frames(2);
		Assert.Same(door, vip.lastEntrance);
		Assert.True(Vector3.Distance(door.SpawnPoints[0].position, vip.Position) < 1f, vip.Position.ToString());
		Assert.False(grunt);
		NoExceptions();
	}

	// Job 34, dead-drop kind: the fall breaks a corpus block; a survivor is sent to the linked entrance, one the fall
	// kills dies there.
	[Fact]
	public void Dead_drop_sends_survivors_to_its_entrance_and_kills_the_rest()
	{
		Room_Main room = Stage(open: false);
		Entrance_Base door = Door(room, "Chute", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Event_Area_DeadDrop area = Area<Event_Area_DeadDrop>(room);
		area.linkedEntrances.Add(door);
		Open(room);
		StatCard_Character tough = CharacterCard("Tough");
		tough.CorpusBlocks = new[] { Card<StatCard_Corpus>("Flesh"), Card<StatCard_Corpus>("Guard") };
		Combatant_Character survivor = Spawn(room, tough, Vector3.zero), victim = Spawn(room, "Victim", new Vector3(2, 0, 0));

		Assert.True(area.TriggerEnter(survivor.myCollider));
		Assert.True(area.TriggerEnter(victim.myCollider));
		Frames(2);
		Assert.False(survivor.AmDead());
		Assert.True(survivor.MyCorpusTrack[1].amBroken && !survivor.MyCorpusTrack[0].amBroken);
		Assert.Same(door, survivor.lastEntrance);
		Assert.True(victim.AmDead());
		Assert.Null(victim.lastEntrance);
		NoExceptions();
	}

	// A purpose handed to an area at run time keeps its required count: it waits for the second occupant.
	[Fact]
	public void Cloned_purpose_waits_for_its_required_amount()
	{
		BootInto();
		Room_Main room = Room();
		Automaton_Empty a = Dummy(room, "DummyA"), b = Dummy(room, "DummyB");
		Event_Area area = Area<Event_Area>(room);
		room.gameObject.SetActive(true);
		Frames(2);
		var template = new EventAreaPurpose { TrackThisType = EventAreaPurpose.TrackType.Faction, Track_Faction = Factions.Enemy, RequiredAmount = 2 };
		area.AddPurpose(EventAreaPurpose.ClonePurpose(template));
		Assert.True(area.enabled);

		area.TriggerEnter(a.myCollider);
		Assert.Single(area.allPurposes);
		area.TriggerEnter(b.myCollider);
		Assert.Empty(area.allPurposes);
		NoExceptions();
	}

	// Job 34: a purpose with no timer, handed to an area that already holds its targets, completes at once.
	[Fact]
	public void Purpose_added_to_an_occupied_area_completes_at_once()
	{
		BootInto();
		Room_Main room = Room();
		Automaton_Empty a = Dummy(room, "DummyA"), b = Dummy(room, "DummyB");
		Event_Area area = Area<Event_Area>(room);
		room.gameObject.SetActive(true);
		Frames(2);
		area.TriggerEnter(a.myCollider);
		area.TriggerEnter(b.myCollider);
		area.AddPurpose(new EventAreaPurpose { TrackThisType = EventAreaPurpose.TrackType.Faction, Track_Faction = Factions.Enemy });
		Assert.Empty(area.allPurposes);
		NoExceptions();
	}

	// A room's path nodes are registered by their serial once, when the room wakes.
	[Fact]
	public void Room_point_registers_its_serial_once()
	{
		BootInto();
		Room_Main room = Room();
		Child(room.allWaypoints, "Node").AddComponent<Path_Node>().SerialNumber = "NodeOnce";
		room.gameObject.SetActive(true);
		Frames(2);
		Assert.Single(Event_Manager.ReturnObjectsBySerial("NodeOnce"));
		NoExceptions();
	}

	// Job 34, spawn kind: the player squad entering once releases the linked spawners one per interval, then the area
	// shuts itself.
	[Fact]
	public void Spawn_area_releases_spawners_in_turn_for_the_player_squad()
	{
		BootInto();
		Room_Main room = Room();
		GameObject g = Child(room.allEvents, "SpawnArea");
		g.AddComponent<BoxCollider>();
		Event_Area_Spawn area = g.AddComponent<Event_Area_Spawn>();
		area.timeBetweenSpawns = 30;
		var spawners = new List<DataAssigner>();
		for (int i = 0; i < 2; i++)
		{
			GameObject s = Child(room.allCharacters, "Spawner" + i);
			s.SetActive(false);
			DataAssigner d = s.AddComponent<DataAssigner>();
			d.SpawnEnabled = false;
			spawners.Add(d);
		}
		area.LinkedSpawners.AddRange(spawners);
		room.gameObject.SetActive(true);
		Frames(2);

		GameObject hero = new GameObject("Hero") { tag = "Character" };
		hero.SetActive(false);
		Combatant_Base dude = hero.AddComponent<Combatant_Character>();
		Squad_Main squad = Squad_Main.CreateSquad(Factions.Player);
		Squad_Main.MakePlayerSquad(squad, GameModes.Story);
		dude.myData = new Char_Data { mySquad = squad };
		Collider col = hero.AddComponent<CapsuleCollider>();

		Assert.True(area.TriggerEnter(col));
		Assert.False(area.TriggerEnter(col));
		Frames(2);
		Assert.True(spawners[0].SpawnEnabled && spawners[0].gameObject.activeSelf);
		Assert.False(spawners[1].gameObject.activeSelf);
		Frames(40);
		Assert.True(spawners[1].SpawnEnabled && spawners[1].gameObject.activeSelf);
		Assert.False(area.enabled);
		NoExceptions();
	}

	static Step Line(string actor, Event_Ticket done)
	{
		return new Step { ActorSerial = actor, Blurb = "", Timespan = 0.1f, CompletionEvent = done };
	}

	static Event_Ticket Ticket(ActionTypes type, string serial, string s1)
	{
		var t = new Event_Ticket { Name = type.ToString() };
		var act = Event_System.CreateAction(type, t);
		act.myParameters.SerialNumber = serial;
		act.myParameters.String1 = s1;
		act.myParameters.Int1 = 1;
		act.myParameters.myMathOp = PriteVan.MathOps.Add;
		act.myParameters.myBoolOp = PriteVan.BoolOps.True;
		return t;
	}

	// A stage room holding a cutscene of two timed lines for the actor "Talker"; each line adds one to "lines".
	static Cutscene_Instance Scene(Room_Main room, string serial, int priority = 0)
	{
		Event_Ticket done = Ticket(ActionTypes.IntegerSet, "", "lines");
		Cutscene_Instance scene = Child(room.allEvents, serial).AddComponent<Cutscene_Instance>();
		scene.SerialNumber = serial;
		scene.CutscenePriority = priority;
		scene.StartDelay = 0;
		scene.ActorSerials.Add("Talker");
		scene.Steps.Add(Line("Talker", done));
		scene.Steps.Add(Line("Talker", done));
		return scene;
	}

	static Room_Main CutsceneStage()
	{
		BootInto();
		Event_ActionFunctions.DefineActionFunctions();
		Event_Manager.ResetGlobalValues();
		GameCamera();
		return Room();
	}

	// Job 35: an actor entering the room starts its cutscene, whose steps run in turn and fire their events.
	[Fact]
	public void Cutscene_starts_when_its_actor_is_in_the_room_and_runs_its_steps()
	{
		Room_Main room = CutsceneStage();
		Cutscene_Instance scene = Scene(room, "Intro");
		bool ended = false;
		scene.AssignCompletionEvent(() => ended = true);
		Dummy(room, "Talker");
		room.gameObject.SetActive(true);
		Frames(2);
		Assert.Same(scene, Cutscene_Instance.currentCutscene);
		Frames(30);
		Assert.True(ended);
		Assert.Equal(2, Event_Manager.GetGlobalValue_Int("lines"));
		Assert.Null(Cutscene_Instance.currentCutscene);
		NoExceptions();
	}

	// Job 35: a step emoting for an actor that is no combatant still runs, and the cutscene ends.
	[Fact]
	public void Cutscene_step_with_an_emote_runs_for_a_non_combatant_actor()
	{
		Room_Main room = CutsceneStage();
		Cutscene_Instance scene = Scene(room, "Emote");
		scene.Steps[0].Emote = new AnimationClip();
		Dummy(room, "Talker");
		room.gameObject.SetActive(true);
		Frames(32);
		Assert.Equal(2, Event_Manager.GetGlobalValue_Int("lines"));
		Assert.Null(Cutscene_Instance.currentCutscene);
		NoExceptions();
	}

	// An event replays a replayable cutscene: its lines fire again, and a replay can still be cancelled.
	[Fact]
	public void Replayed_cutscene_fires_its_steps_again_and_can_be_cancelled()
	{
		Room_Main room = CutsceneStage();
		Cutscene_Instance scene = Scene(room, "Replay");
		scene.AmReplayable = true;
		Dummy(room, "Talker");
		room.gameObject.SetActive(true);
		Frames(2);
		scene.CancelCutscene();
		Assert.Null(Cutscene_Instance.currentCutscene);
		Event_Ticket replay = Ticket(ActionTypes.EnableCutscene, "Replay", null);

		Event_Manager.CheckAndRunEventTicket(replay);
		Frames(30);
		Assert.Equal(2, Event_Manager.GetGlobalValue_Int("lines"));
		Event_Manager.CheckAndRunEventTicket(replay);
		Frames(30);
		Assert.Equal(4, Event_Manager.GetGlobalValue_Int("lines"));

		Event_Manager.CheckAndRunEventTicket(replay);
		Assert.Same(scene, Cutscene_Instance.currentCutscene);
		scene.CancelCutscene();
		Assert.Null(Cutscene_Instance.currentCutscene);
		Assert.Equal(-1, scene.CurrentStep);
		NoExceptions();
	}

	// Only a cutscene of higher priority stops the one running; an equal one is turned away.
	[Theory]
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void Higher_priority_cutscene_replaces_the_running_one(int priority, bool replaces)
	{
		Room_Main room = CutsceneStage();
		Cutscene_Instance first = Scene(room, "First", 1);
		Cutscene_Instance second = Scene(room, "Second", priority);
		second.StartCondition = StartConditions.None;
		Dummy(room, "Talker");
		room.gameObject.SetActive(true);
		Frames(2);
		Assert.Same(first, Cutscene_Instance.currentCutscene);

		second.BeginCutscene();
		Assert.Same(replaces ? second : first, Cutscene_Instance.currentCutscene);
		Assert.Equal(replaces, first.AmCancelled);
		NoExceptions();
	}
}
