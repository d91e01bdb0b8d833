/*
 * An animated area that admits only characters of the listed factions and drives the animator's
 * Occupied flag from whether any such occupant is inside.
 */
using System.Collections.Generic;
using UnityEngine;

public class Event_Area_AnimToggle : Event_Area {
    [Header("  ANIMATOR TOGGLE  ")]
    [Space (30)]
    public List<Factions> Factions = new List<Factions>();
    public Animator myAnimator;

    public override void UpdateOccupation () {
        base.UpdateOccupation();
        // Runs after every add and remove, so the flag follows the occupant count.
        myAnimator.SetBool("Occupied", AmOccupied);
    }

    protected override bool CheckOccupantValid(Mobile_Object inOccupant) {
        // With an empty Factions list no occupant is accepted, and the animator stays unoccupied.
        return base.CheckOccupantValid(inOccupant) && inOccupant.tag == "Character" && Factions.Contains((inOccupant as Target_Object).myFaction);
    }

    void Event_PastStop() {
    }
}
