/*
 * Shifts the object by a local offset on start, then, if it has a Rigidbody, sets its velocity
 * from world, local and random force plus a random spin.
 */
using UnityEngine;


public class Debris_ForceGenerator : MonoBehaviour
{
	public Vector3 StartPositionLocal;
	public Vector3 LocalForce;
	public Vector3 WorldForce;

	public float RandomForce;
	public float RandomSpin;
	

	void Start ()
	{
		transform.position += transform.TransformVector(StartPositionLocal);

		Rigidbody myRiggu = GetComponent<Rigidbody>();
		if (!myRiggu) return;
		myRiggu.velocity = WorldForce + transform.TransformVector(LocalForce) + PriteVan.randVect(RandomForce);
		myRiggu.angularVelocity = PriteVan.randVect(10 * RandomSpin);
	}
}
