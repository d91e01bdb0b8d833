/*
 * Holds per-mission results split by game difficulty, in binary-serializable form; each
 * difficulty's block is created on first request.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;

[Serializable]
public class MissionDataBlock
{
	public int			timesPlayed;
	public int			timesWon;
	public float		bestScore = -1f;
	public float		bestTime = -1f;
	public int			bestMedal = -1;



	//Methods:
	public MissionDataBlock()
	{
	}
	public MissionDataBlock(float inScore, float inTime, int inMedal)
	{
		bestScore	= inScore;
		bestTime	= inTime;
		bestMedal	= inMedal;
	}
}
[Serializable]
public class MissionData
{
	/// <summary>
	/// Excluded from serialization, so it is null after deserializing; the string below is
	/// serialized instead.
	/// </summary>
	[NonSerialized]
	public StatCard_Stage		myMission;
	public string				myMission_Storage;
	public Dictionary<GameDifficulty, MissionDataBlock> myDataBlocksByDifficulty = new Dictionary<GameDifficulty, MissionDataBlock>();	

	
	
	//Methods:
	public MissionDataBlock ReturnDataBlockByDifficulty(GameDifficulty inDifficulty)
	{
		// A missing difficulty gets a new stored block, so later calls return that same instance
		// instead of throwing.
		if (!myDataBlocksByDifficulty.ContainsKey(inDifficulty))
		{
			myDataBlocksByDifficulty.Add(inDifficulty, new MissionDataBlock());
		}
		return myDataBlocksByDifficulty[inDifficulty];
	}
}
