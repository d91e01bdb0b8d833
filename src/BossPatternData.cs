using System;
using System.Collections.Generic;

/// <summary>
/// One pattern of a boss fight: the modules, one-shots, traits, behaviors and bonuses swapped in
/// when Controller_Boss enters it, the phase modules stepped through within it, and its path nodes.
/// </summary>
[Serializable]
public class BossPatternData
{
    public string BossSays = "";
    public bool WipleModulesEachPattern;
    public List<string> ConstantModules = new List<string>();
    public List<string> RemoveModules = new List<string>();
    public List<string> PhaseModules = new List<string>();
    public List<string> OneShots = new List<string>();
    public List<BehaviorList> BehaviorAdd = new List<BehaviorList>();
    public List<BehaviorList> BehaviorRemove = new List<BehaviorList>();
    public List<TraitList> TraitAdd = new List<TraitList>();
    public List<TraitList> TraitRemove = new List<TraitList>();
    public List<BonusStats> PatternBonuses = new List<BonusStats>();
    public Event_Ticket CompletionEvent;
    public List<Path_Node> PhaseNodes = new List<Path_Node>();
}
