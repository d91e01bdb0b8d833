/*
 * Stores sound names, volume values, placement flags, an override transform and a volume
 * multiplier for the inspector. Its three methods are empty, so nothing here reads those fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class AnimEvents_Sound : MonoBehaviour
	{
		public List<string> mySounds;

		public List<float> myVolMod;

		public bool playFromMyPosition = true;

		public bool amStationary = true;

		public bool mustBeSeenByCamera;

		public Transform override_PlayFromThisObject;

		public float SoundEventVolMult = 1f;

		public void PlaySound(int i)
		{
		}

		public void SoundEvent(string inSound)
		{
		}

		public void CreationEvent(UnityEngine.Object inObject)
		{
		}
	}
}
