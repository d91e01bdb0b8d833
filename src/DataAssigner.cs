/*
 * Base class for scene spawners, holding the faction, patrol, alert and chatter settings plus the
 * spawn flags that subclasses read. Subclasses override StartMe and SpawnCharacter; by default
 * spawning is allowed in the camera's current room or with ForceSpawnOutsideFocusRoom, while
 * enabled. EndCreation closes a spawner and records haveSpawned for HaveSpawnedDude.
 */
using UnityEngine;

public class DataAssigner : Static_Object
{
    [Space(10)]
    [Header("     SPAWN ACTIONS")]
    public Factions myFaction = Factions.Any;
    public PatrolParameters myPatrolParameters = new PatrolParameters();
    public AI_Wakeup.AlertStatus alertStatus;
    public SpawnChatter_Action.SpawnChatter spawnChatter;

    [Space(10)]
    [Header("   \tBOOLEANS")]
    [Tooltip("Only count down to spawn when this is true. Can be enabled by Event System.")]
    public bool SpawnEnabled = true;
    [Tooltip("For special NPCs like the Pilot, QM, and so on. These guys will spawn right when the scene loads, rather than when their room becomes the camera focus.")]
    public bool ForceSpawnOutsideFocusRoom;

    protected bool haveSpawned;

    protected virtual bool CanSpawnOnSceneStart()
    {
        return (( Cam_Main.gameCam && myRoom == Cam_Main.currentRoom)
                || ForceSpawnOutsideFocusRoom )
            && enabled;
    }
    public virtual void StartMe(string inDebug)
    {
    }
    public virtual void SpawnCharacter(string inDebug)
    {
    }
    [ContextMenu("Force Spawn")]
    private void ForceSpawn()
    {
    }
    /// <summary>
    /// Deactivating and hiding the object stops its Start and Update from running again, so a
    /// spawner spawns once.
    /// </summary>
    protected virtual void EndCreation()
    {
        enabled = false;
        gameObject.SetActive(false);
        gameObject.hideFlags = HideFlags.HideInHierarchy;
        haveSpawned = true;
    }
    public bool HaveSpawnedDude()
    {
        return haveSpawned;
    }
    public virtual void SpawnerDeactivate()
    {
        Destroy(gameObject);
    }
}
