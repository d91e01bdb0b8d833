/*
 * Handles a combatant's combat bookkeeping: armor knocked off as debris, weapon swapping and draw
 * speed, rewards for landing hits, recoil build-up and decay, melee attack speed, reload choice
 * and reload side effects, and dizziness and ragdoll gating. ApplyRecoil adds to myRecoil, and
 * HandleRecoil decays it on each call; SetAutofireComp and PulledTrigger keep the autofire
 * timestamp that HandleRecoil reads. CalculateMeleeSpeed_Weapon stores a per-hand meleeWeaponSpeed
 * that CalculateMeleeSpeed later reads, together with meleeAttacksThisCombo, which
 * EndMeleeAttack_Between and EndMeleeAttack_Finished keep. ReloadWeapon() picks a held weapon by
 * priority, ReloadWeapon(Item_Ranged) starts the reload if CanReload allows it, and ReloadComplete
 * applies the reload cost before reloading the other hand. Most timers are frame stamps taken from
 * timeInSceneScaled.
 */
using System.Linq;
using UnityEngine;
using static AI_OneShots;
using static Bonus_Manager;
using static Buffs_Manager;
using static Catalog_Animations;
using static Catalog_Animations.OverrideStates;
using static Combat_CharacterHit;
using static Combat_Manager;
using static DamageSource;
using static DamageType;
using static ModelParts;
using static Game_Manager;
using static Stats_Manager;
using static PriteVan;
using static Cam_Main;
using static Stage_Manager;
using static AI_Wakeup;

public partial class Combatant_Base : Target_Object
{
    #region INTERFACE
    #region ARMOR
    /// <summary>
    /// Returns true when the slot is empty or the armor came off, and false only for armor with the
    /// NoKnockoff trait. It either spawns the card's DestroyedRef prefab or turns the worn piece
    /// itself into physics debris.
    /// </summary>
    public bool TurnArmorToDebris(Catalog_Armor.ArmorSlots inSlot, Vector3 inForce)
    {
        var armor = ReturnArmor(inSlot);
        if (ReturnArmor(inSlot) == null)
            return true;
        if (armor.myData.myArmorTraits.Contains(ArmorTraits.NoKnockoff))
            return false;

        CancelFlash();
        DeselectObject();

        // Head-slot armor leaves from the head bone; every other slot leaves from the abdomen.
        var pos = Combat_CharacterHit.HeadSlots.Contains(inSlot)
                    ? myAnimator_Character.myHead
                    : myAnimator_Character.myAbdomen;

        if (armor.myData.myCard.DestroyedRef)
        {
            // The replacement prefab is parented to the room's debris container and scaled by
            // MyScale, so a character at scale 2 drops debris at twice the size.
            var newObject = Instantiate(armor.myData.myCard.DestroyedRef, pos.position, pos.rotation, myRoom.allDebris);
            newObject.transform.localScale = Vector3.one * MyScale;
        }
        else
        {
            // With no replacement prefab, the worn piece becomes the debris: it is moved to the
            // bone, pushed by inForce and spun by a random torque of half that force, so a force
            // of magnitude 10 gives randVect(5).
            armor.ConvertToDebris();
            armor.myTransform.position = pos.position;
            armor.myTransform.rotation = Quaternion.LookRotation(-pos.right, -pos.forward);
            armor.myRigidbody.AddForce(inForce, ForceMode.Impulse);
            armor.myRigidbody.AddTorque(randVect(inForce.magnitude / 2), ForceMode.Impulse);
            armor.myTransform.localScale = Vector3.one * MyScale;
            Effects_ObjectVisuals.ApplyColor(armor.gameObject, ColorCategories.None, true, 1, false);
        }

        // The second argument passes whether a replacement prefab was spawned.
        DespawnArmor(inSlot, armor.myData.myCard.DestroyedRef != null);

        // During a tantrum, losing armor while a ranged item is stowed in slot 0 queues the
        // tactical swap one-shot on the controller.
        if (am_Tantrum && AmStowItem(0) && ReturnStowed_Item(0).amRanged)
            Controller_NPC.AttemptAddOneShot(myController, OS_Swap_Tactical);

        return true;
    }

    /// <summary>
    /// A combatant with a currentRepository set is excluded as a sniper target, even when the base
    /// check passes.
    /// </summary>
    public override bool AmValidSniperTarget()
    {
        return base.AmValidSniperTarget() && !currentRepository;
    }
    #endregion
    #endregion

    #region SKINS

    public void ApplySkin(StatCard_Skin inSkin)
    {
        ApplySkin(inSkin, false);
    }
    /// <summary>
    /// A default skin passes null to ApplyPartsAndMaterials unless forceIfDefault is set. Body-part
    /// visibility is then recomputed from the worn armor.
    /// </summary>
    public void ApplySkin(StatCard_Skin inSkin, bool forceIfDefault)
    {
        Part_BodyPart.ApplyPartsAndMaterials(this, inSkin.AmDefault && !forceIfDefault ? null : inSkin);
        Catalog_Armor.SetAllBodyPartsActiveByArmor(this, true);
    }
    #endregion

    #region BOUNDS
    public bool ReturnHandsUnrestrained() => !handsBound;

