/*
 * Pulls characters standing in its trigger volume into the owning entrance, or pushes them out
 * while the door is busy with them. Init marks the entrance as having a grabber and registers an
 * unskippable exit path. TriggerStay makes the enter-or-eject choice on every physics step.
 * TriggerExit finishes leaving for characters that walk out of the volume.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class Entrance_Grabber : Entrance_Peripheral
{
    protected override void Init()
    {
        base.Init();

        // Base Init leaves myEntrance null and disables this component when no entrance is found,
        // so the entrance flags are skipped.
        if (!myEntrance)
            return;

        myEntrance.HaveGrabber = true;
        myEntrance.RegisterUnskippableExitPath();
    }

    public override void TriggerEnter(Combatant_Base inCombatant)
    {
    }

    public override void TriggerStay(Combatant_Base inCombatant)
    {
        // Only characters in the Base state and in the entrance's room are handled, so busy
        // characters and characters from other rooms are ignored.
        if (!inCombatant || inCombatant.myState != StateList.Base || inCombatant.myRoom != myEntrance.myRoom)
            return;

        // Entry needs an empty exit queue, an entrance that is not closed, and a character not
        // already inbound. The character must also have no waypoints or be approaching on a door
        // path. If it cannot use the entrance or the exit queue is busy, the else branch runs
        // instead.
        if (inCombatant.CanUseAnEntrance(false, ReturnIgnoreCutscenes(), false, myEntrance) && myEntrance.ReturnExitQueueEmpty(true, true))
        {
            if (myEntrance.ReturnCanBeEntered(inCombatant)
                && myEntrance.ReturnCharacterCanEnterMe(inCombatant)
                && myEntrance.myDoorStatus != Entrance_Base.DoorStatus.Closed
                && !myEntrance.InboundCharacters.Contains(inCombatant)
                && (inCombatant.myWaypoints.Count == 0 || inCombatant.AmDoorPath_Approaching()))
                myEntrance.Enter_Start(inCombatant);
        }

        else if (myEntrance.doorOpenTime >= 0f
            || myEntrance.OutboundCharacters.Count > 0)
        {
            // Runs while the door is open (doorOpenTime is 0 or more) or someone is leaving. It
            // ejects the character unless it is already in the outbound list, so nobody is forced
            // out twice.
            if (!myEntrance.OutboundCharacters.Contains(inCombatant))
                myEntrance.ForceCharacterExit(inCombatant);
        }
    }

    public override void TriggerExit(Combatant_Base inCombatant)
    {
        // Finishes leaving only for characters assigned to this entrance who are no longer on the
        // inside part of the door path.
        if (!inCombatant || inCombatant.AmDoorPath_Inside() || inCombatant.currentEntrance != myEntrance)
            return;

        myEntrance.Leave_Done(inCombatant);
    }
}
