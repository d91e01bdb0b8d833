/*
 * Turns around the given axis, through angular velocity on a dynamic Rigidbody or a fixed rotation
 * step otherwise.
 */
using UnityEngine;

public class DriverAction_RotateAxis : DriverAction_AXIS
{
    private void Reset()
    {
        // New components default to spinning around up.
        Axis = Vector3.up;
    }

    protected override void AxisAction(Vector3 inAxis)
    {
		if(RigidbodyUseForces)
		{
			if (AdditiveForce)
				MyRigidbody.angularVelocity += inAxis * Speed;
			else
				MyRigidbody.angularVelocity = inAxis * Speed;
		}
		else
		{
			// The kinematic path turns Speed × fixedDeltaTime × 10 degrees per step; Speed 3 at
			// 0.02 s gives 0.6 degrees.
			Quaternion rotChange = Quaternion.AngleAxis(Speed * Time.fixedDeltaTime * GLOBAL_KINEMATIC_ROTATION_BOOST, inAxis);
			if(MyRigidbody)
				MyRigidbody.MoveRotation(MyRigidbody.rotation * rotChange);
			else
				MyTransform.rotation = MyTransform.rotation * rotChange;
		}
    }
}
