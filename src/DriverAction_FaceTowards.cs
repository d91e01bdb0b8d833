using UnityEngine;

public class DriverAction_FaceTowards : DriverAction_TARGETED
{
    [Tooltip("You can constrain your rotation to \"zero out\" an axis (usually Y). This is functionally like rotating ONLY around that axis. Only works if no Rigidbody assigned to this script.")]
    public MuteAxes MuteLocalAxis;
    [Tooltip("Any value above 0 will limit how far this object can rotate away from its original local rotation, in degrees.")]
    public float MaxAngle;
    private Quaternion localStartRot;

	protected override void Init()
	{
        base.Init();
        // Captured at Start, so MaxAngle is measured from the rotation the object had then.
        localStartRot = MyTransform.localRotation;
	}

	protected override void TargetAction(Vector3 inPos)
	{
		Vector3 newDir = inPos - MyTransform.position;
		Debug.DrawRay(MyTransform.position, newDir, Color.yellow);
        if (MuteLocalAxis != MuteAxes.NONE)
        {
            newDir = ReturnMutedAxis(newDir, MuteLocalAxis);
        }
        newDir.Normalize();
        // For unit vectors the cross product's length is the sine of the angle between them: 90
        // degrees off gives 1 and 30 degrees gives 0.5. Turning slows near the target, and a
        // target directly behind gives zero.
        Vector3 torque = Vector3.Cross(MyTransform.forward, newDir);

        if (RigidbodyUseForces)
		{
			// We use AngularVelocity here instead of Torque, as we found adding torque became too strong as the object tried to face your direction. Velocity keeps this proportional to speed.
			if (torque.sqrMagnitude > 1)
				torque.Normalize();
			if (AdditiveForce)
				MyRigidbody.angularVelocity += torque * Speed;
			else
				MyRigidbody.angularVelocity = torque * Speed;
		}
		else
		{
			// The up vector comes from the parent, so this branch needs a parent transform.
			Quaternion newRot = Quaternion.RotateTowards(MyTransform.rotation, Quaternion.LookRotation(newDir, MyTransform.parent.up), Speed * Time.fixedDeltaTime * GLOBAL_KINEMATIC_ROTATION_BOOST);
			if (MyRigidbody)
				MyRigidbody.MoveRotation(newRot);
			else
				MyTransform.rotation = newRot;
		}
        
        if(MaxAngle > 0)
        {
            float localAngle = Quaternion.Angle(MyTransform.localRotation, localStartRot);
            if(localAngle > MaxAngle)
            {
                // t = MaxAngle / localAngle lands exactly on the limit. For example, a 45 degree
                // limit with the object 60 degrees away gives t = 0.75, which is 45 degrees. This
                // runs after the turn, so it overrides this step's rotation.
                MyTransform.localRotation = Quaternion.Slerp(localStartRot, MyTransform.localRotation, MaxAngle / localAngle);
                if (MyRigidbody)
                    MyRigidbody.angularVelocity = Vector3.zero;             // It REALLY doesn't like holding still, so we have to cancel its angular velocity to repress it from turning anyway.
            }
        }
    }
}
