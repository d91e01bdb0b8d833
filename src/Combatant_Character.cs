/*
 * Drives a player or NPC character body in combat: its equipped weapons and throwable, its
 * encumbrance-based speed, aim spread, state changes, hand IK grabs, throws, stuns, knockdowns and
 * death cleanup. Items live in a two-by-two grid (slot 0 held, slot 1 stowed, each with hand 0
 * main and hand 1 off), and AddItemToSlot and RemoveItemFromSlot keep that grid, myUsedWeapon, the
 * character data and the UI in step. CollectHeld, DropHeld and SwapHeldWithStowed are built on
 * those two and end with HeldItemUpdateInfo, which recomputes combat stats, animations and carried
 * speed. Grabs run in two steps: BeginGrabProcess or StartPickup sets myGrabPurpose and
 * hand_Grabbing, and HandContact or CancelGrabIK consumes them. Throws also run in two steps:
 * EnactThrow stores the hand and target, and a later ThrowEvent fires.
 */
using System.Collections.Generic;
using UnityEngine;
public class Combatant_Character : Combatant_Base
{
    /// <summary>
    /// The throwable slot. Throw code addresses it as hand 2, and the health UI weapon bar uses
    /// index 2 for it.
    /// </summary>
    public Item_Ranged myItemThrown;
    /// <summary>
    /// Floor that max speed is moved toward as armor weight exceeds the cap; see
    /// ApplyArmorEncumbranceStats.
    /// </summary>
    public static float minEncumberedSpeed = 2f;
    /// <summary>
    /// Worst-case aim offset. Each penalty in ReturnAimOffset moves the offset part of the way
    /// toward this value.
    /// </summary>
    private static float DefaultOffset = 0.2f;
    [Space(10f)]
    public Item_Held[] myItemsStowed = new Item_Held[2];
    /// <summary>
    /// Row 0 is myItemsHeld and row 1 is myItemsStowed, so itemArray[slot][hand] reads and writes
    /// those same arrays. It is null until Init builds it, so no slot method may run before Init.
    /// </summary>
    private Item_Held[][] itemArray;

    [HideInInspector]
    public float myOverEncumbrance;

    [HideInInspector]
    public int myMaxEncumbrance;

    [Space(10f)]
    public GrabList myGrabPurpose;

    /// <summary>
    /// Item a pickup is heading for; PickupItem consumes it and sets it back to null.
    /// </summary>
    public Item_Main myPickupTarget;

    /// <summary>
    /// Hand the picked-up item goes into; reset to 0 after each pickup.
    /// </summary>
    public int hand_PickupWeapon;

    /// <summary>
    /// Hand doing the IK grab. For a Reload grab the weapon being loaded is in the other hand, 1 -
    /// hand_Grabbing.
    /// </summary>
    public int hand_Grabbing;

    /// <summary>
    /// 0 or 1 for a held hand, 2 for the throwable. EnactThrow and ThrowEvent_Burst set it, and
    /// ThrowEvent reads it; a negative value makes ThrowEvent do nothing.
    /// </summary>
    private int hand_ThrowSlot;

    public Interactive_Main currentInteractive;

    [HideInInspector]
    public float speedAimWalkMult;

    [HideInInspector]
    public float speedBlocking;

    [HideInInspector]
    public Vector3 ThrowLocation;

    /// <summary>
    /// Value the MaxSpeed getter returns. ApplyBaseStats resets it to speedMax, and
    /// ApplyArmorEncumbranceStats may lower it.
    /// </summary>
    private float speedMax_PostEncumbrance = 0f;

    private StateList wasState;

    /// <summary>
    /// Scaled time used to pace the equipment jangle sound.
    /// </summary>
    private float myFrame_LastJangle;

    /// <summary>
    /// Last combat-idle value that was applied, so item snaps change only when the value flips.
    /// </summary>
    private bool prevCombatIdle;

    /// <summary>
    /// Set in HeldItemUpdateInfo when the main-hand weapon is throw-only or not a weapon; it vetoes
    /// combat idle.
    /// </summary>
    private bool disableCombatIdle_ByWeapon;

    public enum GrabList
    {
        None,
        Pickup,
        Item,
        Interactive,
        Reload
    }

    public override void Update_Default()
    {
        // Runs the base update first, then decides the combat idle stance each update.
        base.Update_Default();
        DecideInIdleCombatStance();
    }

    /// <summary>
    /// Stores the typed self and animator before base.Init so they are set for anything base.Init
    /// triggers. If inAnim is not a Char_AnimController, the "as" cast leaves myAnimator_Character
    /// null.
    /// </summary>
    public override void Init(Char_Data inData, Room_Main inRoom, AnimController_Base inAnim)
    {
        myType_Character = this;
        myAnimator_Character = inAnim as Char_AnimController;
        base.Init(inData, inRoom, inAnim);
        ApplyTraitEffects();
        Anim_CharacterPacks.SetAnimations_AllCombat(this);
        CheckForLifeEffect();
        ApplyArmorEncumbranceStats();
        // Built last. From here on ReturnItem, AddItemToSlot and RemoveItemFromSlot write straight
        // into myItemsHeld and myItemsStowed.
        itemArray = new Item_Held[2][]
        {
            myItemsHeld,
            myItemsStowed
        };
    }

    public override void ApplyAllStats()
    {
        base.ApplyAllStats();
        // Skill levels are read after the base stats are applied.
        SetCoreSkillValues();
        SetSubSkillValues();
    }

