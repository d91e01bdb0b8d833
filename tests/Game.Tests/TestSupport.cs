using System;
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

	protected GameTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		EngineLoop.Reset(Program.BootScene);
	}

	// Loads the boot scene as the start program does.
	protected static void Boot() => Program.LoadBootScene();

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineLoop.Step();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
