/*
 * Holds one configurable condition or event entry for the older ticket system, with a field for
 * every kind of value an entry might need. DefineParameters reads the selected condition or event
 * type and rebuilds two parallel lists: myParameters says which value slot applies and
 * myParameterNames gives its label, index by index. For conditions it also writes a text
 * description into myDescription. Callers set myCondition or myEvent first and then call
 * DefineParameters with the matching ParameterType, because the branch taken depends on both.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventParameter_Old
{
    /// <summary>
    /// Read only when DefineParameters is called with ParameterType.Event; myCondition below is
    /// read only for ParameterType.Condition.
    /// </summary>
    public Event_Ticket_Old.EventType myEvent;
    public Event_Ticket_Old.ConditionType myCondition;
    /// <summary>
    /// Parallel to myParameterNames: entry i here is the slot kind whose label is entry i there,
    /// and both are replaced together on every DefineParameters call.
    /// </summary>
    public List<Parameters> myParameters;
    public List<string> myParameterNames;
    public string myString ="";
    public string myDescription;

    /// <summary>
    /// Value slots shared by every type; myParameters names which of them the current type uses,
    /// and the rest keep whatever they held.
    /// </summary>
    public bool myBool;
    public float myFloat;
    public int myInt;
    public GameObject myGO;
    public GameObject myGO2;
    public Combatant_Base myChar;
    public Combatant_Base myChar2;
    public Factions myFaction;
    public StatCard_Character myCharType;
    public Room_Main myRoom;
    public Cover_Main myObstacle;
    public Item_Main myItem;
    public UI_Popup.PopupType myPopupType;
    public GreaterLesser myGreaterLesser;


    /// <summary>
    /// Both lists are always replaced, so calling this again after changing the type leaves no
    /// entries from the old type. A type with no branch, such as Win or FailObjective for events,
    /// ends with both lists empty. Example: with myCondition set to Proximity and inType Condition,
    /// the lists end as [Char, GO, Float] and [Trespasser, Target, Distance].
    /// </summary>
    public void DefineParameters(ParameterType inType)
    {
        // New list instances rather than Clear, so any reference held to the previous lists keeps
        // its old contents.
        myParameters = new List<Parameters>();
        myParameterNames = new List<string>();
        
        // Only myCondition decides the branch here; myEvent is ignored until the Event branch
        // below.
        if (inType == ParameterType.Condition)
        {
            if (myCondition == Event_Ticket_Old.ConditionType.Alarm)
            {
                myDescription = "If Alarm has been going for myInt in frames.";
                
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Time");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.AreaEnter)
            {
                // The character slot comes first and the trigger object second, matching the order
                // in the names list.
                myDescription = "If myChar enters Trigger. If no myChar, then any character.";
                
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Trespasser");
                myParameters.Add(Parameters.GO);
                myParameterNames.Add("Trigger");
                
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Boolean)
            {
                myDescription = "If Event_Manager.BoolArray[myInt] == true";
                
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Boolean List");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Death)
            {
                myDescription = "if myChar dies.";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Victim");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.EnemyCount)
            {
                // Three slots read in order as one comparison: Faction, then the GreaterLesser
                // operator, then the count, e.g. a faction, GreaterThan and 3 for more than three
                // enemies active.
                myDescription = "if Faction has Greater/Equal/Lesser of Int Enemies active";
                myParameters.Add(Parameters.Faction);
                myParameterNames.Add("Faction");
                myParameters.Add(Parameters.GreaterLesser);
                myParameterNames.Add("Enemy# is");
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Count");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Harmed)
            {
                myDescription = "if myChar takes damage.";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Attacker");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.KillDude)
            {
                myDescription = "if myChar kills myChar2";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Attacker");
                myParameters.Add(Parameters.Char2);
                myParameterNames.Add("Target");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.KillType)
            {
                myDescription = "if myChar kills any myCharType";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Character");
                myParameters.Add(Parameters.CharType);
                myParameterNames.Add("Type");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Points)
            {
                // Here the Float slot comes before the Int slot, the reverse of the SetPoints and
                // AddPoints event layouts below.
                myDescription = "if Event_Manager.PointArray[myInt] >= myFloat";
                myParameters.Add(Parameters.Float);
                myParameterNames.Add("Points");
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Point List");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Proximity)
            {
                // Three slots, so this condition's lists hold three entries each.
                myDescription = "if myChar comes within myFloat distance of myGO. If no myChar, then any char.";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Trespasser");
                myParameters.Add(Parameters.GO);
                myParameterNames.Add("Target");
                myParameters.Add(Parameters.Float);
                myParameterNames.Add("Distance");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.RoomEnter)
            {
                myDescription = "if myChar enters myRoom. If no myChar, then any char.";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Trespasser");
                myParameters.Add(Parameters.Room);
                myParameterNames.Add("Room");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Spotted)
            {
                // Char and Char2 are separate slots, so the spotter goes to myChar and the target
                // to myChar2.
                myDescription = "if myChar sees myChar2. If empty, either can be replaced by Any.";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Spotter");
                myParameters.Add(Parameters.Char2);
                myParameterNames.Add("Target");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Shoot)
            {
                myDescription = "";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Attacker");
                myParameters.Add(Parameters.Char2);
                myParameterNames.Add("Witness");
                myParameters.Add(Parameters.Faction);
                myParameterNames.Add("Faction");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Time)
            {
                myDescription = "if myFloat frames have transpired in this scene.";
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Time");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.Use)
            {
                myDescription = "If myGO gets used. This is contextual - a Door gets";
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("User");
                myParameters.Add(Parameters.GO);
                myParameterNames.Add("Object");
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.WavesDefeated)
            {
                // Only the description is set; this condition and WavesEmpty take no parameters,
                // so both lists stay empty.
                myDescription = "If all waves are defeated after starting.";
            }
            else if (myCondition == Event_Ticket_Old.ConditionType.WavesEmpty)
            {
                myDescription = "If no waves active.";
            }
        }
        else if (inType == ParameterType.Event)
        {
            // The Event branch adds slots but never writes myDescription, so it keeps whatever
            // value it held before the call.
            if (myEvent == Event_Ticket_Old.EventType.Kill)
            {
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Character");
            }
            else if (myEvent == Event_Ticket_Old.EventType.Lose)
            {
                
            }
            else if (myEvent == Event_Ticket_Old.EventType.MoveTo)
            {
                myParameters.Add(Parameters.Char);
                myParameterNames.Add("Character");
                myParameters.Add(Parameters.GO);
                myParameterNames.Add("Target");
            }
            else if (myEvent == Event_Ticket_Old.EventType.Popup)
            {
                myParameters.Add(Parameters.String);
                myParameterNames.Add("Text");
                myParameters.Add(Parameters.GO);
                myParameterNames.Add("Source");
            }
            else if (myEvent == Event_Ticket_Old.EventType.SetBoolean)
            {
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Boolean List");
                myParameters.Add(Parameters.Bool);
                myParameterNames.Add("Enabled");
            }
            else if (myEvent == Event_Ticket_Old.EventType.SetPoints)
            {
                // SetPoints and AddPoints define the same two slots in the same order: list index
                // first, then the amount.
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Points List");
                myParameters.Add(Parameters.Float);
                myParameterNames.Add("Points");
            }
            else if (myEvent == Event_Ticket_Old.EventType.AddPoints)
            {
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("Points List");
                myParameters.Add(Parameters.Float);
                myParameterNames.Add("Points");
            }
            else if (myEvent == Event_Ticket_Old.EventType.Spawn)
            {
                myParameters.Add(Parameters.Int);
                myParameterNames.Add("XXXX");
            }
            else if (myEvent == Event_Ticket_Old.EventType.ToggleEvent)
            {
                myParameters.Add(Parameters.String);
                myParameterNames.Add("Name");
                myParameters.Add(Parameters.Bool);
                myParameterNames.Add("Enabled");
            }
            else if (myEvent == Event_Ticket_Old.EventType.ToggleLock)
            {
                // ToggleLock and ToggleSpawn share the same layout of a Door slot followed by a
                // Bool.
                myParameters.Add(Parameters.Door);
                myParameterNames.Add("Door");
                myParameters.Add(Parameters.Bool);
                myParameterNames.Add("Enabled");
            }
            else if (myEvent == Event_Ticket_Old.EventType.ToggleSpawn)
            {
                myParameters.Add(Parameters.Door);
                myParameterNames.Add("Door");
                myParameters.Add(Parameters.Bool);
                myParameterNames.Add("Enabled");
            }
        }
    }
    
    /// <summary>
    /// Operator chosen in the GreaterLesser slot, e.g. by the EnemyCount condition.
    /// </summary>
    public enum GreaterLesser {GreaterThan, EqualTo, LessThan}

    /// <summary>
    /// Selects which of the two type fields DefineParameters reads.
    /// </summary>
    public enum ParameterType {Condition, Event}

    /// <summary>
    /// Slot kinds named in myParameters; most map to one value field of this class, e.g. Char to
    /// myChar and Char2 to myChar2.
    /// </summary>
    [System.Serializable]
    public enum Parameters { Bool, Float, Int, String, GO, GO2, Char, Char2, Faction, CharType, Room, Door, Obstacle, Item, PopupType, GreaterLesser }
}
