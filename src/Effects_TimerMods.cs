using UnityEngine;
using System.Collections.Generic;

public class Effects_TimerMods : World_Object
{
	public float CamShakeOnTimerChange, RotateDuringAmount;
	public Background_Looping myLoopingBackground;
	[FMODUnity.EventRef] public string onSound, offSound;
	public string TrackThisTimedEvent = "";
	public List<GameObject> TimerOnObjects = new List<GameObject>();

	private bool timerOn;

	void Start () 
	{
		Init_WorldObject();
		FindRoom();
		if (!myLoopingBackground)	myLoopingBackground = GetComponent<Background_Looping>();
		// With RotateDuringAmount at 0 and no tracked event the component is disabled, as it has
		// nothing to do; a tracked event keeps it on for its sound, shake and object toggling.
		enabled = !RotateDuringAmount.Equals(0) || TrackThisTimedEvent != "";
	}

	// Update is called once per frame
	void Update () 
	{
		if (myRoom != Cam_Main.currentRoom) return;

		// Example: RotateDuringAmount 60 gives 60 / -60 * 4 = -4 degrees per second around local
		// X.
		if (timerOn) myTransform.Rotate(Vector3.right * RotateDuringAmount / -60 * Time.deltaTime * 4, Space.Self);

		// This toggles only when the tracked event's presence differs from timerOn, so the effects
		// fire once per change.
		if (Timer_Main.AllTimedEvents.Contains(TrackThisTimedEvent).Equals(!timerOn))
		{
			timerOn = !timerOn;

			if (myLoopingBackground) myLoopingBackground.enabled = timerOn;

			if (CamShakeOnTimerChange > 0) Cam_Main.CamShake(CamShakeOnTimerChange, false);
			Audio_Manager.PlaySound(timerOn ? onSound : offSound, myTransform.position, 1f);

			for (int a = 0; a < TimerOnObjects.Count; a++)
				TimerOnObjects[a].SetActive(timerOn);
		}
	}
}
