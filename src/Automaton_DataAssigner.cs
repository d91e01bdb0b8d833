/*
 * Acts as a room spawner: unless the scene-start check refuses it, it clones the Automaton prefab
 * at its own position, rotation and parent, then gives the clone the three phase point lists, a
 * serial number and possibly a faction. Awake destroys every child renderer, so the marker itself
 * is never drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_DataAssigner : DataAssigner
{
    public Automaton_Base Automaton;

    public string AssignSerialNumber;

    public List<Room_Point> PhasePoints1 = new List<Room_Point>();
    public List<Room_Point> PhasePoints2 = new List<Room_Point>();
    public List<Room_Point> PhasePoints3 = new List<Room_Point>();

    void Awake()
    {
        Init_StaticObject();
        FindRoom();
        foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            Destroy(renderer);
        }
    }

    void Start()
    {
        StartMe("Start()");
    }

    public override void StartMe(string inDebug)
    {
        if(!CanSpawnOnSceneStart())
        {
            gameObject.SetActive(false);
            return;
        }

        if(SpawnEnabled && !haveSpawned)
        {
            SpawnCharacter(inDebug);
        }
    }

    public override void SpawnCharacter(string inDebug)
    {
        Automaton_Base newCharacter = Instantiate (Automaton.gameObject, transform.position, transform.rotation, transform.parent).GetComponent<Automaton_Base>();
        // The lists are assigned by reference, so the spawned automaton and this assigner share
        // the same list objects.
        newCharacter.PhasePoints1 = PhasePoints1;
        newCharacter.PhasePoints2 = PhasePoints2;
        newCharacter.PhasePoints3 = PhasePoints3;

        // Factions.Any leaves the prefab's own faction in place.
        if(myFaction != Factions.Any)
        {
            newCharacter.myFaction = myFaction;
        }
        newCharacter.SetSerialNumber(AssignSerialNumber);
        EndCreation();
    }
}
