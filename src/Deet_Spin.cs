/*
 * Spins the object at myRotation × 20 degrees per second. Optional ramp-up is capped per axis, and
 * exponential slowdown eases the spin toward zero. Spinning pauses while the camera is in a
 * different room, unless spinOutsideRoom is set.
 */
using UnityEngine;

public class Deet_Spin : MonoBehaviour
{
	public bool spinOutsideRoom;
	public Vector3 myRotation;
	public float startRotation;
	[Range(0, 1)]
	public float slowdown;
	private Rigidbody myRigidbody;
	private Transform myTransform;
	private Quaternion pendingRotation;
	private float pendingFixedTime = -1f;
	[HideInInspector] public bool increaseSpin;
	[HideInInspector] public Vector3 increaseSpinValue;
	Room_Main myRoom;
	// Use this for initialization
	void Start()
	{
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;
		// An initial turn proportional to startRotation, so copies can start at different angles.
		myTransform.Rotate(myRotation * startRotation * 20);
		myRoom = GetComponentInParent<Room_Main>();
    }

	// Update is called once per frame
	void Update()
	{
		if (!spinOutsideRoom && myRoom && Cam_Main.currentRoom != myRoom)
		{
			return;
		}
		if (increaseSpin)
		{
			myRotation.x = Mathf.Min(myRotation.x + increaseSpinValue.x * Game_Manager.timeScaled, 150);
			myRotation.y = Mathf.Min(myRotation.y + increaseSpinValue.y * Game_Manager.timeScaled, 150);
			myRotation.z = Mathf.Min(myRotation.z + increaseSpinValue.z * Game_Manager.timeScaled, 150);
		}
		if (myRigidbody && !myRigidbody.isKinematic)
		{
			// The rigidbody's rotation only changes on a physics step, so several frames can run
			// between steps. Accumulating from the last fixed-time value lets each frame's turn
			// add up instead of overwriting the previous one.
			if (pendingFixedTime != Time.fixedTime)
			{
				pendingRotation = myRigidbody.rotation;
				pendingFixedTime = Time.fixedTime;
			}
			pendingRotation *= Quaternion.Euler(myRotation * Time.deltaTime * 20);
			myRigidbody.MoveRotation(pendingRotation);
		}
		else
		{
			myTransform.Rotate(myRotation * Time.deltaTime * 20);
		}
		// A slowdown of 0 keeps a constant spin; 1 stops it in one frame when timeScaled is 1.
		myRotation = Vector3.Lerp(myRotation, Vector3.zero, slowdown * Game_Manager.timeScaled);
	}

	public void IncreaseSpin(Vector3 inValue)
	{
		increaseSpinValue = inValue;
		increaseSpin = true;
	}
}
