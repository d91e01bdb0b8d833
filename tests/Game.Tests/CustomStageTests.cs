using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Custom stages (job 28): a mod's scene loads through AsyncLoad_Manager, CustomStageLoader stages its roots, and
// Converter_Proxy / Converter_Marker turn the modder's placeholders into the game's own objects.
public class CustomStageTests : GameTest
{
	const string StagePath = "Assets/Mods/Yard.unity";
	static GameObject shelf;
	Action<Scene> fillScene;

	// A prefab as the game's assets hold it, kept on an inactive shelf that survives scene loads.
	static T Prefab<T>(string name) where T : Component
	{
		if (!shelf)
		{
			shelf = new GameObject("Shelf");
			shelf.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(shelf);
		}
		GameObject go = new GameObject(name);
		go.transform.SetParent(shelf.transform, false);
		return go.AddComponent<T>();
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// The load screen prefab (Resources/Effects/Transitions/LoadScreen_Basic).
	static void LoadScreenPrefab()
	{
		Transition_LoadScreen screen = Prefab<Transition_LoadScreen>("LoadScreen_Basic");
		GameObject root = screen.gameObject;
		screen.LoadBar = Child<Image>(root, "Bar");
		screen.BlackScreen = Child<Image>(root, "Black");
		screen.myAnimator = root.AddComponent<Animator>();
		screen.PressReturn = Child<Animator>(root, "Return");
		screen.ThrobBars = Child<Animator>(root, "Throb");
		screen.StudioCamera = Child<Camera>(root, "Studio");
		screen.DisplayCharacter = Child<RawImage>(root, "Display");
		screen.CharacterPlaceholder = Child<Transform>(root, "Placeholder").gameObject;
		screen.CharacterObjectAssets.Add(Child<Transform>(root, "Character").gameObject);
		EngineLoop.Assets["Effects/Transitions/LoadScreen_Basic"] = root;
		EngineLoop.Assets["Cameras/Cam_UI_Game"] = Prefab<Transform>("Cam_UI_Game").gameObject;
	}

	// The swap prefabs the game's library holds for rooms, doors and markers.
	static LibraryStorageCollection Library()
	{
		LibraryStorageCollection library = ScriptableObject.CreateInstance<LibraryStorageCollection>();
		library.Proxy_Room = Prefab<Room_Main>("Room");
		Entrance_Base door = library.Proxy_Door_Standard = Prefab<Entrance_Base>("Door_Standard");
		door.SpawnPoints = new List<Transform> { Child<Transform>(door.gameObject, "SpawnPoint") };
		door.ExitPoints = new List<Transform> { Child<Transform>(door.gameObject, "ExitPoint") };
		library.Mrkr_Spawner = Prefab<Char_DataAssigner>("Spawner");
		library.Mrkr_SpawPoint = Prefab<Spawn_Point>("SpawnPoint");
		return library;
	}

	// What the modder's scene holds: a room placeholder with a door proxy, a character marker and a spawn marker.
	static void StageRoots()
	{
		RoomObj room = new GameObject("Room_Yard").AddComponent<RoomObj>();
		room.transform.position = new Vector3(10f, 0f, 0f);
		room.SerialNumber = "YARD";
		GameObject Part(string name, float x, float z)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(room.transform, false);
			go.transform.localPosition = new Vector3(x, 0f, z);
			return go;
		}
		room.CharacterFolder = Part("Characters", 0f, 0f);
		room.WaypointFolder = Part("Waypoints", 0f, 0f);
		room.BackgroundFolder = Part("Backgrounds", 0f, 0f);
		room.CameraTarget = Part("CameraTarget", 0f, 0f);
		room.CameraPoint = Part("CameraPoint", 0f, -10f).AddComponent<Camera>();
		room.BorderLeft = Part("BorderLeft", -10f, 0f);
		room.BorderRight = Part("BorderRight", 10f, 0f);
		room.BorderBack = Part("BorderBack", 0f, -5f);
		room.BorderForward = Part("BorderForward", 0f, 5f);
		ProxyObj_Door door = Child<ProxyObj_Door>(room.gameObject, "Door_North");
		door.LinkedScene = "Yard";
		door.Locked = true;
		Marker_Character guard = Child<Marker_Character>(room.CharacterFolder, "Guard");
		guard.MadCard = "Grunt";
		guard.CustomName = "Gate Guard";
		guard.Faction = Factions.Enemy;
		guard.SpawnFromDoor = door;
		guard.SpawnEnabled = false;
		Child<Marker_Waypoint>(room.WaypointFolder, "Spawn").Type = Marker_Waypoint.MarkerType.Spawn;
	}

