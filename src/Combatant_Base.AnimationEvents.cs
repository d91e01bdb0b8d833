/*
 * Handles the timed triggers of a combatant's animations: sounds, footsteps, shooting, melee
 * phases, executions, gore, buffs, disposable props, autofire and attaching to entrances or
 * vehicles. Each public handler takes at most one int, float, string or Object argument, the
 * shapes a Unity animation event can pass. Most handlers forward to static managers such as
 * Combat_Manager, Wounds_System and Buffs_Manager, passing this combatant and often synchPartner.
 * String handlers (ExecuteEvent, RunGoreEvent, BuffEvent) pick their behaviour from a category
 * name. Shared state includes synchPartner/amSynched, the inMeleeHeavy flag, the myDisposables
 * slots, autofireState with myUpdateFunction, and Store_BuffLifespan, which must be set before
 * BuffEvent uses it.
 */
using System;
using UnityEngine;

public partial class Combatant_Base : Target_Object
{
	public void EndAnimUpdateRoot()
	{
		SetState_ReturnToBase(0.1f);
		// The root is placed at the midpoint of the two foot points, lowered by 0.05; feet at
		// heights 0.1 and 0.3 give a root height of 0.15.
		myAnimator.ManuallySetRootPos((myAnimator.ReturnFootPoint(0).position + myAnimator.ReturnFootPoint(1).position) / 2 + (Vector3.down * 0.05f));
	}

	public void SoundEvent_Hands(string inSound)
	{
		// The sound plays at this combatant's position only while its hands are unrestrained;
		// otherwise the call does nothing.
		if (ReturnHandsUnrestrained())
			Audio_Manager.PlaySound(inSound, myTransform.position, 1, myRoom);
	}

	public override void SlamEvent(int inHand) => Combat_Manager.MeleeEvent_Slam(this, inHand, myData.myCard.SlamExplode);

	public void WeaponEvent_Degrade(int inAmount)
	{
		// The amount is fixed at 5 scaled by buff_InfAmmo, not the passed value, and the check
		// runs only when hand 0 holds an item.
		if (AmHoldItem(0))
			ReturnHeld_Item(0).CheckBreakOnSurface(myTransform.forward, 5 * buff_InfAmmo);
	}

	public void WeaponEvent_DamageMe(int inAmount)
	{
		if (AmHoldItem(0))
			ReturnHeld_Item(0).CheckBreakOnSurface(myTransform.forward, inAmount * buff_InfAmmo);
	}

	public void AnimEvent(UnityEngine.Object inAnim)
	{
		// The current state is saved because ApplyStun may change it, then restored with
		// SetStateLite, so the stun clip plays without leaving the state. The 'as' cast yields
		// null when the object is not an AnimationClip.
		var tempState = myState;
		ApplyStun(inAnim as AnimationClip);
		SetStateLite(tempState);
	}

	public void GibEvent(UnityEngine.Object inExplosion)
	{
		// Gibbing runs first in every case; the explosion follows only when an object was passed.
		GibMe();

		if (inExplosion)
			SplodeEvent(inExplosion);
	}

	public void GibSplode()
	{
		// Gibbing happens even when the card has no SlamExplode; in that case only a warning is
		// logged.
		GibMe();

		if (MyCard.SlamExplode)
			SplodeEvent(MyCard.SlamExplode);
		else
			Debug.LogWarning("<color=red>WARNING!</color> " + name + " tried to use GibSplode(), but doesn't have a MagSlam on their stat card!");
	}

	protected override void SetFootsteps()
	{
		// Both footstep clips and the footprint are copied before the base call, so the base setup
		// sees the values from this combatant's animation set and card.
		footstepAudio[0] = myAnimSet.FootstepAudio[0];
		footstepAudio[1] = myAnimSet.FootstepAudio[1];
		myFootprint = MyCard.Footprint;
		base.SetFootsteps();
	}

	public void ShootEvent_Head(int inHand)
	{
		// ShootEvent_Fail has already fired a plain round when the combatant is not synched, so
		// returning here still lets the weapon fire.
		if (ShootEvent_Fail(inHand))
			return;
		else
			ShootEvent_Synch(inHand, synchPartner.ReturnPartByType_REDUNDANT(ModelParts.Head));
	}

	public void ShootEvent_Body(int inHand)
	{
		if (ShootEvent_Fail(inHand))
			return;
		else
			ShootEvent_Synch(inHand, synchPartner.ReturnPartByType_REDUNDANT(ModelParts.Body));
	}

	private void ShootEvent(int inHand)
	{
		// Unlike the head and body variants, the struck part is chosen by
		// Combat_Manager.ReturnHitPart from this combatant, the partner and the weapon.
		if (ShootEvent_Fail(inHand))
			return;
		else
			ShootEvent_Synch(inHand, Combat_Manager.ReturnHitPart(this, synchPartner, ReturnUsedWeapon(inHand)));
	}

