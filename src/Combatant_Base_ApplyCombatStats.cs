/*
 * Derives a combatant's combat mode and its "can" flags from its traits, skills and the weapons in
 * slots 0 and 1, and provides virtual hooks with neutral defaults for subclasses to override.
 * ApplyCombatStats settles melee or unarmed mode first because every flag after it reads AmMelee
 * or AmUnarmed. The remaining setters copy skill, trait and behavior checks into cached booleans
 * and floats.
 */
using UnityEngine;


public partial class Combatant_Base : Target_Object
{
    protected virtual void ApplyCombatStats()
    {
        // NoWeapons forces unarmed mode whatever is held.
        if (HaveTrait(TraitList.NoWeapons))
        {
            AmMelee = false;
            AmUnarmed = true;
        }
        else
        {
            // Melee needs a real weapon in slot 0 and no NoMelee trait, plus either a melee main
            // weapon, or a ranged main weapon with a melee off-hand when the NoRanged trait bars
            // shooting.
            AmMelee = AmHoldItem(0) && !ReturnHeld_Item(0).notAWeapon && !HaveTrait(TraitList.NoMelee) && (ReturnUsedWeapon(0).AmMelee || ReturnUsedWeapon(0).AmRanged && ReturnUsedWeapon(1).AmMelee && HaveTrait(TraitList.NoRanged));
            // If neither flag is set, a usable ranged weapon is held, and AmRanged applies.
            AmUnarmed = !AmMelee && (!ReturnUsedWeapon(0).AmRanged || HaveTrait(TraitList.NoRanged));
        }
        
        // Because && binds tighter than ||, a shield in slot 1 grants blocking even without either
        // block skill.
        can_BlockWithSkill = !AmUnarmed && HaveSkill(SkillsList.BasicBlock) || AmUnarmed && HaveSkill(SkillsList.BasicGuard) || ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield;
        can_BlockMeleeWithUnarmed = HaveSkill(SkillsList.MeleeGuard);
        can_ImprovWeapon = (ReturnUsedWeapon(0).Trait_AutoExecute || ReturnUsedWeapon(1).Trait_AutoExecute || AmMelee && HaveSpecialTrait(SkillsList.FreeExecute)) && HaveSkill(SkillsList.ImprovWeapon);
        can_QuickLightAttack = AmUnarmed && HaveSkill(SkillsList.LightPunch) || AmMelee && HaveSkill(SkillsList.LightSwing);
        can_TeleportMelee = AmMelee && Combat_Manager.CanMeleeSnap(this) && Career_Data.HaveOriginTrait(SkillsList.Vanisher, myData);
        // Reset to 1 before the multipliers below so repeated calls do not compound.
        myTurretAimSpeed = 1;
        if (HaveTrait(TraitList.TurretSpin))
            myTurretAimSpeed = 0.2f + 0.1f / (MyScale * MyScale);
        if (am_Robotic)
            myTurretAimSpeed *= 0.05f;
        if (ReturnUsedWeapon(0).WeaponCategory == WeaponCategories.Heavy)
            myTurretAimSpeed *= Mathf.Lerp(1f, 0.3f, 1f / MyScale);
        can_ChargeUpAttack = !ReturnUsedWeapon(0).AmRanged && (AmUnarmed && HaveSkill(SkillsList.FocusPunch) || !AmUnarmed && HaveSkill(SkillsList.FocusSwing));
        can_BlockBullets = !AmUnarmed && HaveSkill(SkillsList.BlockBullets) || ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield;
        myAnimator.ResetFacingSpeed();
        SetAutofireComp();
    }
    
    public virtual void SetCoreSkillValues()
	{
	}

	public virtual void SetSubSkillValues()
	{
	}

	protected virtual void ApplyExecutions()
	{
	}

	public virtual float ReturnAimOffset()
	{
		return 0f;
	}
    
    public Vector3 ReturnAccuracyMod()
	{
		// Quartering the vertical part keeps random spread mostly horizontal.
		Vector3 vector = PriteVan.randVect(ReturnAimOffset());
		vector.y *= 0.25f;
		return vector;
	}

	public virtual void ApplyUnarmed()
	{
		CalculateMeleeSpeed_Weapon(0);
		CalculateMeleeSpeed_Weapon(1);
	}

	public virtual void SetUnarmedPlacement(int inSlot)
	{
	}

	public virtual float ReturnSpeedMultiplier()
	{
		return 1f;
	}

	public float ReturnMaxSpeed_WithBonuses()
	{
		return Bonus_Manager.ReturnValueWithBonus(this, BonusType.MoveSpeed, MaxSpeed);
	}

	public virtual float ReturnSpeedMods()
	{
		return 1f * speedPulse;
	}
    
    public virtual void SetTraitBools()
	{
		noRegenTrauma = true;
		am_Staggerable = false;
		am_PlayerFightOnly = HaveTrait(TraitList.LeaveToPlayer);
	}

	public void SetTraitFloats()
	{
		// FarSight takes precedence: 20 with FarSight, otherwise 10 for a sniper, otherwise 1.
		myViewDistance = (HaveBehavior(BehaviorList.FarSight) ? 20f : (am_Sniper ? 10f : 1f));
	}

	public void ResetFlankable()
	{
		am_Flankable = (MyCard.FlankMe || ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield || Buffs_Manager.HasBuff(this, Buffs_Manager.BuffEffects.Distracted));
	}
	public void SetSkillBools()
	{
		can_SprintAndShoot = Stats_Manager.HaveSkill(this, SkillsList.SprintFire);
		can_GrazeKill = Stats_Manager.HaveSkill(this, SkillsList.Deadeye);
		can_PinDown = Stats_Manager.HaveSkill(this, SkillsList.PinDown);
		can_Aim = Stats_Manager.HaveSkill(this, SkillsList.OffHandAim);
		can_SweetSpot = Stats_Manager.HaveSkill(this, SkillsList.SweetSpot);
		can_StandRecoverRecoil = Stats_Manager.HaveSkill(this, SkillsList.StationaryRecovery);
		can_NoAimMovePenalty = Stats_Manager.HaveSkill(this, SkillsList.DirectionTracking);
		// Cleared here so a stale penalty does not outlive a skill change.
		aimMovePenalty = 0f;
		can_NoWalkPenalty = Stats_Manager.HaveSkill(this, SkillsList.MobileAcc);
		can_RecoverRecoilOnHit = Stats_Manager.HaveSkill(this, SkillsList.PerfectSights);
		can_AimAndMove = Stats_Manager.HaveSkill(this, SkillsList.MobileAim);
		can_MagicBullet = Stats_Manager.HaveSkill(this, SkillsList.MagicBullet);
	}
}
