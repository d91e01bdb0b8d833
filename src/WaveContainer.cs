/*
 * Tracks one enemy wave: the squads still queued to spawn, the unique IDs of units that count
 * toward it, and which of those IDs are marked killed. GenerateWaveSquads fills the queue, and
 * ReturnNextSquadAndRemove hands squads to the owning Wave_Tandem one at a time. AddUnit,
 * KillUnit, RegenUnit and RemoveUnit keep the two ID sets in step as units join, die, revive or
 * move between waves. myTandem must be set before squads are handed out or units are added,
 * because both paths read its active squad list.
 */
using System.Collections.Generic;
using UnityEngine;
public class WaveContainer
{
    public List<Squad_Main> remainingSquads = new List<Squad_Main>();
    public List<Char_Data> remainingBosses = new List<Char_Data>();
    /// <summary>
    /// The count comes only from the myUnits ID set. The setter ignores assigned values, so
    /// increments or decrements of this property leave it unchanged.
    /// </summary>
    public int TotalUnits
    {
        get { return myUnits.Count; }
        set { }
    }
    public int KilledUnits
    {
        get { return myKilled.Count; }
        set { }
    }
    /// <summary>
    /// Both sets are keyed by unique ID, so the same unit is counted once. RemoveUnit drops an ID
    /// from both sets.
    /// </summary>
    HashSet<string> myUnits = new HashSet<string>();
    HashSet<string> myKilled = new HashSet<string>();
    public List<AI_Modules.Modules> WaveModules = new List<AI_Modules.Modules>();
    public int UnitCount_Ideal, UnitCount_Max;    
    public float SpawnFrequencyMult = 1;
    public bool amMissionWave, NeverendingWave, HeatseekTargets, PausedWave, Cancelled;
    public string[] MissionWaveText_Start = new string[2] { "", "" };
    public string[] MissionWaveText_End = new string[2] { "", "" };
    public bool HaveWaveText_Start()
    {
        return MissionWaveText_Start[0] != "";
    }
    public bool HaveWaveText_End()
    {
        return MissionWaveText_End[0] != "";
    }

    public bool amNewArena;
    public bool IgnoreFactionAllyCount;

    public List<Person_Repository> targetEntrances = new List<Person_Repository>();
    public Room_Main sourceRoom;
    public AI_Wakeup.AlertStatus alertStatus;
    public PatrolParameters wavePatrolParameters;

    public Wave_Tandem myTandem;
    public SpawnChatter_Action.SpawnChatter spawnChatter;

    #region Setup
    public WaveSpawn myWaveData;
    public Factions myFaction;
    public void SetMaxUnits(int inMax)
    {
        SetMaxUnits(inMax, 0.666f);
    }
    /// <summary>
    /// The ideal count is the rounded fraction minus one. With inMax 9 and the default 0.666, 5.994
    /// rounds to 6, giving UnitCount_Ideal 5.
    /// </summary>
    public void SetMaxUnits(int inMax, float idealPercentOfMax)
    {
        UnitCount_Max = inMax;
        UnitCount_Ideal = Mathf.RoundToInt(inMax * idealPercentOfMax) - 1;
    }
    /// <summary>
    /// Passing a null room keeps the current room. The recount then rebuilds the ID sets from
    /// queued and active squads, which also clears every recorded kill.
    /// </summary>
    public void RegenerateWaveSquads()
    {
        GenerateWaveSquads(myWaveData, myFaction, null);
        RecountTotalUnits();
    }
    /// <summary>
    /// New squads are appended to any already queued, and the generator receives the wave's current
    /// alertStatus.
    /// </summary>
    public void GenerateWaveSquads(WaveSpawn inWaveData, Factions inFaction, Room_Main inRoom)
    {
        myWaveData = inWaveData;
        myFaction = inFaction;
        AssignToRoom(inRoom);
        remainingSquads.AddRange(Wave_Generator.GenerateWave(myWaveData, myFaction, alertStatus));
    }
    public void AssignToRoom(Room_Main inRoom)
    {
        // Only the first non-null room is kept, and the wave registers itself in that room's
        // myWaves just once.
        if (sourceRoom || !inRoom)
            return;
        sourceRoom = inRoom;
        inRoom.myWaves.Add(this);
    }
    /// <summary>
    /// Puts the squad on the tandem's active list without duplicates and links it to this wave. Its
    /// difficulty comes from the stage difficulty, the tier and the number of waves the tandem has
    /// completed.
    /// </summary>
    public void AddActiveSquad(Squad_Main inSquad)
    {
        if (!myTandem.activeSquads.Contains(inSquad))
            myTandem.activeSquads.Add(inSquad);

        inSquad.orders_GroupMove = true;
        inSquad.myWave = this;
        inSquad.SetSquadDifficulty(Stage_Manager.CurrentDifficultyInt, Stage_Manager.ReturnTierDifficulty(), myTandem.wavesComplete);
    }
    /// <summary>
    /// Requires at least one queued squad, since index 0 is read unchecked. The squad's roster size
    /// is added to the tandem's live count as soon as the squad is handed out.
    /// </summary>
    public Squad_Main ReturnNextSquadAndRemove()
    {
        Squad_Main newSquad = remainingSquads[0];
        remainingSquads.RemoveAt(0);
        myTandem.spawnedUnitsStillAlive += newSquad.myRoster.Count;

        AddActiveSquad(newSquad);
        // A neverending wave refills its queue as soon as its last squad is taken.
        if (NeverendingWave && remainingSquads.Count == 0)
        {
            RegenerateWaveSquads();
        }
        return newSquad;
    }
    #endregion

