/*
 * Decides when a non-player combatant leaves its unaware state, from sight or sound.
 * CheckWakeup_Sight gathers characters in a sphere ahead of the viewer. It filters them by
 * ReturnWakeupSourceValid and a view cone, then checks line of sight with CheckSeeTarget.
 * CheckWakeup_Sound is driven by WakeupBang. Both go through ApplyWakeup_CheckIfAlly, where
 * SetActualEnemySource swaps an allied source for the enemy that ally tracks. ApplyWakeup then
 * raises the alert level, may play a reaction emote, sets a kill target and queues one-shots.
 * sightCheckList is static and reused by each sight check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_Wakeup
{
    /// <summary>
    /// Comparisons in ApplyWakeup and ReturnWakeupSourceValid rely on the numeric order Unaware
    /// &lt; Hunting &lt; Combat.
    /// </summary>
    public enum AlertStatus
    {
        Unaware,
        Hunting,
        Combat,

        Match = 100,

        // Names the wave, spawn and event cards use for the levels above.
        Asleep = Unaware,
        Calm = Unaware,
        Patrol = Unaware,
        Alert = Hunting,
    }
    
    /// <summary>
    /// Reassigned by each sight check, so it holds only the latest query's results.
    /// </summary>
    static List<Target_Object> sightCheckList;

    public static bool ReturnCanWakeUp(Target_Object inChar, bool overrideCutsceneCheck = false)
    {
        // Requires enemies in the room and, unless overridden, no unskippable cutscene on the
        // combatant.
        return inChar.HaveEnemiesInRoom() && (overrideCutsceneCheck || inChar.myType_Combatant == null || inChar.myType_Combatant.myCutscene == null || !inChar.myType_Combatant.myCutscene.Unskippable);
    }

    public static bool ReturnWakeupSourceValid(Target_Object checkingChar, Target_Object inSource)
    {
        // Unity's implicit bool treats a null or destroyed source as missing. A missing source
        // counts as valid, so wakeups that carry only a location can proceed.
        if (inSource)
        {
            // A present source must differ from the checker and share its room. It must also be
            // either an attackable faction or a same-faction ally that is dead or more alert, and
            // a mindless checker ignores allies. Neither may be locked, and the source must be
            // able to wake enemies.
            if ((checkingChar != inSource && checkingChar.myRoom == inSource.myRoom) &&
                (Combat_Manager.FactionIsAttackable(checkingChar, inSource) ||
                 (inSource.myFaction == checkingChar.myFaction &&
                     (!checkingChar.am_Mindless && (inSource.AmDead() || inSource.myController.myAlertStatus > checkingChar.myController.myAlertStatus)))) &&
                 !checkingChar.myController.AmLocked() &&
                 !inSource.myController.AmLocked() &&
                 inSource.CanWakeupEnemies())
            {
                return true;
            }
            
            return false;
        }

        return true;
    }
    
    public static bool ReturnInCombatAlertState(Target_Object inChar)
    {
        return ReturnInCombatAlertState(inChar.myController);
    }

    public static bool ReturnInCombatAlertState(Controller_Base C)
    { 
        // Any status other than Unaware counts once a kill target is set; Combat counts even
        // without one.
        return C != null && ((C.myAlertStatus != AlertStatus.Unaware && C.myKillTarget != null) || C.myAlertStatus == AlertStatus.Combat);
    }

    public static bool CheckSeeTarget(Target_Object inViewer, Target_Object inTarget)
    {
        return CheckSeeTarget(inViewer, inTarget, false);
    }

    public static bool CheckSeeTarget(Target_Object inViewer, Target_Object inTarget, bool ignoreViewBox)
    {
        // Uses the viewer's view cover point, a random point on the target and a sphere of radius
        // 0.05.
        return CheckSeeTarget(inViewer, inTarget, inViewer.ReturnCoverPoint_View(), ReturnRandomTargetPoint(inViewer, inTarget), Cam_Main.sightBlockLayer, 0.05f, ignoreViewBox);
    }

    public static bool CheckSeeTarget(Target_Object inViewer, Target_Object inTarget, LayerMask inMask, bool ignoreViewBox)
    {
        return CheckSeeTarget(inViewer, inTarget, inViewer.ReturnCoverPoint_View(), ReturnRandomTargetPoint(inViewer, inTarget), inMask, 0.05f, ignoreViewBox);
    }

    public static bool CheckSeeTarget(Target_Object inViewer, Target_Object inTarget, Vector3 startPoint, Vector3 endPoint, LayerMask inMask, float spheretestRadius = 0f, bool ignoreViewArea = false)
    {
        //no view if outside character's room view box
        if (!ignoreViewArea && !PriteVan.CheckInBox(startPoint, endPoint, inViewer.myRoom.ViewDistanceBox * inViewer.myViewDistance))
        {
            return false;
        }

        // Any hit on the mask between the two points blocks sight; the cast stops at the end
        // point, so hits beyond it are ignored.
        if (Physics.SphereCast(new Ray(startPoint, endPoint - startPoint), spheretestRadius, out RaycastHit hit, Vector3.Distance(startPoint, endPoint), inMask))
        {
            return false;
        }

        // A successful check records when and where the target was seen, so even plain visibility
        // queries update the controller.
        inViewer.myController.myFrame_LastSawTarget = Game_Manager.timeInSceneScaled;
        inViewer.myController.targetLastLocation = inTarget.myTransform.position;
        
        return true;
    }

    public static Vector3 ReturnRandomTargetPoint(Target_Object inViewer, Target_Object inTarget)
    {
        Collider inTargetCollider = inTarget.myCollider;
        // Random point within the world-space bounding box of the target's collider.
        Vector3 localPos = new Vector3(UnityEngine.Random.Range(inTargetCollider.bounds.min.x, inTargetCollider.bounds.max.x), UnityEngine.Random.Range(inTargetCollider.bounds.min.y, inTargetCollider.bounds.max.y), UnityEngine.Random.Range(inTargetCollider.bounds.min.z, inTargetCollider.bounds.max.z));

        // Moving 75 percent of the way from the viewer's head and then snapping to the bounds puts
        // the end point on the box surface nearest that point; a point already inside the box is
        // used as is.
        Vector3 pushInPosition = inViewer.ReturnAimPoint_Head().position + ((localPos - inViewer.ReturnAimPoint_Head().position) * 0.75f);

        localPos = inTargetCollider.ClosestPointOnBounds(pushInPosition);
        return localPos;
    }

    public static void CheckWakeup_Sight(Combatant_Base inChar, float inRange)
    {
        // The cone and ray use the view aim point, while the area query centres on the character's
        // Position.
        Vector3 inDirection = inChar.ReturnAimPoint_View().forward;
        Vector3 startPoint = inChar.ReturnAimPoint_View().position;
        Vector3 endPoint;

        float aimDot = inChar.ReturnSpotEnemyAngle();

        // The sphere has radius inRange / 2 and is centred (inRange - 1) / 2 ahead. With inRange
        // 20 it reaches from half a unit behind to 19.5 ahead. Only the Character and
        // CharacterIntangible layers are gathered.
        sightCheckList = inChar.myRoom.ReturnObjectsInArea<Target_Object>(inChar.Position + inDirection * ((inRange - 1) / 2), inRange / 2, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible"));

        for (int i = 0; i < sightCheckList.Count; i++)
        {
            // aimDot is the minimum dot product with the facing, so it sets the cone width; in
            // infiltrator mode only same-faction sources count.
            if (ReturnWakeupSourceValid(inChar, sightCheckList[i]) && (!Arena_Manager.OriginCheck_InfiltratorMode(inChar) || inChar.myFaction == sightCheckList[i].myFaction) && Vector3.Dot((sightCheckList[i].myTransform.position - startPoint).normalized, inDirection) >= aimDot)
            {
                endPoint = ReturnRandomTargetPoint(inChar, sightCheckList[i]);
                Debug.DrawRay(startPoint, endPoint - startPoint, new Color(0, 0.35f, 0.85f, 0.5f), 1.25f);

                // Obstacles also block here, with a 0.1 sphere; the view box is skipped when both
                // are seen by the camera.
                if (CheckSeeTarget(inChar, sightCheckList[i], startPoint, endPoint, Cam_Main.sightBlockLayer | 1 << LayerMask.NameToLayer("Obstacle"), 0.1f, inChar.seenByCamera && sightCheckList[i].seenByCamera))
                {
                    ApplyWakeup_CheckIfAlly(inChar, sightCheckList[i], sightCheckList[i].Position, true, "sight");
                    // The first source seen wakes the character and ends the scan.
                    return;
                }
            }
        }
    }

    public static void CheckWakeup_Sound(Combatant_Base inChar, WakeupBang inBang)
    {
        //ignore if already in combat or has a target, if it's the bang source or in another room, if it's the player or deaf.
        if (inChar.myController.myAlertStatus == AlertStatus.Combat ||
           (inChar.myController != null && inChar.myController.myKillTarget != null) ||
           (inChar == inBang.mySource || inChar.myRoom != inBang.myRoom || (inChar.HaveController() && inChar.myController.AmType_Player()) || Stats_Manager.HaveTrait(inChar, TraitList.Deaf)))
        {
            return;
        }

        // The danger location, not the bang's own position, becomes the last known target
        // location.
        ApplyWakeup_CheckIfAlly(inChar, inBang.mySource, inBang.myDangerLocation, true, "sound");
    }

    public static void SetActualEnemySource(Target_Object inViewer, ref Target_Object inSource, out AlertStatus thisStatus, ref Vector3 inLocation, out Target_Object wasAlly)
    {
        // Defaults to full combat, and falls to Hunting when no enemy is found or the enemy lies
        // outside a 45 box around the viewer.
        thisStatus = AlertStatus.Combat;
        wasAlly = null;

        if (inSource != null)
        {
            if (Combat_Manager.FactionIsAttackable(inViewer, inSource) == false)
            {
                // An ally source passes on its own alert level and is replaced by its kill target,
                // or failing that its previous one; the location moves to that enemy when one
                // exists.
                thisStatus = inSource.myController.myAlertStatus;
                wasAlly = inSource;

                inSource = inSource.myController.myKillTarget ? inSource.myController.myKillTarget : inSource.myController.myPrevKillTarget;

                if (inSource != null)
                {
                    inLocation = inSource.Position;
                }
            }

            // The box test also applies to direct enemy sources, so an enemy outside the box gives
            // only Hunting. With no source at all the level stays Combat.
            if (inSource == null || !PriteVan.CheckInBox(inSource, inViewer, 45f))
            {
                thisStatus = AlertStatus.Hunting;
            }
        }
    }

    public static void ApplyWakeup_CheckIfAlly(Combatant_Base inChar, Target_Object inSource, Vector3 inLocation, bool causeEmote, string debug)
    {
        SetActualEnemySource(inChar, ref inSource, out AlertStatus thisStatus, ref inLocation, out Target_Object wasAlly);

        // When the wakeup came through an ally, that ally's last-saw-target time is copied over.
        if (ApplyWakeup(inChar, inSource, inLocation, thisStatus, true, "sight") && wasAlly != null)
        {
            inChar.myController.myFrame_LastSawTarget = wasAlly.myController.myFrame_LastSawTarget;
        }
    }

    public static void ApplyWakeup(Combatant_Base inChar, Target_Object inSource, Vector3 inLocation, bool causeEmote, string debug)
    {
        ApplyWakeup(inChar, inSource, inLocation, AlertStatus.Combat, causeEmote, debug);
    }

    public static bool ApplyWakeup(Combatant_Base inChar, Target_Object inSource, Vector3 inLocation, AlertStatus inAlertLevel, bool causeEmote, string debug)
    {
        //kill all wakeup calls
        if (inChar.AmDead() || inChar.myController.myAlertStatus == AlertStatus.Combat || inChar.myController.AmType_Player())
        { 
            return false;
        }

        if (!ReturnWakeupSourceValid(inChar, inSource) || !inChar.HaveEnemiesInRoom())
        {
            return false;
        }

        // The status before any change, used below so the reaction emote plays only when waking
        // from Unaware.
        AlertStatus inStatus = inChar.myController.myAlertStatus;

        // Any level at or above the current one is applied as the level requested.
        if (inAlertLevel >= inChar.myController.myAlertStatus)
        {
            Controller_Base.SetAlertStatus(inChar.myController, inAlertLevel);
        }
        
        // The reaction needs a character that was Unaware, is not always aware, is not on an
        // inside door path and can alert allies.
        if (inChar.myController.DoBehavior_CombatEmotes() && causeEmote && inStatus == AlertStatus.Unaware && !inChar.myController.alwaysAware && !inChar.AmDoorPath_Inside() && AI_Manager.CanAlertAlliesAboutEnemies(inChar.myController))
        {
            Vector3 walkTowards = inLocation;

            // Without a source, the character faces along the stored path toward the node nearest
            // the location, or else one unit straight ahead.
            if (!inSource)
            {
                Path_Node p = Pathfind_Main.ReturnClosestNode(inChar.myRoom.myNodes, null, inLocation);

                if (p && inChar.myClosestNode != null && p != inChar.myClosestNode && inChar.myClosestNode.ConnectedToNode(p))
                {
                    // Takes the second node of the stored path between the two nodes.
                    walkTowards = inChar.myClosestNode.myNodeConnections[p].myWinningPath[1].myPosition;
                }
                else
                {
                    walkTowards = inChar.myTransform.position + inChar.myTransform.forward;
                }
            }

            // Hard difficulty and above skip the reaction and end any emote. Otherwise, a fighting
            // squad or a failed scare leads to a combat emote and a stun.
            if (Stage_Manager.currentDifficulty >= GameDifficulty.Hard)
            {
                inChar.AttemptEndEmote(true);
            }
            else if (inChar.myData.mySquad.squadFighting || !inChar.AttemptScareMe(walkTowards, 9999f, inSource))
            {
                inChar.Emote_Combat(walkTowards);
                inChar.SetStateLite(StateList.Stun);
            }

            inChar.ResetWaypoints();
        }
        else if (inChar.myState == StateList.Emote && inStatus != AlertStatus.Unaware)
        {
            inChar.AttemptEndEmote();
        }

        inChar.actNormalWhileOffCamera = true;

        // A non-leader with the TattleTale behaviour reports to its leader while the squad is not
        // fighting or the leader is still unaware.
        if ((!inChar.myData.mySquad.squadFighting || (inChar.myData.mySquad.squadLeader.ReturnMyCombatant() != null && inChar.myData.mySquad.squadLeader.ReturnMyCombatant().myController.myAlertStatus == AlertStatus.Unaware)) && !Squad_Main.ReturnAmLeader(inChar.myData) && Stats_Manager.HaveBehavior(inChar, BehaviorList.TattleTale))
        {
            Controller_NPC.AttemptAddOneShot(inChar.myController, new AI_OneShots.OneShots(AI_OneShots.OS_TattleToLeader));
        }

        // An existing kill target is kept; the source only fills an empty slot.
        if (inChar.myController.myKillTarget == null && inSource)
        {
            AI_Manager.SetKillTarget(inChar.myController, inSource);
        }

        inChar.myController.targetLastLocation = inLocation;

        // The wakeup one-shot is queued on every applied wakeup, and returning true tells the
        // caller the wakeup took effect.
        Controller_NPC.AttemptAddOneShot(inChar.myController, new AI_OneShots.OneShots(AI_OneShots.OS_Wakeup));

        return true;
    }
}
