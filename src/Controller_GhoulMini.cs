/*
 * Drives the small ghoul through a loop of phases. It starts in Start and switches to Autofire
 * once its owner is in the base state. It moves to MeleeChasing when the autofire phase counter
 * reaches one, and after 1000 scaled frames of chasing it roars and returns to Autofire. Targeting
 * prefers player one, and perches come from active points in the automaton's first phase point
 * list.
 */
using UnityEngine;

public class Controller_GhoulMini : Controller_Ghoul
{
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void SetConnection(Automaton_Base inAutomaton)
	{
		base.SetConnection(inAutomaton);
		SetPhase(GhoulPhases.Start);
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	protected override void RunPhasesAdvancement()
	{
		if (IsPhase(GhoulPhases.Start))
		{
			if (myOwner.myState == StateList.Base)
			{
				SetPhase(GhoulPhases.Autofire);
			}
		}
		else if (IsPhase(GhoulPhases.Autofire))						// Repeat firing
		{
			if (phaseCounter >= 1)
			{
				SetPhase(GhoulPhases.MeleeChasing);
			}
		}
		else if (IsPhase(GhoulPhases.MeleeChasing))		// Player Kill-Lock
		{
			// The two ifs nest without braces, so the timer is checked only while the owner is in
			// the base state.
			if (myOwner.myState == StateList.Base)
			if (PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 1000))
			{
				myOwner.myAnimator.SetLayerAnimation("Roar");
				SetPhase(GhoulPhases.Autofire);
			}
		}
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	protected override void FindPhasePerch()
	{
		// Inactive phase points are filtered out before one is chosen at random.
		SetPhasePerch(PriteVan.RandomElement(myAutomaton.PhasePoints1.FindAll(o => o.isActiveAndEnabled)));
		Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, phasePerch.myPosition, false);
		Pathfind_Main.SetFinalWaypointFacing(myOwner, phasePerch.ReturnForward());
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override bool CheckEngageMelee()
	{
		// Returns true once 90 scaled frames have passed since any attack, or by chance on each
		// call: 0.025 times timeScaled, i.e. 2.5% at a time scale of 1.
		return PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastAnyAttack, 90) || PriteVan.RandomChance(0.025f * Game_Manager.timeScaled);
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override bool FindATarget() // Prefer player one, else the closest target.
	{
		// Fallback order: a living player one with no attackers, then the closest foe with no
		// attackers, then the closest foe at all.
		Target_Object killTarget = (Controller_Base.PlayerOne && !Controller_Base.PlayerOne.AmDead() && Combat_Manager.CheckVsParameter_HasNoAttackers(myOwner, Controller_Base.PlayerOne) ? Controller_Base.PlayerOne : Combat_Manager.ReturnClosestTarget(myOwner, myOwner.Position, Combat_Manager.TargetType.Foe, Combat_Manager.CheckVsParameter_HasNoAttackers) ?? Combat_Manager.ReturnClosestTarget(myOwner, myOwner.Position, Combat_Manager.TargetType.Foe, null));
		if (killTarget)
		{
			// Logs the tagged owner name and the target's claimant count.
			Debug.Log(myOwner.name + " targetting " + killTarget + " (" + killTarget.myTargetClaimer.myClaimants.Count + ")");
		}
		// The result of SetKillTarget is returned even when no target was found and killTarget is
		// null.
		return AI_Manager.SetKillTarget(this, killTarget);
	}
}
