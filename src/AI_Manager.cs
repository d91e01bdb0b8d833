/*
 * Static decision and movement helpers for NPC combat AI. Each method takes a controller, reads
 * its combatant, owner and kill target, and then either returns a yes/no decision or a point, or
 * issues path missions, sprints, attacks and target claims through other managers. Positioning
 * runs from ReturnIdealDistance into CheckUpdateCombatPosition, ReturnAttackApproachPoint and
 * ApproachTarget. ApproachTarget stamps myFrame_LastPositionChangeCheck, and
 * ReturnMustUpdatePosition later measures time from that stamp. Many decisions roll
 * PriteVan.RandomChance or randNum, so the same inputs can give different answers. Vector3.zero
 * serves throughout as the "no usable point" value tested by ReturnPointValid, and static scratch
 * fields keep the last raycast hit and the last found targets between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AI_Manager {
    /// <summary>
    /// Blocks any re-evaluation for 30 scaled frames after myFrame_LastPositionChangeCheck. From 30
    /// to 600 frames it returns true. Once 600 frames have passed, a Camper that is not
    /// charge-sprinting returns false unless randNum(0, 1000) yields 0, so campers tend to hold a
    /// position they reached long ago.
    /// </summary>
    public static bool ReturnMustUpdatePosition(Controller_NPC C) {
        if (PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastPositionChangeCheck, 30f)) {
            return false;
        }
        if ((!C.myOwner.amSprinting || C.myCombatant.myChargeAction == ChargeAction.NONE) && Stats_Manager.HaveBehavior(C.myCombatant.myData, BehaviorList.Camper) && !PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastPositionChangeCheck, 600f) && PriteVan.randNum(0, 1000) > 0) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Enemy-driven repositioning wins outright. Otherwise distance is judged from where the NPC
    /// will end up, which is its last waypoint, or its current position when it has no path.
    /// </summary>
    public static bool CheckUpdateCombatPosition(Controller_NPC C) {
        if (C.ChangePositionDueToEnemies()) {
            return true;
        }
        Vector3 a = C.myCombatant.myWaypoints.Count > 0 ? C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint : C.myCombatant.Position;
        // This is the tolerance around the ideal distance: the mean of both scales. For example,
        // target scale 1.2 and own scale 0.8 give 1.0.
        float meleeAdd = (C.myKillTarget.MyScale + C.myOwner.MyScale) / 2f;
        if (C.engageSeenTarget) {
            float idealDistance = ReturnIdealDistance(C);
            Vector3 attackApproach = C.personality_AttackFromPosition(a, C.myKillTarget);
            // A personality delegate that hands back the unchanged reference point is treated as
            // having no preference, and the target's own position is used.
            if (a == attackApproach) {
                attackApproach = C.myKillTarget.Position;
            }
            // Repaths when the end point lies outside the outer box or inside the inner box, and
            // is also not within the ring around the ideal distance. Example: ideal 6, meleeAdd 1
            // and leeway 0.5 give an outer box value of (6+1+0.5)*2 = 15, an inner value of
            // (6-1)*2 = 10, and a ring of 5 to 7.
            return (!PriteVan.CheckInBox(a, attackApproach, (idealDistance + meleeAdd + C.ReturnDistanceLeeway()) * 2f) || PriteVan.CheckInBox(a, attackApproach, (idealDistance - meleeAdd) * 2f)) && !PriteVan.CheckInRange(a, attackApproach, idealDistance - meleeAdd, idealDistance + meleeAdd);
        }
        // Without engageSeenTarget only closeness matters: it repaths whenever the end point is
        // outside the meleeAdd box around the target.
        return !PriteVan.CheckInBox(a, C.myKillTarget.Position, meleeAdd * 2f);
    }
    /// <summary>
    /// Preferred standoff distance to the target, where the first matching rule wins. Ranged
    /// combatants with Personal get 4.5. Charge-sprinters get 0, so they run straight in. Melee or
    /// unarmed combatants without meleeApproach (under the other listed flags) get blackNinjaRange.
    /// Everyone else gets the primary weapon's ideal range at their own scale. Every rule except
    /// the charge rule adds targetDistanceBuffer. Because Personal is tested first, a ranged
    /// Personal combatant keeps 4.5 even while charging.
    /// </summary>
    public static float ReturnIdealDistance(Controller_Base C) {
        if (!C.myCombatant.AmMeleeOrUnarmed && Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Personal)) {
            return 4.5f + C.targetDistanceBuffer;
        }
        if (C.myOwner.amSprinting && C.myCombatant.myChargeAction != ChargeAction.NONE) {
            return 0f;
        }
        if (C.myCombatant.AmMeleeOrUnarmed && !C.meleeApproach && !Game_Manager.ManagerInitialized && !Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.WhiteNinja)) {
            return C.blackNinjaRange + C.targetDistanceBuffer;
        }
        return C.myCombatant.ReturnUsedWeapon(0).Return_IdealRange(C.myCombatant.MyScale) + C.targetDistanceBuffer;
    }
    /// <summary>
    /// Returns inTargetPoint untouched when not engaging. Otherwise it places a point at ideal
    /// distance from the target on the side of checkFrom. It makes four attempts (i = 0, 2, 4, 6),
    /// each with a wider random sideways offset and a larger accessibility search value i, and
    /// stops at the first valid result. Callers must test the result with ReturnPointValid.
    /// </summary>
    public static Vector3 ReturnAttackApproachPoint(Controller_Base C, Vector3 inTargetPoint, Vector3 checkFrom) {
        if (!C.engageSeenTarget) {
            return inTargetPoint;
        }
        Vector3 vector = checkFrom - inTargetPoint;
        // Flattening keeps a height difference from shortening the horizontal offset. If checkFrom
        // sits straight above the target, Unity's Normalize yields a zero vector, and only the
        // jitter moves the point away from the target.
        vector.y = 0f;
        vector.Normalize();
        Vector3 a = Vector3.zero;
        float num = ReturnIdealDistance(C);
        for (int i = 0; i < 7; i += 2) {
            Vector3 a2 = PriteVan.randVect(-i, i) * 0.25f;
            a2.y = 0f;
            // The jitter is added to the unit direction before the multiplication by num, so the
            // sideways spread also grows with the ideal distance.
            a = Pathfind_Main.ValidatePointAccessibleForCharacter(inTargetPoint + (vector + a2) * num, C.myCombatant.myCollider.bounds.size.x * 0.5f, (float)i);
            if (ReturnPointValid(a)) {
                break;
            }
        }
        return a;
    }
    /// <summary>
    /// Vector3.zero is the sentinel for "no point", so a point exactly at the world origin always
    /// counts as invalid.
    /// </summary>
    public static bool ReturnPointValid(Vector3 inPoint) {
        return inPoint != Vector3.zero;
    }
    /// <summary>
    /// Builds an approach path to the kill target. When the approach point is invalid it returns
    /// early without stamping the timer, so ReturnMustUpdatePosition keeps allowing retries.
    /// </summary>
    public static void ApproachTarget(Controller_NPC C) {
        Vector3 checkFrom = C.ReturnAttackFromPoint(C.myKillTarget);
        // While charge-sprinting, the controller's own attack-from point is replaced with the
        // default delegate's choice.
        if (C.myCombatant.amSprinting && C.myCombatant.myChargeAction != ChargeAction.NONE) {
            checkFrom = AI_PersonalityDelegates.FindAttackPosition_Default(checkFrom, C.myKillTarget);
        }
        Vector3 vector = ReturnAttackApproachPoint(C, C.myKillTarget.Position, checkFrom);
        if (!ReturnPointValid(vector)) {
            return;
        }
        if (C.AmType_Bot()) {
            // Bots only: a white debug ray marks the chosen point for 2 seconds.
            Debug.DrawRay(vector, Vector3.up * 20f + Vector3.left, Color.white, 2f);
        }
        Pathfind_Main.CreatePathMission(C.myCombatant, vector);
        // ReturnMustUpdatePosition measures its 30 and 600 frame windows from this stamp, which is
        // set only after a path mission was created.
        C.myFrame_LastPositionChangeCheck = Game_Manager.timeInSceneScaled;
        if (ReturnSprintConditions(C)) {
            Controller_NPC.AssignSprintModules(C);
        }
        // Runs after the new path exists, because the test for a single waypoint refers to that
        // fresh path. A bot facing a flankable target it is not yet behind gets a buffer waypoint
        // around the target, and in that case the walk-mode decision is skipped.
        if (C.AmType_Bot() && C.myKillTarget.am_Flankable && C.myOwner.myWaypoints.Count == 1 && !AmBehindTarget(C)) {
            Pathfind_Main.AddBufferWaypoint(C.myCombatant, C.myKillTarget.Position, C.myOwner.myCollider.bounds.size.x, false, true, 1 << LayerMask.NameToLayer("Character"));
        } else if (C.DecideWalk_ApproachInCombat(vector)) {
            Pathfind_Main.WalkMode(C.myCombatant);
        }
        // Cleared after every successful approach path.
        C.checkedDestinationForCover = false;
    }
    public static bool AmInAngryChargeArc(Target_Object inChar, Target_Object inTarget) {
        // A dot product above 0.5 means the target lies within 60 degrees of the character's
        // forward. The direction is not flattened, so height difference counts.
        return Vector3.Dot(inChar.myTransform.forward, (inTarget.myTransform.position - inChar.myTransform.position).normalized) > 0.5f;
    }
    /// <summary>
    /// Returns null when the combatant already has waypoints, so callers must check for null before
    /// passing the result to ReturnScatterPosition. The search radius is 3 plus own scale.
    /// </summary>
    public static Collider[] Decide_ScatterPosition(Controller_Base C) {
        if (C.myCombatant.myWaypoints.Count > 0) {
            return null;
        }
        return Physics.OverlapSphere(C.myCombatant.myTransform.position, 3f + C.myOwner.MyScale, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("Character"));
    }
    /// <summary>
    /// Collects up to six allies of the same faction, excluding itself. It then takes the midpoint
    /// between the target and itself, pushes it away from the allies' average position by 0.5 per
    /// ally, and re-projects it from the target at 75 to 125 percent of the ideal distance.
    /// Example: 4 allies push the midpoint 2 units. With ideal 6 and a roll of 100, the point lands
    /// 6 units from the target.
    /// </summary>
    public static Vector3 ReturnScatterPosition(Controller_NPC C, Collider[] inFoundChars) {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0; i < inFoundChars.Length; i++) {
            Combatant_Base component = inFoundChars[i].GetComponent<Combatant_Base>();
            if (component && component.myFaction == C.myCombatant.myFaction && component != C.myCombatant) {
                list.Add(component.myTransform.position);
            }
            // The count is tested after adding, so the list stops at exactly six.
            if (list.Count >= 6) {
                break;
            }
        }
        if (list.Count == 0) {
            // With no allies nearby it returns the invalid sentinel.
            return Vector3.zero;
        }
        Vector3 a = ReturnAveragePosition(list);
        Vector3 a2 = (C.myKillTarget.myTransform.position + C.myCombatant.myTransform.position) / 2f;
        // If the midpoint coincides with the allies' average, normalized gives zero and no push is
        // applied.
        a2 += (a2 - a).normalized * (float)list.Count * 0.5f;
        a2 = C.myKillTarget.myTransform.position + (a2 - C.myKillTarget.myTransform.position).normalized * ((float)PriteVan.randNum(75, 125) / 100f * ReturnIdealDistance(C));
        // Snaps the point to terrain, or sets it to Vector3.zero when inaccessible, so callers
        // check it with ReturnPointValid.
        CheckWaypointAccesible(C, ref a2);
        return a2;
    }
    /// <summary>
    /// Ignores the zero sentinel. Otherwise it creates a path, marks its waypoints unskippable and
    /// lets DecideWalk choose walk mode.
    /// </summary>
    public static void AssignWalkToPosition(Controller_Base C, Vector3 targetPoint) {
        if (!ReturnPointValid(targetPoint)) {
            return;
        }
        Pathfind_Main.CreatePathMission(C.myCombatant, targetPoint);
        Pathfind_Main.MakeWaypointsUnskippable(C.myCombatant);
        if (C.DecideWalk()) {
            Pathfind_Main.WalkMode(C.myCombatant);
        }
    }
    /// <summary>
    /// Finds the closest valid cover point in the combatant's room within inRange of checkPoint. It
    /// then swaps to the sibling point that matches the direction from the threat to itself. The
    /// threat is the kill target, or the cover's own object when there is no target.
    /// </summary>
    public static Cover_Point GoForCover(Controller_Base C, Vector3 checkPoint, bool inSprint, bool useUselessCover, float inRange = 99999f) {
        Cover_Point cover_Point = Cover_Main.ReturnClosestValidCoverPoint(C.myCombatant, C.myCombatant.myRoom, C.myCombatant.myClosestNode, inRange, checkPoint);
        if (!cover_Point) {
            return null;
        }
        cover_Point = cover_Point.ReturnSiblingCoverPointsByDirection((C.myCombatant.myTransform.position - ((bool)C.myKillTarget ? C.myKillTarget.myTransform.position : cover_Point.myCover.myTransform.position)).normalized);
        // The point is taken only if it is unclaimed and either useful or useless cover is
        // allowed. If the owner already stands within its own scale of the point, it uses the
        // point at once. Otherwise it paths there with Cover purpose, reserves it and may sprint.
        if (cover_Point.ReturnAmUnclaimed(C.myCombatant) && 
            (useUselessCover || !ReturnCoverUseless(C, cover_Point))) {
            if (PriteVan.CheckInRange(C.myOwner.Position, cover_Point.Position, C.myOwner.MyScale)) {
                cover_Point.TryUseMe(C.myCombatant.myType_Character);
                return cover_Point;
            } else {
                Pathfind_Main.CreatePathMission(C.myCombatant, cover_Point, Pathfind_Main.PathPurpose.Cover);
                cover_Point.ReserveMe(C.myCombatant);
                if (inSprint) {
                    C.myCombatant.BeginSprint();
                }
            }
        }
        // A non-null result does not mean the point was taken. It is returned even when it was
        // claimed or judged useless, in which case no path was made.
        return cover_Point;
    }



    /// <summary>
    /// Never sprints while sniper-aiming. It sprints when the target sprints, when in Combat alert
    /// with a melee weapon or no sight of the target and a path longer than 12, or when the
    /// combatant has Runner. SprintOnlyInPursuit needs a target and a path longer than 4. Example:
    /// a ranged NPC with its target in sights on a 20-unit path does not sprint unless one of the
    /// behaviors applies.
    /// </summary>
    public static bool ReturnSprintConditions(Controller_Base C) {
        if (C.myCombatant.myPersonalInterface.mySniperAim_Attacker) {
            return false;
        }
        if (((bool)C.myKillTarget && (bool)C.myKillTarget.myType_Combatant && C.myKillTarget.myType_Combatant.amSprinting) || 
            (C.myAlertStatus == AI_Wakeup.AlertStatus.Combat && (C.myCombatant.AmMeleeOrUnarmed || 
            !C.targetInSights) && Pathfind_Main.ReturnWaypointsDistance(C.myCombatant) > 12f) || 
            Stats_Manager.HaveBehavior(C.myCombatant.myData, BehaviorList.Runner)) {
            return true;
        }
        if (Stats_Manager.HaveBehavior(C.myCombatant.myData, BehaviorList.SprintOnlyInPursuit) && 
            (bool)C.myKillTarget && Pathfind_Main.ReturnWaypointsDistance(C.myCombatant) > 4f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rejects paths during a melee pursuit or an approach to swing, empty paths, paths of more
    /// than four waypoints and paths whose first waypoint is locked.
    /// </summary>
    public static bool Decide_BufferPath(Controller_Base C, float inDot) {
        if (C.amMeleePursuing || C.amApproachingToSwing || C.myCombatant.myWaypoints.Count == 0 || C.myCombatant.myWaypoints.Count > 4 || C.myCombatant.myWaypoints[0].amLocked) {
            return false;
        }
        // Paths that are nearly finished (end within 1) or long (end beyond 15) are left alone.
        if (PriteVan.CheckInRange(C.myCombatant.myTransform.position, C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint, 1f) || !PriteVan.CheckInRange(C.myCombatant.myTransform.position, C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint, 15f)) {
            return false;
        }
        // True when the first leg heads toward the target: the dot product of the two directions
        // exceeds inDot. For example, 0.7 allows about 45 degrees. The kill target is read here
        // without a null check.
        return Vector3.Dot((C.myCombatant.myWaypoints[0].myPoint - C.myCombatant.myTransform.position).normalized, (C.myKillTarget.myTransform.position - C.myCombatant.myTransform.position).normalized) > inDot;
    }

    /// <summary>
    /// Gathers live squad members' positions within checkRange of this combatant. Members without a
    /// combatant and dead ones are skipped, and so is itself unless includeMe is set.
    /// </summary>
    public static List<Vector3> ReturnSquadPositions(Controller_Base C, bool includeMe, float checkRange) {
        List<Vector3> list = new List<Vector3>();
        foreach (Char_Data myRoster in C.myCombatant.myData.mySquad.myRoster) {
            if (!myRoster.ReturnMyCombatant() || myRoster.ReturnMyCombatant().myState == StateList.Dead || !includeMe && C.myCombatant == myRoster.ReturnMyCombatant()) {
                continue;
            }
            Vector3 position = myRoster.ReturnMyCombatant().myTransform.position;
            if (PriteVan.CheckInRange(position, C.myCombatant.myTransform.position, checkRange)) {
                list.Add(position);
            }
        }
        return list;
    }

    public static Vector3 ReturnAveragePosition(List<Vector3> inPositions) {
        // An empty list returns Vector3.zero, which reads as the invalid sentinel.
        Vector3 zero = Vector3.zero;
        if (inPositions.Count == 0) {
            return zero;
        }
        for (int i = 0; i < inPositions.Count; i++) {
            zero += inPositions[i];
        }
        zero /= (float)inPositions.Count;
        return zero;
    }

    /// <summary>
    /// Scratch hit shared by every call, meaningful only right after a successful raycast in
    /// CheckWaypointAccesible.
    /// </summary>
    private static RaycastHit wpCheck;
    public static bool CheckWaypointAccesible(Controller_Base C, ref Vector3 thisPoint) {
        // Casts down from 5 units above over 10 units on the Terrain layer, so ground within 5
        // above or below the point is found. Example: a point at y=2 over ground at y=0 hits at
        // distance 7 and becomes y=0. The point must also pass the accessibility check. On failure
        // the ref point becomes Vector3.zero.
        if (Physics.Raycast(thisPoint + Vector3.up * 5f, Vector3.down, out wpCheck, 10f, 1 << LayerMask.NameToLayer("Terrain")) && 
            ReturnPointValid(Pathfind_Main.ValidatePointAccessibleForCharacter(thisPoint, C.myOwner, true))) {
            thisPoint = wpCheck.point;
            return true;
        }
        thisPoint = Vector3.zero;
        return false;
    }
    
    /// <summary>
    /// Player squads are never redirected. It returns false when the target is reachable without a
    /// door, is not a combatant, or sits in a repository.
    /// </summary>
    public static bool CheckAndResolve_TargetInOtherRoom(Controller_Base C, Target_Object inTarget) {
        if (Squad_Main.AmPlayerSquad(C.myOwner.MySquad)) {
            return false;
        }
        if (Pathfind_Main.ConfirmNodeReachableWithoutDoor(C.myCombatant.myClosestNode, inTarget.myClosestNode) || 
            !inTarget.myType_Combatant || inTarget.myType_Combatant.currentRepository) {
            return false;
        }
        // A door approach already in progress is kept. It reports true without replacing the path.
        if (C.myCombatant.AmDoorPath_Approaching() && C.myCombatant.myWaypoints.Count > 0) {
            return true;
        }
        // Heads out of the room toward the target's closest node, or toward the target's own
        // position when no node is set.
        Pathfind_Main.CreatePathMission_OutsideRoom(C.myCombatant, inTarget.myRoom, (bool)inTarget.myClosestNode ? inTarget.myClosestNode.myTransform.position : inTarget.myTransform.position);
        return true;
    }

    /// <summary>
    /// Uses the node in its own room that lies closest to inPoint. Operator precedence means any
    /// existing path target alone returns true without repathing.
    /// </summary>
    public static bool CheckAndResolve_PointUnreachableWithoutDoor(Controller_Base C, Vector3 inPoint) {
        if (Pathfind_Main.ConfirmNodeReachableWithoutDoor(C.myCombatant.myClosestNode, Pathfind_Main.ReturnClosestNode(C.myCombatant.myRoom.myNodes, null, inPoint))) {
            return false;
        }
        if (C.myCombatant.ReturnPathTarget() || C.myCombatant.AmDoorPath_Approaching() && C.myCombatant.myWaypoints.Count > 0) {
            return true;
        }
        Pathfind_Main.CreatePathMission(C.myCombatant, inPoint, Pathfind_Main.PathPurpose.Hunting);
        return true;
    }

    /// <summary>
    /// Returns true whenever the target is inside a door path whose entrance links to an active
    /// entrance, even if no path is issued here. It follows only when it is not at or approaching a
    /// door itself, shares the target's room, and the target is in the entrance's inbound list.
    /// </summary>
    public static bool CheckAndResolve_TargetUseDoor(Controller_Base C, Target_Object inTarget) {
        if (!inTarget.AmDoorPath_Inside()) {
            return false;
        }
        if (!inTarget.myType_Combatant || 
            !inTarget.myType_Combatant.currentEntrance || !inTarget.myType_Combatant.currentEntrance.AmLinkedToActiveEntranceInScene()) {
            return false;
        }
        if (!C.myCombatant.currentEntrance && !C.myCombatant.AmDoorPath_Approaching() && 
            inTarget.myRoom == C.myCombatant.myRoom && 
            inTarget.myType_Combatant.currentEntrance.InboundCharacters.Contains(inTarget.myType_Combatant)) {
            if (inTarget.myType_Combatant.currentEntrance.ReturnMeetVocationRequirements(C.myCombatant.myData)) {
                // Without the vocation requirements it cannot use the door, so it goes to exit
                // point 0 of the linked entrance.
                Pathfind_Main.CreatePathMission_Door(C.myCombatant, inTarget.myType_Combatant.currentEntrance);
            } else {
                Pathfind_Main.CreatePathMission(C.myCombatant, inTarget.myType_Combatant.currentEntrance.myLinkedEntrance.ReturnExitPoint(0));
            }
        }
        return true;
    }

    /// <summary>
    /// Distance is measured from the repository exit, the last waypoint, or its current position,
    /// in that order. With checkDist it does nothing while already inside the FollowDistance box
    /// around the leader's last standing position.
    /// </summary>
    public static void AttemptFollow(Controller_Base C, Target_Object inFollowTarget, bool checkDist) {
        Vector3 vector = inFollowTarget.lastStandPos;
        Vector3 a = (bool)C.myCombatant.currentRepository ? C.myCombatant.currentRepository.ReturnExitPoint() : ((C.myCombatant.myWaypoints.Count == 0) ? C.myCombatant.myTransform.position : C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint);
        if (checkDist && PriteVan.CheckInBox(a, vector, Orders_Manager.FollowDistance * 2f)) {
            return;
        }
        Vector3 vector2 = C.myOwner.Position - vector;
        vector2 = new Vector3(vector2.x, 0f, vector2.z).normalized;
        // A spot offset from the leader toward this owner's side by an integer from randNum(2, 4),
        // falling back to the leader's standing spot when the spot is inaccessible.
        Vector3 vector3 = vector + vector2 * (float)PriteVan.randNum(2, 4);
        if (!CheckWaypointAccesible(C, ref vector3)) {
            vector3 = vector;
        }
        // Melee followers release their target when it lies outside the follow box around the
        // leader.
        if (C.myOwner.AmMeleeOrUnarmed && (bool)C.myKillTarget && !PriteVan.CheckInBox(vector, C.myKillTarget.Position, Orders_Manager.FollowDistance * 2f)) {
            AI_TargetClaimer.UnclaimMyTarget(C);
        }
        Pathfind_Main.CreatePathMission(C.myCombatant, vector3);
        // Uses the pre-path reference point a. It sprints when the leader sprints or the NPC is
        // off camera, provided it is not already sprinting and the gap exceeds the 3x
        // FollowDistance box.
        if ((inFollowTarget.amSprinting || !C.myCombatant.seenByCamera) && !C.myCombatant.amSprinting && !PriteVan.CheckInBox(a, vector, Orders_Manager.FollowDistance * 3f)) {
            C.myCombatant.BeginSprint();
        }
    }

    /// <summary>
    /// Only a 20 percent roll opens the check. It then needs a recent attack: the combatant has a
    /// target and made any attack within 70 frames, or it was attacked within 70 frames. It flees
    /// only on roughly level ground, within 2 units of height. Example: a target 3 units higher
    /// never triggers a flee.
    /// </summary>
    public static bool Decide_Flee(Controller_Base C) {
        Vector3 position = C.myCombatant.myTransform.position;
        Vector3 vector = (bool)C.myKillTarget ? C.myKillTarget.Position : (position + C.myCombatant.myTransform.forward * 5f);
        if (PriteVan.RandomChance(0.2f)) {
            if ((bool)C.myKillTarget && PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastAnyAttack, 70f) || PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastAttackedAttempt, 70f)) {
                return Mathf.Abs(position.y - vector.y) < 2f;
            }
        }
        return false;
    }

    /// <summary>
    /// The flee ends when there are no combat orders, or, for the first order once it is over 120
    /// frames old, on randNum(0, 100) == 0. Otherwise, with a target, it ends once no enemies
    /// remain in the room. Without a target it ends at once.
    /// </summary>
    public static bool Decide_FleeDone(Controller_Base C) {
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0 || 
            (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].frameAssigned < Game_Manager.timeInSceneScaled - 120f && PriteVan.randNum(0, 100) == 0)) {
            return true;
        }
        if ((bool)C.myKillTarget) {
            return !C.myCombatant.HaveEnemiesInRoom();
        }
        return true;
    }

    /// <summary>
    /// Rejects a null target, a missing or dead owner, and the current target. The old claim is
    /// released before the field is overwritten, so claim bookkeeping is tied to the old target.
    /// The sight status is refreshed before the new claim.
    /// </summary>
    public static bool SetKillTarget(Controller_Base C, Target_Object inTarget) {
        if (!inTarget || !C.myOwner || C.myOwner.myState == StateList.Dead || inTarget == C.myKillTarget) {
            return false;
        }
        AI_TargetClaimer.UnclaimMyTarget(C);
        C.myPrevKillTarget = C.myKillTarget;
        C.myKillTarget = inTarget;
        C.SetCanSeeTarget();
        AI_TargetClaimer.ClaimTarget(C, inTarget);
        if (AI_Wakeup.ReturnInCombatAlertState(C)) {
            C.myOwner.SpeakChatter(ChatterTypes.Spawned, 0.1f);
        }
        return C.myKillTarget != null;
    }

    public static bool ReturnUniversalAttackConditions(Controller_NPC C) {
        // Needs engagement, a target in the same room, an attack-allowed state and no locked path,
        // so targets in other rooms never qualify.
        return C.engageSeenTarget && (bool)C.myKillTarget && Combat_Manager.ReturnInAttackingAllowableState(C.myCombatant) && C.myKillTarget.myRoom == C.myCombatant.myRoom && C.myOwner.pathLock != Pathfind_Main.PathLock.Locked;
    }

    /// <summary>
    /// Any single veto returns false. The vetoes cover own state (melee, sprinting with an
    /// incompatible weapon or charge, sniper aim, cover after a hit within 30 frames, shield
    /// blocking, reloading, attacks disabled), target state (missing, ragdoll, synched, finisher,
    /// knockdown shield while down, locked, looks dead), priority and green light, combo and timing
    /// unless always-jam is set, and facing (bot flank rule, 55-degree arc). The null-target test
    /// comes before the first target dereference, so short-circuiting prevents a throw.
    /// </summary>
    public static bool GeneralAttackValidCheck(Controller_NPC C, bool checkPriority = true, bool checkDirection = true) {
        if (C.myCombatant.myState == StateList.Melee || 
            (C.myCombatant.amSprinting && ((!C.myCombatant.AmMeleeOrUnarmed && !C.myCombatant.myType_Character.can_SprintAndShoot) || C.myCombatant.myChargeAction == ChargeAction.Bullrush || C.myCombatant.myChargeAction == ChargeAction.Steamroll)) || 
            (bool)C.myCombatant.myPersonalInterface.mySniperAim_Attacker || ((bool)C.myCombatant.myCoverPoint && PriteVan.ScaledTimerFrameNotReached(Mathf.Max(C.myCombatant.myFrame_LastHit, C.myCombatant.myFrame_LastAttackedAttempt), 30f) || (C.myCombatant.AmBlocking() && C.myCombatant.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield) || C.myCombatant.AmReloading() || C.disable_Attack || !C.myKillTarget || !C.myKillTarget.myController.CanBeAttacked_RagdollCheck(C) || 
            (bool)C.myKillTarget.synchPartner || 
            C.myKillTarget.myMeleeAction == MeleeAction.Finisher || (C.myKillTarget.knockdownShield && ((C.myKillTarget.amRagdoll || C.myKillTarget.myState == StateList.Stun))) || (checkPriority && (C.myPriority < 0f || !C.CheckGreenLightToMeleeAttack())) || (!C.myOwner.am_AlwaysJamAttack && !(AI_TargetClaimer.TargetNotInCombo(C.myOwner, C.myKillTarget) && Controller_Base.CheckTimeToAttackTargetValid(C, C.myKillTarget))) || !C.myKillTarget.ConsiderForAttack || !C.engageSeenTarget || (C.myKillTarget.HaveController() && C.myKillTarget.myController.AmLocked()) || C.DecideTargetLooksDead(C.myKillTarget) || !Combat_Manager.ReturnInAttackingAllowableState(C.myCombatant) || 
            (checkDirection && (!BotDecide_Attack(C) || !Combat_Manager.ReturnInAttackArc(C.myCombatant, C.myKillTarget, 55f, false))))) {
            return false;
        }
        return true;
    }

    public static bool Decide_Attack(Weapon_Stats inWeapon, Controller_NPC C, int inHand = 0, bool checkForMelee = false) {
        // Default overload: priority multiplier 1, no validity check, full use of priority.
        return Decide_Attack(inWeapon, C, inHand, checkForMelee, 1f);
    }

    /// <summary>
    /// Off-hand melee is refused. An automatic ranged weapon already in rapid fire is left to
    /// Decide_AutoFire.
    /// </summary>
    public static bool Decide_Attack(Weapon_Stats inWeapon, Controller_NPC C, int inHand, bool checkForMelee, float priorityMult, bool runAttackValidCheck = false, float lerp_UsePriority = 1f) {
        if (runAttackValidCheck && !GeneralAttackValidCheck(C, true, true)) {
            return false;
        }
        if ((inHand == 1 && !inWeapon.AmRanged) || (inWeapon.AmRanged && inWeapon.AmAutomatic && C.decideRapidFire[inHand])) {
            return false;
        }
        if (C.myCombatant.am_AlwaysJamAttack) {
            return true;
        }
        // A melee attacker that was closing to swing, or faces a RelentlessMelee target, clears
        // the claimer's closing state, stamps the approach time and swings at once.
        if (!inWeapon.AmRanged && (C.amApproachingToSwing || C.myKillTarget.myTargetClaimer.RelentlessMelee)) {
            C.myKillTarget.myTargetClaimer.AttackerClosingForMelee = null;
            C.amApproachingToSwing = false;
            C.myKillTarget.myTargetClaimer.lastApproachForMelee = Game_Manager.timeInSceneScaled;
            return true;
        }
        // Slow-witted combatants wait 60 times their scale in frames after any attack.
        if (C.myCombatant.am_SlowWitted && !PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrame_LastAnyAttack, 60f * C.myCombatant.MyScale)) {
            return false;
        }
        // Worked example with recoil 0, rank 0, level 10, priority 10 and difficulty 1: 0.4 stays
        // 0.4 after the three divisions. The claimer factor at difficulty 1 is 0.5, giving 0.2. A
        // non-automatic ranged weapon multiplies by 0.4, giving 0.08 before IncreaseAttackChance
        // and priorityMult.
        float num = 0.4f;
        num /= 1f + C.myCombatant.MyRecoil * 0.1f;
        // Rank 0 leaves num unchanged. Rank 1 at difficulty 1 divides it by 21.
        num /= 1f + Mathf.Pow(C.myAttackerRank, 1.5f) * 20f * Mathf.Lerp(C.myCombatant.MySquad.squadDifficulty, 1f, 0.5f);
        // At squadDifficulty 0 the product is 0 and the divisor drops to 1E-05, which pushes num
        // far above 1.
        num /= 1E-05f + Mathf.Max(1f, 10 + 10 / C.myCombatant.myData.myLevel - Mathf.Lerp(C.myPriority, 10f, 1f - lerp_UsePriority)) * 2f * (C.myCombatant.MySquad.squadDifficulty / 2f);
        if ((bool)C.myKillTarget.myTargetClaimer) {
            // A target left alone longer is attacked more readily. At difficulty 0.5 the scale is
            // 0.35, so 240 frames give 0.5 + 0.35 = 0.85.
            num *= 0.5f + PriteVan.ScaledTimeSinceFrame(C.myKillTarget.myTargetClaimer.lastAttacked) / 240f * Mathf.Lerp(1f - C.myCombatant.MySquad.squadDifficulty, 0f, 0.3f);
        }
        // The melee check uses 0.8 for ButtonMasher, otherwise 0.25. A ranged check uses 0.32 for
        // automatic weapons and 0.4 for the rest.
        num = ((!checkForMelee) ? (num * ((inWeapon.AmRanged && inWeapon.AmAutomatic) ? 0.32f : 0.4f)) : (num * (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ButtonMasher) ? 0.8f : 0.25f)));
        // Enraged combatants hit within 180 frames reset the chance to 1, before the controller
        // adjustment and priorityMult.
        if (PriteVan.ScaledTimeSinceFrame(C.myCombatant.myFrame_LastHit) < 180f && Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Enraged)) {
            num = 1f;
        }
        num = C.IncreaseAttackChance(num);
        num *= priorityMult;
        if (!PriteVan.RandomChance(num)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// NPC controllers only. The supplied chance delegate is evaluated before the noCombo, range
    /// and flank tests, so its roll happens even when those tests later fail. The third
    /// EngageAttack argument is true 40 percent of the time, unless the target just melee-attacked.
    /// </summary>
    public static void Decide_ComboAttack(Controller_Base C, ComboChance inAttemptMethod) {
        if (C == null || !C.AmType_NPC()) {
            return;
        }
        if (
            (bool)C.myKillTarget && AI_TargetClaimer.TargetNotInCombo(C.myOwner, C.myKillTarget) && C.myKillTarget.myController.CanBeAttacked_RagdollCheck(C) && 
            inAttemptMethod(C, C.myKillTarget) && !C.myCombatant.noCombo && Combat_Manager.ReturnInRange_H2H(C.myCombatant, C.myKillTarget) && BotDecide_Attack(C)) {
            Combat_Manager.EngageAttack(C.myCombatant, 0, !C.myKillTarget.justMeleeAttacked && PriteVan.RandomChance(0.4f));
        }
    }

    /// <summary>
    /// Non-bots and non-flankable targets always pass. Bots facing a flankable target pass only
    /// from behind.
    /// </summary>
    private static bool BotDecide_Attack(Controller_Base C) {
        return !C.AmType_Bot() || !C.myKillTarget.am_Flankable || AmBehindTarget(C);
    }

    private static bool AmBehindTarget(Controller_Base C) {
        // The target's forward is compared with the direction from the owner to the target. Above
        // 0.7, about 45.6 degrees, the owner stands behind the target.
        return Vector3.Dot(C.myKillTarget.myTransform.forward, (C.myKillTarget.Position - C.myOwner.Position).normalized) > 0.7f;
    }

    /// <summary>
    /// Example at difficulty 0.5, level 10 and rank 0: 0.5 / (3 * 1) = 0.167, then a lerp 30
    /// percent toward 0.3 gives about 0.207. ButtonMasher, or Enraged after a hit within 180
    /// frames, multiplies the chance by 5.
    /// </summary>
    public static bool ReturnComboChance_Miss(Controller_Base C, Target_Object inTarget) {
        if (C.myOwner.am_AlwaysJamAttack) {
            return true;
        }
        float num = 1f - C.myCombatant.myData.mySquad.squadDifficulty;
        num /= Mathf.Max(1, 5 - C.myCombatant.myData.myLevel / 5) * (1 + C.myAttackerRank * 2);
        num = Mathf.Lerp(num, 0.3f, 0.3f);
        if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ButtonMasher) || (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Enraged) && PriteVan.ScaledTimeSinceFrame(C.myCombatant.myFrame_LastHit) < 180f)) {
            num *= 5f;
        }
        return PriteVan.RandomChance(num);
    }

    public static bool ReturnComboChance_ComboHit(Controller_Base C, Target_Object inTarget) {
        // Difficulty 0 or below never combos. Otherwise the chance is (difficulty / 3 + 0.2) times
        // the target's combo modifier. For example, difficulty 1.5 gives 0.7 times that modifier.
        if (C.Mod_GameDifficulty() <= 0f) {
            return false;
        }
        if (C.myOwner.am_AlwaysJamAttack) {
            return true;
        }
        return PriteVan.RandomChance((C.Mod_GameDifficulty() / 3f + 0.2f) * inTarget.myController.Mod_ComboVsMe(inTarget));
    }

    /// <summary>
    /// Only continues an automatic burst already in progress that has ammo and is not in a reload
    /// grab.
    /// </summary>
    public static bool Decide_AutoFire(Weapon_Stats inWeapon, Controller_NPC C, int inHand = 0) {
        if (!C.decideRapidFire[inHand] || !inWeapon.AmRanged || !inWeapon.AmAutomatic || !inWeapon.HaveAmmo() || C.myCombatant.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Reload) {
            return false;
        }
        if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ForeverAutofire)) {
            return true;
        }
        // The base is 500 with ItchyFinger or in cover, otherwise 100. Time since the last new
        // shot, raised to 1.15, divides it. Example: base 100, difficulty 0.5, level 1 give 20.
        // After 10 frames, 20 / 14.1 is about 1.4, so randNum(0, 1). A longer pause shrinks the
        // range, and a roll of 0 stops firing.
        float num = ((Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ItchyFinger) || (bool)C.myCombatant.myCoverPoint) ? 500f : 100f);
        num *= (1f - C.myCombatant.myData.mySquad.squadDifficulty) * 0.4f + Mathf.Pow(C.myCombatant.MyLevel, 0.1f) - 1f;
        num /= 0.01f + Mathf.Pow(PriteVan.ScaledTimeSinceFrame(C.myCombatant.myFrames_LastNewShotFired[inHand]), 1.15f);
        return PriteVan.randNum(0, Mathf.RoundToInt(num)) > 0;
    }

    public static bool Decide_Block(Controller_NPC C) {
        // Vetoes include no sight, disabled defense, charging, states other than Base (or Melee
        // with core skill above 1), and charge-sprinting. Without a live melee threat aimed at
        // this combatant, it keeps blocking only if already blocking (0.92 roll) or if it can
        // block bullets under ranged fire. It must also be able to block melee, unless the target
        // is unarmed.
        if (!C.targetInSights || C.disable_Defense || C.myCombatant.myState == StateList.Charging || ((C.myCombatant.myState != StateList.Base && (C.myCombatant.myState != StateList.Melee || ((C.myCombatant.AmUnarmed) ? C.myCombatant.coreSkill_Unarmed : C.myCombatant.coreSkill_Melee) <= 1)) || (C.myCombatant.amSprinting && C.myCombatant.myChargeAction != ChargeAction.NONE) || (((!C.myKillTarget || C.myKillTarget.myState != StateList.Melee || C.myKillTarget.myMeleeTarget != C.myCombatant || C.myKillTarget.inMeleeFinisher) && !((C.myCombatant.amBlocking_Active && PriteVan.RandomChance(0.92f)) || (C.myCombatant.can_BlockBullets && AmUnderRangedAttack(C)))) || (!CanBlockMelee(C.myCombatant, C.myKillTarget) && !((bool)C.myKillTarget && C.myKillTarget.AmUnarmed))))) {
            return false;
        }
        if (C.myCombatant.amBlocking_Active) {
            return true;
        }
        if (C.myCombatant.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield && Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Defensive)) {
            return true;
        }
        // Example at level 10: 20^0.6 is about 6.0, giving 0.06, or 0.15 with a shield or
        // Defensive.
        return PriteVan.RandomChance(Mathf.Pow(C.myCombatant.MyLevel * 2, 0.6f) / ((C.myCombatant.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield || Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Defensive)) ? 40f : 100f));
    }

    /// <summary>
    /// Any one of these suffices: holding an item in hand 0, being able to block with bare hands,
    /// or a shield in hand 1.
    /// </summary>
    public static bool CanBlockMelee(Combatant_Base inDefender, Target_Object inAttacker = null) {
        return inDefender.AmHoldItem(0) || inDefender.can_BlockMeleeWithUnarmed || inDefender.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield;
    }

    /// <summary>
    /// Three 15-frame windows. A ranged target attacked recently, this combatant was attacked
    /// recently, or the claimer's last attack was not its last melee and was recent.
    /// </summary>
    public static bool AmUnderRangedAttack(Controller_Base C) {
        if ((bool)C.myKillTarget && !C.myKillTarget.AmMeleeOrUnarmed && PriteVan.ScaledTimeSinceFrame(C.myKillTarget.myFrame_LastAnyAttack) < 15f) {
            return true;
        }
        if (PriteVan.ScaledTimeSinceFrame(C.myCombatant.myFrame_LastAttackedAttempt) < 15f) {
            return true;
        }
        if ((bool)C.myCombatant.myTargetClaimer && C.myCombatant.myTargetClaimer.lastAttacked != C.myCombatant.myTargetClaimer.lastMelee && PriteVan.ScaledTimeSinceFrame(C.myCombatant.myTargetClaimer.lastAttacked) < 15f) {
            return true;
        }
        return false;
    }

    public static bool Decide_PerfectBlockOrCounter(Controller_Base C) {
        // The decision is the negation of the roll. Example: stunlock hits 3 give 2, and level 21
        // gives 2. 1/2/2 = 0.25 is lerped to 0.8125, and that value goes to RandomChance.
        return !PriteVan.RandomChance(Mathf.Lerp(1f / Mathf.Lerp(C.myOwner.timesHitMelee_Stunlock, 1f, 0.5f) / Mathf.Lerp(C.myOwner.MyLevel, 1f, 0.95f), 1f, 0.75f));
    }

    public static bool Decide_Aim(Controller_Base C) {
        // Needs aim ability, a ranged weapon, engagement, no sprint, priority above -1 and a
        // primary weapon that is not reloading. The value passed is 0.5 for Accurate, otherwise
        // 0.9.
        if (!C.myCombatant.myType_Character.can_Aim || C.myCombatant.AmMeleeOrUnarmed || !C.engageSeenTarget || C.myCombatant.amSprinting || !(C.myPriority > -1f) || C.myCombatant.ReturnUsedWeapon(0).LinkedRanged.AmReloading()) {
            return false;
        }
        return PriteVan.RandomChance(Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Accurate) ? 0.5f : 0.9f);
    }

    public static bool Decide_TargetUseless(Controller_NPC C) {
        // Focused combatants never drop a forgettable target through the 0.12 roll.
        return !C.myKillTarget || C.DecideTargetLooksDead(C.myKillTarget) || (C.myKillTarget.AttackerCanForgetMe(false) && PriteVan.RandomChance(0.12f) && !Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Focused));
    }

    public static bool Decide_ChangeTargetsToMyAttacker(Controller_Base C, Target_Object inTarget, float inChance) {
        // ADD always switches to a new attacker. Focused never switches through the roll. Others
        // switch with inChance, but only when the current target is missing or forgettable.
        if (C.myKillTarget != inTarget) {
            if ((!C.myKillTarget || C.myKillTarget.AttackerCanForgetMe(true)) && (Stats_Manager.HaveBehavior(C.myOwner, BehaviorList.ADD) || (!Stats_Manager.HaveBehavior(C.myOwner, BehaviorList.Focused) && PriteVan.RandomChance(inChance)))) {
                return true;
            }
        }
        return false;
    }

    public static Target_Object Return_UpdateTarget(Target_Object inChar, bool localTargetOnly) {
        // Local-only searches require seeing a valid enemy. Wider searches accept any foe.
        return Return_UpdateTarget(inChar, localTargetOnly, localTargetOnly ? new Combat_Manager.CombatCheckParameter(Combat_Manager.CheckVsParameter_SeeAValidEnemy) : new Combat_Manager.CombatCheckParameter(Combat_Manager.CheckVsParameter_Any));
    }

    /// <summary>
    /// Scratch result shared across all callers, reset at the start of every search.
    /// </summary>
    private static Target_Object checktarget;
    public static Target_Object Return_UpdateTarget(Target_Object inChar, bool localTargetOnly, Combat_Manager.CombatCheckParameter inLocalCheck) {
        checktarget = null;
        if (inChar.HaveEnemiesInRoom()) {
            checktarget = Combat_Manager.ReturnClosestTarget(inChar, inChar.myTransform.position, Combat_Manager.TargetType.Foe, inLocalCheck);
        }
        // With no foe in the room, a wide search picks a random member of player one's squad, when
        // that faction is attackable.
        if (!checktarget && !localTargetOnly && (bool)Controller_Base.PlayerOne && Combat_Manager.FactionIsAttackable(inChar, Controller_Base.PlayerOne)) {
            checktarget = PriteVan.RandomElement(Controller_Base.PlayerOne.myData.mySquad.myRoster).ReturnMyCombatant();
        }
        if (!checktarget && !localTargetOnly && (bool)Controller_Base.PlayerOne && Combat_Manager.FactionIsAttackable(inChar, Controller_Base.PlayerOne)) {
            // The warning fires only when the random squad pick also yields no combatant.
            Debug.LogWarning($"{inChar.name}<color=red> found no targets while in Arean Mode!</color>");
        }
        return checktarget;
    }

    private static Target_Object checktarget_Find;
    public static bool FindNewTargetNearMe(Controller_NPC C) {
        return FindNewTargetNearMe(C, new Combat_Manager.CombatCheckParameter(Combat_Manager.CheckVsParameter_SeeAValidEnemy));
    }

    /// <summary>
    /// Searches locally unless alwaysAware. It returns true whenever a target was found, even one
    /// equal to the current target, for which SetKillTarget changes nothing.
    /// </summary>
    public static bool FindNewTargetNearMe(Controller_NPC C, Combat_Manager.CombatCheckParameter inLocalCheck) {
        checktarget_Find = Return_UpdateTarget(C.myCombatant, !C.alwaysAware, inLocalCheck);
        if (!checktarget_Find) {
            return false;
        }
        SetKillTarget(C, checktarget_Find);
        return true;
    }

    /// <summary>
    /// NPCs only. In Combat alert with no new target, it keeps searching for 300 + level*20 frames
    /// after the last sighting, or else switches to Hunting.
    /// </summary>
    public static void LookAroundForHuntedAndPursuedTargets(Controller_Base C) {
        if (C == null || !C.AmType_NPC()) {
            return;
        }
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Hunting) {
            C.myCombatant.Emote_Hunt(Vector3.zero);
            if (C.CanShowAlert()) {
                C.myCombatant.myPersonalInterface.HuntingEffect();
            }
        }
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat || FindNewTargetNearMe(C as Controller_NPC)) {
            return;
        }
        if (PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastSawTarget, 300 + C.myCombatant.MyLevel * 20) && C.myPrevKillTarget) {
            // The random offset grows with time since the sighting, capped at 10. Example: level 5
            // at 200 frames gives Min(10, 200/100) = 2.
            Vector3 a = PriteVan.randVect(Mathf.Min(10f, PriteVan.ScaledTimeSinceFrame(C.myFrame_LastSawTarget) / (float)(C.myCombatant.MyLevel * 20)));
            a.y = 0f;
            // targetLastLocation is overwritten on success, so repeated calls drift the search
            // point 5 units along the combatant's facing each time.
            Vector3 vector = C.targetLastLocation + C.myCombatant.myTransform.forward * 5f + a;
            vector = Pathfind_Main.ValidatePointAccessibleForCharacter(vector, C.myCombatant, true);
            if (ReturnPointValid(vector)) {
                C.targetLastLocation = vector;
                return;
            }
            // The first fallback tries near itself with a doubled offset. The second picks a
            // random node visible from its refreshed closest node.
            vector = Pathfind_Main.ValidatePointAccessibleForCharacter(C.myCombatant.myTransform.position + a * 2f, C.myCombatant, true);
            if (ReturnPointValid(vector)) {
                C.targetLastLocation = vector;
                return;
            }
            C.myCombatant.AssignClosestNode(true);
            if ((bool)C.myCombatant.myClosestNode && C.myCombatant.myClosestNode.mySeenNodes.Count > 0) {
                Path_Node path_Node = PriteVan.RandomElement(C.myCombatant.myClosestNode.mySeenNodes);
                if ((bool)path_Node) {
                    C.targetLastLocation = path_Node.myPosition;
                }
            }
        } else {
            Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Hunting);
            C.myCombatant.Emote_Hunt(C.targetLastLocation);
        }
    }
    
    /// <summary>
    /// Runs the validity check without the priority and facing tests. The first value passed to
    /// RandomChance: level 11 lerps to 2, giving 0.5.
    /// </summary>
    public static bool Decide_SniperAim(Controller_NPC C, Combatant_Base inTarget) {
        if (!GeneralAttackValidCheck(C, false, false)) {
            return false;
        }
        if (PriteVan.RandomChance(1f / Mathf.Lerp(C.myCombatant.myData.myLevel, 1f, 0.9f))) {
            return false;
        }
        // Time since the target was last sniped feeds the check. At 200 frames the value is 1. At
        // 3200 frames it is 16^0.25 = 2, giving 0.5.
        if (!C.myKillTarget.myType_Combatant || 
            PriteVan.RandomChance(1f / Mathf.Pow(PriteVan.ScaledTimeSinceFrame(C.myKillTarget.myType_Combatant.myFrame_LastSnipedAt) * 0.005f, 0.25f))) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With an active sniper aim, it keeps the kill target equal to the aim target and ensures
    /// aiming. Otherwise, on a pulse tick, it starts a new sniper aim only when every check passes
    /// and the target is outside the 10 box.
    /// </summary>
    public static void RunSniperAim(Controller_NPC C, bool runDecideCheck) {
        if ((bool)C.myCombatant.myPersonalInterface.mySniperAim_Attacker) {
            if (C.myKillTarget != C.myCombatant.myPersonalInterface.mySniperAim_Attacker.myAimTarget) {
                SetKillTarget(C, C.myCombatant.myPersonalInterface.mySniperAim_Attacker.myAimTarget);
            }
            if (!C.myCombatant.myType_Character.amAiming) {
                Combat_Manager.EngageAim(C.myCombatant.myType_Character);
            }
        } else {
            if (!C.IsPulseTime() || !Interface_SniperAim.CanSniperAim(C.myCombatant, C.myKillTarget, false) || !Decide_SniperAim(C, C.myKillTarget.myType_Combatant) || !AI_Wakeup.CheckSeeTarget(C.myCombatant, C.myKillTarget, true) || PriteVan.CheckInBox(C.myCombatant, C.myKillTarget, 10f)) {
                return;
            }
            Interface_SniperAim.NewSniper_Aim(C.myCombatant, C.myKillTarget.myType_Combatant, false);
        }
    }

    /// <summary>
    /// Vetoes cover a non-Base state, a missing or downed or dizzied target, sniper aim, unarmed
    /// range and the arc check. Checks against the rear, or ranged weapons longer than 0.75 times
    /// scale, pass without a roll. Everything else goes through Decide_Attack with inChance as the
    /// multiplier and the validity check on.
    /// </summary>
    public static bool Decide_PistolWhipOrShove(Controller_NPC C, Item_Held inWeapon, float inChance, bool checkAgainstRear = false, float angleRange = 135f) {
        if (C.myCombatant.myState != StateList.Base || !C.myKillTarget || !C.myKillTarget.myType_Combatant || C.myKillTarget.amRagdoll || C.myKillTarget.myState == StateList.Stun || Buffs_Manager.HasBuff(C.myKillTarget.myType_Combatant, Buffs_Manager.BuffEffects.Dizzied) || (bool)C.myOwner.myPersonalInterface.mySniperAim_Attacker || !Combat_Manager.ReturnInRange_Unarmed(C.myCombatant, C.myKillTarget) || !Combat_Manager.ReturnInAttackArc(C.myCombatant, C.myKillTarget, angleRange, checkAgainstRear)) {
            return false;
        }
        if (checkAgainstRear || (C.myCombatant.ReturnUsedWeapon(0).AmRanged && C.myCombatant.ReturnUsedWeapon(0).Length_Full > 0.75f * C.myCombatant.myData.myScale)) {
            return true;
        }
        return Decide_Attack(inWeapon.myStats, C, 0, true, inChance, true);
    }

    public static bool CanAlertAlliesAboutEnemies(Controller_Base C) {
        // Needs to be free of stun, ragdoll and synch, with at least 30 frames since it was last
        // hit.
        return C.myCombatant.myState != StateList.Stun && !C.myCombatant.amRagdoll && !C.myCombatant.amSynched && !PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastHit, 30f);
    }

    public static bool Decide_Cover(Controller_Base C) {
        // Only a ranged primary weapon seeks cover.
        return C.myCombatant.ReturnUsedWeapon(0).AmRanged;
    }

    public static bool Decide_CoverEnd(Controller_Base C) {
        // Cover ends without a target or sight of it, or on a 10 percent roll at pulse time.
        if (!C.myKillTarget || !C.targetInSights || (C.IsPulseTime() && PriteVan.RandomChance(0.1f))) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Cover is useless when missing or when no enemies are in the room, and useful when enemies
    /// exist but there is no target.
    /// </summary>
    public static bool ReturnCoverUseless(Controller_Base C, Cover_Point inCoverPoint) {
        if (!inCoverPoint) {
            return true;
        }
        if (!C.myCombatant.HaveEnemiesInRoom()) {
            return true;
        }
        if (!C.myKillTarget) {
            return false;
        }
        // The vectors are not normalized, so the 0.35 threshold scales with both distances. A
        // target at right angles to the parent's side gives 0 and counts as useless.
        if (Vector3.Dot(C.myKillTarget.myTransform.position - inCoverPoint.myTransform.position, inCoverPoint.myTransform.parent.position - inCoverPoint.myTransform.position) < 0.35f) {
            return true;
        }
        // Cover further counts as useless when the target is more than 15 away.
        return !PriteVan.CheckInRange(C.myCombatant.myTransform.position, C.myKillTarget.myTransform.position, 15f);
    }

    /// <summary>
    /// Leaps need a double pulse tick, a target, Base state and no charge, with sight when
    /// mustSeeTarget is set, and then a living target, free hands, no repository and an
    /// attack-ready hand 0.
    /// </summary>
    public static bool LeapAttacks_Check(Controller_NPC C, bool mustSeeTarget) {
        if (!C.IsPulseTimeDouble() || !C.myKillTarget || C.myCombatant.myState != StateList.Base || C.myCombatant.myChargeAction != ChargeAction.NONE) {
            return false;
        }
        if (mustSeeTarget && (!C.engageSeenTarget || !C.targetInSights)) {
            return false;
        }
        if (C.myKillTarget.AmDead() || !C.myCombatant.ReturnHandsUnrestrained() || ((bool)C.myCombatant.currentRepository || !Combat_Manager.ReturnCanAttack(C.myCombatant, 0))) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The melee target and recheck flag are set right after the leap starts, followed by the
    /// danger flash and voice cues.
    /// </summary>
    public static void LeapAttacks_Action(Controller_NPC C, float inAirtime, JumpAction inAction, Vector3 jumpToPos) {
        C.myOwner.AttemptLeap(jumpToPos, inAirtime, 9999f, inAction);
        C.myOwner.myMeleeTarget = C.myKillTarget;
        C.myOwner.reCheckLeapTarget = true;
        Combat_Manager.DangerAttackFlash(C.myOwner);
        C.myCombatant.PlayVoice(VoiceTypes.BigAttack, 999f);
        C.myCombatant.SpeakChatter(ChatterTypes.Chasing, 999f);
    }

    /// <summary>
    /// Repeating this check during the same charge refreshes the flash and a 120-frame buff and
    /// returns false, so the charge is not restarted.
    /// </summary>
    public static bool Charge_Check(Controller_Base C, ChargeAction inAction) {
        if (C.myCombatant.amSprinting && C.myCombatant.myChargeAction == inAction) {
            Combat_Manager.DangerAttackFlash(C.myCombatant);
            Buffs_Manager.AddBuff(C.myCombatant, Buffs_Manager.BuffEffects.ChargeAttack, 120f);
            return false;
        }
        // Charges cool down for 360 times scale frames after the last sprint attack. A reload grab
        // or sniper aim also blocks them.
        if (!C.engageSeenTarget || !C.targetInSights || !C.myKillTarget || PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastSprintAttack, 360f * C.myOwner.MyScale) || !Charge_CheckConditions(C, C.myKillTarget) || C.myCombatant.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Reload || (bool)C.myCombatant.myPersonalInterface.mySniperAim_Attacker) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Requires Base state, no repository, no active charge and an attack-ready hand 0. With
    /// requireTarget, the target must also lie in range between 4 + own scale and 20.
    /// </summary>
    public static bool Charge_CheckConditions(Controller_Base C, Target_Object inTarget, bool requireTarget = true) {
        if (C.myCombatant.myState != StateList.Base || (requireTarget && !inTarget) || (bool)C.myCombatant.currentRepository || C.myCombatant.myChargeAction != ChargeAction.NONE) {
            return false;
        }
        if (!Combat_Manager.ReturnCanAttack(C.myCombatant, 0)) {
            return false;
        }
        if (requireTarget && !PriteVan.CheckInRange(C.myCombatant, inTarget, 4f + C.myOwner.MyScale, 20f)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Faces the target, or 5 units ahead without one, applies a 300-frame buff and the charge
    /// action, and stamps both sprint-attack frames to the same time. Charge_Check's cooldown reads
    /// that stamp.
    /// </summary>
    public static void Charge_Begin(Controller_Base C, bool angryEmote, ChargeAction inAction) {
        Vector3 a = (bool)C.myKillTarget ? (C.myKillTarget.myTransform.position - C.myCombatant.myTransform.position) : (C.myOwner.myTransform.forward * 5f);
        if (angryEmote) {
            C.myCombatant.Emote_Angry(C.myOwner.Position + a);
        }
        C.myCombatant.FlashColor(Color.red, 10f, 6f);
        C.myCombatant.PlayVoice(VoiceTypes.Angry, 999f);
        C.myCombatant.SpeakChatter(ChatterTypes.Chasing, 999f);
        C.myCombatant.myAnimator.SetFacingGoal(a);
        Buffs_Manager.AddBuff(C.myCombatant, Buffs_Manager.BuffEffects.ChargeAttack, 300f);
        Controller_NPC.AttemptAddOneShot(C, AI_OneShots.OS_BeginSprintForSprintAttack);
        C.myCombatant.SetChargeAttackAction(inAction);
        C.myFrame_SprintAttackStart = (C.myFrame_LastSprintAttack = Game_Manager.timeInSceneScaled);
        if (!C.myOwner.amSprinting) {
            C.myCombatant.ForceOrQueueSprint(true);
        }
    }

    public static bool Decide_Teleport(Controller_NPC C) {
        // Teleporting only needs a target and Base state.
        return (bool)C.myKillTarget && C.myOwner.myState == StateList.Base;
    }

    public static bool Decide_Teleport_Pursue(Controller_NPC C) {
        // Stays put within the 6 box, or within 8 when the target is in sights and camera
        // visibility doesn't favor hiding. It pursues once 500 frames have passed since the last
        // hand-0 attack.
        if (C.myOwner.myState != StateList.Base || (C.targetInSights && (C.myCombatant.seenByCamera || !C.myKillTarget.seenByCamera) && PriteVan.CheckInBox(C.myOwner, C.myKillTarget, 8f)) || PriteVan.CheckInBox(C.myOwner, C.myKillTarget, 6f)) {
            return false;
        }
        return PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrames_LastAttack[0], 500f);
    }

    public static bool Decide_Teleport_Flank(Controller_NPC C) {
        // At 8 or more melee hits before anger it always flanks. Below that, when close or
        // recently attacking, it flanks only from outside the 12 box.
        if (C.myCombatant.timesHitMelee_BeforeAngry < 8 && (PriteVan.CheckInBox(C.myOwner, C.myKillTarget, 7f) || !PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrames_LastAttack[0], 500f))) {
            return !PriteVan.CheckInBox(C.myOwner, C.myKillTarget, 12f);
        }
        return true;
    }

    public static bool Decide_TargetInThrowRange(Controller_NPC C) {
        // Example: scale 1 rules out targets within the 12 box. It also needs the universal and
        // general attack checks, skipping priority.
        if (C.myOwner.AmUnarmed || !C.myKillTarget || !C.engageSeenTarget || PriteVan.CheckInBox(C.myKillTarget, C.myCombatant, 6f * C.myCombatant.myData.myScale * 2f) || !ReturnUniversalAttackConditions(C) || !GeneralAttackValidCheck(C, false, true)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The aim point is written before EnactThrow is called for the given hand.
    /// </summary>
    public static void ThrowWeaponAtTarget(Controller_NPC C, Target_Object inTarget, int hand) {
        C.myCombatant.aim_Final = inTarget.myTransform.position;
        C.myCombatant.EnactThrow(hand);
    }


    /// <summary>
    /// Matched by ReturnComboChance_Miss and ReturnComboChance_ComboHit, which Decide_ComboAttack
    /// takes as its roll.
    /// </summary>
    public delegate bool ComboChance(Controller_Base C, Target_Object inTarget);
}
