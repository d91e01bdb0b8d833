/*
 * Holds the game's global state and runs the startup, per-scene and scene-change flow. The first
 * Awake in the process builds every catalog, mod and option once. Each later scene's manager only
 * does per-scene setup: it rejects duplicates, resets scene state, builds the HUD, starts music,
 * chooses the visible start room and waits in a coroutine until the map is ready. Static fields
 * carry the selected career, the game mode, the pause sources and the per-mode feature table
 * across scene loads. Update accumulates frame times and drives slow motion. The nested
 * GameTransitions class routes every scene change through SetCurrentScene and then
 * LoadLevel_Application.
 */
using FMODUnity;
using SubClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using SpecialEvents;
using Cutscene;

public class Game_Manager : MonoBehaviour
{
    /// <summary>
    /// The live manager for the current scene. Awake assigns it and OnDestroy clears it. Many
    /// static methods here dereference it, so they need a manager present in the scene.
    /// </summary>
    public static Game_Manager currentManager = null;

    //GAME DETAILS
    public static string gameName;

    public enum ReleaseStatus { Alpha, Beta, Demo, Release, Dev }

    /// <summary>
    /// Selects the entry in both version tables and decides ModsEnabled and AmDemoVersion. The
    /// setter is private and nothing in this class assigns it after the initializer, so it stays at
    /// its initial value for the whole run.
    /// </summary>
    public static ReleaseStatus currentReleaseStatus { get; private set; } = ReleaseStatus.Beta;
    /// <summary>
    /// Numeric part of the version string for each status. ReturnGameVersion pads it to at least
    /// two decimals: 1.1 becomes "1.10", while 1.06 is kept as "1.06".
    /// </summary>
    public static Dictionary<ReleaseStatus, float> gameVersion_ByType = new Dictionary<ReleaseStatus, float>
    {
        { ReleaseStatus.Alpha, 0.01f },
        { ReleaseStatus.Beta, 1.06f },
        { ReleaseStatus.Demo, 1.03f },
        { ReleaseStatus.Release, 1.03f },
        { ReleaseStatus.Dev, 1.13f }
    };
    /// <summary>
    /// AmDemoVersion compares the current status against this value.
    /// </summary>
    private static ReleaseStatus DemoVersion = ReleaseStatus.Demo;

    /// <summary>
    /// Suffix that ReturnGameVersion appends after one more dot. With Beta the full string is "Beta
    /// v1.06.00f.00".
    /// </summary>
    public static Dictionary<ReleaseStatus, string> gameVersionExt_ByType = new Dictionary<ReleaseStatus, string>
    {
        { ReleaseStatus.Alpha, "d36" },
        { ReleaseStatus.Beta, "00f.00" },
        { ReleaseStatus.Demo, "03.71" },
        { ReleaseStatus.Release, "03.00" },
        { ReleaseStatus.Dev, "13.05" }
    };

    /// <summary>
    /// InitMods returns at once unless this is true, so mods load only under the Beta status.
    /// </summary>
    public static bool ModsEnabled => currentReleaseStatus == ReleaseStatus.Beta;

    public static GameModes currentGameMode;
    /// <summary>
    /// ReturnModeArray below returns every GameModes value through Enum.GetValues, not only the
    /// members of this set.
    /// </summary>
    public static HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>
        { GameModes.Story, GameModes.Arena, GameModes.Custom };
    public static GameModes[] ReturnModeArray() { return (GameModes[])Enum.GetValues(typeof(GameModes)); }

    /// <summary>
    /// NewCareer and SelectCareer assign this, and DeselectCareer sets it to null. SelectCareer
    /// sets CareerLoaded to true, and DeselectCareer leaves that flag untouched.
    /// </summary>
    public static Career_Data currentCareer;
    public static bool CareerLoaded = false;

    /// <summary>
    /// Holds a scene name for built scenes or a file path for mod scenes. SetCurrentScene writes it
    /// before a load, and LoadLevel_Application reads it.
    /// </summary>
    public static string currentScene;

    /// <summary>
    /// These flags are static, so they survive scene loads. InitCatalogs sets PreInitialized at its
    /// start and GameInitialized at its end. Every Awake that is not a rejected duplicate sets
    /// PostInitialized.
    /// </summary>
    public static bool GamePreInitialized = false;
    public static bool GameInitialized = false;
    public static bool GamePostInitialized = false;

    public static bool AmLoadingNewScene = false;

    //Pausing
    private static HashSet<UnityEngine.MonoBehaviour> pauseSources = new HashSet<UnityEngine.MonoBehaviour>();

    //Holidays
    public static bool ExtraContent_Xmas = false;
    public static bool ExtraContent_Halloween = false;

    //SCENE DETAILS CLASSES
    public class CareerInputData
    {
        /// <summary>
        /// NewCareer does not read helpOn; only GameMode and Characters are passed on to
        /// Career_Data.CreateCareer.
        /// </summary>
        public bool helpOn = true;

        public Char_Data[] Characters;

        public GameModes GameMode;

        public CareerInputData(GameModes inGameMode)
        {
            GameMode = inGameMode;

            // Without characters the array is empty rather than null.
            Characters = new Char_Data[0];
        }
        public CareerInputData(GameModes inGameMode, Char_Data[] inChars)
        {
            GameMode = inGameMode;
            // The array is stored as given, without a copy or a null check.
            Characters = inChars;
        }
    }


    //SCENE DETAILS
    public bool sceneIsMenu = false;
    /// <summary>
    /// Per-scene inspector flags. sceneIsMenu skips BeginLevel, LifeTick, pausing and start-room
    /// selection. disablePauseMenu is read by CanPause, and disableHUD locks the HUD during Awake.
    /// </summary>
    public bool disablePauseMenu = false;
    public bool disableHUD = false;
    [Tooltip("[\"Save Scene to Career as Overworld\"] Only Enable for Overworlds. Entering this Scene will overwrite the Scene + Entrance you start in next time.")]
    public bool SaveSceneToCareerAsOverworld = false;
    /// <summary>
    /// None of the code in this class reads disableSounds or VolBoost_Voices.
    /// </summary>
    public DisableSounds disableSounds;
    public enum DisableSounds { None, Common, All }
    public float VolBoost_Voices = 0f;

    //MODULES
    public delegate void ManagerModule();
    public ManagerModule myModules;

    /// <summary>
    /// CheckManagerInitialized writes 5 here once both the game and FMOD are initialized. Before
    /// that it keeps its previous value, which is 0 at startup.
    /// </summary>
    public static int RankMod;

    //OPTIONS
    public static Saves_Manager.GameOptions gameOptions;

    //FRAME DETAILS
    public static bool GameQuitting = false;

    /// <summary>
    /// Update rewrites these every frame. PauseGame and UnpauseGame also force timeScaled to 0 or
    /// 1. The two in-scene totals are cleared by ResetTime in both Awake and Start, so they count
    /// from Start.
    /// </summary>
    public static float timeScaled;
    public static float timeReal;
    public static float timeInSceneScaled;
    public static float timeInSceneReal;
    public static int totalFrames;

    //CUTSCENES
    public static bool MapLoadedReadyAndCutscenesComplete;

    /// <summary>
    /// Cache for ReturnGameVersion. An empty string means it has not been built yet.
    /// </summary>
    public static string gameVersionStringStorage = "";

