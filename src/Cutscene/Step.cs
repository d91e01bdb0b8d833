/*
 * Holds one serializable cutscene step: an actor line, an optional emote, a camera, a waypoint
 * move and a special action. BeginMe starts the step. It resolves the actor from ActorSerial, may
 * cancel the cutscene, and issues movement orders and the action through RunActions. It then
 * speaks or narrates the line, plays the emote and sound, activates the camera and sets
 * depth-of-field focus. ReturnFinished is polled with a frame count and reads the chatter and
 * narration state that BeginMe stored. CompleteStep fires the completion event and the tracked
 * condition, once per step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cutscene
{
    [System.Serializable]
    public class Step
    {
        /// <summary>
        /// May hold several comma-separated serials. BeginMe takes the first that resolves, while
        /// RunActions acts on all of them.
        /// </summary>
        [SerializeField] public string ActorSerial;
        [TextArea(1, 10)] public string Blurb = "Blah";
        public VoiceTypes Voice = VoiceTypes.Dialogue;
        [FMODUnity.EventRef] public string StartSound;
        [SerializeField] public string SpeakingTo = "";
        public bool SkipOverride;
        
        // Added for dynamic message display.
        // See also Step:CompleteStep()
        public string TrackedEvent;  
        
        public AnimationClip Emote;
        public Camera ViewCamera;

        [Tooltip("Look at speaker by this quantity, 0 to 1.")]
        [Range(0, 1)] public float FocusOnSpeakerAmount;
        /// <summary>
        /// Duration in seconds. Zero or less, including the default -1, means the step waits on its
        /// actor's speech or narration instead of a timer.
        /// </summary>
        [SerializeField] public float Timespan = -1;

        public Room_Point Waypoint;
        public bool MoveOrderPermanent;

        public StepActionTypes Action;

        /// <summary>
        /// Members from RagdollActor on carry explicit values. Unity serializes enums as their
        /// integer values, so renumbering them would change which action stored steps run.
        /// </summary>
        public enum StepActionTypes
        {
            None,

            // ReSharper disable once UnusedMember.Global
            RagdollActor = 19,

            DieActor = 20,
            RemoveActor = 21,
            DespawnMissionActor = 22,
            ResetAiModules = 23,
            TeleportToMark = 24,
            SprintToMark = 25,
            DestroyWeapons = 26,
            RezActor = 27,
            CamShake = 28,
            ForceActorList = 29,
            EndEmotes = 30,
            FacePlayer = 31,
            WalkToMark = 32,
            EmoteIsMelee = 33,
            NoSprint = 34
        }

        /// <summary>
        /// myChatter is the actor's speech popup when the line is spoken in the world; myNarration
        /// is the narration entry when dialog is shown as narration. ReturnFinished waits on both.
        /// </summary>
        private Popup.Popup_Base myChatter;
        private UI_Narration.NarrationEntry myNarration;
        
        [Space(10)] public Event_Ticket CompletionEvent;

        public void SetTimespan(float timeInSeconds)
        {
            Timespan = timeInSeconds;
        }

        public float GetTimespan()
        {
            return Timespan;
        }

        // This function was bugging me.
        public bool ReturnFinished(Cutscene_Instance inCutscene, float inTimeInFrames,
                                   bool inCutsceneUnskippable)
        {
            // Skipping requires one of two things. Either the unskippable flag equals
            // SkipOverride, so an unskippable cutscene's step skips only with SkipOverride set and
            // a skippable one's only without it. Or LeftControl is held in a debug build. Beyond
            // that, the minimum skip time must have passed, the submit button must be reserved,
            // the game must not be paused, and Escape must not have been pressed this frame.
            if ((inCutsceneUnskippable == SkipOverride ||
                 (Debug.isDebugBuild && Input.GetKey(KeyCode.LeftControl))) &&
                inTimeInFrames >= UI_Narration.SkipTime && UI_Keystrokes.ReserveButton_MenuSubmit() &&
                !Game_Manager.ReturnPaused() && !Input.GetKeyDown(KeyCode.Escape))
            {
                return true;
            }

            // Seconds are converted to frames. For example, Timespan 3 with fixedDeltaTime 0.02
            // finishes once inTimeInFrames reaches 150.
            if (Timespan > 0 && inTimeInFrames >= Timespan / Time.fixedDeltaTime)
            {
                return true;
            }

            // An untimed step finishes when no actor resolved, or when no speech popup is held and
            // any narration entry has completed.
            return Timespan <= 0 && (!myActor || (myChatter == null && (myNarration == null || myNarration.amComplete)));
        }

        /// <summary>
        /// Set by BeginMe's serial lookup and read by ReturnFinished.
        /// </summary>
        [HideInInspector] public Target_Object myActor;
        /// <summary>
        /// Guards CompleteStep so its event and condition run at most once.
        /// </summary>
        [HideInInspector] public bool stepComplete;

        public void BeginMe(Dictionary<string, Target_Object> allActors, Cutscene_Instance inCutscene,
                            bool inCutsceneSkippable, bool dialogAsNarration, bool allowOutsideActors)
        {
            // Rebuilds the cutscene's actor set before the serial lookup, so members of the new
            // player squad can be matched below.
            if (Action == StepActionTypes.ForceActorList)
            {
                inCutscene.GiveActorsAndAssign(Cutscene_Actions
                    .WipePlayerSquadAndStartOver(inCutscene.ReturnCurrentActors(),
                        inCutscene.ForceNewPlayerSquad,
                        inCutscene.myRoom));
            }

            // The first serial found in the cutscene's dictionary wins. Otherwise, when outside
            // actors are allowed, the first serial that resolves to a Combatant_Base in the scene
            // is used.
            foreach (string serial in TextFormatter.ConvertCommasToArray(ActorSerial, true))
            {
                if (allActors.ContainsKey(serial))
                {
                    myActor = allActors[serial];
                    break;
                }

                // Iterate if we don't have a match.
                if (!allowOutsideActors)
                {
                    continue;
                }

                // Assigned even when the lookup finds nothing. The check below then moves on to
                // the next serial.
                myActor = Event_Manager.ReturnObjectBySerialAndType<Combatant_Base>(serial);

                if (!myActor)
                {
                    continue;
                }

                Debug.Log("<color=green> Found outside actor <color=white>" + myActor.name +
                          "</color> to use for Cutscene!</color>");
                break;
            }

            // The cancel check runs after actor lookup but before any orders, lines, sounds or
            // camera changes. A cancelled step therefore only keeps the effect of ForceActorList.
            if (inCutscene.CheckCancelCutscene())
            {
                inCutscene.CancelCutscene();
                return;
            }

            RunActions(allActors, allowOutsideActors, inCutscene);

            // The actor acts if it is not a combatant, is alive, or is dead but in a non-temporary
            // squad or forced incapacitated. Since && binds tighter than ||, the last part reads
            // (squad present and not temporary) or incapForced.
            if (myActor && (!myActor.myType_Combatant || !myActor.AmDead() ||
                            (myActor.MySquad != null && !myActor.MySquad.squadTemporary ||
                             myActor.myType_Combatant.incapForced)))
            {
                if (SpeakingTo != "")
                {
                    var speakingToObj = Event_Manager.ReturnObjectBySerialAndType<Target_Object>(SpeakingTo);

                    // A look target is set only when the addressee is in the same room as the
                    // speaker.
                    if (speakingToObj && speakingToObj.myRoom == myActor.myRoom)
                    {
                        myActor.myController.myLookTarget = speakingToObj;
                    }
                }

                if (Blurb != "")
                {
                    if (dialogAsNarration)
                    {
                        if (Voice == VoiceTypes.Dialogue && Blurb.Substring(Blurb.Length - 1, 1) != "!")
                        {
                            myNarration = UI_Narration.NarrateLine(myActor, Blurb, VoiceTypes.Dialogue);
                        }
                        else
                        {
                            myNarration = UI_Narration.NarrateLine(myActor, Blurb, Voice);
                        }
                    }
                    else
                    {
                        // The popup is taken after SpeakLine so ReturnFinished can wait for that
                        // line's speech.
                        myActor.SpeakLine(Blurb);
                        myActor.PlayVoice(VoiceTypes.Dialogue);
                        myChatter = myActor.myPersonalInterface.mySpeech;
                    }
                }

                if (Emote)
                {
                    // When the cutscene locks both actors and player, a combatant is first pulled
                    // out of any entrance it is using.
                    if (myActor.myType_Combatant && myActor.myType_Combatant.currentEntrance &&
                        inCutscene.DisableControls == DisableControlsList.ActorsAndPlayer)
                    {
                        myActor.myType_Combatant.currentEntrance.QuickExit(myActor.myType_Combatant);
                    }

                    if (myActor.myType_Auto)
                    {
                        // Auto-type actors get the SpeakingTo string passed to PlayEmote, not the
                        // Emote clip.
                        myActor.myType_Auto.PlayEmote(SpeakingTo, true);
                    }
                    else if (myActor.myType_Combatant && !myActor.myType_Combatant.currentRepository)
                    {
                        // The second argument is false when teleporting. Otherwise it is true if
                        // there is no step camera, no current cutscene camera, or the current
                        // camera is this step's camera and either the camera change has frames or
                        // this is not the first step. The third argument requires an unlocked
                        // controller and a synched actor.
                        myActor.myType_Combatant.PlayAsEmote(Emote,
                            Action != StepActionTypes.TeleportToMark &&
                            (!ViewCamera || !inCutscene.CurrentCamera ||
                             inCutscene.CurrentCamera.myCam == ViewCamera &&
                             (inCutscene.CameraChangeFrames.x != 0 || inCutscene.ReturnCurrentStepIndex() != 0)),
                            !myActor.myController.AmLocked() && myActor.amSynched);
                        if (Action == StepActionTypes.EmoteIsMelee)
                        {
                            myActor.SetStateLite(StateList.Melee);
                        }
                    }
                }
            }
            else if (dialogAsNarration)
            {
                // With no usable actor, the line is narrated under the "Turret" chatter card, and
                // only when the cutscene is not skippable.
                if (Blurb != "" && !inCutsceneSkippable)
                {
                    myNarration = UI_Narration.NarrateLine(StatCard_Base
                            .ReturnCardByName<StatCard_Chatter>("Turret"),
                        "", Blurb,
                        Voice == VoiceTypes.Dialogue ? VoiceTypes.Dialogue : Voice);
                }
            }

            if (StartSound != "")
            {
                var thisActor = myActor;
                // The sound plays at the actor's cutscene transform when one exists, and without a
                // position otherwise.
                if (thisActor && thisActor.myCutscene && thisActor.myCutscene.myTransform)
                {
                    Audio_Manager.PlaySound(StartSound, thisActor.myCutscene.myTransform.position);
                }
                else
                {
                    Audio_Manager.PlaySound(StartSound);
                }
            }

            if (ViewCamera)
            {
                // The trigger fires only when the camera's Animator has a controller. The camera
                // object is activated either way.
                camAnim = ViewCamera.GetComponent<Animator>();

                if (camAnim && camAnim.runtimeAnimatorController)
                {
                    camAnim.SetTrigger("ToggleMe");
                }

                ViewCamera.gameObject.SetActive(true);
            }

            // When the cutscene overrides depth of field for this step, this actor becomes the
            // focal actor. Otherwise any earlier focal actor's override is cancelled;
            // currentFocalActor is left as it is.
            if (inCutscene.CutsceneOverridesDoF(this))
            {
                inCutscene.currentFocalActor = myActor;
                Cam_Main.SetFocusOverride(myActor);
            }
            else if (inCutscene.currentFocalActor != null)
            {
                Cam_Main.CancelFocusOverride(inCutscene.currentFocalActor);
            }
        }

        public void RunActions(Dictionary<string, Target_Object> allActors, bool allowOutsideActors,
                               Cutscene_Instance inCutscene)
        {
            // A dictionary key matches if it occurs anywhere in the ActorSerial string. For
            // example, key "A1" is found in "A12,B2". Only entries with a combatant are added.
            List<Combatant_Base> actorList = new List<Combatant_Base>();
            foreach (var pair in allActors)
            {
                if (!ActorSerial.Contains(pair.Key) || !pair.Value || !pair.Value.myType_Combatant)
                {
                    continue;
                }

                actorList.Add(pair.Value.myType_Combatant);
            }

            if (allowOutsideActors)
            {
                // Serials missing from the dictionary add every combatant the scene returns for
                // that serial.
                foreach (string serial in TextFormatter.ConvertCommasToArray(ActorSerial, true))
                {
                    if (!allActors.ContainsKey(serial))
                    {
                        actorList.AddRange(Event_Manager.ReturnObjectsBySerialAndType<Combatant_Base>(serial));
                    }
                }
            }

            // With a waypoint, each actor's path is cleared unless it is inside a door path. Its
            // combat-urgency orders are dropped, and its emote is ended unless this step has one.
            // Then a single move order sends the whole list to the mark.
            if (Waypoint)
            {
                foreach (Combatant_Base combatant in actorList)
                {
                    if (!combatant)
                    {
                        continue;
                    }

                    if (!combatant.AmDoorPath_Inside())
                    {
                        Pathfind_Main.ClearWaypoints(combatant);
                    }

                    combatant.myOrders[Orders_Manager.OrderUrgency.Combat].Clear();

                    if (!Emote)
                    {
                        combatant.AttemptEndEmote();
                    }
                }

                Orders_Manager.IssueOrder(actorList, true,
                    Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.CutsceneMark,
                    Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Cutscene,
                    Waypoint.myPosition,
                    Waypoint.ReturnForward(),
                    Waypoint, Waypoint.myRoom, false, MoveOrderPermanent);
            }
            else
            {
                if (!inCutscene.AmCancelled)
                {
                    // Without a waypoint, locked actors with no pending combat orders get a move
                    // order to where they already stand. Actors on a door path are sent to its
                    // last point instead, and actors in a repository are skipped.
                    for (int i = 0; i < actorList.Count; i++)
                    {
                        if (!actorList[i] || !actorList[i].HaveController() ||
                            !actorList[i].myController.AmLocked() ||
                            actorList[i].myOrders[Orders_Manager.OrderUrgency.Combat].Count != 0)
                        {
                            continue;
                        }

                        var newPos = actorList[i].myTransform.position;
                        var newDir = actorList[i].myTransform.forward;

                        var goodToGo = true;
                        if (actorList[i].AmDoorPath_Inside() && actorList[i].myWaypoints.Count > 0)
                        {
                            // ^1 indexes the last waypoint of the door path.
                            newPos = actorList[i].myWaypoints[^1].myPoint;
                            newDir = actorList[i].myWaypoints[^1].myDir;
                        }
                        else if (actorList[i].currentRepository)
                        {
                            goodToGo = false;
                        }

                        if (goodToGo)
                        {
                            Orders_Manager.IssueOrder(actorList[i], true,
                                Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.None,
                                Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Cutscene,
                                newPos,
                                newDir,
                                null, actorList[i].myRoom, true, false);
                        }
                    }
                }
            }
            
            // The step's action runs last, on the same list the movement orders used.
            Cutscene_Actions.PerformAction(Action, actorList, inCutscene);
        }

        public void CompleteStep()
        {
            // Repeat calls return here, so the completion event cannot fire twice.
            if (stepComplete)
            {
                return;
            }

            stepComplete = true;

            if (CompletionEvent != null)
            {
                Event_Manager.CheckAndRunEventTicket(CompletionEvent);
            }
            
            // Track the Step, see Step.TrackedEvent
            if (TrackedEvent != "")
            {
                Parameters_ConditionCheck p = new Parameters_ConditionCheck();
                p.String = TrackedEvent;
                p.AmountChange = 1; // Step completed once
                Event_Manager.CheckCondition(ConditionTypes.TrackedEvent, p);
            }
        }

        private Animator camAnim;
    }
}
