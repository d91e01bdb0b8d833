/*
 * At start it turns this object to face the body held by the final fixed joint, then releases that
 * joint. It zeroes the anchor, moves the joint's rigidbody onto that body's position and
 * reconnects, so the chain's end snaps onto its target.
 */
using UnityEngine;
using UnityEngine.UI;

public class Deet_JointChain : MonoBehaviour
	{
    Rigidbody prevBody;
	[Header ("Set the last Joint's FIXED connection")]
	[Header ("We'll snap him to that object!")]
	public FixedJoint FinalJoint;

    void Start ()
		{
		transform.forward = FinalJoint.connectedBody.position - transform.position;
        prevBody = FinalJoint.connectedBody;
		FinalJoint.connectedBody = null;
		FinalJoint.autoConfigureConnectedAnchor = false;
		FinalJoint.connectedAnchor = Vector3.zero;
		FinalJoint.GetComponent<Rigidbody>().MovePosition(prevBody.transform.position);
		FinalJoint.connectedBody = prevBody;
		}
	}