    #region Unit Behavior
    public void FinalizeUnitCreated(Combatant_Base inDude)
    {
        inDude.myWave = this;
        for (int i = 0; i < WaveModules.Count; i++)
        {
            Controller_NPC.AttemptAddModule(inDude.myController, WaveModules[i]);
        }

        // For a unit with the incorporeal-faction trait, each same-faction occupant of its room
        // that the unit cannot attack is made intangible to it.
        if(inDude.HaveTrait(TraitList.IncorporealFaction))
        {
            if (inDude.myRoom.ReturnFactionPresentInRoom(inDude.myFaction))
            {
                foreach (var item in inDude.myRoom.myOccupantsByFaction[inDude.myFaction])
                {
                    if (!Combat_Manager.FactionIsAttackable(inDude, item))
                    {
                        item.MakePlayerAndPartsIntangible(inDude, true);
                    }
                }
            }
        }

        // Patrol paths take precedence over guard posts. A random path becomes combat-urgency
        // orders, reordered from the point closest to the repository exit (or the unit's
        // position), and those orders are then cemented.
        if(inDude.HaveBehavior(BehaviorList.UsePatrolPath) && inDude.myRoom.PatrolPaths.Count>0)
        {
            Vector3 endPoint = inDude.currentRepository ? inDude.currentRepository.ReturnExitPoint() : inDude.Position;
            inDude.ClearAndGiveOrders(Orders_Manager.RestructureOrdersByClosestPoint(Orders_Manager.InterpretOrdersFromPatrolPath(inDude, inDude.myRoom.PatrolPaths.RandomElement(), Orders_Manager.OrderUrgency.Combat, true), endPoint), Orders_Manager.OrderUrgency.Combat);
            Orders_Manager.CementOrders(inDude, Orders_Manager.OrderUrgency.Combat);
        }
        else if(inDude.HaveBehavior(BehaviorList.UseGuardPosts) && inDude.myRoom.GuardPoints.Count>0)
        {
            Room_Point newPoint = inDude.myRoom.GuardPoints.RandomElement();
            inDude.wanderingDisabled = true;
            Orders_Manager.IssueOrder(inDude, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.None, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, newPoint.Position, newPoint.ReturnForward(), null, newPoint.myRoom, true, true);
        }
    }
    /// <summary>
    /// wasKilled tells whether the ID was in the killed set, which lets AddUnit carry the death
    /// over. An unknown ID returns early with wasKilled false.
    /// </summary>
    public void RemoveUnit(Combatant_Base inDude, out bool wasKilled)
    {
        wasKilled = false;
        if (!myUnits.Contains(inDude.myData.myUniqueID))
            return;
        myUnits.Remove(inDude.myData.myUniqueID);
        wasKilled = myKilled.Remove(inDude.myData.myUniqueID);
        TotalUnits--;
        Debug.LogError("== unit <color=yellow>REMOVE</color>: " + inDude.name + " from <color=white>" + inDude.myWave.myFaction + "</color> " + inDude.myWave.KilledUnits + "/" + inDude.myWave.TotalUnits, inDude);
        // When the wave's count reaches zero, the removed unit's squad leaves the tandem's active
        // list. The tandem is checked for advancing in either case.
        if(TotalUnits==0)
            myTandem.activeSquads.Remove(inDude.myData.mySquad);

        Wave_Manager.CheckAndAdvanceTandem(myTandem, true);
    }
    /// <summary>
    /// Takes the unit from any previous wave first. If that wave had it marked killed, the kill is
    /// recorded here too.
    /// </summary>
    public void AddUnit(Combatant_Base inDude)
    {
        if (myUnits.Contains(inDude.myData.myUniqueID))
            return;
        if(inDude.myWave!=null)
        {
            inDude.myWave.RemoveUnit(inDude, out bool b);
            if (b)
                myKilled.Add(inDude.myData.myUniqueID);
        }
        myUnits.Add(inDude.myData.myUniqueID);
        FinalizeUnitCreated(inDude);
        TotalUnits++;
        Debug.LogError("== unit <color=orange>ADD</color>: " + inDude.name+ " from <color=white>"+inDude.myWave.myFaction+"</color> "+inDude.myWave.KilledUnits+"/"+inDude.myWave.TotalUnits, inDude);

        // The unit's squad moves to this tandem's active list. Removal from the previous tandem's
        // list is attempted, and any exception thrown there is ignored.
        if (!myTandem.activeSquads.Contains(inDude.myData.mySquad))
        {
            if(inDude.myData.mySquad.myWave!=null)
            {
                try
                {
                    inDude.myData.mySquad.myWave.myTandem.activeSquads.Remove(inDude.myData.mySquad);
                }
                catch
                {

                }
            }
            inDude.myData.mySquad.myWave = this;
            myTandem.activeSquads.Add(inDude.myData.mySquad);
        }
    }
    /// <summary>
    /// KillUnit and RegenUnit are idempotent: repeated calls for the same ID change nothing.
    /// </summary>
    public void KillUnit(Combatant_Base inDude)
    {
        if (myKilled.Contains(inDude.myData.myUniqueID))
            return;
        myKilled.Add(inDude.myData.myUniqueID);
        inDude.myWave.KilledUnits++;
    }
    public void RegenUnit(Combatant_Base inDude)
    {
        if (!myKilled.Contains(inDude.myData.myUniqueID))
            return;
        myKilled.Remove(inDude.myData.myUniqueID);
        inDude.myWave.KilledUnits--;
    }
    #endregion
    /// <summary>
    /// Returns true for an empty queue, or when every queued entry is null or has an empty roster.
    /// </summary>
    public bool SquadsEmptyOrComplete()
    {
        for (int i = 0; i < remainingSquads.Count; i++)
        {
            if (remainingSquads[i] != null && remainingSquads[i].myRoster.Count>0)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Rebuilds the unit set from the rosters of queued squads and, when a tandem is set, from its
    /// active squads. Every kill record is lost.
    /// </summary>
    public void RecountTotalUnits()
    {
        myUnits.Clear();
        myKilled.Clear();
        for (int i = 0; i < remainingSquads.Count; i++)
        {
            TotalUnits += remainingSquads[i].myRoster.Count;
            foreach (var item in remainingSquads[i].myRoster)
            {
                myUnits.Add(item.myUniqueID);
            }
        }
        if (myTandem != null)
        {
            for (int i = 0; i < myTandem.activeSquads.Count; i++)
            {
                TotalUnits += myTandem.activeSquads[i].myRoster.Count;
                foreach (var item in myTandem.activeSquads[i].myRoster)
                {
                    myUnits.Add(item.myUniqueID);
                }
            }
        }
    }
    public void EndMe()
    {
        if (sourceRoom)
            sourceRoom.myWaves.Remove(this);
        if(amNewArena)
            Arena_Manager.WaveSuccess();
    }
    /// <summary>
    /// The neverending and new-arena flags are cleared before WaveEnd calls EndMe. This way a
    /// cancelled wave neither regenerates nor reports arena success.
    /// </summary>
    public void CancelWave()
    {
        myUnits.Clear();
        remainingSquads.Clear();
        NeverendingWave = false;
        amNewArena = false;
        myTandem?.WaveEnd(this);
        Cancelled = true;
        Wave_Manager.EndTandemIfEmpty(myTandem, true);
    }
}
