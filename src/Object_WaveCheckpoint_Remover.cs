using UnityEngine;
public class Object_WaveCheckpoint_Remover : Object_Remover {
    private bool alreadyFired;
    [Space(10f)]
    public bool RemoveIfTrue;
    [Range(-1f, 100f)] public int Imprint_Min = -1;
    [Range(-1f, 100f)] public int Imprint_Max = -1;
    [Range(-1f, 10f)] public int Checkpoint_Min = -1;
    [Range(-1f, 10f)] public int Checkpoint_Max = -1;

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
    /// Decides once, from the career's imprints and the current stage's saved wave checkpoint. With no career or
    /// stage it waits, so Start can retry. Limits below 0 are ignored. The object goes when both are within their
    /// limits and RemoveIfTrue is set, or when either is outside them and it is not.
    /// </summary>
    public bool ReturnDestroy () {
        if(alreadyFired) return false;
        if(Game_Manager.currentCareer == null || Stage_Manager.currentStage == null) return false;
        alreadyFired = true;
        int imprints = Career_Data.ReturnImprints();
        int checkpoint = Game_Manager.currentCareer.ReturnStageDataByCard(Stage_Manager.currentStage).checkpoint_Current;
        bool within = (Imprint_Min < 0 || imprints >= Imprint_Min) && (Imprint_Max < 0 || imprints <= Imprint_Max)
            && (Checkpoint_Min < 0 || checkpoint >= Checkpoint_Min) && (Checkpoint_Max < 0 || checkpoint <= Checkpoint_Max);
        return within == RemoveIfTrue;
    }
}
