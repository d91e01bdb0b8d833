using UnityEngine;


public class DriverAction_Jump : DriverAction_PHYSICS
{
	public Vector3 Lift = Vector3.zero;

	protected override void Init()
	{
		base.Init();
		// Normalized once at Init, so the Inspector length of Lift is ignored.
		if (Lift != Vector3.zero)
			Lift.Normalize();
	}

	private void FixedUpdate()
	{
		if (Lift != Vector3.zero && !TouchingFloor)
			MyRigidbody.AddForce(Lift * 10 * Time.fixedDeltaTime, ForceMode.VelocityChange);	// For AirTime, this also supports Drivers with one Jump DriverAction and one without.
	}

	private void OnEnable()
	{
		if (!GetAmActive())
			return;
		// The jump fires each time the component is enabled, as an instant world-up velocity of
		// Speed.
		if (MyRigidbody)
			MyRigidbody.AddForce(Vector3.up * Speed, ForceMode.VelocityChange);
	}
}
