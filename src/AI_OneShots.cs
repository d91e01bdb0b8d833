/*
 * Static one-shot behaviours for NPC controllers, each matching the OneShots delegate. Each OS_
 * method records itself in debug_LastOneShot, then either returns false to wait for a later call
 * or removes itself with RemoveOneShot and returns true. Some queue follow-ups with AddOneShot:
 * reaching the leader queues OS_Wakeup, running out of usable weapons during a reload queues
 * OS_Swap_ToValid, and starting a sprint attack queues OS_SprintAttack. Many gate on pulse timers,
 * SwapSafety or animation transitions, so one task is spread over several calls.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AI_OneShots
{
	/// <summary>
	/// In this file a true result always comes right after the one-shot has removed itself from the
	/// controller.
	/// </summary>
	public delegate bool OneShots(Controller_NPC C);

	#region Setup

	/// <summary>
	/// Stays queued while CanAlertAlliesAboutEnemies refuses. Then it forces Combat alert and
	/// voices anger. Unless NoWakeupAlertAllies applies, it also raises a wakeup bang toward the
	/// target's last known location and wakes the squad there.
	/// </summary>
	public static bool OS_Wakeup (Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Wakeup;

		if (!AI_Manager.CanAlertAlliesAboutEnemies(C))
			return false;

		if (C.myAlertStatus != AI_Wakeup.AlertStatus.Combat)
			Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Combat);

		if (!C.myCombatant.myData.mySquad.squadFighting)
			C.myCombatant.SpeakChatter(ChatterTypes.Wakeup, 2.0f);
		// The second argument is 0.1 when the squad is already fighting and 999 otherwise.
		C.myCombatant.PlayVoice(VoiceTypes.Angry, C.myCombatant.myData.mySquad.squadFighting? 0.1f : 999.0f);

        if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.NoWakeupAlertAllies))
        {
            C.RemoveOneShot(OS_Wakeup);
            return true;
        }

        // Size falls with squared distance to the last known target location. At 10 units it is
        // 1500/100 = 15. At 5 units it is 60, clamped to 18. At 20 units it is 3.75, raised to 4.
        // If the two points coincide, the division gives infinity, which clamps to 18.
        float bangSize = 1500.0f / (C.myCombatant.myTransform.position - C.myCombatant.myController.targetLastLocation).sqrMagnitude;
        bangSize = Mathf.Clamp(bangSize, 4.0f, 18.0f);
        // Uses the previous kill target when no current one is set.
        WakeupBang.CreateBang(C.myCombatant.myTransform.position, C.myCombatant.myController.targetLastLocation, bangSize, C.myKillTarget ? C.myKillTarget : C.myPrevKillTarget, C.myCombatant.myRoom, 0.6f, true);

        C.myCombatant.myData.mySquad.WakeUp(C.myCombatant.myController.targetLastLocation);
		C.RemoveOneShot(OS_Wakeup);
        return true;
	}

	/// <summary>
	/// On each pulse the NPC sprints toward its squad leader. The one-shot ends quietly if this NPC
	/// is the leader, the leader is missing, or the leader is already in combat alert.
	/// </summary>
	public static bool OS_TattleToLeader(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_TattleToLeader;

		if (!C.IsPulseTime())
			return false;
		
		if (!C.myCombatant.amSprinting)
			C.myCombatant.BeginSprint();
		
		C.myCombatant.CancelCover();
		
		Combatant_Base leader = C.myCombatant.myData.mySquad.squadLeader.ReturnMyCombatant();
		
		if (Squad_Main.ReturnAmLeader(C.myCombatant.myData) || leader == null || AI_Wakeup.ReturnInCombatAlertState(leader.myController))
		{
			C.RemoveOneShot(OS_TattleToLeader);
			return true;
		}
			
		// Reach box is 5 plus both scales; with two scale-1 combatants that is 7 units. On arrival
		// it speaks, queues OS_Wakeup and clears its combat move orders.
		if (PriteVan.CheckInBox(leader, C.myCombatant, 5.0f + leader.MyScale + C.myCombatant.MyScale))
		{
			C.myCombatant.SpeakChatter(ChatterTypes.Spawned, 999.0f);
			C.myCombatant.PlayVoice(VoiceTypes.Affirmative, 999.0f);
			C.AddOneShot (OS_Wakeup);
			Orders_Manager.ClearMoveOrders (C.myCombatant, Orders_Manager.OrderUrgency.Combat, true);
			C.RemoveOneShot(OS_TattleToLeader);
			return true;
		}
		
		// A move order goes out only when no combat order is pending, so repeated pulses don't
		// stack orders.
		if (C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0)
			Orders_Manager.IssueOrder (C.myCombatant, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.None, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, leader.myPosition, Vector3.right, leader, leader.myRoom);
		
		return false;
	}
	#endregion
	
	
	/// <summary>
	/// Ends once a kill target exists, or when a nearby search finds one, which also raises the
	/// alert status to Combat.
	/// </summary>
	public static bool OS_SeekTarget(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_SeekTarget;

		if (!C.IsPulseTime())
			return false;
		
		if (C.myKillTarget)
		{
			C.RemoveOneShot(OS_SeekTarget);
			return true;
		}
		
		if (AI_Manager.FindNewTargetNearMe(C, Combat_Manager.CheckVsParameter_Any))
		{
			Controller_Base.SetAlertStatus(C, AI_Wakeup.AlertStatus.Combat);
			C.RemoveOneShot(OS_SeekTarget);
			return true;
		}
		return false;
	}
	
	
	
	public static bool SwapSafety(Controller_NPC C)
	{
		return SwapSafety(C.myCombatant);
	}

	/// <summary>
	/// Returns true when a swap must wait. A swap is allowed only if the combatant is on the floor,
	/// has no waypoints or a path purpose of None or Hunting, and ReturnCanSwapWeapons allows it.
	/// Example: grounded, three waypoints, Hunting, able to swap gives false, so swapping may
	/// proceed.
	/// </summary>
	public static bool SwapSafety(Combatant_Base myDude)
	{
		return !(myDude.amTouchingFloor
			&& (myDude.myWaypoints.Count <= 0 || myDude.myPathfindPurpose == Pathfind_Main.PathPurpose.None || myDude.myPathfindPurpose == Pathfind_Main.PathPurpose.Hunting)
			&& myDude.ReturnCanSwapWeapons());
	}
	public static bool OS_Swap_Safety(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Swap_Safety;

		if (SwapSafety(C))
			return false;
		
		// Swaps only while SwapRetrySafety is set and the animator can return to base. If the flag
		// is set but animation isn't ready, it retries on a later call.
		if (C.myCombatant.SwapRetrySafety && C.myCombatant.ReturnCanSwapWeapons() && Anim_EventHandler.NotInTransition(C.myCombatant) && Anim_EventHandler.returnCanGoToBaseState(C.myCombatant))
		{
			C.myCombatant.SwapHeldWithStowed ();
			C.RemoveOneShot(OS_Swap_Safety);
			return true;
		}

		// A cleared flag abandons the swap.
		if (!C.myCombatant.SwapRetrySafety)
		{
			C.RemoveOneShot(OS_Swap_Safety);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Stows weapons while asleep. Ends at once when both hands are empty, when the NPC is no
	/// longer asleep, or when NeverStow or NoStow forbids stowing.
	/// </summary>
	public static bool OS_Swap_Asleep(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Swap_Asleep;

		if (!C.myCombatant.AmHoldItem(0) && !C.myCombatant.AmHoldItem(1))
		{
			C.RemoveOneShot(OS_Swap_Asleep);
			return true;
		}

		if (SwapSafety(C))
			return false;

		if (C.myCombatant.InUninterruptableAnimation() || !Anim_EventHandler.NotInTransition(C.myCombatant))
			return false;

		if (C.myAlertStatus != AI_Wakeup.AlertStatus.Asleep)
		{
			C.RemoveOneShot(OS_Swap_Asleep);
			return true;
		}

		// A random roll that passes RandomChance(0.9f) postpones the attempt to a later call.
		if (PriteVan.RandomChance(0.9f))
			return false;
		
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.NeverStow) || C.myCombatant.ReturnUsedWeapon(0).HaveTrait(WeaponTraits.NoStow))
		{
			C.RemoveOneShot(OS_Swap_Asleep);
			return true;
		}

		// Keeps requesting the swap each call until slot 0 is stowed or empty.
		if (C.myCombatant.AmHoldItem(0) && !C.myCombatant.myType_Character.AmStowItem(0))
		{
			C.myCombatant.AttemptSwapProcess ();
			return false;
		}
		
		C.RemoveOneShot(OS_Swap_Asleep);
		return true;
	}
	
	/// <summary>
	/// Draws a stowed weapon while awake. Ends if the NPC falls asleep, if slot 0 already holds a
	/// usable weapon, or if nothing usable is stowed.
	/// </summary>
	public static bool OS_Swap_Aware(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Swap_Aware;

        if (SwapSafety(C))
			return false;
		
		if (C.myCombatant.InUninterruptableAnimation() || !Anim_EventHandler.NotInTransition(C.myCombatant))
			return false;
		
		if (C.myAlertStatus == AI_Wakeup.AlertStatus.Asleep)
		{
			C.RemoveOneShot(OS_Swap_Aware);
			return true;
		}
		
		if (C.myCombatant.IsUseableWeapon_Held(0) || !C.myCombatant.IsUseableWeapon_Stowed(0))
		{
			C.RemoveOneShot(OS_Swap_Aware);
			return true;
		}
		
		// Swaps only when neither hand holds a usable weapon. Waypoints are reset when the kill
		// target shares the NPC's room. Otherwise, such as with a usable weapon in slot 1, it
		// finishes.
		if (!C.myCombatant.IsUseableWeapon_Held(0) && !C.myCombatant.IsUseableWeapon_Held (1) && C.myCombatant.IsUseableWeapon_Stowed (0, true))
		{
			C.myCombatant.AttemptSwapProcess ();
			if (C.myKillTarget != null && C.myKillTarget.myRoom == C.myCombatant.myRoom)
				C.myCombatant.ResetWaypoints();
			return false;
		}
			
		C.RemoveOneShot(OS_Swap_Aware);
		return true;
	}
	
	
	/// <summary>
	/// Waits while reloading is impossible or a reload grab is already in progress. It finishes
	/// when both held weapons are loaded.
	/// </summary>
	public static bool OS_Reload(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Reload;

		if (!C.myCombatant.CanReload() || C.myCombatant.myType_Character && C.myCombatant.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Reload)
			return false;
		
		if (C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.AmLoaded() && C.myCombatant.ReturnUsedWeapon(1).LinkedHeld.AmLoaded ())
		{
			C.RemoveOneShot(OS_Reload);
			return true;
		}
		
		//ran out
		if (!C.myCombatant.IsUseableWeapon_Held(0, false) && !C.myCombatant.IsUseableWeapon_Held(1, false))
		{
			C.AddOneShot(OS_Swap_ToValid);
			C.RemoveOneShot(OS_Reload);
			return true;
		}

		// Slot 0 is reloaded before slot 1. A started reload returns false so the next call can
		// handle the other slot.
		if (!C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.AmLoaded() && C.myCombatant.ReloadWeapon (0))
			return false;
		
		if (!C.myCombatant.ReturnUsedWeapon(1).LinkedHeld.AmLoaded() && C.myCombatant.ReloadWeapon (1))
			return false;
		
		// Reached when neither reload started; it finishes if CanReload still holds and keeps
		// waiting otherwise.
		if (C.myCombatant.CanReload())
		{
			C.RemoveOneShot(OS_Reload);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks for a usable weapon, checked only after the safety and animation checks and on the
	/// bots-double slow pulse.
	/// </summary>
	public static bool OS_Swap_ToValid (Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Swap_ToValid;

        if (SwapSafety(C))
			return false;
		
		if (C.myCombatant.InUninterruptableAnimation() || !Anim_EventHandler.NotInTransition(C.myCombatant))
			return false;
		
		if (!C.IsPulseTimeSlow_BotsDouble())
			return false;
		
		// When engaging a seen target with ThrowsOften, it throws one out-of-ammo weapon per call,
		// the slot 1 weapon first.
		if (C.engageSeenTarget && C.myOwner.HaveBehavior(BehaviorList.ThrowsOften))
		{
			if (!C.myCombatant.ReturnUsedWeapon(1).LinkedHeld.HaveAmmo(C.myCombatant))
			{
				C.myCombatant.EnactThrow(1, false);
				return false;
			}
			if (!C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.HaveAmmo(C.myCombatant))
			{
				C.myCombatant.EnactThrow(0, false);
				return false;
			}
		}

		if (C.myCombatant.HaveTrait(TraitList.NoWeapons))
		{
			C.RemoveOneShot(OS_Swap_ToValid);
			return true;
		}
		
		if (C.myCombatant.AmUnarmed && C.myCombatant.IsUseableWeapon_Stowed(0,false) )
		{
			C.myCombatant.AttemptSwapProcess();
			return false;
		}

		// Finishes once slot 0 has ammo, or once slot 1 is a ranged weapon with ammo.
		if (C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.HaveAmmo(C.myCombatant))
		{
			C.RemoveOneShot(OS_Swap_ToValid);
			return true;
		}

        if (C.myCombatant.ReturnUsedWeapon(1).AmRanged && C.myCombatant.ReturnUsedWeapon(1).LinkedHeld.HaveAmmo(C.myCombatant))
        {
            C.RemoveOneShot(OS_Swap_ToValid);
            return true;
        }
        // Non-bots draw a usable stowed weapon instead of dropping what they hold.
        if (!C.AmType_Bot() && !C.myCombatant.IsUseableWeapon_Held(0, false) && C.myCombatant.IsUseableWeapon_Stowed(0, true))
        {
            C.myCombatant.AttemptSwapProcess();

            return false;
        }

        // Last resort: drop the slot 1 item only if it is unusable, then always the slot 0 item,
        // and retry on a later pulse.
        if (!C.myCombatant.IsUseableWeapon_Held(1))
            C.myCombatant.DropHeld(0, 1);

        C.myCombatant.DropHeld(0, 0);

        return false;
	}
	
	
	
	
	/// <summary>
	/// Waits for SwapSafety, then requests a single swap and ends.
	/// </summary>
	public static bool OS_Swap_Tactical(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Swap_Tactical;

        if (SwapSafety(C))
			return false;

		C.myCombatant.AttemptSwapProcess ();
		C.RemoveOneShot(OS_Swap_Tactical);
		return true;
	}


	/// <summary>
	/// Ends once something is held in slot 0. Otherwise, on a pulse with no combat orders, it looks
	/// for a pickup within 25 units.
	/// </summary>
	public static bool OS_FindWeapon(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_FindWeapon;

		if (C.myCombatant.AmHoldItem(0))
		{
			C.RemoveOneShot(OS_FindWeapon);
			return true;
		}
		
		if (!C.IsPulseTime() || C.myCombatant.myOrders_Combat.Count > 0)
			return false;

		List<Item_Held> allPickups = C.myCombatant.myRoom.ReturnAllPickups(C.myCombatant.Position, C.myCombatant, 25.0f, WeaponCategories.None);
		if (allPickups.Count == 0)
			return false;

		Item_Held myTarget = null;

		// A weapon in the preferred category that is unowned and at rest is picked first;
		// otherwise a random pickup is chosen.
		if (C.myCombatant.myData.myCard && C.myCombatant.myData.ReturnWeaponPreference() != WeaponCategories.None)
			myTarget = allPickups.Find(o => o && o.myStats.WeaponCategory == C.myCombatant.myData.ReturnWeaponPreference() && !o.ReturnAmOwned() && o.AmAtRest ());
		
		if (myTarget == null)
			myTarget = PriteVan.RandomElement(allPickups);

		// Rejected choices just wait for a later pulse, which picks again. Grenade-slot items pass
		// only if thrown pickups are wanted and none is already carried.
		if (myTarget.AmQuest() 
			|| !C.myCombatant.CanCollectItem(myTarget) 
			|| !myTarget.HaveAmmo (C.myCombatant) 
			|| myTarget.notAWeapon 
			|| (myTarget.AmGrenadeSlot() && (!C.WantThrownWeaponPickups() || C.myCombatant.ReturnThrown_Item())))
			return false;

		// The target needs a simple path, or a node route that doesn't go through a door.
		if (!Pathfind_Main.CheckForSimplePath(C.myCombatant, C.myCombatant.Position, myTarget.Position) && !Pathfind_Main.ConfirmNodeReachableWithoutDoor(C.myOwner.myClosestNode, myTarget.ReturnClosestNode()))
			return false;

		Orders_Manager.IssueOrder (C.myCombatant, false, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Pickup, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, myTarget.myTransform.position, Vector3.zero, myTarget, myTarget.myRoom);
		C.RemoveOneShot(OS_FindWeapon);
		return true;
	}

    public static bool CurrentHeldItemInvalid(Item_Held inItem)
    {
        // True for a missing item or one flagged to decay on the floor.
        return (inItem == null || inItem.trait_DecayOnFloor);
    }

	/// <summary>
	/// Waits while ReturnCancelSprint holds, and ends without acting if there is no kill target.
	/// Otherwise it paths to the target, sprints, queues OS_SprintAttack except for Bullrush, and
	/// swaps in the charge sprint-ender module.
	/// </summary>
	public static bool OS_BeginSprintForSprintAttack(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_BeginSprintForSprintAttack;

		if (C.myCombatant.ReturnCancelSprint())
			return false;
		
		if (!C.myKillTarget)
		{
			C.RemoveOneShot(OS_BeginSprintForSprintAttack);
			return true;
		}
		
		Pathfind_Main.CreatePathMission(C.myCombatant, C.myKillTarget, Pathfind_Main.PathPurpose.None, Pathfind_Main.PathLock.None);
		C.myCombatant.BeginSprint(true);

		if (C.myCombatant.myChargeAction != ChargeAction.Bullrush)
		{
			C.AddOneShot(OS_SprintAttack);
		}
		C.AddModule(AI_Modules.M_SprintEnder_Charge);
		C.RemoveModule(AI_Modules.M_SprintEnder);
		// The start time is read by OS_SprintAttack's timer check.
		C.myFrame_SprintAttackStart = Game_Manager.timeInSceneScaled;
        // Heading preference: the first waypoint, then the target's position, then one step ahead
        // of the NPC.
        Vector3 startHeading = C.myOwner.myWaypoints.Count > 0 ? C.myOwner.myWaypoints[0].myPoint : C.myKillTarget ? C.myKillTarget.myTransform.position : C.myCombatant.myTransform.position + C.myCombatant.myTransform.forward;
		C.myCombatant.myAnimator.SetFacingGoal(startHeading - C.myCombatant.myTransform.position);
		// Launches at full bonus speed along the new facing.
		C.myCombatant.ApplySuddenVelocityToCharacter(C.myCombatant.myAnimator.myFacingGoal.normalized * C.myCombatant.ReturnMaxSpeed_WithBonuses());

		C.RemoveOneShot(OS_BeginSprintForSprintAttack);
		return true;
	}

	public static bool OS_SprintAttack(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_SprintAttack;

        // Keeps charging while a target exists, the NPC is sprinting and the target is out of
        // reach. Reach is scale + 1 + maxSpeed/4, so scale 1 at speed 8 gives 4. At least one more
        // condition must also hold: no sights or the 90 timer not reached, Bullrush, off camera,
        // or inside the angry charge arc.
        if (C.myKillTarget && C.myCombatant.amSprinting
            && !PriteVan.CheckInRange(C.myCombatant, C.myKillTarget, C.myCombatant.MyScale + 1.0f + C.myCombatant.ReturnMaxSpeed_WithBonuses() / 4.0f)
            && ((!C.targetInSights || PriteVan.ScaledTimerFrameNotReached(C.myFrame_SprintAttackStart, 90.0f))
		    || (C.myCombatant.myChargeAction == ChargeAction.Bullrush || !C.myCombatant.seenByCamera || AI_Manager.AmInAngryChargeArc(C.myCombatant, C.myKillTarget))))
				return false;

		// Steamroll keeps going while more than one waypoint remains, or while a single waypoint
		// lies outside a 5-unit box.
		if (C.myCombatant.myChargeAction == ChargeAction.Steamroll
		    && (C.myCombatant.myWaypoints.Count > 1
                    || C.myCombatant.myWaypoints.Count == 1 && !PriteVan.CheckInBox(C.myOwner.Position, C.myOwner.myWaypoints[0].myPoint, 5.0f)))
		{
			//overshoot
			return false;
		}

		// Losing the target or the sprint also ends up here, resolving the dash.
		Combat_Manager.ResolveDashAttack(C);
		C.RemoveOneShot(OS_SprintAttack);
		return true;
	}

	public static bool OS_ThrowHook (Controller_NPC C)
	{
		C.debug_LastOneShot = OS_ThrowHook;

		// Runs only while the owner is in the Base state, paced by the slow pulse.
		if (C.myOwner.myState != StateList.Base || !C.IsPulseTimeSlow() || !C.myKillTarget || !AI_Manager.Decide_TargetInThrowRange(C))
			return false;

		// Slot 0 is preferred when both weapons return after being thrown.
		if (C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.amReturnThrown)
			AI_Manager.ThrowWeaponAtTarget(C, C.myKillTarget, 0); 
		else if (C.myCombatant.ReturnUsedWeapon(1).LinkedHeld.amReturnThrown)
			AI_Manager.ThrowWeaponAtTarget(C, C.myKillTarget, 1);

		// Stays active while the owner is still in Base after the throw.
		if (C.myOwner.myState == StateList.Base)
			return false;
		
		C.RemoveOneShot(OS_ThrowHook);
		return true;
	}
	
	public static bool OS_Celebrate(Controller_NPC C)
	{
		C.debug_LastOneShot = OS_Celebrate;

		// Cleared on every call, including calls that wait.
		C.engageSeenTarget = false;
		if (C.myCombatant.myState != StateList.Base || !Anim_EventHandler.NotInTransition(C.myCombatant, 0))
			return false;
		
		C.myCombatant.SpeakChatter(ChatterTypes.EnemyDown, 999.0f);
		
		if (C.myCombatant.myAnimSet.Congratulate && C.myCombatant.myAnimSet.Congratulate.HavePairs())
		{
			// Radius is 5 + (scale³ − 1): 5 at scale 1, 12 at scale 2.
			Combatant_Base celebFriend = C.myCombatant.ReturnCelebrateSquadmate(5.0f + (C.myOwner.MyScale * C.myOwner.MyScale * C.myOwner.MyScale - 1.0f));
			
			if (celebFriend != null)
			{
				// The friend's congratulate animation is used when it has one.
				if (celebFriend.myAnimSet.Congratulate)
					celebFriend.Synch_Emote(C.myCombatant, celebFriend.myAnimSet.Congratulate);
				else
					C.myCombatant.Synch_Emote(celebFriend, C.myCombatant.myAnimSet.Congratulate);
			}
		}
		
		// Without a synched emote, it cheers and emotes toward the target, or the world origin
		// when there is none.
		if (!C.myCombatant.amSynched)
		{
			C.myCombatant.PlayVoice(VoiceTypes.Cheer, 999.0f);
			C.myCombatant.Emote_Combat(C.myKillTarget? C.myKillTarget.myTransform.position : Vector3.zero);
		}
		
		C.RemoveOneShot(OS_Celebrate);
		
		// A ragdolled but living target triggers a search for a standing enemy.
		if (C.myKillTarget && C.myKillTarget.amRagdoll && !C.myKillTarget.AmDead())
			AI_Manager.FindNewTargetNearMe(C, Combat_Manager.CheckVsParameter_SeeAValidEnemy_Standing);
		
		return true;
	}
}
