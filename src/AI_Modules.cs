/*
 * Holds the behaviour routines that a Controller_NPC runs as modules, each a static method
 * matching the Modules delegate. Each M_ routine first stores itself in debug_LastModule. Most
 * then test whether they still fit the controller's alert status or state, call RemoveModule on
 * themselves when they do not, and only then gate the rest of their work on one of the
 * controller's pulse timers. Routines share state through fields on the controller, such as
 * myKillTarget, targetLastLocation, amMeleePursuing, checkedDestinationForCover and
 * remember_CoverPoint, and through the orders and waypoints on myCombatant. Some routines add
 * others (pursuit after losing sight, sprint modules, one-shots), and WipeTurtleUnfriendlyModules
 * strips the movement ones while cover is held. Movement, attacks and orders themselves are handed
 * to AI_Manager, Pathfind_Main, Combat_Manager and Orders_Manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Has no fields of its own. Every routine works only on the Controller_NPC passed in and on the
/// static managers it calls, so all per-NPC state lives on that controller.
/// </summary>
public class AI_Modules
{
	/// <summary>
	/// Signature shared by every module. A fresh instance is built for each AddModule, RemoveModule
	/// and debug_LastModule use, and in C# two delegates bound to the same static method compare
	/// equal.
	/// </summary>
	public delegate void Modules(Controller_NPC C);

	/// <summary>
	/// Idle roaming: when the NPC is unaware and has nothing queued, it occasionally walks either
	/// to a validated random point a few units away or to a node drawn from its closest node's
	/// myNodeKeys.
	/// </summary>
	public static void M_Wander(Controller_NPC C)
	{
        // Stored before any early return, so the last module entered is visible even on calls that
        // only remove the module or wait for the pulse. Every module below starts the same way.
        C.debug_LastModule = new Modules(M_Wander);
		// Checked on every call, ahead of the pulse gate, so any alert or a disabled-wandering
		// flag removes the module without waiting for the timer.
		if (C.myAlertStatus != AI_Wakeup.AlertStatus.Unaware || C.myCombatant.wanderingDisabled) {
			C.RemoveModule(new Modules(M_Wander));
			return;
		}
        if (!C.IsPulseTime()) { return; }



		// A zero sum means no combat orders, no idle orders and no waypoints, since none of the
		// counts can be negative. More than 240 scaled time units must also have passed since
		// myFrame_LastPositionChangeCheck, and a final 30% roll spreads new wander choices out
		// over pulses.
		if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count + C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count + C.myCombatant.myWaypoints.Count == 0 && PriteVan.ScaledTimeSinceFrame(C.myFrame_LastPositionChangeCheck) > 240f && PriteVan.RandomChance(0.3f)) {

            // Starts as the coin flip. The close-point branch flips it to true when its point
            // fails validation, so the node branch below runs as a fallback in the same call.
            bool decidedClosePosition = PriteVan.RandomChance(0.50f);
            if (decidedClosePosition == false) { // 50% chance to get random close position, else random node
                // The offset is a random facing direction times randNum(30, 100) / 10. For
                // example, a roll of 55 gives 5.5 units, so the candidate sits roughly 3 to 10
                // units from the NPC. Half the collider's x size is passed along with the point.
                Vector3 tempTargetPos = Pathfind_Main.ValidatePointAccessibleForCharacter(C.myCombatant.Position + (PriteVan.randFacingVect() * (PriteVan.randNum(30, 100) / 10f)), C.myCombatant.myCollider.bounds.size.x * 0.5f, 1f);
                // A point that ReturnPointValid rejects creates no path mission here; it only
                // redirects this call to the node branch.
                if (AI_Manager.ReturnPointValid(tempTargetPos)) {
                    Pathfind_Main.CreatePathMission(C.myCombatant, tempTargetPos);
                }
                else { decidedClosePosition = true; }
            }
			// Needs a closest node. Without one no path is made at all, but the walk mode and
			// decision stamp below are still applied.
			if (decidedClosePosition && C.myCombatant.myClosestNode) {
                Path_Node targetNode = PriteVan.RandomElement(C.myCombatant.myClosestNode.myNodeKeys);
                Pathfind_Main.CreatePathMission(C.myCombatant, targetNode.myPosition);
    		}
    		Pathfind_Main.WalkMode(C.myCombatant);
    		// Stamps the decision time in scene-scaled time whenever the outer test passed, even
    		// if no path mission was created.
    		C.myFrame_LastDecision = Game_Manager.timeInSceneScaled;
    	}
	}

    /// <summary>
    /// Trails myFollowTarget while the NPC's front order is a Follow order, letting AI_Manager's
    /// room and door checks take over a pulse when they act.
    /// </summary>
    public static void M_Follow(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_Follow);
        // A missing follow target ends the module at once. This is also how the order check below
        // shuts the module down: it clears the target.
        if (!C.myFollowTarget) {
            C.RemoveModule(new Modules(M_Follow));
            return;
        }

        // No follow steps run while a path lock holds or off the pulse. Past this gate the front
        // order decides: combat orders are looked at first, and idle orders only when there are
        // none. The front order of that list must have the Follow context, or myFollowTarget is
        // cleared and the next call removes the module. The other-room check is skipped when
        // engageSeenTarget is set, and AttemptFollow runs only once myOwner has no waypoints left.
        if (C.myCombatant.pathLock != Pathfind_Main.PathLock.None || !C.IsPulseTime()) { return; }

        // Not supposed to be following anymore
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count + C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0
            || (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Follow)
            || (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0 && (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0 || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].myContext != Orders_Manager.OrderContext.Follow)) )
        { C.myFollowTarget = null; return; }

        // Check if target is in other room
        if (!C.engageSeenTarget && AI_Manager.CheckAndResolve_TargetInOtherRoom(C, C.myFollowTarget)) { return; }

        // Check if we should open a door to reach target
        if (AI_Manager.CheckAndResolve_TargetUseDoor(C, C.myFollowTarget)) { return; }

        // Nothing blocks us to reach target
        // Follow good!
        if (C.myFollowTarget && C.myOwner.myWaypoints.Count == 0) {AI_Manager.AttemptFollow(C, C.myFollowTarget, true);}
    }

    /// <summary>
    /// Plays an idle emote now and then while the NPC is unaware and doing nothing. It has no pulse
    /// gate, so the roll happens on every call.
    /// </summary>
    public static void M_Emotes(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_Emotes);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_Emotes));
            return;
        }
        // The chance per call is 0.001 times Game_Manager.timeScaled, for example 0.1% at a time
        // scale of 1. It applies only in Base state with no waypoints and no orders of either
        // urgency.
        if (C.myCombatant.myState == StateList.Base && C.myCombatant.myWaypoints.Count == 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count + C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0 && PriteVan.RandomChance(0.001f * Game_Manager.timeScaled)) {
            // Passes Vector3.zero when wandering is disabled or on a 50% roll. Otherwise it passes
            // a point about one unit in front of the NPC plus a random offset from randVect(3).
            C.myCombatant.Emote_Idle(C.myCombatant.wanderingDisabled || PriteVan.RandomChance(0.5f) ? Vector3.zero : PriteVan.randVect(3) + C.myCombatant.myTransform.position + C.myCombatant.myTransform.forward);
        }
    }

    /// <summary>
    /// Runs sight-based wake-up checks for any NPC not yet in combat, so it stays active both while
    /// unaware and while hunting.
    /// </summary>
    public static void M_DetectEnemy(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_DetectEnemy);
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_DetectEnemy));
            return;
        }

        // Runs on the regular pulse, and also on the opposite pulse when Cam_Main.currentRoom is
        // the NPC's room. NPCs in the room the camera is on are therefore checked on both timers.
        if (!C.IsPulseTime() && !((Cam_Main.currentRoom == C.myCombatant.myRoom && C.IsPulseTimeOpposite()) )) { return; }

        // Sight checks use the view distance of the NPC's current room.
        if (AI_Wakeup.ReturnCanWakeUp(C.myCombatant, false)) {
            AI_Wakeup.CheckWakeup_Sight(C.myCombatant, C.myCombatant.myRoom.ViewDistance);
        }
    }

    /* Combat Controllers */
    //  Note - This is (and most others are) meant to run on OWNER only

    public static void M_StillSeeMyTarget(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_StillSeeMyTarget);
        // Gated on the double pulse before the alert check, so leaving combat is only noticed on
        // those ticks. On the way out the can-see flag is set false explicitly, so no sighting
        // outlives the module. In combat it is refreshed through the parameterless SetCanSeeTarget
        // call.
        if (!C.IsPulseTimeDouble()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_StillSeeMyTarget));
            C.SetCanSeeTarget(false);
            return;
        }
        C.SetCanSeeTarget();
    }

    /// <summary>
    /// Watches for a combat target that has dropped out of sight and hands the chase to
    /// M_PursueUnseenTarget.
    /// </summary>
    public static void M_DecidePursueUnseenTarget(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_DecidePursueUnseenTarget);
        if (!C.IsPulseTimeOpposite()) { return; }

        // NPCs with alwaysApproachUnseen never need this handoff and drop the module.
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat || C.alwaysApproachUnseen) {
            C.RemoveModule(new Modules(M_DecidePursueUnseenTarget));
            return;
        }

        // Fires when the target is out of sights, a kill target exists, the NPC has no
        // currentRepository, and 120 scaled time units have passed since myFrame_LastSawTarget
        // (the negated NotReached check). The target's current position is saved first, because
        // M_PursueUnseenTarget steers by targetLastLocation and removes itself while myKillTarget
        // is still set.
        if (!C.targetInSights && C.myKillTarget && !C.myCombatant.currentRepository && !PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastSawTarget, 120) ) {
			C.targetLastLocation = C.myKillTarget.myTransform.position;
			AI_TargetClaimer.UnclaimMyTarget(C);
			C.AddModule(new Modules(M_PursueUnseenTarget));
        }
    }

    /// <summary>
    /// Swaps a useless kill target for a nearby one while in combat.
    /// </summary>
    public static void M_RefreshTarget(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_RefreshTarget);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_RefreshTarget));
            return;
        }
        if (!C.IsPulseTimeSlow_BotsDouble()) { return; }

        // ForceChangeKillTarget gets the first say. Only when it returns false is the current
        // target judged with Decide_TargetUseless, and a useless target triggers a search near
        // this NPC.
        if (!C.ForceChangeKillTarget() && AI_Manager.Decide_TargetUseless(C)) {
            AI_Manager.FindNewTargetNearMe(C);
        }
    }

    /// <summary>
    /// Search behaviour for the Hunting alert state. It picks a random spawn location in the
    /// current room, or for Hunter NPCs the last standing position of the foe closest to that
    /// point, and paths there.
    /// </summary>
    public static void M_HuntEnemy(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_HuntEnemy);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Hunting) {
            C.RemoveModule(new Modules(M_HuntEnemy));
            return;
        }
        // A front combat order with any context other than Kill takes priority, so hunting waits
        // until that order is gone.
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Kill) { return; }

        // Only an idle NPC (Base state, no waypoints) starts a search, and then only on a 5% roll
        // per call, since this module has no pulse gate.
        if (C.myCombatant.myState == StateList.Base && C.myCombatant.myWaypoints.Count == 0 && PriteVan.RandomChance(0.05f)) {

            // Pick point in room to search
            Vector3 checkPoint = PriteVan.RandomElement(C.myCombatant.myRoom.mySpawnLocations);

            // Hunter Behavior
            if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Hunter)) {
                // Hunter behaviour turns the random search point into a real target. The closest
                // foe to that point becomes the kill target, and its lastStandPos replaces the
                // search point when one is found.
                AI_Manager.SetKillTarget(C, Combat_Manager.ReturnClosestTarget(C.myCombatant, checkPoint, Combat_Manager.TargetType.Foe, Combat_Manager.CheckVsParameter_Any));
                if (C.myKillTarget) { checkPoint = C.myKillTarget.lastStandPos; }
            }

            // A true result means the point needs a door and AI_Manager has dealt with it, so no
            // hunting path is created this time.
            if (!AI_Manager.CheckAndResolve_PointUnreachableWithoutDoor(C, checkPoint)) {
                Pathfind_Main.CreatePathMission(C.myCombatant, checkPoint, Pathfind_Main.PathPurpose.Hunting);
			    // Resetting this lets M_HoldCover look for cover once along the new route.
			    C.checkedDestinationForCover = false;
            }

			// Needs at least two waypoints so there is a segment to shorten. The last two are read
			// from the end of the list.
			if (C.myCombatant.myWaypoints.Count >= 2) {
                Vector3 wp1 = C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint;
                Vector3 wp2 = C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 2].myPoint;
                // Pulls the final waypoint back along the last segment: wp2 + (wp1 - wp2) * t,
                // with t from randNum(25, 100) / 100. For example, wp2 at (0,0,0), wp1 at (8,0,0)
                // and a roll of 50 give (4,0,0), so the NPC stops between a quarter of the way and
                // all of the way along.
                C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint = wp2 + ((wp1 - wp2) * ((float)PriteVan.randNum(25, 100) / 100f));

                // Possible Runner runs
                if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Runner)) { Controller_NPC.AssignSprintModules(C); }

                // Haven't seen our target in a while - be careful and walk
                if ( !PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastSawTarget, 1200) ) { Pathfind_Main.WalkMode(C.myCombatant); }
            }
        }
    }

    /// <summary>
    /// Lets a hunting NPC drop back to Unaware over time.
    /// </summary>
    public static void M_GiveUpHuntEnemy(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_GiveUpHuntEnemy);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Hunting) {
            C.RemoveModule(new Modules(M_GiveUpHuntEnemy));
            return;
        }

        // Give up!
        if (C.IsPulseTimeOpposite() && C.myCombatant.myState == StateList.Base && PriteVan.ScaledTimerFrameReached(C.myFrame_ChangedAlert, 600f)) {

			// Checked only on the opposite pulse, in Base state, once 600 scaled time units have
			// passed since myFrame_ChangedAlert. A front combat order with the Flee context hits
			// the empty branch and keeps the NPC hunting. Otherwise a 15% roll per check resets
			// the alert.
			if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext == Orders_Manager.OrderContext.Flee) {

			} else if (PriteVan.RandomChance(0.15f)) {
				Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Unaware);
			}
        }
    }

    /// <summary>
    /// Chases the last known location of a lost target during combat. It acts only once
    /// myKillTarget is empty; a fresh kill target or leaving combat removes the module.
    /// </summary>
    public static void M_PursueUnseenTarget(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_PursueUnseenTarget);
        if (C.myKillTarget || C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_PursueUnseenTarget));
            return;
        }

        // A front combat order that is not a Kill order overrides the chase. The NPC steps down to
        // Hunting unless alwaysAware, and this call ends.
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Kill) {
            if (!C.alwaysAware) {Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Hunting);}
            return;
        }

		// Fresh pathing happens only when there are no waypoints and no remembered cover point to
		// return to.
		if (C.myCombatant.myWaypoints.Count == 0 && !C.remember_CoverPoint) {

			// When targetLastLocation equals Vector3.zero, Return_UpdateTarget is asked for a
			// target. With none, the NPC goes to Hunting. An alwaysAware NPC takes the result
			// straight as its kill target, which removes this module on the next call. Otherwise
			// only the target's position is stored, and the path is made on the next call.
			if (C.targetLastLocation == Vector3.zero) {
				Target_Object bestLastKnowTarg = AI_Manager.Return_UpdateTarget(C.myCombatant, !C.alwaysAware);
				if (!bestLastKnowTarg) {
					Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Hunting);
					return;
				}
				if (C.alwaysAware && bestLastKnowTarg) {
					AI_Manager.SetKillTarget(C, bestLastKnowTarg);
					return;
				}
				C.targetLastLocation = bestLastKnowTarg.myTransform.position;
				return;
			}

	        // Unless door handling takes over, a Hunting-purpose path is made to the stored
	        // location. The sprint starts either way.
	        if (!AI_Manager.CheckAndResolve_PointUnreachableWithoutDoor(C, C.targetLastLocation)) {
	            Pathfind_Main.CreatePathMission(C.myCombatant, C.targetLastLocation, Pathfind_Main.PathPurpose.Hunting);
	        }
	        C.myCombatant.BeginSprint();


        } else if (C.myCombatant.myWaypoints.Count == 1 && PriteVan.ScaledTimerFrameReached(C.myFrame_LastSawTarget, 600f)) {     // Have our search group wander a bit

            // Reached when one waypoint is left and 600 scaled time units have passed since the
            // target was last seen. The NPC gives up the direct chase, drops to Hunting, and may
            // emote toward targetLastLocation.
            Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Hunting);
            if (C.DoBehavior_CombatEmotes()) { C.myCombatant.Emote_Hunt(C.targetLastLocation); }
        }
    }

    /// <summary>
    /// Moves a combat NPC toward its kill target in one of two ways: a short melee pursuit waypoint
    /// aimed ahead of a moving target, or AI_Manager.ApproachTarget on timed position updates. It
    /// also drops a door path that is no longer needed.
    /// </summary>
    public static void M_ApproachEnemy(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_ApproachEnemy);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_ApproachEnemy));
            return;
        }

        // Early exits run in this order: a path lock; an owner state other than Base or Cover
        // (unless the combatant is in a looping emote) or no kill target; the issued-order special
        // case; then a cover point, a locked target controller, or a path purpose other than None
        // or Hunting.
        if (C.myCombatant.pathLock != Pathfind_Main.PathLock.None) { return; }
        // In the special case, && binds tighter than ||. It returns when the front combat order is
        // not interruptable and not Kill. The exceptions are a Follow order while the owner is
        // seen by the camera, or a Defend order while the target is in sights and the path purpose
        // is not Defend. It also returns for player squads whose target's controller reports
        // PlayerSquadWillApproachMe false with no Kill order in front, and when the target's
        // cutscene disables actors and player.
        if (!(C.myOwner.myState == StateList.Base || C.myOwner.myState == StateList.Cover || C.myCombatant.InLoopingEmote()) || !C.myKillTarget ) { return; }

        // Special Case - Issued Orders
		if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && !C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].combatInterruptable
            && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Kill
            && ((C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Follow || !C.myOwner.seenByCamera)
                && (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Defend || C.myCombatant.myPathfindPurpose == Pathfind_Main.PathPurpose.Defend || !C.targetInSights))
            || (Squad_Main.AmPlayerSquad(C.myOwner.MySquad) && !C.myKillTarget.myController.PlayerSquadWillApproachMe() && (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0 || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Kill))
            || (C.myKillTarget.myCutscene && C.myKillTarget.myCutscene.DisableControls == Cutscene.DisableControlsList.ActorsAndPlayer) ) { return; }

        if (C.myCombatant.myCoverPoint || (C.myKillTarget.HaveController() && C.myKillTarget.myController.AmLocked())
            || (C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None && C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.Hunting) ) { return; }


        // With engageSeenTarget set, the other-room check is skipped. Otherwise a target in
        // another room is handed to AI_Manager, and nothing runs until the door-path drop. A door
        // to open likewise ends the approach work. Without alwaysApproachUnseen, engageSeenTarget
        // or any combat order, the NPC holds position.
        if (C.engageSeenTarget || !AI_Manager.CheckAndResolve_TargetInOtherRoom(C, C.myKillTarget)) {
	        if (!AI_Manager.CheckAndResolve_TargetUseDoor(C, C.myKillTarget) && (C.alwaysApproachUnseen || C.engageSeenTarget || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0)) {

                bool startedMeleePursuit = false;
                // Melee pursuit needs a standing target in sights and noMeleePursue off, and bots
                // also skip it against am_Flankable targets. The two must share a closest node, or
                // the target's node must be in the owner's mySeenNodes.
                if (!C.myKillTarget.amRagdoll && C.targetInSights && !C.myCombatant.noMeleePursue) {
                    if (!C.AmType_Bot() || !C.myKillTarget.am_Flankable) {
                        if (C.myKillTarget.myClosestNode == C.myOwner.myClosestNode
                        || (C.myKillTarget.myClosestNode && C.myOwner.myClosestNode && C.myOwner.myClosestNode.mySeenNodes.Contains(C.myKillTarget.myClosestNode))
                        ) {
                            // Either a swing approach is already claimed, or every one of these
                            // holds: the NPC is melee, unarmed or charging; the target is on the
                            // floor, steering and moving faster than 0.1 units per second (squared
                            // speed above 0.01); there is at most one unlocked waypoint; the state
                            // is Base; the target is within the 14-unit box but outside a box of 3
                            // times its scale.
                            if (C.amApproachingToSwing || ((C.myCombatant.AmMeleeOrUnarmed || C.myCombatant.myChargeAction != ChargeAction.NONE) && C.myKillTarget.amTouchingFloor && (C.myCombatant.myWaypoints.Count == 0 || (C.myCombatant.myWaypoints.Count == 1 && !C.myCombatant.myWaypoints[0].amLocked)) && C.myCombatant.myState == StateList.Base && C.myKillTarget.myControllerDirection != Vector3.zero
                            && C.myKillTarget.myRigidbody.velocity.sqrMagnitude > 0.01f && PriteVan.CheckInBox(C.myCombatant.Position, C.myKillTarget.Position, 14f) && !PriteVan.CheckInBox(C.myCombatant.Position, C.myKillTarget.Position, C.myKillTarget.MyScale * 1.5f * 2))) {

                                // Cleared first so the pursuit waypoint replaces the current
                                // route.
                                Pathfind_Main.ClearWaypointsAndTarget(C.myCombatant);

                                // The base point is Lerp(target, self, speed² / 10 * min(9,
                                // myMeleeRank)), and Lerp clamps the factor to 0..1. For example,
                                // a target at speed 2 (squared 4) with rank 1 gives 0.4, which is
                                // 40% of the way back toward this NPC. Rank 0 gives the target's
                                // own position. Rank 3 gives 1.2, clamped to this NPC's position,
                                // so higher ranks hold further back.
                                Vector3 tempPos = Vector3.Lerp(C.myKillTarget.Position, C.myCombatant.Position, C.myKillTarget.myRigidbody.velocity.sqrMagnitude / 10 * Mathf.Min(9, C.myMeleeRank));
                                // Mindless NPCs use the straight vector to the target. Others lerp
                                // from that vector toward a velocity mix (90% own, 10% target).
                                // The lerp factor is the dot of the target's velocity with the
                                // to-target vector, clamped to 0..1. A target moving away
                                // therefore shifts the offset toward the velocities, while one
                                // standing still or closing keeps the straight vector.
                                Vector3 directionOffset = C.myCombatant.am_Mindless ? C.myKillTarget.Position - C.myCombatant.Position : Vector3.Lerp((C.myKillTarget.Position - C.myCombatant.Position), Vector3.Lerp(C.myOwner.myRigidbody.velocity, C.myKillTarget.myRigidbody.velocity, 0.1f), Vector3.Dot(C.myKillTarget.myRigidbody.velocity, (C.myKillTarget.Position - C.myCombatant.Position)));

                                // The offset is added to the base point. For a mindless rank-0 NPC
                                // this puts the waypoint past the target by the NPC's own distance
                                // to it, for example 4 units beyond a target 4 units away.
                                tempPos += directionOffset;
                                Pathfind_Main.AddWaypointAt(C.myCombatant, tempPos, 0, false);

                                // Yellow debug rays, kept for 0.1 seconds, draw a marker above the
                                // owner and a line from it to the chosen point.
                                Debug.DrawRay(C.myOwner.Position, Vector3.up * 6, Color.yellow, 0.1f);
                                Debug.DrawRay(C.myOwner.Position + Vector3.up * 6, tempPos - (C.myOwner.Position + Vector3.up * 6), Color.yellow, 0.1f);
                                // Both flags mark that pursuit happened. The local one skips the
                                // timed update below for this call, and amMeleePursuing forces
                                // that update on the next call that does not pursue.
                                C.amMeleePursuing = true;
                                startedMeleePursuit = true;
                            }
                        }
                    }
                }

                // Timed repositioning runs when no pursuit started this call and one of these
                // holds: a pursuit ran last time; 240 scaled time units have passed since
                // myFrame_LastPositionChangeCheck; or any time has passed and
                // ReturnMustUpdatePosition agrees, checked only for bots or on the double pulse.
                if (!startedMeleePursuit && (C.amMeleePursuing || !PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastPositionChangeCheck, 240f)
                || (PriteVan.ScaledTimeSinceFrame(C.myFrame_LastPositionChangeCheck) > 0f && (C.AmType_Bot() || C.IsPulseTimeDouble()) && AI_Manager.ReturnMustUpdatePosition(C)))) {
                    // Targets with ConsiderForAttack are approached when coming out of a pursuit
                    // or when CheckUpdateCombatPosition agrees. Other targets send the NPC toward
                    // a random sniper node in the target's room, if that room has any.
                    if (C.myKillTarget.ConsiderForAttack) {
                        if (C.amMeleePursuing || AI_Manager.CheckUpdateCombatPosition(C)) { AI_Manager.ApproachTarget(C); }
                    } else { // A target that won't be considered for use in combat - Move up towards their "Sniper" nodes
                        if (C.myKillTarget.myRoom.mySniperNodes.Length > 0) { Pathfind_Main.CreatePathMission(C.myCombatant, PriteVan.RandomElement(C.myKillTarget.myRoom.mySniperNodes)); }
                    }
                    // Restarts the 240-unit timer and clears the pursuit flag, so each pursuit is
                    // followed by one forced update before the timer rules again.
                    C.myFrame_LastPositionChangeCheck = Game_Manager.timeInSceneScaled;
                    C.amMeleePursuing = false;
                }
            }
        }

        // Drop the door path when the target is reachable in this room without it
        if (C.myCombatant.AmDoorPath_Approaching() && !C.myKillTarget.AmDoorPath_Inside() && C.myCombatant.myWaypoints.Count > 0 && C.myKillTarget.myRoom == C.myCombatant.myRoom && Pathfind_Main.ConfirmNodeReachableWithoutDoor(C.myCombatant.myClosestNode, C.myKillTarget.myClosestNode) ) { C.myCombatant.ResetWaypoints(); }

        // Runs unless one of the early returns at the top fired, turning melee or unarmed owners
        // to face their target on each pulse.
        if (C.myOwner.AmMeleeOrUnarmed && C.IsPulseTime())  {   C.myOwner.myAnimator.SetFaceTarget(); }
    }

    /// <summary>
    /// Starts sprinting for an alerted NPC walking a route of its own: it must have waypoints, no
    /// orders, no current sprint, and ReturnSprintConditions must be true. Sprint handling is added
    /// through Controller_NPC.AssignSprintModules.
    /// </summary>
    public static void M_SprintController(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SprintController);

        if (!C.IsPulseTimeOpposite()) { return; }

        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_SprintController));
            return;
        }
        if (!C.myCombatant.amSprinting && C.myCombatant.myWaypoints.Count > 0 && (!C.myCombatant.HasOrders() ) && AI_Manager.ReturnSprintConditions(C) ) {
            Controller_NPC.AssignSprintModules(C);
        }
    }

    /// <summary>
    /// Ends a running sprint when the chase no longer calls for it, and voices chase chatter.
    /// Removes itself as soon as the combatant stops sprinting.
    /// </summary>
    public static void M_SprintEnder(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SprintEnder);

        if (!C.myCombatant.amSprinting) {
            C.RemoveModule(new Modules(M_SprintEnder));
            return;
        }

        // On the opposite pulse, the sprint is cancelled when the remaining path is under 2 units
        // for Runner NPCs or under 6 for others. One of these must also hold: the NPC is unaware,
        // or it is out of combat without Runner behaviour, or its target is a combatant that is
        // not sprinting. The middle && binds before the || that follows it.
        if (C.IsPulseTimeOpposite()) {
            // Give up on combat
            if ((C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat && !Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Runner)
                || (C.myKillTarget && C.myKillTarget.myType_Combatant && !C.myKillTarget.myType_Combatant.amSprinting)))
                && Pathfind_Main.ReturnWaypointsDistance(C.myCombatant) < (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Runner) ? 2 : 6) ) {
                C.myCombatant.CancelSprint();
                return;
            }
        }

        // While the kill target's animator moveSpeed is above 3, each pulse offers Chasing chatter
        // with 0.05 passed as its chance.
        if (C.myKillTarget && C.IsPulseTime() && C.myKillTarget.myAnimator.moveSpeed > 3f ) {            
			C.myCombatant.SpeakChatter(ChatterTypes.Chasing, 0.05f);
 		}
    }

    /// <summary>
    /// Finishes the charge sprints. Steamroll ends once the route and combat orders run out,
    /// Bullrush ends on a timer, and a plain or grapple dash ends near the target, sometimes with a
    /// dash attack.
    /// </summary>
    public static void M_SprintEnder_Charge(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SprintEnder_Charge);

        if (!C.myCombatant.amSprinting) {
            C.RemoveModule(new Modules(M_SprintEnder_Charge));
            return;
        }

        // Steamroll
        if (C.myCombatant.myChargeAction == ChargeAction.Steamroll) {
            // Steamroll ends only when no waypoints and no combat orders are left. The NPC then
            // queues a celebrate one-shot, clears the dash attack, stops sprinting and goes
            // ragdoll, in that order.
            if (C.myCombatant.myWaypoints.Count + C.myCombatant.myOrders_Combat.Count == 0) {
                Controller_NPC.AttemptAddOneShot(C, new AI_OneShots.OneShots(AI_OneShots.OS_Celebrate));

                Combat_Manager.ClearDashAttack(C);
                C.myCombatant.CancelSprint();
                C.myCombatant.ApplyRagdoll();
                return;
            }
        }
        // Bullrush
        else if (C.myCombatant.myChargeAction == ChargeAction.Bullrush) {

            // nearByTarget is false when there is no kill target. Near a target, the Bullrush ends
            // 360 scaled time units after myFrame_SprintAttackStart; otherwise it ends after 240.
            bool nearByTarget = C.myKillTarget && PriteVan.CheckInRange(C.myCombatant.myTransform.position, C.myKillTarget.myTransform.position, 5f);

            if (PriteVan.ScaledTimerFrameReached(C.myFrame_SprintAttackStart, nearByTarget ? 360f : 240f )) {    // Since we're doing a free dash attack we shouldn't endure for too long, but it has to not be too short either
                Combat_Manager.ClearDashAttack(C);
                C.myCombatant.CancelSprint();
            }
        }
        // Dash attack
        else if (C.myKillTarget) {
			// Nothing happens beyond 4 units. Within 4 units the sprint is always cancelled, after
			// an optional dash attack.
			if (PriteVan.CheckInRange(C.myCombatant.myTransform.position, C.myKillTarget.myTransform.position, 4f)) {
                // Attacks in two cases. The first is when the action is NONE or Grapple and the
                // NPC is not facing the target. The second is when the action is NONE, the sprint
                // is at least 30 scaled time units old, the NPC faces the target, and either
                // RandomChance(0.25 + 0.75 / MyLevel) fails or the DashAttacker trait is present.
                // At level 1 that chance is 1.0, so only DashAttacker attacks; at level 3 it is
                // 0.5, a 50% attack chance.
                if ( (C.myCombatant.myChargeAction == ChargeAction.NONE || C.myCombatant.myChargeAction == ChargeAction.Grapple) && !AmFacingTargetForDashAttack(C)
                    || (C.myCombatant.myChargeAction == ChargeAction.NONE && PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrame_Sprint, 30f) && (!PriteVan.RandomChance(0.25f + 0.75f / C.myCombatant.MyLevel) || Stats_Manager.HaveTrait(C.myCombatant, TraitList.DashAttacker)) && AmFacingTargetForDashAttack(C))) {
					Combat_Manager.EngageAttack(C.myCombatant, 0, true);
				}
				C.myCombatant.CancelSprint();
			}
		} else { C.myCombatant.CancelSprint(); }
    }

    /// <summary>
    /// True when the forward vector is within 60 degrees of the direction to the kill target, since
    /// a dot of 0.5 between unit vectors is cos 60°. Its caller reaches it only inside the branch
    /// where myKillTarget is set.
    /// </summary>
    static bool AmFacingTargetForDashAttack(Controller_Base C) {
        return Vector3.Dot(C.myCombatant.myTransform.forward, (C.myKillTarget.myTransform.position - C.myCombatant.myTransform.position).normalized) >= 0.50f;
    }

    /// <summary>
    /// Adds a short random side step for a combat NPC standing idle against a seen target.
    /// </summary>
    public static void M_CombatSidestep(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_CombatSidestep);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_CombatSidestep));
            return;
        }

        // Needs the pulse, a seen kill target, no waypoints, no cover point, Base state, no
        // sprint, mySniperAim_Attacker unset and no combat orders.
        if (!C.IsPulseTime() || !C.engageSeenTarget || !C.myKillTarget || C.myCombatant.myWaypoints.Count > 0 || C.myCombatant.myCoverPoint || C.myCombatant.myState != StateList.Base|| C.myCombatant.amSprinting
            || C.myCombatant.myPersonalInterface.mySniperAim_Attacker || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0) { return; }

        // Without HotFoot behaviour, the step is skipped on a 30% roll for melee or unarmed NPCs
        // and on a 50% roll for others. HotFoot NPCs never skip.
        if (PriteVan.RandomChance(C.myCombatant.AmMeleeOrUnarmed ? 0.3f : 0.5f) && !Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.HotFoot)) {return;}
        Vector3 sideVect = C.myCombatant.myTransform.right * (PriteVan.RandomChance(0.5f) ? -1f : 1f);
        // The side distance is randNum(0.5, 2) units to the right or left, chosen by a coin flip.
        sideVect *= PriteVan.randNum(0.5f, 2f);

        Vector3 checkSideVect = C.myCombatant.myTransform.position + sideVect; 
        // CheckWaypointAccesible takes the point by ref and may move it, and an inaccessible point
        // ends the call with no step. After a successful step, DecideWalk is asked once here and a
        // second time below for NPCs without HotFoot.
        if (AI_Manager.CheckWaypointAccesible(C, ref checkSideVect)) 
        { Pathfind_Main.AddWaypoint(C.myCombatant, checkSideVect); if (C.DecideWalk()) { Pathfind_Main.WalkMode(C.myCombatant); } }
        else {return;}

        if (!Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.HotFoot) && C.DecideWalk()) { Pathfind_Main.WalkMode(C.myCombatant); }
    }

    /* Target Attacking */

    public static void M_AttackTarget_Ranged(Controller_NPC C)
    {
        // Fires the ranged weapons in combat when the attack checks pass and there is no charge
        // action.
        C.debug_LastModule = new Modules(M_AttackTarget_Ranged);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_AttackTarget_Ranged));
            return;
        }

        if (!AI_Manager.ReturnUniversalAttackConditions(C)) { return; }

        if (!AI_Manager.GeneralAttackValidCheck(C)) { return; }
        if (C.myCombatant.myChargeAction != ChargeAction.NONE) { return; }


        // If we can decide to auto-fire or "rapidfire" (same powered shot meant like a magnum)
        if (AI_Manager.Decide_AutoFire(C.myCombatant.ReturnUsedWeapon(0), C) || AI_Manager.Decide_Attack(C.myCombatant.ReturnUsedWeapon(0), C)) {
        	   // Either an auto-fire decision or a normal attack decision for slot 0 fires slot 0
        	   // and then slot 1 in the same call, and sets both decideRapidFire flags. When
        	   // neither decides, both flags are cleared.
        	   Combat_Manager.EngageAttack(C.myCombatant, 0);
                        
        	   // Experimental - Dual wield two shot weapons at once
            Combat_Manager.EngageAttack(C.myCombatant, 1);
            C.decideRapidFire[0] = C.decideRapidFire[1] = true;
        } else { C.decideRapidFire[0] = C.decideRapidFire[1] = false; }
            
        // Rarely battle cry (if we have time...)
        if (C.IsPulseTimeSlow() && !C.myCombatant.amSprinting && C.engageSeenTarget) {C.myCombatant.SpeakChatter((C.myAttackerRank > Stage_Manager.CurrentDifficultyInt) ? ChatterTypes.Wakeup : ChatterTypes.Taunt, 0.15f);}
    }

    /// <summary>
    /// Handles melee attacks in combat, including claiming the single melee-approach slot on the
    /// target's AI_TargetClaimer.
    /// </summary>
    public static void M_AttackTarget_H2H(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_AttackTarget_H2H);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_AttackTarget_H2H));
            return;
        }
    

        // Runs every call with no pulse gate, after the shared attack conditions.
        if (!AI_Manager.ReturnUniversalAttackConditions(C)) { return; }

        // An NPC already approaching to swing gives the slot up in two cases: another controller
        // now holds AttackerClosingForMelee, or, on a pulse, 120 scaled time units have passed
        // since the claim while the NPC is still outside a 3-unit box around the target.
        if (C.amApproachingToSwing) {
            if (C.myKillTarget.myTargetClaimer.AttackerClosingForMelee != C || (C.IsPulseTime() && PriteVan.ScaledTimerFrameReached(C.myKillTarget.myTargetClaimer.lastApproachForMelee, 120f) && !PriteVan.CheckInBox(C.myCombatant.Position, C.myKillTarget.Position, 3f)) ) {
                // Clears the slot on the target claimer as well as this NPC's own flag.
                C.myKillTarget.myTargetClaimer.AttackerClosingForMelee = null;
                C.amApproachingToSwing = false;
            }
        } else if (C.myOwner.AmMeleeOrUnarmed && !C.amApproachingToSwing && !C.myCombatant.am_Mindless && C.myKillTarget.myType_Combatant
        && !Game_Manager.Check_NoMeleeRushAtPlayer(C.myKillTarget) && C.myAttackerRank >= C.myKillTarget.myTargetClaimer.myAllowedMeleeAttackerCount
        && C.myKillTarget.myTargetClaimer.ReadyForMeleeApproach() && PriteVan.RandomChance(0.3f)) {
            // Reached when the NPC is melee or unarmed and not mindless, the target is a combatant
            // with no no-melee-rush rule, myAttackerRank is at least myAllowedMeleeAttackerCount,
            // the claimer is ReadyForMeleeApproach, and a 30% roll passes.
            AI_TargetClaimer targetClaimer = C.myKillTarget.myTargetClaimer;

            // Stamps the claim time that the release check above measures its 120 units from.
            targetClaimer.lastApproachForMelee = Game_Manager.timeInSceneScaled;
            targetClaimer.AttackerClosingForMelee = C;

            C.amApproachingToSwing = true;
            C.meleeApproach = true;
            // Both ranks drop to 0, which also makes M_ApproachEnemy's pursuit base point sit on
            // the target itself.
            C.myAttackerRank = C.myMeleeRank = 0;
            // The first melee claimant, if any, loses meleeApproach. When it is not melee
            // pursuing, CheckUpdateCombatPosition is run with this controller.
            if (targetClaimer.myMeleeClaimants.Count > 0 && targetClaimer.myMeleeClaimants[0] != null) {
                targetClaimer.myMeleeClaimants[0].meleeApproach = false;// If we demote the other person we want to make sure they know it....
                if (!targetClaimer.myMeleeClaimants[0].amMeleePursuing) {AI_Manager.CheckUpdateCombatPosition(C);}
            }
        }



        // General validity is checked after the claim logic, so claims update even on calls that
        // do not attack.
        if (!AI_Manager.GeneralAttackValidCheck(C)) { return; }
      
        if (AI_Manager.Decide_Attack(C.myCombatant.ReturnUsedWeapon(0), C, 0, true)) {
            // The third argument is true on a 40% roll for melee or unarmed NPCs, and false
            // otherwise.
            Combat_Manager.EngageAttack(C.myCombatant, 0, C.myCombatant.AmMeleeOrUnarmed && PriteVan.RandomChance(0.4f));
        }
        // Melee decisions always clear both rapid-fire flags. The battle cry after this runs only
        // on the slow pulse, and picks Wakeup chatter when myAttackerRank exceeds
        // Stage_Manager.CurrentDifficultyInt, Taunt otherwise.
        C.decideRapidFire[0] = C.decideRapidFire[1] = false;

        // Rarely battle cry (if we have time...)
        if (C.IsPulseTimeSlow() && !C.myCombatant.amSprinting && C.engageSeenTarget) {C.myCombatant.SpeakChatter((C.myAttackerRank > Stage_Manager.CurrentDifficultyInt) ? ChatterTypes.Wakeup : ChatterTypes.Taunt, 0.15f);}
    }

    /// <summary>
    /// Starts and stops aiming on the double pulse while in combat.
    /// </summary>
    public static void M_AimGun(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_AimGun);

        if (!C.IsPulseTimeDouble()) { return; }

        // Give up
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_AimGun));
            return;
        }

        // Attempt to start aiming
        if (!C.myCombatant.myType_Character.amAiming) {
            // Aiming starts only when Decide_Aim wants to aim and ReturnCanAim allows it.
            if (AI_Manager.Decide_Aim(C) && Combat_Manager.ReturnCanAim(C.myCombatant)) {
                Combat_Manager.EngageAim(C.myCombatant.myType_Character);
            }
        }
        // Decide to quit aiming
        else {
            // A sniper-aim attacker keeps aiming. Otherwise aiming stops when there is no seen
            // target or no kill target. It can also stop while moving along waypoints without
            // can_AimAndMove, on a roll of 0.3 times Game_Manager.timeInSceneScaled.
            if (!C.myCombatant.myPersonalInterface.mySniperAim_Attacker && (!C.engageSeenTarget || !C.myKillTarget || (C.myCombatant.myWaypoints.Count > 0 && !C.myCombatant.can_AimAndMove && PriteVan.RandomChance(0.3f * Game_Manager.timeInSceneScaled)) )) {
                Combat_Manager.CancelAim(C.myCombatant.myType_Character);
            }
        }
    }

    /* Special Things NPCs Can Do */

    public static void M_Block(Controller_NPC C)
    {
        // Evaluated every call with no pulse gate. Decide_Block raises a block, and when it says
        // no, an active block is ended.
        C.debug_LastModule = new Modules(M_Block);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Block));
            return;
        }

            if (AI_Manager.Decide_Block(C)) {
                Combat_Manager.EngageBlock(C.myCombatant, false);
            }
            else if (C.myCombatant.amBlocking_Active) {
                Combat_Manager.EndBlock(C.myCombatant);
            }
    }

    /// <summary>
    /// Throws the item from the thrown slot in combat once the cooldown, range and friendly-fire
    /// checks pass.
    /// </summary>
    public static void M_ThrowGrenade(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_ThrowGrenade);

        // With no thrown item, the module removes itself.
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat || !C.myCombatant.ReturnThrown_Item()) {
            C.RemoveModule(new Modules(M_ThrowGrenade));
            return;
        }

        // After these gates, the throw needs 180 + 3000 / myAmmoMax scaled time units since
        // myFrames_LastAttack[2], for example 480 for an ammo max of 10. GrenadeLover behaviour
        // skips this cooldown.
        if (!C.IsPulseTime() || !AI_Manager.ReturnUniversalAttackConditions(C) || !AI_Manager.GeneralAttackValidCheck(C, false))  { return; }

        // Check throwing position
        if (PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrames_LastAttack[2], 180 + (3000 / C.myCombatant.ReturnThrown_Item().myAmmoMax) ) && !Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.GrenadeLover)) { return; }
        // Items with a range above 4 are not thrown at a target within 4 units.
        if (C.myCombatant.ReturnThrown_Item().myStats.Range > 4f && PriteVan.CheckInRange(C.myCombatant, C.myKillTarget, 4f)) { return; }

        // Explosive frag grenade adjustments
        if (C.myCombatant.ReturnThrown_Item().myData.myAmmoData.explodeTime > 0f && !C.myCombatant.ReturnThrown_Item().myData.myAmmoData.becomeDebrisOnHit) {
            // Timed explosives that do not become debris on hit use a distance window from Range -
            // 3 to Range + 2. With Range 12, the target must be beyond 9 units and within 14.
            if (PriteVan.CheckInRange(C.myCombatant, C.myKillTarget, C.myCombatant.ReturnThrown_Item().myStats.Range - 3f)) {return;}
            if (!PriteVan.CheckInRange(C.myCombatant, C.myKillTarget, C.myCombatant.ReturnThrown_Item().myStats.Range + 2f)) {return;}
        }
     

        // Check AI desire to hurl grenade
        float chanceUp = (C.myCombatant.ReturnThrown_Item().myAmmoMax > 15 ? 1f : 0.10f) * (C.myCombatant.ReturnThrown_Item().myData.myAmmoData.myCard_Explosion && C.myCombatant.ReturnThrown_Item().myData.myAmmoData.becomeDebrisOnHit ? 1 : 6);
        // chanceUp starts at 1 when myAmmoMax exceeds 15 and at 0.1 otherwise, multiplied by 6
        // unless the ammo has an explosion card and becomes debris on hit. Then 0.2 is added per
        // non-melee claimant on this NPC's own target claimer, and 0.3 below when in cover. For
        // example, 0.1 × 6 = 0.6, plus 0.4 for two ranged claimants, plus 0.3 for cover, gives
        // 1.3.
        if (C.myCombatant.myTargetClaimer) {chanceUp += (C.myCombatant.myTargetClaimer.myClaimants.Count - C.myCombatant.myTargetClaimer.myMeleeClaimants.Count) * 0.2f;}
        if (C.myCombatant.myCoverPoint) {chanceUp += 0.3f;}
        if (AI_Manager.Decide_Attack(C.myCombatant.ReturnThrown_Item().myStats, C, 0, false, chanceUp) ) {

            // Enemy faction grenade avoidance here - If we'll hit a foe, then it's a foe not worry about it, but if it's another faction we'll end up in constant "bicker warfare"
			// (The idea is when "A" and "B" are fighting, NPC "ally" of faction "A" will be hesitant to toss)
			if (C.myCombatant.ReturnThrown_Item().myData.myAmmoData.myCard_Explosion && C.myCombatant.ReturnThrown_Item().myStats.Range > 5f) {
	            // For explosive throws with a range above 5, the target's own kill target is
	            // checked. If this NPC's faction cannot attack it, the throw is skipped when it
	            // stands within the explosion range of the target, plus 6 for a melee target or
	            // plus 3 otherwise.
	            if (C.myKillTarget.myController.myKillTarget && !Combat_Manager.FactionIsAttackable(C.myCombatant, C.myKillTarget.myController.myKillTarget)) {

	            	// Don't toss if the target's own target is within the blast
 	                if (PriteVan.CheckInRange(C.myKillTarget, C.myKillTarget.myController.myKillTarget, C.myCombatant.ReturnThrown_Item().myData.myAmmoData.myCard_Explosion.Range + (C.myKillTarget.AmMeleeOrUnarmed ? 6 : 3))) {return;}
	            }
	            // Any friend of the owner within the explosion range plus 3 of the target also
	            // stops the throw.
	            if (Combat_Manager.ReturnAnyTarget(C.myOwner, C.myKillTarget.myTransform.position, C.myCombatant.ReturnThrown_Item().myData.myAmmoData.myCard_Explosion.Range + 3, Combat_Manager.TargetType.Friend)) {return;}
	        }
            
            // Throws with index 2, the same index whose last-attack frame drives the cooldown
            // above.
            AI_Manager.ThrowWeaponAtTarget(C, C.myKillTarget, 2);
        }
    }
    
    /// <summary>
    /// Throws a held weapon on the slow pulse when the target is in throw range and slot 0 holds an
    /// item.
    /// </summary>
    public static void M_ThrowHeld(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_ThrowHeld);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_ThrowHeld));
            return;
        }

        if (!C.IsPulseTimeSlow() || (!AI_Manager.Decide_TargetInThrowRange(C) || !C.myOwner.AmHoldItem(0))) { return; }

        // Slot 1 is preferred when it holds a melee weapon; otherwise slot 0 is thrown.
        int useSlot = C.myCombatant.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Melee ? 1 : 0;   // If weapon in slot 2 is melee, prefer to throw

        // A ranged weapon in the chosen slot is kept while it has ammo.
        if (C.myCombatant.ReturnUsedWeapon(useSlot).AmRanged && C.myCombatant.ReturnUsedWeapon(useSlot).HaveAmmo()) { return; }    // Don't throw ranged if it still has ammo

        AI_Manager.ThrowWeaponAtTarget(C, C.myKillTarget, useSlot);
    }

    /// <summary>
    /// Tries to start a grapple on a valid, unsynched target in combat.
    /// </summary>
    public static void M_GrappleTarget(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_GrappleTarget);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_GrappleTarget));
            return;
        }

        if (!AI_Manager.ReturnUniversalAttackConditions(C) || C.myKillTarget.synchPartner || !Grapple_Manager.GrappleTargetValid(C.myKillTarget) ) { return; }

        // Needs more than 120 scaled time units since this NPC was last hit, Base state, unarmed
        // range, and an unarmed attack decision. That decision gets an extra chance of 1 with the
        // GrappleKiller trait and 0.01 otherwise.
        if (PriteVan.ScaledTimeSinceFrame(C.myCombatant.myFrame_LastHit) > 120 && C.myCombatant.myState == StateList.Base
        && AI_Manager.Decide_Attack(C.myCombatant.ReturnUnarmed(0), C, 0, true, Stats_Manager.HaveTrait(C.myCombatant, TraitList.GrappleKiller) ? 1f : 0.01f, true, 1)
        && Combat_Manager.ReturnInRange_Unarmed(C.myCombatant, C.myKillTarget)) {
            Grapple_Manager.AttemptGrapple(C.myCombatant.myType_Character, true);
        }
    }

    /// <summary>
    /// Drives the NPC's side of an ongoing grapple.
    /// </summary>
    public static void M_InAGrapple(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_InAGrapple);
        if (C.myCombatant.grappleCurrent == null) {
            C.RemoveModule(new Modules(M_InAGrapple));
            return;
        }

		if (!C.myCombatant.synchPartner) { return; } // - Means we've started a mash grapple 
        if (C.myKillTarget !=  C.myCombatant.synchPartner) { AI_Manager.SetKillTarget(C, C.myCombatant.synchPartner); } // Backup to make sure the grappler target is set (if it's automatic)

        // Chance to hold off mashing while there is progress left
        if (C.myCombatant.grappleCurrent.track_ActionProgress[C.myCombatant] >= 0 && PriteVan.RandomChance(Mathf.Lerp((0.85f + (C.myCombatant.myData.mySquad.squadDifficulty * 0.1f)), 0.95f, 1f / C.myCombatant.myData.myLevel)) ) { return; }

        // Reached when this NPC's action progress is below zero or the hold-off roll failed. That
        // roll is Lerp(0.85 + 0.1 × squadDifficulty, 0.95, 1 / myLevel), so level 1 gives 0.95 and
        // level 2 with difficulty 0 gives 0.90. The mash wait is 60 / PulseTimer.FPS, for example
        // 1 at 60 FPS.
        Grapple_Manager.MashGrapple(C.myCombatant, Grapple_Manager.MashType.Any, 60f/PulseTimer.FPS);  // "Wait time"
    }

    /// <summary>
    /// Starts a charged melee attack and later releases it, using myFrame_ChargingUp to tell the
    /// two phases apart.
    /// </summary>
    public static void M_ChargeUpAttack(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_ChargeUpAttack);
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || !C.myCombatant.AmMeleeOrUnarmed) {
            C.RemoveModule(new Modules(M_ChargeUpAttack));
            return;
        }

        // A value of -1 selects the start branch. Setting the stamp below moves later calls to the
        // release branch.
        if (C.myCombatant.myFrame_ChargingUp == -1) {

			if (!C.IsPulseTimeDouble()) { return; }
			if (!Combat_Manager.ReturnInGeneralAttackAllowableState(C.myCombatant) || C.myOwner.amSprinting) { return; }

            // At least 1500 scaled time units must separate charge-ups.
            if (PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastChargeUpAttack, 1500f)) { return; }
        	// With no target in sights, or with negative myPriority and chargeUpRangeIncrease
        	// below 1, the charge needs a second melee claimant with positive myPriority, or else
        	// ChargeUpLover behaviour.
        	if (!C.targetInSights || (C.myPriority < 0f && C.myCombatant.chargeUpRangeIncrease < 1f) ) {
        		if (!C.myCombatant.myTargetClaimer || C.myCombatant.myTargetClaimer.myMeleeClaimants.Count <= 1 || !(C.myCombatant.myTargetClaimer.myMeleeClaimants[1].myPriority > 0) ) {
        			if (!Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeUpLover)) {return;}
        		}
        	}
			// A blocking NPC skips the general attack check.
			if (!C.myCombatant.AmBlocking() && !AI_Manager.GeneralAttackValidCheck(C, false, false)) { return; }
            if (!Combat_Manager.ReturnInRange_H2H(C.myOwner, C.myKillTarget, 0, C.myCombatant.chargeUpRangeIncrease) ) { return; }
            // The extra chance passed to Decide_Attack is 999 for ChargeUpASAP, 1.1 for
            // ChargeUpLover, and 0.2 otherwise.
            if (!AI_Manager.Decide_Attack(C.myCombatant.ReturnUsedWeapon(0), C, 0, true, Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeUpASAP) ? 999f : (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeUpLover) ? 1.1f : 0.2f) ) ) { return; }


            // When the charge-up animation override sets its first flag, a friend within 5 units
            // of the target cancels the charge and logs a warning.
            if (C.myCombatant.myAnimSet.Override_ChargeUp && C.myCombatant.myAnimSet.Override_ChargeUp.ArbitraryBools[0] && Combat_Manager.ReturnAnyTarget(C.myOwner, C.myKillTarget.myTransform.position, 5f, Combat_Manager.TargetType.Friend)) { Debug.LogWarning(C.debug_OwnerName + " refused CHARGE UP...too close to ally!"); return; }

            Combat_Manager.EngageChargeUp(C.myCombatant, C.myCombatant.aim_Intended - C.myCombatant.myTransform.position);

            // Backdated by 20, so the 50- or 90-unit release wait below ends 30 or 70 units from
            // now.
            C.myCombatant.myFrame_ChargingUp = Game_Manager.timeInSceneScaled - 20f;

            #region Flash
            Combat_Manager.DangerAttackFlash(C.myCombatant);
            #endregion

            // Heavy lock-in comes from ChargeUpMax behaviour, from this NPC being stunned while it
            // has a kill target, or from a 50% roll when chargeAttackLevels exceeds 1.
            C.myCombatant.heavyLockedIn = C.myOwner.HaveBehavior(BehaviorList.ChargeUpMax) || (C.myKillTarget && C.myCombatant.myState == StateList.Stun) || (PriteVan.RandomChance(0.5f) ? (C.myOwner.chargeAttackLevels > 1) : false);

        } else if (!C.myCombatant.myAnimSet.Override_ChargeUp || !C.myCombatant.myAnimSet.Override_ChargeUp.ArbitraryBools[1]) {

            // Reached only when the override's second flag is not set. Releases after 90 scaled
            // units for a heavy charge and 50 otherwise, passing ReturnChargeAttackInt().
            if (PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrame_ChargingUp, (C.myCombatant.heavyLockedIn ? 90f : 50f) )) {

                // Attack!
                Combat_Manager.EngageAttack_ChargeUp(C.myCombatant, 0, C.myCombatant.heavyLockedIn, C.myCombatant.ReturnChargeAttackInt());
            }
        }
    }

	/// <summary>
	/// Dodges incoming attacks while alerted, sideways by default.
	/// </summary>
	public static void M_Dodging(Controller_NPC C) {
		C.debug_LastModule = new Modules(M_Dodging);
		// Chill
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_Dodging));
            return;
        }

        // No dodging outside Base state, from cover, or with disable_Defense set.
        if (C.myCombatant.myState != StateList.Base || C.myCombatant.myCoverPoint || C.disable_Defense) { return; }

        if (!C.DecideDodge_Surrounded()) {
	        // Unless DecideDodge_Surrounded forces a dodge, it needs a ranged attack under way and
	        // a cooldown of 60 + 200 / dodgeMult (160 at dodgeMult 2). It also needs Personal
	        // behaviour or a roll of Lerp(0.1 × squadDifficulty, 0, 1 / (myLevel × dodgeMult)).
	        // With difficulty 2 and dodgeMult 1, level 1 gives 0 and level 2 gives 0.1. The target
	        // must also aim within about 49 degrees of this NPC (dot above 0.65).
	        if (!AI_Manager.AmUnderRangedAttack(C) || !PriteVan.ScaledTimerFrameReached(C.myFrame_LastDodge, 60f + (200f / C.dodgeMult)) || (!C.myCombatant.HaveBehavior(BehaviorList.Personal) && !PriteVan.RandomChance(Mathf.Lerp((0.10f * C.myCombatant.myData.mySquad.squadDifficulty), 0f, 1f / (C.myCombatant.myData.myLevel * C.dodgeMult))) ) ) {return;}

	        // We are not facing our target, and therefore aren't worried about damage
	        if (C.myKillTarget && Vector3.Dot((C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position).normalized, (C.myKillTarget.aim_Final - C.myKillTarget.myTransform.position).normalized) <= 0.65f) { return; }
    	}




        // Defaults to the owner's calculatedDirection, which bots keep when it is nonzero.
        Vector3 fleeVect = C.myOwner.calculatedDirection;

        if (C.myKillTarget) {

            // Flee from giant target, or generic player
	        if (C.AmType_Bot() && fleeVect != Vector3.zero) {

	        } else {

				// Lateral dodge
		        Vector3 crossVect = Vector3.Cross((C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position) * (PriteVan.RandomChance(0.5f) ? 1 : -1), Vector3.up);
		        // crossVect is horizontal and perpendicular to the line from target to NPC, with
		        // its side chosen by a coin flip. Personal NPCs outside a 2.5 box dodge inward
		        // with 3 times the to-target vector plus crossVect. Against a melee or unarmed
		        // target, non-Defensive NPCs dodge away with 3 times the away vector plus
		        // crossVect. All others dodge 3 times crossVect sideways.
		        fleeVect = (C.myCombatant.HaveBehavior(BehaviorList.Personal) && !PriteVan.CheckInBox(C.myKillTarget.Position, C.myCombatant.Position, 2.5f)) ? (3f * (C.myKillTarget.myTransform.position - C.myCombatant.myTransform.position)) + crossVect : (C.myKillTarget.AmMeleeOrUnarmed && !C.myCombatant.HaveBehavior(BehaviorList.Defensive)) ? (3f * (C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position)) + crossVect : 3f * crossVect;
	        }
    	}


        // The first argument is true for Personal NPCs, for bots, or on a 50% roll. The cooldown
        // stamp is set only when HandleDodge reports a dodge.
        if (C.myCombatant.HandleDodge(C.myCombatant.HaveBehavior(BehaviorList.Personal) || PriteVan.RandomChance(0.5f) || C.AmType_Bot(), fleeVect)) {C.myFrame_LastDodge = Game_Manager.timeInSceneScaled;}
    }

    /// <summary>
    /// Tries to execute a kill target that is in sights during combat.
    /// </summary>
    public static void M_Executions(Controller_NPC C) {

        C.debug_LastModule = new Modules(M_Executions);

        if (!C.IsPulseTime()) { return; }


        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Executions));
            return;
        }

        if (!C.myKillTarget || !C.targetInSights) { return; }
        // In infiltrator mode, a target of the owner's own faction is left alone.
        if (Arena_Manager.OriginCheck_InfiltratorMode(C.myKillTarget) && C.myKillTarget.myFaction == C.myOwner.myFaction) {return;}

        // Pursue the kill
        if (C.myKillTarget.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || C.DecideDoExecute()) {
            // Unaware targets are always checked for execution; aware ones only when
            // DecideDoExecute agrees.
            Combat_Manager.CheckForExecution(C.myCombatant, C.myKillTarget, false);
        }
    }

    public static void M_PistolWhip(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_PistolWhip);
        if (!C.IsPulseTimeOpposite()) { return; }   // Do this on a different interval and less frequently to make it feel more like it uses up an AP

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_PistolWhip));
            return;
        }

        // Needs a seen target, an item in slot 0, and a pistol-whip decision for that weapon's
        // LinkedHeld with factor 1. The attack itself uses index 2.
        if (!C.engageSeenTarget || !C.myCombatant.AmHoldItem(0) || !AI_Manager.Decide_PistolWhipOrShove(C, C.myCombatant.ReturnUsedWeapon(0).LinkedHeld, 1f)) { return; }

        Combat_Manager.EngageAttack(C.myCombatant, 2);
    }

    /// <summary>
    /// Shoves a nearby target while alerted, on the slow pulse.
    /// </summary>
    public static void M_Shove(Controller_NPC C)
    {

        C.debug_LastModule = new Modules(M_Shove);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_Shove));
            return;
        }

        // The factor is 2.5 with GetAwayFromMe behaviour and 0.5 otherwise, passed with the first
        // unarmed attack.
        if (!C.engageSeenTarget || !AI_Manager.Decide_PistolWhipOrShove(C, C.myCombatant.myUnarmed[0], Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.GetAwayFromMe) ? 2.5f : (0.5f))) { return; }
        Combat_Manager.EngageAttack(C.myCombatant, 2, true);
    }

    /// <summary>
    /// Plays combat emotes for NPCs whose attacker rank is above the current difficulty.
    /// </summary>
    public static void M_CombatEmotes(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_CombatEmotes);

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_CombatEmotes));
            return;
        }

        if (!C.myKillTarget || !C.IsPulseTimeSlow()) { return; }

        if (C.myAttackerRank > Stage_Manager.CurrentDifficultyInt && C.DoBehavior_CombatEmotes() && !C.myCombatant.myType_Character.amAiming && C.myCombatant.myState == StateList.Base) {
            // Only when standing still or when the first waypoint is at walking speed or slower.
            if (C.myCombatant.myWaypoints.Count == 0 || C.myCombatant.myWaypoints[0].maxSpeed <= Pathfind_Main.WalkSpeed) {
                // The emote chance is myAttackerRank divided by the claimant count, for example
                // 0.5 for rank 2 with 4 claimants. The 1f forces float division.
                if (C.myKillTarget.myTargetClaimer && PriteVan.RandomChance(1f * C.myAttackerRank / C.myKillTarget.myTargetClaimer.myClaimants.Count)) {
                    C.myCombatant.Emote_Combat(C.myKillTarget.myTransform.position);
                }
            }
        }
    }

    /// <summary>
    /// Reshapes the end of a combat approach path.
    /// </summary>
    public static void M_BufferPath(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_BufferPath);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_BufferPath));
            return;
        }

        // Skipped during a charge sprint, and needs a seen kill target on the double pulse.
        if (!C.myKillTarget || !C.engageSeenTarget || !C.IsPulseTimeDouble() || (C.myCombatant.amSprinting && C.myCombatant.myChargeAction != ChargeAction.NONE) ) {return;}

        // Both Decide_BufferPath and FluffWaypoints must succeed, each given 0.90.
        if (AI_Manager.Decide_BufferPath(C, 0.90f) && Pathfind_Main.FluffWaypoints(C.myCombatant, C.myKillTarget.myTransform.position, 0.90f, Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.HotFoot))) {
            Vector3 bufferPosition = AI_Manager.ReturnAttackApproachPoint(C, C.myKillTarget.myTransform.position, C.myCombatant.myWaypoints[0].myPoint);
            if (AI_Manager.ReturnPointValid(bufferPosition)) {
                // The last waypoint is trimmed and replaced by the buffer point that
                // ReturnAttackApproachPoint builds from the target and the first waypoint. An
                // invalid point leaves the path unchanged.
                Pathfind_Main.TrimWaypointAt(C.myCombatant, C.myCombatant.myWaypoints.Count - 1);
                Pathfind_Main.AddWaypoint(C.myCombatant, bufferPosition);
            }
        }
    }

    /// <summary>
    /// Moves a combat NPC to a scatter position chosen from the colliders Decide_ScatterPosition
    /// returns.
    /// </summary>
    public static void M_ScatterPosition(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_ScatterPosition);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_ScatterPosition));
            return;
        }

        // Not while in cover, approaching to swing, or melee pursuing.
        if (!C.myKillTarget || !C.engageSeenTarget || !C.IsPulseTime() || C.myCombatant.myCoverPoint || C.amApproachingToSwing || C.amMeleePursuing ) { return; }

        Collider[] scatterVects = AI_Manager.Decide_ScatterPosition(C);
        // A null or single-element result does nothing; at least two colliders are needed.
        if (scatterVects != null && scatterVects.Length > 1) {
            AI_Manager.AssignWalkToPosition(C, AI_Manager.ReturnScatterPosition(C, scatterVects));
        }
    }

    /// <summary>
    /// Flee logic for combat NPCs with no combat orders, on the double pulse.
    /// </summary>
    public static void M_Coward(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_Coward);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Coward));
            return;
        }

        if (!C.IsPulseTimeDouble() || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0) { return; }

        if (AI_Manager.Decide_Flee(C)) {
            // Squad positions are averaged. A result of Vector3.zero sends the NPC to the backup
            // point below.
            Vector3 returnSquadPos = AI_Manager.ReturnAveragePosition(AI_Manager.ReturnSquadPositions(C, false, 20f));
            // Without a kill target, the facing point is one unit behind the NPC.
            Vector3 facingPos = C.myKillTarget ? C.myKillTarget.myTransform.position : C.myCombatant.myTransform.position - C.myCombatant.myTransform.forward;

            // If there is no squad position we have a backup point
            if (returnSquadPos != Vector3.zero) { returnSquadPos += (returnSquadPos - facingPos).normalized * PriteVan.randNum(5f, 10f); }
            else { returnSquadPos = C.myOwner.Position + (Vector3.Cross(C.myOwner.Position - facingPos, Vector3.up) * PriteVan.randNum(-1, 1)).normalized * PriteVan.randNum(5f, 10f); }

            // With squad positions, the destination is pushed 5 to 10 units further along the
            // direction from the facing point to the squad average. Without them, it lies 5 to 10
            // units from the owner along the perpendicular to the facing line, scaled by
            // randNum(-1, 1) before normalising.
            C.myCombatant.FleeArea(facingPos, returnSquadPos);
        }
    }

    /// <summary>
    /// Keeps a fleeing NPC sprinting, and ends the flee once it arrives and is pressed.
    /// </summary>
    public static void M_HidingAfterFlee(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_HidingAfterFlee);

        if (!C.IsPulseTime()) { return; }

        // Removed when unaware or when the front combat order is no longer a Flee order.
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0 || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Flee) {
            C.RemoveModule(new Modules(M_HidingAfterFlee));
            return;
        }

        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext == Orders_Manager.OrderContext.Flee && C.myCombatant.myWaypoints.Count == 0) {
            // After arriving (no waypoints), the Flee order is dropped when the target is seen
            // within 8 units or an attack on this NPC was attempted within 60 scaled time units.
            // The next pulse then removes the module.
            if ( (C.myKillTarget && C.targetInSights && PriteVan.CheckInRange(C.myCombatant, C.myKillTarget, 8f)) || PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastAttackedAttempt, 60f) ) {
                C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].RemoveAt(0);
            }
        }

        // BeginSprint is called on every pulse while the module stays.
        C.myCombatant.BeginSprint();
    }

    /// <summary>
    /// Steps sideways out of a ranged target's line of fire.
    /// </summary>
    public static void M_TargetShy(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_TargetShy);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_TargetShy));
            return;
        }

        if (!C.IsPulseTimeDouble() || !C.myKillTarget || !C.targetInSights || C.myCombatant.myChargeAction != ChargeAction.NONE) { return; }

        // Not in cover state, not with waypoints, and not against a melee or unarmed target.
        if (C.myCombatant.myState == StateList.Cover || C.myCombatant.myWaypoints.Count > 0 || C.myKillTarget.AmMeleeOrUnarmed) { return; }

        if (Combat_Manager.ReturnInShootAllowableState(C.myKillTarget)) {
            // Requires the target's aim to be within about 41 degrees of this NPC (dot above
            // 0.75).
            if (Vector3.Dot((C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position).normalized, (C.myKillTarget.aim_Final - C.myKillTarget.myTransform.position).normalized) > 0.75f) {
                Vector3 crossVect = Vector3.Cross(C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position, Vector3.up);
                // The cross product's length equals the horizontal distance to the target, and it
                // is scaled by 4.0 to 8.0. A target 5 units away gives a step of 20 to 40 units,
                // to a side chosen by a coin flip.
                crossVect *= PriteVan.randNum(40,80)/10f * (PriteVan.RandomChance(0.5f) ? 1 : -1);
                crossVect += C.myCombatant.myTransform.position;
                crossVect = Pathfind_Main.ValidatePointAccessibleForCharacter(crossVect, C.myCombatant.myCollider.bounds.size.x * 0.5f, 1f);    // Test for existance and validity - Package it all together
                if (AI_Manager.ReturnPointValid(crossVect)) {AI_Manager.AssignWalkToPosition(C, crossVect);}
            }
        }
    }

    /// <summary>
    /// Once per path, diverts a walking NPC to cover near its destination.
    /// </summary>
    public static void M_HoldCover(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_HoldCover);
        if (!C.IsPulseTimeOpposite()) { return; }

        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_HoldCover));
            return;
        }

        // Skipped outside Base state, for melee or unarmed owners with myMeleeRank below 2, with
        // no waypoints, with any path purpose, once this path was already checked, or on a roll of
        // 0.2 × coverMult (20% at coverMult 1).
        if (C.myCombatant.myState != StateList.Base || (C.myOwner.AmMeleeOrUnarmed && C.myMeleeRank < 2) || C.myCombatant.myWaypoints.Count == 0 || C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None
         || C.checkedDestinationForCover || PriteVan.RandomChance(0.2f * C.coverMult)) { return; }

        // Set before GoForCover so each path is checked once. M_HuntEnemy resets it when it makes
        // a new hunting path.
        C.checkedDestinationForCover = true;
        // Cover is sought near the final waypoint, keeping the current sprint state, with 5 passed
        // as the last argument.
        AI_Manager.GoForCover(C, C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint, C.myCombatant.amSprinting, false, 5f);
    }

    /// <summary>
    /// Keeps non-leader squad members near their leader by issuing Follow orders.
    /// </summary>
    public static void M_FollowTheLeader(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_FollowTheLeader);
        if (!C.IsPulseTime()) { return; }

        if (Squad_Main.ReturnAmLeader(C.myCombatant.myData) || C.myCombatant.myData.mySquad == null || C.myCombatant.myData.mySquad.squadLeader == null) {
            C.RemoveModule(new Modules(M_FollowTheLeader));
            return;
        }

        // Waits while the NPC has orders, while a non-bot unaware NPC has wandering disabled, or
        // while it shares its kill target with the leader.
        if (C.myCombatant.HasOrders() || (!C.AmType_Bot() && C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware && C.myCombatant.wanderingDisabled) || (C.myKillTarget && C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant() && C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant().myController.myKillTarget == C.myKillTarget) ) { return; }

        // A Follow order is issued in Base state, with no waypoints or an unlocked first waypoint,
        // once the leader is outside a box sized twice followDistance.
        if (C.myCombatant.myState == StateList.Base && (C.myCombatant.myWaypoints.Count == 0 || !C.myCombatant.myWaypoints[0].amLocked) && !PriteVan.CheckInBox(C.myOwner.Position, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant().Position, C.followDistance * 2f)) {
            Combatant_Base leadTarget = C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant();
            // The order targets the leader's lastStandPos with Combat urgency and the Follow
            // context, which is what M_Follow and M_ApproachEnemy check for.
            Orders_Manager.IssueOrder(C.myCombatant, false, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, leadTarget.lastStandPos, Vector3.zero, leadTarget, leadTarget.myRoom, false, false);
        }
    }

    /// <summary>
    /// Sniper behaviour: idle aim adjustments while hunting, and moving to sniper nodes.
    /// </summary>
    public static void M_SniperCamp(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SniperCamp);
        // Only an unaware NPC that has idle orders drops the module.
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count > 0) {
            C.RemoveModule(new Modules(M_SniperCamp));
            return;
        }


        // Pauses on combat orders and during a charge sprint, and runs only on the double pulse.
        if (!C.IsPulseTimeDouble() || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 || (C.myOwner.amSprinting && C.myCombatant.myChargeAction != ChargeAction.NONE) ) { return; }

        // Charge up sniper rifle aim by moving it around a bit AND other "slow" aim related stuff
        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Hunting && C.myCombatant.myState == StateList.Base && C.myCombatant.myWaypoints.Count == 0 && PriteVan.RandomChance(0.1f) ) {
            // While hunting, idle and with no waypoints, a 10% roll fires. Then 75% of the time
            // the aim moves to a listed point; otherwise a hunt emote plays.
            if (PriteVan.RandomChance(0.75f)) {
                List<Vector3> randomVects = new List<Vector3>();
                if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myFacing !=  Vector3.zero) {
                    randomVects.Add(C.myCombatant.myTransform.position + (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myFacing * 10));
                }
                // The last location is offered only after 600 scaled time units without seeing the
                // target. With no candidate, the aim stays as it is.
                if (C.targetLastLocation != Vector3.zero && !PriteVan.ScaledTimerFrameNotReached(C.myFrame_LastSawTarget, 600)) {
                    randomVects.Add(C.targetLastLocation);
                }
                if (randomVects.Count > 0) {
                    C.myCombatant.aim_Intended = PriteVan.RandomElement(randomVects);
                }
            } else {
                C.myCombatant.Emote_Hunt(Vector3.zero);
            }
        }


        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0) { return; }

        // Moves to the returned sniper position only when it connects to the closest node and is
        // more than 1 unit away.
        Path_Node snipePos = Sniper_Node.ReturnAppropriateSniperPosition(C.myCombatant);
        if (snipePos && C.myCombatant.myClosestNode && C.myCombatant.myClosestNode.ConnectedToNode(snipePos) && !PriteVan.CheckInRange(C.myCombatant, snipePos, 1f)) {
            // Facing comes from ReturnForward when the node is a Sniper_Node, and is zero
            // otherwise.
            Vector3 sniperFacing = typeof(Sniper_Node).IsAssignableFrom(snipePos.GetType()) ? ((Sniper_Node)snipePos).ReturnForward() : Vector3.zero;
            // The move order carries the Flee context. While it is in front, M_GiveUpHuntEnemy
            // keeps the NPC hunting and M_HidingAfterFlee stays active for it.
            Orders_Manager.IssueOrder(C.myCombatant, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Flee, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, snipePos.myPosition, sniperFacing, snipePos, snipePos.myRoom, true, true);
        }
    }

    /// <summary>
    /// Runs AI_Manager.RunSniperAim every call while in combat with a kill target.
    /// </summary>
    public static void M_SniperAim(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_SniperAim);
        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_SniperAim));
            return;
        }

        if (!C.myKillTarget) { return; }

        AI_Manager.RunSniperAim(C, true);
    }

    /// <summary>
    /// The three charge modules differ only in the ChargeAction they check and begin. Each runs on
    /// the slow pulse in combat.
    /// </summary>
    public static void M_Charge_Angry(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_Charge_Angry);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Charge_Angry));
            return;
        }

        if (!AI_Manager.Charge_Check(C, ChargeAction.Angry)) { return; }
        AI_Manager.Charge_Begin(C, true, ChargeAction.Angry);
    }

    public static void M_Charge_Bullrush(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_Charge_Bullrush);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Charge_Bullrush));
            return;
        }

        if (!AI_Manager.Charge_Check(C, ChargeAction.Bullrush)) { return; }
        AI_Manager.Charge_Begin(C, true, ChargeAction.Bullrush);
    }

    public static void M_Charge_Grapple(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_Charge_Grapple);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Charge_Grapple));
            return;
        }

        if (!AI_Manager.Charge_Check(C, ChargeAction.Grapple)) { return; }
        AI_Manager.Charge_Begin(C, true, ChargeAction.Grapple);
    }

    /// <summary>
    /// Flank teleport in combat. Once both teleport decisions pass, the melee hit counter is reset,
    /// the action is set to Flank, a full dodge starts, and the state becomes Stun with a voice
    /// line.
    /// </summary>
    public static void M_Teleport_Flank(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_Teleport_Flank);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Teleport_Flank));
            return;
        }

        if (!AI_Manager.Decide_Teleport(C)) { return; }
        if (!AI_Manager.Decide_Teleport_Flank(C)) { return; }

        C.myCombatant.timesHitMelee_BeforeAngry = 0;

        C.myCombatant.myTeleportAction = TeleportAction.Flank;
        C.myCombatant.HandleDodge_Full();
        C.myCombatant.SetStateLite(StateList.Stun);
        C.myCombatant.PlayVoice(VoiceTypes.BigAttack, 99f);
    }

    public static void M_Teleport_Pursue(Controller_NPC C) {    // For things that have dash attacks with movement properties included
        C.debug_LastModule = new Modules(M_Teleport_Pursue);
        if (!C.IsPulseTimeSlow()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_Teleport_Pursue));
            return;
        }

        // Same sequence as the flank version, but with TeleportAction.Pursue and a grunt.
        if (!AI_Manager.Decide_Teleport(C)) { return; }
        if (!AI_Manager.Decide_Teleport_Pursue(C)) { return; }

        C.myCombatant.timesHitMelee_BeforeAngry = 0;

        C.myCombatant.myTeleportAction = TeleportAction.Pursue;
        C.myCombatant.HandleDodge_Full();
        C.myCombatant.SetStateLite(StateList.Stun);
        C.myCombatant.PlayVoice(VoiceTypes.Grunt, 99f);
    }

    /// <summary>
    /// Has no removal check, so it runs in any alert state on the double pulse, given a kill target
    /// and Base state.
    /// </summary>
    public static void M_RearSmash(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_RearSmash);
        if (!C.IsPulseTimeDouble() || !C.myKillTarget || C.myCombatant.myState != StateList.Base) { return; }

        if (AI_Manager.Decide_PistolWhipOrShove(C, C.myCombatant.myUnarmed[0], 0.5f, true, 90f)) {
            // Uses the anim set's RearSmash card when it is not null, and otherwise the card found
            // by name.
            C.myCombatant.ApplyStun(C.myCombatant.myAnimSet.RearSmash ?? StatCard_Animation.ReturnCardByName("Smash_Rear_1"), StunAction.Attack);
            Combat_Manager.CheckForAttackFlashVsPlayer(C.myCombatant);
            // The facing goal is the direction from the target toward this NPC, turning its back
            // to the target.
            C.myCombatant.myAnimator.SetFacingGoal(C.myCombatant.myTransform.position - C.myKillTarget.myTransform.position);
        }
    }

    /// <summary>
    /// The leap modules share LeapAttacks_Check and LeapAttacks_Action, and differ in range bounds,
    /// prediction time and jump type. The grapple leap passes 12 and 35 to CheckInRange and aims at
    /// the target's predicted position 0.7 ahead.
    /// </summary>
    public static void M_LeapAttacks_Grapple(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_LeapAttacks_Grapple);
        if (!AI_Manager.LeapAttacks_Check(C, true)) { return; }

        // Hop into air or grapple from afar
        if (!PriteVan.CheckInRange(C.myOwner.myTransform.position, C.myKillTarget.myTransform.position, 12f, 35f)) { return; }

        float timePredict = 0.7f;
        AI_Manager.LeapAttacks_Action(C, timePredict, JumpAction.Grapple, C.myKillTarget.ReturnVelocityPositionByTime_ValidOnly(timePredict));
    }

    /// <summary>
    /// Slam version: bounds of 9 and 25, predicting 1.2 ahead.
    /// </summary>
    public static void M_LeapAttacks_Slam(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_LeapAttacks_Slam);
        if (!AI_Manager.LeapAttacks_Check(C, true)) { return; }

        // Large slam or smallish attack off a platform
        if (!PriteVan.CheckInRange(C.myOwner.myTransform.position, C.myKillTarget.myTransform.position, 9f, 25f)) { return; }

        float timePredict = 1.2f;

        AI_Manager.LeapAttacks_Action(C, timePredict, JumpAction.SlamAttack, C.myKillTarget.ReturnVelocityPositionByTime_ValidOnly(timePredict));
    }

    /// <summary>
    /// Jump version, with false passed to the check. It fires only when the target is outside a
    /// 40-unit box, and jumps to a spawn location found near the target.
    /// </summary>
    public static void M_LeapAttacks_Pursue(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_LeapAttacks_Pursue);
        if (!AI_Manager.LeapAttacks_Check(C, false)) { return; }

        // Jump to random point ahead
        if (PriteVan.CheckInBox(C.myOwner.myTransform.position, C.myKillTarget.myTransform.position, 40f)) { return; }

        float timePredict = 1.2f;
        AI_Manager.LeapAttacks_Action(C, timePredict, JumpAction.Jump, Spawn_Manager.ReturnSpawnLocation(C.myKillTarget.Position, 5f, 12, false, true));
    }

    /// <summary>
    /// Sends an alerted NPC to pick up a weapon when its held item is invalid.
    /// </summary>
    public static void M_FindWeapon(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_FindWeapon);

        if (!C.IsPulseTime()) { return; }

        if (C.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) {
            C.RemoveModule(new Modules(M_FindWeapon));
            return;
        }

        if (C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None) { return; }

        if (C.myCombatant.myState == StateList.Base || C.myCombatant.myState == StateList.Cover) {
            if (AI_OneShots.CurrentHeldItemInvalid(C.myCombatant.ReturnHeld_Item(0))) {
                // Bots and bosses always qualify. Others qualify when the last attacker is missing
                // or is not the kill target, or when 240 scaled time units have passed since the
                // last attack attempt on them.
                if (C.AmType_Bot() || C.AmType_Boss() || C.myCombatant.myLastAttacker[0] == null || C.myCombatant.myLastAttacker[0] != C.myKillTarget || !PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastAttackedAttempt, 240) ) {
                    // At least 240 scaled time units must pass after throwing a weapon before a
                    // search starts.
                    if (!PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_ThrewWeapon, 240)) {
                        C.AddOneShot(new AI_OneShots.OneShots(AI_OneShots.OS_FindWeapon));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a combat NPC to cover partway toward its target.
    /// </summary>
    public static void M_DecideFindCover(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_DecideFindCover);
        if (!C.IsPulseTime()) { return; }

        if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat) {
            C.RemoveModule(new Modules(M_DecideFindCover));
            return;
        }

        if (C.myOwner.myState != StateList.Base || C.myCombatant.myCoverPoint || !C.myKillTarget || C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None || C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0) { return; }


        // Ranged fighters only look for cover shortly after an attack attempt against them
        if ((!C.myCombatant.AmMeleeOrUnarmed && PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrame_LastAttackedAttempt, 180)) ) {return;}

        // Needs the target's closest node among this NPC's node keys and a Decide_Cover approval.
        // Cover is then sought around the point 40% of the way to the foe, for example 4 units
        // along a 10-unit gap.
        if (C.myCombatant.myClosestNode && C.myKillTarget.myClosestNode && C.myCombatant.myClosestNode.myNodeKeys.Contains(C.myKillTarget.myClosestNode) && AI_Manager.Decide_Cover(C)) {

            // Look for cover part of the way towards the foe
            Vector3 monitorPoint = C.myCombatant.myTransform.position + (C.myKillTarget.myTransform.position - C.myCombatant.myTransform.position) * 0.4f;
            AI_Manager.GoForCover(C, monitorPoint, true, false);
        }
    }

    /// <summary>
    /// Handles an NPC in cover or heading to it: retries entering and decides when to leave.
    /// </summary>
    public static void M_BehindCover(Controller_NPC C) {

        C.debug_LastModule = new Modules(M_BehindCover);
        if (C.myCombatant.myState != StateList.Cover && !C.myCombatant.myCoverPoint) {
            C.RemoveModule(new Modules(M_BehindCover));
            return;
        }



        // Keep trying to enter it after so many failed attempts
        if (C.myCombatant.myState == StateList.Base && C.myCombatant.myCoverPoint && PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastAttackedAttempt, 120) ) { C.myCombatant.myCoverPoint.TryUseMe(C.myCombatant.myType_Character); }   // Hasn't been long enough to get back into cover


        // The retry above runs every call; only the leave decision waits for the pulse.
        if (!C.IsPulseTime()) { return; }


        // Cover ends when Decide_CoverEnd says so or the cover point is judged useless.
        if (AI_Manager.Decide_CoverEnd(C) || AI_Manager.ReturnCoverUseless(C, C.myCombatant.myCoverPoint)) { C.myCombatant.CancelCover(); }
    }

    /// <summary>
    /// Keeps an NPC bound to one cover point. It remembers the point, paths back when pushed out,
    /// and strips modules that would lead it away. It has no removal check.
    /// </summary>
    public static void M_HoldCoverForever(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_HoldCoverForever);

        // Firing in a queue, let that finish
        if (C.myCombatant.myFrame_FireQueue[0] > -1 || C.myCombatant.myFrame_FireQueue[1] > -1) { return; }

        // Waits while a fire queue is pending (either slot above -1), near doors or a repository,
        // or within 15 scaled units of leaving an entrance.
        if (C.myCombatant.AmDoorPath_Approaching() || C.myCombatant.AmDoorPath_Inside() || C.myCombatant.currentRepository || PriteVan.ScaledTimerFrameNotReached(C.myCombatant.myFrame_LastLeaveEntrance, 15f) ) { return; }


        // We lost our cover point, but intended to "Hold Cover Forever", so we might try to pathfind back to it
        if (!C.myCombatant.myCoverPoint && C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.Cover && !C.remember_CoverPoint) {

            // Reset the point to check for a "remember_CoverPoint" node to get back into (near if we're sniper fleeing or something)
            C.myCombatant.AssignClosestNode(true);
            // Cover is searched around the front combat order's waypoint, else the last waypoint,
            // else the NPC's own position.
            Vector3 useFacing = C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 ? C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].orderWaypoint.myPoint : ((C.myCombatant.myWaypoints.Count > 0 ? C.myCombatant.myWaypoints[C.myCombatant.myWaypoints.Count - 1].myPoint : C.myCombatant.myTransform.position));
            // Whatever GoForCover returns becomes remember_CoverPoint, which gates this search on
            // later calls.
            C.remember_CoverPoint = AI_Manager.GoForCover(C, useFacing, true, true);
        }

        // The rest runs on the slow pulse.
        if (!C.IsPulseTimeSlow()) { return; }

        // Back up to make sure the cover point in use is remembered
        if (C.myCombatant.myCoverPoint && !C.remember_CoverPoint) { C.remember_CoverPoint = C.myCombatant.myCoverPoint; }

        // Back into cover!!
        if (C.myCombatant.myState == StateList.Base && !C.myCombatant.myCoverPoint && C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.Cover && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0 && C.myCombatant.PopBackIntoCoverTimer() && C.remember_CoverPoint) {
            // Returning needs Base state, no cover point, no Cover path purpose, no combat orders,
            // and PopBackIntoCoverTimer. The remembered point is then reserved and approached at a
            // sprint.
            Pathfind_Main.CreatePathMission(C.myCombatant, C.remember_CoverPoint, Pathfind_Main.PathPurpose.Cover);
            C.remember_CoverPoint.ReserveMe(C.myCombatant);
            C.myCombatant.BeginSprint();
        }


        // Runs every slow pulse, so modules re-added elsewhere are stripped again.
        WipeTurtleUnfriendlyModules(C);
    }


    /// <summary>
    /// Removes twelve modules, including M_BehindCover, so Decide_CoverEnd no longer ends the
    /// cover, and M_Dodging, so no dodge pulls the NPC out.
    /// </summary>
    public static void WipeTurtleUnfriendlyModules(Controller_NPC C) {
        // Now wipe movement modules that will take us out of the cover point
        C.RemoveModule(new Modules(M_ApproachEnemy));
        C.RemoveModule(new Modules(M_HoldCover));
        C.RemoveModule(new Modules(M_PursueUnseenTarget));
        C.RemoveModule(new Modules(M_DecidePursueUnseenTarget));
        C.RemoveModule(new Modules(M_DecideFindCover));
        
        C.RemoveModule(new Modules(M_HuntEnemy));

		C.RemoveModule(new Modules(M_BehindCover));
		C.RemoveModule(new Modules(M_CombatSidestep));
		C.RemoveModule(new Modules(M_ScatterPosition));
		C.RemoveModule(new Modules(M_Coward));
		C.RemoveModule(new Modules(M_TargetShy));

		C.RemoveModule(new Modules(M_Dodging));
    }

    /// <summary>
    /// Keeps using the current interactive each call. A front combat order other than Interact ends
    /// it.
    /// </summary>
    public static void M_UseInteractive(Controller_NPC C) {
        C.debug_LastModule = new Modules(M_UseInteractive);
        if (!C.myCombatant.myType_Character.currentInteractive) {    // "Use Interactive"
            C.RemoveModule(new Modules(M_UseInteractive));
            return;
        }

        // Note - If at any point there is a higher priority (combat) order or in an interactive while controlled *exit now*
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].myContext != Orders_Manager.OrderContext.Interact) {
            C.myCombatant.myType_Character.EndInteractive();
            return;
        }

        C.myCombatant.myType_Character.currentInteractive.ContinueUsingInteractive();
    }

    /// <summary>
    /// Leader-only. On each pulse in a combat alert state with a kill target, it asks the squad to
    /// check whether it needs orders.
    /// </summary>
    public static void M_SquadIssueCombatApproach(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SquadIssueCombatApproach);

        if (!Squad_Main.ReturnAmLeader(C.myCombatant.myData)) {
            C.RemoveModule(new Modules(M_SquadIssueCombatApproach));
            return;
        }

        if (!C.IsPulseTime()) { return; }

        if (AI_Wakeup.ReturnInCombatAlertState(C) && C.myKillTarget) {
            C.myCombatant.myData.mySquad.CheckSquadNeedsOrders();
        }
    }

    /// <summary>
    /// Does no work beyond removing itself once both order lists are empty.
    /// </summary>
    public static void M_SquadCheckOrders(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_SquadCheckOrders);

        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count + C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0) {
            C.RemoveModule(new Modules(M_SquadCheckOrders));
            return;
        }
    }

    /// <summary>
    /// Paces a squad member on a Follow idle order relative to its leader by sprinting, walking
    /// slower, or matching squad speed.
    /// </summary>
    public static void M_Squadmate_GroupMove(Controller_NPC C)
    {
        C.debug_LastModule = new Modules(M_Squadmate_GroupMove);

        // Other orders (idle or combat)
        if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0 || (C.myAlertStatus != AI_Wakeup.AlertStatus.Unaware && C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].myContext != Orders_Manager.OrderContext.Follow) ) {
            // While unaware, any idle order keeps the module. Once alerted, the front idle order
            // must be Follow.
            C.RemoveModule(new Modules(M_Squadmate_GroupMove));
            return;
        }

        // Needs the pulse, a leader other than this NPC, and waypoints.
        if (!C.IsPulseTime() || C.myCombatant.myData.mySquad.squadLeader == null || Squad_Main.ReturnAmLeader(C.myCombatant.myData) || C.myCombatant.myWaypoints.Count == 0) { return; }


        // If we're sprinting (and our target has left our follow distance only) cancel our sprint, else sprint because they're too far behind
        if (!C.myCombatant.amSprinting) {
            // Sprinting starts beyond 6 units from the leader when ReturnObjectCloserToPoint(this,
            // leader, order point) is false. It stops within 3 units or when that check is true.
            // The gap between 6 and 3 keeps the sprint from toggling each pulse.
            if (!PriteVan.CheckInRange(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), 6f) && !PriteVan.ReturnObjectCloserToPoint(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].orderWaypoint.myPoint)) { C.myCombatant.BeginSprint(); return; }
        } else if (PriteVan.CheckInRange(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), 3f) || PriteVan.ReturnObjectCloserToPoint(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].orderWaypoint.myPoint)) {
            C.myCombatant.CancelSprint();
            return;
        }


        // Match the squad speed while not sprinting
        if (C.myCombatant.myWaypoints[0].maxSpeed >= C.myCombatant.myData.mySquad.squadSpeed) {
            // With a first waypoint at or above squadSpeed, beyond 6 units from the leader and
            // with the closer-to-point check true, the NPC walks at half squad speed, for example
            // 2 at squadSpeed 4.
            if (!PriteVan.CheckInRange(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), 6f) && PriteVan.ReturnObjectCloserToPoint(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].orderWaypoint.myPoint)) {
                Pathfind_Main.WalkMode(C.myCombatant, C.myCombatant.myData.mySquad.squadSpeed * 0.5f, 0);
                return;
            }
        } else if (PriteVan.CheckInRange(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), 3f) || !PriteVan.ReturnObjectCloserToPoint(C.myCombatant, C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant(), C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle][0].orderWaypoint.myPoint)) {
            // A slower waypoint is raised to squadSpeed when within 3 units of the leader or when
            // the closer-to-point check is false.
            Pathfind_Main.WalkMode(C.myCombatant, C.myCombatant.myData.mySquad.squadSpeed, 0);
            return;
        }
    }
    
}