    /// <summary>
    /// The state is dropped to Base with SetStateLite, the hand-to-hand animation pack is
    /// reapplied, and the previous state is put back.
    /// </summary>
    public void SetHandsBound(bool inBound)
    {
        handsBound = inBound;
        StateList tempState = myState;
        SetStateLite(StateList.Base);
        Anim_CharacterPacks.SetAnimations_H2H(this);
        SetStateLite(tempState);
    }
    #endregion

    public virtual float ReturnSpotEnemyAngle()
    {
        // Maps the alert status to a threshold: Combat gives -0.2, Hunting gives 0, and any other
        // status gives 0.2.
        return myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat ? -0.2f : myController.myAlertStatus == AI_Wakeup.AlertStatus.Hunting ? 0 : 0.2f;
    }

    #region MELEE_RELATED

    public virtual void DisableItemSnap()
    {

    }

    #endregion

    #region RELOAD_GENERAL
    public virtual void CancelReload()
    {

    }
    #endregion

    #region SWAPPING
    public bool SwapRetrySafety { get; set; } = false;
    /// <summary>
    /// Does nothing while a swap is already running. Off camera, the items swap at once with no
    /// animation. On camera, the SwapWeapons layer fades in and the safety one-shot is queued.
    /// </summary>
    public void AttemptSwapProcess()
    {
        if (amSwapping)
            return;
        else if (!seenByCamera)
        {
            SwapHeldWithStowed();
            return;

        }
        myAnimator.SetLayerAnimationFade("SwapWeapons", 1, 0.05f);
        CancelSprint();
        DisableItemSnap();
        DrawWeaponSpeedUpdate();

        Controller_NPC.AttemptAddOneShot(myController, OS_Swap_Safety);
        amSwapping = true;
        SwapRetrySafety = true;
    }
    public bool SwapWeaponsLock { get; set; } = false;
    public void DrawWeaponSpeedUpdate()
    {
        // The draw type comes from the item stowed in slot 0 if there is one, otherwise from the
        // weapon in use.
        bool drawRanged = myType_Character.AmStowItem(0)
                    ? ReturnStowed_Item(0).amRanged != null
                    : ReturnUsedWeapon(0).AmRanged;

        // Quickdraw counts only for ranged draws and QuickUnsheath only for non-ranged ones;
        // either gives 2.5, otherwise the speed is 1.2.
        float drawSpeed = (Stats_Manager.HaveSkill(this, SkillsList.Quickdraw) && drawRanged)
                    || (Stats_Manager.HaveSkill(this, SkillsList.QuickUnsheath) && !drawRanged)
                    ? 2.5f
                    : 1.2f;

        myAnimator.myAnim.SetFloat("drawSpeed", drawSpeed);
    }
    #endregion

    #region FINISHERS

    public StatCard_Animation myH2HFinisherCard { get; set; }
    public bool HaveFinishers() => myH2HFinisherCard != null;
    public void SetFinisherAnimation() => ApplyAnimationFromCard(this, myH2HFinisherCard, H2H_Finisher, true);
    #endregion

    #region THROWING
    public virtual void EnactThrow(int inHand, bool inHeavy = false)
    {
        DropHeld(0, inHand);
    }

    /// <summary>
    /// Only ammo with myHeatseek above 0 seeks. NPCs with a kill target lock onto it; everyone else
    /// gets the closest foe within 10 units of inTargetLoc. Any other case returns null.
    /// </summary>
    public Target_Object ReturnHeatseekTarget(Item_Held inWeapon, Vector3 inTargetLoc)
    {
        if (inWeapon.amRanged.myData.myAmmoData.myHeatseek > 0)
            if (myController.AmType_NPC() && myController.myKillTarget)
                return myController.myKillTarget;
            else
                return Combat_Manager.ReturnClosestTarget(this, inTargetLoc, 10f, Combat_Manager.TargetType.Foe);

        return null;
    }
    #endregion


    #region ATTACKS
    /// <summary>
    /// Both the last-command and the last-any-attack stamps get the same current scaled time.
    /// </summary>
    public void ResetAttackTimers()
    {
        myFrame_LastCommandReceived = myFrame_LastAnyAttack = timeInSceneScaled;
    }

    /// <summary>
    /// Stamps the per-hand attack time, then the shared timers.
    /// </summary>
    public void SetAttackTimers(int inHand)
    {
        myFrames_LastAttack[inHand] = timeInSceneScaled;
        ResetAttackTimers();
    }

