/*
 * Sets the TriggerSlam trigger whenever the animator enters a Done-tagged state.
 */
using UnityEngine;

public class Mec_PreBuilt_Gestalt_Mine : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsTag("Done"))
        {
            animator.SetTrigger("TriggerSlam");
        }
    }
}
