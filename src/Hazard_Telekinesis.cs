/*
 * Holds a set of throwable hazards and flings them one at a time at players, then releases its
 * debris and removes itself. Start spawns the hazards on random seats and leaves the component
 * disabled. BeginSpin starts the spin layer and particles, and ActivateMe starts the throw timer.
 * Each timed throw aims at a living player or squadmate with a lead for their motion, calls the
 * fling callback and pops the front hazard. When none remain, EndMe stops effects and hands each
 * debris piece to a DeKinematic; the last one to report destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;
using static PriteVan;
using System;

public class Hazard_Telekinesis : World_Object
{
    public List<Transform> SeatsForHazards = new List<Transform>();
    public List<Debris_Main> DisabledDebris = new List<Debris_Main>();

    public List<Hazard_FlingObject> MandatoryFlingObjects = new List<Hazard_FlingObject>();
    public List<Hazard_FlingObject> RandomFlingObjects = new List<Hazard_FlingObject>();
    public int TotalMandatory = 1;
    public int TotalRandom = 4;
    public List<ParticleSystem> ActiveParticles = new List<ParticleSystem>();

    private Animator myAnimator;
    private float timeWait;
    
    [Space(20f)]
    public Vector2 ThrowFramesMinMax = new Vector2(80f, 120f);
    private float frame_LastThrow = -1;

    public delegate void FlingMethod(Vector3 inFlingFrom);
    public delegate void EndMethod();
    private FlingMethod myFlingMethod;
    private EndMethod myEndMethod;

    private List<Hazard_FlingObject> hazardsToThrow = new List<Hazard_FlingObject>();

    private bool amActive;
    private bool activeSpin;
    private float spinLayerWeight;

    public void AttachFlingMethod(FlingMethod inMethod)
    {
        myFlingMethod = inMethod;
    }
    public void AttachEndMethod(EndMethod inMethod)
    {
        myEndMethod = inMethod;
    }
    void Start()
    {
        Init_WorldObject();
        FindRoom();
        myAnimator = GetComponent<Animator>();
        // Stays disabled so Update does nothing until BeginSpin or ActivateMe enables it.
        enabled = false;
        SetUp();
    }

    void SetUp()
    {
        myAnimator.Play("Start");

        bool tooMany = false;
        // Trims random picks before mandatory ones until every hazard has a seat: 3 seats with 1
        // mandatory and 4 random leaves 1 and 2.
        while (TotalMandatory + TotalRandom > SeatsForHazards.Count)
        {
            tooMany = true;
            if (TotalRandom > 0)
            {
                TotalRandom--;
            }
            else
            {
                TotalMandatory--;
                tooMany = true;
            }
        }
        if (tooMany)
        {
            Debug.LogWarning("WARNING: " + name + " wants to spawn more throwable hazards than it has valid seats for! TRIMMING LIST...");
        }


        for (int i = 0; i < TotalMandatory; i++)
        {
            // Each slot is a separate RandomElement call on the same list, so nothing here stops a
            // prefab repeating.
            hazardsToThrow.Add(PriteVan.RandomElement(MandatoryFlingObjects));
        }
        for (int i = 0; i < TotalRandom; i++)
        {
            hazardsToThrow.Add(PriteVan.RandomElement(RandomFlingObjects));
        }
        // Shuffles the combined list with a random comparison so mandatory hazards are not
        // necessarily thrown first.
        hazardsToThrow.Sort(delegate (Hazard_FlingObject a, Hazard_FlingObject b)
        {
            return randNum(-1, 1);
        });

        for (int i = 0; i < hazardsToThrow.Count; i++)
        {
            Transform thisSeat = PriteVan.RandomElement(SeatsForHazards);
            // Removing the chosen seat keeps two hazards from sharing one; the trim above ensures
            // enough seats remain.
            SeatsForHazards.Remove(thisSeat);

            // Replaces each prefab entry with its spawned instance, parented to the seat, so later
            // throws move the clones.
            hazardsToThrow[i] = Instantiate(hazardsToThrow[i], thisSeat.position, Quaternion.LookRotation(randVect(), randVect()), thisSeat);
            hazardsToThrow[i].gameObject.SetActive(true);
        }
    }
    public void BeginSpin()
    {
        activeSpin = true;
        enabled = true;
        for (int i = 0; i < ActiveParticles.Count; i++)
        {
            ActiveParticles[i].Play();
        }
    }

    public void ActivateMe()
    {
        amActive = true;
        enabled = true;
        RandomizeWaitTime();
    }
    void Update()
    {
        // At 0.005 per scaled frame the spin layer takes 200 scaled frames to go fully in or out;
        // it keeps easing after EndMe because the component stays enabled.
        spinLayerWeight = Mathf.MoveTowards(spinLayerWeight, activeSpin ? 1 : 0, 0.005f * Game_Manager.timeScaled);
        myAnimator.SetLayerWeight(1, spinLayerWeight);

        if (amActive)
        {
            if (ScaledTimerFrameReached(frame_LastThrow, timeWait))
            {
                if (hazardsToThrow.Count == 0)
                {
                    EndMe();
                    return;
                }

                List<Target_Object> allTargets = new List<Target_Object>();
                Vector3 targetPoint;
                for (int i = 0; i < Controller_Player.PlayerControllers.Length; i++)
                {
                    if (Controller_Player.PlayerControllers[i].myOwner && !Controller_Player.PlayerControllers[i].myOwner.AmDead())
                    {
                        allTargets.Add(Controller_Player.PlayerControllers[i].myOwner);
                    }
                }
                if (allTargets.Count == 0)
                {
                    // Falls back to living squadmates only when no player-controlled character is
                    // alive; with neither, the point 8 units ahead is used.
                    allTargets.AddRange(Squad_Main.playerSquad.ReturnSquadmateSprites().FindAll(o => !o.AmDead()));
                }
                targetPoint = myTransform.position + myTransform.forward * 8f;
                if (allTargets.Count > 0)
                {
                    Target_Object randomTarget = PriteVan.RandomElement(allTargets);
                    targetPoint = randomTarget.ReturnAimPoint_Head().position;
                    // Leads the target by its speed times an estimated flight time, treating the
                    // throw as travelling at half ThrowForce: speed 3, distance 10 and ThrowForce
                    // 20 give a time of 1 and a 3-unit lead.
                    targetPoint += randomTarget.previousVelocity.normalized * (randomTarget.previousVelocity.magnitude * (targetPoint - hazardsToThrow[0].myTransform.position).magnitude / (hazardsToThrow[0].ThrowForce / 2f));
                }

                // The callback receives the hazard's position before it is flung.
                myFlingMethod?.Invoke(hazardsToThrow[0].myTransform.position);

                hazardsToThrow[0].FlingMe(targetPoint);
                hazardsToThrow.RemoveAt(0);

                RandomizeWaitTime();

                if (hazardsToThrow.Count == 0) //This add a short delay at the end of the spinning.
                {
                    // After these 20 scaled frames the next timer check finds the list empty and
                    // calls EndMe.
                    timeWait = 20f;
                }
            }
        }
    }

    void RandomizeWaitTime()
    {
        frame_LastThrow = Game_Manager.timeInSceneScaled;
        // The wait is in scaled frames counted from frame_LastThrow, 80 to 120 by default.
        timeWait = randNum(ThrowFramesMinMax.x, ThrowFramesMinMax.y);
    }

    void EndMe()
    {
        for (int i = 0; i < ActiveParticles.Count; i++)
        {
            ActiveParticles[i].Stop();
        }
        for (int i = 0; i < DisabledDebris.Count; i++)
        {
            DisabledDebris[i].gameObject.AddComponent<DeKinematic>().Init(DisabledDebris[i], this);
        }
        // Counts outstanding debris; each DeKinematic reports through DebrisDone and the last
        // report destroys this object.
        debrisDone = DisabledDebris.Count;
        amActive = false;
        activeSpin = false;
        myEndMethod?.Invoke();
    }
    int debrisDone;
    public void DebrisDone()
    {
        debrisDone--;
        if (debrisDone <= 0)
        {
            Destroy(gameObject);
        }
    }
}
/// <summary>
/// Added at runtime to a debris piece to release it after a random delay of up to 60 scaled frames,
/// so the drops are staggered.
/// </summary>
class DeKinematic : MonoBehaviour
{
    float frame_End;
    Debris_Main myDebris;
    Hazard_Telekinesis linkedHazard;
    public void Init(Debris_Main inDebris, Hazard_Telekinesis inHazard)
    {
        myDebris = inDebris;
        linkedHazard = inHazard;
    }
    void Start()
    {
        frame_End = Game_Manager.timeInSceneScaled + randNum(0f, 60f);
    }
    void Update()
    {
        if (ScaledTimerFrameReached(frame_End))
        {
            // Reparents under the room's debris root and makes the body non-kinematic so physics
            // takes over, then reports and removes only this component.
            myDebris.enabled = true;
            myDebris.transform.parent = linkedHazard.myRoom.allDebris;
            myDebris.GetComponent<Rigidbody>().isKinematic = false;
            linkedHazard.DebrisDone();
            Destroy(this);
        }
    }
}
