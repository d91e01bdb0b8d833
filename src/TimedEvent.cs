using UnityEngine;

/// <summary>
/// This class acts as the parent class for anything that needs to do Timed Events.
/// </summary>


public class TimedEvent : MonoBehaviour { //Component for Assets/Resources/UI/UI_Announcements/UI_Announcement_XXXX
	
	public string TimedEventString;
	
	public void CheckAndRunEventSystem_TimedEvent() {
		// An empty string means no event; a null string still goes on to the condition check.
		if(TimedEventString == "") {return;}
		Parameters_ConditionCheck newCheck = new Parameters_ConditionCheck();
		newCheck.String = TimedEventString;
		
		Event_Manager.CheckCondition(ConditionTypes.TimedEvent, newCheck);
	}
}
