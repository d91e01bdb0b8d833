using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds from animation events. Animation events pass at most one int, string or Object
/// argument, so each method takes one; renaming a method breaks clips that use it.
/// </summary>
public class Animator_SoundPlayerEvent : MonoBehaviour
{
	public List<string> mySounds = new List<string>();
	public List<float> myVolMod = new List<float>();
	public bool playFromMyPosition = true;
	public bool amStationary = true;
	public bool mustBeSeenByCamera;
	public Transform override_PlayFromThisObject;
	public float SoundEventVolMult = 1f;

	private Target_Object myOwner;

	void Awake()
	{
		myOwner = GetComponentInParent<Target_Object>();
	}

	public void PlaySound(int i)
	{
		if (i < 0 || i >= mySounds.Count)
			return;
		Play(mySounds[i], i < myVolMod.Count ? myVolMod[i] : 1f);
	}

	public void SoundEvent(string inSound)
	{
		Play(inSound, SoundEventVolMult);
	}

	public void CreationEvent(Object inObject)
	{
		if (inObject)
			Instantiate(inObject, transform.position, transform.rotation);
	}

	private void Play(string inSound, float inVol)
	{
		if (string.IsNullOrEmpty(inSound) || (mustBeSeenByCamera && myOwner && !myOwner.seenByCamera))
			return;
		Transform source = override_PlayFromThisObject ? override_PlayFromThisObject : transform;
		if (!playFromMyPosition)
			Audio_Manager.PlaySound(inSound, inVol);
		else if (amStationary)
			Audio_Manager.PlaySound(inSound, source.position, inVol);
		else
			Audio_Manager.PlaySound(inSound, source.gameObject, inVol);
	}
}
