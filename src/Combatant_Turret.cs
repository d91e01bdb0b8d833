/*
 * Adapts the shared combatant behaviour to a stationary turret. Init links the turret animator,
 * makes the rigidbody kinematic and gives the eye its own material. Each Update_Default runs the
 * controller, fades the eye colour and ends a stun once its timer has passed. Sprinting, emotes,
 * ragdoll, floating and execution are overridden to do nothing or return false. Attacks fall back
 * to one unarmed item in slot 0, which is parented to the animator's focal point.
 */
using System;
using UnityEngine;

public class Combatant_Turret : Combatant_Base {
	/// <summary>
	/// Scaled scene time at which the last stun began. It stays -1 until ApplyStun first sets it.
	/// </summary>
	[HideInInspector]
	public float frame_Stunned = -1f;
	[HideInInspector]
	public Turret_AnimController myAnimator_Turret;

	/// <summary>
	/// Eye material whose _LightColor TurretEyeColor fades. It stays null if no eye material has
	/// that property, and then no fade happens.
	/// </summary>
	private Material myEyeMaterial;

	public override void Init(Char_Data inData, Room_Main inRoom, AnimController_Base inAnim)
	{
		// Both fields are set before base.Init runs, so any setup in the base that reads them
		// already has them.
		myType_Turret = this;
		myAnimator_Turret = inAnim as Turret_AnimController;
		base.Init(inData, inRoom, inAnim);
		myRigidbody.isKinematic = true;
		// Renderer.sharedMaterials returns a copy of the array, so the swapped entry only takes
		// effect once the array is assigned back below. Only the first material with _LightColor
		// is replaced.
		Material[] sharedMaterials = myAnimator_Turret.myEye.GetComponent<Renderer>().sharedMaterials;
		for (int i = 0; i < sharedMaterials.Length; i++)
		{
			if (sharedMaterials[i].HasProperty("_LightColor"))
			{
				sharedMaterials[i] = Effects_ObjectVisuals.ReturnMaterialCloned(sharedMaterials[i]);
				myEyeMaterial = sharedMaterials[i];
				break;
			}
		}
		myAnimator_Turret.myEye.GetComponent<Renderer>().sharedMaterials = sharedMaterials;
	}

	public override void Update_Default()
	{
		if (myController != null)
		{
			myController.RunController();
		}
		TurretEyeColor();
		// The stun is ended here rather than in ApplyStun. Once
		// PriteVan.ScaledTimerFrameNotReached stops returning true for frame_Stunned with 60, the
		// turret goes back to Base.
		if (myState == StateList.Stun && !PriteVan.ScaledTimerFrameNotReached(frame_Stunned, 60f))
		{
			SetState(StateList.Base);
		}
	}

	private void OnCollisionEnter(Collision inCollision)
	{
	}

	private void OnCollisionStay(Collision inCollision)
	{
	}

	private void OnCollisionExit(Collision inCollision)
	{
		amTouchingFloor = true;
	}

	public override bool BeginSprint(bool lockSprint)
	{
		return false;
	}

	public override void CancelSprint(bool ignoreLock)
	{
	}

	protected override bool PlayAsEmote(AnimationClip inEmote, bool fadeIntoEmote, bool checkInValidState, bool skipInCutscene)
	{
		return false;
	}

	public void TurretEyeColor()
	{
		// Each call closes 0.2 × timeScaled of the remaining gap. In Base state the target is the
		// controller's alert colour, otherwise dark grey. At timeScaled 1, a channel moving from 0
		// to 1 reads 0.2, then 0.36, then 0.488. This only runs while the camera's current room is
		// this turret's room.
		if (myRoom == Cam_Main.currentRoom && myController != null && myController.AmType_Turret() && myEyeMaterial != null)
		{
			myEyeMaterial.SetColor("_LightColor", Color.Lerp(myEyeMaterial.GetColor("_LightColor"), (myState == StateList.Base) ? myController.myType_Turret.myAlertColor : new Color(0.2f, 0.2f, 0.2f), 0.2f * Game_Manager.timeScaled));
		}
	}

	public override void ApplyUnarmed()
	{
		if (myUnarmed[0] != null)
		{
			UnityEngine.Object.Destroy(myUnarmed[0].gameObject);
		}
		// The old slot-0 item is destroyed first, so repeated calls keep a single unarmed item.
		// The new item loses its rigidbody, and both the item and its animator are disabled.
		myUnarmed[0] = Item_Held.CreateHeld(myData.myUnarmed, myTransform.position, myTransform.rotation);
		UnityEngine.Object.Destroy(myUnarmed[0].myRigidbody);
		myUnarmed[0].myOwner = this;
		SetUnarmedPlacement(0);
		myUnarmed[0].enabled = (myUnarmed[0].myAnimator.enabled = false);
		Item_Held obj = myUnarmed[0];
		obj.name = obj.name + "_" + name + "_" + 0;
	}

	public override void SetUnarmedPlacement(int inSlot)
	{
		myUnarmed[inSlot].myTransform.parent = myAnimator.ReturnFocalPoint();
	}

	public override float MyHealth
	{
		get
		{
			return myData.MyHealth;
		}
	}
	
	public override Weapon_Stats ReturnUsedWeapon(int inHand)
	{
		if (AmHoldItem(inHand))
		{
			return myItemsHeld[inHand].myStats;
		}
		// Any hand without a held item falls back to the slot-0 unarmed weapon.
		return myUnarmed[0].myStats;
	}

	public override bool ReloadWeapon(Item_Ranged inRanged)
	{
		
		inRanged.ResetAmmo();
		return true;
	}

	public override float ReturnSpotEnemyAngle()
	{
		if (myController.myAlertStatus != AI_Wakeup.AlertStatus.Combat)
		{
			return 0.9f;
		}
		return 0.75f;
	}

	public override bool ApplyRagdoll(bool canDuringCutscene)
	{
		return false;
	}

	public override void ApplyFloating(bool inFloating)
	{
	}

	public override bool AttemptDizzyChance(float inDizzyChance, ModelParts inPartHit, bool inAutoStun, bool inCrit)
	{
		if (Stats_Manager.HaveTrait(this, TraitList.NoPain))
		{
			return false;
		}
		// The chance argument is ignored: unless the NoPain trait is present, every call stuns.
		ApplyStun(inPartHit, inCrit);
		return true;
	}

	public override void ApplyStun(ModelParts inPartHit, bool inCrit = false, StunAction inAction = StunAction.NONE)
	{
		SetState(StateList.Stun);
		frame_Stunned = Game_Manager.timeInSceneScaled;
	}

	public override void CondemnMe(Target_Object inKiller, KillSource inSource, bool amHeadshot)
	{
		base.CondemnMe(inKiller, inSource, amHeadshot);
		KillMe();
	}

	public override void KillMe(Target_Object inKiller, KillSource inSource)
	{
		base.KillMe(inKiller, inSource);
	}

	public override void DeSpawn()
	{
		if (AmHoldItem(0))
		{
			ReturnUsedWeapon(0).LinkedHeld.DeSpawn();
		}
		base.DeSpawn();
	}

	public override bool HaveEnemiesInRoom()
	{
		// True when the room reports any combat faction present; no side is checked.
		return myRoom.ReturnTotalCombatFactionsPresent() > 0;
	}

	public override bool CanBeExecuted(Target_Object inAttacker)
	{
		return false;
	}
}
