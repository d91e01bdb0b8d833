/*
 * Room lockdown component that StartBattleRoom adds to the room's object. On Start it tints the
 * main light toward red and sounds every siren. Update eases the light back once
 * PriteVan.ScaledTimerFrameReached reports 90 scaled units past the start, and restores it fully
 * at 210. Without TriggerEnd it only disables itself at that point. After TriggerEnd it clears the
 * room's LockedDown reference and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Room_Main
{
	public class BattleRoom : MonoBehaviour
	{
		protected Light mainLight;

		protected Room_Main myRoom;

		public HashSet<Factions> factiosnAlerted;

		private Color light_colorOriginal;

		private float light_intensityOriginal;

		private float myFrame_Start;

		private bool condemned;

		public static BattleRoom StartBattleRoom(Room_Main inRoom, Factions inFaction)
		{
			BattleRoom battleRoom = inRoom.gameObject.AddComponent<BattleRoom>();
			battleRoom.myRoom = inRoom;
			Transform transform = inRoom.transform.Find("Light_Main");
			if ((bool)transform)
			{
				battleRoom.mainLight = transform.GetComponent<Light>();
			}
			battleRoom.factiosnAlerted = new HashSet<Factions>
			{
				inFaction
			};
			return battleRoom;
		}

		private void Start()
		{
			if ((bool)mainLight)
			{
				light_colorOriginal = mainLight.color;
				light_intensityOriginal = mainLight.intensity;
				// Averages the light with red and with intensity 3.5; e.g. white (1,1,1) becomes
				// (1,0.5,0.5).
				mainLight.color = (mainLight.color + Color.red) / 2f;
				mainLight.intensity = (mainLight.intensity + 3.5f) / 2f;
			}
			for (int i = 0; i < myRoom.mySirens.Length; i++)
			{
				myRoom.mySirens[i].SoundAlarm(false);
			}
			myFrame_Start = Game_Manager.timeInSceneScaled;
		}

		public void Update()
		{
			if (myRoom.LockedDown == this && (bool)mainLight && PriteVan.ScaledTimerFrameReached(myFrame_Start, 90f))
			{
				mainLight.color = Color.Lerp(mainLight.color, light_colorOriginal, 0.05f * Game_Manager.timeScaled);
				mainLight.intensity = Mathf.Lerp(mainLight.intensity, light_intensityOriginal, 0.05f * Game_Manager.timeScaled);
			}
			if (PriteVan.ScaledTimerFrameReached(myFrame_Start, 210f))
			{
				if ((bool)mainLight)
				{
					mainLight.color = light_colorOriginal;
					mainLight.intensity = light_intensityOriginal;
				}
				if (condemned)
				{
					if (myRoom.LockedDown == this)
					{
						myRoom.LockedDown = null;
					}
					Object.Destroy(this);
				}
				else
				{
					base.enabled = false;
				}
			}
		}

		public void TriggerEnd()
		{
			condemned = true;
			// Backdating the start by 90 makes the fade back begin at once, and the end comes 120
			// units later instead of 210.
			myFrame_Start = Game_Manager.timeInSceneScaled - 90f;
			base.enabled = true;
			if ((bool)mainLight)
			{
				mainLight.color = Color.white;
				mainLight.intensity = 3.5f;
			}
		}
	}
}
