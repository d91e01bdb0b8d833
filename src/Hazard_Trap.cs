/*
 * Runs a trap that switches a set of toggleable hazards after a delay when a qualifying character
 * enters or leaves its trigger. HazardTrigger filters colliders and calls TripTrap, which starts
 * one timer; Update waits for it and for the animation to finish, then SetOn applies the latest
 * triggered state.
 */
using UnityEngine;
using System.Collections.Generic;
using static PriteVan;

public class Hazard_Trap : Static_Object
{
    public Animator myAnim;
    public Collider myTrigger;

    public List<Hazard_Toggleable> myHazards;

    public Hazard_Trap[] MutuallyExclusiveTraps = new Hazard_Trap[0];

    public bool AnyoneCanTrigger;
    private bool amTriggered;
    private bool amOn;

    public bool StayDownTilWalkAway = true;

    public bool ActiveDuringWavesOnly = true;
    public float SecondsTilActivate = 5f;
    public float SecondsTilRearm = 5f;

    private float frame_Triggered = -1f;
    private float targetTime;

    void Start()
    {
        Init_StaticObject();
        myTrigger.gameObject.AddComponent<HazardTrigger>().Init(this);
        myAnim.Play("Off", 0, 1f);
        SetOn(false);
    }

    void SetOn(bool inOn)
    {
        enabled = false;
        amOn = inOn;
        frame_Triggered = -1f;
        myAnim.SetBool("ToggleMe", inOn);
        // With StayDownTilWalkAway off, a trap that turns on stops sensing and at once starts its
        // rearm timer through TripTrap(false).
        myTrigger.enabled = !amOn || StayDownTilWalkAway;
        if (!myTrigger.enabled)
        {
            TripTrap(false);
        }

        for (int i = 0; i < myHazards.Count; i++)
        {
            // Inverted: hazards get False while the trap is on and True while it is off.
            myHazards[i].SetAutomation(inOn ? BoolOps.False : BoolOps.True);
        }
    }

    void Event_ResetNodes()
    {
        Cam_Main.currentRoom.ResetAllNodePaths();
    }

    public bool AmOn()
    {
        return amOn;
    }

    private bool CanActivate()
    {
        // No switch happens until the current animation state has finished.
        if (myAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return false;

        if (!amTriggered)
        {
            return true;
        }

        for (int i = 0; i < MutuallyExclusiveTraps.Length; i++)
        {
            if (MutuallyExclusiveTraps[i].AmOn())
            {
                return false;
            }
        }
        return true;
    }

    void Update()
    {
        // Seconds become scaled frames at 60 per second, so 5 seconds waits 300.
        if (ScaledTimerFrameReached(frame_Triggered, targetTime * 60) && CanActivate())
        {
            SetOn(amTriggered);
        }
    }

    public void TripTrap(bool inOn)
    {
        // Only the first trip starts the timer and picks its delay; later calls just update
        // amTriggered, so entering then leaving before it fires leaves the trap off.
        if (frame_Triggered == -1f)
        {
            frame_Triggered = Game_Manager.timeInSceneScaled;
            enabled = true;
            targetTime = inOn ? SecondsTilActivate : SecondsTilRearm;
        }
        amTriggered = inOn;
    }
}
public class HazardTrigger : MonoBehaviour
{
    public Hazard_Trap myTrap;
    public void Init(Hazard_Trap inTrap)
    {
        myTrap = inTrap;
    }

    bool ColliderInvalid(Collider other)
    {
        // Valid only for Character-tagged colliders that are player one, or any character when
        // AnyoneCanTrigger is set, and only during waves when ActiveDuringWavesOnly is set.
        return other.tag != "Character"
            || !((Controller_Base.PlayerOne && other.gameObject == Controller_Base.PlayerOne.gameObject) || myTrap.AnyoneCanTrigger)
            || (myTrap.ActiveDuringWavesOnly && !Arena_Manager.WavesActive());
    }


    private void OnTriggerEnter(Collider other)
    {
        if (ColliderInvalid(other)) return;
        myTrap.TripTrap(true);
    }
    private void OnTriggerExit(Collider other)
    {
        if (ColliderInvalid(other)) return;
        myTrap.TripTrap(false);
    }
}