    protected override void ApplyBaseStats()
    {
        base.ApplyBaseStats();
        // Starts from the unencumbered top speed so that ApplyArmorEncumbranceStats lowers it from
        // a fresh value each time and not from an earlier lowered one.
        speedMax_PostEncumbrance = speedMax;
        speedSprintMult = Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.SprintSpeed);
        speedAimWalkMult = Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.AimWalkSpeed);
    }

    protected override void ApplyCombatStats()
    {
        base.ApplyCombatStats();
        // Reset first, so that without a mobility skill blocking gives a multiplier of 0, and
        // ReturnSpeedMultiplier then stops movement.
        speedBlocking = 0f;
        // An empty main hand uses the guard skills and a held item uses the block skills. The
        // advanced skill wins over the basic one: 0.9 against 0.3.
        if (!AmHoldItem(0))
        {
            aimBlock = Stats_Manager.HaveSkill(this, SkillsList.GuardAiming);
            if (Stats_Manager.HaveSkill(this, SkillsList.AdvancedGuardMobility))
            {
                speedBlocking = 0.9f;
            }
            else if (Stats_Manager.HaveSkill(this, SkillsList.GuardMobility))
            {
                speedBlocking = 0.3f;
            }
        }
        else
        {
            aimBlock = Stats_Manager.HaveSkill(this, SkillsList.BlockAiming);
            if (Stats_Manager.HaveSkill(this, SkillsList.AdvancedBlockMobility))
            {
                speedBlocking = 0.9f;
            }
            else if (Stats_Manager.HaveSkill(this, SkillsList.BlockMobility))
            {
                speedBlocking = 0.3f;
            }
        }
        SetAimLikeAPro();
    }
    /// <summary>
    /// Builds a product of one factor per carried item. It reads the four entries of
    /// myData.itemSlots (held and stowed), not itemArray, and items with no positive weight are
    /// skipped.
    /// </summary>
    protected void SetMoveSpeedFromCarried()
    {
        speedMod_FromCarried = 1f;
        for (int a = 0; a < 2; a++)
        {
            for (int b = 0; b < 2; b++)
            {
                if (myData.itemSlots[a][b] != null && myData.itemSlots[a][b].myWeight_Modded > 0f)
                {
                    // Example: weight 20, scale 1, EncumbranceCap result 75 gives 0.2 / 1 / (1 +
                    // 0.5) = 0.133 and a factor of 0.867. Two such items give about 0.751. Scale
                    // divides the load by its cube, so a character at scale 2 feels an eighth as
                    // much.
                    float subSpeed = myData.itemSlots[a][b].myWeight_Modded / 100f;
                    subSpeed /= MyScale * MyScale * MyScale;
                    subSpeed /= 1f + Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.EncumbranceCap) / 150f;
                    speedMod_FromCarried *= 1f - subSpeed;
                }
            }
        }
    }

    public void SetAimLikeAPro()
    {
        SetAimLikeAPro(ReturnUsedWeapon(0));
    }
    public void SetAimLikeAPro(Weapon_Stats inItem)
    {
        // NoobAim applies when the ranged core skill is 0 or less. Its value is 65 for weapons
        // this character can wield one-handed and 15 otherwise.
        check_NoobAim = coreSkill_Ranged <= 0;
        val_NoobAim = myData.ReturnCanWieldOneHanded(inItem.Data) ? 65f : 15f;
    }
    public void ApplyArmorEncumbranceStats()
    {
        // When the card does not count worn armor, encumbrance is switched off: the cap becomes
        // 999, there are no downgrades, and dodge animations use the full acrobatic skill. This
        // branch leaves speedMax_PostEncumbrance as it was.
        if (!MyCard.CountWornArmor)
        {
            myOverEncumbrance = 0f;
            myData.myEncumbrance_DowngradeLevels = 0;
            myData.myEncumbranceMax_CalculatedOnCombatant = myMaxEncumbrance = 999;
            Anim_CharacterPacks.SetAnimations_Dodge(this, coreSkill_Acrobatic);
        }
        else
        {
            myMaxEncumbrance = myData.myEncumbranceMax_CalculatedOnCombatant = Mathf.CeilToInt(CalculateMaxEncumbrance(this));
            myOverEncumbrance = Mathf.Max(0f, myData.myEncumbrance - myMaxEncumbrance);
            // MoveTowards steps by over/cap and never passes the floor. With speedMax 6, cap 10
            // and encumbrance 15: over is 5, the step is 0.5, and the speed is 5.5. With
            // encumbrance 50 the step is 4, which stops at 2.
            speedMax_PostEncumbrance = Mathf.MoveTowards(speedMax, minEncumberedSpeed, myOverEncumbrance / myMaxEncumbrance);
            myData.CalculateEncumbranceDowngrades();
            // Encumbrance downgrade levels lower the acrobatic level used for dodge animations,
            // floored at 0.
            Anim_CharacterPacks.SetAnimations_Dodge(this, Mathf.Max(0, coreSkill_Acrobatic - myData.myEncumbrance_DowngradeLevels));
        }
    }
    /// <summary>
    /// Static so it works for any combatant: the EncumbranceCap attribute result passed through the
    /// EncumbranceMax bonuses.
    /// </summary>
    public static float CalculateMaxEncumbrance(Combatant_Base inDude)
    {
        return Bonus_Manager.ReturnValueWithBonus(inDude, BonusType.EncumbranceMax, Stats_Manager.ReturnAttributeActionCalc(inDude, Stats_Manager.AttributeAction.EncumbranceCap));
    }
    public override void SetCoreSkillValues()
    {
        // coreSkill_Ranged feeds NoobAim and ReturnAimOffset, and coreSkill_Acrobatic picks the
        // dodge animations.
        coreSkill_Unarmed = Catalog_Skills.ReturnCoreSkillLevel(myData, Catalog_Skills.CoreSkillGroup_Unarmed);
        coreSkill_Melee = Catalog_Skills.ReturnCoreSkillLevel(myData, Catalog_Skills.CoreSkillGroup_Melee);
        coreSkill_Ranged = Catalog_Skills.ReturnCoreSkillLevel(myData, Catalog_Skills.CoreSkillGroup_Ranged);
        coreSkill_Acrobatic = Catalog_Skills.ReturnCoreSkillLevel(myData, Catalog_Skills.CoreSkillGroup_Acrobatic);
    }

    public override void SetSubSkillValues()
    {
        // The tactical bar level comes from three tiered skills, handled as one group.
        subSkill_TacBar = Catalog_Skills.ReturnCoreSkillLevel(myData, new SkillsList[] { SkillsList.TacticalNovice, SkillsList.TacticalJourneyman, SkillsList.TacticalMaster });
    }

    protected override void ApplyExecutions()
    {
        // Both execution lists are formatted before the defaults are set. AddItemToSlot and
        // RemoveItemFromSlot later add and remove weapon executions on the offensive list.
        Execution_Manager.FormatExecuteList(ref myExecutes_Defensive);

        Execution_Manager.FormatExecuteList(ref myExecutes_Offensive);

        Execution_Manager.SetDefaults(this);
    }

    public override float ReturnAimOffset()
    {
        // Base offset: Lerp from 0 to DefaultOffset by 0.2 × the RangedAccuracy result, so a
        // result of 2 gives 0.08 and a result of 5 or more gives the full 0.2.
        float outOffset = Mathf.Lerp(0f, DefaultOffset, 0.2f * Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.RangedAccuracy));
        if (!amAiming)
        {
            // Each penalty closes part of the remaining gap to DefaultOffset: 10% when not aiming,
            // 10% without ranged skill, 50% with something in the off hand, 15% when walking, and
            // 20% × aimMovePenalty. From 0.08, not aiming gives 0.08 + 0.1 × 0.12 = 0.092.
            outOffset = Mathf.Lerp(outOffset, DefaultOffset, 0.1f);
        }
        if (coreSkill_Ranged <= 0)
        {
            outOffset = Mathf.Lerp(outOffset, DefaultOffset, 0.1f);
        }
        if (AmHoldItem(1))
        {
            outOffset = Mathf.Lerp(outOffset, DefaultOffset, 0.5f);
        }
        // The walking penalty applies only above a move speed of 0.2 and without the
        // no-walk-penalty flag.
        if (!can_NoWalkPenalty && myAnimator.moveSpeed > 0.2f)
        {
            outOffset = Mathf.Lerp(outOffset, DefaultOffset, 0.15f);
        }
        outOffset = Mathf.Lerp(outOffset, DefaultOffset, 0.2f * aimMovePenalty);
        // A positive percentage bonus pulls the offset toward 0 by that fraction, clamped. A
        // negative one pushes toward DefaultOffset with LerpUnclamped, so -1.5 carries it past
        // 0.2: from 0.1 it becomes 0.1 + 1.5 × 0.1 = 0.25.
        float minAccuracy = Bonus_Manager.ReturnBonus_Percent(this, BonusType.RangedAccuracy);
        if (minAccuracy != 0f)
        {
            if (minAccuracy > 0f)
            {
                outOffset = Mathf.Lerp(outOffset, 0f, minAccuracy);
            }
            else
            {
                outOffset = Mathf.LerpUnclamped(outOffset, DefaultOffset, -minAccuracy);
            }
        }
        return outOffset;
    }

    /// <summary>
    /// Copies trait and behavior checks into flags. The flags hold the traits as they were at this
    /// call, so it has to run again after traits change.
    /// </summary>
    public override void SetTraitBools()
    {
        base.SetTraitBools();
        // Everyone except Hero characters has trauma regeneration turned off.
        noRegenTrauma = !HaveTrait(TraitList.Hero);
        am_Flankable = MyCard.FlankMe;
        am_Staggerable = HaveTrait(TraitList.StaggerOnLowHealth);
        am_Sniper = HaveBehavior(BehaviorList.Sniper);
        am_Lumbering = HaveTrait(TraitList.Lumbering);
        am_SlowWitted = HaveBehavior(BehaviorList.SlowWitted);
        am_Catlike = HaveBehavior(BehaviorList.Catlike);
        am_NoFallDamage = HaveTrait(TraitList.NoFallDamage);
        am_AutoExecuteImmune = HaveTrait(TraitList.NoExecute_Hilt);
        am_Mindless = HaveBehavior(BehaviorList.Mindless);
        am_Robotic = HaveTrait(TraitList.Robotic);
        noRagdollInCombat = HaveTrait(TraitList.NoCombatRagdoll);
        noPathing = HaveBehavior(BehaviorList.NoPathing);
        infAmmo = HaveTrait(TraitList.InfiniteAmmo);
        noMeleePursue = HaveBehavior(BehaviorList.NoMeleeFlocking);
        am_AlwaysJamAttack = HaveBehavior(BehaviorList.JamAttack);
        am_FreeAttacker = HaveBehavior(BehaviorList.FreeAttacker);
        am_NoExecute = HaveTrait(TraitList.NoExecute_Local);
        // Needs a positive tactical bar as well as the MovingTarget skill.
        am_MovingTacBarBonus = MyTacBar > 0f && HaveSkill(SkillsList.MovingTarget);
        am_StableRanged = HaveTrait(TraitList.StableRanged);
        // Tantrum needs both the trait and an angry special animation in the current set.
        am_Tantrum = HaveTrait(TraitList.H2HAngry) && myAnimSet.Special_Angry != null;
        if (HaveTrait(TraitList.TrickyHead))
        {
            // Not a flag: this registers a head shake on the head and chest bones as a side
            // effect.
            Char_AnimController.HeadShake.AddHeadShake(this, myAnimator.myHead, myAnimator.myChest);
        }
        ignoreSquadLockForGibbing = HaveTrait(TraitList.NoIncap);
    }

    public override float ReturnSpeedMultiplier()
    {
        // Inside a door path, the entrance's multiplier is returned alone, without the
        // carried-weight factor.
        if (AmDoorPath_Inside() && currentEntrance)
        {
            return currentEntrance.useSpeedMult;
        }
        float outSpeed = 1f;
        // Aiming takes priority over blocking, and blocking over sprinting. A character that
        // cannot aim and move gets 0 while aiming.
        if (amAiming)
        {
            outSpeed = (!can_AimAndMove) ? 0f : speedAimWalkMult;
        }
        else if (AmBlocking())
        {
            outSpeed = speedBlocking;
        }
        else if (amSprinting)
        {
            // Sprint is never slower than walking: a multiplier of 1.5 with buildup 0.5 and no
            // bonus gives 0.75, which is raised to 1.
            outSpeed = Mathf.Max(1f, speedSprintMult * speedSprintBuildup + MyCard.Speed_SprintBonus);
        }
        return outSpeed * speedMod_FromCarried;
    }

    public override void ApplyUnarmed()
    {
        for (int a = 0; a < myUnarmed.Length; a++)
        {
            if (myUnarmed[a] != null)
            {
                Object.Destroy(myUnarmed[a].gameObject);
            }
            // Indexes 4 and up use the headbutt data, 2 and up the kick data, and the rest the
            // fist data. An index falls back to the next choice when that data or its card name is
            // missing, so index 4 without a headbutt uses the kick.
            myUnarmed[a] = Item_Held.CreateHeld(a > 3 && myData.myHeadbutt != null && myData.myHeadbutt.myCardName != null ? myData.myHeadbutt : a > 1 && myData.myKick != null && myData.myKick.myCardName != null ? myData.myKick : myData.myUnarmed, myTransform.position, myTransform.rotation);
            Object.Destroy(myUnarmed[a].myRigidbody);
            myUnarmed[a].myOwner = this;
            SetUnarmedPlacement(a);
            myUnarmed[a].enabled = (myUnarmed[a].myAnimator.enabled = false);
            myUnarmed[a].name += "_" + base.name + "_" + a;
            myUnarmed[a].heldHand = a;
            myUsedWeapon[a] = myUnarmed[a];
        }
        base.ApplyUnarmed();
    }

    /// <summary>
    /// 0–1 map to the hands, 2–3 to the feet (index minus 2), 4 to the head, and anything higher to
    /// the root transform.
    /// </summary>
    public Transform ReturnUnarmedParent(int inSlot)
    {
        if (inSlot <= 1)
        {
            return myAnimator_Character.myHands[inSlot];
        }
        if (inSlot <= 3)
        {
            return myAnimator_Character.myFeet[inSlot - 2];
        }
        if (inSlot == 4)
        {
            return myAnimator_Character.myHead;
        }
        return myTransform;
    }

    public override void SetUnarmedPlacement(int inSlot)
    {
        myUnarmed[inSlot].myTransform.SetParent(ReturnUnarmedParent(inSlot));
        // Placed 0.2 to the local left of the bone, facing the bone's -right, at unit scale.
        myUnarmed[inSlot].myTransform.localPosition = Vector3.left * 0.2f;
        myUnarmed[inSlot].myTransform.forward = -myUnarmed[inSlot].myTransform.parent.right;
        myUnarmed[inSlot].myTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// The two accessors are not symmetric: setting writes the raw speedMax, but reading returns
    /// the encumbered value, which only changes when ApplyBaseStats or ApplyArmorEncumbranceStats
    /// run.
    /// </summary>
    public override float MaxSpeed
    {
        get
        {
            return speedMax_PostEncumbrance;
        }
        set
        {
            speedMax = value;
        }
    }

    public override void SetState(StateList inState)
    {
        // Facing speed is reset first so that the Cover and Melee branches below can set their
        // own.
        myAnimator.ResetFacingSpeed();
        if (inState == StateList.Base)
        {
            // Returning to Base snaps items that were put away back into the hands, unless a
            // reload grab is using the hand.
            if (AmHoldItem(0) && ReturnHeld_Item(0).myAnimator.ReturnAmAway() && myGrabPurpose != GrabList.Reload)
            {
                EnableItemSnap(0);
            }
            if (AmHoldItem(1) && ReturnHeld_Item(1).myAnimator.ReturnAmAway() && myGrabPurpose != GrabList.Reload)
            {
                EnableItemSnap(1);
            }
            myAnimator.ResetHeadAimSpeed();
            ResetCancelActionState();
            MeleeSnapPointReset();
            Teleport_CheckCancel();
        }
        else
        {
            // The weapon being reloaded is in the hand opposite the grab; moving into Cover keeps
            // the reload going.
            if (myGrabPurpose == GrabList.Reload && inState != StateList.Cover && ReturnHeld_Item(1 - hand_Grabbing).amRanged.AmReloading())
            {
                CancelGrabIK(1 - hand_Grabbing);
            }
            if (inState != StateList.Emote)
            {
                ResetWaypoints();
            }
            ClearChargeAttackAction();
            // Items marked dropOnAttack are dropped from the main hand on entering most states.
            // Emote, Interact and a stun that comes from interacting keep them.
            if (ReturnUsedWeapon(0).LinkedHeld.dropOnAttack && inState != StateList.Emote && inState != StateList.Interact && (inState != StateList.Stun || myStunAction != StunAction.Interact))
            {
                DropHeld(0, 0);
            }
        }
        if (inState == StateList.Dead)
        {
            // During a synchronized animation lock nothing here changes. Otherwise the Dead layer
            // plays unless the character is ragdolled or incapacitated, and IK and snaps are
            // released.
            if (!synchAnimLock)
            {
                if (!amRagdoll && !amIncapacitated)
                {
                    myAnimator.SetLayerAnimationFade("Dead", 0, 0.0001f);
                }
                CancelGrabIK();
                DisableItemSnap();
            }
        }
        else if (inState == StateList.Stun)
        {
            if (!amRagdoll)
            {
                // A character in a synch pair plays the Synch layer and others play Stun; hand IK
                // is switched off either way.
                if (synchFollower || synchLeader)
                {
                    myAnimator.SetLayerAnimationFade("Synch", 0, 0.05f);
                }
                else
                {
                    myAnimator.SetLayerAnimationFade("Stun", 0, 0.005f);
                }
            }
            myAnimator_Character.IK_Disable();
            DisableItemSnap();
        }
        else
        {
            // Every state other than Dead and Stun, Base included, clears combo claims and the
            // melee stunlock count.
            AI_TargetClaimer.ClearComboClaimer(this);
            timesHitMelee_Stunlock = 0;
        }
        if (inState != StateList.Emote)
        {
            if (inState == StateList.Cover)
            {
                myAnimator.SetLayerAnimationFade("Cover", 0, 0.1f);
                DisableItemSnap();
                myController.LockDirectionKeys();
                // Cover locks the direction keys and turns at 10 × turretAimSpeed^1.5; a turret
                // aim speed of 4 gives 80.
                myAnimator.SetFacingSpeed(10f * Mathf.Pow(myTurretAimSpeed, 1.5f));
            }
            else if (inState == StateList.Grapple)
            {
                myAnimator.SetLayerAnimationFade("Grapple_Idle", 0, 0.05f);
                DisableItemSnap();
            }
        }
        if (inState == StateList.Interact)
        {
            myAnimator.SetLayerAnimationFade("Interact", 0, 0.1f);
            myAnimator_Character.IK_Disable();
            DisableItemSnap();
        }
        if (inState == StateList.Dodge)
        {
            // On a dodge, each held ranged weapon stays snapped if the character has ShootDodge,
            // and other held items are unsnapped. An empty hand loses its IK unless the other
            // hand's weapon shows in the off hand.
            for (int a = 0; a <= 1; a++)
            {
                if (AmHoldItem(a))
                {
                    if (AmHoldItem(a) && !ReturnUsedWeapon(a).LinkedHeld.ReturnAmMeleeOrThrown() && Stats_Manager.HaveSkill(this, SkillsList.ShootDodge))
                    {
                        EnableItemSnap(a);
                    }
                    else
                    {
                        DisableItemSnap(a);
                    }
                }
                else if (!ReturnUsedWeapon(1 - a).HaveTrait(WeaponTraits.ShowInOffHand))
                {
                    myAnimator_Character.IK_Disable(a);
                }
            }
            Stage_Manager.BroadcastXP(this, DamageSource.Terrain, 1f + Stats_Manager.ReturnSkewedAcroXP(1f, this));
        }
        else
        {
            // Every state except Dodge turns friction back on.
            EnableFriction(true);
        }
        if (inState == StateList.Melee)
        {
            myAnimator.ResetIKValues();
            // Entering Melee unsnaps with the StableHold override and turns at twice the cover
            // rate.
            DisableItemSnap(true);
            myAnimator.SetFacingSpeed(20f * Mathf.Pow(myTurretAimSpeed, 1.5f));
        }
        else if (myState == StateList.Melee)
        {
            myAnimator.SetComboEnd(false);
            nextMeleeAttackLockedIn = false;
            Combat_Manager.EndMeleeAttack(this);
            myMeleeAction = MeleeAction.NONE;
        }
        if (inState == StateList.Charging)
        {
            myAnimator.ResetIKValues();
            DisableItemSnap();
        }
        // The state itself is assigned inside SetStateLite. All checks above compare the new state
        // with the old myState.
        SetStateLite(inState);
        myAnimator_Character.ResetSnapPositions();
        myPassiveAction = PassiveAction.NONE;
        myStunAction = StunAction.NONE;
        ClearJumpAction();
        inMeleeSwing = false;
        amSwapping = false;
        if (inState != StateList.Cover && inState != StateList.Base)
        {
            // Queued shots (-1 means none) survive only into Cover and Base.
            myFrame_FireQueue[0] = myFrame_FireQueue[1] = -1f;
        }
    }
    /// <summary>
    /// Lighter transition that throws, pickups and stuns call directly. If a pickup is pending and
    /// its target still has no owner, the item is picked up here, so an interrupted pickup still
    /// collects the item.
    /// </summary>
    public override void SetStateLite(StateList inState)
    {
        if (inState != StateList.Charging)
        {
            myFrame_ChargingUp = -1f;
        }
        if (inState != StateList.Melee && myMeleeAction != MeleeAction.NONE)
        {
            Combat_Manager.EndMeleeAttack(this);
        }
        if (myState == StateList.Interact && inState != StateList.Interact)
        {
            ClearInteractiveTargetAndDetails();
        }
        if (myGrabPurpose == GrabList.Pickup && myPickupTarget && !myPickupTarget.myOwner)
        {
            PickupItem();
        }
        base.SetStateLite(inState);
        // myState is the new state from here. On entering Base a reload that was in progress is
        // resumed, main hand first.
        if (myState == StateList.Base)
        {
            Combat_Manager.ClearMeleeComboLock(this);
            if (ReturnUsedWeapon(0).LinkedHeld.AmReloading())
            {
                ReloadWeapon(ReturnUsedWeapon(0).LinkedRanged);
            }
            else if (ReturnUsedWeapon(1).LinkedHeld.AmReloading())
            {
                ReloadWeapon(ReturnUsedWeapon(1).LinkedRanged);
            }
        }
    }

    public override bool ReturnAmSprintableCharacter()
    {
        // Sprinting is allowed with at most one encumbrance downgrade level.
        return base.ReturnAmSprintableCharacter() && myData.myEncumbrance_DowngradeLevels <= 1;
    }

    public override bool ReturnCancelSprint()
    {
        return base.ReturnCancelSprint() || amAiming || amBlocking_Active;
    }

    /// <summary>
    /// Slot 0 is held and slot 1 is stowed; the hand is 0 or 1. Indexes are not checked.
    /// </summary>
    public Item_Held ReturnItem(int inSlot, int inHand)
    {
        return itemArray[inSlot][inHand];
    }
    public override Item_Held ReturnStowed_Item(int inHand)
    {
        return myItemsStowed[inHand];
    }
    public override bool AmStowItem(int inHand)
    {
        return myItemsStowed[inHand] != null;
    }
    /// <summary>
    /// Linear search that returns {slot, hand}, or null if the item is not found. A null argument
    /// matches the first empty entry.
    /// </summary>
    public int[] ReturnItemSlotAndHand(Item_Held inItem)
    {
        for (int i = 0; i < itemArray.Length; i++)
        {
            for (int j = 0; j < itemArray[i].Length; j++)
            {
                if (inItem == itemArray[i][j])
                {
                    return new int[2]
                    {
                        i,
                        j
                    };
                }
            }
        }
        return null;
    }
    public override List<Item_Held> ReturnAllHeldAndStowedItems()
    {
        // The list has a fixed size of five and keeps null entries for empty hands and a missing
        // throwable, so callers must check each entry.
        List<Item_Held> returnList = new List<Item_Held>();
        returnList.AddRange(myItemsHeld);
        returnList.AddRange(myItemsStowed);
        returnList.Add(myItemThrown);
        return returnList;
    }
    public override Item_Ranged ReturnThrown_Item()
    {
        return myItemThrown;
    }
    public override void DespawnAllItems()
    {
        base.DespawnAllItems();
        DestroyThrown();
    }

    public void DestroyHeld(int inSlot, int inHand)
    {
        // Drops the item through DropHeld, which clears its slot, and then despawns it.
        Item_Held door = ReturnItem(inSlot, inHand);
        if ((bool)door)
        {
            DropHeld(inSlot, inHand);
            door.DeSpawn();
        }
    }
    public void DestroyThrown()
    {
        // DropThrowable(false) skips the droppable check, so the slot is cleared before the
        // despawn.
        if ((bool)ReturnThrown_Item())
        {
            Item_Ranged door = ReturnThrown_Item();
            DropThrowable(false);
            door.DeSpawn();
        }
    }
    public override void CollectHeld(Item_Held inItem, int inSlot, int inHand)
    {
        // Returns without change if the item is null or cannot be collected into this slot.
        if (!inItem || !CanCollectItem(inItem, inSlot))
        {
            return;
        }
        // alwaysOffHand items are forced into hand 1. Otherwise an empty main hand takes the item
        // whatever hand was asked for.
        if (inItem.alwaysOffHand)
        {
            inHand = 1;
        }
        else if (!ReturnItem(inSlot, 0))
        {
            inHand = 0;
        }
        // An occupant that cannot be dropped blocks the collection; one that can is dropped.
        if (ReturnItem(inSlot, inHand))
        {
            if (!ReturnItem(inSlot, inHand).CanBeDropped())
            {
                return;
            }
            RemoveItemFromSlot(inSlot, inHand, true);
        }
        // If either item needs both hands, the other hand is emptied and the new item goes to the
        // main hand.
        if (ReturnItem(inSlot, 1 - inHand) && (inItem.occupyBothHands || ReturnItem(inSlot, 1 - inHand).occupyBothHands))
        {
            RemoveItemFromSlot(inSlot, 1 - inHand, true);
            inHand = 0;
        }
        Item_Held item_Held = ReturnItem(inSlot, 0);
        Item_Held item_Held2 = ReturnItem(inSlot, 1);
        // mainHandPriority decides which item takes the main hand. Example: a new item with
        // priority 1 headed for hand 0 while the off hand holds priority 3 — the off-hand item
        // moves to hand 0 and the new one goes to hand 1.
        if (inHand == 0 && (bool)item_Held2 && item_Held2.mainHandPriority > inItem.mainHandPriority)
        {
            RemoveItemFromSlot(inSlot, 1, false);
            AddItemToSlot(item_Held2, inSlot, 0);
            inHand = 1;
        }
        else if (inHand == 1 && (bool)item_Held && item_Held.mainHandPriority < inItem.mainHandPriority)
        {
            RemoveItemFromSlot(inSlot, 0, false);
            AddItemToSlot(item_Held, inSlot, 1);
            inHand = 0;
        }
        AddItemToSlot(inItem, inSlot, inHand);
        item_Held = ReturnItem(inSlot, 0);
        item_Held2 = ReturnItem(inSlot, 1);
        if (item_Held2 && item_Held)
        {
            // A larger melee off-hand item swaps into the main hand (AdjustWhichItemInHand puts
            // its first argument in hand 0), unless it is always off-hand or either item is
            // ranged.
            if (item_Held.myData.mySize_Modded < item_Held2.myData.mySize_Modded && !item_Held2.amRanged && !item_Held.amRanged && !item_Held2.alwaysOffHand)
            {
                AdjustWhichItemInHand(item_Held2, item_Held, inSlot, out item_Held, out item_Held2);
            }
            // If the pair cannot be dual-wielded, equal-priority items where the off hand is
            // ranged get a swap when dual ranged works that way round. Otherwise the off-hand item
            // is dropped, after a swap if it is the new item, so the new item is the one kept.
            if (!myData.ReturnCanDual(item_Held.myData, item_Held2.myData))
            {
                if (item_Held.mainHandPriority == item_Held2.mainHandPriority && (bool)item_Held2.amRanged && myData.ReturnCanDual_Ranged(item_Held2.myData, item_Held.myData))
                {
                    AdjustWhichItemInHand(item_Held2, item_Held, inSlot, out item_Held, out item_Held2);
                }
                else if (ReturnItem(inSlot, 1))
                {
                    if (ReturnItem(inSlot, 1) == inItem)
                    {
                        AdjustWhichItemInHand(item_Held2, item_Held, inSlot, out item_Held, out item_Held2);
                    }
                    RemoveItemFromSlot(inSlot, 1, true);
                }
            }
        }
        // Main-hand updates (stats, animations) run only when the held slot was touched.
        HeldItemUpdateInfo(inSlot == 0, false);
    }
    public override void DropHeld(Item_Held inItem)
    {
        // Items not found in either slot are ignored.
        int[] array = ReturnItemSlotAndHand(inItem);
        if (array != null)
        {
            DropHeld(array[0], array[1]);
        }
    }
    public override void DropHeld(int inSlot, int inHand)
    {
        // Refuses empty slots, undroppable items, and NoDrop characters unless a disarm forces the
        // drop.
        if (!ReturnItem(inSlot, inHand) || !ReturnItem(inSlot, inHand).CanBeDropped() || !disarmForceDrop && HaveTrait(TraitList.NoDrop))
        {
            return;
        }
        RemoveItemFromSlot(inSlot, inHand, true);
        // Whatever is left in hand 1 moves to the main hand unless it is always off-hand. After
        // dropping hand 1 this finds nothing.
        Item_Held item_Held = ReturnItem(inSlot, 1);
        if ((bool)item_Held && !item_Held.alwaysOffHand)
        {
            RemoveItemFromSlot(inSlot, 1, false);
            AddItemToSlot(item_Held, inSlot, 0);
        }
        HeldItemUpdateInfo(inSlot == 0, true);
    }
    public override void DropAllHeld(bool unparentStowedObjects, bool applyVelocityIfRagdoll, bool amIncappedPlayer, bool destroyOnDrop)
    {
        // NoDrop characters keep everything unless the items are being destroyed.
        if (HaveTrait(TraitList.NoDrop) && !destroyOnDrop)
            return;
        {
            Item_Held[][] array = new Item_Held[2][]
            { myItemsHeld, myItemsStowed };
            for (int i = 0; i <= 1; i++)
            {
                // Held row first, then stowed; within each row the off hand goes before the main
                // hand.
                for (int j = 1; j >= 0; j--)
                {
                    Item_Held item_Held = array[i][j];
                    if (item_Held && item_Held.CanBeDropped())
                    {
                        if (destroyOnDrop)
                        {
                            RemoveItemFromSlot(i, j, true);
                            item_Held.DeSpawn();
                            continue;
                        }
                        // An incapacitated player keeps items unless they carry the NoStow trait.
                        if (amIncappedPlayer && !item_Held.myData.myWeaponTraits.Contains(WeaponTraits.NoStow))
                        {
                            continue;
                        }
                        // Held items and, when asked, stowed items are removed and dropped.
                        // Otherwise stowed items stay in their slots but become pickupable in the
                        // room.
                        if (i == 0 | unparentStowedObjects)
                        {
                            RemoveItemFromSlot(i, j, true);
                        }
                        else
                        {
                            item_Held.MakePickupable(myRoom);
                        }
                        if (applyVelocityIfRagdoll && (bool)item_Held.myRigidbody && !item_Held.myRigidbody.isKinematic)
                        {
                            // Loose items take the average of the hip and chest velocities plus a
                            // random impulse torque.
                            item_Held.myRigidbody.velocity = (myAnimator_Character.myHips.GetComponent<Rigidbody>().velocity + myAnimator_Character.myChest.GetComponent<Rigidbody>().velocity) / 2f;
                            item_Held.myRigidbody.AddTorque(PriteVan.randVect(-10, 10) / 8f, ForceMode.Impulse);
                            item_Held.myRigidbody.useGravity = true;
                        }
                    }
                }
            }
        }
        // Incapacitated players keep the throwable. Otherwise it is despawned when destroying, or
        // dropped or made pickupable when Lootable; other throwables are left in place.
        if ((bool)myItemThrown && !amIncappedPlayer)
        {
            Item_Ranged item_Ranged = myItemThrown;
            if (destroyOnDrop)
            {
                item_Ranged.DeSpawn();
            }
            else if (myItemThrown.myData.myWeaponTraits.Contains(WeaponTraits.Lootable))
            {
                if (unparentStowedObjects)
                {
                    DropThrowable(true);
                }
                else
                {
                    item_Ranged.MakePickupable(myRoom);
                }
            }
        }
        HeldItemUpdateInfo(true, false);
    }
    public override void CollectThrowable(Item_Ranged inThrowable)
    {
        // Collection fails on a null item or when the current throwable refuses to drop.
        // Player-squad characters that are not menu dummies get a popup only when both items
        // exist.
        if (!inThrowable || myItemThrown && !DropThrowable(true))
        {
            if ((!amMenuDummy && Squad_Main.AmPlayerSquad(MySquad)) && inThrowable && myItemThrown)
            {
                UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, ReturnAimPoint_Head(), myRoom, null, "<color=red><i>" + myItemThrown.myData.myNameShort + " can't be dropped!</i></color>", 60, 1f, Vector3.up);
            }
        }
        else
        {
            // Picked up with hand -1; ClearItemFromSlot uses heldHand -1 to recognise the
            // throwable. The item is parked at the animator's throwable point.
            inThrowable.ItemPickup(this, -1, true);
            inThrowable.myAnimator.PutMeAway(myAnimator.ReturnThrowablePoint().parent, myAnimator.ReturnThrowablePoint().localPosition, myAnimator.ReturnThrowablePoint().rotation);
            myData.HoldThrowable(inThrowable.myData);
            myItemThrown = inThrowable;
            myHealthUI?.WeaponBar_Add(myItemThrown, 2);
            Weapon_Stats.PlaySound(inThrowable.myStats, WeaponSounds.Equip, 0.75f);
            ThrownItemUpdateInfo();
        }
    }
    public override bool DropThrowable(bool checkIfDroppable, Item_Held inThrowable)
    {
        // Only drops when the given item really is the current throwable.
        return myItemThrown == inThrowable && DropThrowable(checkIfDroppable);
    }
    public override bool DropThrowable(bool checkIfDroppable)
    {
        // Menu dummies skip the droppable check. Returns true only after the item is dropped into
        // the room and the data field, this field and UI bar 2 are cleared.
        if (!myItemThrown || (checkIfDroppable && !amMenuDummy && !myItemThrown.CanBeDropped()))
        {
            return false;
        }
        myItemThrown.ItemDrop(myRoom);
        ClearThrowableFromSlot();
        myHealthUI?.WeaponBar_Remove(2);
        return true;
    }

    public void CollectHeld_Dummy(Item_Held inHeld, int inHand)
    {
        myItemsHeld[inHand] = inHeld;
        myUsedWeapon[inHand] = (inHeld ? inHeld : myUnarmed[inHand]);
    }

    public override void DropItemsStuckInMe()
    {
        base.DropItemsStuckInMe();
    }

    /// <summary>
    /// Makes every held, stowed and thrown item unpickupable again, undoing the pickupable state
    /// DropAllHeld can leave on stowed items.
    /// </summary>
    private void ReclaimMyHeldItems()
    {
        for (int a = 0; a <= 1; a++)
        {
            for (int b = 0; b <= 1; b++)
            {
                Item_Held item = ReturnItem(a, b);
                if ((bool)item)
                {
                    item.MakeUnpickupable();
                }
            }
        }
        if ((bool)myItemThrown)
        {
            myItemThrown.MakeUnpickupable();
        }
    }

    public override void SwapHeldWithStowed(bool ignoreState)
    {
        // Swapping is refused under a swap lock, outside Base or Cover unless ignoreState is set,
        // and for NoSwap characters.
        if (SwapWeaponsLock || (!ignoreState && myState != StateList.Base && myState != StateList.Cover) || HaveTrait(TraitList.NoSwap))
            return;
        base.SwapHeldWithStowed(ignoreState);
        myController.ResetAttackKeys();
        CancelGrabIK();
        // Snapshots of both rows are taken before any removal, because RemoveItemFromSlot nulls
        // the live arrays.
        Item_Held[] array = new Item_Held[2] { myItemsHeld[0], myItemsHeld[1] };
        Item_Held[] array2 = new Item_Held[2] { myItemsStowed[0], myItemsStowed[1] };
        Item_Held[][] array3 = new Item_Held[2][] { myItemsHeld, myItemsStowed };
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (array3[i][j])
                {
                    // Removed without dropping so the same objects can be re-added in the other
                    // row.
                    RemoveItemFromSlot(i, j, false);
                }
            }
        }
        // Row 0 now lists the old stowed items, which become held, and row 1 the old held items,
        // which become stowed.
        array3 = new Item_Held[2][] { array2, array };
        for (int k = 0; k < 2; k++)
        {
            for (int l = 0; l < 2; l++)
            {
                if (!array3[k][l])
                {
                    continue;
                }

                if (k == 0 && (bool)array[l])
                {
                    // A newly held item starts its snap into the hand from where that hand's
                    // previous item was, and not from its stow point.
                    array3[k][l].myTransform.position = array[l].myTransform.position;
                }

                // Items with the NoStow trait cannot go to the stowed row and are dropped into the
                // room.
                if (k == 1 && (bool)array3[k][l] && array3[k][l].myData.myWeaponTraits.Contains(WeaponTraits.NoStow))
                {
                    array3[k][l].ItemDrop(myRoom);
                }
                else
                {
                    AddItemToSlot(array3[k][l], k, l);
                }
            }
        }
        // Stow sounds play only when the main hand ends up empty.
        if (!AmHoldItem(0))
        {
            if (AmStowItem(0))
            {
                Weapon_Stats.PlaySound(ReturnStowed_Item(0).myStats, WeaponSounds.Stow, 0.75f);
            }
            if (AmStowItem(1))
            {
                Weapon_Stats.PlaySound(ReturnStowed_Item(1).myStats, WeaponSounds.Stow, 0.75f);
            }
        }
        Combat_Manager.EndBlock(this);
        HeldItemUpdateInfo(true, false);
    }

    /// <summary>
    /// Clears both hands of the slot without dropping and refills them as given; the out values let
    /// the caller refresh its locals. Both hands must be occupied and both items non-null, since
    /// RemoveItemFromSlot and AddItemToSlot dereference the item.
    /// </summary>
    public void AdjustWhichItemInHand(Item_Held inItem0, Item_Held inItem1, int inSlot, out Item_Held return0, out Item_Held return1)
    {
        RemoveItemFromSlot(inSlot, 0, false);
        RemoveItemFromSlot(inSlot, 1, false);
        AddItemToSlot(inItem0, inSlot, 0);
        AddItemToSlot(inItem1, inSlot, 1);
        return0 = inItem0;
        return1 = inItem1;
    }
    public void HeldItemUpdateInfo(bool slot0Changed, bool checkAddSwapAIModule = false)
    {
        // Main-hand changes recompute combat stats, animations, lean-back, combat-idle
        // eligibility, the controller wand flag, an optional AI swap task and flanking.
        if (slot0Changed)
        {
            ApplyCombatStats();
            Anim_CharacterPacks.SetAnimations_AllCombat(this);
            // Lean-back is 15 × (1 + weapon scale − character scale), floored at 0: a weapon scale
            // of 1.2 on a scale-1 character gives 18, and on a scale-2.5 character gives 0.
            myAnimator_Character.leanBackAmount = ReturnUsedWeapon(0).LinkedHeld.leanBackWield ? Mathf.Max(0f, 15f * (1f + ReturnUsedWeapon(0).Data.myScale - MyScale)) : 0f;
            disableCombatIdle_ByWeapon = ReturnUsedWeapon(0).LinkedHeld.throwOnly || ReturnUsedWeapon(0).LinkedHeld.notAWeapon;
            if (HaveController())
            {
                myController.erraticGunWave = ReturnUsedWeapon(0).HaveTrait(WeaponTraits.MagicWand) || HaveBehavior(BehaviorList.MagicWandAllAutos);
                myController.DeselectExecuteTarget();
            }
            if (checkAddSwapAIModule)
            {
                Controller_NPC.AttemptAddOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_ToValid));
            }
            ResetFlankable();
        }
        // Run on every change, because stowed weight also slows movement.
        SetMoveSpeedFromCarried();
        Controller_NPC.AttemptApplyModuleSet(myController, new AI_Modules.Modules(Controller_NPC.SetWeaponBasedModules));
    }
    public void ThrownItemUpdateInfo()
    {
        Anim_CharacterPacks.SetAnimations_Throw(this, true);
    }
    public void DestroyAllHeld()
    {
        // The off hand is despawned before the main hand.
        if (AmHoldItem(1))
        {
            ReturnHeld_Item(1).DeSpawn();
        }
        if (AmHoldItem(0))
        {
            ReturnHeld_Item(0).DeSpawn();
        }
    }
    public void DestroyAllItems()
    {
        // Held items first, then stowed (off hand first), then the throwable.
        DestroyAllHeld();
        if (AmStowItem(1))
        {
            ReturnStowed_Item(1).DeSpawn();
        }
        if (AmStowItem(0))
        {
            ReturnStowed_Item(0).DeSpawn();
        }
        if ((bool)myItemThrown)
        {
            myItemThrown.DeSpawn();
        }
    }
    /// <summary>
    /// Sole path for putting an item in a slot: it updates the grid, used weapon, data, snap, melee
    /// speed, executions or stow placement, pickup state, UI and equip sound. inItem must not be
    /// null.
    /// </summary>
    public void AddItemToSlot(Item_Held inItem, int inSlot, int inHand)
    {
        itemArray[inSlot][inHand] = inItem;
        if (inSlot == 0)
        {
            myUsedWeapon[inHand] = inItem;
        }
        if (!amMenuDummy)
        {
            myData.HoldItem(inSlot, inHand, inItem.myData);
        }
        if (inSlot == 0)
        {
            SetDefaultSnap(inHand);
            CalculateMeleeSpeed_Weapon(inHand);
            // Main-hand and off-hand placement add different execution lists from the weapon card;
            // RemoveItemFromSlot removes the matching list.
            Execution_Manager.ApplyExecutes(myExecutes_Offensive, (inHand == 0) ? inItem.myData.MyCard_Weapon().Executions_MainHand : inItem.myData.MyCard_Weapon().Executions_OffHand);

        }
        else
        {
            // Stowed items are placed on the back or side sockets by StowItem.
            StowItem(inItem, inHand);
        }
        // A change in the off hand re-snaps the main hand, because AssignItemHandPivot picks the
        // main-hand pivot from whether hand 1 is occupied.
        if (inHand == 1 && AmHoldItem(0))
        {
            SetDefaultSnap(0);
        }
        inItem.ItemPickup(this, inHand, inSlot == 1);
        inItem.DeselectObject();
        if (inSlot == 0 && amPlayer)
        {
            myHealthUI?.WeaponBar_Add(inItem, inHand);
            Controller_Base.UpdateUI_ItemPickup(this);
        }
        // The equip sound is the main-hand item's, even when the new item went into the off hand.
        if (inSlot == 0 && AmHoldItem(0))
        {
            Weapon_Stats.PlaySound(ReturnHeld_Item(0).myStats, WeaponSounds.Equip, 0.75f);
        }
        inItem.myAnimator.ResetAimUp();
    }
    /// <summary>
    /// Mirror of AddItemToSlot. The slot must be occupied, since the removed item is dereferenced
    /// below whether or not it is dropped.
    /// </summary>
    public Item_Held RemoveItemFromSlot(int inSlot, int inHand, bool dropMe)
    {
        Item_Held item = itemArray[inSlot][inHand];
        itemArray[inSlot][inHand] = null;
        if (inSlot == 0)
        {
            myUsedWeapon[inHand] = myUnarmed[inHand];
        }
        if (!amMenuDummy)
        {
            myData.RemoveItem(inSlot, inHand);
        }
        if (inSlot == 0)
        {
            CancelReload();
            // The grab IK of the affected hand is cancelled, and the other hand's too if that hand
            // is empty.
            if (inHand == 0 || !AmHoldItem(0))
            {
                CancelGrabIK(0);
            }
            if (inHand == 1 || !AmHoldItem(1))
            {
                CancelGrabIK(1);
            }
            // -1 means no queued shot; ReturnCanSwapWeapons checks for this value.
            myFrame_FireQueue = new float[2]
            {
            -1f,
            -1f
            };
            amAiming = false;
            AssignOffHandTask();
            CalculateMeleeSpeed_Weapon(inHand);
            Execution_Manager.RemoveExecutes(myExecutes_Offensive, (inHand == 0) ? item.myData.MyCard_Weapon().Executions_MainHand : item.myData.MyCard_Weapon().Executions_OffHand);

        }
        if (inHand == 1 && AmHoldItem(0))
        {
            SetDefaultSnap(0);
        }
        if (dropMe)
        {
            item.ItemDrop(myRoom);
        }
        if (inSlot == 0 && amPlayer)
        {
            myHealthUI?.WeaponBar_Remove(inHand);
            Controller_Base.UpdateUI_ItemPickup(this);
        }
        // Even items that are removed only to be re-added get this push: the character's velocity
        // plus 1.5 down, and a random impulse torque of up to ±0.6 back and ±0.5 on the other two
        // axes.
        item.myRigidbody.velocity = myRigidbody.velocity + Vector3.down * 1.5f;
        item.myRigidbody.AddRelativeTorque(Vector3.back * (float)PriteVan.randNum(-60, 60) / 100f + Vector3.right * (float)PriteVan.randNum(-50, 50) / 100f + Vector3.up * (float)PriteVan.randNum(-50, 50) / 100f, ForceMode.Impulse);
        item.amDeadlyThrown = false;
        return item;
    }
    public override void ClearItemFromSlot(Item_Held inItem)
    {
        // heldHand -1 marks the throwable. For held or stowed items only the grid entry is
        // cleared, without touching data or used weapon.
        if (inItem.heldHand == -1)
        {
            ClearThrowableFromSlot();
            return;
        }
        int[] array = ReturnItemSlotAndHand(inItem);
        if (array != null)
        {
            itemArray[array[0]][array[1]] = null;
        }
    }
    public override void ClearThrowableFromSlot()
    {
        myData.RemoveThrowable();
        myItemThrown = null;
    }
    public override void PickupItem()
    {
        if (!myPickupTarget)
        {
            return;
        }
        // The item goes into the held slot in hand_PickupWeapon; a held item in the other hand is
        // then re-snapped.
        PickupItem(myPickupTarget, hand_PickupWeapon, 0);
        if (AmHoldItem(1 - hand_PickupWeapon))
        {
            EnableItemSnap(1 - hand_PickupWeapon);
        }
        myPickupTarget = null;
        hand_PickupWeapon = 0;
    }
    public bool ReturnSlidePickupConditions()
    {
        // A slide pickup needs the PickupLeaping skill and an active sprint, and either a path
        // that is not a pickup path or enemies in the room.
        if (myPathfindPurpose != Pathfind_Main.PathPurpose.Pickup || HaveEnemiesInRoom())
        {
            return Stats_Manager.HaveSkill(this, SkillsList.PickupLeaping) && amSprinting;
        }
        return false;
    }
    public override bool ReturnCanSwapWeapons()
    {
        // Every condition must hold: no swap already running, no lock, no queued shots, Base or
        // Cover, at least one item to move, no uninterruptable animation and free hands.
        if (!amSwapping && !SwapWeaponsLock && myFrame_FireQueue[0] == -1f && myFrame_FireQueue[1] == -1f && (myState == StateList.Base || myState == StateList.Cover) && (AmStowItem(0) || AmStowItem(1) || AmHoldItem(0) || AmHoldItem(1)) && !InUninterruptableAnimation() && ReturnHandsUnrestrained())
        {
            return !HaveTrait(TraitList.NoSwap);
        }
        return false;
    }
    public override void PlayEquipmentJangleAudio(float inMod)
    {
        // Only on screen, above encumbrance 2, and once the 60-frame timer is reached; above 10
        // the heavier sound is used.
        if (seenByCamera && myData.myEncumbrance > 2f && PriteVan.ScaledTimerFrameReached(myFrame_LastJangle, 60f))
        {
            Audio_Manager.PlaySound(myData.myEncumbrance > 10f ? "event:/Foley/Char Movement/Equipment Medium" : "event:/Foley/Char Movement/Equipment Light", myTransform.position, PriteVan.randNum(0.4f, 0.8f) * inMod, myRoom);
            // The stored time is set 30 × inMod back, so against the 60 threshold a larger inMod
            // brings the next jangle sooner.
            myFrame_LastJangle = Game_Manager.timeInSceneScaled - 30f * inMod;
        }
    }
    public override void ApplyStartingAmmo()
    {
        base.ApplyStartingAmmo();
        // Pushes each item's data onto its object for held, stowed and thrown items alike.
        for (int m = 0; m < myItemsHeld.Length; m++)
        {
            if ((bool)myItemsHeld[m])
            {
                myItemsHeld[m].myData.ApplyDataToMyWeaponObject();
            }
        }
        for (int m = 0; m < myItemsStowed.Length; m++)
        {
            if ((bool)myItemsStowed[m])
            {
                myItemsStowed[m].myData.ApplyDataToMyWeaponObject();
            }
        }
        if ((bool)myItemThrown)
        {
            myItemThrown.myData.ApplyDataToMyWeaponObject();
        }
    }
    /// <summary>
    /// Items snap into the hands only in Base and are released in every other state.
    /// </summary>
    public void SetDefaultSnap(int inHand)
    {
        if (myState == StateList.Base)
        {
            EnableItemSnap(inHand);
        }
        else
        {
            DisableItemSnap(inHand);
        }
    }
    public override void DisableItemSnap()
    {
        DisableItemSnap(false);
    }
    public void DisableItemSnap(bool overrideStableHold)
    {
        DisableItemSnap(0, overrideStableHold);
        DisableItemSnap(1, overrideStableHold);
    }
    public void DisableItemSnap(int inHand)
    {
        DisableItemSnap(inHand, false);
    }
    public void DisableItemSnap(int inHand, bool overrideStableHold)
    {
        DisableItemSnap(inHand, ReturnHeld_Item(inHand), overrideStableHold);
    }
    public void DisableItemSnap(int inHand, Item_Held inItem, bool overrideStableHold)
    {
        if (!inItem)
        {
            return;
        }
        // StableHold items stay snapped unless overridden or ragdolled.
        if (!overrideStableHold && inItem.myData.myWeaponTraits.Contains(WeaponTraits.StableHold) && !amRagdoll)
        {
            EnableItemSnap(inHand);
            return;
        }
        // ShowInOffHand weapons sit on the other hand's side, so that hand is the one released.
        if (inItem.myData.myWeaponTraits.Contains(WeaponTraits.ShowInOffHand))
        {
            inHand = 1 - inHand;
        }
        myAnimator_Character.ClearSnapTarget(inHand);
        myAnimator_Character.Set_SnapGrip(inHand, false);
        myAnimator_Character.SetWeaponToHandPosAndRot(inHand, inItem);
        inItem.myAnimator.CancelSnap();
    }

    public void DisableItemSnap_Melee()
    {
        DisableItemSnap_Melee(0, ReturnHeld_Item(0));
        DisableItemSnap_Melee(1, ReturnHeld_Item(1));
    }
    /// <summary>
    /// Only non-ranged items are released, overriding StableHold; guns stay in the hands.
    /// </summary>
    public void DisableItemSnap_Melee(int inHand, Item_Held inItem)
    {
        if (inItem && !inItem.amRanged)
        {
            DisableItemSnap(inHand, true);
        }
    }
    public void EnableItemSnap()
    {
        EnableItemSnap(0);
        EnableItemSnap(1);
    }

    public void EnableItemSnap(int inHand)
    {
        EnableItemSnap(inHand, Item_AnimController.defaultSnapSpeed);
    }

    public void EnableItemSnap(Item_Held inItem, float inSpeed)
    {
        if (inItem == ReturnHeld_Item(0))
        {
            EnableItemSnap(0, inSpeed);
        }
        else if (inItem == ReturnHeld_Item(1))
        {
            EnableItemSnap(1, inSpeed);
        }
    }
    public void EnableItemSnap(int inHand, float inSpeed)
    {
        Item_Held item_Held = ReturnHeld_Item(inHand);
        if (!item_Held)
        {
            return;
        }
        // Weapons that are never held at the ready are released instead.
        if (WeaponNeverAtReady(item_Held))
        {
            DisableItemSnap(inHand);
            return;
        }
        // The off hand, and main-hand weapons shown in the off hand, grip with the left IK (index
        // 1); other main-hand weapons grip with the right.
        if (inHand == 1 || (inHand == 0 && item_Held.myData.myWeaponTraits.Contains(WeaponTraits.ShowInOffHand)))
        {
            myAnimator_Character.IK_Enable(1, item_Held.Return_GripPoint());
            myAnimator_Character.Set_SnapGrip(1, true);
        }
        else if (inHand == 0)
        {
            myAnimator_Character.IK_Enable(0, item_Held.Return_GripPoint());
            myAnimator_Character.Set_SnapGrip(0, true);
        }
        AssignOffHandTask();
        AssignItemHandPivot(inHand, inSpeed);
    }
    /// <summary>
    /// StableHold and overhead-carry items are always held ready. Otherwise the weapon is never
    /// ready for NoWeapons characters, for ranged weapons on NoRanged characters, for small melee
    /// weapons (size ≤ 2) wieldable one-handed, and for any melee weapon during combat idle.
    /// </summary>
    public bool WeaponNeverAtReady(Item_Held inItem)
    {
        if (inItem.myData.myWeaponTraits.Contains(WeaponTraits.StableHold) || inItem.myStats.Trait_OverheadCarry)
        {
            return false;
        }
        return HaveTrait(TraitList.NoWeapons) || (inItem.amRanged && HaveTrait(TraitList.NoRanged)) || (!inItem.amRanged && inItem.myData.mySize_Modded <= 2f && myData.ReturnCanWieldOneHanded(inItem.myData)) || (amCombatIdle && !inItem.amRanged);
    }

    public void AssignItemPivot(int inHand)
    {
        AssignItemHandPivot(inHand, -1f);
    }
    public void AssignItemHandPivot(int inHand, float inSpeed)
    {
        Item_Held inItem = ReturnHeld_Item(inHand);
        if (!inItem)
        {
            return;
        }
        // A negative speed means the item's own snap speed is used.
        if (inSpeed < 0f)
        {
            inSpeed = inItem.myAnimator.returnSnapSpeed();
        }

        Transform transform = null;
        if (inHand == 0)
        {
            // Main hand: shown-in-off-hand uses the shield pivot; overhead carry uses the
            // big-thrown pivot (two-handed if the off hand is empty). Melee uses the stable pivot,
            // or the right melee pivot when one-handable or the off hand is full, or else the
            // two-handed or carried pivot. Ranged uses the right one-hand pivot with something in
            // the off hand or when not aiming, and the two-hand pivot while aiming.
            if (inItem.myData.myWeaponTraits.Contains(WeaponTraits.ShowInOffHand))
            {
                transform = myAnimator_Character.myShield;
                inItem.myAnimator.ApplyTwoHanded(false);
            }
            else if (inItem.myStats.Trait_OverheadCarry)
            {
                transform = myAnimator_Character.myBigThrown;
                inItem.myAnimator.ApplyTwoHanded(!AmHoldItem(1));
            }
            else if (!inItem.amRanged)
            {
                if (inItem.myData.myWeaponTraits.Contains(WeaponTraits.StableHold))
                {
                    transform = myAnimator_Character.myStableR;
                }
                else if (myData.ReturnCanWieldOneHanded(inItem.myData, false) || AmHoldItem(1))
                {
                    transform = myAnimator_Character.myMeleeR;
                }
                else
                {
                    transform = ((!inItem.dropOnAttack) ? myAnimator_Character.myMelee2H : myAnimator_Character.myCarried);
                }
                inItem.myAnimator.ApplyTwoHanded(true);
            }
            else if (AmHoldItem(1))
            {
                transform = myAnimator_Character.myPivot1hR;
                inItem.myAnimator.ApplyTwoHanded(false);
            }
            else if (amAiming)
            {
                transform = myAnimator_Character.myPivot2h;
                inItem.myAnimator.ApplyTwoHanded(true);
            }
            else
            {
                transform = myAnimator_Character.myPivot1hR;
                inItem.myAnimator.ApplyTwoHanded(!myData.ReturnCanWieldOneHanded(inItem.myData, false));
            }
        }
        else if (inHand == 1)
        {
            // Off hand: shields, and uncategorised melee with StableHold, use the shield pivot;
            // other melee uses the left melee pivot; ranged uses the left one-hand pivot,
            // two-handed only when the main hand is empty and the weapon is not one-handable.
            if (inItem.myStats.WeaponCategory == WeaponCategories.Shield || (inItem.myStats.WeaponCategory == WeaponCategories.None && inItem.amMelee && inItem.myData.myWeaponTraits.Contains(WeaponTraits.StableHold)))
            {
                transform = myAnimator_Character.myShield;
                inItem.myAnimator.ApplyTwoHanded(false);
            }
            else if (!inItem.amRanged)
            {
                transform = myAnimator_Character.myMeleeL;
                inItem.myAnimator.ApplyTwoHanded(false);
            }
            else if (AmHoldItem(0))
            {
                transform = myAnimator_Character.myPivot1hL;
                inItem.myAnimator.ApplyTwoHanded(false);
            }
            else
            {
                transform = myAnimator_Character.myPivot1hL;
                inItem.myAnimator.ApplyTwoHanded(!myData.ReturnCanWieldOneHanded(inItem.myData, false));
            }
        }
        // If inHand is neither 0 nor 1, the snap target is null.
        inItem.myAnimator.SetMySnap(transform, inSpeed, this);
    }
    /// <summary>
    /// Only a lone main-hand item uses the free left hand, and only while aiming or for weapons
    /// that need two-hand IK; otherwise the left IK is left as it is.
    /// </summary>
    public void AssignOffHandTask()
    {
        if (HaveTrait(TraitList.NoWeapons))
        {
            return;
        }
        if (!AmHoldItem(0) || AmHoldItem(1))
        {
            return;
        }
        else if (amAiming || ReturnWeaponUsesTwoHandIK(ReturnUsedWeapon(0)))
        {
            myAnimator_Character.IK_Enable(1, ReturnHeld_Item(0).Return_GripPoint_OffHand());
        }
    }

    public bool ReturnWeaponUsesTwoHandIK(Weapon_Stats inWeapon)
    {
        // && binds tighter than ||: medium-or-larger ranged weapons, weapons not wieldable
        // one-handed, and hefty throw-only items need both hands.
        return inWeapon.AmRanged && myData.ReturnItemSize_MEDIUM_orMore(inWeapon.Data) || !myData.ReturnCanWieldOneHanded(inWeapon.Data, false) || inWeapon.LinkedHeld.myStats.Trait_TooHeftyToWield && inWeapon.LinkedHeld.throwOnly;
    }
    public override void CancelReload()
    {
        // The grabbing hand is released, and both hands' pivots and the off-hand task are restored
        // at default snap speed.
        if (myGrabPurpose == GrabList.Reload)
        {
            CancelGrabIK(hand_Grabbing);
            AssignItemHandPivot(0, Item_AnimController.defaultSnapSpeed);
            AssignItemHandPivot(1, Item_AnimController.defaultSnapSpeed);
            AssignOffHandTask();
        }
    }

    /// <summary>
    /// Snaps held items to their final place at once instead of animating there.
    /// </summary>
    public void AutoStickHeldItem()
    {
        if (AmHoldItem(0))
        {
            int num = (ReturnHeld_Item(0).myData.myWeaponTraits.Contains(WeaponTraits.ShowInOffHand) ? 1 : 0);
            EnableItemSnap(0);
            myAnimator_Character.Set_SnapGrip(num, true);
            ReturnHeld_Item(0).myAnimator.snapToFinalLocation();
        }
        if (AmHoldItem(1))
        {
            EnableItemSnap(1);
            myAnimator_Character.Set_SnapGrip(1, true);
            ReturnHeld_Item(1).myAnimator.snapToFinalLocation();
        }
    }

    public void StowItem(Item_Held inItem, int inHand)
    {
        Transform transform = null;
        Vector3 vector = default(Vector3);
        Quaternion quaternion = default(Quaternion);
        // Items that always go on the back, or that are longer than 1.3 × scale when stowed (1.3
        // at scale 1), use the back socket.
        if (inItem.alwaysOnBack || inItem.myStats.Length_Stowed > 1.3f * MyScale)
        {
            transform = myAnimator_Character.myBack;
            // num is +1 for hand 0 and -1 for hand 1, mirroring the tilt. num2 moves long items
            // behind the body: a stowed length of 4 gives 0.4, and 2 gives 0.
            float num = (float)inHand * -2 + 1f;
            float num2 = Mathf.Max(0f, inItem.myStats.Length_Stowed * 0.35f - 1f);
            quaternion = transform.rotation * Quaternion.Euler(20f * num, 0f, 180 * inHand);
            vector = transform.right * (0.02f + 0.02f * (float)inHand);
            vector -= transform.forward * num2;

            // Ranged weapons flip 180° on X and Z, and shields turn 180° on Y and 90° on Z; each
            // item's StowEuler is then applied, mirrored by num.
            if (!inItem.ReturnAmMeleeOrThrown())
            {
                quaternion *= Quaternion.Euler(180f, 0f, 180f);
            }
            else if (inItem.myStats.WeaponCategory == WeaponCategories.Shield)
            {
                quaternion *= Quaternion.Euler(0f, 180f, 90f);
            }
            quaternion *= Quaternion.Euler(inItem.StowEuler * num);
        }
        else
        {
            transform = myAnimator_Character.mySide[inHand];
            quaternion = transform.rotation;
        }
        // Melee and thrown items get a further 90° about X in both back and side placement.
        if (inItem.ReturnAmMeleeOrThrown())
        {
            quaternion *= Quaternion.Euler(90f, 0f, 0f);
        }
        // The offset is scaled by the character's world scale and converted into the socket
        // parent's local space for PutMeAway.
        vector *= base.transform.lossyScale.x;
        Vector3 pos = transform.parent.InverseTransformPoint(transform.position + vector);
        if ((bool)transform)
        {
            inItem.myAnimator.PutMeAway(transform.parent, pos, quaternion);
        }
    }

    public void AttemptGetWeapon_PathOrPickup(Item_Main inItem, int inHand = 0)
    {
        if (!CanCollectItem(inItem, 0))
            return;
        // The requested hand is used, except that off-hand-held items asked for in hand 0 go to
        // hand 1; both pickup and grab hand are set.
        hand_Grabbing = (hand_PickupWeapon = (!(inHand == 0 && inItem.ReturnAmOffHandHeld())) ? inHand : 1);
        // Within pickup distance the pickup starts now; otherwise a path mission to the item
        // begins with a sprint.
        if (PriteVan.CheckInRange_WeightedY(this, inItem, Pathfind_Main.ReturnPickupDistance(this, inItem), 1f))
        {
            StartPickup(inItem);
            return;
        }
        Pathfind_Main.CreatePathMission(this, inItem, Pathfind_Main.PathPurpose.Pickup, Pathfind_Main.PathLock.None);
        BeginSprint();
    }
    public void StartPickup(Item_Main inTarget)
    {
        // Only when the pickup uses the off hand or the off hand is empty, and the target is held:
        // a grenade-slot target replaces the current throwable, and anything else replaces
        // whatever is in the pickup hand.
        if (hand_PickupWeapon == 1 || !AmHoldItem(1))
            if (inTarget.amHeld)
                if (inTarget.AmGrenadeSlot())
                    DropThrowable(true);
                else if (AmHoldItem(hand_PickupWeapon))
                    DropHeld(0, hand_PickupWeapon);
        // Cleared before SetStateLite, which would otherwise pick up a pending target at once;
        // both are set again at the end.
        myGrabPurpose = GrabList.None;
        myPickupTarget = null;
        if (ReturnSlidePickupConditions())
            SlidePickup();
        else
            SetStateLite(StateList.Stun);
        Anim_CharacterPacks.SetAnimation_Pickup(this, inTarget, hand_PickupWeapon, true);
        myAnimator_Character.SetLayerAnimationFade("Pickup", 0, 0.001f);
        myAnimator_Character.SetFacingGoal((inTarget.myTransform.position - myTransform.position).normalized);
        inTarget.SlowForPickup();
        myPickupTarget = inTarget;
        myGrabPurpose = GrabList.Pickup;
        DisableItemSnap();
    }

    public void BeginGrabProcess(Transform inTarget, GrabList inGrabPurpose)
    {
        BeginGrabProcess(inTarget, inGrabPurpose, 0);
    }

    /// <summary>
    /// Pickup aims the grabbing hand's IK at the target. Reload releases the grabbing hand and
    /// moves the weapon in the other hand to the reload pivot on the grabbing side. Interactive
    /// always uses hand 0 and lets go of the left hand at half speed if its IK is on.
    /// </summary>
    public void BeginGrabProcess(Transform inTarget, GrabList inGrabPurpose, int inHand)
    {
        myGrabPurpose = inGrabPurpose;
        hand_Grabbing = inHand;
        myAnimator_Character.grabSpeed[inHand] = Char_AnimController.defaultHandIKSpeed;
        if (inGrabPurpose == GrabList.Pickup)
        {
            myAnimator_Character.Set_SnapGrip(hand_Grabbing, false);
            myAnimator_Character.IK_Enable(hand_Grabbing, inTarget);
        }
        else if (inGrabPurpose == GrabList.Reload)
        {
            DisableItemSnap(hand_Grabbing);
            Item_Held item_Held = ReturnHeld_Item(1 - hand_Grabbing);
            item_Held.myAnimator.SetMySnap((hand_Grabbing == 1) ? myAnimator_Character.myPivotReloadR : myAnimator_Character.myPivotReloadL, 12f, this);
            item_Held.myAnimator.ApplyTwoHanded(false);
            item_Held.myAnimator.EscalateSpeedWhenClose();
            myAnimator_Character.Set_SnapGrip(hand_Grabbing, false);
            myAnimator_Character.IK_Enable(hand_Grabbing, inTarget);
            // Reload grab speed is the default × the ReloadSpeed attribute × the weapon's reload
            // speed × 0.75 when Sluggish: an attribute of 1.2 with a weapon value of 1 on a
            // sluggish character gives 0.9 × the default.
            myAnimator_Character.grabSpeed[inHand] = Char_AnimController.defaultHandIKSpeed * Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.ReloadSpeed);
            myAnimator_Character.grabSpeed[inHand] *= item_Held.amRanged.WeaponReloadSpeed();
            myAnimator_Character.grabSpeed[inHand] *= (Stats_Manager.HaveTrait(this, TraitList.Sluggish) ? 0.75f : 1f);
        }
        else if (inGrabPurpose == GrabList.Interactive)
        {
            myAnimator_Character.Set_SnapGrip(0, false);
            myAnimator_Character.IK_Enable(0, inTarget);
            if (myAnimator_Character.enabledIK[1])
            {
                myAnimator_Character.Set_SnapGrip(1, false);
                myAnimator_Character.IK_Enable(1, null);
                myAnimator_Character.grabSpeed[1] = Char_AnimController.defaultHandIKSpeed / 2f;
            }
        }
    }
    public void HandContact()
    {
        HandContact(hand_Grabbing);
    }
    /// <summary>
    /// Called when the grabbing hand arrives: it locks that hand's grip, then finishes the grab
    /// according to myGrabPurpose.
    /// </summary>
    public void HandContact(int inHand)
    {
        if (inHand == 0)
        {
            myAnimator_Character.Set_SnapGrip(0, true);
        }
        if (inHand == 1)
        {
            myAnimator_Character.Set_SnapGrip(1, true);
        }
        if (myGrabPurpose == GrabList.Pickup)
        {
            myAnimator_Character.ClearSnapTarget(0);
            myAnimator_Character.ClearSnapTarget(1);
            PickupItem();
        }
        else if (myGrabPurpose == GrabList.Reload)
        {
            // The grab hand is checked to be 0 or 1 before it indexes the opposite hand. A Reload
            // grab returns early and keeps its purpose; ReloadComplete or CancelReload clear it.
            if (hand_Grabbing == 0 || hand_Grabbing == 1)
            {
                myAnimator_Character.IK_Disable(inHand);
                ReturnHeld_Item(1 - hand_Grabbing).ReloadContact();
            }
            return;
        }
        else if (myGrabPurpose == GrabList.Interactive)
        {
            GrabInteractive_HandContact();
        }
        myGrabPurpose = GrabList.None;
    }
    public void CancelGrabIK()
    {
        CancelGrabIK(0);
        CancelGrabIK(1);
    }
    /// <summary>
    /// Besides releasing one hand, this clears the pickup target and grab purpose for the whole
    /// character.
    /// </summary>
    public void CancelGrabIK(int inHand)
    {
        myAnimator_Character.Set_SnapGrip(inHand, false);
        myAnimator_Character.IK_Enable(inHand, null);
        myPickupTarget = null;
        myGrabPurpose = GrabList.None;
    }
    public void GrabInteractive_HandContact()
    {
        GrabInteractive_Event(false);
    }
    public void GrabInteractive_AnimEvent()
    {
        GrabInteractive_Event(true);
    }
    /// <summary>
    /// Hand contact and the animation event both come here. UseOccurs fires on the animation event
    /// when WaitForUserAnimation is true and on hand contact when it is false; without lingerIK the
    /// right hand is released and re-snapped first.
    /// </summary>
    private void GrabInteractive_Event(bool isAnimEvent)
    {
        if (!currentInteractive)
        {
            return;
        }
        if (!currentInteractive.lingerIK)
        {
            myAnimator_Character.ClearSnapTarget(0);
            myAnimator_Character.Set_SnapGrip(0, false);
            EnableItemSnap(0);
        }
        if (isAnimEvent == currentInteractive.WaitForUserAnimation)
        {
            currentInteractive.UseOccurs(this);
        }
    }
    /// <summary>
    /// Fires the interactive's use without the WaitForUserAnimation check.
    /// </summary>
    private void UseInteractive_AnimEvent()
    {
        if (!currentInteractive)
        {
            return;
        }
        currentInteractive.UseOccurs(this);
    }
    public override void RegulateLookPoint()
    {
        // In a cutscene the character looks straight ahead while walking or when it is the step's
        // actor and SpeakingTo matches its own serial. Otherwise it faces another speaking actor
        // within 25 units in front, then a look target within about 49° (dot 0.65), and otherwise
        // ahead or at the intended aim at head height.
        if (myCutscene && !AmDead())
        {

            if ((myWaypoints.Count > 0 || (myCutscene.ReturnCurrentStep().myActor == this && myCutscene.ReturnCurrentStep().SpeakingTo == ReturnSerialNumber())))
            {
                lookPoint = ReturnAimPoint_Head().position + myTransform.forward;
            }
            else if (myCutscene.ReturnCurrentStep().myActor && myCutscene.ReturnCurrentStep().myActor != this && myCutscene.ReturnCurrentStep().Blurb != "" && myCutscene.ReturnCurrentStep().myActor && PriteVan.CheckInBox(this, myCutscene.ReturnCurrentStep().myActor, 25f) && Vector3.Dot(myTransform.forward, myCutscene.ReturnCurrentStep().myActor.Position - Position) >= 0f)
            {
                lookPoint = myCutscene.ReturnCurrentStep().myActor.ReturnAimPoint_Head().position;
            }
            else
            {
                if (myController.myLookTarget && Vector3.Dot(myTransform.forward, (myController.myLookTarget.Position - Position).normalized) >= 0.65f)
                {
                    lookPoint = myController.myLookTarget.ReturnAimPoint_Head().position;
                }
                else
                {
                    lookPoint = myController.AmLocked() ? ReturnAimPoint_Head().position + myTransform.forward : aim_Intended + Vector3.up * (myAnimator.myHead.position.y - Position.y);
                }
            }
        }
        else if (myState == StateList.Base || myState == StateList.Dodge || myState == StateList.Cover || myState == StateList.Emote || CanLookAroundInVehicle())
        {
            if (myPersonalInterface.mySniperAim_Attacker)
            {
                lookPoint = myPersonalInterface.mySniperAim_Attacker.transform.position;
            }
            else if (myGrabPurpose != GrabList.None && myAnimator_Character && myAnimator_Character.grabTarget[hand_Grabbing])
            {
                lookPoint = myAnimator_Character.grabTarget[hand_Grabbing].position;
            }
            else if ((myWaypoints.Count > 0 && pathLock == Pathfind_Main.PathLock.Locked) || (amBlocking_Active && !aimBlock) || AmDoorPath_Inside())
            {
                lookPoint = ReturnAimPoint_Head().position + myTransform.forward * 20f;
            }
            else if (!amPlayer && HaveController() && myController.myKillTarget && myController.targetInSights && myController.myKillTarget.myRoom == myRoom)
            {
                lookPoint = myController.myKillTarget.ReturnAimPoint_Head().position;
            }
            else if (HaveController() && myController.myFollowTarget)
            {
                lookPoint = myController.myFollowTarget.ReturnAimPoint_Head().position;
            }
            else if (HaveController() && myController.myLookTarget && myController.myLookTarget.myRoom == myRoom)
            {
                lookPoint = myController.myLookTarget.ReturnAimPoint_Head().position;
            }
            else
            {
                lookPoint = aim_Intended + Vector3.up * (myAnimator.myHead.position.y - Position.y);
            }
        }
        else if (myState == StateList.Stun)
        {
            if (Anim_EventHandler.IsStatePlaying(this, Anim_EventHandler.CoreStates.Pickup))
            {
                if (myPickupTarget != null)
                {
                    lookPoint = myPickupTarget.transform.position;
                }
                else if (AmHoldItem(0))
                {
                    lookPoint = ReturnHeld_Item(0).myTransform.position;
                }
            }
            else if (currentInteractive && myGrabPurpose == GrabList.Interactive && myAnimator_Character.grabTarget[hand_Grabbing])
            {
                lookPoint = myAnimator_Character.grabTarget[hand_Grabbing].transform.position;
            }
            else if (aimBlock && AmBlocking())
            {
                lookPoint = aim_Final + Vector3.up * (0.5f * MyScale);
            }
        }
        else if (myState == StateList.Melee)
        {
            // Aims at the melee target shifted by its aim point relative to this character's
            // centre; with no target, or a ragdolled one, it looks 10 units along the melee
            // direction from the head.
            lookPoint = ((bool)myMeleeTarget && !myMeleeTarget.amRagdoll) ? (myMeleeTarget.myTransform.position + (myMeleeTarget.ReturnAimPoint_Default().position - myAnimator.ReturnCentralPoint().position)) : (ReturnAimPoint_Head().position + myMeleeDir * 10f);
        }
        // Debug rays for the chest and head look lines; the head ray is brighter during melee.
        Debug.DrawRay(myAnimator.myChest.position, lookPoint - myAnimator.myChest.position, Color.magenta + Color.cyan * 0.5f);
        Debug.DrawRay(myAnimator.myHead.position + Vector3.up * 0.2f, lookPoint - myAnimator.myHead.position, Color.magenta + Color.cyan * ((myState == StateList.Melee) ? 0.75f : 0.5f));
    }
    public enum ThrowFrom
    {
        HandR,
        HandL,
        Head,
        Chest,
        Sky
    }
    public override void EnactThrow(int inHand, bool inHeavy)
    {
        // Hand 2 means the throwable.
        Item_Held item_Held = ((inHand == 2) ? myItemThrown : ReturnHeld_Item(inHand));
        if (!item_Held)
        {
            return;
        }
        // Non-player NPCs with a kill target and a fast heatseeking ranged throwable (speed over
        // 15, Heatseek at least 2) start a sniper aim instead of throwing.
        if (item_Held.amRanged && myController.myKillTarget && myFaction != Factions.Player && item_Held.amRanged.myData.myAmmoData.mySpeed > 15f && item_Held.myStats.Heatseek >= 2f && !myPersonalInterface.mySniperAim_Attacker)
        {
            Interface_SniperAim.NewSniper_Aim(this, myController.myKillTarget.myType_Combatant, true);
            return;
        }
        CheckPopOutOfCover();
        SetThrowHand(inHand);
        SetStateLite(StateList.Stun);
        DisableItemSnap();
        myAnimator.SetLayerAnimationFade((inHand == 2) ? "Grenade" : "Throw", 0, 0.05f);
        myAnimator.SetFacingGoal(aim_Final - myTransform.position);
        myAnimator.SetFacingSpeed(12f);
        Combat_Manager.JustAttacked(this, amMelee: false, inHand);
        if (item_Held.amThrown)
        {
            Combat_Manager.CheckForAttackFlashVsPlayer(this);
        }
        else
        {
            myFrame_ThrewWeapon = Game_Manager.timeInSceneScaled;
            Combat_Manager.CheckForAttackFlashVsPlayer(this, Color.red, 3);
        }
        // Timed explosives that become debris on hit, aimed lower than 1 above the feet, use the
        // intended aim point; everything else uses the final aim.
        ThrowLocation = ((item_Held.amThrown && item_Held.amRanged.myData.myAmmoData.explodeTime >= 0f && item_Held.amRanged.myData.myAmmoData.becomeDebrisOnHit && aim_Intended.y < myPosition.y + 1f) ? aim_Intended : aim_Final);
    }
    public void SetThrowHand(int inHand)
    {
        hand_ThrowSlot = inHand;
    }
    public void ThrowEvent()
    {
        ThrowEvent(ThrowFrom.HandR);
    }
    /// <summary>
    /// Animation callback that fires what EnactThrow set up. In Grapple it always uses the
    /// throwable.
    /// </summary>
    public void ThrowEvent(ThrowFrom inLoc)
    {
        int num = hand_ThrowSlot;
        if (num < 0)
        {
            return;
        }
        Item_Held item_Held = ((num == 2 || myState == StateList.Grapple) ? myItemThrown : ReturnHeld_Item(num));
        if (!item_Held)
        {
            return;
        }
        if (item_Held.amThrown)
        {
            Vector3 position = item_Held.myTransform.position;
            Quaternion rotation = item_Held.myTransform.rotation;
            Vector3 vector = ThrowFromToPos(inLoc);
            Vector3 vector3 = ThrowLocation;
            // With ThrowForward the throw goes straight ahead at the same flat distance and at the
            // launch height; characters above scale 1.25 launch from 1.25 above the feet.
            if (Stats_Manager.HaveTrait(this, TraitList.ThrowForward))
            {
                if (MyScale > 1.25f)
                {
                    vector.y = myTransform.position.y + 1.25f;
                }
                vector3 = myTransform.position + myTransform.forward * PriteVan.ReturnVectorNoY(ThrowLocation - myTransform.position).magnitude;
                vector3.y = vector.y;
            }
            Vector3 vector4 = vector3 - vector;
            if (item_Held.amRanged.myData.myAmmoData.useGravity)
            {
                // Gravity ammo uses an arc direction; timed explosives pass 0.5 to the arc helper
                // and others pass 0.
                vector4 = PriteVan.ReturnGravityArc_Direction(vector3, vector, item_Held.amRanged.myData.myAmmoData.mySpeed, item_Held.amRanged.myData.myAmmoData.gravity, (item_Held.amRanged.myData.myAmmoData.explodeTime >= 0f) ? 0.5f : 0f);
            }
            // Heatseek lifts the aim: Heatseek 2 with Accuracy 70 adds 2 × 30 / 100 = 0.6 up.
            vector4 += Vector3.up * 1f * item_Held.myStats.Heatseek * (100f - item_Held.myStats.Accuracy) / 100f;
            item_Held.amRanged.SetThrowLocForBurst(inLoc);
            // A heatseek target is passed only for non-shuriken items or characters with
            // ShurikenArc.
            item_Held.amRanged.FireRound(false, !ShurikenSkillAndWeapon(item_Held) ? null : ReturnHeatseekTarget(item_Held, ThrowLocation), Quaternion.LookRotation(vector4, Vector3.up), vector, ReturnAccuracyMod());
            // If the item still belongs to this character, it is put back where it was before
            // firing.
            if ((bool)item_Held && item_Held.myOwner == this)
            {
                item_Held.myTransform.position = position;
                item_Held.myTransform.rotation = rotation;
            }
        }
        else
        {
            ThrowHeldItem(num);
            // Throwing a held weapon also lunges the character along its facing at its bonus max
            // speed.
            AddVelocity(myAnimator.myFacingGoal.normalized * ReturnMaxSpeed_WithBonuses());
        }
        myAnimator.SetFacingGoal(ThrowLocation - myTransform.position);
        Stage_Manager.BroadcastXP(this, DamageSource.Thrown, 0.05f);
    }
    public void ThrowEvent_Burst(Item_Ranged inRanged, ThrowFrom inLoc)
    {
        // Finds which slot holds the bursting item and fires from it; an item in neither slot is
        // ignored.
        if (inRanged == myItemThrown)
        {
            SetThrowHand(2);
            ThrowEvent(inLoc);
        }
        else
        {
            for (int a = 0; a < myItemsHeld.Length; a++)
            {
                if (myItemsHeld[a] == inRanged)
                {
                    SetThrowHand(a);
                    ThrowEvent(inLoc);
                    break;
                }
            }
        }
    }
    private Vector3 ThrowFromToPos(ThrowFrom inLoc)
    {
        // All offsets scale with MyScale: head and chest throws start 0.75 forward of the aim
        // point, and sky throws 1.5 above the head.
        switch (inLoc)
        {
            case ThrowFrom.HandR:
                return ReturnThrowHandPosition(0);
            case ThrowFrom.HandL:
                return ReturnThrowHandPosition(1);
            case ThrowFrom.Head:
                return ReturnAimPoint_Head().position + ReturnAimPoint_Head().forward * 0.75f * MyScale;
            case ThrowFrom.Chest:
                return ReturnAimPoint_Default().position + ReturnAimPoint_Default().forward * 0.75f * MyScale;
            case ThrowFrom.Sky:
                return ReturnAimPoint_Head().position + Vector3.up * 1.5f * MyScale;
            default:
                return ReturnThrowHandPosition(0);
        }
    }
    public Vector3 ReturnThrowHandPosition(int inHand)
    {
        // The hand pivot raised 0.5 and moved 0.75 forward, scaled by MyScale.
        return ((inHand == 1) ? myAnimator_Character.myPivot1hL.position : myAnimator_Character.myPivot1hR.position) + Vector3.up * 0.5f * MyScale + myTransform.forward * 0.75f * MyScale;
    }
    private bool ShurikenSkillAndWeapon(Item_Held inWeapon)
    {
        // True for non-shuriken items, or when the character has ShurikenArc.
        return !inWeapon.myData.myWeaponTraits.Contains(WeaponTraits.Shuriken) || Stats_Manager.HaveSkill(this, SkillsList.ShurikenArc);
    }

    public bool CanThrowItem(Item_Held inWeapon)
    {
        return true;
    }
    public bool DoHeavyThrow(Weapon_Stats inWeapon)
    {
        // Large-or-bigger items that are not thrown weapons need a heavy throw unless the
        // character has ThrowBig.
        return !inWeapon.AmThrown && myData.ReturnItemSize_LARGE_orMore(inWeapon.Data) && !Stats_Manager.HaveSkill(this, SkillsList.ThrowBig);
    }
    private void ThrowHeldItem(int inHand)
    {
        // The reference is taken before DropHeld empties the slot.
        Item_Held item_Held = ReturnHeld_Item(inHand);
        DropHeld(0, inHand);
        Vector3 position = myAnimator_Character.myChest.position;
        item_Held.ThrowWeapon(position, ThrowLocation, ReturnThrowDistance(position, ThrowLocation), this, (inHand == 0) ? myAnimator_Character.myHands[0] : myAnimator_Character.myHands[1]);
        // DropHeld just queued the swap-to-valid AI task through HeldItemUpdateInfo; a weapon that
        // returns to its thrower has that task taken off again.
        if (item_Held.myReturnThrown && item_Held.myReturnThrown.myItem == item_Held)
        {
            Controller_NPC.AttemptRemoveOneShot(myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_ToValid));
        }
        Weapon_Stats.PlaySound(item_Held.myStats, WeaponSounds.Swing);
        Stage_Manager.BroadcastXP(this, DamageSource.Thrown, 0.1f);
    }
    public float ReturnThrowDistance(Vector3 throwFrom, Vector3 aimAt)
    {
        // Capped by the ThrowDistance attribute: a target 20 away with a cap of 12 gives 12.
        return Mathf.Min(Vector3.Distance(throwFrom, aimAt), Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.ThrowDistance));
    }
    public void DecideInIdleCombatStance()
    {
        // Skipped when off-screen and for ranged characters above scale 2.
        if (!seenByCamera || (!AmMeleeOrUnarmed && MyScale > 2f))
        {
            return;
        }
        // Combat idle starts in melee, with a kill target, when blocking, or within 500 scaled
        // frames of being hit, attacking (only attacks after birth count) or a tactical bar hit.
        amCombatIdle = myState == StateList.Melee || (myController != null && myController.myKillTarget != null) || ((AmBlocking() || PriteVan.ScaledTimerFrameNotReached(myFrame_LastHit, 500f)) || (myFrame_LastAnyAttack > myFrame_Born && PriteVan.ScaledTimerFrameNotReached(myFrame_LastAnyAttack, 500f)) || PriteVan.ScaledTimerFrameNotReached(myFrame_TacbarHit, 500f));
        // Vetoed by sprinting, by the weapon flag, by uninterruptable animations, and by moving
        // with a velocity squared above 3 (about 1.73 units) outside melee.
        amCombatIdle &= !amSprinting && !disableCombatIdle_ByWeapon && (calculatedDirection == Vector3.zero || previousVelocity.sqrMagnitude <= 3f || myState == StateList.Melee) && !InUninterruptableAnimation();
        if (myState == StateList.Base && !AmBlocking() && !InUninterruptableAnimation())
        {
            // Snaps change only in Base when the value flips. During a reload the early return
            // leaves prevCombatIdle untouched, so the change is applied once the reload ends.
            if (prevCombatIdle == amCombatIdle || AmReloading())
            {
                return;
            }
            if (!amCombatIdle)
            {
                EnableItemSnap();
            }
            else
            {
                DisableItemSnap_Melee();
            }
            prevCombatIdle = amCombatIdle;
        }
        else
        {
            // Outside Base the value is tracked without changing snaps, so returning to Base with
            // the same value changes nothing.
            prevCombatIdle = amCombatIdle;
        }
    }
    public override void RegulateAimPenalties()
    {
        if (!can_NoAimMovePenalty)
        {
            // The penalty decays by timeScaled × 0.1 each call but never falls below 0.2 × the
            // aim's angle change, clamped to 0–1: a swing of 3 gives 0.6.
            aimMovePenalty = Mathf.Max(Mathf.Lerp(aimMovePenalty, 0f, Game_Manager.timeScaled * 0.1f), Mathf.Clamp01(PriteVan.ReturnAngleBetweenPoints(myTransform.position, aim_Final, aim_FinalLastFrame) * 0.2f));
        }
        else
        {
            aimMovePenalty = 0f;
        }
    }
    public override bool CanReload()
    {
        // No reload while the grabbing hand is reaching with IK.
        return base.CanReload() && !myAnimator_Character.AmGrabbingInIK(hand_Grabbing);
    }
    public override float ReturnRecoilStationaryBonus()
    {
        // Standing still with a ranged main weapon and the recovery skill gives 1.5; every other
        // case gives 2.5.
        if (can_StandRecoverRecoil && ReturnUsedWeapon(0).AmRanged && calculatedDirection == Vector3.zero)
        {
            return 1.5f;
        }
        return 2.5f;
    }
    public override void ReloadComplete(int inHand, ReloadRules inCost)
    {
        // The reload grab used the other hand; it is cancelled, the loaded weapon is re-pivoted,
        // and the other hand is re-snapped at default grab speed.
        if (myGrabPurpose == GrabList.Reload)
        {
            CancelGrabIK(1 - inHand);
        }
        AssignItemPivot(inHand);
        if (AmHoldItem(1 - inHand))
        {
            EnableItemSnap(1 - inHand);
        }
        myAnimator_Character.grabSpeed[1 - inHand] = Char_AnimController.defaultHandIKSpeed;
        AssignOffHandTask();
        base.ReloadComplete(inHand, inCost);
    }
    public override bool AmReloading()
    {
        // Counts as reloading only while a Reload grab has either hand reaching with IK.
        return myGrabPurpose == GrabList.Reload && (myAnimator_Character.AmGrabbingInIK(0) || myAnimator_Character.AmGrabbingInIK(1));
    }
    public override bool AttemptDizzyChance(float inDizzyChance, ModelParts inPartHit, bool inAutoDizzy, bool amCrit)
    {
        // No dizziness or stun when dead, protected, dodging, ragdolled, path-locked, frozen or in
        // an angry stun.
        if (AmDead() || ReturnAmInvincible() || ReturnAmIntangible() || ReturnAmUnbreakable() || myState == StateList.Dodge || myState == StateList.Dead || amRagdoll || pathLock != Pathfind_Main.PathLock.None || AmFrozen() || (myState == StateList.Stun && myStunAction == StunAction.Angry))
        {
            return false;
        }
        inDizzyChance *= ReturnDizzyChance();
        // Players always go dizzy once the manager is initialized; others roll. The amount is
        // capped at 120.
        if ((Game_Manager.ManagerInitialized && amPlayer) || PriteVan.RandomChance(inDizzyChance))
        {
            MakeDizzy(Mathf.Min(120f, DefaultDizzyAmount * inDizzyChance));
        }
        // NoPain blocks the stun except for automatic dizziness. Under a synch lock no stun is
        // applied, but true is still returned.
        if (!inAutoDizzy && Stats_Manager.HaveTrait(this, TraitList.NoPain))
        {
            return false;
        }
        if (!synchAnimLock)
        {
            ApplyStun(inPartHit, amCrit, StunAction.Damage);
        }
        return true;
    }
    public override void ApplyStun(ModelParts inPartHit, bool inCrit = false, StunAction inAction = StunAction.NONE)
    {
        // Index 0 holds the body-hit animations and 1 the others; a crit picks a random group from
        // that card.
        StatCard_Animation statCard_Animation = myAnimSet.StunAnimations[(inPartHit != ModelParts.Body) ? 1 : 0];
        if (inCrit)
        {
            statCard_Animation = statCard_Animation.ReturnRandomGroup(false);
        }
        ApplyStun(statCard_Animation, inAction);
    }
    public override void ApplyStun(AnimationClip inAnim, StunAction inAction = StunAction.NONE)
    {
        CancelSynch();
        SetStateLite(StateList.Stun);
        Catalog_Animations.ApplyAnimationFromClip(this, inAnim, Catalog_Animations.OverrideStates.Stun, true);
        // The stun action is stored after SetState, because SetState resets myStunAction to NONE.
        SetState(StateList.Stun);
        myStunAction = inAction;
        currentCombo.CancelCombo();
    }
    public override void EndStun()
    {
        base.EndStun();
        // An interaction cut short by a stun still fires its animation event, then ends.
        if ((bool)currentInteractive)
        {
            GrabInteractive_AnimEvent();
            EndInteractive();
        }
    }
    public override void ApplyKnockbackHit(float chanceKD, float impact, float stun, Vector3 dir, PartLogger hitPart, Vector3 knockdownVelocity)
    {
        // Knockdown chance is divided by scale^2.5. Impact is scaled by ResistShove, reduced
        // toward 0 by scale³, then raised as (4x)^0.75: 10 at scale 1 with attribute 1 becomes 9,
        // then 36^0.75 ≈ 14.7. Heavy characters take a quarter.
        chanceKD *= Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.ResistKnockdown);
        chanceKD /= Mathf.Pow(MyScale, 2.5f);
        impact *= Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.ResistShove);
        impact = Mathf.MoveTowards(impact, 0f, Mathf.Pow(MyScale, 3f));
        impact = Mathf.Pow(impact * 4f, 0.75f);
        if (Stats_Manager.HaveTrait(this, TraitList.Heavy))
        {
            impact *= 0.25f;
        }
        bool knockedDown = false;
        // Clumsy characters always fall. Others fall on a won roll with a chance above scale/5,
        // or, when scale is at most 1.3, with any chance if the push runs along their facing (dot
        // above 0.25).
        if (Stats_Manager.HaveTrait(this, TraitList.Clumsy) || (chanceKD > MyScale / 5f && PriteVan.RandomChance(chanceKD)) || (chanceKD > 0f && MyScale <= 1.3f && Vector3.Dot(dir, myTransform.forward) > 0.25f))
        {
            if (AttemptRagdoll())
            {
                myAnimator.ApplyRagdollForce(dir + Vector3.up * 0.25f + knockdownVelocity, impact, hitPart);
                CalculateAndApplyRagdollTime();
                if (amPlayer)
                {
                    Cam_Main.CamShake(impact, true);
                }
                knockedDown = true;
            }
        }
        if (!knockedDown)
        {
            // Without a knockdown the impact is capped at 30 and the shove is dir × (2 +
            // impact)^0.7 × 1.5: 14.7 gives about 10.8. A stun at 30% strength is tried, and a
            // wince plays if it does not take.
            impact = Mathf.Min(30f, impact);
            if (!ApplyStunHit(stun * 0.3f, false, true))
            {
                myAnimator_Character.SetLayerAnimationFade("Wince" + PriteVan.randNum(1, 4), 1, 0f);
            }
            ApplySimpleVelocity(dir * Mathf.Pow(2f + impact, 0.7f) * 1.5f + Vector3.up * 0.2f);
            penaltyAccel = myRigidbody.velocity.magnitude * 0.625f;
            MeleeSnapPointReset();
        }
        PlayVoice(VoiceTypes.Pain, 0.2f);
        CancelSprint(true);
    }
    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        base.KillMe(inKiller, inSource);
        // Dropped without unparenting stowed items and with ragdoll velocity. Items are treated as
        // an incapacitated player's when the character is incapacitated in the player squad or is
        // not in Dead after base.KillMe.
        DropAllHeld(false, true, amIncapacitated && Squad_Main.AmPlayerSquad(myData.mySquad) || !(myState == StateList.Dead));
    }
    public override bool ReturnCanIncap()
    {
        // Converting characters always incapacitate. Heavy death flags, large non-complex or boss
        // controllers, and vanishing, mushy or NoIncap traits never do.
        if (WillConvertOnDeath())
        {
            return true;
        }

        if (HasDeathFlag(DeathFlags.MajorDamage) || HasDeathFlag(DeathFlags.PermaQuiet) || HasDeathFlag(DeathFlags.GodKilled) || HasDeathFlag(DeathFlags.Obliterated))
        {
            return false;
        }
        // && binds tighter than ||: characters above scale 1.15 without a complex controller, and
        // any boss.
        if (MyScale > 1.15f && !myController.AmType_Complex() || myController.AmType_Boss())
        {
            return false;
        }
        if (Stats_Manager.HaveTrait(this, TraitList.Mushy) || Stats_Manager.HaveTrait(this, TraitList.VanishDeath) || Stats_Manager.HaveTrait(this, TraitList.VanishDeactivate) || Stats_Manager.HaveTrait(this, TraitList.NoIncap))
        {
            return false;
        }
        if (!myData.lockedIntoSquad)
        {
            // Characters not locked into a squad must be alert NPCs killed by damage or a hazard.
            if (!myController.AmType_NPC() || myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || (myKillSource != KillSource.Damage && myKillSource != KillSource.Hazard))
            {
                return false;
            }
        }
        return true;
    }
    public override bool RegenerateMe(int inStartHealth, bool standImemdiately)
    {
        if (!base.RegenerateMe(inStartHealth, standImemdiately))
        {
            return false;
        }
        // After a successful regeneration the character's items stop being pickupable by others.
        ReclaimMyHeldItems();
        return true;
    }
    public void ZombifyMe()
    {

    }
    public override void DeSpawn()
    {

        // Items are destroyed before the ragdoll armature and the base despawn.
        DestroyAllItems();
        if (amRagdoll)
        {
            myAnimator_Character.DestroyRagdollArmature();
        }
        base.DeSpawn();
    }
    public override void DeactivateMe()
    {
        base.DeactivateMe();
        if (Stats_Manager.HaveTrait(this, TraitList.VanishDeactivate))
        {
            VanishDeath(true);
        }
    }
    public override void EndAction()
    {
        if (AmDead())
        {
            // A dead character outside a repository is killed and pushed forward at 7.5.
            if (!currentRepository)
            {
                KillMe();
                myAnimator.ApplyRagdollVelocity(myTransform.forward * 7.5f, false, false);
            }
            return;
        }
        if (myGrabPurpose == GrabList.Pickup)
        {
            // A pickup still in progress completes on the grab hand.
            HandContact(hand_Grabbing);
        }
        EndSynchAnimationCleanly();
        GrabInteractive_Event(true);
        if (myState == StateList.Stun)
        {
            EndStun();
        }
        // Cleanup happens before the switch to Base, so SetState sees a finished stun and
        // interaction.
        SetState(StateList.Base);
        AnimationQueueTicket.RedeemAllAnimationQueueTickets(this);
        CheckForceSprint();
        // Spawning completes once the repository's exit is not path-locked.
        if ((bool)currentRepository && !currentRepository.ReturnExitIsPathlocked())
        {
            SpawningComplete(0);
        }
        base.EndAction();
        Orders_Manager.CheckOrderComplete(this);
    }
    public void EndInteractive()
    {
        // Leaving Interact plays the Interact state on layer 0, returns to Base and fades in the
        // Base layer.
        if (myState == StateList.Interact)
        {
            myAnimator_Character.myAnim.Play("Interact", 0);
            SetState(StateList.Base);
            myAnimator_Character.SetLayerAnimationFade("Base", 0, 0.1f);
        }
        ClearInteractiveTargetAndDetails();
    }
    public void ClearInteractiveTargetAndDetails()
    {
        if (!currentInteractive)
            return;
        // Interactives that started hand IK give the hands back to the held items.
        if (currentInteractive.startIKonUse)
        {
            CancelGrabIK();
            EnableItemSnap();
            AssignOffHandTask();
        }
        // The snap is released only if it is attached to this interactive's synch point.
        if (currentInteractive.alignToSynchPoint && mySnapObject == currentInteractive.mySynchPoint.transform)
            CancelSnap();
        currentInteractive = null;
    }
    public void DetachFromInteractive()
    {
        EndInteractive();
    }
}
