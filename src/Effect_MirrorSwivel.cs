/*
 * While the camera is in this room, turns this object each frame to face the camera's view
 * reflected off SurfaceObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Effect_MirrorSwivel : MonoBehaviour
{
    public Transform SurfaceObject;
    public Deet_Computer Mirror;

    [Range(0f, 1f)]
    private Room_Main myRoom;

    void Start()
    {
        myRoom = GetComponentInParent<Room_Main>();
    }
    
	void Update ()
    {
        #region Check Render
        if (myRoom != Cam_Main.currentRoom)
        {
            return;
        }
        #endregion

        // The camera-to-surface direction, mirrored about the surface's forward normal, gives the
        // bounce direction this object looks along.
        transform.rotation = Quaternion.LookRotation(Vector3.Reflect(SurfaceObject.position - Cam_Main.gameCam.myTransform.position, SurfaceObject.forward), Vector3.up);
	}
}
