/*
 * Calls the climb component's mantle routine whenever the animator enters a Mantle-tagged state.
 */
using UnityEngine;

public class Mec_PreBuilt_Gestalt_Climb : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsTag("Mantle"))
        {
            animator.GetComponent<Toggleable_Unique_GestaltClimb>().MantleAnim();
        }
    }
}
