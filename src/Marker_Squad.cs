/*
 * Sets out squad spawning: the delay in the room, the doors to spawn from, spawn rules, wave type
 * and mission text. Wave adds the units, weapon stock and drafts, bosses and custom squads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Marker_Squad : Marker_DataAssigner
{
	public float SecondsInRoomTilSpawn;
	public List<ProxyObj_Door> SpawnFromDoors = new List<ProxyObj_Door>();
	public Squad_DataAssigner.SpawnRules SpawnRequirement;
	public Squad_DataAssigner.SpawnRules SpawnRestriction;
	/// <summary>
	/// Starts at 1, so as a multiplier it leaves spawn frequency unchanged unless set.
	/// </summary>
	public float SpawnFrequencySlowdownMult = 1;
	public bool NeverendingWaves;
	public bool SpawnDuringCutscenes;
	public bool IgnoreFactionAllyCount;
	public Wave_Manager.TandemTypes WaveSpawnType;

	[Header("Mission Text")]
	public string StartText = "";
	public string StartText_Sub = "";
	public string EndText = "";
	public string EndText_Sub = "";

	public WaveSpawn_STP Wave = new WaveSpawn_STP();

	[Serializable]
	public class WaveSpawn_STP
	{
		/// <summary>
		/// Defaults are MaxSquadSize 4 and MaxUnitCount 8.
		/// </summary>
		public int MaxSquadSize = 4;
		public int MaxUnitCount = 8;
		public List<WaveCharacter_STP> WaveUnits = new List<WaveCharacter_STP>();
		public List<WeaponLoadout_STP> WeaponStock = new List<WeaponLoadout_STP>();
		/// <summary>
		/// Starts at 0 unless set in the inspector.
		/// </summary>
		public int WeaponStock_RandomSeed;
		public List<WeaponDraft_STP> WeaponDrafts = new List<WeaponDraft_STP>();
		public List<SingleCharacter_STP> Bosses = new List<SingleCharacter_STP>();
		public List<WaveSquad_STP> CustomSquads = new List<WaveSquad_STP>();
	}
}
