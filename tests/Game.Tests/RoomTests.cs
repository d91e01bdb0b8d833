using System.Collections.Generic;
using Cutscene;
using UnityEngine;
using Xunit;

// Rooms and areas (job 34) and cutscenes (job 35).
public class RoomTests : GameTest
{
	static GameObject Child(GameObject parent, string name, Vector3 pos = default)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform);
		g.transform.position = pos;
		return g;
	}

	// A room as a scene holds it (as SceneTests builds one), left inactive for the test to fill.
	static Room_Main MakeRoom()
	{
		GameObject go = new GameObject("Room");
		go.SetActive(false);
		Room_Main room = go.AddComponent<Room_Main>();
		room.startCamera = Child(go, "StartCam", new Vector3(0, 10, -10)).AddComponent<Camera>();
		room.cameraTarget = Child(go, "CamTarget");
		room.borderX = new[] { Child(go, "X0", new Vector3(-10, 0, 0)), Child(go, "X1", new Vector3(10, 0, 0)) };
		room.borderZ = new[] { Child(go, "Z0", new Vector3(0, 0, -10)), Child(go, "Z1", new Vector3(0, 0, 10)) };
		room.allCharacters = Child(go, "Characters");
		room.allDoors = Child(go, "Doors");
		room.allWaypoints = Child(go, "Waypoints");
		room.allEvents = Child(go, "Events");
		room.myEntrances = new List<Entrance_Base>();
		room.myVehicles = new List<Vehicle_Base>();
		room.myInteractives = new List<Interactive_Main>();
		room.myBreakables = new List<Interactive_Target>();
		room.myNodes = new List<Path_Node>();
		return room;
	}

	static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

	static void BootInto()
	{
		Boot();
		Frames(2);
		EngineLoop.Exceptions.Clear();
	}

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
		Room_Main room = MakeRoom();
		Automaton_Empty dummy = Dummy(room, "Dummy1");
		Event_Area area = Area(room);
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

	static Event_Area Area(Room_Main room)
	{
		GameObject g = Child(room.allEvents, "Area");
		g.AddComponent<BoxCollider>();
		Event_Area area = g.AddComponent<Event_Area>();
		area.PlayerOnly = false;
		return area;
	}

	// A purpose handed to an area at run time keeps its required count: it waits for the second occupant.
	[Fact]
	public void Cloned_purpose_waits_for_its_required_amount()
	{
		BootInto();
		Room_Main room = MakeRoom();
		Automaton_Empty a = Dummy(room, "DummyA"), b = Dummy(room, "DummyB");
		Event_Area area = Area(room);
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

	// A room's path nodes are registered by their serial once, when the room wakes.
	[Fact]
	public void Room_point_registers_its_serial_once()
	{
		BootInto();
		Room_Main room = MakeRoom();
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
		Room_Main room = MakeRoom();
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

	// The stage's game camera, as SceneTests builds it.
	static void GameCam()
	{
		Game_Manager.currentManager.sceneIsMenu = false;
		GameObject c = new GameObject("GameCam");
		c.SetActive(false);
		Cam_Main cam = c.AddComponent<Cam_Main>();
		cam.myCamera = c.AddComponent<Camera>();
		cam.myUICam = Child(c, "UICam").AddComponent<Camera>();
		cam.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
		cam.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndGrain>();
		cam.myGlobalFog = c.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
		cam.myDepthofFieldEffect = c.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
		c.SetActive(true);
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

	static Room_Main Stage()
	{
		BootInto();
		Event_ActionFunctions.DefineActionFunctions();
		Event_Manager.ResetGlobalValues();
		GameCam();
		return MakeRoom();
	}

	// Job 35: an actor entering the room starts its cutscene, whose steps run in turn and fire their events.
	[Fact]
	public void Cutscene_starts_when_its_actor_is_in_the_room_and_runs_its_steps()
	{
		Room_Main room = Stage();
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

	// An event replays a replayable cutscene: its lines fire again, and a replay can still be cancelled.
	[Fact]
	public void Replayed_cutscene_fires_its_steps_again_and_can_be_cancelled()
	{
		Room_Main room = Stage();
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
		Room_Main room = Stage();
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
