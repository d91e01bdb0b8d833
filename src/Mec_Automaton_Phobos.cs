/*
 * Maps animator state tags to Automaton_Phobos actions. Entering Base, Summon, Dead or Idle starts
 * the fight, raises the shield, drags it to hell or makes it intangible. Exiting HurtToSummon,
 * GotHalo or GotSword ends the matching effect.
 */
using UnityEngine;

public class Mec_Automaton_Phobos : Mec_Automaton_Default
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);

		// Each branch returns, so only the first matching tag in this order is acted on.
		if (stateInfo.IsTag("Base"))
		{
			(this.myAutomaton as Automaton_Phobos).StartFight();
			return;
		}
		if (stateInfo.IsTag("Summon"))
		{
			// Summon puts the automaton back in Base state before the shield goes up.
			this.myAutomaton.SetState(StateList.Base);
			(this.myAutomaton as Automaton_Phobos).SetShield(true);
			return;
		}
		if (stateInfo.IsTag("Dead"))
		{
			(this.myAutomaton as Automaton_Phobos).DragMeToHell();
			return;
		}
		if (stateInfo.IsTag("Idle"))
		{
			(this.myAutomaton as Automaton_Phobos).GoIntangible();
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);

		if (stateInfo.IsTag("HurtToSummon"))
		{
			(this.myAutomaton as Automaton_Phobos).EndHurtFloat();
			return;
		}
		if (stateInfo.IsTag("GotHalo"))
		{
			(this.myAutomaton as Automaton_Phobos).EndHalo();
			return;
		}
		if (stateInfo.IsTag("GotSword"))
		{
			(this.myAutomaton as Automaton_Phobos).EndSwordSummon();
		}
	}
}