	private void ShootEvent_Synch(int inHand, PartLogger hitPart)
	{
		// FireRound_False is used instead of FireRound, and damage goes straight to the chosen
		// part through a HitData built from the weapon's damage, armor piercing and damage type.
		// The shot point's forward is the travel direction, and its negation is passed as the
		// second direction.
		ReturnUsedWeapon(inHand).LinkedRanged.FireRound_False();
		Weapon_Stats weapon = ReturnUsedWeapon(inHand);
		Vector3 location = Combat_Manager.ReturnHitLocation(this, hitPart);
		HitData hit = new HitData().SetValues(weapon.Damage, weapon.ArmorPiercing, weapon.DamageType, DamageSource.Ranged, (ReturnUsedWeapon(inHand).LinkedRanged.myShotPoint.forward), -1, location, -ReturnUsedWeapon(inHand).LinkedRanged.myShotPoint.forward, myFaction, this, weapon);
		Combat_CharacterHit.HitPart(hitPart, hit);
	}

	public bool ShootEvent_Fail(int inHand)
	{
		// Returns false only when the weapon in that hand is ranged and this combatant is synched
		// with a partner; every other case returns true so callers skip the synched hit.
		if (!ReturnUsedWeapon(inHand).AmRanged) //no ranged weapon, fail
			return true;

		if (!amSynched || !synchPartner) //or no target, fail
		{
			// With no synched target, the weapon still fires a normal round before the failure is
			// reported.
			ReturnUsedWeapon(inHand).LinkedRanged.FireRound();
			return true;
		}

		return false;
	}

	public void ShootEvent_NoCheck(int inHand)
	{
		// Hand 2 selects the thrown item when there is one. Other cases fire the weapon in that
		// hand if it is ranged, with no synch check.
		if (inHand == 2 && ReturnThrown_Item())
			ReturnThrown_Item().FireRound();
		else if (ReturnUsedWeapon(inHand).AmRanged)
			ReturnUsedWeapon(inHand).LinkedRanged.FireRound();
	}

	public void CheckConvertSwingHitToHeavy()
	{
		// The flag is only ever set to true here; warmup, swing, hit and stab call this first, so
		// a huge weapon in hand 0 always counts as heavy.
		if (ReturnUsedWeapon(0).Trait_AmHuge)
			inMeleeHeavy = true;
	}

	public void H2H_Warmup(int inHand)
	{
        CheckConvertSwingHitToHeavy();
		Combat_Manager.MeleeEvent_Warmup(this, inHand);
		// The trail is cleared for the hand 0 weapon whatever inHand is.
		Effect_TrailManager.CondemnTrail(ReturnUsedWeapon(0));
	}

	public void H2H_Swing(string inCat)
	{
        CheckConvertSwingHitToHeavy();
		Anim_EventHandler.ConvertStringTo_Swing(this, inCat);
	}

	public void H2H_Swing_M(int inHand) => Combat_Manager.MeleeEvent_Swing(this, inHand, DamageSource.Melee);

	public void H2H_Swing_U(int inHand) => Combat_Manager.MeleeEvent_Swing(this, inHand, DamageSource.Unarmed);

	public void H2H_Swing_M_Heavy(int inHand)
	{
		// inMeleeHeavy is set before the swing call; the light variants above leave it as it is.
		inMeleeHeavy = true;
		Combat_Manager.MeleeEvent_Swing(this, inHand, DamageSource.Melee);
	}

	public void H2H_Swing_U_Heavy(int inHand)
	{
		inMeleeHeavy = true;
		Combat_Manager.MeleeEvent_Swing(this, inHand, DamageSource.Unarmed);
	}

	public void H2H_SwingEnd(int inHand)
	{
		// The swing end runs in this order: clear the hand 0 trail, set the cooldown speed for
		// this hand, clear inMeleeSwing, then end the sweep tracker for this hand.
		Effect_TrailManager.CondemnTrail(ReturnUsedWeapon(0));
		CalculateMeleeSpeed(0, inHand, MeleePhase.Cooldown);
		inMeleeSwing = false;
		WeaponSweepTracker.EndSweep(this, inHand);
	}

	/// <summary>
	/// A fake swing is always sent as unarmed and passes true as the extra argument to
	/// MeleeEvent_Swing.
	/// </summary>
	public void H2H_SwingFake(int inHand) => Combat_Manager.MeleeEvent_Swing(this, inHand, DamageSource.Unarmed, true);

	public void H2H_Hit(string inCat)
	{
        CheckConvertSwingHitToHeavy();
        // The hand returned by the category parse is used to set that hand's cooldown speed. Stabs
        // below use the Stab swing type and do not set a cooldown speed.
        int hand = Anim_EventHandler.ConvertStringTo_MeleeEvent(this, inCat, Combat_Manager.H2H_SwingTypes.Default);
        CalculateMeleeSpeed(0, hand, MeleePhase.Cooldown);
	}

