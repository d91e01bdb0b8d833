using UnityEngine;


public class AnimEvents_Interact : MonoBehaviour
{
    // called from Animation Event to cancel animation-used effects
    public void CancelUsed()
    {
        // Looks up Interactive_Main on this GameObject on every event. It does nothing if the
        // component is absent.
        Interactive_Main interactive = gameObject.GetComponent<Interactive_Main>();
        if (interactive && interactive.HaveActivePurpose()) { interactive.ToggleAnimatorBool(false); }
    }

    // allows interactable to temporarily be activated again
    public void ForceAmInteractable()
    {
        Interactive_Main interactive = gameObject.GetComponent<Interactive_Main>();
        // The override flag is set before the animator bool is reset.
        if (interactive && interactive.HaveActivePurpose()) { interactive.forceAllowInteract = true; interactive.ToggleAnimatorBool(false); }
    }

    // called from an interaction animation (if applicable) via its driver
    // completes the animation cycle and allows for a new animation to be used
    public void TriggerMe()
    {
        Interactive_Main interactive = gameObject.GetComponent<Interactive_Main>();
        // Unlike the other two events, this one runs without checking HaveActivePurpose.
        if (interactive) { interactive.InteractionFinished(); }
    }
}
