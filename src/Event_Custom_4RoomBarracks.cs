/*
 * Extends Event_Custom with references to two Squad_DataAssigner objects, two Entrance_Base
 * objects and two combatants. Its StartMe runs only the base activation.
 */
using UnityEngine;

public class Event_Custom_4RoomBarracks : Event_Custom
{
	public Squad_DataAssigner LinkedSquad1;
	public Squad_DataAssigner LinkedSquad2;
	
	public Entrance_Base LockedDoor1;
	public Entrance_Base LockedDoor2;
	
	private Combatant_Base myHank;
	private Combatant_Base mySanford;
	
    protected override void StartMe()
    {
        base.StartMe();
    }
    
    private void SanDies_1()
    {
    	
    }
    
    private void HankDies_1()
    {
    	
    }
}
