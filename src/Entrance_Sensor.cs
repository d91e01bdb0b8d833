/*
 * Proximity trigger that makes approaching characters intangible and asks the entrance to open
 * while they stay near. Tangibility is restored when they leave. Characters already using an
 * entrance, or unable to use this one, are ignored on enter and on stay.
 */
using UnityEngine;
using UnityEngine.UI;

internal class Entrance_Sensor : Entrance_Peripheral
{
    private bool FailCheck(Combatant_Base inCombatant)
    {
        return inCombatant == false || inCombatant.currentEntrance == true || !inCombatant.CanUseAnEntrance(false, ReturnIgnoreCutscenes(), true, myEntrance);
    }

    public override void TriggerEnter(Combatant_Base inCombatant)
    {
        if (FailCheck(inCombatant))
            return;

        myEntrance.CharacterNearDoor_SetIntangible(inCombatant, true);
    }

    public override void TriggerStay(Combatant_Base inCombatant)
    {
        if (FailCheck(inCombatant))
            return;

        myEntrance.CharacterNearDoor_AttemptOpen(inCombatant);

        // Re-applies intangibility only on double pulse ticks, and only while the character steers
        // or moves. Steering direction plus velocity must have a squared length above 0.01,
        // meaning a combined length above 0.1.
        if (inCombatant.myController.IsPulseTimeDouble())
        {
            if ((inCombatant.calculatedDirection + inCombatant.myRigidbody.velocity).sqrMagnitude > 0.01f)
                myEntrance.CharacterNearDoor_SetIntangible(inCombatant, true);
        }
    }

    public override void TriggerExit(Combatant_Base inCombatant)
    {
        // A character now inside this entrance is left alone, because the entrance manages its
        // tangibility.
        if (!inCombatant || inCombatant.currentEntrance == myEntrance)
            return;

        myEntrance.CharacterNearDoor_SetIntangible(inCombatant, false);
    }
}
