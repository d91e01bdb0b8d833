/*
 * Animation event receiver for an interactive object's Animator. It turns the interactive's
 * animator bool off when the interactive has an active purpose, can force interaction to be
 * allowed, and changes playback speed or restarts the loop.
 */
using UnityEngine;

public class Animator_ActionList : MonoBehaviour
{
    public Interactive_Main myInteractive;
    public Animator myAnimator;
    public Vector2 SpeedRange = Vector2.one;

    public void CancelToggle ()
    {
        if (myInteractive.HaveActivePurpose ())
            myInteractive.ToggleAnimatorBool (false);
    }

    public void ResetLocalRagdoll ()
    {
    }

    public void ForceAmInteractable ()
    {
        if (myInteractive.HaveActivePurpose ())
        {
            myInteractive.forceAllowInteract = true;

            myInteractive.ToggleAnimatorBool (false);
        }
    }

    public void Event_ResetSpeed ()
    {
        // Sets speedMult from the range SpeedRange.x to SpeedRange.y; with the default of (1, 1),
        // both bounds are 1.
        myAnimator.SetFloat ("speedMult", PriteVan.randNum(SpeedRange.x, SpeedRange.y));
    }

    public void Event_RandomReset ()
    {
        // On a random chance, restarts the "Loop" state on layer 0 from its start.
        if (PriteVan.RandomChance (.2f))
            myAnimator.Play ("Loop", 0, 0);
    }
}
