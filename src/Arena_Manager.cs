using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an arena stage. The player starts each wave; it is generated from the stage's wave sequence
/// for the current checkpoint and handed to the Wave_Manager. A cleared wave pays its cash and XP,
/// and a cleared sequence moves the checkpoint on; past the last sequence the stage is won, unless
/// the stage has a final infinite sequence, which then runs until the player quits or dies. All
/// state is static; StageStart resets it all but the checkpoint, which SetCurrentCheckpoint sets,
/// and the arena room, which it keeps while that room exists.
/// </summary>
public class Arena_Manager
{
	public enum ArenaMode { Standard, Decimation, Siege, Contract }

	/// <summary>
	/// Story steps of the arena headquarters, kept as world change records under their names.
	/// </summary>
	public enum ArenaProgress
	{
		NewGame, NewGameIntro, LightsOn, BaseSecure, FirstSleeper, SleeperPower, CleanUp, RescuePilot, GreetPilot, UsedPhone,
		FirstMission, MentionDoc, RescueChef, HubComputers, DocWantsToTalk, DocCallsYou, RescueFence, DocWantsToTalk2, ReadyForTheEnd, FinalMission
	}

	/// <summary>
	/// Indexed by ArenaMode.
	/// </summary>
	public static Color[] ArenaModeColor = { Color.white, new Color(1f, 0.4f, 0.4f), new Color(1f, 0.8f, 0.3f), new Color(0.4f, 0.8f, 1f) };
	/// <summary>
	/// Below this many active squads the Wave_Manager sends the next squad as soon as the last spawn
	/// time has passed.
	/// </summary>
	public static int minimumWaveSquads = 1;

	public static string[] roundStartText = { "Here they come!", "Fight!", "Stand your ground!" };
	public static string[] roundStartText_Rare = { "Nobody leaves this room alive." };
	public static string[] roundEndText = { "Wave cleared.", "Catch your breath.", "Reload while you can." };
	public static string[] roundEndText_Rare = { "Is that all they've got?" };

	static int currentCheckpoint;
	static int currentWave;
	static bool wavesActive;
	static bool waveStatsUIOpen;
	static Room_Main arenaRoom;
	static int waveKills, waveSpawns, waveSquads, runCash;

	static HashSet<Item_Data> committedWeapons = new HashSet<Item_Data>();
	static List<Combatant_Base> clones = new List<Combatant_Base>();
	static HashSet<Target_Object> bribedUnits = new HashSet<Target_Object>();
	static HashSet<Target_Object> ghosts = new HashSet<Target_Object>();

	#region STAGE

	static StatCard_Stage_Arena ReturnStage()
	{
		return Stage_Manager.currentStage as StatCard_Stage_Arena;
	}

	public static bool AmArenaStage()
	{
		return ReturnStage() != null;
	}

	public static void SetCurrentCheckpoint(int inCheckpoint)
	{
		currentCheckpoint = Mathf.Max(0, inCheckpoint);
		currentWave = 0;
	}

	/// <summary>
	/// Runs for every stage once the map is loaded and its cutscenes are done.
	/// </summary>
	public static void StageStart()
	{
		currentWave = 0;
		wavesActive = false;
		waveStatsUIOpen = false;
		waveKills = waveSpawns = waveSquads = runCash = 0;
		committedWeapons.Clear();
		clones.Clear();
		bribedUnits.Clear();
		ghosts.Clear();
		if (AmArenaStage() && !arenaRoom)
		{
			arenaRoom = Cam_Main.currentRoom;
		}
	}

	public static void EnterNewArenaRoom(Room_Main inRoom)
	{
		if (AmArenaStage())
		{
			arenaRoom = inRoom;
		}
	}

	/// <summary>
	/// True once every sequence of the stage is cleared.
	/// </summary>
	public static bool OnFinalCheckpoint()
	{
		StatCard_Stage_Arena stage = ReturnStage();
		return stage != null && currentCheckpoint >= stage.WaveSequences.Count;
	}