    public override void SuccessfulHit(Target_Object inVictim, bool killedEnemy, DamageSource inDmgSource, float inDmg, HitSeverity inHitSeverity)
    {
        // A hit counts 1 only when it did damage and was neither Blocked nor Stopped. A crit with
        // the matching swing or punch skill doubles it to 2.
        int comboCount = inDmg > 0 && inHitSeverity != HitSeverity.Blocked && inHitSeverity != HitSeverity.Stopped
                            ? 1
                            : 0;

        if (comboCount > 0 && inHitSeverity == HitSeverity.Crit)
        {
            if ((inDmgSource == Melee && Stats_Manager.HaveSkill(this, SkillsList.CritSwingBonus))
                                || (inDmgSource == Unarmed && Stats_Manager.HaveSkill(this, SkillsList.CritPunchBonus)))
            {
                comboCount *= 2;
            }
        }

        ComboHit(this, inHitSeverity == HitSeverity.Crit, comboCount);

        // XP on a kill is the victim's level times 5 (level 10 gives 50); otherwise it is 0.5 plus
        // 1% of the damage (40 damage gives 0.9).
        BroadcastXP(this, inDmgSource, killedEnemy
                                     ? inVictim.MyLevel * 5
                                     : 0.5f + inDmg * 0.01f);

        if (killedEnemy)
        {
            myAction_Kill?.Invoke();

            if (inHitSeverity == HitSeverity.Crit)
            {
                // A crit kill drops any melee attack already locked in as the next combo step.
                if (nextMeleeAttackLockedIn)
                    ClearMeleeComboLock(this);
                if (inHitSeverity == HitSeverity.Crit && inVictim.HasDeathFlag(DeathFlags.MajorDamage))
                    myAction_BigKill?.Invoke();
            }

            // Tac regen grows with the victim's level: level 20 gives 2 + 2 = 4.
            RegenTac(this, 2 + inVictim.MyLevel / 10f);

            // Moving the stamp back by 60 makes the last hit read 60 older to any elapsed-time
            // check.
            myFrame_TookDamage -= 60f; // bonus healing time after a kill.
            if (amPlayer)
            {
                Cam_UI.PlayerKilledEnemy();
                myHealthUI?.ComboFlashSpecial(UI_Combo.CritTypes.KILL);

                if (HaveSpecialTrait(SkillsList.Corruption) && inVictim.myType_Combatant)
                {
                    // Removing the handler before adding it keeps it subscribed only once if this
                    // runs again for the same victim.
                    inVictim.myType_Combatant.myAction_Deactivate -= Arena_Manager.Check_CreateGhost_Offering;
                    inVictim.myType_Combatant.myAction_Deactivate += Arena_Manager.Check_CreateGhost_Offering;
                }
            }
        }
        else if (!Squad_Main.AmPlayerSquad(MySquad))
        {
            // Combatants outside the player squad may laugh after a hit that does not kill.
            PlayVoice(VoiceTypes.Laugh, 0.1f);
        }


        // Only melee or unarmed fighters roll for a follow-up combo attack.
        if (AmMeleeOrUnarmed)
            AI_Manager.Decide_ComboAttack(myController, AI_Manager.ReturnComboChance_ComboHit);

        // Melee and unarmed hits move the heal timer earlier by healWaitTime / 20, other sources
        // by a fifth of that. For example, healWaitTime 600 gives 30 or 6.
        myFrame_Heal -= healWaitTime / 20 * ((inDmgSource == Melee || inDmgSource == Unarmed) ? 1 : .2f); //1f is neutral
    }
    #endregion

    #region RECOIL

    /// <summary>
    /// Bracing in cover with the skill cuts recoil by 25%, and recoil is divided by the square of
    /// the scale, so a scale-2 body takes a quarter. The result is raised to the power 1.1, scaled
    /// by 0.1 and the attribute, and added to myRecoil up to a cap of 250. Input 100 at scale 1
    /// with attribute 1 adds about 15.85.
    /// </summary>
    public void ApplyRecoil(float inRecoil, bool shakeCam = false)
    {
        // Check skill list and stats and adjust as necessary to impact recoil
        if (myCoverPoint && Stats_Manager.HaveSkill(this, SkillsList.CoverBracing))
            inRecoil *= 0.75f;

        inRecoil /= myData.myScale * myData.myScale;


        inRecoil = Mathf.Pow(inRecoil, 1.1f) * .1f
                    * ReturnAttributeActionCalc(this, AttributeAction.ReduceRecoil);

        myRecoil = Mathf.Min(250f, myRecoil + inRecoil);

        // Each offset slot gets its own random vector of length myRecoil, divided by 20.
        myRecoilOffset[0] = randVect(myRecoil) / 10 * 0.5f;
        myRecoilOffset[1] = randVect(myRecoil) / 10 * 0.5f;

        myFrames_LastRecoil = timeInSceneScaled;

        // The player's camera shake uses the adjusted recoil: 15.85 gives CeilToInt(7.9) = 8.
        if (amPlayer & shakeCam)
            CamShake(Mathf.CeilToInt(inRecoil * .5f), true);

    }

    public override float MyRecoil => myRecoil;

    /// <summary>
    /// Reduction never drops recoil below zero.
    /// </summary>
    public override void ReduceRecoil(float inAmount)
    {
        myRecoil = Mathf.Max(0, myRecoil - inAmount);
    }

