/*
 * Defines the current event data model and the static tables and stores around it. The two Define
 * methods fill static lookup tables that map each condition or action type to a display name, a
 * description and parallel arrays of parameter kinds and labels; these tables stay null until
 * their method runs. CreateCondition and CreateAction build a segment with only its type set and,
 * in the overloads, append it to a ticket's or a list's collection. Condition and Action both
 * derive from EventSegment, whose Parameters object carries the character, item and plain value
 * slots that a segment of any type may use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static PriteVan;

public class Event_System
{
    #region EVENT PARAMETERS
    
    public enum ParamTypes {Character, Character2, Location};

    /// <summary>
    /// Null until DefineConditionParameters runs; a lookup before that throws a
    /// NullReferenceException.
    /// </summary>
    public static Dictionary<ConditionTypes, ParameterDetails> ConditionParameters;
    public static void DefineConditionParameters()
    {
        // A fresh dictionary on each call, so calling the method twice does not make Add throw on
        // keys that already exist.
        ConditionParameters = new Dictionary<ConditionTypes, ParameterDetails>();
        
        ConditionParameters.Add(ConditionTypes.None, 
            new ParameterDetails(
                "None", 
                "No Conditions", 
                new ParamTypes[] {}, 
                new string[] {}));
        
        // myTypes and the label array line up by index: Character goes with the label "Spawn:" and
        // Location with "Area S#".
        ConditionParameters.Add(ConditionTypes.CharacterDies, 
            new ParameterDetails(
                "Characer Dies", 
                "If [Amount] of Character [Type] dies in [Location], then...", 
                new ParamTypes[] {ParamTypes.Character, ParamTypes.Location}, 
                new string[] {"Spawn:", "Area S#"}));

    }
    
    /// <summary>
    /// Null until DefineActionParameters runs, like ConditionParameters.
    /// </summary>
    public static Dictionary<ActionTypes, ParameterDetails> ActionParameters;
    public static void DefineActionParameters()
    {
        ActionParameters = new Dictionary<ActionTypes, ParameterDetails>();
        
        ActionParameters.Add(ActionTypes.None, 
            new ParameterDetails(
                "None", 
                "No Conditions", 
                new ParamTypes[] {}, 
                new string[] {}));
        
        // As with conditions, the kind array and label array pair up by index: Character with
        // "Type", Location with "Spawn Point S#".
        ActionParameters.Add(ActionTypes.SpawnUnit, 
            new ParameterDetails(
                "Spawn Unit(s)", 
                "Spawn a number of Characters at a specified location.\n Spawn Point S# can be the S# of any Spawner or Node.", 
                new ParamTypes[] {ParamTypes.Character, ParamTypes.Location}, 
                new string[] {"Type", "Spawn Point S#"}));

        ActionParameters.Add(ActionTypes.KillUnit, 
            new ParameterDetails(
                "Kill Unit(s)",
                "Kill a number of Characters anywhere in the scene. If no\n Area S#, then unit is killed anywhere.",
                new ParamTypes[] {ParamTypes.Character, ParamTypes.Location},
                new string[] {"Type", "Area S#"}));

    }
    
    /// <summary>
    /// A value type, but its two arrays are references, so copies of one entry share the same
    /// arrays.
    /// </summary>
    public struct ParameterDetails
    {
        public string myName;
        public string myDescription;
        public ParamTypes[] myTypes;
        public string[] myTypeDescriptions;

        public ParameterDetails(string inName, string inDescription, ParamTypes[] inTypes, string[] inDescriptions)
        {
            myName = inName;
            myDescription = inDescription;
            myTypes = inTypes;
            myTypeDescriptions = inDescriptions;
        }
    }
    
    #endregion
    
    #region STORED VALUES
    /// <summary>
    /// Fixed pools of twenty slots each, static and so shared by every user of the class; valid
    /// indices run from 0 to 19.
    /// </summary>
    public static int[] EventStored_Ints = new int[20];
    public static bool[] EventStored_Bools = new bool[20];
    public static string[] EventStored_Strings = new string[20];
    public static string[] EventStored_Serials = new string[20];
    public static GameObject[] EventStored_Characters = new GameObject[20];
    public static GameObject[] EventStored_Items = new GameObject[20];
    public static GameObject[] EventStored_Interactives = new GameObject[20];
    #endregion
    
    #region CONDITIONS AND ACTIONS
    
        #region CREATION
    /// <summary>
    /// Builds the condition through the one-argument overload and then appends it, so the returned
    /// reference is the same object now held in the ticket's list.
    /// </summary>
    public static Condition CreateCondition(ConditionTypes inType, Event_Ticket inParentEvent)
    {
        Condition newCondition = CreateCondition(inType);
            inParentEvent.Conditions.Add(newCondition);
        return newCondition;
    }
    
    public static Condition CreateCondition(ConditionTypes inType, List<Condition> inList)
    {
        Condition newCondition = CreateCondition(inType);
        inList.Add(newCondition);
        return newCondition;
    }
    
    /// <summary>
    /// Only the type is set; every other field keeps its declared default, e.g. Amount_Remaining is
    /// -1 and the Amount in its Parameters is 1.
    /// </summary>
    public static Condition CreateCondition(ConditionTypes inType)
    {
        var newCondition = new Condition();
        newCondition.myType = inType;
        
        return newCondition;
    }

    /// <summary>
    /// Mirrors the condition overloads: build with the single-argument version, append, and return
    /// that same object.
    /// </summary>
    public static Action CreateAction(ActionTypes inType, Event_Ticket inParentEvent)
    {
        Action newAction = CreateAction(inType);
        inParentEvent.Actions.Add(newAction);
        return newAction;
    }
    
    public static Action CreateAction(ActionTypes inType, List<Action> inList)
    {
        Action newAction = CreateAction(inType);
        inList.Add(newAction);
        return newAction;
    }
    
    /// <summary>
    /// ActivatingCharacter and ActivatingInteractive are left null here.
    /// </summary>
    public static Action CreateAction(ActionTypes inType)
    {
        var newAction = new Action();
        newAction.myType = inType;
        
        return newAction;
    }
    #endregion
    
        #region EVENT SEGMENTS
            /// <summary>
            /// Base of Condition and Action; every segment carries a full Parameters object
            /// whatever its type.
            /// </summary>
            [Serializable]
            public class EventSegment
            {
                [SerializeField]
                public string name = "New";
                [HideInInspector]
                public bool AmModEventCard;
                
                [Header("   PARAMETERS")]
                public Parameters myParameters = new Parameters();

                /// <summary>
                /// Copies each linked card's name into CharacterCardName for the primary and
                /// attacker slots, writing an empty string when no card is linked; a slot whose
                /// sub-parameter object is null is skipped.
                /// </summary>
                public void InitParameters()
                {
                    if (myParameters.myCharacterPrimary != null)
                    {
                        myParameters.myCharacterPrimary.CharacterCardName = myParameters.myCharacterPrimary.Character != null ? myParameters.myCharacterPrimary.Character.name : "";
                    }
                    if (myParameters.myCharacterAttacker != null)
                    {
                        myParameters.myCharacterAttacker.CharacterCardName = myParameters.myCharacterAttacker.Character != null ? myParameters.myCharacterAttacker.Character.name : "";
                    }
                }
            }
    
            /// <summary>
            /// Use this to determine when to execute events
            /// </summary>
            [Serializable]
            public class Condition : EventSegment
            {
                public ConditionTypes myType;
        
                [HideInInspector]
                public int Amount_Remaining = -1;
                [HideInInspector]
                public int Amount_Progress = 0;
                [HideInInspector]
                public bool ConditionWasMet = false;
                public bool TrueForever;
                public bool CheckpointCondition;
        
                /// <summary>
                /// Clears only the progress count and the met flag; Amount_Remaining, TrueForever
                /// and CheckpointCondition keep their values.
                /// </summary>
                public void ResetProgress()
                {
                    Amount_Progress = 0;
                    ConditionWasMet = false;
                }
            }

            /// <summary>
            /// This is an action to be taken when the condition is met
            /// </summary>
            [Serializable]
            public class Action : EventSegment
            {
                [Header("   TYPE")]
                public ActionTypes myType;
                
                /// <summary>
                /// Hidden in the inspector and not set by CreateAction, so both start null on a new
                /// action.
                /// </summary>
                [HideInInspector]
                public Mobile_Object ActivatingCharacter;
                [HideInInspector]
                public Event_Object ActivatingInteractive;
            }
    
            #region PARAMETER SUB-SEGMENTS
                    #region CHARACTER PARAMETERS
                    /// <summary>
                    /// Options for how characters and objects are spawned and how a target is
                    /// identified in the sub-parameter classes below.
                    /// </summary>
                    public enum SpawnCharMethod {Together, TeamTogether, Random, Unique, Ordered };
                    public enum SpawnObjMethod {Together, Random, Unique };
                    public enum TargetType {SerialNumber, Card, Player, Any};
                    public enum SpawnType {Card, Squad};

                    /// <summary>
                    /// One set of slots attached to every segment; the sub-parameter objects start
                    /// null unless the serializer fills them.
                    /// </summary>
                    [Serializable]
                    public class Parameters
                    {
                        [Header("   SUB-PARAMETERS")]
                        [Space(10)]
                        public Parameters_Character myCharacterPrimary;
                        public Parameters_Character myCharacterAttacker;
                        public Parameters_Item myItem;
                        public InteractivePurpose myInteractivePurpose;
                        public EventAreaPurpose myEventAreaPurpose;
                        public TargetPurpose myTargetPurpose;
                        public MathOps myMathOp;
                        
                        public string Location;
                        public string SerialNumber;
                        /// <summary>
                        /// Defaults to one, so a segment created in code starts with an amount of
                        /// 1.
                        /// </summary>
                        public int Amount = 1;
                        
                        [Header("   VALUES")]
                        [Space(10)]
                        public int Int1;
                        public int Int2;
                        [TextArea(0, 3)]
                        public string String1;
                        public string String2;
                        public string String3;
                        public bool Bool1;
                        public bool Bool2;
                        public int Enum1;
                        public string Enum_String;
                        public StatCard_Base CardRef1;
                        public string CardRef_String;
                        
                        [Header("   OPERATORS")]
                        [Space(10)]
                        public RelationalOps myOperator = RelationalOps.GEqual;
                        public BoolOps myBoolOp = BoolOps.Toggle;
                    }

                    [Serializable]
                    public class Parameters_Object
                    {
                        public TargetType myTargetType;
                        [Header("   OBJECT PARAMETERS")]
                        public string SerialNumber = "";
                        public SpawnCharMethod mySpawnMethod;
                        public Vector3 StartVelocity;
                    }

                    [Serializable]
                    public class Parameters_Character : Parameters_Object
                    {
                        public Factions Faction = Factions.Any;
                        [Header("   CHARACTER PARAMETERS")]
                        public SpawnType mySpawnType;
                        [HideInInspector]
                        public string CharacterCardName;
                        public StatCard_Character Character;
                        public StatCard_Squad Squad;
                        public bool Awake;
                        public bool OnlySquadLeaderGetsSerial;
                
                        public Parameters_Character() { }

                        /// <summary>
                        /// Copies identity from a live target: the card and card name only when it
                        /// has a combatant part, otherwise null and an empty string; a player
                        /// target becomes TargetType.Player and any other TargetType.Any.
                        /// </summary>
                        public Parameters_Character(Target_Object inChar)
                        {
                            Character = inChar.myType_Combatant ? inChar.myType_Combatant.myData.myCard : null;
                            CharacterCardName = inChar.myType_Combatant ? inChar.myType_Combatant.myData.myCard.name : "";
                            Faction = inChar.myFaction;
                            SerialNumber = inChar.SerialNumber;
                            myTargetType = inChar.amPlayer ? TargetType.Player : TargetType.Any;
                        }
                    }

                    #endregion
                    
                    #region ITEM PARAMETERS

                    [Serializable]
                    public class Parameters_Item : Parameters_Object
                    {
                        [Header("ITEM PARAMETERS")]
                        public StatCard_Item Item;
                        public bool Registered;
                        public bool AmQuest = true;
                        public bool MissionOnly = true;
                    }
                    #endregion
        #endregion
        #endregion
        #endregion
}
