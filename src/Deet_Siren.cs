/*
 * Both alarm overloads switch the toggle on; AutoDisableEvent switches it off.
 */
using UnityEngine;

public class Deet_Siren : Toggleable_Main
{
	public void SoundAlarm()
	{
		SoundAlarm(true);
	}
	public void SoundAlarm(bool playSound)
    {
        SetState(true);
    }

	public void AutoDisableEvent()
	{
		SetState(false);
	}
}
