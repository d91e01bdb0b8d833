/*
 * Turns animation events into effects: a footstep plays that foot's sound, may drop a slam effect
 * into the room's debris, and shakes the camera at the foot; other events play a named sound or a
 * voice line from the linked voice set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Animator_FootstepSimulator : MonoBehaviour {
    public Transform[] FootObjects = new Transform[2];
    int lastFoot = -1;
    [FMODUnity.EventRef]
    public List<string> mySounds;
    public List<float> myVolMod;

    public GameObject SlamEffect;
    public float CamShake;

    public StatCard_VoiceSet LinkedVoices;

    Room_Main myRoom;

    void Start() {
        myRoom = GetComponentInParent<Room_Main>();   
    }

    float myFrame_LastStep;
    public void Footstep(int i) {
        // Only a repeat of the same foot is throttled, measured against the scaled scene time of
        // the last accepted step; lastFoot starts at -1 and never matches a valid index, so the
        // first step always plays.
        if(i == lastFoot && PriteVan.ScaledTimerFrameNotReached(myFrame_LastStep, 10)) {
            return;
        }
        Audio_Manager.PlaySound(mySounds[i], FootObjects[i].position, (myVolMod.Count > i ? myVolMod[i] : 1f), myRoom);
        if (SlamEffect) {
            Instantiate(SlamEffect, FootObjects[i].position, Quaternion.LookRotation(Vector3.up, Vector3.up), myRoom.allDebris);
        }
        Cam_Main.CamShake(CamShake, FootObjects[i].position);
        lastFoot = i;
        myFrame_LastStep = Game_Manager.timeInSceneScaled;
    }

    public void SoundEvent(string inSound) {
        Audio_Manager.PlaySound(inSound, this.transform.position, 1, myRoom);
    }

    public void VoiceEvent(int i) {
        (LinkedVoices.OrOverride()).PlayVoice(i, this.gameObject);
    }
}
