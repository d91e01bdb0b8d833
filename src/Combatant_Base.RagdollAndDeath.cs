/*
 * Runs a combatant's ragdoll, death, incapacitation and revival. A lethal hit goes through
 * CondemnMe, which first lets armor or corpus death events in ReturnFromDeath intercept it, then
 * either plays a death animation or calls KillMe. KillMe marks the combatant dead, swaps its
 * update callbacks, ragdolls it, sets the Dead state and, unless it is only incapacitated, strips
 * buffs and items and vanishes or condemns the body. HandleIncapacitation settles a downed body
 * each frame, and RegenerateMe undoes death through ResetLifeDeathStats and HealMe. The shared
 * flags amRagdoll, HaveRunKillMe, amIncapacitated, myDeathFlags and the myFrame_ timers tie these
 * steps together.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public partial class Combatant_Base : Target_Object
{
    /// <summary>
    /// Returns true when the body is ragdolled afterwards, including when it already was; returns
    /// false and changes nothing when the entry is refused.
    /// </summary>
    public virtual bool ApplyRagdoll(bool canDuringCutscene)
    {
        if (amRagdoll)
            return true;

        // Because && binds tighter than ||, refusal happens if any of three things holds: a locked
        // cutscene when canDuringCutscene is false, riding a vehicle, or frame_Synch equal to the
        // current scaled time.
        if (!canDuringCutscene && myCutscene && myController.AmLocked() || currentVehicle || (frame_Synch == Game_Manager.timeInSceneScaled))
            return false;

        CheckRootUpdate();

        // HandleIncapacitation waits 60 scaled frames after this stamp before it checks whether
        // the body has come to rest.
        myFrame_Ragdolled = Game_Manager.timeInSceneScaled;

        ResetRagdollTime();

        myAnimator_Character.ApplyRagdollJoints();
        // The previous velocity is handed to the joints here, before previousVelocity is cleared
        // further down, so the body keeps its momentum when it goes limp.
        myAnimator_Character.ConvertPreviousVelocityToRagdollVelocity();

        SleepRegulator.ApplySleepRegulator(this);
        RagdollCapsuleFollower.Add(this);

        if (!myRigidbody.isKinematic)
            myRigidbody.velocity = Vector3.zero;

        // A Clumsy combatant drops the items in held slots 0 and 1 unless it is in melee or marked
        // safe from fall damage.
        if (myState != StateList.Melee && !safeFromFallDamage && Stats_Manager.HaveTrait(this, TraitList.Clumsy))
        {
            DropHeld(0, 0);
            DropHeld(0, 1);
        }

        // A dead combatant keeps its Dead state; any other state becomes Stun.
        if (myState != StateList.Dead)
            SetStateLite(StateList.Stun);

        if (ReturnUsedWeapon(0).LinkedHeld.dropOnOwnerRagdoll)
            DropHeld(0, 0);

        if (ReturnUsedWeapon(1).LinkedHeld.dropOnOwnerRagdoll)
            DropHeld(0, 1);

        myType_Character.DisableItemSnap();

        myAnimator_Character.IK_Disable();
        CancelSnap();
        CancelSynch();

        DoT_Manager.UpdateDoTs(this, DoT_Manager.ResolutionConditions.Ragdoll);

        EnableFriction(false);

        // Both the root velocity and previousVelocity are zeroed here, after the momentum was
        // already moved onto the joints above.
        myRigidbody.velocity = previousVelocity = Vector3.zero;

        // The living spring is used only while the combatant is not dead and no pending recovery
        // event asks for an inert revived ragdoll.
        ApplyRagdollSpring(!AmDead() && (myRecoveryFromDeathEvent == null || !myRecoveryFromDeathEvent.RezInertRagdoll), false);

        if (giveStarsOnRagdoll)
            Effect_RagdollStars.ApplyRagdollStars(this, false);

        // A combatant still inside an entrance or vehicle is forced out at once, so it is not left
        // ragdolled inside it.
        if (!amRagdoll && currentRepository)
        {
            Debug.LogWarning("<color=red>OOPS!</color><color=white>" + name + " was ragdolled while using an Entrance/Vehicle (" + currentRepository + "). Booting him to exit.</color>");
            currentRepository.QuickExit(this);
        }

        // Subscribers run before amRagdoll is set, so inside the callback amRagdoll still reads
        // false.
        myAction_Ragdolled?.Invoke();

        amRagdoll = true;
        emotiveRagdoll = false;
        timesHitMelee_BeforeAngry = 0;

        ResetWaypoints();

        return true;
    }

    public void ResetRagdollTime() => ResetRagdollTime(0);
    /// <summary>
    /// Ends the ragdoll 40 scaled frames from now plus the extra frames. For example, at time 100
    /// with 10 extra frames, the ragdoll lasts until 150.
    /// </summary>
    public void ResetRagdollTime(float inExtrFrames) => myFrame_RagdollUntil = Game_Manager.timeInSceneScaled + 40f + inExtrFrames;
    public void CalculateAndApplyRagdollTime() => CalculateAndApplyRagdollTime(1);
    public void CalculateAndApplyRagdollTime(float inMult)
    {
        // Adds knockdown recovery times inMult, plus 100 for each unit of card scale above 1. For
        // example, recovery 60, multiplier 1 and scale 1.5 give now + 60 + 50; a scale below 1
        // shortens the time.
        myFrame_RagdollUntil = Game_Manager.timeInSceneScaled + Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.KnockdownRecovery) * inMult + (100f * (MyCard.Scale - 1f));
    }

    public override void EndRagdoll() => EndRagdoll(false);
    /// <summary>
    /// Does nothing unless the body is ragdolled. amInstant skips the animation blender, so the
    /// stand-up pose snaps in without a blend.
    /// </summary>
    public void EndRagdoll(bool amInstant)
    {
        if (!amRagdoll)
            return;

        myAnimator_Character.DisableRagdollJoints();

        LivingRagdollAccelerator.RemoveLivingRagdollAccelerator(myAnimator_Character);
        RagdollCapsuleFollower.Remove(this);

        // Menu dummies only finalize the avatar and return.
        if (amMenuDummy)
        {
            myAnimator.FinalizeAvatar();
            return;
        }

        // ReturnStandIndex returns 0 for the Front animations and 1 for the Back ones.
        string standAnim = (amIncapacitated ?
            new string[] { "IncapFront", "IncapBack" } :
            new string[] { "StandFront", "StandBack" })[ReturnStandIndex()];

        // Incapacitated bodies get a much shorter blend value (.01) than standing ones (.45).
        if (!amInstant)
            RagdollEndAnimationBlender.ApplyAnimationBlender(myAnimator_Character, amIncapacitated ? .01f : .45f);

        myAnimator.FinalizeAvatar();

        if (myState != StateList.Dead)
            SetStateLite(StateList.Stun);

        RagdollRecoverStandAnimate(standAnim, 0f);
        myRagdollStars?.EndMe();

        PlayEquipmentJangleAudio(.8f);

        CheckAddPlayerIncapWarning();

        AI_TargetClaimer.ResetAttackedTimer(this, true);

        amRagdoll = false;
        emotiveRagdoll = false;

        // Setting -1 closes the safe-landing window that RecoverFromRagdollFall checks.
        myFrame_LandSafelyFromFallUntil = -1f;

        ResetWaypoints();
    }

    /// <summary>
    /// Chooses one of three joint setups. A dead Robotic or Frozen body gets a stiff spring and
    /// keeps no accelerator. A living body gets a springy setup with an accelerator. Any other case
    /// gets a limp spring with the accelerator removed.
    /// </summary>
    public void ApplyRagdollSpring(bool inAlive, bool forceCrazyJitter)
    {
        if (!myAnimator_Character)
            return;

        // This dead case is tested first, so a Robotic or Frozen corpse never reaches the living
        // branch.
        if (!inAlive && (HaveTrait(TraitList.Robotic) || myDeathFlags.Contains(DeathFlags.Frozen)))
        {
            myAnimator_Character.ApplyJointSpring(100f, 9999f, 0f, 0f, 0f, 0f);
            return;
        }

        if (inAlive && (!AmDead() || (myRecoveryFromDeathEvent != null && !myRecoveryFromDeathEvent.RezInertRagdoll)))
        {
            myAnimator_Character.ApplyJointSpring(1000f, 0f, -5f, 5f, 10f, 0f);
            // The CrazyRagdoll effect or forceCrazyJitter sets every axis to 9.5; otherwise the
            // vector is 1.5, .05, .05.
            Vector3 moveWaitMult = (forceCrazyJitter || DoT_Manager.ReturnHaveEffect(this, DoT_Manager.Effects.CrazyRagdoll)) ? new Vector3(9.5f, 9.5f, 9.5f) : new Vector3(1.5f, .05f, .05f);
            LivingRagdollAccelerator.ApplyLivingRagdollAccelerator(myAnimator_Character, moveWaitMult);
        }
        else
        {
            myAnimator_Character.ApplyJointSpring(500f, 100f, -50f, 50f, 20f, 20f);
            LivingRagdollAccelerator.RemoveLivingRagdollAccelerator(myAnimator_Character);
        }
    }

    public void RecoverFromRagdollFall()
    {
        // Catlike NPCs recover on any call while they are ragdolled and not dead. Every other
        // combatant recovers only while myFrame_LandSafelyFromFallUntil has not yet been reached.
        if (myState == StateList.Dead || !amRagdoll || ((!am_Catlike || !myController.AmType_NPC()) && !PriteVan.ScaledTimerFrameNotReached(myFrame_LandSafelyFromFallUntil)))
            return;

        EndRagdoll();
        LandFromFall();
    }
    /// <summary>
    /// Picks the front or back entry of the two-element array by hip orientation.
    /// </summary>
    public void RagdollRecoverStandAnimate(string[] inAnimations, float inCrossfade) => RagdollRecoverStandAnimate(inAnimations[ReturnStandIndex()], inCrossfade);
    public void RagdollRecoverStandAnimate(string inAnimation, float inCrossfade)
    {
        myAnimator.SetFacingGoal(myTransform.forward);
        myAnimator_Character.ReallignHeadAndChest();

        ResetCharAfterRagdollComplete();

        // A pending recovery event applies its own effects in place of the stand animation.
        if (myRecoveryFromDeathEvent != null)
            myRecoveryFromDeathEvent.ApplyRecoveryEffects(this);
        else
        {
            myAnimator.SetLayerAnimationFade(inAnimation, 0, inCrossfade);
        }
    }

    public int ReturnStandIndex()
    {
        // The dot product of the hips' forward vector with world up lies in [-1, 1]; halving it
        // and adding .5 maps it to [0, 1], and rounding gives 0 or 1. Face down gives -1, so 0
        // (Front); face up gives 1, so 1 (Back); exactly sideways gives .5, which Mathf.RoundToInt
        // rounds to even, so 0.
        return Mathf.RoundToInt(Mathf.Clamp01((Vector3.Dot(myAnimator_Character.myHips.forward.normalized, Vector3.up) / 2f) + .5f));
    }

    public void ResetCharAfterRagdollComplete()
    {
        myAnimator_Character.aimDir.y = myTransform.position.y;

        RaycastHit hit;

        // Casts from one unit above the root down three units against the Terrain layer only, so
        // it snaps to ground up to two units below. With no hit, the position is left as it is.
        if (Physics.Raycast(myTransform.position + Vector3.up, Vector3.down, out hit, 3f, 1 << LayerMask.NameToLayer("Terrain")))
            myRigidbody.MovePosition(hit.point);
    }

    /// <summary>
    /// Turns gravity off or on for the main rigidbody and every core, digit and invisible part, so
    /// the whole ragdoll floats or falls together.
    /// </summary>
    public virtual void ApplyFloating(bool inFloating)
    {
        myRigidbody.useGravity = !inFloating;

        for (int i= 0; i < myAnimator.CoreParts.Length; i++)
            myAnimator.CoreParts[i].useGravity = !inFloating;

        for (int i = 0; i < myAnimator.DigitParts.Length; i++)
            myAnimator.DigitParts[i].useGravity = !inFloating;

        for (int i = 0; i < myAnimator.InvisParts.Length; i++)
            myAnimator.InvisParts[i].useGravity = !inFloating;
    }

    public bool ReturnContactCanKnockdown(Combatant_Base inBumped)
    {
        // When a jump action is active, the checks after the first || decide. A knockdown needs
        // falling from more than one unit above the target, or sprinting while lumbering into a
        // smaller target, or a sprint or melee charge into a target no more than 1.2 times this
        // scale or of scale 1 or less. For example, scale 1 against 1.1 qualifies. The bumped
        // target must also be neither ragdolled nor dodging.
        return (myJumpAction == JumpAction.NONE) ||
            ((amFalling && Position.y > inBumped.Position.y + 1f) ||
            (((amSprinting && am_Lumbering && inBumped.MyScale < MyScale) || ((amSprinting || myState == StateList.Melee) && myChargeAction != ChargeAction.NONE && (inBumped.MyScale <= MyScale * 1.2f || inBumped.MyScale <= 1f))) &&
            (myChargeAction != ChargeAction.NONE || myController.myKillTarget != inBumped) && (myChargeAction != ChargeAction.Grapple || !Combat_Manager.FactionIsAttackable(this, myController.myKillTarget)))) &&
            (!inBumped.amRagdoll && !inBumped.InActiveDodge());
    }

    public virtual void EndStun()
    {
    }
    /// <summary>
    /// Returns false without changing state when no usable clip exists. Index 1 is the headshot
    /// clip and index 0 the normal one. ReplaceDeathAnimation takes precedence and is cleared after
    /// a single use.
    /// </summary>
    public bool SetDeathAnimation(bool amHeadshot)
    {
        if (!HaveDeathAnims(amHeadshot))
            return false;

        SetStateLite(StateList.Dead);
        Catalog_Animations.ApplyAnimationFromCard(this, ReplaceDeathAnimation ?? myAnimSet.DeathAnimations[amHeadshot ? 1 : 0], Catalog_Animations.OverrideStates.Dead, true);

        PlayVoice(VoiceTypes.Death, .25f, true, ignoreDeath: true);

        ReplaceDeathAnimation = null;

        return true;
    }

    public StatCard_Animation ReplaceDeathAnimation { get; set; }

    public bool HaveDeathAnims(bool inHeadshot)
    {
        // At least two entries are required, so both the normal and the headshot index exist.
        return ReplaceDeathAnimation || (myAnimSet && myAnimSet.DeathAnimations.Length >= 2 && myAnimSet.DeathAnimations[inHeadshot ? 1 : 0] != null);
    }

    public override void CondemnMe(Target_Object inKiller, KillSource inSource, bool amHeadshot = false)
    {
        // A death event that takes over turns the hit into a stun on the head or body, unless a
        // synched animation holds the combatant.
        if (ReturnFromDeath(true, amHeadshot))
        {
            if (!synchAnimLock)
                ApplyStun((amHeadshot ? ModelParts.Head : ModelParts.Body), false);
        }
        else if (!synchAnimLock && !SetDeathAnimation(amHeadshot))
            KillMe(inKiller, inSource);
        else
            base.CondemnMe(inKiller, inSource, amHeadshot);
    }

    // Kill Stuff
    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        if (currentRepository)
            currentRepository.Leave_Done(this);

        myCoverPoint = null;

        CancelFlash_SetToFinalPulse();

        // A death event may still save the combatant here, before any death bookkeeping.
        if (ReturnFromDeath(false))
            return;

        // The kill source is updated before the HaveRunKillMe guard, so repeat calls still record
        // the latest source but skip the rest.
        SetMyKillSource(inSource);
        if (HaveRunKillMe)
            return;

        // The first killer recorded is kept; later calls do not replace it.
        if (!myKiller)
            SetMyKiller(inKiller);

        base.KillMe(inKiller, inSource);

        myAction_Death?.Invoke(this);

        // The flag is set after the death callback, and before incapacitation is decided and the
        // update callbacks are swapped.
        HaveRunKillMe = true;
        CheckAssignIncapacitated();

        myFrame_Died = Game_Manager.timeInSceneScaled;

        dieImmediately = false;

        MyTacBar = 0f;
        Health_Manager.BreakAllCorpus(this);

        UI_Game.CheckKillCharUI(this);

        myCollider.material = PhysMat_Stopped;
        SetColliderLayer(true);

        myUpdateFunction = Update_Dead;
        myFixedUpdateFunction = FixedUpdate_Deactivated;
        myLateUpdateFunction = LateUpdate_Deactivated;

        // Passing true ragdolls the body even during a locked cutscene.
        ApplyRagdoll(true);

        SetState(StateList.Dead);

        if (HaveTrait(TraitList.BurnDeath))
            Wounds_System.BurnToDeath(this);

        if (myDeathFlags.Contains(DeathFlags.Electrocuted))
        {
            // An electrocuted death destroys the head with a 5 percent chance; otherwise the body
            // shakes with electrocution.
            if (PriteVan.RandomChance(0.05f))
                Wounds_System.DestroyHead(this, Vector3.up, 10f, DamageType.Shock);
            else
                DyingRagdollShaker.ApplyElectrocution(this);
        }
        else if (myDeathFlags.Contains(DeathFlags.Burned) && !myDeathFlags.Contains(DeathFlags.MajorDamage) || HaveTrait(TraitList.BurnDeath))
            DyingRagdollShaker.ApplyBurning(this);

        myPersonalInterface.AttemptSpeakDeathRattle();

        if (!CueAttackerVoice(VoiceTypes.Cheer))
            CueAllyVoice(VoiceTypes.Angry);

        if (myData.mySquad != null)
            myData.mySquad.BroadcastDeath(myData);

        AI_TargetClaimer.UnclaimMyTarget(myController);
        AI_TargetClaimer.ClearMyAttackers(this);

        if (myWave != null)
            Wave_Manager.CharacterKilled(this);
        myRoom.UpdateFactionPresent(this, false);
        Event_Manager.CheckCondition(ConditionTypes.CharacterDies, this);
        myController.SwapControllersWithSquadmate();

        // An incapacitated combatant stops here and keeps its popups, buffs, items, solid collider
        // and body, so it can still be revived.
        if (amIncapacitated)
            return;

        if (myRagdollStars)
            myRagdollStars.EndMe();

        if (myPersonalInterface.myAlertPopup)
            myPersonalInterface.myAlertPopup.EndPopup();

        if (myIncapPopup)
            myIncapPopup.EndPopup();

        myCollider.enabled = myCollider.isTrigger = true;

        CheckForDeathEffect(true);
        Buffs_Manager.EndAllBuffs(this);

        if (Stats_Manager.HaveTrait(this, TraitList.ItemsGoneOnDeath))
            DespawnAllItems();

        if (myItemCollectible)
            DropCollectible();

        Arena_Manager.DropPowerup(this, inKiller);

        // An inactive object or the VanishDeath trait removes the body instead of condemning it to
        // decay.
        if (!gameObject.activeSelf || HaveTrait(TraitList.VanishDeath))
        {
            VanishDeath(false);
            return;
        }

        if (Decay_Manager.ReturnCanCondemnCharacter(this))
        {
            Decay_Manager.Condemn_Character(this, myRoom);
            SubClass.BloodPoolChecker.AddPoolChecker(this);
        }
    }

    protected override void RecordKill(Target_Object inVictim)
    {
        myData.ConfirmedKill();
        MySquad?.SquadKilledTarget(this, inVictim);
    }

    //Queries
    public override bool ReturnIncapacitated() => amIncapacitated;
    /// <summary>
    /// HaveRunKillMe marks death even when the base class would not.
    /// </summary>
    public override bool AmDead() => HaveRunKillMe || base.AmDead();
    /// <summary>
    /// Also true for a ragdoll revived as inert, but only once 45 scaled frames have passed since
    /// myFrame_Died.
    /// </summary>
    public override bool ReturnAppearDeadAndInert() => (HaveRunKillMe || (amRagdoll && myRecoveryFromDeathEvent != null && myRecoveryFromDeathEvent.RezInertRagdoll)) && PriteVan.ScaledTimerFrameReached(myFrame_Died, 45f);

    public override bool HaveRunKillMe
    {
        get { return haveBeenKilled; }
        set { haveBeenKilled = value; }
    }

    public override bool HasDeathFlag(DeathFlags inFlag) => myDeathFlags.Contains(inFlag);

    public override void GiveDeathFlag(DeathFlags inFlag) => myDeathFlags.Add(inFlag);
    /// <summary>
    /// myDeathFlags is a set, so repeated flags are stored once.
    /// </summary>
    public void GiveDeathFlags(List<DeathFlags> inFlags) => myDeathFlags.UnionWith(inFlags);
    public void ClearDeathFlags() => myDeathFlags.Clear();

    public override void RemoveFromGame()
    {
        if (AmDespawning)
            return;

        DespawnAllItems();
        // PermaQuiet later suppresses the death effect and the gore explosion.
        GiveDeathFlag(DeathFlags.PermaQuiet);

        // Setting amRagdoll first makes any ApplyRagdoll call return at once, so no ragdoll setup
        // runs during removal.
        amRagdoll = true;
        KillMe();
        DestroyMe(false);
    }

    public override void DeSpawn()
    {
        UI_Game.CheckRemoveCharUI(this);

        DropAllHeld(true, true);

        DropItemsStuckInMe();

        if (currentRepository)
            currentRepository.CancelUse(this, false);

        base.DeSpawn();
    }

    // Death Methods
    public void CheckForDeathEffect(bool justDied)
    {
        // PermaQuiet or Nega deaths produce no effect and no floating.
        if (HasDeathFlag(DeathFlags.PermaQuiet) || HasDeathFlag(DeathFlags.Nega))
            return;

        if (Stats_Manager.HaveTrait(this, TraitList.ZeroGravityDeath))
            ApplyFloating(true);

        // The trait flips the timing. Normal combatants create the effect on death (justDied
        // true), and EffectOnDeactivate combatants create it on deactivation (justDied false).
        if (justDied != Stats_Manager.HaveTrait(this, TraitList.EffectOnDeactivate))
        {
            myDeathEffect = CreateDeathEffect();

            if (myType_Character)
            {
                for (int i= 0; i < myAnimator_Character.DeathParts.Count; i++)
                {
                    myAnimator_Character.DeathParts[i].gameObject.SetActive(true);

                    // Death parts move under the room's debris container, so they stay in place
                    // when the character is destroyed.
                    myAnimator_Character.DeathParts[i].transform.SetParent(myRoom.allDebris);

                    myAnimator_Character.DeathParts[i].maxAngularVelocity = 50f;
                    // Each part is launched with 25 times the body's velocity, a random push and
                    // 40 units outward from the chest.
                    myAnimator_Character.DeathParts[i].AddForce((myRigidbody.velocity * 25f) + PriteVan.randVect(-15, 15) + (myAnimator_Character.DeathParts[i].position - myAnimator_Character.myChest.position).normalized * 40f, ForceMode.Impulse);
                    myAnimator_Character.DeathParts[i].AddTorque((myRigidbody.angularVelocity * 5f) + PriteVan.randVect(-20, 20), ForceMode.Impulse);
                }
            }
        }
    }

    Transform CreateDeathEffect()
    {
        // Returns null when there is no card or the card has no death effect.
        if (!myData.myCard || !myData.myCard.DeathEffect)
            return null;

        Effect_MultiPurpose multiPurpose = myData.myCard.DeathEffect.GetComponent<Effect_MultiPurpose>();

        Vector3 inSpawnPoint = multiPurpose ? myAnimator.ReturnPoint(multiPurpose.ParentPart).position : myAnimator.ReturnDeathEffectPoint().position;
        Quaternion inSpawnDir = multiPurpose ? myAnimator.ReturnFacingDirection(multiPurpose.ParentPart) : myTransform.rotation;

        // A character that sits directly under the room's character container spawns the effect
        // into debris; otherwise it uses the character's own parent.
        Transform t = Instantiate(myData.myCard.DeathEffect, inSpawnPoint, inSpawnDir, myTransform.parent == myRoom.allCharacters.transform ? myRoom.allDebris : myTransform.parent).transform;

        if (multiPurpose)
            t.GetComponent<Effect_MultiPurpose>().Init(this);

        return t;
    }

    protected void VanishDeath(bool calledFromDeactivateMe)
    {
        if (!scaleDownOnDeath && !HasDeathFlag(DeathFlags.PermaQuiet) && !HasDeathFlag(DeathFlags.Nega) && Stats_Manager.HaveTrait(this, TraitList.AlwaysGoreDeath))
            Wounds_System.BloodyExplosion(this);

        // On the KillMe path, a scale-down death returns here without destroying, and other deaths
        // deactivate before being destroyed; from DeactivateMe it goes straight to destruction.
        if (!calledFromDeactivateMe)
        {
            if (scaleDownOnDeath)
                return;

            DeactivateMe();
        }

        DestroyMe(true);
    }

    public void RemoveDeathEffect()
    {
        if (myDeathEffect)
            Destroy(myDeathEffect.gameObject);
    }

    public void CheckForLifeEffect()
    {
        // Creates the life effect only if the card has one and none is already attached.
        if (myData.myCard && myData.myCard.LifeEffect && !myLifeEffect)
            CreateLifeEffect(myData.myCard.LifeEffect);
    }

    public Effect_MultiPurpose CreateLifeEffect(GameObject inEffect)
    {
        myLifeEffect = Instantiate(inEffect).transform;

        var effect = myLifeEffect.GetComponent<Effect_MultiPurpose>();

        if (effect)
            effect.Init(this);

        myLifeEffect.SetParent(effect ? myAnimator.ReturnPoint(effect.ParentPart) : myAnimator.ReturnDeathEffectPoint());
        myLifeEffect.localPosition = Vector3.zero;
        myLifeEffect.localScale = Vector3.one;

        // Aims along the parent part's forward, with the parent's negative right as up.
        myLifeEffect.rotation = Quaternion.LookRotation(myLifeEffect.parent.forward, -myLifeEffect.parent.right);

        return effect;
    }

    //REZ System
    public bool ReturnFromDeath(bool calledFromCondemn, bool amHeadshot = false)
    {
        // A pending recovery event that has not failed reapplies its effects, but this alone does
        // not report a rescue.
        if (myRecoveryFromDeathEvent != null && !myRecoveryFromDeathEvent.CheckForFailure(this))
            myRecoveryFromDeathEvent.ApplyRecoveryEffects(this);

        // Armor slots are read in key order from a copied key list. The first death event that
        // applies returns true; the first corpus entry is tried last.
        var armorSlots = myArmorSlots.Keys.ToList();

        for (int i= 0; i < armorSlots.Count; i++)
            if (DeathEvents.AttemptApplyToCharacter((myArmorSlots[armorSlots[i]].myData.myCard as StatCard_Armor).DeathEvents, this, ref myArmorSlots[armorSlots[i]].DeathEvent_Current, ref myArmorSlots[armorSlots[i]].DeathEvent_Attempts, calledFromCondemn, amHeadshot))
                return true;

        if (DeathEvents.AttemptApplyToCharacter(MyCorpusTrack[0].myCard.DeathEvents, this, ref MyCorpusTrack[0].DeathEvent_Current, ref MyCorpusTrack[0].DeathEvent_Attempts, calledFromCondemn, amHeadshot))
            return true;

        return false;
    }

    public void SetDeathEventForOnRecovery(DeathEvents inDeathEvent)
    {
        myRecoveryFromDeathEvent = inDeathEvent;
    }

    public void ClearDeathEvent() => SetDeathEventForOnRecovery(null);

    public virtual bool ReturnCanIncap() => false;

    public void CheckAssignIncapacitated()
    {
        // The flag is cleared first, so every call decides incapacitation afresh.
        amIncapacitated = false;

        if (!incapForced)
        {
            // Unless forced, incapacitation needs ReturnCanIncap (false here unless overridden), a
            // mode without NeverIncap, and a squad that is not temporary.
            if (!ReturnCanIncap() || Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.NeverIncap))
                return;

            if (myData.mySquad.squadTemporary)
                return;
        }

        amIncapacitated = true;
        // Incapacitation replaces any pending death event.
        ClearDeathEvent();

        if (Squad_Main.AmPlayerSquad(MySquad))
            Interface_QuestMarker.CreateIndicator(this, true, Interface_QuestMarker.Types.Help);

        SpeakChatter(ChatterTypes.Died, 10f);
    }

    void CheckAddPlayerIncapWarning()
    {
        if (amIncapacitated && Squad_Main.AmPlayerSquad(MySquad) && !myIncapPopup)
            myIncapPopup = UI_Popup.CreatePopup(UI_Popup.PopupType.Incap, myAnimator.myChatPoint, myRoom, this, "", -1, .75f, Vector3.down * 2f) as Popup.Popup_Image;
    }

    public void HandleIncapacitation()
    {
        if (!amIncapacitated)
            return;

        // Plays the incap pose once the body is out of ragdoll and the animator is enabled,
        // neither in an incap-tagged state nor mid-transition.
        if (!amRagdoll && myAnimator.enabled && !Anim_EventHandler.ReturnCurrentStateTagIs(this, "incap") && Anim_EventHandler.NotInTransition(this))
        {
            RagdollRecoverStandAnimate(new string[] { "IncapFront", "IncapBack" }, 0.1f);

            SetStateLite(StateList.Dead);

            CheckAddPlayerIncapWarning();
        }

        // An incapacitated combatant must stay in Dead; any other state is forced back.
        if (myState != StateList.Dead)
        {
            Debug.LogWarning("<color=red>UH OH!</color> " + name + " is incap'd and not in Dead state (he's in " + myState + "). Correcting error!");
            SetStateLite(StateList.Dead);
        }

        if (!Squad_Main.AmPlayerSquad(MySquad))
            UI_Game.CheckRemoveCharUI(this);

        if (amRagdoll)
        {
            // Ends the ragdoll only after 60 scaled frames, when both the head and central
            // rigidbodies move slower than 1 unit per second (squared speed under 1).
            if (PriteVan.ScaledTimerFrameReached(myFrame_Ragdolled, 60f) && ReturnAimPoint_Head().GetComponent<Rigidbody>().velocity.sqrMagnitude < 1f && myAnimator.ReturnCentralPoint().GetComponent<Rigidbody>().velocity.sqrMagnitude < 1f)
            {
                EndRagdoll();
                DropItemsStuckInMe();
            }

            return;
        }
    }

    public void PrepareHealTarget(Combatant_Base inTarget)
    {
        healTarget = inTarget;

        // Plays the Rez_Gen clip through the synch layer and faces the target, starting the
        // healing sequence that HealIncapacitatedAlly completes.
        Catalog_Animations.ApplyAnimationFromCard(this, StatCard_Animation.ReturnCardByName("Rez_Gen"), Catalog_Animations.OverrideStates.Synch, true);

        SetStateLite(StateList.Stun);
        myAnimator.SetLayerAnimationFade("Synch", 0, 0.05f);
        DisableItemSnap();
        myAnimator.SetFacingGoal(healTarget.myTransform.position - myTransform.position);
    }

    public void HealIncapacitatedAlly()
    {
        // Does nothing if the target is gone or no longer incapacitated.
        if (!healTarget || !healTarget.amIncapacitated)
            return;

        // Starting health 0 with an immediate stand-up; the target is cleared afterwards, so a
        // second call does nothing.
        healTarget.RegenerateMe(0, true);
        healTarget.FlashColor(Color.white, 60, 1f);
        healTarget.PlayVoice(VoiceTypes.Gasp);
        healTarget = null;
    }

    /// <summary>
    /// Heals to the active corpus index plus inCorpusBlocks.
    /// </summary>
    public void Event_Heal(int inCorpusBlocks) => HealMe(Health_Manager.ReturnActiveCorpusIndex(this) + inCorpusBlocks, true);
    public void HealMe(int inSetHealthTo, bool healColorFlash)
    {
        // Negative targets are clamped to 0.
        Health_Manager.RegenerateAllCorpus(myData, Mathf.Max(0, inSetHealthTo));
        Health_Manager.ResetTrauma(this);

        myHealthUI?.SetCorpus();

        if (healColorFlash && !myController.AmLocked())
        {
            FlashColor(Color.green, 10, 4f);

            Transform t = ((GameObject)Instantiate(Resources.Load("Effects/Effect_Heal"))).transform;
            Audio_Manager.PlaySound("/Combat/Bloody/Dismember", myTransform.position);
            t.parent = myTransform;
            t.localPosition = Vector3.zero;
        }

        // Blood fades fully when health reaches the corpus track length, otherwise partly. For
        // example, length 3 with a target of 3 gives 1, and a target of 2 gives .4.
        Wounds_System.FadeBlood(this, inSetHealthTo >= MyCorpusTrack.Length ? 1f : .4f);
    }

    public void ResetLifeDeathStats()
    {
        enabled = true;
        HaveRunKillMe = false;
        amIncapacitated = false;
        myKiller = null;
        myFrame_Died = -1f;
        dieImmediately = false;
        scaleDownOnDeath = false;
        myCollider.enabled = true;

        // Traits are rebuilt from the card only when their count differs from the card's.
        if (MyCard && myData.myTraits.Count != MyCard.Traits.Length)
            myData.myTraits = new HashSet<TraitList>(MyCard.Traits);

        ResetUpdateFunctionDefaults();

        ReplaceDeathAnimation = null;

        ClearDeathFlags();

        if (myIncapPopup)
            myIncapPopup.EndPopup();
    }

    public void CircumventDeath(bool setRagdoll)
    {
        if (setRagdoll)
            ApplyRagdoll(true);

        // Heals to one block above the current active corpus index before clearing the death
        // state.
        HealMe(Health_Manager.ReturnActiveCorpusIndex(this) + 1, false);
        ResetLifeDeathStats();

        SetStateLite(StateList.Stun);

        // An unaware AI becomes Hunting after escaping death.
        if (myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
            Controller_Base.SetAlertStatus(myController, AI_Wakeup.AlertStatus.Hunting);
    }

    /// <summary>
    /// Dead or Incorporeal combatants use the intangible layer.
    /// </summary>
    private void SetColliderLayer(bool amDead) => gameObject.layer = LayerMask.NameToLayer((amDead || HaveTrait(TraitList.Incorporeal)) ? "CharacterIntangible" : "Character");

    public virtual bool RegenerateMe(int inStartHealth, bool standImemdiately = false)
    {
        // Returns false and changes nothing for a living combatant.
        if (!AmDead())
            return false;

        Debug.Log("<color=green>Regenerating " + name + "</color>");

        if (HasDeathFlag(DeathFlags.Obliterated))
            MorphCombatant(myData);

        ClearDeathEvent();
        // The state is captured before ResetLifeDeathStats and the Stun change overwrite it.
        StateList prevState = myState;
        ResetLifeDeathStats();
        SetStateLite(StateList.Stun);

        // A start health above 1 restores the full tac bar; 0 or 1 restores a third.
        Combat_Manager.RegenTac_Percent(this, inStartHealth > 1 ? 1 : .33f);

        HealMe(inStartHealth, false);
        MakeInvincible(.5f);

        myFrame_LastAnyAttack = Game_Manager.timeInSceneScaled;
        ApplyHitTimer();

        SetColliderLayer(false);

        myAnimator.adjustAllPartLayers("CharacterHits");

        // A combatant revived from Dead stays ragdolled unless standImemdiately is set; then it
        // leaves ragdoll or plays the stand animation.
        if (prevState == StateList.Dead)
        {
            if (!standImemdiately)
                ApplyRagdoll(true);
            else if (amRagdoll)
                EndRagdoll();
            else
                RagdollRecoverStandAnimate(new string[] { "StandFront", "StandBack" }, 0.1f);
        }

        ApplyFloating(false);

        ResetWaypoints();

        if (myWave != null)
            Wave_Manager.CharacterRegenerated(this);

        // A combatant without a squad joins the room's squad for its faction before the revival is
        // broadcast.
        if (myData.mySquad == null)
            myRoom.ReturnSquadInRoomByTeam(myFaction).AddMember(myData);

        if(myData.mySquad != null)
            myData.mySquad.BroadcastRez(myData);

        myRoom.UpdateFactionPresent(this, true);

        Controller_Base.SetAlertStatus(myController, AI_Wakeup.AlertStatus.Unaware);

        if (HaveEnemiesInRoom())
            SpeakChatter(ChatterTypes.Spawned, 999f);

        Decay_Manager.UndoCondemn_Character(this);

        myHealthUI?.FlashHit();

        CheckForAndResolveQuestMarker();

        return true;
    }

    public virtual void DeactivateMe()
    {
        // Switches to the deactivated update; death effects with EffectOnDeactivate are created
        // here, and the parts move to the Debris layer.
        myUpdateFunction = Update_Deactivated;

        CheckForDeathEffect(false);

        myAnimator.adjustAllPartLayers("Debris");

        myAction_Deactivate?.Invoke(this);

        UI_Game.CheckRemoveCharUI(this);
    }

    /// <summary>
    /// Maps the flag to the Removal or Death intensity and uses the last entrance.
    /// </summary>
    public override void FallToDeath(bool removeFromGame) => FallToDeath(removeFromGame ? FallIntensity.Removal : FallIntensity.Death, lastEntrance);
}
