/*
 * A ScriptableObject asset holding developer cheat values for a starting game state, such as arena
 * and story progress, level, money, inventory, squad and origins. It also keeps static override
 * sets that all instances share. Launch registers the first instance that runs it as
 * CurrentSettings and empties both override sets. ClearAndIgnoreDevSettings empties the sets and
 * raises Disabled. ApplyDevOverridesToCareer then writes every queued world change into the career
 * record as true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PriteVan;

[CreateAssetMenu(order = 1, menuName = "Settings Card/Developer Settings", fileName = "DevSettings")]
[System.Serializable]
public class DevSettings_SO : Settings_SO
{
    /// <summary>
    /// Set by the first Launch call; once it is non-null, every later Launch on any instance
    /// returns at once.
    /// </summary>
    public static DevSettings_SO CurrentSettings;
    //////==========        MEMBER VARIABLES          ==========\\\\\\
    public static HashSet<string> WorldChangeOverrides = new HashSet<string>();
    public static HashSet<StatCard_Stage> CompletedStagesOverride = new HashSet<StatCard_Stage>();
    public static bool Disabled = false;

    [Header("	||=========_G_E_N_E_R_A_L_==========||")]
    public bool CheatGame = true;
    public StatCard_Stage[] CompletedStages = new StatCard_Stage[0];

    [Space(10)]
    [Header("	||===========_A_R_E_N_A_===========||")]
    [Space(10)]
    public Arena_Manager.ArenaProgress setArenaProgress = Arena_Manager.ArenaProgress.NewGame;
    public Stage_Manager.StoryProgress setStoryProgress = Stage_Manager.StoryProgress.NewGame;
    public int LocalStageCheckpoint = 0;
    public int LocalStageWave = 0;
    [Range(0, 75)] public int StartLevel = 50;
    public int FreeMoney = 5000, FreeTokens = 5, FreeXP = 20000;
    public int FakeStageTier = 0;
    public int PopulateBase = 0;
    [Range(0, 5)] public int CreateSquad = 0;
    public List<StatCard_Item> InventoryItems = new List<StatCard_Item>();
    public bool FreeArmor = false;
    [Range(0, 150)] public int FillInventoryWithJunk = 0;
    public HQ_Stats Arena_HQ_Override;
    public bool SetNewArenaHQStats = true;
    public List<StatCard_Skill> GiveOriginTraits = new List<StatCard_Skill>();
    public StatCard_Origin GiveOrigin = null;
    public List<StatCard_Origin> PastOrigins = new List<StatCard_Origin>();
    public int Imprints = 0;
    //////==========        /MEMBER VARIABLES          ==========\\\\\\
    //////==========        BEGIN CLASS METHODS        ==========\\\\\\
    public override void Launch()
    {
        // Unity's object test, so a destroyed asset counts as absent just like null.
        if (CurrentSettings)
            return;
        base.Launch();

        CurrentSettings = this;
        WorldChangeOverrides.Clear();
        CompletedStagesOverride.Clear();
        if (Disabled) return;
    }
    public static void ClearAndIgnoreDevSettings()
    {
        WorldChangeOverrides.Clear();
        CompletedStagesOverride.Clear();
        // Launch never resets this flag, so it stays raised for the rest of the session.
        Disabled = true;
    }
    /// <summary>
    /// Each entry is recorded as BoolOps.True through the static
    /// Career_Data.UpdateWorldChangeRecord; an empty set records nothing.
    /// </summary>
    public static void ApplyDevOverridesToCareer(Career_Data inCareer)
    {
        foreach(var worldChange in WorldChangeOverrides)
        {
            Career_Data.UpdateWorldChangeRecord(worldChange, BoolOps.True);
        }
    }
    //////==========         /CLASS METHODS            ==========\\\\\\
}