	#endregion

	#region WAVES

	public static bool WavesActive()
	{
		return wavesActive;
	}

	public static bool WavesDisabled()
	{
		return !AmArenaStage() || !wavesActive;
	}

	public static bool WaveCompleted()
	{
		return waveStatsUIOpen;
	}

	/// <summary>
	/// Leaving loses nothing only between waves at the start of a checkpoint.
	/// </summary>
	public static bool SafeToQuit()
	{
		return !AmArenaStage() || (!wavesActive && currentWave == 0);
	}

	public static bool CannotRestartPauseMenu()
	{
		return !SafeToQuit();
	}

	public static void PlayerStartsWave()
	{
		StatCard_Stage_Arena stage = ReturnStage();
		if (stage == null || wavesActive || !Wave_Manager.currentManager)
		{
			return;
		}
		Arena_Wave_Sequence sequence = stage.ReturnWaveSequence(currentCheckpoint);
		if (sequence == null)
		{
			return;
		}

		Arena_Wave_Sequence.WaveInfo info = Arena_Wave_Sequence.WaveInfo.GenerateWaveInfo(currentWave, currentCheckpoint, Mathf.RoundToInt(Stage_Manager.ReturnTierDifficulty()),
			currentCheckpoint >= stage.WaveSequences.Count, Career_Data.ReturnImprints(), stage.ArenaMode);
		WaveContainer wave = sequence.GenerateWave(info);
		if (wave.remainingSquads.Count == 0)
		{
			return;
		}
		wave.myFaction = Factions.Enemy;
		wave.alertStatus = AI_Wakeup.AlertStatus.Combat;
		wave.amMissionWave = true;
		wave.amNewArena = true;
		wave.AssignToRoom(arenaRoom);

		waveKills = waveSpawns = waveSquads = 0;
		wavesActive = true;
		waveStatsUIOpen = false;
		Wave_Manager.GiveWave(wave, Wave_Manager.TandemTypes.MissionWaves);
		Wave_Manager.BeginWaves(wave.myTandem);
	}

	/// <summary>
	/// Called when an arena wave ends cleared: pays the wave, advances the wave and, at the end of a
	/// sequence, the checkpoint.
	/// </summary>
	public static void WaveSuccess()
	{
		StatCard_Stage_Arena stage = ReturnStage();
		if (stage == null || !wavesActive)
		{
			return;
		}
		wavesActive = false;
		Arena_Wave_Sequence sequence = stage.ReturnWaveSequence(currentCheckpoint);
		int cash = sequence.ReturnReward_Cash(currentWave, Stage_Manager.currentDifficulty);
		int xp = sequence.ReturnReward_XP(currentWave, Stage_Manager.currentDifficulty);
		runCash += cash;
		if (Game_Manager.currentCareer != null)
		{
			Stage_Manager.ApplyXPAndCashToPlayers(xp, xp, cash, 0);
		}

		currentWave++;
		StageSaveData data = Game_Manager.currentCareer != null ? Game_Manager.currentCareer.ReturnStageDataByCard(stage) : null;
		if (data != null)
		{
			data.SetWave(stage.ConvertCheckpointToDisplayWave(currentCheckpoint) + currentWave - 1);
			data.stat_totalCash += cash;
		}

		if (currentCheckpoint < stage.WaveSequences.Count && currentWave >= sequence.TotalWaves)
		{
			currentCheckpoint++;
			currentWave = 0;
			if (data != null)
			{
				data.SetCheckpoint(currentCheckpoint);
			}
			if (OnFinalCheckpoint() && stage.FinalInfiniteSequence == null)
			{
				Stage_Manager.EndStage(StageCompletion.Victory);
			}
		}
	}

