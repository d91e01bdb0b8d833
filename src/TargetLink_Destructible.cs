/*
 * Forwards hits and destroy requests to a Destructible_Object, and refuses hits once amCondemned
 * is set.
 */
using UnityEngine;


public class TargetLink_Destructible : TargetLink
{
    public bool amCondemned;
    Destructible_Object myLinkedDestructible;
    public TargetLink_Destructible Init(Destructible_Object inLinkedDestructible)
    {
        myLinkedSource = inLinkedDestructible;
        myLinkedDestructible = inLinkedDestructible;
        Init();

        return this;
    }

    public override bool Contact(HitData inHitData)
    {
        return !amCondemned && myLinkedDestructible.Contact(inHitData);
    }
    public override bool Destroy()
    {
        myLinkedDestructible.DestroyMe();
        return myLinkedDestructible.amDestroyed;
    }
}
