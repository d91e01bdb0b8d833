/*
 * Each LateUpdate either points the object's forward along worldDirection or turns it to look back
 * along the main camera's view. Start picks which one once and stores it in MyUpdate.
 */
using UnityEngine;

public class Effect_AlwaysFaceDirection : MonoBehaviour
{
    public Vector3 worldDirection = Vector3.up;

    [Tooltip("Camera Relative ignores World Direction")]
    public bool relativeToCamera;

    public bool maintainUp_CamOnly;
    private Transform myTransform;
    private Transform myUpTransform;



    delegate void UpdateMeth();
    UpdateMeth MyUpdate;

    private Vector3 thisUp;

    void Start()
    {
        myTransform = transform;
        MyUpdate = relativeToCamera ? new UpdateMeth(Update_Cam) : new UpdateMeth(Update_Basic);
        // Setting maintainUp_CamOnly keeps the object's own up; otherwise the camera's up is used.
        myUpTransform = maintainUp_CamOnly ? myTransform : Cam_Main.gameCam.myTransform;
    }

    void LateUpdate()
    {
        MyUpdate();
    }

    void Update_Basic()
    {
        myTransform.forward = worldDirection;
    }

    void Update_Cam()
    {
        thisUp = myUpTransform.up;
        myTransform.rotation = Quaternion.LookRotation(-Cam_Main.gameCam.myTransform.forward, thisUp);
    }
}
