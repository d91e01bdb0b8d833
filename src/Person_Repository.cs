/*
 * Serves as the base for objects characters enter and leave. Unity messages forward to virtual
 * *_Default hooks, and Awake's Init finds the room and sets the use point. Entering runs
 * Enter_Start (path to EnterPoint, optional intangibility), then Enter_Arrive (enter clip with
 * snapping, or an immediate finish), then Enter_Done. Leaving runs Leave_Start, then Leave_Done,
 * which releases the character through ClearOccupant and UnStickCharacter, then walks it away.
 * Vocation fields gate who may enter, and the enter and leave delegates report each finished
 * transition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;
using SubClass;

public class Person_Repository : Useable_Object
{
    [Header("       REFERENCES")]
    public Animator myAnimator;
    public Transform myWallMask;
    public Collider myWall;
    public AnimationClip myIdleAnimLoop;
    public AnimationClip[] myIdleAnimLoops = new AnimationClip[0];
    public AnimationClip[] myExitAnimations = new AnimationClip[0];
    public AnimationClip myExitAnimation;
    [Header("Use LOOPING to have it be instant (and your dude stands there til stage load)")]
    public AnimationClip myEnterAnimation;
    [HideInInspector]
    public Entrance_Base type_Entrance; // References for "AmX()" functions
    [HideInInspector]
    public Vehicle_Base type_Vehicle;

    [Header("       ENTERING")]
    public Transform EnterPoint;

    [RangeAttribute(-1f, 15f)]
    public float PressEnterRange = -1f;
    public string PressEnterText = "Enter";
    [Header("       ACCESS")]
    public bool amLocked;
    [Header("       RESTRICTIONS")]
    public VocationList VocationRequirement = VocationList.NONE;
    /// <summary>
    /// Setting either vocation field to NONE disables that check.
    /// </summary>
    public VocationList VocationProhibited = VocationList.Mag;

    [Header("       SOUNDS")]
    [EventRef]
    public string EnterSound;
    [EventRef]
    public string LeaveSound;
    [EventRef]
    public string LockSound;

    public bool UsersIntangibleOnEnter = true;
    [Header("       TRAITS")]
    public bool UsersInvincible = false;
    public bool UsersUntargetable = false;

    [Header("       QUEST")]
    public Transform myUIPoint;

    public EnterAction myEnterAction;
    public EnterAction myLeaveAction;

    /// <summary>
    /// Callback type for myEnterAction and myLeaveAction, called with this repository and the
    /// character.
    /// </summary>
    public delegate void EnterAction(Person_Repository inDoor, Combatant_Base inChar);

    public virtual bool AmVehicle()
    {
        return false;
    }

    public virtual bool AmEntrance()
    {
        return false;
    }

    private void Awake()
    {
        Awake_Default();
    }

    private void Start()
    {
        Start_Default();
    }

    private void OnEnable()
    {
        OnEnable_Default();
    }

    private void Update()
    {
        Update_Default();
    }

    public virtual void Init()
    {
        Init_StaticObject();
        FindRoom();

        if (EnterPoint)
            Destroy(EnterPoint.GetComponent<Renderer>());

        // Falls back to this object's transform when there is no EnterPoint. ReturnInteractPoint
        // and ReturnEnterPointObject read this value.
        myUsePoint = EnterPoint != null ? EnterPoint : myTransform;
    }

    protected virtual void Awake_Default()
    {
        Init();
    }

    protected virtual void OnEnable_Default()
    {
        // A state hash of 0 targets the current state, so the base layer jumps to normalised time
        // 1, its end pose.
        if (myAnimator)
            myAnimator.Play(0, 0, 1f);
    }

    protected virtual void Start_Default()
    {
    }

    protected virtual void Update_Default()
    {
    }

    public virtual bool ReturnCanBeEntered(Combatant_Base inChar)
    {
        return ReturnCharacterCanEnterMe(inChar);
    }

    public virtual bool ReturnCharacterCanEnterMe(Combatant_Base inChar)
    {
        return ReturnMeetVocationRequirements(inChar);
    }

    public bool ReturnMeetVocationRequirements(Combatant_Base inChar)
    {
        // A null character passes the vocation check.
        if (!inChar)
            return true;

        return ReturnMeetVocationRequirements(inChar.myData);
    }

    public bool ReturnMeetVocationRequirements(Char_Data inChar)
    {
        // With the defaults (requirement NONE, prohibited Mag), a character whose vocations
        // include Mag fails and every other character passes.
        return
            (VocationRequirement == VocationList.NONE || inChar.myVocations.Contains(VocationRequirement))
            && (VocationProhibited == VocationList.NONE || !inChar.myVocations.Contains(VocationProhibited));
    }

    public virtual bool ReturnExitIsPathlocked()
    {
        return false;
    }

    #region Use/enter

    public override float ReturnUseRange()
    {
        return PressEnterRange;
    }

    public override bool ReturnCheckRangeAndValid(Combatant_Base inChar, Vector3 checkFrom, float inRange)
    {
        // The entry check runs first and short-circuits the base range test.
        return ReturnCanBeEntered(inChar) && base.ReturnCheckRangeAndValid(inChar, checkFrom, inRange);
    }

    public override void TryUseMe(Combatant_Character inChar)
    {
        Enter_Start(inChar);
    }

    public virtual void Enter_Start(Combatant_Base inChar)
    {
        inChar.CancelSprint();

        if (EnterPoint)
            Pathfind_Main.SetDoorPath(inChar, EnterPoint.position, Pathfind_Main.PathLock.Locked, false);

        Silhouette_Blocker.AddSilhouetteBlocker(inChar);

        if (UsersIntangibleOnEnter)
        {
            // Stops the character before making it intangible, so it does not slide while
            // untouchable.
            inChar.HardStop();
            inChar.SetTangible(false);
        }
    }

    public virtual void Enter_Arrive(Combatant_Base inChar)
    {
        // Always asks for a fade. When myEnterAnimation is missing the call returns false and
        // entry completes at once.
        if (PlayAnimationAndState(inChar, myEnterAnimation, Catalog_Animations.OverrideStates.Entering, true))
        {
            // The character is held at the enter point, facing its forward, frozen and intangible
            // while the clip plays. Enter_Done later cancels the snap.
            inChar.SetSnap(ReturnEnterPointObject());
            inChar.myAnimator.SetFacingGoal(ReturnEnterPointObject().forward);
            inChar.SetFrozen(true);
            inChar.SetTangible(false, true);
        }

        else
            CheckAndRun_Enter_Done(inChar);
    }

    /// <summary>
    /// Hook that lets subclasses gate completion; the base version finishes entry at once.
    /// </summary>
    public virtual void CheckAndRun_Enter_Done(Combatant_Base inChar)
    {
        Enter_Done(inChar);
    }

    public virtual void Enter_Done(Combatant_Base inChar)
    {
        inChar.CancelSnap();

        if (inChar.amPlayer)
            CheckForAndResolveQuestMarker();

        inChar.SetTangible(true, true);
        myEnterAction?.Invoke(this, inChar);
    }

    public virtual Entrance_Base.ExitSpeed ReturnExitSpeed()
    {
        return Entrance_Base.ExitSpeed.Run;
    }

    public virtual Transform ReturnEnterPointObject()
    {
        return myUsePoint;
    }

    public virtual Vector3 ReturnEnterPoint()
    {
        return ReturnInteractPoint();
    }

    public override Vector3 ReturnInteractPoint()
    {
        return myUsePoint.position;
    }
    #endregion

    public void LockMe(PriteVan.BoolOps inBoolOp, bool openMe, bool forceOpen)
    {
        // The new locked value comes from applying the operator to amLocked. That path always
        // requests the lock sound.
        LockMe(PriteVan.AlterBoolByOperator(amLocked, inBoolOp), openMe, forceOpen, true);
    }

    public void LockMe(bool inLocked)
    {
        LockMe(inLocked, false, false, false);
    }

    public virtual void LockMe(bool inLocked, bool openMe, bool forceOpen, bool playSound)
    {
        // The sound plays only when the locked state actually changes.
        if (playSound && amLocked != inLocked)
            Audio_Manager.PlaySound(LockSound, Position);

        amLocked = inLocked;
    }

    public void GiveCharactersToMe(List<Combatant_Base> inChars)
    {
        for (int a = 0; a < inChars.Count; a++)
            GiveCharacterToMe(inChars[a]);
    }

    public virtual void GiveCharacterToMe(Combatant_Base inChar)
    {
        // Puts the character into a held state before reparenting it into the room: ragdoll ended,
        // frozen, stopped and intangible.
        inChar.EndRagdoll(true);
        inChar.SetFrozen(true);
        inChar.StopMoving();
        inChar.SetTangible(false, false);

        myRoom.GiveToRoom(inChar);
        inChar.RegulateLookPoint();
    }

    public bool EntranceCanReceiveCharacter(Char_Data inDude)
    {
        // An inactive or disabled repository cannot receive characters, whatever the character's
        // vocations.
        return isActiveAndEnabled && ReturnMeetVocationRequirements(inDude);
    }

    public virtual bool HaveOccupants()
    {
        return false;
    }

    public virtual bool AcceptMultipleOccupants()
    {
        return false;
    }

    public virtual void ClearOccupant(Combatant_Base inChar)
    {
        // Only characters parented away from the room's character container are moved back.
        // Velocity is estimated as last-frame displacement times 50; for example, a 0.02 move
        // gives a speed of 1.
        if (inChar.myTransform.parent != inChar.myRoom.allCharacters.transform)
        {
            inChar.myRoom.GiveToRoom(inChar);

            if (inChar.amRagdoll)
                inChar.myAnimator.ApplyRagdollVelocity((inChar.myPosition - inChar.prevPosition) * 50f);
            else
                inChar.ApplySuddenVelocityToCharacter((inChar.myPosition - inChar.prevPosition) * 50f);
        }

        UnStickCharacter(inChar);

        // Bossfight health UI is hidden when its owner leaves the repository.
        if (inChar.myHealthUI && inChar.myHealthUI.AmBoss())
            ((BossfightUI)inChar.myHealthUI).ShowMe(false);
    }

    public virtual void CancelUse(Combatant_Base inChar, bool playExitAnim)
    {
        ClearOccupant(inChar);

        // With the flag set the exit clip plays under the Stun override. Otherwise the character
        // returns to its base state immediately.
        if (playExitAnim)
            PlayAnimationAndState(inChar, ReturnExitAnim(inChar), Catalog_Animations.OverrideStates.Stun);

        else
            inChar.SetState_ReturnToBase(0f);

        Cam_Main.CancelFocusOverride(this);

        // Door-seeking and door-inside paths are dropped so the character stops heading for the
        // door.
        if (inChar.myPathfindPurpose == Pathfind_Main.PathPurpose.DoorInside || inChar.myPathfindPurpose == Pathfind_Main.PathPurpose.DoorSeek)
        {
            Pathfind_Main.ClearPathTarget(inChar);
            Pathfind_Main.ClearWaypoints(inChar);
        }
    }

    #region Leaving

    public virtual void Leave_Start(Combatant_Base inChar)
    {
        inChar.myController.LockController_SingleFrame();

        // With no exit clip the character is put straight back into Base and released.
        if (!PlayAnimationAndState(inChar, ReturnExitAnim(inChar), Catalog_Animations.OverrideStates.Stun))
        {
            inChar.SetState(StateList.Base);
            inChar.myAnimator.SetLayerAnimation("Base", 0);
            UnStickCharacter(inChar);
        }

        Audio_Manager.PlaySound(LeaveSound, inChar.myTransform.position);
        inChar.SetTangible(false, false);
    }

    public virtual void CheckLeaveDonefterAnimation(Combatant_Base inChar)
    {
        Leave_Done(inChar);
    }

    public virtual void Leave_Done(Combatant_Base inChar)
    {
        ClearOccupant(inChar);
        inChar.SetState(StateList.Base);
        inChar.SetTangible(true, true);

        // Moves the transform to the animator root, so the character stays where the exit
        // animation left it. The hips' last velocity then carries on as movement.
        inChar.myTransform.position = inChar.myAnimator.myRoot.position;
        inChar.myAnimator.CheckStartRootUpdate();
        inChar.ApplySuddenVelocityToCharacter(inChar.myAnimator_Character.lastVelocity_Hips * AnimController_Base.ReturnVelocityMod());
        WalkAwayFromDoor(inChar);

        myLeaveAction?.Invoke(this, inChar);

        inChar.safeFromFallDamage = true;
    }

    protected virtual void WalkAwayFromDoor(Combatant_Base inChar)
    {
        // Pending combat orders take precedence over walking away.
        if (inChar.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0)
        {
            Pathfind_Main.ClearWaypoints(inChar);
            Orders_Manager.AttemptPursueOrders(inChar, Orders_Manager.OrderUrgency.Combat);
        }

        else if (inChar.ResetWaypoints() && !inChar.myCutscene)
        {
            // Targets a point 4 units ahead. The ray starts 0.1 above it and reaches 1 unit down
            // on the Terrain layer; without ground there, no waypoint is added.
            Vector3 walkPoint = inChar.myTransform.position + inChar.myTransform.forward * 4f;
            RaycastHit groundHit;

            if (Physics.Raycast(walkPoint + Vector3.up * 0.1f, Vector3.down, out groundHit, 1f, 1 << LayerMask.NameToLayer("Terrain")))
                walkPoint = groundHit.point;

            else
                return;

            Pathfind_Main.AddWaypoint(inChar, walkPoint);
            Pathfind_Main.SetFinalWaypointFacing(inChar, inChar.myTransform.forward);
        }
    }

    public void UnStickCharacter(Combatant_Base inChar)
    {
        // Does nothing for characters whose current repository is a different one.
        if (inChar.currentRepository != this)
            return;

        inChar.SetFrozen(false);
        inChar.SetTangible(true, true);
        inChar.CancelSnap();
        inChar.LeftRepository();
    }

    #endregion

    public virtual void QuickExit(Combatant_Base inChar)
    {
        // Completes the normal leave first, then places the character at EnterPoint when one
        // exists.
        Leave_Done(inChar);

        if (EnterPoint)
            inChar.myTransform.position = EnterPoint.position;
    }

    public virtual void ResetToUnused()
    {
        if (myAnimator)
        {
            myAnimator.Play(0, 0, 1f);
            myAnimator.SetBool("ToggleMe", false);
        }
    }

    public virtual Transform ReturnExitObject()
    {
        return myTransform;
    }

    public Vector3 ReturnExitPoint()
    {
        return ReturnExitObject().position;
    }

    public override Transform ReturnDepthOfFieldTarget()
    {
        return ReturnExitObject();
    }

    public virtual Vector3 ReturnViewPoint()
    {
        return ReturnExitPoint();
    }

    public virtual void CharacterReachedWaypoint(Combatant_Base inChar)
    {
    }

    #region Animations

    public bool PlayAnimationAndState(Combatant_Base inChar, AnimationClip inAnim, Catalog_Animations.OverrideStates inOverrideState)
    {
        // Fade defaults to whether this repository is a vehicle.
        return PlayAnimationAndState(inChar, inAnim, inOverrideState, AmVehicle());
    }

    public bool PlayAnimationAndState(Combatant_Base inChar, AnimationClip inClip, Catalog_Animations.OverrideStates inOverrideState, bool amFade)
    {
        // A false return tells callers no clip was played, so they can take their fallback path.
        if (!inClip)
            return false;

        inChar.SetStateLite(StateList.Stun);
        Catalog_Animations.ApplyAnimationFromClip(inChar, inClip, inOverrideState, true);

        // Characters created this frame never fade, so they snap straight into the pose.
        amFade &= !inChar.BornThisFrame();
        // Looping clips start at a random fraction, randNum(0, 100) / 100, so several users are
        // out of sync. One-shot clips start at 0.
        float useStartTime = inClip.isLooping ? PriteVan.randNum(0, 100) / 100f : 0f;

        if (amFade)
            inChar.myAnimator.SetLayerAnimationFade(inOverrideState.ToString(), 0, 0.1f, useStartTime);

        else
            inChar.myAnimator.SetLayerAnimation(inOverrideState.ToString(), useStartTime);

        // Updating by zero time applies the new pose immediately instead of on the next frame.
        inChar.myAnimator.myAnim.Update(0f);

        if (amFade)
            inChar.CheckRootUpdate();

        inChar.myType_Character.DisableItemSnap();
        inChar.myAnimator_Character.IK_Disable();
        return true;
    }

    public AnimationClip ReturnIdleAnim()
    {
        return ReturnIdleAnim(0);
    }

    public AnimationClip ReturnIdleAnim(int inIndex)
    {
        // An empty array falls back to the single clip. An index past the end returns the last
        // entry.
        if (myIdleAnimLoops.Length == 0)
            return myIdleAnimLoop;

        if (myIdleAnimLoops.Length <= inIndex)
            return myIdleAnimLoops[^1];

        return myIdleAnimLoops[inIndex];
    }

    public virtual AnimationClip ReturnExitAnim(Combatant_Base inChar)
    {
        return ReturnExitAnim(0);
    }

    public AnimationClip ReturnExitAnim(int inIndex)
    {
        // A negative index or an empty array gives the single clip. Other indexes clamp; with 3
        // clips, index 5 picks index 2.
        if (myExitAnimations.Length == 0 || inIndex < 0)
            return myExitAnimation;

        return myExitAnimations[Mathf.Min(inIndex, myExitAnimations.Length - 1)];
    }
    #endregion

    public override string Return_UseDescript()
    {
        return PressEnterText;
    }

    public void DeselectUseableEntrance(Combatant_Base inChar)
    {
        // Only players are deselected, and only when a positive enter range is set.
        if (PressEnterRange > 0f && inChar.amPlayer)
            DeselectObject();
    }

    public override bool ReturnMatchSelectionLayers(int inLayer)
    {
        // This repository is selectable on the Obstacle, TerrainObstacle and Debris layers.
        return
            inLayer == LayerMask.NameToLayer("Obstacle")
            || inLayer == LayerMask.NameToLayer("TerrainObstacle")
            || inLayer == LayerMask.NameToLayer("Debris");
    }

    public virtual bool DisableAimReticle()
    {
        return true;
    }


    public override void AssignQuestIcon(Sprite inIcon)
    {
        // The quest icon sits at myUIPoint, or at this object's transform when that is unset.
        AssignQuestIcon(myUIPoint != null ? myUIPoint : myTransform, inIcon);
    }
}
