using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

#if UNITY_EDITOR
using UnityEditor;
using UnityEditorInternal;
#endif

#region Custom Campaign
[System.Serializable]
public class StatCard_Stage_Custom : StatCard_Stage_CAMPAIGN
{
    public bool NeverIncap;
    public bool NoWaveLockdown;
    public bool FreeItems;
    public bool AllItems;
    public GameDifficulty HubDifficulty = GameDifficulty.Normal;

    public Sprite Snapshot_Sprite;

    public StatCard_Stage_Custom Leave_NeverWon_ToStage;
    public string Leave_NeverWon_ToDoor;

    public string Leave_Forbid_WorldChange;
    public StatCard_Stage_Custom Leave_Forbid_ToStage;
    public string Leave_Forbid_ToDoor;

    public StatCard_Stage_Custom Leave_PreReq_ReqStage;
    public StatCard_Stage_Custom Leave_PreReq_ToStage;
    public string Leave_PreReq_ToDoor;

    public StatCard_Stage_Custom Leave_Victory_ToStage;
    public string Leave_Victory_ToDoor;

    public StatCard_Stage_Custom Leave_Default_ToStage;
    public string Leave_Default_ToDoor;

    public override bool MenuType_Custom { get { return true; } }

    public override GameModes ReturnGameMode()
    {
        return GameModes.Custom;
    }

    public override void ApplyTransitionScene(bool inVictory)
    {
        Game_Manager.currentCareer.SetQuitCommand(Career_Data.QuitCommands.NONE);

        StatCard_Stage outStage;
        string outDoor;
        if (GetNextStage(inVictory, out outStage, out outDoor) && Career_Data.SetStartScene(outStage.SceneName, outDoor))
        {
            Career_Data.CheckAndSetQueuedStage(Game_Manager.currentCareer, outStage);
            return;
        }
        else
        {
            //Null end-of-stage. No scene to render.
            Debug.LogWarning("No Stage or Scene available: <color=white>" + (outStage == null ? "NO STAGE" : outStage.name + ": [" + outStage.SceneName + "]") + "</color>");
            Game_Manager.currentCareer.SetQuitCommand(Career_Data.QuitCommands.QUIT);
        }
    }

    public bool GetNextStage(bool inVictory, out StatCard_Stage outStage, out string outDoor)
    {
        Debug.Log("HUBTEST A: Getting Next Custom Stage [Victory: " + inVictory + "]");
        Debug.Log("HUBTEST A2: Have Forbid Stage? [" + Leave_Forbid_ToStage + "]: " + StageHasScene(Leave_Forbid_ToStage));
        Debug.Log("HUBTEST A3: Have Forbid WorldChange? [" + Leave_Forbid_WorldChange + "]: " + Career_Data.CheckWorldChangeRecord(Leave_Forbid_WorldChange));

        if (!inVictory && StageHasScene(Leave_NeverWon_ToStage) && !Game_Manager.currentCareer.HaveBeatenStage(this))
        {
            outStage = Leave_NeverWon_ToStage;
            outDoor = Leave_NeverWon_ToDoor;
            return true;
        }

        if (inVictory && StageHasScene(Leave_Forbid_ToStage) && !Career_Data.CheckWorldChangeRecord(Leave_Forbid_WorldChange))
        {
            Debug.Log("HUBTEST A4: Forbid Success");
            outStage = Leave_Forbid_ToStage;
            outDoor = Leave_Forbid_ToDoor;
            return true;
        }

        if (inVictory && StageHasScene(Leave_PreReq_ToStage) && Leave_PreReq_ReqStage && Game_Manager.currentCareer.HaveBeatenStage(Leave_PreReq_ReqStage))
        {
            outStage = Leave_PreReq_ToStage;
            outDoor = Leave_PreReq_ToDoor;
            return true;
        }

        if (inVictory && StageHasScene(Leave_Victory_ToStage))
        {
            outStage = Leave_Victory_ToStage;
            outDoor = Leave_Victory_ToDoor;
            return true;
        }

        if (StageHasScene(Leave_Default_ToStage))
        {
            outStage = Leave_Default_ToStage;
            outDoor = Leave_Default_ToDoor;
            return true;
        }
        StatCard_Stage hubScene;
        Debug.Log("HUBTEST B: Last Hub? " + (Game_Manager.currentCareer.GetLastHub(out hubScene)
                                             ? hubScene.SceneName + " from stage " + hubScene.name
                                             : "NO HUB"));
        Debug.Log("HUBTEST B2: Stored Hub: [" + Game_Manager.currentCareer.StoredHub + "]");

        if (Game_Manager.currentCareer.GetLastHub(out hubScene))
        {
            outStage = hubScene;
            outDoor = null;
            return true;
        }

        Debug.Log("HUBTEST C: STAGE GET FAIL");
        outStage = null;
        outDoor = null;
        return false;
    }

    private static bool StageHasScene(StatCard_Stage_Custom inStage)
    {
        return inStage && inStage.SceneName != "";
    }

    public override bool AutoSaveAsOverworldHubScene()
    {
        return AmHub;
    }
}
#endregion
#region Custom Campaign Group
[System.Serializable]
public class StatCard_CustomCampaign : StatCard_Base
{
    public StatCard_Stage_Custom StartStage;
    public GameDifficulty ColdOpenDifficulty = GameDifficulty.Normal;
    public string ColdOpenScene;

    public Sprite Icon;

    public string[] LoadScreenTips;
    public List<StatCard_Stage_Custom> Hubs;
}
#endregion
#region Campaign Mission
[System.Serializable]
public class StatCard_Stage_Story : StatCard_Stage_CAMPAIGN
{
    [Header("  (On fail/leave) If You've NEVER beaten this stage...")]
    [Space(10)]
    public string NeverWonScene;
    public string NeverWonScene_Entry;

    [Header("  (On Victory) If ForbidWorldChange is NOT true...")]
    public string ForbidWorldChange;
    public string ForbidScene;
    public string ForbidScene_Entry;

    [Header("  (On Victory) If you've beaten PreReqStage...")]
    public StatCard_Stage_Story PreReqStage;
    public string PreReqScene;
    public string PreReqScene_Entry;

    [Header("  (On Victory)...")]
    public string VictoryScene;
    public string VictoryScene_Entry;

    [Header("  (Default)...")]
    public string EndStageScene;
    public string EndStageScene_Entry;

    public override GameModes ReturnGameMode()
    {
        return GameModes.Story;
    }

    public override void ApplyTransitionScene(bool inVictory)
    {
        if (!inVictory && NeverWonScene != "" && !Game_Manager.currentCareer.HaveBeatenStage(this) &&
            Career_Data.SetStartScene(NeverWonScene, NeverWonScene_Entry))
        {
            return;
        }
        else if (inVictory && ForbidScene != "" && !Career_Data.CheckWorldChangeRecord(ForbidWorldChange) &&
                 Career_Data.SetStartScene(ForbidScene, ForbidScene_Entry))
        {
            return;
        }
        else if (inVictory && PreReqScene != "" && PreReqStage && Game_Manager.currentCareer.HaveBeatenStage(PreReqStage) &&
                 Career_Data.SetStartScene(PreReqScene, PreReqScene_Entry))
        {
            return;
        }
        else if (inVictory && VictoryScene != "" && Career_Data.SetStartScene(VictoryScene, VictoryScene_Entry))
        {
            return;
        }
        else if (EndStageScene != "")
        {
            Career_Data.SetStartScene(EndStageScene, EndStageScene_Entry);
            return;
        }
    }
}
#endregion
