using UnityEngine;

public class Hazard_WaterZone : Hazard_Water
{
    public Zone_Dead LinkedDeadZone;

    // create
    private void Start()
    {
        // set defaults
        Init_StaticObject();

        if (LinkedDeadZone != null)
        {
            // The as-cast gives null when CreatedObject is not an Event_Area_DeadDrop.
            LinkedDeadDrop = LinkedDeadZone.CreatedObject as Event_Area_DeadDrop;
        }

        // make sure hazard is attached to the world
        gameObject.layer = LayerMask.NameToLayer("TerrainObstacle");
    }
}
