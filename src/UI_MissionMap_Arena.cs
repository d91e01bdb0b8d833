/*
 * Picking a stage opens its stage menu and hides the map.
 */
using UnityEngine;

public class UI_MissionMap_Arena : UI_MissionMap
{
    public override void PickStage(StatCard_Stage inStage)
    {
        UI_StageMenu.CreateStageMenu(inStage);
        transform.parent.gameObject.SetActive(false);
    }
}
