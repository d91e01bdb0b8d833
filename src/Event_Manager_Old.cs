/*
 * Keeps the list of old-style tickets, each added as a component on a child object named
 * EventHolder, which is found or created the first time a ticket is generated. GenerateEvent and
 * RemoveEvent keep allEventTickets in step with the components on that holder. PointArray and
 * BoolArray are static, with six slots each, and shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Event_Manager_Old : MonoBehaviour
{
    public static float[] PointArray = new float[6];
    public static bool[] BoolArray = new bool[6];
    [SerializeField]
    public List<Event_Ticket_Old> allEventTickets = new List<Event_Ticket_Old>();
    public GameObject eventTicketHolder;
    
    public void GenerateEvent()
    {
        if (!eventTicketHolder)
        {
            CreateTicketHolder();
        }
        var newEvent = eventTicketHolder.AddComponent<Event_Ticket_Old>();
        allEventTickets.Add(newEvent);
    }
    
    public void RemoveEvent(Event_Ticket_Old inTicket)
    {
        allEventTickets.Remove(inTicket);
        DestroyImmediate(inTicket);
    }

    void CreateTicketHolder()
    {
        if (transform.Find("EventHolder"))
        {
            eventTicketHolder = transform.Find("EventHolder").gameObject;
        }
        
        if (!eventTicketHolder)
        {
            eventTicketHolder = new GameObject();
            eventTicketHolder.transform.parent = transform;
            eventTicketHolder.name = "EventHolder";
        }
        // Rebuilds the list from the components already on the holder, so tickets left on an
        // existing holder are picked up again.
        allEventTickets = new List<Event_Ticket_Old>(eventTicketHolder.GetComponents<Event_Ticket_Old>());
    }
    
    public void CheckForEvent(EventParameter_Old.Parameters inParameter)
    {
        for (int i = 0; i < allEventTickets.Count; i++)
        {
            
        }
    }
    
}
