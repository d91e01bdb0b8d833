/*
 * The same three animation-event entry points as Event_AnimationTrigger, each doing nothing.
 */
using UnityEngine;

public class Event_AnimationTrigger_EMPTY : MonoBehaviour {

    public void EnableToggle(string inSerial) {
    }
    public void DisableToggle(string inSerial) {
    }

    public void RunEventTicket(int i) {
    }

}
