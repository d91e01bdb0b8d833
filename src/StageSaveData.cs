/*
 * Stores one stage's career statistics and checkpoint progress; the setters only ever raise
 * recorded highs, and one constructor registers the record in the career's stage map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;

[Serializable]
public class StageSaveData
{
	// stat card data related to this game mode:
	public int			timesPlayed;
	public int			timesWon;
	public float		bestScore = -1f;
	public float		bestTime = -1f;
	public int			bestKills = -1;
	public int			tokensFromVictory;
	public int			stat_waveHighest;
	public int			stat_totalCash;
	public int			stat_totalKills;
	public int			checkpoint_Current;
	public int			checkpoint_Highest;
	public HashSet<GameDifficulty> difficultiesWon = new HashSet<GameDifficulty>();
	public GameDifficulty currentDifficulty = GameDifficulty.Normal;



	//Methods:
	public StageSaveData(Career_Data inCareer, StatCard_Stage inStage)
	{
		// Registers itself under the stage name only if that key is free; otherwise the existing
		// entry stays and this instance is not stored.
		if (!inCareer.myStageData.ContainsKey(inStage.name))
		{
			inCareer.myStageData.Add(inStage.name, this);	
		}
	}
	public StageSaveData(float inScore, float inTime, int inKills)
	{
		bestScore	= inScore;
		bestTime	= inTime;
		bestKills	= inKills;
	}
	public void SetCheckpoint(int inCheckpoint)
	{
		checkpoint_Current = inCheckpoint;
		// The highest value never drops: from current 8, highest 8, SetCheckpoint(3) gives current
		// 3, highest 8.
		checkpoint_Highest = Mathf.Max(inCheckpoint, checkpoint_Highest);
	}
	public void SetWave(int inWave)
	{
		stat_waveHighest = Mathf.Max(stat_waveHighest, inWave);
	}
}
