/*
 * Lets animation events toggle something by serial number or run a configured event ticket.
 * EnableToggle and DisableToggle each build a SetTogglable action with a true or false operation
 * and run it at once. RunEventTicket hands the ticket at index i to the event manager.
 */
using UnityEngine;

public class Event_AnimationTrigger : MonoBehaviour {
	public Event_Ticket[] AnimationEvents;

    public void EnableToggle(string inSerial) {
        Event_System.Action thisAction = Event_System.CreateAction(ActionTypes.SetTogglable);
        thisAction.myParameters.SerialNumber     = inSerial;
        thisAction.myParameters.myBoolOp        = PriteVan.BoolOps.True;
        Event_ActionFunctions.RunActionFunction(thisAction);
    }
    public void DisableToggle(string inSerial) {
        Event_System.Action thisAction = Event_System.CreateAction(ActionTypes.SetTogglable);
        thisAction.myParameters.SerialNumber     = inSerial;
        thisAction.myParameters.myBoolOp        = PriteVan.BoolOps.False;
        Event_ActionFunctions.RunActionFunction(thisAction);
    }

    public void RunEventTicket(int i) {
        Event_Manager.CheckAndRunEventTicket(AnimationEvents[i]);
    }

}
