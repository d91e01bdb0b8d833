/*
 * In state 2, an empty smash vehicle with no cutscene running sets the smasher inactive, which
 * moves it to state 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Unique_Smasher : Toggleable_Stated
{
	public List<Interactive_Target> myPillars = new List<Interactive_Target>();

	[Space(10f)]
	public Event_Area mySmashZone;

	public StatCard_Chatter WarningChatter;

	public Vehicle_Base mySmashVehicle;

	protected override void UpdateFunction()
	{
		if (myState == 2 && !(bool)mySmashVehicle.myOccupant && !(bool)Cutscene.Cutscene_Instance.currentCutscene)
		{
			SetState(inActive: false);
		}
	}
}
