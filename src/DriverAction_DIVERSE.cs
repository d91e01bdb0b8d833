using UnityEngine;


public class DriverAction_DIVERSE : DriverAction_PHYSICS
{
    public enum MuteAxes
    {
        NONE,
        X,
        Y,
        Z
    }

    public bool AdditiveForce;      // Do we add force upon force this frame, or are we overwriting previous forces?
    /// <summary>Normally, Kinematic or non-Physics moving objects could be called as well, but without the use of device force, this is very hard to adjust to on this mod's side. Instead, this is the better course of action.</summary>
    public bool RigidbodyUseForces => ForcesAsPhysics && MyRigidbody && !MyRigidbody.isKinematic;
    public bool ForcesAsPhysics = true;         // Enabled by default, since this is how non-Combat objects were built to operate. This is time-saving for us since we're more worried about mods being stable than having full control over how they react to player input.
	/// <summary>
	/// Scales kinematic turning. With Speed 5 and a 0.02 s step, the turn is at most 5 × 0.02 × 10
	/// = 1 degree per step.
	/// </summary>
	protected static float GLOBAL_KINEMATIC_ROTATION_BOOST = 10f;

    /// <summary>
    /// Global leaves the vector unchanged. Mine and Parent treat it as local, and Parent requires a
    /// parent transform.
    /// </summary>
    public Vector3 ReturnAxis(Vector3 inGlobalAxis, AxisTypes inType)
    {        
        switch (inType)
        {
            case AxisTypes.Mine: inGlobalAxis = MyTransform.TransformDirection(inGlobalAxis); break;
            case AxisTypes.Parent: inGlobalAxis = MyTransform.parent.TransformDirection(inGlobalAxis); break;
        }
        return inGlobalAxis;
    }

    public Vector3 ReturnMutedAxis(Vector3 inDir, MuteAxes inAxis)
    {
        Vector3 localAxis = MyTransform.InverseTransformDirection(inDir);
        switch (inAxis)
        {
            case MuteAxes.X: localAxis.x = 0f; break;
            case MuteAxes.Y: localAxis.y = 0f; break;
            case MuteAxes.Z: localAxis.z = 0f; break;
        }
        localAxis = MyTransform.TransformDirection(localAxis);
        
        // If muting leaves a zero vector, such as a direction lying purely along the muted axis,
        // forward is returned so callers never normalize zero.
        return (localAxis.Equals(Vector3.zero)) ? MyTransform.forward : localAxis;
    }

    protected Vector3 SoftenLowMagnitudeAxis(Vector3 inAxis_NotNormalized, float inSoften = 1.25f)
    {
        // Keeps the direction but raises the length to a power. With 1.25, a length of 0.5 becomes
        // about 0.42 and 2 becomes about 2.38, so small corrections are damped.
        inAxis_NotNormalized = Mathf.Pow(inAxis_NotNormalized.magnitude, inSoften) * inAxis_NotNormalized.normalized;
        return inAxis_NotNormalized;
    }

}


public class DriverAction_AXIS : DriverAction_DIVERSE
{
    public Vector3 Axis = Vector3.forward;
    public AxisTypes UseAxis = AxisTypes.Global;    // Define whether our Target Vector will be global, local or relative to our parent object(s).
    public bool NormalizeAxis;

    private void FixedUpdate()
    {
        if (!GetAmActive())
            return;
        Vector3 axisFin = Axis;
        // Without normalizing, the length of Axis scales the effective speed.
        if (NormalizeAxis)
            axisFin.Normalize();
        axisFin = ReturnAxis(axisFin, UseAxis);
        AxisAction(axisFin);
    }

    protected virtual void AxisAction(Vector3 inAxis) {}
}
