/*
 * Finds mods in a local folder and in the Steam Workshop list, tracks which of them are enabled,
 * and hands the content of the enabled ones to the game's converters and asset registries. The
 * same component also drives the main-menu screens for toggling mods and browsing custom
 * campaigns. At startup InitMods runs once: it loads every mod, synchronously unless
 * AsyncPreloadAllMods already did so as a coroutine, applies the saved enabled.txt whitelist and
 * then commits. A commit first wipes all registered modded content, then feeds the chosen mods'
 * scenes, objects, cards, events, cutscenes, drivers and FMOD banks to their registries, and
 * rewrites the whitelist and both log files. Static lists and dictionaries are shared
 * process-wide, while the UI half keeps per-instance menus, the previewed item and a snapshot of
 * the enabled set that Cancel restores.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Steamworks;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class Mod_Manager : MonoBehaviour
{
#pragma warning disable 0649
    /// <summary>
    /// Inspector-assigned UI references; warning 0649 is disabled around them because no code here
    /// assigns them.
    /// </summary>
    [Header(" >> MOD DISPLAY")]
    [Space(30)]
    public Canvas MyCanvas;
    public Button Button_OpenMods;
    public Button Button_OpenCampaigns;
    public Button Button_Enable;
    public Button Button_Disable;
    public Button Button_EnableAll;
    public Button Button_Dep_Enable;
    public Button Button_Dep_Disable;
    public RectTransform PreviewWindow;
    public Text Title;
    public Text Description;
    public Text Author;
    public Text Tags;
    public RawImage ThumbnailImage;
    public Sprite Ref_Checkmark;
    public Animator myAnimator;

    /// <summary>
    /// Panel shown only while a campaign preview is open and at least one campaign exists (see
    /// SetNewContLoadPanel).
    /// </summary>
    public UI_MainMenu_Panel_NewContLoad CampaignNewContLoad;
#pragma warning restore 0649

    /// <summary>
    /// Serialized shape of enabled.txt; JsonUtility writes it as an object with one "Enabled" array
    /// of mod folder names.
    /// </summary>
    [Serializable]
    public class EnabledWhitelist
    {
        public List<string> Enabled;
    }

    /// <summary>
    /// Points at whichever of the two menus below was opened last; each menu is built once and
    /// reused on later opens.
    /// </summary>
    private UI_MenuButtons currentMenu;
    private UI_MenuButtons currentMenu_Mods;
    private UI_MenuButtons currentMenu_Campaigns;
    /// <summary>
    /// The mod and the campaign previews are mutually exclusive: selecting one clears the other.
    /// </summary>
    private ModItem currentViewedMod;
    [HideInInspector]
    public StatCard_CustomCampaign currentViewedCampaign;
    private MenuType currentType;

    /// <summary>
    /// Rebuilt by LoadItems, which clears it first and then drops mods that turn out empty.
    /// </summary>
    public static List<ModItem> AllMods_Local = new List<ModItem>();
    /// <summary>
    /// Keyed by full scene path, valued by asset bundle name; ClearAllMods empties it before each
    /// commit, and the lookups below only read it.
    /// </summary>
    public static Dictionary<string, string> Library_ScenesWithBundleNames = new Dictionary<string, string>();
    /// <summary>
    /// Linear scan that returns the first key containing "/name.unity", e.g. "Arena" matches
    /// "Assets/Maps/Arena.unity". If nothing matches, the name comes back unchanged, so callers get
    /// a usable string either way.
    /// </summary>
    public static string ReturnFullScenePath(string inSceneName)
    {
        foreach (string path in Library_ScenesWithBundleNames.Keys)
        {
            if (path.Contains("/" + inSceneName + ".unity"))
            {
                return path;
            }
        }
        return inSceneName;
    }
    #region Save/Load

    /// <summary>
    /// Relative name; every read and write resolves it through Saves_Manager.ReturnDirectory.
    /// </summary>
    public static string ModDirectory = "Mods";
    /// <summary>
    /// Guards InitMods so its load-and-commit sequence runs at most once per process.
    /// </summary>
    private static bool RanInit = false;
    private static readonly string ModListName = "enabled.txt";
    private static readonly string ModLogName = "mods.log";
    private static readonly string DirectoryLogName = "directories.log";
    #endregion

    #region Logging

    public enum LogType
    {
        Standard,
        Directories
    }
    /// <summary>
    /// Created lazily by InitLog; both lists are emptied each time SaveLogs writes them.
    /// </summary>
    private static List<string> Log_All;
    private static List<string> Log_Directories;
    #endregion

    /// <summary>
    /// Starts with the preview hidden, which also clears the thumbnail and re-enables the two open
    /// buttons.
    /// </summary>
    private void Start()
    {
        SetPreviewWindow(false);
    }

    public static void InitMods()
    {
        if (RanInit) return;
        // Returns before RanInit is set, so a later call made after mods become enabled can still
        // initialise.
        if (!Game_Manager.ModsEnabled) return;
        RanInit = true;

        Converter_MO.InitConverter();
        CheckModsPreloaded();
        // The whitelist must be read after the scan, because LoadItems marks every local mod
        // enabled and only this step can turn some of them off again.
        LoadFile_EnabledMods();
        CommitAllModsIfPending(false);
    }

    public static bool ModsLoaded { get; private set; }
    /// <summary>
    /// Synchronous fallback used when the async preload has not run; ModsLoaded makes the whole
    /// load happen at most once.
    /// </summary>
    private static void CheckModsPreloaded()
    {
        if (ModsLoaded) return;
        ModsLoaded = true;

        // Driving the enumerator by hand runs it to completion on this frame. With loadAsync
        // false, LoadItems drains each mod's asset enumerator itself and yields nothing.
        IEnumerator result = LoadItems();
        while(result.MoveNext());

        result = Steam_WorkshopIntegration.LoadItems();
        while(result.MoveNext());
    }
    /// <summary>
    /// Coroutine version of the load; it ends by switching to the main menu scene.
    /// </summary>
    public static IEnumerator AsyncPreloadAllMods()
    {
        // Set before loading so that CheckModsPreloaded, reached later through InitMods, skips a
        // second scan.
        ModsLoaded = true;

        bool result = false;
        // Keeps the coroutine advancing while the window is unfocused; it is switched back off
        // once loading finishes.
        Application.runInBackground = true;
        yield return LoadItems(true);

        yield return Steam_WorkshopIntegration.LoadItems(true);
        result = true;
        // The closing banner and its 0.25 s pause appear only when at least one local or workshop
        // mod was found.
        if(AllMods_Local.Count + Steam_WorkshopIntegration.AllMods_Workshop.Count > 0)
        {
            Steam_WorkshopIntegration.UI_CreateIcon(result ? "<color=#FFAAEE>ALL ASSETS LOADED</color>\n" : "<color=#FF7777>ERROR WHILE LOADING</color>\n");
            yield return new WaitForSeconds(0.25f);
        }
        Application.runInBackground = false;

        Game_Manager.GameTransitions.LoadScene("0_MainMenu");
    }

    /// <summary>
    /// Scans each subfolder of the mod directory for an info card, parses it into a ModItem, then
    /// loads that mod's assets and reports progress. Parse errors are logged per folder and never
    /// abort the scan.
    /// </summary>
    public static IEnumerator LoadItems(bool loadAsync = false)
    {
        Steam_WorkshopIntegration.UI_SetProgressText("Finding Local Items");

        UnityEngine.Debug.Log("<color=#FFBB88>    > > > FINDING </color> <color=#2288FF>LOCAL DOWNLOADS</color>");
        AddToLog("\nScanning for Local Mods...");

        DirectoryInfo[] directories = Saves_Manager.ReturnDirectory(ModDirectory).GetDirectories();

        // Folder names that already produced a mod, so a folder holding both info.txt and
        // info.json yields one mod from whichever valid card comes first.
        HashSet<string> AlreadyLoaded = new HashSet<string>();
        // Clearing first makes a rescan replace the list instead of appending duplicates.
        AllMods_Local.Clear();

        // Scan Every Folder for Info Cards
        for (int i = 0; i < directories.Length; i++)
        {
            DirectoryInfo dir = directories[i];
            // "info.*" can match other extensions; CheckInfoTextAndGetJSON keeps only info.txt and
            // info.json.
            FileInfo[] infos = dir.GetFiles("info.*");
            for (int j = 0; j < infos.Length; j++)
            {
                string infoFileData;
                if (CheckInfoTextAndGetJSON(infos[j], out infoFileData))
                {
                    try
                    {
                        // A continue inside the try moves on to the next info file of the same
                        // folder.
                        if(AlreadyLoaded.Contains(dir.Name)) continue;

                        ModItem thisMod = JsonUtility.FromJson<ModItem>(infoFileData);

                        // Cards lacking a Name or a Description are skipped with a warning and
                        // leave the folder free for its other info file.
                        if (thisMod.Name == "" || thisMod.Name == null || thisMod.Description == "" || thisMod.Description == null)
                        {
                            UnityEngine.Debug.LogWarning("info.txt contains no data");
                            continue;
                        }

                        // Every local mod starts enabled; LoadFile_EnabledMods may later switch it
                        // off.
                        thisMod.AmEnabled = true;
                        thisMod.Directory = dir;
                        // A null Dependencies array becomes an empty ID array, so DependencyIDs is
                        // never null for local mods.
                        thisMod.DependencyIDs = ConvertToWorkshopID(thisMod.Dependencies);
                        AllMods_Local.Add(thisMod);
                        AlreadyLoaded.Add(dir.Name);
                        AddToLog("  > FOUND: " + dir.FullName);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("info.txt fail in " + dir.Name + "\n" + e);
                        AddToLog("  > FAILED: " + dir.FullName + "\n" + e);
                    }
                }
            }
        }

        // With nothing found, the method ends here and the asset and pruning steps below are not
        // reached.
        if (AllMods_Local.Count == 0)
        {
            AddToLog("[ No Local Mods Found ]");
            Steam_WorkshopIntegration.UI_CreateIcon("<color=#DDDDDD>[ NO LOCAL ITEMS FOUND ]</color>\n");
            yield break;
        }

        // Progress runs from 0 to the mod count; three mods report 0/3, then 1/3, 2/3 and 3/3.
        Steam_WorkshopIntegration.UI_UpdateTotalMods(0, AllMods_Local.Count);
        Steam_WorkshopIntegration.UI_CreateIcon("<color=#FFAAEE>[ LOCAL ITEMS ]</color>\n");

        for (int i = 0; i < AllMods_Local.Count; i++)
        {
            IEnumerator load = AssetBundle_Handler.FindAllModAssets(AllMods_Local[i], loadAsync);
            // In async mode the nested enumerator is yielded for Unity to run; otherwise it is
            // drained on the spot.
            if(loadAsync) yield return load;
            else while (load.MoveNext()) ;

            Steam_WorkshopIntegration.UI_UpdateTotalMods(i + 1, AllMods_Local.Count);
        }

        // Remove all mods that hold no content
        AllMods_Local.RemoveAll(o => o.AmEmptyMod());
    }


    /// <summary>
    /// Returns false with a null JSON string for any file name other than the two card names, or
    /// when the file cannot be read.
    /// </summary>
    public static bool CheckInfoTextAndGetJSON(FileInfo f, out string outJSON)
    {
        outJSON = null;
        return AmInfoCard(f.Name) && Converter_JSON.LoadFile(f.FullName, out outJSON);
    }

    /// <summary>
    /// Exact, case-sensitive match: "Info.txt" or "info.JSON" is not a card.
    /// </summary>
    public static bool AmInfoCard(string inFilename)
    {
        return inFilename == "info.txt" || inFilename == "info.json";
    }

    /// <summary>
    /// Empties every registry that a commit fills, so a re-commit starts from base-game content
    /// only.
    /// </summary>
    public static void ClearAllMods()
    {
        Library_ScenesWithBundleNames.Clear();
        Converter_SC.ClearAllModdedCards();
        Converter_MO.ClearAllMadObjs();
        Converter_Event.ClearAllEvents();
        Converter_Cutscene.ClearAllCutscenes();
        Converter_Driver.ClearAllDrivers();
        Storage_GameAssets.ClearAllModdedObjects();
        Storage_GameAssets.ClearAllCustomEnums();

        FMOD_BankReader.ClearBanks();
    }

    /// <summary>
    /// Rebuilds all modded content from scratch; includeDisabled false commits only the enabled
    /// mods.
    /// </summary>
    public static void CommitAllModsIfPending(bool includeDisabled)
    {
        // Clearing first is what lets a mod that was just disabled disappear from the registries.
        ClearAllMods();
        List<ModItem> workingMods = ReturnAllMods(includeDisabled);
        LogMods(workingMods);
        
        CommitMods_Scenes(workingMods);
        CommitMods_MadObjs(workingMods);
        CommitMods_MadCards(workingMods);
        CommitMods_Cutscenes(workingMods);
        CommitMods_Drivers(workingMods);
        CommitMods_Banks(workingMods);

        // Saving here stores the current enabled flags, so Apply in the menu persists the user's
        // choice.
        SaveFile_EnabledMods();

        // Log_All already holds the scan entries from LoadItems, so the first mods.log covers both
        // the scan and the commit.
        SaveLogs();

        // After Commit
        Market_Main.ClearAllTierLists();
        Catalog_Weapons.CatalogAllWeapons();
        UI_Version.ResetVersion();
    }

    /// <summary>
    /// Reads the saved whitelist and applies it to every loaded mod, local and workshop alike.
    /// </summary>
    private static void LoadFile_EnabledMods()
    {
        foreach (FileInfo file in Saves_Manager.ReturnDirectory(ModDirectory).GetFiles(ModListName))
        {
            try
            {
                string fileData;
                if (!Converter_JSON.LoadFile(file.FullName, out fileData)) continue;

                EnabledWhitelist whitelist = JsonUtility.FromJson<EnabledWhitelist>(fileData);
                JsonUtility.FromJsonOverwrite(fileData, whitelist);

                foreach (ModItem mod in ReturnAllMods(true))
                {
                    // A mod is enabled exactly when its folder name is in the list, so any mod
                    // absent from an existing file is disabled, including a newly added one.
                    // Because the key is the folder name, a local and a workshop mod with the same
                    // folder name share one setting.
                    mod.AmEnabled = whitelist.Enabled.Contains(mod.Directory.Name);
                }
            }
            catch
            {   
                UnityEngine.Debug.LogError("LOAD MODS LIST ERROR: " + file.FullName);
                continue;
            }
            // Stops after the first file that parsed; a file that threw is skipped through the
            // catch's continue.
            break;
        }
    }

    /// <summary>
    /// Writes the folder names of all enabled mods; any failure is only logged and leaves the old
    /// file in place.
    /// </summary>
    private static void SaveFile_EnabledMods()
    {
        try
        {
            EnabledWhitelist whitelist = new EnabledWhitelist();
            whitelist.Enabled = new List<string>();

            foreach (ModItem mod in ReturnAllMods(true))
            {
                if (!mod.AmEnabled) continue;
                whitelist.Enabled.Add(mod.Directory.Name);
            }

            Converter_JSON.SaveFile(Saves_Manager.ReturnDirectory(ModDirectory).FullName + ModListName, JsonUtility.ToJson(whitelist));
        }
        catch
        {
            UnityEngine.Debug.LogError("SAVE MOD LIST ERROR!");
        }
    }

    /// <summary>
    /// Builds a new list on each call, local mods first and then workshop mods, so callers may
    /// modify it freely.
    /// </summary>
    public static List<ModItem> ReturnAllMods(bool includeDisabled)
    {
        List<ModItem> output = new List<ModItem>();

        output.AddRange(AllMods_Local);
        output.AddRange(Steam_WorkshopIntegration.AllMods_Workshop);

        if (!includeDisabled) output.RemoveAll(o => !o.AmEnabled);
        return output;
    }

    /// <summary>
    /// True as soon as any local or workshop mod is enabled, whether or not it has been committed
    /// yet.
    /// </summary>
    public static bool GameIsModded()
    {
        for(int i = 0; i < AllMods_Local.Count; i++)
        {
            if (AllMods_Local[i].AmEnabled)
                return true;
        }

        for (int i = 0; i < Steam_WorkshopIntegration.AllMods_Workshop.Count; i++)
        {
            if (Steam_WorkshopIntegration.AllMods_Workshop[i].AmEnabled)
                return true;
        }

        return false;
    }


    #region Commit CardInfos
    // Rather than live-converting all content now, 
    // Store the required information and convert when
    // Game actually tries to use information
    
    private static void CommitMods_Scenes(List<ModItem> inMods)
    {
        // Runs ApplyScene on each scene of each committed mod, after ClearAllMods has emptied the
        // scene library.
        foreach(ModItem mod in inMods)
        foreach(ModScene scene in mod.MyScenes)
            scene.ApplyScene();
    }

    /// <summary>
    /// The null guard is needed because Dictionary.ContainsKey throws on a null key.
    /// </summary>
    public static bool HaveCustomScene(string inPath)
    {
        return inPath != null && Library_ScenesWithBundleNames.ContainsKey(inPath);
    }
    public static string ReturnAssetBundle_ByScene(string inPath)
    {
        if (HaveCustomScene(inPath)) return Library_ScenesWithBundleNames[inPath];
        return null;
    }
    /// <summary>
    /// Matches on the loaded Scene's path, the same key form used by the string overload.
    /// </summary>
    public static bool HaveCustomScene(Scene inScene)
    {
        return Library_ScenesWithBundleNames.ContainsKey(inScene.path);
    }
    public static string ReturnAssetBundle_ByScene(Scene inScene)
    {
        if (HaveCustomScene(inScene)) return Library_ScenesWithBundleNames[inScene.path];
        return null;
    }
    /// <summary>
    /// Looser than ReturnFullScenePath: no leading "/" is required, so "Arena" also matches a path
    /// ending in "BigArena.unity". Null or empty names fail with foundPath null.
    /// </summary>
    public static bool HaveCustomScene_FindByName(string inName, out string foundPath)
    {
        if (inName != null && inName != "")
        {
            foreach(string path in Library_ScenesWithBundleNames.Keys)
            if (path.Contains(inName + ".unity"))
            {
                foundPath = path;
                return true;
            }
        }
        foundPath = null;
        return false;
    }
    

    /// <summary>
    /// Each mod's directory is passed to FMOD_BankReader once, after ClearBanks has run in
    /// ClearAllMods.
    /// </summary>
    private static void CommitMods_Banks(List<ModItem> inMods)
    {        
        AddToLog("\nScanning for FMOD Banks...");

        foreach (ModItem mod in inMods)
        {
            FMOD_BankReader.LoadBanks(mod.Directory);
        }
    }
    
    /// <summary>
    /// Registers every loaded Unity object of every committed mod. Null entries are skipped without
    /// logging.
    /// </summary>
    private static void CommitMods_MadObjs(List<ModItem> inMods)
    {        
        AddToLog("\nScanning for MadObjects...");

        foreach (ModItem mod in inMods)
        foreach(UnityEngine.Object obj in mod.MyObjs)
        {
            // The try is per object, so one failing object is logged and the rest still register.
            try
            {
                if (obj != null)
                    CommitObj(obj, mod);
            }
            catch(Exception e)
            {
                AddToLog(" > FAIL: " + (obj == null ? "UNKNOWN" : obj.name));
                UnityEngine.Debug.Log("<color=red>MadObj COMMIT ERROR!!</color> " + e);
            }
        }
    }

    /// <summary>
    /// Dispatches on the object's runtime type: GameObjects are registered by their MadObj or
    /// ParticleSystem component, or as plain GameObjects, and five other asset types go to
    /// Storage_GameAssets. Any other type returns without logging. Success false means the registry
    /// refused the object, which is logged as a duplicate name.
    /// </summary>
    private static void CommitObj(UnityEngine.Object inObj, ModItem inSource)
    {
        Type typeObj = inObj.GetType();

        string MatchType = "";
        string MatchType_Clean = "";
        bool Success = false;

        // Unity Types
        if (typeof(GameObject).IsAssignableFrom(typeObj))
        {
            GameObject gameObj = inObj as GameObject;
            MadObj obj = gameObj.GetComponent<MadObj>();

            // Strip Shader
            Effects_ObjectVisuals.CleanShaders(gameObj);
            // A MadObj component takes precedence over a ParticleSystem on the same GameObject.
            if (obj)
            {
                Success = Converter_MO.RegisterMadObj(obj);
                // The log label comes from the component's type name with "MadObj_" rewritten,
                // e.g. MadObj_X becomes "MadObject - X".
                MatchType = MatchType_Clean = obj.GetType().ToString().Replace("MadObj_", "MadObject - ");
            }
            else
            {
                ParticleSystem psys = gameObj.GetComponent<ParticleSystem>();
                if (psys)
                {
                    Success = Storage_GameAssets.RegisterAsset(psys);
                    MatchType = "ParticleSystem + GameObject";
                    MatchType_Clean = "ParticleSystem";
                }
                else
                {
                    Success = Storage_GameAssets.RegisterAsset(gameObj);
                    MatchType = MatchType_Clean = "GameObject";
                }
            }
        }
        else if (typeof(AnimationClip).IsAssignableFrom(typeObj))
        {
            Success = Storage_GameAssets.RegisterAsset(inObj as AnimationClip);
        }
        else if (typeof(Material).IsAssignableFrom(typeObj))
        {
            Effects_ObjectVisuals.CleanShaders(inObj as Material);
            Success = Storage_GameAssets.RegisterAsset(inObj as Material);
        }
        else if (typeof(Sprite).IsAssignableFrom(typeObj))
        {
            Success = Storage_GameAssets.RegisterAsset(inObj as Sprite);
        }
        else if (typeof(Texture2D).IsAssignableFrom(typeObj))
        {
            Success = Storage_GameAssets.RegisterAsset(inObj as Texture2D);
        }
        else if (typeof(Font).IsAssignableFrom(typeObj))
        {
            Success = Storage_GameAssets.RegisterAsset(inObj as Font);
        }
        else
        {
            // Unsupported types exit before the log lines, so they leave no trace in either log.
            return;
        }

        // Non-GameObject branches fall back to the type name without its namespace, e.g.
        // "UnityEngine.Material" becomes "Material".
        if (MatchType == "")
        {
            MatchType = MatchType_Clean = inObj.GetType().ToString().Replace("UnityEngine.", "");
        }

        // Both ADDED entries are written even when Success is false; the duplicate error is added
        // below them.
        AddToLog(" > ADDED: " + inObj.name + " (" + MatchType + ") from Mod: " + inSource.Name);
        AddToLog(inObj.name + " (" + MatchType_Clean + ") from Dir: " + inSource.Directory, LogType.Directories);
        if (Success) UnityEngine.Debug.Log("<color=#AA44BA>Registered</color> <color=#F566FF>NEW</color> MadObj <color=white>" + inObj.name + "</color> as (<color=#F566FF>" + inObj.GetType() + "</color>) <color=grey>TAG:" + (typeof(GameObject).IsAssignableFrom(inObj.GetType()) ? (inObj as GameObject).tag : " N/A") + "</color>", inObj);
        else  AddToLog("  ! ERROR: MadObj named \"" + inObj.name + "\" already exists!");
    }

    /// <summary>
    /// Registers all mod cards in multiple passes so that a card whose Root names another modded
    /// card of the same type is registered after that parent and linked to it. Cards whose parent
    /// never shows up are force-added unlinked once a pass makes no progress.
    /// </summary>
    private static void CommitMods_MadCards(List<ModItem> inMods)
    {
        AddToLog("\nScanning for MadCards...");

        List<MadCard> allCards = new List<MadCard>();

        foreach (ModItem mod in inMods)
            allCards.AddRange(mod.MyCards);

        // Sort card Priorty if same stat type
        allCards.Sort(delegate (MadCard a, MadCard b)
        {
            // Orders first by TypePriority and then by Priority; within one pass this order
            // decides which cards register before the others.
            if(a.TypePriority() == b.TypePriority())
            {
                return a.Priority.CompareTo(b.Priority);
            }
            return a.TypePriority().CompareTo(b.TypePriority());
        });

        List<MadCard> cards_Converted = new List<MadCard>();
        List<MadCard> cards_Registered = new List<MadCard>();
        // AddOnStep is false only for the first pass; ForceAdd is set after a pass that converted
        // nothing while cards remain; loops counts passes toward the 9000-pass cap.
        bool AddOnStep = false;
        bool ForceAdd = false;
        int loops = 0;
        
        // Per card type, maps Filename to the registered card; parents are looked up only among
        // cards of the same runtime type.
        Dictionary<Type, Dictionary<string, MadCard>> CatalogOfCards = new Dictionary<Type, Dictionary<string, MadCard>>();
        
        UnityEngine.Debug.Log("<color=#AA88FF>      ======================================== </color>");
        UnityEngine.Debug.Log("<color=#AA88FF>      ========= Beginning Conversion [<color=#BB99FF>" + allCards.Count + "</color> cards] ========= </color>");
        // Trace with B (Root "A") sorted before A (empty Root), and no existing stat card "A":
        // pass 1 skips B, since A is not in the catalog yet, and registers A; pass 2 registers B
        // with A as parent. If only B existed, pass 1 converts nothing, so pass 2 runs with
        // ForceAdd and registers B with no parent.
        while (true)
        {
            // Stop process after many failed loops
            // OR after a step that added nothing and no force add is pending
            if (loops >= 9000 || allCards.Count <= 0 || (AddOnStep && cards_Converted.Count <= 0 && !ForceAdd))
                break;

            loops++;
            
            cards_Converted.Clear();

            foreach (MadCard newCard in allCards)
            {
                // PreInit runs on a waiting card in every pass it is still pending, so it can run
                // more than once per card.
                newCard.PreInit();

                if (newCard.Filename == "")
                {
                    AddToLog(" > FAILED: " + newCard.Name + " (" + newCard.DisplayName + ") missing Filename!");
                    continue;
                }

                Type cardType = newCard.GetType();
                if (!CatalogOfCards.ContainsKey(cardType))
                    CatalogOfCards.Add(cardType, new Dictionary<string, MadCard>());

                // A card may register when it has no Root, when its Root is already in this type's
                // catalog, or when ReturnStatCard finds a card by that name.
                bool karma = newCard.Root == "" || CatalogOfCards[cardType].ContainsKey(newCard.Root) || newCard.ReturnStatCard(newCard.Root) != null;
                if (karma == false && !ForceAdd)
                    continue;


                UnityEngine.Debug.Log(" > <color=#9966BB>[" + loops + "]" + " "
                    + " [" + newCard.GetType() + "] <color=white>" + newCard.Filename
                    + "</color> (" + newCard.Name + " ext: <color=#" + (ForceAdd ? "FF3300" : (CatalogOfCards[cardType].ContainsKey(newCard.Root) ? "99CCFF" : "BB99EE")) + ">" + newCard.Root + "</color>)</color>");
                

                // A parent is linked only from the modded catalog; a Root satisfied by
                // ReturnStatCard alone, or a forced card, gets null here.
                newCard.SetParentCard(newCard.Root == null || !CatalogOfCards[cardType].ContainsKey(newCard.Root) ? null : CatalogOfCards[cardType][newCard.Root]);

                // A second card with the same type and Filename replaces the first in the catalog,
                // so later cards override earlier ones for parent lookups.
                if (!CatalogOfCards[cardType].ContainsKey(newCard.Filename))
                    CatalogOfCards[cardType].Add(newCard.Filename, newCard);
                else
                    CatalogOfCards[cardType][newCard.Filename] = newCard;

                cards_Converted.Add(newCard);
                cards_Registered.Add(newCard);

            }

            // Cards already flagged RegisterSuccess are dropped here as well, even if this pass
            // did not convert them, and so are cards missing a Filename (already logged as failed).
            allCards.RemoveAll(o => cards_Converted.Contains(o) || o.RegisterSuccess || o.Filename == "");

            // Force add the remaining cards next step if nothing was added in this one
            ForceAdd = cards_Converted.Count <= 0 && allCards.Count > 0;
            // From now on a pass that converted nothing ends the loop unless it set ForceAdd.
            AddOnStep = true;
        }

        // Order matters: every registered card gets SetRootStatCard before events are converted,
        // and PostInit runs only after the events exist.
        for(int i = 0; i < cards_Registered.Count; i++)
            cards_Registered[i].SetRootStatCard();
        CommitMods_Events(inMods);
        for (int i = 0; i < cards_Registered.Count; i++)
            cards_Registered[i].PostInit();

        // Whatever is still pending here, for example cards left when the pass cap is reached, is
        // logged as failed.
        for (int i = 0; i < allCards.Count; i++)
            AddToLog(" > FAILED: " + allCards[i].Filename + " (" + allCards[i].DisplayName + ")");

        UnityEngine.Debug.Log("<color=#AA88FF>      ========= Conversion Complete! [<color=#BB99FF>" + cards_Registered.Count + " cards</color>] ========= </color>");
        UnityEngine.Debug.Log("<color=#AA88FF>      ======================================== </color>");
    }

    /// <summary>
    /// Gathers event and mission cards from all committed mods, drops those without a Filename, and
    /// converts them in a single call; it runs from CommitMods_MadCards, between SetRootStatCard
    /// and PostInit.
    /// </summary>
    private static void CommitMods_Events(List<ModItem> inMods)
    {
        // Find all event cards ready to convert
        List<EventCard> all = new List<EventCard>();
        List<MissionCard> missions = new List<MissionCard>();
        foreach (ModItem mod in inMods)
        {
            foreach (EventCard card in mod.MyEvents)
            {
                if (card.Filename == "")
                {
                    AddToLog(" > WARNING: EventCard in Mod " + mod.Name + " has no Filename.");
                    continue;
                }
                all.Add(card);
            }
            foreach (MissionCard card in mod.MyMissions)
            {
                if (card.Filename == "")
                {
                    AddToLog(" > WARNING: MissionCard in Mod " + mod.Name + " has no Filename.");
                    continue;
                }
                missions.Add(card);
            }
        }
        Converter_Event.ConvertEventCards(all, missions);
    }

    private static void CommitMods_Cutscenes(List<ModItem> inMods)
    {
        List<CutsceneCard> allCutscenes = new List<CutsceneCard>();
        foreach (ModItem mod in inMods)
        {
            foreach (CutsceneCard card in mod.MyCutscenes)
            {
                if (card.Filename == "")
                {
                    AddToLog(" > WARNING: CutsceneCard in Mod " + mod.Name + " has no Filename.");
                    continue;
                }
                allCutscenes.Add(card);
            }
        }
        // Cutscene cards without a Filename are skipped with a warning; the rest of all mods are
        // registered together.
        Converter_Cutscene.RegisterCutsceneCards(allCutscenes);
    }

    private static void CommitMods_Drivers(List<ModItem> inMods)
    {
        List<DriverCard> allDrivers = new List<DriverCard>();
        foreach (ModItem mod in inMods)
        {
            foreach (DriverCard card in mod.MyDrivers)
            {
                if (card.Filename == "")
                {
                    AddToLog(" > WARNING: DriverCard in Mod " + mod.Name + " has no Filename.");
                    continue;
                }
                allDrivers.Add(card);
            }
        }
        // Same filtering as cutscenes: driver cards lacking a Filename are logged and excluded.
        Converter_Driver.RegisterDriverCards(allDrivers);
    }
    #endregion

    #region Logging
    /// <summary>
    /// Both lists are created together, so checking Log_All alone is enough.
    /// </summary>
    private static void InitLog()
    {
        if (Log_All != null) return;

        Log_All = new List<string>();
        Log_Directories = new List<string>();
    }

    /// <summary>
    /// Numbers the committed mods from 1 and tags each as workshop or local by its AmWorkshop flag.
    /// </summary>
    private static void LogMods(List<ModItem> inMods)
    {
        AddToLog("\nMods Enabled:");

        for (int i = 0; i < inMods.Count; i++)
        {
            AddToLog("  > (" + (i + 1) + ") " + (inMods[i].AmWorkshop ? "[WORKSHOP]" : "[LOCAL]") + " " + inMods[i].Directory.FullName);
        }
    }
    /// <summary>
    /// Directory entries go only to directories.log; all other entries go only to mods.log.
    /// </summary>
    public static void AddToLog(string inString, LogType inType = LogType.Standard)
    {
        InitLog();
        
        if (inType == LogType.Directories)
        {
            Log_Directories.Add(inString);
            return;
        }
        Log_All.Add(inString);
    }

    /// <summary>
    /// Writes both logs into the mod directory and clears the lists, so each commit's logs start
    /// empty.
    /// </summary>
    private static void SaveLogs()
    {
        string finalLog = "\t=== MOD LOG ===";
        foreach (string s in Log_All)
            finalLog += ("\n" + s);

        finalLog += ("\n\n\t=== END OF LOG ===");
        // Entries are wrapped in a header and footer, each on its own line.
        Converter_JSON.SaveFile(Saves_Manager.ReturnDirectory(ModDirectory).FullName + ModLogName, finalLog);

        Log_All.Clear();
        
        finalLog = "";

        // Newline-joined: the entry equal to the first one is written without a leading newline.
        foreach (string s in Log_Directories)
            finalLog += (s == Log_Directories[0] ? "" : "\n") + s;

        Converter_JSON.SaveFile(Saves_Manager.ReturnDirectory(ModDirectory).FullName + DirectoryLogName, finalLog);
        
        Log_Directories.Clear();
    }
    #endregion
    #region UI Display

    public enum MenuType
    {
        Mods,
        Campaigns
    }

    /// <summary>
    /// Snapshot of the mods that were enabled when the mod menu was built; Cancel restores the
    /// enabled flags from it and Apply discards it.
    /// </summary>
    private HashSet<ModItem> AppliedMods = new HashSet<ModItem>();

    /// <summary>
    /// Switches to the mod menu, building it on first use; an existing menu is reused without
    /// taking a new snapshot.
    /// </summary>
    public void Button_OpenModMenu()
    {
        currentType = MenuType.Mods;
        currentMenu = currentMenu_Mods;
        if (currentMenu != null) return;

        foreach(ModItem item in ReturnAllMods(false))
            AppliedMods.Add(item);

        CreateModsMenu();
        DisableMainMenuPanels();
    }

    /// <summary>
    /// One list button per loaded mod (enabled or not) with a checkmark icon; the first button
    /// starts selected.
    /// </summary>
    private void CreateModsMenu()
    {
        List<UI_MenuButtons.ListButtonInfo> info = new List<UI_MenuButtons.ListButtonInfo>();

        bool firstSelection = true;
        List<ModItem> allMods = ReturnAllMods(true);

        foreach (ModItem item in ReturnAllMods(true))
        {
            List<string> text = new List<string>();
            // TITLE
            text.Add(item.Name);
            // DESCR
            text.Add("  " + item.ReturnTagString(true));
            text.Add(null);

            UI_MenuButtons.ListButtonInfo modInfo =
                new UI_MenuButtons.ListButtonInfo(text, null, new UI_MenuButtons.SpriteInfo(Ref_Checkmark, new Color(1f, 0.55f, 0.15f)), Action_SelectMod);

            modInfo.target = item;
            // Only the first mod starts selected; every later button gets false.
            modInfo.StartSelected = firstSelection;
            firstSelection = false;


            info.Add(modInfo);
        }

        currentMenu = currentMenu_Mods = UI_MenuButtons.NewMenu(new List<string>() { "Select Mods to Enable", null }, null, new List<UI_MenuButtons.ButtonInfo>() 
        {
            new UI_MenuButtons.ButtonInfo("Apply", Action_ApplyMods),
            new UI_MenuButtons.ButtonInfo("Cancel", Action_Cancel_Mods),
        }, false, true);

        currentMenu_Mods.AddFeature_List(info, 1);
        currentMenu_Mods.Modify_Height(1200, true);
        currentMenu_Mods.Modify_WidthMin(950);
        currentMenu_Mods.Modify_ContainerPos(new Vector2(-500, 0));

        // Icons are synced after the list exists, since SetModEnabled_Icon finds buttons through
        // currentMenu_Mods.
        foreach(ModItem mod in allMods)
            SetModEnabled_Icon(mod);

        // Each list button gets a right-click handler tied to its own mod.
        foreach (UI_MenuButtons.ListButton listButton in currentMenu.GetListButtons())
            listButton.gameObject.AddComponent<RightClickWatcher>().Init(listButton.myTarget as ModItem, this);
    }
    /// <summary>
    /// Lets a right click toggle a mod's enabled state directly from the list; other mouse buttons
    /// are ignored here.
    /// </summary>
    public class RightClickWatcher : MonoBehaviour, IPointerClickHandler
    {
        private ModItem linkedMod;
        private Mod_Manager linkedManager;
        public void Init(ModItem inMod, Mod_Manager inManager)
        {
            linkedMod = inMod;
            linkedManager = inManager;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Right) return;
            // Goes through the dependency-aware path, so enabling by right click also enables
            // missing workshop dependencies.
            linkedManager.EnableMods_CheckDependencies(linkedMod, !linkedMod.AmEnabled);
        }
    }

    private void Action_SelectMod(object inTarget, bool inToggle)
    {
        // Only the select half of a toggle opens a preview; deselect events are ignored.
        if (!inToggle) return;

        ModItem mod = inTarget as ModItem;
        SelectMod(mod);
    }

    /// <summary>
    /// Commits only enabled mods, which also writes enabled.txt and the logs.
    /// </summary>
    private bool Action_ApplyMods()
    {
        CommitAllModsIfPending(false);
        AppliedMods.Clear();

        SetPreviewWindow(false);
        return true;
    }

    /// <summary>
    /// Reverts every mod to its state in the snapshot: a mod is enabled exactly when it is in
    /// AppliedMods.
    /// </summary>
    private bool Action_Cancel_Mods()
    {
        foreach (ModItem item in ReturnAllMods(true))
            item.AmEnabled = AppliedMods.Contains(item);
        AppliedMods.Clear();

        SetPreviewWindow(false);
        return true;
    }


    /// <summary>
    /// Static, so the dependency setting persists across Mod_Manager instances for the session.
    /// </summary>
    private static bool dependenciesOn = true;
    public void Button_EnableDependencies(bool inEnable)
    {
        dependenciesOn = inEnable;
        SetDependencyButton(dependenciesOn);
    }


    /// <summary>
    /// Works as a toggle: if any mod is disabled, all become enabled; if all are already enabled,
    /// all become disabled. Dependency checks are skipped since every mod is in the list already.
    /// </summary>
    public void Button_EnableAllMods()
    {
        bool foundDisabled = false;

        List<ModItem> newMods = ReturnAllMods(true);

        foreach (ModItem mod in newMods)
        {
            if (mod.AmEnabled) continue;

            foundDisabled = true;
            break;
        }

        EnableMods_CheckDependencies(newMods, foundDisabled, false);
    }

    public bool MainMenuCanTurnOff = true;

    public void Button_EnableMod(bool inEnable)
    {
        if (currentViewedMod == null) return;
        EnableMods_CheckDependencies(currentViewedMod, inEnable);
    }

    /// <summary>
    /// Updates the flag, the list icon and, for the previewed mod, the enable/disable buttons.
    /// </summary>
    private void SetModEnabled(ModItem inMod, bool inEnable)
    {
        inMod.AmEnabled = inEnable;
        // Update Sprite
        SetModEnabled_Icon(inMod);

        if (inMod == currentViewedMod)
            SetEnableButton(inMod.AmEnabled);
    }

    private void SetModEnabled_Icon(ModItem inMod)
    {
        // The null-conditional leaves icon null when no button is linked to the mod, and the Unity
        // bool check then skips it.
        Image icon = currentMenu_Mods.ReturnButtonByLinkedObject_List(inMod)?.myIcons[0];
        if (icon) icon.enabled = inMod.AmEnabled;
    }

    private void EnableMods_CheckDependencies(ModItem inMod, bool inEnable, bool checkDependencies = true)
    {
        List<ModItem> mods = new List<ModItem>();
        mods.Add(inMod);
        EnableMods_CheckDependencies(mods, inEnable, checkDependencies);
    }

    /// <summary>
    /// Consumes inMods as a work queue, so the caller's list is empty afterwards. Enabling can
    /// append workshop dependencies, e.g. A needing disabled B and enabled C: [A] enables A and
    /// queues B, then [B] enables B and the loop ends. The failsafe caps the loop at 999 items.
    /// </summary>
    private void EnableMods_CheckDependencies(List<ModItem> inMods, bool inEnable, bool checkDependencies = true)
    {
        int failsafe = 999;

        while (inMods.Count > 0 && failsafe > 0)
        {
            failsafe--;
            ModItem mod = inMods[0];
            SetModEnabled(mod, inEnable);

            // Dependencies are followed only when enabling; disabling a mod leaves the mods that
            // depend on it untouched.
            if (inEnable && checkDependencies && dependenciesOn)
            {
                foreach (PublishedFileId_t id in mod.DependencyIDs)
                {
                    WorkshopItem dependency = FindModByWorkshopID(id);
                    if (dependency == null) continue;
                    // Already-enabled dependencies are not queued, which stops dependency cycles
                    // from looping; unresolved IDs are skipped.
                    if (!dependency.AmEnabled) inMods.Add(dependency);
                }
            }

            inMods.RemoveAt(0);
        }
    }

    /// <summary>
    /// Opening the preview locks both open-menu buttons and lifts this canvas one sorting step
    /// above the current menu's canvas so the preview draws on top of it.
    /// </summary>
    private void SetPreviewWindow(bool inOpen)
    {
        if (!PreviewWindow) return;

        PreviewWindow.gameObject.SetActive(inOpen);
        Button_OpenMods.interactable = !inOpen;
        Button_OpenCampaigns.interactable = !inOpen;

        if (!inOpen || currentMenu == null)
            ClearPreviewImage();
        else
            MyCanvas.sortingOrder = currentMenu.GetComponent<Canvas>().sortingOrder + 1;

        SetNewContLoadPanel(inOpen);
    }

    private bool haveCampaigns;
    /// <summary>
    /// The panel appears only when opening in campaign mode with campaigns present, and showing it
    /// hides the main menu.
    /// </summary>
    private void SetNewContLoadPanel(bool inOn)
    {
        inOn = inOn && currentType == MenuType.Campaigns && haveCampaigns;
        CampaignNewContLoad.gameObject.SetActive(inOn);
        if(inOn)MainMenu_TurnOnOff(false);
    }

    /// <summary>
    /// Fills the preview from the mod's metadata, then picks a thumbnail: a local preview.* file
    /// wins, otherwise workshop items may download one.
    /// </summary>
    private void SelectMod(ModItem inMod)
    {
        currentViewedMod = inMod;
        currentViewedCampaign = null;
        SetPreviewWindow(true);
        SetEnableButton(inMod.AmEnabled);
        SetDependencyButton(true);

        Button_EnableAll.gameObject.SetActive(true);

        Title.text = inMod.Name;
        Description.text = inMod.Description;
        Author.text = inMod.Author;
        Tags.text = inMod.ReturnTagString(false);

        ClearPreviewImage();
        // Only the first file matching "preview.*" is used; extra matches are ignored.
        FileInfo[] previews = inMod.Directory.GetFiles("preview.*");
        if (previews.Length > 0)
        {
            byte[] jpgData = File.ReadAllBytes(previews[0].FullName);
            // ImageConversion.LoadImage resizes the texture to the decoded image, so 512x512 is
            // only a starting size.
            Texture2D texture = new Texture2D(512, 512);
            ImageConversion.LoadImage(texture, jpgData);
            if (texture)
            {
                SetThumbnail(texture);
                return;
            }
        }

        // The download runs for workshop items only, and not when the nosteamicons launch
        // parameter is present.
        if (typeof(WorkshopItem).IsAssignableFrom(inMod.GetType()) && !LaunchParameters_Manager.HaveParameter(LaunchParameters_Manager.Params.nosteamicons))
            StartCoroutine(DownloadPreviewImage(inMod as WorkshopItem));
    }


    /// <summary>
    /// Fetches the workshop preview URL and shows it only if the same mod is still being viewed.
    /// </summary>
    private IEnumerator DownloadPreviewImage(WorkshopItem inMod)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(inMod.PreviewURL);
        yield return request.SendWebRequest();

        // Discards a finished download after the user moved to another mod, so a slow response
        // cannot replace the current thumbnail.
        if (inMod != currentViewedMod) yield break;

        if (request.isNetworkError || request.isHttpError)
        {
            UnityEngine.Debug.Log(request.error + ":  <color=white>" + inMod.PreviewURL + "</color>");
            yield break;
        }

        SetThumbnail(((DownloadHandlerTexture)request.downloadHandler).texture);
    }

    private void ClearPreviewImage()
    {
        ThumbnailImage.texture = null;
        ThumbnailImage.gameObject.SetActive(false);
    }
    /// <summary>
    /// A null texture hides the thumbnail object instead of showing an empty image.
    /// </summary>
    private void SetThumbnail(Texture2D inImage)
    {
        ThumbnailImage.gameObject.SetActive(inImage != null);
        ThumbnailImage.texture = inImage;
    }

    /// <summary>
    /// Exactly one of the two buttons is active: Button_Enable when amEnabled is true,
    /// Button_Disable otherwise; SetDependencyButton follows the same rule.
    /// </summary>
    private void SetEnableButton(bool amEnabled)
    {
        Button_Enable.gameObject.SetActive(amEnabled);
        Button_Disable.gameObject.SetActive(!amEnabled);
    }
    private void SetDependencyButton(bool amEnabled)
    {
        Button_Dep_Enable.gameObject.SetActive(amEnabled);
        Button_Dep_Disable.gameObject.SetActive(!amEnabled);
    }
    #endregion

    public void TurnOn()
    {
        if(myAnimator != null)  myAnimator.Play("Open");
        if(currentMenu != null) currentMenu.gameObject.SetActive(true);

        // The preview reopens only if a menu exists and a mod or campaign was being viewed before
        // TurnOff.
        SetPreviewWindow(currentMenu != null && (currentViewedCampaign != null || currentViewedMod != null));
    }

    /// <summary>
    /// Closes the preview before hiding the menu, which also releases the thumbnail and the open
    /// buttons.
    /// </summary>
    public void TurnOff()
    {
        SetPreviewWindow(false);
        if(myAnimator != null)  myAnimator.Play("Close");
        if(currentMenu != null) currentMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deselects every main-menu button through the static UI_MainMenu.currentMenu, which must be
    /// set.
    /// </summary>
    private void DisableMainMenuPanels()
    {
        for (int i = 0; i < UI_MainMenu.currentMenu.AllButtons.Length; i++)
            UI_MainMenu.currentMenu.AllButtons[i].DeselectMe();
    }

    /// <summary>
    /// MainMenuCanTurnOff reads false only while the main menu's TurnOn or TurnOff call runs, then
    /// returns to true.
    /// </summary>
    private void MainMenu_TurnOnOff(bool inOn)
    {
        MainMenuCanTurnOff = false;
        if (inOn) UI_MainMenu.currentMenu.TurnOn();
        else      UI_MainMenu.currentMenu.TurnOff();
        MainMenuCanTurnOff = true;
    }

    #region Campaign Select


    /// <summary>
    /// Campaign counterpart of Button_OpenModMenu; the menu is built on first use and reused later.
    /// </summary>
    public void Button_OpenCampaignMenu()
    {
        currentType = MenuType.Campaigns;
        currentMenu = currentMenu_Campaigns;
        if (currentMenu != null) return;

        CreateCampaignMenu();
        DisableMainMenuPanels();
    }

    /// <summary>
    /// Lists the StatCard_CustomCampaign cards that exist when the menu is first built; the list is
    /// not refreshed on later opens.
    /// </summary>
    private void CreateCampaignMenu()
    {
        List<UI_MenuButtons.ListButtonInfo> info = new List<UI_MenuButtons.ListButtonInfo>();

        bool firstSelection = true;
        // Records whether the list is empty, which SetNewContLoadPanel checks before showing the
        // start panel.
        haveCampaigns = false;
        foreach (StatCard_CustomCampaign card in StatCard_Base.ReturnAllCardsByType<StatCard_CustomCampaign>())
        {
            haveCampaigns = true;

            List<string> text = new List<string>();
            // TITLE
            text.Add(card.ShortName);
            // DESCR
            text.Add("  ");
            text.Add(null);

            UI_MenuButtons.ListButtonInfo campaignInfo =
                new UI_MenuButtons.ListButtonInfo(text, null, new UI_MenuButtons.SpriteInfo(Ref_Checkmark, new Color(1f, 0.55f, 0.15f)), Action_SelectCampaign);

            campaignInfo.target = card;
            campaignInfo.StartSelected = firstSelection;
            firstSelection = false;

            info.Add(campaignInfo);
        }

        currentMenu = currentMenu_Campaigns = UI_MenuButtons.NewMenu(new List<string>() { "Custom Campaigns", null }, null, new List<UI_MenuButtons.ButtonInfo>()
        {
            new UI_MenuButtons.ButtonInfo("Cancel", Action_CancelCampaign),
        }, false, true);

        currentMenu_Campaigns.AddFeature_List(info, 1);
        currentMenu_Campaigns.Modify_Height(1200, true);
        currentMenu_Campaigns.Modify_WidthMin(950);
        currentMenu_Campaigns.Modify_ContainerPos(new Vector2(-500, 0));
    }


    private void Action_SelectCampaign(object inTarget, bool inToggle)
    {
        if (!inToggle) return;

        StatCard_CustomCampaign campaign = inTarget as StatCard_CustomCampaign;
        SelectCampaign(campaign);
    }

    /// <summary>
    /// Closes the preview and brings the main menu back, undoing what opening a campaign preview
    /// hid.
    /// </summary>
    private bool Action_CancelCampaign()
    {
        SetPreviewWindow(false);
        MainMenu_TurnOnOff(true);
        return true;
    }

    /// <summary>
    /// Reuses the mod preview with every mod control hidden; Author and Tags are blanked since
    /// campaigns fill neither.
    /// </summary>
    private void SelectCampaign(StatCard_CustomCampaign inCampaign)
    {
        currentViewedCampaign = inCampaign;
        currentViewedMod = null;
        SetPreviewWindow(true);
        Button_Enable.gameObject.SetActive(false);
        Button_Disable.gameObject.SetActive(false);
        Button_Dep_Enable.gameObject.SetActive(false);
        Button_Dep_Disable.gameObject.SetActive(false);
        Button_EnableAll.gameObject.SetActive(false);


        Title.text = inCampaign.FullName;
        Description.text = inCampaign.Description;
        Author.text = "";
        Tags.text = "";

        ClearPreviewImage();
        // Uses the campaign icon's texture as the thumbnail, or hides it when there is no icon.
        SetThumbnail(inCampaign.Icon ? inCampaign.Icon.texture : null);
    }
    #endregion

    /// <summary>
    /// Music is stopped only when the custom stage starts from the main menu scene.
    /// </summary>
    public static void CustomStageLaunched()
    {
        if (Game_Manager.currentScene == "0_MainMenu")
            Music_Manager.StopAllTracks();
    }


    #region WorkshopItems
    /// <summary>
    /// Resolves a mod's dependency IDs against workshop items. IDs [1, 2] with only 1 present give
    /// dependencies [item 1] and fails [2], and the call still returns true.
    /// </summary>
    public static bool ReturnDependencies(ModItem inMod, out List<WorkshopItem> outDependencies, out List<PublishedFileId_t> outFails)
    {
        outDependencies = null;
        outFails = null;

        // Without dependencies both outputs stay null and the result is false, so callers must
        // check the result before using them.
        if (inMod.DependencyIDs == null || inMod.DependencyIDs.Length == 0) return false;

        outDependencies = new List<WorkshopItem>();
        outFails = new List<PublishedFileId_t>();
        foreach (PublishedFileId_t id in inMod.DependencyIDs)
        {
            WorkshopItem item = FindModByWorkshopID(id);
            if (item != null) outDependencies.Add(item);
            else outFails.Add(id);
        }

        return true;
    }

    /// <summary>
    /// Converts raw IDs from an info card one by one; null input gives an empty array, never null.
    /// </summary>
    public static PublishedFileId_t[] ConvertToWorkshopID(ulong[] inIds)
    {
        if (inIds == null) return new PublishedFileId_t[0];

        PublishedFileId_t[] outIDs = new PublishedFileId_t[inIds.Length];
        for (int i = 0; i < inIds.Length; i++)
            outIDs[i] = (PublishedFileId_t)inIds[i];

        return outIDs;
    }
    /// <summary>
    /// Searches only the workshop list, so a local mod never satisfies a dependency; returns null
    /// when no ID matches.
    /// </summary>
    public static WorkshopItem FindModByWorkshopID(PublishedFileId_t inID)
    {
        return (Steam_WorkshopIntegration.AllMods_Workshop.Find(o => o.ID == inID));
    }

    #endregion
}
