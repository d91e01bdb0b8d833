/*
 * Runs a multi-phase boss fight. Animation events call the public methods here to slam limbs,
 * break walls, glass and ceiling, kill scripted squadmates and toggle phase hazards, while
 * Controller_GestaltFinal picks which animation plays. The boss stays invincible except while
 * LaserHit has weakened its active corpus. Each lost corpus raises the controller's myAdvancement,
 * which decides which power outlets shut and lock, and at 2 starts the finger-defend phase through
 * EjectAllPower. UpdateFunction keeps the boss between the outer phase points and ends finger
 * defense once every spawned outlet blocker is destroyed. At advancement 3 the death cutscene
 * takes over and BossEnd removes the boss.
 */
using Cutscene;
using UnityEngine;
using static PriteVan;
using System.Collections.Generic;
using System;

public class Automaton_GestaltFinal : Automaton_Base
{
    /// <summary>
    /// Lockers refilled by CheckRespawnJebWeapons. Index 0 feeds the ranged pool and every other
    /// index feeds the melee pool; LostACorpus resets them all on death.
    /// </summary>
    public List<Addon_LockerStorage> JebWeapons = new List<Addon_LockerStorage>();
    /// <summary>
    /// Filled by FingersDefend. FingersDefend_Done kills any that are still alive and empties the
    /// list.
    /// </summary>
    private List<Automaton_Tentacle> myTentacles = new List<Automaton_Tentacle>();
    public List<Spawn_Point> TentacleSpawn = new List<Spawn_Point>();
    /// <summary>
    /// Foes still alive within range when FingersStart ran; each one gets a finger hazard.
    /// </summary>
    private List<Target_Object> fingerTargets = new List<Target_Object>();
    /// <summary>
    /// Live copies of FingerOutletBlockers. UpdateFunction drops destroyed ones and ends finger
    /// defense when none remain.
    /// </summary>
    private List<Interactive_Target> currentOutletFingers = new List<Interactive_Target>();

    /// <summary>
    /// Switched on once in Init, in every build.
    /// </summary>
    public Toggleable_Main[] Dev_ToggleablesOn;

    [Space(20), Header("\t-----GESTALT-----")]
    public StatCard_Corpus CorpusWeak;
    /// <summary>
    /// Indexed by slam type: 0 for hand slams, FingersStart, FingersDefend and the KillCJ
    /// explosion, 1 for SlamFoot, 2 for FootstepSlam.
    /// </summary>
    public StatCard_Explosion[] SlamSplodes;
    public Transform[] Hands;
    public Transform[] Feet;
    public Toggleable_Main[] LinkedPillars;
    public Toggleable_Main[] LinkedWalls;
    public Toggleable_Main[] LinkedGlassWall;
    public Toggleable_Main[] LinkedGlassPillars;
    public Transform PlayVoiceFrom;
    public ParticleSystem BreathEffect;
    [Space(10)]
    public Hazard_Area FingerHazard;
    public GameObject ShockwaveHazard;
    public StatCard_Explosion FootSlam;
    public Effect_WeaponAutoShooter[] WallDebrisLaunchers;
    public Hazard_Flame[] SideFlameAreas;
    public Animator[] SideFlameWarnings;
    public Hazard_GetOutAI GetOutBehindMe;
    public ParticleSystem RubbleParticles;
    [Space(10)]
    public Hazard_CollapseArea CeilingHazard;
    public Hazard_CollapseArea[] FingerHazardArea;
    [Space(10)]
    public Toggleable_Main[] AllPowerOutletLocks;
    /// <summary>
    /// Outlets 0 and 1 are disabled after the first lost corpus and 2 and 3 after the second.
    /// FingersDefend checks outlets from index 3 upward, one per FingerOutletBlockers entry.
    /// </summary>
    public Interactive_PowerOutlet[] AllPowerOutlets;
    public Interactive_Target[] FingerOutletBlockers;
    [Space(10)]
    public Char_DataAssigner[] LinkedChurcJorge;
    public Vehicle_Base LinkedHandVehicle;
    /// <summary>
    /// Enabled one at a time: 0 by DestroyWall(1), 1 after the first lost corpus, 2 on death, 3 in
    /// BossEnd.
    /// </summary>
    public Cutscene_Instance[] MyActivateCutscenes;
    public Camera_Area CamArea_Weak;
    public Toggleable_Progressive_DissonanceFork LinkedFork;
    public GameObject LinkedLightning;
    public Animator LinkedLiftShield;
    public Char_Background LinkedJeb;
    public Automaton_Tentacle LinkedTentacle;

