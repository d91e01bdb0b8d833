/*
 * Holds the serializable data for one objective: its completion conditions, which Mission_Manager
 * indexes by type, and the actions run when it completes. amFailObjective makes completing it fail
 * the act.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
    public class Mission_Objective
    {
        public Mission_Objective(string inName)
        {
            this.myName = inName;
        }

        [SerializeField] public string myName = "New Objective";
        public string mySerialNumber = "";
        public bool amHidden = false;
        /// <summary>
        /// A fail objective is counted as done when its act begins. If its conditions are ever met,
        /// the act fails.
        /// </summary>
        public bool amFailObjective = false;
        
        public bool TrackFirstCondition = true;

        [Space(10)] public List<Event_System.Condition> Conditions_Completion = new List<Event_System.Condition>();
        [Space(10)] public List<Event_System.Action> Actions_Completion = new List<Event_System.Action>();
    }
