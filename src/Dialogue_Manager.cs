/*
 * Holds two static pools of spoken combat lines, readable without an instance:
 * CombatLines_Aware_Team with 13 entries and CombatLines_Aware with 24.
 */
using UnityEngine;

public class Dialogue_Manager : MonoBehaviour {

	/// <summary>
	/// These are public static arrays, so a write through any reference changes the lines for every
	/// reader. "Let's do this!" appears in both pools.
	/// </summary>
	public static string[] CombatLines_Aware_Team = new string[] {

	   "Get 'em!",
	   "Forget it, let's go!",
	   "Let's waste em!",
	   "Time's up, let's do this!",
	   "What're you doing?! Go!",
	   "There! Go!",
	   "Waste this sucka!",
	   "Take em out!",
	   "Go, go!",
	   "Let's smoke this creep!",
	   "Let's do this!",
	   "Let's rock n' roll!",
	   "Let's put 'em down!",
		};

   public static string[] CombatLines_Aware = new string[] {
	   "It's just you and me, pal." ,
	   "Time to die.",
	   "You're not going anywhere!",
	   "Gonna mess you up!",
	   "Let's make this fun!",
	   "Better start runnin!",
	   "You're all mine!",
	   "Hey, you!",
	   "Come to papa!",
	   "Let's do this!",
	   "Let's dance!",
	   "You're gonna get rocked!",
	   "Time to die!",
	   "Smoke you!",
	   "Stick around!",
	   "Good day to die!",
	   "Clobberin' time!",
	   "Takin' you out!",
	   "Put 'em up!",
	   "You're dead!",
	   "Give up now!",
		"You're dead meat!",
		"Oh, you're mine.",
		"Wrong turf, son.",
		};
}
