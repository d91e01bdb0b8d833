/*
 * Runs a combatant's teleport sequence, resolves arrival at the end of a pathfinding route, keeps
 * its order lists, and manages held items, collectibles, ammo and worn armor. A teleport opens
 * with TeleportEvent_Start, which leaves the combatant intangible, frozen and flagged as
 * teleporting. Teleport_End then picks a destination from myTeleportAction and moves there, while
 * Teleport_CheckCancel restores the combatant where it stands. Items pass through myItemsHeld and
 * myUsedWeapon (index 0 or 1 per hand), and armor is keyed by slot in myArmorSlots. Equipping and
 * despawning armor apply and reverse the same bonuses, executes, gore flags, glove damage types
 * and hair/hat visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Combatant_Base : Target_Object
{
    #region Functions_Common
    /// <summary>
    /// Resets movement, pathing, animation and combat claims so the combatant starts clean at the
    /// new spot. A ragdoll moves only its parent point and ignores inForward; otherwise position
    /// and facing are both set.
    /// </summary>
    public void TeleportTo(Vector3 inPos, Vector3 inForward, Room_Main inRoom)
    {
        // The room hand-off only happens when the target room differs from the current one.
        if (myRoom != inRoom)
        {
            inRoom.GiveToRoom(this);
        }

        // Cancel an Interactive
        if (currentRepository)
        {
            currentRepository.CancelUse(this, false);
        }

        CancelSnap();
        CancelSynch();

        myAnimator.WipeRootChange();

        if (amRagdoll)
        {
            myAnimator.ReturnParentPoint().position = inPos;
        }
        else
        {
            myTransform.position = inPos;
            myTransform.forward = inForward;
        }

        StopMoving();
        myAnimator.moveSpeed = 0;
        // Any pending combat order is reported complete, because the move ends whatever it was
        // doing.
        if (myOrders_Combat.Count > 0)
        {
            Orders_Manager.OrderComplete(this, Orders_Manager.OrderUrgency.Combat);
        }

        Pathfind_Main.ClearWaypointsAndTarget(this);
        AssignClosestNode();

        // Held items are snapped to their final location so they arrive with the body and don't
        // trail from the old position.
        if (AmHoldItem(0))
        {
            ReturnHeld_Item(0).myAnimator.snapToFinalLocation();
        }
        if (AmHoldItem(1))
        {
            ReturnHeld_Item(1).myAnimator.snapToFinalLocation();
        }

        myAnimator_Character.UpdateFingerIK(9999f);
        myAnimator_Character.UpdateAnimation(999f);

        ForceAimAndLookPoints(inForward);

        AI_TargetClaimer.ClearMeleeClaimants(this);

        seenByCamera = true;
    }

    /// <summary>
    /// Returns false when the card's effect array is shorter than effectSlot + 1, or when that
    /// entry is null.
    /// </summary>
    public bool HaveTeleport(int effectSlot = 0)
    {
        return MyCard.TeleportEffect.Length > effectSlot && MyCard.TeleportEffect[effectSlot] != null;
    }
    public void TeleportPoof()
    {
        TeleportPoof(null, 0, false);
    }
    public void TeleportPoof(Object inEffect, int effectSlot, bool groundPoof = false)
    {
        TeleportPoof(inEffect, effectSlot, groundPoof, false);
    }
    /// <summary>
    /// Chooses the effect in this order: inEffect if it is a GameObject, then the card's effect at
    /// effectSlot, then Default_Teleport. When failIfNone is set and neither of the first two
    /// yields an effect, nothing is spawned. Takes effectSlot clamped to the last index, so slot 1
    /// on a one-entry array uses entry 0.
    /// </summary>
    public void TeleportPoof(Object inEffect, int effectSlot, bool groundPoof, bool failIfNone)
    {
        GameObject teleportEffect = inEffect ? inEffect as GameObject : null;

        if (!teleportEffect && MyCard.TeleportEffect.Length > 0)
        {
            teleportEffect = MyCard.TeleportEffect[Mathf.Min(effectSlot, MyCard.TeleportEffect.Length - 1)];
        }
        if (!teleportEffect)
        {
            if (failIfNone)
            {
                return;
            }
            else
            {
                teleportEffect = Default_Teleport;
            }
        }

        // A ground poof spawns at the feet. Otherwise it uses the aim point's horizontal position,
        // lowered to foot height.
        Vector3 effectPos = myTransform.position;
        if (!groundPoof)
        {
            effectPos = ReturnAimPoint_Base().position;
            effectPos.y = myTransform.position.y;
        }

        // Draws a red vertical marker in the Scene view for 10 seconds at the spawn point.
        Debug.DrawRay(effectPos, Vector3.up * 1000, Color.red, 10);
        // The effect is parented under the room's debris container and keeps its prefab rotation.
        Instantiate(teleportEffect, effectPos, teleportEffect.transform.rotation, myRoom.allDebris);
    }
    public void TeleportEvent_Ground_Start(Object inEffect)
    {
        TeleportEvent_Start(inEffect, true);
    }
    public void TeleportEvent_Start(Object inEffect)
    {
        TeleportEvent_Start(inEffect, false);
    }
    public void TeleportEvent_Dodge_Start(Object inEffect)
    {
        // An ongoing Panic action is not overwritten by Dodge.
        if (myTeleportAction != TeleportAction.Panic)
        {
            myTeleportAction = TeleportAction.Dodge;
        }
        TeleportEvent_Start(inEffect);
    }
    /// <summary>
    /// The departure poof uses effect slot 0 and plays before the state changes, at the position
    /// being left. Items stuck in the body are dropped, and a character type has item snapping
    /// turned off for each hand that holds something.
    /// </summary>
    public void TeleportEvent_Start(Object inEffect, bool groundPoof)
    {
        TeleportPoof(inEffect, 0, groundPoof);

        DropItemsStuckInMe();
        for (int i = 0; i <= 1; i++)
        {
            if (AmHoldItem(i))
            {
                if (myType_Character)
                {
                    myType_Character.DisableItemSnap(i);
                }
            }
        }

        // Everything set from here on is undone together by Teleport_End_ClearValues.
        SetTangible(false, false);
        SetFrozen(true);
        MakeIntangible();
        SetStateLite(StateList.Stun);
        amTeleporting = true;
    }
    public bool AmTeleporting { get { return amTeleporting; } }
    /// <summary>
    /// Does nothing unless a teleport is active. Otherwise it plays the arrival effect (slot 1) at
    /// the current position and restores normal state without moving.
    /// </summary>
    public void Teleport_CheckCancel()
    {
        if (!amTeleporting)
        {
            return;
        }

        TeleportPoof(null, 1, false);

        Teleport_End_ClearValues();
    }
    public void TeleportEvent_Ground_End(Object inEffect)
    {
        Teleport_End(inEffect, true);
    }
    public void TeleportEvent_End(Object inEffect)
    {
        Teleport_End(inEffect, false);
    }
    /// <summary>
    /// Ignored unless a teleport is active. The default destination is a spawn location near the
    /// current position. Pursue and Flank are used only when the controller has a kill target, is
    /// not a player, and the action is neither NONE nor Panic.
    /// </summary>
    public void Teleport_End(Object inEffect, bool groundPoof)
    {
        if (!amTeleporting)
        {
            return;
        }

        Vector3 newPosition = myTransform.position;
        // Unless a branch below replaces it, the new facing points toward the intended aim point.
        Vector3 newForward = aim_Intended - myTransform.position;

        if (!myController.myKillTarget || myController.AmType_Player() || myTeleportAction == TeleportAction.NONE || myTeleportAction == TeleportAction.Panic)
        {
            newPosition = Spawn_Manager.ReturnSpawnLocation(myTransform.position, 12, 20, 0.02f, true, true, -0.5f, MyScale);
        }
        else
        {
            if (myTeleportAction == TeleportAction.Pursue)
            {
                // Pursue lands one MyScale ahead of the target's last known location, along the
                // target's horizontal velocity, and faces back at that location.
                newPosition = Spawn_Manager.ReturnSpawnLocation(myController.targetLastLocation + PriteVan.ReturnVectorNoY(myController.myKillTarget.myRigidbody.velocity).normalized * MyScale, PriteVan.randNum(3, 5), 20, 0.02f, true, true, 1, MyScale);
                newForward = myController.targetLastLocation - newPosition;
            }
            else if (myTeleportAction == TeleportAction.Flank)
            {
                // Flank predicts the target's position from its velocity: at (7,0,0), targetPoint
                // is 2 units ahead. The destination is pushed past that point, away from this
                // combatant, by the ideal range of the weapon in hand 0.
                Vector3 targetPoint = myController.myKillTarget.myTransform.position + myController.myKillTarget.myRigidbody.velocity / 3.5f;
                newPosition = Spawn_Manager.ReturnSpawnLocation(targetPoint + ((targetPoint - myTransform.position).normalized * ReturnUsedWeapon(0).Return_IdealRange(MyScale)), 0, 20, 0.02f, true, true, 0.5f, MyScale);
                newForward = targetPoint - newPosition;

                if (myController.myKillTarget.amPlayer)
                {
                    // Slow motion starts only when the flanked target is a player.
                    Game_Manager.SlowMo(0.3f, 0.5f, 0.9f);
                }
            }
        }
        TeleportTo(newPosition, PriteVan.ReturnVectorNoY(newForward));

        // The arrival poof uses effect slot 1 and plays after the move, at the new position.
        TeleportPoof(inEffect, 1, groundPoof);

        // Panic does not clear the teleport state, so the combatant stays intangible and frozen,
        // dodges in a random horizontal direction and counts the chain. On the third Panic end in
        // a row, the action switches to Flank, Pursue or Dodge, depending on which behavior it
        // has.
        if (myTeleportAction == TeleportAction.Panic)
        {
            EnactDodge(PriteVan.ReturnVectorNoY(PriteVan.randVect()));
            SetStateLite(StateList.Stun);

            teleportsInARow++;
            if (teleportsInARow > 2)
            {
                if (HaveBehavior(BehaviorList.Teleport_DodgeFlank))
                {
                    myTeleportAction = TeleportAction.Flank;
                }
                else if (HaveBehavior(BehaviorList.Teleport_DodgePursue))
                {
                    myTeleportAction = TeleportAction.Pursue;
                }
                else
                {
                    myTeleportAction = TeleportAction.Dodge;
                }
            }
        }
        else
        {
            Teleport_End_ClearValues();
            SetStateLite(StateList.Stun);
        }
    }
    /// <summary>
    /// Reverses TeleportEvent_Start and resets the action and the chain counter, so the next
    /// teleport starts fresh.
    /// </summary>
    void Teleport_End_ClearValues()
    {
        SetTangible(true, true);
        SetFrozen(false);
        EndIntangible();

        myTeleportAction = TeleportAction.NONE;
        amTeleporting = false;
        teleportsInARow = 0;
    }
    /// <summary>
    /// Pulls a point that lies between the feet and the top of the collider down toward the feet
    /// along a steep curve. With height 2, a point at 1 gives 1×0.5^20, which is almost 0. A point
    /// at 1.9 gives 1.9×0.95^20 ≈ 0.68 above the feet. Points at or below the feet, and at or above
    /// full height, are returned unchanged.
    /// </summary>
    public Vector3 ReturnRelevantPosition(Vector3 inPoint)
    {
        float predictedAttackHeight = (inPoint.y - myTransform.position.y);
        float myHeight = myCollider.bounds.size.y * myTransform.localScale.y;
        if (inPoint.y > myTransform.position.y && predictedAttackHeight < myHeight)
        {
            inPoint.y = myTransform.position.y + (predictedAttackHeight * Mathf.Pow((predictedAttackHeight / myHeight), 20));
        }
        return inPoint;
    }
    /// <summary>
    /// Sprinting stops on arrival unless a charge is in progress. The DoorInside and DoorSeek
    /// branches test the waypoint's purpose, while the rest test the current myPathfindPurpose.
    /// After the branch, orders get an arrival check unless the combatant is despawning, and then
    /// the base class runs.
    /// </summary>
    public override void PathComplete(Pathfind_Main.WaypointData inWP)
    {
        if (myChargeAction == ChargeAction.NONE)
        {
            CancelSprint();
        }

        if (inWP.myPurpose == Pathfind_Main.PathPurpose.DoorInside)
        {
            if (currentRepository)
            {
                currentRepository.CharacterReachedWaypoint(this);
            }
        }
        else if (inWP.myPurpose == Pathfind_Main.PathPurpose.DoorSeek)
        {
            // Enters only if the target really is a Person_Repository and that repository accepts
            // this combatant.
            if (myPathfindTarget
                && typeof(Person_Repository).IsAssignableFrom(myPathfindTarget.GetType())
                && (myPathfindTarget as Person_Repository).ReturnCanBeEntered(this))
            {
                (myPathfindTarget as Person_Repository).Enter_Start(this);
            }
        }
        else if (myPathfindPurpose == Pathfind_Main.PathPurpose.Charge)
        {
            // Bullrush charges skip dash-attack resolution on arrival; every other charge action
            // resolves it.
            if (myChargeAction != ChargeAction.NONE
                && myChargeAction != ChargeAction.Bullrush)
            {
                Combat_Manager.ResolveDashAttackOrPursueTarget(myController);
            }
        }
        else if (myPathfindPurpose == Pathfind_Main.PathPurpose.Pickup)
        {
            if (myPathfindTarget != null)
            {
                Item_Main tmpItem = myPathfindTarget as Item_Main;
                // Pickup checks slot 0, so it also requires unrestrained hands.
                if (tmpItem && CanCollectItem(tmpItem, 0))
                {
                    myType_Character.StartPickup(tmpItem);
                }
            }
        }
        else if (myPathfindPurpose == Pathfind_Main.PathPurpose.Cover)
        {
            if (myPathfindTarget)
            {
                Cover_Point tmpCover = myPathfindTarget as Cover_Point;
                // Cover begins only if the point is usable by this combatant and the combatant is
                // within the valid distance of it.
                if (myPathfindTarget && tmpCover.ReturnAmUseable(this) &&
                    PriteVan.CheckInRange(myTransform.position, tmpCover.myPosition, Cover_Main.ValidDistanceFromCoverPoint))
                {
                    BeginCover(tmpCover);
                }
            }
        }
        else if (myPathfindPurpose == Pathfind_Main.PathPurpose.Use)
        {
            if (myPathfindTarget)
            {
                Interactive_Main tmpInteractive = myPathfindTarget as Interactive_Main;
                if ((tmpInteractive != null)
                    && tmpInteractive.UserIsValid(this))
                {
                    tmpInteractive.TryUseMe(myType_Character);

                    // If the interactive now in use is continuous, an AI module is added to keep
                    // using it.
                    if (myType_Character.currentInteractive
                        && myType_Character.currentInteractive.ReturnAmContinuousUse())
                    {
                        Controller_NPC.AttemptAddModule(myController, new AI_Modules.Modules(AI_Modules.M_UseInteractive));
                    }
                }
            }
        }
        else if (myPathfindPurpose == Pathfind_Main.PathPurpose.Hunting)
        {
            AI_Manager.LookAroundForHuntedAndPursuedTargets(myController);
        }

        if (!AmDespawning)
        {
            Orders_Manager.CheckOrders_ArrivedAtDestination(this);
        }

        base.PathComplete(inWP);
    }
    public override bool AmDoorPath_Approaching()
    {
        return (base.AmDoorPath_Approaching()
            || myPathfindPurpose == Pathfind_Main.PathPurpose.DoorSeek);
    }
    public override bool AmDoorPath_Inside()
    {
        return (base.AmDoorPath_Inside()
            || myPathfindPurpose == Pathfind_Main.PathPurpose.DoorInside);
    }
    public World_Object ReturnPathTarget()
    {
        return myPathfindTarget;
    }

    /// <summary>
    /// Returns false while intangible, and for a sprinting bullrush.
    /// </summary>
    public bool AvoidObstacleLayer()
    {
        return (!amSprinting || myChargeAction != ChargeAction.Bullrush)
            && AmTangible();
    }
    #endregion

    #region Functions_Collection
    public void ClearOrders()
    {
        myOrders_Idle.Clear();
        myOrders_Combat.Clear();
    }
    /// <summary>
    /// Clears both lists and maps them into myOrders by urgency, so the dictionary refers to the
    /// same list objects. ClearAndGiveOrders indexes myOrders by urgency, so this setup has to run
    /// first.
    /// </summary>
    public void FormatCharacterOrders()
    {
        ClearOrders();

        myOrders.Clear();
        myOrders.Add(Orders_Manager.OrderUrgency.Idle, myOrders_Idle);
        myOrders.Add(Orders_Manager.OrderUrgency.Combat, myOrders_Combat);
    }
    /// <summary>
    /// Replaces the list's contents in place, which keeps the list that myOrders refers to.
    /// </summary>
    public void ClearAndGiveOrders(List<Orders_Manager.UnitOrder> inOrders, Orders_Manager.OrderUrgency inUrgency)
    {
        myOrders[inUrgency].Clear();

        myOrders[inUrgency].AddRange(inOrders);
    }
    public bool HasOrders()
    {
        // True when either the idle list or the combat list has at least one order.
        return myOrders_Combat.Count + myOrders_Idle.Count > 0;
    }

    public override bool ReturnCanMove()
    {
        return base.ReturnCanMove()
            && !mySnapObject
            && !MeleePointIsAssigned()
            && !amStaggered;
    }
    /// <summary>
    /// The first gate passes if the cutscene is ignored, there is no cutscene, the path is
    /// DoorInside, or the first combat order targets this door. After that, the combatant must be
    /// alive and not a ragdoll, and no transition may be running unless it is already in an
    /// entrance.
    /// </summary>
    public bool CanUseAnEntrance(bool ignoreNPCPathfindingToThisDoor, bool ignoreCutscene, bool ignoreDirection, Entrance_Base checkDoor)
    {
        if (ignoreCutscene || !myCutscene
            || (myPathfindPurpose == Pathfind_Main.PathPurpose.DoorInside
            || (myOrders_Combat.Count > 0
                && myOrders_Combat[0].targetRepository == checkDoor)))
        {
            if (myState != StateList.Dead
                && (!Transitions_Main.ReturnTransitionRunning() || currentEntrance)
                && !amRagdoll)
            {
                // Ignoring pathfinding, or already standing in this door, is enough to pass.
                if (ignoreNPCPathfindingToThisDoor
                    || (currentEntrance == checkDoor))
                {
                    return true;
                }
                else if (!myController.AmType_Player()
                    || (!ignoreDirection && checkDoor.ExitPoints.Count != 0
                        && !(Vector3.Dot(myControllerDirection, checkDoor.SpawnPoints[0].position - checkDoor.ExitPoints[0].position) > 0)))
                {
                    return AmDoorPath_Approaching();
                }
                return true;
            }
        }
        return false;
    }

    public bool AmInInteractiveState()
    {
        // True only in the Base, Dodge and Emote states.
        return myState == StateList.Base || myState == StateList.Dodge || myState == StateList.Emote;
    }

    /// <summary>
    /// The hand index is 0 or 1.
    /// </summary>
    public Item_Held ReturnHeld_Item(int inHand) { return myItemsHeld[inHand]; }
    public override bool AmHoldItem(int inHand) { return myItemsHeld[inHand] != null; }
    public override Weapon_Stats ReturnUnarmed(int inHand) { return myUnarmed[inHand].myStats; }
    public override Weapon_Stats ReturnUsedWeapon(int inHand = 0) { return myUsedWeapon[inHand].myStats; }
    /// <summary>
    /// Blocks with the weapon in the hand that ReturnBlockingHand picks.
    /// </summary>
    public override Weapon_Stats ReturnBlockingWeapon() { return ReturnUsedWeapon(ReturnBlockingHand()); }

    /// <summary>
    /// This class has no stowed or thrown items. These members return empty results unless a
    /// subclass overrides them.
    /// </summary>
    public virtual Item_Held ReturnStowed_Item(int inHand) { return null; }
    public virtual bool AmStowItem(int inHand) { return false; }
    public virtual List<Item_Held> ReturnAllHeldAndStowedItems()
    {
        List<Item_Held> returnHeld = new List<Item_Held>();

        returnHeld.AddRange(myItemsHeld);

        return returnHeld;
    }
    public virtual Item_Ranged ReturnThrown_Item() { return null; }

    public void RegisterItemStuckInMe(Item_Held inItem)
    {
        // Duplicates are not filtered. The list is emptied only by DropItemsStuckInMe.
        myWeaponsStuckInMe.Add(inItem);
    }
    /// <summary>
    /// Drops each registered item that still counts as stuck, then empties the list whatever the
    /// outcome.
    /// </summary>
    public virtual void DropItemsStuckInMe()
    {
        for (int i = 0; i < myWeaponsStuckInMe.Count; i++)
        {
            if (WeaponStillStuckInMe(myWeaponsStuckInMe[i]))
            {
                myWeaponsStuckInMe[i].ItemDrop(myWeaponsStuckInMe[i].myRoom);
            }
        }

        myWeaponsStuckInMe.Clear();
    }
    /// <summary>
    /// Removes held items and then stowed items, hand 1 before hand 0 each time, then any items
    /// still stuck. The stuck list is left as it is.
    /// </summary>
    public virtual void DespawnAllItems()
    {
        if (AmHoldItem(1))
        {
            ReturnHeld_Item(1).FallToDeath(true);
        }
        if (AmHoldItem(0))
        {
            ReturnHeld_Item(0).FallToDeath(true);
        }
        if (AmStowItem(1))
        {
            ReturnStowed_Item(1).FallToDeath(true);
        }
        if (AmStowItem(0))
        {
            ReturnStowed_Item(0).FallToDeath(true);
        }
        for (int i = 0; i < myWeaponsStuckInMe.Count; i++)
        {
            if (WeaponStillStuckInMe(myWeaponsStuckInMe[i]))
            {
                myWeaponsStuckInMe[i].FallToDeath(true);
            }
        }
    }
    /// <summary>
    /// An item counts as stuck while it exists, its rigidbody is kinematic, and it is owned by this
    /// combatant or by no one.
    /// </summary>
    public bool WeaponStillStuckInMe(Item_Held inItem)
    {
        return inItem
            && inItem.myRigidbody.isKinematic
            && (inItem.myOwner == this || inItem.myOwner == null);
    }

    public bool CanCollectItem(Item_Main inHeld, int inSlot = 0)
    {
        return inHeld.CanBePickedupBy(this) && CanCollectItem(inSlot);
    }
    /// <summary>
    /// Slots above 0 are always allowed; slot 0 also needs unrestrained hands.
    /// </summary>
    public bool CanCollectItem(int inSlot)
    {
        return inSlot > 0 || ReturnHandsUnrestrained();
    }
    /// <summary>
    /// Does nothing for a null item or one that can't be collected. Otherwise it records the item
    /// as both held and used weapon for the hand, then parents it to the pivot point. Combat stats
    /// are reapplied after the item's own pickup runs.
    /// </summary>
    public virtual void CollectHeld(Item_Held inItem, int inSlot = 0, int inHand = 0)
    {
        if (!inItem || !CanCollectItem(inItem, inSlot))
        {
            return;
        }

        myItemsHeld[inHand] = inItem;
        myUsedWeapon[inHand] = inItem ?? myUnarmed[inHand];

        inItem.myAnimator.SetMySnap(myAnimator.ReturnPivotPoint(), this);
        inItem.myTransform.parent = myAnimator.ReturnPivotPoint();
        // The negated grip offset puts the grip point exactly on the pivot.
        inItem.myTransform.localPosition = -inItem.Return_GripPoint().localPosition;
        inItem.myTransform.forward = inItem.myTransform.parent.forward;

        // Slot 1 is passed to the item as a flag.
        inItem.ItemPickup(this, inHand, (inSlot == 1));

        ApplyCombatStats();
    }

    /// <summary>
    /// Drops the item from every hand that holds it.
    /// </summary>
    public virtual void DropHeld(Item_Held inItem)
    {
        for (int i = 0; i < myItemsHeld.Length; i++)
        {
            if (inItem == myItemsHeld[i])
            {
                DropHeld(0, i);
            }
        }
    }
    /// <summary>
    /// This class ignores inSlot; an empty hand is a no-op.
    /// </summary>
    public virtual void DropHeld(int inSlot, int inHand)
    {
        if (!myItemsHeld[inHand])
        {
            return;
        }

        myItemsHeld[inHand].ItemDrop(myRoom);
        myItemsHeld[inHand] = null;
    }

    public void DropAllHeld(bool unparentStowedObjects = true, bool applyVelocityIfRagdoll = true, bool amIncappedPlayer = false)
    {
        DropAllHeld(unparentStowedObjects, applyVelocityIfRagdoll, amIncappedPlayer, false);
    }
    /// <summary>
    /// This class ignores all four flags and drops both hands.
    /// </summary>
    public virtual void DropAllHeld(bool unparentStowedObjects, bool droppedFromRagdoll, bool amIncappedPlayer, bool destroyOnDrop)
    {
        DropHeld(0, 0);
        DropHeld(0, 1);
    }

    public virtual void CollectThrowable(Item_Ranged inThrowable) { }
    public virtual bool DropThrowable(bool checkIfDroppable, Item_Held inThrowable) { return false; }
    public virtual bool DropThrowable(bool checkIfDroppable = false) { return true; }

    /// <summary>
    /// Requires the controller to allow the catch, both hands empty, the CatchThrown skill, and a
    /// state that allows attacks.
    /// </summary>
    public bool CatchThrown(Item_Held inItem)
    {
        return myController.Check_CatchThrown(inItem)
            && (!AmHoldItem(0) && !AmHoldItem(1))
            && Stats_Manager.HaveSkill(this, SkillsList.CatchThrown)
            && Combat_Manager.ReturnInGeneralAttackAllowableState(this);
    }

    /// <summary>
    /// The item's data goes into the squad inventory, and the item then handles its own collection.
    /// </summary>
    public void CollectCollectible(Item_Collectible inCollectible)
    {
        MySquad.squadInventory.AddItem(inCollectible.myData);
        inCollectible.CollectMe(this);
    }
    /// <summary>
    /// Only one collectible can be carried; a previous one is dropped first. The new one is
    /// parented beside the throwable point and takes its pose.
    /// </summary>
    public void HoldCollectible(Item_Collectible inCollectible)
    {
        if (myItemCollectible)
        {
            DropCollectible();
        }

        myItemCollectible = inCollectible;
        inCollectible.ItemPickup(this);

        inCollectible.myTransform.parent = myAnimator.ReturnThrowablePoint().parent;

        inCollectible.myTransform.rotation = myAnimator.ReturnThrowablePoint().rotation;
        inCollectible.myTransform.position = myAnimator.ReturnThrowablePoint().position;
    }
    public void DropCollectible()
    {
        if (!myItemCollectible)
        {
            return;
        }

        myItemCollectible.ItemDrop(myRoom);
        myItemCollectible = null;
    }

    public void DropEvent(int inHand)
    {
        DropHeld(0, inHand);
    }
    /// <summary>
    /// A negative hand disarms both hands, 1 then 0. The fling direction is the weapon's up vector
    /// plus 2 units up.
    /// </summary>
    public void DisarmEvent(int inHand)
    {
        if (inHand < 0)
        {
            DisarmMe(1, (ReturnUsedWeapon(1).LinkedHeld.myTransform.up + Vector3.up * 2), true, synchPartner);
            DisarmMe(0, (ReturnUsedWeapon(0).LinkedHeld.myTransform.up + Vector3.up * 2), true, synchPartner);
        }
        else
        {
            DisarmMe(inHand, (ReturnUsedWeapon(inHand).LinkedHeld.myTransform.up + Vector3.up * 2), true, synchPartner);
        }
    }
    /// <summary>
    /// Sets the flag for the duration of the call only, so the NoDisarm trait is bypassed for this
    /// one disarm.
    /// </summary>
    public void DisarmEvent_ForceDrop(int inHand)
    {
        disarmForceDrop = true;
        DisarmEvent(inHand);
        disarmForceDrop = false;
    }
    public Item_Held DisarmMe(Vector3 dir, bool playSound, Target_Object inSource)
    {
        // Prefers hand 1 when it holds something.
        return DisarmMe(AmHoldItem(1) ? 1 : 0, dir, playSound, inSource);
    }
    public Item_Held DisarmMe(int inHand, Vector3 dir, bool playSound, Target_Object inSource = null)
    {
        // An index of 0 means the held item; 1 means the stowed one. The stowed item is taken only
        // when the hand is empty and the controller is Unaware.
        int stowedIterator = (AmHoldItem(inHand) || myController.myAlertStatus != AI_Wakeup.AlertStatus.Unaware) ? 0 : 1;
        Item_Held returnDisarmItem = stowedIterator == 0 ? ReturnHeld_Item(inHand) : ReturnStowed_Item(inHand);

        // Returns null, with nothing dropped, when there is no item or when the NoDisarm trait
        // applies and no force drop is set.
        if (!returnDisarmItem || (!disarmForceDrop && Stats_Manager.HaveTrait(this, TraitList.NoDisarm)))
        {
            return null;
        }

        DropHeld(stowedIterator, inHand);

        if (dir != Vector3.zero)
        {
            // The impulse is 7.5 times dir: (0,3,0) adds 22.5 upward. Spin is random, scaled by
            // the length of dir.
            returnDisarmItem.myRigidbody.velocity += dir * 7.5f;

            returnDisarmItem.myRigidbody.angularVelocity += PriteVan.randVect(10) * dir.magnitude;
        }

        if (playSound)
        {
            Audio_Manager.PlaySound(Audio_Manager.ArmorSounds.Ricochet, returnDisarmItem.myTransform.position, 5);
            Audio_Manager.PlaySound(Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Blade), returnDisarmItem.myTransform.position);
        }
        // The notice shows only when the disarmed combatant is in the player squad or a player
        // caused the disarm.
        if (Squad_Main.AmPlayerSquad(MySquad) || (inSource && inSource.amPlayer))
        {
            myPersonalInterface.DisplayCombatNotice((int)Combat_Interface_Types.NoticeType.Disarmed);
        }

        return returnDisarmItem;
    }

    public void SwapHeldWithStowed()
    {
        SwapHeldWithStowed(false);
    }
    /// <summary>
    /// This class only resets the swap flags and removes the four swap one-shots. An NPC whose kill
    /// target is in the same room also resets its waypoints.
    /// </summary>
    public virtual void SwapHeldWithStowed(bool ignoreState)
    {
        amSwapping = false;
        SwapRetrySafety = false;

        Controller_NPC.AttemptRemoveOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_Aware));
        Controller_NPC.AttemptRemoveOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_Safety));
        Controller_NPC.AttemptRemoveOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_Tactical));
        Controller_NPC.AttemptRemoveOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_ToValid));

        if (myController != null && myController.AmType_NPC()
            && myController.myKillTarget && myController.myKillTarget.myRoom == myController.myCombatant.myRoom)
        {
            ResetWaypoints();
        }
    }
    public virtual bool ReturnCanSwapWeapons()
    {
        return false;
    }

    public virtual void ClearItemFromSlot(Item_Held inItem)
    {

    }
    public virtual void ClearItemFromSlot(int inSlot, int inHand)
    {
        myItemsHeld[inHand] = null;
    }
    public virtual void ClearThrowableFromSlot()
    { }

    public virtual void PickupItem()
    { }
    /// <summary>
    /// Only unowned items are taken. They are routed by kind: collectible, grenade-slot throwable,
    /// or held item in the given slot and hand.
    /// </summary>
    public void PickupItem(Item_Main inPickup, int inHand, int inSlot)
    {
        inPickup.DeselectObject();

        if (!inPickup.ReturnAmOwned())
        {
            if (inPickup.amCollectible)
            {
                CollectCollectible(inPickup.amCollectible);
            }
            else if (inPickup.AmGrenadeSlot())
            {
                CollectThrowable(inPickup as Item_Ranged);
            }
            else
            {
                CollectHeld(inPickup.amHeld, inSlot, inHand);
            }
        }
    }
    #endregion

    #region Functions_AudioVisual
    public void PlayEquipmentJangleAudio()
    {
        PlayEquipmentJangleAudio(1);
    }
    public virtual void PlayEquipmentJangleAudio(float inMod)
    { }
    #endregion

    #region Functions_Combat
    /// <summary>
    /// Hand 1 blocks only when it holds a non-ranged weapon; every other case uses hand 0.
    /// </summary>
    public int ReturnBlockingHand()
    {
        return AmHoldItem(1) ? (!ReturnUsedWeapon(1).AmRanged ? 1 : 0) : 0;
    }
    public virtual void ApplyStartingAmmo()
    {
        myData.SetDefaultAmmo();
    }
    public bool SpareMag_Have(Item_Ranged inWeapon)
    {
        // Infinite ammo always succeeds.
        return infAmmo || myData.HaveSpareMag(inWeapon.myData);
    }
    public bool SpareMag_Spend(Item_Ranged inWeapon)
    {
        // Without infinite ammo, a spend succeeds only if a spare mag exists and the spend call
        // itself succeeds.
        return infAmmo || (myData.HaveSpareMag(inWeapon.myData) && myData.SpendSpareMag(inWeapon.myData));
    }
    #endregion

    #region Functions_CombatFeedback
    /// <summary>
    /// Unsubscribes itself from the late-update delegate, so each subscription runs once.
    /// </summary>
    public void ResetMyAnimatorPivots()
    {
        myLateUpdateFunction -= ResetMyAnimatorPivots;
        myAnimator_Character.ResetPivotPositions();
    }
    #endregion

    /*====================|
    |  Armor
    |===================*/
    #region Functions_Armored
    public override Item_Armor ReturnArmor(Catalog_Armor.ArmorSlots inSlot)
    {
        // Returns null for an empty slot.
        if (myArmorSlots.ContainsKey(inSlot))
        {
            return myArmorSlots[inSlot];
        }
        return null;
    }
    /// <summary>
    /// The armor's collider is disabled and its skinned meshes are copied onto the body mesh, which
    /// needs myBodyPartsBySlot. If that is missing, a warning is logged and equipping goes on.
    /// </summary>
    public void WearArmor(Item_Armor inArmor)
    {
        if (inArmor.myCollider)
        {
            inArmor.myCollider.enabled = false;
        }
        inArmor.WearMe(this);

        if (myBodyPartsBySlot != null)
        {
            SkinnedMeshRenderer[] armorMeshes = inArmor.mySMRs;
            SkinnedMeshRenderer bodyMesh = myBodyPartsBySlot[ModelParts.Body].GetComponent<SkinnedMeshRenderer>();
            for (int i = 0; i < armorMeshes.Length; i++)
            {
                Item_Armor.CopySkinnedMeshRendererDetails(armorMeshes[i], bodyMesh, !myAnimator.AmCustom);
            }
        }
        else
        {
            Debug.LogWarning("<color=red>!ERROR!</color> <color=white>" + inArmor + " looking for Body Model in " + name + " but, it doesn't exist!</color>", this);
        }
        if (inArmor.myData.MyCard_Armor().DisablePartOnEquip)
        {
            Catalog_Armor.SetBodyPartActiveByArmor(inArmor.mySlot, true, myBodyPartsBySlot);
        }

        // A piece already in the slot is replaced in the dictionary. DespawnArmor is where bonuses
        // and executes are removed.
        if (myArmorSlots.ContainsKey(inArmor.mySlot))
        {
            myArmorSlots[inArmor.mySlot] = inArmor;
        }
        else
        {
            myArmorSlots.Add(inArmor.mySlot, inArmor);
        }

        // Menu dummies get no stat bonuses.
        if (!amMenuDummy)
        {
            inArmor.AddBonusesOnEquip(this, !myData.countWornArmor);
        }

        Execution_Manager.ApplyExecutes(myExecutes_Defensive, inArmor.myData.MyCard_Armor().Executions);

        if (inArmor.mySlot == Catalog_Armor.ArmorSlots.Armor)
        {
            noGore_Armor = inArmor.myData.myArmorTraits.Contains(ArmorTraits.NegateGore);
        }
        if (inArmor.mySlot == Catalog_Armor.ArmorSlots.Hat)
        {
            noGore_Helmet = inArmor.myData.myArmorTraits.Contains(ArmorTraits.NegateGore);
        }
        // Gloves with an alternate damage type change the melee damage type of both unarmed hands.
        if (inArmor.mySlot == Catalog_Armor.ArmorSlots.Gloves
            && inArmor.myData.MyCard_Armor().AlternateDamage != DamageType.None)
        {
            myUnarmed[0].myStats.MeleeDamageType = myUnarmed[1].myStats.MeleeDamageType = inArmor.myData.MyCard_Armor().AlternateDamage;
        }
        SetMutuallyExclusiveArmor(inArmor.mySlot);
    }
    /// <summary>
    /// Copies the keys first, because DespawnArmor removes entries from myArmorSlots, and the live
    /// key collection can't be changed while it is being iterated.
    /// </summary>
    public void DespawnAllArmor()
    {
        List<Catalog_Armor.ArmorSlots> wornSlots = new List<Catalog_Armor.ArmorSlots>(myArmorSlots.Keys);
        for (int i = 0; i < wornSlots.Count; i++)
        {
            DespawnArmor(wornSlots[i]);
        }
    }
    public void DespawnArmor(Catalog_Armor.ArmorSlots inSlot)
    {
        DespawnArmor(inSlot, true);
    }
    /// <summary>
    /// Undoes WearArmor for one slot: bonuses (not for menu dummies), executes, body-part state,
    /// gore flags and glove damage types. Empty slots are ignored, and destroying the GameObject is
    /// optional.
    /// </summary>
    public void DespawnArmor(Catalog_Armor.ArmorSlots inSlot, bool destroyGameObject)
    {
        if (ReturnArmor(inSlot) == null)
        {
            return;
        }

        if (!amMenuDummy)
        {
            myArmorSlots[inSlot].RemoveBonusesOnUnequip(this);
        }

        Execution_Manager.RemoveExecutes(myExecutes_Defensive, myArmorSlots[inSlot].myData.MyCard_Armor().Executions);

        if (ReturnArmor(inSlot).myData.MyCard_Armor().DisablePartOnEquip)
        {
            Catalog_Armor.SetBodyPartActiveByArmor(inSlot, false, myBodyPartsBySlot);
        }

        if (destroyGameObject)
        {
            Destroy(myArmorSlots[inSlot].gameObject);
        }

        // The entry is removed after the GameObject destroy is issued; Unity performs the destroy
        // at the end of the frame.
        myArmorSlots.Remove(inSlot);

        if (inSlot == Catalog_Armor.ArmorSlots.Armor)
        {
            noGore_Armor = false;
        }
        if (inSlot == Catalog_Armor.ArmorSlots.Hat)
        {
            noGore_Helmet = false;
        }
        if (inSlot == Catalog_Armor.ArmorSlots.Gloves)
        {
            myUnarmed[0].myStats.ResetMeleeDamageType();
            myUnarmed[1].myStats.ResetMeleeDamageType();
        }
        SetMutuallyExclusiveArmor(inSlot);
    }

    /// <summary>
    /// Acts only when the Hat or Hair slot changes. Hair is hidden only while a hat whose card
    /// disables body parts on equip is worn.
    /// </summary>
    public void SetMutuallyExclusiveArmor(Catalog_Armor.ArmorSlots inSlot)
    {
        if (inSlot == Catalog_Armor.ArmorSlots.Hat || inSlot == Catalog_Armor.ArmorSlots.Hair)
        {
            if (myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hair))
            {
                myArmorSlots[Catalog_Armor.ArmorSlots.Hair].gameObject.SetActive(
                    !myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hat)
                    || !myArmorSlots[Catalog_Armor.ArmorSlots.Hat].myData.MyCard_Armor().DisablePartOnEquip);
            }
        }
    }
    /// <summary>
    /// Selecting Hair shows the hair and hides a part-disabling hat. Any other selection shows the
    /// hat, and hair follows the normal hat rule.
    /// </summary>
    public void SetMutuallyExclusiveArmor_SelectedFromInventory(Catalog_Armor.ArmorSlots inSlot)
    {
        if (myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hair))
        {
            myArmorSlots[Catalog_Armor.ArmorSlots.Hair].gameObject.SetActive(
                    (inSlot == Catalog_Armor.ArmorSlots.Hair)
                    || !myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hat)
                    || !myArmorSlots[Catalog_Armor.ArmorSlots.Hat].myData.MyCard_Armor().DisablePartOnEquip);
        }
        if (myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hat))
        {
            myArmorSlots[Catalog_Armor.ArmorSlots.Hat].gameObject.SetActive(
                   (inSlot != Catalog_Armor.ArmorSlots.Hair)
                   || !myArmorSlots[Catalog_Armor.ArmorSlots.Hat].myData.MyCard_Armor().DisablePartOnEquip);
        }

    }

    public bool TurnArmorToDebris(Catalog_Armor.ArmorSlots inSlot)
    {
        // The default fling is (0,10,-10) in world space, plus a random vector scaled by 6.
        return TurnArmorToDebris(inSlot, (-Vector3.forward + Vector3.up) * 10 + PriteVan.randVect(6));
    }

    #endregion
}
