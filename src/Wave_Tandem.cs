/*
 * Runs waves one after another. myWaves is a queue whose first element is the current wave, while
 * activeSquads, spawnedUnitsStillAlive and wavesComplete are shared by all of its waves. Waves
 * join through GiveWave and leave through WaveEnd. The spawn, urgency and count methods read
 * myWaves[0], so they require a non-empty queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave_Tandem
{
    public List<WaveContainer> myWaves = new List<WaveContainer>();
    public List<Squad_Main> activeSquads = new List<Squad_Main>();
    public HashSet<Char_Data> failedSpawnCharacters = new HashSet<Char_Data>();
    public bool amMissionTandem;
    public int wavesComplete, spawnedUnitsStillAlive;
    public float myFrame_LastSpawn, myFrame_LastSquadKilled;
    public float currentUrgency;
    public string myName = "";
    public AI_Wakeup.AlertStatus alertStatus;
    public Room_Main currentSourceRoom;
    public Color debug_Color;

    public Wave_Tandem()
    {
        debug_Color = new Color(Random.value, Random.value, Random.value);
    }

    /// <summary>
    /// Example: 3 units alive, 5 faction occupants in the source room (or in the camera's room when
    /// the wave has none), a next squad of 4 and a max of 8 give max(3,5)+4 = 9, so the result is
    /// false. With IgnoreFactionAllyCount the sum is 3+4 = 7, so the result is true.
    /// </summary>
    public bool CanSpawnWithoutBreachingMax()
    {
        return (myWaves[0].IgnoreFactionAllyCount? spawnedUnitsStillAlive : Mathf.Max(spawnedUnitsStillAlive, (myWaves[0].sourceRoom ? myWaves[0].sourceRoom : Cam_Main.currentRoom).ReturnOccupantsByFaction(myWaves[0].myFaction))) + ReturnNextWaveRosterCount() <= myWaves[0].UnitCount_Max;
    }
    /// <summary>
    /// Waves with no queued squads are rejected. The log reads the first squad's first roster
    /// entry, so that roster must not be empty.
    /// </summary>
    public void GiveWave(WaveContainer inWave)
    {
        if(inWave.remainingSquads.Count==0)
        {
            Debug.LogWarning("<color=red>WAVE FAILED TO ADD: NO SQUADS!</color>");
            return;
        }
        myWaves.Add(inWave);
        inWave.myTandem = this;
        Debug.Log(TextFormatter.ColorizeString("<color=white>"+myName+"</color> Added Wave! ", debug_Color) + myWaves.Count + ", first Unit: " + new List<Char_Data>(inWave.remainingSquads[0].myRoster)[0].myName);
    }
    public void GiveWaves(List<WaveContainer> inWaves)
    {
        for (int i = 0; i < inWaves.Count; i++)
        {
            GiveWave(inWaves[i]);
        }
    }

    public void WaveStart()
    {
        alertStatus = myWaves[0].alertStatus;
    }
    public void WaveComplete()
    {
        WaveEnd(myWaves[0]);
    }
    /// <summary>
    /// Works wherever the wave sits in the queue. It counts the wave as complete and keeps the
    /// wave's room as currentSourceRoom.
    /// </summary>
    public void WaveEnd(WaveContainer inWave)
    {
        inWave.EndMe();
        myWaves.Remove(inWave);
        wavesComplete++;
        currentSourceRoom = inWave.sourceRoom;
    }
    public void TandemComplete()
    {
        while (myWaves.Count > 0)
            WaveComplete();
        (Controller_Base.PlayerOne ? Controller_Base.PlayerOne.myRoom : Cam_Main.currentRoom).RefreshFactionPresent();
        Debug.Log("<color=green>TANDEM COMPLETE!</color>");
    }
    public int ReturnNextWaveRosterCount()
    {
        if (myWaves.Count == 0 || myWaves[0].remainingSquads.Count == 0)
            return 0;
        return myWaves[0].remainingSquads[0].myRoster.Count;
    }
    /// <summary>
    /// Example: 4 alive, ideal 5 and a next squad of 3 give (4−5)×10 = −10 plus (4+3−5)×20 = 40.
    /// Adding squad leader levels of 2 gives 32. Results below zero become 0.
    /// </summary>
    public float CalculateAndReturnUrgency()
    {
        int newUrgency = (spawnedUnitsStillAlive - myWaves[0].UnitCount_Ideal) * 10;

        if (myWaves[0].remainingSquads.Count > 0)
            newUrgency += (spawnedUnitsStillAlive+myWaves[0].remainingSquads[0].myRoster.Count - myWaves[0].UnitCount_Ideal) * 20;

        for (int i = 0; i < activeSquads.Count; i++)
        {
            if (activeSquads[i].squadLeader != null)
                newUrgency += activeSquads[i].squadLeader.myLevel;
        }
        currentUrgency = Mathf.Max(0, newUrgency);
        return currentUrgency;
    }
    public int ReturnUnitCount()
    {
        int newCount = 0;
        for (int i = 0; i < activeSquads.Count; i++)
        {
            newCount += activeSquads[i].myRoster.Count;
        }
        return newCount;
    }
    public int ReturnUnitsInWave()
    {
        return myWaves[0].TotalUnits;
    }
    public int ReturnKillsRemaining()
    {
        return myWaves[0].TotalUnits - myWaves[0].KilledUnits;
    }
    /// <summary>
    /// Moves the last-spawn time 60 later and records when a squad was last removed.
    /// </summary>
    public void RemoveSquad(Squad_Main inSquad)
    {
        activeSquads.Remove(inSquad);
        myFrame_LastSpawn += 60;
        myFrame_LastSquadKilled = Game_Manager.timeInSceneScaled;
    }
}
