/*
 * A scene component holding one old-style event: its name, enable and reset settings, and two
 * lists of EventParameter_Old entries for conditions and events. AddCondition and AddEvent create
 * an entry and define its slots with the matching ParameterType before adding it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Event_Ticket_Old : MonoBehaviour
{
    public bool DisplayInEditor = true;
    public string myName = "New Event";
    public List<EventParameter_Old> myConditions = new List<EventParameter_Old>();
    public List<EventParameter_Old> myEvents = new List<EventParameter_Old>();
    public bool resetMe;
    public int resetTimes = 0;
    public int resetDelay = 60;
    public bool amEnabled = true;

    public void AddCondition()
    {
        var newCondition = new EventParameter_Old();
        // The type field still holds its default first value, Proximity, so a new condition starts
        // with Proximity's three slots.
        newCondition.DefineParameters(EventParameter_Old.ParameterType.Condition);
        myConditions.Add(newCondition);
    }
    
    public void AddEvent()
    {
        var newEvent = new EventParameter_Old();
        // Likewise starts from the first EventType value, Spawn.
        newEvent.DefineParameters(EventParameter_Old.ParameterType.Event);
        
        myEvents.Add(newEvent);
    }

    public void RemoveCondition(int inIndex)
    {
        // The index must lie within the list, or RemoveAt throws.
        myConditions.RemoveAt(inIndex);
    }
    
    public void RemoveEvent(int inIndex)
    {
        myEvents.RemoveAt(inIndex);
    }
    
    public enum ConditionType { Proximity, RoomEnter, AreaEnter, Use, Harmed, KillDude, KillType, Points, Boolean, Alarm, Spotted, Death, Time, Shoot, WavesDefeated, WavesEmpty, EnemyCount}

    public enum EventType { Spawn, Kill, Win, Lose, ToggleEvent, SetPoints, AddPoints, SetBoolean, Popup, ToggleLock, ToggleSpawn, MoveTo, FailObjective}
}
