/*
 * Animator state behaviour that keeps an automaton's state in step with its animator. Entering a
 * state tagged Base ends any action. Entering a new state while in melee resets the melee attack.
 */
using UnityEngine;

public class Mec_Automaton_Default : Mec_Target_Default {

	protected Automaton_Base myAutomaton;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(!myAutomaton)
		{
			myAutomaton = animator.GetComponent<Automaton_Base>();   
		}
		if(stateInfo.IsTag("Base"))
		{
			if(myAutomaton.myState != StateList.Base)
			{
				// This check must come before SetState, which overwrites the Melee state it tests.
				if (myAutomaton.myState == StateList.Melee)
				{
					Combat_Manager.EndMeleeAttack(myAutomaton);
				}
				myAutomaton.SetState(StateList.Base);
				myAutomaton.EndAction();
			}
		}
		if(myAutomaton.myState == StateList.Melee && prevStateHash != stateInfo.fullPathHash)
		{
			Combat_Manager.ResetMeleeAttack(myAutomaton);
		}

		prevStateHash = stateInfo.fullPathHash;
	}
}