	/// <summary>
	/// Builds a category such as "m0" or "u1" from the hand number, so H2H_Hit_U(1) runs
	/// H2H_Hit("u1").
	/// </summary>
	public void H2H_Hit_M(int inHand) => H2H_Hit("m" + inHand.ToString());
	public void H2H_Hit_U(int inHand) => H2H_Hit("u" + inHand.ToString());

	public void H2H_Stab(string inCat)
	{
        CheckConvertSwingHitToHeavy();
        Anim_EventHandler.ConvertStringTo_MeleeEvent(this, inCat, Combat_Manager.H2H_SwingTypes.Stab);
	}

	public void H2H_Stab_M(int inHand) => H2H_Stab("m" + inHand.ToString());
	public void H2H_Stab_U(int inHand) => H2H_Stab("u" + inHand.ToString());

	public void H2H_Bite()
	{
		Combat_Manager.MeleeEvent_Bite(this);
	}

	public void H2H_End()
	{
		Combat_Manager.MeleeEvent_ComboEnd(this);
	}

	public void H2H_Grapple() => Combat_Manager.MeleeEvent_Grapple(this);
	/// <summary>
	/// The charge variant makes the same call as H2H_Grapple.
	/// </summary>
	public void H2H_GrappleCharge() => Combat_Manager.MeleeEvent_Grapple(this);
	public void H2H_GrappleSynch(UnityEngine.Object inCard)
	{
		// The grapple connects only when the partner passes GrappleTargetValid. A missing card, or
		// one that is not a StatCard_Animation, is passed on as null.
		if (Grapple_Manager.GrappleTargetValid(synchPartner))
			Grapple_Manager.ConnectGrapple(this, synchPartner, inCard ? inCard as StatCard_Animation : null);
	}

	public void H2H_GrappleSynch_ByName(string inName)
	{
		StatCard_Animation tempCard = StatCard_Base.ReturnCardByName<StatCard_Animation>(inName);
		// Nothing happens when no card has that name.
		if (tempCard)
			H2H_GrappleSynch(tempCard);
	}

	public void H2H_FalseCharge() => Combat_Manager.MeleeEvent_FalseCharge(this);

	public void H2H_Kick(int inHand)
	{
		// Passes whether this combatant has the BetterSpecialStrike skill.
		Combat_Manager.MeleeEvent_Special(this, Stats_Manager.HaveSkill(this, SkillsList.BetterSpecialStrike), inHand);
	}

	public void H2H_Sweep(int inHand) => SweepBegin(inHand, false);
	public void H2H_SweepUnarmed(int inHand) => SweepBegin(inHand, true);

	private void SweepBegin(int inHand, bool amUnarmed)
	{
		//everyone uses heavy sweep if they're HUGE
		Combat_Manager.MeleeEvent_Sweep(this, inHand, amUnarmed, myMeleeAction == MeleeAction.PowerAttack || MyScale >= 1.5f);
	}

	public void H2H_SweepEnd(int inHand) => Combat_Manager.MeleeEvent_EndSweep(this, inHand);

	public void H2H_DashAttack(int inType) => Combat_Manager.MeleeEvent_DashAttack(this, inType);

	public void H2H_Advance(float inSpeedBonus)
	{
		// Zero or negative bonuses become 1, so the advance speed is 1.5 at minimum for those
		// inputs; a bonus of 2 gives 3.
		if (inSpeedBonus <= 0)
			inSpeedBonus = 1;
		Combat_Manager.MeleeEvent_Advance(this, 1.5f * inSpeedBonus);
	}

	public void H2H_Dash(float inSpeedBonus)
	{
        MeleeSnapPointReset();
		// Players dash toward their final aim point, AI toward their kill target when one is set,
		// and anything else dashes straight ahead.
		Vector3 aimDir = myController.AmType_Player() ? aim_Final - Position : myController.myKillTarget ? myController.myKillTarget.Position - Position : myTransform.forward;
		// If the aim point equals the position, Normalize leaves a zero vector and no velocity is
		// applied.
		aimDir.Normalize();
        myStoredDodgeDirection = aimDir;
		myAnimator.SetFacingGoal(aimDir);
		// The high facing speed turns the model almost at once toward the dash direction.
		myAnimator.SetFacingSpeed(50);
		// Speed is 5 times the bonus; unlike H2H_Advance there is no guard, so a bonus of 0
		// applies no velocity.
		ApplySimpleVelocity(aimDir * 5 * inSpeedBonus);
	}

	public void H2H_Bullrush()
	{
		SetChargeAttackAction(ChargeAction.Bullrush);
	}

	public void H2H_BullrushEnd()
	{
		ClearChargeAttackAction();
	}

	public void H2H_ShoveEmote()
	{
		int hits = 0;
		// Targets are searched within a radius of MyScale around a point MyScale ahead; at scale 2
		// the circle has radius 2, centred 2 units forward.
		foreach (var thing in Combat_Manager.ReturnAllTargetsInRange(this, Position + (myTransform.forward * MyScale * 1), MyScale, Combat_Manager.TargetType.Any))
		{
			Combat_Manager.CalculateAndApplyKnockback(this, thing, myTransform.forward, 0, 0);
			hits++;
		}

		// The unarmed hit sound plays once when at least one target was shoved, not once per
		// target.
		if (hits > 0)
			Weapon_Stats.PlaySound(ReturnUnarmed(0), WeaponSounds.Hit);
	}

