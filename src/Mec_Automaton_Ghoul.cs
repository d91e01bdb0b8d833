/*
 * Adds ghoul reactions to animator state changes, each after the default automaton handling has
 * run. Entering Hanging and leaving Recovering or Ranged states adjust the ghoul's phase,
 * invincibility and targeting.
 */
using UnityEngine;

public class Mec_Automaton_Ghoul : Mec_Automaton_Default
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);

		if (stateInfo.IsTag("Hanging"))
		{
			// Hanging makes the ghoul vulnerable, and a target that draws enemy attention, again.
			this.myAutomaton.myController.myType_Automaton.SetPhase<Controller_Ghoul.GhoulPhases>(Controller_Ghoul.GhoulPhases.Hang);
			this.myAutomaton.EndInvincible();
            this.myAutomaton.ConsiderForAttack = true;
            this.myAutomaton.AttractEnemyAttention(true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);

		if (stateInfo.IsTag("Recovering"))
		{
			this.myAutomaton.EndInvincible();
			this.myAutomaton.EndUnbreakable();
            this.myAutomaton.ConsiderForAttack = true;
            // The return keeps a Recovering exit from also being handled as a Ranged exit.
            return;
		}
		// Melee re-engagement happens only if leaving the ranged state left the automaton in Base.
		if (stateInfo.IsTag("Ranged") && this.myAutomaton.myState == StateList.Base)
		{
			AI_TargetClaimer.UnclaimMyTarget(this.myAutomaton.myController);
			this.myAutomaton.myController.myType_Automaton.FindTargetAndEngageMelee(false);
		}
	}
}
