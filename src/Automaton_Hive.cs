/*
 * Runs the Hive boss's body: it opens and closes a hatch that exposes its weak point, drops slug
 * minions, aims and fires rocket volleys at marked warnings, and stages a multi-step death. A
 * float "juice" reserve links these: slug drops, rockets and storms spend it, and ChargeUp refills
 * it by one per call while plugged into a battery. The hatch state gates slug spawning and decides
 * which colliders can be hit. Controller_Hive drives the phases and sets the Stun state, and
 * animation events call back into the public methods here. Each lost corpus makes the boss faster
 * and its barrage denser.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Automaton_Hive : Automaton_Base
{

    [Header("\t-----HIVE-----")]
    [Space(20)]
    public Transform CentralAimPoint;

    /// <summary>
    /// Colliders that shield the body while the hatch is shut; EnableWeakPoint turns them on
    /// exactly when WeakPoint is off.
    /// </summary>
    public Collider[] HangarFlaps = new Collider[2];
    public Collider WeakPoint;
    public Projector WeakPointProjector;
    public Animator JuiceMeter;
    public Transform TankConnectionPoint;
    public World_Object GutsWO;
    public ParticleSystem Breath;

    [Space(10)]
    public StatCard_Character SlugType;
    public Transform SlugSpawner;
    public GameObject SlugEffect;
    [EventRef]
    public string SlugSFX;
    public List<GameObject> GlowEyes = new List<GameObject>();
    /// <summary>
    /// Gut objects hidden one per lost corpus, taken from the front of the list.
    /// </summary>
    public List<GameObject> GutsBlobs = new List<GameObject>();
    public ParticleSystem[] SlugHatchSlime = new ParticleSystem[2];

    [Space(10)]
    public Hazard_CollapseArea RocketBarrage;
    public Hazard_Area ShockBlast;
    public GameObject LowJuiceSteam;
    [EventRef]
    public string LowJuiceSFX;
    [EventRef]
    public string[] DeathSplodeSFX = new string[2];
    public GameObject DeathSplosion;
    public Animator[] CannonAlarms = new Animator[2];

    [Space(10)]
    public Animator Helicopter;
    public Squad_DataAssigner SquadSpawn;

    /// <summary>
    /// Batteries the boss can plug into; while one is connected it is also stored in
    /// myConnectedBattery.
    /// </summary>
    public List<BossInteract_HiveBattery> myBatteries = new List<BossInteract_HiveBattery>();

    /// <summary>
    /// Set only by HatchOpen and cleared only by HatchClose, so both of them can be called again
    /// safely.
    /// </summary>
    private bool hatchOpen;
    /// <summary>
    /// Gut throb level: a hit sets it to 7 and UpdateFunction eases it back down to 1.
    /// </summary>
    private float gutsDamage = 1f;
    private float frame_LastCane;
    /// <summary>
    /// Index of the last foot that played a cane sound; -1 lets the first step through.
    /// </summary>
    private int lastCane = -1;
    private Weapon_Simulated thisGun;
    private float myFrame_NewTargets;
    /// <summary>
    /// Live rocket warnings; Rocket_PickTargets adds to it, Rocket_Fire removes from it, and its
    /// length drives the aim averaging in Animator_DecideAutoFacing.
    /// </summary>
    private List<Hazard_Warning> RocketWarnings = new List<Hazard_Warning>();
    /// <summary>
    /// Foes found by the latest Rocket_PickTargets call.
    /// </summary>
    private List<Target_Object> RocketTargets = new List<Target_Object>();
    private Vector3[] gunAim;

    [HideInInspector]
    public BossInteract_HiveBattery myConnectedBattery;
    /// <summary>
    /// Full juice is 4 units, which matches the "Phase4" meter animation that ChargeUp plays.
    /// </summary>
    private readonly int GoJuiceMax = 4;
    private float GoJuice;
    /// <summary>
    /// Multiplies every SpendJuice cost; each lost corpus lowers it by 0.02.
    /// </summary>
    private float juiceUsageMult = 1f;
    /// <summary>
    /// Last meter state shown; -1 makes the first UpdateJuiceMeter call always crossfade.
    /// </summary>
    private int lastJuiceAnim = -1;

    //////////////////////////////////////////////////////////////////////////////////////////

    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);

        // Registers this object as the Hive for the controller, which reaches it through
        // type_Hive.
        type_Hive = this;

        myController = Controller_Base.NewController<Controller_Hive>();
        myController.SetConnection(this);

        // The boss starts with its hatch shut, stunned, full of juice and not marked as an attack
        // target.
        EnableWeakPoint(false);
        SetState(StateList.Stun);

        GoJuice = GoJuiceMax;
        ConsiderForAttack = false;

        // Ready squads
        MySquad = Squad_Main.CreateSquad(myFaction, "HiveSlugSquad");
    }

    protected override void SetDifficulty()
    {
        // Scales from the difficulty integer; at difficulty 2 attackSpeed becomes 1.1,
        // recoverSpeed 1.05, speed rises by 0.2, both armors rise by 1 and difficultyMult becomes
        // 1.05.
        myAnimator.myAnim.SetFloat("attackSpeed", 0.9f + Stage_Manager.CurrentDifficultyInt / 10f);
        myAnimator.myAnim.SetFloat("recoverSpeed", 0.85f + Stage_Manager.CurrentDifficultyInt / 10f);
        Speed[0] += -0.2f + Stage_Manager.CurrentDifficultyInt / 5f;

        Armor_Body[0] += -1 + Stage_Manager.CurrentDifficultyInt;
        Armor_Head[0] += -1 + Stage_Manager.CurrentDifficultyInt;

        difficultyMult = 0.75f + (Stage_Manager.CurrentDifficultyInt * 0.15f);
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    protected override void UpdateFunction()
    {
        // DEBUG
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.J) && !hatchOpen)
        {
            // Debug builds only: J forces a stun while the hatch is shut.
            myAnimator.SetLayerAnimationFade("Vulnerable", 0, 0.1f);
            SetState(StateList.Stun);
        }

        base.UpdateFunction();

        // Decays by 0.07 per scaled tick, so after a hit at 7 it takes about 86 ticks at time
        // scale 1 to settle back to 1.
        gutsDamage = Mathf.MoveTowards(gutsDamage, 1, 0.07f * Game_Manager.timeScaled);
        myAnimator.myAnim.SetFloat("gutThrob", Mathf.Min(5, gutsDamage));

        // The Guts layer weight is half the throb level, clamped: 0.5 at rest and full from 2
        // upward.
        myAnimator.myAnim.SetLayerWeight(myAnimator.myAnim.GetLayerIndex("Guts"), Mathf.Clamp01(gutsDamage / 2));

        // While the ChargeUp phase is stunned at its perch, the body slides 10% of the remaining
        // gap toward the battery's use node on every scaled tick.
        if (myController.myType_Automaton.IsPhase(Controller_Hive.HivePhases.ChargeUp) && myConnectedBattery && myController.myType_Automaton.GetPhasePerch() && myState == StateList.Stun)
        {
            transform.position += (myConnectedBattery.myUseNode.Position - transform.position) * 0.1f * Game_Manager.timeScaled;
        }
    }
    protected override void LateUpdateFunction()
    {
        base.LateUpdateFunction();
    }

    public override bool Animator_DecideAutoFacing()
    {
        // During solo rocket volleys each warning re-aims its cannon, and the body turns toward
        // the average of CentralAimPoint and all warning positions.
        if (myController.myType_Automaton.IsPhase(Controller_Hive.HivePhases.Rocket_Solo))
        {            
            Vector3 finalPos = CentralAimPoint.position;
            for (int i = 0; i < RocketWarnings.Count; i++)
            {
                RocketHazard_LateUpdate(RocketWarnings[i].myIndex, RocketWarnings[i].myTransform.position);
                if (RocketWarnings.Count == 1)
                {
                    RocketHazard_LateUpdate(RocketWarnings[0].myIndex, RocketWarnings[0].myTransform.position);
                }
                finalPos += RocketWarnings[i].myTransform.position;
            }
            // The +1 counts CentralAimPoint, so with no warnings the average is that point alone.
            finalPos /= RocketWarnings.Count + 1;

            // The facing goal changes only when the average lies more than 20 degrees off forward.
            if (Vector3.Angle(myTransform.forward, finalPos - myTransform.position) > 20)
            {
                myAnimator.SetFacingGoal(finalPos - myTransform.position);
            }
        }

        return true;
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    private void EnableWeakPoint(bool inExposed)
    {
        for (int i = 0; i < HangarFlaps.Length; i++)
        {
            // Flaps and weak point always take opposite states, so only one set of colliders can
            // be hit.
            HangarFlaps[i].enabled = !inExposed;
        }
        WeakPoint.enabled = inExposed;
        WeakPointProjector.gameObject.SetActive(inExposed);
    }

    public override void RegulateLookPoint()
    {
        // While connected to a battery the boss looks at it instead of running the base look
        // logic.
        if (myConnectedBattery)
        {
            lookPoint = myConnectedBattery.myTransform.position;
        }
        else
        {
            base.RegulateLookPoint();
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        if (inDmg > 0)
        {
            // Flashing string indictor and blood
            gutsDamage = 7;

            Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Body), ((int)(50 * (1))), WeakPoint.transform.position, -ReturnAimPoint_Base().forward, ReturnAimPoint_Base().forward, DamageType.Slashing, false, true);
        }
    }

    public override void FlashAfterHit(Target_Object inAttacker, float inMult, Combat_CharacterHit.HitSeverity inSeverity)
    {
        // Overrides without calling base, so the guts flash only for hits whose multiplier is
        // above 1.
        if (inMult > 1)
        {
            Effects_ObjectVisuals.FlashColorByTimer.AddFlash(GutsWO, Combat_Manager.HitColor_Enemy, 8, 1);
        }
    }

    public override void LostACorpus()
    {
        base.LostACorpus();
        // A corpus lost on the final death skips the escalation below.
        if (AmDead())
            return;

        // Advancement picks the next phase in Controller_Hive and counts toward
        // AdvancementByDifficulty.
        myController.myType_Automaton.myAdvancement++;
        MakeInvincible();
        HatchClose();

        FlashColor(Color.yellow * 0.1f, 15, 2);

        // Guts and Blood
        if (GutsBlobs.Count > 0)
        {
            // Sprays blood from the front gut blob and then hides and removes it, so each lost
            // corpus uses up one blob.
            Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Body), ((int)(50 * (1))), GutsBlobs[0].transform.position, GutsBlobs[0].transform.up, -GutsBlobs[0].transform.up, DamageType.Slashing, false, true);
            GutsBlobs[0].SetActive(false);
            GutsBlobs.RemoveAt(0);
        }

        // Reset stuff to be more dangerous
        myAnimator.SetLayerAnimationFade("React.Pain" + PriteVan.randNum(0, 3).ToString(), 0.05f);
        Pathfind_Main.ClearWaypoints(this);
        PlayVoice(VoiceTypes.Pain);
        SetState(StateList.Stun);

        // Escalation on each lost corpus: attacks 0.1 faster, speed +0.175, juice costs 2% lower,
        // and rocket warnings 10 frames shorter, with 3 more rockets packed 0.75 closer.
        myAnimator.myAnim.SetFloat("attackSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.1f);
        Speed[0] += 0.175f;
        juiceUsageMult -= 0.02f;

        RocketBarrage.WarningFrames -= 10;
        RocketBarrage.SpawnTotal += 3;
        RocketBarrage.MinDistanceBetweenHazards -= 0.75f;
    }

    public override void SuccessfulHit(Target_Object inVictim, bool killedEnemy, DamageSource inDmgSource, float inDmg, Combat_CharacterHit.HitSeverity inHitSeverity)
    {
        // Strong knockback on melee attacks
        if (inDmgSource == DamageSource.Melee || inDmgSource == DamageSource.Unarmed)
        {
            if (inVictim.AttemptRagdoll())
            {
                inVictim.myAnimator.ApplyRagdollForce((inVictim.myTransform.position - myTransform.position).normalized + Vector3.up * 0.5f, 100, inVictim.ReturnPartByType_REDUNDANT(ModelParts.Body));
            }
        }
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        // HaveRunKillMe keeps a second kill call from running all of this again.
        if (HaveRunKillMe)
            return;

        // Death Explosion
        KillMe_NoFinalDeath();
        HatchClose();
        FlashColor(Color.red, 20, 60);

        // Make rockets spam super duper fast
        RocketBarrage.SpawnTotal = 999;
        RocketBarrage.SpawnFrequency = 20;
        RocketBarrage.WarningFrames = 40;
        Rocket_Storm();
    }

    public override void PathComplete(Pathfind_Main.WaypointData inWP)
    {
        base.PathComplete(inWP);
        // In ChargeUp the boss turns to the waypoint's direction so it faces the battery; in any
        // other phase reaching the perch starts a melee engagement.
        if (myController.myType_Automaton.IsPhase(Controller_Hive.HivePhases.ChargeUp))
        {
            myAnimator.SetFacingGoal(inWP.myDir);
        }
        else
        {
            myController.myType_Automaton.FindTargetAndEngageMelee(false);
        }
    }
    //////////////////////////////////////////////////////////////////////////////////////////

    public void HatchOpen()
    {
        if (hatchOpen)
            return;
        hatchOpen = true;

        // Opening the hatch exposes the weak point and makes the boss attackable; empty juice also
        // vents steam from the meter.
        myAnimator.myAnim.SetBool("HatchOpen", true);

        for (int i = 0; i < SlugHatchSlime.Length; i++)
        {
            SlugHatchSlime[i].gameObject.SetActive(true);
        }

        Audio_Manager.PlaySound("event:/MechanicalFoley/MetalDoor/MetalDoorClose", myTransform.position, 1);
        Audio_Manager.PlaySound("event:/Ambience/BigDrain/SludgeDrainEnd", myTransform.position, 1.5f);
        Audio_Manager.PlaySound("event:/Foley/Splash/LargeExitWater", myTransform.position, 1.5f);

        EnableWeakPoint(true);

        if (GoJuice <= 0)
        {
            Instantiate(LowJuiceSteam, JuiceMeter.transform.position, JuiceMeter.transform.rotation, JuiceMeter.transform.parent);
        }

        ConsiderForAttack = true;
        AttractEnemyAttention(true);
    }

    public void HatchClose()
    {
        // Closing also ends invincibility and hides the weak point.
        if (!hatchOpen)
            return;
        hatchOpen = false;

        myAnimator.myAnim.SetBool("HatchOpen", false);
        Audio_Manager.PlaySound("event:/MechanicalFoley/GarageDoor/GarageDoorOpen", myTransform.position, 1);

        EndInvincible();
        EnableWeakPoint(false);
        ConsiderForAttack = false;
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    public void SpawnEvent(float inForce)
    {
        // Slugs drop only while the hatch is open, and each one costs a unit of juice.
        if (!hatchOpen)
            return;

        SpendJuice(1);

        Vector3 spawnPoint = SlugSpawner.position + SlugSpawner.right * PriteVan.randNum(-1, 1);

        // The slug is invincible at birth, and its animator is advanced 10 seconds so it leaves
        // its start pose at once.
        Combatant_Base inSlug = Combatant_Base.CreateCombatant(Char_Data.CreateCharacter(SlugType, MySquad), myRoom, Controller_Base.ControllerType.NPC, spawnPoint, myTransform.rotation);
        inSlug.MakeInvincible();
        inSlug.myAnimator.myAnim.Update(10);

        // Effects when they're dropped in
        Instantiate(SlugEffect, spawnPoint, SlugSpawner.rotation, myRoom.allDebris);
        Audio_Manager.PlaySound(SlugSFX, spawnPoint, 1);

        // Thrown mostly along the spawner's forward axis with a random offset, at speed 10 +
        // 2·inForce; inForce 3 gives 16.
        inSlug.ApplySimpleVelocity(((SlugSpawner.forward * 4) + PriteVan.randVect()).normalized * (10 + (inForce * 2)));

        // Slugs get faster as the boss advances, by half of AdvancementByDifficulty.
        inSlug.MaxSpeed += (AdvancementByDifficulty() / 2f);
    }

    public bool ReadyForSlugs()
    {
        // New slugs are allowed only while at most 4 members are left in the squad;
        // Controller_Hive switches to rockets when this returns false.
        return (MySquad.myRoster.Count <= 4);
    }

    public void CaneStep(int i)
    {
        // Skips a repeat of the same foot and throttles steps to one per 80 / moveSpeed scaled
        // frames; the volume caps at 0.4.
        if (i == lastCane)
            return;

        if (PriteVan.ScaledTimerFrameNotReached(frame_LastCane, 80 / myAnimator.moveSpeed))
            return;
        lastCane = i;
        frame_LastCane = Game_Manager.timeInSceneScaled;

        Audio_Manager.PlaySound("event:/Characters/Ghoul/GhouFrontFootWalk", myAnimator.ReturnFootPoint(i).position, Mathf.Min(0.4f, myAnimator.moveSpeed / 10));
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    public void Rocket_PickTargets()
    {
        // Targetting
        RocketTargets = Combat_Manager.ReturnAllTargetsInRange(this, 100, Combat_Manager.TargetType.Foe);

        // Runs one wave per step from 0 to half of AdvancementByDifficulty inclusive; with 3 that
        // gives waves 0 and 1.
        for (int i = 0; i <= AdvancementByDifficulty() / 2f; i++)
        {
            for (int t = 0; t < RocketTargets.Count; t++)
            {
                Vector3 dirToTarget = (RocketTargets[t].lastStandPos - myTransform.position).normalized;
                // Each later wave bends the aim toward the sideways perpendicular; wave 1 moves up
                // to 1.4 and gets almost all the way there, since the unit vectors are about 1.41
                // apart.
                dirToTarget = Vector3.MoveTowards(dirToTarget, Vector3.Cross(dirToTarget, Vector3.up), i * 1.4f);
                
                // Picks the cannon by target index: with two guns t = 0, 1, 2, 3 gives 0, 0.5, 0,
                // 0.5, which round up to guns 0, 1, 0, 1.
                float gunID = Mathf.CeilToInt((float)t / Weapons_Gun.Length) - ((float)t / Weapons_Gun.Length);

                // Warnings start halfway to the target and last 3 + t seconds, so later targets
                // are fired on later.
                float time = 3 + t;

                RocketWarnings.Add(Hazard_Warning.NewWarning(
                    inPrefab: null,
                    inRoom: myRoom,
                    linkToTarget: RocketTargets[t],
                    inPos: myTransform.position + dirToTarget * Vector3.Distance(myTransform.position, RocketTargets[t].lastStandPos) * 0.5f,
                    inScale: 1,
                    inDuration_Seconds: time,
                    appearDelay_Seconds: 0,
                    inUpdateAction: RocketHazard_Update,
                    inFinishedAction: Mathf.CeilToInt(gunID) == 0 ? RocketFire_Warning_R : RocketFire_Warning_L
                    ));
                RocketWarnings[RocketWarnings.Count - 1].myIndex = Mathf.CeilToInt(gunID);
                RocketWarnings[RocketWarnings.Count - 1].myVelocity = dirToTarget * 0.6f;
            }
        }

        for (int c = 0; c < CannonAlarms.Length; c++)
        {
            CannonAlarms[c].SetBool("ToggleMe", true);
        }
        // Start time for the gradual cannon turn in RocketHazard_LateUpdate.
        myFrame_NewTargets = Game_Manager.timeInSceneScaled;
    }

    public void Rocket_Prep()
    {
    }

    public void RocketHazard_Update(Hazard_Warning inWarning)
    {
        // Steers the warning's velocity toward its target a little each tick and moves it, so the
        // marker drifts after the target.
        inWarning.myVelocity = Vector3.RotateTowards(inWarning.myVelocity, (inWarning.myLinkedTarget.lastStandPos - inWarning.myTransform.position).normalized * 0.25f, Game_Manager.timeScaled * 0.05f, 999);
        inWarning.myTransform.position += inWarning.myVelocity;
    }

    public void RocketHazard_LateUpdate(int inGun, Vector3 inPos)
    {
        thisGun = Weapons_Gun[inGun];

        // Update aiming of cannons
        Quaternion newAim = Quaternion.FromToRotation(thisGun.Return_Shoot().forward, inPos - thisGun.myTransform.position);
        // The slerp fraction is the smaller of 45 / (angle to the new aim) and the time since
        // targeting divided by 120, so cannons swing in over time.
        thisGun.myTransform.rotation = Quaternion.Slerp(thisGun.myTransform.rotation, newAim * thisGun.myTransform.rotation, Mathf.Min((45 / Quaternion.Angle(thisGun.myTransform.rotation, newAim)), PriteVan.ScaledTimeSinceFrame(myFrame_NewTargets) / 120));
    }

    public void RocketFire_Warning_L(Hazard_Warning inWarning)
    {
        myAnimator.SetLayerAnimation("Ranged.Rocket_L");   
        // Gun 1 is the left cannon and gun 0 the right, matching the callbacks chosen in
        // Rocket_PickTargets.
        Rocket_Fire(1, inWarning);
    }

    public void RocketFire_Warning_R(Hazard_Warning inWarning)
    {
        myAnimator.SetLayerAnimation("Ranged.Rocket_R");
        Rocket_Fire(0, inWarning);
    }

    public void Rocket_Fire(int inRocket, Hazard_Warning inWarning)
    {
        Vector3 shootPos = Weapons_Gun[inRocket].Return_Shoot().position;
        Weapons_Gun[inRocket].FireRound(false, null, (inWarning.myTransform.position - shootPos).normalized, shootPos);

        // Warns nearby AI to dodge around the impact point.
        Hazard_DodgeAI.HandleGroupDodgePoint(inWarning.myTransform.position, myRoom, 8, true, true);

        RocketWarnings.Remove(inWarning);
        SpendJuice(0.5f);

        // When the last warning has fired, the alarms turn off and the animator gets
        // "rocketsDone".
        if (RocketWarnings.Count <= 0)
        {
            for (int c = 0; c < CannonAlarms.Length; c++)
            {
                CannonAlarms[c].SetBool("ToggleMe", false);
            }

            myAnimator.myAnim.SetTrigger("rocketsDone");
        }
    }

    public void Rocket_GroundFire(int inRocket)
    {
        // Fires every gun along its default aim; the argument is not used.
        for (int i = 0; i < Weapons_Gun.Length; i++)
        {
            Weapons_Gun[i].FireRound(false, null);
        }
    }

    public void Storm_Fire(int inRocket)
    {
        Vector3 shootPos = Weapons_Gun[inRocket].Return_Shoot().position;
        // Storm shots go straight up from the chosen gun, and the storm hazard then places the
        // fall.
        Weapons_Gun[inRocket].FireRound(false, null, Vector3.up, shootPos);
    }

    public void Rocket_Storm()
    {
        RocketBarrage.BeginCluster();
        // A storm costs one unit of juice up front.
        SpendJuice(1);

        PlayVoice(VoiceTypes.Laugh);
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    public void PlugIn(int i)
    {
        // Plugging in sends out a shock blast, opens the hatch and makes the boss unbreakable
        // until ChargeUp reaches full juice.
        Attack_ShockBlast();
        CaneStep(i);
        myConnectedBattery.PlugIn();
        HatchOpen();
        MakeUnbreakable();

        PlayVoice(VoiceTypes.Grunt);

        // Dying
        if ((myRoom.myOccupantsByFaction[myFaction].Count - MySquad.myRoster.Count) <= 2)
        {
            SquadSpawn.BeginSpawn();
        }
    }

    public void Attack_ShockBlast()
    {
        Hazard_Area newShock = Instantiate(ShockBlast, myTransform.position, ShockBlast.transform.rotation, myRoom.allDebris).GetComponent<Hazard_Area>();
        // Updates the animator once and skips the warning so the blast starts at once.
        newShock.myAnimator.Update(0);
        newShock.WarningFrames = 0;
        newShock.BeginWarning();
    }

    //////////////////////////////////////////////////////////////////////////////////////////

    public void CamShakeEvent(int amount)
    {
        Cam_Main.CamShake(amount, Position);
    }

    public void SparkEvent(Object inSparks)
    {
        Instantiate(inSparks, TankConnectionPoint.position, TankConnectionPoint.rotation, TankConnectionPoint);
        Cam_Main.CamShake(35, Position);
    }

    /// <summary>
    /// Animation events 0 to 3 of the death sequence: 0 and 1 blow up the guns, 2 bursts the hatch,
    /// and 3 blows up the head and finishes the death.
    /// </summary>
    public void DeathEvents(int i)
    {
        // Stop any flash nonsense
        CancelFlash();

        // Stop the rocket barrage
        RocketBarrage.SpawnTotal = 0;
        RocketBarrage.SpawnFrequency = 999999;

        // Huge rocket launch
        Debug.Log("<color=red>DEATH EVENT:  " + i + "</color>");
        if (i < 2)
        {
            PlayVoice(i == 0 ? VoiceTypes.Angry : VoiceTypes.Pain, 999, true, true);
            Instantiate(DeathSplosion, Weapons_Gun[i].myTransform.position, Quaternion.LookRotation(-Weapons_Gun[i].myTransform.forward, Vector3.up), myRoom.allDebris);
            Audio_Manager.PlaySound(DeathSplodeSFX[0], myTransform.position, 1.25f, myRoom);

            Game_Manager.SlowMo(0.7f, 0.4f);
        }
        // Hatch burst
        else if (i == 2)
        {
            Instantiate(DeathSplosion, JuiceMeter.transform.position - JuiceMeter.transform.forward, Quaternion.LookRotation(JuiceMeter.transform.forward + JuiceMeter.transform.up, Vector3.up), myRoom.allDebris);
            Instantiate(DeathSplosion, JuiceMeter.transform.position - JuiceMeter.transform.forward * 2.5f, Quaternion.LookRotation(JuiceMeter.transform.up, Vector3.up), myRoom.allDebris);
            Audio_Manager.PlaySound(DeathSplodeSFX[0], myTransform.position, 1.25f, myRoom);
            PlayVoice(VoiceTypes.Death, 999, true, true);
        }
        // Head explosion
        else if (i == 3)
        {
            Instantiate(DeathSplosion, ReturnAimPoint_Head().position, Quaternion.LookRotation(-ReturnAimPoint_Head().right, Vector3.up), myRoom.allDebris);

            Audio_Manager.PlaySound(DeathSplodeSFX[1], myTransform.position, 1.25f, myRoom);

            for (int g = 0;  g < GlowEyes.Count; g++)
            {
                GlowEyes[g].SetActive(false);
            }

            Breath.Stop();

            JuiceMeter.gameObject.SetActive(false);

            HeadSplode();
            
            FinalDeath();
            StopVoice(false);
            Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Hive);
            // The head step returns early, so only steps 0 to 2 reach the shared shake and blood
            // below.
            return;
        }

        // Fine for all explosions
        Cam_Main.CamShake(100, false);
        // Gun explosions spray 50 blood and the hatch burst sprays 150.
        Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Body), ((int)(((i < 2) ? 50 : 150) * (1))), ReturnAimPoint_Base().position, ReturnAimPoint_Base().forward, ReturnAimPoint_Base().forward, DamageType.Explosive, false, true);
    }

    public bool HaveJuice()
    {
        return GoJuice > 0;
    }

    public bool MaxJuice()
    {
        return GoJuice >= GoJuiceMax;
    }

    public void ChargeUp()
    {
        // Adds one unit per call and draws from the battery; on reaching 4 it releases the
        // battery, signals "chargeDone", drops unbreakable and closes the hatch.
        GoJuice++;
        JuiceMeter.Play("Phase4", 0, 0);
        if (myConnectedBattery)
            myConnectedBattery.DrawEnergy();

        if (MaxJuice())
        {
            GoJuice = Mathf.Min(GoJuice, GoJuiceMax);
            myConnectedBattery.Done();
            myConnectedBattery = null;
            myAnimator.myAnim.SetTrigger("chargeDone");
            EndUnbreakable();
            HatchClose();

            PlayVoice(VoiceTypes.Cheer);
        }
    }

    public void SpendJuice(float f)
    {
        GoJuice -= f * juiceUsageMult;
        // The reserve never falls below zero, whatever the cost.
        GoJuice = Mathf.Max(GoJuice, 0);
    }

    public void UpdateJuiceMeter()
    {
        // Meter state is the reserve rounded up: 2.5 shows "Phase3" and 0 shows "Phase0" with the
        // low-juice sound, and only changes trigger a crossfade.
        int stringNum = Mathf.CeilToInt(GoJuice);
        if (stringNum == lastJuiceAnim)
            return;
        lastJuiceAnim = stringNum;

        JuiceMeter.CrossFade("Phase" + stringNum.ToString(), 0.5f);
        
        if (GoJuice <= 0)
        {
            Audio_Manager.PlaySound(LowJuiceSFX, 0.75f);
        }
    }
}
