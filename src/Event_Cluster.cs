/*
 * Stores an ordered list of event tickets, with helpers that create six-character serials no
 * ticket already uses and that shift a ticket up or down the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Event_Cluster : ScriptableObject
{
    public List<Event_Ticket> AllEvents = new List<Event_Ticket>();
    public bool LockEventDeletion = true;

    public string GenerateUniqueSerial()
    {
        string inResult = "";
        // Draws again until the serial is non-empty and unused, with no limit on attempts.
        while (inResult == "" || !ReturnSerialIsUnique(inResult))
        {
            inResult = TextFormatter.ReturnRandomLettersAndNumbers(6, 0.3f);
        }
        return inResult;
    }

    public bool ReturnSerialIsUnique(string inSerial)
    {
        foreach (Event_Ticket thisTicket in AllEvents)
        {
            if (thisTicket.SerialNumber == inSerial) { return false; }
        }
        return true;
    }

    public void MoveEvent(Event_Ticket inEvent, int inDir)
    {
        int index = AllEvents.IndexOf(inEvent);
        // Moves that would leave the list are ignored. For example, with four events, index 3 and
        // inDir +1 gives 4, which is past the last index 3.
        if (index + inDir < 0 || index + inDir > AllEvents.Count - 1) { return; }
        AllEvents.RemoveAt(index);
        AllEvents.Insert(index + inDir, inEvent);
    }
}
