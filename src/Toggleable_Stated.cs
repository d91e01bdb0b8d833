/*
 * Mirrors an integer state into the animator's myState parameter and feeds layer 0's normalized
 * time back to it each frame. The bool SetState maps active to state 0 and inactive to state 1.
 */
using UnityEngine;

public class Toggleable_Stated : Toggleable_Main
{
	[Header("Advance Through States")]
	public int myState;

	protected override void Init()
	{
		base.Init();
		SetState(myState);
	}

	private void Update()
	{
		myAnimator.SetFloat("normalizedTime", myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		UpdateFunction();
	}

	protected virtual void UpdateFunction()
	{
	}

	[ContextMenu("Set Toggleable State")]
	private void ResetState()
	{
		// Any inspector value other than 0 maps to inactive, so a myState of 2 becomes 1.
		if ((bool)myAnimator && myState != myAnimator.GetInteger("myState"))
		{
			SetState(myState == 0);
		}
	}

	public void SetState(int inState)
	{
		myAnimator.SetInteger("myState", inState);
		myState = inState;
	}

	public override void SetState(bool inActive)
	{
		amUp = inActive;
		myAnimator.SetBool("ToggleMe", inActive);
		if (inActive)
		{
			SetState(0);
		}
		else
		{
			SetState(1);
		}
		SetUpDownActiveObjects(amUp);
	}
}
