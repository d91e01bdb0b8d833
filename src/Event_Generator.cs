/*
 * Builds preset event clusters in code. Each cluster is a new ScriptableObject holding tickets,
 * and each ticket carries conditions and actions. ReturnPregenEventCluster picks a builder for a
 * PregenEvents value. Tickets chain through names: a TimerStart or Announcement action puts a name
 * in String1, and a later ticket waits on a TimedEvent condition whose String1 holds the same
 * name. Check_TimedEvent compares exactly that string.
 */
using static PriteVan;
using UnityEngine;
using static Event_System;


public class Event_Generator
{
	/// <summary>
	/// ArenaDefault is pinned at 20, so inserting values before it does not shift it. The other
	/// values take 0 to 5 in order.
	/// </summary>
	public enum PregenEvents
	{
		None,
		Arena_OLD,
		StoryDefault,
		OverworldDefault,
		PlayerDeadRestart,
		PlayerImmortal,
		ArenaDefault = 20,
	}
	
	/// <summary>
	/// None and ArenaDefault return empty clusters. Any value without a branch, such as
	/// (PregenEvents)7, returns null.
	/// </summary>
	public static Event_Cluster ReturnPregenEventCluster(PregenEvents inEvent)
	{
		if (inEvent == PregenEvents.Arena_OLD)
		{
			return Return_EventCluster_ArenaMode_Old();
		}
		else if (inEvent == PregenEvents.StoryDefault)
		{
			return Return_EventCluster_StoryMode();
		}
		else if (inEvent == PregenEvents.OverworldDefault)
		{
			return Return_EventCluster_OverworldDefault();
		}
		else if (inEvent == PregenEvents.PlayerDeadRestart)
		{
			return Return_EventCluster_PlayerDeadRestart();
		}
		else if (inEvent == PregenEvents.PlayerImmortal)
		{
			return Return_EventCluster_PlayerImmortal();
		}
		else if (inEvent == PregenEvents.ArenaDefault)
		{
			return ScriptableObject.CreateInstance<Event_Cluster>();
		}
		else if (inEvent == PregenEvents.None)
		{
			return ScriptableObject.CreateInstance<Event_Cluster>();
		}
		return null;
	}
	
	/// <summary>
	/// Uses two repeating tickets. The first waits for the player faction to die, with Bool2 set so
	/// that Check_FactionDead does not latch ConditionWasMet, and then starts the
	/// "PlayerFactionDead" timer. The second waits on that timer and regenerates the squad.
	/// </summary>
	public static Event_Cluster Return_EventCluster_PlayerImmortal()
	{
		Event_Cluster tempEvent_Cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		tempEvent_Cluster.name = "Default_StoryMode_Overworld";
		
		Event_Ticket tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=red>Interactive: Squad Killed START</color>");
		tempEvent_Ticket.RepeatEvent = true;
		Condition tempCondition = CreateCondition(ConditionTypes.FactionDead, tempEvent_Ticket);
		tempCondition.name = "Player Squad Dead";
		tempCondition.myParameters.Enum1 = (int)Factions.Player;
		tempCondition.myParameters.Bool2 = true;
		
		
		Action tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		tempAction.myParameters.String1 = "PlayerFactionDead";
		tempAction.myParameters.Int1 = 150;
		tempAction.myParameters.Bool1 = false;
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=red>Interactive: Squad Killed END</color>");
		tempEvent_Ticket.RepeatEvent = true;
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "PlayerFactionDead";
		CreateAction(ActionTypes.RegenerateSquad, tempEvent_Ticket);
		
		return tempEvent_Cluster;
	}
	
	/// <summary>
	/// Builds the same death-then-timer chain as PlayerImmortal, but ends in RestartScene. Here
	/// neither ticket repeats and Bool2 stays unset, so Check_FactionDead may set ConditionWasMet.
	/// </summary>
	public static Event_Cluster Return_EventCluster_OverworldDefault()
	{
		Event_Cluster tempEvent_Cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		tempEvent_Cluster.name = "Default_StoryMode_Overworld";
		
		Event_Ticket tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=red>Overworld: Squad Killed START</color>");
		Condition tempCondition = CreateCondition(ConditionTypes.FactionDead, tempEvent_Ticket);
		tempCondition.name = "Player Squad Dead";
		tempCondition.myParameters.Enum1 = (int)Factions.Player;
		
		
		Action tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		tempAction.myParameters.String1 = "PlayerFactionDead";
		tempAction.myParameters.Int1 = 100;
		tempAction.myParameters.Bool1 = false;
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=red>Overworld: Squad Killed END</color>");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "PlayerFactionDead";
		CreateAction(ActionTypes.RestartScene, tempEvent_Ticket);
		
		return tempEvent_Cluster;
	}
	