	// What MOD_EmptyScene holds: the library link, the event manager, the stage loader, the game camera and the stage's
	// game manager, woken together in that order.
	static void ModSceneObjects(LibraryStorageCollection library)
	{
		var objects = new List<GameObject>();
		GameObject Inactive(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			objects.Add(go);
			return go;
		}
		Inactive("Library").AddComponent<LibraryStorageList>().linkedLibrary = library;
		Inactive("Event_Manager").AddComponent<Event_Manager>();
		Inactive("CustomStageLoader").AddComponent<CustomStageLoader>();
		GameObject cam = Inactive("GameCam");
		Cam_Main main = cam.AddComponent<Cam_Main>();
		main.myCamera = cam.AddComponent<Camera>();
		main.myUICam = Child<Camera>(cam, "UICam");
		main.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
		main.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndGrain>();
		main.myGlobalFog = cam.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
		main.myDepthofFieldEffect = cam.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
		GameObject manager = Inactive("Game_Manager");
		manager.AddComponent<Game_Manager>();
		manager.AddComponent<Stage_Manager>().defaultMusic = "";
		foreach (GameObject go in objects)
			go.SetActive(true);
	}

	void LoadCustomStage()
	{
		Boot();
		Frames(3);
		LoadScreenPrefab();
		LibraryStorageCollection library = Library();
		fillScene = scene =>
		{
			if (scene.path == StagePath) StageRoots();
			else if (scene.name == "MOD_EmptyScene") ModSceneObjects(library);
		};
		EngineLoop.SceneLoaded += fillScene;
		StatCard_Character grunt = ScriptableObject.CreateInstance<StatCard_Character>();
		grunt.name = "Grunt";
		EngineLoop.Assets["Stats/Character/Grunt"] = grunt;
		// The scene as the bundle loader registers it after reading the mod's .sobj bundle (which the stand-in cannot read).
		Assert.True(new ModScene(StagePath, "Mods/Yard/yard.sobj").ApplyScene());

		Assert.True(Game_Manager.GameTransitions.LoadScene(StagePath));
		Transition_LoadScreen screen = Transition_LoadScreen.currentLoadScreen;
		Assert.NotNull(screen);
		screen.StartMe();   // the fade-in animation's event
		Frames(100);
		screen.EndMe();     // the fade-out animation's event
		Frames(100);
	}

	public override void Dispose()
	{
		if (fillScene != null) EngineLoop.SceneLoaded -= fillScene;
		Mod_Manager.Library_ScenesWithBundleNames.Clear();
		base.Dispose();
	}

