// Stand-in for Unity's engine API (not the engine): the player application — data folders, quitting, frame settings.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		internal static bool quitRequested;

		// The folder named by GAME_DATA_PATH, else "PersistentData" beside the program.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path.Replace('\\', '/');
			}
		}

		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');

		// A release player.
		public static bool isEditor => false;
		public static bool isPlaying => true;

		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		// Scenes are engine data not held here, so every named scene counts as part of the build.
		public static bool CanStreamedLevelBeLoaded(string levelName) => !string.IsNullOrEmpty(levelName);

		// Ends EngineLoop.Run after the current frame.
		public static void Quit() => quitRequested = true;
	}
}
