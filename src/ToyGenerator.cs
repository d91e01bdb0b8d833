/*
 * Spawns toy prefabs at random spawn points on a frame timer and keeps at most MaxToys tracked by
 * handing the oldest to the decay manager. When DuringWavesOnly is set, Update turns spawning off
 * once waves stop and back on when they resume.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToyGenerator : MonoBehaviour
{
    public List<Toy_Main> ToysToSpawn = new List<Toy_Main>();
    public List<Transform> SpawnPoints;
    public int spawnFrequencyFrames = 120;
    public int spawnDelayFrames = 120;
    public bool DuringWavesOnly = true;
    public int MaxToys = 10;

    private bool amOn;
    private float frame_LastSpawn;
    private List<Toy_Main> myToys = new List<Toy_Main> ();
    private Room_Main myRoom;

    void Start()
    {
        myRoom = gameObject.GetComponentInParent<Room_Main>();
        // Drops unassigned or destroyed spawn points so RandomElement only picks usable ones.
        SpawnPoints.RemoveAll(o => !o);

        if(DuringWavesOnly && !Arena_Manager.WavesActive())
            DisableMe();
        else
            EnableMe();
        
        // With a cap of at least 1, the cap check in CreateToy always finds an oldest entry to
        // remove.
        MaxToys = Mathf.Max(1, MaxToys);
    }

    private void Update()
    {
        if(amOn)
        {
            if(DuringWavesOnly && !Arena_Manager.WavesActive())
                DisableMe();
            else if(PriteVan.ScaledTimerFrameReached(frame_LastSpawn, spawnFrequencyFrames))
                CreateToy();
        }
        else if(Arena_Manager.WavesActive())
            EnableMe();
    }
    private void EnableMe()
    {
        amOn = true;
        // Moves the last-spawn mark spawnDelayFrames into the future, so the spawn timer counts
        // from that later point after enabling.
        frame_LastSpawn = Game_Manager.timeInSceneScaled + spawnDelayFrames;
    }
    private void DisableMe()
    {
        amOn = false;
    }
    public void CreateToy()
    {
        frame_LastSpawn = Game_Manager.timeInSceneScaled;
        // The oldest entry leaves the list even if its toy was already destroyed. A surviving toy
        // is passed to decay and moved to the Debris layer.
        if(myToys.Count >= MaxToys)
        {
            if(myToys[0])
            {
                Decay_Manager.DecayMe_Debris(myToys[0].gameObject);
                myToys[0].gameObject.layer = LayerMask.NameToLayer("Debris");
            }
            myToys.RemoveAt(0);
        }
        Toy_Main myToy = Instantiate(PriteVan.RandomElement(ToysToSpawn), transform);

        myToys.Add(myToy);
        Transform mySpawnPoint = PriteVan.RandomElement(SpawnPoints);
        myToy.transform.position = mySpawnPoint.position;
        myToy.transform.rotation = mySpawnPoint.rotation;
        
        // This is set right after instantiation, before the toy's Start runs, so the toy isn't put
        // to sleep and falls under physics.
        myToy.StartAsleep = false;
        myToy.tag = "Toy";
        myToy.GetComponent<Rigidbody>().isKinematic = false;
    }
}