	/// <summary>
	/// The player died during an arena stage.
	/// </summary>
	public static void WaveFail()
	{
		wavesActive = false;
		currentWave = 0;
		Stage_Manager.EndStage(StageCompletion.Failure);
	}

	public static void QuitArena(bool toHeadquarters)
	{
		if (!SafeToQuit())
		{
			currentWave = 0;
		}
		wavesActive = false;
		waveStatsUIOpen = false;
		Clone_KillAll();
		if (Wave_Manager.currentManager)
		{
			Wave_Manager.CancelAllWaves();
		}
		if (toHeadquarters)
		{
			arenaRoom = null;
		}
	}

	public static void WaveSquadSpawned(Squad_Main inSquad, Wave_Tandem inTandem)
	{
		if (inSquad.myWave != null && inSquad.myWave.amNewArena)
		{
			waveSquads++;
		}
	}

	public static void WaveEnemySpawned(Combatant_Base inChar, WaveContainer inWave)
	{
		if (inWave != null && inWave.amNewArena)
		{
			waveSpawns++;
		}
	}

	public static void WaveEnemyKilled(Combatant_Base inChar, WaveContainer inWave)
	{
		if (inWave == null || !inWave.amNewArena)
		{
			return;
		}
		waveKills++;
		if (Game_Manager.currentCareer != null && ReturnStage() != null)
		{
			Game_Manager.currentCareer.ReturnStageDataByCard(ReturnStage()).stat_totalKills++;
		}
	}

	public static void BeginWaveStatsUI()
	{
		waveStatsUIOpen = true;
		Debug.Log("Arena: checkpoint " + currentCheckpoint + ", wave " + currentWave + " - kills " + waveKills + "/" + waveSpawns + " in " + waveSquads + " squads, cash " + runCash);
	}

	public static void CloseWaveStatsUI()
	{
		waveStatsUIOpen = false;
	}

	#endregion

	#region REWARDS

	/// <summary>
	/// Enemies of an arena wave killed by anyone hostile to them may drop cash worth five per level.
	/// </summary>
	public static void DropPowerup(Combatant_Base inVictim, Target_Object inKiller)
	{
		if (!wavesActive || !inKiller || inVictim.myData.mySquad == null || inVictim.myData.mySquad.myWave == null || !inVictim.myData.mySquad.myWave.amNewArena
			|| !Combat_Manager.FactionIsAttackable(inKiller, inVictim) || !PriteVan.RandomChance(0.25f))
		{
			return;
		}
		Item_Powerup_Cash.GeneratePowerup(Mathf.Max(1, inVictim.MyLevel) * 5, inVictim.Position, Quaternion.identity, inVictim.myRoom);
	}

	public static void CollectCash(Combatant_Base inChar, int inAmount)
	{
		inChar.myData.Earn_Cash(inAmount);
		runCash += inAmount;
	}

	public static void CollectToken(Combatant_Base inChar)
	{
		inChar.myData.Earn_Tokens(1);
		if (Game_Manager.currentCareer != null && Stage_Manager.currentStage)
		{
			Game_Manager.currentCareer.Token_GotFirstOne = true;
			Game_Manager.currentCareer.RecievedTokenInStage(Stage_Manager.currentStage);
		}
	}

	#endregion

	#region WEAPONS

	/// <summary>
	/// Weapons carried into an arena are committed: they get no free ammo and are spent once empty.
	/// </summary>
	public static void CommitAllHeldWeapons_Heist()
	{
		if (!AmArenaStage() || Squad_Main.playerSquad == null)
		{
			return;
		}
		foreach (Char_Data member in Squad_Main.playerSquad.myRoster)
		{
			foreach (Item_Data item in member.ReturnAllEquippedAndWornItems(false, false))
			{
				if (item.AmType_Weapon())
				{
					committedWeapons.Add(item);
				}
			}
		}
	}

	public static bool IsCommittedWeapon(Item_Data inItem)
	{
		return committedWeapons.Contains(inItem);
	}

