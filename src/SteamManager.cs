using System;
using System.IO;
using System.Text;
using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Index 0 is used for the demo build and index 1 for the full game.
    /// </summary>
    public AppId_t[] IDs = new AppId_t[2];




    private AppId_t ReturnAppID()
    {
        if (!Game_Manager.AmDemoVersion())
        {
            return IDs[1];
        }
        else
        {
            return IDs[0];
        }
    }

    private static SteamManager s_instance;
    private static bool s_EverInialized;
    private bool m_bInitialized;
    private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    [Header("To play full game without having a DevBuild, turn this on")]
    [Space(20)]
    [Header("To get around Steam protection, disable this script.")]
    public bool DevBuild;
    /// <summary>
    /// Static copy of DevBuild so other code can read it without an instance.
    /// </summary>
    public static bool RunAsDevBuild { get; private set; }

    private static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                // Creates a new manager on first access; the new component runs its own Awake.
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            else
            {
                return s_instance;
            }
        }
    }

    public static bool Initialized
    {
        get
        {
            return Instance.m_bInitialized;
        }
    }

    static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    void Awake()
    {
        // Copied before the early returns, so the flag is set even when Steam is never
        // initialized.
        RunAsDevBuild = DevBuild;


        #region make sure conditions are met; we are:  Main Script, DevBuild, or the Editor

        //make sure steam script is enabled
        if (!enabled)
        { return; }

        //if it is devbuild, or editor, or a Debug Build
        if (RunAsDevBuild || Debug.isDebugBuild || Application.isEditor)
        {
            // Development, debug and editor runs skip the Steam initialization below, so
            // Initialized stays false.
            return;
        }

        // we're in a REGULAR BUILD!
        //this means there should be NO:  steam_appid.txt 
        if (!Debug.isDebugBuild && !RunAsDevBuild && !Application.isEditor && File.Exists("steam_appid.txt"))
        {
            try
            {
                File.Delete("steam_appid.txt");
            }
            catch (Exception)
            {
            }
            // A release build quits if the app ID file is still present after the delete attempt.
            if (File.Exists("steam_appid.txt"))
            {
                Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
                Application.Quit();
            }
        }
        #endregion



        //if the Steam instance already exists, then kill this script
        if (s_instance != null)
        {
            // Keeps a single persistent manager across scene loads.
            Destroy(gameObject);
            return;
        }

        //init actual steam manager singleton
        s_instance = this;
        //the SteamAPI may only be initialized once per session
        if (s_EverInialized)
        {
            // SteamAPI.Init may only succeed once per process, and s_EverInialized is set only
            // after a successful Init.
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }


        // dont destroy the instance of the steam API!
        DontDestroyOnLoad(gameObject);

        // version check
        if (!Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }
        // DLL check
        if (!DllCheck.Test())
        {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }


        // failsafe for if we SOMEHOW don't haev the proper .dll's in there...
        try
        {
            //restarts if the game wasnt started by steam yet...
            if (SteamAPI.RestartAppIfNecessary(ReturnAppID()))
            {
                Application.Quit();
                return;
            }
        }

        // Steam api damaged?  Kill the game in that case...
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurrence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

            Application.Quit();
            return;
        }


        // Initializes the Steamworks API.
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
            // Leaves m_bInitialized false, so Update and OnDestroy skip their Steam calls.
            return;
        }

        s_EverInialized = true;

    }


    // This should only ever get called on first load and after Awake.
    void OnEnable()
    {
        // Restores the instance after a domain reload clears static fields.
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
        {
            return;
        }

        if (m_SteamAPIWarningMessageHook == null)
        {
            // Set up our callback to receive warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
    }

    // OnApplicationQuit gets called too early to shutdown the SteamAPI.
    // Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
    // Thus it is not recommended to perform any Steamworks work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
    void OnDestroy()
    {
        // Duplicates that were destroyed in Awake must not shut down the shared API.
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
    }

    void Update()
    {
        // Callbacks, including the workshop query result, run only after a successful Init.
        if (!m_bInitialized)
        {
            return;
        }

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }
}
