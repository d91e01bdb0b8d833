/*
 * Automaton variant holding a default driver card, a seat and animators, with its angular-velocity
 * refresh left empty.
 */
using UnityEngine;

public class Automaton_Modded : Automaton_Base
{
	public DriverCard DriverDefault;
	public Seat LinkedSeat;
	public Animator[] LinkedAnimators = new Animator[] { };

	public override void RefreshAngularVelocity()
	{
	}
}
