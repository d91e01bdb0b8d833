/*
 * Serializable cutscene data: a CutsceneCard names a file and type and holds an ordered list of
 * CutsceneStep_JSON entries, each describing one beat with its text, timing, actors, camera, mark
 * and events.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CutsceneCard
{
    public string Filename;
    public string Type;

    [Space(20)]
    [Tooltip("The steps that make up a cutscene. Each step is like one frame of a storyboard.")]
    public List<CutsceneStep_JSON> Steps = new List<CutsceneStep_JSON>();
}
[System.Serializable]
public class CutsceneStep_JSON
{
    [Tooltip("What the actor will say.")]
    [TextArea(1,10)]
    public string Blurb = "Blah";
    [Tooltip("Time (in seconds) this Step will last. Set to 0 or lower to let the game decide the Timespan based on Blurb length.")]
    public float Timespan = -1;
    [Tooltip("FMOD Sound event to play.")]
    public string StartSound;
    [Tooltip("Invert the Cutscene's Unskippable value for just this Step.")]
    public bool SkipOverride = false;
    [Tooltip("The actors who will perform this Step. Separate SerialNumbers with commas if using more than one.")]
    public string ActorSerial;
    [Tooltip("The SerialNumber of whomever the current actor will be looking at.")]
    public string SpeakingTo = "";
    /// <summary>
    /// Has no default, so it stays null unless set.
    /// </summary>
    public string Voice;
    [Tooltip("Name of the AnimationClip to emote.")]
    public string Emote;
    [Tooltip("Index of the camera to use (as ordered on the Cutscene object in SceneTools). A value of -1 will use the default game camera.")]
    public int ViewCamera = -1;
    [Tooltip("Look at speaker by this quantity, 0 to 1.")]
    [Range(0,1)]
    public float FocusOnSpeakerAmount = 0;
    [Tooltip("Index of the mark to send this actor to (as ordered on the Cutscene object in SceneTools). A value of -1 will do nothing.")]
    public int Mark = -1;
    [Tooltip("Actors sent to a mark will remain there until given a new order.")]
    public bool MoveOrderPermanent = false;
    [Tooltip("An optional action to occur when reaching this Step.")]
    public string Action;
    [Space(10)]
    [Tooltip("This EventCard will fire off when we reach this Step.")]
    public string CutsceneEvent = "";
    [Tooltip("Sends a TrackedEvent to the Event System, just like a completed Interactive Task.")]
    public string TrackedEvent = "";
}
