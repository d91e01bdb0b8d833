/*
 * Aims and fires a turret combatant while its owner is in the base state. Each run updates sight
 * and alert state, sets the aim point and attacks once the pivot faces it. Without a visible
 * target it sweeps sideways around a stored point ten units out, switching sides whenever the
 * pivot nearly reaches the swept aim. Alert changes set a status color, play sounds and tell the
 * room whether this faction is present.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Controller_Turret : Controller_Simple
{
	/// <summary>
	/// Side of the sweep offset, +1 or -1; it is flipped each time the pivot reaches the current
	/// sweep aim.
	/// </summary>
	protected int ReverseScanMult = 1;
	[HideInInspector]
	public Color myAlertColor = Color.black;
	Vector3 turretAimAt;

	public override void Init()
	{
		base.Init();
		myType_Turret = this;
	}

	public override void SetConnection(Combatant_Base inCombatant)
	{
		base.SetConnection(inCombatant);
		// Starts the sweep centred ten units straight ahead of the combatant.
		SetTurretAimAtLocation(myCombatant.myTransform.position + myCombatant.myTransform.forward * 10);
	}

	public override void RunController()
	{
		if (CheckCancelRunControls())
			return;

		if (myOwner.myState == StateList.Base)
		{
			RunTargetting();

			RunControls_Attacks();

			Debug.DrawRay(myCombatant.myAnimator.ReturnPivotPoint().position, myCombatant.aim_Final - myCombatant.myAnimator.ReturnPivotPoint().position);
		}
	}

	public override bool AmType_Turret() 
	{
		return true;
	}

	protected override void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
	{
		base.SetAlertStatusLocal(inStatus);

		if (inStatus == AI_Wakeup.AlertStatus.Combat)
		{
			myCombatant.PlayVoice(VoiceTypes.Laugh, 1);
			myAlertColor = Color.red;

			Audio_Manager.PlaySound("/MechanicalFoley/Mechanical Santa/Animatronic Movement", 1.2f);
			myCombatant.myRoom.UpdateFactionPresent(myCombatant, true);
		}
		else if (inStatus == AI_Wakeup.AlertStatus.Hunting)
		{
			// Holds the angry voice until 60 scaled frames have passed since the combatant was
			// born.
			if (PriteVan.ScaledTimerFrameReached(myCombatant.myFrame_Born, 60))
				myCombatant.PlayVoice(VoiceTypes.Angry, 1);
			
			myAlertColor = Color.yellow;
			myCombatant.myRoom.UpdateFactionPresent(myCombatant, false);
		}
		else
		{
			myAlertColor = Color.green;
			myCombatant.myRoom.UpdateFactionPresent(myCombatant, false);
		}
	}

	void RunTargetting()
	{
		// Sight checks run on pulse frames, and also on the opposite pulse while the camera views
		// this room, so they run twice as often there.
		if (IsPulseTime() || (Cam_Main.currentRoom == myCombatant.myRoom && IsPulseTimeOpposite()))
		{
			if (AI_Wakeup.ReturnCanWakeUp(myCombatant))
				if (myAlertStatus != AI_Wakeup.AlertStatus.Unaware)
					AI_Wakeup.CheckWakeup_Sight(myCombatant, myCombatant.myRoom.ViewDistance * 3);
			
			SetCanSeeTarget();

			// Releases the claimed target once it is out of sight and 120 scaled frames have
			// passed since it was last seen.
			if (myKillTarget)
				if (!targetInSights && !PriteVan.ScaledTimerFrameNotReached(myFrame_LastSawTarget, 120))
					AI_TargetClaimer.UnclaimMyTarget(this);
		}


		// Losing the target in combat drops to hunting and centres the sweep on the last seen
		// spot; after 600 frames the sweep resets forward, and the -1 makes that reset happen
		// once.
		if (!myKillTarget && myAlertStatus == AI_Wakeup.AlertStatus.Combat)
		{
			SetAlertStatus(this, AI_Wakeup.AlertStatus.Hunting);
			SetTurretAimAtLocation(targetLastLocation);
		}
		else if (!myKillTarget && myAlertStatus == AI_Wakeup.AlertStatus.Hunting && myFrame_LastSawTarget != -1 && !PriteVan.ScaledTimerFrameNotReached(myFrame_LastSawTarget, 600))
		{
			myFrame_LastSawTarget = -1;
			SetTurretAimAtLocation(myCombatant.myTransform.forward * 10 + myCombatant.myTransform.position); //Reset To Forward
			myCombatant.PlayVoice(VoiceTypes.Cheer, 1);
		}

		Vector3 vec3_AimLocation;

		// A visible target is aimed at directly; an alert turret keeps its aim and flips sides
		// only when the pivot is within about 11 degrees (dot 0.98); an unaware one aims at the
		// flattened sweep point.
		if (myKillTarget && targetInSights)
		{
			myCombatant.aim_Intended = myKillTarget.ReturnAimPoint_Default().position;
		}
		else if (myAlertStatus != AI_Wakeup.AlertStatus.Unaware)
		{
			Vector3 basis_Forward = myCombatant.myAnimator.ReturnPivotPoint().forward;
			Vector3 vec3_PathingForward = myCombatant.aim_Final - myCombatant.myAnimator.ReturnPivotPoint().position;
			if (Vector3.Dot(basis_Forward, vec3_PathingForward.normalized) >= 0.98)
			{
				ReverseScanMult *= -1;
				SetTurretAimAtLocation(turretAimAt);
			}
		}
		else
		{
			myCombatant.aim_Intended = PriteVan.ReturnVectorNoY(turretAimAt) + ReturnPivotBoostToAim() + Vector3.up * myCombatant.Position.y;
		}

		// Aim is applied at once, with no smoothing between frames.
		myCombatant.aim_FinalLastFrame = myCombatant.aim_Final = vec3_AimLocation = myCombatant.aim_Intended;
		
		Debug.DrawRay(targetLastLocation, Vector3.up, Color.blue);
		Debug.DrawRay(turretAimAt, Vector3.up, Color.cyan);
	}

	void SetTurretAimAtLocation(Vector3 inLoc)
	{
		// Normalizing keeps the sweep centre ten units away, so a point 40 units ahead becomes one
		// 10 units ahead.
		turretAimAt = myCombatant.myTransform.position + (inLoc - myCombatant.myTransform.position).normalized * 10;
		Debug.DrawRay(turretAimAt, Vector3.up * 2, Color.cyan, 5f);

		// Offsets sideways along a perpendicular to the direction, 4 units if wandering is
		// disabled and 13 otherwise.
		myCombatant.aim_Intended = turretAimAt
			+ Vector3.Cross((turretAimAt - myCombatant.myTransform.position) / 10, myCombatant.myTransform.up) * (myCombatant.wanderingDisabled ? 4f : 13f) * ReverseScanMult
			+ ReturnPivotBoostToAim();
		
		Audio_Manager.PlaySound("/MechanicalFoley/Mechanical Santa/Animatronic Movement", myCombatant, 0.3f);
	}

	/// <summary>
	/// Lifts aims by the pivot's height above the parent point; pivot y 1.5 and parent y 0.5 give 1
	/// unit.
	/// </summary>
	Vector3 ReturnPivotBoostToAim()
	{ return myCombatant.myTransform.up * (myCombatant.myAnimator.ReturnPivotPoint().localPosition.y - myCombatant.myAnimator.ReturnParentPoint().localPosition.y); }

	protected override void RunControls_Attacks()
	{
		if (myKillTarget && !myKillTarget.ReturnAppearDeadAndInert())
		{
			// Fires only within 5 degrees of the final aim, so a turret still turning holds fire.
			if (Vector3.Angle(myCombatant.myAnimator.ReturnPivotPoint().forward, myCombatant.aim_Final - myCombatant.myAnimator.ReturnPivotPoint().position) < 5f)
			{
				Combat_Manager.EngageAttack(myCombatant);
			}
		}
	}
}
