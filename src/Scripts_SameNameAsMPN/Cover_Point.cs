/*
 * Holds one transform reference for a cover point and no behavior.
 */
using UnityEngine;

namespace Scripts_SameNameAsMPN
{
	public class Cover_Point : MonoBehaviour
	{
		[Tooltip("When shooting from cover, this is where the shooter will snap to while firing.")]
		public Transform LeapOutPoint;
	}
}
