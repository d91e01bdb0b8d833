/*
 * Holds the data for one stage of a mission: its name and description, the actions run when the
 * stage starts and ends, and its objectives. Mission_Manager.BeginAct reads these fields,
 * registers each objective and marks the description as announced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
    public class Mission_Act
    {
        public Mission_Act(string inName, string inDescription)
        {
            this.myName = inName;
            this.myDescription = inDescription;
        }
        
        [SerializeField] public string myName = "New Act";
        public string mySerialNumber = "";
        [TextArea(1, 10)] public string myDescription = "We're going to have to act fast.";

        [Space(10f)] public List<Event_System.Action> Actions_Start = new List<Event_System.Action>();
        public List<Event_System.Action> Actions_Completion = new List<Event_System.Action>();

        [Space(10f)] public List<Mission_Objective> myObjectives = new List<Mission_Objective>();
        
        /// <summary>
        /// Mission_Manager.BeginAct sets this after showing the act's announcement, so later calls
        /// to BeginAct for the same act object don't show it again.
        /// </summary>
        [HideInInspector] public bool PlayedObjectiveDescription = false;
        
        public Mission_Objective NewObjective(string inName)
        {
            // This overload sets TrackFirstCondition to false, overriding Mission_Objective's
            // field default of true.
            return NewObjective(inName, false);
        }
        public Mission_Objective NewObjective(string inName, bool inTrackFirstObjective)
        {
            Mission_Objective newObjective = new Mission_Objective(inName);
            // The objective is appended, so objective indices follow creation order;
            // Mission_Manager records completed objectives by these indices.
            myObjectives.Add(newObjective);
            newObjective.TrackFirstCondition = inTrackFirstObjective;
            return newObjective;
        }
    }
