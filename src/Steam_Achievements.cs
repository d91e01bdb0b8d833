/*
 * Maps the game's achievement and stat enums to Steam API names and wraps SteamUserStats reads and
 * writes. Most public entry points do nothing, or return 0 or false, until SteamManager reports it
 * is initialized. Every stat write and every successful achievement unlock is followed by
 * StoreStats. World-change strings are matched by prefix against career records, either to raise a
 * stat or to unlock an achievement. In debug builds, Update also turns key presses into stat
 * edits, resets and achievement logging.
 */
using System.Collections.Generic;
using UnityEngine;

using Steamworks;

public class Steam_Achievements : MonoBehaviour
{
    /// <summary>
    /// Underscore members mark blocks, and the members after each one count up from its value:
    /// Kills_50 is 1, Free_S_SewerLevers is 501 and Defeat_Mag_1 is 1001. Block markers and NONE
    /// have no API name.
    /// </summary>
    public enum MPN_Achievements
    {
        NONE = -10000,

        _STATS_BASED = 0, // -------------------
        Kills_50,
        Kills_200,
        Kills_500,
        Kills_2000,
        Kills_5000,
        Kills_10000,
        Kills_Max,

        Imprint_3,

        _FREE_STORY = 500, // ---------------
        Free_S_SewerLevers,
        Free_S_Burgers,
        Free_S_GestaltTusk,
        Free_S_VampCurse,
        Free_S_HeadBonk,

        _FREE_ARENA = 750, // ---------------
        Free_A_AllOrigins,
        Free_A_MassiveBed,
        Free_A_TV,
        Free_A_AllBaseUpgrades,
        Free_A_WandComplete,
        Free_A_UseColorizer,
        Free_A_UseMirror,
        Free_A_HeistToken,
        Free_A_CallDoc,

        _DEFEAT = 1000, // ---------------
        Defeat_Mag_1,
        Defeat_Mag_2,
        Defeat_CJ_1,
        Defeat_CJ_2,
        Defeat_CJ_3,
        Defeat_Sheriff,
        Defeat_Gil,
        Defeat_Christoff,
        Defeat_Tricky,
        Defeat_Gestalt_1,
        Defeat_Gestalt_2,
        Defeat_Crackpot,
        Defeat_Ghoul,
        Defeat_TowerGuard,
        Defeat_Hive,
        Defeat_Phobos,
        Defeat_Machine,

        _STAGE = 1500, // -------------------
        Win_Story_Normal,
        Win_Story_Mad,
        Win_Arena_Normal,
        Win_Arena_Mad,
        Stage_Arena_Sleepwalker,
        Stage_Arena_PitStop,
        Stage_Arena_Foundry,
        Stage_Arena_FastTrack,
        Stage_Arena_Slaughter,
        Stage_Arena_Haunting,
        Stage_Arena_HardSell,
        Stage_Arena_MurderRoom,
        Stage_Arena_Facility,
        Tutorial_Complete,

        Z_TEST = -1000,
    }

    /// <summary>
    /// Same block scheme as the achievements, so Kills_Total is 1 and Imprints_Highest is 101.
    /// </summary>
    public enum MPN_Stats
    {
        _INCREMENT = 0, // -----------------------
        Kills_Total,
        Headgone_Total,
        Helmets_Total,
        Burgers_Total,

        _HIGHEST = 100, // ----------------------
        Imprints_Highest,

        Z_TEST = -1000,
    }
    /// <summary>
    /// GetStat and SetStat index this table directly, so they need a mapped stat; a block marker
    /// would throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<MPN_Stats, string> Values_Stats = new Dictionary<MPN_Stats, string>
    {
        {  MPN_Stats.Kills_Total, "stats_kills_total" },
        {  MPN_Stats.Headgone_Total, "stats_headgone_total" },
        {  MPN_Stats.Helmets_Total, "stats_helmets_total" },
        {  MPN_Stats.Burgers_Total, "stats_burgers_total" },

        {  MPN_Stats.Imprints_Highest, "stats_imprints_highest" },

        { MPN_Stats.Z_TEST, "stat_test" },
    };

