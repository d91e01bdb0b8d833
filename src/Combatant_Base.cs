/*
 * Runs a combatant's life each frame. Update, fixed-update and late-update delegates handle
 * movement, pathfinding upkeep, trauma and tac-bar recovery, fall detection, snapping, and
 * shrinking or deactivating after death. A combatant is built by CreateCombatant, which adds the
 * component to a generated animator object and then calls Init, AssignController and, for anything
 * that is not a menu dummy, PostInit. MorphCombatant runs the same steps again on the same object.
 * State passes between methods through shared fields: FixedMove_CalculateVelocity writes
 * calculatedVelocity and softenAccel for FixedMove_ApplyVelocity, and LateUpdate_Default sets the
 * mySnapPoint that HandleSnapping moves toward in the next fixed step. Conversion is deferred:
 * PrepareForCoversion stores a card and a faction, and Update_Deactivated does the morph a scaled
 * delay after death.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cutscene;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using XInputDotNetPure;

public partial class Combatant_Base : Target_Object
{
	/// <summary>
	/// Runs as myUpdateFunction. The controller runs first, so the command timestamp it sets is
	/// current for the activity check below. Controller exceptions are logged and swallowed, so the
	/// physics and state upkeep later in the frame still runs.
	/// </summary>
	public virtual void Update_Default()
	{
		if (myController != null && !AmDespawning)
		{
			try
			{
				myController.RunController();
			}
			catch (Exception ex)
			{
				Debug.LogError("<color=red>ERROR</color> Controller error for " + base.name + "\n" + ex, this);
			}
		}
		myAnimator.UpdateAnimController_BeforeAnimation();
		// Any activity counts as receiving a command and refreshes myFrame_LastCommandReceived: a
		// non-neutral state, noticeable motion (speed above about 0.32), or a controller command
		// within 150 scaled frames. The AssignClosestNode check below reads that timestamp to
		// refresh the closest node.
		if (myState != StateList.Base || myRigidbody.velocity.sqrMagnitude > 0.1f || (HaveController() && PriteVan.ScaledTimerFrameNotReached(myController.myFrame_LastCommandGiven, 150f)))
		{
			myFrame_LastCommandReceived = Game_Manager.timeInSceneScaled;
		}
		if (myState == StateList.Base && myWaypoints.Count > 0)
		{
			Pathfind_Main.CheckWaypoints(this);
			// The wall-touch counter decays toward 0 at 0.05 per scaled frame. The thresholds 5
			// and 36 below are compared against whatever is left after this decay.
			pathfindWallTouchSafety = Mathf.MoveTowards(pathfindWallTouchSafety, 0f, 0.05f * Game_Manager.timeScaled);
			// A melee-approaching NPC that still has a kill target and passes 5 drops its current
			// path and asks the AI manager to plan the approach again.
			if (myController != null && myController.meleeApproach && pathLock == Pathfind_Main.PathLock.None && pathfindWallTouchSafety > 5f && myController.AmType_NPC() && (bool)myController.myKillTarget)
			{
				myController.meleeApproach = false;
				Pathfind_Main.ClearWaypoints(this);
				AI_Manager.ApproachTarget(myController.myType_NPC);
			}
			// Past 36, and at least 60 scaled frames after the last pathfind, a door path ends at
			// its last waypoint. Otherwise the path is retried while pathfindRetries is below 2,
			// or without limit under a path lock. Failing both, the waypoints are dropped.
			if (pathfindWallTouchSafety > 36f && PriteVan.ScaledTimerFrameReached(myFrame_LastPathfind, 60f))
			{
				if (AmDoorPath_Inside())
				{
					PathComplete(myWaypoints[myWaypoints.Count - 1]);
				}
				else if (pathLock != Pathfind_Main.PathLock.None || pathfindRetries < 2f)
				{
					if (!Pathfind_Main.CheckCloseEnough(this))
					{
						Pathfind_Main.RetryPathMission(this);
						pathfindRetries += 1f;
					}
				}
				else
				{
					ResetWaypoints();
				}
				// The counter restarts from 0, so it must build past 36 again before the next
				// recovery attempt.
				pathfindWallTouchSafety = 0f;
			}
		}
		// The timestamps are equal only on frames where the activity check above refreshed it, so
		// idle combatants skip the closest-node search.
		if (myRoom != null && myFrame_LastCommandReceived == Game_Manager.timeInSceneScaled)
		{
			AssignClosestNode(false);
		}
		Combat_Manager.CheckCompletedFireQueue(this, 0);
		Combat_Manager.CheckCompletedFireQueue(this, 1);
		Combat_Manager.ManageGunInWall(this);
		RunStateChecks();
		HandleRecoil();
		RegulateAimPenalties();
		RegulateLookPoint();
		// Recovery is skipped for the dead and for any combatant that has a synch leader.
		if (myState != StateList.Dead && !synchLeader)
		{
			if (myTrauma > 0f && !noRegenTrauma && myState != StateList.Grapple)
			{
				float num = Bonus_Manager.ReturnValueWithBonus(this, BonusType.TraumaRegen, traumaRecoverMult);
				// Worked numbers: at a regen value of 1 the wait is 60+420=480 scaled frames and
				// the divisor below is 500+3000=3500. At 2 they are 270 and 2000.
				healWaitTime = 60f + 420f / num;
				if (PriteVan.ScaledTimerFrameReached(myFrame_Heal, healWaitTime))
				{
					num = 500f + 3000f / num;
					// The step grows with the time elapsed past the wait, so recovery speeds up
					// the longer the wait runs. With num 3500, 700 frames past the wait removes
					// 0.2 per update.
					myTrauma = Mathf.MoveTowards(myTrauma, 0f, (PriteVan.ScaledTimeSinceFrame(myFrame_Heal) - healWaitTime) / num);
				}
			}
			if (myData.myTacbarMax > 0f && myTacTrauma > 0f)
			{
				// Drain per frame is tacLossMult*timeScaled/(1-HeathLossByDifficulty), capped at
				// the trauma left. A difficulty loss of 0.5 doubles the drain.
				float num2 = Mathf.Min(myTacTrauma, Combat_Manager.tacLossMult * Game_Manager.timeScaled / (1f - Health_Manager.HeathLossByDifficulty));
				Combat_Manager.SetTacBar(this, 0f - num2);
				// Once the bar hits zero, any remaining tac trauma is discarded instead of carried
				// over.
				if (MyTacBar == 0f)
				{
					myTacTrauma = 0f;
				}
				else
				{
					myTacTrauma -= num2;
				}
			}
		}
		if (!amTouchingFloor)
		{
			// The fall check starts on the first frame of falling faster than 5 while
			// haveCheckedFall is 0, or at any time when falling faster than 17.5. It is limited to
			// visible, non-ragdoll, unfrozen, gravity-driven fighters that are not on a platform.
			if (seenByCamera && !amRagdoll && !AmFrozen() && myRigidbody.useGravity && ((haveCheckedFall == 0 && previousVelocity.y < -5f) || previousVelocity.y < -17.5f) && !myPlatform)
			{
				// A fall starts at speeds beyond 17.5 while fewer than two checks are recorded, or
				// on the first check when no impassible terrain lies within 5 units below.
				// Otherwise haveCheckedFall becomes 1, and the raycast is not repeated.
				if ((haveCheckedFall < 2 && previousVelocity.y < -17.5f) || (haveCheckedFall == 0 && !Physics.Raycast(myTransform.position, Vector3.down, 5f, Pathfind_Main.impassibleTerrain)))
				{
					BeginFalling();
					CancelSprint(false);
				}
				else if (haveCheckedFall == 0)
				{
					haveCheckedFall = 1;
				}
			}
			if (!HaveRunKillMe && previousVelocity.y > 100f && myTransform.position.y > myRoom.flyToDeathYPoint)
			{
				Debug.LogError("  FLYING HIGH!  " + Time.frameCount + ": " + base.name + " -> " + previousVelocity.y, this);
			}
			// Death needs a downward speed beyond 90 under the room's fall point, or an upward
			// speed beyond 100 over its fly point. It also needs 90 scaled frames to have passed
			// since birth, since leaving an entrance and since the last ragdoll.
			if (!HaveRunKillMe && ((previousVelocity.y < -90f && myTransform.position.y < myRoom.fallToDeathYPoint) || (previousVelocity.y > 100f && myTransform.position.y > myRoom.flyToDeathYPoint)) && PriteVan.ScaledTimerFrameReached(myFrame_Born, 90f) && PriteVan.ScaledTimerFrameReached(myFrame_LastLeaveEntrance, 90f) && !PriteVan.ScaledTimerFrameNotReached(myFrame_Ragdolled, 90f))
			{
				FallToDeath(false);
			}
		}
		if (amTouchingFloor)
		{
			lastStandPos = myTransform.position;
		}
		// A cutscene in the camera's room marks every combatant as seen, whatever room they are
		// in. Otherwise the combatant must share the camera's room and be inside its view.
		if (((bool)Cutscene_Instance.currentCutscene && Cutscene_Instance.currentCutscene.myRoom == Cam_Main.currentRoom) || (Cam_Main.currentRoom == myRoom && Cam_Main.ReturnCameraSees(this)))
		{
			// On the frame a base-state fighter becomes visible, body rotation and animator facing
			// jump straight to the aim point, so it is not seen turning.
			if (!seenByCamera && myState == StateList.Base)
			{
				myTransform.rotation = Quaternion.LookRotation(PriteVan.ReturnVectorNoY(aim_Final - myTransform.position));
				myAnimator.SetFacingGoal(aim_Final - myTransform.position);
				myAnimator.UpdatePivotAim(9999f);
				myAnimator.LateUpdateStandardMethods(9999f);
			}
			seenByCamera = true;
		}
		else
		{
			seenByCamera = false;
		}
		// The first time a fighter is seen, this switches permanently, and its velocity is reset
		// to full bonus max speed along its current heading.
		if (!actNormalWhileOffCamera && seenByCamera)
		{
			actNormalWhileOffCamera = true;
			ApplySimpleVelocity(myRigidbody.velocity.normalized * ReturnMaxSpeed_WithBonuses());
		}
	}

	public void Update_Animation()
	{
		// Menu dummies animate on real time instead of scaled time.
		myAnimator.UpdateAnimation(amMenuDummy ? Game_Manager.timeReal : Game_Manager.timeScaled);
	}

	public void Update_Dead()
	{
		if (myController != null)
		{
			myController.RunController_Dead();
		}
		if (scaleDownOnDeath)
		{
			// Each update divides the parent scale by a factor that grows with the time since
			// death raised to 1.8. The shrink therefore accelerates, and the DeactivateMe check
			// below deactivates the fighter at 0.1.
			myAnimator.ReturnParentPoint().localScale /= 1f + Mathf.Pow(PriteVan.ScaledTimeSinceFrame(myFrame_Died), 1.8f) * 0.00002f * Game_Manager.timeScaled;
		}
		HandleIncapacitation();
		Update_Deactivated();
		RunStateChecks_Dead();
		// Shrinking fighters deactivate at parent scale 0.1. Others deactivate after the card's
		// DeactivateTime has passed since death, and only while not incapacitated.
		if ((scaleDownOnDeath && myAnimator.ReturnParentPoint().localScale.x <= 0.1f) || (!scaleDownOnDeath && !amIncapacitated && PriteVan.ScaledTimerFrameReached(myFrame_Died, MyCard.DeactivateTime)))
		{
			DeactivateMe();
		}
	}

	public void Update_Deactivated()
	{
		// A ragdoll falling faster than 90 below the fall point is removed. Squad-locked
		// characters only have their GameObject disabled, and the rest go through FallToDeath.
		if (amRagdoll && myAnimator_Character.CoreParts[0].velocity.y < -90f && myTransform.position.y < myRoom.fallToDeathYPoint)
		{
			if (myData.lockedIntoSquad)
			{
				gameObject.SetActive(false);
			}
			else
			{
				FallToDeath(true);
			}
		}
		// The conversion delay scales with size: at scale 1.5 it is 90 scaled frames after death.
		if (WillConvertOnDeath() && PriteVan.ScaledTimerFrameReached(myFrame_Died, 60f * MyScale))
		{
			AttemptConvertToStoredCharacter();
		}
	}

	/// <summary>
	/// Velocity is calculated and then applied. Collider material and snapping come afterwards, so
	/// they read this step's previousVelocity.
	/// </summary>
	public void FixedUpdate_Default()
	{
		if (ReturnCanMove())
		{
			FixedMove_CalculateVelocity();
		}
		else
		{
			calculatedDirection = (calculatedVelocity = Vector3.zero);
		}
		FixedMove_ApplyVelocity();
		// penaltyAccel never drops below 1, the neutral value for the acceleration divisor.
		penaltyAccel = Mathf.Max(1f, penaltyAccel - 0.2f * Game_Manager.timeScaled);
		if (amSprinting && ReturnCancelSprint())
		{
			CancelSprint(true);
		}
		SetCollider();
		HandleSnapping();
	}

	private void FixedMove_CalculateVelocity()
	{
		if (AmFrozen())
		{
			calculatedDirection = Vector3.zero;
		}
		else
		{
			softenAccel = 1f;
			if (myWaypoints.Count > 0)
			{
				// Gravity-driven fighters steer on the horizontal plane only, and fighters without
				// gravity steer fully in 3D. The waypoint's dirChangeSpeed later scales the
				// acceleration rate.
				calculatedDirection = (myRigidbody.useGravity ? PriteVan.ReturnVectorNoY(myWaypoints[0].myPoint - myTransform.position) : (myWaypoints[0].myPoint - myTransform.position));
				softenAccel = myWaypoints[0].dirChangeSpeed;
				calculatedDirection.Normalize();
			}
			else
			{
				calculatedDirection = myControllerDirection;
				softenAccel = 1f;
			}
			// Visible sprinters without a path lock never stand still: with no input they run
			// forward. Once they act normally, they turn from their previous velocity by at most
			// 0.8 radians per scaled frame, or 0.08 during a charge action, divided by scale.
			if (amSprinting && seenByCamera && pathLock == Pathfind_Main.PathLock.None)
			{
				if (calculatedDirection == Vector3.zero)
				{
					calculatedDirection = myTransform.forward;
				}
				else if (actNormalWhileOffCamera)
				{
					calculatedDirection = Vector3.RotateTowards(previousVelocity.normalized, calculatedDirection, ((myChargeAction == ChargeAction.NONE) ? 0.8f : 0.08f) / MyScale * Game_Manager.timeScaled, 1f);
				}
				calculatedDirection.Normalize();
			}
			// Visible robotic fighters that are not sprinting stop until they face within 2
			// degrees of the move direction.
			if (am_Robotic && !amSprinting && Vector3.Angle(myTransform.forward, PriteVan.ReturnVectorNoY(calculatedDirection)) > 2f && seenByCamera)
			{
				calculatedVelocity = Vector3.zero;
				return;
			}
			float num = 0f;
			num = ReturnMaxSpeed_WithBonuses() * ReturnSpeedMultiplier();
			if (myWaypoints.Count > 0 && !amSprinting)
			{
				num = Mathf.Min(num, myWaypoints[0].maxSpeed);
			}
			num *= ReturnSpeedMods();
			if (myWaypoints.Count == 1 && !amSprinting)
			{
				// On the final waypoint, speed falls off over the last unit of distance, because
				// Lerp clamps its t value. With a speed of 4 and a distance of 0.5 it gives
				// 0.4+(4-0.4)*0.5=2.2.
				num = Mathf.Lerp(0.4f, num, (myWaypoints[0].myPoint - myTransform.position).magnitude);
			}
			calculatedVelocity = calculatedDirection * num;
		}
	}

	private void FixedMove_ApplyVelocity()
	{
		// Velocity is driven only when grounded or when the collider is a trigger, and never while
		// ragdolled. Other cases just record the physics velocity.
		if ((amTouchingFloor || myCollider.isTrigger) && !amRagdoll)
		{
			if (amFrictionless)
			{
				previousVelocity = frictionlessDirection;
				myRigidbody.velocity = previousVelocity;
				return;
			}
			// Melee movement eases 10% toward the target each step and ignores the accel settings.
			if (myState == StateList.Melee)
			{
				previousVelocity = Vector3.Lerp(previousVelocity, calculatedVelocity, 0.1f);
				myRigidbody.velocity = previousVelocity;
				return;
			}
			float num = 1f;
			if (myRigidbody.velocity.sqrMagnitude > calculatedVelocity.sqrMagnitude)
			{
				// This branch assignment is overwritten by the assignment to num below, which
				// recomputes the rate using the same rules.
				num = ((myRigidbody.velocity.sqrMagnitude > Mathf.Pow(ReturnMaxSpeed_WithBonuses(), 2f)) ? 1.5f : speedDeAccel);
			}
			else
			{
				num = speedAccel;
			}
			// Above bonus max speed the rate is 1.5, and Lerp clamps t to 1, so velocity snaps to
			// the target. Below it, speedDeAccel applies when slowing and speedAccel when speeding
			// up.
			num = ((!(myRigidbody.velocity.sqrMagnitude > ReturnMaxSpeed_WithBonuses() * ReturnMaxSpeed_WithBonuses())) ? ((speedDeAccel == speedAccel) ? speedAccel : ((myRigidbody.velocity.sqrMagnitude > calculatedVelocity.sqrMagnitude) ? speedDeAccel : speedAccel)) : 1.5f);
			// Recent penalties slow acceleration quadratically: penaltyAccel = 2 quarters the
			// rate. penaltyAccel decays back to 1 at 0.2 per scaled frame (in FixedUpdate_Default).
			num /= penaltyAccel * penaltyAccel;
			num *= softenAccel;
			float num2 = 0f;
			float num3 = 1f;
			// Until a fighter has been seen, the lerp t is raised by at least timeScaled, which
			// reaches the target at normal time scale. Velocity is also multiplied by
			// 1+10*speedBoost_OffCam.
			if (!actNormalWhileOffCamera)
			{
				num2 = 1f * Game_Manager.timeScaled + 20f * speedBoost_OffCam;
				num3 = 1f + 10f * speedBoost_OffCam;
			}
			if ((bool)myPlatform && myRigidbody.useGravity)
			{
				// On a platform, the rigidbody's own vertical speed is kept so the platform
				// carries the fighter.
				calculatedVelocity.y = myRigidbody.velocity.y;
			}
			myRigidbody.velocity = Vector3.Lerp(previousVelocity, calculatedVelocity * num3, num + num2);
			previousVelocity = myRigidbody.velocity;
		}
		else if (myState == StateList.Base && myRigidbody.useGravity && previousVelocity.y < -10f && !amRagdoll && Stats_Manager.HaveTrait(this, TraitList.Clumsy))
		{
			// A clumsy fighter in base state that falls faster than 10 while airborne drops into a
			// spinning ragdoll.
			ApplyRagdoll();
			myAnimator_Character.ApplyRagdollSpin(35f);
			previousVelocity = (myCollider.isTrigger ? myAnimator.coreRigidbody.velocity : myRigidbody.velocity);
		}
		else
		{
			previousVelocity = (myCollider.isTrigger ? myAnimator.coreRigidbody.velocity : myRigidbody.velocity);
		}
	}

	private void SetCollider()
	{
		// The stopped material applies when snapped or synched without a melee point, or when
		// grounded on a platform or nearly still (speed under about 0.22). Everything else gets
		// the moving material.
		targetMaterial = ((!myCollider.isTrigger && !amFrictionless && ((bool)mySnapObject || (bool)synchPartner) && !MeleePointIsAssigned()) || (myRigidbody.useGravity && amTouchingFloor && ((bool)myPlatform || previousVelocity.sqrMagnitude < 0.05f)) ? PhysMat_Stopped : PhysMat_Moving);
		// The material is assigned only when its instance ID changes, so an unchanged material is
		// not written every step.
		if (targetMaterial.GetInstanceID() != prevMaterialID)
		{
			myCollider.material = targetMaterial;
			prevMaterialID = targetMaterial.GetInstanceID();
		}
	}

	private void HandleSnapping()
	{
		if (ReturnAmStanding() && ((bool)mySnapObject || MeleePointIsAssigned() || (bool)synchFollower || (bool)synchLeader))
		{
			// Moves toward the snap point from LateUpdate_Default, with the snap speed divided by
			// 100.
			MoveMe(mySnapPoint, mySnapSpeed * 0.01f);
		}
	}

	public void FixedUpdate_Deactivated()
	{
	}

	public void LateUpdate_Default()
	{
		myAnimator.LateUpdateAnimation(amMenuDummy ? Game_Manager.timeReal : Game_Manager.timeScaled);
		// A synch is cancelled when the partner no longer points back at this combatant and their
		// states differ.
		if ((bool)synchFollower && synchFollower.synchLeader != this && synchFollower.myState != myState)
		{
			CancelSynch();
		}
		if ((bool)synchLeader && synchLeader.synchFollower != this && synchLeader.myState != myState)
		{
			CancelSynch();
		}
		// Only mutual partners are aligned. The led side faces and snaps to the leader's synch
		// node. The leading side faces the follower and moves by half the gap between the follower
		// and its own synch node.
		if (amSynched && (bool)synchPartner && synchPartner.synchPartner == this)
		{
			if ((bool)synchLeader)
			{
				myAnimator.SetFacingGoal(synchPartner.myAnimator.mySynchNode.forward);
			}
			else if ((bool)synchFollower)
			{
				myAnimator.SetFacingGoal(synchPartner.myTransform.position - myTransform.position);
			}
			if ((bool)synchLeader)
			{
				mySnapPoint = synchPartner.myAnimator.mySynchNode.position;
			}
			else if ((bool)synchFollower)
			{
				mySnapPoint = myTransform.position + (synchPartner.myTransform.position - myAnimator.mySynchNode.position) * 0.5f;
			}
		}
		else if (MeleePointIsAssigned())
		{
			// Turret aim speeds below 1 keep the current forward direction. In melee with a
			// target, the fighter faces the target, and otherwise it faces myMeleeDir. Power
			// attacks and near-zero vectors leave facing unchanged.
			Vector3 goalPos = ((myTurretAimSpeed < 1f) ? myTransform.forward : ((!HaveMeleeTarget() || myState != StateList.Melee) ? myMeleeDir : (myMeleeTarget.myTransform.position - myTransform.position)));
			if (myMeleeAction != MeleeAction.PowerAttack && goalPos.sqrMagnitude >= 0.1f)
			{
				myAnimator.SetFacingGoal(goalPos);
			}
			mySnapPoint = myMeleeSnapPoint;
			// The melee snap keeps the fighter's own height, so it never lifts or sinks to reach
			// the point.
			mySnapPoint.y = myTransform.position.y;
		}
		// A snap object overrides any snap point set above.
		if (mySnapObject != null)
		{
			mySnapPoint = mySnapObject.position;
			myAnimator.SetFacingGoal(mySnapObject.forward);
		}
		if (!mySnapObject && !MeleePointIsAssigned() && !synchFollower && !synchLeader)
		{
			return;
		}
		ManageSnap();
		// A path lock with waypoints outside an entrance cancels the snap, as does arriving within
		// 0.05 when snapEndOnArrival is set. In an entrance or vehicle, position is set exactly
		// instead of eased.
		if ((pathLock != Pathfind_Main.PathLock.None && myWaypoints.Count > 0 && !currentEntrance) || (snapEndOnArrival && PriteVan.CheckInRange(mySnapPoint, myTransform.position, 0.05f)))
		{
			CancelSnap();
		}
		else if ((bool)currentEntrance || (bool)currentVehicle)
		{
			myTransform.position = mySnapPoint;
		}
	}

	public void LateUpdate_Deactivated()
	{
	}

	/// <summary>
	/// Updates the animator with zero delta, then unsubscribes itself, so each subscription runs
	/// once.
	/// </summary>
	private void LateUpdate_FinalizeAnimator()
	{
		myAnimator.myAnim.Update(0f);
		myLateUpdateFunction -= LateUpdate_FinalizeAnimator;
	}

	public override void RegisterMySerialNumber()
	{
		if (!ReturnSerialNumberEmpty())
		{
			Event_Manager.RegisterSerialNumber(SerialNumber, this);
			if ((bool)myRoom)
			{
				myRoom.ModifySerialsInMe(this, true);
			}
		}
	}

	/// <summary>
	/// The serial is cleared even when it was already empty, which mirrors the registration guard
	/// above.
	/// </summary>
	public override void RemoveSerialNumber()
	{
		if (!ReturnSerialNumberEmpty())
		{
			Event_Manager.UnregisterSerialNumber(SerialNumber, this);
			if ((bool)myRoom)
			{
				myRoom.ModifySerialsInMe(this, false);
			}
		}
		SerialNumber = "";
	}

	/// <summary>
	/// Order matters: myData is read right after inData.AssignCombatant(this), stats are applied
	/// after the animator is initialised, and the room is set only after the collider and pathfind
	/// layers.
	/// </summary>
	public virtual void Init(Char_Data inData, Room_Main inRoom, AnimController_Base inAnim)
	{
		Init_TargetObject();
		ResetUpdateFunctionDefaults();
		myType_Combatant = this;
		myAnimator = inAnim;
		inData.AssignCombatant(this);
		// A random 0–9999 suffix keeps GameObject names apart when several combatants share a
		// character name.
		base.name = inData.myName + " [" + PriteVan.randNum(0, 9999) + "]";
		myTransform.localScale = Vector3.one * myData.myScale;
		ApplyUnarmed();
		currentCombo = new ComboData(this);
		DeriveDataValues();
		myAnimator.InitAnimController(this);
		ApplyAllStats();
		ApplyExecutions();
		Part_BodyPart.ApplyPartsAndMaterials(this, myData);
		Part_BodyPart.SwapAllColors(this, false);
		if (!amRagdoll)
		{
			myAnimator.FinalizeAvatar();
		}
		SetColliderLayer(false);
		SetVoice();
		SetFootsteps();
		// Mass grows with scale squared. A core mass of 10 at scale 2 gives 10*2.5*4=100.
		myRigidbody.mass = myAnimator.coreRigidbody.mass * 2.5f * (myData.myScale * myData.myScale);
		Pathfind_Main.SetImpassibleLayer_NoCharacters(this);
		myRoom = inRoom;
		CancelSnap();
		myGainXPMethod = Stage_Manager.GiveXP_Empty;
		FormatCharacterOrders();
	}

	public void PostInit()
	{
		PostInit_TargetObject();
		Char_DataAssigner.GiveAllHeld(this);
		Char_DataAssigner.GiveAllArmor(this);
		if (!myData.ApplySceneTransitionValues())
		{
			// Starting ammo is skipped when values carried over a scene transition were applied.
			ApplyStartingAmmo();
		}
		if (myRoom != null)
		{
			myRoom.GiveToRoom(this);
			AssignClosestNode(true);
		}
		ResetAimAndLookPoints();
		RegulateLookPoint();
		myAnimator.UpdateFingerIK(9999f);
		// A downward push of 10 marks the fighter as airborne so it settles onto the floor.
		ApplySuddenVelocityToCharacter(Vector3.down * 10f);
		HolidaySettings_SO.CheckHolidaySpawnActions(this);
	}

	protected override void Ready()
	{
		base.Ready();
		if ((bool)myHealthUI && myHealthUI.AmBoss() && (bool)currentRepository)
		{
			(myHealthUI as SubClass.BossfightUI).HideMe();
		}
	}

	/// <summary>
	/// A null controller is ignored, and an existing one is kept unless override is set. When the
	/// incoming controller already drives another combatant, that combatant receives this one's old
	/// controller, so the two swap.
	/// </summary>
	public void AssignController(Controller_Base inController, bool overrideCurrentController)
	{
		if (inController != null)
		{
			if (HaveController())
			{
				if (!overrideCurrentController)
				{
					return;
				}
				myController.LostConnection();
				if ((bool)inController.myCombatant)
				{
					inController.myCombatant.ResetWaypoints();
					inController.myCombatant.AttemptEndEmote();
					inController.myCombatant.AssignController(myController, overrideCurrentController);
				}
			}
			myController = inController;
			myController.SetConnection(this);
			RunNewConnectionChecks();
		}
	}

	private void ResetUpdateFunctionDefaults()
	{
		myUpdateFunction = Update_Default;
		myFixedUpdateFunction = FixedUpdate_Default;
		// Animation advances in the fixed-update chain, after FixedUpdate_Default.
		myFixedUpdateFunction += Update_Animation;
		myLateUpdateFunction = LateUpdate_Default;
	}

	public void RunNewConnectionChecks()
	{
		if ((bool)myRoom)
		{
			myRoom.CheckAlertFromRoomLockdown(this);
		}
	}

	/// <summary>
	/// Only Character and Turret cards produce a combatant, and every other type returns null.
	/// </summary>
	public static Combatant_Base CreateCombatant(Char_Data inData, Room_Main inRoom, Controller_Base.ControllerType inControlType, Vector3 inStartPos, Quaternion inRotation, bool amDummy = false)
	{
		switch (inData.myCard.Type)
		{
		case Catalog_Characters.Types.Character:
			return CreateCombatant<Combatant_Character>(inData, inRoom, inControlType, inStartPos, inRotation, amDummy);
		case Catalog_Characters.Types.Turret:
			return CreateCombatant<Combatant_Turret>(inData, inRoom, inControlType, inStartPos, inRotation, amDummy);
		default:
			return null;
		}
	}

	private static T CreateCombatant<T>(Char_Data inData, Room_Main inRoom, Controller_Base.ControllerType inControlType, Vector3 inStartPos, Quaternion inRotation, bool inAmMenuDummy) where T : Combatant_Base
	{
		AnimController_Base obj = inData.myCard.GenerateRefObj(inStartPos, inRotation) as AnimController_Base;
		T result = obj.gameObject.AddComponent<T>();
		InitializeCombatant(result, inData, inRoom, inControlType, inAmMenuDummy, obj);
		return result;
	}

	/// <summary>
	/// Menu dummies skip PostInit, so they get no held items, armor, ammo or room registration.
	/// </summary>
	public static void InitializeCombatant(Combatant_Base inCombatant, Char_Data inData, Room_Main inRoom, Controller_Base.ControllerType inControlType, bool inAmMenuDummy, AnimController_Base inAnim)
	{
		if (inAmMenuDummy)
		{
			inCombatant.SetAmMenuDummy();
		}
		inCombatant.Init(inData, inRoom, inAnim);
		inCombatant.AssignController(ReturnStarterController(inData, inControlType), overrideCurrentController: false);
		if (!inAmMenuDummy)
		{
			inCombatant.PostInit();
		}
	}

	/// <summary>
	/// A controller reserved on the data is claimed first. MorphCombatant reserves the current
	/// controller this way, so a morph keeps its controller.
	/// </summary>
	public static Controller_Base ReturnStarterController(Char_Data inData, Controller_Base.ControllerType inControlType)
	{
		if (!inData.AmReservingController_Unowned())
		{
			return Controller_Base.NewController(inControlType);
		}
		return inData.ClaimAndFormatReservedController();
	}

	public void SetAmMenuDummy()
	{
		amMenuDummy = true;
		actNormalWhileOffCamera = true;
	}

	public void DeInitializeCombatant()
	{
		myAnimator.RevertCorePartMassByOwnerScale(MyScale * MyScale);
		if (HasSerialNumber())
		{
			Event_Manager.UnregisterSerialNumber(SerialNumber, this);
		}
		Part_BodyPart.ClearAllColorSwaps(myBodyPartsBySlot);
		Catalog_Animations.ClearAllAnimationChanges(this);
	}

	public void MorphCombatant(StatCard_Character inCard, bool keepName)
	{
		MorphCombatant(Char_Data.CreateCharacter(inCard), false, false, keepName, true);
	}

	/// <summary>
	/// Does nothing for null data. The transform scale, unique ID, squad lock and, optionally, the
	/// name carry over. Held items are captured and dropped before re-initialisation, then
	/// collected again afterwards.
	/// </summary>
	public void MorphCombatant(Char_Data newData, bool keepCurrentScale = false, bool keepArmor = false, bool keepName = false, bool takePlaceInSquad = false)
	{
		if (newData != null)
		{
			Vector3 localScale = myTransform.localScale;
			Char_Data charData = myData;
			newData.AssignCombatant(this);
			newData.lockedIntoSquad = charData.lockedIntoSquad;
			newData.ReserveController(myController);
			if (keepName)
			{
				newData.myName = charData.myName;
				newData.myNameShort = charData.myNameShort;
			}
			newData.myUniqueID = charData.myUniqueID;
			// Protection values are saved before armor can be despawned, so keepArmor can restore
			// them after Init.
			float[] array = new float[2]
			{
				charData.myProtection_Body,
				charData.myProtection_Head
			};
			if (!keepArmor)
			{
				DespawnAllArmor();
			}
			List<Item_Held> list = ReturnAllHeldAndStowedItems();
			Item_Ranged item_Ranged = ReturnThrown_Item();
			DropHeld(0, 0);
			DropHeld(0, 1);
			DropHeld(1, 0);
			DropHeld(1, 1);
			DropThrowable(false);
			// The new data joins the squad before the old data leaves, and it takes over
			// leadership if the old data held it.
			if (takePlaceInSquad && charData.mySquad != null && newData != charData)
			{
				charData.mySquad.AddMember(newData);
				if (charData.mySquad.squadLeader == charData)
				{
					charData.mySquad.MakeLeader(newData);
				}
				charData.mySquad.RemoveMember(charData);
			}
			string name = base.name;
			DeInitializeCombatant();
			InitializeCombatant(this, newData, myRoom, Controller_Base.ControllerType.DEFAULT, inAmMenuDummy: false, myAnimator);
			// The GameObject name is restored because Init gives it a new random suffix.
			base.name = name;
			base.gameObject.SetActive(true);
			if (keepCurrentScale)
			{
				myData.myScale = charData.myScale;
				myTransform.localScale = localScale;
			}
			if (keepArmor)
			{
				myData.myProtection_Body = array[0];
				myData.myProtection_Head = array[1];
				Catalog_Armor.SetAllBodyPartsActiveByArmor(this, true);
			}
			for (int num = 0; num < list.Count; num++)
			{
				if ((bool)list[num])
				{
					list[num].amPickupable = true;
				}
				// The list order maps onto slots: indexes 0 and 1 go to (0,0) and (0,1), and 2 and
				// 3 go to (1,0) and (1,1).
				CollectHeld(list[num], (num < 2) ? 0 : 1, (num == 0 || num == 2) ? 0 : 1);
			}
			if ((bool)item_Ranged)
			{
				item_Ranged.amPickupable = true;
			}
			CollectThrowable(item_Ranged);
			myData.ReapplyAllBonuses();
			myHealthUI?.Init(this);
		}
	}

	public void AttemptConvertToStoredCharacter()
	{
		if (!(stored_ConvertToCharacter == null))
		{
			// Keeps scale, armor, name and squad place, then joins the stored faction's squad in
			// the room. Clearing the stored card stops the conversion from repeating.
			MorphCombatant(Char_Data.CreateCharacter(stored_ConvertToCharacter), keepCurrentScale: true, keepArmor: true, keepName: true, takePlaceInSquad: true);
			RegenerateMe(0, false);
			FlashColor(Color.green + Color.yellow * 0.5f, 12f, 2f);
			myRoom.ReturnSquadInRoomByTeam(stored_ConvertToFaction, false).AddMember(myData);
			stored_ConvertToCharacter = null;
		}
	}

	public bool WillConvertOnDeath()
	{
		return stored_ConvertToCharacter != null;
	}

	public bool PrepareForCoversion(StatCard_Character inSource, Factions factions)
	{
		// Refuses squad-locked characters and cards whose scale differs by more than 0.3, for
		// example 1.0 against 1.4.
		if (myData.lockedIntoSquad || Mathf.Abs(inSource.Scale - MyScale) > 0.3f)
		{
			return false;
		}
		stored_ConvertToCharacter = inSource;
		stored_ConvertToFaction = factions;
		return true;
	}

	public void Event_ConvertSelf(string cardName)
	{
		if (CanConvert(this))
		{
			StatCard_Character statCard_Character = StatCard_Base.ReturnCardByName<StatCard_Character>(cardName);
			if ((bool)statCard_Character)
			{
				PrepareForCoversion(statCard_Character, myFaction);
			}
		}
	}

	public void Event_ConvertGrappleTarget(string cardName)
	{
		if ((bool)synchPartner)
		{
			synchPartner.Event_ConvertSelf(cardName);
		}
	}

	public void Event_ConvertGrappleTarget_Zed()
	{
		if ((bool)synchPartner && synchPartner.CanConvert(this) && !synchPartner.HaveTrait(TraitList.Zed))
		{
			synchPartner.PrepareForCoversion(MyCard, myFaction);
		}
	}

	/// <summary>
	/// The source argument is not used: the result depends only on this combatant's ZedProof and
	/// Hero traits.
	/// </summary>
	public bool CanConvert(Combatant_Base inSource)
	{
		if (!HaveTrait(TraitList.ZedProof))
		{
			return !HaveTrait(TraitList.Hero);
		}
		return false;
	}

	public void ResetScale()
	{
		Transform parent = myTransform.parent;
		// Unparenting makes localScale the world scale while it is set, and the original parent is
		// restored afterwards.
		myTransform.parent = null;
		myTransform.localScale = Vector3.one * myData.myScale;
		myTransform.parent = parent;
		foreach (Item_Held item in ReturnAllHeldAndStowedItems())
		{
			if ((bool)item)
			{
				item.ResetScale();
			}
		}
	}

	public override void EnterRoom(Room_Main inRoom)
	{
		if (amPlayer && myRoom != inRoom)
		{
			Target_Main.RoomTransition();
			Wounds_System.FadeBlood(myData.mySquad, 0.2f);
			ClearFootprints();
		}
		base.EnterRoom(inRoom);
	}

	public override void ApplySuddenVelocityToCharacter(Vector3 inForce)
	{
		base.ApplySuddenVelocityToCharacter(inForce);
		if (!AmFrozen())
		{
			amTouchingFloor = false;
			myFrame_LeftGround = Game_Manager.timeInSceneScaled;
		}
	}

	public void ApplySimpleVelocity(Vector3 inForce)
	{
		myRigidbody.velocity = previousVelocity = inForce;
	}

	public void AddVelocity(Vector3 inForce)
	{
		myRigidbody.velocity += inForce;
		previousVelocity = myRigidbody.velocity;
	}

	public virtual void ApplyAllStats()
	{
		ApplyOriginBonuses();
		ApplyBaseStats();
		ApplyCombatStats();
		SetSkillBools();
		SetTraitBools();
		SetTraitFloats();
	}

	public void DeriveDataValues()
	{
		myFaction = myData.myTeam;
		myAnimSet = MyCard.AnimationSet.CloneMeAsOverride();
		myChatter = MyCard.TextChatter.OrOverride();
		myGibs = MyCard.Gibs.OrOverride();
		myBloodSpray = MyCard.BloodSpray.OrOverride();
	}

	protected virtual void ApplyBaseStats()
	{
		// The speed bonus is divided by scale, so larger fighters gain less from it.
		MaxSpeed = Stats_Manager.ReturnAttributeActionCalc(myData, Stats_Manager.AttributeAction.MoveSpeed) + myData.mySpeedBonus / MyScale;
		traumaRecoverMult = Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.TraumaRecovery);
		tacDamageMult = Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.TacBarDamage);
		myBulletsAutoHit = Stats_Manager.HaveTrait(this, TraitList.BulletsAutoHit);
		myAnimator.ResetFacingSpeed();
		// Scale 2 halves ranged damage to 0.5, and scales below 1 leave it at 1.
		rangeDamageMod = 1f / Mathf.Max(1f, MyScale);
	}
}
