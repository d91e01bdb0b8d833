/*
 * Holds per-tick boss behaviours for a Controller_NPC. The void methods are modules that run on
 * each tick while they are registered. The bool methods are one-shots: they remove themselves with
 * RemoveOneShot once their work is done and return false when they must be tried again. Every
 * public method first records itself in debug_LastModule or debug_LastOneShot. Several chains pass
 * control along by adding the next step before removing themselves: B_GilCharge → BOS_GilSteamroll
 * → B_GilChargeDuring → B_GilCharge, and BOS_VentEscape → BOS_CheckHankThruVent → BOS_HankSniper.
 * State shared between the steps lives on the controller, mainly myType_Boss.BossInt_0 and
 * BossFrame_0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boss_Modules
{
	public static void B_GilCharge(Controller_NPC C)
	{
		// Delegates to the same static method compare equal, so each freshly built delegate here
		// and in the Add/Remove calls refers to the same registered entry.
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_GilCharge);
		// The leap only starts from the base state, on a pulse tick, on the floor and with no jump
		// already under way, so it never overlaps another jump.
		bool notReady = C.myOwner.myState != StateList.Base || C.myCombatant.myJumpAction != JumpAction.NONE || 
			!C.IsPulseTime() || 
			!C.myCombatant.amTouchingFloor;
		if (!notReady)
		{
			// A leap is blocked for 600 after spawning. It is also blocked for 1200 after
			// BossFrame_0, which B_GilChargeDuring stamps when a charge ends. A myFrame_LostCorpus
			// above -1 that is still inside its own 240 window lifts that second block early.
			bool onCooldown = PriteVan.ScaledTimerFrameNotReached(C.myOwner.myFrame_Born, 600f) || 
				(!PriteVan.ScaledTimerFrameReached(C.myType_Boss.BossFrame_0, 1200f) && 
				(!((float)C.myOwner.myFrame_LostCorpus > -1f) || 
				!PriteVan.ScaledTimerFrameNotReached(C.myOwner.myFrame_LostCorpus, 240f)));
			if (!onCooldown)
			{
				// This reads PhaseNodes[0], so the pattern needs at least one node. While the
				// owner sits within 1 of the first node, nothing starts.
				bool awayFromStart = !PriteVan.CheckInBox(C.myType_Boss.CurrentPattern.PhaseNodes[0].myPosition, C.myOwner.Position, 1f);
				if (awayFromStart)
				{
					bool notCharging = C.myCombatant.myChargeAction == ChargeAction.NONE;
					if (notCharging)
					{
						// BossInt_0 keeps the chosen node. BOS_GilSteamroll later uses it as the
						// starting point of the lap.
						C.myType_Boss.BossInt_0 = PriteVan.randNum(0, C.myType_Boss.CurrentPattern.PhaseNodes.Count - 1);
						C.myCombatant.AttemptLeap(C.myType_Boss.CurrentPattern.PhaseNodes[C.myType_Boss.BossInt_0].myPosition, 1f, 999f, JumpAction.SlamAttack);
						// The boss faces along the edge from the chosen node to the next one,
						// wrapping at the end. With 4 nodes and index 3, it faces from node 3
						// toward node 0.
						C.myCombatant.myAnimator.SetFacingGoal(C.myType_Boss.CurrentPattern.PhaseNodes[(C.myType_Boss.BossInt_0 + 1 >= C.myType_Boss.CurrentPattern.PhaseNodes.Count) ? 0 : (C.myType_Boss.BossInt_0 + 1)].Position - C.myType_Boss.CurrentPattern.PhaseNodes[C.myType_Boss.BossInt_0].Position);
						C.myCombatant.PlayVoice(VoiceTypes.BigAttack, 999f);
						Pathfind_Main.ClearWaypointsAndTarget(C.myCombatant);
						// The steamroll is tried once right away and is queued as a one-shot
						// only if that attempt failed, so only a failed attempt is retried later.
						if (!Boss_Modules.BOS_GilSteamroll(C))
						{
							C.AddOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_GilSteamroll));
						}
						// The module removes itself even when the steamroll is left queued, so no
						// second leap can start until B_GilChargeDuring adds this module back.
						C.RemoveModule(new AI_Modules.Modules(Boss_Modules.B_GilCharge));
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a finished leap into a steamroll charge that circles the phase nodes. A false return
	/// means retry on a later tick. True means it is done or no longer applies.
	/// </summary>
	public static bool BOS_GilSteamroll(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_GilSteamroll);
		// With no nodes, the current pattern has nothing to circle, so the one-shot drops itself
		// instead of retrying forever.
		bool noNodes = C.myType_Boss.CurrentPattern.PhaseNodes.Count == 0;
		bool result;
		if (noNodes)
		{
			global::UnityEngine.Debug.Log("REMOVING STEAMROLL, WRONG PHASE");
			C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_GilSteamroll));
			result = true;
		}
		else
		{
			// A Locked path defers the steamroll. On the next attempt it clears the path and tries
			// again.
			bool locked = C.myCombatant.pathLock == Pathfind_Main.PathLock.Locked;
			if (locked)
			{
				result = false;
			}
			else
			{
				Pathfind_Main.ClearWaypointsAndTarget(C.myCombatant);
				bool cannotCharge = !AI_Manager.Charge_CheckConditions(C, null, false);
				if (cannotCharge)
				{
					result = false;
				}
				else
				{
					AI_Manager.Charge_Begin(C, false, ChargeAction.Steamroll);
					// Charge_Begin may decline. Only an active Steamroll charge action counts as
					// success.
					bool chargeFailed = C.myCombatant.myChargeAction != ChargeAction.Steamroll;
					if (chargeFailed)
					{
						result = false;
					}
					else
					{
						int laps = 1;
						int nodeIndex = C.myType_Boss.BossInt_0;
						// Waypoints are added one node at a time from BossInt_0 until there is one
						// full lap plus one, which returns to the start. With 4 nodes, start index
						// 2 and an empty list, the nodes added are 2, 3, 0, 1, 2.
						while ((float)C.myOwner.myWaypoints.Count < (float)(C.myType_Boss.CurrentPattern.PhaseNodes.Count * laps + 1))
						{
							Pathfind_Main.AddWaypoint(C.myOwner, C.myType_Boss.CurrentPattern.PhaseNodes[nodeIndex].Position, true);
							bool atLastNode = nodeIndex >= C.myType_Boss.CurrentPattern.PhaseNodes.Count - 1;
							if (atLastNode)
							{
								nodeIndex = 0;
							}
							else
							{
								nodeIndex++;
							}
						}
						// MoveLocked keeps the path from being replaced while the lap runs.
						C.myCombatant.pathLock = Pathfind_Main.PathLock.MoveLocked;
						// This reads nodes 0 and 1 whatever the starting node is, so the facing
						// relies on the pattern having at least two nodes.
						C.myCombatant.myAnimator.SetFacingGoal(C.myType_Boss.CurrentPattern.PhaseNodes[1].Position - C.myType_Boss.CurrentPattern.PhaseNodes[0].Position);
						C.myCombatant.myAnimator.SetFacingSpeed(300f);
						// B_GilChargeDuring takes this speed bonus off again with RemoveBonuses
						// when the charge ends.
						Bonus_Manager.GiveBonus(C.myCombatant.myData, BonusType.MoveSpeed, 8f, false, C.myCombatant.myAnimator);
						C.myCombatant.PlayVoice(VoiceTypes.Laugh, 999f);
						C.myCombatant.SpeakChatter(ChatterTypes.Chasing, 999f);
						C.AddModule(new AI_Modules.Modules(Boss_Modules.B_GilChargeDuring));
						C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_GilSteamroll));
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Waits for the steamroll to stop, then re-arms the charge cycle and stamps the cooldown
	/// start.
	/// </summary>
	public static void B_GilChargeDuring(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_GilChargeDuring);
		bool stillCharging = C.myCombatant.myState == StateList.Base && C.myCombatant.myChargeAction == ChargeAction.Steamroll;
		if (!stillCharging)
		{
			// A Locked path is left alone, so waypoints are only cleared when no lock holds them.
			bool notLocked = C.myCombatant.pathLock != Pathfind_Main.PathLock.Locked;
			if (notLocked)
			{
				Pathfind_Main.ClearWaypointsAndTarget(C.myCombatant);
			}
			Bonus_Manager.RemoveBonuses(C.myCombatant.myData, C.myCombatant.myAnimator);
			// B_GilCharge measures its 1200 cooldown from this stamp.
			C.myType_Boss.BossFrame_0 = Game_Manager.timeInSceneScaled;
			C.AddModule(new AI_Modules.Modules(Boss_Modules.B_GilCharge));
			C.RemoveModule(new AI_Modules.Modules(Boss_Modules.B_GilChargeDuring));
		}
	}

	public static void B_ExecuteConstant(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_ExecuteConstant);
		// Without a kill target that is a combatant, nothing is checked.
		bool noTarget = !C.myKillTarget || !C.myKillTarget.myType_Combatant;
		if (!noTarget)
		{
			Combat_Manager.CheckForExecution(C.myCombatant, C.myKillTarget.myType_Combatant, false, false, false);
		}
	}

	public static void B_SprintConstant(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_SprintConstant);
		C.myCombatant.BeginSprint();
	}

	public static void B_Coward(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Coward);
		AI_Modules.M_Coward(C);
	}

	public static void B_SniperConstant(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_SniperConstant);
		bool noTarget = !C.myKillTarget || !C.myKillTarget.myType_Combatant;
		if (!noTarget)
		{
			// myFrame_LastSnipedAt is kept on the target, so the 480 wait applies to that target
			// whoever sniped it last.
			bool readyToSnipe = PriteVan.ScaledTimerFrameReached(C.myKillTarget.myFrame_LastSnipedAt, 480f);
			if (readyToSnipe)
			{
				AI_Manager.RunSniperAim(C, false);
			}
		}
	}

	public static void B_GrenadeConstant(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_GrenadeConstant);
		bool noTarget = !C.myKillTarget || !C.myKillTarget.myType_Combatant;
		if (!noTarget)
		{
			// Same target, timer and aim call as B_SniperConstant.
			bool readyToSnipe = PriteVan.ScaledTimerFrameReached(C.myKillTarget.myFrame_LastSnipedAt, 480f);
			if (readyToSnipe)
			{
				AI_Manager.RunSniperAim(C, false);
			}
		}
	}

	public static void B_Church_PairsChargeAttack(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Church_PairsChargeAttack);
		// This runs only on ticks where IsPulseTimeDouble is false, and only when there is a kill
		// target.
		bool skip = C.IsPulseTimeDouble() || !C.myKillTarget;
		if (!skip)
		{
			// The check passes when this NPC meets the charge conditions, or when it is already
			// sprinting in a Bullrush.
			bool cannotCharge = !AI_Manager.Charge_CheckConditions(C, C.myKillTarget, true) && (!C.myCombatant.amSprinting || C.myCombatant.myChargeAction != ChargeAction.Bullrush);
			if (!cannotCharge)
			{
				// The pincer needs a squadmate, and that squadmate must meet the same charge
				// conditions against the same target.
				Combatant_Base squadmate = C.myCombatant.ReturnCelebrateSquadmate(-1f);
				bool noSquadmate = !squadmate;
				if (!noSquadmate)
				{
					bool squadmateCannotCharge = !AI_Manager.Charge_CheckConditions(squadmate.myController, C.myKillTarget, true);
					if (!squadmateCannotCharge)
					{
						// Both vectors point from the other party back to the owner. The target
						// must be nearer than the squadmate, and the dot product of the two
						// directions must be at least 0.75, which is about 41 degrees or less.
						// Together these place the target roughly between the owner and the
						// squadmate.
						bool badAngle = (C.myOwner.Position - C.myKillTarget.Position).sqrMagnitude > (C.myOwner.Position - squadmate.Position).sqrMagnitude || 
							Vector3.Dot((C.myOwner.Position - C.myKillTarget.Position).normalized, (C.myOwner.Position - squadmate.Position).normalized) < 0.75f;
						if (!badAngle)
						{
							// The ray runs from the owner's head toward the squadmate, because
							// the direction is squadmate minus owner, and it is as long as the gap
							// between them.
							bool lineBlocked = Physics.Raycast(C.myOwner.ReturnAimPoint_Head().position, squadmate.ReturnAimPoint_Head().position - C.myOwner.ReturnAimPoint_Head().position, (C.myOwner.ReturnAimPoint_Head().position - squadmate.ReturnAimPoint_Head().position).magnitude, Pathfind_Main.impassibleTerrain | 1 << LayerMask.NameToLayer("PathBlock"));
							if (!lineBlocked)
							{
								// The squadmate is handed the same kill target before both
								// Bullrush charges start, so the two charge at the same foe.
								AI_Manager.SetKillTarget(squadmate.myController, C.myKillTarget);
								AI_Manager.Charge_Begin(C, true, ChargeAction.Bullrush);
								AI_Manager.Charge_Begin(squadmate.myController, true, ChargeAction.Bullrush);
							}
						}
					}
				}
			}
		}
	}

	public static void B_Jorge_EmoteAttack(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Jorge_EmoteAttack);
		// Right Shift logs the three blocking flags, true meaning blocked, in the same order as
		// the check below.
		bool debugKey = Input.GetKeyDown(KeyCode.RightShift);
		if (debugKey)
		{
			global::UnityEngine.Debug.Log((!(C.myAlertStatus == AI_Wakeup.AlertStatus.Combat)).ToString() + " " + (!C.IsPulseTimeSlow()).ToString() + " " + (!C.myCombatant.ReturnUsedWeapon(0).AmRanged).ToString());
		}
		bool notReady = C.myAlertStatus != AI_Wakeup.AlertStatus.Combat || !C.IsPulseTimeSlow() || !C.myCombatant.ReturnUsedWeapon(0).AmRanged;
		if (!notReady)
		{
			bool noAttack = !AI_Manager.ReturnUniversalAttackConditions(C);
			if (!noAttack)
			{
				bool invalidAttack = !AI_Manager.GeneralAttackValidCheck(C, true, true);
				if (!invalidAttack)
				{
					C.myCombatant.myAnimator.SetFaceTarget();
					// Weapons with a modded rate of fire above 1001 play clip 0 of the
					// E_Flamethrower card. All others play clip 1.
					int clipIndex = (C.myCombatant.ReturnUsedWeapon(0).LinkedRanged.myData.myRangedStats_Modded.myROF > 1001f) ? 0 : 1;
					// The attack animation is played through ApplyStun, which keeps the boss
					// committed to the clip while it runs.
					C.myCombatant.ApplyStun(StatCard_Animation.ReturnCardByName("E_Flamethrower").myClips[clipIndex], StunAction.NONE);
					Combat_Manager.DangerAttackFlash(C.myOwner);
				}
			}
		}
	}

	public static void B_FindBigThrowable_Distractable(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_FindBigThrowable_Distractable);
		// Item seeking resumes only once 300 has passed since the boss was last hit.
		bool recovered = PriteVan.ScaledTimerFrameReached(C.myCombatant.myFrame_LastHit, 300f);
		if (recovered)
		{
			Boss_Modules.B_FindBigThrowable(C);
		}
	}

	public static void B_FindBigThrowable(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_FindBigThrowable);
		// The room's weapon count gates the search, but the item is looked for in listMelee.
		bool condition = !C.IsPulseTime() || C.myCombatant.myRoom.listWeapons.Count == 0;
		if (!condition)
		{
			// While the boss lacks a throw-only item, it stops engaging seen targets so it can
			// fetch one.
			bool notThrowOnly = !C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.throwOnly;
			if (notThrowOnly)
			{
				C.engageSeenTarget = false;
			}
			bool noPathPurpose = C.myCombatant.myPathfindPurpose == Pathfind_Main.PathPurpose.None;
			if (noPathPurpose)
			{
				bool idleOrCover = C.myCombatant.myState == StateList.Base || C.myCombatant.myState == StateList.Cover;
				if (idleOrCover)
				{
					bool alreadyHolding = C.myCombatant.AmHoldItem(0) && C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.throwOnly;
					if (!alreadyHolding)
					{
						bool noMelee = C.myCombatant.myRoom.listMelee.Count == 0;
						if (!noMelee)
						{
							// Find returns the first item in list order that is hefty, throw-only,
							// unowned and at rest, or null when none match.
							Item_Held item = new List<Item_Held>(C.myCombatant.myRoom.listMelee).Find((Item_Held o) => o.myStats.Trait_TooHeftyToWield && o.throwOnly && !o.ReturnAmOwned() && o.AmAtRest());
							bool canCollect = item && !item.AmQuest() && C.myCombatant.CanCollectItem(item, 0);
							if (canCollect)
							{
								// Ranged items are only taken if they have ammo for this
								// combatant.
								bool usable = !item.amRanged || item.amRanged.HaveAmmo(C.myCombatant);
								if (usable)
								{
									Pathfind_Main.CreatePathMission(C.myCombatant, item, Pathfind_Main.PathPurpose.Pickup, Pathfind_Main.PathLock.MoveLocked);
								}
							}
						}
					}
				}
			}
		}
	}

	public static void B_FindBigMelee(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_FindBigMelee);
		// Unlike B_FindBigThrowable, this runs on IsPulseTimeDouble ticks.
		bool condition = !C.IsPulseTimeDouble() || C.myCombatant.myRoom.listWeapons.Count == 0;
		if (!condition)
		{
			bool notHefty = !C.myCombatant.ReturnUsedWeapon(0).Trait_TooHeftyToWield;
			if (notHefty)
			{
				C.engageSeenTarget = false;
			}
			bool noPathPurpose = C.myCombatant.myPathfindPurpose == Pathfind_Main.PathPurpose.None;
			if (noPathPurpose)
			{
				bool idleOrCover = C.myCombatant.myState == StateList.Base || C.myCombatant.myState == StateList.Cover;
				if (idleOrCover)
				{
					// A hefty item that is throw-only doesn't count here. This search wants hefty
					// melee that can be wielded.
					bool alreadyHolding = C.myCombatant.AmHoldItem(0) && C.myCombatant.ReturnUsedWeapon(0).Trait_TooHeftyToWield && !C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.throwOnly;
					if (!alreadyHolding)
					{
						bool noMelee = C.myCombatant.myRoom.listMelee.Count == 0;
						if (!noMelee)
						{
							Item_Held item = new List<Item_Held>(C.myCombatant.myRoom.listMelee).Find((Item_Held o) => o.myStats.Trait_TooHeftyToWield && !o.throwOnly && !o.ReturnAmOwned() && o.AmAtRest());
							bool canCollect = item && !item.AmQuest() && C.myCombatant.CanCollectItem(item, 0);
							if (canCollect)
							{
								bool usable = !item.amRanged || item.amRanged.HaveAmmo(C.myCombatant);
								if (usable)
								{
									Pathfind_Main.CreatePathMission(C.myCombatant, item, Pathfind_Main.PathPurpose.Pickup, Pathfind_Main.PathLock.MoveLocked);
								}
							}
						}
					}
				}
			}
		}
	}

	public static void B_FindThrowable(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_FindThrowable);
		bool condition = !C.IsPulseTime() || C.myCombatant.myRoom.listWeapons.Count == 0;
		if (!condition)
		{
			bool notThrown = !C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.amThrown;
			if (notThrown)
			{
				C.engageSeenTarget = false;
			}
			bool noPathPurpose = C.myCombatant.myPathfindPurpose == Pathfind_Main.PathPurpose.None;
			if (noPathPurpose)
			{
				bool idleOrCover = C.myCombatant.myState == StateList.Base || C.myCombatant.myState == StateList.Cover;
				if (idleOrCover)
				{
					bool alreadyHolding = C.myCombatant.AmHoldItem(0) && C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.amThrown;
					if (!alreadyHolding)
					{
						bool noThrown = C.myCombatant.myRoom.listThrown.Count == 0;
						if (!noThrown)
						{
							// A random thrown item is picked. Ownership and reach are left to
							// CanCollectItem.
							Item_Held item = PriteVan.RandomElement<Item_Held>(C.myCombatant.myRoom.listThrown);
							bool canCollect = item && !item.AmQuest() && C.myCombatant.CanCollectItem(item, 0);
							if (canCollect)
							{
								bool usable = !item.amRanged || item.amRanged.HaveAmmo(C.myCombatant);
								if (usable)
								{
									Pathfind_Main.CreatePathMission(C.myCombatant, item, Pathfind_Main.PathPurpose.Pickup, Pathfind_Main.PathLock.MoveLocked);
									// Combatants with the Runner behaviour sprint to the pickup.
									bool condition2 = Stats_Manager.HaveBehavior(C.myOwner, BehaviorList.Runner);
									if (condition2)
									{
										C.myCombatant.ForceOrQueueSprint(true);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public static void B_MachinegunThrowable(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_MachinegunThrowable);
		// The boss only fires when a kill target exists, it holds a ranged weapon and the target
		// is outside range 5.
		bool shouldShoot = C.myKillTarget && C.myCombatant.ReturnUsedWeapon(0).AmRanged && !PriteVan.CheckInRange(C.myOwner, C.myKillTarget, 5f);
		if (shouldShoot)
		{
			Combat_Manager.EngageAttack_Shoot(C.myCombatant, 0, C.myCombatant.ReturnUsedWeapon(0).LinkedRanged);
		}
	}

	public static void B_Tricky_Watch(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Tricky_Watch);
		// The emote plays only at a true idle moment: base state, no waypoints, no combat or idle
		// orders and no cutscene. The chance grows with timeScaled, so at 2 it is 0.002 instead of
		// 0.001.
		bool idleMoment = C.myCombatant.myState == StateList.Base && C.myCombatant.myWaypoints.Count == 0 && 
			C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count + C.myCombatant.myOrders[Orders_Manager.OrderUrgency.Idle].Count == 0 && 
			!C.myCombatant.myCutscene && 
			PriteVan.RandomChance(0.001f * Game_Manager.timeScaled);
		if (idleMoment)
		{
			C.myCombatant.PlayAsEmote(StatCard_Animation.ReturnCardByName("E_Tricky"));
		}
	}

	public static void B_Tricky_PullLever_1(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Tricky_PullLever_1);
		// Lever 1 runs on IsPulseTime ticks and lever 2 on IsPulseTimeOpposite ticks, so the two
		// modules act on different checks.
		bool offPulse = !C.IsPulseTime();
		if (!offPulse)
		{
			// The lever is only sought while waves are active and the boss is free of paths, locks
			// and cutscenes.
			bool busy = C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None || 
				C.AmLocked() || 
				Wave_Manager.NoWavesActive() || 
				C.myCombatant.myCutscene;
			if (!busy)
			{
				Interactive_Main lever = Event_Manager.ReturnObjectBySerialAndType<Interactive_Main>("lever1");
				bool leverFound = lever;
				if (leverFound)
				{
					// The boss walks to the lever's synch point with a Use purpose, so arrival
					// triggers the interaction.
					Pathfind_Main.CreatePathMission(C.myCombatant, lever.mySynchPoint.transform.position, lever, Pathfind_Main.PathPurpose.Use, Pathfind_Main.PathLock.MoveLocked);
				}
			}
		}
	}

	public static void B_Tricky_PullLever_2(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_Tricky_PullLever_2);
		bool offPulse = !C.IsPulseTimeOpposite();
		if (!offPulse)
		{
			bool busy = C.myCombatant.myPathfindPurpose != Pathfind_Main.PathPurpose.None || 
				C.AmLocked() || 
				Wave_Manager.NoWavesActive() || 
				C.myCombatant.myCutscene;
			if (!busy)
			{
				Interactive_Main lever = Event_Manager.ReturnObjectBySerialAndType<Interactive_Main>("lever2");
				bool leverFound = lever;
				if (leverFound)
				{
					Pathfind_Main.CreatePathMission(C.myCombatant, lever.mySynchPoint.transform.position, lever, Pathfind_Main.PathPurpose.Use, Pathfind_Main.PathLock.MoveLocked);
				}
			}
		}
	}

	public static void B_VentSeek(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_VentSeek);
		// The boss needs a tac bar above 8, 400 since it last left an entrance, and no door path
		// already being approached.
		bool notReady = !C.IsPulseTime() || 
			C.myOwner.myType_Combatant.myData.myTacbar <= 8f || 
			PriteVan.ScaledTimerFrameNotReached(C.myOwner.myType_Combatant.myFrame_LastLeaveEntrance, 400f) || 
			C.myOwner.AmDoorPath_Approaching();
		if (!notReady)
		{
			bool aiming = C.myOwner.myPersonalInterface.mySniperAim_Attacker;
			if (!aiming)
			{
				// Only vents within 50 of the owner count.
				Entrance_Base vent = Boss_Modules.ReturnClosestVent(C.myOwner.myRoom, C.myOwner, 50f);
				bool ventFound = vent;
				if (ventFound)
				{
					Pathfind_Main.CreatePathMission_Door(C.myOwner.myType_Combatant, vent, Pathfind_Main.PathLock.MoveLocked);
					C.myOwner.myType_Combatant.ForceOrQueueSprint(false);
					// One unit of invincibility covers the dash to the vent.
					C.myOwner.MakeInvincible(1f);
				}
			}
		}
	}

	/// <summary>
	/// Keeps only entrances with no vocation requirement and a linked exit, then asks for the one
	/// nearest the checker within checkDist. The cast gives null when nothing is returned.
	/// </summary>
	private static Entrance_Base ReturnClosestVent(Room_Main inRoom, Target_Object inChecker, float checkDist)
	{
		List<World_Object> candidates = new List<World_Object>();
		for (int i = 0; i < inRoom.myEntrances.Count; i++)
		{
			bool unusable = inRoom.myEntrances[i].VocationRequirement != VocationList.NONE || 
				!inRoom.myEntrances[i].myLinkedEntrance;
			if (!unusable)
			{
				candidates.Add(inRoom.myEntrances[i]);
			}
		}
		return PriteVan.ReturnClosestWorldObject(candidates, inChecker.myTransform.position, checkDist) as Entrance_Base;
	}

	public static void B_HankWeaponSwap(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_HankWeaponSwap);
		bool notReady = !C.IsPulseTime() || !C.myKillTarget || C.disable_Attack || C.myOwner.myPersonalInterface.mySniperAim_Victim;
		if (!notReady)
		{
			// The weapon is wrong when being ranged matches being within 3. Holding a ranged
			// weapon at 2 away triggers a swap, and so does holding melee at 5 away.
			bool wrongWeapon = (bool)C.myOwner.myType_Combatant.ReturnHeld_Item(0).amRanged == PriteVan.CheckInRange(C.myOwner, C.myKillTarget, 3f);
			if (wrongWeapon)
			{
				C.myOwner.myType_Combatant.AttemptSwapProcess();
			}
		}
	}

	public static void B_RefillTacOnLeaveEntrance(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_RefillTacOnLeaveEntrance);
		// Refills only while inside a door path with a current entrance and a tac bar below its
		// max.
		bool noRefill = (float)C.myOwner.myType_Combatant.myData.myTacbar == C.myOwner.myType_Combatant.myData.myTacbarMax || 
			C.myOwner.myType_Combatant.currentEntrance == null || 
			!C.myOwner.AmDoorPath_Inside();
		if (!noRefill)
		{
			Combat_Manager.SetTacBar(C.myOwner.myType_Combatant, 100f);
		}
	}

	public static void B_SlasherRocket(Controller_NPC C)
	{
		C.debug_LastModule = new AI_Modules.Modules(Boss_Modules.B_SlasherRocket);
		// The swap is tried only from the base state with the main hand empty.
		bool busy = C.myOwner.myState != StateList.Base || C.myOwner.AmHoldItem(0);
		if (!busy)
		{
			C.myOwner.myType_Combatant.AttemptSwapProcess();
			// Removing the delegate from myAiModules directly makes this a single swap.
			C.myAiModules = (AI_Modules.Modules)Delegate.Remove(C.myAiModules, new AI_Modules.Modules(Boss_Modules.B_SlasherRocket));
		}
	}

	public static bool BOS_Swap_Minigun(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_Swap_Minigun);
		// Melee in the main hand is dropped first, so the tactical swap brings a ranged weapon to
		// hand.
		bool holdingMelee = C.myCombatant.AmHoldItem(0) && !C.myOwner.ReturnUsedWeapon(0).AmRanged;
		if (holdingMelee)
		{
			C.myCombatant.DropAllHeld(false, false, false);
		}
		// OS_Swap_Tactical is only called while the used weapon isn't ranged. The one-shot removes
		// itself only when that call returns true, and it retries otherwise.
		bool swapped = !C.myOwner.ReturnUsedWeapon(0).AmRanged && AI_OneShots.OS_Swap_Tactical(C);
		bool result;
		if (swapped)
		{
			C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_Swap_Minigun));
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public static bool BOS_SniperShocker(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_SniperShocker);
		// Removes itself on the first run and does nothing else.
		C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_SniperShocker));
		return true;
	}

	public static bool BOS_BreakHeld(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_BreakHeld);
		// Breaks the off-hand item first, then the main-hand item, then plays one break sound for
		// both.
		bool holdingOffhand = C.myOwner.AmHoldItem(1);
		if (holdingOffhand)
		{
			C.myCombatant.ReturnHeld_Item(1).BreakOnSurface();
		}
		bool holdingMain = C.myOwner.AmHoldItem(0);
		if (holdingMain)
		{
			C.myCombatant.ReturnHeld_Item(0).BreakOnSurface();
		}
		Audio_Manager.PlaySound("event:/Combat/Melee/Utility/MeleeBreak", 2.5f);
		C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_BreakHeld));
		return true;
	}

	public static bool BOS_DropHeld(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_DropHeld);
		C.myCombatant.DropHeld(0, 1);
		C.myCombatant.DropHeld(0, 0);
		C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_DropHeld));
		return true;
	}

	/// <summary>
	/// Sends the boss to the nearest usable vent anywhere in the room. It returns false to retry
	/// when the room has none.
	/// </summary>
	public static bool BOS_VentEscape(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_VentEscape);
		Entrance_Base vent = Boss_Modules.ReturnClosestVent(C.myOwner.myRoom, C.myOwner, 999999f);
		bool noVent = !vent;
		bool result;
		if (noVent)
		{
			result = false;
		}
		else
		{
			// The move order uses Combat urgency and targets the vent's enter point.
			Orders_Manager.IssueOrder(C.myOwner.myType_Combatant, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Entrance, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, vent.ReturnEnterPoint(), Vector3.zero, vent, vent.myRoom, false, false);
			Bonus_Manager.GiveBonus(C.myCombatant.myData, BonusType.MoveSpeed, 15f, false, C.myCombatant.myAnimator);
			C.myOwner.myType_Combatant.ForceOrQueueSprint(false);
			C.myOwner.MakeInvincible();
			C.myOwner.ConsiderForAttack = false;
			C.myOwner.pathLock = Pathfind_Main.PathLock.MoveLocked;
			// BOS_CheckHankThruVent waits for the vent trip to finish.
			C.AddOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_CheckHankThruVent));
			// The serial is "HankDrop" plus currentPattern + 1, so pattern 0 forces the next
			// entrance to HankDrop1.
			C.myOwner.myType_Combatant.overrideNextEntrance = Event_Manager.ReturnObjectBySerialAndType<Entrance_Base>("HankDrop" + (C.myType_Boss.currentPattern + 1).ToString());
			C.disable_Attack = (C.disable_Defense = true);
			C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_VentEscape));
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Keeps the boss moving through the vents until overrideNextEntrance is cleared. It then
	/// readies sniping and hands over to BOS_HankSniper.
	/// </summary>
	public static bool BOS_CheckHankThruVent(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_CheckHankThruVent);
		// With no waypoints left, pursuit orders are rebuilt so the boss keeps travelling.
		bool noWaypoints = C.myOwner.myWaypoints.Count == 0;
		if (noWaypoints)
		{
			Orders_Manager.AttemptPursueOrders(C.myOwner.myType_Combatant, Orders_Manager.OrderUrgency.Combat);
		}
		bool notSprinting = !C.myOwner.amSprinting;
		if (notSprinting)
		{
			C.myOwner.myType_Combatant.ForceOrQueueSprint(false);
		}
		bool stillInVents = C.myOwner.myType_Combatant.overrideNextEntrance;
		bool result;
		if (stillInVents)
		{
			result = false;
		}
		else
		{
			bool isBoss = C.AmType_Boss();
			if (isBoss)
			{
				// BossInt_0 counts snipes in BOS_HankSniper, so it starts at 0 for each nest.
				C.myType_Boss.BossInt_0 = 0;
			}
			C.AddOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_HankSniper));
			C.myOwner.EndInvincible();
			C.myOwner.MakeUnbreakable();
			C.myOwner.ConsiderForAttack = true;
			C.myOwner.AttractEnemyAttention(false);
			// BOS_HankSniper removes IgnoreAutoEmbed again when the boss leaves the nest.
			C.myCombatant.myData.myTraits.Add(TraitList.IgnoreAutoEmbed);
			Combat_Manager.SetTacBar(C.myOwner.myType_Combatant, 100f);
			bool notRanged = !C.myOwner.myType_Combatant.ReturnUsedWeapon(0).AmRanged;
			if (notRanged)
			{
				C.myOwner.myType_Combatant.SwapHeldWithStowed(true);
			}
			List<Item_Held> heldItems = C.myOwner.myType_Combatant.ReturnAllHeldAndStowedItems();
			foreach (Item_Held item in heldItems)
			{
				// Ammo is reset on ranged items only. Thrown items and null entries are skipped.
				bool condition = !item || !item.amRanged || item.amThrown;
				if (!condition)
				{
					item.amRanged.ResetAmmo();
				}
			}
			// This removes the speed bonus that BOS_VentEscape gave.
			Bonus_Manager.RemoveBonuses(C.myCombatant.myData, C.myCombatant.myAnimator);
			C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_CheckHankThruVent));
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Runs the sniper nest. Each tick either waits or starts one sniper aim, and the branch always
	/// returns false. The exit block runs once the boss is exhausted, or once a boss has started 7
	/// aims and the current aim has ended.
	/// </summary>
	public static bool BOS_HankSniper(Controller_NPC C)
	{
		C.debug_LastOneShot = new AI_OneShots.OneShots(Boss_Modules.BOS_HankSniper);
		// The boss is exhausted when its tac bar is empty or trauma reaches half its health, for
		// example trauma 40 with health 80.
		bool exhausted = C.myOwner.MyTacBar <= 0f || 
			(double)C.myOwner.myTrauma >= (double)C.myOwner.MyHealth / 2.0;
		if (!exhausted)
		{
			bool keepSniping = !C.AmType_Boss() || C.myType_Boss.BossInt_0 < 7;
			if (keepSniping)
			{
				bool strayPath = C.myOwner.myWaypoints.Count > 0 && C.myOwner.myType_Combatant.myPathfindPurpose == Pathfind_Main.PathPurpose.None;
				if (strayPath)
				{
					Pathfind_Main.ClearWaypoints(C.myOwner);
				}
				// Pushing the last-attack frame 10 into the future and turning off rapid fire and
				// attack/defense keeps normal combat from acting while the boss is in the nest.
				C.myOwner.myFrame_LastAnyAttack = Game_Manager.timeInSceneScaled + 10f;
				C.decideRapidFire[0] = (C.decideRapidFire[1] = false);
				C.disable_Attack = (C.disable_Defense = true);
				bool aiming = C.myOwner.myPersonalInterface.mySniperAim_Attacker;
				if (aiming)
				{
					return false;
				}
				bool swapping = AI_OneShots.SwapSafety(C);
				if (swapping)
				{
					return false;
				}
				bool notRanged = !C.myOwner.myType_Combatant.ReturnUsedWeapon(0).AmRanged;
				if (notRanged)
				{
					global::UnityEngine.Debug.Log("Hank Swapping from Sniper Nest!");
					C.myOwner.myType_Combatant.AttemptSwapProcess();
					return false;
				}
				// The live player one is preferred. Otherwise the target is any foe within 500 of
				// the owner.
				AI_Manager.SetKillTarget(C, (Controller_Base.PlayerOne && !Controller_Base.PlayerOne.AmDead()) ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(C.myOwner, C.myOwner.myTransform.position, 500f, Combat_Manager.TargetType.Foe, null));
				bool noTarget = !C.myKillTarget;
				if (noTarget)
				{
					return false;
				}
				// The same target isn't sniped again within 75 of its last snipe.
				bool cannotSnipe = PriteVan.ScaledTimerFrameNotReached(C.myKillTarget.myFrame_LastSnipedAt, 75f) || 
					!Interface_SniperAim.CanSniperAim(C.myOwner, C.myKillTarget, true);
				if (cannotSnipe)
				{
					return false;
				}
				C.myOwner.SetFrozen(true);
				C.myOwner.myType_Combatant.ReturnUsedWeapon(0).LinkedRanged.ResetAmmo();
				// The aim lasts a random 1.5 to 3. The boss stays frozen until the exit block
				// unfreezes it.
				Interface_SniperAim.NewSniper_Aim(C.myOwner, C.myKillTarget, (float)PriteVan.randNum(1.5f, 3f), false);
				bool isBoss = C.AmType_Boss();
				if (isBoss)
				{
					C.myType_Boss.BossInt_0++;
				}
				Pathfind_Main.ClearWaypoints(C.myOwner);
				return false;
			}
		}
		// When the boss is exhausted it leaves at once. When it ran out of snipes, it first waits
		// for the current aim to end.
		bool stillAiming = !exhausted && C.myOwner.myPersonalInterface.mySniperAim_Attacker;
		bool result;
		if (stillAiming)
		{
			result = false;
		}
		else
		{
			C.myOwner.SetFrozen(false);
			// The serial is "HankSniper" plus currentPattern + 1, the nest camera matching the
			// HankDrop entrance used on the way in.
			Event_Manager.ReturnObjectBySerialAndType<Camera_Area>("HankSniper" + (C.myType_Boss.currentPattern + 1).ToString()).SetOn(false);
			C.myCombatant.myData.myTraits.Remove(TraitList.IgnoreAutoEmbed);
			C.myCombatant.EndRagdoll(true);
			// The boss leaves by entering the "HankLeap" vehicle closest to it.
			Vehicle_Base leapVehicle = PriteVan.ReturnClosestWorldObject(Event_Manager.ReturnObjectsBySerial("HankLeap"), C.myOwner.myTransform.position) as Vehicle_Base;
			leapVehicle.Enter_Start(C.myOwner.myType_Combatant);
			global::UnityEngine.Debug.Log(C.myOwner.myType_Combatant.currentVehicle);
			C.disable_Attack = (C.disable_Defense = false);
			C.myOwner.EndUnbreakable();
			Combat_Manager.SetTacBar(C.myOwner.myType_Combatant, 100f);
			C.myOwner.myTrauma = 0f;
			C.myOwner.myType_Combatant.ReturnUsedWeapon(0).LinkedRanged.ResetAmmo();
			C.myCombatant.MakeInvincible(0.75f);
			C.myOwner.AttractEnemyAttention(false);
			global::UnityEngine.Debug.DrawRay(leapVehicle.ReturnEnterPoint() + Vector3.left * 0.1f, Vector3.up * 100f, Color.yellow, 100f);
			// Stamping this restarts the 400 wait that B_VentSeek checks before seeking another
			// vent.
			C.myOwner.myType_Combatant.myFrame_LastLeaveEntrance = Game_Manager.timeInSceneScaled;
			C.RemoveOneShot(new AI_OneShots.OneShots(Boss_Modules.BOS_HankSniper));
			result = true;
		}
		return result;
	}
}
