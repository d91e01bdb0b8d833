/*
 * Shows a pausing stage map picked by type. CreateMissionMap loads a camera prefab named after the
 * MapTypes value and finds this component under it, and Init records it as the single static
 * current map and pauses the game. Cancel or CloseMissionMap destroys the parent prefab and
 * unpauses, and ReOpenMe reactivates a hidden parent.
 */
using UnityEngine;

public class UI_MissionMap : MonoBehaviour
{
    public enum MapTypes
    {
        Arena_Pilot, Arena_Bus, Story
    }

    static UI_MissionMap currentMissionMap;

    public static void CreateMissionMap(MapTypes inPhase)
    {
        UI_MissionMap NewBoy = (Instantiate(Resources.Load("Cameras/Camera_Map_" + inPhase.ToString())) as GameObject).GetComponentInChildren<UI_MissionMap>();

        NewBoy.Init();
    }

    protected void Init()
    {
        currentMissionMap = this;

        Game_Manager.PauseGame(this);
    }

    /// <summary>
    /// The base does nothing; subclasses decide what picking a stage does.
    /// </summary>
    public virtual void PickStage(StatCard_Stage inStage)
    {

    }

    void Update()
    {
        if (UI_Keystrokes.ReserveButton_MenuCancel())
        {
            CloseMe();
        }
    }

    public static void CloseMissionMap()
    {
        if (!currentMissionMap) return;

        currentMissionMap.CloseMe();
    }

    public void CloseMe()
    {
        // Disabling stops Update from handling cancel again while the deferred Destroy is pending.
        enabled = false;
        Game_Manager.UnpauseGame(this);

        Destroy(transform.parent.gameObject);
        currentMissionMap = null;
    }

    public static void ReOpenMe()
    {
        if (!currentMissionMap) return;

        currentMissionMap.transform.parent.gameObject.SetActive(true);
    }
}
