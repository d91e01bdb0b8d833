using UnityEngine;

/// <summary>
/// A driver action aimed at the driver card's current target. Nothing happens while there is no
/// target.
/// </summary>
public abstract class DriverAction_TARGETED : DriverAction_DIVERSE
{
	private void FixedUpdate()
	{
		if (!GetAmActive())
			return;
		Target_Object target = LinkedDriver?.CurrentTarget;
		if (!target)
			return;
		TargetAction(target.Position);
	}

	protected virtual void TargetAction(Vector3 inPos) {}
}
