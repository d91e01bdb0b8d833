using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetBundle_Handler
{
    // +============================================+
    // | HANDLES ASSET BUNDLES                      |
    // +============================================+

    private static readonly string Filetype_MadObj = ".mobj";
    private static readonly string Filetype_SceneObj = ".sobj";


    // loads all asset bundle files in the mod directory, then converts the mod's json files to cards
    public static IEnumerator FindAllModAssets(ModItem inMod, bool loadAsync)
    {
        // update console
        Text showText = Steam_WorkshopIntegration.UI_CreateIcon_Loading(inMod);

        // Taken before any bundle loads, so the success text reports the total time for bundles
        // and JSON conversion together.
        DateTime time = DateTime.Now;
        bool success = false;
        // No catch, so an exception still propagates after finally has marked the bundles as
        // failed.
        try
        {
            inMod.MyObjs = new List<UnityEngine.Object>();
            inMod.MyScenes = new List<ModScene>();

            // === PART 1: ASSET BUNDLES ===
            foreach (string thingy in new string[] { AssetBundle_Handler.Filetype_MadObj, AssetBundle_Handler.Filetype_SceneObj })
            {
                // Only top-level files are searched, and all .mobj files load before any .sobj
                // file.
                foreach (FileInfo objFile in inMod.Directory.GetFiles("*" + thingy, SearchOption.TopDirectoryOnly))
                {
                    IEnumerator routine = AssetBundle_Handler.ExtractFromAssetBundle(objFile.FullName, inMod.MyObjs, inMod.MyScenes);
                    // When async, the coroutine waits on the nested routine. Otherwise the routine
                    // is stepped to its end here, in the same frame.
                    if (loadAsync) { yield return routine; }
                    else { while (routine.MoveNext()) { } }
                }
            }
            success = true;
        }
        finally
        {
            // Only an exception leaves success false. A bundle that returns null is logged inside
            // ExtractFromAssetBundle and loading continues.
            inMod.AssetBundlesFailed = !success;
        }

        if (inMod.AssetBundlesFailed)
        {
            // update console
            Steam_WorkshopIntegration.SetIconText_Fail(showText);
        }
        else
        {
            // convert json files to mod cards
            Converter_JSON.ConvertDirectoryToMadCards(inMod.Directory,
                out List<MadCard> MyCards, out List<EventCard> MyEvents, out List<MissionCard> MyMissions, out List<CutsceneCard> MyCutscenes, out List<DriverCard> MyDrivers);
            // Cards are assigned only when no exception occurred. On failure these fields are not
            // set here.
            inMod.MyCards = MyCards;
            inMod.MyEvents = MyEvents;
            inMod.MyMissions = MyMissions;
            inMod.MyCutscenes = MyCutscenes;
            inMod.MyDrivers = MyDrivers;

            // update console
            TimeSpan timespan_Total = DateTime.Now - time;
            Steam_WorkshopIntegration.SetIconText_Success(showText, timespan_Total);
        }
        yield break;
    }


    // loads object from a single Asset Bundle file
    // sorted objects are added to the appropriate list: objects, scenes
    private static IEnumerator ExtractFromAssetBundle(string inPath, List<UnityEngine.Object> outObjs, List<ModScene> outScenes)
    {
        // ============ PROCESS
        AssetBundleCreateRequest newRequest = AssetBundle.LoadFromFileAsync(inPath);

        yield return newRequest;

        AssetBundle tempBundle = newRequest.assetBundle;
        // A missing or unreadable file gives a null bundle. It is logged and counted as a fail,
        // and the caller goes on with the next file.
        if (tempBundle == null)
        {
            Debug.LogError("Failed to load AssetBundle!");
            Mod_Manager.AddToLog("  ! ERROR : AssetBundle failed to load at path:" + inPath, Mod_Manager.LogType.Standard);
            Steam_WorkshopIntegration.AddToText("<size=8><color=red>X</color></size>");
            Steam_WorkshopIntegration.AddFail();
            yield break;
        }

        // The colour marks the bundle kind: scene bundles and object bundles are shown
        // differently.
        string logText = "<size=12><color=#" + (tempBundle.isStreamedSceneAssetBundle ? "BBBBFF" : "FFCCEE") + ">";
        if (!tempBundle.isStreamedSceneAssetBundle)
        {
            // non-Sobj: Objects, Characters, Enemies
            foreach (UnityEngine.Object thing in tempBundle.LoadAllAssetsAsync<UnityEngine.Object>().allAssets)
            {
                outObjs.Add(thing);

                // update console
                Steam_WorkshopIntegration.AddObj();
                logText += "♠";
            }
        }
        else
        {
            // Sobj: Scene
            foreach (string sceneFromPath in tempBundle.GetAllScenePaths())
            {
                // Stores the bundle path with the scene path. The bundle is unloaded below, so
                // Load_SceneAssetBundle_Async must open it again by path.
                outScenes.Add(new ModScene(sceneFromPath, inPath));

                // update console
                Steam_WorkshopIntegration.AddScene();
                logText += "♥";
            }
        }

        // update console
        Steam_WorkshopIntegration.AddToText(logText + "</color></size>");

        // Unload the AssetBundles without unloading all the assets that were loaded from the bundle.
        tempBundle.Unload(false);

        yield break;
    }



    // ===== STREAMED SCENE ASSETS


    // opens an Asset Bundle for the streaming scenes
    private static AssetBundle SceneAssetBundle = null;
    private static string SceneAssetPath = null;
    /// <summary>
    /// Only one scene bundle is held open at a time. Asking for the same path again reuses it.
    /// </summary>
    public static IEnumerator Load_SceneAssetBundle_Async(string inPath)
    {
        // if Bundle is already opened, and the paths are the same, end
        if (SceneAssetBundle != null && SceneAssetPath == inPath)
        {
            // A reused bundle yields true, while a fresh load yields the request object.
            yield return true;
            yield break;
        }


        // unload the previously opened bundle
        SceneAssetBundle?.Unload(false);

        // open the new bundle
        AssetBundleCreateRequest newRequest = AssetBundle.LoadFromFileAsync(inPath);
        yield return newRequest;

        // If loading fails this is null but the path is still recorded. The null check above makes
        // the next call with that path load again.
        SceneAssetBundle = newRequest.assetBundle;
        SceneAssetPath = inPath;
    }

    public static void Unload_SceneAssetBundle()
    {
        // Unload(false) leaves assets already loaded from the bundle in place.
        if (SceneAssetBundle != null) { SceneAssetBundle.Unload(false); }
        SceneAssetBundle = null;
        SceneAssetPath = null;
    }



    public static void UnloadAllAssetBundles()
    {
        // Passing true also unloads assets loaded from every bundle, including objects held in mod
        // lists. The static scene fields are left as they are.
        AssetBundle.UnloadAllAssetBundles(true);
    }
}
