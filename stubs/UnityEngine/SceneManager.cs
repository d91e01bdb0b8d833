// Stand-in for Unity's engine API (not the engine): scenes. Which objects a scene holds is engine data not written here:
// a loaded scene starts empty (a test fills it through EngineLoop.SceneLoaded); loading one in Single mode destroys the
// objects of the scenes before it, except DontDestroyOnLoad ones, at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		internal SceneManager.Record record;

		public string name => record?.name;
		public string path => record?.path;
		public bool isLoaded => record != null && record.isLoaded;

		/// <summary>
		/// A scene whose record is null lists the root objects with scene handle 0, and an unloaded
		/// record lists its own handle's roots, where Unity throws an ArgumentException for a scene
		/// that is not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			int handle = record?.handle ?? 0;
			return EngineLoop.gameObjects.FindAll(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == handle).ToArray();
		}
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public enum UnloadSceneOptions
	{
		UnloadAllEmbeddedSceneObjects = 1
	}

	public partial class SceneManager
	{
		internal sealed class Record
		{
			internal int handle;
			internal string name, path;
			internal bool isLoaded;
		}

		internal const int DontDestroyOnLoadHandle = -1;
		static int nextHandle;
		static readonly List<Record> loaded = new List<Record>();
		// Loads and unloads waiting for the end of the frame; each returns true once finished.
		static readonly List<Func<bool>> pending = new List<Func<bool>>();
		static Record active = NewRecord("");

		internal static int ActiveHandle => active?.handle ?? 0;

		static Record NewRecord(string nameOrPath)
		{
			var r = new Record { handle = ++nextHandle, path = nameOrPath, name = Path.GetFileNameWithoutExtension(nameOrPath), isLoaded = true };
			loaded.Add(r);
			return r;
		}

		internal static void Reset(string sceneName)
		{
			loaded.Clear();
			pending.Clear();
			active = NewRecord(sceneName);
		}

		public static Scene GetActiveScene() => new Scene { record = active };
		public static Scene GetSceneByName(string name) => new Scene { record = loaded.Find(r => r.name == name || r.path == name) };
		public static Scene GetSceneByPath(string scenePath) => new Scene { record = loaded.Find(r => r.path == scenePath) };
		public static Scene CreateScene(string sceneName) => new Scene { record = NewRecord(sceneName) };

		/// <summary>
		/// Any name loads here, as an empty scene, while Unity logs an error for a scene that is
		/// not in the build settings.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			pending.Add(() => { Load(sceneName, mode); return true; });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add(() =>
			{
				if (!op.allowSceneActivation)
				{
					op.progress = 0.9f;
					return false;
				}
				Load(sceneName, mode);
				op.progress = 1f;
				op.isDone = true;
				return true;
			});
			return op;
		}

		/// <summary>
		/// The options argument is ignored in this stub; Unity uses it to decide whether embedded
		/// scene objects are unloaded too.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
		{
			if (!scene.isLoaded || loaded.Count < 2)
			{
				Debug.LogError("Unloading the last loaded scene or a scene that is not loaded is not supported.");
				return null;
			}
			var op = new AsyncOperation();
			pending.Add(() =>
			{
				Unload(scene.record);
				op.progress = 1f;
				op.isDone = true;
				return true;
			});
			return op;
		}

		public static void MergeScenes(Scene sourceScene, Scene destinationScene)
		{
			if (!sourceScene.isLoaded || !destinationScene.isLoaded)
				return;
			foreach (GameObject g in EngineLoop.gameObjects)
				if (g.sceneHandle == sourceScene.record.handle)
					g.sceneHandle = destinationScene.record.handle;
			Unload(sourceScene.record);
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (Record r in loaded.ToArray())
					Unload(r);
				Time.levelLoadTime = Time.time;
			}
			Record loadedScene = NewRecord(sceneName);
			if (mode == LoadSceneMode.Single)
				active = loadedScene;
			EngineLoop.RaiseSceneLoaded(new Scene { record = loadedScene });
		}

		static void Unload(Record r)
		{
			foreach (GameObject g in EngineLoop.gameObjects.ToArray())
				if (g.sceneHandle == r.handle && g.transform.parent == null)
					g.EngineDestroy();
			r.isLoaded = false;
			loaded.Remove(r);
			if (active == r)
				active = loaded.Count > 0 ? loaded[0] : null;
		}

		internal static void ProcessPending()
		{
			foreach (Func<bool> op in pending.ToArray())
				if (op())
					pending.Remove(op);
		}
	}
}
