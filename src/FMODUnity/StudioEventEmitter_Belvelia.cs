/*
 * A room-aware FMOD event emitter component. Play creates or reuses an event instance and applies
 * volume, 3D position, parameters and optional attenuation before starting it; Stop stops and
 * releases it. Unity lifecycle, trigger and collision callbacks route through HandleGameEvent,
 * which plays or stops according to PlayEvent and StopEvent. Rooms attach and detach emitters, and
 * entering or leaving a room sets a fade target. Update steps fadeAmount, reapplies volume and
 * position, and on STOPPED either restarts or releases the instance. Volume is the category base
 * times volumeMult times fadeAmount, and it is zeroed when the room, camera or category settings
 * call for muting.
 */
using System;
using System.Threading;
using UnityEngine;

namespace FMODUnity
{
    [AddComponentMenu("FMOD Studio/[USE THIS] FMOD Bullshit Event Emitter")]
    public class StudioEventEmitter_Belvelia : Mobile_Object
    {
        [EventRef] public string Event = "";
        public EmitterGameEvent PlayEvent = EmitterGameEvent.ObjectEnable;
        public EmitterGameEvent StopEvent = EmitterGameEvent.ObjectDisable;
        public string CollisionTag = "";
        public bool AllowFadeout = true;
        public bool TriggerOnce;
        public bool Preload;
        public ParamRef[] Params = new ParamRef[0];
        /// <summary>
        /// Minimum and maximum distance. Any negative entry turns the override off.
        /// </summary>
        public float[] OverrideAttenuation = {-1, -1};
        public BelveliaAudio.AudioTypes mySoundType = BelveliaAudio.AudioTypes.Ambient;
        public float rangeMult = 1;
        public float volumeMult = 1;
        /// <summary>
        /// When positive, OnEnable restarts the volume from 0 and fades in at this scale.
        /// </summary>
        public float FadeMeInScale = -1;
        /// <summary>
        /// A fade factor from 0 to 1 that multiplies the final volume.
        /// </summary>
        private float fadeAmount = 1;
        public FMOD.Studio.EventDescription EventDescription { get { return eventDescription; } }

        public bool InstanceValid()
        {
            return instance.isValid();
        }

        public FMOD.Studio.EventInstance EventInstance { get { return instance; } }
        public FMOD.Studio.PLAYBACK_STATE CurrentState = FMOD.Studio.PLAYBACK_STATE.STOPPED;

        FMOD.Studio.EventDescription eventDescription;
        FMOD.Studio.EventInstance instance;

        /// <summary>
        /// Set by every Play call. With TriggerOnce, it blocks all later plays.
        /// </summary>
        bool hasTriggered = false;

        /// <summary>
        /// Set on application quit so OnDestroy skips the game event, detach and unload steps.
        /// </summary>
        bool isQuitting = false;

        [Header("BELVELIA STUFF")]
        [HideInInspector] public int belveliaVar_Priority;
        public bool EarsRelativeToViewTarget;
        public bool RestartSoundOnDisable;
        public bool DestroyOnDisable;
        public bool ForceLoop;
        public bool DisableOnStopped;
        public bool RandomizeStart;
        private bool amMuted = false;
        private bool is3D;
        private bool fadeMeOut;
        private int fadeOutTarget;
        private float fadeScale;
        private bool haveStarted;

        private void Awake()
        {
            Init_MobileObject();
            FindRoom();
            SetRoom(myRoom);
        }

        public void SetRoom(Room_Main inRoom)
        {
            // Ignores null and the current room, so repeated calls neither reattach nor restart
            // the fade.
            if (!inRoom || myRoom == inRoom)
            {
                return;
            }

            myRoom = inRoom;
            inRoom?.Emitter_AttachToRoom(this);

            EnteredCurrentRoom(true);
        }

        public void EnteredCurrentRoom(bool inFade)
        {
            // Update moves the fade by 0.1 × scale per frame. At 0.2 that is 0.02 per frame, so 50
            // frames from 0 to 1; at 1 it takes 10 frames.
            FadeIn(inFade ? 0.2f : 1f);
            Pause(false);
        }

        public void ExitedCurrentRoom(bool inFade)
        {
            // Only an active emitter fades out, because Update, which steps the fade, runs only
            // while enabled.
            if (isActiveAndEnabled)
            {
                FadeOut(inFade ? 0.2f : 1f);
            }
            else
            {
                Pause(true);
            }
        }