	public void H2H_GrappleEmote()
	{
	}

	/// <summary>
	/// ContextMenu adds this method to the component's menu in the Unity inspector, so a bribe can
	/// be triggered by hand.
	/// </summary>
	[ContextMenu(" > BRIBE ME TO PLAYER ")] public void BribeMe()
	{
		Arena_Manager.OriginEvent_BribeEnemy(this);
    }

	//CORPUS
	public void ExecuteEvent(string inCat)
	{
		// The big-kill action runs for every category, including ones that match nothing below.
		myAction_BigKill?.Invoke();

		// An empty category is handled the same as "execute".
		if (inCat == "execute" || inCat == "")
		{
			Combat_Manager.ExecuteTarget(this);
            return;
        }

        if (inCat == "self")
        {
            // Argument order is reversed here: the partner executes this combatant.
            Combat_Manager.ExecuteTarget(synchPartner, this);
			return;
        }

		if (inCat == "selfkill")
		{
			Combat_Manager.ExecuteTarget(synchPartner, this, Combat_Manager.ExecuteCorpusKill.Always);
			return;
		}

		if (inCat == "nokill")
		{
			Combat_Manager.ExecuteTarget(this, synchPartner, Combat_Manager.ExecuteCorpusKill.Never);
			return;
		}
		if (inCat == "autokill")
		{
			Combat_Manager.ExecuteTarget(this, synchPartner, Combat_Manager.ExecuteCorpusKill.FullDeath);
			return;
		}

		if (inCat == "start")
        {
			Combat_Manager.MeleeEvent_Execute(this);
            return;
        }

        if (inCat == "desync")
        {
			// Both animations are locked, but the partner's is locked and its Distracted buff
			// removed only while it is still synched. "end" below does the same and then returns
			// this combatant to its base state.
			LockSynchAnimation();
			if (synchPartner && synchPartner.amSynched)
			{
				synchPartner.LockSynchAnimation();
				Buffs_Manager.RemoveBuff(synchPartner, Buffs_Manager.BuffEffects.Distracted);
			}

			return;
        }

		if (inCat == "end")
        {
			LockSynchAnimation();
			if (synchPartner && synchPartner.amSynched)
			{
				synchPartner.LockSynchAnimation();
				Buffs_Manager.RemoveBuff(synchPartner, Buffs_Manager.BuffEffects.Distracted);
			}

			SetState_ReturnToBase();
			return;
        }

		// Both names take the same path here.
		if (inCat == "embed" || inCat == "embed_nokill")
		{
			if (synchPartner)
			{
				// The item is null when the combatant cannot improvise or holds nothing in hand 0.
				// Otherwise the order of preference is an AutoExecute weapon in hand 1, then one
				// in hand 0, then whatever hand 1 holds, then hand 0.
				Item_Held embedHeld = !can_ImprovWeapon || !AmHoldItem(0) ? null : 
					(ReturnUsedWeapon(1).Trait_AutoExecute) ? ReturnUsedWeapon(1).LinkedHeld :
					(ReturnUsedWeapon(0).Trait_AutoExecute) ? ReturnUsedWeapon(0).LinkedHeld :
					AmHoldItem(1) ? ReturnUsedWeapon(1).LinkedHeld :
					ReturnUsedWeapon(0).LinkedHeld;

				if (embedHeld)
				{
					#region EXECUTE
					Combat_Manager.ExecuteTarget(this, synchPartner);
					#endregion

					DropHeld(embedHeld);

					// The struck part is the one closest to the item's grip, and the hit point is
					// the spot on its collider closest to a point 0.25 above the grip.
					PartLogger hitPart = synchPartner.ReturnClosestPart(embedHeld.Return_GripPoint().position);
					Vector3 hitPoint = hitPart.myCollider.ClosestPoint(embedHeld.Return_GripPoint().position + (Vector3.up * 0.25f));

					// Dead or Mushy partners get the item embedded toward the part's centre;
					// otherwise the item becomes debris.
					if (synchPartner.AmDead() || Stats_Manager.HaveTrait(synchPartner, TraitList.Mushy))
						embedHeld.EmbedInObject(hitPoint, hitPart.myCollider.bounds.center - hitPoint, hitPart.myTransform, true);
					else
						embedHeld.ConvertToDebris();

					if (Health_Manager.ReturnCharacterDead(synchPartner))
						Wounds_System.ApplyBloodSpraySpurt(hitPart, hitPoint, -embedHeld.myTransform.up, 50, synchPartner.MyBlood, 90);

					#region WEAPON HIT
					Wounds_System.SimulateHit(synchPartner, embedHeld.myStats, 50, hitPoint, embedHeld.myTransform.up, -embedHeld.myTransform.up, embedHeld.myStats.MeleeDamageType, DamageSource.Melee, Combat_CharacterHit.HitSeverity.Hit, hitPart, false, true, true);
					#endregion

					Combat_Manager.ComboHit(this, false);
					Destroy(embedHeld);
				}
			}

			return;
        }

		// Exact matches are checked before this point, so Contains catches names such as
		// "shoot_head" and "shoot1". The hand is 1 whenever the name contains "1" anywhere.
		if (inCat.Contains("shoot"))
		{
			if (synchPartner)
            {
				// The partner's synch values are cleared before the shot. The partner is ragdolled
				// afterwards, and this combatant's partner and follower references are nulled.
				synchPartner.ClearSynchValues();
				int hand = inCat.Contains("1") ? 1 : 0;
				if (inCat == "shoot_head")
					ShootEvent_Head(hand);
				else if (inCat == "shoot_body")
					ShootEvent_Body(hand);
				else
					ShootEvent(hand);
				synchPartner.ApplyRagdoll();
				synchPartner = synchFollower = null;
			}

			return;
        }

		if (inCat.Contains("finishcorpus"))
		{
			// Acts only on a living partner whose trauma has reached the threshold; the kill is
			// credited as an execution only if breaking the corpus left the partner dead.
			if (synchPartner && !synchPartner.AmDead() && Health_Manager.CheckTraumaAtThresh(synchPartner))
			{
				Health_Manager.BreakCurrentCorpus(synchPartner);
				if (Health_Manager.ReturnCharacterDead(synchPartner))
					synchPartner.KillMe(this, KillSource.Execution);
			}

			return;
        }

		if (inCat.Contains("remove"))
		{
			if (inCat == "remove_head")
            {
				// Each piece becomes debris before it is removed from the data, and removals skip
				// recalculation so that a single RecalculateArmorValues runs after all slots.
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Hat);
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Face);
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Mouth);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Hat);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Face);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Mouth);
			}
			else if (inCat == "remove_body")
			{
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Armor);
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Outfit);
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Back);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Armor);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Outfit);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Back);
			}
			else if (inCat == "remove_head_all")
			{
				for (int i = 0; i < Combat_CharacterHit.HeadSlots.Count; i++)
				{
					TurnArmorToDebris(Combat_CharacterHit.HeadSlots[i]);
					myData.RemoveArmor_DoNotRecalculateValues(Combat_CharacterHit.HeadSlots[i]);
				}
			}
			else if (inCat == "remove_hat")
			{
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Hat);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Hat);
			}
			else if (inCat == "remove_mask")
			{
				TurnArmorToDebris(Catalog_Armor.ArmorSlots.Face);
				myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Face);
			}

			// Any category containing "remove" reaches this point, even one matching no branch
			// above, so armor is recalculated and Distracted is removed from this combatant either
			// way.
			myData.RecalculateArmorValues();
			Buffs_Manager.RemoveBuffInstantly(this, Buffs_Manager.BuffEffects.Distracted);

			return;
        }

		if (inCat == "bribe")
        {
			// The bribe is priced for the partner and paid from this combatant's data; the enemy
			// is bribed only when the purchase succeeds.
			if (Market_Main.AttemptPurchase(myData, Market_Main.ReturnBribeCost(synchPartner)))
				Arena_Manager.OriginEvent_BribeEnemy(synchPartner);

			return;
        }

		if (inCat == "soul")
		{
			Combat_Manager.ExecuteTarget(this);
			if (synchPartner && synchPartner.AmDead())
			{
				// When the execute leaves the partner dead, it is gibbed and this combatant
				// teleports to its position and facing, regains one corpus and fades its blood.
				synchPartner.GibMe();
				CreateDeathEffect();
				TeleportTo(synchPartner.Position, synchPartner.myTransform.forward);
				Audio_Manager.PlaySound("event:/Combat/Ghost/Teleport", Position);

				Health_Manager.RegenerateOneCorpus(myData);
				if (myHealthUI)
					myHealthUI.FlashHit();
				Wounds_System.FadeBlood(this, 10);
			}

			// Trauma resets to 0 whether or not the partner died.
			myTrauma = 0;
			return;
		}
    }

	public void ExecuteEvent_AndGib(string inCat) 
	{
		ExecuteEvent(inCat);

        // The partner is gibbed after the event; after a "shoot" event synchPartner has been
        // nulled, so nothing is gibbed.
        if (synchPartner)
            synchPartner.GibMe();
	}

	public void DeathEvent_Chance(int inChance)
	{
		// Zero or negative chances always kill; otherwise the chance is read as a percentage, so
		// 25 gives a 0.25 roll.
		if (inChance <= 0 || PriteVan.RandomChance(inChance / 100f))
			KillMe();
	}

	public void DeathEvent(string inCat)
	{
		KillMe();

		// Death always happens; only "deres" adds gibbing.
		if (inCat == "electrocute") return;
		if (inCat == "deres") GibMe();
	}

	public void Event_Jetpack(int inFrames)
	{
		// The effect prefab is loaded from Resources, and the added X_ParticleEnder is given the
		// frame count.
		ParticleSystem tempPS = CreateLifeEffect(Resources.Load("Effects/Effect_Jetpack") as GameObject).GetComponent<ParticleSystem>();
		tempPS.gameObject.AddComponent<X_ParticleEnder>().Init(inFrames);
	}

	public void Event_Disposable_R(UnityEngine.Object inObject) => AssignDisposableToHand(inObject, 0);
	public void Event_Disposable_L(UnityEngine.Object inObject) => AssignDisposableToHand(inObject, 1);

	private void AssignDisposableToHand(UnityEngine.Object inObject, int inHand)
	{
		//if it already exists in the hand, and it's the same, just return.
		//otherwise, delete what's there.

		try
		{
			// A slot that already holds an object with the same name is kept; a different one is
			// despawned before the new one is created at that hand's weapon snap point.
			if (myDisposables[inHand])
			{
				if (inObject.name == myDisposables[inHand].name)
					return;

				myDisposables[inHand].DeSpawn();
			}

			myDisposables[inHand] = Item_Disposable.CreateDisposableObject((inObject as GameObject).GetComponent<Item_Disposable>(), this, myAnimator_Character.SnapWeapon[inHand]);
		}
		catch { Debug.LogWarning("ERROR! " + name + " tried to create a Disposable, but it failed!"); }
	}

	public void Event_Disposable_Use(int inHand) 
	{ 
		if (myDisposables[inHand])
			myDisposables[inHand].UseMe();
	}

	public void Event_Disposable_End(int inHand)
	{
		if (!myDisposables[inHand])
			return;

        myDisposables[inHand].DeSpawn();
		// The slot is nulled after despawning so a later assignment does not compare against or
		// despawn the old object.
		myDisposables[inHand] = null;
    }


	public void Event_WarnEnemies(float inRange)
	{
		// Marks a group dodge point at this combatant's position for the given range in its room.
		Hazard_DodgeAI.HandleGroupDodgePoint(Position, myRoom, inRange, true);
	}

	public void Event_Autofire_On() 
	{
		// Removing before adding keeps Update_Autofire subscribed only once even if this event
		// fires twice.
		myUpdateFunction -= Update_Autofire;
		myUpdateFunction += Update_Autofire;
		autofireState = myState;
	}
	public void Event_Autofire_Off()
	{
		myUpdateFunction -= Update_Autofire;
	}

	private void Update_Autofire()
	{
		// Autofire stops itself once the state differs from the one recorded when it was turned
		// on, or when the combatant is ragdolled.
		if (myState != autofireState || amRagdoll)
        {
			Event_Autofire_Off();
			return;
        }

		// Only hand 0 fires, and it fires each update once the weapon has cooled down, so the rate
		// follows the weapon's cooldown.
		if (ReturnUsedWeapon(0).AmRanged && ReturnUsedWeapon(0).LinkedRanged.ReturnCooledDown())
			ReturnUsedWeapon(0).LinkedRanged.FireRound();
	}

	/// <summary>
	/// The int is cast straight to StateList with no range check.
	/// </summary>
	public void SetStateEvent(int i) => myState = (StateList)i;

    public void GoreEvent_BloodSplat_Hand(int inHand)
    {
        if (!synchPartner)
            return;

        Transform sprayPos = ReturnUnarmed(inHand).LinkedHeld.transform;
        Vector3 bloodPoint = sprayPos.position;
        // Blood points upward with a random offset scaled by 0.25, and the start point is pulled
        // back 0.25 along that direction.
        Vector3 bloodDir = (Vector3.up + (PriteVan.randVect() * 0.25f)).normalized;
        bloodPoint -= bloodDir * 0.25f;

        Wounds_System.ApplyBloodSpraySpurt(sprayPos, bloodPoint, Vector3.down, 0.25f * MyScale, Color.red, 240, myRoom, synchPartner.MyBloodSpray);

        // Three sprays are created, each scaled by this combatant's scale and using the partner's
        // settings.
        for(int i = 0; i < 3; i++)
			Splat_Spray.CreateSpray(synchPartner, bloodPoint, myRoom, Color.red, 20 * MyScale, bloodDir);
    }

    /// <summary>
    /// GoreEvent applies gore to this combatant with the partner or melee target as attacker;
    /// GoreEvent_Do applies it to that other combatant with this as attacker; GoreEvent_Self passes
    /// no attacker.
    /// </summary>
    public void GoreEvent(string inCat) => RunGoreEvent(inCat, amSynched ? synchPartner : myMeleeTarget);
	public void GoreEvent_Do(string inCat)
	{
		// The gore target is the synch partner when synched, otherwise the melee target. Targets
		// that aren't combatants are skipped.
		Combatant_Base synchCombatant = (amSynched ? synchPartner : myMeleeTarget) as Combatant_Base;
		if (synchCombatant)
			synchCombatant.RunGoreEvent(inCat, this);
	}
	public void GoreEvent_Self(string inCat) => RunGoreEvent(inCat, null);

	private void RunGoreEvent(string inCat, Target_Object inAttacker)
	{
		// The direction runs from the attacker's aim point to this combatant's aim point; with no
		// attacker it is straight up.
		Vector3 direction = inAttacker ? (ReturnAimPoint_Default().position - inAttacker.ReturnAimPoint_Default().position).normalized : Vector3.up;
		switch(inCat)
		{
			case "Decapitate_BladeOnly":
				// Decapitation happens only on a dead body struck by an attacker holding a
				// slashing weapon in hand 0.
				if (AmDead() && inAttacker && inAttacker.AmHoldItem(0) && inAttacker.ReturnUsedWeapon(0).MeleeDamageType == DamageType.Slashing)
					Wounds_System.Decapitate(this, direction, 15);
				break;
			case "Decapitate":
				if (AmDead())
					Wounds_System.Decapitate(this, direction, 15);
				break;
            case "HeadBlunt":
                if (AmDead())
                {
                    Wounds_System.DestroyHead(this, direction, 15, DamageType.Blunt);
					ShakeCameraOnGore(inAttacker);
                }
                break;
			case "HeadCrumble":
				if (AmDead())
				{
					// Crumble variants pass 0 where the other cases pass 15.
					Wounds_System.DestroyHead(this, direction, 0, DamageType.Blunt);
					ShakeCameraOnGore(inAttacker);
                }
				break;
            case "Head":
				if (AmDead())
				{
					// The head's damage type comes from the attacker's hand 0 weapon when one is
					// held; otherwise slashing is used.
					Wounds_System.DestroyHead(this, direction, 15, inAttacker && inAttacker.AmHoldItem(0) ? inAttacker.ReturnUsedWeapon(0).MeleeDamageType : DamageType.Slashing);
					ShakeCameraOnGore(inAttacker);
                }
				break;
			case "Body":
				if(AmDead())
				{
					Wounds_System.DestroyBody(this, direction, 15);
					ShakeCameraOnGore(inAttacker);
                }
				break;
            case "BodyCrumble":
                if (AmDead())
                {
                    Wounds_System.DestroyBody(this, direction, 0);
                    ShakeCameraOnGore(inAttacker);
                }
                break;
            case "Split":
                if (AmDead())
                {
                    Wounds_System.SplitBody(this, direction, 15);
                    ShakeCameraOnGore(inAttacker);
                }
                break;
            case "SplitCrumble":
                if (AmDead())
                {
                    Wounds_System.SplitBody(this, direction, 0);
                    ShakeCameraOnGore(inAttacker);
                }
                break;
            case "Split_GoreyOnly":
				// Requires a dead body and an attacker whose hand 0 weapon has the GoreyKill
				// trait.
				if (AmDead() && inAttacker && inAttacker.ReturnUsedWeapon(0).HaveTrait(WeaponTraits.GoreyKill))
                {
                    Wounds_System.SplitBody(this, direction = (ReturnAimPoint_Default().position - inAttacker.ReturnAimPoint_Default().position).normalized, 15);
                    ShakeCameraOnGore(inAttacker);
                }
                break;
            case "Bite":
				// Unlike the other named cases, Bite does not require death. The amount is the
				// average of MyLevel and 20, so level 10 gives 15.
				Wounds_System.SimulateHit(this, null, Mathf.Lerp(MyLevel, 20, 0.5f), ReturnAimCollider_Head().ClosestPoint(synchPartner ? synchPartner.Position : myTransform.forward * MyScale * 3),
					inAttacker.myTransform.forward, myTransform.forward, DamageType.Biting, DamageSource.Unarmed, Combat_CharacterHit.HitSeverity.Hit, ReturnPartByType(ModelParts.Head), false, false, true);
				break;
            default:
				// The default case reads a code like "m0h": the first letter picks the source ("u"
				// unarmed, "t" thrown, anything else melee), the second picks the hand ("0" is
				// hand 0, anything else is hand 1), and an optional third "h" hits ModelParts
				// value 0 instead of 1. The string needs at least two characters or Substring
				// throws.
				DamageSource damageType = inCat.Substring(0, 1) == "u" ? DamageSource.Unarmed : inCat.Substring(0, 1) == "t" ? DamageSource.Thrown : DamageSource.Melee;
				int hand = inCat.Substring(1, 1) == "0" ? 0 : 1;

				PartLogger hitPart = ReturnPartByType_REDUNDANT((ModelParts)(inCat.Length > 2 && inCat.Substring(2, 1) == "h" ? 0 : 1));
				// With no attacker the weapon is null; unarmed gore uses the attacker's unarmed
				// stats for that hand.
				Weapon_Stats weapon = !inAttacker ? null : damageType == DamageSource.Unarmed ? inAttacker.ReturnUnarmed(hand) : inAttacker.ReturnUsedWeapon(hand);
				Wounds_System.CreateGoreFromAnimation(this, weapon, hitPart.myCollider.ClosestPoint(synchPartner ? synchPartner.Position : myTransform.forward * MyScale * 3), hitPart, damageType);
				// Combo credit goes to the attacker only when it is a combatant.
				if (inAttacker && inAttacker.myType_Combatant)
					Combat_Manager.ComboHit(inAttacker.myType_Combatant, false);
				break;
		}
	}

	private void ShakeCameraOnGore(Target_Object inAttacker)
    {
		// Shakes only when an attacker exists, either side is the player, and the attacker's scale
		// exceeds 1.2. The strength is 15 plus 15 times the scale, so scale 2 gives 45.
		if(inAttacker && (amPlayer || inAttacker.amPlayer) && inAttacker.MyScale > 1.2f)
			Cam_Main.CamShake(15 + (inAttacker.MyScale * 15));
    }

	public bool NegateGoreHit(ModelParts inPart)
    {
		// Head hits use the helmet flag; every other part uses the armor flag.
		return inPart == ModelParts.Head ? noGore_Helmet : noGore_Armor;
    }


	public void BuffEvent(string inCat)
	{
		if (inCat == "distracted")
		{
			Buffs_Manager.AddBuff(this, Buffs_Manager.BuffEffects.Distracted, 240); //4 seconds
            PlayVoice(VoiceTypes.Grunt);
            return;
        }
		else if (inCat == "remove_distracted")
        {
			Buffs_Manager.RemoveBuffInstantly(this, Buffs_Manager.BuffEffects.Distracted);
			return;
        }
        else if (Enum.TryParse(inCat, out Buffs_Manager.BuffEffects thisBuff))
			Buffs_Manager.AddBuff(this, thisBuff, Store_BuffLifespan);
	}

	public void SetBuffLifespan(int inVal)
    {
		Store_BuffLifespan = inVal;
    }

	/// <summary>
	/// Defaults to 0 until SetBuffLifespan is called, and keeps its last value for later buffs.
	/// </summary>
	private int Store_BuffLifespan { get; set; }

	public void DoTEvent(string inCat)
    {
		StatCard_DoT current = StatCard_Base.ReturnCardByName<StatCard_DoT>(inCat);
		// Nothing happens when no DoT card has that name.
		if (current)
			DoT_Manager.AssignDoT(this, current);
	}

	public void RagdollEvent()
    {
		// Desyncing first unlocks the pair before the ragdoll starts; KnockdownEvent adds the
		// ragdoll timer on top.
		ExecuteEvent("desync");
		ApplyRagdoll();
	}

	public void KnockdownEvent()
	{
		RagdollEvent();
		CalculateAndApplyRagdollTime();
	}

    public void FlashWarning()
    {
		Combat_Manager.DangerAttackFlash(this);
    }

    #region  WORLD

    /// <summary>
    /// The current entrance is returned while attached; otherwise the base lookup runs.
    /// </summary>
    public override Entrance_Base ReturnCurrentOrClosestEntrance_FromMe() => currentEntrance ?? base.ReturnCurrentOrClosestEntrance_FromMe();
	public override Entrance_Base ReturnCurrentOrClosestEntrance_ToMe() => currentEntrance ?? base.ReturnCurrentOrClosestEntrance_ToMe();

	public void AttachToEntrance(Entrance_Base inEntrance) 
	{
		// The entrance becomes the current, last and repository entrance, and the controller is
		// locked to it.
		myController.LockController(inEntrance);
		currentEntrance = lastEntrance = inEntrance;
		currentRepository = inEntrance;
	}

	public bool DetachFromEntrance(Entrance_Base inEntrance)
    {
		// The controller is released even when the entrance is not the current one, but state is
		// cleared only on a match.
		myController.ReleaseController(inEntrance);
		if (currentEntrance == inEntrance)
		{
			currentEntrance = null;
			currentRepository = null;

			// Records when the entrance was left, then turns the collider off and on again.
			myFrame_LastLeaveEntrance = Game_Manager.timeInSceneScaled;
			myCollider.enabled = false;
			myCollider.enabled = true;

			return true;
		}

		return false;
    }

	public void AttachToVehicle(Vehicle_Base inVehicle)
	{
		// Unlike entrances, attaching to a vehicle does not lock the controller.
		currentVehicle = inVehicle;
		currentRepository = inVehicle;
	}

	public bool DetachFromVehicle(Vehicle_Base inVehicle)
	{
		if (currentVehicle == inVehicle)
		{
			currentVehicle = null;
			currentRepository = null;

			myCollider.enabled = false;
			myCollider.enabled = true;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Looking around is allowed only inside a vehicle whose lookAtPeople flag is set.
	/// </summary>
	public override bool CanLookAroundInVehicle() => currentVehicle && currentVehicle.lookAtPeople;
	#endregion
}
