/*
 * Plays voice lines on a Target_Object through a single emitter stored in its myVoiceEmitter
 * field, and each new line replaces that emitter. PlayVoice refuses a line that does not outrank
 * one still playing unless interruption is requested. It then ends the old emitter and adds and
 * starts a fresh StudioEventEmitter_Belvelia, set to destroy itself when disabled.
 */
using UnityEngine;

public class Voice_Box
{
    public static bool ReturnAmPlaying(Target_Object inTarget)
    {
        return inTarget.myVoiceEmitter && inTarget.myVoiceEmitter.ReturnPlaybackState() == FMOD.Studio.PLAYBACK_STATE.PLAYING;
    }

    public static bool PlayVoice(Target_Object inTarget, string inSound, int priority, float volMod, bool interruptAlreadyPlaying)
    {
        if (inSound == null)
            return false;


        if (inTarget.myVoiceEmitter)
        {
            // Example: a priority 2 line is refused while a line of priority 2 or 3 is playing. It
            // is accepted if the old line has stopped or interruptAlreadyPlaying is true.
            if (priority <= inTarget.myVoiceEmitter.belveliaVar_Priority && !interruptAlreadyPlaying
                && inTarget.myVoiceEmitter.ReturnPlaybackState() == FMOD.Studio.PLAYBACK_STATE.PLAYING)
                return false;

            inTarget.myVoiceEmitter.EndMe();
        }


        // A null sound returns false. An empty string ends the current voice and returns true
        // without starting anything, so it acts as a stop.
        if (inSound != "")
        {
            inTarget.myVoiceEmitter = inTarget.gameObject.AddComponent<FMODUnity.StudioEventEmitter_Belvelia>();
            inTarget.myVoiceEmitter.rangeMult = 1;
            inTarget.myVoiceEmitter.Event = inSound;
            inTarget.myVoiceEmitter.PlayEvent = FMODUnity.EmitterGameEvent.None;
            inTarget.myVoiceEmitter.DestroyOnDisable = true;
            inTarget.myVoiceEmitter.mySoundType = BelveliaAudio.AudioTypes.SFX;
            inTarget.myVoiceEmitter.belveliaVar_Priority = priority;
            // Example: with VoiceVolumeMult 1 and volMod 0.5, the emitter's multiplier is 0.875.
            inTarget.myVoiceEmitter.volumeMult = 1.75f * inTarget.VoiceVolumeMult * volMod;
            inTarget.myVoiceEmitter.ApplyVolume();

            inTarget.myVoiceEmitter.Play();
            inTarget.myVoiceEmitter.RestartSoundOnDisable = false;
        }

        return true;
    }

    public static void StopVoice(Target_Object inTarget)
    {
        // This looks up the first Belvelia emitter on the object, which may not be the voice emitter.
        StopVoice(inTarget, inTarget.GetComponent<FMODUnity.StudioEventEmitter_Belvelia>());
    }

    public static void StopVoice(Target_Object inTarget, FMODUnity.StudioEventEmitter_Belvelia currentTrack)
    {
        if (currentTrack)
            currentTrack.EndMe();
    }
}
