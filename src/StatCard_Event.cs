/*
 * Serializable card that only holds a list of Event_Ticket entries for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_Event : StatCard_Base
{
    [SerializeField]
	public List<Event_Ticket> Events = new List<Event_Ticket>();
}
