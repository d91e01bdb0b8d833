using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_Stage : StatCard_Base
{
    public enum StageTraits
    {
        OnePatrolPath,                  // Enemies are forced to a single patrol path
        NoAgentDisguise,                // Agents have limited access to Disguise verb
        UseQuietMusic,                  // Battle music never elevates to enhanced phase
        NoTokens,                       // Players will not lose tokens on death
        SideMission,                    // When visiting a side-mission, it overrides the stage target. No story unlock locking.
        NoEnemyIndicators,              // Enemy Indicators, such as enemy detection and Agent sights, DEACTIVATED
        StorageAccess_Weapons,          // When loading stage, whatever the player brings into the stage can be exported to the locker, and anything they drag into it, when
                                        // loading back into main world, will show up in their locker automatically. (Mimic Ship!)
    }

    public string SceneName;
    public bool AmHub;
    public bool EnabledInDemo;
    [TextArea(1, 10)]
    public string StageNotes = "";
    public Steam_Achievements.MPN_Achievements VictoryAchievement = Steam_Achievements.MPN_Achievements.NONE;

    [HideInInspector] public bool IgnorePlayerDeathLoss = false;
    public bool StageEnabled = true;

    public int Tier;
    public string[] LoadScreenTips = new string[0];

    [Space(10)]
    public List<StatCard_Mission> Missions = new List<StatCard_Mission>();
    [HideInInspector] public List<Mission_Instance> Missions_Modded = new List<Mission_Instance>();
    public List<string> AdditionalObjectives = new List<string>();
    /// <summary>
    /// If set, this is shown for overworld content on the load screen alongside the story content.
    /// </summary>
    public GameObject AnnounceOverworldOverride; // If any, put this in for any overworld stuff to appear on the load screen as well as the story stuff.
    public List<PregeneratedMissions> PregenMissions = new List<PregeneratedMissions>();
    public List<Event_Generator.PregenEvents> PregeneratedEvents;

    [Header("\tOTHER STAGES")]
    [Space(10)]
    public List<StatCard_Stage> PrerequisitesStages = new List<StatCard_Stage>();
    public List<StatCard_Stage> PrerequisitesStages_ToSee = new List<StatCard_Stage>();
    /// <summary>
    /// This stage can't be played unless that one has already been beaten.
    /// </summary>
    public List<StatCard_Stage> LinkedStageVictory = new List<StatCard_Stage>(); // This stage can't be played unless you've already beaten this one.


    [Space(10)]
    [FMODUnity.EventRef()] public string[] MusicDefault = new string[0];

    [Header("_____ [ STAGE TRAITS ]  _____")]
    [Space(10)]
    public List<StageTraits> Traits = new List<StageTraits>();

    public Texture2D Snapshot;

    public virtual bool MenuType_Custom { get { return false; } }
    public virtual bool MenuType_StoryOrCustom { get { return false; } }
    public virtual bool MenuType_Arena { get { return false; } }
    public virtual GameModes ReturnGameMode() { return GameModes.None; }

    /// <summary>
    /// Stage cards live under Resources at Stats/Stage/&lt;mode&gt;/, so the folder name must match
    /// the GameModes name.
    /// </summary>
    public static StatCard_Stage ReturnCardByName(string inName, GameModes inMode)
    {
        return Resources.Load<StatCard_Stage>(ReturnModeDirectory(inMode) + inName);
    }
    public static StatCard_Stage[] ReturnAllCardsByType(GameModes inMode)
    {
        return Resources.LoadAll<StatCard_Stage>(ReturnModeDirectory(inMode));
    }
    private static string ReturnModeDirectory(GameModes inMode)
    {
        return "Stats/Stage/" + inMode.ToString() + "/";
    }

    private int currentTrack = 0;
    /// <summary>
    /// Cycles through MusicDefault. The index is clamped first, so it stays in range if the array
    /// shrank. Empty entries return "NONE" rather than null; null means there is no list at all.
    /// </summary>
    public string ReturnTrack(bool advanceTrack)
    {
        if (MusicDefault == null || MusicDefault.Length == 0)
        {
            return null;
        }
        // currentTrack is runtime state on a shared asset, so every user of this card advances the
        // same position.
        currentTrack = Mathf.Min(currentTrack, (MusicDefault.Length - 1));
        string result = MusicDefault[currentTrack] != null && MusicDefault[currentTrack] != "" ? MusicDefault[currentTrack] : "NONE";

        if (advanceTrack)
        {
            currentTrack++;
            if (currentTrack >= MusicDefault.Length)
            {
                currentTrack = 0;
            }
        }

        return result;
    }

    public static List<StatCard_Stage> ReturnAllEnabledStages(GameModes inMode, int inMaxTier, bool sortListByTier)
    {
        List<StatCard_Stage> all = new List<StatCard_Stage>(StatCard_Stage.ReturnAllCardsByType(inMode));
        // Disabled stages and those above inMaxTier are removed.
        all.RemoveAll(o => !o.StageEnabled || (o.Tier > inMaxTier));
        if (sortListByTier)
        {
            // List.Sort is not stable, so the order of stages with the same tier may vary.
            all.Sort(TierSort);
        }
        return all;
    }
    public static int TierSort(StatCard_Stage a, StatCard_Stage b)
    {
        return a.Tier.CompareTo(b.Tier);
    }

    public static int ReturnHighestTier(GameModes inMode)
    {
        // 99999 works as "no tier cap"; scanning from the end returns the top tier among
        // non-side-mission stages, or 0 if there are none.
        List <StatCard_Stage> all = StatCard_Stage.ReturnAllEnabledStages(inMode, 99999, true);
        for (int i = all.Count-1; i >= 0; i--)
        {
            if (!all[i].Traits.Contains(StageTraits.SideMission))
            {
                return all[i].Tier;
            }
        }
        return 0;
    }





    // STORY: After Beat Stage, currently after back at Command Vessel
    public virtual void ApplyTransitionScene(bool inVictory)
    {
    }


    // PERSISTENCY!
    public virtual bool AutoSaveAsOverworldHubScene() { return false; }
}
