/*
 * An area hazard that, on its first trigger, frees its rigidbody and launches toward the trigger
 * point. Each frame it then accelerates along that direction until its speed reaches ThrowForce.
 * The component stays disabled until thrown, so Update does nothing before then.
 */
using UnityEngine;

public class Hazard_FlingObject : Hazard_Area
{
    public bool OnThrow_ParentToRoom = true;
    public bool OnThrow_Gravity = false;
    public float ThrowForce = 20;
    public float StartSpeed = 1;

    Vector3 throwDir;

    protected override void Init()
    {
        base.Init();
        enabled = false;
    }

    protected override void HazardActivate(Vector3 jumpToPoint)
    {
        // haveBeenTriggered makes the fling happen only once.
        if (haveBeenTriggered)
            return;
        haveBeenTriggered = true;

        FlingMe(jumpToPoint);
    }

    public void FlingMe(Vector3 throwAt)
    {
        enabled = true;

        if (OnThrow_ParentToRoom)
            myTransform.SetParent(myRoom.allDebris);

        myRigidbody.isKinematic = false;
        myRigidbody.constraints = RigidbodyConstraints.None;
        if (OnThrow_Gravity)
            myRigidbody.useGravity = true;
        myCollider.enabled = true;

        throwDir = (throwAt - myTransform.position).normalized * StartSpeed;
        myRigidbody.velocity = throwDir;

        Combat_Manager.DangerAttackFlash(this);
        Audio_Manager.PlaySound(OnSound, Position);
    }

    protected void Update()
    {
        // Compares squared speeds. Each scaled frame adds the StartSpeed-length direction; for
        // example, StartSpeed 1 adds about one unit per frame until the speed reaches 20.
        if (myRigidbody.velocity.sqrMagnitude < ThrowForce * ThrowForce)
            myRigidbody.velocity += throwDir * Game_Manager.timeScaled;
    }
}