    /// <summary>
    /// SetAchievement checks for a key first. CheckAchievement and HaveAchievement index directly,
    /// so their callers must pass a mapped achievement.
    /// </summary>
    private static readonly Dictionary<MPN_Achievements, string> Values_Achievements = new Dictionary<MPN_Achievements, string>
    {
        {  MPN_Achievements.Kills_50, "ACH_KILLS_50" },
        {  MPN_Achievements.Kills_200, "ACH_KILLS_200" },
        {  MPN_Achievements.Kills_500, "ACH_KILLS_500" },
        {  MPN_Achievements.Kills_2000, "ACH_KILLS_2000" },
        {  MPN_Achievements.Kills_5000, "ACH_KILLS_5000" },
        {  MPN_Achievements.Kills_10000, "ACH_KILLS_10000" },
        {  MPN_Achievements.Kills_Max, "ACH_KILLS_MAX" },

        { MPN_Achievements.Imprint_3, "ACH_IMPRINT_3" },

        { MPN_Achievements.Free_S_SewerLevers, "ACH_FREE_S_SEWERLEVERS" },
        { MPN_Achievements.Free_S_Burgers, "ACH_FREE_S_BURGERS" },
        { MPN_Achievements.Free_S_GestaltTusk, "ACH_FREE_S_GESTALTTUSK" },
        { MPN_Achievements.Free_S_VampCurse, "ACH_FREE_S_VAMPCURSE" },
        { MPN_Achievements.Free_S_HeadBonk, "ACH_FREE_S_HEADBONK" },

        { MPN_Achievements.Free_A_AllBaseUpgrades, "ACH_FREE_A_ALL_UPGRADES" },
        { MPN_Achievements.Free_A_AllOrigins, "ACH_FREE_A_ALL_ORIGINS" },
        { MPN_Achievements.Free_A_HeistToken, "ACH_FREE_A_HEISTTOKEN" },
        { MPN_Achievements.Free_A_MassiveBed, "ACH_FREE_A_MASSIVEBED" },
        { MPN_Achievements.Free_A_TV, "ACH_FREE_A_TV" },
        { MPN_Achievements.Free_A_UseColorizer, "ACH_FREE_A_USE_COLORIZER" },
        { MPN_Achievements.Free_A_UseMirror, "ACH_FREE_A_USE_MIRROR" },
        { MPN_Achievements.Free_A_WandComplete, "ACH_FREE_A_FULLWAND" },
        { MPN_Achievements.Free_A_CallDoc, "ACH_FREE_A_CALLDOC" },

        { MPN_Achievements.Defeat_Mag_1, "ACH_DEFEAT_MAG1" },
        { MPN_Achievements.Defeat_Mag_2, "ACH_DEFEAT_MAG2" },
        { MPN_Achievements.Defeat_CJ_1, "ACH_DEFEAT_CJ1" },
        { MPN_Achievements.Defeat_CJ_2, "ACH_DEFEAT_CJ2" },
        { MPN_Achievements.Defeat_CJ_3, "ACH_DEFEAT_CJ3" },
        { MPN_Achievements.Defeat_Sheriff, "ACH_DEFEAT_SHERIFF" },
        { MPN_Achievements.Defeat_Gil, "ACH_DEFEAT_GIL" },
        { MPN_Achievements.Defeat_Christoff, "ACH_DEFEAT_CHRISTOFF" },
        { MPN_Achievements.Defeat_Tricky, "ACH_DEFEAT_TRICKY" },
        { MPN_Achievements.Defeat_Gestalt_1, "ACH_DEFEAT_GESTALT1" },
        { MPN_Achievements.Defeat_Gestalt_2, "ACH_DEFEAT_GESTALT2" },
        { MPN_Achievements.Defeat_Crackpot, "ACH_DEFEAT_CRACKPOT" },
        { MPN_Achievements.Defeat_Ghoul, "ACH_DEFEAT_GHOUL" },
        { MPN_Achievements.Defeat_TowerGuard, "ACH_DEFEAT_TOWERGUARD" },
        { MPN_Achievements.Defeat_Hive, "ACH_DEFEAT_HIVE" },
        { MPN_Achievements.Defeat_Phobos, "ACH_DEFEAT_PHOBOS" },
        { MPN_Achievements.Defeat_Machine, "ACH_DEFEAT_MACHINE" },

        { MPN_Achievements.Win_Story_Normal, "ACH_WIN_STORY_NORMAL" },
        { MPN_Achievements.Win_Story_Mad, "ACH_WIN_STORY_MAD" },
        { MPN_Achievements.Win_Arena_Normal, "ACH_WIN_ARENA_NORMAL" },
        { MPN_Achievements.Win_Arena_Mad, "ACH_WIN_ARENA_MAD" },
        { MPN_Achievements.Stage_Arena_Sleepwalker, "ACH_STAGE_ARENA_1" },
        { MPN_Achievements.Stage_Arena_PitStop, "ACH_STAGE_ARENA_2" },
        { MPN_Achievements.Stage_Arena_Foundry, "ACH_STAGE_ARENA_3" },
        { MPN_Achievements.Stage_Arena_FastTrack, "ACH_STAGE_ARENA_4" },
        { MPN_Achievements.Stage_Arena_Slaughter, "ACH_STAGE_ARENA_5" },
        { MPN_Achievements.Stage_Arena_Haunting, "ACH_STAGE_ARENA_6" },
        { MPN_Achievements.Stage_Arena_HardSell, "ACH_STAGE_ARENA_7" },
        { MPN_Achievements.Stage_Arena_MurderRoom, "ACH_STAGE_ARENA_8" },
        { MPN_Achievements.Stage_Arena_Facility, "ACH_STAGE_ARENA_9" },

        { MPN_Achievements.Z_TEST, "ACH_TEST" },
    };