	/// <summary>
	/// An occurrence named "StorySuccess" sets Victory and starts the "StageComplete" timer. The
	/// second ticket ends the stage when that timer name arrives.
	/// </summary>
	public static Event_Cluster Return_EventCluster_StoryMode()
	{
		Event_Cluster tempEvent_Cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		tempEvent_Cluster.name = "Default_StoryMode";
		
		Event_Ticket tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=green>Story Mode SUCCESS</color>");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "StorySuccess";
		// Success is only recorded while the stage status is still None, so a second StorySuccess
		// cannot complete it again.
		CreateCondition(ConditionTypes.StageStatusIs, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.None;
		
		CreateAction(ActionTypes.SetStageStatus, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.Victory;
		
		Action tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		tempAction.myParameters.String1 = "StageComplete";
		tempAction.myParameters.Int1 = 280;
		tempAction.myParameters.Bool1 = false;
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Story Mode End Screen");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "StageComplete";
		CreateAction(ActionTypes.EndStage, tempEvent_Ticket);
		
		return tempEvent_Cluster;
	}
	
	public static Event_Cluster Return_EventCluster_PlayerDeadRestart()
	{
		Event_Cluster tempEvent_Cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		tempEvent_Cluster.name = "Default_HQ";
		
		Event_Ticket tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "<color=red>HQ: Player Killed</color>");
		Condition tempCondition = CreateCondition(ConditionTypes.CharacterDies, tempEvent_Ticket);
		tempCondition.myParameters.myCharacterPrimary = new Parameters_Character();
		tempCondition.myParameters.myCharacterPrimary.myTargetType = TargetType.SerialNumber;
		// Concatenating "PSQUAD" with 0 gives "PSQUAD0". ReturnMatch_TargetType_Character compares
		// it with the dying character's serial.
		tempCondition.myParameters.myCharacterPrimary.SerialNumber = "PSQUAD"+0;
		
		CreateAction(ActionTypes.RestartScene, tempEvent_Ticket);
		
		return tempEvent_Cluster;
	}
	/// <summary>
	/// Runs a loop. MapStart loads waves, pauses spawning and announces "ArenaPrep". That name
	/// starts the "ArenaWaveStart" timer. "ArenaWaveStart" leads either to "Wave Starting..."
	/// (announce "NextWave", heal and wake players) or to "Victory Text!". "NextWave" spawns a wave
	/// and unpauses spawning. WaveComplete announces "ArenaWaveStart" again, which closes the loop.
	/// A player death or the victory path starts "ArenaComplete", which ends the stage.
	/// </summary>
	public static Event_Cluster Return_EventCluster_ArenaMode_Old()
	{
		Event_Cluster tempEvent_Cluster = ScriptableObject.CreateInstance<Event_Cluster>();
		tempEvent_Cluster.name = "Default_ArenaMode_OLD";
		
		Event_Ticket tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Load Waves");
		CreateCondition(ConditionTypes.MapStart, tempEvent_Ticket);
		CreateAction(ActionTypes.LoadStageWaves, tempEvent_Ticket).myParameters.Bool1 = true;
		CreateAction(ActionTypes.PauseSpawning, tempEvent_Ticket).myParameters.myBoolOp = BoolOps.True;
		
		Action tempAction = CreateAction(ActionTypes.Announcement, tempEvent_Ticket);
		tempAction.myParameters.String1 = "ArenaPrep";
		tempAction.myParameters.String2 = "Get Ready!";
		tempAction.myParameters.String3 = "Timer has been set";
		tempAction.myParameters.Enum1 =  (int)UI_Announcement.AnnouncementTypes.OutOfWaves;
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Get Ready");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "ArenaPrep";
		
		tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		tempAction.myParameters.String1 = "ArenaWaveStart";
		tempAction.myParameters.Int1 = 600;
		tempAction.myParameters.Bool1 = true;
		tempAction.myParameters.Bool2 = true;
		
		
		
		
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Wave Starting...");
		tempEvent_Ticket.RepeatEvent = true;
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "ArenaWaveStart";
		// This pairs with the Equals 0 test on "Victory Text!". Both tickets wait on
		// "ArenaWaveStart", so exactly one passes. With 2 waves left, only the wave ticket passes;
		// with 0 left, only victory.
		Condition tempCondition = CreateCondition(ConditionTypes.WavesRemaining, tempEvent_Ticket);
		tempCondition.myParameters.Int1 = 0;
		tempCondition.myParameters.myOperator = PriteVan.RelationalOps.Greater;
		CreateCondition(ConditionTypes.StageStatusIs, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.None;
		
		
		
		tempAction = CreateAction(ActionTypes.Announcement, tempEvent_Ticket);
		tempAction.myParameters.String1 = "NextWave";
		tempAction.myParameters.String2 = "*RANDOM:ARENA_START_TITLE";
		tempAction.myParameters.String3 = "*RANDOM:ARENA_START_TEXT";
		tempAction.myParameters.Enum1 =  (int)UI_Announcement.AnnouncementTypes.NextWave;
		
		CreateAction(ActionTypes.HealSquad, tempEvent_Ticket).myParameters.Int1 = 1;
		
		tempAction = CreateAction(ActionTypes.WakeupUnits, tempEvent_Ticket);
		tempAction.myParameters.myBoolOp = BoolOps.True;
		tempAction.myParameters.myCharacterPrimary = new Parameters_Character();
		tempAction.myParameters.myCharacterPrimary.Faction = Factions.Player;
		tempAction.myParameters.myCharacterPrimary.myTargetType = TargetType.Any;
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Spawn Wave");
		tempEvent_Ticket.RepeatEvent = true;
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "NextWave";
		CreateAction(ActionTypes.SpawnNextWave, tempEvent_Ticket);
		CreateAction(ActionTypes.PauseSpawning, tempEvent_Ticket).myParameters.myBoolOp = BoolOps.False;
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Wave Complete");
		tempEvent_Ticket.RepeatEvent = true;
		// Check_WaveComplete passes any occurrence when Bool1 is set, and otherwise only an
		// occurrence whose Boolean is true. Bool1 is not assigned here.
		CreateCondition(ConditionTypes.WaveComplete, tempEvent_Ticket);
		
		// Announcing "ArenaWaveStart" feeds the same name back into the "Wave Starting..." and
		// "Victory Text!" tickets.
		tempAction = CreateAction(ActionTypes.Announcement, tempEvent_Ticket);
		tempAction.myParameters.String1 = "ArenaWaveStart";
		tempAction.myParameters.String2 = "*RANDOM:ARENA_END_TITLE";
		tempAction.myParameters.String3 = "*RANDOM:ARENA_END_TEXT";
		tempAction.myParameters.Enum1 =  (int)UI_Announcement.AnnouncementTypes.NextWave;
		
		CreateAction(ActionTypes.PauseSpawning, tempEvent_Ticket).myParameters.myBoolOp = BoolOps.True;
		
		// Reverses the WakeupUnits on the "Wave Starting..." ticket, using BoolOps.False for every
		// player-faction character.
		tempAction = CreateAction(ActionTypes.WakeupUnits, tempEvent_Ticket);
		tempAction.myParameters.myBoolOp = BoolOps.False;
		tempAction.myParameters.myCharacterPrimary = new Parameters_Character();
		tempAction.myParameters.myCharacterPrimary.Faction = Factions.Player;
		tempAction.myParameters.myCharacterPrimary.myTargetType = TargetType.Any;
		
		
		
		
		
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Victory Text!");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "ArenaWaveStart";
		tempCondition = CreateCondition(ConditionTypes.WavesRemaining, tempEvent_Ticket);
		tempCondition.myParameters.Int1 = 0;
		tempCondition.myParameters.myOperator = PriteVan.RelationalOps.Equals;
		CreateCondition(ConditionTypes.StageStatusIs, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.None;
		
		
		tempAction = CreateAction(ActionTypes.Announcement, tempEvent_Ticket);
		// String1 is empty, so no TimedEvent in this cluster waits on this announcement.
		tempAction.myParameters.String1 = "";
		tempAction.myParameters.String2 = "Mission\nCompleted";
		tempAction.myParameters.String3 = "No Waves Remaining!";
		
		tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		tempAction.myParameters.String1 = "ArenaComplete";
		tempAction.myParameters.Int1 = 300;
		tempAction.myParameters.Bool1 = false;
		
		CreateAction(ActionTypes.SetStageStatus, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.Victory;
		CreateAction(ActionTypes.PauseSpawning, tempEvent_Ticket).myParameters.myBoolOp = BoolOps.True;
		
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "Failure Text!");
		tempCondition = CreateCondition(ConditionTypes.CharacterDies, tempEvent_Ticket);
		tempCondition.myParameters.myCharacterPrimary = new Parameters_Character();
		tempCondition.myParameters.myCharacterPrimary.Faction = Factions.Any;
		tempCondition.myParameters.myCharacterPrimary.myTargetType = TargetType.Player;
		// GEqual with Amount 1 ends the stage on the first player death. The None status check
		// stops a failure after a victory.
		tempCondition.myParameters.myOperator = PriteVan.RelationalOps.GEqual;
		tempCondition.myParameters.Amount = 1;
		CreateCondition(ConditionTypes.StageStatusIs, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.None;
		
		tempAction = CreateAction(ActionTypes.TimerStart, tempEvent_Ticket);
		// Shares the "ArenaComplete" name with the victory ticket, but uses a shorter timer value.
		// Either outcome reaches the single "End Stage" ticket.
		tempAction.myParameters.String1 = "ArenaComplete";
		tempAction.myParameters.Int1 = 180;
		tempAction.myParameters.Bool1 = false;
		
		CreateAction(ActionTypes.SetStageStatus, tempEvent_Ticket).myParameters.Enum1 = (int)StageCompletion.Failure;
		CreateAction(ActionTypes.PauseSpawning, tempEvent_Ticket).myParameters.myBoolOp = BoolOps.True;
		
		
		
		tempEvent_Ticket = Event_Ticket.GenerateEvent(tempEvent_Cluster, "End Stage");
		CreateCondition(ConditionTypes.TimedEvent, tempEvent_Ticket).myParameters.String1 = "ArenaComplete";
		CreateAction(ActionTypes.EndStage, tempEvent_Ticket);
		
		return tempEvent_Cluster;
	}
}
