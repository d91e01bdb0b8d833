/*
 * Drives a computer-controlled combatant each time RunController is called. It first checks
 * orders. Unless control is cancelled, it then runs movement and two multicast delegate chains,
 * one-shots first and then modules. It then updates aim and look target, and finally clears the
 * per-frame block and dodge decisions. Alert-status changes, behaviors, traits, skills and weapons
 * decide which module and one-shot delegates are in those chains; string names can also be turned
 * into delegates through reflection by prefix. Ranged aim sways sideways around the kill target by
 * an offset whose size comes from level and squad difficulty. Perfect block and dodge checks are
 * delegates picked when the combatant connects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Controller_NPC : Controller_Base
{
	/// <summary>
	/// Offset added to the kill target's position when aiming a ranged weapon; RunTargetting moves
	/// it toward myInaccuracyGoal a little on each call.
	/// </summary>
	private Vector3 myInaccuracy;

	/// <summary>
	/// Sideways point the offset is heading for: a direction across the line to the target whose
	/// sign flips on each new goal, scaled by myInaccScore.
	/// </summary>
	private Vector3 myInaccuracyGoal;

	/// <summary>
	/// Multiplier on the aim offset. It is fixed at 1 under erraticGunWave; otherwise it eases
	/// toward a tenth of the target's squared speed and is clamped to 0.25–1.
	/// </summary>
	public float aimTargetMovementPenalty;

	public bool disable_Attack;

	public bool disable_Defense;

	public bool checkedDestinationForCover;

	public float myFrame_LastDodge;

	/// <summary>
	/// Chain invoked with this controller on every RunModules call; the Set*Modules builders and
	/// AddModule/RemoveModule edit it.
	/// </summary>
	public AI_Modules.Modules myAiModules;

	/// <summary>
	/// Chain invoked just before myAiModules in RunModules.
	/// </summary>
	public AI_OneShots.OneShots myAiOneShots;

	/// <summary>
	/// Picked by SetDefaultPersonality and called by ReturnAttackFromPoint.
	/// </summary>
	public AI_PersonalityDelegates.TwoDudes_Vector3 personality_AttackFromPosition;

	/// <summary>
	/// When true, the unaware-unit cancel case in CheckCancelRunControls_EnvironmentOnly is never
	/// taken.
	/// </summary>
	public bool runControlsInOtherRooms;

	public bool ragdoll_AutoRecoverToken;

	public AI_OneShots.OneShots debug_LastOneShot;

	public AI_Modules.Modules debug_LastModule;

	public bool canHeadshot;

	/// <summary>
	/// Set in SetDefaultPersonality and invoked by Check_PerfectBlock and AutoBlock without a null
	/// check, so a connection must be made first.
	/// </summary>
	protected DodgeCounterCheck myPerfectBlockCheck;

	/// <summary>
	/// Set alongside myPerfectBlockCheck and invoked by Check_PerfectDodge.
	/// </summary>
	protected DodgeCounterCheck myPerfectDodgeCheck;

	/// <summary>
	/// Caches this frame's perfect-block decision so that repeated checks before RunController
	/// clears it give the same answer.
	/// </summary>
	[HideInInspector]
	public ThisFrameCounter thisFrameCounter;

	/// <summary>
	/// Same caching for the perfect-dodge decision.
	/// </summary>
	[HideInInspector]
	public ThisFrameCounter thisFrameDodge;

	/// <summary>
	/// Size of the aim sway; recomputed each time the offset reaches its goal.
	/// </summary>
	private float myInaccScore = 1f;

	/// <summary>
	/// Indexed by hand, 0 or 1, and returned by StillHoldingTrigger.
	/// </summary>
	public bool[] decideRapidFire = new bool[2];

	/// <summary>
	/// Stays 1 unless SetDefaultPersonality raises it for bosses, bots or GrappleMasher.
	/// </summary>
	public float grappleMult = 1f;

	public float dodgeMult = 1f;

	public float coverMult = 1f;

	/// <summary>
	/// Set by SetLeadershipModules before it adds M_FollowTheLeader.
	/// </summary>
	public float followDistance = 1f;

	/// <summary>
	/// Flips between 1 and -1 so that each new sway goal lies on the opposite side of the target.
	/// </summary>
	private int currentInvert = 1;

	protected delegate bool DodgeCounterCheck();

	/// <summary>
	/// None means no decision has been made yet since the last RunController.
	/// </summary>
	public enum ThisFrameCounter
	{
		None = 0,
		Success = 1,
		Fail = 2
	}

	public override void Init()
	{
		base.Init();
		myType_NPC = this;
	}

	public override void ResetTimers()
	{
		myFrame_LastDodge = 0f;
		base.ResetTimers();
	}

	public override void SetConnection(Combatant_Base inCombatant)
	{
		// The base call comes first because the module and personality setup below reads
		// myCombatant.
		base.SetConnection(inCombatant);
		CheckNewControllerModules();
		SetDefaultPersonality();
		SetSwapSafetyModules();
	}

	public override void LostConnection()
	{
		base.LostConnection();
		ResetModules();
	}

	public override bool CheckCancelRunControls_EnvironmentOnly()
	{
		// Adds one more cancel case for an idle unit: it is unaware, has no orders, is not locked
		// into a squad, and Cam_Main reports its objects as unnecessary.
		return base.CheckCancelRunControls_EnvironmentOnly() || (!runControlsInOtherRooms && myAlertStatus == AI_Wakeup.AlertStatus.Unaware && !myCombatant.HasOrders() && !myCombatant.myData.lockedIntoSquad && !Cam_Main.ReturnRunObjectsUnnecessaryCode(myCombatant));
	}

	/// <summary>
	/// Picks one aim source in priority order: sniper aim marker, a seen target in the same room,
	/// the first waypoint while moving, or a random glance when not in combat. It then applies aim
	/// limits in every case.
	/// </summary>
	private void RunTargetting()
	{
		if ((bool)myKillTarget && (bool)myCombatant.myPersonalInterface.mySniperAim_Attacker)
		{
			myCombatant.aim_Intended = Vector3.Lerp(myCombatant.aim_Intended, myOwner.myPersonalInterface.mySniperAim_Attacker.transform.position, Game_Manager.timeScaled * 0.75f);
		}
		else if ((bool)myKillTarget && myKillTarget.myRoom == myCombatant.myRoom && engageSeenTarget && !AmLocked())
		{
			// Melee and unarmed units aim straight at the target with no sway.
			if (myCombatant.AmMeleeOrUnarmed)
			{
				myCombatant.aim_Intended = Vector3.Lerp(myCombatant.aim_Intended, myKillTarget.myTransform.position, Game_Manager.timeScaled);
			}
			else
			{
				if (erraticGunWave)
				{
					aimTargetMovementPenalty = 1f;
				}
				else
				{
					// Example: a target moving at 5 units/s gives sqrMagnitude 25 and a goal of
					// 2.5. The lerp drifts toward it slowly, and the clamp caps the result at 1; a
					// still target settles at 0.25.
					aimTargetMovementPenalty = Mathf.Lerp(aimTargetMovementPenalty, myKillTarget.myRigidbody.velocity.sqrMagnitude * 0.1f, 0.01f * Game_Manager.timeScaled);
					aimTargetMovementPenalty = Mathf.Clamp(aimTargetMovementPenalty, 0.25f, 1f);
				}
				// A new goal is chosen only when CheckInBox matches the offset to the current goal
				// with a tolerance of myInaccScore * 0.1.
				if (PriteVan.CheckInBox(myInaccuracy, myInaccuracyGoal, myInaccScore * 0.1f))
				{
					myInaccScore = ReturnInnacuracyScore_CheckForWand();
					// Crossing the to-target vector with up gives a horizontal sideways direction.
					// For a target 10 units along +x it gives (0,0,10), which normalizes to
					// (0,0,1); with score 2 the goal becomes (0,0,±2).
					myInaccuracyGoal = Vector3.Cross(myKillTarget.myTransform.position - myCombatant.myTransform.position, Vector3.up).normalized;
					currentInvert *= -1;
					myInaccuracyGoal *= currentInvert;
					myInaccuracyGoal.y *= 0.02f;
					myInaccuracyGoal *= myInaccScore;
				}
				// The non-erratic step equals score² / (64 * |offset|) * timeScaled. With score 2
				// and an offset of length 1 that is 0.0625, so the sway slows as it moves away. A
				// zero-length offset divides to infinity, and MoveTowards then jumps straight to
				// the goal.
				myInaccuracy = Vector3.MoveTowards(myInaccuracy, myInaccuracyGoal, erraticGunWave ? (0.125f * Game_Manager.timeScaled) : (1f / (myInaccuracy.magnitude / myInaccScore) * Game_Manager.timeScaled / (64f / myInaccScore)));
				// The final aim closes 10% of the gap per scaled frame toward the target plus the
				// penalised offset.
				myCombatant.aim_Intended = Vector3.Lerp(myCombatant.aim_Intended, myKillTarget.myTransform.position + myInaccuracy * aimTargetMovementPenalty, Game_Manager.timeScaled * 0.1f);
			}
		}
		else if (myCombatant.myWaypoints.Count > 0)
		{
			// Only moves the aim while speed is above 1 unit/s (sqrMagnitude > 1). It looks 5
			// units past the first waypoint along its own facing.
			if (myCombatant.myRigidbody.velocity.sqrMagnitude > 1f)
			{
				myCombatant.aim_Intended = Vector3.Lerp(myCombatant.aim_Intended, myCombatant.myWaypoints[0].myPoint + myCombatant.myTransform.forward * 5f, 0.1f * Game_Manager.timeScaled);
			}
		}
		else if (myAlertStatus != AI_Wakeup.AlertStatus.Combat && PriteVan.RandomChance(0.01f * Game_Manager.timeScaled))
		{
			Vector3 randomAim = myCombatant.Position + myCombatant.myTransform.forward * 10f;
			// Dividing by 5 limits the sideways spread to ±3 units and the vertical spread (next
			// line) to ±2 units around a point 10 units ahead.
			randomAim += myCombatant.myTransform.right * PriteVan.randNum(-15, 15) / 5f;
			randomAim += myCombatant.myTransform.up * PriteVan.randNum(-10, 10) / 5f;
			myCombatant.aim_Intended = randomAim;
			Debug.DrawRay(randomAim, Vector3.up * 5f, Color.cyan, 0.1f);
			myCombatant.myAnimator_Character.ResetHeadAimSpeed();
		}
		// The kill target is used as the reference only when it shares the owner's room; otherwise
		// the owner is passed in its place.
		Target_Main.ApplyAimLimits(myOwner, (myKillTarget != null && myKillTarget.myRoom == myOwner.myRoom) ? myKillTarget : myOwner, myOwner.aim_Intended, UseHeadshot(), 1f);
	}

	/// <summary>
	/// Returns the level-based score unless erraticGunWave is set, the owner is ranged and it is
	/// firing, meaning either hand holds rapid fire or weapon 0 is in cooldown. It then returns 2 +
	/// min(6, ammoMax / (RateOfFire / 50)). Example: 30 ammo at rate 100 gives 15, capped to 6, so
	/// 8; 10 ammo at rate 250 gives 2, so 4.
	/// </summary>
	public virtual float ReturnInnacuracyScore_CheckForWand()
	{
		if (!erraticGunWave || myOwner.AmMeleeOrUnarmed || (!decideRapidFire[0] && !decideRapidFire[1] && !myOwner.ReturnUsedWeapon(0).LinkedRanged.AmInCooldown()))
		{
			return ReturnInnacuracyScore();
		}
		return 2f + Mathf.Min(6f, myOwner.ReturnUsedWeapon(0).LinkedRanged.myAmmoMax / (myOwner.ReturnUsedWeapon(0).RateOfFire / 50f));
	}

	protected float ReturnInnacuracyScore()
	{
		// Higher level and lower squad difficulty give a smaller, tighter score. Example: level 8
		// at difficulty 1 gives base 6, 6^0.8 ≈ 4.19, 6/4.19 ≈ 1.43, so a score of 2.43.
		return 1f + 6f / Mathf.Pow(myCombatant.MyLevel * 0.75f + (1f - myCombatant.myData.mySquad.squadDifficulty) * 25f, 0.8f);
	}

	public override void ResetIntendedAim()
	{
		myOwner.aim_Intended = myOwner.Position + myOwner.myTransform.forward * 10f;
	}

	public override void RunController()
	{
		// Orders run inside their own try, so an exception there still lets the rest of the frame
		// run.
		try
		{
			CheckOrders();
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("<color=red>ORDERS ERROR!</color> " + debug_OwnerName + " || Did a unit just despawn without having a linked controller anymore?\n" + ex);
		}
		if (!CheckCancelRunControls())
		{
			// Movement is skipped during an emote, but modules still run.
			if (myOwner.myState != StateList.Emote)
			{
				RunControls_Movement();
			}
			RunModules();
		}
		// Targetting runs even when controls were cancelled, so units keep aiming and looking
		// around.
		try
		{
			RunTargetting();
			FindLookTarget_NPC();
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogWarning("<color=red>Targetting ERROR!</color> " + debug_OwnerName + " || We might have despawned BECAUSE of one of our modules above.\n" + ex);
		}
		// Clearing both caches lets the next frame make new perfect block and dodge decisions.
		thisFrameDodge = (thisFrameCounter = ThisFrameCounter.None);
	}

	public override bool AmType_NPC()
	{
		return true;
	}

	public override bool DoBehavior_CombatEmotes()
	{
		return true;
	}

	protected override void RunControls_Movement()
	{
		// Only the Base and Emote states zero the direction; in other states the existing value is
		// left as it is.
		if (myOwner.myState == StateList.Base || myOwner.myState == StateList.Emote)
		{
			myOwner.myControllerDirection = Vector3.zero;
		}
	}

	public override bool StillHoldingTrigger(int inHand)
	{
		// inHand must be 0 or 1, the length of decideRapidFire.
		return decideRapidFire[inHand];
	}

	public override void ResetAllControls()
	{
		base.ResetAllControls();
		ResetModules();
	}

	/// <summary>
	/// Empties both chains together with their name lists.
	/// </summary>
	private void ResetModules()
	{
		ClearModules();
		ClearOneShots();
	}

	/// <summary>
	/// Rebuilds from an empty chain. The modules for the current alert status are added first, then
	/// vehicle modules, then leadership modules, which are added whatever the status is.
	/// </summary>
	public void SetDefaultModules()
	{
		ClearModules();
		if (myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
		{
			SetUnawareModules(this);
		}
		else if (myAlertStatus == AI_Wakeup.AlertStatus.Hunting)
		{
			SetHuntingModules(this);
		}
		else if (myAlertStatus == AI_Wakeup.AlertStatus.Combat)
		{
			SetCombatModules(this);
		}
		if ((bool)myCombatant && (bool)myCombatant.currentVehicle)
		{
			myCombatant.currentVehicle.ApplyVehicleModules(this);
		}
		CheckNewControllerModules();
	}

	public void CheckNewControllerModules()
	{
		SetLeadershipModules(this);
	}

	public void SetDefaultPersonality()
	{
		// Tactical is checked before Sharky, so a unit with both gets the flanking position
		// finder.
		if (Stats_Manager.HaveBehavior(myCombatant, BehaviorList.Tactical))
		{
			personality_AttackFromPosition = AI_PersonalityDelegates.FindAttackPosition_Flank;
		}
		else if (Stats_Manager.HaveBehavior(myCombatant, BehaviorList.Sharky))
		{
			personality_AttackFromPosition = AI_PersonalityDelegates.FindAttackPosition_Encircle;
		}
		else
		{
			personality_AttackFromPosition = AI_PersonalityDelegates.FindAttackPosition_Default;
		}
		// Boss is checked before bot. GrappleMasher adds level / 3 on top, so a level 9 bot gets 2
		// + 3 = 5.
		if (AmType_Boss())
		{
			grappleMult = 2.5f;
		}
		else if (AmType_Bot())
		{
			grappleMult = 2f;
		}
		if (Stats_Manager.HaveBehavior(myOwner, BehaviorList.GrappleMasher))
		{
			grappleMult += (float)myOwner.MyLevel / 3f;
		}
		// Bots and CounterAttacks units get real block and dodge checks; all other units always
		// answer false.
		if (AmType_Bot() || Stats_Manager.HaveBehavior(myCombatant, BehaviorList.CounterAttacks))
		{
			myPerfectBlockCheck = SetPerfectBlock;
			myPerfectDodgeCheck = SetPerfectDodge;
		}
		else
		{
			myPerfectBlockCheck = SetPerfectNOTHING;
			myPerfectDodgeCheck = SetPerfectNOTHING;
		}
	}

	private void SetSwapSafetyModules()
	{
	}

	public void AddModule(AI_Modules.Modules inModule)
	{
		// Removing first keeps a delegate from appearing twice, and Combine puts it at the end of
		// the chain. Re-adding an existing module therefore moves it to the end so it runs last.
		RemoveModule(inModule);
		myAiModules = (AI_Modules.Modules)Delegate.Combine(myAiModules, inModule);
		// Stores a readable name for error logs: "Void M_Wander(Controller_NPC)" becomes
		// "M_Wander".
		moduleBugtest.Add(inModule.Method.ToString().Replace("Void ", "").Replace("(Controller_NPC)", ""));
	}

	public void ClearModules()
	{
		myAiModules = null;
		moduleBugtest.Clear();
	}

	public void RemoveModule(AI_Modules.Modules inModule)
	{
		myAiModules = (AI_Modules.Modules)Delegate.Remove(myAiModules, inModule);
		moduleBugtest.Remove(inModule.Method.ToString().Replace("Void ", "").Replace("(Controller_NPC)", ""));
	}

	public void AddOneShot(AI_OneShots.OneShots inOneShot)
	{
		RemoveOneShot(inOneShot);
		myAiOneShots = (AI_OneShots.OneShots)Delegate.Combine(myAiOneShots, inOneShot);
		oneshotBugtest.Add(inOneShot.Method.ToString().Replace("Boolean ", "").Replace("(Controller_NPC)", ""));
	}

	public void ClearOneShots()
	{
		myAiOneShots = null;
		oneshotBugtest.Clear();
	}

	public void RemoveOneShot(AI_OneShots.OneShots inOneShot)
	{
		myAiOneShots = (AI_OneShots.OneShots)Delegate.Remove(myAiOneShots, inOneShot);
		oneshotBugtest.Remove(inOneShot.Method.ToString().Replace("Boolean ", "").Replace("(Controller_NPC)", ""));
	}

	public static AI_Modules.Modules ReturnModuleByName(string inName)
	{
		System.Reflection.MethodInfo methodInfo = null;
		// Names shorter than the two-character prefix, or with an unknown prefix, return null.
		// GetMethod only finds public methods; CreateDelegate throws if the method's signature
		// does not match Modules.
		if (inName.Length < 2)
		{
			return null;
		}
		if (inName.Substring(0, 2) == "M_")
		{
			methodInfo = typeof(AI_Modules).GetMethod(inName);
		}
		else if (inName.Substring(0, 2) == "B_")
		{
			methodInfo = typeof(Boss_Modules).GetMethod(inName);
		}
		else if (inName.Substring(0, 2) == "V_")
		{
			methodInfo = typeof(Vehicle_Modules).GetMethod(inName);
		}
		if (methodInfo == null)
		{
			return null;
		}
		return Delegate.CreateDelegate(typeof(AI_Modules.Modules), methodInfo) as AI_Modules.Modules;
	}

	public static AI_OneShots.OneShots ReturnOneShotByName(string inName)
	{
		System.Reflection.MethodInfo methodInfo = null;
		if (inName.Length < 3)
		{
			return null;
		}
		// "OS_" names are looked up in AI_OneShots and "BOS" names in Boss_Modules; anything else
		// returns null.
		if (inName.Substring(0, 3) == "OS_")
		{
			methodInfo = typeof(AI_OneShots).GetMethod(inName);
		}
		else if (inName.Substring(0, 3) == "BOS")
		{
			methodInfo = typeof(Boss_Modules).GetMethod(inName);
		}
		if (methodInfo == null)
		{
			return null;
		}
		return Delegate.CreateDelegate(typeof(AI_OneShots.OneShots), methodInfo) as AI_OneShots.OneShots;
	}

	protected virtual void RunModules()
	{
		// Each chain has its own try, so a throwing one-shot does not stop the modules. A throw
		// does skip the remaining delegates of its own chain.
		try
		{
			if (myAiOneShots != null)
			{
				myAiOneShots(this);
			}
		}
		catch (Exception ex)
		{
			string oneShotList = "";
			for (int i = 0; i < oneshotBugtest.Count; i++)
			{
				oneShotList = oneShotList + oneshotBugtest[i] + " || ";
			}
			// The log names debug_LastOneShot when it is set, otherwise EMPTY, and lists every
			// registered one-shot name.
			UnityEngine.Debug.LogWarning("<color=red>[ERROR]</color> " + debug_OwnerName + " AI OneShots failed on <color=cyan>" + ((debug_LastOneShot != null && debug_LastOneShot.Method != null) ? debug_LastOneShot.Method.Name : "EMPTY") + "</color>, current list: " + oneShotList + " \n" + ex, myOwner);
		}
		try
		{
			if (myAiModules != null)
			{
				myAiModules(this);
			}
		}
		catch (Exception ex)
		{
			string moduleList = "";
			for (int i = 0; i < moduleBugtest.Count; i++)
			{
				moduleList = moduleList + moduleBugtest[i] + " || ";
			}
			UnityEngine.Debug.LogWarning("<color=red>[ERROR]</color> " + debug_OwnerName + " AI Modules failed on <color=cyan>" + ((debug_LastModule != null && debug_LastModule.Method != null) ? debug_LastModule.Method.Name : "EMPTY") + "</color>, current list: " + moduleList + " \n" + ex, myOwner);
		}
	}

	public static bool AttemptApplyModuleSet(Controller_Base inController, AI_Modules.Modules inModulesSet)
	{
		// Each Attempt* helper does nothing and returns false for null or non-NPC controllers, so
		// callers can pass any controller.
		if (inController == null || !inController.AmType_NPC())
		{
			return false;
		}
		Controller_NPC controller_NPC = inController as Controller_NPC;
		inModulesSet(controller_NPC);
		return true;
	}

	public static bool AttemptAddModule(Controller_Base inController, AI_Modules.Modules inModule)
	{
		if (inController == null || !inController.AmType_NPC())
		{
			return false;
		}
		Controller_NPC controller_NPC = inController as Controller_NPC;
		controller_NPC.AddModule(inModule);
		return true;
	}

	public static bool AttemptAddOneShot(Controller_Base inController, AI_OneShots.OneShots inOneShot)
	{
		if (inController == null || !inController.AmType_NPC())
		{
			return false;
		}
		Controller_NPC controller_NPC = inController as Controller_NPC;
		controller_NPC.AddOneShot(inOneShot);
		return true;
	}

	public static bool AttemptRemoveModule(Controller_Base inController, AI_Modules.Modules inModule)
	{
		if (inController == null || !inController.AmType_NPC())
		{
			return false;
		}
		Controller_NPC controller_NPC = inController as Controller_NPC;
		controller_NPC.RemoveModule(inModule);
		return true;
	}

	public static bool AttemptRemoveOneShot(Controller_Base inController, AI_OneShots.OneShots inOneShot)
	{
		if (inController == null || !inController.AmType_NPC())
		{
			return false;
		}
		Controller_NPC controller_NPC = inController as Controller_NPC;
		controller_NPC.RemoveOneShot(inOneShot);
		return true;
	}

	/// <summary>
	/// Names starting with M or B are looked up as modules, names starting with O as one-shots, and
	/// all others are skipped. BoolOps.True adds; any other value removes.
	/// </summary>
	public static void AssignModulesToController(Controller_Base inController, List<string> allModulesNames, PriteVan.BoolOps AddModule)
	{
		foreach (string moduleName in allModulesNames)
		{
			if (moduleName == null || moduleName == "")
			{
				continue;
			}
			if (moduleName.Substring(0, 1) == "M" || moduleName.Substring(0, 1) == "B")
			{
				AI_Modules.Modules modules = ReturnModuleByName(moduleName);
				if (modules != null)
				{
					if (AddModule == PriteVan.BoolOps.True)
					{
						AttemptAddModule(inController, modules);
					}
					else
					{
						AttemptRemoveModule(inController, modules);
					}
				}
			}
			else
			{
				if (!(moduleName.Substring(0, 1) == "O"))
				{
					continue;
				}
				AI_OneShots.OneShots oneShots = ReturnOneShotByName(moduleName);
				if (oneShots != null)
				{
					if (AddModule == PriteVan.BoolOps.True)
					{
						AttemptAddOneShot(inController, oneShots);
					}
					else
					{
						AttemptRemoveOneShot(inController, oneShots);
					}
				}
			}
		}
	}

	public static void SetUniversalModules(Controller_NPC C)
	{
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.TurtleForever))
		{
			// Removing and re-adding moves M_HoldCoverForever to the end of the chain, after the
			// modules already added.
			C.RemoveModule(AI_Modules.M_HoldCoverForever);
			C.AddModule(AI_Modules.M_HoldCoverForever);
			AI_Modules.WipeTurtleUnfriendlyModules(C);
			C.remember_CoverPoint = null;
		}
		// NoCombatLock units leave their room while the modules are being built.
		if ((bool)C.myCombatant.myRoom && Stats_Manager.HaveTrait(C.myCombatant, TraitList.NoCombatLock))
		{
			C.myCombatant.myRoom.LeaveRoom(C.myCombatant);
		}
	}

	public static void SetUnawareModules(Controller_NPC C)
	{
		Pathfind_Main.SetImpassibleLayer_WithCharacters(C.myCombatant);
		C.AddModule(AI_Modules.M_Emotes);
		if (!C.myCombatant.wanderingDisabled)
		{
			C.AddModule(AI_Modules.M_Wander);
		}
		if (!C.myCombatant.am_Mindless)
		{
			C.AddOneShot(AI_OneShots.OS_Swap_Asleep);
		}
		// Neutral and Blind units never get enemy detection while unaware.
		if (C.myOwner.myFaction != Factions.Neutral && !Stats_Manager.HaveTrait(C.myCombatant, TraitList.Blind))
		{
			C.AddModule(AI_Modules.M_DetectEnemy);
		}
		SetUniversalModules(C);
	}

	public static void SetHuntingModules(Controller_NPC C)
	{
		Pathfind_Main.SetImpassibleLayer_WithCharacters(C.myCombatant);
		if (!Stats_Manager.HaveTrait(C.myCombatant, TraitList.Blind))
		{
			C.AddModule(AI_Modules.M_DetectEnemy);
		}
		// alwaysAware units skip hunting; they keep detection and giving up.
		if (!C.alwaysAware)
		{
			C.AddModule(AI_Modules.M_HuntEnemy);
		}
		C.AddModule(AI_Modules.M_GiveUpHuntEnemy);
		ResetTacticsValues(C);
		SetTacticsModules_CombatAndHunting(C);
		SetUniversalModules(C);
	}

	/// <summary>
	/// Nothing here clears the chain, so modules from an earlier status stay unless the caller
	/// cleared them first, as SetDefaultModules does. A NoCombat unit gets no combat modules at
	/// all.
	/// </summary>
	public static void SetCombatModules(Controller_NPC C)
	{
		if (C.myOwner.HaveBehavior(BehaviorList.NoCombat))
		{
			return;
		}
		Pathfind_Main.SetImpassibleLayer_NoCharacters(C.myCombatant);
		C.AddModule(AI_Modules.M_RefreshTarget);
		C.AddModule(AI_Modules.M_ApproachEnemy);
		C.AddModule(AI_Modules.M_StillSeeMyTarget);
		if (!C.alwaysAware)
		{
			C.AddModule(AI_Modules.M_DecidePursueUnseenTarget);
		}
		// Decided once at setup: a unit that has no target yet pursues an unseen one.
		if (C.myKillTarget == null)
		{
			C.AddModule(AI_Modules.M_PursueUnseenTarget);
		}
		if (C.myCombatant.HaveSkill(SkillsList.BasicBlock) || C.myCombatant.HaveSkill(SkillsList.BasicGuard) || C.myCombatant.HaveBehavior(BehaviorList.BadBlock))
		{
			C.AddModule(AI_Modules.M_Block);
		}
		if (C.myCombatant.myType_Character.can_Aim)
		{
			C.AddModule(AI_Modules.M_AimGun);
		}
		if (!Stats_Manager.HaveBehavior(C.myCombatant.myData, BehaviorList.NoSprint))
		{
			C.AddModule(AI_Modules.M_SprintController);
		}
		if (!C.myCombatant.am_Mindless)
		{
			// Only units above level 2 whose preferred weapon category is not Unarmed look for
			// weapons.
			if (C.myCombatant.myData.myLevel > 2 && C.myCombatant.myData.ReturnWeaponPreference() != WeaponCategories.Unarmed)
			{
				C.AddModule(AI_Modules.M_FindWeapon);
			}
			C.AddModule(AI_Modules.M_CombatSidestep);
			C.AddOneShot(AI_OneShots.OS_Swap_Aware);
		}
		if (Stats_Manager.HaveTrait(C.myCombatant, TraitList.GrappleAttack))
		{
			C.AddModule(AI_Modules.M_GrappleTarget);
		}
		// Tactics values are reset, then combat-and-hunting tactics run, then combat-only tactics,
		// so Turtle's coverMult 5 overrides HoldCover's 3 for a unit with both.
		ResetTacticsValues(C);
		SetTacticsModules_CombatAndHunting(C);
		SetTacticsModules_Combat(C);
		SetSkillModules(C);
		SetWeaponBasedModules(C);
		// Subclasses can add modules here; this class adds none.
		C.SetBotModules();
		if (C.DoBehavior_CombatEmotes())
		{
			C.AddModule(AI_Modules.M_CombatEmotes);
		}
		SetUniversalModules(C);
	}

	public static void SetLeadershipModules(Controller_NPC C)
	{
		// Followers with Tactical who can wander use Orders_Manager.FollowDistance. Other
		// player-squad followers use 25. Leaders of level 5 or above direct the squad's approach
		// instead.
		if (!Squad_Main.ReturnAmLeader(C.myCombatant.myData))
		{
			if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Tactical) && !C.myCombatant.wanderingDisabled)
			{
				C.followDistance = Orders_Manager.FollowDistance;
				C.AddModule(AI_Modules.M_FollowTheLeader);
			}
			else if (Squad_Main.AmPlayerSquad(C.myCombatant.myData.mySquad))
			{
				C.followDistance = 25f;
				C.AddModule(AI_Modules.M_FollowTheLeader);
			}
		}
		else if (C.myCombatant.myData.myLevel >= 5)
		{
			C.AddModule(AI_Modules.M_SquadIssueCombatApproach);
		}
	}

	public static void ResetTacticsValues(Controller_NPC C)
	{
		C.dodgeMult = 1f;
		C.coverMult = 1f;
	}

	public static void SetTacticsModules_CombatAndHunting(Controller_NPC C)
	{
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.HoldCover))
		{
			C.AddModule(AI_Modules.M_HoldCover);
			C.coverMult = 3f;
		}
	}

	public static void SetTacticsModules_Combat(Controller_NPC C)
	{
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Evasive))
		{
			C.AddModule(AI_Modules.M_Dodging);
			C.dodgeMult = 5f;
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Turtle))
		{
			C.AddModule(AI_Modules.M_DecideFindCover);
			C.coverMult = 5f;
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Indirect))
		{
			C.AddModule(AI_Modules.M_BufferPath);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Coward))
		{
			C.AddModule(AI_Modules.M_Coward);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.TargetShy))
		{
			C.AddModule(AI_Modules.M_TargetShy);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Deadly))
		{
			C.AddModule(AI_Modules.M_Executions);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Camper))
		{
			C.AddModule(AI_Modules.M_SniperCamp);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeAttack_Angry))
		{
			C.AddModule(AI_Modules.M_Charge_Angry);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeAttack_Bullrush))
		{
			C.AddModule(AI_Modules.M_Charge_Bullrush);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ChargeAttack_Grapple))
		{
			C.AddModule(AI_Modules.M_Charge_Grapple);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.LeapSlam))
		{
			C.AddModule(AI_Modules.M_LeapAttacks_Slam);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.LeapGrappler))
		{
			C.AddModule(AI_Modules.M_LeapAttacks_Grapple);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.LeapPursue))
		{
			C.AddModule(AI_Modules.M_LeapAttacks_Pursue);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Teleport_DodgeFlank))
		{
			C.AddModule(AI_Modules.M_Teleport_Flank);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.Teleport_DodgePursue))
		{
			C.AddModule(AI_Modules.M_Teleport_Pursue);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.RearSmash))
		{
			C.AddModule(AI_Modules.M_RearSmash);
		}
		if (Stats_Manager.HaveBehavior(C.myCombatant, BehaviorList.ThrowsOften))
		{
			C.AddModule(AI_Modules.M_ThrowHeld);
		}
	}

	public virtual void SetBotModules()
	{
	}

	public static void SetSkillModules(Controller_NPC C)
	{
		if (Stats_Manager.HaveSkill(C.myCombatant, SkillsList.SpecialStrike))
		{
			C.AddModule(AI_Modules.M_Shove);
		}
	}

	/// <summary>
	/// Each weapon-dependent module is removed before its condition is tested, so calling this
	/// again after a weapon change leaves no stale modules.
	/// </summary>
	public static void SetWeaponBasedModules(Controller_NPC C)
	{
		C.RemoveModule(AI_Modules.M_AttackTarget_H2H);
		C.RemoveModule(AI_Modules.M_AttackTarget_Ranged);
		if (!C.myOwner.HaveBehavior(BehaviorList.NoAttack))
		{
			C.AddModule(C.myCombatant.AmMeleeOrUnarmed ? AI_Modules.M_AttackTarget_H2H : AI_Modules.M_AttackTarget_Ranged);
		}
		C.RemoveModule(AI_Modules.M_ScatterPosition);
		if (C.myCombatant.AmMeleeOrUnarmed || C.myOwner.HaveBehavior(BehaviorList.Bubble))
		{
			C.AddModule(AI_Modules.M_ScatterPosition);
		}
		C.RemoveModule(AI_Modules.M_ThrowGrenade);
		if ((bool)C.myCombatant.ReturnThrown_Item() && (!C.myOwner.HaveBehavior(BehaviorList.Mindless) || C.myCombatant.ReturnThrown_Item().myData.myWeaponTraits.Contains(WeaponTraits.MindlessUsable)))
		{
			C.AddModule(AI_Modules.M_ThrowGrenade);
		}
		C.RemoveModule(AI_Modules.M_ChargeUpAttack);
		if (C.myCombatant.can_ChargeUpAttack)
		{
			C.AddModule(AI_Modules.M_ChargeUpAttack);
		}
		// A shield in hand 1 adds Block even without a block skill, moving it to the end of the
		// chain.
		if (C.myCombatant.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield && !C.myCombatant.am_Mindless)
		{
			C.RemoveModule(AI_Modules.M_Block);
			C.AddModule(AI_Modules.M_Block);
		}
		if (C.myOwner.HaveSkill(SkillsList.ShurikenArc))
		{
			C.RemoveOneShot(AI_OneShots.OS_ThrowHook);
			if (C.myOwner.ReturnUsedWeapon(0).HaveTrait(WeaponTraits.ReturnThrown) || C.myOwner.ReturnUsedWeapon(1).HaveTrait(WeaponTraits.ReturnThrown))
			{
				C.AddOneShot(AI_OneShots.OS_ThrowHook);
			}
		}
		C.RemoveModule(AI_Modules.M_SniperAim);
		// Sniper aim needs a sniper-flagged, non-bot, ranged owner whose weapon 0 is not thrown,
		// has ammo, fires one shot, and is not an always-sniper weapon.
		if (C.myOwner.am_Sniper && !C.AmType_Bot() && C.myOwner.AmRanged && !C.myOwner.ReturnUsedWeapon(0).AmThrown && C.myOwner.ReturnUsedWeapon(0).HaveAmmo() && C.myOwner.ReturnUsedWeapon(0).Shots == 1 && !Interface_SniperAim.CheckWeaponAlwaysSniper(C.myOwner.ReturnUsedWeapon(0)))
		{
			C.AddModule(AI_Modules.M_SniperAim);
		}
		C.RemoveModule(AI_Modules.M_PistolWhip);
		if (Combat_Manager.ReturnCanPistolWhip(C.myCombatant, C.myCombatant.myItemsHeld[0]))
		{
			C.AddModule(AI_Modules.M_PistolWhip);
		}
	}

	public static void AssignSprintModules(Controller_Base C)
	{
		// Non-NPC controllers are ignored. The sprint starts first, and a sprint-ender module is
		// added only when no charge action is under way.
		if (C.AmType_NPC())
		{
			C.myCombatant.BeginSprint();
			if (C.myCombatant.myChargeAction == ChargeAction.NONE)
			{
				if ((bool)C.myKillTarget && Stats_Manager.HaveSkill(C.myCombatant, SkillsList.DashAttack))
				{
					C.myType_NPC.AddModule(AI_Modules.M_SprintEnder_Charge);
				}
				else
				{
					C.myType_NPC.AddModule(AI_Modules.M_SprintEnder);
				}
			}
		}
	}

	/// <summary>
	/// The effects compare inStatus with myAlertStatus before the base call, so they fire only when
	/// the status actually changes. The module builders are called without clearing the chain.
	/// </summary>
	protected override void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
	{
		if (inStatus == AI_Wakeup.AlertStatus.Unaware)
		{
			SetUnawareModules(this);
		}
		else if (inStatus == AI_Wakeup.AlertStatus.Hunting)
		{
			SetHuntingModules(this);
			if (CanShowAlert() && myAlertStatus != inStatus)
			{
				myCombatant.myPersonalInterface.HuntingEffect();
			}
			myCombatant.AttemptEndEmote(true);
		}
		else if (inStatus == AI_Wakeup.AlertStatus.Combat)
		{
			if (inStatus != myAlertStatus && !myCombatant.myCutscene)
			{
				myCombatant.ResetAttackTimers();
			}
			SetCombatModules(this);
			// The wakeup effect plays only for a direct Unaware-to-Combat change.
			if (CanShowAlert() && myAlertStatus != inStatus && myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
			{
				myCombatant.AttemptEndEmote();
				myCombatant.myPersonalInterface.WakeupEffect();
			}
		}
		base.SetAlertStatusLocal(inStatus);
	}

	public override bool CanShowAlert()
	{
		return !alwaysAware && !myCombatant.currentRepository && !myCombatant.AmDead() && !myCombatant.amSynched && !myCombatant.amRagdoll;
	}

	protected override void SeekTargetLocal()
	{
		AddOneShot(AI_OneShots.OS_SeekTarget);
	}

	public void FindLookTarget_NPC()
	{
		// Runs only on the opposite pulse and only when the camera is in this unit's room.
		if (!IsPulseTimeOpposite() || !(Cam_Main.currentRoom == myCombatant.myRoom))
		{
			return;
		}
		// An actor speaking to someone in the current cutscene step keeps its look target.
		if ((bool)myCombatant.myCutscene && myCombatant.myCutscene.ReturnCurrentStep().myActor == myCombatant && myCombatant.myCutscene.ReturnCurrentStep().SpeakingTo != "")
		{
			return;
		}
		if ((bool)myCombatant.myCutscene)
		{
			// Search centre and radius depend on state: a 10-unit search around itself in
			// cutscenes, 6 units just ahead when unaware, and 3 units around the final aim point
			// when it has no target and is not path-locked.
			FindLookTarget(myCombatant.myTransform.position, 10f, Combat_Manager.CheckVsParameter_Any);
		}
		else if (myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
		{
			FindLookTarget(myCombatant.myTransform.position + myCombatant.myTransform.forward * 4f, 6f, Combat_Manager.CheckVsParameter_LookTarget_NonSquadmateAlly);
		}
		else if (myKillTarget == null && myCombatant.pathLock != Pathfind_Main.PathLock.Locked)
		{
			FindLookTarget(myCombatant.aim_Final, 3f, Combat_Manager.CheckVsParameter_LookTarget_NonSquadmate);
		}
	}

	protected virtual bool UseHeadshot()
	{
		return canHeadshot;
	}

	public virtual float IncreaseAttackChance(float inVal)
	{
		return inVal;
	}

	public override bool Check_PerfectBlock(float inTimeFrame, bool isComboBreaker)
	{
		// The time frame and combo-breaker arguments are ignored; the delegate chosen at
		// connection decides.
		return myPerfectBlockCheck();
	}

	public override bool Check_PerfectDodge(float inTimeFrame, bool isComboBreaker)
	{
		return myPerfectDodgeCheck();
	}

	protected bool SetPerfectNOTHING()
	{
		return false;
	}

	protected bool SetPerfectBlock()
	{
		if (thisFrameCounter == ThisFrameCounter.None)
		{
			thisFrameCounter = ((myAlertStatus != AI_Wakeup.AlertStatus.Unaware && AI_Manager.Decide_PerfectBlockOrCounter(this)) ? ThisFrameCounter.Success : ThisFrameCounter.Fail);
		}
		return thisFrameCounter == ThisFrameCounter.Success;
	}

	protected bool SetPerfectDodge()
	{
		// Dodging applies only after a melee stunlock hit while weapon 0 is ranged.
		if (myOwner.timesHitMelee_Stunlock == 0 || !myOwner.ReturnUsedWeapon(0).AmRanged)
		{
			return false;
		}
		if (thisFrameDodge == ThisFrameCounter.None)
		{
			thisFrameDodge = ((myAlertStatus != AI_Wakeup.AlertStatus.Unaware && AI_Manager.Decide_PerfectBlockOrCounter(this)) ? ThisFrameCounter.Success : ThisFrameCounter.Fail);
		}
		return thisFrameDodge == ThisFrameCounter.Success;
	}

	public override bool AutoBlock()
	{
		return myCombatant.ReturnCanCancel_Melee(false) && Combat_Manager.CanBlock(myCombatant) && myPerfectBlockCheck();
	}

	public virtual bool CheckGreenLightToMeleeAttack()
	{
		// A melee attack is allowed outright for free attackers, jam attackers, ranged units or
		// units approaching to swing. Otherwise it needs the target's claimer to have attacked
		// within 10 scaled frames and to grant the green light. That branch reads myKillTarget, so
		// a target must be set.
		return myOwner.am_FreeAttacker || myOwner.am_AlwaysJamAttack || !myOwner.AmMeleeOrUnarmed || amApproachingToSwing || (!PriteVan.ScaledTimerFrameNotReached(myKillTarget.myTargetClaimer.lastAttacked, 10f) && myKillTarget.myTargetClaimer.GreenLightMeleeAttacks());
	}

	public override bool Check_CatchThrown(Item_Held inItem)
	{
		if (myOwner.myState == StateList.Base && (bool)inItem.myThrower)
		{
			return myKillTarget == inItem.myThrower;
		}
		return false;
	}

	public virtual bool DecideDoExecute()
	{
		// The chance grows with level: level 1 gives 0.1, level 2 gives 0.3, level 10 gives 0.46.
		return PriteVan.RandomChance(Mathf.Lerp(0.5f, 0.1f, 1f / (float)myCombatant.myData.myLevel));
	}

	public override bool AbortMeleeTarget()
	{
		// A target whose myType_Empty is set makes the owner drop its melee target.
		if (myKillTarget != null && myKillTarget.myType_Empty != null)
		{
			myOwner.myMeleeTarget = null;
			return true;
		}
		return false;
	}

	public virtual bool DecideTargetLooksDead(Target_Object inTarget)
	{
		// The target must look dead and inert, and more than 30 scaled time must have passed since
		// the owner's last attack.
		return inTarget.ReturnAppearDeadAndInert() && PriteVan.ScaledTimeSinceFrame(myOwner.myFrame_LastAnyAttack) > 30f;
	}

	public virtual bool DecideDodge_Surrounded()
	{
		return false;
	}

	public virtual bool ForceChangeKillTarget()
	{
		return false;
	}

	public virtual bool DecideWalk_ApproachInCombat(Vector3 toPoint)
	{
		// Walks instead of sprinting when ranged, not already sprinting, and within 8 units of the
		// point.
		return !myOwner.amSprinting && !myOwner.AmMeleeOrUnarmed && PriteVan.CheckInBox(toPoint, myOwner.Position, 8f);
	}

	public virtual bool ChangePositionDueToEnemies()
	{
		return false;
	}

	public virtual float ReturnDistanceLeeway()
	{
		return 0f;
	}

	public virtual Vector3 ReturnAttackFromPoint(Target_Object inTarget)
	{
		return personality_AttackFromPosition(myOwner.Position, inTarget);
	}

	public override bool PlayerSquadWillApproachMe()
	{
		return myAlertStatus != AI_Wakeup.AlertStatus.Unaware;
	}

	public virtual bool WantThrownWeaponPickups()
	{
		// With no default sidearm the answer is false; otherwise thrown pickups are wanted only
		// when that sidearm is in the Thrown category.
		if ((bool)myCombatant.MyCard.DefaultSidearm)
		{
			return myCombatant.MyCard.DefaultSidearm.Category == WeaponCategories.Thrown;
		}
		return false;
	}
}
