/*
 * Keeps stage progress as two static snapshots: a working copy that play updates and a saved copy
 * restored on retry. Because CheckpointData is a struct, each assignment copies its values, so
 * changes to the current copy leave the saved one untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint_Start : Static_Object
{
    [System.Serializable]
    public struct CheckpointData
    {
        public int BattleRoomsComplete;
        public bool StageComplete;
        public string restartScene;
        public string RestartCheckpoint;
        public int totalKills;
    }

    public static CheckpointData stageProgress_Current;
    public static CheckpointData stageProgress_Saved;

    public List<Room_Main> NoBacktrackRooms = new List<Room_Main>();

    public Entrance_Base restartEntrance;

    /// <summary>
    /// Both snapshots start over, so totalKills begins at zero.
    /// </summary>
    public static void StartNewStageProgress() {
        stageProgress_Saved = new CheckpointData() { StageComplete = false, totalKills = 0 };
        stageProgress_Current = stageProgress_Saved;
        Debug.Log("xxx    <color=#FFDD99>STARTING </color> <color=grey>NEW STAGE PROGRESS: </color>" + stageProgress_Current.totalKills);
    }
    /// <summary>
    /// Discards anything gained since the last save.
    /// </summary>
    public static void LoadStageProgressFromPrev() {
        stageProgress_Current = stageProgress_Saved;
        Debug.Log("xxx    <color=#FFDD99>PROGRESS</color> <color=grey>RESET: </color>" + stageProgress_Current.totalKills);
    }

    /// <summary>
    /// This overload blanks RestartCheckpoint; the other records the active scene and the
    /// checkpoint's serial number.
    /// </summary>
    public static void SaveStageProgress(string inScene) {

        stageProgress_Current.restartScene = inScene;
        stageProgress_Current.RestartCheckpoint = "";
        stageProgress_Saved = stageProgress_Current;
        Debug.Log("xxx    <color=#FFDD99>PROGRESS</color> <color=grey>SAVED: </color>" + stageProgress_Current.totalKills);
    }
    public static void SaveStageProgress(Checkpoint_Start inCheckpoint) {

        stageProgress_Current.restartScene = Game_Manager.GameTransitions.NameOrPathOfCurrentScene();
        stageProgress_Current.RestartCheckpoint = inCheckpoint.ReturnSerialNumber();
        stageProgress_Saved = stageProgress_Current;
        Debug.Log("xxx    <color=#FFDD99>PROGRESS</color> <color=grey>SAVED: </color>" + stageProgress_Current.totalKills);

    }

}
