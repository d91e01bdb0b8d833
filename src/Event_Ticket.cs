/*
 * Stores one event as a named, serial-numbered pair of condition and action lists, with flags for
 * enabling and repeating. GenerateEvent takes the serial from the cluster and adds the ticket to
 * that cluster's AllEvents before returning it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Event_Ticket
{
    [SerializeField]
    public string Name = "New Event";
    public string SerialNumber;
    [SerializeField]
    public bool AmEnabled = true;
    [SerializeField]
    public bool RepeatEvent;

    [HideInInspector]
    public bool toggleFoldOut = true;

    public List<Event_System.Condition> Conditions = new List<Event_System.Condition>();
    public List<Event_System.Action> Actions = new List<Event_System.Action>();
    
    #region CREATION

    public static Event_Ticket GenerateEvent(Event_Cluster inCluster, string inName)
    {
        var newEvent = new Event_Ticket();
        newEvent.Name = inName;
        newEvent.SerialNumber = inCluster.GenerateUniqueSerial();
        
        inCluster.AllEvents.Add(newEvent);
        return newEvent;
    }
    #endregion
    
    #region ADDITION METHODS
    public void AddCondition_FromInspector(IConvertible inType)
    {
        // The boxed argument is cast straight to ConditionTypes, and the new condition has only
        // its type set.
        Conditions.Add(Event_System.CreateCondition((ConditionTypes)inType));
    }

    public void AddAction_FromInspector(IConvertible inType)
    {
        Actions.Add(Event_System.CreateAction((ActionTypes)inType));
    }

    /// <summary>
    /// True when either list is empty; a ticket needs at least one condition and one action to
    /// count as finished.
    /// </summary>
    public bool ReturnUnfinished()
    {
        return Actions.Count == 0 || Conditions.Count == 0;
    }
    #endregion
}
