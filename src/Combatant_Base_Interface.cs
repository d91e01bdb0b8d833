/*
 * Runs a combatant's movement and state upkeep: starting, queuing and cancelling sprints,
 * per-frame checks for ragdoll, cover, stagger, grapple and emotes, floor contact with landing and
 * fall damage, vaulting over cover, and voice and chatter output. A sprint passes through
 * ReturnCanSprint, then BeginSprint, then ApplySprint. When it cannot start, ForceOrQueueSprint
 * sets forceSprintASAP so that CheckForceSprint retries later. AdjustStanding decides from a
 * collision whether the combatant has landed and hands hard impacts to DealFallingDamage. Voice
 * and chatter pass squad approval and stamp the squad's last speak or chatter time, which squad
 * approval can then use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using static Stats_Manager;
using static Anim_EventHandler;
using static Game_Manager;
using static UI_Manager;

public partial class Combatant_Base : Target_Object
{
  //sprint
    public bool ReturnSprintPossible()
    {
        // ReturnCancelSprint returning false means the current state and input would keep a sprint
        // alive.
        return !amSprinting && !ReturnCancelSprint();
    }

    public bool ReturnCanSprint()
    {
        // The NoDash buff is checked before anything else.
        if (buff_NoDash)
            return false;
        if (!ReturnSprintPossible())
            return false;
        return (ReturnAmSprintableCharacter());
    }

    public virtual bool ReturnAmSprintableCharacter()
    {
        // Characters with the NoSprint behavior cannot start a sprint through BeginSprint;
        // ApplySprint does not check this.
        return !Stats_Manager.HaveBehavior(myData, BehaviorList.NoSprint);
    }

    public virtual bool ReturnCancelSprint()
    {
        // Every state other than Base falls through to true, so any non-Base state cancels a
        // sprint.
        switch (myState)
        {
            case StateList.Base:
                // The check applies only when the combatant is not sprinting or is still moving,
                // and is neither aiming nor blocking. A sprinter standing still, or one who is
                // aiming or blocking, falls through to cancel.
                if ((!amSprinting || myRigidbody.velocity != Vector3.zero) && !amAiming && !AmBlocking())
                    return myWaypoints.Count == 0 && myControllerDirection == Vector3.zero && (!amSprinting || myChargeAction == ChargeAction.NONE);
                break;
        }
        return true;
    }

    public bool BeginSprint()
    {
        return BeginSprint(false);
    }

    public virtual bool BeginSprint(bool lockSprint)
    {
        // A locked request skips the can-sprint checks but still needs the component active and
        // the Base state, which ApplySprint checks.
        if (!isActiveAndEnabled || !lockSprint && !ReturnCanSprint())
            return false;
        if (!ApplySprint())
            return false;
        // |= keeps an earlier lock when a later call is unlocked. Only CancelSprint(true) clears
        // it.
        sprintLock |= lockSprint;
        return true;
    }

    public bool ApplySprint()
    {
        if (myState != StateList.Base)
            return false;
        amSprinting = true;
        myFrame_Sprint = timeInSceneScaled;
        myAnimator.SetLayerAnimationFade("Dash", 0, 0.1f);
        myAnimator.myAnim.SetBool("actDash", true);
        // AthleticSprint starts at full buildup. Otherwise buildup starts at 0.1, and
        // AdjustStanding raises it by 0.01 * timeScaled on each grounded contact, so at timeScaled
        // 1 it takes 90 contacts to reach 1.
        speedSprintBuildup = Stats_Manager.HaveSkill(myData, SkillsList.AthleticSprint) ? 1f : 0.1f;
        // A small forward nudge so the sprint starts with some velocity.
        AddVelocity(myTransform.forward * 0.1f);
        PlayEquipmentJangleAudio(0.5f);
        return true;
    }

    public void ForceOrQueueSprint(bool includeNoSprintCharacters = false)
    {
        // Including NoSprint characters calls ApplySprint directly, bypassing NoDash, the cancel
        // check and the NoSprint behavior; only the Base state is required.
        if (includeNoSprintCharacters ? ApplySprint() : BeginSprint())
            return;
        // A failed attempt is queued, but NoSprint characters are queued only when explicitly
        // included.
        forceSprintASAP = includeNoSprintCharacters || ReturnAmSprintableCharacter();
    }

    protected void CheckForceSprint()
    {
        if (!forceSprintASAP)
            return;
        // Inside a repository whose exit speed is not Sprint, the request waits and the flag stays
        // set.
        if (currentRepository && currentRepository.ReturnExitSpeed() != Entrance_Base.ExitSpeed.Sprint)
            return;
        // With no path and no direction, a waypoint 2 units ahead gives the sprint movement
        // intent, so ReturnCancelSprint does not cancel it at once.
        if (myWaypoints.Count == 0 && calculatedDirection == Vector3.zero)
            Pathfind_Main.AddWaypoint(this, Position + myTransform.forward * 2f, false);
        // The request stays queued as long as ApplySprint fails, for example outside the Base
        // state.
        forceSprintASAP = !ApplySprint();
        if (!amSprinting || !myController.AmType_NPC() || !myController.myKillTarget || myChargeAction == ChargeAction.NONE)
            return;
        // An NPC that starts sprinting during a charge action with a kill target is aimed and
        // pushed straight at that target at MaxSpeed.
        calculatedDirection = (myController.myKillTarget.myTransform.position - myTransform.position).normalized;
        aim_Intended = myController.myKillTarget.myTransform.position;
        ApplySimpleVelocity(calculatedDirection * MaxSpeed * 1f);
    }

    public void CancelSprint()
    {
        CancelSprint(false);
    }

    public virtual void CancelSprint(bool ignoreLock)
    {
        // A locked sprint ignores an unlocked cancel, and cancelling while not sprinting does
        // nothing.
        if (sprintLock && !ignoreLock || !amSprinting)
            return;
        amSprinting = false;
        sprintLock = false;
        // The Base layer is faded in only from the Base state so another state's animation is not
        // overridden. actDash is cleared in every case.
        if (myState == StateList.Base)
        {
            myAnimator.SetLayerAnimationFade("Base", 0, 0.05f);
            PlayEquipmentJangleAudio(0.5f);
        }
        myAnimator.myAnim.SetBool("actDash", false);
    }
    //states
    public override void SetState_ReturnToBase(float inFade)
    {
        // While ragdolled the physics pose is left alone.
        if (amRagdoll)
            return;
        myAnimator.SetLayerAnimationFade("Base", 0, inFade);
    }

    public void RunStateChecks()
    {
        if (amRagdoll)
        {
            if (myState != StateList.Dead)
            {
                // The ragdoll ends once its timer has passed and the last speed is below 1
                // (squared magnitude under 1).
                if (PriteVan.ScaledTimerFrameReached(myFrame_RagdollUntil) && previousVelocity.sqrMagnitude < 1.0)
                    EndRagdoll();
            }
            else if (!HaveRunKillMe)
            {
                // A dead ragdoll runs KillMe once, guarded by HaveRunKillMe.
                KillMe();
            }
        }
        if (myCoverPoint)
        {
            // Controller input leaves cover. Standing still in Base and not aiming re-enters it
            // when ready. Moving without aiming cancels it, while aiming keeps the cover point.
            if (myControllerDirection != Vector3.zero)
            {
                CancelCover();
            }
            else if (myState == StateList.Cover)
            {
                ManageSnap();
            }
            else if (myState == StateList.Base && calculatedDirection == Vector3.zero && !myType_Character.amAiming)
            {
                if (ReturnReadyToReturnToCover())
                    BeginCover(myCoverPoint);
            }
            else if (!myType_Character.amAiming)
            {
                CancelCover();
            }
        }
        else if (myState == StateList.Cover)
            SetState_ReturnToBase();
        if (amAiming && !Combat_Manager.ReturnCanAim(this))
            Combat_Manager.CancelAim(myType_Character);
        if (am_Staggerable)
        {
            // Trauma above current health staggers the combatant only from the Base, Melee, Cover
            // or Emote states.
            if (myTrauma > MyHealth && !ReturnAmUnbreakable())
            {
                if (myState == StateList.Base || myState == StateList.Melee || myState == StateList.Cover || myState == StateList.Emote)
                    SetStaggeredState(true);
                else if (myState == StateList.Staggered && PriteVan.ScaledTimerFrameReached(myFrame_LastHit, 360f))
                    RecoverFromStaggered();
            }
            else if (myState == StateList.Staggered)
                SetStaggeredState(false);
        }
        // dieImmediately waits until the combatant is not path-locked, not in an entrance and not
        // in a vehicle; the kill then adds a forward ragdoll velocity of 7.5.
        if (myState != StateList.Dead && dieImmediately && pathLock == Pathfind_Main.PathLock.None && !(bool)currentEntrance && !currentVehicle)
        {
            KillMe();
            myAnimator.ApplyRagdollVelocity(myTransform.forward * 7.5f);
        }
        else
        {
            if (myState == StateList.Grapple)
            {
                // A grapple is invalid if this combatant is neither synch leader nor follower, or
                // if its partner is paired with someone else; it is then stunned and the grapple
                // is ended.
                if (!synchLeader && !synchFollower || synchPartner && synchPartner.synchPartner != this)
                {
                    ApplyStun(ModelParts.Body, false, StunAction.NONE);
                    if (grappleCurrent != null)
                        grappleCurrent.EndGrapple();
                }
                else if (grappleCurrent == null)
                {
                    // In the Grapple state with no grapple object, the synch is cancelled and the
                    // combatant stunned instead.
                    CancelSynch();
                    ApplyStun(ModelParts.Body, false, StunAction.NONE);
                }
            }
            else if (grappleCurrent != null)
                grappleCurrent.EndGrapple();
            // Movement intent ends an emote only outside an animation transition, outside a
            // cutscene and with an unlocked controller.
            if (myState == StateList.Emote && CanCancelEmoteByWalking() && (myControllerDirection != Vector3.zero || myWaypoints.Count > 0) && Anim_EventHandler.NotInTransition(this) && !myCutscene && !myController.AmLocked())
                AttemptEndEmote();
            // Blocking is kept only in the Base state.
            if (myState != StateList.Base)
                Combat_Manager.EndBlock(this);
        }
    }

    public void RunStateChecks_Dead()
    {
        if (myState == StateList.Grapple)
            CancelSynch();
        if (grappleCurrent == null)
            return;
        grappleCurrent.EndGrapple();
    }

    public override void SetStaggeredState(bool inStaggerMe)
    {
        if (inStaggerMe)
        {
            
            // The InvincibleStagger trait adds the Dizzied buff for 120 under a different key
            // string.
            Buffs_Manager.AddBuff(this, Buffs_Manager.BuffEffects.Dizzied, 120f, HaveTrait(TraitList.InvincibleStagger) ? "InvincibleStagger" : Buffs_Manager.BuffEffects.Dizzied.ToString());
            SetStateLite(StateList.Staggered);
            // amStaggered is still the previous value here because it is assigned at the end, so
            // the first stagger plays Start and repeated calls play Loop.
            myAnimator.SetLayerAnimationFade("Stagger_" + (amStaggered ? "Loop" : "Start"), 0, 0.1f);
        }
        else
        {
            Buffs_Manager.RemoveBuff(this, Buffs_Manager.BuffEffects.Dizzied);
            if (myState == StateList.Staggered)
            {
                // Leaving a stagger goes to Stun with Stagger_Done, not straight to Base.
                SetStateLite(StateList.Stun);
                myAnimator.SetLayerAnimationFade("Stagger_Done", 0, 0.1f);
            }
        }
        // Item snap and IK are reset on both entering and leaving a stagger.
        DisableItemSnap();
        myAnimator.ResetIKValues();
        amStaggered = inStaggerMe;
    }

    public void RecoverFromStaggered()
    {
        myTrauma = MyHealth * 0.7f;
        SetStaggeredState(false);
    }

    public void UpdateStagger()
    {
    }
    //engine calcs
    public override bool InUninterruptableAnimation()
    {
        // Layer 1 states tagged "swapping", current or next, cannot be interrupted.
        return myAnimator.myAnim.GetCurrentAnimatorStateInfo(1).IsTag("swapping") || myAnimator.myAnim.GetNextAnimatorStateInfo(1).IsTag("swapping");
    }

    public override bool AmAwake()
    {
        // Awake if the squad is fighting or the controller's alert status is non-zero.
        return myData.mySquad != null && myData.mySquad.squadFighting || myController.myAlertStatus != 0;
    }

    public override bool CanWakeupEnemies()
    {
        // A vehicle that makes its users untargetable, or the Invisible trait, stops this
        // combatant from waking enemies.
        if (!base.CanWakeupEnemies() || currentVehicle && currentVehicle.UsersUntargetable)
            return false;
        return !HaveTrait(TraitList.Invisible);
    }

    public static bool ReturnContactIsValidFloorLayer(Collision inCollision)
    {
        // A contact counts as floor by the "Floor" tag or by its layer being in the
        // walkable-surfaces list.
        if (inCollision.collider.tag == "Floor")
            return true;
        for (int index = 0; index < Cam_Main.walkableSurfacesList.Count; ++index)
        {
            if (Cam_Main.walkableSurfacesList[index] == inCollision.gameObject.layer)
                return true;
        }
        return false;
    }

    private bool AdjustStanding(Collision inCollision, bool isCollisionEnter)
    {
        // Contacts in the same scaled time as leaving the ground are ignored, so taking off does
        // not count as landing.
        if (inCollision.contacts.Length != 0 && timeInSceneScaled != myFrame_LeftGround)
        {
            if (inCollision.contacts.Length > 1)
                Array.Sort(inCollision.contacts, new Comparison<ContactPoint>(ContactNormal));
            // A normal with |y| above 0.7 is within about 45.6 degrees of vertical. Abs lets
            // downward-facing normals count too.
            if (Mathf.Abs(inCollision.contacts[0].normal.y) > 0.699999988079071)
            {
                // alreadyStanding keeps the previous floor state, so the landing logic below runs
                // only on the transition to standing.
                alreadyStanding = amTouchingFloor;
                if (!alreadyStanding)
                {
                    EndFalling();
                    // The slam explosion fires only on landings that did not follow a jump.
                    if (myJumpAction == JumpAction.NONE && myData.myCard.SlamExplode)
                        Bullet_Main.CreateAOE(myTransform.position, Vector3.up, myData.myCard.SlamExplode, myRoom, this);
                    if (landOnADime)
                    {
                        StopMoving();
                        landOnADime = false;
                    }
                }
                amTouchingFloor = true;
                myFrame_LastStanding = timeInSceneScaled;
                if (isCollisionEnter && !alreadyStanding)
                {
                    // Landing handling needs an upward relative speed above 12 or an active jump,
                    // and is skipped during the first 30 scaled frames after birth.
                    if (inCollision.relativeVelocity.y > 12.0 || myJumpAction != JumpAction.NONE)
                    {
                        if (PriteVan.ScaledTimerFrameReached(myFrame_Born, 30f))
                        {
                            // Hard landing threshold is fallVelocityThresh / scale, halved inside
                            // the safe-landing window. For example, a threshold of 20 at scale 2
                            // gives 10, or 5 inside the window.
                            bool hardLanding = myJumpAction == JumpAction.NONE && inCollision.relativeVelocity.y >= fallVelocityThresh / MyScale * (PriteVan.ScaledTimerFrameNotReached(myFrame_LandSafelyFromFallUntil) ? 0.5f : 1f);
                            if (hardLanding)
                            {
                                // Landing level 0 when damage was taken, level 3 when it was not.
                                LandFromFall(DealFallingDamage(inCollision.relativeVelocity.y) ? 0 : 3, 1f, 1.2f);
                            }
                            else
                            {
                                // Soft landing strength is min(0.75, v * 0.03): v = 10 gives 0.3,
                                // and v = 30 or more is capped at 0.75.
                                LandFromFall(2, Mathf.Min(0.75f, inCollision.relativeVelocity.y * 0.03f), 0.7f);
                                if (myJumpAction != JumpAction.NONE || myAnimSet.FallLand.ArbitraryBools[0] && haveCheckedFall == 2)
                                    PlayLandingAnim(1, StateList.Stun);
                            }
                            ClearJumpAction();
                        }
                    }
                    // &= can only clear the safe flag; a contact whose normal y is below 0.9
                    // (tilted more than about 25.8 degrees) clears it.
                    safeFromFallDamage &= inCollision.contacts[0].normal.y < 0.899999976158142;
                }
                // Grounded and not sprinting resets buildup to zero.
                if (!amSprinting)
                    speedSprintBuildup = 0f;
                else if (speedSprintBuildup < 1.0)
                    speedSprintBuildup = Mathf.MoveTowards(speedSprintBuildup, 1f, 0.01f * timeScaled);
                // Fall bookkeeping is reset on every valid floor contact.
                haveCheckedFall = 0;
                myFrame_LandSafelyFromFallUntil = -1f;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The comparator sorts contacts by normal y in descending order, most upward-facing first.
    /// </summary>
    public static int ContactNormal(ContactPoint a, ContactPoint b)
    {
        Vector3 normal = b.normal;
        return normal.y.CompareTo(a.normal.y);
    }

    public bool DealFallingDamage(float inVelocity)
    {
        return DealFallingDamage(inVelocity, ReturnAimPoint_Base().GetComponent<PartLogger>());
    }

    public bool DealFallingDamage(float inVelocity, PartLogger inPart)
    {
        // Impacts below 8, or a missing body part, deal no damage and change no state.
        if (inVelocity < 8.0 || !inPart)
            return false;
        bool beyondRecovery = inVelocity > fallVelocityNoRecover;
        bool landSafely = PriteVan.ScaledTimerFrameNotReached(myFrame_LandSafelyFromFallUntil) || am_Catlike && myController.AmType_NPC();
        if (!amRagdoll && myState == StateList.Base && !beyondRecovery && Stats_Manager.HaveSkill(this, SkillsList.FallTumble))
            inVelocity *= landSafely ? 0.25f : 0.5f;
        // Damage is v * 0.1 for the player and v * 0.3 for others, divided by scale. For example,
        // an NPC at v = 20 and scale 1 takes 6.
        bool tookDamage = !safeFromFallDamage && !am_NoFallDamage && Combat_CharacterHit.HitPart(inPart, new HitData().SetValues(inVelocity * (amPlayer ? 0.1f : 0.3f) / MyScale, 35f, DamageType.Blunt, DamageSource.Terrain, Vector3.up, -1, myTransform.position, Vector3.down, Factions.None, null, null));
        // If the hit killed the combatant, no landing animation is played.
        if (HaveRunKillMe)
            return tookDamage;
        if (!amRagdoll)
        {
            int inLevel = 0;
            StateList inState = StateList.Stun;
            if (safeFromFallDamage)
            {
                inLevel = 1;
            }
            else if (!beyondRecovery && landSafely)
            {
                // A safe landing becomes a frictionless forward dodge at twice the boosted max
                // speed.
                inState = StateList.Dodge;
                ApplySimpleVelocity(myTransform.forward * ReturnMaxSpeed_WithBonuses() * 2f);
                EnableFriction(false);
                inLevel = 2;
            }
            else
            {
                inLevel = !beyondRecovery && Stats_Manager.HaveSkill(this, SkillsList.FallTumble) ? 1 : 0;
            }
            if (seenByCamera)
                PlayLandingAnim(inLevel, inState);
        }
        else if (tookDamage && myController.AmType_NPC() && !amEssential && previousVelocity.y < -25.0)
            Combat_Manager.BreakCurrentCorpus(this, KillSource.Fall);
        return tookDamage;
    }

    private void PlayLandingAnim(int inLevel, StateList inState)
    {
        // No landing animation is played while dead or synched with a partner.
        if (AmDead() || amSynched)
            return;
        SetStateLite(inState);
        Anim_CharacterPacks.SetAnimations_Fall(this, inLevel, true);
        myAnimator.SetLayerAnimationFade("TerrainNav", 0, 0.05f);
        myAnimator.SetFacingGoal(myTransform.forward);
    }

    public void AttemptVaulting()
    {
        // Facing is used when the movement direction is near zero (magnitude below about 0.316).
        AttemptVaulting(calculatedDirection.sqrMagnitude < 0.100000001490116 ? myTransform.forward.normalized : calculatedDirection);
    }

    public void AttemptVaulting(Vector3 checkDir)
    {
        // The sphere cast starts 1.5 units behind and 1 unit up, angles slightly downward, reaches
        // 4 * scale, and only hits the Obstacle, TerrainObstacle and Fence layers.
        if (!Physics.SphereCast(myTransform.position - checkDir * 1.5f + Vector3.up, 0.5f, checkDir + Vector3.down * 0.25f, out RaycastHit hitInfo, 4f * myData.myScale, 1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("TerrainObstacle") | 1 << LayerMask.NameToLayer("Fence")))
            return;
        Collider collider = hitInfo.collider;
        // If impassable terrain other than the hit obstacle lies on the direct line, no vault
        // happens.
        if (Physics.Raycast(myTransform.position + Vector3.up, hitInfo.point + Vector3.up - myTransform.position, out hitInfo, hitInfo.distance + 3f, Pathfind_Main.impassibleTerrain) && hitInfo.collider != collider)
            return;
        // Only obstacles that belong to a Cover_Main with a nearby cover point can be vaulted.
        Cover_Main componentInParent = collider.GetComponentInParent<Cover_Main>();
        if (!componentInParent)
            return;
        Cover_Point coverPoint = componentInParent.ReturnMyClosestCoverPoint(myTransform.position);
        if (!coverPoint)
            return;
        BeginVaulting(coverPoint);
    }

    public void BeginVaulting(Cover_Point inCoverPoint)
    {
        // Cover without a vault animation cannot be vaulted.
        if (!inCoverPoint.myCover.VaultAnim)
            return;
        SetStateLite(StateList.Dodge);
        Catalog_Animations.ApplyAnimationFromClip(this, inCoverPoint.myCover.VaultAnim, Catalog_Animations.OverrideStates.TerrainNav, true);
        SetStateLite(StateList.Dodge);
        myAnimator.SetLayerAnimationFade("TerrainNav", 0, 0.01f);
        DisableItemSnap();
        dodgeIsSnap = false;
        // The combatant snaps to the cover point and turns toward its forward direction to carry
        // through the obstacle.
        SetSnap(inCoverPoint.myTransform, 30f);
        myAnimator_Character.SetFacingGoal(inCoverPoint.myTransform.forward);
    }

    public override void SetFrozen(bool amFrozen)
    {
        base.SetFrozen(amFrozen);
        // A frozen combatant counts as grounded, and both velocities are zeroed so no motion
        // resumes on unfreeze.
        amTouchingFloor = amFrozen;
        calculatedVelocity = previousVelocity = Vector3.zero;
    }


    //voice/chatter
    protected override void SetVoice()
    {
        StatCard_VoiceSet orOverride = MyCard.VoiceSet.OrOverride();
        // The voice table is rebuilt on each call, so later calls replace earlier entries.
        VoiceList = new Dictionary<VoiceTypes, string>
        {
          {
            VoiceTypes.Angry,
            orOverride.Angry
          },
          {
            VoiceTypes.Attack,
            orOverride.Attack
          },
          {
            VoiceTypes.BigAttack,
            orOverride.BigAttack
          },
          {
            VoiceTypes.Cheer,
            orOverride.Cheer
          },
          {
            VoiceTypes.Laugh,
            orOverride.Laugh
          },
          {
            VoiceTypes.Affirmative,
            orOverride.Affirmative
          },
          {
            VoiceTypes.Dialogue,
            orOverride.Dialogue
          },
          {
            VoiceTypes.Grunt,
            orOverride.Grunt
          },
          {
            VoiceTypes.Pain,
            orOverride.Pain
          },
          {
            VoiceTypes.Death,
            orOverride.Death
          },
          {
            VoiceTypes.Gasp,
            orOverride.Gasp
          },
          {
            VoiceTypes.Buy,
            orOverride.Buy
          },
          {
            VoiceTypes.Sell,
            orOverride.Sell
          },
          {
            VoiceTypes.Interact,
            orOverride.Interact
          }
        };
    }

  public override bool PlayVoice(VoiceTypes inVoice, float inChance, bool interruptAlreadyPlaying, bool ignoreDeath = false)
  {
      // A chance above 1 bypasses squad approval; the base PlayVoice must also succeed before the
      // squad's speak time is stamped.
      if (!(inChance > 1f || Squad_Main.ApproveSpeak(this)) || !base.PlayVoice(inVoice, inChance, interruptAlreadyPlaying, ignoreDeath))
          return false;
      if (myData.mySquad != null)
          myData.mySquad.lastSpeakFrame = timeInSceneScaled;
      return true;
  }

  public override bool CueAllyVoice(VoiceTypes inVoice)
    {
        // Cueing an ally needs a fighting squad with at least two members.
        if (myData.mySquad == null || myData.mySquad.myRoster.Count <= 1 || !myData.mySquad.squadFighting)
            return false;
        Combatant_Base combatantBase = myData.mySquad.myRoster.RandomElement().ReturnMyCombatant();
        // The randomly chosen member must exist and be alert, and then speaks with a 0.25 chance.
        return combatantBase && combatantBase.myController.myAlertStatus != 0 && combatantBase.PlayVoice(inVoice, 0.25f);
    }

    public override bool SpeakChatter(ChatterTypes inType, float inChance)
    {
        // This overload adds squad approval and a chance roll; the single-argument overload skips
        // both.
        if (!Squad_Main.ApproveChatter(this) || !CanChatter(inChance))
            return false;
        return SpeakChatter(inType);
    }

    public override bool SpeakChatter(ChatterTypes inType)
    {
        if (MyChatter == null)
            return false;
        string[] chatterLines = ReturnChatter(inType);
        // A missing or empty line set produces no speech and leaves the squad's chatter time
        // unchanged.
        if (chatterLines == null || chatterLines.Length == 0)
            return false;
        SpeakLine(chatterLines.RandomElement(), 0);
        if (myData.mySquad != null)
            myData.mySquad.lastChatterFrame = timeInSceneScaled;
        return true;
    }

    public string[] ReturnChatter(ChatterTypes inType)
    {
        switch (inType)
        {
            case ChatterTypes.Wakeup:
                return MyChatter.WakeUp;
            case ChatterTypes.Spawned:
                return MyChatter.Spawned;
            case ChatterTypes.Chasing:
                return MyChatter.Chasing;
            case ChatterTypes.Waiting:
                return MyChatter.Waiting;
            case ChatterTypes.Attacking:
                return MyChatter.Attacking;
            case ChatterTypes.Wounded:
                return MyChatter.Wounded;
            case ChatterTypes.Died:
                return MyChatter.Died;
            case ChatterTypes.FriendDied:
                return MyChatter.FriendDied;
            case ChatterTypes.EnemyDown:
                return MyChatter.EnemyDown;
            default:
                return null;
        }
    }

    public override Popup.Popup_Base SpeakLine(string inLine, int inPriority)
    {
        // A chatter card gives a styled chatter popup; without one the base line is used. Both
        // paths return the personal interface's current speech popup.
        if (MyChatter)
            myPersonalInterface.SpeakLine(inLine, UI_Popup.PopupType.Chatter, MyChatter.Font, MyChatter.Style, MyChatter.Size, MyChatter.Color, inPriority);
        else
            base.SpeakLine(inLine, inPriority);
        return myPersonalInterface.mySpeech;
    }

    public override void PlayHitSound(int i, Vector3 inLoc, float inVol)
    {
        // An index with no matching hit sound is silently ignored.
        if (myData.myCard.HitByWeaponSFX.Length <= i)
            return;
        Audio_Manager.PlaySound(myData.myCard.HitByWeaponSFX[i], inLoc, inVol);
    }

    public override Path_Node ReturnClosestNode()
    {
        // Inside a repository its cached node is used; otherwise the nearest node in the current
        // room is searched.
        return !currentRepository ? Pathfind_Main.ReturnClosestNode(myRoom.myNodes, null, myTransform.position) : currentRepository.myClosestNode;
    }

    public bool ResetWaypoints()
    {
        
        // While path-locked, waypoints are kept and false reports that nothing was cleared.
        if (pathLock != Pathfind_Main.PathLock.None)
            return false;
        Pathfind_Main.ClearWaypointsAndTarget(this);
        return true;
    }
    public void TeleportTo(Room_Point inPoint)
    {
        // A room point supplies its own room; the two-vector overload keeps the current room.
        TeleportTo(inPoint.Position, inPoint.ReturnForward(), inPoint.myRoom);
    }

    public void TeleportTo(Vector3 inPos, Vector3 inForward)
    {
        TeleportTo(inPos, inForward, myRoom);
    }
}