    //BASIC
    void Awake()
    {
        ResetTime();
        // When a manager already exists, this one destroys itself before touching any state. The
        // warning is logged only when more than one manager object is actually found in the loaded
        // scenes.
        if (currentManager)
        {
            if (FindObjectsOfType<Game_Manager>().Length > 1)
            {
                Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
                Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
                Debug.LogWarning("<color=red>WARNING!</color><color=white> Multiple GameManagers in this scene! FIX THIS!</color>", this);
                Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
                Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
            }
            Destroy(gameObject);
            return;
        }
        // The manager is moved to the scene root so that it does not follow a parent's transform
        // or lifetime.
        if (transform.parent != null)
        {
            Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
            Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
            Debug.LogWarning("<color=red>WARNING!</color><color=white> Game Manager parented to another object! FIX THIS!</color>", this);
            Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
            Debug.LogWarning("<color=red>WARNING!____________________________________________________________________</color>");
            transform.SetParent(null);
        }

        // Cleared here and set true again by StartupChecks once loading and cutscenes finish.
        MapLoadedReadyAndCutscenesComplete = false;

        currentManager = this;
        transform.position = Vector3.zero;
        // Filled in only when no scene load has set it, which is the case for the first scene
        // played. The name-or-path rule matches NameOrPathOfCurrentScene.
        if(currentScene == null)
        {
            Scene curScene = SceneManager.GetActiveScene();
            SetCurrentScene(Mod_Manager.HaveCustomScene(curScene.path) ? curScene.path : curScene.name);
        }
        // This block runs only while GameInitialized is false. InitCatalogs sets it at its end, so
        // scenes loaded later skip the whole chain. The options are loaded before the player
        // controllers are initialized, and the frame rate is set last.
        if (!GameInitialized)
        {
            InitCatalogs();     //YOU MUST INITIALIZE THE CATALOG BEFORE USING ANY EFFECTS OR OBJECTS!

            SetGameDetails();

            InitMods();

            Saves_SteamCloud.InitializeCloudSaves();

            UI_Options.LoadOptions();

            Controller_Player.InitPlayerControllers();

            ResetTargetFrameRate();

            Debug.Log("GAME INITIALIZED: " + ReturnGameVersion());
        }

        // A pulse timer is created for each scene on this manager's object, unlike the one-time
        // block above.
        PulseTimer.NewTimer(gameObject);    //TIMER - START UP PULSE TIMER, THIS PULSES AUTOMATICALLY

        Stage_Manager.SetLocalStage(); //If this Scene has a "SetStage" Object, Set the Scene StatCard to the Local Stage here

        // For gameplay scenes, BeginLevel clears leftover scene state and builds the game UI
        // during Awake, before any Start runs.
        if (!sceneIsMenu)
        {
            BeginLevel();
        }

        if (disableHUD)
            UI_Game.LockHud(true);

        // Reached for menu and gameplay scenes alike, after HUD setup.
        CustomStageLoader.LoadComplete();

        Cursor.lockState = CursorLockMode.Confined;

        GamePostInitialized = true;
    }

    public static void ResetTargetFrameRate()
    {
        // Sets the frame cap to the current display refresh rate in whole hertz, so a 144 Hz
        // display gives a target of 144.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
        Debug.Log("<color=#6688FF>FRAMERATE SET:</color> <color=white>" + Application.targetFrameRate + "</color>");
    }
    public static void ResetTime()
    {
        // Clears only the per-scene totals. timeScaled, timeReal and totalFrames are overwritten
        // by Update anyway.
        timeInSceneReal = timeInSceneScaled = 0;
    }

    void Start()
    {
        // Start runs after every Awake in the scene, so the stage set by
        // Stage_Manager.SetLocalStage is in place before the music is chosen.
        ResetTime();

        //SONG - START STAGE SONG ON BEGIN LEVEL
        Music_Manager.PlaySongForStageOrMission(Stage_Manager.currentStage);
        // Both tracks are unpaused in case a previous scene left them paused.
        Music_Manager.PauseTrack(Music_Manager.TrackTypes.Music, false);
        Music_Manager.PauseTrack(Music_Manager.TrackTypes.Ambience, false);

        CheckManagerInitialized();

        StartCoroutine(StartupChecks());
        // The scene becomes the career's saved start scene when the inspector flag or the current
        // stage card asks for it. The entrance is stored with it, so ReturnToSavedStartScene later
        // lands the squad at the same entrance. The local stage's song then replaces the one
        // started above.
        if (SaveSceneToCareerAsOverworld || (Stage_Manager.currentStage && Stage_Manager.currentStage.AutoSaveAsOverworldHubScene()))
        {
            Career_Data.SetStartScene(GameTransitions.NameOrPathOfCurrentScene(), Spawn_Manager.destinationEntry);

            Debug.Log("<color=#FFFFAA>Saving Start Scene:</color> " + SceneManager.GetActiveScene().name + (Spawn_Manager.destinationEntry != "" ? ", <color=white>Entrance:</color> " + Spawn_Manager.destinationEntry : " (No Entrance provided)"));

            Music_Manager.PlaySongForStageOrMission(Stage_Manager.currentManager.localStage);
        }

        SceneLoadedEvents();
        // This runs after SceneLoadedEvents, so slasher scene entry is done before rooms are
        // shown.
        DecideAndShowStartRoom();

        Spawn_Manager.CheckForTransitioningSquads();

        // While an async loader still exists, existing pause sources are left in place.
        if (!AsyncLoad_Manager.currentLoader)
        {
            ClearPauseGame();
        }

        // LifeTick is started only for gameplay scenes, so time spent in menus is not ticked into
        // the career.
        if(!sceneIsMenu)
            StartCoroutine(LifeTick());
    }

    IEnumerator StartupChecks()
    {
        // WaitForSeconds uses scaled time, so a pause (timeScale 0) stalls this wait. The initial
        // delay is 1 second in Arena and 2 seconds otherwise.
        yield return new WaitForSeconds(currentGameMode == GameModes.Arena ? 1 : 2); //Default 2
        // Polls every half second while a cutscene plays, an async load runs, or player one is
        // still walking through an entrance.
        while (Cutscene_Instance.currentCutscene != null || AsyncLoad_Manager.AmLoading() || (Controller_Base.PlayerOne && Controller_Base.PlayerOne.currentEntrance))
        {
            yield return new WaitForSeconds(0.5f);
        }
        // From this point, MapStart conditions fire and Arena_Manager is told the stage has
        // started.
        MapLoadedReadyAndCutscenesComplete = true;
        Event_Manager.CheckCondition(ConditionTypes.MapStart);

        Arena_Manager.StageStart();

        // An announcement is shown either for an overworld scene whose local stage has a non-empty
        // name, or for a custom hub stage with a name. The same flag then chooses which of those
        // two stage cards supplies the text.
        if((SaveSceneToCareerAsOverworld && Stage_Manager.currentManager.localStage && (Stage_Manager.currentManager.localStage.FullName != "" && Stage_Manager.currentManager.localStage.FullName != null)) ||
            (Stage_Manager.currentStage && Stage_Manager.currentStage.MenuType_Custom && Stage_Manager.currentStage.AmHub && Stage_Manager.currentStage.FullName != ""))
        {
            StatCard_Stage stageToPost = SaveSceneToCareerAsOverworld ? Stage_Manager.currentManager.localStage : Stage_Manager.currentStage;
            UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Manual, new List<string> { stageToPost.FullName, "" }, animationOverride: stageToPost.AnnounceOverworldOverride);
        }

