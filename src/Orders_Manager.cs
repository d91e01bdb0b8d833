/* Orders_Manager.cs
 * Created 3-2-21
 * Purpose: 
 * - Allow NPC and Player code to be aware of patrol paths
 * - Assign patrol goals, ensure they are observed
 * - Updated to notify about follows
 */

using System.Collections.Generic;
using UnityEngine;
using static AI_Modules;

public class Orders_Manager
{
    /// <summary>
    /// Range for a follow to count as close; target orders use 1.25 times this value.
    /// </summary>
    public static float FollowDistance = 6;

    #region Classes
    /// <summary>
    /// Represents movement order or target character order, instructing character to follow a queue of orders
    /// </summary>
    [System.Serializable]
    public class UnitOrder
    {
        public enum WalkOrder
        {
            NEVER, ALWAYS, DEFAULT, WhileTargetUnseen, RunDontSprint
        }

        public OrderTypes myType;
        public OrderContext myContext;
        public OrderSource mySource;
        public Vector3 myFacing;

        public Pathfind_Main.WaypointData orderWaypoint;
        public World_Object targetObj;
        public Room_Main targetRoom;
        public Target_Object targetChar;
        public Interactive_Main targetInteract;
        public Item_Held targetItem;
        public Cover_Point targetCoverPoint;
        public Person_Repository targetRepository;

        public bool combatInterruptable;
        public bool repeating;
        public float frameArrived;
        public bool persistent;
        public WalkOrder myWalkOrder;
        public float frameAssigned;

        public UnitOrder(OrderTypes inType, OrderContext inContext, OrderSource inSource, Vector3 inPoint, Vector3 inFacing, World_Object inObj, Room_Main inRoom, bool makePersistent, bool inRepeating, WalkOrder inWalk)
        {
            myType = inType;
            myContext = inContext;
            mySource = inSource;
            myFacing = inFacing;
            orderWaypoint = new Pathfind_Main.WaypointData(inPoint, true);
            targetObj = inObj;
            targetRoom = inRoom;
            repeating = inRepeating;
            persistent = makePersistent;
            myWalkOrder = inWalk;

            frameAssigned = Game_Manager.timeInSceneScaled;

            // Only the field matching the context is filled from inObj; a failed cast leaves it
            // null, and targetObj keeps the object either way.
            switch (inContext)
            {
                case OrderContext.Follow:
                case OrderContext.Kill:
                    targetChar = inObj as Target_Object;
                    break;
                default:
                    if (inContext == OrderContext.Interact) targetInteract = inObj as Interactive_Main;
                    else if (inContext == OrderContext.Pickup) targetItem = inObj as Item_Held;
                    else if (inContext == OrderContext.Cover) targetCoverPoint = inObj as Cover_Point;
                    else if (inContext == OrderContext.Entrance) targetRepository = inObj as Person_Repository;
                    break;
            }

            RefreshMe();
        }
        public void RefreshMe()
        {
            // -1 marks "not yet arrived"; DestinationWasReached relies on real arrival times being
            // above -1.
            frameArrived = -1;
        }
        public void SetFrameArrived()
        {
            // Set to currentframe scaled ("time in scene")
            frameArrived = Game_Manager.timeInSceneScaled;
        }
        public bool DestinationWasReached()
        {
            return frameArrived > -1;
        }

        /// <summary>
        /// Can this order be considered as completed for destination orders
        /// </summary>
        /// <returns></returns>
        public bool ReturnDestinationOrderComplete()
        {
            if (!DestinationWasReached()) return false;
            else if (persistent && Game_Manager.timeInSceneScaled < frameArrived + 120) return false;
            return true;
        }
        /// <summary>
        /// Can this order be considered as completed for character orders
        /// </summary>
        /// <returns></returns>
        public bool ReturnTargetOrderComplete(Combatant_Base inChar)
        {
            // Always complete for non-valid targets
            if (!targetObj || targetObj.AmDespawning) return true;
            else if (targetChar && targetChar.HaveRunKillMe) return true;
            else if (targetItem && targetItem.myOwner) return true;

            // complete if within distance and combat reasons
            return !persistent && inChar.myRoom == targetObj.myRoom && (myContext == OrderContext.Kill && inChar.myController.myKillTarget == targetChar && inChar.myController.myType_NPC.targetInSights || inChar.myWaypoints.Count == 0 && PriteVan.CheckInRange(inChar.myTransform.position, targetObj.transform.position, FollowDistance * 1.25f)) || myContext == OrderContext.Interact && (!targetInteract || !targetInteract.enabled || targetInteract.HaveUser() && !targetInteract.AmUser(inChar));
        }
    }
    #endregion
    #region Enums
    public enum OrderUrgency
    {
        /// <summary>
        /// None = 100 sits apart from the queue urgencies and marks that no queue applies.
        /// </summary>
        Idle, Combat, Player, None = 100
    }
    public enum OrderTypes
    {
        Move, Target
    }
    /// <summary>
    /// Stores context for an order, applying context specific instructions for character orders
    /// </summary>
    public enum OrderContext
    {
        None,
        Interact,   // Interacting with interactive object
        Pickup,     // picking up item_held
        Kill,       // following an enemy character
        Follow,     // following a target character
        Flee,       // fleeing away from a character
        Cover,      // Moving to a new cover point
        Entrance,   // Using an entrance
        CutsceneMark,   // Evaluated by cutscene observing script
        Defend,     // Defending a station or station group
        /// <summary>
        /// Any = 100 is a filter value for ClearMoveOrders and matches every context.
        /// </summary>
        Any = 100
    }
    public enum OrderSource
    {
        Player, Cutscene, None = 100
    }
    #endregion

