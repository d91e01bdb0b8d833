/*
 * Trigger zone that clears footprints from objects tagged "Character" when they enter, when they
 * exit and, throttled, while they stay. When CleanAllBloodTextures is set, it also calls
 * Wounds_System.FadeBlood with 0.1.
 */
using UnityEngine;

public class Liquid_Pool_FootCleaner : MonoBehaviour
{
    float frame_LastClean;
    public bool CleanAllBloodTextures;
    /// <summary>
    /// The stay cleaning skips while PriteVan.ScaledTimerFrameNotReached(frame_LastClean) holds,
    /// unless the scaled time equals frame_LastClean exactly. So every character touching the zone
    /// in the frame that passes the check is cleaned, and one timestamp throttles all of them
    /// together.
    /// </summary>
    private void OnTriggerStay(Collider collider) { if (!enabled) { return; } if (collider.tag != "Character") { return; } if (Game_Manager.timeInSceneScaled != frame_LastClean && PriteVan.ScaledTimerFrameNotReached(frame_LastClean)) { return; } frame_LastClean = Game_Manager.timeInSceneScaled; CleanDude(collider.GetComponent<Target_Object>()); }
    private void OnTriggerEnter(Collider collider)
    {
        if (!enabled) { return; }
        if (collider.tag != "Character") { return; }
        CleanDude(collider.GetComponent<Target_Object>());
    }
    private void OnTriggerExit(Collider collider)
    {
        if (!enabled) { return; }
        if (collider.tag != "Character") { return; }
        CleanDude(collider.GetComponent<Target_Object>());
    }
    void CleanDude(Target_Object inDude)
    {
        // Tagged colliders without a Target_Object are ignored.
        if(!inDude) { return; }
        inDude.ClearFootprints();
        if (CleanAllBloodTextures) { Wounds_System.FadeBlood(inDude, 0.1f); }
    }
}
