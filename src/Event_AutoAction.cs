/*
 * Runs an event ticket whenever the camera's current room is this object's room. Awake strips the
 * object's renderers and hides its canvas. Update resets haveRun while the camera is elsewhere, so
 * returning runs the ticket again unless RunMyStuff disabled the component because the ticket does
 * not repeat.
 */
using static PriteVan;
using UnityEngine;

public class Event_AutoAction : World_Object
{
    [TextArea]
    public string Description;

    [Header("    RUN THESE ACTIONS")]
    public Event_Ticket EncounterEvent;

    bool haveRun = false;

    private void Awake()
    {
        foreach (Renderer portrayer in GetComponentsInChildren<Renderer>())
        {
            Destroy(portrayer);
        }
        var giddlyUp = GetComponentInChildren<Canvas>();
        giddlyUp.enabled = false;
        Init_WorldObject();
    }

    void Start ()
    {
        FindRoom();
    }
	
	void Update ()
    {
        if (Cam_Main.currentRoom != myRoom) { haveRun = false; return; }
        if (!haveRun) { RunMyStuff(); }
    }

    void RunMyStuff()
    {
        Debug.Log("<color=white>Attempting Auto-Actions:</color>" + "<color=yellow>" + Description + "</color>", this);
        if (EncounterEvent != null)
        {
            Event_Manager.CheckAndRunEventTicket(EncounterEvent);
        }
        haveRun = true;
        enabled = EncounterEvent.RepeatEvent;
    }
}
