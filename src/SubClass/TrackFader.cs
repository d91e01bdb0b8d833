/*
 * Crossfades the two FMOD instances of a looping music track. NewFader replaces any existing fader
 * with a new persistent one. It multiplies the fade lengths by 60 into step counts and starts the
 * current track either silent or at full volume. Each Update lowers the previous instance and
 * raises the current one by a fixed share of its target volume. CheckFadeComplete stops the
 * previous instance once it is silent, and ends the fader when the current one reaches its target.
 */
using UnityEngine;

namespace SubClass
{
	public class TrackFader : MonoBehaviour
	{
		public static void NewFader(Music_Manager.LoopingTrack inTrack, float fadeOutTime)
		{
			if (inTrack.myFader)
			{
				Object.Destroy(inTrack.myFader.gameObject);
			}
			inTrack.myFader = new GameObject().AddComponent<TrackFader>();
			Object.DontDestroyOnLoad(inTrack.myFader);
			inTrack.myFader.name = "TrackFader_" + inTrack.trackType;
			inTrack.myFader.myTrack = inTrack;
			inTrack.myFader.fadeInSeconds = inTrack.fadeInLength * 60f;
			// The volume changes by 1/fadeOutSeconds of the target each Update, so a fade-out time
			// of 2 takes 120 updates.
			inTrack.myFader.fadeOutSeconds = fadeOutTime * 60f;
			if (inTrack.currentTrack.isValid())
			{
				// With no previous track and no forced fade, the track starts at full volume, and
				// the CheckFadeComplete call below ends the fader at once.
				inTrack.currentTrack.setVolume((!inTrack.previousTrack.isValid() && !inTrack.alwaysFadeOnStart) ? inTrack.ReturnVol_Current() : 0f);
				inTrack.currentTrack.start();
			}
			inTrack.myFader.CheckFadeComplete();
		}

		private void Update()
		{
			if (this.myTrack.previousTrack.isValid())
			{
				this.myTrack.previousTrack.getPaused(out this.outPaused);
				// A paused instance keeps its volume until it resumes.
				if (!this.outPaused)
				{
					this.myTrack.previousTrack.getVolume(out this.outVolume, out TrackFader.fuckFMOD_ArbitraryFloat);
					this.myTrack.previousTrack.setVolume(Mathf.Max(0f, this.outVolume - 1f / this.fadeOutSeconds * this.myTrack.ReturnVol_Previous()));
				}
			}
			if (this.myTrack.currentTrack.isValid())
			{
				this.myTrack.currentTrack.getPaused(out this.outPaused);
				if (!this.outPaused)
				{
					this.myTrack.currentTrack.getVolume(out this.outVolume, out TrackFader.fuckFMOD_ArbitraryFloat);
					// The fade-in is capped at the target, so the final step cannot overshoot.
					this.myTrack.currentTrack.setVolume(Mathf.Min(this.myTrack.ReturnVol_Current(), this.outVolume + 1f / this.fadeInSeconds * this.myTrack.ReturnVol_Current()));
				}
			}
			this.CheckFadeComplete();
		}

		private void CheckFadeComplete()
		{
			// The fader cannot finish while a previous instance exists. The fade-in carries on
			// alongside the fade-out.
			if (this.myTrack.previousTrack.isValid())
			{
				this.myTrack.previousTrack.getVolume(out this.outVolume, out TrackFader.fuckFMOD_ArbitraryFloat);
				if (this.outVolume <= 0f)
				{
					this.myTrack.StopPreviousTrack();
					return;
				}
				return;
			}
			else if (!this.myTrack.currentTrack.isValid())
			{
				this.EndFader();
				return;
			}
			this.myTrack.currentTrack.getVolume(out this.outVolume, out TrackFader.fuckFMOD_ArbitraryFloat);
			if (this.outVolume >= this.myTrack.ReturnVol_Current())
			{
				// This snaps the volume exactly to the target before ending.
				this.myTrack.currentTrack.setVolume(this.myTrack.ReturnVol_Current());
				this.EndFader();
			}
		}

		public void EndFader()
		{
			Object.Destroy(base.gameObject);
		}

		private float fadeOutSeconds;

		private float fadeInSeconds;

		private Music_Manager.LoopingTrack myTrack;

		private float outVolume;

		private bool outPaused;

		/// <summary>
		/// Receives getVolume's second out value, which is not read.
		/// </summary>
		public static float fuckFMOD_ArbitraryFloat;
	}
}
