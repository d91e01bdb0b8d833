/*
 * While a combatant is ragdolled, keeps its rigidbody pinned to the hips bone on each physics
 * step. Add attaches the component and calls SetTangible(false, false). End, reached through
 * Remove or once amRagdoll turns false, calls SetTangible(true, true) and destroys the component.
 */
using UnityEngine;

public class RagdollCapsuleFollower : Mobile_Object
{
    #region INSTANCE

    Combatant_Base myChar;
    Transform stickToObject;

    #endregion

    #region STATIC

    public static void Add(Combatant_Base inChar)
    {
        RagdollCapsuleFollower follow = inChar.gameObject.AddComponent<RagdollCapsuleFollower>();
        follow.myChar = inChar;
        follow.stickToObject = inChar.myAnimator_Character.myHips.transform;
        inChar.SetTangible(false, false);
        follow.myRigidbody = inChar.myRigidbody;
    }
    public static void Remove(Combatant_Base inChar)
    {
        RagdollCapsuleFollower follow = inChar.gameObject.GetComponent<RagdollCapsuleFollower>();
        if (follow) { follow.End(); }
    }

    #endregion

    private void FixedUpdate()
    {
        // If the rigidbody or hips are gone, the component destroys itself without restoring
        // tangibility.
        if (!myRigidbody || !stickToObject) { Destroy(this); return; }
        if (!myRigidbody.isKinematic) { myRigidbody.MovePosition(stickToObject.position); myRigidbody.velocity = Vector3.zero; }
        if (!myChar.amRagdoll) { End(); }
    }
    public void End()
    {
        if (myChar) { myChar.SetTangible(true, true); }
        Destroy(this);
    }
}
