/*
 * Inspector settings for a platform: the transform that holds riders and a characters-only flag.
 * RequireComponent makes Unity add a Rigidbody and a Collider alongside it.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Collider))]
	public class CustomAddon_Platform : SceneObj
	{
		[Tooltip("A GameObject that will hold riders. Scale MUST be (1,1,1). Can be this same object.")]
		public Transform RiderHolder;

		[Header("   !! PLACE ON COLLIDER INSIDE TOGGLABLE!!")]
		[Space(20f)]
		[Tooltip("Disable to allow Items to stick to this platform as well.")]
		public bool CharactersOnly = true;
	}
}
