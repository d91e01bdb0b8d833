/*
 * Keeps one manager per group number, created the first time a floor hazard in that group
 * registers. Each manager waits out DelaySelection, then acts on its own random pulse tick when no
 * hazard is active. It rolls each hazard's activation chance for the current difficulty, drops
 * wave-only hazards when no waves are running, and starts one random hazard from those left. The
 * started hazard fills activeHazard, which blocks further rolls until it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hazard_GroupManager : MonoBehaviour
{
    public static Dictionary<int, Hazard_GroupManager> ManagerList = new Dictionary<int, Hazard_GroupManager>();

    public Hazard_FloorGroup activeHazard;
    public HashSet<Hazard_FloorGroup> allHazards = new HashSet<Hazard_FloorGroup>();
    int myPulse;
    List<Hazard_FloorGroup> randomHazards;
    public float DelaySelection = 0;

    public static void RegisterHazard(Hazard_FloorGroup inHazard)
    {
        Hazard_GroupManager newManager;

        // A stored manager whose object was destroyed compares equal to null in Unity, so a new
        // one is created and overwrites that entry.
        if (!ManagerList.ContainsKey(inHazard.GroupNumber) || ManagerList[inHazard.GroupNumber] == null)
            newManager = new GameObject().AddComponent<Hazard_GroupManager>();
        else
            newManager = ManagerList[inHazard.GroupNumber];

        newManager.name = "HazardGroupManager_" + inHazard.GroupNumber;
        if (ManagerList.ContainsKey(inHazard.GroupNumber))
            ManagerList[inHazard.GroupNumber] = newManager;
        else
            ManagerList.Add(inHazard.GroupNumber, newManager);

        newManager.allHazards.Add(inHazard);
        inHazard.myManager = newManager;
    }

    void Start()
    {
        myPulse = PulseTimer.ReturnRandomPulseTimerTick();
    }

    void Update()
    {
        // Keeps counting down below zero while idle. EndAction sets it again.
        DelaySelection -= Game_Manager.timeScaled;
        if (DelaySelection > 0)
            return;

        if (activeHazard == null && PulseTimer.tick == myPulse)
        {
            randomHazards = new List<Hazard_FloorGroup>();

            foreach (Hazard_FloorGroup newHazard in allHazards)
            {
                if (PriteVan.RandomChance(newHazard.ReturnVector4Value(newHazard.ActivationChance, Stage_Manager.CurrentDifficultyInt)))
                {
                    if (!Wave_Manager.NoWavesActive() || !newHazard.myEffects.Contains(Hazard_FloorGroup.Effects.OnlyRunDuringWaves))
                        randomHazards.Add(newHazard);
                }
            }

            if (randomHazards.Count > 0)
                PriteVan.RandomElement(randomHazards).BeginAction();
        }
    }
}
