using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a boss like any character, then hands its patterns to the boss controller.
/// </summary>
public class Boss_DataAssigner : Char_DataAssigner
{
    [Space(10)]
    [Header("     BOSS")]
    public List<BossPatternData> AllPatterns = new List<BossPatternData>();
    [TextArea(1, 3)] public string BossDefeatSpeech = "";
    public bool StaggerDeath;

    protected override void EndCreation()
    {
        if (myCreatedChar && myCreatedChar.myController != null && myCreatedChar.myController.myType_Boss != null)
            myCreatedChar.myController.myType_Boss.LinkPatterns(AllPatterns);
        base.EndCreation();
    }
}
