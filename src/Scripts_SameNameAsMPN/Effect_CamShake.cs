/*
 * Stores camera shake settings: a re-shake flag, a shake amount that defaults to 10, and a
 * distance-scaling flag. No logic lives here.
 */
using UnityEngine;

namespace Scripts_SameNameAsMPN
{
	public class Effect_CamShake : MonoBehaviour
	{
		[Tooltip("If TRUE, camera will shake every time this script (or the GameObject it's attached to) is reactivated.")]
		public bool StayEnabled;

		public float ShakeAmount = 10f;

		[Tooltip("Does distance from camera affect the amount of shake?")]
		public bool RelativeToCamera = true;
	}
}
