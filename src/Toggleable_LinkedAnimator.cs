/*
 * Forwards animation event strings to the linked toggle's LinkedAnimatorEvent.
 */
using UnityEngine;

public class Toggleable_LinkedAnimator : MonoBehaviour
{
    public Toggleable_Main linkedToggle;

    public void RunToggleEvent(string inEvent)
    {
        linkedToggle.LinkedAnimatorEvent(inEvent);
    }
}
