/*
 * Interactive_Target.SetHitLocations adds this to each hit collider; it forwards hits to that
 * target's Contact and refuses destruction.
 */
using UnityEngine;


public class TargetLink_Interactive : TargetLink
{
    Interactive_Target myLinkedTarget;
    public TargetLink Init(Interactive_Target inLinkedTarget)
    {
        myLinkedSource = inLinkedTarget;
        myLinkedTarget = inLinkedTarget;
        Init();

        return this;
    }

    public override bool Contact(HitData inHitData)
    {
        return myLinkedTarget.Contact(inHitData);
    }
    public override bool Destroy()
    {
        return false;
    }
}
