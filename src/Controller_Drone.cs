/*
 * Runs per-tick drone AI, only while the drone is in the base state. With a kill target, the drone
 * faces it and then either fires its first gun or tries melee once the no-melee time has passed.
 * On double pulses it toggles firing, refreshes sight, picks the closest foe if it has no target,
 * and paths to a standoff point near the target.
 */
using UnityEngine;

public class Controller_Drone : Controller_Automaton
{
    private bool amFiring;

    public float frame_NoMeleeUntil;

    public override void RunController()
    {
        base.RunController();

        if(CheckCancelRunControls()) return;

        if(myAutomaton.myState != StateList.Base) return;

        if(myKillTarget)
        {
            myAutomaton.myAnimator.SetFacingSpeed(0.1f);
            myAutomaton.myAnimator.SetFaceTarget();

            if(myAutomaton.type_Drone.hasGun)
            {
                // amFiring flips on each double pulse, so the drone alternates between firing and
                // idle periods.
                if(amFiring && engageSeenTarget && myOwner.myState == StateList.Base && myAutomaton.Weapons_Gun[0].myCooldown == 0)
                {
                    // A positive dot product means the target lies in front of the gun.
                    if(Vector3.Dot(myAutomaton.Weapons_Gun[0].myTransform.forward, myKillTarget.ReturnAimPoint_Default().position - myAutomaton.Weapons_Gun[0].myTransform.position) > 0)
                    {
                        myAutomaton.FireRound();
                    }
                }
            }
            else
            {
                if(PriteVan.ScaledTimerFrameReached(frame_NoMeleeUntil))
                {
                    FindTargetAndEngageMelee(true);
                }
            }
        }

        if(IsPulseTimeDouble())
        {
            amFiring = !amFiring;

            SetCanSeeTarget();

            if(!myKillTarget)
            {
                AI_Manager.SetKillTarget(this, Combat_Manager.ReturnClosestTarget(myOwner, myOwner.myTransform.position, Combat_Manager.TargetType.Foe, null));
            }

            if(myKillTarget)
            {
                float dist = myAutomaton.type_Drone.hasGun ? 5f : 2;

                if(IsPulseTimeSlow() || (myOwner.myWaypoints.Count == 0 && !PriteVan.CheckInBox(myOwner, myKillTarget, dist - 1)))
                {
                    // The goal lies dist from the target on the line back toward the drone, 5
                    // units for armed drones and 2 otherwise.
                    Pathfind_Main.CheckForSimplePath(myOwner, myOwner.Position, myKillTarget.Position + (myOwner.Position - myKillTarget.Position).normalized * dist);
                }
            }
        }
    }

    public override void EngageMeleeAnim()
    {
        myOwner.myAnimator.SetLayerAnimationFade("Melee", (int)AnimLayers.BaseLayer, 0.1f);
    }
}