    /// <summary>
    /// Exits at once when there is no recoil. The recovery rate is the lower (worse) of the two
    /// used weapons. A recovery of 70 becomes (100 - 70) * 0.1 = 3 times the attribute, and the
    /// bonus is subtracted after that.
    /// </summary>
    public void HandleRecoil()
    {
        if (myRecoil == 0)
            return;

        float recoilRecovery = Mathf.Min(ReturnUsedWeapon(0).LinkedHeld.ReturnRecoilRecovery(),
                                         ReturnUsedWeapon(1).LinkedHeld.ReturnRecoilRecovery());

        recoilRecovery = (100 - recoilRecovery) * 0.1f * ReturnAttributeActionCalc(this, AttributeAction.RecoilRecovery);

        recoilRecovery -= ReturnBonusValue(myData, BonusType.RecoilRecovery, recoilRecovery);//add bonus after calc of recovery

        // With recovery 3, stationary bonus 2.5 and nothing elapsed, the numerator is -7.5 over a
        // denominator of about 133.9, giving about 1.056 (later clamped to 1). After 20 elapsed,
        // the numerator is 12.5 and the result is about 0.907. The 0.001 keeps the divisor from
        // being zero.
        float recoilTimer = 1 - (-recoilRecovery * ReturnRecoilStationaryBonus()
            + ScaledTimeSinceFrame(myFrames_LastRecoil))
            / ((Mathf.Pow(recoilRecovery, 1.1f) * 40) + 0.001f);

        // This simplifies to 1 - (1 - t) * timeScaled / 2. At timeScaled 1, a t of 0.907 becomes
        // 0.9535, so the per-call decay scales with the time scale.
        recoilTimer += 1 - recoilTimer - (1 - recoilTimer) * (timeScaled / 2);

        recoilTimer = Mathf.Clamp01(recoilTimer);

        myRecoil *= recoilTimer;

        // The aim offsets shrink only once recoilRecovery has passed since the last recoil; recoil
        // itself shrinks on every call.
        if (ScaledTimerFrameReached(myFrames_LastRecoil, recoilRecovery))
        {
            myRecoilOffset[0] *= recoilTimer;
            myRecoilOffset[1] *= recoilTimer;
        }


        // Tiny leftovers snap to zero, so the early return at the top skips later calls.
        if (myRecoil < 0.01f)
            myRecoil = 0;

        // With autofire compensation on while aiming or stable and with a burst trigger, recoil is
        // divided by max(1, elapsed^0.1125 - 0.5). This has no effect until about 37 elapsed; 100
        // elapsed divides by about 1.18 and 1000 by about 1.68.
        if (autofireCompOn)
        {
            if ((amAiming || am_StableRanged)
                && myRecoil > 0f
                && ReturnUsedWeapon(0).LinkedRanged.triggerAction_Burst)
            {
                myRecoil /= Mathf.Max(1, Mathf.Pow(ScaledTimeSinceFrame(myFrame_TrackAutofire), 0.1125f) - 0.5f);
            }
        }
    }

    /// <summary>
    /// Turns compensation on only for an automatic ranged weapon in use slot 0 when the combatant
    /// has the AutoFireComp skill. The trigger-release time comes from the TacBarDamage attribute
    /// with AutoFireCorrect, and is 0 otherwise.
    /// </summary>
    private void SetAutofireComp()
    {
        autofireCompOn = false;

        if (ReturnUsedWeapon(0).AmRanged && ReturnUsedWeapon(0).AmAutomatic)
            if (Stats_Manager.HaveSkill(this, SkillsList.AutoFireComp))
            {
                autofire_ReleaseTriggerTime = Stats_Manager.HaveSkill(this, SkillsList.AutoFireCorrect) ? ReturnAttributeActionCalc(this, AttributeAction.TacBarDamage) : 0f;

                autofireCompOn = true;
            }
    }
    /// <summary>
    /// A non-burst trigger pull restarts the autofire ramp when the release time is negative, or
    /// when the hand's last attack is at least the release time old. A negative heldHand only
    /// restarts it in the first case.
    /// </summary>
    public void PulledTrigger(Item_Ranged inWeapon)
    {
        if (autofireCompOn && !inWeapon.triggerAction_Burst)
        {
            if (autofire_ReleaseTriggerTime < 0
                || (inWeapon.heldHand >= 0
                    && !ScaledTimerFrameNotReached(myFrames_LastAttack[inWeapon.heldHand],
                             autofire_ReleaseTriggerTime)))
            {
                myFrame_TrackAutofire = timeInSceneScaled;
            }
        }
    }
    #endregion

    #region AI_WARNING
    /// <summary>
    /// Firing counts as a strike and pushes the block end time 10 ahead.
    /// </summary>
    public void FiredRound(Item_Ranged inWeapon)
    {
        myFrame_LastStrikeOrWasStruck = timeInSceneScaled;

        ResetBlockEndTime(10);
    }

    public void ResetBlockEndTime(int inDelay)
    { myFrame_EndBlock = timeInSceneScaled + inDelay; }
    #endregion

    #region MODIFIERS
    public override float ReturnDamageAfterBonuses(DamageType inType, DamageSource inSource, float inDmg)
    {
        return ApplyBonusAndPenaltyToDamage(myData, inType, inSource, inDmg);
    }

    /// <summary>
    /// The squad's damage-check delegate averages the damage; with no squad, the value is returned
    /// unchanged.
    /// </summary>
    public override float ReturnDamageAfterAveraging(DamageType inType, DamageSource inSource, float inDmg, bool onlyReduce)
    {
        if (MySquad != null)
            return MySquad.myDamageCheck_Standard.Invoke(inDmg, this, inType, inSource, onlyReduce);

        return inDmg;
    }
    #endregion

