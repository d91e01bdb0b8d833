/*
 * On Awake it initializes the world object, finds its room, registers with that room and
 * deactivates itself. CheckMe(false) deactivates it, and CheckMe(true) calls the overridable
 * StartMe, which activates it.
 */
using UnityEngine;


public class Event_Custom : World_Object
{
	void Awake ()
    {
        Init_WorldObject();
        FindRoom();
        myRoom.AddCustomEventObject(this);
        gameObject.SetActive(false);
    }

    public void CheckMe(bool inActive)
    {
    	if (!inActive)
    	{
    		gameObject.SetActive(false);
    	}
    	else
    	{
	    	StartMe();
    	}
    }
    
    protected virtual void StartMe()
    {
    	gameObject.SetActive(true);
    }
}
