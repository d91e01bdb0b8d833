/*
 * Defines a serializable mission: its text, its rewards, and the start conditions that
 * Mission_Manager indexes by type. It holds action lists that run at registration, at mission
 * start, on success and on failure, plus acts that run in list order. myTracker links the
 * definition to its runtime progress, so BeginMission reuses an existing tracker. MissionSuccess
 * pays the rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
    public class Mission_Instance
    {
        public Mission_Instance(string inName)
        {
            this.myName = inName;
        }
        
        [SerializeField] public string myName = "New Mission";
        public string mySerialNumber = "";
        [TextArea(1, 10)] public string myDescription = "We have a mission to complete!";
        [TextArea(1, 10)] public string myCompletionText = "We won!";
        /// <summary>
        /// No code shown here reads showMission.
        /// </summary>
        public bool showMission = true;

        [Space(10f)] public List<Event_System.Condition> Conditions_Start = new List<Event_System.Condition>();
		
	    /// <summary>
	    /// These actions run in RegisterMission, before any start condition has been met.
	    /// </summary>
	    [Space(10f)] public List<Event_System.Action> Actions_Exists = new List<Event_System.Action>();
        public List<Event_System.Action> Actions_Start = new List<Event_System.Action>();
        public List<Event_System.Action> Actions_Success = new List<Event_System.Action>();
        public List<Event_System.Action> Actions_Failure = new List<Event_System.Action>();

        [Space(10f)] public List<Mission_Act> Acts = new List<Mission_Act>();

        public int CompletionXP = 0;
        public int CompletionCash = 0;

        public Mission_Manager.MissionProgressTracker myTracker = null;
        /// <summary>
        /// When this is true, RegisterMission and RegisterObjective skip ResetProgress, so
        /// condition progress carries over between registrations.
        /// </summary>
        [NonSerialized] public bool retainConditionProgress = false;
        
        public Mission_Act NewAct(string inName, string inDescription)
        {
            Mission_Act newAct = new Mission_Act(inName, inDescription);
            Acts.Add(newAct);
            return newAct;
        }

        /// <summary>
        /// Each roster member of the player squad gets the full CompletionCash and CompletionXP,
        /// but only if the current career's chars_Core also contains them. Members outside that
        /// list are skipped.
        /// </summary>
        public void MissionSuccess()
        {
            foreach (Char_Data data in Squad_Main.playerSquad.myRoster)
            {
                if (!Game_Manager.currentCareer.chars_Core.Contains(data))
                    continue;

                data.Earn_Cash(CompletionCash);
                data.GiveXP(XP.Types.Generic, CompletionXP);
            }
        }
    }