    #region SPEED
    /// <summary>
    /// Finishers, and cases that ignore melee speed, use a speed of 1; on the swing it is divided
    /// by Lerp(MyScale, 1, 0.75), so scale 2 gives 1 / 1.25 = 0.8. Otherwise the attribute speed is
    /// divided by Lerp(MyScale, 1, 0.25), which is 1.75 at scale 2.
    /// </summary>
    public override void CalculateMeleeSpeed(float inBonus, int inHand, MeleePhase inPhase)
    {
        if (ignoreMeleeSpeed || inMeleeFinisher)
        {
            myMeleeAttackSpeed = 1;
            if (inPhase == MeleePhase.Swing)
                myMeleeAttackSpeed /= Mathf.Lerp(MyScale, 1, 0.75f);
        }
        else
        {
            myMeleeAttackSpeed = ReturnAttributeActionCalc(this, AttributeAction.H2HSpeed);
            myMeleeAttackSpeed /= Mathf.Lerp(MyScale, 1, 0.25f); // 0.25 slower speed 2x scale, also affects die speed

            float weaponSpeed = 1;
            // The swing uses the hand's cached weapon speed; warmup, cooldown and done use the
            // point halfway to the default speed. Heavy attacks are capped at the default.
            if (inPhase == MeleePhase.Swing)
            {
                weaponSpeed = meleeWeaponSpeed[inHand];
            }
            else if (inPhase == MeleePhase.Cooldown || inPhase == MeleePhase.Warmup || inPhase == MeleePhase.Done)
                weaponSpeed = Mathf.Lerp(meleeWeaponSpeed[inHand], defaultWeaponSpeed, 0.5f);

            if (inMeleeHeavy)
                weaponSpeed = Mathf.Min(weaponSpeed, defaultWeaponSpeed);

            myMeleeAttackSpeed += weaponSpeed;


            // Only the first attack of a combo gets these changes: heavy divides by 1.5, and a
            // quick light attack adds 5 in warmup or cooldown and 3 otherwise.
            if (meleeAttacksThisCombo == 0 && !inMeleeFollowthrough)
            {
                if (inMeleeHeavy)
                    myMeleeAttackSpeed /= 1.5f; //after weapons, only if heavy
                else if (can_QuickLightAttack && myMeleeAction == MeleeAction.NONE) // no yogurt hands during H2H combos, +3-5
                    myMeleeAttackSpeed += (inPhase == MeleePhase.Cooldown || inPhase == MeleePhase.Warmup) ? 5f : 3f;
            }

            // From 5 hits on, each extra hit adds 0.015, or 0.02 with Slashing plus EdgedSpeed,
            // counting at most 40 extra hits. At 25 hits this is 20 * 0.015 = 0.3, with a ceiling
            // of 0.8.
            if (currentCombo.TotalHits >= 5)
                myMeleeAttackSpeed += Mathf.Min(40, currentCombo.TotalHits - 5) //  Max of 40 because no infinite speed
                                                        * (ReturnUsedWeapon(0).MeleeDamageType == Slashing
                                                           && Stats_Manager.HaveSkill(this, SkillsList.EdgedSpeed)
                                                            ? 0.020f
                                                            : 0.015f); // +1 to + 2 based on hits
        }

        // These bonuses apply in both branches, finishers included. The category bonus follows the
        // weapon in inHand, and inBonus is added last before the value goes to the animator.
        myMeleeAttackSpeed = ReturnValueWithBonus(this, BonusType.H2HSpeed, myMeleeAttackSpeed);
        if (ReturnUsedWeapon(inHand).WeaponCategory == WeaponCategories.Melee)
            myMeleeAttackSpeed = ReturnValueWithBonus(this, BonusType.MeleeSpeed, myMeleeAttackSpeed);
        else if (ReturnUsedWeapon(inHand).WeaponCategory == WeaponCategories.Unarmed)
            myMeleeAttackSpeed = ReturnValueWithBonus(this, BonusType.UnarmedSpeed, myMeleeAttackSpeed);

        myMeleeAttackSpeed += inBonus;

        myAnimator.SetAnimValue_MeleeSpeed(myMeleeAttackSpeed);
    }

    public void CalculateMeleeSpeed_Weapon(int inHand)
    {
        // The grip is weapon size minus 2.5 times scale squared. Size 4 at scale 1 gives 1.5,
        // which penalizes: Lerp(6, 0, penalty). Size 2 gives -0.5, which becomes a bonus that can
        // exceed the default through LerpUnclamped. Unarmed always ends up at the default speed.
        float grip = ReturnUsedWeapon(inHand).Data.mySize - (2.5f * (MyScale * MyScale));
        if (ReturnUsedWeapon(inHand).WeaponCategory == WeaponCategories.Unarmed)
            grip = 0;
        else if (grip <= 0)
            grip = Mathf.LerpUnclamped(0, grip * 4, ReturnAttributeActionCalc(this, AttributeAction.WeaponSmallBonus));
        else
            grip = Mathf.Lerp(grip * 4 / (MyScale * MyScale), 0, ReturnAttributeActionCalc(this, AttributeAction.WeaponBigPenalty));

        // A grip of 3 gives 70% of the default speed; a grip of -2 gives 120%. A large penalty is
        // floored at 0 before the squad multiplier.
        grip = Mathf.LerpUnclamped(defaultWeaponSpeed, 0, grip / 10);
        grip = Mathf.Max(0, grip); //Max of 0 because machines

        if (MySquad != null)
            grip *= MySquad.attackSpeedMult;

        meleeWeaponSpeed[inHand] = grip;
    }
    #endregion

