/*
 * Runs the default state-enter logic, except on entering a Base-tagged state while the
 * StartFingerBlock animator bool is true.
 */
using UnityEngine;

public class Mec_Automaton_GestaltFinal : Mec_Automaton_Default
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!stateInfo.IsTag("Base") || !animator.GetBool("StartFingerBlock"))
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
		}
	}
}
