/*
 * Activating plays LinkedJeb's MakeFire animation from 20 percent before the base toggle runs.
 */
using UnityEngine;

public class Toggleable_Unique_CompHouse : Toggleable_Main
{
	public Char_Background LinkedJeb;

	public override void SetState(bool inActive)
	{
		if (inActive)
		{
			LinkedJeb.myAnimator.Play("MakeFire", 0, 0.2f);
		}
		base.SetState(inActive);
	}
}
