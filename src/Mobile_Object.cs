/*
 * Extends World_Object with per-frame position tracking, event-area cleanup, quest respawning and
 * rigidbody freeze and tangibility controls. Subclasses call Init_MobileObject (or the
 * no-rigidbody variant) once, then Update_MobileObject every frame, which keeps prevPosition one
 * frame behind myPosition. Assigning a RespawnInfo marks the object as a quest object, and
 * CheckAndAttemptRespawn then returns it to the stored point, rotation and room. Despawning and
 * disabling both empty myOccupiedAreas through the areas themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SubClass;

/// <summary>
/// Where a quest object goes back to: position, rotation and owning room, captured when the object
/// is assigned as a quest object.
/// </summary>
public class RespawnInfo
{
	public Vector3 myPoint;
	public Quaternion myRotation;
	public Room_Main myRoom;
	public RespawnInfo (Vector3 inPoint, Quaternion inRot, Room_Main inRoom)
	{
		myPoint = inPoint;
		myRotation = inRot;
		myRoom = inRoom;
	}
}

public class Mobile_Object : World_Object
{
	[HideInInspector] public List<Event_Area> myOccupiedAreas = new List<Event_Area> ();


	#region Standard

	void OnDisable ()
	{
		DisableFunction ();
	}

	#endregion
	[HideInInspector] public RespawnInfo myRespawnInfo;
	[HideInInspector] public Rigidbody myRigidbody;
	[HideInInspector] public Vector3 prevPosition;
	Boolean rigidbodyFrozen;
	/// <summary>
	/// The rigidbody is optional here, but SetFrozen and the two-argument SetTangible use
	/// myRigidbody directly, so they need one.
	/// </summary>
	protected void Init_MobileObject ()
	{
		myRigidbody = GetComponent<Rigidbody> ();
		if (myRigidbody)
			RefreshAngularVelocity ();
		Init_MobileObject_NoRigidbody ();
	}
	protected void Init_MobileObject_NoRigidbody ()
	{
		Init_WorldObject ();
	}
	public virtual void RefreshAngularVelocity ()
	{
		myRigidbody.maxAngularVelocity = 25;
		myRigidbody.angularDrag = 1;
	}
	protected void Update_MobileObject ()
	{
		prevPosition = myPosition;
		myPosition = myTransform.position;
	}

	public virtual void EnterRoom (Room_Main inRoom)
	{
		myRoom = inRoom;
	}
	public override void DeSpawn ()
	{
		UnRegisterFromEventAreas ();
		DeselectObject ();
		base.DeSpawn ();
	}
	public virtual void DisableFunction ()
	{
		UnRegisterFromEventAreas ();
	}
	public virtual void UnRegisterFromEventAreas ()
	{
		// The loop ends only when ObjectInMe_Remove takes this object out of myOccupiedAreas, so
		// each call must shrink the list.
		while (myOccupiedAreas.Count > 0)
			myOccupiedAreas [0].ObjectInMe_Remove (this);
	}
	public virtual void FallToDeath (Boolean removeFromGame)
	{
		DeSpawn ();
	}

	// Quest Respawn
	public virtual Boolean AmQuest ()
	{
		return myRespawnInfo != null;
	}
	public void QuestObject_Assign ()
	{
		QuestObject_Assign (new RespawnInfo (myTransform.position, myTransform.rotation, myRoom));
	}
	public virtual void QuestObject_Assign (RespawnInfo inInfo)
	{
		// A null argument falls back to the current position, rotation and room, the same snapshot
		// the parameterless overload takes.
		myRespawnInfo = inInfo ?? new RespawnInfo (myTransform.position, myTransform.rotation, myRoom);
		AssignQuestIcon ();
	}
	public virtual void QuestObject_Remove ()
	{
		myRespawnInfo = null;
		RemoveQuestIcon ();
	}
	public Boolean CheckAndAttemptRespawn ()
	{
		if (myRespawnInfo != null)
		{
			ReSpawn ();
			return true;
		}

		return false;
	}
	protected virtual void ReSpawn ()
	{
		// The poof plays twice: here at the old spot and, after the move, at the respawn point.
		SpawnPoof ();
		if (myRigidbody)
		{
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}
		myRespawnInfo.myRoom.GiveToRoom (this);
		myTransform.position = myRespawnInfo.myPoint;
		myTransform.rotation = myRespawnInfo.myRotation;
		SpawnPoof ();
	}
	public void SpawnPoof ()
	{
		Instantiate (Resources.Load ("Effects/Effect_ItemRespawn"), myTransform.position, Quaternion.LookRotation (Vector3.up));
		Audio_Manager.PlaySound ("/Menu Sounds/SkillUnlock", myTransform.position, 1);
	}

	public void SetTangible (Boolean inAmTangible, Boolean gravityOn)
	{
		SetTangible (inAmTangible);
		myRigidbody.useGravity = gravityOn;
	}

	// Constraints
	public virtual void SetFrozen (Boolean amFrozen)
	{
		// Frozen locks both position and rotation; unfrozen still keeps rotation locked, so this
		// method never frees rotation.
		myRigidbody.constraints = amFrozen ? RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition : RigidbodyConstraints.FreezeRotation;
		rigidbodyFrozen = amFrozen;
		myRigidbody.velocity = Vector3.zero;
	}
	public Boolean AmFrozen ()
	{
		return rigidbodyFrozen;
	}
}
