/*
 * Two debris flags, with a Rigidbody and a Collider required on the same object.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Collider))]
	public class Obj_Debris : MonoBehaviour
	{
		public bool ErraticBounce;

		public bool DecayOnRest = true;
	}
}
