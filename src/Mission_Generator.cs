/*
 * Builds fixed mission definitions in code and hands them out by enum value. Each builder creates
 * a Mission_Instance and sets its text and rewards. It then adds start conditions, acts, start and
 * completion actions, and objectives. Every CreateCondition and CreateAction call is given the
 * list the new item belongs to, and the returned object is then configured in place. The result is
 * meant for Mission_Manager.RegisterMission, which indexes the start conditions and later runs the
 * acts in list order.
 */
using System;
using System.Collections.Generic;
using static Event_System;
using SubClass;
using UnityEngine;

public class Mission_Generator
    {
        
        /// <summary>
        /// Returns null when the enum value matches no builder. It also returns null when a builder
        /// throws; the exception is caught and logged with the mission's enum name.
        /// Mission_Manager.RegisterMission ignores a null mission.
        /// </summary>
        public static Mission_Instance CreateMission(PregeneratedMissions inMission)
        {
            try
            {
                if (inMission == PregeneratedMissions.Arena_Roofs_Extraction)
                    return Return_Arena_Roofs_Extraction();

                if (inMission == PregeneratedMissions.Arena_Projects_Photos)
                    return Return_Arena_Projects_Photos();

                if (inMission == PregeneratedMissions.Arena_Projects_Pizza)
                    return Return_Arena_Projects_Pizza();
            }
            catch
            {
                Debug.LogError("<color=red>Mission Generation Failed: " + inMission + "! </color>");
            }
            return null;
        }
        
        public static Mission_Instance Return_Arena_Roofs_Extraction()
        {
            // This mission sets only its name. Because its Conditions_Start is empty,
            // RegisterMission gives it a single MapStart condition.
            Mission_Instance Result = new Mission_Instance("Data Extraction");

            return Result;
        }
        
        public static Mission_Instance Return_Arena_Projects_Photos()
        {
            Mission_Instance Result = new Mission_Instance("The Project Immortal");
            Result.myDescription = "Project Nexus drove its core scientists mad a long, long time ago. While their minds have been lost, their mad scrawlings still remain. Document and salvage anything you can.";
            Result.myCompletionText = "We'll set our eggheads to work interpreting those notes. The sanity of the Nexus science department will not have been lost in vain.";
            Result.CompletionCash = 300;
            Result.CompletionXP = 100;

            // Start condition: the wave count is compared with GEqual against Int1, so the mission
            // starts once the check reports 2 or more waves.
            Condition NeedsNumWaves = Event_System.CreateCondition(ConditionTypes.WaveCount, Result.Conditions_Start);
            NeedsNumWaves.myParameters.Int1 = 2;
            NeedsNumWaves.myParameters.myOperator = PriteVan.RelationalOps.GEqual;

            Mission_Act Act_PreStep = Result.NewAct("Immortalize Graffiti", "Seek out scientific graffiti and snap pictures of it for further study.");

            // When the first act starts, objects with serial "mission_graffiti" get the
            // "purposeGraffiti" interactive purpose. That purpose ID is what the objective
            // condition and the clear action below match on.
            Event_System.Action SpawnGraffitiObjectives = Event_System.CreateAction(ActionTypes.GiveInteractivePurpose, Act_PreStep.Actions_Start);
            SpawnGraffitiObjectives.myParameters.SerialNumber = "mission_graffiti";
            SpawnGraffitiObjectives.myParameters.Amount = 8;
            SpawnGraffitiObjectives.myParameters.Bool1 = true;
            SpawnGraffitiObjectives.myParameters.Bool2 = true;
            SpawnGraffitiObjectives.myParameters.myInteractivePurpose = new InteractivePurpose("purposeGraffiti", "", "Immortalize", "", ColorCategories.Objective);
            // All three use timers are zero here, unlike the computer purpose in the second act,
            // which uses 10, 20 and 2.
            SpawnGraffitiObjectives.myParameters.myInteractivePurpose.SetUseTimers(0, 0, 0);
            SpawnGraffitiObjectives.myParameters.myInteractivePurpose.SetUseIcon("UI/Icons/Interact_Photo");
            // Get_PopupComplete holds the lines available for the popup when a graffiti task is
            // completed.
            SpawnGraffitiObjectives.myParameters.myInteractivePurpose.Get_PopupComplete = new List<string> {"What madman drew this?", "The ravings of a sheer lunatic.", "Does this ink smell a bit of urine?", "Only a fractured mind could concoct this.", "You can see why this would drive someone insane.", "Is this brilliance? Or madness?", "This is the kind of crazy we're looking for.", "Imagination and insanity look so similar here...", "Whoever drew this has bigger problems than mere insanity.", "The diagrams make you shudder.", "You hope this mental sickness isn't contagious.", "Should you even be looking at these terrible drawings?", "Just looking at this makes your stomach sink", "You grip onto your sanity just a little tighter after this one.", "You can expect this one to show up again in your next nightmare.", "These horrible scribbles make you light-headed.", "Behold, a thing that ruined many talented minds."};
												
            Mission_Objective Obj_Download = Act_PreStep.NewObjective("Graffiti Remaining");
            // NewObjective's one-argument overload left this false, so it is switched on
            // afterwards.
            Obj_Download.TrackFirstCondition = true;

            // The objective completes when the TasksRemaining check for "purposeGraffiti" is
            // LEqual 0, meaning no graffiti tasks are left.
            Condition MustDownloadAll = Event_System.CreateCondition(ConditionTypes.TasksRemaining, Obj_Download.Conditions_Completion);
            MustDownloadAll.myParameters.SerialNumber = "purposeGraffiti";
            MustDownloadAll.myParameters.Int1 = 0;
            MustDownloadAll.myParameters.myOperator = PriteVan.RelationalOps.LEqual;
            // The starting remaining count is taken from the scene when the mission is built, not
            // when the act starts. It counts the Interactive_Main objects with serial
            // "mission_graffiti" that exist at that moment.
            MustDownloadAll.Amount_Remaining = Event_Manager.ReturnObjectsBySerialAndType<Interactive_Main>("mission_graffiti").Count;

            // On completion, any remaining "purposeGraffiti" tasks are cleared, so objects that
            // were not photographed lose their purpose.
            Event_System.Action ClearExtractionTasks = Event_System.CreateAction(ActionTypes.ClearTasks, Obj_Download.Actions_Completion);
            ClearExtractionTasks.myParameters.SerialNumber = "purposeGraffiti";

            // This second act begins only after the first act succeeds. ActComplete queues act
            // index 1, and CheckActsToStart starts it on a later frame.
            Mission_Act Act_Communicate = Result.NewAct("Process the Insanity", "Get to a working computer and send us your findings.");

            Event_System.Action SpawnRadioObjective = Event_System.CreateAction(ActionTypes.GiveInteractivePurpose, Act_Communicate.Actions_Start);
            SpawnRadioObjective.myParameters.SerialNumber = "mission_computer";
            SpawnRadioObjective.myParameters.Amount = 15;
            // "trackedUpload" is the tracked event name that the "Use a Computer" condition below
            // listens for. "purposePhotos" is the purpose ID that is cleared on completion.
            SpawnRadioObjective.myParameters.myInteractivePurpose = new InteractivePurpose("purposePhotos", "trackedUpload", "Upload Photos", "Composing Email", ColorCategories.Objective);
            SpawnRadioObjective.myParameters.myInteractivePurpose.SetUseTimers(10, 20, 2);
            SpawnRadioObjective.myParameters.myInteractivePurpose.SetUseIcon("UI/Icons/Interact_Computer");
            SpawnRadioObjective.myParameters.myInteractivePurpose.SuccessBurst = Resources.Load("Effects/Effect_LevelUp") as GameObject;
            SpawnRadioObjective.myParameters.myInteractivePurpose.Get_PopupComplete = new List<string> {"Files sent!", "Transfer complete!", "Upload Finished!"};

            // The variable is reused for the second act's objective. The first objective is
            // already stored in Act_PreStep.myObjectives, so reassigning the variable doesn't
            // affect it.
            Obj_Download = Act_Communicate.NewObjective("Use a Computer");
            Obj_Download.TrackFirstCondition = false;

            // This completes once the "trackedUpload" event is confirmed, with Int1 set to 1.
            Condition NeedsRadioUsed = Event_System.CreateCondition(ConditionTypes.TrackedEvent, Obj_Download.Conditions_Completion);
            NeedsRadioUsed.myParameters.String1 = "trackedUpload";
            NeedsRadioUsed.myParameters.Int1 = 1;

            Event_System.Action ClearCommTasks = Event_System.CreateAction(ActionTypes.ClearTasks, Obj_Download.Actions_Completion);
            ClearCommTasks.myParameters.SerialNumber = "purposePhotos";
            
            return Result;
        }
        
        public static Mission_Instance Return_Arena_Projects_Pizza()
        {
            Mission_Instance Result = new Mission_Instance("30 Minutes or Less");
            Result.myDescription = "Last anyone heard, Nexus Scientists locked themselves away in the apartments here. A pizza delivery ploy may actually get them to open up for us.";
            Result.myCompletionText = "Remember, no refunds!";
            Result.CompletionCash = 300;
            Result.CompletionXP = 100;

            // The pizza mission starts earlier than the photo mission: the wave count must be
            // GEqual 1.
            Condition NeedsNumWaves = Event_System.CreateCondition(ConditionTypes.WaveCount, Result.Conditions_Start);
            NeedsNumWaves.myParameters.Int1 = 1;
            NeedsNumWaves.myParameters.myOperator = PriteVan.RelationalOps.GEqual;

            Mission_Act Act_PreStep = Result.NewAct("30 Minutes or Less", "Pick up the Pizza on the roof, and throw it at the Locked Apartments to get them open.");

            // When the act starts, one mission-only quest item with serial "pizzatime" is spawned
            // at location "pizza_drop" using the Unique spawn method.
            Event_System.Action SpawnPizza = Event_System.CreateAction(ActionTypes.SpawnItem, Act_PreStep.Actions_Start);
            SpawnPizza.myParameters.myItem = new Parameters_Item();

            Debug.Log("Mission Generation: " + SpawnPizza.myParameters.myItem.Item);
            SpawnPizza.myParameters.myItem.SerialNumber = "pizzatime";
            SpawnPizza.myParameters.Amount = 1;
            SpawnPizza.myParameters.myItem.mySpawnMethod = SpawnCharMethod.Unique;
            SpawnPizza.myParameters.Location = "pizza_drop";
            SpawnPizza.myParameters.Bool1 = true;
            SpawnPizza.myParameters.Bool2 = true;
            SpawnPizza.myParameters.myItem.AmQuest = true;
            SpawnPizza.myParameters.myItem.MissionOnly = true;
            
            Event_System.Action SpawnDoorPurpose = Event_System.CreateAction(ActionTypes.GiveTargetPurpose, Act_PreStep.Actions_Start);
            SpawnDoorPurpose.myParameters.SerialNumber = "pizzadoor";
            // The doors with serial "pizzadoor" get a target purpose whose second argument,
            // "pizzadelivered", is the tracked event that the "Deliveries" condition counts.
            SpawnDoorPurpose.myParameters.myTargetPurpose = new TargetPurpose("pizzadoor", "pizzadelivered");
            SpawnDoorPurpose.myParameters.myTargetPurpose.Get_PopupComplete = new List<string> {"Someone's coming!"};
            // When this flag is set, the completion event of the purpose's owner interactive also
            // runs when the door target is hit.
            SpawnDoorPurpose.myParameters.myTargetPurpose.RunOwnerInteractiveCompletionEvent = true;
            SpawnDoorPurpose.myParameters.Int1 = -1;
            SpawnDoorPurpose.myParameters.Bool1 = true;
            SpawnDoorPurpose.myParameters.Bool2 = false;
            

            // This is a fail objective, and BeginAct pre-counts it as complete. With two
            // objectives, index 0 is counted at the start, so completing "Deliveries" brings the
            // count to 2 of 2. That success completes the mission, because this is the only act.
            // The fail objective has no completion conditions, so it is indexed under no condition
            // type and is never checked.
            Mission_Objective Obj_PreStep = Act_PreStep.NewObjective("Toss pizza at the Apartment Doors!");
            Obj_PreStep.amFailObjective = true;						
            
            Mission_Objective Obj_Download = Act_PreStep.NewObjective("Deliveries");
            Obj_Download.TrackFirstCondition = true;

            // Deliveries are counted on the "pizzadelivered" tracked event, with Amount set to 4.
            Condition NeedsRadioUsed = Event_System.CreateCondition(ConditionTypes.TrackedEvent, Obj_Download.Conditions_Completion);
            NeedsRadioUsed.myParameters.String1 = "pizzadelivered";
            NeedsRadioUsed.myParameters.Amount = 4;

            
            return Result;
        }

    }