	// Job 28: the custom stage loads, its room placeholder becomes a released Room_Main holding the converted door
	// (an Entrance) and the character marker's spawner, and every placeholder is gone.
	[Fact]
	public void CustomStage_loads_and_converts_proxies_and_markers()
	{
		LoadCustomStage();

		Assert.Null(SubClass.AsyncLoad_Manager.currentLoader);
		Assert.Equal(StagePath, SceneManager.GetActiveScene().path);
		Room_Main room = UnityEngine.Object.FindObjectOfType<Room_Main>();
		Assert.NotNull(room);
		Assert.Null(room.transform.parent);
		Assert.Equal("Room_Yard", room.name);
		Assert.Equal("YARD", room.SerialNumber);
		Assert.True(room.gameObject.activeInHierarchy);
		Assert.Same(room, Cam_Main.currentRoom);

		Entrance_Base door = room.GetComponentInChildren<Entrance_Base>();
		Assert.Equal("Door_North", door.name);
		Assert.True(door.amLocked);
		Assert.Equal(StagePath, door.LinkedScene);   // a scene named in a proxy resolves to the registered mod scene
		Char_DataAssigner guard = room.GetComponentInChildren<Char_DataAssigner>(true);
		Assert.Equal("Gate Guard", guard.DisplayedName);
		Assert.Equal("Grunt", guard.myType.name);
		Assert.Equal(Factions.Enemy, guard.myFaction);
		Assert.Same(door, guard.SpawnToEntranceOrVehicle);
		Assert.NotNull(room.GetComponentInChildren<Spawn_Point>());

		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SceneObj>());
		Assert.Null(GameObject.Find("DISABLED ROOM HOLDER"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 28: a custom door whose mutually exclusive list holds an empty slot converts and links the listed door.
	[Fact]
	public void CustomStage_custom_door_skips_an_empty_exclusive_slot()
	{
		Boot();
		Frames(1);
		GameObject list = new GameObject("Library");
		list.SetActive(false);
		list.AddComponent<LibraryStorageList>().linkedLibrary = Library();
		list.SetActive(true);
		GameObject stage = new GameObject("Stage");
		stage.SetActive(false);   // held inactive, as CustomStageLoader.PreInit holds a stage's roots
		CustomObj_Door gate = Child<CustomObj_Door>(stage, "Gate");
		ProxyObj_Door door = Child<ProxyObj_Door>(stage, "Door");
		gate.MutuallyExclusiveDoors = new List<ProxyObj_Door> { null, door };

		GameObject[] roots = { stage };
		Converter_Proxy.RunScan(roots);
		Converter_Proxy.RunConversion();
		Converter_Proxy.EndConversion();

		Entrance_Base created = (Entrance_Base)gate.CreatedObject;
		Assert.NotNull(door.CreatedObject);
		Assert.Same(door.CreatedObject, Assert.Single(created.MutuallyExclusiveDoors));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Converter rule: a spawn zone converts after the character markers it lists, wherever it sits in the stage, so the
	// spawn area it becomes links the created spawner and not the placeholder.
	[Fact]
	public void CustomStage_spawn_zone_links_spawner_of_a_marker_listed_after_it()
	{
		Boot();
		Frames(1);
		LibraryStorageCollection library = Library();
		library.Zone_Spawn = Prefab<Event_Area_Spawn>("Zone_Spawn");
		GameObject list = new GameObject("Library");
		list.SetActive(false);
		list.AddComponent<LibraryStorageList>().linkedLibrary = library;
		list.SetActive(true);
		GameObject stage = new GameObject("Stage");
		stage.SetActive(false);   // held inactive, as CustomStageLoader.PreInit holds a stage's roots
		Zone_Spawner zone = Child<Zone_Spawner>(stage, "Zone");
		Marker_Character guard = Child<Marker_Character>(stage, "Guard");
		zone.EnableCharacters.Add(guard);
		zone.SpawnBuffer = 3f;

		GameObject[] roots = { stage };
		Converter_Marker.RunScan(roots);
		Converter_Marker.RunConversion();
		Converter_Marker.EndConversion();

		Event_Area_Spawn area = stage.GetComponentInChildren<Event_Area_Spawn>(true);
		Assert.IsType<Char_DataAssigner>(guard.CreatedObject);
		Assert.Same(guard.CreatedObject, Assert.Single(area.LinkedSpawners));
		Assert.Equal(3f, area.timeBetweenSpawns);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A mode feature switched on for custom campaigns holds in Custom mode; switched off, it no longer does.
	[Fact]
	public void Custom_mode_feature_switches_on_and_off()
	{
		Game_Manager.SetCustomModeFeature(Game_Manager.ModeFeatures.CountWornArmor, true);
		Assert.True(Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.CountWornArmor, GameModes.Custom));
		Game_Manager.SetCustomModeFeature(Game_Manager.ModeFeatures.CountWornArmor, false);
		Assert.False(Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.CountWornArmor, GameModes.Custom));
	}
}
