/*
 * Static combat rules for characters. Attack, block, aim and charge input becomes state changes
 * and animations here. The code also picks and snaps to melee targets, builds hit data for parts,
 * walls and objects, and resolves blocks, perfect blocks, combo breakers, executions and the tac
 * bar. Input enters through EngageAttack, which dispatches by button to shooting, melee or a
 * special attack; melee goes through RunMeleeEvent and MeleeEvent_Enacted into the Melee state,
 * after which animation events call the MeleeEvent_* methods, which reconfirm the target and call
 * HitContact. All state is static: checkPoint and checkFacing must be set just before DistanceSort
 * or DirectionSort run, scratch lists are reused by each target search, and per-character frame
 * timers use -1 to mean "not running".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Combat_Manager
{
	/// <summary>
	/// Delay in scaled frames for a queued shot. ReturnCanAttack refuses any attack on a hand while
	/// its queue is younger than this, and CheckCompletedFireQueue fires the shot once it is
	/// reached.
	/// </summary>
	public static float FireQueueFrames = 10f;

	/// <summary>
	/// Minimum scaled-frame gap used by EngageBlock, both for refreshing the block-click stamp and
	/// for starting a new block after the previous one began.
	/// </summary>
	private static readonly float BlockMinTime = 30f;

	/// <summary>
	/// Execution reach of a scale-1 character; ReturnExecutionRange grows it with scale.
	/// </summary>
	private static float ExecutionRange = 2f;

	/// <summary>
	/// Reference point read by DistanceSort and DirectionSort. Comparison delegates take no extra
	/// arguments, so every caller assigns this immediately before sorting; a stale value gives a
	/// wrong order.
	/// </summary>
	public static Vector3 checkPoint;

	/// <summary>
	/// Preferred direction read by DirectionSort, set together with checkPoint in
	/// ReturnClosestTargetAhead.
	/// </summary>
	public static Vector3 checkFacing;

	/// <summary>
	/// Raw sphere-cast results of the most recent ReturnClosestTargetAhead call.
	/// </summary>
	private static RaycastHit[] theseHits;

	/// <summary>
	/// Hits on valid targets kept by ReturnClosestTargetAhead, cleared at the start of each search
	/// and then ordered by DirectionSort.
	/// </summary>
	private static List<RaycastHit> finalHits = new List<RaycastHit>();

	private static List<Target_Object> finalChars = new List<Target_Object>();

	/// <summary>
	/// Melee target held when ReconfirmMeleeTarget began, kept so XP can be broadcast for a
	/// tac-broken target that was dropped.
	/// </summary>
	protected static Target_Object previousTarget;

	/// <summary>
	/// Per-search caches so ReturnTargetIsValid runs once per character even when several of its
	/// parts are hit; both are cleared at the end of every search.
	/// </summary>
	private static List<Target_Object> rejectedChars = new List<Target_Object>();

	private static List<Target_Object> approvedChars = new List<Target_Object>();

	/// <summary>
	/// Part chosen by the latest HitContact call.
	/// </summary>
	private static PartLogger thisPart;

	/// <summary>
	/// Enabled hitable parts of the latest target, sorted in place by ReturnHitPart.
	/// </summary>
	private static List<PartLogger> allHitParts;

	/// <summary>
	/// Timing windows in scaled frames. Critical hit is measured from the last melee click; the
	/// perfect-block value is also used for perfect dodges and the dodge combo breaker; combo break
	/// serves the block combo breaker.
	/// </summary>
	public static float timing_CriticalHit = 10f;

	public static float timing_PerfectBlock = 14f;

	public static float timing_ComboBreak = 8f;

	/// <summary>
	/// Default colour passed by the one-argument CheckForAttackFlashVsPlayer.
	/// </summary>
	private static Color AttackFlashColor = new Color(1f, 0f, 0f);

	public static Color HitColor_Enemy = new Color(0.75f, 0.5f, 0f);

	public static Color HitColor_Player = new Color(0.75f, 0f, 0f);

	/// <summary>
	/// Scratch reference to the weapon being examined in the current ManageGunInWall loop pass.
	/// </summary>
	private static Item_Held thisWeapon_ForChecks;

	public static float tacFrameMult = 15f;

	public static float tacLossMult = 0.15f;

	/// <summary>
	/// Cap on tac levels counted from subSkill_TacBar in CalculateTacLevelAfterPenetration; a
	/// subskill of 3 counts as 2.
	/// </summary>
	public static readonly int MaxTacbarSkill = 2;

	/// <summary>
	/// Extra filter for target searches: returning false rejects the candidate, and a null delegate
	/// means no extra filter.
	/// </summary>
	public delegate bool CombatCheckParameter(Target_Object inChar, Target_Object inTarget);

	/// <summary>
	/// How ExecuteTarget settles a victim: FullDeath breaks every corpus, Always breaks the current
	/// one, Never applies non-lethal damage, and OnlyIfDamageExceedsTrauma becomes Always when the
	/// damage beats health minus trauma.
	/// </summary>
	public enum ExecuteCorpusKill
	{
		Always = 0,
		Never = 1,
		OnlyIfDamageExceedsTrauma = 2,
		FullDeath = 3
	}

	/// <summary>
	/// Read by GenerateHitData_H2H: Light scales damage by 0.75 and sets noKill, Nil forces a 0.005
	/// modifier with noKill and noDamage, and Charge marks the hit as a dash attack.
	/// </summary>
	public enum H2H_HitTypes
	{
		Default = 0,
		Light = 1,
		Nil = 2,
		Charge = 3
	}

	/// <summary>
	/// Stab turns slashing damage into piercing in GenerateHitData_H2H; Whip sets noStun.
	/// </summary>
	public enum H2H_SwingTypes
	{
		Default = 0,
		Stab = 1,
		Whip = 2
	}

	/// <summary>
	/// Member names double as animator state names through ToString in EngageAttack_Special, so
	/// renaming a member changes which animation plays.
	/// </summary>
	private enum SpecialAttacks
	{
		Special = 0,
		PistolWhip = 1,
		NONE = 100
	}

	public enum TargetParameter
	{
		None = 0,
		NotMyTarget = 1,
		Execute = 2,
		Ahead = 3
	}

	/// <summary>
	/// Interpreted case by case in CompareTargetType.
	/// </summary>
	public enum TargetType
	{
		Friend = 0,
		Foe = 1,
		Any = 2,
		AnyIncludingMe = 3,
		FoeOrPlayerAlly = 4,
		LookTarget = 5
	}

	/// <summary>
	/// Dispatches by button: 0 melees and/or shoots with the main hand, 1 shoots the off-hand
	/// weapon or arms the combo breaker, 2 does a special strike or pistol whip, 3 throws. The
	/// command time is stamped and any emote ended before the attack checks, so even refused input
	/// counts as a command.
	/// </summary>
	public static void EngageAttack(Combatant_Base inCombatant, int inMouseClick = 0, bool amHeavy = false)
	{
		inCombatant.myController.myFrame_LastCommandGiven = Game_Manager.timeInSceneScaled;
		inCombatant.AttemptEndEmote();
		// Only hand 0's fire queue is checked here, so a pending main-hand shot blocks every
		// button, including 1 and 3.
		if (!ReturnCanAttack(inCombatant, 0))
		{
			return;
		}
		if (inMouseClick == 0)
		{
			CheckAndEnableCritHitClick(inCombatant);
			// This is not an else-if with the shoot branch below: a character already in Melee
			// state whose main weapon is ranged runs both the melee call and the shot attempt.
			if (inCombatant.AmMeleeOrUnarmed || inCombatant.myState == StateList.Melee)
			{
				EngageAttack_Melee(inCombatant, 0, amHeavy);
			}
			if (inCombatant.ReturnUsedWeapon(0).AmRanged)
			{
				EngageAttack_Shoot(inCombatant, 0, inCombatant.ReturnUsedWeapon(0).LinkedRanged);
			}
		}
		else if (inMouseClick == 1)
		{
			if (inCombatant.ReturnUsedWeapon(1).AmRanged)
			{
				EngageAttack_Shoot(inCombatant, 1, inCombatant.ReturnUsedWeapon(1).LinkedRanged);
			}
			else if (HaveComboBreakerConditions(inCombatant))
			{
				CheckAndApplyComboBreakTimer(inCombatant);
			}
		}
		else if (inMouseClick == 2)
		{
			CheckAndEnableCritHitClick(inCombatant);
			// Starts as Special when the skill is owned, otherwise NONE; the block below can
			// replace it.
			SpecialAttacks specialAttacks = (Stats_Manager.HaveSkill(inCombatant, SkillsList.SpecialStrike) ? SpecialAttacks.Special : SpecialAttacks.NONE);
			// A heavy press with SpecialStrike keeps Special. Any other press first checks the
			// gun-plus-melee-off-hand case and then pistol whip.
			if (!amHeavy || specialAttacks == SpecialAttacks.NONE)
			{
				// Example: a pistol in hand 0 and a non-shield melee item in hand 1 make button 2
				// a normal melee attack rather than a special one.
				if (inCombatant.ReturnUsedWeapon(0).AmRanged && inCombatant.AmHoldItem(1) && !inCombatant.ReturnUsedWeapon(1).AmRanged && inCombatant.ReturnUsedWeapon(1).WeaponCategory != WeaponCategories.Shield)
				{
					EngageAttack_Melee(inCombatant, 0, amHeavy);
					return;
				}
				// PistolWhip overrides Special here, so a light press by a character who has both
				// skills and can pistol whip does the whip.
				if (ReturnCanPistolWhip(inCombatant, inCombatant.myItemsHeld[0]))
				{
					specialAttacks = SpecialAttacks.PistolWhip;
				}
			}
			if (specialAttacks != SpecialAttacks.NONE)
			{
				EngageAttack_Special(inCombatant, inMouseClick, amHeavy, specialAttacks);
			}
		}
		else if (inMouseClick == 3 && (bool)inCombatant.ReturnThrown_Item())
		{
			EngageAttack_Shoot(inCombatant, 2, inCombatant.ReturnThrown_Item());
		}
	}

	/// <summary>
	/// Needs an allowed shooting state, a cooled-down weapon and free hands. A gun failure with an
	/// empty magazine clicks once, unless a reload is already running, and reloads slots 0 and 1.
	/// Otherwise the method drops sprint, cover and block, then either throws or fires through the
	/// fire queue.
	/// </summary>
	public static void EngageAttack_Shoot(Combatant_Base inCombatant, int inMouseClick, Item_Ranged thisRanged)
	{
		if (!ReturnInShootAllowableState(inCombatant, thisRanged) || !thisRanged.ReturnCooledDown() || !inCombatant.ReturnHandsUnrestrained())
		{
			return;
		}
		if (thisRanged.ReturnGunFail())
		{
			if (!thisRanged.AmLoaded())
			{
				if (!thisRanged.AmReloading())
				{
					thisRanged.AddFrameCooldown();
					thisRanged.PlayNoAmmoSound();
				}
				// Slot 2 is the thrown slot and never triggers a reload.
				if (inMouseClick <= 1)
				{
					inCombatant.ReloadWeapon(thisRanged);
				}
			}
		}
		else
		{
			if (inCombatant.amSprinting && !inCombatant.myType_Character.can_SprintAndShoot)
			{
				inCombatant.CancelSprint();
				inCombatant.myAnimator_Character.ApplyFinalPivotPositions();
			}
			inCombatant.CheckPopOutOfCover();
			EndBlock(inCombatant);
			if (thisRanged.amThrown && (bool)inCombatant.myType_Character)
			{
				inCombatant.myType_Character.EnactThrow(inMouseClick, inHeavy: false);
			}
			else
			{
				// The first press only starts the queue and returns. The shot happens when
				// CheckCompletedFireQueue re-enters EngageAttack, or once the weapon is lined up
				// and ReturnInFireQueue reports false.
				if (ReturnInFireQueue(inCombatant, inMouseClick))
				{
					return;
				}
				// The new-shot time is stamped only when the cooldown is exactly zero.
				if (thisRanged.myCooldown == 0f)
				{
					inCombatant.myFrames_LastNewShotFired[inMouseClick] = Game_Manager.timeInSceneScaled;
				}
				// Non-bot NPCs with an always-sniper weapon open a sniper aim instead of firing;
				// the early return also skips JustAttacked.
				if (inCombatant.myController.AmType_NPC() && !inCombatant.myController.AmType_Bot() && Interface_SniperAim.CheckWeaponAlwaysSniper(thisRanged.myStats))
				{
					Interface_SniperAim.NewSniper(inCombatant, inCombatant.myController.myKillTarget, thisRanged.myStats, false);
					return;
				}
				thisRanged.FireRound(inCombatant.myBulletsAutoHit, inCombatant.ReturnHeatseekTarget(thisRanged, inCombatant.aim_Final));
				Stage_Manager.BroadcastXP(inCombatant, DamageSource.Ranged, 0.05f);
			}
			// Reached after a throw or a fired round, not after the queue or sniper returns.
			JustAttacked(inCombatant, amMelee: false, inMouseClick);
		}
	}

	/// <summary>
	/// Refuses the attack outside a melee-allowable state or when the current action cannot be
	/// cancelled into Melee. A linked held item with dropOnAttack is dropped and the attack
	/// continues, while a throwOnly item is thrown instead. JustAttacked runs only when
	/// RunMeleeEvent actually started or queued a swing.
	/// </summary>
	public static void EngageAttack_Melee(Combatant_Base inCombatant, int inMouseClick, bool amHeavy)
	{
		if (!ReturnInMeleeAllowableState(inCombatant) || !inCombatant.CanCancelAction(StateList.Melee))
		{
			return;
		}
		// Reserving Melee lets the dodge finish and then cancel into the attack instead of losing
		// the input.
		if (inCombatant.myState == StateList.Dodge)
		{
			inCombatant.ReserveActionForCancel(StateList.Melee);
		}
		if ((bool)inCombatant.ReturnUsedWeapon(inMouseClick).LinkedHeld)
		{
			if (inCombatant.ReturnUsedWeapon(inMouseClick).LinkedHeld.dropOnAttack)
			{
				inCombatant.DropHeld(0, inMouseClick);
			}
			else if (inCombatant.ReturnUsedWeapon(inMouseClick).LinkedHeld.throwOnly)
			{
				inCombatant.EnactThrow(inMouseClick, amHeavy);
				return;
			}
		}
		if (RunMeleeEvent(inCombatant, amHeavy))
		{
			JustAttacked(inCombatant, amMelee: true, inMouseClick);
		}
	}

	/// <summary>
	/// Unlike normal melee, this refuses while already in Melee, so a special cannot chain inside a
	/// combo. The target is chosen with unarmed reach. A sprinting character with a dash option
	/// gets a dash attack, otherwise the special's own animation; both paths end with myMeleeAction
	/// set to Special.
	/// </summary>
	private static void EngageAttack_Special(Combatant_Base inCombatant, int inMouseClick, bool inHeavy, SpecialAttacks inSpecial)
	{
		if (!ReturnInMeleeAllowableState(inCombatant) || inCombatant.myState == StateList.Melee || !inCombatant.ReturnHandsUnrestrained())
		{
			return;
		}
		if (inCombatant.myState == StateList.Dodge)
		{
			inCombatant.ReserveActionForCancel(StateList.Melee);
		}
		DecideMeleeTarget(inCombatant, forceUseUnarmed: true);
		if (SwapAttackForDash(inCombatant, ref inHeavy))
		{
			// A dash reports its timers against slot 0 in JustAttacked.
			inMouseClick = 0;
			MeleeEvent_Enacted(inCombatant, inHeavy);
			Stage_Manager.BroadcastXP(inCombatant, DamageSource.Unarmed, 0.02f);
		}
		else
		{
			// Special always swings heavy and PistolWhip always light, whatever the input said.
			inHeavy = inSpecial == SpecialAttacks.Special;
			// The state name is the enum member's name, for example "PistolWhip".
			inCombatant.myAnimator.SetLayerAnimationFade(inSpecial.ToString(), 0, 0.05f);
			MeleeEvent_Enacted(inCombatant, inHeavy);
			inCombatant.SetState(StateList.Melee);
			inCombatant.myAnimator.SetFacingGoal(inCombatant.myAnimator.aimDir);
		}
		inCombatant.myMeleeAction = MeleeAction.Special;
		JustAttacked(inCombatant, amMelee: true, inMouseClick);
		CheckForAttackFlashVsPlayer(inCombatant);
	}

	/// <summary>
	/// Only from Base or Cover. Block and cover end first, the character turns to inDir and stands
	/// still in Charging, and the cue sound depends on whether a weapon is held.
	/// </summary>
	public static void EngageChargeUp(Combatant_Base inCombatant, Vector3 inDir)
	{
		if (ReturnInGeneralAttackAllowableState(inCombatant))
		{
			EndBlock(inCombatant.myType_Character);
			inCombatant.CancelCover();
			inCombatant.myAnimator.SetFacingGoal(inDir);
			inCombatant.SetState(StateList.Charging);
			inCombatant.myAnimator.SetLayerAnimationFade("H2H_ChargeUp", 0, 0.1f);
			inCombatant.StopMoving();
			Effect_ChargeUpParticles.NewParticle(inCombatant);
			if (inCombatant.AmUnarmed)
			{
				Audio_Manager.PlaySound(Audio_Manager.TerrainSounds.Jump_Up, inCombatant.myTransform.position, 1f);
			}
			else
			{
				Weapon_Stats.PlaySound(inCombatant.ReturnUsedWeapon(0), WeaponSounds.Stow, 1.25f);
			}
		}
	}

	/// <summary>
	/// Charge level 0 falls back to a plain melee attack. Higher levels play "Charge_Release" plus
	/// the level, for example "Charge_Release2", as a locked-in heavy power attack.
	/// </summary>
	public static void EngageAttack_ChargeUp(Combatant_Base inCombatant, int inMouseClick, bool amHeavy, int chargeLevel)
	{
		if (chargeLevel == 0)
		{
			EngageAttack_Melee(inCombatant, 0, amHeavy);
			return;
		}
		inCombatant.inMeleeHeavy = true;
		inCombatant.SetState(StateList.Melee);
		inCombatant.myAnimator.SetLayerAnimationFade("Charge_Release" + chargeLevel, 0, 0.05f);
		// Targeting yourself is a marker that DecideMeleeTarget and ReconfirmMeleeTarget skip, so
		// the release does not re-aim mid-swing; EndChargeUp clears it.
		inCombatant.myMeleeTarget = inCombatant;
		inCombatant.nextMeleeAttackLockedIn = true;
		// -1 closes the critical-hit click window, so the release cannot count as crit timing.
		inCombatant.myFrame_LastClickMelee = -1f;
		inCombatant.myMeleeAction = MeleeAction.PowerAttack;
		JustAttacked(inCombatant, amMelee: true, inMouseClick);
		inCombatant.myFrame_LastChargeUpAttack = Game_Manager.timeInSceneScaled;
	}

	/// <summary>
	/// Clears the melee target only when it is the self-marker set by EngageAttack_ChargeUp,
	/// leaving a real target intact.
	/// </summary>
	public static void EndChargeUp(Combatant_Base inCombatant)
	{
		if (inCombatant.myMeleeTarget == inCombatant)
		{
			ClearMeleeTarget(inCombatant);
		}
		inCombatant.myFrame_ChargingUp = -1f;
		inCombatant.nextMeleeAttackLockedIn = false;
	}

	/// <summary>
	/// Every successful attack path funnels here. It sets the attack timers, tells the target
	/// claimer that the kill target is being attacked, ends any block and charge-up, and lets
	/// players speak attack chatter.
	/// </summary>
	public static void JustAttacked(Combatant_Base inAttacker, bool amMelee, int inWeaponSlot = 0)
	{
		inAttacker.SetAttackTimers(inWeaponSlot);
		if ((bool)inAttacker.myController.myKillTarget)
		{
			AI_TargetClaimer.AttackingTarget(inAttacker, inAttacker.myController.myKillTarget, amMelee);
		}
		EndBlock(inAttacker);
		EndChargeUp(inAttacker);
		// Slot 2 counts as non-ranged for chatter; short-circuiting means ReturnUsedWeapon is
		// never asked for slot 2.
		if (inAttacker.amPlayer && (bool)inAttacker.myMeleeTarget && (inWeaponSlot == 2 || !inAttacker.ReturnUsedWeapon(inWeaponSlot).AmRanged))
		{
			inAttacker.SpeakChatter(ChatterTypes.Attacking, 0.05f);
		}
	}

	/// <summary>
	/// The base gate for any attack: Base or Cover state and no uninterruptible animation.
	/// </summary>
	public static bool ReturnInGeneralAttackAllowableState(Target_Object inChar)
	{
		return (inChar.myState == StateList.Base || inChar.myState == StateList.Cover) && !inChar.InUninterruptableAnimation();
	}

	public static bool ReturnInShootAllowableState(Target_Object inChar)
	{
		return ReturnInShootAllowableState(inChar, null);
	}

	/// <summary>
	/// Beyond the base gate, shooting is also allowed mid-Dodge with the ShootDodge skill, except
	/// for thrown weapons. A null weapon counts as not thrown.
	/// </summary>
	public static bool ReturnInShootAllowableState(Target_Object inChar, Item_Ranged inWeapon)
	{
		if (!ReturnInGeneralAttackAllowableState(inChar))
		{
			if (inChar.myState == StateList.Dodge && ((bool)inWeapon == false || !inWeapon.amThrown))
			{
				return Stats_Manager.HaveSkill(inChar, SkillsList.ShootDodge);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Melee may also start or continue from Melee, from Charging, or during a lesser dodge.
	/// </summary>
	public static bool ReturnInMeleeAllowableState(Target_Object inChar)
	{
		if (!ReturnInGeneralAttackAllowableState(inChar) && inChar.myState != StateList.Melee && inChar.myState != StateList.Charging)
		{
			return inChar.InLesserDodge();
		}
		return true;
	}

	/// <summary>
	/// Broader attacking check: also passes in Melee or Dodge state.
	/// </summary>
	public static bool ReturnInAttackingAllowableState(Target_Object inChar)
	{
		if (!ReturnInGeneralAttackAllowableState(inChar) && inChar.myState != StateList.Melee)
		{
			return inChar.myState == StateList.Dodge;
		}
		return true;
	}

	/// <summary>
	/// Predicts whether a melee swing beats the target's tac bar. Non-combatants and targets with
	/// an empty bar always take it. Otherwise, two or more tac levels left after penetration means
	/// the hit will not land. Example: subskill 2 with no downgrades leaves 2, so the result is
	/// false.
	/// </summary>
	public static bool ReturnMeleeAttackWillLand(Combatant_Base inAttacker)
	{
		if (!inAttacker.myMeleeTarget.myType_Combatant || inAttacker.myMeleeTarget.myType_Combatant.myData.myTacbar <= 0f)
		{
			return true;
		}
		DamageSource damageSource = ((!inAttacker.AmUnarmed) ? DamageSource.Melee : DamageSource.Unarmed);
		int num = CalculateTacLevelAfterPenetration(inAttacker.myMeleeTarget.myType_Combatant, inAttacker, ReturnRangeMod_H2H(inAttacker, damageSource), damageSource, inAttacker.ReturnUsedWeapon(0).MeleeDamageType, inAttacker.myTransform.forward);
		if (num >= 2)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// In cover, or while the grab is a reload, the queue may always start. Out of cover with the
	/// gun not raised Up, it starts only once the gun has stopped snapping; a raised gun passes.
	/// </summary>
	public static bool ReturnFireQueueStartConditions(Combatant_Base inCombatant, int inHand)
	{
		if (inCombatant.myState != StateList.Cover)
		{
			if ((bool)inCombatant.myType_Character && inCombatant.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Reload)
			{
				return true;
			}
			if (inCombatant.ReturnUsedWeapon(inHand).LinkedHeld.myAnimator.myAimHeight != Item_AnimController.GunAimHeight.Up)
			{
				return !inCombatant.ReturnUsedWeapon(inHand).LinkedRanged.myAnimator.AmSnapping();
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true while the shot must wait. A lined-up weapon clears the queue and fires at once
	/// by snapping into place, unless it is still raised Up. With no queue running and start
	/// conditions met, the queue starts and any reload is cancelled. A running queue keeps waiting.
	/// If none of these applies, the result is false and the shot fires immediately.
	/// </summary>
	public static bool ReturnInFireQueue(Combatant_Base inCombatant, int inHand)
	{
		if (inCombatant.ReturnWeaponLinedUpForFireQueue(inHand))
		{
			inCombatant.myFrame_FireQueue[inHand] = -1f;
			if (inCombatant.ReturnUsedWeapon(inHand).LinkedHeld.myAnimator.myAimHeight == Item_AnimController.GunAimHeight.Up)
			{
				return true;
			}
			inCombatant.myType_Character.EnableItemSnap(inHand, 6f);
			inCombatant.ReturnUsedWeapon(inHand).LinkedHeld.myAnimator.snapToFinalLocation();
			return false;
		}
		if (inCombatant.myFrame_FireQueue[inHand] == -1f && ReturnFireQueueStartConditions(inCombatant, inHand))
		{
			inCombatant.CancelReload();
			inCombatant.myFrame_FireQueue[inHand] = Game_Manager.timeInSceneScaled;
			return true;
		}
		if (inCombatant.myFrame_FireQueue[inHand] > -1f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The hand index is reused as the button, so hand 0 re-enters as button 0 and hand 1 as button
	/// 1.
	/// </summary>
	public static void CheckCompletedFireQueue(Combatant_Base inCombatant, int inHand)
	{
		if (PriteVan.ScaledTimerFrameReached(inCombatant.myFrame_FireQueue[inHand], FireQueueFrames))
		{
			EngageAttack(inCombatant, inHand, amHeavy: false);
		}
	}

	/// <summary>
	/// Attacks need no path lock and no stagger. While a fire queue is running for the hand,
	/// attacks are refused until its age exceeds FireQueueFrames.
	/// </summary>
	public static bool ReturnCanAttack(Combatant_Base inCombatant, int inHand)
	{
		if (inCombatant.pathLock == Pathfind_Main.PathLock.None && !inCombatant.amStaggered)
		{
			if (inCombatant.myFrame_FireQueue[inHand] != -1f)
			{
				return PriteVan.ScaledTimeSinceFrame(inCombatant.myFrame_FireQueue[inHand]) > FireQueueFrames;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Aiming needs the base attack state, no path lock, no sprint, aim permission, a ranged main
	/// weapon and an empty off-hand; the weapon then has the final say.
	/// </summary>
	public static bool ReturnCanAim(Combatant_Base inChar)
	{
		if (ReturnInGeneralAttackAllowableState(inChar) && inChar.pathLock == Pathfind_Main.PathLock.None && !inChar.amSprinting && inChar.can_Aim && inChar.ReturnUsedWeapon(0).AmRanged && !inChar.AmHoldItem(1))
		{
			return inChar.ReturnUsedWeapon(0).LinkedRanged.ReturnCanAim();
		}
		return false;
	}

	/// <summary>
	/// Cover pop and return to Base come before amAiming is set. The held gun then re-snaps at half
	/// default speed and speeds up as it nears its pose.
	/// </summary>
	public static void EngageAim(Combatant_Character inChar)
	{
		inChar.CheckPopOutOfCover();
		inChar.SetState_ReturnToBase();
		inChar.amAiming = true;
		inChar.ClearSnapObject();
		inChar.EnableItemSnap(inChar.ReturnHeld_Item(0), Item_AnimController.defaultSnapSpeed * 0.5f);
		inChar.ReturnHeld_Item(0).myAnimator.EscalateSpeedWhenClose();
	}

	/// <summary>
	/// Does nothing unless aiming. Outside the base attack state the weapon is not re-snapped, but
	/// a ranged main weapon still gets its speed reset below.
	/// </summary>
	public static void CancelAim(Combatant_Character inChar)
	{
		if (!inChar.amAiming)
		{
			return;
		}
		inChar.amAiming = false;
		if (ReturnInGeneralAttackAllowableState(inChar))
		{
			// A one-handed main weapon frees the off-hand IK that aiming used.
			if (inChar.myData.ReturnCanWieldOneHanded(inChar.ReturnUsedWeapon(0).Data))
			{
				inChar.CancelGrabIK(1);
			}
			inChar.EnableItemSnap(inChar.ReturnUsedWeapon(0).LinkedHeld, Item_AnimController.defaultSnapSpeed);
		}
		if (inChar.ReturnUsedWeapon(0).AmRanged)
		{
			inChar.ReturnUsedWeapon(0).LinkedHeld.myAnimator.SetMySpeed(Item_AnimController.defaultSnapSpeed * 0.5f);
			inChar.ReturnUsedWeapon(0).LinkedHeld.myAnimator.EscalateSpeedWhenClose();
		}
	}

	/// <summary>
	/// Blocking needs a main weapon that is not ranged, or a non-ranged item in the off-hand. The
	/// main held item must be neither notAWeapon nor throwOnly, and the hands must be free.
	/// </summary>
	public static bool CanBlock(Combatant_Base inChar)
	{
		if ((!inChar.ReturnUsedWeapon(0).AmRanged || (inChar.AmHoldItem(1) && !inChar.ReturnUsedWeapon(1).AmRanged)) && !inChar.ReturnUsedWeapon(0).LinkedHeld.notAWeapon && !inChar.ReturnUsedWeapon(0).LinkedHeld.throwOnly)
		{
			return inChar.ReturnHandsUnrestrained();
		}
		return false;
	}

	/// <summary>
	/// firstClick is a fresh press; false is a held button. The click stamp refreshes only when the
	/// previous stamp is at least BlockMinTime old, so rapid re-presses keep the earlier time.
	/// </summary>
	public static void EngageBlock(Combatant_Base inChar, bool firstClick)
	{
		if (firstClick && !PriteVan.ScaledTimerFrameNotReached(inChar.myFrame_BlockClick, BlockMinTime))
		{
			inChar.myFrame_BlockClick = Game_Manager.timeInSceneScaled;
		}
		// Refused while already blocking, within BlockMinTime of the last block start, within 10
		// frames of the last block end, or when CanBlock fails.
		if (inChar.AmBlocking() || PriteVan.ScaledTimerFrameNotReached(inChar.myFrame_Block, BlockMinTime) || PriteVan.ScaledTimerFrameNotReached(inChar.myFrame_EndBlock, 10f) || !CanBlock(inChar))
		{
			return;
		}
		// A fresh press drops any queued combo attack, so the block is not followed by a swing.
		if (firstClick && inChar.nextMeleeAttackLockedIn)
		{
			ClearMeleeComboLock(inChar);
		}
		// Only a fresh press can interrupt a melee state; a held button cannot.
		if (!inChar.ReturnCanCancel_Melee(checkIfSwinging: false) || inChar.pathLock != 0 || (!firstClick && inChar.myState == StateList.Melee))
		{
			return;
		}
		inChar.lookPoint = inChar.aim_Final;
		inChar.myAnimator.SetFacingGoal((inChar.aim_Final - inChar.transform.position).normalized);
		// A press without block skill, or one made mid-swing, gives a stunned "wimpy" block. The
		// Block passive and stun actions are what BlockConnects later uses to return to Base.
		if (firstClick && (!inChar.can_BlockWithSkill || (inChar.inMeleeSwing && inChar.myState == StateList.Melee)))
		{
			EndBlock(inChar);
			inChar.SetState(StateList.Stun);
			inChar.myAnimator.SetLayerAnimationFade("BlockWimpy", 0.1f);
			inChar.PlayVoice(VoiceTypes.Grunt, 0.4f);
			inChar.myPassiveAction = PassiveAction.Block;
			inChar.myStunAction = StunAction.Block;
			inChar.ReserveActionForCancel(StateList.Stun);
		}
		else if (inChar.can_BlockWithSkill)
		{
			if (inChar.myState == StateList.Melee)
			{
				inChar.SetState_ReturnToBase();
				inChar.EndAction();
			}
			inChar.CancelCover();
			inChar.myFrame_Block = Game_Manager.timeInSceneScaled;
			inChar.myFrame_EndBlock = -1f;
			inChar.amBlocking_Active = true;
			inChar.myType_Character.DisableItemSnap(0);
			inChar.myType_Character.DisableItemSnap(1);
		}
		if (inChar.AmBlocking() && inChar.AmHoldItem(0))
		{
			// The foley event is picked by item size: large or bigger items play the medium sound.
			Audio_Manager.PlaySound(inChar.myData.ReturnItemSize_LARGE_orMore(inChar.ReturnUsedWeapon(0).Data) ? "event:/Foley/Char Movement/Equipment Medium" : "event:/Foley/Char Movement/Equipment Light", inChar.myTransform.position, 0.5f, inChar.myRoom);
		}
	}

	/// <summary>
	/// Does nothing unless a block is active. A recorded start resets the block end time with 0,
	/// and in Base the item snap that EngageBlock disabled is re-enabled.
	/// </summary>
	public static void EndBlock(Combatant_Base inChar)
	{
		if (inChar.amBlocking_Active)
		{
			inChar.amBlocking_Active = false;
			if (inChar.myFrame_Block > -1f)
			{
				inChar.ResetBlockEndTime(0);
			}
			if (inChar.myState == StateList.Base && (bool)inChar.myType_Character)
			{
				inChar.myType_Character.EnableItemSnap();
			}
		}
	}

	/// <summary>
	/// Wimpy blocks end on contact. Clearing the start stamp keeps a later EndBlock from calling
	/// ResetBlockEndTime.
	/// </summary>
	public static void BlockConnects(Combatant_Base inChar)
	{
		if (inChar.myPassiveAction == PassiveAction.Block)
		{
			inChar.SetState_ReturnToBase();
		}
		inChar.myFrame_Block = -1f;
	}

	/// <summary>
	/// Returns true when the block fails. Trauma at threshold, no block skill, or a melee/unarmed
	/// attacker more than 1.35 times the defender's scale all break it: a 1.4 attacker against a
	/// 1.0 defender breaks it. Lacking the weapon-matched block skill ends the block with a wince
	/// and locks the attack key instead.
	/// </summary>
	public static bool CheckBlockBreak(Combatant_Base inChar, Target_Object inAttacker, DamageSource inSource)
	{
		if (Health_Manager.CheckTraumaAtThresh(inChar) || !inChar.can_BlockWithSkill || ((bool)inAttacker && inAttacker.MyScale > inChar.MyScale * 1.35f && (inSource == DamageSource.Melee || inSource == DamageSource.Unarmed)))
		{
			BreakBlock(inChar);
			return true;
		}
		if (!Stats_Manager.HaveSkill(inChar, inChar.AmMelee ? SkillsList.BlockMelee : SkillsList.BlockUnarmed))
		{
			EndBlock(inChar);
			inChar.myController.LockAttackKey();
			inChar.myAnimator.SetLayerAnimationFade("Wince" + PriteVan.randNum(1, 4), 1, 0f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// EndBlock runs first and may reset the end time with 0; the later ResetBlockEndTime(90)
	/// overrides it, so keep this order. An off-hand shield plays the off-hand deflect.
	/// </summary>
	public static void BreakBlock(Combatant_Base inDefender)
	{
		Audio_Manager.PlaySound(Audio_Manager.HitSounds.Crit, inDefender.Position, 1f);
		EndBlock(inDefender);
		inDefender.myPassiveAction = PassiveAction.NONE;
		inDefender.SetStateLite(StateList.Stun);
		inDefender.myStunAction = StunAction.NONE;
		PlayBlockBrokenAnim(inDefender, inDefender.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield);
		inDefender.ResetBlockEndTime(90);
	}

	public static void PlayBlockBrokenAnim(Combatant_Base inDude, bool amOffHand)
	{
		inDude.myAnimator.SetLayerAnimationFade(amOffHand ? "DeflectOffhand" : "Deflect", 0, 0.01f);
	}

	/// <summary>
	/// True when there is no attacker, when the attacker is not unblockable, or when the target
	/// holds a shield in the off-hand; a shield overrides unblockable attackers.
	/// </summary>
	public static bool AttackerCanBeBlocked(Target_Object inAttacker, Combatant_Base inTarget, HitData inHit)
	{
		if (!inAttacker || !inAttacker.AttackerUnblockable(inTarget, inHit.myWeaponStats) || inTarget.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Melee and unarmed damage are always blockable. The DamageSource whose value is 0 and
	/// explosions are blockable only with an off-hand shield. Anything else falls back to
	/// ReturnBulletBlockable.
	/// </summary>
	public static bool ReturnDamageSourceBlockable(Combatant_Base inChar, DamageSource inDmgSource)
	{
		if (inDmgSource != DamageSource.Unarmed && inDmgSource != DamageSource.Melee && ((inDmgSource != 0 && inDmgSource != DamageSource.Explosion) || inChar.ReturnUsedWeapon(1).WeaponCategory != WeaponCategories.Shield) && !ReturnBulletBlockable(inChar, inDmgSource))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Hand-to-hand and shield blocks stop every damage type; other blocks stop only the DamageType
	/// with value 0, Slashing and Blunt.
	/// </summary>
	public static bool ReturnDamageTypeBlockable(DamageType inDmgType, bool amH2H, bool amShield)
	{
		if (!amH2H && !amShield && inDmgType != 0 && inDmgType != DamageType.Slashing)
		{
			return inDmgType == DamageType.Blunt;
		}
		return true;
	}

	/// <summary>
	/// Blockable when the source has value 0 and the character can block bullets, or when it is
	/// Thrown and the character is armed.
	/// </summary>
	public static bool ReturnBulletBlockable(Combatant_Base inChar, DamageSource inDmgSource)
	{
		if ((inDmgSource != 0 || !inChar.can_BlockBullets) && (inDmgSource != DamageSource.Thrown || inChar.AmUnarmed))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The block direction must face against the incoming direction. The dot-product limit runs
	/// from -0.92, about a 23° cone, at turret aim speed 0 to -0.4, about 66°, at speed 1, and Lerp
	/// clamps speeds outside that range.
	/// </summary>
	public static bool ReturnAngleBlockable_Facing(Combatant_Base inTarget, Vector3 inDir)
	{
		return Vector3.Dot(inTarget.myAnimator.ReturnBlockDirection(), inDir) <= Mathf.Lerp(-0.92f, -0.4f, inTarget.myTurretAimSpeed);
	}

	/// <summary>
	/// Same cone test as the facing variant, but measured from the intended aim direction instead
	/// of the animator's block direction.
	/// </summary>
	public static bool ReturnAngleBlockable_Aim(Combatant_Base inTarget, Vector3 inDir)
	{
		return Vector3.Dot((inTarget.aim_Intended - inTarget.Position).normalized, inDir) <= Mathf.Lerp(-0.92f, -0.4f, inTarget.myTurretAimSpeed);
	}

	/// <summary>
	/// Perfect blocks need a melee or unarmed main hand, or a non-ranged off-hand item, and no
	/// Dizzied buff.
	/// </summary>
	public static bool HavePerfectBlockConditions(Combatant_Base inChar)
	{
		if (!inChar.AmMeleeOrUnarmed && (!inChar.AmHoldItem(1) || inChar.ReturnUsedWeapon(1).AmRanged))
		{
			return false;
		}
		if (Buffs_Manager.HasBuff(inChar, Buffs_Manager.BuffEffects.Dizzied))
		{
			return false;
		}
		return true;
	}

	public static bool ReturnIsPerfectBlockTiming(Combatant_Base inChar)
	{
		if (HavePerfectBlockConditions(inChar))
		{
			return inChar.myController.Check_PerfectBlock(timing_PerfectBlock);
		}
		return false;
	}

	/// <summary>
	/// True while the last dodge click is younger than the perfect-block window.
	/// </summary>
	public static bool ReturnIsPerfectDodgeTiming(Combatant_Base inChar)
	{
		return PriteVan.ScaledTimerFrameNotReached(inChar.myFrame_DodgeClick, timing_PerfectBlock);
	}

	/// <summary>
	/// flag marks a dash attack met by CounterCharging. Unarmed blockers, or a flagged dash attack,
	/// counter with a throw or grab, or else slip away, and report Miss. Without the Counter skill,
	/// against a non-unarmed source, they report Hit instead. Armed blockers with a free or
	/// one-handed setup riposte or parry for Stopped; everything else is Blocked.
	/// </summary>
	public static Combat_CharacterHit.HitSeverity EnactPerfectBlock(Combatant_Base inBlocker, Target_Object inAttacker, DamageSource inSource, bool amDashAttack)
	{
		bool flag = amDashAttack && inBlocker.HaveSkill(SkillsList.CounterCharging);
		// Moving the block start 100 frames back makes the 30-frame BlockMinTime check in
		// EngageBlock treat it as long past.
		inBlocker.myFrame_Block -= 100f;
		inBlocker.myAnimator.SetFacingGoal(inAttacker.Position - inBlocker.Position);
		inBlocker.myHealthUI?.ComboFlashSpecial(UI_Combo.CritTypes.Perfect);
		Game_Manager.SlowMo_SinglePlayerOnly(0.5f, 0.9f, inBlocker, inAttacker);
		if (inBlocker.AmUnarmed || flag)
		{
			if (!flag && inSource != DamageSource.Unarmed && !inBlocker.HaveSkill(SkillsList.Counter))
			{
				return Combat_CharacterHit.HitSeverity.Hit;
			}
			// A normal counter needs a combatant attacker of suitable size without Uncounterable.
			// It also needs Counter against unarmed attacks or MeleeCounter against any attack.
			if (flag || (!amDashAttack && (bool)inAttacker.myType_Combatant && inAttacker.ReturnSynchPartnerSizeCheck(inBlocker) && !inAttacker.HaveTrait(TraitList.Uncounterable) && ((inBlocker.HaveSkill(SkillsList.Counter) && inSource == DamageSource.Unarmed) || inBlocker.HaveSkill(SkillsList.MeleeCounter))))
			{
				if (flag)
				{
					inBlocker.Synch_Throw(inAttacker.myType_Combatant);
				}
				else
				{
					inBlocker.Synch_Counter(inAttacker.myType_Combatant);
				}
				if (inBlocker.amPlayer || inAttacker.amPlayer)
				{
					inBlocker.myPersonalInterface.DisplayCombatNotice(5);
				}
			}
			else
			{
				// The dodge-away direction points from the attacker to the blocker.
				inBlocker.TacDodgeMovement(inBlocker.Position - inAttacker.Position, 3f);
			}
			return Combat_CharacterHit.HitSeverity.Miss;
		}
		if (inBlocker.AmMeleeOrUnarmed && (inBlocker.AmHoldItem(1) || inBlocker.myData.ReturnCanWieldOneHanded(inBlocker.ReturnUsedWeapon(0).Data)))
		{
			// Riposte needs a melee weapon in the off-hand; it starts a light attack right away
			// and stops the incoming hit.
			if (inBlocker.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Melee && Stats_Manager.HaveSkill(inBlocker, SkillsList.Riposte))
			{
				EngageAttack_Melee(inBlocker, 0, amHeavy: false);
				return Combat_CharacterHit.HitSeverity.Stopped;
			}
			if (!Stats_Manager.HaveSkill(inBlocker, SkillsList.Parry))
			{
				return Combat_CharacterHit.HitSeverity.Blocked;
			}
			return Combat_CharacterHit.HitSeverity.Stopped;
		}
		return Combat_CharacterHit.HitSeverity.Blocked;
	}

	/// <summary>
	/// Breakable only while in Stun with no stun action. A wimpy block sets StunAction.Block and so
	/// is excluded. The character also needs a melee-capable hand and no Dizzied buff.
	/// </summary>
	public static bool HaveComboBreakerConditions(Combatant_Base inChar)
	{
		if ((inChar.AmMeleeOrUnarmed || (inChar.AmHoldItem(1) && !inChar.ReturnUsedWeapon(1).AmRanged)) && inChar.myState == StateList.Stun && inChar.myStunAction == StunAction.NONE && !Buffs_Manager.HasBuff(inChar, Buffs_Manager.BuffEffects.Dizzied))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Restarts the breaker timer when it is unset or at least 30 frames old, and returns true only
	/// on a restart, so mashing within 30 frames is ignored.
	/// </summary>
	public static bool CheckAndApplyComboBreakTimer(Combatant_Base inCombatant)
	{
		if (inCombatant.myFrame_ComboBreakerTimer == -1f || PriteVan.ScaledTimerFrameReached(inCombatant.myFrame_ComboBreakerTimer, 30f))
		{
			inCombatant.myFrame_ComboBreakerTimer = Game_Manager.timeInSceneScaled;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finisher swings cannot be broken; otherwise the controller judges the press against the
	/// combo-break window.
	/// </summary>
	public static bool ReturnIsComboBreakerTiming_ForBlock(Combatant_Base inChar, Target_Object inAttacker)
	{
		if ((bool)inAttacker && !inAttacker.inMeleeFinisher && HaveComboBreakerConditions(inChar))
		{
			return inChar.myController.Check_PerfectBlock(timing_ComboBreak, isComboBreaker: true);
		}
		return false;
	}

	/// <summary>
	/// The dodge breaker needs at least one stunlock melee hit and a stunned character that is
	/// neither synched nor ragdolled.
	/// </summary>
	public static bool ReturnIsComboBreakerTiming_ForDodge(Combatant_Base inChar, Target_Object inAttacker, DamageSource inSource)
	{
		if ((bool)inAttacker && !inAttacker.inMeleeFinisher && inChar.timesHitMelee_Stunlock > 0 && inChar.myState == StateList.Stun && !inChar.amSynched && !inChar.amRagdoll)
		{
			return inChar.myController.Check_PerfectDodge(timing_PerfectBlock, isComboBreaker: true);
		}
		return false;
	}

	/// <summary>
	/// Frees the target into Base facing the attacker at double turn speed and clears the breaker
	/// timer; notices, sound and slow motion involve the player. A dodge break returns Miss. A
	/// target that cannot wield its weapon one-handed, or is not melee or unarmed, returns Blocked.
	/// An unarmed blocker slips away for Miss; the rest get Stopped.
	/// </summary>
	public static Combat_CharacterHit.HitSeverity BreakCombo(Combatant_Base inTarget, Target_Object inAttacker, Vector3 hitPoint, bool amDodgeBreak)
	{
		inTarget.SetState_ReturnToBase();
		inTarget.SetStateLite(StateList.Base);
		inTarget.myAnimator.SetFacingGoal(inAttacker.Position - inTarget.Position);
		inTarget.myAnimator.SetFacingSpeed(AnimController_Base.FacingSpeedDefault * 2f);
		inTarget.myFrame_ComboBreakerTimer = -1f;
		if (inTarget.amPlayer || inAttacker.amPlayer)
		{
			inTarget.myPersonalInterface.DisplayCombatNotice(4);
		}
		if ((bool)inTarget.myHealthUI)
		{
			inTarget.myHealthUI.ComboFlashSpecial(UI_Combo.CritTypes.Break);
		}
		Game_Manager.SlowMo_SinglePlayerOnly(0.5f, 0.5f, inTarget, inAttacker);
		if (inTarget.amPlayer || inAttacker.amPlayer)
		{
			Audio_Manager.PlaySound("event:/Foley/Glass Bottles/Beer Bottle Break", 0.75f);
			inAttacker.PlayVoice(VoiceTypes.Grunt, 999f, interruptAlreadyPlaying: true, ignoreDeath: false);
		}
		if (amDodgeBreak)
		{
			return Combat_CharacterHit.HitSeverity.Miss;
		}
		if (!inTarget.AmMeleeOrUnarmed || !inTarget.myData.ReturnCanWieldOneHanded(inTarget.ReturnUsedWeapon(0).Data))
		{
			return Combat_CharacterHit.HitSeverity.Blocked;
		}
		if (inTarget.can_BlockWithSkill && inTarget.AmUnarmed)
		{
			inTarget.TacDodgeMovement(inTarget.Position - inAttacker.Position, 4f);
			return Combat_CharacterHit.HitSeverity.Miss;
		}
		return Combat_CharacterHit.HitSeverity.Stopped;
	}

	/// <summary>
	/// 2 plus 1.5 per unit of scale above 1: scale 1 gives 2, scale 2 gives 3.5, scale 0.8 gives
	/// 1.7.
	/// </summary>
	public static float ReturnExecutionRange(Target_Object inChar)
	{
		return ExecutionRange + (inChar.MyScale - 1f) * 1.5f;
	}

	/// <summary>
	/// Sum of both characters' reaches, so two scale-1 characters get 4.
	/// </summary>
	public static float ReturnExecutionRange(Target_Object inChar, Target_Object inTarget)
	{
		return ReturnExecutionRange(inChar) + ReturnExecutionRange(inTarget);
	}

	/// <summary>
	/// On success this starts the synched execution with Execution_Manager.out_Execution, which
	/// CheckCanExecute fills, so that value must be read straight after the check.
	/// </summary>
	public static bool CheckForExecution(Target_Object inChar, Target_Object inTarget, bool skipDistanceCheck, bool skipSightCheck = false, bool countTargetAsDizzy = false)
	{
		if ((!skipDistanceCheck && !PriteVan.CheckInRange(inChar, inTarget, ReturnExecutionRange(inChar, inTarget))) || !Execution_Manager.CheckCanExecute(inChar, inTarget, skipSightCheck, countTargetAsDizzy))
		{
			return false;
		}
		inChar.myType_Combatant.Synch_Execution(inTarget.myType_Combatant, Execution_Manager.out_Execution);
		return true;
	}

	public static void ExecuteTarget(Target_Object inAttacker)
	{
		// The victim is the synch partner, or the synch follower when there is no partner.
		ExecuteTarget(inAttacker, inAttacker.synchPartner ?? inAttacker.synchFollower);
	}

	public static void ExecuteTarget(Target_Object inAttacker, Target_Object inVictim)
	{
		ExecuteTarget(inAttacker, inVictim, ExecuteCorpusKill.OnlyIfDamageExceedsTrauma);
	}

	public static void ExecuteTarget(Target_Object inAttacker, Target_Object inVictim, ExecuteCorpusKill killCorpus)
	{
		ExecuteTarget(inAttacker, inVictim, killCorpus, ReturnExecutionDamage(inAttacker, inVictim));
	}

	/// <summary>
	/// Player-squad victims take their health divided by 4.5 and essential ones their health
	/// divided by 2.5. Others take Lerp(30, 150, victim scale minus attacker scale), clamped: equal
	/// scales give 30, a victim 0.5 larger gives 90, and a smaller victim still gives 30.
	/// </summary>
	public static float ReturnExecutionDamage(Target_Object inAttacker, Target_Object inVictim)
	{
		if (Squad_Main.AmPlayerSquad(inVictim.MySquad))
		{
			return inVictim.MyHealth / 4.5f;
		}
		if (inVictim.amEssential)
		{
			return inVictim.MyHealth / 2.5f;
		}
		return Mathf.Lerp(30f, 150f, inVictim.MyScale - inAttacker.MyScale);
	}

	public static bool ReturnExecuteWillKill(Target_Object inAttacker, Target_Object inVictim)
	{
		return ReturnExecuteWillKill(inVictim, ReturnExecutionDamage(inAttacker, inVictim));
	}

	/// <summary>
	/// Kills when damage exceeds remaining health above trauma: with health 100 and trauma 80, 30
	/// damage kills and 20 does not.
	/// </summary>
	public static bool ReturnExecuteWillKill(Target_Object inVictim, float inDmg)
	{
		return inDmg > inVictim.MyHealth - inVictim.myTrauma;
	}

	/// <summary>
	/// Both synch animations are locked first. Once the manager is initialised, non-player victims
	/// take 1 damage and Always softens to the trauma test, while player victims take 999 and
	/// FullDeath unless Never was asked. Unbreakable victims are never broken. The chosen mode then
	/// breaks all corpus, breaks the current corpus, or applies non-lethal damage.
	/// </summary>
	public static void ExecuteTarget(Target_Object inAttacker, Target_Object inVictim, ExecuteCorpusKill killCorpus, float hitDamage)
	{
		if ((bool)inAttacker)
		{
			inAttacker.LockSynchAnimation();
			inVictim.LockSynchAnimation();
		}
		// Alive before the blow; compared afterwards to know whether this execution did the
		// killing.
		bool flag = !Health_Manager.ReturnCharacterDead(inVictim);
		if (Game_Manager.ManagerInitialized)
		{
			if (!inVictim.amPlayer)
			{
				hitDamage = 1f;
				if (killCorpus == ExecuteCorpusKill.Always)
				{
					killCorpus = ExecuteCorpusKill.OnlyIfDamageExceedsTrauma;
				}
			}
			else
			{
				hitDamage = 999f;
				if (killCorpus != ExecuteCorpusKill.Never)
				{
					killCorpus = ExecuteCorpusKill.FullDeath;
				}
			}
		}
		if (inVictim.ReturnAmUnbreakable(true))
		{
			killCorpus = ExecuteCorpusKill.Never;
		}
		else if (killCorpus == ExecuteCorpusKill.OnlyIfDamageExceedsTrauma && ReturnExecuteWillKill(inVictim, hitDamage))
		{
			// This branch is only reached when the damage beats health minus trauma, so it yields
			// Always. Example: damage 1 against health 100 and trauma 99.5 breaks the corpus.
			killCorpus = ((hitDamage >= inVictim.MyHealth - inVictim.myTrauma) ? ExecuteCorpusKill.Always : ExecuteCorpusKill.Never);
		}
		if (killCorpus == ExecuteCorpusKill.FullDeath)
		{
			BreakCurrentCorpus(inVictim, KillSource.Execution, DeathFlags.Executed, killAllCorpus: true);
		}
		else if (killCorpus == ExecuteCorpusKill.Always)
		{
			BreakCurrentCorpus(inVictim, KillSource.Execution, DeathFlags.Executed);
		}
		else
		{
			// The weapon in slot 0 sets the damage type and source; with no attacker the hit is
			// blunt melee.
			Health_Manager.ApplyDamage(inVictim, hitDamage, amWeakSpot: false, ignoreThresh: false, noKill: true, inAttacker ? inAttacker.ReturnUsedWeapon(0).MeleeDamageType : DamageType.Blunt, (inAttacker && inAttacker.ReturnUsedWeapon(0).WeaponCategory == WeaponCategories.Unarmed) ? DamageSource.Unarmed : DamageSource.Melee, ignoreInvincible: false);
		}
		bool flag2 = flag && Health_Manager.ReturnCharacterDead(inVictim);
		if ((bool)inVictim && (bool)inAttacker && (bool)inAttacker.myType_Combatant)
		{
			DamageSource damageSource = ((inAttacker.myType_Combatant.ReturnUsedWeapon(0).WeaponCategory == WeaponCategories.Melee) ? DamageSource.Melee : DamageSource.Unarmed);
			// XP scales with the victim's level, and the attacker regains 5 tac before the hit is
			// reported.
			Stage_Manager.BroadcastXP(inAttacker.myType_Combatant, damageSource, inVictim.MyLevel);
			RegenTac(inAttacker.myType_Combatant, 5f);
			// Victims in combat alert are logged as Crit, others as Hit.
			inAttacker.SuccessfulHit(inVictim, flag2, damageSource, 50f, (inVictim.HaveController() && inVictim.myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat) ? Combat_CharacterHit.HitSeverity.Crit : Combat_CharacterHit.HitSeverity.Hit);
			inVictim.CheckForSlowMoDeath(inAttacker);
			inAttacker.myType_Combatant.AttemptScareAttackers(1f, inVictim);
		}
		if ((bool)inVictim && (bool)inVictim.myType_Combatant)
		{
			// Executed victims lose Distracted and Dizzied at once, so those states do not outlast
			// the execution.
			Buffs_Manager.RemoveBuffInstantly(inVictim.myType_Combatant, Buffs_Manager.BuffEffects.Distracted);
			Buffs_Manager.RemoveBuffInstantly(inVictim.myType_Combatant, Buffs_Manager.BuffEffects.Dizzied);
		}
		if ((bool)inAttacker && inAttacker.myRoom.EnemiesPresent)
		{
			Game_Manager.SlowMo_SinglePlayerOnly(0.3f, 0.5f, inAttacker, inVictim);
		}
	}

	public static void BreakCurrentCorpus(Target_Object inChar, KillSource inSource)
	{
		BreakCurrentCorpus(inChar, inSource, DeathFlags.NONE);
	}

	public static void BreakCurrentCorpus(Target_Object inChar, KillSource inSource, DeathFlags inFlag)
	{
		BreakCurrentCorpus(inChar, inSource, inFlag, killAllCorpus: false);
	}

	/// <summary>
	/// Invincible or unbreakable characters keep their corpus unless the flag is GodKilled. For
	/// combatants, a dead character gets any nonzero flag and is condemned when synch-locked, or
	/// killed outright otherwise, credited to its synch leader. A living one ragdolls with stars,
	/// or, after an execution, gets stars set for a later ragdoll.
	/// </summary>
	public static void BreakCurrentCorpus(Target_Object inChar, KillSource inSource, DeathFlags inFlag, bool killAllCorpus)
	{
		if ((!inChar.ReturnAmInvincible(true) && !inChar.ReturnAmUnbreakable(true)) || inFlag == DeathFlags.GodKilled)
		{
			if (killAllCorpus)
			{
				Health_Manager.BreakAllCorpus(inChar);
			}
			else
			{
				Health_Manager.BreakCurrentCorpus(inChar);
			}
		}
		if (!inChar.myType_Combatant)
		{
			return;
		}
		if (inChar.AmDead())
		{
			if (inFlag != 0)
			{
				inChar.myType_Combatant.GiveDeathFlag(inFlag);
			}
			if (inChar.synchAnimLock)
			{
				inChar.CondemnMe(inChar.synchLeader, inSource);
			}
			else
			{
				inChar.KillMe(inChar.synchLeader, inSource);
			}
		}
		else if (inChar.AttemptRagdoll())
		{
			Effect_RagdollStars.ApplyRagdollStars(inChar.myType_Combatant, modifyKnockdown: true);
		}
		else if (inSource == KillSource.Execution)
		{
			inChar.myType_Combatant.giveStarsOnRagdoll = true;
		}
	}

	/// <summary>
	/// Turns a charge into a throw when the target is blocking with CounterCharging, faces the
	/// charge on the flat plane and presses within perfect-block timing.
	/// </summary>
	public static bool AttemptCounterCharging(Combatant_Base inChar, Combatant_Base inTarget)
	{
		if (inTarget.AmBlocking() && inTarget.HaveSkill(SkillsList.CounterCharging) && ReturnAngleBlockable_Facing(inTarget, PriteVan.ReturnVectorNoY(inTarget.Position - inChar.Position).normalized) && ReturnIsPerfectBlockTiming(inTarget))
		{
			inTarget.Synch_Throw(inChar);
			inTarget.myPersonalInterface.DisplayCombatNotice(5);
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when either holds: a ranged, non-thrown held weapon without the NoPistolWhip trait plus
	/// the PistolWhip skill, or an off-hand shield plus SpecialStrike. A shield therefore also
	/// qualifies for PistolWhip.
	/// </summary>
	public static bool ReturnCanPistolWhip(Combatant_Base inChar, Item_Held thisWeapon)
	{
		if ((!thisWeapon || Catalog_Weapons.HasTrait(thisWeapon, WeaponTraits.NoPistolWhip) || !thisWeapon.amRanged || thisWeapon.amRanged.amThrown || !Stats_Manager.HaveSkill(inChar, SkillsList.PistolWhip)) && (inChar.ReturnUsedWeapon(1).WeaponCategory != WeaponCategories.Shield || !Stats_Manager.HaveSkill(inChar, SkillsList.SpecialStrike)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs at swing start. The target is picked again unless a finisher is running,
	/// dontFindTargetOnSwing is set, or an attack began this same frame. Snap, facing, the target's
	/// check time and the heavy flag locked by MeleeEvent_Enacted follow, and the crit click window
	/// is closed.
	/// </summary>
	public static void BeginAttackAnimation(Combatant_Base inChar)
	{
		if (!inChar.inMeleeFinisher && !inChar.dontFindTargetOnSwing && inChar.myFrames_LastAttack[0] != Game_Manager.timeInSceneScaled)
		{
			DecideMeleeTarget(inChar, inChar.forceUseUnarmedDistance);
		}
		DecideMeleeSnapPoint(inChar, inChar.myMeleeTarget, 1f);
		inChar.FaceEnemyOrCursorAndSetMeleeDirection();
		if ((bool)inChar.myMeleeTarget)
		{
			inChar.myMeleeTarget.myFrame_LastMeleeAttackCheck = Game_Manager.timeInSceneScaled;
		}
		inChar.myFrame_LastClickMelee = -1f;
		inChar.inMeleeHeavy = inChar.heavyLockedIn;
		CheckForAttackFlashVsPlayer(inChar);
	}

	/// <summary>
	/// Searches every room occupant matching the type, with no distance limit.
	/// </summary>
	public static Target_Object ReturnClosestTarget(Target_Object inChar, Vector3 inCheckPoint, TargetType inTarget = TargetType.Foe, CombatCheckParameter inParam = null)
	{
		return ReturnClosestTarget(inChar, inCheckPoint, inCheckPoint, -1f, inTarget, inParam, ReturnAllTargetsInRoom(inChar, inTarget).ToArray());
	}

	/// <summary>
	/// Candidates come from the physics area query, so the radius bounds the query, and -1 turns
	/// off the later radius test.
	/// </summary>
	public static Target_Object ReturnClosestTarget(Target_Object inChar, Vector3 inCheckPoint, float radius, TargetType inTarget, CombatCheckParameter inParam = null)
	{
		return ReturnClosestTarget(inChar, inCheckPoint, inCheckPoint, -1f, inTarget, inParam, inChar.myRoom.ReturnObjectsInArea<Target_Object>(inCheckPoint, radius, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible")).ToArray());
	}

	public static Target_Object ReturnClosestTarget(Target_Object inChar, Vector3 inCheckPoint, float radius, TargetType inTarget, CombatCheckParameter inParam, Target_Object[] inTargets)
	{
		return ReturnClosestTarget(inChar, inCheckPoint, inCheckPoint, radius, inTarget, inParam, inTargets);
	}

	/// <summary>
	/// Sorts the caller's array in place by distance from inCheckVersus before the validity scan.
	/// </summary>
	private static Target_Object ReturnClosestTarget(Target_Object inChar, Vector3 inCheckFrom, Vector3 inCheckVersus, float radius, TargetType inTarget, CombatCheckParameter inParam, Target_Object[] inTargets)
	{
		checkPoint = inCheckVersus;
		if (inTargets.Length > 1)
		{
			Array.Sort(inTargets, DistanceSort);
		}
		return ReturnClosestTarget_AlreadySorted(inChar, inCheckFrom, inCheckVersus, radius, inTarget, inParam, inTargets);
	}

	/// <summary>
	/// Like ReturnClosestTarget but unsorted: the first valid target in query order wins.
	/// </summary>
	public static Target_Object ReturnAnyTarget(Target_Object inChar, Vector3 inCheckPoint, float radius, TargetType inTarget, CombatCheckParameter inParam = null)
	{
		return ReturnClosestTarget_AlreadySorted(inChar, inCheckPoint, inCheckPoint, -1f, inTarget, inParam, inChar.myRoom.ReturnObjectsInArea<Target_Object>(inCheckPoint, radius, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible")).ToArray());
	}

	/// <summary>
	/// Stops at the first valid entry. Because the input is sorted by distance, an out-of-radius
	/// first match means every later match is farther, so the method returns null without scanning
	/// on.
	/// </summary>
	public static Target_Object ReturnClosestTarget_AlreadySorted(Target_Object inChar, Vector3 inCheckFrom, Vector3 inCheckVersus, float radius, TargetType inTargetType, CombatCheckParameter inParam, Target_Object[] inTargets)
	{
		for (int i = 0; i < inTargets.Length; i++)
		{
			if (ReturnTargetIsValid(inChar, inTargets[i], inTargetType, inParam))
			{
				if (radius > 0f && !PriteVan.CheckInRange(inTargets[i].transform.position, inCheckFrom, radius))
				{
					return null;
				}
				return inTargets[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Rejects targets in another room or already killed, targets failing the type test,
	/// untargetable targets, and targets the extra filter refuses. A player-fight-only character on
	/// either side requires the other to be in the player squad.
	/// </summary>
	public static bool ReturnTargetIsValid(Target_Object inChar, Target_Object inTarget, TargetType inTargetType, CombatCheckParameter inParam)
	{
		if (inChar.myRoom != inTarget.myRoom || inTarget.HaveRunKillMe)
		{
			return false;
		}
		if (!CompareTargetType(inChar, inTarget, inTargetType) || !inTarget.AmTargetable())
		{
			return false;
		}
		if (inParam != null && !inParam(inChar, inTarget))
		{
			return false;
		}
		if ((inTarget.am_PlayerFightOnly && !Squad_Main.AmPlayerSquad(inChar.MySquad)) || (inChar.am_PlayerFightOnly && !Squad_Main.AmPlayerSquad(inTarget.MySquad)))
		{
			return false;
		}
		return true;
	}

	public static int DistanceSort(World_Object a, World_Object b)
	{
		// Compares squared distances to checkPoint, which keeps the order and skips square roots.
		return (checkPoint - a.myTransform.position).sqrMagnitude.CompareTo((checkPoint - b.myTransform.position).sqrMagnitude);
	}

	public static int DirectionSort(RaycastHit a, RaycastHit b)
	{
		// Score is minus the dot with checkFacing plus 9 times distance squared over 50; lower
		// sorts first. A hit 2 ahead scores -1 + 0.72 = -0.28, while a hit 1 away at 45° scores
		// about -0.71 + 0.18 = -0.53 and wins.
		return (-Vector3.Dot((a.point - checkPoint).normalized, checkFacing) + ((checkPoint - a.point) * 3f).sqrMagnitude / 50f).CompareTo(-Vector3.Dot((b.point - checkPoint).normalized, checkFacing) + ((checkPoint - b.point) * 3f).sqrMagnitude / 50f);
	}

	public static int RandomSort(UnityEngine.Object a, UnityEngine.Object b)
	{
		return PriteVan.randNum(-1, 1);
	}

	public static int PlayerFirstSort(Target_Object a, Target_Object b)
	{
		if (!a.amPlayer)
		{
			return 1;
		}
		return 0;
	}

	public static int HealthiestSort(Target_Object a, Target_Object b)
	{
		// Ascending damage percent, so the least damaged comes first.
		return a.MyDamagePercent.CompareTo(b.MyDamagePercent);
	}

	public static bool CheckVsParameter_Any(Target_Object inChar, Target_Object inTarget)
	{
		return true;
	}

	public static bool CheckVsParameter_Execute_OLD(Target_Object inChar, Target_Object inTarget)
	{
		if (inTarget.CanBeExecuted(inChar))
		{
			return AI_Wakeup.CheckSeeTarget(inChar, inTarget, inChar.ReturnAimPoint_Default().position, inTarget.ReturnAimPoint_Default().position, Pathfind_Main.impassibleTerrain);
		}
		return false;
	}

	public static bool CheckVsParameter_Execute(Target_Object inChar, Target_Object inTarget)
	{
		return Execution_Manager.CheckCanExecute(inChar, inTarget, false, false);
	}

	public static bool CheckVsParameter_NotMyTarget(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inChar.myType_Combatant && inChar.myType_Combatant.myMeleeTarget != inTarget)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Accepts a target with no claimants, or whose only claimant is a character whose kill target
	/// is this target.
	/// </summary>
	public static bool CheckVsParameter_HasNoAttackers(Target_Object inChar, Target_Object inTarget)
	{
		if (inTarget.myTargetClaimer.myClaimants.Count != 0)
		{
			if (inTarget.myTargetClaimer.myClaimants.Count == 1)
			{
				return inChar.myController.myKillTarget == inTarget;
			}
			return false;
		}
		return true;
	}

	public static bool CheckVsParameter_AutoAimTarget(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget.myType_Combatant && (bool)inTarget.myType_Combatant.currentRepository)
		{
			return !inTarget.myType_Combatant.currentRepository.UsersUntargetable;
		}
		return true;
	}

	public static bool CheckVsParameter_Ahead(Target_Object inChar, Target_Object inTarget)
	{
		// A positive dot puts the target in the half-space in front of the aim direction.
		return Vector3.Dot(inTarget.myTransform.position - inChar.myTransform.position, inChar.aim_Final - inChar.myTransform.position) > 0f;
	}

	/// <summary>
	/// A combatant that is not synched, dead or ragdolled, with an x scale between 0.75 and 1.25 of
	/// the leaper's.
	/// </summary>
	public static bool CheckVsParameter_HeadLeap(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget.myType_Combatant && !inTarget.synchFollower && !inTarget.synchLeader && inTarget.myState != StateList.Dead && !inTarget.amRagdoll && inChar.myTransform.localScale.x <= inTarget.myTransform.localScale.x * 1.25f)
		{
			return inChar.myTransform.localScale.x >= inTarget.myTransform.localScale.x * 0.75f;
		}
		return false;
	}

	public static bool CheckVsParameter_SeeAValidEnemy(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget && AI_Wakeup.CheckSeeTarget(inChar, inTarget))
		{
			return TargetIsJustified(inChar, inTarget);
		}
		return false;
	}

	public static bool CheckVsParameter_LookTarget_NonSquadmate(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget && (bool)inTarget.myType_Combatant && (object)inChar.myType_Combatant.myData.mySquad != inTarget.myType_Combatant.myData.mySquad)
		{
			return AI_Wakeup.CheckSeeTarget(inChar, inTarget);
		}
		return false;
	}

	public static bool CheckVsParameter_LookTarget_NonSquadmateAlly(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget && (bool)inTarget.myType_Combatant && (object)inChar.myType_Combatant.myData.mySquad != inTarget.myType_Combatant.myData.mySquad)
		{
			return AI_Wakeup.CheckSeeTarget(inChar, inTarget);
		}
		return false;
	}

	public static bool CheckVsParameter_SeeAValidEnemy_Standing(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget && !inTarget.amRagdoll)
		{
			return CheckVsParameter_SeeAValidEnemy(inChar, inTarget);
		}
		return false;
	}

	/// <summary>
	/// Non-empty objects always pass; empty objects pass only when the faction can be attacked.
	/// </summary>
	public static bool CheckVsParameter_PlayerSquadOrderTarget(Target_Object inChar, Target_Object inTarget)
	{
		if ((bool)inTarget)
		{
			if (!inTarget.myType_Empty)
			{
				return true;
			}
			return FactionIsAttackable(inChar, inTarget);
		}
		return false;
	}

	/// <summary>
	/// Needs attackable teams and different squads.
	/// </summary>
	public static bool FactionIsAttackable(Char_Data inAttacker, Char_Data inDefender)
	{
		if (FactionIsAttackable(inAttacker.myTeam, inDefender.myTeam))
		{
			return inAttacker.mySquad != inDefender.mySquad;
		}
		return false;
	}

	public static bool FactionIsAttackable(Target_Object inAttacker, Target_Object inDefender)
	{
		if (FactionIsAttackable(inAttacker.myFaction, inDefender.myFaction))
		{
			return inAttacker.MySquad != inDefender.MySquad;
		}
		return false;
	}

	/// <summary>
	/// A None attacker may attack anyone who is not Neutral. A Neutral attacker attacks no one.
	/// Otherwise the factions must differ and the defender must not be Neutral. Player vs Neutral
	/// is false, and None vs the player is true.
	/// </summary>
	public static bool FactionIsAttackable(Factions attackerFaction, Factions defenderFaction)
	{
		if (attackerFaction == Factions.None || (attackerFaction != defenderFaction && attackerFaction != Factions.Neutral))
		{
			return defenderFaction != Factions.Neutral;
		}
		return false;
	}

	/// <summary>
	/// A player faction hitting an unaware non-bot whose faction cannot be attacked, which
	/// TargetCanBeHitByAttacker can permit.
	/// </summary>
	public static bool AmPlayerAttackingAlly(Factions inAttackerFaction, Target_Object inDefender)
	{
		if (inDefender.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware && inAttackerFaction == Factions.Player && !inDefender.myController.AmType_Bot())
		{
			return !FactionIsAttackable(inAttackerFaction, inDefender.myFaction);
		}
		return false;
	}

	public static bool TargetCanBeHitByAttacker(Factions inAttackerFaction, Target_Object inDefender, bool allowPlayerToHitAlly = false)
	{
		if (FactionIsAttackable(inAttackerFaction, inDefender.myFaction))
		{
			return true;
		}
		if (allowPlayerToHitAlly)
		{
			return AmPlayerAttackingAlly(inAttackerFaction, inDefender);
		}
		return false;
	}

	/// <summary>
	/// Non-turrets need only be targetable. Turrets need combat alert, and melee or unarmed
	/// attackers are refused outright.
	/// </summary>
	public static bool TargetIsJustified(Target_Object inAttacker, Target_Object inDefender)
	{
		if (!inDefender.myType_Combatant || !inDefender.myType_Combatant.myType_Turret)
		{
			return inDefender.AmTargetable();
		}
		if (inDefender.myController.myAlertStatus != AI_Wakeup.AlertStatus.Combat)
		{
			return false;
		}
		if ((bool)inAttacker.myType_Combatant && inAttacker.myType_Combatant.AmMeleeOrUnarmed)
		{
			return false;
		}
		return inDefender.AmTargetable();
	}

	/// <summary>
	/// Instance IDs keep the checker out of Friend, Any and LookTarget. Friend compares factions
	/// only, not squads. An unhandled value falls through as false.
	/// </summary>
	public static bool CompareTargetType(Target_Object checkChar, Target_Object vsChar, TargetType inTarget)
	{
		bool result = false;
		switch (inTarget)
		{
		case TargetType.Foe:
			result = FactionIsAttackable(checkChar, vsChar);
			break;
		case TargetType.Friend:
			result = checkChar.myFaction == vsChar.myFaction && checkChar.GetInstanceID() != vsChar.GetInstanceID();
			break;
		case TargetType.Any:
			result = checkChar.GetInstanceID() != vsChar.GetInstanceID();
			break;
		case TargetType.AnyIncludingMe:
			result = true;
			break;
		case TargetType.FoeOrPlayerAlly:
			result = TargetCanBeHitByAttacker(checkChar.myFaction, vsChar, allowPlayerToHitAlly: true);
			break;
		case TargetType.LookTarget:
			result = checkChar.GetInstanceID() != vsChar.GetInstanceID() && !vsChar.HaveTrait(TraitList.Invisible);
			break;
		}
		return result;
	}

	public static List<Target_Object> ReturnAllTargetsInRange(Target_Object inChar, float radius, TargetType inTarget)
	{
		return ReturnAllTargetsInRange(inChar, inChar.myTransform.position, radius, inTarget);
	}

	public static List<Target_Object> ReturnAllTargetsInRange(Target_Object inChar, Vector3 inCheckFrom, float radius, TargetType inTarget)
	{
		return ReturnAllTargetsInRange(inChar, inCheckFrom, inChar.myRoom, radius, inTarget, null);
	}

	/// <summary>
	/// Results are sorted nearest first and filtered only for killed characters, exceptions and
	/// type, not for targetability or the full ReturnTargetIsValid checks.
	/// </summary>
	public static List<Target_Object> ReturnAllTargetsInRange(Target_Object inChar, Vector3 inCheckFrom, Room_Main inRoom, float radius, TargetType inTarget, List<Target_Object> exceptions = null)
	{
		List<Target_Object> list = inRoom.ReturnObjectsInArea<Target_Object>(inCheckFrom, radius, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible"));
		checkPoint = inCheckFrom;
		list.Sort(DistanceSort);
		List<Target_Object> list2 = new List<Target_Object>();
		for (int i = 0; i < list.Count; i++)
		{
			if (!list[i].HaveRunKillMe && (exceptions == null || !exceptions.Contains(list[i])) && CompareTargetType(inChar, list[i], inTarget))
			{
				list2.Add(list[i]);
			}
		}
		return list2;
	}

	public static List<Target_Object> ReturnAllTargetsInRoom(Target_Object inChar, TargetType inTarget)
	{
		// Copies the occupant list so filtering never touches the room's own list.
		return new List<Target_Object>(inChar.myRoom.myOccupants).FindAll((Target_Object o) => CompareTargetType(inChar, o, inTarget));
	}

	/// <summary>
	/// Cone of 0.5 dot along the animator root's forward, radius 1.25 times scale, no extra filter.
	/// </summary>
	private static Target_Object ReturnClosestTargetAhead(Target_Object inChar, float inDist, TargetType inType)
	{
		return ReturnClosestTargetAhead(inChar, inChar.myAnimator.myRoot.forward, 0.5f, inDist, inChar.MyScale * 1.25f, inType, null);
	}

	/// <summary>
	/// Sweeps a sphere and returns the owner of the best-scoring character part, or null. The
	/// origin starts 1 unit up and is pulled back by the radius because hits already overlapping at
	/// the sweep start report a zero point and are skipped. A minDotProduct above -1 adds a cone
	/// test measured from that origin.
	/// </summary>
	public static Target_Object ReturnClosestTargetAhead(Target_Object inChar, Vector3 inDir_Normalized, float minDotProduct, float inDistance, float checkRadius, TargetType inType, CombatCheckParameter inParam)
	{
		finalChars.Clear();
		finalHits.Clear();
		Vector3 vector = inChar.myTransform.position + Vector3.up - inDir_Normalized * checkRadius;
		theseHits = Physics.SphereCastAll(vector, checkRadius, inDir_Normalized, inDistance, 1 << LayerMask.NameToLayer("CharacterHits") | 1 << LayerMask.NameToLayer("Obstacle"), QueryTriggerInteraction.Collide);
		for (int i = 0; i < theseHits.Length; i++)
		{
			// Only CharacterPart-tagged colliders count; obstacle hits are dropped here.
			if (theseHits[i].collider.tag != "CharacterPart" || !(theseHits[i].point != Vector3.zero) || (minDotProduct > -1f && Vector3.Dot(inDir_Normalized, (theseHits[i].point - vector).normalized) < minDotProduct))
			{
				continue;
			}
			Target_Object target_Object = theseHits[i].collider.GetComponent<PartLogger>().myOwner;
			if ((bool)target_Object && !(target_Object == inChar) && !rejectedChars.Contains(target_Object))
			{
				if (!approvedChars.Contains(target_Object))
				{
					if (!ReturnTargetIsValid(inChar, target_Object, inType, inParam))
					{
						rejectedChars.Add(target_Object);
						continue;
					}
					approvedChars.Add(target_Object);
				}
				finalHits.Add(theseHits[i]);
			}
		}
		rejectedChars.Clear();
		approvedChars.Clear();
		// DirectionSort reads these statics, so they must be set before the sort.
		checkPoint = inChar.myTransform.position;
		checkFacing = inDir_Normalized;
		finalHits.Sort(DirectionSort);
		if (finalHits.Count == 0)
		{
			return null;
		}
		return finalHits[0].collider.GetComponent<PartLogger>().myOwner;
	}

	public static bool ReturnAttackerBehindTarget(Target_Object inAttacker, Target_Object inTarget)
	{
		// Dot of 0.65 or more with the target's forward means the attacker stands within about 49°
		// behind it.
		return Vector3.Dot(inTarget.myTransform.forward, (inTarget.myTransform.position - inAttacker.myTransform.position).normalized) >= 0.65f;
	}

	public static void ClearMeleeTarget(Target_Object inChar)
	{
		inChar.myMeleeTarget = null;
	}

	/// <summary>
	/// Picks a melee target ahead of the intended aim. The self-marker and controller aborts leave
	/// the target alone. Search reach is 1.75 by default, 10 for ZipAttack with a slashing weapon
	/// after 10 combo hits, or 2.75 plus twice the snap distance with Footwork or Positioning. A
	/// lesser dodge adds 3 and teleport-melee adds 5; snap 1.2 with both gives 13.15.
	/// </summary>
	public static void DecideMeleeTarget(Target_Object inChar, bool forceUseUnarmed = false)
	{
		if (inChar.myMeleeTarget == inChar || inChar.myController.AbortMeleeTarget())
		{
			return;
		}
		// Stored so BeginAttackAnimation can repeat the same unarmed-distance choice later.
		inChar.forceUseUnarmedDistance = forceUseUnarmed;
		ClearMeleeTarget(inChar);
		forceUseUnarmed = forceUseUnarmed || inChar.AmUnarmed;
		float num = (forceUseUnarmed ? ReturnSnapDistance_Unarmed(inChar) : ReturnSnapDistance_H2H(inChar));
		if ((bool)inChar.myType_Combatant)
		{
			// Saved for ReturnRelativeStandPoint and DecideMeleeSnapPoint, which read
			// myMeleeDistance.
			inChar.myType_Combatant.myMeleeDistance = num;
		}
		float num2 = 1.75f;
		if (!forceUseUnarmed && (bool)inChar.myType_Combatant && inChar.ReturnUsedWeapon(0).MeleeDamageType == DamageType.Slashing && inChar.myType_Combatant.currentCombo.TotalHits >= 10 && Stats_Manager.HaveSkill(inChar, SkillsList.ZipAttack))
		{
			num2 = 10f;
		}
		else if ((forceUseUnarmed && Stats_Manager.HaveSkill(inChar, SkillsList.Footwork)) || (!forceUseUnarmed && Stats_Manager.HaveSkill(inChar, SkillsList.Positioning)))
		{
			num2 = 2.75f + num * 2f;
			if (inChar.InLesserDodge())
			{
				num2 += 3f;
			}
			if (inChar.can_TeleportMelee)
			{
				num2 += 5f;
			}
		}
		inChar.myMeleeDir = (inChar.aim_Intended - inChar.myTransform.position).normalized;
		// Stunned characters search TargetType.Any, so they can strike allies too.
		inChar.myMeleeTarget = ReturnClosestTargetAhead(inChar, inChar.myMeleeDir, 0.25f, num2, inChar.MyScale * 1.25f + 3f, (inChar.myState == StateList.Stun) ? TargetType.Any : TargetType.Foe, null);
	}

	/// <summary>
	/// Keeps the current target if it is within a 90° arc and within collider range; a synch
	/// partner always wins. Otherwise it searches ahead with weapon or unarmed reach.
	/// </summary>
	public static void ReconfirmMeleeTarget(Target_Object inChar, bool forceUseUnarmed, int inHand, bool allowPlayerHitAlly = false)
	{
		if (inChar.myMeleeTarget == inChar)
		{
			return;
		}
		if (inChar.myController.AbortMeleeTarget())
		{
			return;
		}
		forceUseUnarmed = forceUseUnarmed || inChar.AmUnarmed;
		previousTarget = inChar.myMeleeTarget;
		if ((bool)inChar.myMeleeTarget && !ReturnInAttackArc(inChar, inChar.myMeleeTarget, 90f, checkAgainstRear: false))
		{
			ClearMeleeTarget(inChar);
		}
		if ((bool)inChar.myMeleeTarget)
		{
			inChar.myMeleeDir = inChar.myMeleeTarget.ReturnAimPoint_Base().position - inChar.ReturnAimPoint_Base().position;
		}
		if ((bool)inChar.synchPartner)
		{
			inChar.myMeleeTarget = inChar.synchPartner;
			return;
		}
		if (!inChar.myMeleeTarget || !ReconfirmMeleeTarget_IsInRange(inChar, inChar.myMeleeTarget, inHand, forceUseUnarmed))
		{
			TargetType inType = ((inChar.myState == StateList.Stun) ? TargetType.Any : (allowPlayerHitAlly ? TargetType.FoeOrPlayerAlly : TargetType.Foe));
			inChar.myMeleeTarget = ReturnClosestTargetAhead(inChar, forceUseUnarmed ? ReturnRange_Unarmed(inChar) : ReturnRange_H2H(inChar, inHand), inType);
		}
		// A target lost while its tac bar is empty sends XP to that target's combatant.
		if ((bool)previousTarget && !inChar.myMeleeTarget && previousTarget.MyTacBar == 0f && (bool)previousTarget.myType_Combatant)
		{
			Stage_Manager.BroadcastXP(previousTarget.myType_Combatant, DamageSource.Terrain, Stats_Manager.ReturnSkewedAcroXP(1 + inChar.MyLevel, previousTarget));
		}
	}

	public static bool ReconfirmMeleeTarget_IsInRange(Target_Object inChar, Target_Object inTarget, int inHand, bool forceUseUnarmed)
	{
		// ReturnColliderDistance gives 999999 when its ray misses, which always counts as out of
		// range.
		return ReturnColliderDistance(inChar, inTarget) < (forceUseUnarmed ? ReturnRange_Unarmed(inChar) : ReturnRange_H2H(inChar, inHand));
	}

	public static bool CanSeeMeleeTarget(Target_Object inChar, Target_Object inTarget, LayerMask inLayer)
	{
		return CanSeeMeleeTarget(inChar, inTarget, inLayer, inTarget.ReturnAimPoint_Head().position);
	}

	public static bool CanSeeMeleeTarget(Target_Object inChar, Target_Object inTarget, LayerMask inLayer, Vector3 inAimAt)
	{
		return CanSeeMeleeTarget(inChar, inTarget, inAimAt - inChar.ReturnAimPoint_Head().position, inLayer);
	}

	/// <summary>
	/// Auto-type attackers or targets always see each other; others need a clear ray from the
	/// attacker's head.
	/// </summary>
	public static bool CanSeeMeleeTarget(Target_Object inChar, Target_Object inTarget, Vector3 inDir, LayerMask inLayer)
	{
		if ((bool)inChar.myType_Auto)
		{
			return true;
		}
		if ((bool)inTarget && (bool)inTarget.myType_Auto)
		{
			return true;
		}
		return CanSeeMeleeTarget(inChar.ReturnAimPoint_Head().position, inDir, inLayer);
	}

	public static bool CanSeeMeleeTarget(Vector3 inStart, Vector3 inDir, LayerMask inLayer)
	{
		// The ray length comes from inDir's magnitude, so callers pass an unnormalised offset to
		// the aim point.
		return !Physics.Raycast(inStart, inDir, inDir.magnitude, inLayer);
	}

	public static LayerMask DefaultSeeLayer
	{
		get
		{
			return Cam_Main.blockGunInWall;
		}
	}

	public static bool ReturnInRange_Unarmed(Target_Object inChar, Target_Object inTarget)
	{
		return ReturnInRange_H2H(inChar, inTarget, inChar.ReturnUnarmed(0), 0f);
	}

	public static bool ReturnInRange_H2H(Target_Object inChar, Target_Object inTarget)
	{
		return ReturnInRange_H2H(inChar, inTarget, 0, 0.5f);
	}

	public static bool ReturnInRange_H2H(Target_Object inChar, Target_Object inTarget, int inHand, float additionalDistance = 0f)
	{
		return ReturnInRange_H2H(inChar, inTarget, inChar.ReturnUsedWeapon(inHand), additionalDistance);
	}

	/// <summary>
	/// Measured between floor aim points. Reach is the weapon's hit range at the attacker's scale
	/// plus half the target's scale above 1 plus extra. Range 1.5 against a scale-2 target gives
	/// 2.0, and the two-argument overload adds 0.5 for 2.5.
	/// </summary>
	public static bool ReturnInRange_H2H(Target_Object inChar, Target_Object inTarget, Weapon_Stats inWeapon, float additionalDistance)
	{
		return PriteVan.CheckInRange(inChar.ReturnAimPoint_Floor().position, inTarget.ReturnAimPoint_Floor().position, inWeapon.ReturnHitRange(inChar.MyScale) + (inTarget.MyScale - 1f) * 0.5f + additionalDistance);
	}

	public static float ReturnRange_Unarmed(Target_Object inChar)
	{
		return inChar.ReturnUnarmed(0).ReturnHitRange(inChar.MyScale);
	}

	public static float ReturnRange_H2H(Target_Object inChar)
	{
		return ReturnRange_H2H(inChar, 0);
	}

	public static float ReturnRange_H2H(Target_Object inChar, int inHand)
	{
		return ReturnRange_H2H(inChar, inChar.ReturnUsedWeapon(inHand));
	}

	public static float ReturnRange_H2H(Target_Object inChar, Weapon_Stats inWeapon)
	{
		return inWeapon.ReturnHitRange(inChar.MyScale);
	}

	public static float ReturnSnapDistance_Unarmed(Target_Object inChar)
	{
		return inChar.ReturnUnarmed(0).Return_IdealRange(inChar.MyScale);
	}

	/// <summary>
	/// A ranged main weapon hands the snap distance to the off-hand weapon's ideal range.
	/// </summary>
	public static float ReturnSnapDistance_H2H(Target_Object inChar)
	{
		return inChar.ReturnUsedWeapon(inChar.ReturnUsedWeapon(0).AmRanged ? 1 : 0).Return_IdealRange(inChar.MyScale);
	}

	public static bool ReturnInAttackArc(Target_Object inChar, Target_Object inTarget)
	{
		return ReturnInAttackArc(inChar, inTarget, 55f, checkAgainstRear: false);
	}

	/// <summary>
	/// Turret aim speed of 1 or more skips the arc test. Otherwise the angle between the root
	/// forward, or backward when checking the rear, and the target must be within inAngleRange.
	/// </summary>
	public static bool ReturnInAttackArc(Target_Object inChar, Target_Object inTarget, float inAngleRange, bool checkAgainstRear)
	{
		if ((bool)inChar.myType_Combatant && inChar.myType_Combatant.myTurretAimSpeed >= 1f)
		{
			return true;
		}
		return Vector3.Angle(inChar.myAnimator.myRoot.forward * (checkAgainstRear ? (-1f) : 1f), inTarget.myTransform.position - inChar.myTransform.position) <= inAngleRange;
	}

	/// <summary>
	/// Sets where the attacker glides during a swing and how fast. Sprinting or frictionless
	/// attackers only take their forward direction, with no snap point. The stand point comes from
	/// the power-attack facing, from stick input, or from the current position. It is then replaced
	/// by a spot next to a target of similar or larger size, or else moved a limited distance
	/// toward the chosen point.
	/// </summary>
	public static void DecideMeleeSnapPoint(Combatant_Base inAttacker, Target_Object inTarget, float AdvanceMultiplier)
	{
		inAttacker.MeleeSnapPointReset();
		inTarget = ((!inTarget || inAttacker == inTarget) ? null : inTarget);
		Vector3 vector = inAttacker.aim_Final;
		// The aim point keeps the intended aim's height so the snap direction stays level with it.
		vector.y = inAttacker.aim_Intended.y;
		if (inAttacker.amSprinting || inAttacker.amFrictionless)
		{
			inAttacker.myMeleeDir = inAttacker.myTransform.forward;
			return;
		}
		float num = 1f;
		Vector3 vector2 = vector;
		if (inAttacker.myMeleeAction == MeleeAction.PowerAttack)
		{
			vector2 = inAttacker.myPosition + inAttacker.myAnimator.myFacingGoal;
		}
		else if (inAttacker.myControllerDirection != Vector3.zero)
		{
			vector2 = inAttacker.Position + inAttacker.myControllerDirection;
			// Stick input more than about 49° off the target drops the target, so the player's
			// direction wins.
			if ((bool)inTarget && Vector3.Dot(inAttacker.myControllerDirection, (inTarget.Position - inAttacker.Position).normalized) < 0.65f)
			{
				inTarget = null;
			}
		}
		else
		{
			vector2 = inAttacker.Position;
			// With no stick input the stand point is the current position and snapping runs at
			// quarter speed.
			num = 0.25f;
		}
		// Advance distance: 0.5 + 0.3 × MaxSpeed × AdvanceMultiplier; MaxSpeed 5 at multiplier 1
		// gives 2.0.
		float num2 = 0.5f + inAttacker.MaxSpeed * 0.1f * AdvanceMultiplier * 3f;
		float num3 = inAttacker.MyScale;
		if ((bool)inTarget && num3 <= inTarget.MyScale + 0.25f)
		{
			vector2 = ReturnRelativeStandPoint(inAttacker, inTarget);
			vector = inTarget.myPosition;
			// Being closer to the target than the stand point means stepping back, which snaps at
			// speed 8; steering with a snap skill gives 6. Both are divided by scale squared, so a
			// scale-2 attacker at 8 gets 2.
			if ((inAttacker.Position - inTarget.Position).sqrMagnitude < (vector2 - inTarget.Position).sqrMagnitude)
			{
				num = 8f;
			}
			else if (inAttacker.myControllerDirection != Vector3.zero && CanMeleeSnap(inAttacker))
			{
				num = 6f;
			}
			num /= Mathf.Pow(inAttacker.MyScale, 2f);
		}
		else
		{
			// Already within melee distance of the target means a 1-unit step; otherwise the full
			// advance distance is used.
			float num5 = ((bool)inTarget && PriteVan.CheckInRange(inAttacker.myPosition, inTarget.Position, inAttacker.myMeleeDistance)) ? 1f : num2;
			vector2 = inAttacker.myPosition + (vector2 - inAttacker.myPosition).normalized * num5;
		}
		// Teleport melee triggers beyond twice the combined scales, and only when a spawn spot
		// near the stand point exists with a clear line to it.
		if (inAttacker.can_TeleportMelee && (bool)inTarget && !PriteVan.CheckInRange(inAttacker, inTarget, (inAttacker.MyScale + inTarget.MyScale) * 2f))
		{
			Vector3 vector3 = Spawn_Manager.ReturnSpawnLocation(vector2, 0f, 8, 0.2f, checkCollideCharacter: false, checkForFloor: false, 0.3f, inAttacker.MyScale);
			if (Spawn_Manager.lastSpawnPointSuccess && CanSeeMeleeTarget(inAttacker, null, vector3 - inAttacker.Position, Pathfind_Main.impassibleTerrain))
			{
				SetMeleeSnapPoint(inAttacker, vector2, vector);
				inAttacker.mySnapSpeed = 5f;
				inAttacker.TeleportPoof();
				inAttacker.TeleportTo(vector3, inAttacker.myMeleeDir);
				inAttacker.TeleportPoof(null, 1);
				return;
			}
		}
		SetMeleeSnapPoint(inAttacker, vector2, vector);
		// Snap speed = distance × MaxSpeed / 6 × multiplier: distance 2 with MaxSpeed 6 and
		// multiplier 1 gives 2.
		inAttacker.mySnapSpeed = Vector3.Distance(inAttacker.myPosition, inAttacker.myMeleeSnapPoint) * inAttacker.MaxSpeed / 6f * num;
	}

	/// <summary>
	/// Writes both snap fields and points the melee direction from the stand point to the aim
	/// point; the rays only draw in the editor's scene view.
	/// </summary>
	public static void SetMeleeSnapPoint(Combatant_Base inAttacker, Vector3 inPoint, Vector3 aimAtPoint)
	{
		inAttacker.myMeleeSnapPoint = (inAttacker.mySnapPoint = inPoint);
		inAttacker.myMeleeDir = (aimAtPoint - inPoint).normalized;
		Debug.DrawRay(inPoint, Vector3.up * 2f, Color.white, 1f);
		Debug.DrawRay(inAttacker.Position, inAttacker.myMeleeDir, Color.white, 1f);
		inAttacker.myMeleeDir.Normalize();
	}

	public static bool CanMeleeSnap(Combatant_Base inChar)
	{
		return (inChar.AmUnarmed && Stats_Manager.HaveSkill(inChar, SkillsList.Footwork)) || (inChar.AmMelee && Stats_Manager.HaveSkill(inChar, SkillsList.Positioning));
	}

	/// <summary>
	/// The closest surface point on the target's nearest part, pushed toward the attacker by
	/// myMeleeDistance at the attacker's height. It depends on DecideMeleeTarget having set that
	/// distance.
	/// </summary>
	public static Vector3 ReturnRelativeStandPoint(Combatant_Base inAttacker, Target_Object inTarget)
	{
		return ReturnRelativeStandPoint(inAttacker, inTarget, inAttacker.myCollider.bounds.center);
	}

	public static Vector3 ReturnRelativeStandPoint(Combatant_Base inAttacker, Target_Object inTarget, Vector3 checkFrom)
	{
		PartLogger partLogger = inTarget.ReturnClosestPart(checkFrom);
		Vector3 vector = ReturnColliderBounds(checkFrom, partLogger.myCollider);
		vector += (inAttacker.myTransform.position - partLogger.myTransform.position).normalized * inAttacker.myMeleeDistance;
		vector.y = inAttacker.myTransform.position.y;
		return vector;
	}

	public static Vector3 ReturnColliderBounds(Vector3 checkFrom, Collider inTargetCollider)
	{
		return inTargetCollider.ClosestPoint(checkFrom);
	}

	public static float ReturnColliderDistance(Target_Object inAttacker, Target_Object inTarget)
	{
		return ReturnColliderDistance(inAttacker.myCollider.bounds.center, inTarget);
	}

	/// <summary>
	/// The ray tests only the target's own collider, so the distance is to its surface; a ray that
	/// misses, as from inside the collider, returns 999999.
	/// </summary>
	public static float ReturnColliderDistance(Vector3 checkFrom, Target_Object inTarget)
	{
		if (inTarget.myCollider.Raycast(new Ray(checkFrom, inTarget.myCollider.bounds.center - checkFrom), out var hitInfo, (inTarget.myCollider.bounds.center - checkFrom).magnitude))
		{
			return hitInfo.distance;
		}
		return 999999f;
	}

	/// <summary>
	/// Starts or queues a melee swing and returns whether it did. It refuses without an animator or
	/// when an attack is already locked in. Sprinting swaps in a dash attack; otherwise the method
	/// tries a finisher, a single non-combo swing, or a light or heavy combo step.
	/// </summary>
	public static bool RunMeleeEvent(Combatant_Base inChar, bool inHeavy)
	{
		if (!inChar.myAnimator.myAnim || inChar.nextMeleeAttackLockedIn)
		{
			return false;
		}
		inChar.CheckPopOutOfCover();
		DamageSource damageSource = ((!inChar.AmHoldItem(0)) ? DamageSource.Unarmed : DamageSource.Melee);
		MeleeAction meleeAction = MeleeAction.Basic;
		if (SwapAttackForDash(inChar, ref inHeavy))
		{
			damageSource = DamageSource.Unarmed;
			meleeAction = MeleeAction.Dash;
		}
		else
		{
			// noLightAttacks forces heavy, then noHeavyAttacks clears it; noHeavyAttacks is
			// applied last, so it wins.
			inHeavy |= inChar.noLightAttacks;
			inHeavy &= !inChar.noHeavyAttacks;
			// A new target is chosen only when none exists and no attack is mid-flight.
			if (!inChar.myMeleeTarget && !inChar.nextMeleeAttackLockedIn && !inChar.justMeleeAttacked && !inChar.inMeleeFollowthrough)
			{
				DecideMeleeTarget(inChar, forceUseUnarmed: false);
				inChar.FaceEnemyOrCursorAndSetMeleeDirection();
			}
			// Inside Melee the finisher only clears triggers here; MeleeEvent_ComboEnd starts its
			// animation.
			if (CheckAndUpgradeH2HToFinisher(inChar, inChar.myState == StateList.Melee))
			{
				meleeAction = MeleeAction.Finisher;
			}
			else if (inChar.noCombo || !inChar.ReturnHandsUnrestrained())
			{
				if (inChar.myState == StateList.Melee)
				{
					return false;
				}
				// Characters that cannot combo replay a random numbered light or heavy state, and
				// refuse while already swinging.
				string stateName = "H2H_" + (inHeavy ? "Heavy" : "Light") + PriteVan.randNum(1, 3);
				inChar.myAnimator.SetLayerAnimationFade(stateName);
			}
			else
			{
				inChar.myAnimator.myAnim.SetBool("Melee_LockedIn", value: true);
				if (!inHeavy)
				{
					inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackH");
					if (inChar.myState != StateList.Melee)
					{
						inChar.myAnimator.SetLayerAnimationFade("H2H_Light1");
					}
					else
					{
						inChar.myAnimator.myAnim.SetTrigger("Melee_AttackL");
						// Inside a combo the trigger advances the animator; NONE keeps the
						// existing myMeleeAction below.
						meleeAction = MeleeAction.NONE;
					}
				}
				else
				{
					inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackL");
					if (inChar.myState != StateList.Melee)
					{
						inChar.myAnimator.SetLayerAnimationFade("H2H_Heavy1");
					}
					else
					{
						inChar.myAnimator.myAnim.SetTrigger("Melee_AttackH");
						meleeAction = MeleeAction.NONE;
					}
				}
			}
		}
		MeleeEvent_Enacted(inChar, inHeavy);
		Stage_Manager.BroadcastXP(inChar, damageSource, 0.02f);
		if (meleeAction != MeleeAction.NONE)
		{
			inChar.myMeleeAction = meleeAction;
		}
		if (inChar.ReturnUsedWeapon(0).Trait_AmHuge)
		{
			// Huge weapons set the self-marker so later reconfirms do not retarget mid-swing.
			inChar.myMeleeTarget = inChar;
		}
		return true;
	}

	/// <summary>
	/// Locks in the attack and its heavy flag for BeginAttackAnimation. Only when entering Melee
	/// are direction, heavy state, hit attempts and speed reset; during a combo those stay as they
	/// are.
	/// </summary>
	private static void MeleeEvent_Enacted(Combatant_Base inChar, bool inHeavy)
	{
		inHeavy |= inChar.lightAttacksCountAsHeavy;
		inChar.nextMeleeAttackLockedIn = true;
		inChar.heavyLockedIn = inHeavy;
		inChar.CancelReload();
		if (inChar.myState != StateList.Melee)
		{
			inChar.myMeleeDir = inChar.myTransform.forward;
			inChar.inMeleeHeavy = inHeavy;
			inChar.meleeHitAttemptsThisAnimation = 0;
			inChar.CalculateMeleeSpeed(0f, 0, Combatant_Base.MeleePhase.Done);
			inChar.SetState(StateList.Melee);
		}
	}

	/// <summary>
	/// Replaces the attack with a dash when sprinting with DashAttack or a charge action. Heavy
	/// needs DashHeavyAttack. A charge action with free hands plays "Dash_AttackSpecial"; otherwise
	/// it is "Dash_Attack2" for heavy and "Dash_Attack1" for light.
	/// </summary>
	private static bool SwapAttackForDash(Combatant_Base inChar, ref bool inHeavy)
	{
		if (inChar.amSprinting && (Stats_Manager.HaveSkill(inChar, SkillsList.DashAttack) || inChar.myChargeAction != ChargeAction.NONE))
		{
			inHeavy = inHeavy && Stats_Manager.HaveSkill(inChar, SkillsList.DashHeavyAttack);
			inChar.lookPoint = inChar.transform.position + inChar.transform.forward * 3f;
			inChar.aim_Final = inChar.lookPoint;
			string stateName = "Dash_Attack" + (((inChar.myChargeAction != ChargeAction.NONE) && inChar.ReturnHandsUnrestrained()) ? "Special" : (inHeavy ? 2 : 1).ToString());
			inChar.myAnimator.SetLayerAnimationFade(stateName);
			ClearMeleeTarget(inChar);
			// Stops BeginAttackAnimation from picking a target and forces unarmed reach for the
			// dash.
			inChar.dontFindTargetOnSwing = true;
			inChar.forceUseUnarmedDistance = true;
			inChar.myType_Character.speedPulse = 1f;
			inChar.myMeleeSnapPoint = Vector3.zero;
			// Characters below MaxSpeed are pushed up to it in their current direction of travel.
			if (inChar.myRigidbody.velocity.sqrMagnitude < Mathf.Pow(inChar.myType_Character.MaxSpeed, 2f))
			{
				inChar.ApplySuddenVelocityToCharacter(inChar.myRigidbody.velocity.normalized * inChar.myType_Character.MaxSpeed);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fails without a target, while a finisher is already running, without finishers, or when
	/// another claimant than the target is attacking in melee. It also fails if the target is
	/// protected, below the trauma threshold or would resist the swing, or is staggered without
	/// meeting the stagger threshold. With onlyResetTriggers true it only clears queued triggers
	/// and returns true.
	/// </summary>
	public static bool CheckAndUpgradeH2HToFinisher(Combatant_Base inChar, bool onlyResetTriggers)
	{
		if (!inChar.myMeleeTarget || inChar.inMeleeFinisher || !inChar.HaveFinishers() || inChar.myTargetClaimer.totalMeleeAttackers > 1 || (inChar.myTargetClaimer.totalMeleeAttackers == 1 && inChar.myMeleeTarget.myController.myKillTarget != inChar) || inChar.myMeleeTarget.ReturnAmInvincible() || inChar.myMeleeTarget.ReturnAmIntangible() || inChar.myMeleeTarget.ReturnAmUnbreakable() || !Health_Manager.CheckTraumaAtThresh(inChar.myMeleeTarget) || !ReturnMeleeAttackWillLand(inChar) || (inChar.myMeleeTarget.myState == StateList.Staggered && !Health_Manager.CheckTraumaAtThresh_Stagger(inChar.myMeleeTarget)))
		{
			return false;
		}
		if (onlyResetTriggers)
		{
			inChar.myAnimator.myAnim.ResetTrigger("Melee_Attack");
			inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackL");
			inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackH");
			return true;
		}
		else
		{
			inChar.SetFinisherAnimation();
			inChar.myAnimator.SetLayerAnimationFade("H2H_Finisher", 0, 0.1f);
			inChar.inMeleeFinisher = true;
			inChar.inMeleeHeavy = true;
			// Ordinary NPC targets freeze, turn toward the attacker and drop their block. One no
			// more than 1.25 times the attacker's scale, without NoCombatRagdoll, also startles,
			// and an emote becomes a stun.
			if ((bool)inChar.myMeleeTarget.myType_Combatant && !inChar.myMeleeTarget.amPlayer && !inChar.myMeleeTarget.myController.AmType_Bot() && !inChar.myMeleeTarget.AmDead() && !inChar.myMeleeTarget.amRagdoll)
			{
				inChar.myMeleeTarget.myType_Combatant.StopMoving();
				inChar.myMeleeTarget.myType_Combatant.myAnimator.SetFacingGoal(inChar.Position - inChar.myMeleeTarget.Position);
				EndBlock(inChar.myMeleeTarget.myType_Combatant);
				if (inChar.MyScale * 1.25f >= inChar.myMeleeTarget.MyScale && !inChar.myMeleeTarget.HaveTrait(TraitList.NoCombatRagdoll))
				{
					inChar.myMeleeTarget.myType_Combatant.Emote_Surprise(inChar.Position);
					if (inChar.myMeleeTarget.myState == StateList.Emote)
					{
						inChar.myMeleeTarget.SetStateLite(StateList.Stun);
					}
				}
			}
			inChar.myMeleeAction = MeleeAction.Finisher;
			return true;
		}
	}

	/// <summary>
	/// NPCs whose target is in sight and inside the angry charge arc keep approaching rather than
	/// resolving the dash.
	/// </summary>
	public static void ResolveDashAttackOrPursueTarget(Controller_Base C)
	{
		if ((bool)C.myKillTarget && C.targetInSights && C.AmType_NPC() && AI_Manager.AmInAngryChargeArc(C.myCombatant, C.myKillTarget))
		{
			AI_Manager.ApproachTarget(C.myType_NPC);
		}
		else
		{
			ResolveDashAttack(C);
		}
	}

	/// <summary>
	/// A Steamroll charge ends with the charger ragdolling itself for 200 frames. Any other charge
	/// flashes a warning and swings heavy. The dash state is cleared either way.
	/// </summary>
	public static void ResolveDashAttack(Controller_Base C)
	{
		if (C.myCombatant.myChargeAction == ChargeAction.Steamroll)
		{
			C.myCombatant.ApplyRagdoll();
			C.myCombatant.ResetRagdollTime(200f);
			C.myCombatant.SpeakChatter(ChatterTypes.Wounded, 999f);
			C.myCombatant.PlayVoice(VoiceTypes.Pain, 999f);
			Audio_Manager.PlaySound("event:/Foley/Footsteps/SneakerSqueek", C.myOwner.Position, 3f);
		}
		else
		{
			DangerAttackFlash(C.myCombatant);
			C.myCombatant.ResetWaypoints();
			EngageAttack_Melee(C.myCombatant, 0, amHeavy: true);
		}
		ClearDashAttack(C);
	}

	public static void ClearDashAttack(Controller_Base C)
	{
		C.myCombatant.ClearChargeAttackAction();
		C.myFrame_SprintAttackStart = -1f;
		Buffs_Manager.RemoveBuff(C.myCombatant, Buffs_Manager.BuffEffects.ChargeAttack);
		Controller_NPC.AttemptRemoveOneShot(C, new AI_OneShots.OneShots(AI_OneShots.OS_SprintAttack));
	}

	/// <summary>
	/// Speed is set for the warmup only when Melee can be cancelled and the state is not the zero
	/// value.
	/// </summary>
	public static void MeleeEvent_Warmup(Target_Object inChar, int inHand)
	{
		if (inChar.CanCancelAction(StateList.Melee) && inChar.myState != 0)
		{
			inChar.CalculateMeleeSpeed(0f, inHand, Combatant_Base.MeleePhase.Warmup);
		}
	}

	/// <summary>
	/// Marks the swing live and applies swing stats, IK reset and a trail only when seen by the
	/// camera. Heavy swings, or any swing by a character of scale 1.5 or more, also sweep unless
	/// myMeleeAction is NONE, which RunMeleeEvent sets for combo continuations.
	/// </summary>
	public static void MeleeEvent_Swing(Target_Object inChar, int inHand, DamageSource inSource, bool ignoreHeavySweep = false)
	{
		if (!inChar.CanCancelAction(StateList.Melee) || inChar.myState == StateList.Base)
		{
			return;
		}
		inChar.inMeleeSwing = true;
		inChar.justMeleeAttacked = true;
		Weapon_Stats weapon_Stats = inChar.ReturnAttackingWeapon_Stats(ref inSource, inHand);
		weapon_Stats.SwingMe(!inChar.inMeleeHeavy);
		inChar.SwungWeapon();
		inChar.myAnimator.ResetIKValues();
		if (inChar.seenByCamera)
		{
			Effect_TrailManager.CreateNewTrail(inChar, weapon_Stats, inChar.inMeleeHeavy ? ((StatCard_Weapon)weapon_Stats.StatCard).MeleeTrail_Heavy : ((StatCard_Weapon)weapon_Stats.StatCard).MeleeTrail);
		}
		inChar.CalculateMeleeSpeed(0f, inHand, Combatant_Base.MeleePhase.Swing);
		if (!ignoreHeavySweep && inChar.myState == StateList.Melee && (inChar.inMeleeHeavy || inChar.MyScale >= 1.5f) && (!inChar.myType_Combatant || inChar.myType_Combatant.myMeleeAction == MeleeAction.NONE))
		{
			WeaponSweepTracker.NewSweep(inChar, inHand, false, true);
		}
	}

	/// <summary>
	/// Main hit check for a weapon swing. The target is reconfirmed, allies included. The hit lands
	/// only if this sweep has not already hit the target and the line is clear; otherwise walls and
	/// objects are tested.
	/// </summary>
	public static void MeleeEvent_H2H(Target_Object inChar, int inHand, DamageSource inSource, H2H_HitTypes inHitType, H2H_SwingTypes inSwingType)
	{
		if (!ReturnMecanimMeleeSucceedConditions(inChar))
		{
			return;
		}
		Weapon_Stats weapon_Stats = inChar.ReturnAttackingWeapon_Stats(ref inSource, inHand);
		ReconfirmMeleeTarget(inChar, forceUseUnarmed: false, inHand, allowPlayerHitAlly: true);
		if ((bool)inChar.myMeleeTarget && !WeaponSweepTracker.TargetAlreadyHit(inChar, inChar.myMeleeTarget.myTransform, weapon_Stats) && CanSeeMeleeTarget(inChar, inChar.myMeleeTarget, DefaultSeeLayer))
		{
			// The target is rechecked after HitContact because resolving the hit can clear it.
			if (HitContact(inChar, inChar.myMeleeTarget, 1f, inSource, weapon_Stats, inHitType, inSwingType, out var hitData) && (bool)inChar.myType_Combatant && (bool)inChar.myMeleeTarget)
			{
				WeaponSweepTracker.DisableFindMeleeTarget(inChar, inHand);
				WeaponSweepTracker.HitTarget(inChar, inChar.myMeleeTarget, weapon_Stats);
				bool flag = hitData.myHitSeverity == Combat_CharacterHit.HitSeverity.Crit;
				// Knockback when the attacker is over 0.5 scale larger: 2.0 against 1.0 gives
				// knockdown 1 and shove 75.
				if (inChar.MyScale - inChar.myMeleeTarget.MyScale > 0.5f && inChar.synchPartner != inChar.myMeleeTarget)
				{
					inChar.myMeleeTarget.ApplyKnockbackHit(inChar.MyScale - inChar.myMeleeTarget.MyScale, (inChar.MyScale - inChar.myMeleeTarget.MyScale) * 75f, 0f, inChar.myTransform.forward, inChar.myMeleeTarget.ReturnPartByType_REDUNDANT(ModelParts.Body), Vector3.up * 0.3f);
				}
				if (inChar.myMeleeTarget.AmDead())
				{
					ClearMeleeComboLock(inChar.myType_Combatant);
					// A critical unarmed killing blow with PowerFinish stuns foes within 5 of the
					// body, excluding attacker and victim, at 1.25 times unarmed stun, and
					// MegaFinish adds knockback.
					if (flag && inSource == DamageSource.Unarmed && Stats_Manager.HaveSkill(inChar, SkillsList.PowerFinish))
					{
						Target_Object inAttacker = inChar;
						Vector3 inCheckFrom = inChar.myMeleeTarget.myTransform.position;
						Room_Main room = inChar.myRoom;
						float inRadius = 5f;
						TargetType inTarget = TargetType.Foe;
						List<Target_Object> exceptions = new List<Target_Object> { inChar, inChar.myMeleeTarget };
						List<Target_Object> list = ReturnAllTargetsInRange(inAttacker, inCheckFrom, room, inRadius, inTarget, exceptions);
						for (int i = 0; i < list.Count; i++)
						{
							if (Stats_Manager.HaveSkill(inChar, SkillsList.PowerFinish))
							{
								list[i].ApplyStunHit(Stats_Manager.ReturnAttributeActionCalc(inChar, Stats_Manager.AttributeAction.UnarmedStun) * 1.25f, overrideResist: false, amCrit: true);
							}
							if (Stats_Manager.HaveSkill(inChar, SkillsList.MegaFinish))
							{
								list[i].ApplyKnockbackHit(Stats_Manager.ReturnAttributeActionCalc(inChar, Stats_Manager.AttributeAction.KnockdownPower), 15f, 0f, (list[i].myTransform.position - inChar.myTransform.position).normalized, list[i].ReturnPartByType_REDUNDANT(ModelParts.Body), Vector3.zero);
							}
						}
						if (list.Count > 0)
						{
							Cam_Main.CamShake(30f, inChar.myPosition);
							UnityEngine.Object.Instantiate(Resources.Load("Effects/Effect_Splosion"), inChar.myMeleeTarget.myTransform.position, default(Quaternion));
						}
					}
				}
				// Light slashing hits with small weapons inside the crit window speed up the swing
				// with EdgedTiming.
				if (!hitData.amHeavy && inChar.ReturnUsedWeapon(inHand).MeleeDamageType == DamageType.Slashing && ReturnIsCriticalHitTiming(inChar.myType_Combatant) && !inChar.myType_Combatant.myData.ReturnItemSize_MEDIUM_orMore(inChar.ReturnUsedWeapon(inHand).Data) && Stats_Manager.HaveSkill(inChar, SkillsList.EdgedTiming))
				{
					inChar.myType_Combatant.CalculateMeleeSpeed(1.25f, inHand, Combatant_Base.MeleePhase.Swing);
				}
				Melee_PostHit(weapon_Stats, inChar, inChar.myMeleeTarget, inHand, hitData);
			}
		}
		else
		{
			Hit_ObjectOrWall(inChar, weapon_Stats, inSource, ReturnRange_H2H(inChar, weapon_Stats), inChar.inMeleeHeavy);
			if ((bool)inChar.myMeleeTarget)
			{
				AI_Manager.Decide_ComboAttack(inChar.myController, AI_Manager.ReturnComboChance_Miss);
			}
		}
		// Runs whether the swing hit or missed: closes the trail, marks the check done and counts
		// the attempt.
		Effect_TrailManager.ObsoleteTrail(weapon_Stats);
		CheckedMeleeHit(inChar);
		inChar.myFrame_LastMeleeAttackCheck = Game_Manager.timeInSceneScaled;
		inChar.meleeHitAttemptsThisAnimation++;
	}

	/// <summary>
	/// Damage-over-time and chance-based buffs apply unless the final severity is Blocked. The
	/// surface break check always runs, doubled for heavy swings and scaled by buff_InfAmmo.
	/// </summary>
	public static void Melee_PostHit(Weapon_Stats thisWeapon, Target_Object inChar, Target_Object inTarget, int inHand, HitData hitData)
	{
		if (hitData.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Blocked)
		{
			if (thisWeapon.Data.MyCard_Weapon().MeleeDoT != null)
			{
				DoT_Manager.AssignDoT(inTarget, ((StatCard_Weapon)thisWeapon.Data.myCard).MeleeDoT);
			}
			if (thisWeapon.Data.MyCard_Weapon().MeleeBuffEffect.myEffect != 0 && (bool)inTarget.myType_Combatant && PriteVan.RandomChance(thisWeapon.Data.MyCard_Weapon().MeleeBuffEffect.myChance))
			{
				Buffs_Manager.AddBuff(inTarget.myType_Combatant, thisWeapon.Data.MyCard_Weapon().MeleeBuffEffect.myEffect, thisWeapon.Data.MyCard_Weapon().MeleeBuffEffect.myDuration);
			}
		}
		if ((bool)thisWeapon.LinkedHeld)
		{
			thisWeapon.LinkedHeld.CheckBreakOnSurface(hitData.myNormal, (inChar.inMeleeHeavy ? 2 : 1) * inChar.buff_InfAmmo);
		}
	}

	/// <summary>
	/// Forcing the controller direction forward makes DecideMeleeSnapPoint use its stick branch,
	/// with inAdvanceSpeed scaling the advance.
	/// </summary>
	public static void MeleeEvent_Advance(Combatant_Base inChar, float inAdvanceSpeed)
	{
		inChar.myControllerDirection = inChar.myTransform.forward;
		DecideMeleeSnapPoint(inChar, inChar.myMeleeTarget, inAdvanceSpeed);
		inChar.PlayVoice(VoiceTypes.BigAttack, 0.25f);
	}

	/// <summary>
	/// Ends the combo step. The finisher flag is cleared before the upgrade check so a finisher
	/// that was deferred can start here. A queued attack that is not a finisher resets to Basic.
	/// </summary>
	public static void MeleeEvent_ComboEnd(Combatant_Base inChar)
	{
		inChar.myAnimator.SetComboEnd(ReturnInMeleeAllowableState(inChar));
		inChar.inMeleeSwing = false;
		inChar.ResetCancelActionState();
		inChar.meleeHitAttemptsThisAnimation = 0;
		if ((bool)inChar.myMeleeTarget && inChar.myMeleeTarget.HaveRunKillMe)
		{
			ClearMeleeTarget(inChar);
		}
		inChar.inMeleeFinisher = false;
		if (inChar.nextMeleeAttackLockedIn && !CheckAndUpgradeH2HToFinisher(inChar, onlyResetTriggers: false))
		{
			inChar.myMeleeAction = MeleeAction.Basic;
		}
		WeaponSweepTracker.EndSweep(inChar);
		inChar.myType_Combatant.CalculateMeleeSpeed(0f, 0, Combatant_Base.MeleePhase.Done);
	}

	/// <summary>
	/// Grabs the foe ahead within execution reach plus scale, provided it is a valid grapple target
	/// and fails its evade.
	/// </summary>
	public static void MeleeEvent_Grapple(Combatant_Base inChar, StatCard_Animation inCard = null, bool canCounterWithSkill = false)
	{
		if (ReturnMecanimMeleeSucceedConditions(inChar))
		{
			inChar.myMeleeDir = inChar.myAnimator.myRoot.forward;
			Target_Object target_Object = ReturnClosestTargetAhead(inChar, ReturnExecutionRange(inChar) + inChar.MyScale, TargetType.Foe);
			if (Grapple_Manager.GrappleTargetValid(target_Object) && !target_Object.myController.EvadeDodge(inChar.Position))
			{
				Grapple_Manager.ConnectGrapple(inChar, target_Object.myType_Combatant, inCard, canCounterWithSkill);
			}
			CheckedMeleeHit(inChar);
		}
	}

	public static void MeleeEvent_FalseCharge(Combatant_Base inChar)
	{
		if (ReturnMecanimMeleeSucceedConditions(inChar))
		{
			inChar.myMeleeDir = inChar.myAnimator.myRoot.forward;
			Target_Object target_Object = ReturnClosestTargetAhead(inChar, ReturnExecutionRange(inChar) + inChar.MyScale, TargetType.Foe);
			if ((bool)target_Object && (bool)target_Object.myType_Combatant)
			{
				AttemptCounterCharging(inChar, target_Object.myType_Combatant);
			}
			CheckedMeleeHit(inChar);
		}
	}

	/// <summary>
	/// The self-marker means no chosen target, so the search runs ahead at unarmed reach. Distance
	/// and sight checks are skipped and the target counts as dizzy.
	/// </summary>
	public static void MeleeEvent_Execute(Combatant_Base inChar)
	{
		if (ReturnMecanimMeleeSucceedConditions(inChar))
		{
			inChar.myMeleeDir = inChar.myAnimator.myRoot.forward;
			ReconfirmMeleeTarget(inChar, forceUseUnarmed: true, 0, allowPlayerHitAlly: false);
			Target_Object target_Object = ((inChar.myMeleeTarget == inChar) ? ReturnClosestTargetAhead(inChar, ReturnRange_Unarmed(inChar), TargetType.Foe) : inChar.myMeleeTarget);
			if ((bool)target_Object)
			{
				CheckForExecution(inChar, target_Object, skipDistanceCheck: true, skipSightCheck: true, countTargetAsDizzy: true);
			}
			CheckedMeleeHit(inChar);
		}
	}

	/// <summary>
	/// Hits a random hitable part with 15 damage and 500 piercing at a point pulled 0.3×scale back
	/// toward the biter; no animation-state gate applies.
	/// </summary>
	public static void MeleeEvent_Bite(Combatant_Base inChar)
	{
		ReconfirmMeleeTarget(inChar, forceUseUnarmed: true, 0, allowPlayerHitAlly: true);
		if ((bool)inChar.myMeleeTarget)
		{
			PartLogger randomElement = inChar.myMeleeTarget.ReturnHitableParts().RandomElement();
			Combat_CharacterHit.HitPart(randomElement, new HitData().SetValues(15f, 500f, DamageType.Biting, DamageSource.Unarmed, inChar.myTransform.forward, -1, randomElement.myTransform.position - inChar.myTransform.forward * 0.3f * inChar.MyScale, -inChar.myTransform.forward, inChar.myFaction, inChar, inChar.ReturnUnarmed(0)));
		}
	}

	/// <summary>
	/// Unarmed strike at 0.1 damage. An unblocked hit knocks back; a blocked one breaks the block.
	/// A miss tests walls with ragdoll impact 3.
	/// </summary>
	public static void MeleeEvent_Special(Target_Object inChar, bool betterStrike, int inHand)
	{
		if (!ReturnMecanimMeleeSucceedConditions(inChar))
		{
			return;
		}
		ReconfirmMeleeTarget(inChar, forceUseUnarmed: true, inHand, allowPlayerHitAlly: true);
		if ((bool)inChar.myMeleeTarget)
		{
			if (HitContact(inChar, inChar.myMeleeTarget, 0.1f, DamageSource.Unarmed, inChar.ReturnUnarmed(inHand), H2H_HitTypes.Light, H2H_SwingTypes.Default, out var hitData))
			{
				if (!inChar.myMeleeTarget.AmBlocking() && hitData.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Blocked)
				{
					// Passed as the stun multiplier: 0 for player-squad attackers.
					float inShovePower = (Squad_Main.AmPlayerSquad(inChar.MySquad) ? 0 : 1);
					float num = (betterStrike ? 1.5f : 1f);
					// The better strike raises knockdown to 1.5 and impact to 1.3 and adds upward
					// thrust.
					Vector3 inDir = (betterStrike ? ((inChar.myTransform.forward + Vector3.up) * 0.75f) : Vector3.zero);
					CalculateAndApplyKnockback(inChar, inChar.myMeleeTarget, inChar.myTransform.forward, num, inShovePower, betterStrike ? 1.3f : 1f, inDir);
				}
				else if ((bool)inChar.myMeleeTarget.myType_Combatant)
				{
					BreakBlock(inChar.myMeleeTarget.myType_Combatant);
				}
			}
		}
		else
		{
			Hit_ObjectOrWall(inChar, inChar.ReturnUnarmed(inHand), DamageSource.Unarmed, ReturnRange_H2H(inChar, inChar.ReturnUnarmed(inHand)), 3f, inChar.inMeleeHeavy);
		}
		CheckedMeleeHit(inChar);
	}

	/// <summary>
	/// A shield in the off-hand swings from hand 1. If that unarmed stat reports ranged, the held
	/// weapon is used with the melee source instead.
	/// </summary>
	public static void MeleeEvent_Whip(Combatant_Base inChar)
	{
		if (!ReturnMecanimMeleeSucceedConditions(inChar))
		{
			return;
		}
		int num = ((inChar.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield) ? 1 : 0);
		ReconfirmMeleeTarget(inChar, forceUseUnarmed: true, num, allowPlayerHitAlly: true);
		Weapon_Stats weapon_Stats = inChar.ReturnUnarmed(num);
		DamageSource damageSource = DamageSource.Unarmed;
		if (weapon_Stats.AmRanged)
		{
			damageSource = DamageSource.Melee;
			weapon_Stats = inChar.ReturnUsedWeapon(num);
		}
		if ((bool)inChar.myMeleeTarget)
		{
			// Stuns with 999 only when the target is not blocking and is in melee followthrough.
			if (HitContact(inChar, inChar.myMeleeTarget, 0.2f, damageSource, weapon_Stats, H2H_HitTypes.Light, H2H_SwingTypes.Whip, out var hitData) && !inChar.myMeleeTarget.AmBlocking() && inChar.myMeleeTarget.inMeleeFollowthrough)
			{
				inChar.myMeleeTarget.ApplyStunHit(999f, overrideResist: false, hitData.myHitSeverity == Combat_CharacterHit.HitSeverity.Crit);
			}
		}
		else
		{
			Hit_ObjectOrWall(inChar, weapon_Stats, damageSource, ReturnRange_H2H(inChar, weapon_Stats), inChar.inMeleeHeavy);
		}
		CheckedMeleeHit(inChar);
	}

	/// <summary>
	/// Dash hit using unarmed slot 2 stats as a Charge hit. A clean hit, anything but Blocked,
	/// Stopped or the severity with value 0, knocks the target back and ragdolls it. Strength 1
	/// drives the head down; any other strength launches forward and up.
	/// </summary>
	public static void MeleeEvent_DashAttack(Combatant_Base inChar, int inStrength)
	{
		if (!ReturnMecanimMeleeSucceedConditions(inChar))
		{
			return;
		}
		ReconfirmMeleeTarget(inChar, forceUseUnarmed: true, 0, allowPlayerHitAlly: true);
		if ((bool)inChar.myMeleeTarget)
		{
			HitData hitData;
			bool num = HitContact(inChar, inChar.myMeleeTarget, 1f, DamageSource.Unarmed, inChar.ReturnUnarmed(2), H2H_HitTypes.Charge, H2H_SwingTypes.Default, out hitData);
			if (num && !inChar.amSynched)
			{
				if (hitData.myHitSeverity != 0 && hitData.myHitSeverity != Combat_CharacterHit.HitSeverity.Blocked && hitData.myHitSeverity != Combat_CharacterHit.HitSeverity.Stopped && (bool)inChar.myMeleeTarget && (bool)inChar.myMeleeTarget.myType_Combatant && !inChar.amRagdoll)
				{
					if (inStrength == 1)
					{
						CalculateAndApplyKnockback(inChar, inChar.myMeleeTarget, (Vector3.down + inChar.calculatedDirection / 3f).normalized, 2f, 4f, 2f, Vector3.down, inChar.myMeleeTarget.ReturnPartByType(ModelParts.Head));
					}
					else
					{
						CalculateAndApplyKnockback(inChar, inChar.myMeleeTarget, inChar.myTransform.forward, 20f, 1f, 1.65f, Vector3.up);
					}
					inChar.myMeleeTarget.myType_Combatant.CalculateAndApplyRagdollTime(0.25f);
				}
				// After any landed contact the dash stops: snap point, snap and movement are all
				// cleared.
				inChar.MeleeSnapPointReset();
				inChar.CancelSnap();
				inChar.StopMoving();
			}
		}
		else
		{
			Hit_ObjectOrWall(inChar, inChar.ReturnUnarmed(0), DamageSource.Unarmed, ReturnRange_H2H(inChar, inChar.ReturnUnarmed(0)), 2f, inChar.inMeleeHeavy);
		}
		CheckedMeleeHit(inChar);
	}

	public static void CalculateAndApplyKnockback(Target_Object inAttacker, Target_Object inTarget, Vector3 inDir, float knockdownMod, float stunMod, float impactMod = 0f, Vector3 directionalThrust = default)
	{
		CalculateAndApplyKnockback(inAttacker, inTarget, inDir, knockdownMod, stunMod, impactMod, directionalThrust, null);
	}

	/// <summary>
	/// No effect on targets at least 1.4 times the attacker's scale. Knockdown, shove and stun come
	/// from attributes times the modifiers, and MegaKnockback adds 20 shove after scaling. A
	/// ragdolled enemy may prompt a celebration from an NPC attacker.
	/// </summary>
	public static void CalculateAndApplyKnockback(Target_Object inAttacker, Target_Object inTarget, Vector3 inDir, float knockdownMod, float stunMod, float impactMod, Vector3 directionalThrust, PartLogger inPartHit)
	{
		if (!(inTarget.MyScale >= inAttacker.MyScale * 1.4f))
		{
			float num = Stats_Manager.ReturnAttributeActionCalc(inAttacker, Stats_Manager.AttributeAction.KnockdownPower);
			float num2 = Stats_Manager.ReturnAttributeActionCalc(inAttacker, Stats_Manager.AttributeAction.ShovePower);
			float num3 = Stats_Manager.ReturnAttributeActionCalc(inAttacker, Stats_Manager.AttributeAction.UnarmedStun);
			num2 *= impactMod;
			num *= knockdownMod;
			num3 *= stunMod;
			if (Stats_Manager.HaveTrait(inAttacker, TraitList.MegaKnockback))
			{
				num2 += 20f;
			}
			inTarget.ApplyKnockbackHit(num, num2, num3, inDir, inPartHit ?? inTarget.ReturnHitablePart(), directionalThrust);
			if (inTarget.amRagdoll && inAttacker.myController.DoBehavior_CombatEmotes() && FactionIsAttackable(inAttacker, inTarget))
			{
				Controller_NPC.AttemptAddOneShot(inAttacker.myController, new AI_OneShots.OneShots(AI_OneShots.OS_Celebrate));
			}
		}
	}

	/// <summary>
	/// Starts a sweep and sets the self-marker so reconfirms do not retarget during it.
	/// </summary>
	public static void MeleeEvent_Sweep(Target_Object inChar, int inHand, bool forceUnarmed, bool amPowerAttack)
	{
		WeaponSweepTracker.NewSweep(inChar, inHand, amPowerAttack, false);
		CheckedMeleeHit(inChar);
		inChar.myMeleeTarget = inChar;
	}

	public static void MeleeEvent_EndSweep(Target_Object inChar, int inHand)
	{
		Weapon_Stats weapon_Stats = inChar.ReturnUsedWeapon(inHand);
		WeaponSweepTracker.EndSweep(inChar, inHand);
		Effect_TrailManager.CondemnTrail(weapon_Stats);
	}

	public static void MeleeEvent_Slam(Target_Object inChar, int inHand)
	{
		inChar.SlamEvent(inHand);
	}

	public static void MeleeEvent_Slam(Target_Object inChar, int inHand, StatCard_Explosion inCard)
	{
		Bullet_Main.CreateAOE(ReturnFloorPositionofHand(inChar, inHand), Vector3.up, inCard, inChar.myRoom, inChar, ignoreInvincible: false, ignoreShooter: true, ignoreFriendly: true);
		inChar.myRoom.CaveIn(Room_Main.CaveInEvent.MagSlam, inChar.Position);
	}

	/// <summary>
	/// A negative hand uses the character's position. The ray starts 1.5 above the hand and reaches
	/// 1 below the feet: a hand 1.2 above the feet casts 3.7 down from 2.7 up. Without terrain it
	/// returns the hand position.
	/// </summary>
	public static Vector3 ReturnFloorPositionofHand(Target_Object inChar, int inHand)
	{
		Vector3 vector = ((inHand < 0) ? inChar.Position : inChar.ReturnUnarmed(inHand).Transform.position);
		if (Physics.Raycast(vector + Vector3.up * 1.5f, Vector3.down, out var hitInfo, vector.y - inChar.Position.y + 2.5f, 1 << LayerMask.NameToLayer("Terrain")))
		{
			return hitInfo.point;
		}
		return vector;
	}

	public static bool HitContact(Target_Object inChar, Target_Object inTarget, float inDmgMod, DamageSource inDmgSource, Weapon_Stats inWeapon, H2H_HitTypes inType, H2H_SwingTypes inSwing)
	{
		HitData hitData;
		return HitContact(inChar, inTarget, inDmgMod, inDmgSource, inWeapon, inType, inSwing, out hitData);
	}

	/// <summary>
	/// Chooses the part, the contact point and the hit data, then passes them to HitPart, whose
	/// result is returned.
	/// </summary>
	public static bool HitContact(Target_Object inChar, Target_Object inTarget, float inDmgMod, DamageSource inDmgSource, Weapon_Stats inWeapon, H2H_HitTypes inType, H2H_SwingTypes inSwing, out HitData hitData)
	{
		thisPart = ReturnHitPart(inChar, inTarget, inWeapon);
		Vector3 inLocation = ReturnHitLocation(inChar, thisPart);
		hitData = GenerateHitData_H2H(inChar, inLocation, inDmgMod, inDmgSource, inWeapon, inChar.inMeleeHeavy, inType, inSwing);
		return Combat_CharacterHit.HitPart(thisPart, hitData);
	}

	/// <summary>
	/// Compares parts at the weapon grip's height unless the target is ragdolled. Vital parts get a
	/// 0.2 squared-distance bonus, so a vital part at 0.5 beats a plain one at 0.4. At least one
	/// enabled part is expected.
	/// </summary>
	public static PartLogger ReturnHitPart(Target_Object inAttacker, Target_Object inTarget, Weapon_Stats inWeapon)
	{
		allHitParts = inTarget.ReturnHitableParts().FindAll((PartLogger o) => o.myCollider.enabled);
		Vector3 handPos = inAttacker.ReturnAimPoint_Default().position;
		if (!inTarget.amRagdoll)
		{
			handPos.y = inWeapon.Return_MeleeGrip().position.y;
		}
		allHitParts.Sort((PartLogger a, PartLogger b) => ((a.myTransform.position - handPos).sqrMagnitude + (a.AmVital ? (-0.2f) : 0f)).CompareTo((b.myTransform.position - handPos).sqrMagnitude + (b.AmVital ? (-0.2f) : 0f)));
		return allHitParts[0];
	}

	/// <summary>
	/// Ray from the attacker's aim point against only that part's collider; the part position is
	/// the fallback when the ray misses.
	/// </summary>
	public static Vector3 ReturnHitLocation(Target_Object inChar, PartLogger targetPart)
	{
		if (targetPart.myCollider.Raycast(new Ray(inChar.ReturnAimPoint_Default().position, targetPart.myTransform.position - inChar.ReturnAimPoint_Default().position), out var hitInfo, 100f))
		{
			return hitInfo.point;
		}
		return targetPart.myTransform.position;
	}

	/// <summary>
	/// Non-melee sources get range modifier 1 unless the attacker is synched or Auto; that value
	/// reduces tac damage and sweet-spot penetration.
	/// </summary>
	public static int ReturnRangeMod_H2H(Target_Object inChar, DamageSource inSource)
	{
		if (!inChar.amSynched && !inChar.myType_Auto && inSource != DamageSource.Melee && inSource != DamageSource.Unarmed)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Bonuses are computed from the boosted base, then both are scaled by the same modifier.
	/// Example: weapon 10, heavy unarmed, attribute 8 gives 18; Default heavy gives 1.1, so 19.8,
	/// and falling makes it 27 × 1.1 = 29.7. A light, non-heavy hit gets 0.75 × 0.8 = 0.6.
	/// </summary>
	public static HitData GenerateHitData_H2H(Target_Object inChar, Vector3 hitLocation, float inDmgMod, DamageSource inDmgSource, Weapon_Stats inWeapon, bool amHeavy, H2H_HitTypes inType = H2H_HitTypes.Default, H2H_SwingTypes inSwingType = H2H_SwingTypes.Default)
	{
		float num = inWeapon.MeleeDamage;
		float num2 = 0f;
		if (inDmgSource == DamageSource.Unarmed)
		{
			num += (amHeavy ? 1f : 0.5f) * Stats_Manager.ReturnAttributeActionCalc(inChar, Stats_Manager.AttributeAction.UnarmedDamage);
			num2 += inChar.Bonus_ReturnBonusValue(BonusType.UnarmedDamage, num);
		}
		else if (inDmgSource == DamageSource.Melee)
		{
			num += (amHeavy ? 1f : 0.5f) * Stats_Manager.ReturnAttributeActionCalc(inChar, Stats_Manager.AttributeAction.MeleeDamage);
			num2 += inChar.Bonus_ReturnBonusValue(BonusType.MeleeDamage, num);
		}
		if (inWeapon.MeleeDamageType == DamageType.Slashing)
		{
			num2 += inChar.Bonus_ReturnBonusValue(BonusType.SlashingDamage, num);
		}
		else if (inWeapon.MeleeDamageType == DamageType.Blunt)
		{
			num2 += inChar.Bonus_ReturnBonusValue(BonusType.BluntDamage, num);
		}
		num2 += inChar.Bonus_ReturnBonusValue(BonusType.AllDamage, num);
		DamageType damageType = ((inSwingType == H2H_SwingTypes.Stab && inWeapon.MeleeDamageType == DamageType.Slashing) ? DamageType.Piercing : inWeapon.MeleeDamageType);
		if (inType == H2H_HitTypes.Nil)
		{
			inDmgMod = 0.005f;
		}
		else if (inType == H2H_HitTypes.Light)
		{
			inDmgMod *= 0.75f;
		}
		if (amHeavy)
		{
			inDmgMod *= 1.1f;
		}
		else
		{
			inDmgMod *= 0.8f;
		}
		if (inChar.AmFalling())
		{
			// Falling multiplies only the base damage, not the bonus.
			num *= 1.5f;
		}
		num *= inDmgMod;
		num2 *= inDmgMod;
		HitData hitData = new HitData().SetValues(num, inWeapon.MeleePiercing, damageType, inDmgSource, inChar.myTransform.forward, ReturnRangeMod_H2H(inChar, inDmgSource), hitLocation, -inChar.myTransform.forward, inChar.myFaction, inChar, inWeapon);
		hitData.myDamageBonus = num2;
		hitData.noKill = inType == H2H_HitTypes.Light || inType == H2H_HitTypes.Nil;
		hitData.noDamage = inType == H2H_HitTypes.Nil;
		hitData.noStun = inSwingType == H2H_SwingTypes.Whip;
		hitData.amHeavy = amHeavy;
		hitData.amDashAttack = inType == H2H_HitTypes.Charge;
		return hitData;
	}

	public static void Hit_ObjectOrWall(Target_Object inChar, Weapon_Stats thisWeapon, DamageSource inSource, float inRange, bool amHeavy)
	{
		Hit_ObjectOrWall(inChar, thisWeapon, inSource, inRange, 1f, amHeavy);
	}

	/// <summary>
	/// Unarmed reach is cut to 75%. The sphere, 0.6×scale wide at aim height, follows the assigned
	/// melee direction or else the character's forward.
	/// </summary>
	public static void Hit_ObjectOrWall(Target_Object inChar, Weapon_Stats thisWeapon, DamageSource inSource, float inRange, float ragdollImpact, bool amHeavy)
	{
		inRange = ((inSource == DamageSource.Unarmed) ? (inRange * 0.75f) : inRange);
		Vector3 vector = ((bool)inChar.myType_Combatant && inChar.myType_Combatant.MeleePointIsAssigned()) ? inChar.myMeleeDir : inChar.myTransform.forward;
		float radius = inChar.MyScale * 0.6f;
		Vector3 vector2 = inChar.myTransform.position;
		vector2.y = inChar.ReturnAimPoint_Default().position.y;
		if (Physics.SphereCast(vector2, radius, vector, out var hitInfo, inRange, (int)Cam_Main.blockGunInWall | (1 << LayerMask.NameToLayer("Fence"))))
		{
			ApplyWallHit(hitInfo, inChar, thisWeapon, inSource, ignoreWallFail: false, ragdollImpact, playImpactSound: true, amHeavy);
		}
	}

	/// <summary>
	/// Returns true when a wall or rigidbody surface was struck. Attackable objects already hit by
	/// this sweep, or hit successfully now, return false, as does a NoImpactWall. Rigidbodies are
	/// pushed by Lerp(10, 2×damage, 0.5), so damage 20 gives 25 × impact, and they skip the recoil.
	/// </summary>
	public static bool ApplyWallHit(RaycastHit wallHit, Target_Object inAttacker, Weapon_Stats inWeapon, DamageSource inSource, bool ignoreWallFail, float ragdollImpact, bool playImpactSound, bool amHeavy)
	{
		if (wallHit.transform.tag == "AttackableObject")
		{
			TargetLink component = wallHit.transform.GetComponent<TargetLink>();
			if ((bool)component)
			{
				if (WeaponSweepTracker.TargetAlreadyHit(inAttacker, component.myLinkedSource.transform, inWeapon))
				{
					return false;
				}
				HitData hitData = GenerateHitData_H2H(inAttacker, wallHit.point, 1f, inSource, inWeapon, inAttacker.inMeleeHeavy, H2H_HitTypes.Default, H2H_SwingTypes.Default);
				if (component.Contact(hitData))
				{
					WeaponSweepTracker.HitTarget(inAttacker, component.myLinkedSource.transform, inWeapon);
					if ((bool)inAttacker.myType_Combatant)
					{
						inAttacker.myType_Combatant.MeleeSnapPointReset();
						inAttacker.ApplySuddenVelocityToCharacter(-inAttacker.myTransform.forward * 3f);
						if (inWeapon.LinkedHeld.heldHand <= 1)
						{
							Combat_CharacterHit.ApplyMeleeSwingBounce(inAttacker.myType_Combatant, inWeapon, 0.5f);
						}
					}
					inWeapon.HitSurface(wallHit.point, wallHit.normal, inAttacker, inAttacker.myRoom, false, false, inAttacker.inMeleeHeavy);
					return false;
				}
			}
		}
		if ((bool)wallHit.rigidbody)
		{
			Toy_Main.ApplyRigidbodyHit(wallHit.rigidbody, -wallHit.normal * Mathf.Lerp(10f, inWeapon.MeleeDamage * 2f, 0.5f) * ragdollImpact, wallHit.point);
			if (playImpactSound)
			{
				Weapon_Stats.PlaySound(inWeapon, amHeavy ? WeaponSounds.Swing : WeaponSounds.SwingLight);
			}
			ignoreWallFail = true;
			inSource = DamageSource.Unarmed;
		}
		else if (wallHit.collider.tag == "NoImpactWall")
		{
			return false;
		}
		inWeapon.HitSurface(wallHit.point, wallHit.normal, inAttacker, inAttacker.myRoom, playImpactSound, playImpactSound, inAttacker.inMeleeHeavy);
		// Wall recoil: swing bounce for held hands, a push back of 5 divided by scale, and camera
		// shake for players of damage/3 + 5.
		if (!ignoreWallFail && (bool)inAttacker.myType_Combatant)
		{
			if (inWeapon.LinkedHeld.heldHand <= 1)
			{
				Combat_CharacterHit.ApplyMeleeSwingBounce(inAttacker.myType_Combatant, inWeapon, 0.75f);
			}
			inAttacker.ApplySuddenVelocityToCharacter(-inAttacker.myTransform.forward * 5f / inAttacker.MyScale);
			inAttacker.myType_Combatant.MeleeSnapPointReset();
			if (inAttacker.amPlayer)
			{
				Cam_Main.CamShake(inWeapon.MeleeDamage / 3f + 5f, playerCentric: true);
			}
		}
		return true;
	}

	/// <summary>
	/// Critical when any pairing holds: melee with click timing and CritSwing, unarmed with timing
	/// and CritPunch, the source with value 0 and CriticalShot, or Thrown with DeadlyThrow. A
	/// missing character never crits.
	/// </summary>
	public static bool ReturnCriticalHit(Combatant_Base inChar, DamageSource inDmgSource)
	{
		if ((bool)inChar)
		{
			if (inDmgSource != DamageSource.Melee || !ReturnIsCriticalHitTiming(inChar) || !Stats_Manager.HaveSkill(inChar, SkillsList.CritSwing))
			{
				if (inDmgSource != DamageSource.Unarmed || !ReturnIsCriticalHitTiming(inChar) || !Stats_Manager.HaveSkill(inChar, SkillsList.CritPunch))
				{
					if (inDmgSource != 0 || !Stats_Manager.HaveSkill(inChar, SkillsList.CriticalShot))
					{
						if (inDmgSource == DamageSource.Thrown)
						{
							return Stats_Manager.HaveSkill(inChar, SkillsList.DeadlyThrow);
						}
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}

	public static bool ReturnIsCriticalHitTiming(Combatant_Base inChar)
	{
		return PriteVan.ScaledTimerFrameNotReached(inChar.myFrame_LastClickMelee, timing_CriticalHit);
	}

	/// <summary>
	/// Only the first click during Melee stamps the window; later clicks keep it until
	/// BeginAttackAnimation resets it to -1.
	/// </summary>
	public static void CheckAndEnableCritHitClick(Combatant_Base inChar)
	{
		if (inChar.myState == StateList.Melee && inChar.myFrame_LastClickMelee == -1f)
		{
			inChar.myFrame_LastClickMelee = Game_Manager.timeInSceneScaled;
		}
	}

	public static void ResetMeleeAttack(Target_Object inChar)
	{
		inChar.EndMeleeAttack_Between();
	}

	public static void EndMeleeAttack(Target_Object inChar)
	{
		inChar.EndMeleeAttack_Between();
		inChar.EndMeleeAttack_Finished();
	}

	public static void ClearMeleeComboLock(Combatant_Base inChar)
	{
		inChar.myAnimator.myAnim.ResetTrigger("Melee_Attack");
		inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackL");
		inChar.myAnimator.myAnim.ResetTrigger("Melee_AttackH");
		inChar.nextMeleeAttackLockedIn = false;
	}

	public static void CheckedMeleeHit(Target_Object inChar)
	{
		inChar.justMeleeAttacked = false;
		inChar.inMeleeFollowthrough = true;
	}

	/// <summary>
	/// Melee and Grapple always pass; Stun or a synch partner pass only outside an animator
	/// transition.
	/// </summary>
	public static bool ReturnMecanimMeleeSucceedConditions(Target_Object inChar)
	{
		if (inChar.myState != StateList.Melee && inChar.myState != StateList.Grapple && ((inChar.myState != StateList.Stun && !inChar.synchPartner) || !Anim_EventHandler.NotInTransition(inChar)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Negative counts are ignored; zero still reaches Hit.
	/// </summary>
	public static void ComboHit(Combatant_Base inChar, bool inCrit, int inHitsAdded = 1)
	{
		if (inHitsAdded >= 0)
		{
			inChar.currentCombo.Hit(inHitsAdded, inCrit);
		}
	}

	public static void CheckForAttackFlashVsPlayer(Target_Object inChar)
	{
		CheckForAttackFlashVsPlayer(inChar, AttackFlashColor, 1);
	}

	/// <summary>
	/// Warnings never show on Madness or with the HUD locked, and only when the attacker's kill
	/// target is a player.
	/// </summary>
	public static void CheckForAttackFlashVsPlayer(Target_Object inChar, Color inColor, int flashTimes = 1)
	{
		if (Stage_Manager.currentDifficulty == GameDifficulty.Madness || UI_Game.HudLocked())
		{
			return;
		}
		if ((bool)inChar.myController.myKillTarget && inChar.myController.myKillTarget.amPlayer)
		{
			inChar.FlashColor(inColor, 20f, flashTimes);
		}
	}

	public static void DangerAttackFlash(Mobile_Object inObj)
	{
		if (Stage_Manager.currentDifficulty != GameDifficulty.Madness && !UI_Game.HudLocked())
		{
			inObj.FlashColor(Color.red / 1.5f, 20f, 4f);
		}
	}

	/// <summary>
	/// For each hand's non-melee IK weapon, while in Base or Cover without a grab, the gun is
	/// raised or lowered to keep it out of walls. A relaxed, unseen or repository-using character
	/// simply holds it Up.
	/// </summary>
	public static void ManageGunInWall(Combatant_Base inChar)
	{
		if (!inChar.myType_Character || inChar.myType_Character.myGrabPurpose != 0 || (inChar.myState != StateList.Base && inChar.myState != StateList.Cover))
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			if (!inChar.ReturnUsedWeapon(i).LinkedHeld.ReturnAmMeleeOrThrown() && inChar.ReturnUsedWeapon(i).LinkedHeld.myAnimator.ReturnIsIK())
			{
				thisWeapon_ForChecks = inChar.ReturnHeld_Item(i);
				if (!inChar.seenByCamera || (bool)inChar.currentRepository || (!thisWeapon_ForChecks.leanBackWield && !inChar.amAiming && !inChar.amCombatIdle && ((inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware && !inChar.amPlayer) || inChar.myState == StateList.Cover || (PriteVan.ScaledTimeSinceFrame(inChar.myFrame_LastCommandReceived) > 60f && (bool)inChar.myRoom && inChar.myAnimator.moveSpeed <= 0.25f && !inChar.HaveEnemiesInRoom()))))
				{
					SetWeaponAnimValues(thisWeapon_ForChecks, Item_AnimController.GunAimHeight.Up, Vector3.zero, Item_AnimController.defaultSnapSpeed * 0.5f);
					continue;
				}
				// The cast starts at shoulder height, offset right for hand 0 and left for hand 1
				// by 0.5×scale, and reaches scale plus 0.75 of the weapon length.
				Vector3 origin = inChar.myTransform.position + (Vector3.up + inChar.myTransform.right * 0.5f * (float)(i * -2 + 1)) * inChar.MyScale;
				float num = inChar.MyScale + thisWeapon_ForChecks.myStats.Length_Melee * 0.75f;
				Ray ray = new Ray(origin, inChar.aim_Final - inChar.myTransform.position);
				if (inChar.pathLock != Pathfind_Main.PathLock.Locked && Physics.SphereCast(ray, 0.15f, num, Cam_Main.blockGunInWall))
				{
					// A second cast from above the character's top point decides between raising
					// the gun High over the obstacle and pointing it Up when that is blocked too
					// or the character is out of cover.
					ray.origin = new Vector3(ray.origin.x, inChar.myAnimator.ReturnTopPoint().position.y + 0.2f, ray.origin.z);
					if (!inChar.myCoverPoint && Physics.SphereCast(ray, 0.15f, num, Cam_Main.blockGunInWall))
					{
						SetWeaponAnimValues(thisWeapon_ForChecks, Item_AnimController.GunAimHeight.Up, Vector3.zero, Item_AnimController.defaultSnapSpeed);
					}
					else
					{
						SetWeaponAnimValues(thisWeapon_ForChecks, Item_AnimController.GunAimHeight.High, Vector3.up * (inChar.myAnimator.ReturnTopPoint().position.y - thisWeapon_ForChecks.myAnimator.mySnapObject.position.y), Item_AnimController.defaultSnapSpeed);
					}
				}
				else
				{
					if (thisWeapon_ForChecks.myAnimator.myAimHeight != 0)
					{
						thisWeapon_ForChecks.myAnimator.EscalateSpeedWhenClose();
					}
					SetWeaponAnimValues(thisWeapon_ForChecks, Item_AnimController.GunAimHeight.Normal, Vector3.zero);
				}
			}
		}
	}

	/// <summary>
	/// applyAimUp runs only on a change so the transition is not restarted every frame.
	/// </summary>
	private static void SetWeaponAnimValues(Item_Held inWeapon, Item_AnimController.GunAimHeight inAimHeight, Vector3 aimOverCover)
	{
		inWeapon.myAnimator.applyAimMod(aimOverCover);
		if (inWeapon.myAnimator.myAimHeight != inAimHeight)
		{
			inWeapon.myAnimator.applyAimUp(inAimHeight);
		}
	}

	private static void SetWeaponAnimValues(Item_Held inWeapon, Item_AnimController.GunAimHeight inAimHeight, Vector3 aimOverCover, float inSpeed)
	{
		inWeapon.myAnimator.SetMySpeed(inSpeed);
		SetWeaponAnimValues(inWeapon, inAimHeight, aimOverCover);
	}

	/// <summary>
	/// Frontal cover protects when the hit direction opposes the cover's forward by a dot below
	/// -0.7.
	/// </summary>
	public static bool ReturnCoverProtectingMe(Combatant_Base inChar, Vector3 inHitDir)
	{
		if (inChar.myState == StateList.Cover && (bool)inChar.myCoverPoint && inChar.myCoverPoint.myCover.UserInvincibleFromFront && Vector3.Dot(inHitDir, inChar.myCoverPoint.myTransform.forward) < -0.7f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The range modifier is capped at 2: 0 gives ×1, 1 gives ×0.75, 2 or more gives ×0.5. Damage
	/// is then divided by the TacDefense bonus, and fast movement with the bonus takes 25% off.
	/// Example: 20 at range 1 with defense 1.25 gives 12.
	/// </summary>
	public static float CalculateTacDamage(Combatant_Base inChar, int inRangeMod, bool checkMovingTarget, float inTacDmg)
	{
		inRangeMod = Mathf.Min(2, inRangeMod);
		inTacDmg *= 1f - 0.25f * (float)inRangeMod;
		inTacDmg /= Bonus_Manager.ReturnValueWithBonus(inChar, BonusType.TacDefense, 1f);
		if (checkMovingTarget && inChar.am_MovingTacBarBonus && (bool)inChar.myRigidbody && inChar.myRigidbody.velocity.sqrMagnitude > 2f)
		{
			inTacDmg *= 0.75f;
		}
		return inTacDmg;
	}

	public static void HitTacBar(Combatant_Base inChar, int inRangeMod, bool amImmediate, float inTacDmg)
	{
		HitTacBar(inChar, amImmediate, CalculateTacDamage(inChar, inRangeMod, !amImmediate, inTacDmg));
	}

	/// <summary>
	/// An empty bar ignores the hit. Immediate hits subtract now; delayed ones raise myTacTrauma to
	/// at least its old value plus 1 and to 1.5 times the damage, and stamp the hit time.
	/// </summary>
	public static void HitTacBar(Combatant_Base inChar, bool amImmediate, float inTacDmg)
	{
		if (inChar.MyTacBar <= 0f)
		{
			return;
		}
		inChar.HitTacBar();
		if (amImmediate)
		{
			SetTacBar(inChar, 0f - inTacDmg);
		}
		else
		{
			inChar.myTacTrauma = Mathf.Max(inChar.myTacTrauma + 1f, inTacDmg * 1.5f);
			inChar.myFrame_TacbarHit = Game_Manager.timeInSceneScaled;
		}
		if (!Stats_Manager.HaveSkill(inChar, SkillsList.Unwavering))
		{
			inChar.ApplyRecoil(50f);
		}
	}

	public static void SetTacBar(Combatant_Base inChar, float inChange)
	{
		inChar.myData.myTacbar = Mathf.Clamp(inChar.myData.myTacbar + inChange, 0f, inChar.myData.myTacbarMax);
	}

	/// <summary>
	/// Delayed hits do not lower the bar here, so dizziness follows only if the bar is already
	/// empty: damage 2 gives 180 frames.
	/// </summary>
	public static void ApplyDamageType_Stun(Combatant_Base inChar, float inDmg, float buffMult)
	{
		HitTacBar(inChar, 1, amImmediate: false, inDmg * 1f);
		if (inChar.myData.myTacbar <= 0f)
		{
			inChar.MakeDizzy(120f + 30f * inDmg);
		}
	}

	public static void RegenTac_Percent(Combatant_Base inChar, float inPercent)
	{
		RegenTac(inChar, inPercent * inChar.myData.myTacbarMax, ignoreSkills: true);
	}

	public static void RegenTac(Combatant_Base inChar, float inValue)
	{
		RegenTac(inChar, inValue, ignoreSkills: false);
	}

	/// <summary>
	/// A full bar is left alone; otherwise the regen attribute scales the value unless told to
	/// ignore skills, and the bar is clamped to its maximum.
	/// </summary>
	private static void RegenTac(Combatant_Base inChar, float inValue, bool ignoreSkills)
	{
		if (inChar.myData.myTacbar != inChar.myData.myTacbarMax)
		{
			inChar.HitTacBar();
			if (!ignoreSkills)
			{
				inValue *= Stats_Manager.ReturnAttributeActionCalc(inChar, Stats_Manager.AttributeAction.TacBarRegen);
			}
			SetTacBar(inChar, inValue);
		}
	}

	public static int CalculateTacLevelAfterPenetration(Combatant_Base inTarget, HitData inHit)
	{
		return CalculateTacLevelAfterPenetration(inTarget: inTarget, inAttacker: inHit.mySource, inRangeMod: inHit.myRangeMod, inSource: inHit.myDamageSource, inType: inHit.myDamageType, inDir: inHit.myDir);
	}

	/// <summary>
	/// Counts the target's tac levels, capped at MaxTacbarSkill and set to 1 when the bar is empty,
	/// then subtracts downgrades one for one. TacSprint gives a negative downgrade, which adds
	/// nothing. Example: subskill 2 against a sweet-spot melee hit from behind leaves 0.
	/// </summary>
	public static int CalculateTacLevelAfterPenetration(Combatant_Base inTarget, Target_Object inAttacker, int inRangeMod, DamageSource inSource, DamageType inType, Vector3 inDir)
	{
		int num = Mathf.Min(inTarget.subSkill_TacBar, MaxTacbarSkill);
		int num2 = 0;
		if (inTarget.myData.myTacbar == 0f)
		{
			num = 1;
		}
		if (inTarget.amSprinting && Stats_Manager.HaveSkill(inTarget, SkillsList.TacSprint))
		{
			num2--;
		}
		// Sweet spots need range modifier 0 or less and a hazard or sweet-spot attacker; Operative
		// adds a second step.
		if (num2 < num && inRangeMod <= 0 && (inSource == DamageSource.Hazard || (bool)inAttacker && inAttacker.can_SweetSpot))
		{
			num2++;
			if ((bool)inAttacker && inAttacker.HaveSpecialTrait(SkillsList.Operative))
			{
				num2++;
			}
		}
		num2 += inTarget.myData.myEncumbrance_DowngradeLevels;
		if (num2 < num && Buffs_Manager.HasBuff(inTarget, Buffs_Manager.BuffEffects.Dizzied))
		{
			num2++;
		}
		// Ragdolls, finishers and attacks travelling along the target's aim direction each
		// downgrade once.
		if (num2 < num && (bool)inAttacker && (inTarget.amRagdoll || inAttacker.inMeleeFinisher || (!inTarget.amSynched && Vector3.Dot(inDir, inTarget.aim_Intended - inTarget.myTransform.position) > 0f)))
		{
			num2++;
		}
		// Only positive downgrades cancel levels; the result never drops below 0.
		while (num > 0 && num2 > 0)
		{
			num--;
			num2--;
		}
		return num;
	}
}
