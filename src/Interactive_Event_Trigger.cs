/*
 * When TriggerMe runs, calls InteractionFinished on the linked Interactive_Main, and does nothing
 * if none is assigned.
 */
using UnityEngine;

public class Interactive_Event_Trigger : MonoBehaviour
{
    public Interactive_Main myInteractiveObject;


    private void Awake()
    {
    }


    public void TriggerMe()
    {
        if (myInteractiveObject)
            myInteractiveObject.InteractionFinished();
    }
}
