// The start: does the Unity player's part. It loads the boot scene by creating the objects that scene holds
// (the boot managers, with the fields the code reads set as the scene sets them), leaves the command line to
// LaunchParameters_Manager (which reads it itself), and runs the engine loop until Application.Quit or a frame limit.
using System;
using UnityEngine;

public static class Program
{
	public const string BootScene = "0_Intro";

	public static int Main(string[] args)
	{
		int frames = 600;
		int at = Array.IndexOf(args, "--frames");
		if (at >= 0 && at + 1 < args.Length)
			frames = int.Parse(args[at + 1]);

		EngineLoop.Reset(BootScene);
		EngineLoop.RunInitializeOnLoadMethods(typeof(Game_Manager).Assembly);
		LoadBootScene();
		int ran = EngineLoop.Run(frames);
		Debug.Log("Engine loop ended after " + ran + " frame(s)" + (ran < frames ? ": the game quit." : ": the frame limit."));
		return 0;
	}

	// The boot scene's objects, created inactive and then activated together, as a loaded scene wakes.
	public static void LoadBootScene()
	{
		GameObject settings = new GameObject("Dev_Settings");
		settings.SetActive(false);
		// The settings cards the scene's Dev_Settings launches: the holiday card, with no holiday live.
		settings.AddComponent<Dev_Settings>().AllSettings.Add(ScriptableObject.CreateInstance<HolidaySettings_SO>());

		GameObject launch = new GameObject("LaunchParameters_Manager");
		launch.SetActive(false);
		launch.AddComponent<LaunchParameters_Manager>();

		// The scene's library of custom-content assets: its lists, which the mod converters search, hold no assets here;
		// the default cards, character references and swap prefabs are engine assets and stay unset.
		GameObject library = new GameObject("LibraryStorageList");
		library.SetActive(false);
		LibraryStorageCollection collection = ScriptableObject.CreateInstance<LibraryStorageCollection>();
		library.AddComponent<LibraryStorageList>().linkedLibrary = collection;
		collection.AltCharacters = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.AltMaterials = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.AltParts = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.Blood = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.Flares = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.Casings = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.Projectiles = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.DeathEffect = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.LifeEffects = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.AnimClips = ScriptableObject.CreateInstance<LibraryStorage>();
		collection.Effects = ScriptableObject.CreateInstance<LibraryStorage>();

		GameObject manager = new GameObject("Game_Manager");
		manager.SetActive(false);
		Game_Manager game = manager.AddComponent<Game_Manager>();
		game.sceneIsMenu = true;
		// A scene stores an unset string as "", not null.
		manager.AddComponent<Stage_Manager>().defaultMusic = "";

		GameObject steam = new GameObject("SteamManager");
		steam.SetActive(false);
		steam.AddComponent<SteamManager>();

		settings.SetActive(true);
		launch.SetActive(true);
		library.SetActive(true);
		manager.SetActive(true);
		steam.SetActive(true);
	}
}
