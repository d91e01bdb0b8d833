using UnityEngine;

/// <summary>
/// A driver action that moves its own object, through its Rigidbody when it has one and through its
/// transform otherwise.
/// </summary>
public abstract class DriverAction_PHYSICS : DriverAction
{
	public enum ActiveWhen
	{
		HaveDriver,
		Always
	}

	public enum AxisTypes
	{
		Global,
		Mine,
		Parent
	}

	public ActiveWhen AmActiveWhen;
	public float Speed = 1f;

	public Transform MyTransform { get; private set; }
	public Rigidbody MyRigidbody { get; private set; }

	protected override void Init()
	{
		base.Init();
		MyTransform = transform;
		MyRigidbody = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Always runs regardless; HaveDriver runs only while the vessel or automaton has a driver card.
	/// </summary>
	public bool GetAmActive()
	{
		switch (AmActiveWhen)
		{
			case ActiveWhen.Always: return true;
			default: return LinkedDriver != null;
		}
	}
}
