/*
 * Describes an enemy wave: ideal and maximum unit counts, a difficulty scaling factor, parallel
 * arrays of squads and loadouts and of bosses and boss loadouts, and a named unit list. OnEnable
 * keeps each loadout array the same length as its partner array, so Loadouts[i] belongs to
 * Squads[i].
 */
using System.Collections.Generic;
using UnityEngine;

#region Setup

public class StatCard_Wave : StatCard_Base
{
    public int IdealUnitCount = 3;
    public int MaxUnitCount = 5;

    [Tooltip("Increase Ideal and Max Unit Count by this multiplier, for each difficulty after Easy.")]
    [Range(0, 1)] public float DifficultyCountMod = 0.2f;

    public StatCard_Squad[] Squads = new StatCard_Squad[1];
    public StatCard_Loadout[] Loadouts = new StatCard_Loadout[1];

    public StatCard_Character[] Bosses = new StatCard_Character[0];
    public StatCard_Loadout[] BossLoadouts = new StatCard_Loadout[0];


    [Space(20)]
    public List<SquadUnit> Units = new List<SquadUnit>();

    private void OnEnable()
    {
        // Pads with null or trims from the end, so existing entries keep their positions; for
        // example 3 squads and 1 loadout become loadouts [L0, null, null].
        if (Loadouts.Length != Squads.Length)
        {
            List<StatCard_Loadout> outLoadouts = new List<StatCard_Loadout>(Loadouts);
            while (outLoadouts.Count < Squads.Length)
            {
                outLoadouts.Add(null);
            }
            while (outLoadouts.Count > Squads.Length)
            {
                outLoadouts.RemoveAt(outLoadouts.Count - 1);
            }

            Loadouts = outLoadouts.ToArray();
        }
        // The boss loadouts get the same alignment against Bosses.
        if (BossLoadouts.Length != Bosses.Length)
        {
            List<StatCard_Loadout> outLoadouts = new List<StatCard_Loadout>(BossLoadouts);
            while (outLoadouts.Count < Bosses.Length)
            {
                outLoadouts.Add(null);
            }
            while (outLoadouts.Count > Bosses.Length)
            {
                outLoadouts.RemoveAt(outLoadouts.Count - 1);
            }

            BossLoadouts = outLoadouts.ToArray();
        }
    }
}

[System.Serializable]
public class SquadUnit
{
    [SerializeField]
    public string Name;
    public StatCard_Squad Squad;
    public StatCard_Loadout Loadout;

    public StatCard_Character Boss;
}

#endregion
