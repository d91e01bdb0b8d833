/*
 * Feeds the Animator from rigidbody motion: UpdateAnimation eases horizontal speed and a wrapping
 * move angle toward the current velocity at time-scaled rates, and writes them once the Animator
 * is initialized. Facing and head/chest aim speed ask myAuto first and fall back to the base
 * behaviour.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimController_Automaton : AnimController_Base
{

    public override void UpdateAutoFacing()
    {
        if (myAuto.Animator_DecideAutoFacing() == false) { base.UpdateAutoFacing(); }
    }

    public override Transform ReturnTopPoint()
    {
        return myOwner.ReturnAimPoint_Head();
    }

    public override void UpdateAnimation(float inTimeScaletoUse)
    {
        flatPlaneVelocity = myOwner.myRigidbody.velocity;
        flatPlaneVelocity.y = 0;
        moveSpeed = Mathf.MoveTowards(moveSpeed, flatPlaneVelocity.magnitude, 0.99f * inTimeScaletoUse);

        float tempMoveAngle = moveAngle;
        moveAngle = ReturnMoveAngle(flatPlaneVelocity);

        // Angles wrap with period 1: going from 0.95 to 0.05, the old value becomes -0.05 and
        // eases up, rather than sweeping back across the range.
        if (tempMoveAngle - moveAngle > 0.8f) { tempMoveAngle--; }
        else if (tempMoveAngle - moveAngle < -0.8f) { tempMoveAngle++; }
        moveAngle = Mathf.MoveTowards(tempMoveAngle, moveAngle, 0.4f * inTimeScaletoUse);

        if (myAnim.isInitialized)
        {
            myAnim.SetFloat("moveSpeed", moveSpeed);
            myAnim.SetFloat("moveAngle", moveAngle);
        }
    }

    public override void SetFacingSpeed(float inSpeed)
    {
        base.SetFacingSpeed(inSpeed);
        myFacingSpeed *= myAuto.TurnFacingMod;
    }

    public override void UpdateHeadChestAimSpeed()
    {
        if (myAuto.OverrideHeadChestSpeed() == false) { base.UpdateHeadChestAimSpeed(); }
    }
}
