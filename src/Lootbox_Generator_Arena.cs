/*
 * Drops lootboxes while arena waves are active. The first drop waits FramesBeforeStart, and later
 * drops come FramesBetweenSpawn apart. No drop happens while the room holds MaxItemsOnBoard or
 * more weapons.
 */
using UnityEngine;

public class Lootbox_Generator_Arena : Lootbox_Generator
{
    [Header( "    ARENA   " )]
    [Space( 20 )]
    public int FramesBeforeStart = 3000;

    public int FramesBetweenSpawn = 1800;

    public int MaxItemsOnBoard = 5;

    void Update()
    {
        if ( !Arena_Manager.WavesActive() )
        {
            // Resetting to -1 re-arms the start delay for the next time waves begin.
            frame_LastDrop = -1;
            return;
        }
        else if ( frame_LastDrop == -1f )
        {
            // Backdated so that frame_LastDrop plus FramesBetweenSpawn equals now plus
            // FramesBeforeStart. Example: now 100 gives 1300, and 1300 + 1800 = 3100.
            frame_LastDrop = Game_Manager.timeInSceneScaled + FramesBeforeStart - FramesBetweenSpawn;
        }

        if ( PriteVan.ScaledTimerFrameNotReached( frame_LastDrop, FramesBetweenSpawn ) )
        {

            return;
        }
        else if ( myRoom.listWeapons.Count >= MaxItemsOnBoard )
        {
            return;
        }
        // Update stops while the base disables the component during a run, so runs do not overlap.
        SpawnBoxes();
    }
}
