/*
 * Handles a combatant falling out of the level, being gibbed or removed, reacting to hits and
 * corpus loss, friction changes, cancel rules, every kind of dodge, scares and fleeing, and
 * emotes, as one part of the partial Combatant_Base class. Dodge requests enter through
 * HandleDodge, pass the ReturnCanCancel gates in HandleDodge_Snap or HandleDodge_Full, and end in
 * EnactSnapDodge or EnactDodge. EnactDodge stores a direction in myStoredDodgeDirection,
 * DodgeEvent uses it to launch the character, and EndDodge lands it. EnableFriction(true) also
 * clears amDodgeInvincible, so the order of those two steps decides whether a dodge is invincible.
 * inMeleeCancelState holds a single reserved cancel state, and all emotes go through the
 * four-argument PlayAsEmote, which swaps between two animator override slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Combatant_Base : Target_Object
{

    /// <summary>
    /// Removal returns before orders are cleared, while Death and SafeFall both go on to clear
    /// combat move orders and hand off to an entrance if one is known. With no entrance, only
    /// SafeFall teleports back to lastStandPos.
    /// </summary>
    public void FallToDeath(FallIntensity inIntensity, Entrance_Base targetEntrance)
    {
        if (inIntensity == FallIntensity.SafeFall && targetEntrance == null)
        {
            // ReferenceEquals is true only for a lastEntrance that was never set, and then the
            // room merely needs to have entrances. A set but destroyed entrance fails the object's
            // bool conversion, so no entrance is picked.
            bool canPickEntrance = ReferenceEquals(lastEntrance, null) ? myRoom.myEntrances.Count > 0 : (bool)lastEntrance;
            // The room's list is copied before filtering, so entrances with disableSpawn set are
            // skipped without changing myRoom.myEntrances.
            targetEntrance = canPickEntrance ? PriteVan.RandomElement(new List<Entrance_Base>(myRoom.myEntrances).FindAll(o => !o.disableSpawn)) : null;
        }

        if (inIntensity == FallIntensity.Removal)
        {
            // The kill source is set before RemoveFromGame so the removal is recorded as a fall.
            SetMyKillSource(KillSource.Fall);
            RemoveFromGame();
            return;
        }
        else if (inIntensity == FallIntensity.Death)
        {
            if (targetEntrance == null)
            {
                //No entrance to quietly fall into, and also no point to kill us at - disappear silently
                GiveDeathFlag(DeathFlags.PermaQuiet);
                // PermaQuiet is set before KillMe, which also stops ReturnCanBeGibbed and GibMe
                // from acting on this character afterwards.
                KillMe(KillSource.Fall);
            }
            else
            {
                //Force a proper death event - we have an entrance, so we'll be able to return
                ResetLifeDeathStats();
                Debug.Log("Condemn...? "+name);
                // A condemn followed by dieImmediately, not KillMe, so the character goes through
                // a full death event and can still be handed to targetEntrance below.
                CondemnMe(null, KillSource.Fall);
                dieImmediately = true;
            }
        }

        Orders_Manager.ClearMoveOrders(this, Orders_Manager.OrderUrgency.Combat, false);

        // SafeFall and Death falls both hand off when an entrance exists; only SafeFall falls fall
        // back to teleporting to the last stand position.
        if (targetEntrance)
        {   //Request handoff
            targetEntrance.GiveCharacterToMe(this);
        }
        else if (inIntensity == FallIntensity.SafeFall)
        {
            //Nowhere to go, revert to a safe position!
            TeleportTo(lastStandPos, myTransform.forward);
        }

        // Only SafeFall falls reset the water frame and gasp, since the character carries on after
        // them.
        if (inIntensity == FallIntensity.SafeFall && myFrame_Water > -1)
        {
            myFrame_Water = -1;
            // A value of -1 marks "not in water", so the gasp plays once per SafeFall and only if
            // the character was in water.
            PlayVoice(VoiceTypes.Gasp, 0.75f, 0.6f, false, true);
        }
    }

    /// <summary>
    /// Gibbing needs a standing, non-despawning, non-forced-incap character. Squad-locked
    /// characters qualify only after a previous gib set ignoreSquadLockForGibbing, or when the game
    /// mode never incapacitates.
    /// </summary>
    public bool ReturnCanBeGibbed()
    { return !amIncapacitated && !AmDespawning && !incapForced && (!myData.lockedIntoSquad || ignoreSquadLockForGibbing || Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.NeverIncap)) && !HasDeathFlag(DeathFlags.PermaQuiet); }
    public void GibMe()
    {
        // The Obliterated flag makes repeated calls do nothing once the first gib has run.
        if (HasDeathFlag(DeathFlags.PermaQuiet) || HasDeathFlag(DeathFlags.Obliterated))
        { return; }
        // The flag is given before the death effect and KillMe run, so both already see the
        // character as obliterated.
        GiveDeathFlag(DeathFlags.Obliterated);
        CheckForDeathEffect(false);
        myAction_Deactivate?.Invoke(this);
        KillMe();
        // Incap flags are cleared after KillMe so the body isn't left incapacitated.
        // ignoreSquadLockForGibbing lets ReturnCanBeGibbed skip the squad-lock rule from now on.
        amIncapacitated = incapForced = false;
        ignoreSquadLockForGibbing = true;
        Wounds_System.Decapitate(this, Vector3.up, 20);
        Wounds_System.BloodyExplosion(this);
        DestroyMe(true);
    }
    /// <summary>
    /// dropWeapons chooses between dropping held items into the world and despawning them. Player
    /// characters are only deactivated, while everyone else is handed to Decay_Manager.
    /// </summary>
    void DestroyMe(bool dropWeapons)
    {
        if(dropWeapons)
            DropAllHeld(true, true);
        else
            DespawnAllItems();

        if (amPlayer)
        {
            gameObject.SetActive(false);
            return;
        }
        Decay_Manager.DestroyMe_Character(this);
    }

    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);
        // Melee and unarmed hits reset the combo breaker timer and count consecutive melee hits.
        // For example, three melee hits during a damage stun give 1, 2, 3, and the first hit
        // outside that stun starts the count again at 1.
        if (inSource == DamageSource.Melee || inSource == DamageSource.Unarmed)
        {
            myFrame_ComboBreakerTimer = -1f;
            if (myState == StateList.Stun && myStunAction == StunAction.Damage)
                timesHitMelee_Stunlock += 1;
            else
                timesHitMelee_Stunlock = 1;
        }
        if (amSynched && inAttacker == synchPartner)
            PlayVoice(VoiceTypes.Pain, 0.15f);
        // Time of the last strike taken, in scaled scene time, recorded for any damage source.
        myFrame_LastStrikeOrWasStruck = Game_Manager.timeInSceneScaled;
    }
    public override void LostACorpus()
    {
        // The reactions inside the AmDead check only apply while the character lives. The
        // callback, bonus refresh, stagger reset and controller notice below run even on a fatal
        // corpus loss.
        base.LostACorpus();
        if (AmDead() == false)
        {
            SpeakChatter(ChatterTypes.Wounded, 0.7f);
            if (Stats_Manager.HaveTrait(this, TraitList.Hero))  //Neutral hero boost
            {
                // Hero invincibility is 2 for players, plus 2 in ragdoll, plus 3 for bosses. A
                // ragdolled non-boss player gets 4, and a standing boss NPC gets 3.
                float trueInvinceTime = amPlayer ? 2f : 0f;
                if (amRagdoll) trueInvinceTime += 2f;
                MakeInvincible(trueInvinceTime + (myController.AmType_Boss() ? 3 : 0));
                // Tac regeneration fraction is 0.75 for bosses, 0.5 for non-boss players, and 0
                // otherwise.
                Combat_Manager.RegenTac_Percent(this, myController.AmType_Boss() ? 0.75f : amPlayer ? 0.5f : 0);
            }

            // A panic teleport is skipped while synched. EndRagdoll runs first, and the teleport
            // start and end are called back to back, so the move happens in this call.
            if (synchPartner == null && HaveBehavior(BehaviorList.Teleport_Panic))
            { //Panic teleport away
                myTeleportAction = TeleportAction.Panic;
                EndRagdoll();
                TeleportEvent_Start(null, false);
                Teleport_End(null, false);
            }
            PlayVoice(VoiceTypes.Pain, 999f);
        }
        myAction_CorpusLoss?.Invoke();
        myData.RefreshBonuses_CurrentCorpus();
        amStaggered = false;
        myController.CorpusLoss();
    }

    public void HitTacBar()
    {
        Interface_Tacbar.UpdateTacBarVisual(this);
        myHealthUI?.LostTacBar();
    }

    public static void DefinePhysicMaterials()
    {
        // The loaded materials are stored in shared static fields. The as cast leaves a field null
        // if the asset is missing or isn't a PhysicMaterial.
        PhysMat_Moving = Resources.Load("PhysMat/Liveman Go") as PhysicMaterial;
        PhysMat_Stopped = Resources.Load("PhysMat/Liveman Stop") as PhysicMaterial;
    }
    public void EnableFriction(bool inOn)
    {
        // Turning friction back on ends dodge invincibility. In both directions the current
        // velocity is saved into frictionlessDirection.
        amFrictionless = !inOn;
        if (!amFrictionless) amDodgeInvincible = false;
        frictionlessDirection = myRigidbody.velocity;
    }

    /// <summary>
    /// Immediately and suddenly end any frictionless motion
    /// </summary>
    public void HardStop()
    {
        // Does nothing unless frictionless. EnableFriction(true) saves the current velocity, and
        // half of it is then applied only on the floor. A velocity of (8,0,0) becomes a sudden
        // (4,0,0).
        if (!amFrictionless) return;
        EnableFriction(true);
        if (amTouchingFloor)
        {
            frictionlessDirection = frictionlessDirection / 2;
            ApplySuddenVelocityToCharacter(frictionlessDirection);
        }
    }
    /// <summary>
    /// Melee can be cancelled from base states, or from Melee only when checkIfSwinging is false or
    /// no hit attempt has been made yet this animation.
    /// </summary>
    public bool ReturnCanCancel_Melee(bool checkIfSwinging) { return ReturnCanCancelInto_FrozenConditions() && (ReturnCanCancelInto_BaseStates() || (ReturnCanCancelInto_MeleeStates() && (!(checkIfSwinging) || meleeHitAttemptsThisAnimation == 0))); }
    public bool ReturnCanCancel_Standard() { return ReturnCanCancelInto_FrozenConditions() && ReturnCanCancelInto_BaseStates(); }
    /// <summary>
    /// Dodge accepts the widest set: base states, a snap dodge, Counter or Block passives, and
    /// Melee.
    /// </summary>
    public bool ReturnCanCancel_Dodge() { return ReturnCanCancelInto_FrozenConditions() && (ReturnCanCancelInto_BaseStates() || ReturnCanCancelInto_DodgeStates() || ReturnCanCancelInto_MeleeStates()); }
    /// <summary>
    /// Shared by all three cancel checks. Any synch link, being airborne past the grace window, or
    /// a path lock blocks every cancel.
    /// </summary>
    bool ReturnCanCancelInto_FrozenConditions() { return synchLeader == null && synchFollower == null && synchPartner == null && ReturnAmStanding() && pathLock == Pathfind_Main.PathLock.None; }
    bool ReturnCanCancelInto_BaseStates() { return myState == StateList.Base || myState == StateList.Cover || myState == StateList.Emote || myState == StateList.Interact; }
    bool ReturnCanCancelInto_MeleeStates() { return myState == StateList.Melee; }
    bool ReturnCanCancelInto_DodgeStates() { return (myState == StateList.Dodge && dodgeIsSnap) || myPassiveAction == PassiveAction.Counter || myPassiveAction == PassiveAction.Block; }

    /// <summary>
    /// Returns IF we're on the floor, OR were standing very recently
    /// </summary>
    /// <returns></returns>
    public bool ReturnAmStanding()
    { return amTouchingFloor || !PriteVan.ScaledTimerFrameReached(myFrame_LastStanding, 10); }

    /// <summary>
    /// A reserved Stun blocks every cancel. Otherwise a cancel is allowed when nothing is reserved
    /// or the request matches the reservation.
    /// </summary>
    public override bool CanCancelAction(StateList inState)
    { return inMeleeCancelState != StateList.Stun && (inState == inMeleeCancelState || inMeleeCancelState == StateList.NONE); }
    /// <summary>
    /// No reservation is made from Base, or when already in the requested state, because nothing
    /// needs to be cancelled then.
    /// </summary>
    public override void ReserveActionForCancel(StateList cancelInto)
    {
        if (myState == cancelInto || myState == StateList.Base)
            return;
        inMeleeCancelState = cancelInto;
    }
    public void ResetCancelActionState()
    { inMeleeCancelState = StateList.NONE; }
    /// <summary>
    /// Clears the reservation only if it still holds the given state, so a newer reservation isn't
    /// wiped.
    /// </summary>
    public void ResetCancelActionState(StateList inStateToClear)
    {
        if (inStateToClear == inMeleeCancelState)
            ResetCancelActionState();
    }

    #region Dodge
    public bool HandleDodge(bool inTrySnap)
    { return HandleDodge(inTrySnap, myController.ReturnDodgeDirection()); }
    public bool HandleDodge(bool inTrySnap, Vector3 inDir)
    {
        // && binds tighter than ||, so a snap is tried only when inTrySnap is set. A failed snap
        // falls through to a full dodge, and a successful one skips it.
        return inTrySnap && HandleDodge_Snap(inDir) || HandleDodge_Full(inDir);
    }

    /// <summary>
    /// Try to snap dodge (if possible). returns false if it can't - can then try HandleDodge_Full if desired.
    /// </summary>
    /// <param name="inDirection"></param>
    /// <returns></returns>
    public bool HandleDodge_Snap(Vector3 inDirection)
    {
        // The click time and combo-break timer are updated before any check, so even a refused
        // dodge counts as an attempt.
        myFrame_DodgeClick = Game_Manager.timeInSceneScaled;
        Combat_Manager.CheckAndApplyComboBreakTimer(this);
        if (!CheckCanSnapDodge())
        {
            // In Melee a refused snap turns into a full dodge, and this returns true even if
            // HandleDodge_Full refuses too.
            if (myState == StateList.Melee) //If we're IN a melee and can't snap dodge, that can revert to a REGULAR dodge
            {
                HandleDodge_Full(inDirection);
                return true;
            }
            return false;
        }
        // Without the SnapDodge skill this returns false, which lets HandleDodge try a full dodge
        // instead.
        if (!Stats_Manager.HaveSkill(this, SkillsList.SnapDodge))
            return false;
        // Outside Base the Dodge cancel is reserved first, so CanCancelAction only lets a later
        // Dodge through.
        if (myState != StateList.Base)
        { ReserveActionForCancel(StateList.Dodge); }
        EnactSnapDodge(inDirection);
        return true;
    }
    bool CheckCanSnapDodge()
    { return myPassiveAction == PassiveAction.NONE && ReturnCanCancel_Melee(true) && CanCancelAction(StateList.Dodge); }

    /// <summary>
    /// Attempt a regular dodge, or a Head Leap if the character has that skill and if there's someone in front of them. Will return false if the character can't dodge, or if they're in another frozen state
    /// </summary>
    /// <returns></returns>
    public bool HandleDodge_Full()
    { return HandleDodge_Full(myRigidbody.velocity); }
    /// <summary>
    /// A Head Leap replaces the dodge when the skill is present, the character is steering
    /// (calculatedDirection non-zero) and a foe is found ahead using reach values scaled by
    /// MyScale. The search follows calculatedDirection, not inDirection.
    /// </summary>
    public bool HandleDodge_Full(Vector3 inDirection)
    {
        myFrame_DodgeClick = Game_Manager.timeInSceneScaled;
        Combat_Manager.CheckAndApplyComboBreakTimer(this);
        if (!ReturnCanCancel_Dodge())
        { return false; }
        if (Stats_Manager.HaveSkill(this, SkillsList.HeadLeap))
        {
            if (calculatedDirection.sqrMagnitude > 0)
            {
                Target_Object headMe = Combat_Manager.ReturnClosestTargetAhead(this, calculatedDirection.normalized, 0.5f, MyScale * 2.5f, MyScale, Combat_Manager.TargetType.Foe, Combat_Manager.CheckVsParameter_HeadLeap);
                if (headMe)
                {
                    Synch_HeadLeap(headMe.myType_Combatant);
                    return true;
                }
            }
        }
        return EnactDodge(inDirection);
    }
    public bool EnactDodge(Vector3 inDirection)
    {
        MeleeSnapPointReset();
        // Breaking a synch forces a backward dodge and sets the rigidbody velocity to match.
        if (CancelSynch())
            inDirection = myRigidbody.velocity = -myTransform.forward;

        // At speeds above about 1.12 (squared 1.25) an immediate push of 30% of the bonus max
        // speed, scaled for carried weight, is applied. Slower characters with a weak direction
        // fall back to their steering input, or else to the direction away from their aim point.
        if (myRigidbody.velocity.sqrMagnitude >= (1.25f))
        {
            ApplySimpleVelocity((inDirection.normalized) * ((ReturnMaxSpeed_WithBonuses() * 0.3f) * speedMod_FromCarried));
            penaltyAccel = 3;
        }
        else
        {
            if (inDirection.sqrMagnitude < 0.5f)
                inDirection = calculatedDirection.sqrMagnitude >= 0.5f ? calculatedDirection.normalized : (myTransform.position - aim_Final).normalized;
        }
        // DodgeEvent reads this stored direction when the launch happens.
        myStoredDodgeDirection = inDirection;

        float moveAngle = myAnimator_Character.ReturnMoveAngle(inDirection, myAnimator.myFacingGoal); //This is 0-1 instead of 0-360!
        string moveDir = "Forward";
        // Facing fraction bands: Back below 0.14 or from 0.88, Right 0.14–0.36, Left 0.64–0.88,
        // Forward 0.36–0.64. For example, 0.5 gives Forward and 0.9 gives Back.
        if (moveAngle < 0.88f && moveAngle >= 0.64)
        {   //Left
            moveDir = "Left";
        }
        else if (moveAngle < 0.14f || moveAngle >= 0.88)
        {   //Back
            moveDir = "Back";
        }
        else if (moveAngle < 0.36f && moveAngle >= 0.14)
        {   //Right
            moveDir = "Right";
        }
        // The layer name is built before SetState, so it reflects the state being left: Melee or
        // an active passive picks the DodgeCancel layer, as in "DodgeCancel.Dodge_Left".
        myAnimator.SetLayerAnimationFade((myState == StateList.Melee || myPassiveAction != PassiveAction.NONE ? "DodgeCancel" : "Dodge") + ".Dodge_" + moveDir, 0, 0.005f); //Don't use fade here - we very rarely want that
        EnableFriction(true);

        // Set after EnableFriction(true), which would otherwise clear it. The first ArbitraryBools
        // flag on the dodge card turns invincibility off.
        amDodgeInvincible = !MyCard_Dodge.ArbitraryBools[0];
        AI_TargetClaimer.ClearMeleeClaimants(this);
        SetState(StateList.Dodge);
        dodgeIsSnap = false;
        return true;
    }
    public void SlidePickup()
    {
        // The 1.25x velocity is stored for DodgeEvent, which normalizes it to full dodge speed.
        // The raw 1.25x velocity is then applied again afterwards.
        Vector3 ragdollVelo = myStoredDodgeDirection = myRigidbody.velocity * 1.25f;
        DodgeEvent();
        SetState(StateList.Dodge);
        // Set before EnableFriction(false), which is safe here because only turning friction on
        // clears the flag.
        amDodgeInvincible = true;
        ApplySimpleVelocity(ragdollVelo);
        EnableFriction(false);
        myAnimator.SetFacingGoal(myRigidbody.velocity);
    }
    public void EndSlide()
    {
        if (myState != StateList.Base)
        { SetStateLite(StateList.Stun); }
    }
    public void DodgeEvent()
    {
        // A zero stored direction falls back to facing forward. The store is cleared afterwards,
        // so a second event without a new dodge uses forward.
        if (myStoredDodgeDirection != Vector3.zero)
            myRigidbody.velocity = myStoredDodgeDirection;
        else
            myRigidbody.velocity = myTransform.forward;
        myStoredDodgeDirection = Vector3.zero;
        float dodgeSpeed = ReturnMaxSpeed_WithBonuses();
        // Speed is max speed × (1.9 + min(acrobatic, 2) / 3) × the carried modifier. With max
        // speed 5, acrobatic 3 and no carry penalty: 5 × 2.567 ≈ 12.8.
        dodgeSpeed *= 1.9f + Mathf.Min(coreSkill_Acrobatic, 2) / 3f;
        dodgeSpeed *= speedMod_FromCarried;
        ApplySimpleVelocity((myRigidbody.velocity.normalized) * dodgeSpeed);

        Audio_Manager.PlaySound(Audio_Manager.TerrainSounds.Jump_Up, myTransform.position);
        PlayVoice(VoiceTypes.Grunt, 0.3f);
        UnityEngine.Object.Instantiate(Resources.Load("Effects/Effect_RoadrunnerPuff"), myTransform.position, Quaternion.LookRotation(myRigidbody.velocity), myRoom.allDebris);
        // Friction is dropped only outside an animator transition, so a launch fired
        // mid-transition keeps friction on.
        if (Anim_EventHandler.NotInTransition(this))
            EnableFriction(false);
        PlayEquipmentJangleAudio(0.5f);
    }
    public void EndDodge()
    { //go idle => dodge ends automatically
        LandFromFall(1, 0.5f);
        PlayLandingSound(2, myTransform.position, 0.5f);
        if (myState == StateList.Dodge)
        {   //If we manually entered the dodge FSM inside a normal dodge's transition, just return to the base dodge animation instead of a general stun
            if (Anim_EventHandler.ReturnCurrentStateTagIs(this, "dodge"))
                SetStateLite(StateList.Stun);
        }
        // Turning friction back on also clears dodge invincibility.
        EnableFriction(true);
        DoT_Manager.UpdateDoTs(this, DoT_Manager.ResolutionConditions.DodgeLanding);
        PlayEquipmentJangleAudio();
    }

    /// <summary>
    /// Enter a dodge state, but re-trigger the state and accept new dodge inputs (enabling multiple snap dodges...?)
    /// </summary>
    /// <param name="inDirection"></param>
    public void EnactSnapDodge(Vector3 inDirection)
    {
        MeleeSnapPointReset();
        // A zero direction falls back to moving away from the aim point. The vector is flattened
        // and normalized before scaling, so only horizontal direction matters.
        Vector3 toSpeed = inDirection != Vector3.zero ? inDirection : myTransform.position - aim_Final;
        toSpeed.y = 0;
        toSpeed.Normalize();
        // Speed is max(4, maxSpeed − 3) × 5. Max speed 5 gives 20, and max speed 10 gives 35.
        toSpeed *= Mathf.Max(4, ReturnMaxSpeed_WithBonuses() - 3) * 5;
        toSpeed *= speedMod_FromCarried;
        ApplySuddenVelocityToCharacter(toSpeed);
        penaltyAccel = 4;
        // The lite state switch plus dodgeIsSnap marks this as a lesser dodge, and
        // ReturnCanCancelInto_DodgeStates accepts it as a cancel source, which allows chained
        // snaps.
        SetStateLite(StateList.Dodge);
        myAnimator.SetLayerAnimationFade("SnapDodge", 0, 0.005f);
        dodgeIsSnap = true;
        // Invincibility is set after friction is disabled. Unlike EnactDodge, it is unconditional,
        // and SnapDodgeEnd clears it.
        EnableFriction(false);
        amDodgeInvincible = true;
        AI_TargetClaimer.ClearMeleeClaimants(this);
        Audio_Manager.PlaySound(Audio_Manager.TerrainSounds.Jump_Up, myTransform.position);
        PlayVoice(VoiceTypes.Grunt, 0.1f);
        UnityEngine.Object.Instantiate(Resources.Load("Effects/Effect_RoadrunnerPuff"), myTransform.position, Quaternion.LookRotation(myRigidbody.velocity));
    }
    public void SnapDodgeEnd()
    {
        amDodgeInvincible = false;
    }
    #endregion

    #region Dodge Invincibility Checks
    public override bool InActiveDodge(bool mustBeInvincible = false)
    { return myState == StateList.Dodge && !dodgeIsSnap && (!mustBeInvincible || AmDodgeInvincible()); }
    public override bool InLesserDodge(bool mustBeInvincible)
    { return myState == StateList.Dodge && dodgeIsSnap && (!mustBeInvincible || AmDodgeInvincible()); }
    public override bool AmDodgeInvincible()
    { return (amDodgeInvincible && myState == StateList.Dodge) || haveCheckedFall == 2 && Stats_Manager.HaveSkill(this, SkillsList.Plummet); }
    #endregion

    #region Auto-dodging
    public override void DecideLastMinuteDodge(Vector3 inDir)
    {
        // Only idle characters auto-dodge. The dodge goes sideways, perpendicular to inDir on the
        // horizontal plane.
        if (myState != StateList.Base)
            return;
        if (Hazard_DodgeAI.ReturnAutoDodgeAvoidance(this))  //Avoid walking into hazard
            HandleDodge_Full(Vector3.Cross(inDir, Vector3.up));
    }
    public override void DecideLastMinuteDodge(Bullet_Main inBullet, HitData inHit)
    {
        if (!inBullet.CheckHeatseekDodgePossible(this))
            return;
        DecideLastMinuteDodge(inHit.myDir);
    }
    public override bool DecideDodgeThrown(Vector3 inWeaponDir)
    {
        // Unaware characters, or those without AutoDodgeThrown, never react. A true return means
        // the character is already evading or has just started to.
        if (myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || !HaveTrait(TraitList.AutoDodgeThrown))
            return false;
        if (myPersonalInterface.mySniperAim_Attacker)
        {
            // Under a sniper's aim a tac dodge is used instead, to a random side.
            TacDodgeMovement(Vector3.Cross(inWeaponDir * (PriteVan.RandomFiftyFifty() ? 1 : -1), Vector3.up), 2f);
            return true;   //Already tac dodging
        }
        if (myState != StateList.Dodge)
        {
            // Tries a snap dodge first and returns whether any dodge started.
            return HandleDodge(true, Vector3.Cross(inWeaponDir * (PriteVan.RandomFiftyFifty() ? 1 : -1), Vector3.up));
        }
        return true;    //Already dodging
    }
    #endregion

    #region Tac Dodge
    public virtual void TacDodgeMovement(Vector3 inDir, float moveAmount = 1f)
    {
        // Floor-bound only. The sidestep movement is skipped while sprinting, but the sound and
        // animation below still run.
        if (!amTouchingFloor)
            return;
        if (!amSprinting)
        {  //Note: We DO want to do this pretty frequently, even in Melee.
            if (myState == StateList.Base)
            {
                Vector3 sideStep = new Vector3(inDir.x, 0, inDir.z).normalized;
                sideStep = Vector3.Cross(sideStep, Vector3.up) * (PriteVan.RandomChance(0.5f) ? 1 : -1);
                // The push shrinks with speed: vsMax is max(1, squared speed × 5). Standing still
                // gives a 10 × moveAmount push and penaltyAccel 4; at squared speed 4, vsMax is
                // 20, giving 0.5 × moveAmount and 0.2.
                float vsMax = Mathf.Max(1, myRigidbody.velocity.sqrMagnitude * 5);
                sideStep = sideStep * 10 * moveAmount / vsMax;
                AddVelocity(sideStep);
                penaltyAccel = 4 / vsMax;
            }
            else if (myState == StateList.Melee)
            {
                Vector3 sideStep = Vector3.Cross(myTransform.forward, Vector3.up) * (PriteVan.RandomChance(0.5f) ? 2 : -2) * moveAmount;
                // With an assigned melee point, the snap point is shifted beside the target
                // instead of pushing the body, so the character keeps its melee position relative
                // to the target.
                if (myMeleeTarget != null && MeleePointIsAssigned())
                    Combat_Manager.SetMeleeSnapPoint(this, Combat_Manager.ReturnRelativeStandPoint(this, myMeleeTarget, myTransform.position + sideStep), myMeleeTarget.myTransform.position);
                else
                    AddVelocity(sideStep * 3);
            }
        }
        // The sound is gated on a 15-frame scaled timer measured from myFrame_TacbarHit.
        if (!PriteVan.ScaledTimerFrameNotReached(myFrame_TacbarHit, 15))
            Audio_Manager.PlaySound("/Combat/Thrown/ThrownLight", myTransform.position, 0.25f);
        if (!InUninterruptableAnimation())
        {
            myAnimator.SetLayerAnimationFade("TacDodge"+PriteVan.randNum(1, 3), 1, 0.05f);
            // Layer 1 holds the tac-dodge animation and is forced to full weight.
            myAnimator.SetLayerWeight(1, 100);
        }
    }
    #endregion


    public override bool AttemptScareMe(Vector3 inSource, float inScareFactor, Target_Object inAttacker)
    {
        // Dead, blind, staggered, synched, ragdolled, path-locked or sheltered characters can't be
        // scared.
        if (AmDead() || !myController.targetInSights || myState == StateList.Staggered || amSynched || amRagdoll || pathLock != Pathfind_Main.PathLock.None || currentRepository != null)
            return false;
        // The chance is divided by level: a factor of 0.6 at level 3 becomes a 0.2 chance.
        inScareFactor /= MyLevel; //More Powerful enemies will be much harder to scare shitless lol
        if (Stats_Manager.HaveTrait(this, TraitList.Unphased) || !PriteVan.RandomChance(inScareFactor))
        {
            // A failed scare still ends a looping emote, while one-shot emotes keep playing.
            AttemptEndEmote(true);
            return false;    //Fail chance for balance
        }
        myFrame_LastAnyAttack = Game_Manager.timeInSceneScaled + 120; //If the enemy just ran away like a coward, give it an extra couple seconds before it can snap-dodge back in for retaliation
        if (inAttacker != null)
        {
            if (inAttacker.HaveSpecialTrait(SkillsList.Scary))
            {   //Think Hammerhead from Borderlands, scaring you just from walking past you
                // A Scary attacker makes the character flee when the 12-unit box check around the
                // source fails, aiming 6–12 units away.
                if (PriteVan.CheckInBox(Position, inSource, 12f) == false)
                {
                    FleeArea(inSource, FindFleePoint(inSource, 6, 12));
                }
            }
        }
        // Only these states get the surprise stun. Other states still return true without
        // reacting.
        if (myState == StateList.Base || myState == StateList.Cover || myState == StateList.Emote || myState == StateList.Melee)
        {   //Scare em
            Emote_Surprise(inSource);
            SetStateLite(StateList.Stun);
            myStunAction = StunAction.Emote;
        }
        return true;
    }
    public Vector3 FindFleePoint(Vector3 inSource, float inDist_Min, float inDist_Max)
    {
        // Probes max distance straight away from the source. With the source at the origin, the
        // character at (3,0,0), min 6 and max 12, the probe is (15,0,0) and the fallback is
        // (9,0,0).
        Vector3 awayDir = (Position - inSource).normalized;
        Path_Node outNode = Pathfind_Main.ReturnClosestNode(myRoom.myNodes, null, Position + (awayDir * inDist_Max));
        // The nearest node is used only if it lies beyond min distance from the source, jittered
        // by a random facing vector × 2.
        if (outNode && !PriteVan.CheckInRange(outNode.Position, inSource, inDist_Min))
        {
            return outNode.Position + PriteVan.randFacingVect() * 2;
        }
        else
            return Position + ((Position - inSource).normalized * inDist_Min);
    }
    public void FleeArea(Vector3 fromPoint, Vector3 inGoToPoint)
    {
        Vector3 spawnPos = Spawn_Manager.ReturnSpawnLocation(inGoToPoint, 0.1f, 5); //First 5 attempts will stay on the nav mesh but above, then we'll allow below the floor
        // An order is issued only when the spawn location differs from the requested point. An
        // exact match leaves the character without a flee order.
        if (spawnPos != inGoToPoint)
        {
            Vector3 initialDir = spawnPos - Position;
            Orders_Manager.IssueOrder(this, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Flee, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, spawnPos, initialDir, null, myRoom);
            BeginSprint();
            SpeakChatter(ChatterTypes.FriendDied, 2);
        }
    }
    public bool FleeToDoor(List<Person_Repository> inDoors, bool removeOnArrival = false, bool forceSprint = false)
    {
        // A dead character counts as already gone (true). An empty list is the only false result.
        if (AmDead())
        {
            return true;
        }
        if (inDoors.Count == 0)
        {
            return false;
        }
        if (currentRepository)
        {
            currentRepository.QuickExit(this);
        }
        // Idle and combat orders are dropped so the door order below is the only one queued.
        // Waypoints are kept while pathing inside a door.
        myOrders[Orders_Manager.OrderUrgency.Idle].Clear();
        myOrders[Orders_Manager.OrderUrgency.Combat].Clear();
        if (myWaypoints.Count > 0 && myPathfindPurpose != Pathfind_Main.PathPurpose.DoorInside)
        {
            Pathfind_Main.ClearWaypointsAndTarget(this);
        }
        // Sorts the caller's list in place, nearest first by squared distance.
        inDoors.Sort((a, b) => (Position - a.ReturnPositionForDistCheck()).sqrMagnitude.CompareTo((Position - b.ReturnPositionForDistCheck()).sqrMagnitude));
        // Prefers the nearest door whose node connects to ours, and falls back to the nearest door
        // overall.
        Person_Repository toDoor = inDoors.Find(o => o.myClosestNode && myClosestNode.ConnectedToNode(o.myClosestNode)) ?? inDoors[0];
        // Walks only when not forced to sprint and either the entrance asks for walking or the
        // character is unaware. Otherwise walking is NEVER and the character sprints below.
        Orders_Manager.UnitOrder.WalkOrder walkType = (!forceSprint && ((toDoor.type_Entrance && toDoor.type_Entrance.userExitSpeed == Entrance_Base.ExitSpeed.Walk) || myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware)) ?
            Orders_Manager.UnitOrder.WalkOrder.ALWAYS : Orders_Manager.UnitOrder.WalkOrder.NEVER;
        Debug.DrawRay(toDoor.ReturnEnterPoint(), (Vector3.up + (Vector3.left * 0.05f)) * 100, Color.cyan, 5f);
        Orders_Manager.IssueOrder(this, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Entrance, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, toDoor.ReturnEnterPoint(), Vector3.zero, toDoor, toDoor.myRoom, false, false, false, walkType);
        removeAfterUseEntrance = removeOnArrival;
        // With removeOnArrival the character leaves the room now, not on arrival.
        if (removeOnArrival)
            myRoom.LeaveRoom(this);
        CancelCover();
        if (myController.AmType_NPC())
            myController.myType_NPC.remember_CoverPoint = null;
        SetFrozen(false);
        if (walkType == Orders_Manager.UnitOrder.WalkOrder.NEVER)
        {
            if (forceSprint)
                ForceOrQueueSprint(true);
            else
                BeginSprint();
        }
        AI_TargetClaimer.UnclaimMyTarget(myController);
        return true;
    }

    #region Emotes
    /// <summary>
    /// Play an emote specifically related to WAKING UP from a sleep state
    /// </summary>
    /// <param name="inSource"></param>
    public void Emote_Surprise(Vector3 inSource)
    {
        // Emotes need both a stat card and an anim set. The jangle below plays even when
        // PlayAsEmote refuses.
        if (myData.myCard == null || myAnimSet == null)
            return;
        PlayAsEmote(myAnimSet.WakeupEmotes);
        if (inSource != Vector3.zero)
            myAnimator.SetFacingGoal(inSource - myTransform.position);
        PlayEquipmentJangleAudio(0.75f);
    }

    /// <summary>
    /// Play an emote specifically related to ENTERING a hunting state
    /// </summary>
    /// <param name="inSource"></param>
    public void Emote_Hunt(Vector3 inSource)
    {
        if (myData.myCard == null || myAnimSet == null)
            return;
        PlayAsEmote(myAnimSet.HuntingEmotes);
        if (inSource != Vector3.zero)
            myAnimator.SetFacingGoal(inSource - myTransform.position);
    }

    /// <summary>
    /// Play an emote specifically related to ENTERING a combat state
    /// </summary>
    /// <param name="inSource"></param>
    public void Emote_Combat(Vector3 inSource)
    {
        // Item snapping is forced off and the facing is set only when the emote actually starts.
        if (myData.myCard == null || myAnimSet == null)
            return;
        if (PlayAsEmote(myAnimSet.CombatEmotes))
        {
            SetEmoteItemSnap(true);
            if (inSource != Vector3.zero)
                myAnimator.SetFacingGoal(inSource - myTransform.position);
        }
        PlayEquipmentJangleAudio(0.75f);
    }

    /// <summary>
    /// Play an emote specifically related to ENTERING the angry state
    /// </summary>
    /// <param name="inSource"></param>
    public void Emote_Angry(Vector3 inSource)
    {
        if (myData.myCard == null || myAnimSet == null)
            return;
        // Unlike the other emote helpers, a successful angry emote also stuns, and the jangle
        // plays only on success.
        if (PlayAsEmote(myAnimSet.AngryEmotes))
        {
            SetEmoteItemSnap(true);
            if (inSource != Vector3.zero)
                myAnimator.SetFacingGoal(inSource - myTransform.position);
            SetStateLite(StateList.Stun);
            PlayEquipmentJangleAudio(0.75f);
        }
    }

    /// <summary>
    /// Play an idle emote we're selected for reason, not being scared, idling, or anything
    /// </summary>
    /// <param name="inSource"></param>
    public void Emote_Idle(Vector3 inSource)
    {
        // NPC-area emotes take priority over the anim set's idle emotes. Only the NPC-area branch
        // turns to face inSource.
        if (myPersonalInterface.myNPCArea)
        {
            if (myPersonalInterface.myNPCArea.anims_IdleEmote.Length > 0)
            {
                PlayAsEmote(PriteVan.RandomElement(myPersonalInterface.myNPCArea.anims_IdleEmote));
                if (inSource != Vector3.zero)
                    myAnimator.SetFacingGoal(inSource - myTransform.position);
            }
        }
        else if (myData.myCard && myAnimSet)
        { PlayAsEmote(myAnimSet.IdleEmotes); }
    }
    public bool CanEmote(bool checkState)
    {
        // Door paths and death always block emotes. checkState adds the Base, Emote, Cover or
        // Melee state requirement.
        return !AmDoorPath_Approaching() && !AmDoorPath_Inside() && (!checkState || myState == StateList.Base || myState == StateList.Emote || myState == StateList.Cover || myState == StateList.Melee) && !AmDead();
    }
    public bool PlayAsEmote(StatCard_Animation inAnimCard)
    {
        // A null card becomes a null clip, which sends the character back to base and returns
        // false.
        return PlayAsEmote(inAnimCard != null ? inAnimCard.ReturnAnimClip() : null);
    }
    /// <summary>
    /// Defaults are: fade in, check state, and still play during cutscenes.
    /// </summary>
    public bool PlayAsEmote(AnimationClip inEmote)
    { return PlayAsEmote(inEmote, true, true, true); }
    public bool PlayAsEmote(AnimationClip inEmote, bool fadeIntoEmote)
    { return PlayAsEmote(inEmote, fadeIntoEmote, true); }
    public bool PlayAsEmote(AnimationClip inEmote, bool fadeIntoEmote, bool checkInValidState)
    { return PlayAsEmote(inEmote, fadeIntoEmote, checkInValidState, false); }
    protected virtual bool PlayAsEmote(AnimationClip inEmote, bool fadeIntoEmote, bool checkInValidState, bool skipInCutscene)
    {
        if ((skipInCutscene && myCutscene != null) || !CanEmote(checkInValidState))
            return false;
        // A missing clip still resets the state to base, ending any current emote.
        if (!inEmote)
        {
            SetState_ReturnToBase();
            return false;
        }
        SetStateLite(StateList.Emote);
        // Consecutive emotes alternate between the Emote_0 and Emote_1 override slots, so the new
        // clip is written into the slot not used by the previous emote.
        Catalog_Animations.OverrideStates whichOverride = emoteState == 0 ? Catalog_Animations.OverrideStates.Emote_0 : Catalog_Animations.OverrideStates.Emote_1;
        string whichLayerName = whichOverride.ToString();
        myAnimator.myAnim.SetBool("emoteLoop", inEmote.isLooping);
        emoteState = (emoteState == 0 ? 1 : 0);
        Catalog_Animations.ApplyAnimationFromClip(this, inEmote, whichOverride, true);
        SetState(StateList.Emote);
        SetEmoteItemSnap(false);
        emoteIsLoop = inEmote.isLooping;
        // Clip seconds × 60 gives frames: a 2.5 s clip is 150 frames, which
        // CanCancelEmoteByWalking uses.
        emoteLength = inEmote.length * 60;    //in frames
        // Looping emotes start at a random point in the 0–1 range. The fade takes 0.3 in cutscenes
        // or when unaware, and 0.1 otherwise.
        if (!fadeIntoEmote)
            myAnimator.SetLayerAnimation(whichLayerName, (emoteIsLoop ? (PriteVan.randNum(0, 100) / 100f) : 0));
        else
            myAnimator.SetLayerAnimationFade(whichLayerName, 0, (myCutscene != null || myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware ? 0.3f : 0.1f), (emoteIsLoop ? (PriteVan.randNum(0, 100) / 100f) : 0));
        // Steering is locked and cleared so the emote isn't immediately walked out of.
        myController.LockDirectionKeys();
        calculatedDirection = Vector3.zero;
        MeleeSnapPointReset();
        return true;
    }
    public void AttemptEndEmote()
    { AttemptEndEmote(false); }
    public void AttemptEndEmote(bool onlyCancelIdleLoops)
    {
        // A locked controller blocks only the loops-only cancel; a full cancel still goes through.
        if (myState != StateList.Emote || myController.AmLocked() && onlyCancelIdleLoops)
            return;
        if (onlyCancelIdleLoops)
            if (!InLoopingEmote())
                return;
        SetState_ReturnToBase(0.25f);
        SetStateLite(StateList.Base);
    }
    public bool CanCancelEmoteByWalking()
    { return amPlayer || !emoteIsLoop || PriteVan.ScaledTimerFrameReached(myFrame_LastStateChange, emoteLength); }
    public bool InLoopingEmote()
    { return myState == StateList.Emote && emoteIsLoop; }
    void SetEmoteItemSnap(bool skipCheck)
    {
        // skipCheck forces IK and item snapping off. Otherwise they are turned off only when the
        // character is unaware or in a cutscene.
        if (skipCheck || myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || myCutscene)
        {
            myAnimator_Character.IK_Disable();
            DisableItemSnap();
        }
    }
    #endregion

    #region Anim Event Handover
    public override void NewEvent(string inCat)
    { Anim_EventHandler.RunEvent(this, inCat); }
    public override void RunEvent(string inCat)
    { Anim_EventHandler.RunEvent(this, inCat); }
    #endregion

    public override void SplodeDeath(UnityEngine.Object inObject)
    {
        // A null object falls back to the card's SlamExplode, and held weapons are dropped
        // afterwards.
        base.SplodeDeath(inObject ?? MyCard.SlamExplode);
        DestroyMe(true);
    }

    #region Spawning
    public void SpawnEndUpdateRoot(int inFloorTouch)
    {
        // Spawning is completed before root-motion updating is ended.
        SpawningComplete(inFloorTouch);
        EndAnimUpdateRoot();
    }
    #endregion
}
