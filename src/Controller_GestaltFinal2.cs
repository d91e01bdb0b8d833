/*
 * Drives the final Gestalt boss AI each tick that the boss is in its Base state. It moves from the
 * Start phase to Combat once the body is ready, paces it left and right between the outer
 * PhasePoints1 markers, and picks attacks from a refilling bag after a cooldown that shortens with
 * myAdvancement. It also sends the player's squadmates at the boss and refills empty, closed
 * JebWeapons lockers while fewer than four ranged items are in the room.
 */
using System.Collections.Generic;
using UnityEngine;

public class Controller_GestaltFinal2 : Controller_Automaton
{
	public enum GestaltPhases
	{
		Start,
		Combat,
		SomePhase
	}

	/// <summary>
	/// A bag of attack ids emptied one draw at a time; duplicates weight the draw, so the fireball
	/// (0) sits in it twice.
	/// </summary>
	private List<int> attacksPossible = new List<int>();
	/// <summary>
	/// -999 means no attack yet, which forces the first attack to be a fireball.
	/// </summary>
	private int lastAttack = -999;
	/// <summary>
	/// Edge push: 1 heads right, -1 heads left, 0 lets the boss wander.
	/// </summary>
	private int goDir;

	public override void Init()
	{
		base.Init();
	}

	public override void SetConnection(Automaton_Base inAutomaton)
	{
		base.SetConnection(inAutomaton);
		SetPhase(GestaltPhases.Start);
	}

	protected override void RunPhasesAdvancement()
	{
		// Both Start and SomePhase return to Combat once the body is back in Base state.
		if (IsPhase(GestaltPhases.Start) && myOwner.myState == StateList.Base)
		{
			SetPhase(GestaltPhases.Combat);
		}
		else if (IsPhase(GestaltPhases.SomePhase) && myOwner.myState == StateList.Base)
		{
			SetPhase(GestaltPhases.Combat);
		}
	}

