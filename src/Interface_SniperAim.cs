/*
 * Drives the telegraph for a charged sniper shot or throw: an animated object spawned in the
 * target room's debris container. A Default indicator is held between the target and the camera;
 * an Area indicator lies at the target's standing height. The NewSniper variants choose the type
 * and speed and call CreateNewSniper. CreateNewSniper ends any aim the source already has, fills
 * in the fields, and calls Init, which records this as the source's attacker aim and the target's
 * victim aim. LateUpdate tracks the target and cancels when the shot becomes invalid. After
 * ReadyToFire or CancelMe, it destroys the indicator once the animation finishes. InitSniperAim
 * must run before any indicator is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interface_SniperAim : MonoBehaviour
{
	public enum Types
	{
		Default,
		Area
	}

	/// <summary>
	/// Null until InitSniperAim runs, so CreateNewSniper throws if it is called earlier.
	/// </summary>
	private static Dictionary<Types, GameObject> PrefabsByType;

	public Transform indicatorArrow;

	/// <summary>
	/// The source's state at creation. Losing a valid attack state cancels only once the source has
	/// also left this state.
	/// </summary>
	public StateList startState;

	public Target_Object mySource;

	public Target_Object myAimTarget;

	public float playSpeed;

	public Animator myAnimator;

	/// <summary>
	/// The slot 0 weapon at Init; a different weapon in that slot cancels the aim.
	/// </summary>
	private Weapon_Stats boundWeapon;

	/// <summary>
	/// Set by ReadyToFire or CancelMe; from then on CheckDone waits for the animation to end.
	/// </summary>
	private bool checkForComplete;

	private bool amThrown;

	/// <summary>
	/// Only Area indicators whose source has the Sniper behavior drift after a moving target.
	/// </summary>
	private bool areaFollow;

	private float followSpeed = 1f;

	private Vector3 followVelocity = Vector3.zero;
	private Types myType;

	public static void InitSniperAim()
	{
		PrefabsByType = new Dictionary<Types, GameObject>
		{
			{
				Types.Default,
				Resources.Load("GUI/Sniper_Aim") as GameObject
			},
			{
				Types.Area,
				Resources.Load("GUI/Sniper_Aim_Area") as GameObject
			}
		};
	}

	public static Interface_SniperAim NewSniper(Target_Object inSource, Target_Object inTarget, Weapon_Stats inRangedStats, bool inAmGrenadeThrow)
	{
		// Weapons without heatseek whose ammo explodes get an area indicator sized by the explosion
		// range, e.g. range 12 gives scale 2.
		if (inRangedStats.Heatseek <= 0f && (bool)inRangedStats.AmmoData.myCard_Explosion)
		{
			return NewSniper_Area(inSource, inTarget, inRangedStats.AmmoData.myCard_Explosion.Range, inAmGrenadeThrow);
		}
		return NewSniper_Aim(inSource, inTarget, inAmGrenadeThrow);
	}

	public static Interface_SniperAim NewSniper_Area(Target_Object inSource, Target_Object inTarget, float inSize, bool inAmGrenadeThrow)
	{
		// Area indicators animate at half the level-based speed.
		Interface_SniperAim interface_SniperAim = CreateNewSniper(inSource, inTarget, ReturnSpeedMult(inSource) / 2f, Types.Area, inAmGrenadeThrow);
		interface_SniperAim.transform.localScale = Vector3.one * (inSize / 6f);
		return interface_SniperAim;
	}

	public static Interface_SniperAim NewSniper_Aim(Target_Object inSource, Target_Object inTarget, bool inAmGrenadeThrow)
	{
		return CreateNewSniper(inSource, inTarget, ReturnSpeedMult(inSource), Types.Default, inAmGrenadeThrow);
	}

	public static Interface_SniperAim NewSniper_Aim(Target_Object inSource, Target_Object inTarget, float inSpeedMult, bool inAmGrenadeThrow)
	{
		return CreateNewSniper(inSource, inTarget, inSpeedMult, Types.Default, inAmGrenadeThrow);
	}

	private static Interface_SniperAim CreateNewSniper(Target_Object inSource, Target_Object inTarget, float inSpeedMult, Types inType, bool inAmGrenadeThrow)
	{
		// Spawn position depends on the type, and the target must have a room, because its debris
		// container is the parent.
		Interface_SniperAim component = Object.Instantiate(PrefabsByType[inType], (inType != Types.Area) ? ReturnAim_Default(inTarget) : ReturnAim_Area(inTarget), Quaternion.identity, inTarget.myRoom.allDebris).GetComponent<Interface_SniperAim>();
		// Only one attacker aim per source; the old one is finished before the new one is
		// registered.
		if ((bool)inSource && (bool)inSource.myPersonalInterface.mySniperAim_Attacker)
		{
			inSource.myPersonalInterface.mySniperAim_Attacker.Done();
		}
		component.mySource = inSource;
		component.myAimTarget = inTarget;
		component.playSpeed = inSpeedMult;
		component.amThrown = inAmGrenadeThrow;
		component.startState = inSource.myState;
		component.myType = inType;
		component.areaFollow = inType == Types.Area && inSource.HaveBehavior(BehaviorList.Sniper);
		// Follow speed leans toward 1, e.g. speed 0.5 gives 0.5 + (1 - 0.5) * 0.75 = 0.875.
		component.followSpeed = Mathf.Lerp(inSpeedMult, 1f, 0.75f);
		component.Init();
		return component;
	}

	private static float ReturnSpeedMult(Target_Object inSource)
	{
		// Level scales the speed toward 1, e.g. level 4 gives 0.4 + 0.6 * 0.25 = 0.55, and level
		// 10 gives 1.
		return Mathf.Lerp((float)inSource.MyLevel / 10f, 1f, 0.25f);
	}

	/// <summary>
	/// Besides a valid attack state and a valid target, this needs the source not to be sprinting
	/// unless allowed, and both the attacker and victim slots to be free.
	/// </summary>
	public static bool CanSniperAim(Target_Object inSource, Target_Object inTarget, bool allowSprinting)
	{
		if (ReturnAttackerValidState(inSource) && inTarget.AmValidSniperTarget())
		{
			if (allowSprinting || !inSource.myType_Combatant || !inSource.myType_Combatant.amSprinting)
			{
				if (inSource.myPersonalInterface.mySniperAim_Attacker == null)
				{
					return inTarget.myPersonalInterface.mySniperAim_Victim == null;
				}
			}
		}
		return false;
	}

	public static bool ReturnAttackerValidState(Target_Object inSource)
	{
		if (Combat_Manager.ReturnInShootAllowableState(inSource) && ((bool)inSource.myType_Combatant ? Combat_Manager.ReturnCanAttack(inSource.myType_Combatant, 0) : true))
		{
			return true;
		}
		return false;
	}

	public static bool CheckWeaponAlwaysSniper(Weapon_Stats inRanged)
	{
		// True only for non-automatic weapons whose ammo does not turn into debris and whose
		// explosion has positive ragdoll.
		if (!inRanged.AmAutomatic && !inRanged.AmmoData.becomeDebrisOnHit && (bool)inRanged.AmmoData.myCard_Explosion && inRanged.AmmoData.myCard_Explosion.Ragdoll > 0f)
		{
			return true;
		}
		return false;
	}

	private void Init()
	{
		boundWeapon = mySource.ReturnUsedWeapon(0);
		myAnimator.speed = playSpeed;
		// Filling both slots blocks CanSniperAim for this source and this target until Done clears
		// them.
		mySource.myPersonalInterface.mySniperAim_Attacker = this;
		myAimTarget.myPersonalInterface.mySniperAim_Victim = this;
		if ((bool)mySource.myType_Combatant)
		{
			Combat_Manager.DangerAttackFlash(mySource.myType_Combatant);
		}
	}

	private static Vector3 ReturnAim_Area(Target_Object inTarget)
	{
		Vector3 position = inTarget.transform.position;
		position.y = inTarget.lastStandPos.y;
		return position;
	}

	private static Vector3 ReturnAim_Default(Target_Object inTarget)
	{
		// Three units from the target's central point toward the camera, so the indicator is drawn
		// in front of the target.
		return inTarget.myAnimator.ReturnCentralPoint().position + (Cam_Main.gameCam.transform.position - inTarget.myAnimator.ReturnCentralPoint().position).normalized * 3f;
	}

	private void LateUpdate()
	{
		if ((bool)myAimTarget)
		{
			if (myType == Types.Default)
			{
				base.transform.position = ReturnAim_Default(myAimTarget);
			}
			else if (areaFollow && myType == Types.Area)
			{
				Vector3 vector = ReturnAim_Area(myAimTarget) - base.transform.position;
				// Within one unit the raw offset is used, so the pull weakens near the target;
				// farther out it is normalized. The velocity turns by at most followSpeed * 0.1 *
				// timeScaled radians per frame, and 100 leaves its length free to change.
				followVelocity = Vector3.RotateTowards(followVelocity, ((vector.sqrMagnitude < 1f) ? vector : vector.normalized) * followSpeed * 0.075f, followSpeed * 0.1f * Game_Manager.timeScaled, 100f);
				base.transform.position += followVelocity * Game_Manager.timeScaled;
			}
		}
		// Default aims also cancel when the target dies, disappears or is in another room; every
		// type cancels when the source is gone or changes weapon.
		if (!mySource || ((myType == Types.Default && (!myAimTarget || myAimTarget.myState == StateList.Dead || mySource.myRoom != myAimTarget.myRoom)) || (!ReturnAttackerValidState(mySource) && mySource.myState != startState) || (object)mySource.ReturnUsedWeapon(0) != (object)boundWeapon))
		{
			CancelMe();
		}
		// Default indicators take the camera's rotation; Area ones point their forward axis up, so
		// they lie flat on the ground.
		base.transform.rotation = ((myType == Types.Default) ? Cam_Main.gameCam.transform.rotation : Quaternion.LookRotation(Vector3.up, Cam_Main.gameCam.transform.forward));
		if ((bool)indicatorArrow)
		{
			// The arrow shows the shooter's direction only to a player target, and only until the
			// shot fires or is cancelled.
			indicatorArrow.gameObject.SetActive(!checkForComplete && (bool)myAimTarget && myAimTarget.amPlayer);
			if ((bool)mySource)
			{
				// This places the arrow at the source. The next lines flatten it to the
				// indicator's local plane and push it out to 4 local units in the shooter's
				// direction.
				indicatorArrow.position = base.transform.position + (mySource.myTransform.position - base.transform.position);
				indicatorArrow.localPosition = new Vector3(indicatorArrow.localPosition.x, indicatorArrow.localPosition.y, 0f);
				indicatorArrow.localPosition = indicatorArrow.localPosition.normalized * 4f;
				indicatorArrow.forward = indicatorArrow.position - base.transform.position;
			}
		}
		if (CheckDone())
		{
			Done();
		}
	}

	private void AI_DodgeWarning()
	{
		if (!mySource)
		{
			return;
		}
		if (myType == Types.Area)
		{
			// An area shot asks nearby AI to dodge away from the indicator's position.
			Hazard_DodgeAI.HandleGroupDodgePoint(base.transform.position, mySource.myRoom, 5f, true);
		}
		else if ((bool)myAimTarget && (bool)myAimTarget.myType_Combatant && !myAimTarget.amPlayer && myAimTarget.myState != StateList.Cover && (Stats_Manager.HaveBehavior(myAimTarget, BehaviorList.Evasive) || !PriteVan.RandomChance(1.5f / (float)myAimTarget.MyLevel)))
		{
			// The dodge is sideways to the shooter-target line, on a random side, at the target's
			// full bonus speed.
			Vector3 vector = Vector3.Cross(myAimTarget.myTransform.position - mySource.myTransform.position, Vector3.up).normalized;
			vector *= (float)(PriteVan.RandomChance(0.5f) ? 1 : (-1));
			myAimTarget.myType_Combatant.HandleDodge_Full(vector * myAimTarget.myType_Combatant.ReturnMaxSpeed_WithBonuses());
		}
	}

	private void ReadyToFire()
	{
		if ((bool)mySource)
		{
			if (amThrown && (bool)mySource.myType_Combatant)
			{
				// Throws go through the combatant's throw action; other shots fire at the target's
				// aim point, or at the indicator's position with no target for Area.
				mySource.myType_Combatant.EnactThrow(2, false);
			}
			else
			{
				mySource.FireSniperShot((myType != Types.Area) ? myAimTarget : null, ((bool)myAimTarget && myType != Types.Area) ? myAimTarget.ReturnAimPoint_Default().position : base.transform.position, myType != Types.Area);
			}
		}
		checkForComplete = true;
	}

	public void CancelMe()
	{
		// The cancel flag is set only once. The target's last-sniped time is stamped so other code
		// can tell a shot was just attempted.
		if (!myAnimator.GetBool("cancel"))
		{
			myAnimator.SetBool("cancel", value: true);
		}
		checkForComplete = true;
		if ((bool)myAimTarget)
		{
			myAimTarget.myFrame_LastSnipedAt = Game_Manager.timeInSceneScaled;
		}
	}

	private bool CheckDone()
	{
		if (checkForComplete && !myAnimator.IsInTransition(0))
		{
			// normalizedTime of 1 or more means the current clip has played through; during a
			// transition the check waits.
			return myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
		}
		return false;
	}

	private void Done()
	{
		// The slots are cleared only if they still point here, since a newer aim may already have
		// replaced this one.
		if ((bool)mySource && mySource.myPersonalInterface.mySniperAim_Attacker == this)
		{
			mySource.myPersonalInterface.mySniperAim_Attacker = null;
		}
		if ((bool)myAimTarget && myAimTarget.myPersonalInterface.mySniperAim_Victim == this)
		{
			myAimTarget.myPersonalInterface.mySniperAim_Victim = null;
		}
		if ((bool)myAimTarget)
		{
			myAimTarget.myFrame_LastSnipedAt = Game_Manager.timeInSceneScaled;
		}
		// Disabling stops further LateUpdate calls before the deferred destroy takes effect.
		base.enabled = false;
		Object.Destroy(base.gameObject);
	}
}