    [Header("\t-----DEV-----")]
    [Space(30)]
    public bool Dev_SpeedUpIntro;

    /// <summary>
    /// True only between FingersDefend and FingersDefend_Done, so neither runs its body twice in a
    /// row.
    /// </summary>
    private bool amFingerDefending;
    /// <summary>
    /// Set by LaserHit and cleared by EndLaser; while it is set, UpdateFunction pulls the boss
    /// toward the centre phase point.
    /// </summary>
    private bool laserHasMe;
    /// <summary>
    /// Scaled scene time of the last locker check that found the fork ready. It limits refills to
    /// one check per 900 scaled frames.
    /// </summary>
    private float frame_LastSummon;
    private string[] JebSummonLines = { "These armaments should hold us over!", "Arm yourselves!", "I have requisitioned weapons!" };
    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);
        myAnimator.NoHeadLookAtTarget = true;

        // Starts invincible and untargetable; WeakenCorpus(true) is what lifts this here.
        MakeInvincible();
        ConsiderForAttack = false;
        // The controller keeps a back-reference to this boss, which it uses to read PhasePoints1
        // and to call CheckRespawnJebWeapons.
        myController = Controller_Base.NewController<Controller_GestaltFinal>();
        (myController as Controller_GestaltFinal).SetConnection(this);
        // Stun keeps the controller idle until the intro animation returns the state to Base,
        // which also moves the phase from Start to Combat.
        SetState(StateList.Stun);
        // PhasePoints1 needs at least three points: 0 and 2 are the left and right x limits, and 1
        // is the centre.
        myTransform.position = PhasePoints1[1].myPosition;
        for (int i = 0; i < Dev_ToggleablesOn.Length; i++)
        {
            Dev_ToggleablesOn[i].SetState(true);
        }
        // A trigger collider gets no physical collisions during the entrance; EnterDone makes it
        // solid.
        myCollider.isTrigger = true;
        LinkedFork.Phase_Gestalt1();
        // Release builds always force the intro skip off. Debug builds turn it on only with
        // Dev_SpeedUpIntro and otherwise leave the animator's own value.
        if (!Debug.isDebugBuild)
        {
            myAnimator.myAnim.SetBool("DevSkip", false);
        }
        else if (Dev_SpeedUpIntro)
        {
            myAnimator.myAnim.SetBool("DevSkip", true);
        }
    }
    protected override void UpdateFunction()
    {
        base.UpdateFunction();
        // Clamps x between the outer phase points on every update; y and z are left free.
        if (myTransform.position.x < PhasePoints1[0].myPosition.x)
        {
            myTransform.position = new Vector3(PhasePoints1[0].myPosition.x, myTransform.position.y, myTransform.position.z);
        }
        if (myTransform.position.x > PhasePoints1[2].myPosition.x)
        {
            myTransform.position = new Vector3(PhasePoints1[2].myPosition.x, myTransform.position.y, myTransform.position.z);
        }
        // Only checked when blockers existed at the start of this update, so a finger defense that
        // spawned no blockers is not ended here.
        if (currentOutletFingers.Count > 0)
        {
            currentOutletFingers.RemoveAll(delegate (Interactive_Target o) { return o.AmDestroyed; });
            if (currentOutletFingers.Count == 0)
            {
                FingersDefend_Done();
            }
        }
        // Moves at most 0.1 units per update toward the centre x; from 5 units away that takes 50
        // updates.
        if (laserHasMe)
        {
            myTransform.position = new Vector3(Mathf.MoveTowards(myTransform.position.x, PhasePoints1[1].myPosition.x, 0.1f), myTransform.position.y, myTransform.position.z);
        }
    }
    public override void LostACorpus()
    {
        base.LostACorpus();
        // Advancement counts lost corpora: 1 and 2 lead to outlet lockdowns, and 3 leads to death.
        myController.myType_Automaton.myAdvancement++;
        // Each loss adds 0.3 to phaseMult and 0.1 to attackSpeed, so after two losses these run at
        // +0.6 and +0.2 over their start values.
        myAnimator.myAnim.SetFloat("phaseMult", myAnimator.myAnim.GetFloat("phaseMult") + 0.3f);
        myAnimator.myAnim.SetFloat("attackSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.1f);
        VoiceEvent(9);
        LinkedLightning.SetActive(true);
        if (myController.myType_Automaton.myAdvancement >= 3)
        {
            // Death path: pins the boss at the centre facing back, hands off to cutscene 2 and
            // stops its own updates.
            MakeInvincible();
            myTransform.position = PhasePoints1[1].myPosition;
            myTransform.forward = Vector3.back;
            myAnimator.SetLayerAnimationFade("Dying", 0, 0.1f);
            MyActivateCutscenes[2].enabled = true;
            MyActivateCutscenes[2].gameObject.SetActive(true);
            enabled = false;
            GetOutBehindMe.gameObject.SetActive(false);
            for (int i = 0; i < JebWeapons.Count; i++)
            {
                JebWeapons[i].ResetLockerAndInteractive();
            }
        }
        else
        {
            // EndLaser must run after the increment. Its EjectAllPower starts finger defense when
            // advancement is now 2, which is right after the second lost corpus.
            EndLaser();
            SetState(StateList.Stun);
            myAnimator.SetLayerAnimationFade("Hurt" + (RandomChance(0.5f) ? "L" : "R"), 0.05f);
            if (myController.myType_Automaton.myAdvancement == 1)
            {
                AllPowerOutlets[0].DisableOutlet();
                AllPowerOutlets[1].DisableOutlet();
                AllPowerOutletLocks[2].SetState(true);
                AllPowerOutletLocks[3].SetState(true);
                MyActivateCutscenes[1].enabled = true;
                MyActivateCutscenes[1].gameObject.SetActive(true);
            }
            else
            {
                AllPowerOutlets[2].DisableOutlet();
                AllPowerOutlets[3].DisableOutlet();
                AllPowerOutletLocks[4].SetState(true);
                AllPowerOutletLocks[5].SetState(true);
            }
        }
        CamArea_Weak.SetOn(false);
        // Unity's Color division also halves alpha, giving (0.35, 0, 0.5, 0.5).
        FlashColor((new Color(0.7f, 0, 1)) / 2f, 30f, 1f);
    }
    public override void VoiceEvent(int i)
    {
        // The int is cast straight to VoiceTypes and used as a key, so it must match an entry in
        // VoiceList.
        Audio_Manager.PlaySound(VoiceList[(VoiceTypes)i], PlayVoiceFrom.position, 0.35f);
        BreathEvent();
    }
    public void BreathEvent()
    {
        BreathEffect.Play();
    }
    protected void FootstepSlam(int inFoot)
    {
        SlamLocation(Feet[inFoot].position, 2, 0f);
    }
    public void SlamHand(int inHand)
    {
        // Uses explosion 0 and gets back the impact point at the boss's floor height.
        Vector3 vectVal = SlamLocation(Hands[inHand].position, 0, 15f);
        // First row: one shockwave at the impact and two more 6 units to either side, each turned
        // a quarter outward.
        Instantiate(ShockwaveHazard, vectVal, myTransform.rotation, myRoom.allDebris);
        Instantiate(ShockwaveHazard, (vectVal + (myTransform.right * 6f)), Quaternion.LookRotation(myTransform.forward + myTransform.right / 4f, Vector3.up), myRoom.allDebris);
        Instantiate(ShockwaveHazard, (vectVal + (-myTransform.right * 6f)), Quaternion.LookRotation(myTransform.forward - myTransform.right / 4f, Vector3.up), myRoom.allDebris);
        // The second row is lined up with the boss's own z. It faces right for hand 0 (1 - 0 = 1)
        // or left for hand 1 (1 - 2 = -1), with shockwaves at 6 units ahead and at 2 and 10
        // behind.
        vectVal.z = myTransform.position.z;
        Quaternion shockRot = Quaternion.LookRotation((myTransform.right * (1 - (2 * inHand))));
        Instantiate(ShockwaveHazard, (vectVal + (myTransform.forward * 6f)), shockRot, myRoom.allDebris);
        Instantiate(ShockwaveHazard, (vectVal + (myTransform.forward * -2f)), shockRot, myRoom.allDebris);
        Instantiate(ShockwaveHazard, (vectVal + (myTransform.forward * -10f)), shockRot, myRoom.allDebris);
        RubbleParticles.Play(true);
        LinkedJeb.myAnimator.Play("Look", 0, 0.2f);
    }
    public void SlamFoot(int inFoot)
    {
        // Hits twice at one point: explosion 1 through SlamLocation with a shake of 15, then
        // FootSlam with a shake of 50.
        Bullet_Main.CreateAOE(SlamLocation(Feet[inFoot].position, 1, 15f), Vector3.up, FootSlam, myRoom, this);
        Cam_Main.CamShake(50f);
        CeilingHazard.BeginCluster();
        LinkedLiftShield.SetFloat("waittime", 0.75f);
        LinkedLiftShield.SetFloat("delaytime", 1f);
        LinkedLiftShield.Play("StartDelay", 0);
        LinkedJeb.myAnimator.Play("HandsUp", 0, 0.2f);
        RubbleParticles.Play(true);
    }
    private Vector3 SlamLocation(Vector3 inLimbPoint, int inSlam, float inShake)
    {
        // Drops the limb point to the boss's own y, so the blast sits at floor level whatever the
        // limb's height.
        inLimbPoint.y = myTransform.position.y;
        Bullet_Main.CreateAOE(inLimbPoint, Vector3.up, SlamSplodes[inSlam], myRoom, this, false, true);
        Cam_Main.CamShake(inShake);
        return inLimbPoint;
    }
    public void HitWall(int i)
    {
        LinkedPillars[i].SetState(BoolOps.True);
        Cam_Main.CamShake(25f);
        RubbleParticles.Play(true);
        CeilingHazard.BeginCluster();
    }
    public void DestroyWall(int i)
    {
        LinkedWalls[i].SetState(BoolOps.True);
        // Aims at player one if present, otherwise at any foe within 90. If neither is found, the
        // launcher fires along its current facing.
        Target_Object TargetVal = Controller_Base.PlayerOne ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(this, myTransform.position, 90f, Combat_Manager.TargetType.Foe);
        if (TargetVal)
        {
            WallDebrisLaunchers[i].transform.forward = TargetVal.myTransform.position - WallDebrisLaunchers[i].transform.position;
        }
        WallDebrisLaunchers[i].FireMe();
        Cam_Main.CamShake(15f);
        // Only the second wall starts cutscene 0.
        if (i == 1)
        {
            MyActivateCutscenes[0].enabled = true;
            MyActivateCutscenes[0].gameObject.SetActive(true);
            LinkedJeb.myAnimator.Play("MakeFire", 0, 0.2f);
        }
        RubbleParticles.Play(true);
    }
    public void PostDestroyWall(int i)
    {
        Cam_Main.CamShake(35f);
        CeilingHazard.BeginCluster();
        RubbleParticles.Play(true);
        LinkedLiftShield.SetFloat("waittime", 0.75f);
        LinkedLiftShield.SetFloat("delaytime", 1f);
        LinkedLiftShield.Play("StartDelay", 0);
        LinkedJeb.myAnimator.Play("HandsUp", 0, 0.2f);
    }
    public void DestroyGlass()
    {
        for (int i = 0; i < LinkedGlassWall.Length; i++)
        {
            LinkedGlassWall[i].SetState(BoolOps.True);
        }
        Cam_Main.CamShake(50f, myTransform.position);
    }
    public void DestroyPillars()
    {
        for (int i = 0; i < LinkedGlassPillars.Length; i++)
        {
            LinkedGlassPillars[i].SetState(BoolOps.True);
        }
        Cam_Main.CamShake(60f, myTransform.position);
    }
    public void GrabCJ()
    {

        // Puts the index 1 squadmate in the hand vehicle; ThrowCJ later makes it leave that
        // vehicle.
        Combatant_Base gSquadMate = LinkedChurcJorge[1].ReturnMyCreatedChar();
        LinkedHandVehicle.GiveCharacterToMe(gSquadMate);
        Audio_Manager.PlaySound("event:/Combat/Bloody/NeckBreak", gSquadMate.myTransform.position, 1.5f);
        gSquadMate.PlayVoice(VoiceTypes.Death);
    }

    public void BiteCG()
    {
        Combatant_Base gSquadMate = LinkedChurcJorge[1].ReturnMyCreatedChar();
        Audio_Manager.PlaySound("event:/Combat/Executions/ExectionGore", gSquadMate.myTransform.position, 1.5f);
        Audio_Manager.PlaySound("event:/Combat/Executions/ExecutionRipping", gSquadMate.myTransform.position, 1.5f);
    }
    public void KillCJ(int i)
    {

        Combatant_Base gSquadMate = LinkedChurcJorge[i].ReturnMyCreatedChar();
        // Index 0 dies in an explosion and is despawned; any other index is decapitated instead.
        if (i == 0)
        {
            Cam_Main.CamShake(60f, myTransform.position);
            gSquadMate.KillMe();
            Wounds_System.BloodyExplosion(gSquadMate);
            Bullet_Main.CreateAOE(gSquadMate.myTransform.position, Vector3.up, SlamSplodes[0], myRoom, this);
            gSquadMate.DeSpawn();
            Audio_Manager.PlaySound("event:/Combat/Executions/ExectionGore", gSquadMate.myTransform.position, 1.5f);
            Audio_Manager.PlaySound("event:/Combat/Bloody/Dismember", gSquadMate.myTransform.position, 1.5f);
            Audio_Manager.PlaySound("event:/Combat/Bloody/BigBoneBreak", gSquadMate.myTransform.position, 1.5f);
        }
        else
        {
            Audio_Manager.PlaySound("event:/Combat/Executions/EyeGougeBreak", gSquadMate.myTransform.position, 1.5f);
            Audio_Manager.PlaySound("event:/Combat/Bloody/Slosh", gSquadMate.myTransform.position, 1.5f);
            Wounds_System.Decapitate(gSquadMate, gSquadMate.myTransform.up, 100f);
            VoiceEvent(3);
        }
    }
    public void ThrowCJ()
    {
        Combatant_Base gSquadMate = LinkedChurcJorge[1].ReturnMyCreatedChar();
        Audio_Manager.PlaySound("event:/Combat/Thrown/ThrownHeavy", gSquadMate.myTransform.position, 1.5f);
        // Expects GrabCJ to have put this character in a vehicle; the character leaves it before
        // being killed and ragdolled.
        gSquadMate.currentVehicle.Leave_Start(gSquadMate);
        gSquadMate.KillMe();
        // Switches off every collider under the hips, inactive ones included, so the thrown body
        // collides with nothing.
        foreach (Collider col in gSquadMate.myAnimator_Character.myHips.GetComponentsInChildren<Collider>(true))
        {
            col.enabled = false;
        }
        // World-space launch of (3, 15, 30), mostly forward and up, plus a spin of 280.
        gSquadMate.myAnimator.ApplyRagdollVelocity(Vector3.forward * 30f + Vector3.right * 3f + Vector3.up * 15f);
        gSquadMate.myAnimator.ApplyRagdollSpin(280f);
    }
    public void DestroyCeiling()
    {
        LinkedWalls[2].SetState(BoolOps.True);
        RubbleParticles.Play(true);
    }
    public void EnterDone()
    {
        myCollider.isTrigger = false;
    }
    /// <summary>
    /// Swaps the given corpus's block for CorpusWeak when weak, or back to its own CorpusBlocks
    /// entry, and sets invincibility and targeting to match. The health UI is then rebuilt so the
    /// change shows.
    /// </summary>
    public void WeakenCorpus(bool amWeak, int inCorpus)
    {
        if (amWeak)
        {
            EndInvincible();
        }
        else
        {
            MakeInvincible();
        }
        ConsiderForAttack = amWeak;
        MyCorpusTrack[inCorpus] = new Health_Manager.CorpusBlock(amWeak ? CorpusWeak : CorpusBlocks[inCorpus]);
        if (myHealthUI)
        {
            myHealthUI.InitCorpus();
            myHealthUI.FlashHit();
        }
    }
    public void FingersStart(int inHand)
    {
        SlamLocation(Hands[inHand].position, 0, 15f);
        // Replaces the list with foes within 100 units that are not dead.
        fingerTargets = Combat_Manager.ReturnAllTargetsInRange(this, 100f, Combat_Manager.TargetType.Foe).FindAll(delegate (Target_Object o) { return !o.AmDead(); });
        for (int i = 0; i < fingerTargets.Count; i++)
        {
            SniperFinger(fingerTargets[i]);
        }
    }
    private void SniperFinger(Target_Object inTarget)
    {
        // Spawns with a random facing, then moves exactly onto the target and starts a 20-frame
        // warning.
        Hazard_Area FingerMade = Instantiate(FingerHazard, inTarget.myTransform.position, Quaternion.LookRotation(randFacingVect()), myRoom.allObstacles.transform).GetComponent<Hazard_Area>();
        FingerMade.myTransform.position = inTarget.myTransform.position;
        FingerMade.WarningFrames = 20;
        FingerMade.BeginWarning();
    }
    public void FingersDefend()
    {
        // Re-entry guard: a second call while defending would spawn another set of blockers and
        // tentacles.
        if (amFingerDefending)
        {
            return;
        }
        currentOutletFingers.Clear();
        SlamLocation(Hands[0].position, 0, 15f);
        SlamLocation(Hands[1].position, 0, 0f);
        // Blocker i guards outlet 3 + i and is spawned only if that outlet is unplugged. A copy is
        // made under the template's parent and activated; the template itself is left as it is.
        for (int i = 0; i < FingerOutletBlockers.Length; i++)
        {
            if (!AllPowerOutlets[3 + i].AmPlugged())
            {
                currentOutletFingers.Add(Instantiate(FingerOutletBlockers[i], FingerOutletBlockers[i].transform.parent).GetComponent<Interactive_Target>());
                currentOutletFingers[currentOutletFingers.Count - 1].gameObject.SetActive(true);
            }
        }
        for (int i = 0; i < FingerHazardArea.Length; i++)
        {
            FingerHazardArea[i].BeginCluster();
        }
        // The side flames go live, and the warnings raised by EjectAllPower are turned off.
        for (int i = 0; i < SideFlameAreas.Length; i++)
        {
            SideFlameAreas[i].SetState(true);
        }
        for (int i = 0; i < SideFlameWarnings.Length; i++)
        {
            SideFlameWarnings[i].SetBool("ToggleMe", false);
        }
        // Works on a copy so each pick can be removed: six tentacles at six different spawn
        // points, each offset through Spawn_Manager.
        List<Spawn_Point> TentPoints = new List<Spawn_Point>(TentacleSpawn);
        for (int i = 0; i < 6; i++)
        {
            Spawn_Point spawnChoice = PriteVan.RandomElement(TentPoints);
            TentPoints.Remove(spawnChoice);
            Vector3 spawnVal = Spawn_Manager.ReturnSpawnLocation(spawnChoice.myPosition, 0f, 10, 0.01f, false, true);
            myTentacles.Add(Instantiate(LinkedTentacle, spawnVal, new Quaternion(), myRoom.allCharacters.transform).GetComponent<Automaton_Tentacle>());
        }
        amFingerDefending = true;
    }
    public void FingersDefend_Done()
    {
        if (!amFingerDefending)
        {
            return;
        }
        // Undoes FingersDefend: resets the finger hazards, stops the flames, signals the animator
        // and kills live tentacles. Null entries for destroyed tentacles are skipped.
        for (int i = 0; i < FingerHazardArea.Length; i++)
        {
            FingerHazardArea[i].ResetCluster();
        }
        for (int i = 0; i < SideFlameAreas.Length; i++)
        {
            SideFlameAreas[i].SetState(false);
        }
        myAnimator.myAnim.SetTrigger("FingersDone");
        amFingerDefending = false;
        for (int i = 0; i < myTentacles.Count; i++)
        {
            if (myTentacles[i] != null && !myTentacles[i].AmDead())
            {
                myTentacles[i].KillMe(KillSource.God);
            }
        }
        myTentacles.Clear();
    }
    public void LaserHit()
    {
        // Laser stun: opens the active corpus to damage, ends any finger defense, turns on the
        // weak camera and sends every non-player squadmate into combat against the boss.
        myAnimator.SetLayerAnimationFade("Lasered", 0.05f);
        Game_Manager.SlowMo(0.75f, 0.6f);
        Cam_Main.CamShake(25f);
        WeakenCorpus(true, Health_Manager.ReturnActiveCorpusIndex(this));
        FingersDefend_Done();
        CamArea_Weak.gameObject.SetActive(true);
        CamArea_Weak.SetOn(true);
        laserHasMe = true;
        LinkedLightning.SetActive(true);
        LinkedJeb.myAnimator.Play("Encourage", 0, 0.2f);
        SetState(StateList.Stun);
        List<Combatant_Base> squadSprites = Squad_Main.playerSquad.ReturnSquadmateSprites();
        foreach (Combatant_Base item in squadSprites)
        {
            if (!item.amPlayer)
            {
                if (item.myController.myAlertStatus != AI_Wakeup.AlertStatus.Combat)
                {
                    Controller_Base.SetAlertStatus(item.myController, AI_Wakeup.AlertStatus.Combat);
                }
                AI_Manager.SetKillTarget(item.myController, this);
            }
        }
    }
    public void EndLaser()
    {
        // Pulls every plug; at advancement 2 this also starts the finger phase.
        EjectAllPower();
        // Puts the active corpus back to its normal block and makes the boss invincible again.
        WeakenCorpus(false, Health_Manager.ReturnActiveCorpusIndex(this));
        CamArea_Weak.SetOn(false);
        laserHasMe = false;
    }
    public void EjectAllPower()
    {
        for (int i = 0; i < AllPowerOutlets.Length; i++)
        {
            AllPowerOutlets[i].DisconnectPlug();
        }
        // Only after the second lost corpus: the controller moves to FingerDefend and the side
        // flame warnings appear.
        if (myController.myType_Automaton.myAdvancement == 2)
        {
            myAnimator.myAnim.SetTrigger("StartFingerBlock");
            myController.myType_Automaton.SetPhase(Controller_GestaltFinal.GestaltPhases.FingerDefend);
            for (int i = 0; i < SideFlameWarnings.Length; i++)
            {
                SideFlameWarnings[i].gameObject.SetActive(true);
                SideFlameWarnings[i].SetBool("ToggleMe", true);
            }
        }
    }
    public void EndEvent()
    {
    }

    public void BlastFromRoom()
    {
        LinkedFork.BlastEffect.Play();
        Audio_Manager.PlaySound(LinkedFork.SoundEvents[2], myTransform.position, 2f);
        VoiceEvent(6);
    }

    public void BossEnd()
    {
        // Deactivates the boss, starts the fork's second phase and cutscene 3, and clears weapons
        // and decay before despawning.
        gameObject.SetActive(false);
        KillMe();
        LinkedFork.BlastEffect.Stop();
        LinkedFork.Phase_Gestalt2();
        MyActivateCutscenes[3].enabled = true;
        MyActivateCutscenes[3].gameObject.SetActive(true);
        myRoom.DespawnAllWeapons(null, false);
        Decay_Manager.ClearAll();
        DeSpawn();
    }
    public void CheckRespawnJebWeapons()
    {
        // Runs when either pool holds fewer than 5 items. It checks at most once per 15 * 60 = 900
        // scaled frames, and only while the fork's animator is in a READY-tagged state.
        if(myRoom.listMelee.Count < 5 || myRoom.listRanged.Count < 5)
        {
            if(ScaledTimerFrameReached(frame_LastSummon, 15 * 60))
            {
                if (LinkedFork.myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("READY"))
                {
                    bool summonedAny = false;
                    for (int i = 0; i < JebWeapons.Count; i++)
                    {
                        // A locker refills only if its pool is below 5 and the locker is both
                        // empty and closed.
                        var itemTarget = myRoom.listMelee;
                        if (i == 0)
                        {
                            itemTarget = myRoom.listRanged;
                        }
                        if (itemTarget.Count < 5)
                        {
                            if (!JebWeapons[i].LockerContainsItems() && !JebWeapons[i].ReturnLockerOpen())
                            {
                                JebWeapons[i].RespawnContents();
                                JebWeapons[i].OpenLockerInteractive();
                                summonedAny = true;
                            }
                        }
                    }
                    // Jeb speaks only if something was summoned and no narration is running.
                    if (summonedAny && !UI_Narration.ReturnNarrationRunning())
                    {
                        UI_Narration.NarrateLine(LinkedJeb.ReturnDude(), PriteVan.RandomElement(JebSummonLines), VoiceTypes.Attack, false);
                    }
                    // Resets even when nothing was summoned, so the next check waits another 900
                    // frames. It is not reset while the fork is not ready.
                    frame_LastSummon = Game_Manager.timeInSceneScaled;
                }
            }
        }
    }
}