	public override void RunController()
	{
		base.RunController();
		// Also waits out the first 180 scaled frames after spawning while a cutscene is playing.
		if (CheckCancelRunControls() || myAutomaton.myState != StateList.Base || (PriteVan.ScaledTimerFrameNotReached(myOwner.myFrame_Born, 180f) && (bool)Cutscene.Cutscene_Instance.currentCutscene))
		{
			return;
		}
		RunPhasesAdvancement();
		if (!IsPhase(GestaltPhases.Combat))
		{
			return;
		}
		if (!myKillTarget)
		{
			AI_Manager.SetKillTarget(this, ((bool)Controller_Base.PlayerOne) ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(myOwner, (myAutomaton as Automaton_GestaltFinal2).PlayVoiceFrom.position, 150f, Combat_Manager.TargetType.Foe));
		}
		myOwner.myAnimator.NoHeadLookAtTarget = false;
		// Within 5 units of the left marker it heads right; near the right marker it turns back
		// only if it is already moving right.
		if (myOwner.myTransform.position.x < myAutomaton.PhasePoints1[0].myPosition.x + 5f)
		{
			goDir = 1;
		}
		else if (myOwner.myTransform.position.x > myAutomaton.PhasePoints1[2].myPosition.x - 5f && myOwner.myControllerDirection.x > 0f)
		{
			goDir = -1;
		}
		// Changes direction when idle, at random (0.0025 * timeScaled * (advancement + 1) per
		// tick), or when moving against the edge push; goDir is then cleared.
		if (myOwner.myControllerDirection == Vector3.zero || PriteVan.RandomChance(0.0025f * Game_Manager.timeScaled * (float)(myAdvancement + 1)) || (goDir == 1 && myOwner.myControllerDirection.x < 0f) || (goDir == -1 && myOwner.myControllerDirection.x > 0f))
		{
			if (goDir == 1)
			{
				myOwner.myControllerDirection = Vector3.right;
			}
			else if (goDir == -1)
			{
				myOwner.myControllerDirection = Vector3.left;
			}
			else
			{
				myOwner.myControllerDirection = (float)(PriteVan.RandomChance(0.5f) ? (-1) : 1) * myOwner.myTransform.right;
			}
			goDir = 0;
		}
		// Waits 180 - 60 * advancement scaled frames after entering Base state: 180, then 120,
		// then 60.
		if (!PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastBaseState, 180 - myAdvancement * 60))
		{
			return;
		}
		// The chance grows with time since the last decision: 500 scaled frames gives 50%.
		if (PriteVan.RandomChance(PriteVan.ScaledTimeSinceFrame(myFrame_LastDecision) / 1000f))
		{
			if (attacksPossible.Count == 0)
			{
				// The bag refills with fireball twice and beam once, plus dive and hand attacks
				// after the first lost corpus.
				attacksPossible = new List<int> { 0, 0, 1 };
				if (myAdvancement >= 1)
				{
					attacksPossible.Add(2);
				}
				if (myAdvancement >= 1)
				{
					attacksPossible.Add(3);
				}
			}
			int num = ((lastAttack == -999) ? 0 : PriteVan.RandomElement(attacksPossible.FindAll((int o) => o != lastAttack)));
			attacksPossible.Remove(num);
			// A fireball is recorded as -1, so the filter never excludes 0; fireballs can repeat,
			// but other attacks never come twice in a row.
			lastAttack = ((num == 0) ? (-1) : num);
			switch (num)
			{
			case 0:
				// The fireball animation is numbered advancement + 1, kept between 1 and 3.
				myOwner.myAnimator.SetLayerAnimationFade("Fireball" + Mathf.Clamp(myAdvancement + 1, 1, 3), 0.1f);
				AI_Manager.SetKillTarget(this, ((bool)Controller_Base.PlayerOne && !Controller_Base.PlayerOne.AmDead()) ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(myOwner, (myOwner as Automaton_GestaltFinal2).PlayVoiceFrom.position, 150f, Combat_Manager.TargetType.Foe));
				myOwner.myAnimator.NoHeadLookAtTarget = false;
				break;
			case 1:
				myOwner.myAnimator.SetLayerAnimationFade("Attack_Beam");
				break;
			case 2:
				myOwner.myAnimator.SetLayerAnimationFade("Dive");
				myOwner.MakeUnbreakable();
				(myOwner as Automaton_GestaltFinal2).WingsDisabled = true;
				myOwner.myAnimator.NoHeadLookAtTarget = true;
				break;
			default:
				myOwner.myAnimator.SetLayerAnimationFade("AttackHand", 0.075f);
				break;
			}
			myOwner.SetState(StateList.Melee);
			// Stored as the current scaled frame, which the check above measures time since.
			myFrame_LastDecision = Game_Manager.timeInSceneScaled;
		}
		else if (PriteVan.RandomChance(0.1f * Game_Manager.timeScaled))
		{
			myOwner.myAnimator.SetLayerAnimationFade("FullMove" + ((!(myOwner.myTransform.position.x < myAutomaton.PhasePoints1[1].myPosition.x)) ? "L" : "R"), 0.075f);
			myOwner.SetState(StateList.Stun);
		}
		// Runs on every tick that gets past the attack cooldown, whether or not an attack was
		// chosen: every non-player squadmate targets the boss, goes to combat alert and swaps away
		// from a held melee item when AI_OneShots.SwapSafety allows.
		foreach (Combatant_Base item in Squad_Main.playerSquad.ReturnSquadmateSprites())
		{
			if (item.amPlayer)
			{
				continue;
			}
			AI_Manager.SetKillTarget(item.myController, myOwner);
			if (item.myController.myAlertStatus != AI_Wakeup.AlertStatus.Combat)
			{
				Controller_Base.SetAlertStatus(item.myController, AI_Wakeup.AlertStatus.Combat);
			}
			item.myController.engageSeenTarget = (item.myController.targetInSights = true);
			if (item.AmHoldItem(0) && item.ReturnHeld_Item(0).amMelee && AI_OneShots.SwapSafety(item.myController as Controller_NPC))
			{
				item.AttemptSwapProcess();
			}
		}
		// Lockers are only refilled while the room holds fewer than four ranged items.
		if (myOwner.myRoom.listRanged.Count >= 4)
		{
			return;
		}
		for (int i = 0; i < (myOwner as Automaton_GestaltFinal2).JebWeapons.Count; i++)
		{
			if (!(myOwner as Automaton_GestaltFinal2).JebWeapons[i].LockerContainsItems() && !(myOwner as Automaton_GestaltFinal2).JebWeapons[i].ReturnLockerOpen())
			{
				(myOwner as Automaton_GestaltFinal2).JebWeapons[i].RespawnContents();
				(myOwner as Automaton_GestaltFinal2).JebWeapons[i].OpenLockerInteractive();
			}
		}
	}
}
