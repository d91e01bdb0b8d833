using UnityEngine;

public class DriverAction_Stabilizer : DriverAction_DIVERSE
{
    public AxisTypes UseAxis = AxisTypes.Global;    // Define whether our Target Vector will be global, local or relative to our parent object(s).

	private void Reset()
	{
        // Defaults to always active when added in the editor.
        AmActiveWhen = ActiveWhen.Always;
	}

	private void FixedUpdate()
    {
        if (!GetAmActive())
            return;
        Vector3 axisFin = ReturnAxis(Vector3.up, UseAxis);
        StableAction(axisFin);
    }

    /// <summary>Very simple, but surprisingly effective rotation-constraining function. Why didn't I do this years ago?</summary>
    private void StableAction(Vector3 inAxis)
    {
		// Points along the axis that tips up toward inAxis. It is zero once aligned, so the
		// correction fades as the object levels.
		Vector3 torque = Vector3.Cross(MyTransform.up, inAxis);
		if (RigidbodyUseForces)
		{
			torque = Vector3.ProjectOnPlane(torque, MyTransform.up);    // This can get through. Why should the player have to suffer?
			// Damps small tilts more than large ones, which avoids jitter near upright.
			torque = SoftenLowMagnitudeAxis(torque);
			if (AdditiveForce)
				MyRigidbody.angularVelocity += torque * Speed;			
			else
				MyRigidbody.angularVelocity = torque * Speed;
		}
		else
		{
			Vector3 lookDir = transform.forward;
			// The heading is flattened to the world horizontal, so only tilt is corrected and the
			// yaw is kept.
			lookDir.y = 0;
			lookDir.Normalize();
			Quaternion newRot = Quaternion.RotateTowards(MyTransform.rotation, Quaternion.LookRotation(lookDir, inAxis), Speed * Time.fixedDeltaTime * GLOBAL_KINEMATIC_ROTATION_BOOST);
			if (MyRigidbody)
				MyRigidbody.MoveRotation(newRot);
			else
				MyTransform.rotation = newRot;
		}
    }   // This is suprisingly expensive, by the way.
}
