/*
 * Dungeon card types: a dungeon lists stage names and a dungeon stage lists gang names, each with
 * runtime arrays that are not serialized. Type priorities are 500 and 15.
 */
using UnityEngine;

//████ DUNGEON ██████████████████████████████████████████████████████████████████
public class MadCard_Dungeon : MadCard
{
    [System.NonSerialized]
    public MadCard_Stage_Dungeon[] Stages_Cards;
    public string[] Stages;

    public override int TypePriority()
    {
        return 500;
    }
}

public class MadCard_Stage_Dungeon : MadCard_STAGE
{
    [System.NonSerialized]
    public MadCard_Gang[] Gangs;
    public string[] Gangs_Storage;
}

public class MadCard_Gang : MadCard
{
    public override int TypePriority()
    {
        return 15;
    }
}