    #region ATTACKS
    /// <summary>
    /// Called between combo hits. The counter it increments is what lets CalculateMeleeSpeed give
    /// first-attack changes only once per combo.
    /// </summary>
    public override void EndMeleeAttack_Between()
    {
        myAnimator.SetComboEnd(false);
        ClearMeleeComboLock(this);
        MeleeSnapPointReset();

        justMeleeAttacked = true;
        inMeleeFollowthrough = false;
        inMeleeSwing = false;

        meleeAttacksThisCombo++;
    }

    /// <summary>
    /// Ends the whole combo: clears the target and action, and resets the counter and timers.
    /// </summary>
    public override void EndMeleeAttack_Finished()
    {
        justMeleeAttacked = false;
        dontFindTargetOnSwing = false;
        inMeleeFinisher = false;
        ClearMeleeTarget(this);
        myMeleeAction = MeleeAction.NONE;
        meleeAttacksThisCombo = 0;
        ResetAttackTimers();
    }

    /// <summary>
    /// Also invincible while the controller is locked by a cutscene that is not skipped in combat.
    /// </summary>
    public override bool ReturnAmInvincible(bool ignoreTemporaryInvincibility) =>
        base.ReturnAmInvincible(ignoreTemporaryInvincibility) || (myCutscene && myController.AmLocked() && !myCutscene.SkipInCombat);

    /// <summary>
    /// Not targetable while despawning, intangible, incapacitated, or in a repository that makes
    /// users invincible. A locked actor in a required-actor cutscene that disables ActorsAndPlayer
    /// controls is also excluded.
    /// </summary>
    public override bool AmTargetable() =>
        !AmDespawning
            && (!currentRepository || !currentRepository.UsersInvincible)
            && !ReturnAmIntangible()
            && !amIncapacitated
            && (!myController.AmLocked() || !myCutscene || !myCutscene.AllActorsRequired || myCutscene.DisableControls != Cutscene.DisableControlsList.ActorsAndPlayer);

    public override bool AmBlocking() => amBlocking_Active || myPassiveAction == PassiveAction.Block;
    #endregion

    #region MELEESNAP
    /// <summary>
    /// A z of 9999 marks the snap point as unassigned; MeleePointIsAssigned checks for that exact
    /// value.
    /// </summary>
    public void MeleeSnapPointReset()
    {
        myMeleeSnapPoint = new Vector3(0, 0, 9999);
    }

    public bool MeleePointIsAssigned()
    {
        return myMeleeSnapPoint.z != 9999;
    }
    #endregion

    public override Transform ReturnAimPoint_View()
            => myState != StateList.Cover
                   ? ReturnAimPoint_Head()
                   : myAnimator.ReturnChatterPoint();
    /// <summary>
    /// In cover, the view point takes x and z from the leap-out point and the height from the
    /// chatter point.
    /// </summary>
    public override Vector3 ReturnCoverPoint_View()
        => myState != StateList.Cover
            ? ReturnAimPoint_Head().position
            : new Vector3(myCoverPoint.LeapOutPoint.position.x,
                          myAnimator.ReturnChatterPoint().position.y, // don't jump up and down with the character
                          myCoverPoint.LeapOutPoint.position.z);

    public override Transform ReturnDepthOfFieldTarget() => myAnimator.ReturnChatterPoint();

    public void EndCombo(int inTotalHits)
    {
    }
    /// <summary>
    /// Only proceeds when the base accepts the attacker. It wakes this combatant when i is 0 or
    /// while Hunting.
    /// </summary>
    public override bool SetLastAttacker(Target_Object inSource, int i)
    {
        if (!base.SetLastAttacker(inSource, i))
            return false;

        myFrame_LastAttackedAttempt = timeInSceneScaled;

        if (i == 0 || myController.myAlertStatus == AI_Wakeup.AlertStatus.Hunting)
        {
            ApplyWakeup(this, inSource, inSource.myTransform.position, false, "attacked");
        }

        return true;
    }

