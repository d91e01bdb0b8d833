/*
 * Starts slow motion through Game_Manager.SlowMo once when the object appears in the camera's
 * current room or in no room, and then disables itself.
 */
using UnityEngine;

public class Effect_SlowMo : MonoBehaviour 
{
    public float TimeScaleChange=0.25f;
    public float TimeCatchup = 0.05f;
    void Start()
    {
        Room_Main myRoom = GetComponentInParent<Room_Main>();
        if (!myRoom || myRoom==Cam_Main.currentRoom)
            Game_Manager.SlowMo(TimeScaleChange, TimeCatchup);
        enabled = false;
    }
}
