/*
 * Spawns an enemy wave from this object once the camera is in its room. Start fills the spawn
 * points from the room's entrances and removes the component when it has no room or no units.
 * Update waits until the camera is in the room with no focal character at an entrance, checks
 * faction spawn rules on a pulse tick if any are set, and after a delay calls BeginSpawn and
 * EndCreation. BeginSpawn builds a WaveContainer through Wave_Manager, copies this spawner's
 * settings into it and starts it, and SpawnerDeactivate cancels it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Squad_DataAssigner : DataAssigner
{
    public List<Person_Repository> SpawnToEntranceOrVehicle;
	public enum SpawnRules { None, MyFactionPresent, MyFactionAlerted}
	public SpawnRules SpawnRequirement;
	public SpawnRules SpawnRestriction;///If this is not none, and the SpawnRule matches this, spawning is prevented.
	public bool NeverendingWaves;///If set to true, the wave will never stop spawning.
	public bool SpawnDuringCutscenes;
	public bool IgnoreFactionAllyCount;
	[Space(10)]
	[HeaderAttribute("   \t\tWAVE ASSIGNMENT")]
	[Space(10)]
	[HeaderAttribute("   \tSPAWN INFO")]
	public float SecondsInRoomTilSpawn = 2;///After this time, waves will spawn
	public float SpawnFrequencySlowdownMult = 1;///This multiplier is used when spawning squad members.It's a multiplier to the automatic calculation.Above 1 means longer intervals, below 1 is quicker
	private float myFrame_Seen = -1;///When the player has entered this room.
	[Space(10)]
	[HeaderAttribute("\t\tWAVE ASSIGNMENT")]
	[SerializeField]
	public Wave_Manager.TandemTypes WaveSpawnType;///This val determines when waves should be triggered
	[Space(10)]
	public WaveSpawn Wave;///These info determine what sort of wave will spawn.
	public WaveContainer myCreatedWave;
	public string MissionWaveStart = "";
	public string MissionWaveStart_Sub = "";
	public string MissionWaveEnd = "";
	public string MissionWaveEnd_Sub = "";

	private int pulseTimer;///This pulse timer allows for the use of custom spawn conditions.

	void Awake() { Init_StaticObject(); FindRoom();}

	void Start()
	{
		if (SpawnToEntranceOrVehicle.Count == 0)
		{
			if (!myRoom)
			{
				Debug.LogWarning("<color=red>SPAWN ERROR</color> No Room and no Entrances to spawn to. ABORTING.", this);
				Destroy(this);
				return;
			}

			// Only entrances without disableSpawn are kept, and each is cast to the list's element
			// type.
			SpawnToEntranceOrVehicle = new List<Entrance_Base>(myRoom.myEntrances).FindAll(curr => !curr.disableSpawn).ConvertAll(instance => (Person_Repository) instance );
		}
		// If the unit types, custom squads and bosses add up to zero, there is nothing to spawn,
		// so the component destroys itself and Start stops here.
		if (Wave.UnitTypes.Count + Wave.CustomSquads.Count + Wave.Bosses.Count == 0) { Debug.LogError("<color=red>SPAWN ERROR</color> <color=white>No Unit Assigned to " + name + " (" + (myRoom ? myRoom.name : "NO ROOM") + ")!</color>", this); Destroy(this); return; }

		// Every renderer on this object and its children is destroyed, so none of them draw at
		// runtime.
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{ Destroy(r); }

		myFaction = Wave_Manager.ConvertAnyToFactionForWave(myFaction, Wave);
	}


	void Update()
	{
		if (!SpawnEnabled)
			return;
		if (!SpawnDuringCutscenes && Cutscene.Cutscene_Instance.currentCutscene && Cutscene.Cutscene_Instance.currentCutscene.DisableControls!=Cutscene.DisableControlsList.None)
			return;
        // Without a room of its own, the spawner uses the room of its first spawn point. It also
        // waits while the focal character is at an entrance.
        if (!Cam_Main.currentRoom || Cam_Main.currentRoom != (myRoom ? myRoom : SpawnToEntranceOrVehicle[0].myRoom) || (Cam_Main.FocalCharacter_Global && Cam_Main.FocalCharacter_Global.currentEntrance) )
        { return; }

		// A value of -1 means the room has not been entered yet. On the first frame in the room,
		// the time and a random pulse tick are stored, so rule checks run only on frames where
		// PulseTimer.tick equals that value.
		if (myFrame_Seen == -1)
		{
			myFrame_Seen = Game_Manager.timeInSceneScaled;
			pulseTimer = PulseTimer.ReturnRandomPulseTimerTick();
		}

        if (SpawnRequirement != SpawnRules.None || SpawnRestriction != SpawnRules.None)
        {//Do monsters meet spawn reqs?;
            if (pulseTimer != PulseTimer.tick)
            { return;}

            if (SpawnRequirement != SpawnRules.None && ReturnSpawnRuleIsTrue(SpawnRequirement) == false)
            { myFrame_Seen = Game_Manager.timeInSceneScaled;return; }
            if (SpawnRestriction != SpawnRules.None && ReturnSpawnRuleIsTrue(SpawnRestriction) == true)
            { myFrame_Seen = Game_Manager.timeInSceneScaled;return; }
            else
            {
                // Once both rules pass, they are cleared, so later frames skip the checks and only
                // wait on the timer.
                SpawnRestriction = SpawnRules.None;
                SpawnRequirement = SpawnRules.None;
            }
        }


		// The seconds become frames at 60 per second; for example, 2 gives 120.
		if (PriteVan.ScaledTimerFrameReached(myFrame_Seen, SecondsInRoomTilSpawn*60))
		{
			BeginSpawn();
			EndCreation();
		}

		
	}

	public void BeginSpawn()
	{
		// A Match status is replaced by the highest alert of this faction in the room before the
		// wave is built.
		if (alertStatus == AI_Wakeup.AlertStatus.Match)
			alertStatus = myRoom.ReturnHighestAlertByFaction(myFaction);
		myCreatedWave = Wave_Manager.GiveWave(Wave, myFaction, SpawnToEntranceOrVehicle, WaveSpawnType, myRoom, alertStatus);
		myCreatedWave.NeverendingWave = NeverendingWaves;
		myCreatedWave.SpawnFrequencyMult = SpawnFrequencySlowdownMult;
		myCreatedWave.IgnoreFactionAllyCount = IgnoreFactionAllyCount;
		myCreatedWave.wavePatrolParameters = myPatrolParameters;
		myCreatedWave.spawnChatter = spawnChatter;
		// Index 0 holds the main text and index 1 the sub text, each trimmed at both ends.
		myCreatedWave.MissionWaveText_Start[0] = TextFormatter.RemoveSpaceFromFrontAndBack(MissionWaveStart);
		myCreatedWave.MissionWaveText_Start[1] = TextFormatter.RemoveSpaceFromFrontAndBack(MissionWaveStart_Sub);
		myCreatedWave.MissionWaveText_End[0] = TextFormatter.RemoveSpaceFromFrontAndBack(MissionWaveEnd);
		myCreatedWave.MissionWaveText_End[1] = TextFormatter.RemoveSpaceFromFrontAndBack(MissionWaveEnd_Sub);
		Wave_Manager.BeginWaves(myCreatedWave.myTandem);
	}

	///ACTIONS
	public bool ReturnSpawnRuleIsTrue(SpawnRules inRule)
	{
		switch (inRule)
		{
			case (SpawnRules.MyFactionAlerted):
				// Any alert other than Unaware counts as alerted.
				return myRoom.ReturnHighestAlertByFaction(myFaction) != AI_Wakeup.AlertStatus.Unaware;
			case (SpawnRules.MyFactionPresent):
				return myRoom.ReturnFactionPresentInRoom(myFaction);
			// None, or any other value, counts as met.
			default:
				return true;
		}
	}//ACTIONS

    public void ToggleNeverendingWave(PriteVan.BoolOps inBoolOp)
    {
		// The new value is also pushed into the running wave, if one exists.
		NeverendingWaves = PriteVan.AlterBoolByOperator(NeverendingWaves, inBoolOp);
		if (myCreatedWave != null)
			myCreatedWave.NeverendingWave = NeverendingWaves;
    }

	public override void SpawnerDeactivate()
	{
		// Does nothing if no wave was created; the reference is cleared before the base
		// deactivation runs.
		myCreatedWave?.CancelWave();
		myCreatedWave = null;
		base.SpawnerDeactivate();
	}
}
