using UnityEngine;

public class Item_SpecialOutfit_ClonePack : MonoBehaviour
{
	public int TotalStates = 4;

	public Animator cloneDisplayAnim;

	public void SetClones( float inPercent )
	{
		// Example: with 4 states, 0.5 gives floor(1.5), which is state 1.
		cloneDisplayAnim.SetInteger( "clones", Mathf.FloorToInt( (TotalStates - 1) * inPercent ) );
	}
}
