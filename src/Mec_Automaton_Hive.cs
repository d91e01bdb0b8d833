/*
 * Adds hive reactions to animator state changes on top of the default automaton hooks. Entering
 * Base releases the target claim and refreshes the juice meter. If there is no juice and the hive
 * is not already in ChargeUp, it connects a battery, enters ChargeUp and stuns itself. Ranged or
 * React states close the hatch on entry, and exiting them back into Base re-engages in melee.
 */
using System;
using UnityEngine;

public class Mec_Automaton_Hive : Mec_Automaton_Default
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);

		if (stateInfo.IsTag("Base"))
		{
			AI_TargetClaimer.UnclaimMyTarget(this.myAutomaton.myController);
			this.myAutomaton.type_Hive.UpdateJuiceMeter();
			if (!this.myAutomaton.type_Hive.HaveJuice() && !this.myAutomaton.myController.myType_Automaton.IsPhase<Controller_Hive.HivePhases>(Controller_Hive.HivePhases.ChargeUp))
			{
				// The comparer compares b's distance to a's, so the sort is descending by squared
				// distance and index 0 holds the farthest battery.
				this.myAutomaton.type_Hive.myBatteries.Sort((BossInteract_HiveBattery a, BossInteract_HiveBattery b) => (b.myTransform.position - this.myAutomaton.myTransform.position).sqrMagnitude.CompareTo((a.myTransform.position - this.myAutomaton.myTransform.position).sqrMagnitude));
				this.myAutomaton.type_Hive.myConnectedBattery = this.myAutomaton.type_Hive.myBatteries[0];
				this.myAutomaton.myAnimator.SetLayerAnimationFade("Vulnerable", 0, 0.1f);
				this.myAutomaton.myController.myType_Automaton.SetPhase<Controller_Hive.HivePhases>(Controller_Hive.HivePhases.ChargeUp);
				this.myAutomaton.SetState(StateList.Stun);
				this.myAutomaton.PlayVoice(VoiceTypes.Angry);
				this.myAutomaton.type_Hive.Helicopter.Play("On");
			}
			// Layer 1 gets full weight on every Base entry, whether or not charging began.
			animator.SetLayerWeight(1, 1f);
			return;
		}
		if (stateInfo.IsTag("Ranged") || stateInfo.IsTag("React"))
		{
			this.myAutomaton.type_Hive.HatchClose();
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);

		if (stateInfo.IsTag("Ranged") || stateInfo.IsTag("React"))
		{
			if (this.myAutomaton.myState == StateList.Base)
			{
				AI_TargetClaimer.UnclaimMyTarget(this.myAutomaton.myController);
				this.myAutomaton.myController.myType_Automaton.FindTargetAndEngageMelee(false);
			}
		}
	}
}
