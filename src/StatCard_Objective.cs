/*
 * Data card for an objective: the spawn points, event areas and interactive objects it uses with
 * their start indices, quest items and characters, a time value, spawn and required counts, and
 * the text shown on progress, hits, misses, win and loss. It also holds interactive restrictions,
 * rewards of an item, XP and cash, a linked objective card, and a visibility flag. It has no
 * logic.
 */
using System.Collections.Generic;

public class StatCard_Objective : StatCard_Base
{

    public int TriggerInt = 1;

    public List<Spawn_Point> spawnPoints = new List<Spawn_Point>();
    public List<Event_Area> eventAreas = new List<Event_Area>();
    public List<Interactive_Objective> interactObjects = new List<Interactive_Objective>();
    public int SpawnPointIndex = 1;
    public int EventAreaIndex = 1;
    public int InteractIndex = 1;
    public List<StatCard_Item> QuestItems = new List<StatCard_Item>();
    public List<StatCard_Character> QuestCharacters = new List<StatCard_Character>();
    public int Time = -1;
    public int EntitiesSpawned = 1;
    public int ObjectivesSpawned = 1;
    public int ObjectivesRequired = 1;
    public string ProgressDescription = "Collected";
    public List<string> NotObjective = new List<string> { "Not the target!" };
    public List<string> AmObjective = new List<string> { "You got one!" };
    public string AmComplete = "That was the last one!";
    public string WinText = "You did it!";
    public string LoseText = "You blew it!";

    public bool AllInteractivesUseable = false;
    public bool NonInteractivesDisabled = false;
    public bool OneAtATime = false;

    public StatCard_Item GainItem;
    public int GainXP = 0;
    public int GainCash = 0;
    public StatCard_Objective TieInObjective;

    public bool ShowMe = true;

}
