/*
 * Runs missions as a single scene-wide manager that the static methods reach through
 * currentManager. Missions and active objectives are indexed by condition type, so CheckConditions
 * scans only those that wait on the reported type. Starting a mission queues its current act in
 * ActsToStartByMission, and Update starts queued acts once play has settled. BeginAct registers
 * the act's objectives; ObjectiveComplete leads to ActComplete, which queues the next act or calls
 * MissionComplete. Removals from the indexes are collected in MissionsToRemove and
 * ObjectivesToRemove and applied after the scan loops, so the lists are not changed while being
 * enumerated.
 */
using System.Collections.Generic;
using static Event_System;
using SubClass;
using UnityEngine;

public class Mission_Manager : MonoBehaviour
    {

        public static Mission_Manager currentManager = null;
        /// <summary>
        /// currentManager is assigned first because RegisterMission returns early without it. An
        /// exception from one card is swallowed, so the remaining cards still register.
        /// </summary>
        private void Awake()
        {
            currentManager = this;
            
            foreach (var card in testMissions)
            {
                try
                {
                    RegisterMission(card.Mission);
                }
                catch
                {
                }
            }
            
            foreach (var card in LocalMissions)
            {
                try
                {
                    RegisterMission(card.Mission);
                }
                catch
                {
                }
            }
        }

        private void Update()
        {
            // Queued acts are polled every frame, because they are started only when
            // CheckActsToStart's conditions allow.
            CheckActsToStart();
        }
        
        
        public static void RegisterMission(Mission_Instance inMission)
        {
            if (!currentManager || inMission == null)
                return;

            // A mission with no start conditions gets a MapStart condition, so it is indexed under
            // at least one type.
            if (inMission.Conditions_Start.Count == 0)
            {
                inMission.Conditions_Start.Add(Event_System.CreateCondition(ConditionTypes.MapStart));
            }
            
            foreach (Condition cond in inMission.Conditions_Start)
            {
                // The indexing below reads MissionsByCondition[cond.myType] directly, so it relies
                // on this call leaving a list under that key.
                PriteVan.VerifyDictionaryKey(currentManager.MissionsByCondition, cond.myType, new List<Mission_Instance>());

                if (!inMission.retainConditionProgress)
                    cond.ResetProgress();
				
                // The Contains check keeps one entry per mission per type. This covers two start
                // conditions of the same type, or registering the same mission again.
                if (!currentManager.MissionsByCondition[cond.myType].Contains(inMission))
                    currentManager.MissionsByCondition[cond.myType].Add(inMission);
            }

            //Immediate Actions
            foreach (Action act in inMission.Actions_Exists)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
        }
        public List<StatCard_Mission> testMissions = new List<StatCard_Mission>();
        public List<StatCard_Mission> LocalMissions = new List<StatCard_Mission>();
        
        /// <summary>
        /// LiveMissions holds the missions between BeginMission and MissionComplete, and
        /// MissionIsActive checks it to stop a running mission from starting twice.
        /// </summary>
        List<Mission_Instance> LiveMissions = new List<Mission_Instance>();
        public Dictionary<ConditionTypes, List<Mission_Instance>> MissionsByCondition = new Dictionary<ConditionTypes, List<Mission_Instance>>();


        
        /// <summary>
        /// Returns null when there is no manager. A new ref object is made on each call, so the
        /// Contains check only stops duplicates within this call, for example two completion
        /// conditions of the same type.
        /// </summary>
        public static ObjectiveRefStorage RegisterObjective(Mission_Objective inObjective, MissionProgressTracker inTracker)
        {
            if (!currentManager)
                return null;
			
            
            ObjectiveRefStorage refStorage = new ObjectiveRefStorage();
            refStorage.myProgressTracker = inTracker;
            refStorage.myObjective = inObjective;
			
            Debug.Log("<color=cyan>Registering Objective: </color><color=white>" + inObjective.myName.Replace("\n", "").Replace("\n", "") + "</color><color=cyan> from Mission </color><color=white>" + inTracker.myMission.myName + "</color>");

            foreach (Condition cond in inObjective.Conditions_Completion)
            {
                PriteVan.VerifyDictionaryKey(currentManager.ObjectivesByCondition, cond.myType, new List<ObjectiveRefStorage>());

                if (!inTracker.myMission.retainConditionProgress)
                    cond.ResetProgress();
				
                if (!currentManager.ObjectivesByCondition[cond.myType].Contains(refStorage))
                    currentManager.ObjectivesByCondition[cond.myType].Add(refStorage);
            }
            
            return refStorage;
        }
        public Dictionary<ConditionTypes, List<ObjectiveRefStorage>> ObjectivesByCondition = new Dictionary<ConditionTypes, List<ObjectiveRefStorage>>();
        
        /// <summary>
        /// Links an objective to the tracker of its running mission. Its myObjectiveUI, if set, is
        /// told to complete when the ref is cleared.
        /// </summary>
        public class ObjectiveRefStorage
        {
            public Mission_Objective myObjective = null;
            public MissionProgressTracker myProgressTracker = null;
            public ObjectiveUI myObjectiveUI = null;
        }
        
        
        /// <summary>
        /// Missions are checked before objectives. A mission that starts on this check only queues
        /// its act, so its objectives are registered on a later frame and can't complete on this
        /// same event.
        /// </summary>
        public static void CheckConditions(Event_Manager.ConditionToCheck inCondition)
        {
            if (!currentManager)
                return;
			
            currentManager.CheckObjectives_StartMission(inCondition.myType, inCondition.myParameters);
            currentManager.CheckConditions_MissionActObjective(inCondition.myType, inCondition.myParameters);
        }
        
        public void CheckObjectives_StartMission(ConditionTypes inType, Parameters_ConditionCheck inParameters)
        {
            if (!MissionsByCondition.ContainsKey(inType))
                return;
			
            Debug.Log("<color=white>Checking</color><color=cyan> MISSIONS </color><color=white>for </color><color=yellow>" + inType + "</color>");
            
            // BeginMission only queues the mission in MissionsToRemove, because removing it from
            // this list during the foreach would break the enumeration.
            foreach (Mission_Instance mission in MissionsByCondition[inType])
            {
                if (Event_Manager.TrackAndConfirmConditions(mission.myName, inType, mission.Conditions_Start, inParameters))
                    BeginMission(mission);
            }
            ClearRemoveableMissions();
        }
        
        
        public void CheckConditions_MissionActObjective(ConditionTypes inType, Parameters_ConditionCheck inParameters)
        {
            if (!ObjectivesByCondition.ContainsKey(inType))
                return;

            foreach (ObjectiveRefStorage objective in ObjectivesByCondition[inType])
            {
                // Refs already queued for removal are skipped. For example, if an earlier
                // objective in this loop completed the act, ActComplete queued every ref of that
                // tracker, so its sibling objectives won't complete as well.
                if (!ObjectivesToRemove.Contains(objective) && Event_Manager.TrackAndConfirmConditions("Mission Objective", inType, objective.myObjective.Conditions_Completion, inParameters))
                    ObjectiveComplete(objective.myProgressTracker, objective);
            }
            
            ClearRemovableObjectives();
        }
        
        List<Mission_Instance> MissionsToRemove = new List<Mission_Instance>();
        List<ObjectiveRefStorage> ObjectivesToRemove = new List<ObjectiveRefStorage>();

        /// <summary>
        /// Each pending mission is removed from the list of every one of its start condition types,
        /// so it can't start again. Remove does nothing when the mission is absent.
        /// </summary>
        public void ClearRemoveableMissions()
        {
            while (MissionsToRemove.Count > 0)
            {
                foreach (Condition cond in MissionsToRemove[0].Conditions_Start)
                {
                    MissionsByCondition[cond.myType].Remove(MissionsToRemove[0]);
                }
                MissionsToRemove.RemoveAt(0);
            }            
        }
        
        public void ClearRemovableObjectives()
        {
            while (ObjectivesToRemove.Count > 0)
            {
                // The UI is notified before the ref is unindexed. A ref queued more than once is
                // processed each time, and its later Remove calls find nothing.
                if (ObjectivesToRemove[0].myObjectiveUI)
                    ObjectivesToRemove[0].myObjectiveUI.CompleteObjective();
                
                foreach (Condition cond in ObjectivesToRemove[0].myObjective.Conditions_Completion)
                {
                    ObjectivesByCondition[cond.myType].Remove(ObjectivesToRemove[0]);
                }
                ObjectivesToRemove.RemoveAt(0);
            }            
        }
        
        
        //Acts to Start
        Dictionary<MissionProgressTracker, int> ActsToStartByMission = new Dictionary<MissionProgressTracker, int>();
        /// <summary>
        /// Queued acts wait until no transition is running, timeInSceneReal is over 60, and the
        /// game is not paused. The queue is cleared only after every queued act has begun.
        /// </summary>
        public void CheckActsToStart()
        {
            if (ActsToStartByMission.Keys.Count == 0 || Transitions_Main.ReturnTransitionRunning() || Game_Manager.timeInSceneReal <= 60 || Game_Manager.ReturnPaused())
                return;

            foreach (MissionProgressTracker tracker in ActsToStartByMission.Keys)
            {
                BeginAct(tracker, ActsToStartByMission[tracker]);
            }
            ActsToStartByMission.Clear();
        }
        
        /// <summary>
        /// This does nothing for a live mission. An existing tracker is reused, so the queued act
        /// is the tracker's currentAct; a new tracker starts at act 0.
        /// </summary>
        public static void BeginMission(Mission_Instance inMission)
        {
            if (currentManager.MissionIsActive(inMission))
                return;

            Debug.Log("<color=white>Mission Occurs: </color><color=green>" + inMission.myName + "</color>");

            currentManager.LiveMissions.Add(inMission);
            var tracker = inMission.myTracker ?? new MissionProgressTracker(inMission);
            inMission.myTracker = tracker;
            
            //Immediate Actions
            foreach (Action act in tracker.myMission.Actions_Start)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
            
            // This queues the mission's removal from the start condition index, so it stops
            // waiting on those conditions once it has begun.
            currentManager.MissionsToRemove.Add(inMission);
            // The tracker is the key and the act index is the value, so CheckActsToStart later
            // calls BeginAct(tracker, currentAct).
            PriteVan.VerifyDictionaryKey(currentManager.ActsToStartByMission, tracker, tracker.currentAct);
        }
        
        private bool MissionIsActive(Mission_Instance inMission)
        {
            return LiveMissions.Contains(inMission);
        }

        /// <summary>
        /// Holds the runtime state of a running mission: the index of its current act, the indices
        /// of completed objectives in that act, and its UI panel.
        /// </summary>
        public class MissionProgressTracker
        {
            public Mission_Instance myMission = null;
            public int currentAct = 0;
            public List<int> objectivesComplete = null;
            public MissionPanel myMissionUI = null;
            
            public MissionProgressTracker(Mission_Instance inMission)
            {
                this.myMission = inMission;
            }
        }
        
        /// <summary>
        /// objectivesComplete is rebuilt for each act, and fail objectives are counted up front.
        /// For example, with objectives [fail, normal], the list starts as [0], so finishing the
        /// normal one reaches 2 of 2. The panel is created once per tracker and then updated for
        /// each act.
        /// </summary>
        public static void BeginAct(MissionProgressTracker inTracker, int inAct)
        {
            inTracker.currentAct = inAct;
            inTracker.objectivesComplete = new List<int>();
            
            //Create Objective Refs
            List<ObjectiveRefStorage> TempRefBin = new List<ObjectiveRefStorage>();
            for (int i = 0; i < inTracker.myMission.Acts[inTracker.currentAct].myObjectives.Count; i++)
            {
                TempRefBin.Add(RegisterObjective(inTracker.myMission.Acts[inTracker.currentAct].myObjectives[i], inTracker));
                if (inTracker.myMission.Acts[inTracker.currentAct].myObjectives[i].amFailObjective)
                    inTracker.objectivesComplete.Add(i);
            }
            
            //Update UI
            if (!inTracker.myMissionUI)
            {
                inTracker.myMissionUI = UI_Game.NewMissionPanel(inTracker);
            }
            inTracker.myMissionUI.UpdateAct(TempRefBin);
            
            //Immediate Actions
            foreach (Action act in inTracker.myMission.Acts[inTracker.currentAct].Actions_Start)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
            
            if (!inTracker.myMission.Acts[inTracker.currentAct].PlayedObjectiveDescription)
            {
                // Act 0 is announced as "MISSION\nENGAGED" with an orange extra colour. Later acts
                // are announced as "NEW\nOBJECTIVE" with no colour list.
                List<string> Output = new List<string> {inTracker.myMission.Acts[inTracker.currentAct].myName, inTracker.myMission.Acts[inTracker.currentAct].myDescription, inTracker.currentAct == 0 ? "MISSION\nENGAGED" : "NEW\nOBJECTIVE"};
                List<Color> Colorization = inTracker.currentAct == 0 ? UI_Announcement.ReturnExtraColorOnly(new Color(1f, .65f, 0)) : null;
                UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Objective, Output, Colorization, 0);
				
                inTracker.myMission.Acts[inTracker.currentAct].PlayedObjectiveDescription = true;
            }
        }

        /// <summary>
        /// When a fail objective completes, it fails the act and so the mission. That branch
        /// returns without queuing the ref itself, but ActComplete has already queued every ref of
        /// this tracker.
        /// </summary>
        public static void ObjectiveComplete(MissionProgressTracker inTracker, ObjectiveRefStorage inObjectiveRef)
        {
            Debug.Log("<color=white>Objective Occurs: </color><color=green>" + inObjectiveRef.myObjective.myName.Replace("\n", "").Replace("\n", "") + "</color>");

            // If a "Fail" objective is completed, fail the act.
            if (inObjectiveRef.myObjective.amFailObjective)
            {
                ActComplete(inTracker, false);
                return;
            }
            
            // Check if Act is complete
            inTracker.objectivesComplete.Add(inTracker.myMission.Acts[inTracker.currentAct].myObjectives.IndexOf(inObjectiveRef.myObjective));
            foreach (Action act in inObjectiveRef.myObjective.Actions_Completion)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
            
            // The act is complete when the number of entries reaches the objective count. Example:
            // 2 objectives, one pre-counted fail objective plus this one, gives 2 >= 2.
            if (inTracker.objectivesComplete.Count >= inTracker.myMission.Acts[inTracker.currentAct].myObjectives.Count)
            {
                ActComplete(inTracker, true);
            }
            
            currentManager.ObjectivesToRemove.Add(inObjectiveRef);
        }

        public static void ActComplete(MissionProgressTracker inTracker, bool inSuccess)
        {
            //Clear Objectives
            foreach (List<ObjectiveRefStorage> list in currentManager.ObjectivesByCondition.Values)
            {
                // Each list is copied before filtering, so the index lists themselves are
                // untouched until ClearRemovableObjectives runs. A ref indexed under several types
                // is queued once per list.
                List<ObjectiveRefStorage> clearableList = new List<ObjectiveRefStorage>(list);
                clearableList.RemoveAll(o => o.myProgressTracker != inTracker);
                currentManager.ObjectivesToRemove.AddRange(clearableList);
            }
            
            //Immediate Actions
            foreach (Action act in inTracker.myMission.Acts[inTracker.currentAct].Actions_Completion)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
            
            // A failure always ends the mission. Otherwise, with 2 acts, currentAct 0 queues act
            // 1, and currentAct 1 reaches Count - 1 and completes the mission.
            if (!inSuccess || inTracker.currentAct >= inTracker.myMission.Acts.Count - 1) //Complete
            {
                MissionComplete(inTracker, inSuccess);
                return;
            }
            
            PriteVan.VerifyDictionaryKey(currentManager.ActsToStartByMission, inTracker, inTracker.currentAct + 1);
        }
        
        public static void MissionComplete(MissionProgressTracker inTracker, bool inSuccess)
        {
            Debug.Log("<color=green>MISSION " + ((inSuccess) ? "VICTORY" : "FAILURE") + ":</color>: " + inTracker.myMission.myName + "!!");
            
            currentManager.LiveMissions.Remove(inTracker.myMission);
            
            //Immediate Actions
            foreach (Action act in inSuccess ? inTracker.myMission.Actions_Success : inTracker.myMission.Actions_Failure)
            {
                Event_ActionFunctions.RunActionFunction(act);
            }
            
            // On success, the announcement shows myCompletionText; on failure, it shows the
            // mission's description instead.
            List<string> Output = new List<string> { inTracker.myMission.myName, (inSuccess ? inTracker.myMission.myCompletionText : inTracker.myMission.myDescription), "MISSION\n"+ (inSuccess ? "SUCCESS" : "FAILED")  };
            UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Objective, Output, UI_Announcement.ReturnExtraColorOnly(inSuccess ? Color.green : Color.red), 0);
			
            // Rewards are paid only on success, after the panel has been ended.
            inTracker.myMissionUI.EndMission();
            if (inSuccess)
                inTracker.myMission.MissionSuccess();
        }
        
        public List<MissionProgressTracker> successfulMissions = new List<MissionProgressTracker>();
    }
