using UnityEngine;

public class Vehicle_Modules
{
	/// <summary>
	/// True when the exit check should be skipped: off-pulse, outside the viewed room, or still on
	/// a door path.
	/// </summary>
	static bool ReturnStandardFail(Controller_NPC C)
	{ return (!C.IsPulseTime() || C.myCombatant.myRoom != Cam_Main.currentRoom || C.myCombatant.AmDoorPath_Inside()); }

	static bool ReturnAwake(Controller_NPC C)
	{ return (C.myKillTarget || C.myAlertStatus != AI_Wakeup.AlertStatus.Unaware); }

	/// <summary>
	/// Any foe within 7 units counts as near.
	/// </summary>
	static bool ReturnNear(Controller_NPC C)
	{ return Combat_Manager.ReturnAnyTarget(C.myCombatant, C.myCombatant.myTransform.position, 7f, Combat_Manager.TargetType.Foe, null); }

	/// <summary>
	/// Leaves the vehicle if enemies are nearby - use in sniper housing
	/// </summary>
	public static void V_Exit_EnemyNear(Controller_NPC C)
	{
		// With no combatant or vehicle the rule has nothing to act on, so it removes itself for
		// good.
		if (!C.myCombatant || !C.myCombatant.currentVehicle)
		{
			C.RemoveModule(V_Exit_EnemyNear);
			return;
		}

		if (ReturnStandardFail(C))
			return;

		if (!ReturnAwake(C) && !ReturnNear(C))
			return;

		// Each exit rule removes itself after starting the exit, so it fires at most once.
		C.myCombatant.currentVehicle.Leave_Start(C.myCombatant);
		C.RemoveModule(V_Exit_EnemyNear);
	}

	/// <summary>
	/// Leaves the vehicle if the npc gets awoken or hunts down its target - use for a wander or a proj launcher
	/// </summary>
	public static void V_Exit_Awake(Controller_NPC C)
	{
		if (!C.myCombatant || !C.myCombatant.currentVehicle)
		{
			C.RemoveModule(V_Exit_Awake);
			return;
		}

		if (ReturnStandardFail(C))
			return;

		if (!ReturnAwake(C))
			return;

		C.myCombatant.currentVehicle.Leave_Start(C.myCombatant);
		C.RemoveModule(V_Exit_Awake);
	}

	/// <summary>
	/// Leaves the vehicle as soon as the NPC is in the viewed room - use for proj launcher
	/// </summary>
	public static void V_Exit_ASAP(Controller_NPC C)
	{
		if (!C.myCombatant || !C.myCombatant.currentVehicle)
		{
			C.RemoveModule(V_Exit_ASAP);
			return;
		}

		if (ReturnStandardFail(C))
			return;

		C.myCombatant.currentVehicle.Leave_Start(C.myCombatant);
		C.RemoveModule(V_Exit_ASAP);
	}

	/// <summary>
	/// Leaves the vehicle if no enemies are in the same room - use for wander or horse
	/// </summary>
	public static void V_Exit_EnemiesGone(Controller_NPC C)
	{
		if (!C.myCombatant || !C.myCombatant.currentVehicle)
		{ C.RemoveModule(V_Exit_EnemiesGone); return; }

		if (ReturnStandardFail(C))
			return;

		if (C.myCombatant.myRoom.EnemiesPresent)
			return;

		C.myCombatant.currentVehicle.Leave_Start(C.myCombatant);
		C.RemoveModule(V_Exit_EnemiesGone);
	}

	public static void V_Exit_HaveWaypoints(Controller_NPC C)
	{
		if (!C.myCombatant || !C.myCombatant.currentVehicle)
		{ C.RemoveModule(V_Exit_HaveWaypoints); return; }

		// Unlike the other rules, this one ignores pulse and room, exiting as soon as any waypoint
		// exists.
		if (C.myCombatant.myWaypoints.Count == 0)
			return;

		C.myCombatant.currentVehicle.Leave_Start(C.myCombatant);
		C.RemoveModule(V_Exit_HaveWaypoints);
	}
}