        // Apply any required initial setup.
        void Start()
        {
            RuntimeUtils.EnforceLibraryOrder();

            FMOD.Studio.LOADING_STATE loadingState = FMOD.Studio.LOADING_STATE.UNLOADED;

            // Preloading blocks the main thread, polling every 1 ms until sample loading is no
            // longer LOADING.
            if (Preload)
            {
                Lookup();
                eventDescription.loadSampleData();

                // One studio system update lets the load request start before the polling loop.
                RuntimeManager.StudioSystem.update();
                eventDescription.getSampleLoadingState(out loadingState);

                while (loadingState == FMOD.Studio.LOADING_STATE.LOADING)
                {
                    Thread.Sleep(1);
                    eventDescription.getSampleLoadingState(out loadingState);
                }
            }

            HandleGameEvent(EmitterGameEvent.ObjectStart);
            // Unity's OnEnable runs before Start and returns early without haveStarted, so Start
            // sets the flag and then calls OnEnable itself.
            haveStarted = true;
            OnEnable();
            // Update uses myTransform, and Update first runs after Start.
            myTransform = transform;
        }

        private void OnApplicationQuit()
        {
            isQuitting = true;
        }

        private void OnDestroy()
        {
            // Unpausing and zeroing volume before Stop silences the instance before it is
            // released.
            Pause(false, true);

            instance.setVolume(0);
            Stop();

            if (!isQuitting)
            {
                HandleGameEvent(EmitterGameEvent.ObjectDestroy);

                if (InstanceValid())
                {
                    RuntimeManager.DetachInstanceFromGameObject(instance);
                }

                if (Preload)
                {
                    eventDescription.unloadSampleData();
                }
            }

            myRoom?.Emitter_RemoveFromRoom(this);
        }

        private void OnEnable()
        {
            if (!haveStarted) { return; }

            Pause(false, true);

            // ReturnPlaybackState reports STOPPED for an invalid instance, so a released or
            // never-created instance is replayed here.
            if (RestartSoundOnDisable || ReturnPlaybackState() == FMOD.Studio.PLAYBACK_STATE.STOPPED)
            {
                Play();
            }

            myRoom?.Emitter_AttachToRoom(this);

            // The fade target is set to 1 and the factor reset to 0, so the sound rises from
            // silence.
            if (FadeMeInScale > 0)
            {
                FadeIn(FadeMeInScale);
                fadeAmount = 0;
            }
        }

        private void OnDisable()
        {
            if (!haveStarted) { return; }

            if (DestroyOnDisable)
            {
                // Destroys only this component, not the GameObject.
                Destroy(this);
            }
            else if (RestartSoundOnDisable)
            {
                Stop();
            }
            else
            {
                Pause(true, true);
            }

            myRoom?.Emitter_RemoveFromRoom(this);
        }

