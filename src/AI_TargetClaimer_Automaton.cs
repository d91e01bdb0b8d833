/*
 * Allows effectively unlimited melee attackers, capped at 99999.
 */
using UnityEngine;

public class AI_TargetClaimer_Automaton : AI_TargetClaimer
{
	protected override int ReturnAllowedMeleeAttackerCount()
	{
		return 99999;
	}
}