        // Bad saves are deleted only after the map is ready, not during scene startup.
        Saves_SteamCloud.DeleteBadSaves();
    }


    IEnumerator LifeTick()
    {
        // The loop ends once another manager becomes current. It ticks one unit per real second,
        // so pausing does not stop it.
        while (this == currentManager)
        {
            Career_Data.TimeTick(1);
            yield return new WaitForSecondsRealtime(1);
        }
    }

    /// <summary>
    /// Exceptions from slasher scene entry are logged and swallowed so that Start continues with
    /// room and pause setup.
    /// </summary>
    private static void SceneLoadedEvents()
    {
        //SLASHER RESET
        try
        {
            Slasher_Manager.EnterScene();
        }
        catch (Exception inLine)
        {
            Debug.LogWarning("<color=red>[ERROR]</color> SCENE LOAD EVENT FAIL: " + " <color=yellow> *SLASHER* </color> \n" + inLine);
        }
    }

    //Reset Audio
    void OnDestroy()
    {
        // Stops the slow-motion sound on this object. The static is cleared only when it points at
        // this instance, so a duplicate destroying itself in Awake leaves the live manager in
        // place.
        EndSlowMoFX();
        if (this == currentManager) { currentManager = null; }
    }

    void OnApplicationQuit()
    {
        // Set once when the application quits; nothing in this class resets it.
        GameQuitting = true;
    }

    public static bool IsDebugMode()
    {
        // True for debug builds, or when SteamManager asks to run as a dev build.
        return Debug.isDebugBuild || SteamManager.RunAsDevBuild;
    }
    void Update()
    {
        // The scaled and real frame times both come from PriteVan and feed the per-scene totals.
        timeScaled = PriteVan.ReturnFrameTime_Scaled();
        timeInSceneScaled += timeScaled;

        timeReal = PriteVan.ReturnFrameTime_Real();
        timeInSceneReal += timeReal;

        totalFrames = Time.frameCount;


        // Slow motion is advanced once per frame here, and also immediately inside SlowMo when it
        // starts.
        HandleSlowMo();

        // The cursor is shown when any of these holds: target UI hidden, game paused, no player
        // one, player locked, aim not on a valid floor, aiming with a lock target, or the
        // always-on option. It is hidden only when every one of them is false.
        Cursor.visible = (!Target_Main.visibleTargetUI) || ReturnPaused() || !Controller_Base.PlayerOne || (Controller_Player.PlayerController != null && Controller_Player.PlayerController.AmLocked()) ||
                    !Cam_Main.gameCam.aimingAtValidFloor || (Controller_Player.PlayerController.lockTarget && Controller_Player.PlayerController.myCombatant.amAiming) || gameOptions.UI_Cursor_AlwaysOn;
    }

    /// <summary>
    /// Chooses where the FMOD listener sits each time it is called. The order is: a cutscene step
    /// with its own view camera uses the camera position, no game camera uses the origin, a focal
    /// character blends the ears with that character, and otherwise the camera's view position is
    /// used.
    /// </summary>
    public static void ManageSoundSource()
    {
        //A thing that might happen: target does not have Ears
        if(Cutscene_Instance.currentCutscene && Cutscene_Instance.currentCutscene.ReturnCurrentStep().ViewCamera && Cam_Main.gameCam)
        {
            BelveliaAudio.FMODSoundReceiver = Cam_Main.gameCam.myTransform.position;
        }
        else if (!Cam_Main.gameCam)
        {
            BelveliaAudio.FMODSoundReceiver = Vector3.zero;
        }
        else if (Cam_Main.FocalCharacter_Global)
        {
            // The listener sits two thirds toward the camera ears and one third toward the focal
            // character. With the ears at (0,0,0) and the character at (3,0,0), it ends up at
            // (1,0,0).
            BelveliaAudio.FMODSoundReceiver = (Cam_Main.gameCam.GetCameraEars() * 2 + Cam_Main.gameCam.ReturnFocalCharacterPosition(true)) / 3;
        }
        else
        {
            BelveliaAudio.FMODSoundReceiver = Cam_Main.gameCam.viewPosition;
        }
        // These rays draw an X with an upright marker at the listener, and a long ray from the
        // camera ears, for inspection in the editor's scene view.
        Debug.DrawRay(BelveliaAudio.FMODSoundReceiver + Vector3.left + Vector3.back, (Vector3.right + Vector3.forward) * 2, new Color(1, 0.75f, 0.5f));
        Debug.DrawRay(BelveliaAudio.FMODSoundReceiver + Vector3.right + Vector3.back, (Vector3.left + Vector3.forward) * 2, new Color(1, 0.75f, 0.5f));
        Debug.DrawRay(BelveliaAudio.FMODSoundReceiver,  Vector3.up * 2, new Color(1, 0.75f, 0.5f));
        if (Cam_Main.gameCam) { Debug.DrawRay(Cam_Main.gameCam.GetCameraEars(), (Vector3.left * 10) + (Vector3.up * 100), new Color(0.5f, 1, 1)); }
    }

    //INITIAL SETUP TASKS
    private static void InitMods()
    {
        // Mods are skipped unless ModsEnabled is true and the nomods launch parameter is absent.
        if (!ModsEnabled || LaunchParameters_Manager.HaveParameter(LaunchParameters_Manager.Params.nomods))
            return;

        try
        {
            Mod_Manager.InitMods();
        }
        catch(Exception inLine)
        {
            // Any exception during mod loading clears every mod, so the game continues unmodded
            // instead of half-loaded.
            Debug.LogError("MOD ERROR: Cancelling Mods!" + inLine);
            Mod_Manager.ClearAllMods();
        }
    }
    /// <summary>
    /// One-time registration of every global catalog and definition table, in dependency order. The
    /// order of the calls matters, as the inline notes say.
    /// </summary>
    private static void InitCatalogs()
    {
        Debug.Log("<color=#66FF66>INITIALIZING...</color>\n");

        // Set first, so ManagerInitialized then depends only on FMOD being ready.
        GamePreInitialized = true;

        // Launch parameters are registered before InitMods reads the nomods parameter later in
        // Awake.
        LaunchParameters_Manager.RegisterLaunchParameters();

        UI_Options.DefineDefaultKeys();

        //CATALOGS AND STAT CARDS
        StatCard_Base.RegisterAllUnmoddedCardCatalogs();

        Catalog_Animations.DefineAllAnimations();
        
        Catalog_Weapons.CatalogAllWeapons();

        StatCard_Animation.DefineAllAnimationCards();

        Health_Manager.DefineDefaultCorpus();
        Bullet_Main.DefineBulletHoles();
        Wounds_System.DefineWoundsAndDeath();

        Catalog_Missions.DefineBaseMissions();

        Effects_ObjectVisuals.DefineVisualEffects();

        Catalog_Skills.DefineAllSkillPrerequisites();   //MUST BE LISTED AFTER BASE CATALOGS!  MUST BE LISTED BEFORE SQUAD_MAIN.INIT

        Stats_Manager.DefineAttributesByAction();
        Stats_Manager.DefineAttributeActionCalculations();
        Stats_Manager.DefineSubAttributeCalculations();

        Squad_Hireling.DefineAllNames();

        RuntimeManager.DefineFMODParams();
        Music_Manager.DefineTracks();

        UI_Character.DefineMenuShaders();

        Event_System.DefineActionParameters();  //Must occur AFTER SUBGROUPS assigned
        Event_System.DefineConditionParameters();
        Event_ConditionFunctions.DefineConditionFunctions();
        Event_ActionFunctions.DefineActionFunctions();

        Combatant_Base.DefinePhysicMaterials();

        UI_Popup.DefinePopups();

        Anim_EventHandler.DefineEnumStrings();

        //INITIALIZE SQUADS
        Squad_Main.InitSquads();    //SQUAD_MAIN

        Execution_Manager.DefineDefaultExecutions();

        Interface_SniperAim.InitSniperAim();

        Career_Data.InitAllStageRecord();     //CAREER RECORD

        Joystick_Manager.InitJoystickManager();

        Vessel_Modded.Init_SetCollisionLayer();

        // Scene registries are cleared once at startup. Gameplay scenes clear them again through
        // BeginLevel.
        ClearSceneDetails("STARTUP INIT");
        GameInitialized = true;
    }

    private static void SetGameDetails()
    {
        // Layer masks are computed once, in the same one-time block, right after the catalogs.
        Path_Node.SetLayerMask();
        Cam_Main.SetLayerMask();
        Pathfind_Main.SetLayerMask();
        Item_Held.SetLayerMask();
    }



    /// <summary>
    /// Resets the static per-scene registries: squads, rooms, decay, events, timers, stores, curses
    /// and the slasher. It finishes by silencing the Corpus music track. The log text names the
    /// caller.
    /// </summary>
    private static void ClearSceneDetails(string inDebug)
    {
        Debug.Log("<color=#66FF66>CLEARING SCENE DETAILS!</color>\n   <color=white>(" + inDebug + ")</color>");

        Squad_Main.ClearAllSquads();    //SQUAD_MAIN
        Room_Main.ClearAllRooms();      //ROOM_MAIN
        UI_Menu.ClosePauseMenu();       //UI Menu
        Decay_Manager.ClearAllDecay();            //DECAY
        Event_Manager.ResetGlobalValues(); //EVENT
        CasingDropSound.ResetCasingTimer();    //CASINGS
        Cutscene_ObjectEnabler.ClearCutsceneObjectEnablers();
        Timer_Main.ClearAllTimers();           //TIMER
        Market_Main.ClearStores();          //MARKET
        Joystick_Manager.PlayerSquad_ClearWaitingPlayers();

        // The argument is false here, while DeInit_QuitGame passes true when ending curses on the
        // way back to the menu.
        Cursed_Spawner.EndAllCurses(false);    //CURSED

        Slasher_Manager.LeaveScene();

        Music_Manager.PlayTrack("NONE", Music_Manager.TrackTypes.Corpus, 0);
    }

    /// <summary>
    /// Called by ReturnToMenu after the menu load has been requested.
    /// </summary>
    private static void DeInit_QuitGame()
    {
        Cursed_Spawner.EndAllCurses(true);

        Slasher_Manager.EndEvent();
    }

    public static string ReturnGameVersion()
    {
        // The string is built once and then cached. The release status cannot change afterwards,
        // so the cache cannot go stale.
        if(gameVersionStringStorage == "")
        {
            string gameVersion = gameVersion_ByType[currentReleaseStatus].ToString();
            // Whole numbers gain ".0", so 2 becomes "2.0". One decimal gains a zero: for "1.1",
            // length 3 minus index 1 is 2, which is below 3, so it becomes "1.10".
            if (!gameVersion.Contains(".")) { gameVersion += ".0"; }
            else if (gameVersion.Length - gameVersion.IndexOf(".") < 3) { gameVersion += "0"; }

            gameVersionStringStorage = currentReleaseStatus.ToString() + " v" + gameVersion + "." + gameVersionExt_ByType[currentReleaseStatus];
        }
        return gameVersionStringStorage;
    }

    public static void SetCurrentScene(string inScene)
    {
        // This only records and logs the scene; LoadLevel_Application performs the actual load.
        currentScene = inScene;
        Debug.LogWarning("<color=#FF88AA>SETTING SCENE: </color>" + inScene);
    }
    

    public static Career_Data NewCareer(bool inSaveGame = false)
    {
        // Both short overloads build their input from currentGameMode, not from any mode stored on
        // a career.
        return NewCareer(new CareerInputData(currentGameMode), inSaveGame);
    }

    public static Career_Data NewCareer(Char_Data inChar, bool inSaveGame = false)
    {
        return NewCareer(new CareerInputData(currentGameMode, new Char_Data[] { inChar }), inSaveGame);
    }

    public static Career_Data NewCareer(CareerInputData inCareerInputData, bool inSaveGame)
    {
        // currentCareer is assigned before saving, so SaveCareer and SelectCareer see the new
        // career.
        Career_Data cD = currentCareer = Career_Data.CreateCareer(inCareerInputData.GameMode, inCareerInputData.Characters);
        if (inSaveGame)
            SaveCareer(cD);
        SelectCareer(cD);
        return cD;
    }
    public static void SelectCareer(Career_Data inCareer)
    {
        // A null career is ignored and leaves the current selection and mode untouched.
        if (inCareer == null) { return; }
        currentCareer = inCareer;
        // The game mode follows the selected career, overwriting whatever mode was set before.
        SetCurrentGameMode(inCareer.careerGameMode);
        CareerLoaded = true;

        inCareer.InitPlayerSquad(true);
    }
    public static void DeselectCareer()
    {
        currentCareer = null;
        SetCurrentGameMode(GameModes.None);
    }

    public static void SaveCareer()
    {
        SaveCareer(currentCareer);
    }
    public static void SaveCareer(Career_Data inCareer)
    {
        // Nothing is saved in the demo, for a null or test career, or when the career's mode lacks
        // SaveProgress. By the table below, that excludes Tutorial and Playground.
        if (AmDemoVersion() || inCareer == null || inCareer.amTestCareer || !IsGameModeFeature(ModeFeatures.SaveProgress, inCareer.careerGameMode))
            return;

        Debug.LogWarning("Game saved.");
        Saves_Manager.Save_Career(inCareer);
    }

    /// <summary>This should be called on leveling up, gaining equipment, losing members, etc.</summary>
    public static void RefreshCareer(bool reapplySquadAndLoadouts)
    {
        if (currentCareer == null)
            return;

        // Passing true rebuilds the story-mode squad for a new stage before the squad refresh.
        if (reapplySquadAndLoadouts) Career_Data.SetStoryModeSquadForNewStage(false);

        Career_Data.RefreshSquad();
    }

    public static void BREADCRUMB()
    {

    }

    public enum ModeFeatures
    {
        UseInventoryMenu, SaveProgress, EasyModeNoStunlock, EasyModeNoRush, BonusAmmoByDifficulty, SquadResetOnNewStage, CompletionAchievements, 
        MultiplayerSquadExpand, RoomExitLockout, ShowSquadLeaderOnLoad, CountWornArmor, NeverIncap, WaveLockdown, 
        Market_ItemsFree, Market_ItemsAvailable
    }
    /// <summary>
    /// Maps each feature to the set of modes in which it is on. A feature missing from the map
    /// counts as off everywhere. The table is static and mutable, so changes made by
    /// SetCustomModeFeature last for the rest of the process.
    /// </summary>
    private static Dictionary<ModeFeatures, HashSet<GameModes>> ModesByFeature = new Dictionary<ModeFeatures, HashSet<GameModes>>
    {
        { ModeFeatures.UseInventoryMenu, new HashSet<GameModes> { GameModes.Arena, GameModes.Playground } },
        { ModeFeatures.SaveProgress, new HashSet<GameModes> { GameModes.Story, GameModes.Arena, GameModes.Custom } },
        { ModeFeatures.EasyModeNoStunlock, new HashSet<GameModes> { GameModes.Story, GameModes.Custom, GameModes.Tutorial } },
        { ModeFeatures.EasyModeNoRush, new HashSet<GameModes> { GameModes.Story, GameModes.Custom, GameModes.Tutorial } },
        { ModeFeatures.BonusAmmoByDifficulty, new HashSet<GameModes> { GameModes.Story, GameModes.Custom, GameModes.Tutorial } },
        { ModeFeatures.SquadResetOnNewStage, new HashSet<GameModes> { GameModes.Story, GameModes.Custom, GameModes.Tutorial } },
        { ModeFeatures.CompletionAchievements, new HashSet<GameModes> { GameModes.Story, GameModes.Arena } },
        { ModeFeatures.MultiplayerSquadExpand, new HashSet<GameModes> { GameModes.Story } },
        { ModeFeatures.RoomExitLockout, new HashSet<GameModes> { GameModes.Story, GameModes.Custom } },
        { ModeFeatures.ShowSquadLeaderOnLoad, new HashSet<GameModes> { GameModes.Story, GameModes.Custom } },
        { ModeFeatures.CountWornArmor, new HashSet<GameModes> { GameModes.Arena } },
        { ModeFeatures.NeverIncap, new HashSet<GameModes> { GameModes.Playground } },
        { ModeFeatures.WaveLockdown, new HashSet<GameModes> { GameModes.Story, GameModes.Custom } },
        { ModeFeatures.Market_ItemsFree, new HashSet<GameModes> { GameModes.Playground } },
        { ModeFeatures.Market_ItemsAvailable, new HashSet<GameModes> { GameModes.Playground } },
    };
    public static bool IsGameModeFeature(ModeFeatures inFeature)
    {
        return IsGameModeFeature(inFeature, currentGameMode);
    }
    public static bool IsGameModeFeature(ModeFeatures inFeature, GameModes inMode)
    {
        // For example, SaveProgress with Tutorial returns false, because Tutorial is not in that
        // feature's set.
        return ModesByFeature.ContainsKey(inFeature) && ModesByFeature[inFeature].Contains(inMode);
    }

    public static void SetCustomModeFeature(ModeFeatures inFeature, bool amOn)
    {
        if(!ModesByFeature.ContainsKey(inFeature))
        {
            ModesByFeature.Add(inFeature, new HashSet<GameModes>());
        }
        // The map lists the modes where a feature is on, so turning a custom feature on adds
        // Custom and turning it off removes it.
        if (amOn)
        {
            ModesByFeature[inFeature].Add(GameModes.Custom);
        }
        else
        {
            ModesByFeature[inFeature].Remove(GameModes.Custom);
        }
    }

    /// <summary>
    /// A feature that exists returns the table's own set, so a caller that changes it changes the
    /// table. A missing feature gets a fresh empty set that is not stored.
    /// </summary>
    public static HashSet<GameModes> GetModesByFeature(ModeFeatures inFeature)
    {
        if (!ModesByFeature.ContainsKey(inFeature))
        {
            return new HashSet<GameModes>();
        }
        return ModesByFeature[inFeature];
    }
    public static float ReturnBonusAmmoByDifficulty()
    {
        // The difficulty integer indexes the three-entry table: 0 gives 1.0, 1 gives 0.5, 2 gives
        // 0.25. Values outside 0 to 2 throw.
        return MagsByDifficulty[Stage_Manager.CurrentDifficultyInt];
    }

    /// <summary>
    /// Five values per mode, in the order of the comment below. Arena and Playground have no entry,
    /// so lookups for them need a ContainsKey check.
    /// </summary>
    public static Dictionary<GameModes, float[]> ModeVal_SquadValues = new Dictionary<GameModes, float[]>()
    {
        //ValueType (Base[4], Extra[4], UnitMax[4], SquadMax[4], PerAlly[4])
        { GameModes.Story, new float[]{5, 5, 50, 10, 3}},
        { GameModes.Custom, new float[]{5, 5, 50, 10, 3}},
        { GameModes.Tutorial, new float[]{5, 4, 50, 10, 0}},
    };

    private static float[] MagsByDifficulty = new float[] { 1.0f, 0.5f, 0.25f };

    /// <summary>
    /// Mirrors whether pauseSources is non-empty. UpdateAmPaused refreshes it after every change to
    /// the set.
    /// </summary>
    private static bool gamePaused = false;

    public static bool Check_PlayerNoStunLock(Target_Object inTarget)
    {
        // All three must hold: Easy difficulty, a player target, and a current mode that includes
        // EasyModeNoStunlock.
        return Stage_Manager.currentDifficulty == GameDifficulty.Easy 
            && inTarget.amPlayer
            && IsGameModeFeature(ModeFeatures.EasyModeNoStunlock);
    }
    public static bool Check_NoMeleeRushAtPlayer(Target_Object inTarget)
    {
        return Stage_Manager.currentDifficulty == GameDifficulty.Easy
            && inTarget.amPlayer
            && IsGameModeFeature(ModeFeatures.EasyModeNoRush);
    }

    public static void SetCurrentGameMode(GameModes inMode)
    {
        currentGameMode = inMode;
    }



    /// <summary>
    /// Menu scenes get no start room, so nothing is hidden. Otherwise the start room is player
    /// one's room if player one exists, or the FindMainRoom result. Every room shows its children
    /// only if it is that room, and then the start room takes focus.
    /// </summary>
    public static void DecideAndShowStartRoom()
    {
        Room_Main startRoom = currentManager.sceneIsMenu ? null : Controller_Base.PlayerOne ? Controller_Base.PlayerOne.myRoom : FindMainRoom();
        if (!startRoom) { return; }

        foreach(Room_Main r in FindObjectsOfType(typeof(Room_Main)))
        {
            r.MakeChildrenVisible(r == startRoom);
        }

        startRoom.RoomBecomesFocus("Game_Manager.DecideShowStartRoom()");
    }

    public static Room_Main FindMainRoom()
    {
        // A room flagged ForceSceneStartRoom wins over every other rule.
        foreach (Room_Main r in Room_Main.allRooms)
        {
            if (r.ForceSceneStartRoom)
            {
                return r;
            }
        }
        // Menu scenes with any rooms pick one at random.
        if(currentManager.sceneIsMenu && Room_Main.allRooms.Count > 0)
        {
            return Room_Main.allRooms.RandomElement();
        }
        //SECOND PASS FOR PLAYER STUFF, NAME, THEN TYPE
        for (int i = 0; i <= 2; i++)
        {
            //PLAYER
            foreach (Room_Main r in Room_Main.allRooms)
            {
                if (r)
                {
                    // The three passes widen the search. Pass 0 looks under the room's
                    // allCharacters object and pass 1 under the room object itself, both
                    // active-only. Pass 2 searches the room object again including inactive
                    // children. The first Char_DataAssigner set to Player control decides the
                    // room.
                    foreach (Char_DataAssigner c in (i == 0 ? r.allCharacters : r.gameObject).GetComponentsInChildren<Char_DataAssigner>(i > 1))
                    {
                        if (c.myControlType == Controller_Base.ControllerType.Player)
                        {
                            return r;
                        }
                    }
                }
            }
        }
        //FAIL STATE
        {
            Debug.LogError("No room found with Player_Start.");
            // This lookup is only for the log message; its result is never returned.
            GameObject playerStart2 = GameObject.Find("Player_Start");
            if (playerStart2)
                Debug.Log("Player_Start is in the wrong container! (Type: " + playerStart2.GetType() + ")", playerStart2);

            if (Cutscene_Instance.currentCutscene)
            {
                Debug.LogError("Cutscene Playing: Using its Room (This is probably the end game sequence, isn't it?)");
                // When no room holds a player start, a playing cutscene's room is used.
                return Cutscene_Instance.currentCutscene.myRoom;
            }
            //LAST RESORT
            if (Room_Main.allRooms.Count > 0)
                return new List<Room_Main>(Room_Main.allRooms)[0];
        }
        return null;
    }

    public static bool CanPause()
    {
        // Pausing is refused in menus, when the scene disables it, after an arena wave completes,
        // or while an end screen or menu buttons are open.
        return !currentManager.sceneIsMenu && !currentManager.disablePauseMenu && !Arena_Manager.WaveCompleted() && !UI_StageEnd.currentEndScreen && !UI_MenuButtons.currentMenu;
    }
    public static void ClearPauseGame()
    {
        // Every pause source is dropped at once. The null removal in UnpauseGame then changes
        // nothing but restores the time scale to 1.
        pauseSources.Clear();
        UpdateAmPaused();
        UnpauseGame(null);
    }

    public static void PauseGame()
    {
        PauseGame(currentManager);
    }
    public static void PauseGame(MonoBehaviour inSource)
    {
        // Sources form a set, so pausing twice from the same source still needs only one
        // UnpauseGame from it.
        pauseSources.Add(inSource);
        UpdateAmPaused();

        Time.timeScale = timeScaled = 0;

        // Unused assets are unloaded and garbage is collected only when the first source pauses
        // the game.
        if (pauseSources.Count == 1)
            RefreshMemory();

        Cam_UI.InitPauseEffects();
    }
    public static void UnpauseGame(MonoBehaviour inSource)
    {
        // Time resumes only after the last source is removed. HandleSlowMo returns early while
        // paused and reapplies its stored scale on the next unpaused frame, which overrides the 1
        // set here.
        pauseSources.Remove(inSource);
        UpdateAmPaused();

        if(!ReturnPaused())
            Time.timeScale = timeScaled = 1;
    }

    private static void UpdateAmPaused()
    {
        gamePaused = pauseSources.Count > 0;
    }
    public static bool ReturnPaused()
    {
        return gamePaused;
    }

    public static void MakeGameFocus(Combatant_Base inCombatant)
    {
        //Character becomes the focus of game related things SUCH AS RETICULE, HEALTH BARS, MONITORING
        UI_Game.LinkCharacter(inCombatant);
        // Links the character to the HUD and adds it as a camera focal character; RemoveGameFocus
        // undoes both.
        Cam_Main.AddFocalCharacter(inCombatant);
    }

    public static void RemoveGameFocus(Combatant_Base inCombatant)
    {
        UI_Game.UnLinkCharacter(inCombatant);
        Cam_Main.RemoveFocalCharacter(inCombatant);
    }

    /// <summary>
    /// NOTE: You must call HandleSlowMo() manually when AmSlowMo() is true, because of physics!
    /// </summary>
    public static void SlowMo()
    {
        // Default slow motion aims for a 0.2 time scale, with a 0.15 recovery exponent.
        SlowMo(0.2f, 0.15f);
    }
    public static void SlowMo(float inNewScale, float inIncreaseSlowmoCatchup)
    {
        SlowMo(inNewScale, inIncreaseSlowmoCatchup, 1);
    }
    /// <summary>
    /// A desired time of 1 means no slow motion is active: HandleSlowMo returns at once.
    /// slowmo_TimeScaleStored is the working scale before clamping.
    /// </summary>
    private float slowmo_DesiredTime = 1;
    private float slowmo_RecoverExp = 0.00005f;
    private float slowmo_TimeScaleStored = 1;
    private float slowmo_SlowMult = 1;
    public static void SlowMo(float inNewScale, float inIncreaseSlowmoCatchup, float inDecreaseToSlow)
    {
        // A request is ignored when the option is off, or when it is not slower than the current
        // target. A deeper slowdown replaces a shallower one, but not the other way round. This
        // needs currentManager and gameOptions to be set.
        if (!gameOptions.Effect_Slowmo_On || inNewScale >= currentManager.slowmo_DesiredTime)
            return;

        // The slowdown starts from the current Time.timeScale. Recovery speed restarts tiny, at
        // 0.0001, and grows only once slowing down has finished.
        currentManager.slowmo_TimeScaleStored = Time.timeScale;
        currentManager.slowmo_DesiredTime = inNewScale;
        currentManager.slowmo_RecoverSpeed = 0.0001f;
        currentManager.slowmo_RecoverExp = inIncreaseSlowmoCatchup;

        currentManager.slowmo_SlowingDown = true;
        currentManager.slowmo_SlowMult = inDecreaseToSlow;

        // The first step is applied immediately rather than waiting for the next Update.
        currentManager.HandleSlowMo();
    }

    public static void SlowMo_SinglePlayerOnly(float inNewScale, float inIncreaseSlowmoCatchup, Target_Object checkDude, Target_Object checkAttacker = null)
    {
        SlowMo_SinglePlayerOnly(inNewScale, inIncreaseSlowmoCatchup, 1, checkDude, checkAttacker);
    }
    public static void SlowMo_SinglePlayerOnly(float inNewScale, float inIncreaseSlowmoCatchup, float inDecreaseToSlow, Target_Object checkDude, Target_Object checkAttacker)
    {
        // This reads as (neither the target nor the attacker is a player) OR (more than one player
        // stat). In either case nothing happens.
        if (!checkDude.amPlayer && !(checkAttacker && checkAttacker.amPlayer) || UI_Game.currentUI_Game.allPlayerStats.Count > 1)
            return;

        SlowMo(inNewScale, inIncreaseSlowmoCatchup, inDecreaseToSlow);
    }

    /// <summary>
    /// True while the slow-motion sound emitter exists. HandleSlowMo adds it on the first active
    /// frame, and EndSlowMoFX destroys it.
    /// </summary>
    public static bool AmSlowMo() { return currentManager.mySlowMoSFX; }
    StudioEventEmitter_Belvelia mySlowMoSFX;
    float slowmo_RecoverSpeed = 0.5f;
    bool slowmo_SlowingDown = false;
    void HandleSlowMo()
    {
        if (ReturnPaused() || slowmo_DesiredTime >= 1) { return; }

        if (slowmo_SlowingDown)
        {
            // Slowing down moves the stored scale toward the target by 0.05 per fixed step of real
            // time, times the slow multiplier; a frame one fixed step long at multiplier 1 moves
            // it 0.05.
            slowmo_TimeScaleStored = Mathf.MoveTowards(slowmo_TimeScaleStored, slowmo_DesiredTime, 0.05f * timeReal * slowmo_SlowMult);
            // Once the target is reached, later calls switch to recovery.
            if (slowmo_TimeScaleStored <= slowmo_DesiredTime)
            {
                slowmo_SlowingDown = false;
            }
        }
        else
        {
            // Recovery speed compounds on every call: ln(1+s) is multiplied by (1+exp) each frame.
            // With s=0.0001 and exp=0.15, s grows to about 0.000115 after one frame and reaches
            // about 1 after roughly 63 frames. The return to normal speed therefore starts slowly
            // and then accelerates.
            slowmo_RecoverSpeed = Mathf.Pow(1 + slowmo_RecoverSpeed, 1 + slowmo_RecoverExp) - 1;
            slowmo_TimeScaleStored = Mathf.MoveTowards(slowmo_TimeScaleStored, 1, slowmo_RecoverSpeed * timeReal);
        }

        // timeScale is kept within 0 to 1 regardless of the stored value.
        Time.timeScale = Mathf.Clamp01(slowmo_TimeScaleStored);

        // Recovering within 0.01 of normal speed, the slow motion is treated as finished, and the
        // scale is snapped to exactly 1 rather than crawling the last step.
        if (!slowmo_SlowingDown && slowmo_TimeScaleStored >= 0.99f)
        {
            EndSlowMoFX();

            slowmo_TimeScaleStored = Time.timeScale = slowmo_DesiredTime = 1;
            return;
        }
        // The emitter is added lazily to this object and started on the first frame in which slow
        // motion is still running.
        if (!mySlowMoSFX)
        {
            mySlowMoSFX = gameObject.AddComponent<StudioEventEmitter_Belvelia>();
            mySlowMoSFX.Event = "event:/MixerEvents/ChangeTime";
            mySlowMoSFX.Params = new ParamRef[] { new ParamRef() };
            mySlowMoSFX.Play();
        }

        // The mixer parameter sits one third of the way from the scale toward 1, so a scale of 0.2
        // sends 0.2 + 0.8 × 0.33 ≈ 0.46.
        mySlowMoSFX.EventInstance.setParameterValueByIndex(0, Mathf.Lerp(Time.timeScale, 1, 0.33f));
    }
    void EndSlowMoFX()
    {
        // A null check lets OnDestroy call this when no slow motion ran.
        if (!mySlowMoSFX) { return; }

        // The parameter is reset to 1 before the emitter is stopped and the component is
        // destroyed.
        mySlowMoSFX.EventInstance.setParameterValueByIndex(0, 1);
        mySlowMoSFX.Stop();
        Destroy(mySlowMoSFX);
    }
    public static void RefreshMemory()
    {
        // Called on the first pause source and on every LoadLevel_Application.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    public static void CheckManagerInitialized()
    {
        // When FMOD or pre-initialization is not ready, RankMod keeps its current value.
        if (!ManagerInitialized)
            return;

        RankMod = 5;
    }

    /// <summary>This should never return false in-game, but can while we're in intro scenes.</summary>
    public static bool ManagerInitialized => GamePreInitialized && RuntimeManager.FMODInitialized;

    /// <summary>This is for anything relating to starting the level: Opening doors, spawning squad members, turning on AI, music, UI, etc.
    /// </summary>
    public static void BeginLevel()
    {
        // Scene state is cleared before the UI is built; the UI expects rooms to be configured.
        ClearSceneDetails("BeginLevel");

        UI_Game.InitGameUI();   //Requires Rooms to Have been configured, but NOT squads
    }
    /// <summary>This is for anything relating to ending the level: Turning off AI, fading UI, resetting the game state, etc.
    /// </summary>
    public static void EndLevel()
    {

    }
    /// <summary>Called when a character dies (player or otherwise)</summary>
    public static void CharacterDies(Combatant_Base inChar)
    {
    }

    public static void SetMultiplayerDetails(int inPlayers)
    {
        // Counts of 0 and 1 both get single-player effects. Above 1, the camera effects are reset
        // to defaults before switching to multiplayer.
        if(inPlayers <= 1)
        {
            Cam_UI.currentCamUI.singlePlayerEffects = true;
            UI_Game.SetForMultiplayer(false);
        }
        else
        {
            Cam_UI.ResetEffectsDefault();
            Cam_UI.currentCamUI.singlePlayerEffects = false;
            UI_Game.SetForMultiplayer(true);
        }
    }

    public static bool AmDemoVersion()
    {
        // True only when currentReleaseStatus equals the Demo status.
        return currentReleaseStatus == DemoVersion;
    }

    //SCENE TRANSITION
    #region Game_Transition

    public class GameTransitions
    {
        /// <summary>
        /// Scenes listed here load synchronously through SceneManager; every other scene goes
        /// through AsyncLoad_Manager.
        /// </summary>
        public static List<string> ScenesToLoadImmediately = new List<string>() { "0_Intro", "0_CharacterCreation", "0_MainMenu", "Z_Story_EndCutscene", "Z_Story_EndCutscene2", "Story_0_Intro", "0_LoadMods" };     //KEEP THESE SCENES RARE, because they hang the game

        public static void NewGame(GameModes inMode)
        {
            // For Arena, the career is cleared and character creation is loaded. This check is
            // separate from the Story/Playground/Tutorial chain, and modes matching neither do
            // nothing.
            if (inMode == GameModes.Arena)
            {
                DeselectCareer();

                LoadScene("0_CharacterCreation", Transitions_Main.TransitionType.FadeOut);
            }
            if (inMode == GameModes.Story)
            {
                // A Story career is created and saved right away. Its start scene is set to the
                // default, and its first stage is a fixed card that differs between demo and full
                // builds. Demo builds load that stage's scene directly; full builds load the intro
                // scene.
                NewCareer(new CareerInputData(inMode), true);

                Career_Data.SetStartScene(Career_Data.ReturnDefaultStartScene(currentCareer), "", currentCareer);

                Stage_Manager.StageSelectedFromMenu(StatCard_Stage.ReturnCardByName(AmDemoVersion() ? "S_Ind_0" : "S_Outs_1", inMode), Stage_Manager.ReturnDefaultDifficulty(inMode));
                LoadScene(AmDemoVersion() ? Stage_Manager.currentStage.SceneName : "Story_0_Intro", Transitions_Main.TransitionType.FadeOut);
            }
            else if (inMode == GameModes.Playground)
            {
                // Playground starts an unsaved career with one fixed character card and loads the
                // fixed stage card.
                Char_Data[] playChars = new Char_Data[] {Char_Data.CreateCharacter(StatCard_Base.ReturnCardByName<StatCard_Character>("AAHW0_Grunt"))};
                NewCareer(new CareerInputData(inMode, playChars), false);
                Stage_Manager.StageSelectedFromMenu(StatCard_Stage.ReturnCardByName("Interactive", inMode), Stage_Manager.ReturnDefaultDifficulty(inMode));
                LoadScene(Stage_Manager.currentStage.SceneName, Transitions_Main.TransitionType.FadeOut);
            }
            else if(inMode == GameModes.Tutorial)
            {
                // Tutorial careers are not saved. The tutorial stage card is selected at default
                // difficulty and loaded.
                NewCareer(new CareerInputData(inMode), false);
                Stage_Manager.StageSelectedFromMenu(StatCard_Stage.ReturnCardByName("Tutorial", inMode), Stage_Manager.ReturnDefaultDifficulty(inMode));
                LoadScene(Stage_Manager.currentStage.SceneName, Transitions_Main.TransitionType.FadeOut);
            }
        }

        public static bool NewGame(StatCard_CustomCampaign inCampaign)
        {
            // The new Custom career is not saved here and records the campaign's asset name.
            Career_Data newCareer = NewCareer(new CareerInputData(GameModes.Custom), false);
            newCareer.CampaignFilename = inCampaign.name;
            // A non-hub start stage opens the stage menu instead of loading, and the method
            // returns false. A hub start loads at the campaign's cold-open difficulty and returns
            // true.
            if (!inCampaign.StartStage.AmHub)
            {
                Career_Data.CheckAndSetQueuedStage(newCareer, inCampaign.StartStage);   //Set the queued stage as the start stage so "Replay" functions properly
                UI_StageMenu.CreateStageMenu(inCampaign.StartStage, newCareer);
                return false;
            }
            else
            {
                Stage_Manager.StageSelectedFromMenu(inCampaign.StartStage, inCampaign.ColdOpenDifficulty);
                LoadScene(Stage_Manager.currentStage.SceneName, Transitions_Main.TransitionType.FadeOut);
                return true;
            }
        }

        /// <summary>
        /// Loads the last played Career and goes to the beginning of the last attempted level.
        /// </summary>
        /// <param name="inMode"></param>
        public static bool ContinueGame(GameModes inMode)
        {
            // Nothing happens while a transition is running.
            if (Transitions_Main.ReturnTransitionRunning())
                return false;

            // The career named as last played in the mode's player log is loaded. A null result
            // returns false before any selection happens.
            Career_Data cD = Saves_Manager.Load_Career(inMode, Saves_Manager.Load_PlayerLog(inMode).lastPlayedCareer);
            if (cD == null) { return false; }

            SelectCareer(cD);

            // A Story career with no stage data gets a fixed first stage card selected at default
            // difficulty.
            if (inMode == GameModes.Story && cD.myStageData.Count == 0)
            {
                Stage_Manager.StageSelectedFromMenu(StatCard_Stage.ReturnCardByName("S_Outs_0", GameModes.Story), Stage_Manager.ReturnDefaultDifficulty(inMode));
            }
            ReturnToSavedStartScene(cD, true);

            return true;
        }


        /// <summary>
        /// Get a selection of Careers to load, also returns to the mode's beginning Scene
        /// </summary>
        public static bool LoadGame(GameModes inMode, UI_CharSelect.OnCancelSelect cancelDelegate)
        {
            // One representative character is collected per non-null career. With
            // ShowSquadLeaderOnLoad, as in Story and Custom, that is the last squad leader;
            // otherwise it is the first core character. Skipped nulls mean list positions may not
            // match career positions.
            Career_Data[] cDs = Saves_Manager.LoadAllCareers(inMode);

            List<Char_Data> chars = new List<Char_Data>();
            for (int i = 0; i < cDs.Length; i++)
            {
                if (cDs[i] != null)
                    chars.Add(IsGameModeFeature(ModeFeatures.ShowSquadLeaderOnLoad, inMode) ? cDs[i].ReturnLastSquadleader() : cDs[i].chars_Core[0]);
            }

            // With no careers to show, the selector is not opened and false is returned.
            if (chars.Count == 0) { return false; }

            UI_CharSelect.CreateCharSelect(chars, 0, "SELECT",
                UI_CharSelect.CanSelectCharacter_LOAD, UI_CharSelect.DefaultCharacterSelectMethod,
                    cancelDelegate, UI_CharSelect.Format_CareerCharacters,
                    UI_CharSelect.DeleteCharacter_Default, inMode == GameModes.Arena);

            return true;
        }

        public static void ReturnToSavedStartScene(Career_Data inCareer, bool checkForQueuedStage = false)
        {
            // A career carrying the QUIT command goes back to the main menu instead.
            if(Career_Data.CareerHasQuitCommand(inCareer, Career_Data.QuitCommands.QUIT))
            {
                ReturnToMenu();
                return;
            }

            GameDifficulty chosenDifficulty = Stage_Manager.ReturnDefaultDifficulty(inCareer.careerGameMode);

            // A queued hub stage is selected and its hub difficulty replaces the default. A queued
            // non-hub stage opens the stage menu and stops here without loading a scene.
            if (checkForQueuedStage && inCareer.GetQueuedStage(out StatCard_Stage queue))
            {
                if (queue.AmHub)
                {
                    Stage_Manager.StageSelectedFromMenu(queue, Stage_Manager.currentDifficulty);
                    chosenDifficulty = (queue as StatCard_Stage_Custom).HubDifficulty;
                }
                else
                {
                    UI_StageMenu.CreateStageMenu(queue, inCareer);
                    return;
                }
            }

            SetCurrentGameMode(inCareer.careerGameMode);
            // The stored scene is checked before loading, with a fallback to the default when it
            // is missing.
            string startManeuver = ReturnStartupSceneSafety(inCareer);    //clamp start room
            // The squad is queued to spawn at the saved entrance before the scene load begins.
            Spawn_Manager.TransitionSquad(inCareer.StartScene_Entry);
            Stage_Manager.SetDifficulty(chosenDifficulty);
            LoadScene(startManeuver, Transitions_Main.TransitionType.FadeOut);
        }
        private static string ReturnStartupSceneSafety(Career_Data inCareer)
        {
            string startingScene = inCareer.StartScene;
            // An empty, null or unloadable start scene is replaced by the career's default, and
            // that default is recorded as the start scene.
            if (startingScene == "" || startingScene == null || !ReturnSceneExists(startingScene))
            {
                Debug.LogWarning("Tried to play scene <color=red>" + ((startingScene != "" && startingScene != null) ? startingScene : "[EMPTY]")
                    + "</color>, defaulting to a base scene! Check that you've included the Scene in the build. IGNORE if this was an old Career.");
                startingScene = Career_Data.ReturnDefaultStartScene(inCareer);
                Career_Data.SetStartScene(startingScene);
            }
            return startingScene;
        }

        public static void ReturnToMenu(Transitions_Main.TransitionType inTransition = Transitions_Main.TransitionType.FadeOut)
        {
            // The menu load is requested first, and then curses and the slasher event are ended.
            LoadScene("0_MainMenu", inTransition);
            DeInit_QuitGame();
        }

        public static void RestartLevel()
        {
            // The squad and loadouts are reapplied before the current scene, by name or path,
            // reloads with a side wipe.
            RefreshCareer(true);
            LoadScene(NameOrPathOfCurrentScene(), Transitions_Main.TransitionType.WipeSide);
        }

        public static bool LoadScene(Checkpoint_Start.CheckpointData inCheckpointProgress, Transitions_Main.TransitionType inType)
        {
            // Each LoadScene overload checks the scene first; on failure it returns false and
            // leaves currentScene unchanged. This one reloads the checkpoint's restart scene. The
            // transition overloads load only when the transition calls LoadLevel_Application.
            if (ReturnSceneExists(inCheckpointProgress.restartScene))
            {
                SetCurrentScene(inCheckpointProgress.restartScene);
                Transitions_Main.CreateTransition(inType, LoadLevel_Application);
                return true;
            }
            return false;
        }
        public static bool LoadScene(string inScene, Transitions_Main.TransitionType inType)
        {
            if (ReturnSceneExists(inScene))
            {
                SetCurrentScene(inScene);
                Transitions_Main.CreateTransition(inType, LoadLevel_Application);
                return true;
            }
            return false;
        }
        public static bool LoadScene(string inScene)
        {
            // This overload has no transition and loads at once.
            if (ReturnSceneExists(inScene))
            {
                SetCurrentScene(inScene);
                LoadLevel_Application();
                return true;
            }
            return false;
        }
        public static bool ReturnSceneExists(string inScene)
        {
            // An empty name fails straight away. Otherwise built scenes are tried through
            // CanStreamedLevelBeLoaded, then mod scenes.
            if (inScene == "")
            {
                Debug.LogWarning("No Scene with name " + inScene + "! (Maybe it was not included in the build?)  Cannot send character there.");
                return false;
            }
            if (Application.CanStreamedLevelBeLoaded(inScene))
                return true;

            if (Mod_Manager.HaveCustomScene(inScene))
                return true;


            Debug.LogWarning("No Scene with name " + inScene + "! (Maybe it was not included in the build?)  Cannot send character there.");
            return false;
        }

        /// <summary>Returns a scene path (if this Scene is a Mod Scene, returns its file path).  DO NOT USE FOR SCENE SWITCHING, USE LoadScene instead.</summary>
        public static string NameOrPathOfCurrentScene()
        {
            // Mod scenes are identified by path, built ones by name, matching how Awake records
            // currentScene.
            Scene curScene = SceneManager.GetActiveScene();
            return Mod_Manager.HaveCustomScene(curScene.path) ? curScene.path : curScene.name;
        }

        public static void RebootGame()
        {
            // Starts a fixed executable one folder above the data folder, then quits this process.
            Process.Start(Application.dataPath + "/../Madness Project Nexus.exe");
            QuitProgram();
        }
        
        public static void QuitProgram()
        {
            Application.Quit();
        }

        public static void LeavingStage(StageCompletion inCompletion)
        {
            // Order: the custom scene on leaving is checked, the career is saved, and then play
            // returns to the saved start scene, honoring a queued stage.
            Stage_Manager.CheckForCustomSceneFromLeavingStage(inCompletion);
            SaveCareer();
            ReturnToSavedStartScene(currentCareer, true);
        }

        #region Scene Loading Methods
        public static void LoadLevel_Application()
        {
            Debug.Log("<color=yellow>Scene Loading:</color> " + currentScene);
            // Cleared again so that nothing sees the old map as ready while the new one loads.
            MapLoadedReadyAndCutscenesComplete = false;
            if (ScenesToLoadImmediately.Contains(currentScene))
            {
                SceneManager.LoadScene(currentScene, LoadSceneMode.Single);
            }
            else
            {
                AsyncLoad_Manager.NewAsyncLoader(currentScene);
            }
            // Runs straight after the load is requested, for both sync and async loads.
            RefreshMemory();

            Checkpoint_Start.SaveStageProgress(currentScene); //This also handles lowering progress at other stages, keep it after SetCurrentScene() (^)

            // Returning to the main menu also clears the selected stage.
            if(currentScene == "0_MainMenu")
                Stage_Manager.ClearStage();
        }
        #endregion
    }

    #endregion
}