	public static HashSet<Item_Data> ReturnSpentWeapons()
	{
		HashSet<Item_Data> spent = new HashSet<Item_Data>();
		foreach (Item_Data item in committedWeapons)
		{
			if (!item.HaveAmmo(true))
			{
				spent.Add(item);
			}
		}
		return spent;
	}

	/// <summary>
	/// Committed weapons are out of the warchest's reach while waves run.
	/// </summary>
	public static bool CanAccessWarchestInStage(Item_Data inItem, bool inDropOption)
	{
		return !AmArenaStage() || !wavesActive || !IsCommittedWeapon(inItem);
	}

	#endregion

	#region ORIGINS

	/// <summary>
	/// A bribed enemy joins the player's side and counts as an infiltrator from then on.
	/// </summary>
	public static void OriginEvent_BribeEnemy(Combatant_Base inEnemy)
	{
		if (!inEnemy || inEnemy.AmDead() || !inEnemy.myRoom)
		{
			return;
		}
		inEnemy.myRoom.ReturnSquadInRoomByTeam(Factions.Player, true).AddMember(inEnemy.myData);
		bribedUnits.Add(inEnemy);
	}

	public static bool OriginCheck_InfiltratorMode(Target_Object inChar)
	{
		return inChar && bribedUnits.Contains(inChar);
	}

	public static void Clone_Swap(Combatant_Base inPrevious, Combatant_Base inCurrent)
	{
		clones.Remove(inCurrent);
		if (!clones.Contains(inPrevious))
		{
			clones.Add(inPrevious);
		}
	}

	public static void Clone_KillAll()
	{
		for (int i = 0; i < clones.Count; i++)
		{
			if (clones[i] && !clones[i].AmDead())
			{
				clones[i].KillMe(null, KillSource.God);
			}
		}
		clones.Clear();
	}

	/// <summary>
	/// inIgnoreChance skips the roll against inChance.
	/// </summary>
	public static bool Check_GhostValid_Character(Target_Object inTarget, float inChance, bool inIgnoreChance)
	{
		return inTarget && inTarget.myType_Combatant && !inTarget.amPlayer && !ghosts.Contains(inTarget) && (inIgnoreChance || PriteVan.RandomChance(inChance));
	}

	public static bool Check_GhostValid_Conditions(Target_Object inVictim)
	{
		return inVictim && inVictim.myRoom && inVictim.myType_Combatant && !ghosts.Contains(inVictim) && !Game_Manager.ReturnPaused();
	}

	/// <summary>
	/// A victim of a Corruption kill rises again on the player's side.
	/// </summary>
	public static void Check_CreateGhost_Offering(Target_Object inVictim)
	{
		if (!Check_GhostValid_Conditions(inVictim) || Squad_Main.playerSquad == null)
		{
			return;
		}
		CreateGhost(inVictim, Squad_Main.playerSquad, true, "");
	}

	/// <summary>
	/// Raises a copy of the victim where it fell, in inSquad; inLine, if any, is said as it rises.
	/// </summary>
	public static void CreateGhost(Target_Object inVictim, Squad_Main inSquad, bool inAlly, string inLine)
	{
		if (inSquad == null)
		{
			return;
		}
		Char_Data ghostData = Char_Data.CreateCharacter(inVictim.myType_Combatant.myData.myCard, inSquad);
		Combatant_Base ghost = Spawn_Manager.SpawnCharacterInRoom(ghostData, inVictim.myRoom, inAlly ? Controller_Base.ControllerType.NPC : Wave_Manager.ReturnValidController(ghostData.myCard), false, inVictim.Position, inVictim.myTransform.forward);
		if (!ghost)
		{
			return;
		}
		ghosts.Add(ghost);
		if (!string.IsNullOrEmpty(inLine))
		{
			UI_Narration.NarrateLine(ghost, inLine, VoiceTypes.Dialogue);
		}
	}

	#endregion
}
