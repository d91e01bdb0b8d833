/*
 * Keeps a blocker in place until every linked spawner and wave is finished. Then, 60 scaled time
 * units after that moment, it toggles the blocker off and enables its objects. With no linked
 * spawners or waves, LateUpdate never reaches the toggle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_ScrollWall : Toggleable_Blocker
{
	private float frame_EndScroll = -1f;

	private bool AmPermaScroller;

	[Space(20f)]
	[Header("_______SPAWNERS ONLY______")]
	public List<Char_DataAssigner> myLinkedSpawners = new List<Char_DataAssigner>();

	public List<Squad_DataAssigner> myLinkedWaves = new List<Squad_DataAssigner>();

	protected override void StartInit()
	{
		base.StartInit();
		// Computed once at start; links added afterwards do not clear it.
		AmPermaScroller = myLinkedSpawners.Count + myLinkedWaves.Count == 0;
	}

	private void LateUpdate()
	{
		if (!RunUpdate() || AmPermaScroller)
		{
			return;
		}
		if (myLinkedSpawners.Count + myLinkedWaves.Count > 0)
		{
			if (!Controller_Base.PlayerOne || Squad_Main.playerSquad == null)
			{
				return;
			}
			for (int i = 0; i < myLinkedSpawners.Count; i++)
			{
				// Waits while a spawner has not spawned yet, or while its character is alive and
				// outside the player's faction.
				if ((bool)myLinkedSpawners[i] && (!myLinkedSpawners[i].HaveSpawnedDude() || (myLinkedSpawners[i].ReturnMyCreatedChar() != null && !myLinkedSpawners[i].ReturnMyCreatedChar().AmDead() && myLinkedSpawners[i].ReturnMyCreatedChar().myFaction != Squad_Main.playerSquad.squadFaction)))
				{
					return;
				}
			}
			for (int j = 0; j < myLinkedWaves.Count; j++)
			{
				// A wave counts as done when it was cancelled, or when all its units are killed
				// and no squads remain.
				if (!myLinkedWaves[j].HaveSpawnedDude() || (myLinkedWaves[j].myCreatedWave != null && !myLinkedWaves[j].myCreatedWave.Cancelled && (myLinkedWaves[j].myCreatedWave.KilledUnits < myLinkedWaves[j].myCreatedWave.TotalUnits || myLinkedWaves[j].myCreatedWave.remainingSquads.Count > 0)))
				{
					return;
				}
			}
			// Cleared waves are not checked again on later frames.
			myLinkedWaves.Clear();
		}
		if (frame_EndScroll == -1f)
		{
			// Stamped once, on the first frame everything is done; the delay counts from here.
			frame_EndScroll = Game_Manager.timeInSceneScaled;
		}
		if (!PriteVan.ScaledTimerFrameNotReached(frame_EndScroll, 60f))
		{
			CheckToggle(inSetToggle: false, checkForComplete: true);
		}
	}

	protected override void CheckToggle(bool inSetToggle, bool checkForComplete)
	{
		base.CheckToggle(inSetToggle, checkForComplete);
		// Only a completed untoggle also re-enables the objects.
		if (!inSetToggle && checkForComplete)
		{
			EnableObjects(!inSetToggle);
		}
	}
}