    /// <summary>
    /// Scans the held ranged weapons. Priority 1 is a weapon already reloading, 2 an empty one, and
    /// 3 a partly full one; a lower number wins, and on equal priority the first hand is kept. With
    /// hand 0 partly full and hand 1 empty, hand 1 is reloaded.
    /// </summary>
    public void ReloadWeapon()
    {
        Item_Ranged reloadingWeapon = null;
        int priority = 999;
        for (int i = 0; i < myItemsHeld.Length; i++)
        {
            if (AmHoldItem(i) && ReturnHeld_Item(i).amRanged)
            {
                if (priority > 1 && ReturnHeld_Item(i).amRanged.AmReloading())
                {
                    priority = 1;
                    reloadingWeapon = ReturnHeld_Item(i).amRanged;
                }
                else if (priority > 2 && ReturnHeld_Item(i).amRanged.myAmmo == 0)
                {
                    priority = 2;
                    reloadingWeapon = ReturnHeld_Item(i).amRanged;
                }
                else if (priority > 3 && ReturnHeld_Item(i).amRanged.myAmmo < ReturnHeld_Item(i).amRanged.myAmmoMax)
                {
                    priority = 3;
                    reloadingWeapon = ReturnHeld_Item(i).amRanged;
                }
            }
        }

        if (reloadingWeapon)
            ReloadWeapon(reloadingWeapon);
    }
    public bool ReloadWeapon(int inHand) => ReloadWeapon(ReturnHeld_Item(inHand).amRanged);
    /// <summary>
    /// Refuses when the combatant cannot reload now, the weapon cannot be reloaded, or there is no
    /// ammo for it.
    /// </summary>
    public virtual bool ReloadWeapon(Item_Ranged inRanged)
    {
        if (!CanReload() || !inRanged.ReturnCanBeReloaded() || !inRanged.HaveAmmo(this))
            return false;

        inRanged.BeginReload();
        return true;
    }

    /// <summary>
    /// Applies the reload cost, then reloads the other hand (1 - inHand maps 0 to 1 and 1 to 0) if
    /// it is not loaded.
    /// </summary>
    public virtual void ReloadComplete(int inHand, ReloadRules inCost)
    {
        switch (inCost)
        {
            case ReloadRules.Wand_Bloodlust:
                ApplyStun(Head);

                // Living foes within 15 get Bloodlust for 15 * 60 = 900 and are woken toward this
                // combatant's position.
                foreach (var hunter in ReturnAllTargetsInRange(this, 15, TargetType.Foe))
                    if (hunter.myType_Combatant && !hunter.AmDead())
                    {
                        AddBuff(hunter.myType_Combatant, BuffEffects.Bloodlust, 15 * 60);
                        ApplyWakeup(hunter.myType_Combatant, this, Position, false, "Wand Reload");
                    }
                break;

            case ReloadRules.Wand_Dizzy:
                if (myHealthUI)
                    myHealthUI.FlashHit();

                ApplyStun(Head);
                AddBuff(this, BuffEffects.Dizzied, 7 * 60);
                break;

            case ReloadRules.Wand_Health:
                // Trauma moves halfway toward MyHealth: trauma 20 with health 80 becomes 50.
                myTrauma = Mathf.Lerp(myTrauma, MyHealth, .5f);
                ApplyHitTimer();
                AddBuff(this, BuffEffects.Bleeding, 7 * 60);
                ApplyStun(Body);

                if (myHealthUI)
                    myHealthUI.FlashHit();
                break;
            case ReloadRules.Wand_Ragdoll:
                if (myHealthUI)
                    myHealthUI.FlashHit();

                // The weapon is thrown up and away from a random facing, and the ragdoll is
                // launched up and toward that same facing.
                Vector3 point = randFacingVect();
                DisarmMe(inHand, (Vector3.up + -point) * 2, true);
                AttemptRagdoll();
                myAnimator.ApplyRagdollVelocity((Vector3.up * 3 + point) * 12, false, true);
                break;

            case ReloadRules.Default:
            default:
                break;
        }

        // The other hand is only reloaded when its weapon is not loaded, which can start a second
        // reload right away.
        if (!ReturnUsedWeapon(1 - inHand).LinkedHeld.AmLoaded())
            ReloadWeapon(1 - inHand);
    }
    public virtual bool AmReloading() => false;

    public bool IsUseableWeapon_Held(int inHand) => IsUseableWeapon_Held(inHand, false);

    /// <summary>
    /// &amp;&amp; binds before ||: either an empty hand when unarmed is allowed, or a held item
    /// that has ammo.
    /// </summary>
    public bool IsUseableWeapon_Held(int inHand, bool unarmedIsOkay) =>
        unarmedIsOkay && !AmHoldItem(inHand) || (AmHoldItem(inHand) && ReturnHeld_Item(inHand).HaveAmmo(this));

    public bool IsUseableWeapon_Stowed(int inHand) => IsUseableWeapon_Stowed(inHand, false);

    public bool IsUseableWeapon_Stowed(int inHand, bool unarmedIsOkay) =>
        unarmedIsOkay && !AmStowItem(inHand) || (AmStowItem(inHand) && ReturnStowed_Item(inHand).HaveAmmo(this));

    /// <summary>
    /// Ready to fire when snapping and the queue stamp is 4 or more old. A reached stamp also
    /// passes if the weapon faces within about 18 degrees of the snap target (dot above 0.95).
    /// </summary>
    public bool ReturnWeaponLinedUpForFireQueue(int inSlot)
        => ReturnUsedWeapon(inSlot).LinkedHeld.myAnimator.AmSnapping()
            && (ScaledTimerFrameReached(myFrame_FireQueue[inSlot], 4) // after 4 seconds
                || (ScaledTimerFrameReached(myFrame_FireQueue[inSlot], 0) // 0 means firing, don't delay after first shot
                    && Vector3.Dot(ReturnUsedWeapon(inSlot).Transform.forward,
                                     ReturnUsedWeapon(inSlot).LinkedHeld.myAnimator.mySnapObject.forward) > 0.95f));

