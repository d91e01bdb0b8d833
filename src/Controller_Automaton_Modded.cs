/*
 * Exposes the inherited phase counter and its own protected phase as read-only properties.
 */
using UnityEngine;


public class Controller_Automaton_Modded : Controller_Automaton
{
	public int PhaseCounter { get { return phaseCounter; } }
	protected int myPhase_Modded;
	public int Phase { get { return myPhase_Modded; } }
}
