/*
 * Replaces the toggle's state change with animator progress. Trigger mode fires TriggerMe or
 * ResetMe. Int mode adds Progress_Value to a running total that wraps past Progress_Value_Max and
 * returns to zero when turned off. Up objects stay active while any progress remains.
 */
using UnityEngine;

public class Toggleable_Progressive : Toggleable_Main 
{
	public enum ProgressType
	{Trigger, Int}

	[Space(20), Header("    PROGRESSIVE HEADER STUFF")]
	public ProgressType myProgressType;
	[Tooltip("For Int ProgressType Only!")] public int Progress_Value; // How much we modify when toggling on
	public int Progress_Value_Max; // Maximum int value possible on our progression
	protected int ProgressTotal;


	// Sets an active state with our progressive type in mind
	public override void SetState(bool inActive)
	{
		// Unlike the base version, this plays no sound and dereferences the animator
		// unconditionally.
		amUp = inActive;

        if (myProgressType == ProgressType.Trigger)
        {
            if (inActive)
            {
                myAnimator.SetTrigger("TriggerMe");
            }
            else
            {
                myAnimator.SetTrigger("ResetMe");
            }
        }
        else if (myProgressType == ProgressType.Int)
        {
            int newProg = 0;
            if (inActive)
            {
                newProg = ProgressTotal + Progress_Value;
                if (newProg > Progress_Value_Max)
                {
                    // With a max of 3 and a step of 2, the total goes 2, then 4 wraps to 1, then
                    // 3, then 5 wraps to 2.
                    newProg -= Progress_Value_Max;
                }
                if (newProg < 0)
                {
                    // A negative step that drops below zero sets the total to the max.
                    newProg = Progress_Value_Max;
                }
            }
            ProgressTotal = newProg;
            myAnimator.SetInteger("Progress", newProg);
        }

        if (!myAnimator.GetCurrentAnimatorStateInfo(0).loop)
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                myAnimator.Play(myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 1);
            }
        }

        // Uses the non-short-circuit OR, so objects count as up when the total is positive or the
        // state is on.
        SetUpDownActiveObjects(ProgressTotal > 0 | inActive);


        ActionComplete = false;
		stateChanged = true;
		myAnimator.Update (0.01f); // Force a new animation frame (Addresses weil player jitter bug)
	}
}