    /// <summary>
    /// A stamp of -1 means no charge. Otherwise the charge level is elapsed time over half the max
    /// time, floored and capped at 2: with a max of 60, 45 elapsed gives 1.
    /// </summary>
    public int ReturnChargeAttackInt()
    {
        if (myFrame_ChargingUp == -1)
            return 0;
        return Mathf.Min(2, Mathf.FloorToInt(ScaledTimeSinceFrame(myFrame_ChargingUp) / (Controller_Player.ChargeUpMaxTime / 2)));
    }

    public virtual void FaceEnemyOrCursorAndSetMeleeDirection()
    {
        // NoH2HSnap keeps the current facing. Otherwise the combatant faces the melee target, or
        // the final aim point if there is no target.
        if (!Stats_Manager.HaveTrait(this, TraitList.NoH2HSnap))
        {
            if (HaveMeleeTarget())
            {
                myAnimator.SetFacingGoal(myMeleeTarget.myTransform.position - myTransform.position);
            }
            else
            {
                myAnimator.SetFacingGoal(aim_Final - myTransform.position);
            }
        }
    }

    public bool HaveMeleeTarget() => myMeleeTarget && myMeleeTarget != this;

    public virtual void RegulateAimPenalties()
    {
    }
    /// <summary>
    /// Both fire queues must be idle (-1), the state must be Base or Cover, and the combatant must
    /// not be blocking.
    /// </summary>
    public virtual bool CanReload() => myFrame_FireQueue[0] == -1 && myFrame_FireQueue[1] == -1 && (myState == StateList.Base || myState == StateList.Cover) && !AmBlocking();
    public virtual float ReturnRecoilStationaryBonus() => 2.5f;

    public void SetDirectionForThrow()
    {
        Vector3 point = aim_Intended - myTransform.position;
        // With a synch partner, up to 5 sphere casts along the throw against terrain layers. The
        // turning side is chosen once by a side ray in a random direction, and each blocked cast
        // turns the throw 45 degrees relative to the reversed aim.
        if (synchPartner)
        {
            int i = 0;
            int dir = 0;
            int startDir = PriteVan.RandomFiftyFifty() ? 1 : -1;
            while (i < 5
                && Physics.SphereCast(new Ray(ReturnAimPoint_Default().position, point), 1,
                (MyScale + synchPartner.MyScale) * 1.5f, (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainInvis"))))
            {
                if (dir == 0)
                    dir = Physics.Raycast(ReturnAimPoint_Default().position, Vector3.Cross(point, Vector3.up) * startDir,
                        (MyScale + synchPartner.MyScale) * 2, (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainInvis"))) ? startDir : -startDir;
                point = Vector3.RotateTowards(point, myTransform.position - aim_Intended, Mathf.PI * dir / 4, 999);
                i++;
            }
        }


        myAnimator.SetFacingGoal(point);
        // Clears the synch pairing. Any state other than Base drops to Stun.
        synchLeader = synchFollower = null;

        if (myState != StateList.Base)
            SetStateLite(StateList.Stun);
    }

    /// <summary>
    /// The short overloads use DefaultDizzyAmount times ReturnDizzyChance.
    /// </summary>
    public void MakeDizzy() => MakeDizzy(DefaultDizzyAmount * ReturnDizzyChance());
    public void MakeDizzy(bool overrideNoDizzy) => MakeDizzy(DefaultDizzyAmount * ReturnDizzyChance(), overrideNoDizzy);
    public void MakeDizzy(float inAmount) => MakeDizzy(inAmount, false);

    public void MakeDizzy(float inAmount, bool overrideNoDizzy)
    {
        // Skips combatants with NoDizzy unless overridden, and skips non-characters in every case.
        // DizzyRagdoll converts the amount to a spin of amount / 60; otherwise Dizzied lasts at
        // least 60 and is skipped during an execute.
        if (!overrideNoDizzy && Stats_Manager.HaveTrait(this, TraitList.NoDizzy) || myType_Character == null)
            return;

        if (Stats_Manager.HaveTrait(this, TraitList.DizzyRagdoll))
        {
            ApplyRagdoll();
            myAnimator_Character.ApplyRagdollSpin(inAmount = (inAmount / 60));
        }
        else if (!AmInExecute)
            AddBuff(this, BuffEffects.Dizzied, Mathf.Max(60, inAmount));
    }
    /// <summary>
    /// A dizzy resistance of 0.3 gives a chance of 0.7; a resistance of 1 or more gives 0.
    /// </summary>
    public float ReturnDizzyChance() => Mathf.Max(0, 1 - ReturnValueWithBonus(this, BonusType.ResistDizzy, ReturnAttributeActionCalc(this, AttributeAction.ResistDizzy)));


    public override bool AttemptRagdoll()
    {
        // && binds first: refuses when noRagdollInCombat is set and the combatant is not dead, and
        // also during a synch animation lock or a teleport.
        if (noRagdollInCombat && myState != StateList.Dead || synchAnimLock || amTeleporting)
            return false;

        return base.AttemptRagdoll();
    }

    public override bool ApplyRagdoll()
    {
        return ApplyRagdoll(false);
    }
}
