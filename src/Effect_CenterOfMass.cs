/*
 * At Start, moves the attached Rigidbody's center of mass to localCenterOfGravity, given in local
 * space.
 */
using UnityEngine;

public class Effect_CenterOfMass : MonoBehaviour {
	public Vector3 localCenterOfGravity = Vector3.zero;
	private Rigidbody myRigidbody;

	// Use this for initialization
	void Start ()
    {
		myRigidbody = gameObject.GetComponent<Rigidbody> ();
		myRigidbody.centerOfMass = localCenterOfGravity;
	}
}
