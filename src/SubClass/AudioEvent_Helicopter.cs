/*
 * Plays a helicopter sound from three FMOD tracks added in Awake in a fixed order: on, blades and
 * off, which Update and TurnOff use as indices 0 to 2. The first two start at once. Each frame the
 * object follows the game camera, with an offset that grows once myTimer passes 120, and it is
 * destroyed when it has no camera or drifts beyond range. The blades fade down while the off track
 * plays and up otherwise, which also drives a FlightControl parameter. TurnOff resets the timer,
 * stops the on track and plays the off track; OnDestroy stops all tracks.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;

namespace SubClass
{
    public class AudioEvent_Helicopter : AudioEvent
    {
        private void Awake()
        {
            AddTrack("/Vehicles/Helicopter/HeliOn", 0.25f).Play();
            AddTrack("/Vehicles/Helicopter/HeliBlades", 0f).Play();
            AddTrack("/Vehicles/Helicopter/HeliOff", 1f);
        }

        private FMOD.Studio.PLAYBACK_STATE myState;
        private float myTimer;

        // Update is called once per frame
        void Update()
        {
            // Scaled frame time accumulates here. It drives the position offset, the FlightControl
            // parameter and the volume ramp.
            myTimer += PriteVan.ReturnFrameTime_Scaled();
            
            if (Cam_Main.gameCam)
            {
                // The offset is zero until myTimer passes 120, then grows by 0.5 per unit along
                // (1,1,1). For example, myTimer 140 gives an offset of (10,10,10).
                transform.position = Cam_Main.gameCam.myTransform.position +
                                     (Vector3.up + Vector3.right + Vector3.forward) *
                                     Mathf.Max(0, (myTimer - 120) * 0.5f);
            }

            if (!Cam_Main.gameCam || !PriteVan.CheckInRange(transform.position, Cam_Main.gameCam.myTransform.position, 1000))
            {
                // Unity defers Destroy to the end of the frame, so the rest of this Update still
                // runs.
                Destroy(gameObject);
            }

            myTracks[1].myEventInstance.getVolume(out var vol, out TrackFader.fuckFMOD_ArbitraryFloat);

            myTracks[2].myEventInstance.getPlaybackState(out myState);

            if (myState == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                // The blade volume drops by 0.1 per unit of scaled time while the off track plays,
                // clamped to 0..1.
                myTracks[1].Volume(Mathf.Clamp(vol - 0.1f * PriteVan.ReturnFrameTime_Scaled(), 0, 1));
            }
            else
            {
                myTracks[1].Volume(Mathf.Clamp(vol + 0.1f * PriteVan.ReturnFrameTime_Scaled(), 0, 1));
                myTracks[1].myEventInstance.setParameterValue("FlightControl", myTimer * 0.01f);
            }

            myTracks[2].myEventInstance.getPlaybackState(out myState);

            if (myState == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                // The blade instance volume is then set directly from the timer and reaches 1 once
                // myTimer hits 10.
                myTracks[1].myEventInstance.setVolume(Mathf.Clamp01(myTimer * 0.1f));
            }
            else
            {
                myTracks[1].myEventInstance.setVolume(Mathf.Clamp01(myTimer * 0.1f));
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < myTracks.Count; i++)
            {
                myTracks[i].Stop();
            }
        }

        public void TurnOff()
        {
            // Resetting the timer brings the position offset back to zero and restarts the
            // timer-based volume ramp.
            myTimer = 0;
            myTracks[0].Stop();
            myTracks[2].Play();
        }
    }
}
