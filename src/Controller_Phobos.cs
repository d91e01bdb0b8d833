/*
 * Runs the Phobos boss AI as a set of phases. Each RunController call first advances the phase
 * (Start to MeleeChasing; MeleeChasing to the dash sequence after 20 * 60 scaled frames when the
 * halo is on; DashAttacks back to MeleeChasing plus a telestrike once the dashes are spent;
 * Telekinesis to Summon; Summon to the dash sequence once all summons are gone). It then acts for
 * the current phase. Timing fields store Game_Manager.timeInSceneScaled stamps, which PriteVan
 * timer checks compare. RegenWeaponCheck refills weapon lockers when the room runs low.
 */
using System.Collections.Generic;
using UnityEngine;

public class Controller_Phobos : Controller_Automaton {

    //Keeping track of these times for various purposes:
    private float lastSlam;
    private float lastReturnPort;
    /// <summary>
    /// Dash hazards still to create in the current sequence. It counts down in RunController, and
    /// the phase ends at zero or below.
    /// </summary>
    private int dashTotal;
    /// <summary>
    /// Stamp of the last dash, or of the sequence start. The next hazard is possible only 180
    /// scaled frames later.
    /// </summary>
    float lastDash = -1;
    /// <summary>
    /// Makes sword ranged attacks alternate, starting with SlashBeam while the value is false.
    /// </summary>
    private bool threwSlash;

    /// <summary>
    /// Count of forced ranged shots. While above zero, melee chasing teleports and fires on every
    /// Base-state call without any random roll, and skips slams and chasing. Each shot decrements
    /// it.
    /// </summary>
    [HideInInspector]
    public int shootImmediately;

    public enum PhobosPhases { Start, MeleeChasing, Summon, DashAttacks, Waiting, Telekinesis };
    
    
    public override void SetConnection(Automaton_Base inAutomaton)
    {
        base.SetConnection(inAutomaton);
        SetPhase(PhobosPhases.Start);
    }

