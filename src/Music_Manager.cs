/*
 * Manages three long-running FMOD loops: music, ambience and a corpus layer. Each is a
 * LoopingTrack with a current and a previous event instance. DefineTracks must run first, because
 * every method resolves its TrackTypes to one of those static tracks. PlayTrack is the main path:
 * it normalizes the event path and reuses an instance when the path matches. Otherwise it retires
 * the old previous instance, demotes current to previous, creates the new event and hands the
 * track to a TrackFader. Effective volume is loop volume × track volume × master volume, applied
 * only to enabled tracks.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;


public class Music_Manager
{
    #region Variables
    /// <summary>
    /// amEnabled starts false, so a new track stays paused and its volume is never applied until
    /// EnableTrack turns it on.
    /// </summary>
    public class LoopingTrack
    {
        public EventInstance currentTrack;
        public string currentTrackName = "";
        public float currentVol;
        public EventInstance previousTrack;
        public string prevTrackName = "";
        public float previousVol;

        public float loopVolume = 0.75f;

        public bool amPlaying = true;
        public bool amEnabled = false;

        public SubClass.TrackFader myFader;
        public float fadeInLength;
        public float fadeOutLength;
        public bool alwaysFadeOnStart = false;
        public TrackTypes trackType;

        /// <summary>
        /// Example: music with loopVolume 1.2, currentVol 1 and a master volume of 0.5 plays at
        /// 0.6.
        /// </summary>
        public float ReturnVol_Current()
        {
            return loopVolume * currentVol * VolumeMult_Loops;
        }
        public float ReturnVol_Previous()
        {
            return loopVolume * previousVol * VolumeMult_Loops;
        }

        public LoopingTrack(TrackTypes type, float vol, float fadeIn, float fadeOut, bool fadeOnStart)
        {
            trackType = type;
            loopVolume = vol;
            fadeInLength = fadeIn;
            fadeOutLength = fadeOut;
            alwaysFadeOnStart = fadeOnStart;
            amPlaying = true;
            amEnabled = false;
        }

        public void StopPreviousTrack()
        {
            // Order matters. Stop lets FMOD fade the instance out, and release frees it once it
            // has stopped. clearHandle makes isValid false on this field, so later checks skip it.
            previousTrack.stop(STOP_MODE.ALLOWFADEOUT);
            previousTrack.release();
            previousTrack.clearHandle();
        }

        /// <summary>
        /// Only the two instances are exchanged. After SaveCurrentAsPrevious, the previous name and
        /// volume hold the old current values, and the caller must set the new current name and
        /// volume.
        /// </summary>
        public void SwapPreviousAndCurrent()
        {
            EventInstance track = previousTrack;
            SaveCurrentAsPrevious();
            currentTrack = track;
        }

        public void SaveCurrentAsPrevious()
        {
            previousTrack = currentTrack;
            prevTrackName = currentTrackName;
            previousVol = currentVol;
        }

        public void SetQuiet(bool amQuiet)
        {
            if (currentTrack.isValid())
                currentTrack.setParameterValue("Quiet", 0);
        }

        /// <summary>
        /// Wraps the previous position into the current event's length by repeated subtraction.
        /// Example: 130000 ms in a 50000 ms event gives 30000. A position exactly equal to the
        /// length is kept.
        /// </summary>
        public void MatchPrevTime()
        {
            if (!previousTrack.isValid() || !currentTrack.isValid())
                return;

            previousTrack.getTimelinePosition(out int prevPos);
            currentTrack.getDescription(out EventDescription track);
            track.getLength(out int length);

            while (prevPos > length)
                prevPos -= length;

            currentTrack.setTimelinePosition(prevPos);
        }

    }
    public static LoopingTrack track_Music;
    public static LoopingTrack track_Ambient;
    public static LoopingTrack track_Corpus;

    /// <summary>
    /// Read on every volume calculation, so a master volume change takes effect at the next
    /// RefreshVolume.
    /// </summary>
    public static float VolumeMult_Loops
    {
        get
        {
            return Audio_Manager.Volume_Master;
        }
    }

    public enum TrackTypes { Music, Ambience, Corpus }

    #endregion


    #region Assign Tracks
    public static void DefineTracks()
    {
        // Arguments are loop volume, fade-in length, fade-out length and fade-on-start. Only music
        // does not always fade on start.
        track_Music = new LoopingTrack(TrackTypes.Music, 1.2f, 1, 1, false);
        track_Ambient = new LoopingTrack(TrackTypes.Ambience, 0.5f, 2.5f, 2, true);
        track_Corpus = new LoopingTrack(TrackTypes.Corpus, 0.75f, 2, 2, true);
    }

    public static LoopingTrack ReturnTrackByType(TrackTypes inType)
    {
        if (inType == TrackTypes.Ambience)
            return track_Ambient;
        if (inType == TrackTypes.Music)
            return track_Music;
        if (inType == TrackTypes.Corpus)
            return track_Corpus;

        return null;
    }
    #endregion



    #region Backend

    public void FMOD_BullshitCompensator()
    {

    }

    #endregion
    
    #region Play/Stop Track

    public static void PlayTrack(string inAudioPath, TrackTypes inType, float inVol)
    {
        LoopingTrack thisTrack = ReturnTrackByType(inType);

        // Uses the track's own fade-out length as the default.
        PlayTrack(inAudioPath, thisTrack, inVol, thisTrack.fadeOutLength);
    }

    public static void PlayTrack(string inAudioPath, TrackTypes inType, float inVol, float fadeOutTime_InSeconds)
    {
        PlayTrack(inAudioPath, ReturnTrackByType(inType), inVol, fadeOutTime_InSeconds);
    }

    /// <summary>
    /// The path "NONE" means stop. The current instance is cleared and no event is created.
    /// </summary>
    static void PlayTrack(string inAudioPath, LoopingTrack thisTrack, float inVol, float fadeOutTime_InSeconds)
    {
        // Change pathway
        if (inAudioPath != "NONE")
        {
            if (thisTrack.trackType == TrackTypes.Music)
            {
                string pathTemp = inAudioPath;

                inAudioPath = CleanMusicPath(inAudioPath);

                if (pathTemp != inAudioPath)
                    Debug.LogWarning("<color=orange>MUSIC ERROR FIXED!</color>  Music Path <color=red>" + pathTemp + "</color> repaired as <color=#88FF88>" + inAudioPath + "</color>");
            }

            if (inAudioPath != "NONE")
                inAudioPath = Audio_Manager.FixForEventPath(inAudioPath);
        }


        // A repeated path only updates the volume and never restarts the event. This includes
        // asking for "NONE" on a track that is already stopped.
        if (inAudioPath == thisTrack.currentTrackName)
        {
            thisTrack.currentVol = inVol;
            RefreshVolume(thisTrack);
            return;
        }

        if (thisTrack.previousTrack.isValid())
        {
            // If the requested path is the one still in the previous slot and a fader exists, the
            // two instances swap back instead of creating a new event.
            if (thisTrack.myFader && inAudioPath == thisTrack.prevTrackName && inAudioPath != "NONE")
            {
                thisTrack.SwapPreviousAndCurrent();
                thisTrack.currentTrackName = inAudioPath;
                thisTrack.currentVol = inVol;
                RefreshVolume(thisTrack);
                return;
            }

            // Otherwise the old previous instance is retired to make room for the one being
            // demoted.
            thisTrack.StopPreviousTrack();
        }

        // While playing, current becomes previous so it can be faded out. While paused, both
        // instances are stopped and released at once instead.
        if (thisTrack.amPlaying)
            thisTrack.SaveCurrentAsPrevious();
        else
        {
            thisTrack.StopPreviousTrack();
            thisTrack.currentTrack.stop(STOP_MODE.IMMEDIATE);
            thisTrack.currentTrack.release();
            thisTrack.currentTrack.clearHandle();
        }


        // Failures are logged and not rethrown, and the requested name and volume below are still
        // recorded.
        try
        {
            if (inAudioPath == "NONE")
                thisTrack.currentTrack.clearHandle();
            else
                thisTrack.currentTrack = RuntimeManager.CreateInstance(inAudioPath);
        }
        catch
        {
            Debug.LogWarning("<color=red>FMOD had an error finding a " + thisTrack.trackType + " Track event!</color>  " + inAudioPath);
        }


        thisTrack.currentVol = inVol;
        thisTrack.currentTrackName = inAudioPath;

        SubClass.TrackFader.NewFader(thisTrack, fadeOutTime_InSeconds);
        // Reapplies the track's pause state to the new instance, so a disabled or paused track
        // stays paused.
        PauseTrack(thisTrack, !thisTrack.amPlaying);
    }

    public static string CleanMusicPath(string inPath)
    {
        // Known subfolder paths and paths that already exist are returned unchanged. Otherwise the
        // method tries /Music/, then the Lanterex subfolder, then the Renlanex subfolder.
        if (inPath.Contains("Music/Lanterex") || inPath.Contains("Music/Renlanex") || RuntimeManager.BELVELIA_DoesPathExist(inPath))
            return inPath;

        string pathCompare = inPath;

        inPath = inPath.Replace("event:", "");


        // Example: "event:/Boss" becomes "/Music/Boss". If that event is missing but
        // "event:/Music/Lanterex/Boss" exists, "/Music/Lanterex/Boss" is returned.
        if (!inPath.Contains("/Music/"))
            inPath = "/Music/" + inPath;


        if (RuntimeManager.BELVELIA_DoesPathExist("event:" + inPath))
            return inPath;


        if (RuntimeManager.BELVELIA_DoesPathExist("event:" + inPath.Replace("Music", "Music/Lanterex")))
            return inPath.Replace("Music", "Music/Lanterex");


        if (RuntimeManager.BELVELIA_DoesPathExist("event:" + inPath.Replace("Music", "Music/Renlanex")))
            return inPath.Replace("Music", "Music/Renlanex");


        // If no variant exists, the original input is returned, including any "event:" prefix.
        return pathCompare;
    }

    public static void ForceTrack(TrackTypes inType)
    {
        RefreshVolume(ReturnTrackByType(inType));
    }

    public static void StopAllTracks()
    {
        StopTrack(TrackTypes.Ambience);
        StopTrack(TrackTypes.Music);
        StopTrack(TrackTypes.Corpus);
    }

    public static void StopTrack(TrackTypes inType)
    {
        // Stopping goes through PlayTrack with the "NONE" path, so it uses the track's normal
        // fade-out.
        PlayTrack("NONE", inType, 1);
    }

    public static void PauseAllTracks(bool inPause)
    {
        PauseTrack(TrackTypes.Music, inPause);
        PauseTrack(TrackTypes.Ambience, inPause);
        PauseTrack(TrackTypes.Corpus, inPause);
    }

    public static void PauseTrack(TrackTypes inType, bool inPause)
    {
        PauseTrack(ReturnTrackByType(inType), inPause);
    }

    public static void PauseTrack(LoopingTrack inTrack, bool inPause)
    {
        // A disabled track is always paused whatever inPause says, and amPlaying records the
        // resulting state.
        inPause |= !inTrack.amEnabled;

        if (inTrack.currentTrack.isValid())
            inTrack.currentTrack.setPaused(inPause);
        if (inTrack.previousTrack.isValid())
            inTrack.previousTrack.setPaused(inPause);
        inTrack.amPlaying = !inPause;
    }

    #endregion ~ Play/Stop Track


    #region Volume

    public static void EnableTrack(TrackTypes inType, bool inEnabled)
    {
        EnableTrack(ReturnTrackByType(inType), inEnabled);
    }

    public static void EnableTrack(LoopingTrack inTrack, bool inEnabled)
    {
        inTrack.amEnabled = inEnabled;
        PauseTrack(inTrack, !inEnabled);
    }

    public static void AdjustLoopVolume(TrackTypes inType, float inVol)
    {
        AdjustLoopVolume(ReturnTrackByType(inType), inVol);
    }

    public static void AdjustLoopVolume(LoopingTrack inTrack, float inVol)
    {
        inTrack.loopVolume = inVol;
        RefreshVolume(inTrack);
    }

    public static void AdjustTrackVolume(TrackTypes inType, float inVol)
    {
        AdjustTrackVolume(ReturnTrackByType(inType), inVol);
    }

    public static void AdjustTrackVolume(LoopingTrack inTrack, float inVol)
    {
        inTrack.currentVol = inVol;
        RefreshVolume(inTrack);
    }

    public static void RefreshVolume()
    {
        RefreshVolume(ReturnTrackByType(TrackTypes.Music));
        RefreshVolume(ReturnTrackByType(TrackTypes.Ambience));
        RefreshVolume(ReturnTrackByType(TrackTypes.Corpus));
    }

    public static void RefreshVolume(LoopingTrack inTrack)
    {
        // Only the current instance gets a volume here, and the previous instance keeps whatever
        // volume it had.
        if (!inTrack.amEnabled || !inTrack.currentTrack.isValid())
            return;

        inTrack.currentTrack.setVolume(inTrack.ReturnVol_Current());
    }

    #endregion ~ Volume


    #region Stage & Corpus & Story

    public static void PlaySongForStageOrMission(StatCard_Stage inStage)
    {
        // With no stage, the stage manager's default music is tried first, then the headquarters
        // music. If neither applies, nothing changes.
        if (!inStage)
        {
            if (Stage_Manager.currentManager && Stage_Manager.currentManager.defaultMusic != "")
                PlayTrack(Stage_Manager.currentManager.defaultMusic, TrackTypes.Music, 1);
            else if (Headquarters_Manager.currentManager && Headquarters_Manager.currentManager.myMusic != null)
                PlayTrack(Headquarters_Manager.currentManager.myMusic, TrackTypes.Music, 1);
            return;
        }

        string songString = inStage.ReturnTrack(true);
        if (songString != null)
            PlayTrack(songString, TrackTypes.Music, 1);
    }

    #endregion

}
