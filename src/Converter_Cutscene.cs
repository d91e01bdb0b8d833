/*
 * Keeps a static registry of CutsceneCards keyed by Filename and turns scene Marker_Cutscene
 * objects into Cutscene_Instance components built from those cards. RegisterCutsceneCards must run
 * before ReplaceMarker, which returns null for any name not registered, and ClearAllCutscenes
 * empties the registry. ReplaceMarker builds a new object beside the marker and copies the
 * marker's core values. It moves child cameras and marks under that object and turns each JSON
 * step into a Step that refers to those cameras and marks by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cutscene;


public static class Converter_Cutscene
{
    /// <summary>
    /// Static for the whole run, so entries from separate card lists pile up until
    /// ClearAllCutscenes is called.
    /// </summary>
    private static Dictionary<string, CutsceneCard> MasterList_Cutscenes = new Dictionary<string, CutsceneCard>();



    public static void RegisterCutsceneCards(List<CutsceneCard> inCards)
    {
        Debug.Log("<color=#888833>      === Beginning Conversion [<color=#BB99FF>" + inCards.Count + "</color> Cutscenes] === </color>");
        foreach (CutsceneCard card in inCards)
        {
            // On a duplicate Filename the earlier card stays registered and the later one is only
            // logged, so load order decides which wins.
            if (!MasterList_Cutscenes.ContainsKey(card.Filename)) { RegisterCutscene(card); }
            else { Mod_Manager.AddToLog(" > FAILED: " + card.Filename + " - CutsceneCard Filename already taken!", Mod_Manager.LogType.Standard); }
        }
        Debug.Log("<color=#888833>      ======================================== </color>");
    }
    private static void RegisterCutscene(CutsceneCard inCard)
    {
        MasterList_Cutscenes.Add(inCard.Filename, inCard);
        Debug.Log("<color=#BBBB77>Registered</color> <color=#FFFFAA>CUTSCENE</color> <color=white>" + inCard.Filename + "</color> (" + inCard.Steps.Count + " steps)");
    }

    // complete dictionary clear, called when loading a new area
    public static void ClearAllCutscenes() { MasterList_Cutscenes.Clear(); }


    // using the provided string, create new values within the card
    public static CutsceneCard ApplyJSON(this CutsceneCard inCard, string inJsonObj)
    {
        // Fields present in the JSON overwrite the card's values, absent ones keep their current
        // values, and the same instance is returned so calls can be chained.
        JsonUtility.FromJsonOverwrite(inJsonObj, inCard);
        return inCard;
    }



    // ++++++++++ CONVERT TO CUTSCENE.CUTSCENE_INSTANCE
    public static Cutscene_Instance ReplaceMarker(Marker_Cutscene inMarker)
    {
        // The lookup happens before any object is created, so an unknown card name leaves the
        // scene untouched apart from the two log entries.
        if (!MasterList_Cutscenes.ContainsKey(inMarker.AttachCutsceneCard))
        {
            Debug.LogError("ERROR! Cannot find CutsceneCard \"" + inMarker.AttachCutsceneCard + "\" to attach to Marker \"" + inMarker.name + "\"!");
            Mod_Manager.AddToLog("ERROR! Cannot find CutsceneCard \"" + inMarker.AttachCutsceneCard + "\" to attach to Marker \"" + inMarker.name + "\"!", Mod_Manager.LogType.Standard);
            return null;
        }


        // ++++ BASE MARKER

        // game object
        GameObject newObj = new GameObject();
        // The new object takes the marker's parent, so it sits beside the marker in the hierarchy
        // rather than under it.
        newObj.transform.SetParent(inMarker.transform.parent);

        // cutscene instance component
        Cutscene_Instance newMarker = newObj.AddComponent<Cutscene_Instance>();

        // name, pos, Serial
        Converter_Marker.SetCoreValues(inMarker, newMarker);

        // base MonoBehaviour, etc
        Converter_Marker.ApplyBaseMonoBehaviourValues(newMarker, inMarker);


        // UI_References store
        UI_Ref_Storage.MatchNewToOriginal(newMarker.transform, inMarker.transform);



        // convert cameras and marks to their upgraded versions, and nest within new obj (if applicable)
        List<Camera> ViewCams = new List<Camera>();
        // Null cameras are skipped, so step indices refer to the compacted list: with ViewCams [A,
        // null, B], index 1 selects B.
        foreach (Camera cam in inMarker.ViewCams)
        {
            if (cam != null)
            {
                ViewCams.Add(cam);
                // Only cameras nested under the marker move to the new object; cameras elsewhere
                // are referenced but stay where they are.
                if (cam.transform.IsChildOf(inMarker.transform)) { cam.transform.SetParent(newMarker.transform); }
            }
        }
        List<Spawn_Point> Marks = new List<Spawn_Point>();
        foreach (GameObject mark in inMarker.Marks)
        {
            if (mark != null)
            {
                // Each non-null mark adds one Spawn_Point entry, taken from the mark or added to
                // it.
                Marks.Add(mark.GetComponent<Spawn_Point>() ?? mark.AddComponent<Spawn_Point>());
                if (mark.transform.IsChildOf(inMarker.transform)) { mark.transform.SetParent(newMarker.transform); }

                // flip objects to face "north"
                mark.transform.Rotate(Vector3.right, -90);
                // Both turns are about the mark's own axes and happen on every conversion, so
                // converting the same mark twice turns it twice.
                mark.transform.Rotate(Vector3.forward, -90);
            }
        }


        // ++++ CUTSCENE STEPS

        CutsceneCard csCard = MasterList_Cutscenes[inMarker.AttachCutsceneCard];
        // Steps index into the camera and mark lists gathered above, so those lists must be
        // complete before this call.
        newMarker.Steps = ConvertToSteps(csCard, ViewCams, Marks);
        Debug.Log("CUTSCENE ------ " + csCard.Steps + " / " + newMarker.Steps.Count);


        // ++++ DATA ON THE MARKER ITSELF

        newMarker.WorldChange = inMarker.WorldChange;
        newMarker.CutscenePriority = inMarker.CutscenePriority;
        newMarker.Unskippable = inMarker.Unskippable;
        newMarker.DialogAsNarration = inMarker.DialogAsNarration;
        newMarker.AllActorsRequired = inMarker.AllActorsRequired;
        newMarker.PlayerOnlyActivation = inMarker.PlayerOnlyActivation;
        newMarker.RunActionsOnCancel = inMarker.RunActionsOnCancel;
        newMarker.SkipInCombat = inMarker.SkipInCombat;
        newMarker.AmReplayable = inMarker.AmReplayable;
        newMarker.DisableControls = inMarker.DisableControls;
        newMarker.StartDelay = inMarker.StartDelay;
        newMarker.CameraWeight = inMarker.CameraWeight;
        newMarker.CameraChangeFrames = inMarker.CameraChangeFrames;
        newMarker.StartCondition = inMarker.StartCondition;

        newMarker.ClearMoveOrdersOnComplete = inMarker.ClearMoveOrdersOnComplete;

        newMarker.ActorSerials = inMarker.ActorSerials;
        newMarker.AllowOutsideActors = inMarker.AllowOutsideActors;
        // A null result from the list conversion becomes an empty list, so ForceNewPlayerSquad is
        // never null here.
        newMarker.ForceNewPlayerSquad = Converter_SC.ConvertToStatCardList<StatCard_Character>(inMarker.ForceNewPlayerSquad, null) ?? new List<StatCard_Character>();


        return newMarker;
    }

    // create the steps for a cutscene by translating the step json objs
    private static List<Step> ConvertToSteps(CutsceneCard inCard, List<Camera> inCamList, List<Spawn_Point> inMarkList)
    {
        List<Step> outSteps = new List<Step>();
        // One Step is produced per JSON step, in the card's order; an empty step list yields an
        // empty list.
        foreach (CutsceneStep_JSON js in inCard.Steps)
        {
            // Camera and mark indices that are negative or past the list end give a null
            // ViewCamera or Waypoint instead of throwing; for example ViewCamera 2 with two
            // cameras gives null.
            outSteps.Add(new Step
            {
                // CUTSCENE

                // step behaviour
                Blurb = js.Blurb,
                StartSound = js.StartSound,
                SkipOverride = js.SkipOverride,

                // conversation actor and text speed
                ActorSerial = js.ActorSerial,
                SpeakingTo = js.SpeakingTo,
                Timespan = js.Timespan,
                Voice = Converter_SC.ConvertToEnum(js.Voice, VoiceTypes.Dialogue),

                // emote - does not have to exist
                Emote = Converter_SC.ConvertToGameAsset<AnimationClip>(js.Emote, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),

                // camera movement
                // be sure to account for the potential for invalid/nonexistent cameras
                ViewCamera = (js.ViewCamera >= 0 && inCamList.Count > js.ViewCamera) ? inCamList[js.ViewCamera] : null,
                FocusOnSpeakerAmount = js.FocusOnSpeakerAmount,

                // character movement
                Waypoint = (js.Mark >= 0 && inMarkList.Count > js.Mark) ? inMarkList[js.Mark] : null,
                MoveOrderPermanent = js.MoveOrderPermanent,
                Action = Converter_SC.ConvertToEnum(js.Action, Step.StepActionTypes.None),

                CompletionEvent = Converter_Event.ReturnEvent(js.CutsceneEvent),
                TrackedEvent = js.TrackedEvent
            });
        }

        return outSteps;
    }
}
