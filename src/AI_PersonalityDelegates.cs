/*
 * Attack-position functions matching TwoDudes_Vector3. Default and AvoidMelee return the start
 * position, Flank one forward-unit behind the target, Encircle a point beside and past it.
 */
using UnityEngine;

public class AI_PersonalityDelegates
{
	#region Encounter
	public delegate void OneController (Controller_NPC C);

	#endregion

	#region Attack Position
	public delegate Vector3 TwoDudes_Vector3(Vector3 fromPos, Target_Object inTarget);
	
	public static Vector3 FindAttackPosition_Default (Vector3 fromPos, Target_Object inTarget)
	{
		return fromPos;
	}
	
	public static Vector3 FindAttackPosition_Flank (Vector3 fromPos, Target_Object inTarget)
	{
		return inTarget.Position - inTarget.myTransform.forward;
	}
	
	public static Vector3 FindAttackPosition_Encircle (Vector3 fromPos, Target_Object inTarget)
	{
		// Half a unit past the target along the approach and half a unit sideways. If fromPos
		// equals the target's position, the direction is zero and the target's position is
		// returned.
		Vector3 toPos = (inTarget.Position - fromPos).normalized;
		return inTarget.Position + (toPos * 0.5f) + (Vector3.Cross(toPos, Vector3.up) * 0.5f);
	}

	public static Vector3 FindAttackPosition_AvoidMelee (Vector3 fromPos, Target_Object inTarget)
	{
		return fromPos;
	}
	#endregion
}