    /// <summary>
    /// Debug-only table: pressing Space logs the unlock state of each achievement listed under
    /// Kills_Total.
    /// </summary>
    private static readonly Dictionary<MPN_Stats, List<MPN_Achievements>> DEV_AchievementsByStat = new Dictionary<MPN_Stats, List<MPN_Achievements>>
    {
        { MPN_Stats.Kills_Total, new List<MPN_Achievements> {
            MPN_Achievements.Kills_50,
            MPN_Achievements.Kills_200,
            MPN_Achievements.Kills_500,
            MPN_Achievements.Kills_2000,
            MPN_Achievements.Kills_5000,
            MPN_Achievements.Kills_10000,
            MPN_Achievements.Kills_Max,
            MPN_Achievements.Free_S_Burgers
        } }
    };

    /// <summary>
    /// The flag is per instance, so each Steam_Achievements component requests stats at most once.
    /// </summary>
    private bool haveInit = false;
    private void Init()
    {
        if (haveInit)
            return;

        // Asks Steam to load the current user's stats and achievements.
        SteamUserStats.RequestCurrentStats();
        haveInit = true;
    }



    // ------------------------------
    // Achievements
    private void Update()
    {
        // Until Steam is initialized nothing runs, so Init keeps being retried each frame until
        // then.
        if (!AllowAchievements)
            return;
            
        Init();

        // The key shortcuts below exist only in debug builds.
        if (!Debug.isDebugBuild)
            return;

        // Multiplication binds tighter than the conditional, so LeftAlt gives 10000 on its own.
        // Otherwise the base is 25 with LeftControl or 5 without, times 10 with LeftShift. For
        // example, Control plus Shift gives 250 and Shift alone gives 50.
        int tempAmount = Input.GetKey(KeyCode.LeftAlt) ? 10000 : (Input.GetKey(KeyCode.LeftControl) ? 25 : 5) * (Input.GetKey(KeyCode.LeftShift) ? 10 : 1);
        if (Input.GetKeyDown(KeyCode.RightArrow))
            AddStat(MPN_Stats.Kills_Total, tempAmount);

        // The same amount is subtracted, which can push the kill total down.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            AddStat(MPN_Stats.Kills_Total, -(tempAmount));

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // The reset call receives whether LeftControl is held, and that decides whether
            // achievements are cleared along with stats. The bool it returns is printed at the end
            // of the log line.
            Debug.Log("RESETTING STATS" + ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftShift)) ? " AND ACHIEVEMENTS" : "") + " for " + SteamFriends.GetPersonaName() + "? " + SteamUserStats.ResetAllStats(Input.GetKey(KeyCode.LeftControl)));

            // Logs Kills_50 before and after storing, so the effect of the reset is visible.
            CheckAchievement(MPN_Achievements.Kills_50);

            SteamUserStats.StoreStats();

            CheckAchievement(MPN_Achievements.Kills_50);
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
            SetAchievement(MPN_Achievements.Defeat_Mag_1);

        if (Input.GetKeyDown(KeyCode.Space))
            DEV_CheckAchievementsByStat(MPN_Stats.Kills_Total);
    }

    /// <summary>
    /// Every gate in this class reads Steam's initialization flag through this property.
    /// </summary>
    private static bool AllowAchievements => SteamManager.Initialized;

    // -------------------------------------
    // Stats
    // -------------------------------------
    public static int GetStat(MPN_Stats inStat)
    {
        if (!AllowAchievements)
            return 0;

        int tempValue;
        // The enum is translated to its API name before the call.
        SteamUserStats.GetStat(Values_Stats[inStat], out tempValue);

        return tempValue;
    }

    /// <summary>
    /// Add a value onto a stat that exists
    /// </summary>
    public static void AddStat(MPN_Stats inStat, int inValue)
    {
        if (!AllowAchievements)
            return;
        
        // Read-modify-write: a stored 40 plus 5 is written as 45, and a negative inValue lowers
        // the stat.
        int oldValue = GetStat(inStat);

        SetStat(inStat, oldValue + inValue, false);
    }

    /// <summary>
    /// Force a value for a stat
    /// </summary>
    public static void SetStat(MPN_Stats inStat, int inValue, bool onlyReplaceIfHigher)
    {
        if (!AllowAchievements)
            return;
        
        int oldValue = GetStat(inStat);

        // With onlyReplaceIfHigher set, an old value of 7 blocks a new 7 but lets 8 through.
        if (onlyReplaceIfHigher && oldValue >= inValue)
            return;

        SteamUserStats.SetStat(Values_Stats[inStat], inValue);

        // The new value is read back from Steam rather than taken from inValue, so the log shows
        // what Steam now holds.
        Debug.Log($"<color=green>{SteamFriends.GetPersonaName()}</color>: <color=white>{Values_Stats[inStat]}</color> [{oldValue}] -> [{GetStat(inStat)}]");

        // Persists the change right away, which means each AddStat or SetStat call stores
        // separately.
        SteamUserStats.StoreStats();
    }


    /// <summary>
    /// Debug helper reached only from the Space key in Update.
    /// </summary>
    private static void DEV_CheckAchievementsByStat(MPN_Stats inStat)
    {
        if (!DEV_AchievementsByStat.ContainsKey(inStat))
            return;

        Debug.Log("Progress for <color=white>" + Values_Stats[inStat] + $"</color><color=orange> [{GetStat(MPN_Stats.Kills_Total)}]</color>");

        foreach (MPN_Achievements ach in DEV_AchievementsByStat[inStat])
            CheckAchievement(ach);
    }

    /// <summary>
    /// Logs the achievement's display name in green if it is unlocked, red if not, or a grey note
    /// when Steam does not know the name. It returns the unlocked flag.
    /// </summary>
    private static bool CheckAchievement(MPN_Achievements inAchievement)
    {
        bool haveAchieve;
        if (SteamUserStats.GetAchievement(Values_Achievements[inAchievement], out haveAchieve))
            Debug.Log(Values_Achievements[inAchievement] + " [<color=" + (haveAchieve ? "#00FF00>" : "red>") + SteamUserStats.GetAchievementDisplayAttribute(Values_Achievements[inAchievement], "name") + "</color>]");
        else
            Debug.Log("<color=#AAAAAA>" + Values_Achievements[inAchievement] + " DOES NOT EXIST</color>");

        return haveAchieve;
    }

    // -------------------------------------
    // Achievements
    // -------------------------------------
    public static bool HaveAchievement(MPN_Achievements inAchievement)
    {
        bool have;
        // True only when the lookup succeeds and the achievement is unlocked.
        return SteamUserStats.GetAchievement(Values_Achievements[inAchievement], out have) && have;
    }

    /// <summary>
    /// Achievements need string values
    /// </summary>
    public static void SetAchievement(MPN_Achievements inAchievement)
    {
        // This log comes before the gate, so debug builds record every request, even NONE or calls
        // made while Steam is off.
        if (Debug.isDebugBuild)
            Debug.Log("Achievement Test: <color=#00FF00>" + inAchievement + "</color>");

        if (!AllowAchievements || inAchievement == MPN_Achievements.NONE)
            return;

        // Unmapped values are skipped silently, and stats are stored only when Steam accepts the
        // unlock.
        if (Values_Achievements.ContainsKey(inAchievement) && SteamUserStats.SetAchievement(Values_Achievements[inAchievement]))
        {
            SteamUserStats.StoreStats(); // Don't forget to actually store
        }

        // Re-reads the achievement so the log shows its state after the attempt.
        if (Values_Achievements.ContainsKey(inAchievement))
            CheckAchievement(inAchievement);
    }




    /// <summary>
    /// Each incoming world-change string is tested against both rules; only a rule whose prefix
    /// matches does anything.
    /// </summary>
    public static void CheckAchievement_WorldChange(string inWorldChange)
    {
        // For example, "arg_burger_3" counts the recorded entries among arg_burger_1 through
        // arg_burger_10. If 4 are recorded, Burgers_Total is raised to 4 when it is lower.
        CheckWorldChange_StatProgress(inWorldChange, MPN_Stats.Burgers_Total, "arg_burger_", new Vector2Int(1, 10));

        // The achievement unlocks once both ach_sewerlever_0 and ach_sewerlever_1 are recorded.
        CheckWorldChange_Achievement(inWorldChange, MPN_Achievements.Free_S_SewerLevers, "ach_sewerlever_", new Vector2Int(0, 1));


    }

    private static void CheckWorldChange_Achievement(string inWorldChange, MPN_Achievements inAchievement, string inCheckVs, Vector2Int inMinMax)
    {
        // The length test runs first so that Substring never reads past the end of a shorter
        // string.
        if (inWorldChange.Length < inCheckVs.Length || inWorldChange.Substring(0, inCheckVs.Length) != inCheckVs)
            return;

        // The range is inclusive, and any missing record ends the check without unlocking.
        for (int i = inMinMax.x; i <= inMinMax.y; i++)
        {
            if (!Career_Data.CheckWorldChangeRecord(inCheckVs + i.ToString()))
                return;
        }

        SetAchievement(inAchievement);
    }

    private static void CheckWorldChange_StatProgress(string inWorldChange, MPN_Stats inStat, string inCheckVs, Vector2Int inMinMax)
    {
        if (inWorldChange.Length < inCheckVs.Length || inWorldChange.Substring(0, inCheckVs.Length) != inCheckVs)
            return;

        // Recorded entries are counted wherever they fall in the range; they need not be
        // contiguous.
        int total = 0;
        for (int i = inMinMax.x; i <= inMinMax.y; i++)
        {
            if (Career_Data.CheckWorldChangeRecord(inCheckVs + i.ToString()))
                total++;
        }

        // The stat only ever rises from here; SetStat's onlyReplaceIfHigher flag repeats the same
        // comparison against a fresh read.
        if (total > GetStat(inStat))
            SetStat(inStat, total, true);
    }



    /// <summary>
    /// Deletes all achievements, and locally cache those removals
    /// </summary>
    public static bool DeleteAllAchievements()
    {
        if (!AllowAchievements)
            return false;

        // Clears every mapped name, the test entry included. The method returns true once the loop
        // ends, whatever each individual call returned.
        foreach (string cacheAch in Values_Achievements.Values)
        {
            SteamUserStats.ClearAchievement(cacheAch);
        }

        return true;
    }



    public static bool DeleteAllStats()
    {
        if (!AllowAchievements)
            return false;

        // Passing false resets the stats but leaves achievements unlocked.
        SteamUserStats.ResetAllStats(false);

        return true;
    }
}
