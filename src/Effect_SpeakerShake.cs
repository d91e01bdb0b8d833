/*
 * Shakes a speaker transform in pulses. Every pulseTime units of scaled time, ShakeMe sets a shake
 * strength, which then decays by fade per unit. Each frame that strength offsets the position and
 * rotation from a rest pose taken in Start. With modifyByMusicVol set, the strength follows the
 * music track's loop volume.
 */
using UnityEngine;

public class Effect_SpeakerShake : Static_Object
{
    public bool modifyByMusicVol;
    public bool modifyByAmbientVol;

    public float pulseTime = 30;
    public float shakeAmount = 15;
    public float fade = 1;
    public float positionMod = 1;
    public float rotationMod = 0.5f;

    public ParticleSystem myParticle;


    float myTime;
    float currentShake;

    public Transform mySpeaker;
    Vector3 defaultPosition;
    Quaternion defaultRotation;

    void Start()
    {
        // With no speaker assigned, the object shakes its own transform.
        mySpeaker = mySpeaker ? mySpeaker : transform;
        defaultPosition = mySpeaker.localPosition;
        defaultRotation = mySpeaker.localRotation;
        Init_StaticObject();
        FindRoom();
    }

    void LateUpdate()
    {
        // Nothing updates while paused or while the camera is in another room, so both the timer
        // and the shake stay frozen.
        if (Game_Manager.ReturnPaused() || myRoom != Cam_Main.currentRoom)
            return;

        myTime += Game_Manager.timeScaled;
        if (myTime > pulseTime)
        {
            // Subtracting pulseTime, rather than resetting to zero, keeps the leftover time so the
            // pulses stay evenly spaced.
            myTime -= pulseTime;
            ShakeMe();
            // With modifyByMusicVol set, particles play only when the music loop volume is above
            // 0.1 and the track is playing.
            if (myParticle && (!modifyByMusicVol || (Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).loopVolume>0.1f && Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).amPlaying)))
                myParticle.Play(true);
        }
        else
        {
            // Every frame without a pulse calls Stop on the particles.
            if (myParticle)
                myParticle.Stop(true);
        }

        // Make Shake
        if (positionMod>0)
            mySpeaker.localPosition = defaultPosition + (currentShake==0 ? Vector3.zero : PriteVan.randVect(currentShake * 0.001f * positionMod));

        if (rotationMod>0)
            mySpeaker.localRotation = defaultRotation*Quaternion.Euler(currentShake==0 ? Vector3.zero : PriteVan.randVect(currentShake * 0.15f * rotationMod));

        // Each frame starts again from the rest pose, so offsets never build up. With a shake of
        // 15, positionMod 1 and rotationMod 0.5, that is up to 0.015 units and 1.125 degrees. The
        // shake then decays by timeScaled*fade, floored at 0.
        currentShake = Mathf.Max(0,currentShake-Game_Manager.timeScaled*fade);
    }

    void ShakeMe()
    {
        // With modifyByMusicVol set, the strength is scaled by the loop volume, or set to 0 if the
        // track is not playing. For example, 15 at volume 0.5 gives 7.5.
        currentShake = shakeAmount * (modifyByMusicVol ? Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).loopVolume * (Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).amPlaying ? 1 : 0) : 1);
    }
}
