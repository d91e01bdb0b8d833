/*
 * Holds three facing options: an up vector, a parent-up flag and a back-faces-camera flag. Update
 * is empty, so this component turns nothing.
 */
using UnityEngine;

namespace Scripts_SameNameAsMPN
{
	public class Effect_FaceCamera : MonoBehaviour
	{
		[Tooltip("Which direction is \"Up\" for your effect.")]
		public Vector3 MyUp = Vector3.up;

		[Tooltip("Use the Y value of our parent object when determining \"Up\". Ignores MyUp below.")]
		public bool UseLocalUp;

		[Tooltip("The back of this object will face the camera instead.")]
		public bool InvertForward;

		private void Update()
		{
		}
	}
}
