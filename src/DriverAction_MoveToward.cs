/*
 * Moves toward a target point: a dynamic Rigidbody gets velocity of size Speed, anything else
 * takes a MoveTowards step capped at Speed times the timestep.
 */
using UnityEngine;


public class DriverAction_MoveToward : DriverAction_TARGETED
{
	protected override void TargetAction(Vector3 inPos)
	{
		Vector3 moveDir = inPos - MyTransform.position;
		// Within about 0.03 units, the square root of 0.001, it stops, so normalized never sees a
		// near-zero vector.
		if (moveDir.sqrMagnitude < 0.001f)
			return;
		if (RigidbodyUseForces)
		{
			if (AdditiveForce)
				MyRigidbody.velocity += moveDir.normalized * Speed;
			else
				MyRigidbody.velocity = moveDir.normalized * Speed;
		}
		else
		{
			Vector3 pos = Vector3.MoveTowards(MyTransform.position, inPos, Speed * Time.fixedDeltaTime);
			if (MyRigidbody)		// Does not use force if Kinematic. Commandeered when Combat is off.
				MyRigidbody.MovePosition(pos);
			else
				MyTransform.position = pos;
		}
    }
}
