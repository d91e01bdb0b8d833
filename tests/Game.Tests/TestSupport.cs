using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as a Unity player does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene with its own persistent data folder, and can load the boot scene as the
// host program does and drive frames through the engine loop.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;
	static string firstBoot;

	protected GameTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		EngineLoop.Reset(Program.BootScene);
		SceneBuilder.RegisterResources();
		firstBoot ??= FirstBoot();
		Assert.True(firstBoot == "", "The process's first boot failed:\n" + firstBoot);
		// As in a fresh process: no career, scene name, stage, pause or squad heading to a scene left from a test before;
		// and the same random draws for each test, whatever ran before it.
		Game_Manager.DeselectCareer();
		Game_Manager.currentScene = null;
		Stage_Manager.currentStage = Stage_Manager.previousStage = null;
		Game_Manager.ClearPauseGame();
		Spawn_Manager.ClearTransitionSquad();
		UnityEngine.Random.InitState(1);
		PulseTimer.tick = PulseTimer.tick_slow = PulseTimer.tick_combat = 0;
	}

	// The game fills its catalogs once a process, on its first boot, from what the resources hold then (and a failed
	// first boot breaks every later one): it runs here, with only the shared resources, whichever test comes first.
	static string FirstBoot()
	{
		Program.LoadBootScene();
		string failure = Game_Manager.GameInitialized ? "" : string.Join("\n", EngineLoop.Exceptions);
		EngineLoop.Reset(Program.BootScene);
		SceneBuilder.RegisterResources();
		return failure;
	}

	// Loads the boot scene as the start program does.
	protected static void Boot() => Program.LoadBootScene();

	// Runs the start program in a process of its own on this test's data folder, and returns its log.
	protected string RunStartProgram()
	{
		var start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" -nosplash --frames 100") { RedirectStandardOutput = true };
		start.Environment["GAME_DATA_PATH"] = DataPath;
		using Process host = Process.Start(start);
		string log = host.StandardOutput.ReadToEnd();
		host.WaitForExit();
		return log;
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
