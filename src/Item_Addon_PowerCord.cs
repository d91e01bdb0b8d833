/*
 * Drives an item that trails a rope back to a base. The cord can be plugged into an outlet, is
 * pulled out when picked up, and flies back to its return point when left lying away from it.
 * BaseUpdate tightens the rope while the cord is plugged or returning and loosens it otherwise,
 * then starts or ends the return flight.
 */
using UnityEngine;

public class Item_Addon_PowerCord : Item_Addon
{
    public Transform RopePoint;
    public Material RopeMaterial;

    private Transform myTransform;
    public bool amReturning;

    private Transform RopeBase;
    private Transform ReturnTo;
    private Item_Effect_Rope myRope;
    private bool amPlugged;
    private Interactive_PowerOutlet myOutlet;

    protected override void Init()
    {
        base.Init();
        myTransform = transform;
        // AttachRope receives RopeBase's value at this moment, so AttachToBase has to run before
        // Init for the rope to use that base. If no rope comes back, the component turns itself
        // off.
        myRope = Item_Effect_Rope.AttachRope(myTransform, RopePoint, RopeBase, 0.3f, RopeMaterial);
        if(!myRope)
            enabled = false;
    }
    public void AttachToBase(Transform t, Transform returnto)
    {
        RopeBase = t;
        ReturnTo = returnto;
    }
    public void PlugMe(Interactive_PowerOutlet inOutlet)
    {
        amPlugged = true;
        myOutlet = inOutlet;
        // Embedding the cord into the outlet and blocking pickup keep the plug in place until
        // Unplug runs.
        myItem.ApplyEmbed(myOutlet.transform);
        myItem.MakeUnpickupable();
    }

    public override void ItemNowHeld()
    {
        base.ItemNowHeld();
        // Picking the cord up pulls it out of the outlet without dropping it.
        Unplug(false);
    }

    public void Unplug(bool dropToFloor)
    {
        if(dropToFloor)
        {
            myItem.EnableCollision(true);
            myItem.ItemDrop();
        }
        amPlugged = false;
        if(myOutlet)
        {
            // The outlet is told once and the reference is cleared, so a second Unplug call skips
            // it.
            myOutlet.DisconnectPlug(this);
            myOutlet = null;
        }
            
    }

    protected override void BaseUpdate()
    {
        base.BaseUpdate();

        if(amReturning || amPlugged)
        {
            myRope.TightenRope(0.3f * Game_Manager.timeScaled);
        }else{myRope.LoosenRope(0.1f * Game_Manager.timeScaled, 4.3f);}

        // A return starts only for an unheld, unplugged cord that has bounced, is falling faster
        // than 20 units per second, or is unreachable or at rest, and that is also outside the
        // 4-unit check around ReturnTo.
        if( !amReturning &&
            !amPlugged &&
            (!myItem.myOwner && !myItem.myReturnThrown) &&
            (   myItem.bouncedSinceThrown ||
                myItem.myRigidbody.velocity.y < -20 ||
                myItem.amUnreachable ||
                myItem.amResting) &&
            !PriteVan.CheckInRange(myTransform.position, ReturnTo.position, 4)
            )
        {
            amReturning = true;
            myItem.myRigidbody.isKinematic = false;
            myItem.myRoom.GiveToRoom(myItem);
            myItem.EnableCollision(true, true);
            myItem.myRigidbody.useGravity = false;
        }
        if(amReturning && (
            amPlugged ||
            myItem.myOwner ||
            myItem.myReturnThrown ||
            PriteVan.CheckInRange(myTransform.position, ReturnTo.position, 4)
            ))
        {
            amReturning = false;
            if( !amPlugged &&
                !myItem.myOwner)
                myItem.ItemDrop();
        }
        else if(amReturning)
        {
            // Gravity is off while returning, so this pull alone steers the cord. Each update adds
            // 0.04 of the offset to its velocity, so a cord 10 units away gains 0.4.
            myItem.myRigidbody.velocity += (ReturnTo.position - myTransform.position) * 0.04f;
        }
    }
}
