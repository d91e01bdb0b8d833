/*
 * A seat-style interactable that holds at most one Combatant_Base occupant and is built on
 * Person_Repository's enter and leave flow. Entry runs Enter_Start, then Enter_Arrive, then
 * Enter_Done, which hands the character to GiveCharacterToMe_FadeIntoAnim to snap it onto
 * SitPoint, parent it there and play the idle loop. Exit runs Leave_Start, then Leave_Done. The
 * occupantLockedIn and occupantLeaving flags keep each phase from running twice. SetOpen drives
 * the door animator through the ToggleMe bool and the Open and Closed states, while the occupant
 * field toggles the EnabledOnOccupied objects and switches the use text between the enter and exit
 * prompts.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Vehicle_Base : Person_Repository {    
    public Combatant_Base myOccupant;

    [Header("       VEHICLE DEETS")]
    public string pressExitText = "Exit";
    public bool walkAwayOnExit = true;
    public bool amEnterLocked = true;
    private bool occupantLockedIn; //Became true when our occupant was locked into our objects' anim
    public bool LeaveOnAnyAction = false;

    public Transform SitPoint;
    Transform ExitPoint;
    public bool lookAtPeople = false;
    public bool amExitLocked = false; //Used to cement our occupant into this object
    public List<String> AllowedSerials = new List<string>();
    public List<String> NPC_ExitModules = new List<string>();
    /// <summary>
    /// EjectMeImmediately is 1 and Arena_LevelSelect is 10; RunAutoEvent handles both, and NONE
    /// falls through to false.
    /// </summary>
    public enum VehicleEnterEvents { NONE, EjectMeImmediately, Arena_LevelSelect = 10 }
    public VehicleEnterEvents myEnterEvent = VehicleEnterEvents.NONE;
    public GameObject[] EnabledOnOccupied = new GameObject[0];

    public override bool AmVehicle() { return true; }
    public override void Init()
    {
        base.Init();
        type_Vehicle = this;
        // With no SitPoint, the vehicle's own transform is the exit point; otherwise the seat
        // doubles as the exit point, and its Renderer is destroyed so the marker is not drawn.
        if (SitPoint == null) {
            ExitPoint = transform;
        }
        else {
            ExitPoint = SitPoint;
            if (SitPoint.GetComponent<Renderer>())
                Destroy(SitPoint.GetComponent<Renderer>());
        }
        // Snaps the door straight to its end pose: open if unlocked, closed if locked.
        SetOpen(!amLocked, true);

        pressExitText = pressExitText == "" ? "Exit" : pressExitText;
        ResetUseText();

        // SetOccupiedObjects reads myOccupant rather than its argument, so these objects stay
        // active if an occupant is already assigned.
        SetOccupiedObjects(false);
    }
    protected override void Update_Default()
    {
    }
    /// <summary>
    /// With snapToEnd, it jumps to normalized time 1 of Open or Closed and evaluates the animator
    /// at once; otherwise it sets ToggleMe and restarts the target state only when layer 0 has
    /// reached normalized time 1.
    /// </summary>
    public void SetOpen(bool amOpen, bool snapToEnd)
    {
        if (myAnimator)
        {
            myAnimator.SetBool("ToggleMe", amOpen);
            if (snapToEnd)
            {
                myAnimator.Play(amOpen ? "Open" : "Closed", 0, 1);
                myAnimator.Update(0);
                return;
            }
            if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                myAnimator.Play(amOpen ? "Open" : "Closed", 0);
        }
    }
    private string changingUseText = "Exit";
    private void ResetUseText()
    {
        // An occupied vehicle offers pressExitText; an empty one offers PressEnterText.
        changingUseText = myOccupant ? pressExitText : PressEnterText;
    }
    /// <summary>
    /// Valid only if the vehicle is unlocked and empty, and the character has no cutscene or its
    /// first combat order targets this vehicle. The door clip must also be finished or there is no
    /// animator, and AllowedSerials must be empty or list the character's serial; only then does
    /// the base range check run.
    /// </summary>
    public override bool ReturnCheckRangeAndValid(Combatant_Base inChar, Vector3 checkFrom, float inRange)
    {
        if (!amLocked && myOccupant == null)
        {
            //If our character doesn't have a cutscene OR our character ordered to get in this vehicle
            if ((!inChar.myCutscene || inChar.myOrders_Combat.Count > 0 && inChar.myOrders_Combat[0].targetObj == this))
            {
                //If our door is fully open
                if (!myAnimator || myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                    if (AllowedSerials.Count == 0 || AllowedSerials.Contains(inChar.ReturnSerialNumber()))
                        return base.ReturnCheckRangeAndValid(inChar, checkFrom, inRange);
            }
        }
        return false;
    }

    /// <summary>
    /// The occupant is claimed first, so other characters fail ReturnCheckRangeAndValid at once.
    /// When AmDoorPath_Inside returns false, arrival fires immediately instead of waiting for
    /// CharacterReachedWaypoint.
    /// </summary>
    public override void Enter_Start(Combatant_Base inChar)
    {
        SetOccupant(inChar);
        inChar.AttachToVehicle(this);
        inChar.CancelSprint();
        base.Enter_Start(inChar);
        if (!inChar.AmDoorPath_Inside())
            Enter_Arrive(inChar);
    }
    public override void Enter_Arrive(Combatant_Base inChar)
    {
        // After the occupant is seated, a late arrival call skips both closing the door and the
        // base arrival.
        if (occupantLockedIn)
            return;
        SetOpen(false, false);
        base.Enter_Arrive(inChar);
    }
    public override void Enter_Done(Combatant_Base inChar)
    {
        base.Enter_Done(inChar);
        // Passes true to fade into the idle loop; GiveCharacterToMe passes false.
        GiveCharacterToMe_FadeIntoAnim(inChar, true);
    }
    public void Event_VehicleClosed() { RunAutoEvent(myEnterEvent, myOccupant); }
    public override Vector3 ReturnInteractPoint()
    {
        // Uses the first assigned of myUsePoint, EnterPoint and SitPoint.
        return (myUsePoint ?? EnterPoint ?? SitPoint).position;
    }

    public override void GiveCharacterToMe(Combatant_Base inChar) { GiveCharacterToMe_FadeIntoAnim(inChar, false); }
    public void GiveCharacterToMe_FadeIntoAnim(Combatant_Base inChar, bool fadeIntoIdleAnim)
    {
        SetOccupant(inChar);
        inChar.AttachToVehicle(this);

        // Marks the occupant as seated and clears any pending leave, so the next Leave_Start and
        // Leave_Done are accepted.
        occupantLockedIn = true;
        occupantLeaving = false;
        base.GiveCharacterToMe(inChar);

        // If the base call leaves the character's currentVehicle as something else, all seating
        // steps below are skipped.
        if (inChar.currentVehicle != this)
            return;

        //First we snap them to our position
        if (SitPoint)
        {
            inChar.myTransform.position = SitPoint.position;
            inChar.myTransform.forward = SitPoint.forward;
            inChar.myAnimator.WipeRootChange();
        }
        inChar.SetTangible(true, false);
        Audio_Manager.PlaySound(EnterSound, inChar.myTransform.position);

        ApplyVehicleModules(inChar.myController);

        // If the idle animation plays, the character is snapped and parented to SitPoint; if not,
        // the exit starts right away.
        if (PlayAnimationAndState(inChar, myIdleAnimLoop, Catalog_Animations.OverrideStates.Interact, fadeIntoIdleAnim))
        {
            inChar.SetSnap(SitPoint);
            inChar.myTransform.SetParent(SitPoint);
        }
        else
            Leave_Start(inChar);

        // Closes the door instantly only if its clip has finished; a running door clip is left
        // alone.
        if (myAnimator)
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                SetOpen(false, true);
        }

        ResetUseText();
    }
    public void ApplyVehicleModules(Controller_Base C)
    {
        // Each name in NPC_ExitModules is looked up and offered to the occupant's controller.
        for (int i = 0; i < NPC_ExitModules.Count; i++)
        {
            AI_Modules.Modules module = Controller_NPC.ReturnModuleByName(NPC_ExitModules[i]);
            Controller_NPC.AttemptAddModule(C, module);
        }
    }

    protected virtual void SetOccupant(Combatant_Base inOccupant)
    {
        myOccupant = inOccupant;
        SetOccupiedObjects(myOccupant != null);
    }
    private void SetOccupiedObjects(bool amOccupied)
    {
        if (EnabledOnOccupied == null)
            return;
        for (int i = 0; i < EnabledOnOccupied.Length; i++)
        {
            if (EnabledOnOccupied[i])
                EnabledOnOccupied[i].SetActive(myOccupant != null);
        }
    }
    /// <summary>
    /// Unity's object-to-bool conversion: true while the occupant is set and not destroyed.
    /// </summary>
    public override bool HaveOccupants() { return myOccupant; }
    public override bool AcceptMultipleOccupants()
    {
        return false;
    }
    public override void ClearOccupant(Combatant_Base inChar)
    {
        base.ClearOccupant(inChar);
        // The occupant slot is cleared only when DetachFromVehicle succeeds for this vehicle.
        if (inChar.DetachFromVehicle(this))
            SetOccupant(null);
        ResetUseText();
    }
    public void CancelUse(bool playExitAnim)
    {
        if (myOccupant)
            CancelUse(myOccupant, playExitAnim);
    }
    public override void CancelUse(Combatant_Base inChar, bool playExitAnim)
    {
        // Moves the character to ExitPoint before the base cancel runs.
        inChar.myTransform.position = ExitPoint.position;
        base.CancelUse(inChar, playExitAnim);
    }
    public void Evacuate()
    {
        if (myOccupant)
            Leave_Start(myOccupant);
    }
    bool occupantLeaving;
    public override void Leave_Start(Combatant_Base inChar)
    {
        // Blocks a repeated Leave_Start, such as Evacuate during an exit already in progress.
        if (occupantLeaving) return;
        occupantLeaving = true;
        base.Leave_Start(inChar);
        SetOpen(true, false);
        // A character back in the Base state got no exit animation here, so the exit finishes right
        // away.
        if (inChar.myState == StateList.Base)
            Leave_Done(inChar);
    }
    public override void Leave_Done(Combatant_Base inChar)
    {
        // Runs once per seating: occupantLockedIn is set when seated and cleared here, so repeat
        // calls do nothing.
        if (!occupantLockedIn) return;
        occupantLockedIn = false;
        occupantLeaving = false;
        base.Leave_Done(inChar); 
    }
    public bool CanLeave()
    {
        // Leaving requires a seated occupant that is not already leaving, no exit lock and no
        // running transition. The animator must also be finished or in a state tagged LOOP.
        if (!occupantLeaving && occupantLockedIn && !amExitLocked && !Transitions_Main.ReturnTransitionRunning())
        {
            if (myAnimator)
            {
                if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("LOOP"))
                    return true;
            }
            else
                return true;
        }
        return false;
    }


    public override AnimationClip ReturnExitAnim(Combatant_Base inChar)
    {
        // Picks a random index between 0 and Length - 1 of myExitAnimations.
        return ReturnExitAnim(PriteVan.randNum(0, myExitAnimations.Length - 1));
    }
    public override Transform ReturnExitObject() { return ExitPoint; }
    public override string Return_UseDescript() { return changingUseText; }

    protected override void WalkAwayFromDoor(Combatant_Base inChar)
    {
        // With walkAwayOnExit false, the character stays where the exit put it.
        if (walkAwayOnExit)
        {
            base.WalkAwayFromDoor(inChar);
        }
    }

    public override void CharacterReachedWaypoint(Combatant_Base inChar)
    {
        // Reaching the door waypoint counts as arrival.
        Enter_Arrive(inChar);
    }

    public override void LockMe(bool inLocked, bool openMe, bool forceOpen, bool playSound)
    {
        base.LockMe(inLocked, openMe, forceOpen, playSound);

        // The door follows the lock state only while the vehicle is empty; an occupied vehicle
        // keeps its door as it is.
        if (!myOccupant)
            SetOpen(!amLocked, false);
    }
    public override void DeSpawn()
    {
        // The occupant's leave completes before the base despawn runs.
        if (myOccupant)
            Leave_Done(myOccupant);
        base.DeSpawn();
    }
    /// <summary>
    /// Returns true when an event was handled. Event_VehicleClosed calls this with myEnterEvent.
    /// </summary>
    public bool RunAutoEvent(VehicleEnterEvents inEvent, Combatant_Base inUser)
    {
        switch (inEvent)
        {
            // Calls Leave_Done directly, skipping Leave_Start and its door opening.
            case VehicleEnterEvents.EjectMeImmediately: Leave_Done(inUser); return true;
            case VehicleEnterEvents.Arena_LevelSelect:
                Headquarters_Manager.Event_LevelSelect(); return true;
        }
        return false;
    }
}
