/*
 * Serializable quest record. Fixed locations and objectives are stored as parallel lists that
 * share one index: scene and number for both, plus a completion flag for objectives.
 * Non-serialized scene-object reference lists are kept at the same length. The constructor
 * registers the quest with Career_Data. RunLoadAction, run after loading, pads the reference lists
 * and invokes the load delegate, which receives the quest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuestData
{
    public enum QuestIDs
    {
        S3LF_Eater, TheClown = 50
    }
    [Serializable]
    public delegate void LoadAction(QuestData inData);


    /// <summary>
    /// Not saved, so after loading it can be null or shorter than FixedLocation_Scene.
    /// RunLoadAction rebuilds it with null entries.
    /// </summary>
    [NonSerialized] public List<GameObject> FixedLocation_SceneRef = new List<GameObject>();
    public List<string> FixedLocation_Scene = new List<string>();
    public List<int> FixedLocation_Number = new List<int>();

    [NonSerialized] public List<GameObject> QuestObj_SceneRef = new List<GameObject>();

    public List<string> QuestObj_Scene = new List<string>();
    public List<int> QuestObj_Number = new List<int>();
    public List<bool> QuestObj_Complete = new List<bool>();
    public QuestIDs myQuestID;
    public int myProgress;
    LoadAction myLoadAction;

    public QuestData(QuestIDs inQuest, LoadAction inLoadAction, Career_Data inCareer, bool wipePrevQuestStatus)
    {
        myQuestID = inQuest;
        myLoadAction = inLoadAction;
        // A null career skips registration.
        inCareer?.StartQuest(this, wipePrevQuestStatus);

    }
    public void RunLoadAction()
    {
        if (FixedLocation_SceneRef == null) { FixedLocation_SceneRef = new List<GameObject>(); }
        // Pads with nulls so every index valid for FixedLocation_Scene is also valid here.
        while(FixedLocation_SceneRef.Count < FixedLocation_Scene.Count) { FixedLocation_SceneRef.Add(null); }

        if (QuestObj_SceneRef == null) { QuestObj_SceneRef = new List<GameObject>(); }
        while (QuestObj_SceneRef.Count < QuestObj_Scene.Count) { QuestObj_SceneRef.Add(null); }
        Debug.Log("[" + myQuestID + "]" + "  Quest Progress: " + myProgress + " // " + FixedLocation_Scene.Count + " // " + FixedLocation_Number.Count + " // " + FixedLocation_SceneRef.Count + (FixedLocation_Scene.Count>0?(" ||| " + FixedLocation_Scene[0]):""));
        // A quest built without a load action just logs.
        myLoadAction?.Invoke(this);
    }

    public void SetProgress(int inProgress) { myProgress = inProgress; }

    public enum SaveConditions { Never, Always, OnlyIfNotComplete }
    public int AddFixed(string inScene, int inNumber)
    {
        Debug.Log(" <color=white>  === <color=#FFAAFF>ADD FIXED #" + FixedLocation_Scene.Count + " [" + inScene + " -> " + inNumber + "]</color> === </color>");
        FixedLocation_Scene.Add(inScene); FixedLocation_Number.Add(inNumber); FixedLocation_SceneRef.Add(null);
        // Returns the new entry's index, so the third AddFixed returns 2.
        return FixedLocation_Scene.Count - 1;
    }
    public void ClearFixedObjects() { FixedLocation_Scene.Clear(); FixedLocation_Number.Clear(); FixedLocation_SceneRef.Clear(); }

    public int AddObjective(string inScene, int inNumber)
    {
        Debug.Log(" <color=white>  === <color=#FFAAFF>ADD QUEST #" + QuestObj_Scene.Count + " [" + inScene + " -> " + inNumber + "]</color> === </color>");
        QuestObj_Scene.Add(inScene); QuestObj_Number.Add(inNumber); QuestObj_Complete.Add(false); QuestObj_SceneRef.Add(null);
        return QuestObj_Scene.Count - 1;
    }
    public void CompleteObjective(int inIndex, SaveConditions inSave)
    {
        // An index outside the objective list throws.
        QuestObj_Complete[inIndex] = true;
        // OnlyIfNotComplete saves only while other objectives remain. Marking 2 of 3 saves, but
        // marking the last one does not.
        if(inSave==SaveConditions.Always || (inSave==SaveConditions.OnlyIfNotComplete && !AmComplete())) { Game_Manager.SaveCareer(); }
    }
    public void ClearQuestObjects() { QuestObj_Scene.Clear(); QuestObj_Number.Clear(); QuestObj_Complete.Clear(); QuestObj_SceneRef.Clear(); }
    public bool AmComplete()
    {
        // A null list counts as complete, and so does an empty one, because the loop finds nothing
        // unfinished.
        if (QuestObj_Complete == null) { return true; }
        for(int i=0;i<QuestObj_Complete.Count;i++) { if (!QuestObj_Complete[i]) { return false; } }
        return true;
    }
    public int ReturnCompletedAmount()
    {
        // Counts true flags, for example 2 for {true,false,true}.
        if (QuestObj_Complete == null) { return 0; }
        int val = 0;
        for (int i = 0; i < QuestObj_Complete.Count; i++) { if (QuestObj_Complete[i]) { val++; } }
        return val;
    }

}
