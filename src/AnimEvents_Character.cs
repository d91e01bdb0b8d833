/*
 * Character variant of the animation-event base, adding a protected combatant reference for its
 * subclasses.
 */
using UnityEngine;

public class AnimEvents_Character : AnimEvents_Base
{
    protected Combatant_Base myCombatant;
}
