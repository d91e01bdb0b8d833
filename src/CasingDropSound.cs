/*
 * Limits how often spent casings get an impact sound. A casing gets this component unless one was
 * added in the camera's room within dropSoundFrequency of real scene time. On its first collision
 * the casing plays the sound and removes the component.
 */
using UnityEngine;
public class CasingDropSound : MonoBehaviour
{
	public static float dropSoundFrequency = 10f;

	private string myDropSoundPath = "";

	public static float lastDropFrame;

	public static void ResetCasingTimer()
	{
		// Setting the shared timestamp to zero makes later checks compare against zero.
		lastDropFrame = 0;
	}

	public static void CheckForAddCasingDropSound( GameObject inCasing, Room_Main inRoom, string inSound )
	{
		// Casings outside the camera's room are never throttled. Example: last 100, now 105,
		// frequency 10 gives 100 > 95, so no sound is added.
		if ( lastDropFrame > Game_Manager.timeInSceneReal - dropSoundFrequency && inRoom == Cam_Main.currentRoom )
		{
			return;
		}
		CasingDropSound casingDropSound = inCasing.AddComponent<CasingDropSound>();
		casingDropSound.myDropSoundPath = inSound;
		lastDropFrame = Game_Manager.timeInSceneReal;
	}

	void OnCollisionEnter()
	{
		PlaySound();
	}

	void PlaySound()
	{
		Audio_Manager.PlaySound( myDropSoundPath, transform.position, 0.25f );
		// Removing only this component means each casing plays its sound once.
		Destroy( this );
	}
}
