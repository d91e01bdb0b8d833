/*
 * Keeps one noise event and tests whether a point hears it within five frames of the event.
 */
using UnityEngine;

public partial class Room_Main
{
	public class BangRecord
	{
		public Factions team;

		public int frameTime;

		public Vector3 location;

		public float loudness;

		public BangRecord(Combatant_Base inChar, int inFrameTime, Vector3 inLocation, float inLoudness)
		{
			if ((bool)inChar)
			{
				team = inChar.myFaction;
			}
			frameTime = inFrameTime;
			location = inLocation;
			loudness = inLoudness;
		}

		public bool ReturnCanHear(Vector3 checkPoint, float muffle)
		{
			float sqrMagnitude = (location - checkPoint).sqrMagnitude;
			// Hearing radius is 2.5 times loudness minus muffle, cubed, compared with squared
			// distance; e.g. loudness 3, muffle 1 gives 125, about 11.2 units.
			float num = Mathf.Pow(Mathf.Max(0f, loudness - muffle) * 2.5f, 3f);
			return Time.frameCount < frameTime + 5 && sqrMagnitude <= num;
		}
	}
}
