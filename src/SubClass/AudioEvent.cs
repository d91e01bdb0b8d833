/*
 * Holds FMOD event instances on one GameObject and keeps them positioned there. AddTrack creates
 * an instance for an event path, sets its volume and stores it. Each FixedUpdate then pushes the
 * object's position to every stored track as 3D attributes.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace SubClass
{
	public class AudioEvent : MonoBehaviour
	{
		public void Init(bool inPersistent)
		{
			// Persistent events outlive scene loads.
			if (inPersistent)
			{
				DontDestroyOnLoad(this);
			}
			base.name = "AudioEvent_Empty";
		}

		public Audio_Manager.AudioTrack AddTrack(string inTrack, float inVol)
		{
			Audio_Manager.AudioTrack audioTrack = new Audio_Manager.AudioTrack
			{
				myEventInstance = RuntimeManager.CreateInstance("event:" + inTrack)
			};
			// If the instance could not be created, null is returned and nothing is stored.
			if (!audioTrack.myEventInstance.isValid())
			{
				return null;
			}
			// The global SFX volume is applied only once, at creation.
			audioTrack.myEventInstance.setVolume(inVol * Audio_Manager.Volume_SFX);
			this.myTracks.Add(audioTrack);
			// Only the first track renames the object.
			if (this.myTracks.Count == 1)
			{
				base.name = "AudioEvent_" + inTrack;
			}
			return audioTrack;
		}

		private void FixedUpdate()
		{
			foreach (Audio_Manager.AudioTrack audioTrack in this.myTracks)
			{
				audioTrack.myEventInstance.set3DAttributes(BelveliaAudio.to3DAttributes_Belvelia(base.gameObject.transform.position, null, 1f));
			}
		}

		private FMOD.ATTRIBUTES_3D _3dAttrib;

		public List<Audio_Manager.AudioTrack> myTracks = new List<Audio_Manager.AudioTrack>();

		protected Transform myLinkedObject;
	}
}
