using UnityEngine;
public class Object_WaveCheckpoint_Remover : Object_Remover {
    private bool alreadyFired;
    public int MinCheckpoint = -1;
    public int MaxCheckpoint = -1;

    private void Awake () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }
    private void Start () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }

    /// <summary>
    /// Decides once, from the current stage's saved wave checkpoint. With no career or stage it
    /// waits, so Start can retry. Limits below 0 are ignored.
    /// </summary>
    public bool ReturnDestroy () {
        if(alreadyFired) return false;
        if(Game_Manager.currentCareer == null || Stage_Manager.currentStage == null) return false;
        alreadyFired = true;
        int Current = Game_Manager.currentCareer.ReturnStageDataByCard(Stage_Manager.currentStage).checkpoint_Current;
        if(MinCheckpoint >= 0 && Current < MinCheckpoint) return true;
        if(MaxCheckpoint >= 0 && Current > MaxCheckpoint) return true;
        return false;
    }
}