        private void OnTriggerEnter(Collider other)
        {
            // An empty CollisionTag accepts any collider.
            if (string.IsNullOrEmpty(CollisionTag) || other.CompareTag(CollisionTag))
            {
                HandleGameEvent(EmitterGameEvent.TriggerEnter);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (string.IsNullOrEmpty(CollisionTag) || other.CompareTag(CollisionTag))
            {
                HandleGameEvent(EmitterGameEvent.TriggerExit);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (string.IsNullOrEmpty(CollisionTag) || other.CompareTag(CollisionTag))
            {
                HandleGameEvent(EmitterGameEvent.TriggerEnter2D);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (string.IsNullOrEmpty(CollisionTag) || other.CompareTag(CollisionTag))
            {
                HandleGameEvent(EmitterGameEvent.TriggerExit2D);
            }
        }

        private void OnCollisionEnter()
        {
            HandleGameEvent(EmitterGameEvent.CollisionEnter);
        }

        private void OnCollisionExit()
        {
            HandleGameEvent(EmitterGameEvent.CollisionExit);
        }

        private void OnCollisionEnter2D()
        {
            HandleGameEvent(EmitterGameEvent.CollisionEnter2D);
        }

        private void OnCollisionExit2D()
        {
            HandleGameEvent(EmitterGameEvent.CollisionExit2D);
        }

        // Check to see if the event should be played based on the given game event.
        void HandleGameEvent(EmitterGameEvent gameEvent)
        {
            // Both checks run, so an event set as both play and stop trigger plays and then stops.
            if (PlayEvent == gameEvent)
            {
                Play();
            }

            if (StopEvent == gameEvent)
            {
                Stop();
            }
        }

        // Handle initial event lookup and 3D setup.
        void Lookup()
        {
            try
            {
                eventDescription = RuntimeManager.GetEventDescription(Event);
            }
            catch (Exception e)
            {
                Debug.LogError("FMOD Event Error: " + e);
            }
        }

        public void Play()
        {
            if (Game_Manager.currentManager && Game_Manager.currentManager.sceneIsMenu) { return; }

            if (TriggerOnce && hasTriggered)
            {
                return;
            }

            if (string.IsNullOrEmpty(Event))
            {
                return;
            }

            if (!eventDescription.isValid())
            {
                Lookup();
            }

            // Reset on every Play. Snapshot events, recognized by a case-insensitive name prefix,
            // stay non-oneshot.
            isOneshot = false;

            // Special Case: Don't include oneshot flag for snapshots.
            if (!Event.StartsWith("snapshot", StringComparison.CurrentCultureIgnoreCase))
            {
                eventDescription.isOneshot(out isOneshot);
            }


            eventDescription.is3D(out is3D);

            if (!InstanceValid())
            {
                // Clears a stale handle. Then a one-shot with a live instance is released so a
                // fresh instance is created, while a non-oneshot event reuses its existing
                // instance.
                instance.clearHandle();
            }

            if (IsOneShot() && InstanceValid())
            {
                instance.release();
                instance.clearHandle();
            }

            if (!InstanceValid())
            {
                eventDescription.createInstance(out instance);
            }

            ApplyVolume();
            instance.set3DAttributes(BelveliaAudio.to3DAttributes_Belvelia(transform.position, myRigidbody, ReturnMyEars(),
                rangeMult));

            if (RandomizeStart)
            {
                instance.getDescription(out var desc);
                desc.getLength(out var length);
                length = PriteVan.randNum(0, length);
                instance.setTimelinePosition(PriteVan.randNum(0, length));
            }

            foreach (var param in Params)
            {
                SetParameter(param.Name, param.Value);
            }

            if (is3D)
            {
                if (ReturnOverrideAttenuation())
                {
                    instance.setProperty(FMOD.Studio.EVENT_PROPERTY.MINIMUM_DISTANCE, OverrideAttenuation[0]);
                    instance.setProperty(FMOD.Studio.EVENT_PROPERTY.MAXIMUM_DISTANCE, OverrideAttenuation[1]);
                }
            }

            // One-shots do not start within the first 2 seconds of real scene time unless
            // ForceLoop is set. For example, a one-shot at 1.5 s is created and configured but
            // never started.
            if (!isOneshot || ForceLoop || Game_Manager.timeInSceneReal >= 2)
            {
                instance.start();
            }

            hasTriggered = true;

            instance.getPlaybackState(out CurrentState);
        }

        private bool isOneshot;

        public bool IsOneShot()
        {
            return isOneshot;
        }

        public void Stop()
        {
            if (InstanceValid())
            {
                // Releasing and then clearing the handle makes InstanceValid report false
                // afterward, which is why the state query comes last.
                instance.stop(AllowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
                instance.release();
                instance.clearHandle();
                instance.getPlaybackState(out CurrentState);
            }
        }

        public void SetParameter(string name, float value)
        {
            if (InstanceValid())
            {
                instance.setParameterValue(name, value);
            }
        }

        /// <summary>
        /// Checks if this sound's playback state is anything other than STOPPED.
        /// </summary>
        public bool IsPlaying()
        {
            if (InstanceValid() && InstanceValid())
            {
                instance.getPlaybackState(out var state);
                return state != FMOD.Studio.PLAYBACK_STATE.STOPPED;
            }

            return false;
        }

        public void FadeOut(float inScale)
        {
            fadeMeOut = true;
            fadeOutTarget = 0;
            fadeScale = inScale;
        }

        public void FadeIn(float inScale)
        {
            fadeMeOut = false;
            fadeOutTarget = 1;
            fadeScale = inScale;
        }
        
        /// <summary>
        /// Walks every room's emitter list, so emitters not attached to any room are not refreshed.
        /// AudioTypes.Any refreshes every category.
        /// </summary>
        public static void RefreshAllEmitterVolume(BelveliaAudio.AudioTypes inType)
        {
            foreach (var room in Room_Main.allRooms)
            {
                foreach (var emitter in room.allEmitters)
                {
                    if (inType == BelveliaAudio.AudioTypes.Any || emitter.mySoundType == inType)
                    {
                        emitter.ApplyVolume();
                    }
                }
            }
        }

        public bool ReturnOverrideAttenuation()
        {
            // The default {-1, -1} returns false; {5, 40} returns true.
            return OverrideAttenuation != null && OverrideAttenuation.Length == 2 && OverrideAttenuation[0] >= 0 &&
                   OverrideAttenuation[1] >= 0;
        }

        public void HardStop()
        {
            if (!InstanceValid())
            {
                return;
            }

            instance.HardStop_Belvelia();
        }

        public void Pause(bool inPause)
        {
            Pause(inPause, false);
        }

        public void Pause(bool inPause, bool calledFromEnableOrDisable)
        {
            // Outside enable and disable handling, a pause request applies only while the
            // component is active and enabled.
            if (calledFromEnableOrDisable || isActiveAndEnabled)
            {
                instance.setPaused(inPause);
            }
        }

        public void EndMe()
        {
            Stop();

            // The component is kept only in restart-on-disable mode without DestroyOnDisable.
            if (DestroyOnDisable || !RestartSoundOnDisable)
            {
                Destroy(this);
            }
        }

        public Vector3 ReturnMyEars()
        {
            // A ViewTargetEars value of Vector3.one * 9999 falls back to the shared receiver
            // position.
            if (!EarsRelativeToViewTarget || BelveliaAudio.ViewTargetEars == Vector3.one * 9999)
            {
                return BelveliaAudio.FMODSoundReceiver;
            }

            return BelveliaAudio.ViewTargetEars;
        }

        private void Update()
        {
            if (!InstanceValid()) { return; }
            if (amMuted)
            {
                // While muted, volume is re-evaluated every frame, so the emitter unmutes as soon
                // as ReturnShouldBeMuted turns false.
                ApplyVolume();
            }

            if (!amMuted && ((fadeMeOut && fadeAmount > 0) || (!fadeMeOut && fadeAmount < 1)))
            {
                // Steps toward the target and stops at it, so the factor stays within 0 to 1.
                fadeAmount = Mathf.MoveTowards(fadeAmount, fadeOutTarget, 0.1f * fadeScale);
                ApplyVolume();
            }

            if (!amMuted)
            {
                instance.set3DAttributes(BelveliaAudio.to3DAttributes_Belvelia(myTransform.position, myRigidbody, ReturnMyEars(),
                    rangeMult));
            }

            instance.getPlaybackState(out CurrentState);

            // A stopped instance is replayed with ForceLoop. Otherwise it is released, and with
            // DisableOnStopped the component disables itself, which ends these Update calls.
            if (CurrentState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
            {
                if (ForceLoop)
                {
                    Play();
                }
                else
                {
                    instance.release();
                    instance.clearHandle();
                    enabled = !DisableOnStopped;
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        public FMOD.Studio.PLAYBACK_STATE ReturnPlaybackState()
        {
            if (!InstanceValid())
            {
                return FMOD.Studio.PLAYBACK_STATE.STOPPED;
            }

            instance.getPlaybackState(out var returnState);
            return returnState;
        }

        // ReSharper disable once InconsistentNaming
        public static FMOD.Studio.PLAYBACK_STATE ReturnPlaybackState(FMOD.Studio.EventInstance inEvent)
        {
            inEvent.getPlaybackState(out var returnState);
            return returnState;
        }

        public void ApplyVolume() //how loud sound is, not how quiet you hear it
        {
            if (ReturnShouldBeMuted())
            {
                // A muted emitter also sets amMuted, which makes Update skip the fade and position
                // updates.
                defaultVol = 0f;
                MuteMe();
                return;
            }

            defaultVol = 1f;
            amMuted = false;

            // Example: an Ambient emitter with loopVolume 0.8, VolumeMult_Loops 0.5, volumeMult 1
            // and fadeAmount 0.5 ends at 0.2. Types other than Ambient and SFX keep a base of 1.
            if (mySoundType == BelveliaAudio.AudioTypes.Ambient)
            {
                defaultVol *= Music_Manager.track_Ambient.loopVolume * Music_Manager.VolumeMult_Loops;
            }
            else if (mySoundType == BelveliaAudio.AudioTypes.SFX)
            {
                defaultVol *= Audio_Manager.VolumeMult_SFX;
            }

            instance.setVolume(defaultVol * volumeMult * fadeAmount);
        }

        // ReSharper disable once InconsistentNaming
        public bool ReturnShouldBeMuted()
        {
            // Muted when the emitter has a room and there is no game camera or the camera is in
            // another room. It is also muted when its SFX or Ambient category is switched off.
            return myRoom && (!Cam_Main.gameCam || Cam_Main.currentRoom != myRoom) ||
                   (mySoundType == BelveliaAudio.AudioTypes.SFX && !Audio_Manager.SFX_On ||
                    mySoundType == BelveliaAudio.AudioTypes.Ambient &&
                    !Music_Manager.track_Ambient.amEnabled);
        }

        private float defaultVol;
        
        // Might not be nessesary.
        public void MuteMe()
        {
            amMuted = true;

            if (InstanceValid())
            {
                instance.setVolume(0);
            }
        }
    }
}
