/*
 * Runs a one-time staged encounter that begins when the player squad enters. On each later update
 * it runs the completion event once, then activates every listed off-limit zone and scroll wall.
 * It then enables the linked spawners one at a time, spaced by timeBetweenSpawns in scaled scene
 * time. Each list is emptied as it is processed, so repeated updates never redo a step. Once the
 * spawners run out, the component disables itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static PriteVan;

public class Event_Area_Spawn : Event_Area
{
    [Header("\tENABLED THESE SPAWNERS")]
    public List<DataAssigner> LinkedSpawners = new List<DataAssigner>();
    public List<Toggleable_ScrollWall> LinkedScrollerWalls = new List<Toggleable_ScrollWall>();
    public List<OffLimitZone> OffLimitZones = new List<OffLimitZone>();

    public float timeBetweenSpawns = 10;
    
    /// <summary>
    /// A negative value means nothing has spawned yet, so the first spawner is enabled at once.
    /// </summary>
    private float myFrame_LastSpawn = -1;

    private bool amActivated = false;
    private bool EventRun = false;

    protected override void InitArea()
    {
        base.InitArea();
    }

    public override bool TriggerEnter(Collider inCollider)
    {
        if (!enabled) { return false; }
        if (!amActivated && CheckCondition_PlayerSquad(inCollider.gameObject))
        {
            amActivated = true;
            SetObjectsEnabledByUseable(false);
            return true;
        }
        return false;
    }

    public override void SetUseable()
    {
        // With no spawners the area stays disabled, and TriggerEnter then rejects every collider.
        enabled = (LinkedSpawners.Count > 0);
    }

    protected override void RunUpdate()
    {
        base.RunUpdate();

        if (!amActivated) { return; }

        if (!EventRun)
        {
            Event_Manager.CheckAndRunEventTicket(CompletionEvent);
            EventRun = true;
        }

        while (OffLimitZones.Count > 0)
        {
            OffLimitZones[0].gameObject.SetActive(true);
            OffLimitZones.RemoveAt(0);
        }

        while (LinkedScrollerWalls.Count > 0)
        {
            if (LinkedScrollerWalls[0]) { LinkedScrollerWalls[0].SetAutomatorState(BoolOps.True); }
            LinkedScrollerWalls.RemoveAt(0);
        }

        // The loop stops at the first spawner whose delay has not passed and leaves it for a later
        // update.
        while (LinkedSpawners.Count > 0)
        {
            if (myFrame_LastSpawn < 0 || PriteVan.ScaledTimerFrameReached(myFrame_LastSpawn, timeBetweenSpawns))
            {
                myFrame_LastSpawn = Game_Manager.timeInSceneScaled;
                if (LinkedSpawners[0]) { LinkedSpawners[0].SpawnEnabled = true; LinkedSpawners[0].gameObject.SetActive(true); }
                LinkedSpawners.RemoveAt(0);
            }
            else { break; }
        }

        // Clearing enabled is what stops re-entry, because TriggerEnter returns false while the
        // component is disabled.
        if (LinkedSpawners.Count == 0) { amActivated = false; enabled = false; }
    }
}