    protected override void RunPhasesAdvancement()
    {
        if (IsPhase(PhobosPhases.Start))
        {
            if (myOwner.myState == StateList.Base)
            {
                // Node paths are reset once, as the boss first reaches Base state.
                myOwner.myRoom.ResetAllNodePaths();
                BeginMeleeChase();
            }
        } else if (IsPhase(PhobosPhases.Telekinesis))
        {
            if (!(myOwner as Automaton_Phobos).AmTelekinetic())
            {
                SetPhase(PhobosPhases.Summon);
            }
        } else if (IsPhase(PhobosPhases.Summon))
        {
            // Summon ends only in Base state, with the squad roster empty, no slugs queued to
            // spawn, and 180 scaled frames in the phase.
            if (myOwner.myState == StateList.Base && myOwner.MySquad.myRoster.Count == 0 && (myOwner as Automaton_Phobos).SlugsToSpawn.Count == 0 && PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 180))
            {
                (myOwner as Automaton_Phobos).EndSummon();
                BeginDashAttackSequence();
            }
        } else if (IsPhase(PhobosPhases.DashAttacks))
        {
            // Returns to chasing once all dashes are used and 120 scaled frames have passed since
            // the last one.
            if (dashTotal <= 0 && PriteVan.ScaledTimerFrameReached(lastDash, 120))
            {
                BeginMeleeChase();
                (myOwner as Automaton_Phobos).EndDashAttacks();
                (myOwner as Automaton_Phobos).BeginTelestrike();
            }
        } else if (IsPhase(PhobosPhases.MeleeChasing))
        {
            if (myOwner.myState == StateList.Base)
            {
                if (PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 20 * 60))
                {
                    // Without the halo, melee chasing goes on past 20 * 60 frames.
                    if ((myOwner as Automaton_Phobos).haloIsOn) BeginDashAttackSequence();
                }
            }
        }
    }

    public void BeginMeleeChase()
    {
        // Stamping lastSlam here makes the first slam wait a full 4 * 60 scaled frames.
        lastSlam = lastReturnPort = Game_Manager.timeInSceneScaled;
        SetPhase(PhobosPhases.MeleeChasing);
        myOwner.EndInvincible();
        (myOwner as Automaton_Phobos).damageTilVanish = 0;
        (myOwner as Automaton_Phobos).ResetToCombatReady(false);
        myOwner.PlayVoice(VoiceTypes.Grunt, 9999, true, true);
    }

    public void BeginSkullBarrage()
    {
        
    }

    public void BeginDashAttackSequence()
    {
        // With no sword, the boss summons one at advancement 2 or more, or starts a skull barrage
        // below that. This branch leaves the phase unchanged, so the caller's phase check keeps
        // running.
        if (!(myOwner as Automaton_Phobos).swordExists)
        {
            if (myAdvancement >= 2)
            {
                (myOwner as Automaton_Phobos).SummonSword();
            } else
            {
                (myOwner as Automaton_Phobos).BeginSkullBarrage();
            }
        } else
        {
            SetPhase(PhobosPhases.DashAttacks);
            (myOwner as Automaton_Phobos).BeginDashAttacks();
            lastDash = Game_Manager.timeInSceneScaled;
            // Sets 2 dashes at advancement 3 or less, and 4 above that.
            dashTotal = myAdvancement <= 3 ? 2 : 4;
            if ((myOwner as Automaton_Phobos).haloIsOn)
            {
                (myOwner as Automaton_Phobos).BeginSkullBarrage();
                // With the halo on, the first dash moves 120 later, so it needs at least 300
                // scaled frames.
                lastDash += 120f;
            }
        }
        
    }
    
    
    public override void RunController()
    {
        base.RunController();
        if (CheckCancelRunControls()) return;
        RunPhasesAdvancement();
        if (IsPhase(PhobosPhases.MeleeChasing))
        {
            if (myAutomaton.myState == StateList.Base)
            {
                // Teleports on every forced shot, or with a 0.5% chance per scaled step.
                if (shootImmediately > 0 || PriteVan.RandomChance(0.005f * Game_Manager.timeScaled))
                {
                    (myAutomaton as Automaton_Phobos).TeleportAway(360);
                    lastReturnPort = Game_Manager.timeInSceneScaled;
                    RegenWeaponCheck();
                }
                if (shootImmediately <= 0)
                {
                    // A slam needs 4 * 60 frames since the last one, passes a 10% roll, and needs
                    // a living foe within 4 units.
                    if (PriteVan.ScaledTimerFrameReached(lastSlam, 4 * 60) && PriteVan.RandomChance(0.1f))
                    {
                        int foesNearby = Combat_Manager.ReturnAllTargetsInRange(myOwner, 4, Combat_Manager.TargetType.Foe).FindAll(o => !o.AmDead()).Count;
                        if (foesNearby > 0)
                        {
                            string a = "Combat.";
                            // Always "AOE" while holding the sword, otherwise a coin flip between
                            // "AOE" and "Slam".
                            a += (PriteVan.RandomChance(0.5f) || myOwner.myAnimator.myAnim.GetBool("hasSword")) ? "AOE" : "Slam";
                            myOwner.myAnimator.SetLayerAnimationFade(a, 0.1f);
                            myOwner.SetState(StateList.Melee);
                            lastSlam = Game_Manager.timeInSceneScaled;
                            Pathfind_Main.ClearWaypoints(myOwner);
                            RegenWeaponCheck();
                        }
                    }
                    // Target search interval shrinks with advancement: 240 - 2 * 30 = 180 frames
                    // at advancement 2.
                    if (myKillTarget == null || PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastMeleeAttackCheck, 240 - myAdvancement * 30))
                    {
                        if (FindTargetAndEngageMelee(true, 0)) return;
                    }
                    if (myKillTarget != null)
                    {
                        myOwner.myAnimator.SetFacingGoal(myKillTarget.myTransform.position - myOwner.myTransform.position);
                        if (targetInSights)
                        {
                            // Points to a spot 3 units short of the target on the boss's side.
                            // Example: boss at (10,0,0) and target at (0,0,0) gives (-10,0,0) +
                            // (3,0,0) = (-7,0,0), so the boss heads to (3,0,0). It stops when
                            // CheckInBox, with size 2, reports that spot reached.
                            Vector3 amountToMove = myKillTarget.lastStandPos - myOwner.myTransform.position + (myOwner.myTransform.position - myKillTarget.lastStandPos).normalized * 3;
                            myOwner.myControllerDirection = PriteVan.CheckInBox(myOwner.myTransform.position, myOwner.myTransform.position + amountToMove, 2f) ? Vector3.zero : amountToMove.normalized;
                            Pathfind_Main.ClearWaypoints(myOwner);
                        } else if (myOwner.myWaypoints.Count == 0)
                        {
                            // Out of sight, it paths to a point 2 units short of the target's last
                            // standing position, and only when it has no waypoints.
                            Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, myKillTarget.lastStandPos + (myOwner.myTransform.position - myKillTarget.lastStandPos).normalized * 2, false);
                        }
                    } else
                    {
                        myOwner.myWaypoints.Clear();
                        myOwner.myControllerDirection = Vector3.zero;
                    }
                    
                }
                // Ranged attacks need advancement above 0. Unless forced, they also need 120
                // frames in Base state, with a chance that grows with idle time: 300 frames gives
                // 300/1000 = 0.3 per check.
                if (myAdvancement > 0 && (shootImmediately > 0 || (PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastBaseState, 120) && PriteVan.RandomChance(PriteVan.ScaledTimeSinceFrame(myOwner.myFrame_LastBaseState)/1000))))
                {
                    List<Target_Object> tempList = Combat_Manager.ReturnAllTargetsInRange(myOwner, 300, Combat_Manager.TargetType.Foe).FindAll(o => o.amPlayer && !o.AmDead());
                    
                    // Prefers a random living player within 300 units, and otherwise falls back to
                    // the closest foe.
                    AI_Manager.SetKillTarget(this, (tempList.Count > 0) ? PriteVan.RandomElement<Target_Object>(tempList) : Combat_Manager.ReturnClosestTarget(myOwner, myOwner.myTransform.position, Combat_Manager.TargetType.Foe));
                    string a = "Combat.";
                    if (myOwner.myAnimator.myAnim.GetBool("hasSword"))
                    {
                        a += threwSlash ? "Throw1" : "SlashBeam";
                        threwSlash = !threwSlash;
                    } else
                    {
                        a += "Shoot1";
                    }
                    if (myKillTarget != null)
                    {
                        myOwner.myAnimator.SetFaceTarget();
                        if (shootImmediately > 0)
                        {
                            // Forced shots snap facing at once instead of turning over time.
                            myOwner.myTransform.forward = myOwner.myAnimator.myFacingGoal;
                        }
                    }
                    myOwner.myAnimator.SetLayerAnimationFade(a, 0.1f);
                    myOwner.SetState(StateList.Melee);
                    shootImmediately--;
                    myOwner.PlayVoice(VoiceTypes.Attack, 9999);
                    RegenWeaponCheck();
                }
            }
        }
        else if (IsPhase(PhobosPhases.Telekinesis))
        {
            
            
        } else if (IsPhase(PhobosPhases.Summon)) {
            if (myAutomaton.myState == StateList.Base)
            {
                // Blasts need 6 * 60 frames in Base state, with a chance of idle frames / 1500,
                // for example 0.4 at 600 frames.
                if (PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastBaseState, 6 * 60) && PriteVan.RandomChance(PriteVan.ScaledTimeSinceFrame(myOwner.myFrame_LastBaseState) / 1500))
                {
                    string a = "Summon_";
                    a += "Blast" + PriteVan.randNum(1, 2);
                    myOwner.myAnimator.SetLayerAnimationFade(a, 0.1f);
                    myOwner.SetState(StateList.Melee);
                    myOwner.PlayVoice(VoiceTypes.BigAttack, 9999);
                }
            }
        } else if (IsPhase(PhobosPhases.DashAttacks))
        {
            // Allows a hazard once 180 frames have passed since lastDash, with a chance of elapsed
            // / 1000, for example 0.2 at 200 frames.
            if (!PriteVan.ScaledTimerFrameNotReached(lastDash, 3 * 60))
            {
                if (PriteVan.RandomChance(PriteVan.ScaledTimeSinceFrame(lastDash)/ 1000f))
                {
                    (myOwner as Automaton_Phobos).CreateDashHazard();
                    lastDash = Game_Manager.timeInSceneScaled;
                    dashTotal--;
                }
            }
        }
    }
    
    public override void EngageMeleeAnim()
    {
        if (myOwner.myAnimator.myAnim.GetBool("hasSword"))
        {
            // Integer division sets the combo: advancement 1–2 gives 0 and 3–4 gives 1. C#
            // truncation makes 0 give 0 as well.
            myOwner.myAnimator.myAnim.SetInteger("meleeCombo", (myAdvancement - 1) / 2);
            myOwner.myAnimator.SetLayerAnimationFade("Combat.Sword1", 0.1f);
        } else
        {
            // Without a sword, no melee animation plays and the boss returns to Base state.
            myOwner.SetState(StateList.Base);
        }
    }

    /// <summary>
    /// Stamp of the last locker refill pass. It starts at 0.
    /// </summary>
    float frame_LastSummon;
    public void RegenWeaponCheck()
    {
        // Runs only when the room's melee or ranged list has fewer than 4 entries.
        if (myOwner.myRoom.listMelee.Count < 4 || myOwner.myRoom.listRanged.Count < 4)
        {
            if (PriteVan.ScaledTimerFrameReached(frame_LastSummon, 15 * 60))
            {
                for (int i = 0; i < (myOwner as Automaton_Phobos).JebWeapons.Count; i++)
                {
                    // The locker at index 0 counts against the ranged list and every other locker
                    // against the melee list. A locker refills only when it is empty and closed.
                    if ((i == 0 ? myOwner.myRoom.listRanged : myOwner.myRoom.listMelee).Count < 4 && !(myOwner as Automaton_Phobos).JebWeapons[i].LockerContainsItems() && !(myOwner as Automaton_Phobos).JebWeapons[i].ReturnLockerOpen())
                    {
                        (myOwner as Automaton_Phobos).JebWeapons[i].RespawnContents();
                        (myOwner as Automaton_Phobos).JebWeapons[i].OpenLockerInteractive();
                    }
                }
                // The stamp is set even when no locker refilled, so the next pass waits 15 * 60
                // frames either way.
                frame_LastSummon = Game_Manager.timeInSceneScaled;
            }
        }
    }
}
