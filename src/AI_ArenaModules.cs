/*
 * Steers an NPC companion on two alternating pulses: the slow pulse gives it a live enemy that
 * claims the player squad leader as its kill target, and the opposite pulse teleports the idle,
 * non-pathfinding NPC near its target, or the leader, when out of reach.
 */
using UnityEngine;

public class AI_ArenaModules {

    public static void M_Arena_ImaginaryFriend(Controller_NPC C)
    {
        if (C.IsPulseTimeSlow())
        {
            Target_Object P = Squad_Main.playerSquad.squadLeader.ReturnMyCombatant();
            if (!P)
            {
                return;
            }

            // Retarget when the current target is missing, dead, not targeting the leader, or has
            // negative priority.
            if (!C.myKillTarget || C.myKillTarget.AmDead() || (C.myKillTarget.myController.myKillTarget != (Target_Object)P) || (C.myKillTarget.myController.myPriority < 0))
            {
                // Every live claimant is set in turn, so the last live one listed stays as the
                // kill target.
                for (int R = 0; R < P.myTargetClaimer.myClaimants.Count; R++)
                {
                    if (P.myTargetClaimer.myClaimants[R].myOwner && !P.myTargetClaimer.myClaimants[R].myOwner.AmDead())
                    {
                        AI_Manager.SetKillTarget(C, P.myTargetClaimer.myClaimants[R].myOwner);
                    }
                }
            }

        }
        else if (C.IsPulseTimeOpposite())
        {
            if ((C.myOwner.myState != StateList.Base) || (C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None))
            {
                return;
            }

            Target_Object P = C.myKillTarget ? C.myKillTarget : Squad_Main.playerSquad.squadLeader.ReturnMyCombatant();
            if (!P)
            {
                return;
            }

            // The reach is 3 for the player, 1 for melee, else weapon 0's range; a range of 10
            // skips teleporting within 20 when the target is seen or node-connected.
            float R = P.amPlayer ? 3f : (!C.myOwner.AmRanged ? 1f : C.myCombatant.ReturnUsedWeapon(0).Range);
            if (PriteVan.CheckInRange(C.myOwner, P, R * 2f) && (C.engageSeenTarget || (C.myOwner.myClosestNode && C.myOwner.myClosestNode.ConnectedToNode(P.myClosestNode))))
            {
                return;
            }

            // A non-player target gets a spawn point centred 3 units ahead of it.
            Vector3 S = Spawn_Manager.ReturnSpawnLocation(P.myTransform.position + (P.amPlayer ? Vector3.zero : P.myTransform.forward * 3f), R, 30, 0f);

            C.myCombatant.TeleportPoof();
            C.myCombatant.TeleportTo(S, P.Position - S, P.myRoom);
            C.myCombatant.TeleportPoof();

            C.myCombatant.ForceOrQueueSprint(false);
            C.myCombatant.myAnimator.SetFacingGoal(C.myCombatant.myTransform.forward);

            if (!P.amPlayer)
            {
                Combat_Manager.EngageAttack(C.myCombatant, 0, false);
            }
        }
    }

}
