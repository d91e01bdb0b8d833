/*
 * Runs a two-phase scene change from a persistent GameObject. NewAsyncLoader creates the single
 * loader and passes it to the load screen. BeginAsyncLoad pauses the game and starts AsyncLoad,
 * which unloads the active scene, prepares the scene asset bundle and loads the target scene with
 * activation held back, reporting progress along the way. FinalizeAsyncLoad then runs
 * AsyncLoad_Post, which releases activation, waits for the scene, merges in the mod scene when one
 * is needed, unpauses, clears currentLoader and destroys the loader. currentLoader is the shared
 * state: it blocks a second loader and is what AmLoading reads.
 */
using System.Collections;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SubClass
{
	public class AsyncLoad_Manager : MonoBehaviour
	{
		public static bool AmLoading()
		{
			// This is false before BeginAsyncLoad, because async is still null. After that it
			// tracks whichever operation is current, first the unload and then the load.
			return currentLoader && currentLoader.async != null && !currentLoader.async.isDone;
		}

		public static void NewAsyncLoader(string inScene)
		{
			// Only one loader can exist at a time. A request made while one exists is dropped, not
			// queued.
			if (currentLoader)
			{
				return;
			}
			AsyncLoad_Manager asyncLoader = new GameObject().AddComponent<AsyncLoad_Manager>();
			asyncLoader.Init(inScene);
			Transition_LoadScreen.NewLoadScreen(asyncLoader);
		}

		protected void Init(string inScene)
		{
			base.name = "Async Loader";
			this.loadScene = inScene;
			this.loadingModScene = Mod_Manager.HaveCustomScene(inScene);
			AsyncLoad_Manager.currentLoader = this;
			// The loader has to survive the Single-mode load, or its coroutines would stop
			// mid-change.
			Object.DontDestroyOnLoad(this);
		}

		private void Update()
		{
		}

		public void BeginAsyncLoad()
		{
			Game_Manager.PauseGame();
			Game_Manager.AmLoadingNewScene = true;
			this.currentScene = SceneManager.GetActiveScene();
			// The empty scene gives Unity another loaded scene, so the active one can be unloaded.
			this.placeholderScene = SceneManager.CreateScene("BLANK WAITING SCENE FOR ASYNC UNLOAD");
			// Call FinalizeAsyncLoad only after this coroutine has set async, because
			// AsyncLoad_Post uses it straight away.
			base.StartCoroutine(this.AsyncLoad());
		}

		public void FinalizeAsyncLoad()
		{
			base.StartCoroutine(this.AsyncLoad_Post());
		}

		private void TestJob()
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			for (int i = 0; i < 1000; i++)
			{
				Thread.Sleep(10);
				UnityEngine.Debug.Log(stopwatch.ElapsedTicks);
			}
		}

		private IEnumerator AsyncLoad()
		{
			yield return new WaitForSecondsRealtime(0.1f);
			float bufferPercent = 0.15f;
			Transition_LoadScreen.SetProgress("(A)", bufferPercent);
			yield return new WaitForSecondsRealtime(0.25f);
			this.async = SceneManager.UnloadSceneAsync(this.currentScene, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
			this.async.allowSceneActivation = false;
			// Unload progress fills the first 25% of the bar, but the bar is held at no less than
			// the 15% buffer. For example, progress 0.4 gives 0.1, and 0.15 is shown.
			while (this.async.progress < 1f)
			{
				this.totalProgress = this.async.progress * this.unloadPercentValue;
				Transition_LoadScreen.SetProgress("(B)", Mathf.Max(bufferPercent, this.totalProgress));
				yield return false;
			}
			// A mod scene lives in an asset bundle, which has to be loaded before LoadSceneAsync
			// can find the scene. For any other scene, the scene bundle is unloaded instead.
			if (this.loadingModScene)
			{
                yield return AssetBundle_Handler.Load_SceneAssetBundle_Async(Mod_Manager.ReturnAssetBundle_ByScene(this.loadScene));
			}
			else
			{
				AssetBundle_Handler.Unload_SceneAssetBundle();
			}
			yield return new WaitForSecondsRealtime(0.2f);
			this.async = SceneManager.LoadSceneAsync(this.loadScene, LoadSceneMode.Single);
			this.async.allowSceneActivation = false;
			float prevProgress = -1f;
			// With activation held back, Unity stops load progress at 0.9, so the 0.95 limit is
			// not reached. The loop ends once totalProgress is unchanged across a frame. At 0.9
			// the bar reads 0.25 + 0.9 × 0.5 × 0.75 = 0.5875 and then jumps to 1.
			while (this.async.progress < 0.95f && prevProgress != this.totalProgress)
			{
				prevProgress = this.totalProgress;
				this.totalProgress = this.unloadPercentValue + this.async.progress * this.initial90PercentValue * (1f - this.unloadPercentValue);
				Transition_LoadScreen.SetProgress("(V)", this.totalProgress);
				yield return false;
			}
			Game_Manager.PauseGame();
			this.totalProgress = 1f;
			Transition_LoadScreen.SetProgress("(E)", 1f);
			yield break;
		}

		private IEnumerator AsyncLoad_Post()
		{
			// Releasing activation lets the held Single-mode load finish and replace the
			// placeholder scene.
			this.async.allowSceneActivation = true;
			if (this.loadingModScene)
			{
				CustomStageLoader.CheckForModdedScene(this.loadScene);
			}
			// loadScene may be a scene name or a path, so either lookup reporting the scene as
			// loaded ends the wait.
			while (!SceneManager.GetSceneByName(this.loadScene).isLoaded && !SceneManager.GetSceneByPath(this.loadScene).isLoaded)
			{
				yield return false;
			}
			if (this.loadingModScene)
			{
				yield return new WaitForSecondsRealtime(0.1f);
				// The stage's roots are staged for conversion before the empty mod scene, whose loader converts them, is loaded
				// additively and then merged into the loaded scene.
				CustomStageLoader.PreInit();
				SceneManager.LoadScene(AsyncLoad_Manager.ModScene, LoadSceneMode.Additive);
				yield return new WaitForSecondsRealtime(0.1f);
				while (!SceneManager.GetSceneByName(AsyncLoad_Manager.ModScene).isLoaded)
				{
					yield return false;
				}
				// The mod scene's objects are moved into the stage scene, and the mod scene itself
				// goes away.
				SceneManager.MergeScenes(SceneManager.GetSceneByName(AsyncLoad_Manager.ModScene), SceneManager.GetSceneByPath(this.loadScene));
			}
			Game_Manager.RefreshMemory();
			yield return new WaitForSecondsRealtime(0.5f);
			Game_Manager.ClearPauseGame();
			Game_Manager.ResetTime();
			Game_Manager.AmLoadingNewScene = false;
			// currentLoader is cleared before Destroy, so NewAsyncLoader can start the next
			// change.
			AsyncLoad_Manager.currentLoader = null;
			Object.Destroy(base.gameObject);
			yield return null;
			yield break;
		}

		public static AsyncLoad_Manager currentLoader;

		/// <summary>
		/// This holds the unload operation first and is then replaced by the load operation.
		/// </summary>
		public AsyncOperation async;

		public AsyncOperation async_MOD;

		private string loadScene;

		private bool loadingModScene;

		private Scene currentScene;

		private Scene placeholderScene;

		private float totalProgress;

		/// <summary>
		/// This is the share of the post-unload bar that load progress can fill before activation.
		/// </summary>
		private float initial90PercentValue = 0.5f;

		/// <summary>
		/// This is the fraction of the whole bar given to unloading the old scene.
		/// </summary>
		private float unloadPercentValue = 0.25f;

		private static readonly string ModScene = "MOD_EmptyScene";
	}
}
