using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modded vehicle. Its seats hand it their occupant and driver card, and the active card sets its
/// animators' parameters every frame and on each hit, loss, death and sensed target.
/// </summary>
public class Vessel_Modded : Mobile_Object
{
	public static LayerMask collisionLayers = -1;

	public DriverCard DriverDefault;
	public Seat[] LinkedSeats = new Seat[] { };
	public Animator[] LinkedAnimators = new Animator[] { };
	public Transform PlayerUserFocalPoint;
	public float FloorCheckDistance = 0.5f;

	public Combatant_Base CurrentUser { get; private set; }
	public Target_Object CurrentTarget { get; private set; }
	public bool TouchingFloor { get; private set; }
	public float CurrentSpeed { get; private set; }
	public int CurrentWPIndex { get; set; }
	Dictionary<Animator, DriverCard.ParamsByName> myAnimators = new Dictionary<Animator, DriverCard.ParamsByName>();

	/// <summary>
	/// A settled occupant's card wins over the vessel's own default card.
	/// </summary>
	public DriverCard ActiveDriver
	{
		get
		{
			foreach (Seat seat in LinkedSeats)
			{
				if (seat && seat.CurrentDriver != null) { return seat.CurrentDriver; }
			}
			return DriverDefault;
		}
	}

	public static void Init_SetCollisionLayer()
	{
		collisionLayers = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainInvis")) | (1 << LayerMask.NameToLayer("TerrainObstacle"));
	}

	void Start()
	{
		Init_MobileObject();
		foreach (Seat seat in LinkedSeats)
		{
			if (seat) { seat.LinkedVessel = this; }
		}
		foreach (Interactive_Target part in GetComponentsInChildren<Interactive_Target>())
		{
			part.LinkedVessel = this;
		}
		foreach (Animator anim in LinkedAnimators)
		{
			if (anim) { myAnimators[anim] = new DriverCard.ParamsByName(anim); }
		}
	}

	void Update()
	{
		Update_MobileObject();
		CurrentSpeed = Time.deltaTime > 0 ? Vector3.Distance(myPosition, prevPosition) / Time.deltaTime : 0;
		TouchingFloor = Physics.Raycast(myPosition + Vector3.up * 0.1f, Vector3.down, FloorCheckDistance + 0.1f, collisionLayers);

		DriverCard driver = ActiveDriver;
		if (driver == null) { return; }
		driver.RunDriver(this, CurrentTarget, null, CurrentUser ? CurrentUser.myTransform.forward : myTransform.forward, myAnimators, CurrentUser);
	}

	public void UserEntersLinkedSeat(Combatant_Base inUser)
	{
		CurrentUser = inUser;
	}
	public void UserLeavesLinkedSeat(Combatant_Base inUser)
	{
		if (CurrentUser == inUser) { CurrentUser = null; }
	}

	/// <summary>
	/// Every sensed character fires SensorAny; the others fire only for an enemy of the user, the
	/// current target, player one and the player's squad.
	/// </summary>
	public void SensedTarget(Target_Object inTarget)
	{
		DriverCard driver = ActiveDriver;
		if (driver == null || !inTarget) { return; }

		driver.SensedAny(inTarget, myAnimators);
		if (CurrentUser && Combat_Manager.FactionIsAttackable(CurrentUser, inTarget))
		{
			CurrentTarget = inTarget;
			driver.SensedEnemy(inTarget, myAnimators);
		}
		if (inTarget == CurrentTarget) { driver.SensedTarget(inTarget, myAnimators); }
		if (inTarget == Controller_Base.PlayerOne) { driver.SensedPlayer(inTarget, myAnimators); }
		if (Squad_Main.AmPlayerSquad(inTarget.MySquad)) { driver.SensedPlayerSquad(inTarget, myAnimators); }
	}
	public void TookAHit(Target_Object inAttacker)
	{
		ActiveDriver?.TookAHit(inAttacker, myAnimators);
	}
	public void StoppedAHit(Target_Object inAttacker)
	{
		ActiveDriver?.StoppedAHit(inAttacker, myAnimators);
	}
	public void LostCorpus(Target_Object inAttacker)
	{
		ActiveDriver?.LostCorpus(inAttacker, myAnimators);
	}
	public void Died(Target_Object inAttacker)
	{
		ActiveDriver?.Died(inAttacker, myAnimators);
	}
}
