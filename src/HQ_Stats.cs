/*
 * Holds serializable upgrade ranks and turns them into gameplay values through read-only getters,
 * with static caps for each rank. Squad size and recruit count ignore the ranks and come from
 * world change records instead.
 */
using UnityEngine;

[System.Serializable]
public struct HQ_Stats
{
    public int Rank_Minion_Level;
    public int Rank_Hireling_OwnMax;
    public int Rank_Hireling_SquadMax;
    public int Rank_Hireling_MaxLevel;
    public int Rank_Med_Clone;

    #region Limits

    /// <summary>
    /// Static, so every instance shares one cap value and Unity does not serialize it with the
    /// struct.
    /// </summary>
    public static int Rank_Minion_Level_Cap = 3;
    public static int Rank_Hireling_OwnMax_Cap = 8;
    public static int Rank_Hireling_SquadMax_Cap = 3;
    public static int Rank_Hireling_MaxLevel_Cap = 5;
    public static int Rank_Med_Clone_Cap = 4;

    #endregion

    #region Getters

    public int Value_Minion_Level
    {
        get { return Rank_Minion_Level; }
    }

    public int Value_Hireling_OwnMax
    {
        // Rank 0 still gives one owned hireling; rank 3 gives 4.
        get { return 1 + Rank_Hireling_OwnMax; }
    }

    /// <summary>
    /// Checks the latest rescue first, so the highest tier reached wins even though earlier records
    /// also exist.
    /// </summary>
    public int Value_Hireling_SquadMax
    {
        get
        {
            //0-Base, 1-RescuePilot, 3-RescueChef, 5-RescueFence
            if (Career_Data.CheckWorldChangeRecord("RescueFence"))
                return 5;
            else if (Career_Data.CheckWorldChangeRecord("RescueChef"))
                return 3;
            else if (Career_Data.CheckWorldChangeRecord("RescuePilot"))
                return 1;
            else
                return 0;
        }
    }

    public int Value_Hireling_Recruits
    {
        get
        {
            //3-Base, 4-RescueChef, 5-RescueFence
            if (Career_Data.CheckWorldChangeRecord("RescueFence"))
                return 5;
            else if (Career_Data.CheckWorldChangeRecord("RescueChef"))
                return 4;
            else
                return 3;
        }
    }

    public int Value_Hireling_MaxLevel
    {
        // Starts at 10 and adds 4 per rank, so rank 5 gives 30.
        get { return 10 + (Rank_Hireling_MaxLevel * 4); }
    }

    public int Value_Med_Clone
    {
        get { return Rank_Med_Clone; }
    }

    #endregion
}