    #region Main Funcs
    /// <summary>
    /// Issue order to a list of characters
    /// </summary>
    /// <param name="inChars"></param>
    /// <param name="removeExistingOrders"></param>
    /// <param name="inType"></param>
    /// <param name="inContext"></param>
    /// <param name="inUrgency"></param>
    /// <param name="inSource"></param>
    /// <param name="inPoint"></param>
    /// <param name="inFacing"></param>
    /// <param name="inObj"></param>
    /// <param name="inRoom"></param>
    /// <param name="makePersistent"></param>
    /// <param name="loopingOrders"></param>
    public static bool IssueOrder(List<Combatant_Base> inChars, bool removeExistingOrders, OrderTypes inType, OrderContext inContext, OrderUrgency inUrgency, OrderSource inSource, Vector3 inPoint, Vector3 inFacing, World_Object inObj, Room_Main inRoom, bool makePersistent, bool loopingOrders, UnitOrder.WalkOrder inWalk)
    {
        // An empty list returns false without issuing; any other list returns true even when some
        // characters are null.
        if (inChars.Count == 0) return false;
        for ( int i = 0; i < inChars.Count; i++ )
        {
            IssueOrder(inChars[i], removeExistingOrders, inType, inContext, inUrgency, inSource, inPoint, inFacing, inObj, inRoom, makePersistent, loopingOrders, false, inWalk);
        }
        return true;
    }
    public static bool IssueOrder(List<Combatant_Base> inChars, bool removeExistingOrders, OrderTypes inType, OrderContext inContext, OrderUrgency inUrgency, OrderSource inSource, Vector3 inPoint, Vector3 inFacing, World_Object inObj, Room_Main inRoom, bool makePersistent, bool loopingOrders)
    {
        if (inChars.Count == 0) return false;
        for (int i = 0; i < inChars.Count; i++)
        {
            IssueOrder(inChars[i], removeExistingOrders, inType, inContext, inUrgency, inSource, inPoint, inFacing, inObj, inRoom, makePersistent, loopingOrders);
        }
        return true;
    }
    /// <summary>
    /// Issue order to an individual character
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="removeExistingOrders"></param>
    /// <param name="inType"></param>
    /// <param name="inContext"></param>
    /// <param name="inUrgency"></param>
    /// <param name="inPoint"> Destination waypoint of order </param>
    /// <param name="inFacing"> Destination facing of order ( leave zeroed if not relevant, such as for target orders) </param>
    /// <param name="inObj"> Object relevant to the order, such as target character, or object to use </param>
    /// <param name="loopingOrders"></param>
    public static UnitOrder IssueOrder(Combatant_Base inChar, bool removeExistingOrders, OrderTypes inType, OrderContext inContext, OrderUrgency inUrgency,OrderSource inSource, Vector3 inPoint, Vector3 inFacing, World_Object inObj, Room_Main inRoom, bool makePersistent = false, bool loopingOrders = false)
    {
        // Walk mode comes from the urgency and the character's squad, and the order is appended
        // rather than put first.
        return IssueOrder(inChar, removeExistingOrders, inType, inContext, inUrgency, inSource, inPoint, inFacing, inObj, inRoom, makePersistent, loopingOrders, false, MakeOrderWalk(inUrgency, inChar));

    }
    public static UnitOrder IssueOrder(Combatant_Base inChar, bool removeExistingOrders, OrderTypes inType, OrderContext inContext, OrderUrgency inUrgency, OrderSource inSource, Vector3 inPoint, Vector3 inFacing, World_Object inObj, Room_Main inRoom, bool makePersistent, bool loopingOrders, bool makeFirstOrder, UnitOrder.WalkOrder inWalk)
    {
        if (!inChar) return null;

        // Lifts every destination 0.05 up, matching the lift used for the character's own position
        // in InterpretOrdersFromPatrolPath.
        inPoint += Vector3.up * 0.05f;

        if ( removeExistingOrders )
        {

            inChar.myOrders[inUrgency].Clear();
        }
        // If this is the first order, clear old waypoints
        if (inChar.myOrders[inUrgency].Count == 0) inChar.ResetWaypoints();

        // makeFirstOrder puts the new order at the front, so it runs before anything already
        // queued; otherwise it joins the end.
        inChar.myOrders[inUrgency].Insert(makeFirstOrder ? 0 : inChar.myOrders[inUrgency].Count, new UnitOrder(inType, inContext, inSource, inPoint, inFacing, inObj, inRoom, makePersistent, loopingOrders, inWalk));

        CementOrders(inChar, inUrgency);

        // Returns the last order in the queue, which is the new one only when it was appended;
        // with makeFirstOrder and a non-empty queue this is a different, older order.
        return inChar.myOrders[inUrgency][inChar.myOrders[inUrgency].Count - 1];
    }
    public static void CementOrders(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Each step is caught on its own so a failure in one still lets the next run; errors are
        // logged as warnings, not rethrown.
        try { SetSquadmateIcons(inChar, inUrgency); }
        catch (System.Exception e) { Debug.LogWarning("<color=red>[ERROR]</color> Order failure [SetSquadmateIcons] \n" + e); }

        try { BeginningNewOrder(inChar, inUrgency); }
        catch (System.Exception e) { Debug.LogWarning("<color=red>[ERROR]</color> Order failure [BeginningNewOrder] \n" + e); }

        try { AttemptPursueOrders(inChar, inUrgency); }
        catch (System.Exception e) { Debug.LogWarning("<color=red>[ERROR]</color> Order failure [AttemptPursueOrders] \n" + e); }
    }

