// Stand-in for Unity's player loop (not the engine): the host program and tests drive frames through this; src/ never calls it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal enum Phase { FixedUpdate, Update, EndOfFrame }

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
		// Unscaled seconds each frame lasts; by default one FixedUpdate a frame.
		const float frameTime = 0.02f;

		// Keys a test holds down; Input reads them frame by frame.
		public static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();
		// Exceptions thrown by messages and coroutines (logged and survived, as Unity does).
		public static readonly List<Exception> Exceptions = new List<Exception>();
		// What the player's Resources folders hold (prefabs and cards are engine data): a test puts them here by path; the host puts none.
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
		// Raised when a scene has loaded; a test puts the scene's objects into it here (the host loads no scene: it builds the boot scene itself).
		public static event Action<Scene> SceneLoaded;

		internal static void RaiseSceneLoaded(Scene scene) => SceneLoaded?.Invoke(scene);

		internal static void QueueDestroy(Object target, float delay) => destroyQueue.Add((target, Time.time + delay));

		// One frame: Start for scripts not yet started, FixedUpdate steps, Update, coroutines, LateUpdate,
		// end-of-frame coroutines, then destroys and scene loads due this frame.
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = frameTime;
			Time.unscaledTime += frameTime;
			Time.time += frameTime * Time.timeScale;
			Input.heldBefore.Clear();
			Input.heldBefore.UnionWith(Input.held);
			Input.held.Clear();
			Input.held.UnionWith(PressedKeys);

			RunStarts();
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Tick(Phase.FixedUpdate);
				Time.inFixedStep = false;
			}
			RunStarts();
			Broadcast("Update");
			Tick(Phase.Update);
			Broadcast("LateUpdate");
			Tick(Phase.EndOfFrame);

			for (int i = 0; i < destroyQueue.Count; i++)
				if (destroyQueue[i].time <= Time.time)
				{
					Object target = destroyQueue[i].target;
					destroyQueue.RemoveAt(i--);
					if (target)
						target.EngineDestroy();
				}
			SceneManager.ProcessPending();

			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// Steps until the frame in which Application.Quit is called has ended (then sends OnApplicationQuit) or maxFrames
		// have run; returns the frames run.
		public static int Run(int maxFrames)
		{
			int frames = 0;
			while (frames < maxFrames)
			{
				Step();
				frames++;
				if (Application.quitRequested)
					break;
			}
			if (Application.quitRequested)
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (!b.destroyed && b.awoken)
						b.EngineSend("OnApplicationQuit");
			return frames;
		}

		// Calls the assembly's [RuntimeInitializeOnLoadMethod] static methods, as the player does once before its first scene.
		public static void RunInitializeOnLoadMethods(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
						method.Invoke(null, null);
		}

		// Destroys every object and starts over with an empty scene of the given name, time at zero and no quit request.
		public static void Reset(string sceneName = "")
		{
			foreach (GameObject g in gameObjects.ToArray())
				if (g.transform.parent == null)
					g.EngineDestroy();
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Assets.Clear();
			PressedKeys.Clear();
			Input.held.Clear();
			Input.heldBefore.Clear();
			Exceptions.Clear();
			Time.Reset();
			Application.quitRequested = false;
			SceneManager.Reset(sceneName);
		}

		static void RunStarts()
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && !b.destroyed && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					b.EngineSend("Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started && !b.destroyed && b.isActiveAndEnabled)
					b.EngineSend(message);
			}
		}

		static void Tick(Phase phase)
		{
			for (int i = 0, n = coroutines.Count; i < n; i++)
				coroutines[i].Tick(phase);
		}
	}
}
