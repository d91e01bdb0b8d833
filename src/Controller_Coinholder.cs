/*
 * Steers a coinholder: each run it faces world back and up, and when the pulse timer reports a
 * double pulse or no waypoints remain it plans a path to the node furthest from the player's
 * closest node.
 */
using UnityEngine;

public class Controller_Coinholder : Controller_Automaton
{
    public override void Init()
    {
        base.Init();
    }
    public override void RunController()
    {
        base.RunController();
        // Checked again after base.RunController, so a cancel also skips the facing and pathing
        // below.
        if (CheckCancelRunControls()) { return; }

        myAutomaton.myAnimator.SetFacingGoal(-Vector3.forward);
        myAutomaton.myAnimator.myUp = Vector3.up;

        if (!IsPulseTimeDouble() && myOwner.myWaypoints.Count > 0) { return; }

        StartNewPath();
    }
    void StartNewPath()
    {
        myOwner.AssignClosestNode();
        Path_Node goal = null;
        if (PlayerOne && PlayerOne.AssignClosestNode()) { goal = PlayerOne.myClosestNode.ReturnFurthestConnectedNode(); }

        if (goal)
        {
            // Re-plans only when there are no waypoints, or when PriteVan.CheckInRange does not
            // place the final waypoint within 1 of the goal.
            if (myOwner.myWaypoints.Count == 0 || !PriteVan.CheckInRange(myOwner.myWaypoints[myOwner.myWaypoints.Count - 1].myPoint, goal.Position, 1))
            {
                Pathfind_Main.CheckForSimplePath(myOwner, myOwner.ReturnClosestNode(), goal);
                Pathfind_Main.ClearWaypointRedundancy(myOwner);
            }
        }
    }
}