    /// <summary>
    /// Tells a character to begin first order in their queue. Contexts may instruct specific reactions to order beginning. Example: A 'Cover' class trigger will end their sprint upon receiving order
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void BeginningNewOrder(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        if (inChar.myOrders[inUrgency].Count == 0) return;

        // If we received a move order for a squad leader, order their group
        if (inUrgency == OrderUrgency.Idle)
        {
            // Idle orders to a squad leader are passed on as group moves; idle orders skip the
            // waypoint reset, dodge, unclaim and follow steps below.
            if (Squad_Main.ReturnAmLeader(inChar.myData))
            {
                inChar.myData.mySquad.GiveOrders_GroupMove(inChar);
            }
        }
        // Other urgencies
        else
        {
            // With only one order queued, this new order is the front one, so stale waypoints are
            // dropped before it starts.
            if (inChar.myOrders[inUrgency].Count == 1) inChar.ResetWaypoints();

            // If ordered to walk during melee combat, dodge
            if (inChar.myState == StateList.Melee && inChar.myController.AmType_Bot() && inChar.myOrders[inUrgency][0].myContext != OrderContext.Flee)
            {
                inChar.HandleDodge(true);
            }
            // Unclaim target if ordered
            if (inChar.AmMeleeOrUnarmed && (inChar.myOrders[inUrgency][0].myContext != OrderContext.Kill && inChar.myOrders[inUrgency][0].myContext != OrderContext.Flee && inChar.myOrders[inUrgency][0].myContext != OrderContext.Defend))
            {
                AI_TargetClaimer.UnclaimMyTarget(inChar.myController);
            }
            // Follow is started only when the target is not a character, or is a character not
            // currently in a repository.
            if (inChar.myOrders[inUrgency][0].targetChar && (!inChar.myOrders[inUrgency][0].targetChar.myType_Character || !inChar.myOrders[inUrgency][0].targetChar.myType_Character.currentRepository))
            {
                AI_Manager.AttemptFollow(inChar.myController, inChar.myOrders[inUrgency][0].targetChar, false);
            }
        }
    }
    public static void PingMap(OrderContext inContext, Vector3 inPoint, World_Object inObj)
    {
        Color newColor = Color.cyan;
        if (inContext == OrderContext.Kill) newColor = Color.red;
        else if (inContext == OrderContext.Follow) newColor = Color.green;
        else if (inContext == OrderContext.Interact || inContext == OrderContext.Pickup || inContext == OrderContext.Cover) newColor = Color.yellow;

        // Pings attach to the parent of the object's transform so the marker moves with it;
        // without an object the ping stays in the world.
        SubClass.PingMarker.CreatePing(inPoint, inObj ? inObj.myTransform.parent : null, Vector3.up, newColor, false);
    }
    /// <summary>
    /// Update the icons displaying to the player to represent the character's actions. Will appear blank if nothing in the queue
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void SetSquadmateIcons(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Only bother if character is under player's squad
        if (inChar.myData.mySquad != Squad_Main.playerSquad) return;
        // An empty queue shows Ready; only the front order decides the icon otherwise.
        if (inChar.myOrders[inUrgency].Count == 0)
        {
            SubClass.SquadmateUI.ChangeActionIcon(inChar, SubClass.SquadmateUI.ActionIconTypes.Ready);
            return;
        }
        // default
        SubClass.SquadmateUI.ActionIconTypes newAction = SubClass.SquadmateUI.ActionIconTypes.Moving;

        if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Kill) newAction = SubClass.SquadmateUI.ActionIconTypes.Fighting;
        else if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Follow) newAction = SubClass.SquadmateUI.ActionIconTypes.Following;
        else if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Interact) newAction = SubClass.SquadmateUI.ActionIconTypes.Interact;
        else if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Pickup) newAction = SubClass.SquadmateUI.ActionIconTypes.Pickup;
        else if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Cover) newAction = SubClass.SquadmateUI.ActionIconTypes.Moving;
        else if (inChar.myOrders[inUrgency][0].myContext == OrderContext.Entrance) newAction = SubClass.SquadmateUI.ActionIconTypes.Moving;
        else if (inChar.myOrders[inUrgency][0].persistent) newAction = SubClass.SquadmateUI.ActionIconTypes.Holding;

        SubClass.SquadmateUI.ChangeActionIcon(inChar, newAction);
    }

    /// <summary>
    /// Detect if a character has 'arrived' at a destination waypoint, evaluates waypoints against character's order queue
    /// </summary>
    /// <param name="inChar"></param>
    public static void CheckOrders_ArrivedAtDestination(Combatant_Base inChar)
    {
        // Only the Combat and Idle queues are checked; a Player queue alone exits here.
        if (inChar.myOrders[OrderUrgency.Combat].Count + inChar.myOrders[OrderUrgency.Idle].Count == 0) return;

        OrderUrgency checkUrgency = ReturnAppropriateUrgencyForCharacter(inChar);
        // ReturnAppropriateUrgencyForCharacter returns None when Combat is empty and the character
        // is not Unaware, so Idle orders are not checked for arrival while alert.
        if (checkUrgency == OrderUrgency.None || inChar.myOrders[checkUrgency][0].myType != OrderTypes.Move) return;

        // If this waypoint isn't relevant to a character's order, it doesn't count (Excluding entrances)
        if (inChar.myOrders[checkUrgency][0].myContext != OrderContext.Entrance || inChar.currentEntrance != inChar.myOrders[checkUrgency][0].targetRepository)
        {
            // The contacted waypoint must be within twice the pathfind distance of the order point
            // to count as arrival; with pathfindDistance 1.5 that is 3 units. Otherwise the
            // character re-paths and this check stops here.
            if (!PriteVan.CheckInRange(inChar.myOrders[checkUrgency][0].orderWaypoint.myPoint, inChar.lastWaypointContacted, inChar.pathfindDistance * 2))
            {
                AttemptPursueOrders(inChar, checkUrgency);
                return;
            }
        }

        // Arrival is stamped before the completion check, so a non-persistent move order completes
        // on this same call.
        ArrivedAtDestination(inChar, checkUrgency);

        CheckOrderComplete_Destination(inChar, checkUrgency);
    }
    /// <summary>
    /// Here we handle how a character reacts to arriving at first destination waypoint. Override by adding characters to lists above
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    protected static void ArrivedAtDestination(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        inChar.myOrders[inUrgency][0].SetFrameArrived();
        if (inChar.myOrders[inUrgency][0].myFacing != Vector3.zero)
        {
            // Need to aim towards facing point
            if ((inChar.HaveController() && inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) || inChar.myCutscene)
            {
                // Hacked but will be overriden by their aiming logic while unaware
                Debug.DrawRay(inChar.ReturnAimPoint_Head().position, inChar.myOrders[inUrgency][0].myFacing * 5, Color.red + Color.yellow, 10, false);
                inChar.ForceAimAndLookPoints(inChar.myOrders[inUrgency][0].myFacing, true);
            }
        }
    }


    /// <summary>
    /// Checks if the character should use the combat or idle queue. Can be none if their queues are empty
    /// </summary>
    /// <param name="inChar"></param>
    /// <returns></returns>
    public static OrderUrgency ReturnAppropriateUrgencyForCharacter(Combatant_Base inChar)
    {
        // Always give priority to combat
        if (inChar.myOrders[OrderUrgency.Combat].Count > 0) return OrderUrgency.Combat;
        // char will check idle if they are unaware of threats
        else if (inChar.myOrders[OrderUrgency.Idle].Count > 0 && inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware) return OrderUrgency.Idle;
        return OrderUrgency.None;
    }

    public static void CheckOrderComplete(Combatant_Base inChar)
    {
        CheckOrderComplete(inChar, ReturnAppropriateUrgencyForCharacter(inChar));
    }
    /// <summary>
    /// Pipes the check off to different functions accordingly
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void CheckOrderComplete(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // None marks both queues as unusable, and indexing [0] below would fail on an empty queue.
        if (inUrgency == OrderUrgency.None) return;

        // Precondition: the queue for this urgency is non-empty, since [0] is read without a
        // check.
        if (inChar.myOrders[inUrgency][0].myType == OrderTypes.Move) CheckOrderComplete_Destination(inChar, inUrgency);
        else CheckOrderComplete_Target(inChar, inUrgency);
    }
    /// <summary>
    /// Evaluate destination orders and begin next order they meet the completion condition
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void CheckOrderComplete_Destination(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Arrived at destination, move order complete!
        if (inChar.myOrders[inUrgency][0].ReturnDestinationOrderComplete()) OrderComplete(inChar, inUrgency);

        AttemptPursueOrders(inChar, inUrgency);
    }
    /// <summary>
    /// Evaluate target orders and begin next order they meet the completion condition
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void CheckOrderComplete_Target(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Target is dead, target order complete!
        if (inChar.myOrders[inUrgency][0].ReturnTargetOrderComplete(inChar)) OrderComplete(inChar, inUrgency);

        AttemptPursueOrders(inChar, inUrgency);
    }

    /// <summary>
    /// Complete the current order, remove it from queue, progress to next order if present
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void OrderComplete(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Looping orders, we duplicate the first order in queue to end
        if (inChar.myOrders[inUrgency][0].repeating)
        {
            // The order is reset to "not arrived" before it is re-queued, so on the next lap
            // DestinationWasReached starts false again; the same instance is re-added, not a copy.
            inChar.myOrders[inUrgency][0].RefreshMe();
            // The front order is appended before RemoveAt(0), so a one-order looping queue never
            // becomes empty: [A] becomes [A, A] and then [A].
            inChar.myOrders[inUrgency].Add(inChar.myOrders[inUrgency][0]);
        }
        inChar.myOrders[inUrgency].RemoveAt(0);

        if (inChar.myOrders[inUrgency].Count > 0)
        {
            // We are contacting a waypoint with our new order already, so let's trigger it without waiting another frame (Like for orders that are enacted immediately)
            if (Pathfind_Main.DetectWaypointContact(inChar, inChar.myOrders[inUrgency][0].orderWaypoint) && inChar.myOrders[inUrgency][0].frameArrived != Game_Manager.timeInSceneScaled) ArrivedAtDestination(inChar, inUrgency);

            BeginningNewOrder(inChar, inUrgency);
        }
        else
        {
            // With the queue empty and no path lock, sprinting stops.
            if (inChar.pathLock == Pathfind_Main.PathLock.None) inChar.CancelSprint();
        }

        SetSquadmateIcons(inChar, inUrgency);
    }
    /// <summary>
    /// Evaluate upcoming order and apply pending actions as needed depending on order and or type (Combat linked, etc.)
    /// This function reads 1st order in list, no matter when called
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void AttemptPursueOrders(Combatant_Base inChar, OrderUrgency inUrgency)
    {
        // Nothing in queue, do nothing
        if (inChar.myOrders[inUrgency].Count == 0 || inChar.pathLock != Pathfind_Main.PathLock.None) return;
        // A sprinting character mid-charge, a character without a controller, or one whose run is
        // cancelled by environment controls keeps its current movement.
        if (inChar.amSprinting && inChar.myChargeAction != ChargeAction.NONE || !inChar.HaveController() || inChar.myController.CheckCancelRunControls_EnvironmentOnly()) return;
        // Idle order occurring in a combat situation, don't pursue!
        if (inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat && inChar.myController.myKillTarget && inChar.myOrders[inUrgency][0].combatInterruptable) return;

        UnitOrder currentOrder = inChar.myOrders[inUrgency][0];
        // No reason to pursue if destination is reached on persistent order
        // If we have a target, we expect that our controller code will handle our movement based on controlling target position
        if (!(currentOrder.persistent && currentOrder.DestinationWasReached()) && !currentOrder.targetChar)
        {
            // Move order has no target, target pursue vector if there is one
            if (currentOrder.myContext == OrderContext.Defend && AmInProximityOfDefendPoint(inChar, currentOrder)) return;
            else if (currentOrder.myContext == OrderContext.Pickup)
            {
                if (currentOrder.targetItem) inChar.myType_Character.AttemptGetWeapon_PathOrPickup(currentOrder.targetItem);
                return;
            }

            // A new path is built only when there are no waypoints or the last waypoint differs
            // from the order point, unless a door path is being approached.
            if (inChar.myWaypoints.Count == 0 || inChar.myWaypoints[inChar.myWaypoints.Count - 1].myPoint != currentOrder.orderWaypoint.myPoint && !inChar.AmDoorPath_Approaching())
            {
                // Destination hasn't been reached yet pathfind or continue pathing
                if (currentOrder.myContext != OrderContext.None && currentOrder.myContext != OrderContext.CutsceneMark || !Pathfind_Main.DetectWaypointContact(inChar, currentOrder.orderWaypoint) || inChar.myWaypoints.Count == 0 && inChar.myOrders[inUrgency].Count > 1)
                {
                    // 9/2021, surrender special case
                    if (currentOrder.mySource != OrderSource.Cutscene) if (inChar.myCutscene) inChar.AttemptEndEmote();
                    PathfindByOrder(inChar, currentOrder);

                    if (AmWalkingOrder(inChar, currentOrder.myWalkOrder)) Pathfind_Main.WalkMode(inChar);

                    // Order has target room object... save references for battle logic
                    if (currentOrder.myContext == OrderContext.Defend) AI_TargetClaimer.UnclaimMyTarget(inChar.myController);
                    else if (currentOrder.myContext == OrderContext.Interact && currentOrder.targetInteract) currentOrder.targetInteract.ClaimMe(inChar);
                }
                // Already here, simply turn
                else if (currentOrder.myFacing != Vector3.zero) inChar.myAnimator.SetFacingGoal(currentOrder.myFacing);
            }
        }

        // Unity scene code completes here (Player is controlling)
        if (!inChar.myController.AmType_NPC()) return;

        // Combat-based context, escalate
        if (currentOrder.myContext == OrderContext.Flee)
        {
            // Flee orders add the hiding module, which runs after the path above is set.
            Controller_NPC.AttemptAddModule(inChar.myController, new Modules(M_HidingAfterFlee));
        }
        else if (currentOrder.myContext == OrderContext.Kill && currentOrder.targetChar && AI_Manager.SetKillTarget(inChar.myController, currentOrder.targetChar))
        {
            //target has been adopted, go approach
            Controller_NPC.AttemptAddModule(inChar.myController, new Modules(M_ApproachEnemy));
            // Alert status becomes Combat only after the kill target is accepted.
            Controller_Base.SetAlertStatus(inChar.myController, AI_Wakeup.AlertStatus.Combat);
        }
        // Follow target, establish follow
        else if (currentOrder.myContext == OrderContext.Follow && currentOrder.targetChar && inChar.myController.myFollowTarget != currentOrder.targetChar)
        {
            // The follow module is removed then re-added so it restarts with the new follow
            // target.
            Controller_NPC.AttemptRemoveModule(inChar.myController, new Modules(M_Follow));
            Controller_NPC.AttemptAddModule(inChar.myController, new Modules(M_Follow));
            inChar.myController.myFollowTarget = currentOrder.targetChar;
        }
    }

    public static bool AmInProximityOfDefendPoint(Combatant_Base inChar, UnitOrder inOrder)
    {
        Vector3 check1 = inChar.Position;
        Vector3 check2 = inOrder.orderWaypoint.myPoint;

        float boxRange;
        if (inChar.myController.myKillTarget && (inChar.myPathfindPurpose == Pathfind_Main.PathPurpose.Cover || inChar.myController.targetInSights && !inChar.AmRanged))
        {
            // The box is 15 against a melee kill target and 25 against a ranged one, only while
            // taking cover or seeing the target without a ranged weapon; otherwise it is 4.
            if (!inChar.myController.myKillTarget.AmRanged) boxRange = 15;
            else boxRange = 25;
        }
        else boxRange = 4;

        return PriteVan.CheckInBox(check1, check2, boxRange);
    }
    static UnitOrder.WalkOrder MakeOrderWalk (OrderUrgency inUrgency, Combatant_Base inChar)
    {
        // Non-idle orders for cutscene characters or the player squad never walk; everything else
        // walks while Unaware.
        if (inUrgency != OrderUrgency.Idle && (inChar.myCutscene || inChar.myData.mySquad == Squad_Main.playerSquad)) return UnitOrder.WalkOrder.NEVER;
        return UnitOrder.WalkOrder.DEFAULT;
    }
    public static bool AmWalkingOrder (Combatant_Base inChar, UnitOrder.WalkOrder inWalk)
    {
        switch (inWalk)
        {
            case UnitOrder.WalkOrder.NEVER:
                return false;
            case UnitOrder.WalkOrder.ALWAYS:
                return true;
            case UnitOrder.WalkOrder.DEFAULT:
               return inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware;
            case UnitOrder.WalkOrder.WhileTargetUnseen:
                // WhileTargetUnseen returns true when a kill target exists and is in sight.
                // RunDontSprint falls to the final false, so it runs, and PathfindByOrder also
                // keeps it from sprinting.
                return inChar.myController.myKillTarget && inChar.myController.targetInSights;
            }
        return false;
    }
    /// <summary>
    /// Tell a character to move towards their upcoming move order
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inOrder"></param>
    public static void PathfindByOrder(Combatant_Base inChar, UnitOrder inOrder)
    {
        // Determine context to relay
        Pathfind_Main.PathPurpose purpose = Pathfind_Main.PathPurpose.None;

        if (inOrder.myContext == OrderContext.Pickup) purpose = Pathfind_Main.PathPurpose.Pickup;
        else if (inOrder.myContext == OrderContext.Interact) purpose = Pathfind_Main.PathPurpose.Use;
        else if (inOrder.myContext == OrderContext.Cover) purpose = Pathfind_Main.PathPurpose.Cover;
        else if (inOrder.myContext == OrderContext.Entrance) purpose = Pathfind_Main.PathPurpose.DoorSeek;
        else if (inOrder.myContext == OrderContext.Defend) purpose = Pathfind_Main.PathPurpose.Defend;

        // Determine position to pathfind to, which for follow, may be lagged somewhat
        Vector3 checkPos = inOrder.targetChar? inOrder.targetChar.lastStandPos : inOrder.orderWaypoint.myPoint;

        Debug.DrawRay(checkPos, (Vector3.up + Vector3.right * 0.05f) * 100, Color.cyan, 10f);

        // Begin pathfind, determine if we have a target room object or are simply moving towards waypoint, building pivot and the create path mission
        Pathfind_Main.PathLock newLock = inOrder.mySource == OrderSource.Cutscene? Pathfind_Main.PathLock.Locked : Pathfind_Main.PathLock.None;
        // Orders in the character's own room path directly; other rooms go through the path
        // mission that builds pivots out of the current room.
        if (inOrder.targetRoom == inChar.myRoom)
        {
            Pathfind_Main.CreatePathMission(inChar, checkPos, inOrder.targetObj, purpose, newLock);
        }
        // Pivot vector, attempt to build pivots to get out of previous room
        else Pathfind_Main.CreatePathMission_OutsideRoom(inChar, inOrder.targetRoom, checkPos, newLock);


        // Pathfinding may leave no waypoints; indexing the last one below would then fail.
        if (inChar.myWaypoints.Count == 0) return;

        // Redundancy remove may cause us to remove our destination and go into recalculation
        Pathfind_Main.ClearWaypointRedundancy(inChar);

        // map currently unlocks the second to last waypoint if marking the character, because the marker is based on their position
        if (inOrder.myContext == OrderContext.CutsceneMark && inChar.myWaypoints.Count > 1) inChar.myWaypoints[inChar.myWaypoints.Count - 2].UnlockMe();

        // Only the final waypoint gets the height check modifier and the order's facing.
        inChar.myWaypoints[inChar.myWaypoints.Count - 1].heightCheckMod = 1;
        inChar.myWaypoints[inChar.myWaypoints.Count - 1].SetFacing(inOrder.myFacing);

        // not a patrol-based walk order
        if ( !AmWalkingOrder(inChar, inOrder.myWalkOrder) && inOrder.myWalkOrder != UnitOrder.WalkOrder.RunDontSprint)
        {
            // We are going far enough that sprinting is worthwhile for non-leaders or leaders with squadmates nearby, Lower vs map transitions, UI save/load halts can create false value otherwise
            if (inChar.myRoom != inOrder.targetRoom || Pathfind_Main.ReturnWaypointsDistance(inChar) > 8)
            {
                inChar.ForceOrQueueSprint();
            }
        }
    }
    #endregion

    #region Other Funcs

    public static int ReturnMaxSquadCount (Char_Data inChar)
    {
        // The squad holds two plus one per entry in myCorpusTrack; with three entries the maximum
        // is 5.
        return 2 + inChar.myCorpusTrack.Length;
    }
    /// <summary>
    /// Receive a list of orders, and return them after adjusting the list so they can begin immediately from the closest point
    /// </summary>
    /// <param name="inOrders"></param>
    /// <param name="inPoint"></param>
    /// <returns></returns>
    public static List<UnitOrder> RestructureOrdersByClosestPoint(List<UnitOrder> inOrders, Vector3 inPoint)
    {
        // Determine starting index from point
        float refDistance = 99999;
        int startIndex = 0;

        for ( int i = 0; i < inOrders.Count; i++ )
        {
            // Squared distances keep the same ordering as real distances without a square root.
            float newDist = (inOrders[i].orderWaypoint.myPoint - inPoint).sqrMagnitude;
            // Strict less-than keeps the earliest order when two are equally close.
            if (newDist >= refDistance) continue;
            else
            {
                refDistance = newDist;
                startIndex = i;
            }
        }

        // No need to restructure
        if (startIndex == 0) return inOrders;

        // So pretty.
        List<UnitOrder> returnOrders = inOrders.GetRange(startIndex, inOrders.Count - (startIndex));
        returnOrders.AddRange(inOrders.GetRange(0, startIndex));

        for (int i = 0; i < returnOrders.Count - 1; i++) Debug.DrawRay(returnOrders[i].orderWaypoint.myPoint, returnOrders[i + 1].orderWaypoint.myPoint - returnOrders[i].orderWaypoint.myPoint, Color.white + Color.yellow, 22f);
        return returnOrders;
    }

    /// <summary>
    /// Translate a PatrolPath to a list of unit orders
    /// </summary>
    /// <param name="inPath"></param>
    /// <returns></returns>
    public static List<UnitOrder> InterpretOrdersFromPatrolPath(Combatant_Base inChar, PatrolPath inPath, OrderUrgency inUrgency, bool combatInterruptable)
    {
        // A null path yields null, not an empty list; callers passing the result on must allow for
        // that.
        if (inPath == null) return null;

        List<UnitOrder> returnOrders = new List<UnitOrder>();

        List<Room_Point> mapPoints = new List<Room_Point>(inPath.AllPathPoints);

        // Remove first points that exist but are null, treat it as a quirk
        while (mapPoints.Count > 1 && !mapPoints[0]) mapPoints.RemoveAt(0);

        // If only 1 point is making it's way through, than we only need one order
        if (mapPoints.Count == 0) mapPoints.Add(null);
        // null rooms are always used for character positions
        Vector3 eval_point = Vector3.zero;
        Vector3 eval_facing = Vector3.zero;
        bool eval_givefacing;
        Room_Main eval_room = null;
        for (int i = 0; i < mapPoints.Count; i++)
        {
            Room_Point p = mapPoints[i];
            // Character position, substitute the previous mappoint or last mappoint if zero'd
            if (!mapPoints[i])
            {
                // Not only 1 point, so we don't expect this point to be relevant anymore
                if (mapPoints.Count > 1)
                {
                    // A null point in a longer path borrows the point before it, or the last point
                    // when it is first, and is given that point's facing.
                    Room_Point replacement = i > 0 ? (mapPoints[i - 1]) : mapPoints[mapPoints.Count - 1];
                    eval_point = replacement.myPosition;
                    eval_facing = replacement.myTransform.right;
                    eval_room = replacement.myRoom;
                    eval_givefacing = true;

                    // We update the point regardless
                    mapPoints[i] = replacement;
                }
                // Our only point, so we use current location
                else
                {
                    // Lifted 0.05 up, matching the lift IssueOrder adds to order points.
                    eval_point = inChar.myTransform.position + Vector3.up * 0.05f;
                    eval_facing = inChar.myTransform.forward;
                    eval_room = inChar.myRoom;
                    eval_givefacing = true;
                }
            }
            // Only 1 point, so we satistfy the singular order facing
            else if (mapPoints.Count == 1)
            {
                eval_point = p.myPosition;
                eval_facing = p.myTransform.right;
                eval_room = p.myRoom;
                eval_givefacing = true;
            }
            // Normal map point
            else
            {
                eval_point = p.myPosition;
                eval_facing = p.myTransform.right;
                eval_room = p.myRoom;
                eval_givefacing = false;
            }

            // The eval_givefacing flag is passed as the persistent argument, so only held points
            // wait 120 time units on arrival.
            UnitOrder new_order = new UnitOrder(OrderTypes.Move, OrderContext.None, OrderSource.None, eval_point, eval_facing, null, eval_room, eval_givefacing, inPath.LoopPath, MakeOrderWalk(inUrgency, inChar));
            new_order.combatInterruptable = combatInterruptable;
            returnOrders.Add(new_order);
        }

        // Return path orders
        if (inPath.GenerateReturnPath && mapPoints.Count > 2)
        {
            List<UnitOrder> returnList = new List<UnitOrder>(returnOrders);
            returnList.RemoveAt(0);
            returnList.RemoveAt(returnList.Count - 1);
            returnList.Reverse();
            returnOrders.AddRange(returnList);
        }
        return returnOrders;
    }
    /// <summary>
    /// Give a random path of a patrol parameter package to every character of a squad, using post-redundancy checks if they initiate with other characters towards same destination
    /// </summary>
    /// <param name="inSquad"></param>
    /// <param name="inPatrolParameters"></param>
    public static void GivePatrolOrdersToSquad(Squad_Main inSquad, PatrolParameters inPatrolParameters, OrderUrgency inUrgency)
    {
        if (inPatrolParameters == null || inPatrolParameters.myPatrolPaths.Count == 0) return;

        List<Char_Data> unitsReceivingOrders = new List<Char_Data>();

        // Squad leader only gets order
        if (inSquad.squadLeader != null && inPatrolParameters.FollowLeader && inUrgency == OrderUrgency.Idle)
        {
            unitsReceivingOrders.Add(inSquad.squadLeader);
        }
        // Far as our own group goes, give each of them orders
        else
        {
            unitsReceivingOrders.AddRange(inSquad.myRoster);
        }

        GivePatrolOrdersToSquad(unitsReceivingOrders, inPatrolParameters, inUrgency);
    }
    public static void GivePatrolOrdersToSquad(List<Char_Data> unitsReceivingOrders, PatrolParameters inPatrolParameters, OrderUrgency inUrgency)
    {
        if (inPatrolParameters == null || inPatrolParameters.myPatrolPaths.Count == 0) return;

        // Determine which route we are taking if leader patrol ONLY
        PatrolPath conFirmedPath = null;
        // With FollowLeader every receiver shares one random path; otherwise each picks its own.
        if (inPatrolParameters.FollowLeader) conFirmedPath = inPatrolParameters.myPatrolPaths.RandomElement();

        // Give orders to each character
        for (int i = 0; i < unitsReceivingOrders.Count; i++)
        {
            if (unitsReceivingOrders[i].ReturnMyCombatant())
            {
                PatrolPath inPath = conFirmedPath ?? (inPatrolParameters.myPatrolPaths.RandomElement());
                // Paths with no points are skipped, which leaves that character's existing orders
                // untouched.
                if (inPath.AllPathPoints.Count == 0) continue;
                unitsReceivingOrders[i].ReturnMyCombatant().wanderingDisabled = inPatrolParameters.NeverWander;
                unitsReceivingOrders[i].ReturnMyCombatant().ClearAndGiveOrders(InterpretOrdersFromPatrolPath(unitsReceivingOrders[i].ReturnMyCombatant(), inPath, inUrgency, true), inUrgency);
                // ClearAndGiveOrders replaces the queue, and this applies icons, start-up and
                // pursuit for it.
                CementOrders(unitsReceivingOrders[i].ReturnMyCombatant(), inUrgency);
            }
        }
    }

    /// <summary>
    /// 9/2021, telling squadmates to follow the leader instead of telling our leader to follow its squadmates
    /// </summary>
    /// <param name="inSquad"></param>
    public static void CallSquadmates(Squad_Main inSquad, bool cancelExistingOrders)
    {
        // Without a leader there is nothing to follow.
        if (inSquad == null || inSquad.squadLeader == null) return;
        List<Combatant_Base> squadmates = inSquad.ReturnSquadmateSprites(inSquad.squadLeader.ReturnMyCombatant());
        Combatant_Base leader = inSquad.squadLeader.ReturnMyCombatant();

        // Issued as persistent Combat orders, so ReturnTargetOrderComplete never completes them on
        // range alone, and they loop when they do complete.
        IssueOrder(squadmates, cancelExistingOrders, Orders_Manager.OrderTypes.Target, OrderContext.Follow, // Follow leader
                                                    Orders_Manager.OrderUrgency.Combat, // look out for combat stuff
                                                    Orders_Manager.OrderSource.Player, // it was a player calling this func
                                                    leader.myTransform.position, Vector3.forward, // ignore facing
                                                    leader, leader.myRoom, // need squadleader as a target (person, object) // this is the room of the leader, naturally
                                                    true, loopingOrders: true); // make non transferrable, and they will loop follow
    }

    /// <summary>
    /// Clear move orders for character of a certain urgency, usually performed when telling a character to look at something after receiving orders, since it may assume that the talk facing should be persistent, details unknown. It could have been during the Isaac/Cat battle
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    public static void ClearMoveOrders(Combatant_Base inChar, OrderUrgency inUrgency, bool ignorePermaOrders)
    {
        ClearMoveOrders(inChar, inUrgency, ignorePermaOrders, OrderContext.Any);
    }
    public static void ClearMoveOrders(Combatant_Base inChar, OrderUrgency inUrgency, bool ignorePermaOrders, OrderContext checkContext)
    {
        List<UnitOrder> removeOrders = new List<UnitOrder>();
        foreach (UnitOrder i in inChar.myOrders[inUrgency])
        {
            if (i.myType == OrderTypes.Move)
            {
                if (!ignorePermaOrders || !i.persistent && !i.repeating)
                {
                    if (checkContext == OrderContext.Any || i.myContext == checkContext)
                    {
                        removeOrders.Add(i);
                    }
                }
            }
        }
        // Each pass removes the matched order, going through OrderComplete when it is the front
        // of the queue; clearing persistent and repeating first keeps a looping front order from
        // being re-added at the end.
        while (removeOrders.Count > 0)
        {
            removeOrders[0].persistent = removeOrders[0].repeating = false;
            if (inChar.myOrders[inUrgency][0] == removeOrders[0]) OrderComplete(inChar, inUrgency);
            else inChar.myOrders[inUrgency].Remove(removeOrders[0]);
            removeOrders.RemoveAt(0);
        }
    }
    /// <summary>
    /// Same as above but only for orders positioned in this area
    /// </summary>
    /// <param name="inChar"></param>
    /// <param name="inUrgency"></param>
    /// <param name="b"></param>
    public static void ClearMoveOrders_InArea (Combatant_Base inChar, OrderUrgency inUrgency, Bounds b, bool ignorePermaOrders)
    {
        List<UnitOrder> removeOrders = new List<UnitOrder>();
        foreach (UnitOrder i in inChar.myOrders[inUrgency])
        {
            if (i.myType == OrderTypes.Move)
            {
                if (!ignorePermaOrders || !i.persistent && !i.repeating)
                {
                    if (b.Contains(i.orderWaypoint.myPoint))
                    {
                        removeOrders.Add(i);
                    }
                }
            }
        }
        // Each pass removes the matched order, going through OrderComplete when it is the front
        // of the queue; clearing persistent and repeating first keeps a looping front order from
        // being re-added at the end.
        while (removeOrders.Count > 0)
        {
            removeOrders[0].persistent = removeOrders[0].repeating = false;
            if (inChar.myOrders[inUrgency][0] == removeOrders[0]) OrderComplete(inChar, inUrgency);
            else inChar.myOrders[inUrgency].Remove(removeOrders[0]);
            removeOrders.RemoveAt(0);
        }
    }
    #endregion
}
