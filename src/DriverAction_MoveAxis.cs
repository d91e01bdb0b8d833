/*
 * Moves along the axis handed down by DriverAction_AXIS by setting or adding velocity on a dynamic
 * Rigidbody, or otherwise by stepping position by Speed times the fixed timestep.
 */
using UnityEngine;

public class DriverAction_MoveAxis : DriverAction_AXIS
{
    protected override void AxisAction(Vector3 inAxis)
    {
		if (!GetAmActive())
			return;
		if (RigidbodyUseForces)
		{
			if (AdditiveForce)
				MyRigidbody.velocity += inAxis * Speed;
			else
				MyRigidbody.velocity = inAxis * Speed;
		}
		else
		{
			if (MyRigidbody)
				MyRigidbody.MovePosition(MyRigidbody.position + inAxis * Speed * Time.fixedDeltaTime);
			else
				MyTransform.position = MyTransform.position + inAxis * Speed * Time.fixedDeltaTime;
		}
	}
}
