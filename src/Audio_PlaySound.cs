/*
 * Plays one FMOD event each time the component is enabled, either at this object's position or
 * without position. It stays silent when a parent Room_Main exists and is not the camera's current
 * room.
 */
using UnityEngine;
using FMODUnity;

public class Audio_PlaySound : MonoBehaviour
{
    [EventRef]
    public string PlaySound = "";
    public float Volume = 1;
    public bool PlayFromThisLocation = true;

    Room_Main myRoom;

    void Awake()
    {
        myRoom = this.gameObject.GetComponentInParent<Room_Main>();
    }

    void OnEnable()
    {
        if (myRoom && myRoom != Cam_Main.currentRoom)
            return;

        if (PlayFromThisLocation)
            Audio_Manager.PlaySound(PlaySound, this.transform.position, Volume);
        else
            Audio_Manager.PlaySound(PlaySound, Volume);
    }
}
