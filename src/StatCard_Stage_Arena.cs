/*
 * Configures an arena stage: squad size and enemy multipliers, wave sequences with per-index
 * rewards and difficulty, the older per-difficulty wave arrays, where players go after dying,
 * winning or quitting, and item drops by wave. Sequence indices past the list end fall back to a
 * final infinite sequence.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_Stage_Arena : StatCard_Stage
{
    public int MaxPlayerSquadSize = -1;
    public float Enemies_SquadSizeMult = 1;
    public float Enemies_MaxUnitsMult = 1;
    public string WaveName = "Wave";

    [Space(20)]
    [Header("_____________________ARENA_____________________")]
    [Space(50)]
    public Arena_Manager.ArenaMode ArenaMode;

    [Header("_____ [ WAVE SEQUENCES ]  _____")]
    [Space(10)]
    public List<Arena_Wave_Sequence> WaveSequences = new List<Arena_Wave_Sequence>();
    public int[] RewardedXP = new int[4];
    public int[] RewardedCash = new int[4];

    [Space(10)]
    public int[] Difficulty = new int[4];

    [Header("\t\t\tOLD WAVE SYSTEM")]
    [Header("_____________________________________________________")]
    public WaveSpawn[] Waves_Easy = new WaveSpawn[0];
    public WaveSpawn[] Waves_Normal = new WaveSpawn[0];
    public WaveSpawn[] Waves_Hard = new WaveSpawn[0];
    public WaveSpawn[] Waves_Madness = new WaveSpawn[0];

    public Headquarters_Manager.StartLocation StageEnd_Die = Headquarters_Manager.StartLocation.Medbay;
    [Space(10)]
    public Headquarters_Manager.StartLocation StageEnd_Win;
    public Headquarters_Manager.StartLocation StageEnd_Quit;
    public string GoToScene_Win = "";
    public string GoToDoor_Win = "";
    public string WorldChangeOnVictory;

    public bool DeathIsFake = false;

    [Space(10)]
    public Arena_Wave_Sequence FinalInfiniteSequence;

    [Header("__________________________________________________________________________________________________________")]
    [Space(200)]
    public StatCard_Loadout[] ItemDrops;
    /// <summary>
    /// Returns null when there is no drop array or the wave index is at or past its end.
    /// </summary>
    public StatCard_Loadout ReturnItemDrop(int inWave)
    {
        if (ItemDrops == null || ItemDrops.Length <= inWave)
        {
            return null;
        }
        return ItemDrops[inWave];
    }

    public override bool MenuType_Arena { get { return true; } }



    // METHODS

    public string ReturnRoomName() { return WaveName; }

    /// <summary>
    /// Runs when Unity enables the asset and gives each sequence an EditorName holding its 1-based
    /// position, so index 0 is labelled SEQUENCE 1.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < WaveSequences.Count; i++)
        {
            WaveSequences[i].EditorName = "_______________________ [SEQUENCE " + (i + 1) + "] _______________________";
        }
    }

    public override GameModes ReturnGameMode()
    {
        return GameModes.Arena;
    }

    /// <summary>
    /// Any difficulty other than these four returns null.
    /// </summary>
    public WaveSpawn[] ReturnWaves(GameDifficulty inDiff)
    {
        if (inDiff == GameDifficulty.Easy)
        {
            return Waves_Easy;
        }
        if (inDiff == GameDifficulty.Normal)
        {
            return Waves_Normal;
        }
        if (inDiff == GameDifficulty.Hard)
        {
            return Waves_Hard;
        }
        if (inDiff == GameDifficulty.Madness)
        {
            return Waves_Madness;
        }
        return null;
    }

    public int ConvertCheckpointToDisplayWave(int inCheckpoint)
    {
        // The display wave starts at 1 and adds TotalWaves for each sequence before the
        // checkpoint. With sequences of 3 and 5 waves, checkpoint 2 gives 1 + 3 + 5 = 9.
        // Checkpoints beyond the list count only the listed sequences.
        int result = 1;
        for (int i = 0; i < inCheckpoint && i < WaveSequences.Count; i++)
        {
            result += WaveSequences[i].TotalWaves;
        }
        return result;
    }
    public Arena_Wave_Sequence ReturnWaveSequence(int inIndex)
    {
        // Any index at or past the count yields FinalInfiniteSequence, so waves continue after the
        // authored sequences run out.
        if (inIndex >= WaveSequences.Count)
        {
            return FinalInfiniteSequence;
        }
        return WaveSequences[inIndex];
    }
}
