/*
 * Stores a time scale multiplier and a recovery rate, each limited to 0.001 through 1 in the
 * inspector and defaulting to 0.25 and 0.05.
 */
using System;
using UnityEngine;

namespace Scripts_SameNameAsMPN
{
	public class Effect_SlowMo : MonoBehaviour
	{
		[Tooltip("Multiplier for TimeScale (0.5 is 50% speed, etc.)")]
		[Range(0.001f, 1f)]
		public float TimeScaleChange = 0.25f;

		[Tooltip("Rate that TimeScale returns to normal (higher is faster).")]
		[Range(0.001f, 1f)]
		public float TimeCatchup = 0.05f;
	}
}
