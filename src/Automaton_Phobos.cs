/*
 * Runs a multi-phase boss that teleports between fixed room points, protects itself with a shield
 * and swaps its health blocks, then cycles through telekinesis and summons, sword throws and
 * slams, skull barrages, dash hazards and a halo power-up. Init places the boss and builds its
 * Controller_Phobos. TookAHit counts damage toward teleport strikes, and LostACorpus puts the boss
 * into a hurt float whose end, EndHurtFloat, chooses the next phase from the remaining corpus
 * blocks. Most public methods are not called inside this class and serve as entry points for other
 * components. They share state such as myAdvancement (the difficulty scale), haloIsOn (which
 * hazard variant to use), newSwordHazard and swordExists (sword ownership) and frame_LastChatter
 * (one cooldown for all taunts). DisableCombat and ResetToCombatReady are the paired switches
 * between the invulnerable, shielded state and the fightable state.
 */
using UnityEngine;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;
using Cutscene;

/// <summary>
/// Overrides the Automaton_Base hooks for setup, per-frame updates, damage, corpus loss, death,
/// dodging and firing, and adds the phase-specific actions around them.
/// </summary>
public class Automaton_Phobos : Automaton_Base
{
    /// <summary>
    /// Each entry is switched on in Init, before the fight starts.
    /// </summary>
    public Toggleable_Main[] Dev_ToggleablesOn;
    [Space(20)]
    [Header("\t-----PHOBOS-----")]
    public Texture Icon_Narrate_2;
    /// <summary>
    /// Activated in Init and deactivated again in BossEnd.
    /// </summary>
    public GameObject[] MyBlockers;
    /// <summary>
    /// Activated once, on the first StartFight call only.
    /// </summary>
    public List<GameObject> FireWalls;
    /// <summary>
    /// Spawned at the departure spot of every teleport; TeleportFrom_ShieldOn is added when the
    /// shield is fully up, and TeleportTo marks the arrival.
    /// </summary>
    public GameObject TeleportFrom;
    public GameObject TeleportFrom_ShieldOn;
    public GameObject TeleportTo;
    public GameObject HazardFireWalls;

    [EventRef]
    public string AppearSFX;
    [EventRef]
    public string TeleportSFX;
    [EventRef]
    public string CorpusSFX;
    [EventRef]
    public string SwordLaserSFX;
    [EventRef]
    public string ShieldSFX;
    [EventRef]
    public string SummonSwordSFX;
    /// <summary>
    /// Mirrors whether EyeFire's object is active, so CheckDisableEyeFire toggles it only when the
    /// visibility test changes.
    /// </summary>
    private bool eyesOn = true;

    public List<Addon_LockerStorage> JebWeapons = new List<Addon_LockerStorage>();
    /// <summary>
    /// Used as a queue: HurtFloatRecharge spawns weapons from index 0 and removes them, at most
    /// three per call.
    /// </summary>
    public List<StatCard_Weapon> JebBonusWeapons = new List<StatCard_Weapon>();

    public SkinnedMeshRenderer SwordObject;
    public List<ParticleSystem> SwordEffects;
    public ParticleSystem[] BlackPopEffect;
    /// <summary>
    /// Index 1 becomes the melee weapon once WearHalo runs.
    /// </summary>
    public StatCard_Weapon[] SwordsThrown;

    public ParticleSystem BeginCastingEffect;
    public Animator Shield;

    public StatCard_Corpus CorpusStrong;
    public StatCard_Corpus CorpusFinal;
    public ParticleSystem CorpusLossEffect;

    public GameObject DashHazard;
    public GameObject DashHazardHalo;
    public GameObject DashPortalEffect;

    public GameObject PortalEffect;

    /// <summary>
    /// In both arrays, index 0 is the normal variant and index 1 is the variant used while haloIsOn
    /// is true.
    /// </summary>
    public GameObject[] SwordHazard_Spin;
    public GameObject[] SwordHazard_Slam;

    public GameObject SlashHazard;
    public ParticleSystem SlashWarnEffect;

    public GameObject GlitchCube;
    public ParticleSystem EyeFire;

    public Hazard_Telekinesis TelekineticHazard;
    [Space(10)]
    public StatCard_Explosion ForcePalm;

    public StatCard_Explosion AOE_Slam;
    public StatCard_Explosion AOE_Blast;
    public ParticleSystem AOE_Summon;

    public Effect_WeaponAutoShooter[] FireSkullLaunchers;

    [Space(10)]
    public StatCard_Character SummonSlugs;
    public List<Entrance_Base> SummonEntrances;

    public ParticleSystem RubbleParticles;

    [Space(10)]
    public List<GameObject> BodyTypes;
    public List<GameObject> BodyGlows;
    public Renderer Halo;
    public GameObject HaloGlow;

    public ParticleSystem HaloExplode;
    public Animator HaloTakeAnim;

    public Material SwordNewColor;
    /// <summary>
    /// WearHalo turns index 0 off and index 1 on.
    /// </summary>
    public Projector[] Projectors;

    /// <summary>
    /// Only one of these three camera areas is meant to be on at a time; the phase methods switch
    /// them in pairs.
    /// </summary>
    public Camera_Area CamArea_Default;
    public Camera_Area CamArea_Hover;
    public Camera_Area CamArea_Brag;

    public Cutscene_Instance StartCutscene;
    public Cutscene_Instance EndCutscene;

    public Material SkyboxMaterial;

    public Toggleable_Progressive_DissonanceFork LinkedFork;
    public Toggleable_Main LinkedGestaltToggleDebug;
    public GameObject LinkedLightning;

    public Animator LinkedLiftShield;
    public Char_Background LinkedJeb;
    public GameObject BonusWeaponEffect;
    public Room_Point SpawnWeaponsFrom;

    public GameObject EndSoulSucker;
    public GameObject BeginSoul;
    public ParticleSystem SuckEffect;

    [HideInInspector]
    public List<Char_Data> SlugsToSpawn = new List<Char_Data>();

    #region Speak Lines
    /// <summary>
    /// A random line is picked from these arrays only when 500 scaled frames have passed since
    /// frame_LastChatter, so different taunts never overlap.
    /// </summary>
    string[] speak_Ranged = new string[] { "Behold, all this POWER!", "I am greater than ever before!", "This is only a FRACTION of my power!", "My abilities are infinite!" };
    string[] speak_ChargeUp = new string[] { "Resist me...if you CAN!", "Are you prepared for this?!", "Here is but a taste!", "Allow me a demonstration!", "Here, this is for you!", "Are you ready?!" };
    string[] speak_TeleHurt = new string[] { "Do you see now?!", "You will not resist me!", "You will join me soon!", "Was that not entertaining?!", "How did you enjoy that?!" };
    #endregion

    #region Privates

    private bool ranInitial = false;

    [HideInInspector]
    public float damageTilVanish;
    private float damageTakenThisCorpus;
    private float frame_LastDodge;
    private bool jebSpokeWeaponLine;

    /// <summary>
    /// Time of the latest TeleportPoof, which TeleportAway uses as its cooldown start.
    /// </summary>
    private float frame_LastPort;

    /// <summary>
    /// Counts BeginTelekinesis calls; the first three each choose a different narration line, and
    /// later calls say nothing.
    /// </summary>
    private int summonWarn = 0;

    /// <summary>
    /// Tracks the last value given to SetShield; TeleportPoof reads it to decide whether to add the
    /// shield burst effect.
    /// </summary>
    private bool shieldOn;

    private float frame_LastSlug;
    private float frame_LastChatter;

    /// <summary>
    /// Ordered queue of victims: BeginTelestrike fills it and strikes the first entry, and each
    /// TeleEvent strikes and removes the next one.
    /// </summary>
    List<Target_Object> DudesToTelestrike = new List<Target_Object>();

    /// <summary>
    /// The live telekinesis hazard; AmTelekinetic is true only while this object exists.
    /// </summary>
    Hazard_Telekinesis currentTelekinesis;

    /// <summary>
    /// The single sword hazard currently tracked. CreateSwordHazard and ThrowSword overwrite it,
    /// and ReturnSword and EndSwordHazard destroy it.
    /// </summary>
    Hazard_FollowTarget newSwordHazard;
    [HideInInspector]
    public bool swordExists = false;

    /// <summary>
    /// Live foes captured at the start of a skull barrage; the coroutine assigns them to launchers
    /// in turn.
    /// </summary>
    List<Target_Object> barrageTargets;

    GameObject currentDashHazard;

    Hazard_Warning blastWarn;

    /// <summary>
    /// Charge-up particle instance from BlastWarn; it is stopped when the boss is hurt or
    /// teleports, so the warning does not linger.
    /// </summary>
    ParticleSystem ChargeUpWarn;

    /// <summary>
    /// The enum name is appended to "Teleport.Attack" to choose the animation state, so renaming a
    /// member changes which state plays.
    /// </summary>
    enum TeleStrikeTypes
    {
        First,
        Fast
    }

    Item_Held fakeThrownSword;
    #endregion

    [HideInInspector]
    public bool haloIsOn = false;
    #region Inits

    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);

        // The controller is created before anything else in Init reads myController, and
        // SetConnection links it back to this character.
        myController = Controller_Base.NewController<Controller_Phobos>();
        myController.SetConnection(this);

        myTransform.position = PhasePoints3[0].myPosition;
        myTransform.forward = PhasePoints3[0].ReturnForward();

        // SetShield(false) sets the animator flag; playing "Off" at normalized time 1 then jumps
        // straight to the end of the off state so no fade is shown.
        SetShield( false );
        Shield.Play( "Off", 0, 1 );

        // Summoned slugs join this squad, and SummonUpdate and SlugsComplete read its roster size.
        MySquad = Squad_Main.CreateSquad( myFaction, "HiveSlugSquad" );
        amTouchingFloor = true;
        myRigidbody.isKinematic = false;
        GlitchCube.SetActive(false);

        // The sword stays hidden until SummonSword sets swordExists and a later Sword_Enable shows
        // it.
        myAnimator.myAnim.SetBool("hasSword", false);
        Sword_Disable();

        CamArea_Default.SetOn(true);
        CamArea_Hover.SetOn(false);

        for (int i = 0; i < Dev_ToggleablesOn.Length; i++)
        {
            Dev_ToggleablesOn[i].SetState(true);
        }

        for (int i = 0; i < MyBlockers.Length; i++)
        {
            MyBlockers[i].SetActive(true);
        }

        RenderSettings.skybox = SkyboxMaterial;

        // The boss bar stays hidden until ResetToCombatReady adds it when fighting begins.
        if (DisplayBossHealth)
        {
            UI_Game.RemoveBoss( this );
        }
        // Allies ignore the boss as a target until StartFight calls ResetToCombatReady.
        ConsiderForAttack = false;
        LinkedFork.Phase_Phobos();

        RubbleParticles.Play();

        Career_Data.RefreshList[] rList = {
            Career_Data.RefreshList.CorpusByDifficulty,
            Career_Data.RefreshList.TacBar,
            Career_Data.RefreshList.Trauma
         };
        Career_Data.RefreshSquad( new List<Career_Data.RefreshList>( rList ), true );

        Audio_Manager.PlaySound(AppearSFX, myTransform.position, 1);

        // Path data is reset here and again in BossEnd.
        myRoom.ResetAllNodePaths();

        // The halo is hidden until WearHalo enables it.
        Halo.enabled = false;
        HaloGlow.SetActive(false);

        StartCutscene.gameObject.SetActive(true);
        StartCutscene.enabled = true;

        // Turns LinkedJeb's dummy to face the boss on the horizontal plane; StartFight later
        // restores its startFacing.
        if (LinkedJeb.myDummy)
        {
            LinkedJeb.myDummy.transform.forward = PriteVan.ReturnVectorNoY(myTransform.position - LinkedJeb.myDummy.transform.position);
            LinkedJeb.myAnimator?.Play("Idle", 0, 0.1f);
        }

        if (BeginSoul)
        {
            // The true argument lets GetComponentInChildren also find an Animator on an inactive
            // child before it is destroyed.
            Destroy(BeginSoul.GetComponentInChildren<Animator>(true));
        }
    }

    protected override void LateUpdateFunction()
    {
        base.LateUpdateFunction();
        // The eye check runs in the late pass, after base.LateUpdateFunction.
        CheckDisableEyeFire();
    }

    protected override void UpdateFunction()
    {
        base.UpdateFunction();
        // Summon batches are processed only while queued slugs remain.
        if (SlugsToSpawn.Count > 0)
        {
            SummonUpdate();
        }

        // Fall guard: a non-kinematic boss moving down faster than 100 and sitting more than 50
        // units below PhasePoints1[0] is stopped and teleported back to that point. For example,
        // at velocity.y -120 and 40 units below, nothing happens until it passes 50 below.
        if (!myRigidbody.isKinematic && myRigidbody.velocity.y < -100f && myTransform.position.y < (PhasePoints1[0].myPosition.y - 50f))
        {
            Debug.Log("Phobos SAFETY Velocity Reset: " + myRigidbody.velocity.y);
            myRigidbody.velocity = Vector3.zero;
            TeleportPoof(PhasePoints1[0].myPosition, -Vector3.forward);
        }
    }

    public void StartFight()
    {
        // The combat reset runs on every call; the facing, animation and fire-wall setup below
        // runs only the first time.
        ResetToCombatReady(true);
        GoIntangible();
        SlashWarnEffect.Stop();

        if (ranInitial)
        {
            return;
        }

        ranInitial = true;

        LinkedJeb.myDummy.transform.forward = LinkedJeb.startFacing;
        LinkedJeb.myAnimator?.Play("Encourage", 0, 0.1f);

        for (int i = 0; i < FireWalls.Count; i++)
        {
            FireWalls[i].SetActive(true);
        }
    }

    public void GoTangible()
    {
        SetBodyTypeOn(1);
        // The main module is a struct view over the particle system, so setting startColor through
        // the local variable still changes EyeFire.
        ParticleSystem.MainModule eyeMain = EyeFire.main;
        eyeMain.startColor = Color.red;
        StartGlitch();
    }

    private void CheckDisableEyeFire()
    {
        // The dot product above 0.2 means the head's flat forward points roughly along the
        // camera's view, so the face is turned away. The test toggles only when that result equals
        // eyesOn. Example: a dot of 0.5 while eyesOn is true hides the eyes; a later dot of 0.1
        // shows them again.
        if ((Vector3.Dot(Cam_Main.gameCam.myTransform.forward, PriteVan.ReturnVectorNoY(myAnimator.myHead.forward).normalized) > 0.2f) == eyesOn)
        {
            eyesOn = !eyesOn;
            EyeFire.gameObject.SetActive(eyesOn);
        }
    }

    public void GoIntangible()
    {
        // Body 2 with a red eye while the halo is worn, otherwise body 0 with a black eye.
        SetBodyTypeOn(haloIsOn ? 2 : 0);
        ParticleSystem.MainModule eyeMain = EyeFire.main;
        eyeMain.startColor = haloIsOn ? Color.red : Color.black;
        EndGlitch();
    }

    public void StartGlitch()
    {
        Audio_Manager.PlaySound("event:/Ambience/Glitchy Sounds", myTransform.position, 1f);
        GlitchCube.SetActive(true);
    }

    public void EndGlitch()
    {
        GlitchCube.SetActive(false);
    }

    public override float VoiceVolumeMult
    {
        get
        {
            return 1.5f;
        }
    }

    #endregion

    #region Core

    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        // Base processing runs first; zero or negative damage then does nothing more here.
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        if (inDmg <= 0)
        {
            return;
        }

        damageTilVanish += inDmg;
        damageTakenThisCorpus += inDmg;

        // Teleport reactions happen only while the controller is in MeleeChasing.
        if (myController.myType_Automaton.IsPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.MeleeChasing))
        {
            // Example: with MyHealth 250 the threshold is (250 - 50) / 2 = 100, so the strike
            // fires on the hit that takes the total past 100.
            if (damageTilVanish > ((MyHealth - 50f) / 2f))
            {
                // An attackable attacker becomes the target. If there is none and no target is
                // held, the closest target is used. Telestrike also copes with a null target by
                // staying at its own position.
                if (inAttacker && Combat_Manager.FactionIsAttackable(this, inAttacker))
                {
                    AI_Manager.SetKillTarget(myController, inAttacker);
                }
                else if (!myController.myKillTarget)
                {
                    AI_Manager.SetKillTarget(myController, Combat_Manager.ReturnClosestTarget(this, myTransform.position));
                }
                Telestrike(myController.myKillTarget, TeleStrikeTypes.First);
                damageTilVanish = 0;
            }
            else
            {
                // Below the threshold, a melee or unarmed hit while in the Base state has a 25%
                // chance to make the boss teleport away, limited to once per 120 frames.
                if (myState == StateList.Base)
                {
                    if (inSource == DamageSource.Melee || inSource == DamageSource.Unarmed)
                    {
                        if (PriteVan.RandomChance(0.25f))
                        {
                            TeleportAway(120);
                        }
                    }
                }
            }
        }

        // Hits from PlayerOne always pull the boss's aggro back to that player.
        if (myController.myKillTarget != inAttacker && inAttacker == Controller_Base.PlayerOne)
        {
            AI_Manager.SetKillTarget(myController, inAttacker);
        }
    }

    #endregion

    #region Corpus & Death

    public override void LostACorpus()
    {
        base.LostACorpus();
        damageTilVanish = 0;

        // myAdvancement is the difficulty counter used by dodges, summons, barrages, slashes and
        // teleports; it grows by one for each corpus block lost.
        myController.myType_Automaton.myAdvancement++;
        SetHurtFloat();
        // Each loss adds 0.075 to attack animation speed.
        myAnimator.myAnim.SetFloat("attackSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.075f);

        // Ranged armor moves toward 0.2 by at most 0.015 per loss; for example, 0.5 becomes 0.485.
        Armor_RangedMod = Mathf.MoveTowards(Armor_RangedMod, 0.2f, 0.015f);

        Instantiate(CorpusLossEffect, ReturnAimPoint_Default().position, CorpusLossEffect.transform.rotation);
        Cam_Main.CamShake(60);
        PlayVoice(VoiceTypes.Pain, 9999f, true, true);
        Audio_Manager.PlaySound(CorpusSFX, myTransform.position, 0.7f);

        LinkedJeb.myAnimator?.Play("Encourage", 0, 0.1f);

        // Any thrown sword is recalled as the boss enters the hurt float set up by SetHurtFloat.
        ReturnSword();
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        base.KillMe(inKiller, inSource);
        PlayVoice(VoiceTypes.Death, 9999f, true, true);

        // Brief slow motion on death.
        Game_Manager.SlowMo(0.1f, 0.2f, 0.75f);

        Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Phobos);
    }

    public override bool CanOnlyLoseCorpusToPlayer()
    {
        return (true);
    }

    #endregion

    #region Dodges

    public override void DecideLastMinuteDodge(Vector3 inDir)
    {
        if (myState != StateList.Base)
        {
            return;
        }

        // Cooldown of 120 - 20 × myAdvancement scaled frames: 120 at advancement 0, 60 at 3, 0 at
        // 6.
        if (!PriteVan.ScaledTimerFrameReached(frame_LastDodge, 120 - 20 * myController.myType_Automaton.myAdvancement))
        {
            return;
        }

        // The cross product of the incoming direction and the boss's forward is perpendicular to
        // both, so this dodges sideways, with the side picked at random.
        Vector3 goal = Vector3.Cross(inDir, myTransform.forward) * (PriteVan.RandomChance(0.5f) ? -1 : 1);
        goal.y = 0f;
        // Half the time the dodge also leans forward.
        if (PriteVan.RandomChance(0.5f))
        {
            goal += myTransform.forward;
        }
        // The animation angle comes from the unscaled direction; only the applied velocity is
        // scaled below.
        float moveAngle = myAnimator.ReturnMoveAngle(goal);

        // Speed is 80 + 10 × myAdvancement, capped at 120; for example, 100 at advancement 2 and
        // 120 from 4 on.
        goal = goal.normalized * Mathf.Min(120, 80 + 10 * myController.myType_Automaton.myAdvancement);
        ApplySuddenVelocityToCharacter(goal);

        myAnimator.myAnim.SetFloat("dodgeAngle", moveAngle);
        myAnimator.SetLayerAnimationFade("Dodge", 0.075f);
        PlayVoice(VoiceTypes.Grunt, 9999f);
        frame_LastDodge = Game_Manager.timeInSceneScaled;
    }

    #endregion

    #region AttackStuff

    public void SetHurtFloat()
    {
        // Puts the boss into a helpless drift: invincible and tangible, with physics on, no
        // gravity, no rotation limits and the collider off, floating slowly up and back while
        // stunned.
        MakeInvincible();
        GoTangible();
        myRigidbody.isKinematic = false;
        myRigidbody.useGravity = false;
        myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        myRigidbody.constraints = RigidbodyConstraints.None;
        myCollider.enabled = false;
        myRigidbody.velocity = Vector3.up * 1f + myTransform.forward * -1f;
        amTouchingFloor = false;
        ConsiderForAttack = false;
        myAnimator.SetLayerAnimationFade("Hurt", 0.05f);
        SetState(StateList.Stun);
        StartGlitch();

        // Stops any pending charge-up effect so it does not keep playing during the hurt float.
        if (ChargeUpWarn)
        {
            ChargeUpWarn.Stop();
        }
    }

    public void HurtFloatRecharge()
    {
        // Spawns up to three bonus weapons from the front of the list and stops early when the
        // list runs out; each gets one magazine and a random push and spin.
        for (int i = 0; i < 3; i++)
        {
            if (JebBonusWeapons.Count == 0)
            {
                break;
            }

            Item_Held spawnWep = Item_Held.CreateHeld(Catalog_Weapons.GenerateWeapon(JebBonusWeapons[0]), SpawnWeaponsFrom.Position + PriteVan.randVect(3), new Quaternion(), myRoom);
            Instantiate(BonusWeaponEffect, SpawnWeaponsFrom.Position + Vector3.down * 5f, Quaternion.LookRotation(Vector3.down), myRoom.allDebris).SetActive(true);
            spawnWep.GiveMags(1);
            spawnWep.myRigidbody.AddForce(PriteVan.randFacingVect() * 25, ForceMode.Impulse);
            spawnWep.myRigidbody.AddTorque(PriteVan.randVect(50f), ForceMode.Impulse);

            JebBonusWeapons.RemoveAt(0);
        }

        // LinkedJeb's call to arms is narrated only the first time.
        if (!jebSpokeWeaponLine)
        {
            UI_Narration.NarrateLine(LinkedJeb.ReturnDude(), "Quickly, arm yourselves!", VoiceTypes.Attack, false);
        }

        jebSpokeWeaponLine = true;
    }

    public void EndHurtFloat()
    {
        Instantiate(TeleportFrom, myTransform.position, Quaternion.LookRotation(Vector3.up));
        Instantiate(CorpusLossEffect, ReturnAimPoint_Default().position, CorpusLossEffect.transform.rotation);
        Audio_Manager.PlaySound(TeleportSFX, myTransform.position, 0.7f);
        // Restores the physics setup that SetHurtFloat changed and puts the collider back.
        myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        myRigidbody.isKinematic = true;
        myRigidbody.useGravity = true;
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        amTouchingFloor = false;
        myCollider.enabled = true;
        GoIntangible();
        EndGlitch();
        LinkedLightning.SetActive(true);

        // myUp is how many corpus blocks sit after the active one. Example: 8 blocks with active
        // index 3 gives 8 - 3 - 1 = 4, which starts BeginHalo. A value of 6 starts nothing; 2, 3
        // or 5 start telekinesis; any other value starts the dash sequence.
        int myUp = MyCorpusTrack.Length - Health_Manager.ReturnActiveCorpusIndex(MyCorpusTrack) - 1;
        if (myUp != 6)
        {
            if (myUp == 4)
            {
                BeginHalo();
            }
            else if (myUp == 2 || myUp == 3 || myUp == 5)
            {
                BeginTelekinesis();
            }
            else
            {
                (myController as Controller_Phobos).BeginDashAttackSequence();
            }
        }
    }

    public void TeleportPoof(Vector3 inJumpSpot, Vector3 inNewFacing)
    {
        // Every teleport refreshes the cooldown that TeleportAway checks.
        frame_LastPort = Game_Manager.timeInSceneScaled;
        // The travel direction is taken before the move so both the departure and arrival effects
        // point the same way.
        Vector3 origForward = inJumpSpot - myTransform.position;
        Instantiate(TeleportFrom, myTransform.position, Quaternion.LookRotation(origForward));

        // The shield burst is added only when the shield is on and not mid-transition on animator
        // layer 0.
        if (shieldOn && !Shield.IsInTransition(0))
        {
            Instantiate(TeleportFrom_ShieldOn, ReturnAimPoint_Default().position, Quaternion.LookRotation(-Cam_Main.gameCam.myTransform.forward, Vector3.up));
        }

        myTransform.position = inJumpSpot;
        myTransform.forward = inNewFacing;
        myAnimator.SetFacingGoal(inNewFacing);
        // Clears any leftover velocity so the boss does not slide after arriving.
        ApplySuddenVelocityToCharacter(Vector3.zero);

        Instantiate( TeleportTo, myTransform.position, Quaternion.LookRotation( origForward ) );
        Cam_Main.CamShake( 10 );
        Audio_Manager.PlaySound(TeleportSFX, myTransform.position, 0.7f);

        if (ChargeUpWarn)
        {
            ChargeUpWarn.Stop();
        }

        // Every teleport recalls a thrown sword and re-shows the held one if the boss owns it.
        ReturnSword();
    }

    public bool TeleportAway(int inMinFrames)
    {
        // Returns false without moving if fewer than inMinFrames have passed since the last
        // teleport.
        if (PriteVan.ScaledTimerFrameNotReached(frame_LastPort, inMinFrames))
        {
            return false;
        }

        myWaypoints.Clear();
        myControllerDirection = Vector3.zero;

        // The random range starts at 1, so PhasePoints1[0], the fixed anchor other methods use, is
        // never chosen here.
        Room_Point nextPoint = PhasePoints1[PriteVan.randNum(1, PhasePoints1.Count - 1)];
        TeleportPoof( nextPoint.myPosition, nextPoint.ReturnForward());

        // After any advancement, the controller is told to shoot soon after arriving, unless a
        // count is already pending: ceil(myAdvancement / 2), so 1 at advancement 1 and 2 at
        // advancement 3.
        if (myController.myType_Automaton.myAdvancement > 0 && (myController as Controller_Phobos).shootImmediately == 0)
        {
            (myController as Controller_Phobos).shootImmediately = Mathf.CeilToInt(myController.myType_Automaton.myAdvancement / 2f);
        }
        return true;
    }

    #endregion

    #region Summon

    public void BeginSummon()
    {
        // Example: advancement 3 queues 2 + 6 = 8 slugs.
        int slugCount = 2 + (myController.myType_Automaton.myAdvancement * 2);
        Debug.Log("Phobohs Ghost Summon: " + slugCount);
        for (int i = 0; i < slugCount; i++)
        {
            SlugsToSpawn.Add(Char_Data.CreateCharacter(SummonSlugs));
        }
        // Resetting the timer makes the first batch wait the full 120 frames in SummonUpdate.
        frame_LastSlug = Game_Manager.timeInSceneScaled;
    }

    public void SetShield(bool amOn)
    {
        // The shield object is kept active in both states; the "active" animator flag shows or
        // hides it.
        Shield.gameObject.SetActive(true);
        Shield.SetBool("active", amOn);
        shieldOn = amOn;
        Audio_Manager.PlaySound(ShieldSFX, myTransform.position, 1f);

        // While shielded, the hit parts and the main collider are disabled so nothing can hit the
        // boss.
        for (int i = 0; i < myHitableParts.Count; i++)
        {
            myHitableParts[i].myCollider.enabled = !amOn;
        }
        myCollider.enabled = !amOn;

        if (amOn)
        {
            // Raising the shield releases every attacker currently claiming this target.
            AI_TargetClaimer.ClearMyAttackers(this);
        }
    }

    public void SummonUpdate()
    {
        // A batch spawns only when 120 frames have passed, fewer than 2 squad members are alive,
        // and a 1% roll scaled by timeScaled succeeds in this update.
        if (!PriteVan.ScaledTimerFrameReached(frame_LastSlug, 120) || MySquad.myRoster.Count >= 2 || !PriteVan.RandomChance(0.01f * Game_Manager.timeScaled))
        {
            return;
        }

        // Batch size is myAdvancement clamped to 2..3, so 2 at advancement 0 and 3 from
        // advancement 3 on; it ends early when the queue empties.
        for (int i = Mathf.Clamp(myController.myType_Automaton.myAdvancement, 2, 3); SlugsToSpawn.Count > 0 && i > 0; i--)
        {
            MySquad.AddMember(SlugsToSpawn[0]);
            // Each slug joins the squad before it spawns at a random entrance, and it starts in
            // combat alert.
            Controller_Base.SetAlertStatus(Spawn_Manager.SpawnCharacterToEntrance( SlugsToSpawn[0], PriteVan.RandomElement(SummonEntrances), Controller_Base.ControllerType.NPC ).myController, AI_Wakeup.AlertStatus.Combat);
            SlugsToSpawn.RemoveAt(0);
        }
        frame_LastSlug = Game_Manager.timeInSceneScaled;
        AI_TargetClaimer.ClearMyAttackers(this);
    }

    public void EndSummon()
    {
        EndSwordHazard();
        LinkedJeb.myAnimator?.Play("FloatDone", 0, 0.1f);
        CamArea_Default.SetOn(true);
        CamArea_Hover.SetOn(false);
    }

    public void SlamWarn()
    {
        // Shares frame_LastChatter with the other taunts, so at most one line plays per 500
        // frames.
        if (PriteVan.ScaledTimerFrameReached(frame_LastChatter, 500))
        {
            SpeakLine(PriteVan.RandomElement(speak_ChargeUp));
            frame_LastChatter = Game_Manager.timeInSceneScaled;
        }
    }

    public void SlashBeamWarn()
    {
        // The slash warning stays on until CreateSlashHazard, Sword_Disable or StartFight stops
        // it.
        SlashWarnEffect.Play();
        if (PriteVan.ScaledTimerFrameReached(frame_LastChatter, 500))
        {
            SpeakLine(PriteVan.RandomElement(speak_Ranged));
            frame_LastChatter = Game_Manager.timeInSceneScaled;
        }
    }

    public void FireWarn(float inWarnTime)
    {
        Instantiate(BeginCastingEffect, ReturnAimPoint_Default().position, Quaternion.LookRotation(Vector3.up), ReturnAimPoint_Default());
        // Live players within 300 are preferred; if none exist, any live foe in range is used, and
        // with no candidates the method returns before setting a target or taunting.
        List<Target_Object> possibleTargets = Combat_Manager.ReturnAllTargetsInRange(this, 300, Combat_Manager.TargetType.Foe).FindAll(o => o.amPlayer && !o.AmDead());
        if (possibleTargets.Count == 0)
        {
            possibleTargets = Combat_Manager.ReturnAllTargetsInRange(this, 300, Combat_Manager.TargetType.Foe).FindAll(o => !o.AmDead());
        }
        if (possibleTargets.Count == 0)
        {
            return;
        }
        AI_Manager.SetKillTarget(myController, PriteVan.RandomElement(possibleTargets));

        // The aim indicator rate is 1.5 / inWarnTime, so a 0.75 warning gives 2. The guard keeps a
        // zero warning from dividing by zero.
        if (inWarnTime > 0)
        {
            Interface_SniperAim.NewSniper_Aim(this, myController.myKillTarget, 1.5f / inWarnTime, false);
        }

        if (PriteVan.ScaledTimerFrameReached(frame_LastChatter, 500))
        {
            SpeakLine(PriteVan.RandomElement(speak_Ranged));
            frame_LastChatter = Game_Manager.timeInSceneScaled;
        }
    }

    public override void FireRound(Weapon_Simulated inWeapon)
    {
        FireRound(inWeapon, myController.myKillTarget != null ? myController.myKillTarget : null);
    }

    public override void FireRound(Weapon_Simulated inWeapon, Target_Object inHeatseak)
    {
        // Aims from the weapon's first ranged point at the target's position, or at a point 20
        // units ahead of the boss when there is no target.
        inWeapon.FireRound(true, inHeatseak, (inHeatseak ? inHeatseak.myTransform.position : (myTransform.position + myTransform.forward * 20f)) - inWeapon.RangedPoints[0].position, inWeapon.RangedPoints[0].position, 0, myRoom, true, true);
    }

    public override void FireSniperShot(Target_Object inTarget, Vector3 inLocation, bool amHeatseek)
    {
    }

    public void SkullBurst(Weapon_Simulated inWeapon)
    {
        // Weapons_Gun[2] fires one flare, then one round at every live foe within 300.
        List<Target_Object> allTargs = Combat_Manager.ReturnAllTargetsInRange(this, 300, Combat_Manager.TargetType.Foe).FindAll(o => !o.AmDead());

        Weapons_Gun[2].ShootFlare();
        for (int i = 0; i < allTargs.Count; i++)
        {
            FireRound(Weapons_Gun[2], allTargs[i]);
        }
    }
    #endregion

    #region Phase1_Debug
    public bool AmTelekinetic()
    {
        // A destroyed telekinesis hazard converts to false here through Unity's object truth test.
        return currentTelekinesis;
    }

    public void BeginTelekinesis()
    {
        // The boss moves to PhasePoints2[0], becomes shielded and untouchable, and switches to the
        // Telekinesis phase.
        TeleportPoof(PhasePoints2[0].myPosition, PhasePoints2[0].ReturnForward());
        myAnimator.SetFacingGoal(myTransform.forward);
        DisableCombat();
        Instantiate( PortalEffect, PhasePoints2[0].myPosition, Quaternion.LookRotation( Vector3.up ), myRoom.allDebris );
        myController.myType_Automaton.SetPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.Telekinesis);
        SetShield(true);
        LinkedJeb.myAnimator?.Play("Float", 0, 0.2f);

        // A fresh copy of the template hazard is made under the template's parent each time; its
        // end callback leads into the summon phase.
        currentTelekinesis = Instantiate(TelekineticHazard, TelekineticHazard.transform.parent);
        currentTelekinesis.gameObject.SetActive(true);
        currentTelekinesis.AttachFlingMethod(TelekinesisFire);
        currentTelekinesis.AttachEndMethod(TelekinesisEnd);

        CamArea_Default.SetOn(false);
        CamArea_Hover.SetOn(true);
        PlayVoice(VoiceTypes.Cheer, 9999f, true, true);
        if (summonWarn == 0)
        {
            UI_Narration.NarrateLine( this, "Can you feel the raw energy of <color=white>The Other Place</color>?! It is unmatched! Let me show you!", VoiceTypes.Laugh, true );
        }
        else if (summonWarn == 1)
        {
            UI_Narration.NarrateLine( this, "Project Gestalt is ready for my second coming! A shame you won't survive long enough to witness my ascension.", VoiceTypes.Angry, true);
        }
        else if (summonWarn == 2)
        {
            UI_Narration.NarrateLine( this, "My ascension dawns! Come, mortals! Witness the <i>TRUE POWER of <color=white>The Other Place!</color></i>", VoiceTypes.Cheer, true );
        }
        summonWarn++;
    }

    public void TelekinesisFire(Vector3 inFlingFrom)
    {
    }

    public void TelekinesisEnd()
    {
        BeginSummon();
        CamArea_Default.SetOn(false);
        CamArea_Hover.SetOn(true);
    }

    public bool ReturnHaveSword() {
        // Sword ownership is read from whether the sword renderer is enabled.
        return SwordObject.enabled;
    }

    public void BeginSwordHazard()
    {
        myAnimator.SetLayerAnimationFade("Summon_Sword", 0.1f);
        SetState(StateList.Stun);
    }

    public void CreateSwordHazard()
    {
        Sword_Disable();
        // The slam hazard, chosen by halo state, is spawned at PhasePoints1[0] and linked to this
        // character; newSwordHazard keeps a reference so EndSwordHazard or ReturnSword can remove
        // it.
        newSwordHazard = Hazard_FollowTarget.AttachFollower( Instantiate( SwordHazard_Slam[haloIsOn ? 1 : 0], PhasePoints1[0].Position, default, myRoom.allObstacles.transform ), this, Vector3.back );
        PlayVoice(VoiceTypes.BigAttack, 9999f, true, true);
    }

    public void EndSwordHazard()
    {
        // Does nothing when no sword hazard is tracked.
        if (!newSwordHazard)
        {
            return;
        }

        // Shows the held sword again only if swordExists, then plays a teleport effect where the
        // hazard was before destroying it.
        Sword_Enable();
        Instantiate(TeleportFrom, newSwordHazard.myTransform.position + Vector3.up, Quaternion.LookRotation(Position - newSwordHazard.myTransform.position));
        Audio_Manager.PlaySound(TeleportSFX, newSwordHazard.myTransform.position, 0.7f);
        Destroy(newSwordHazard.gameObject);
        Destroy(newSwordHazard.gameObject);
    }

    public void SummonSword()
    {
        TeleportPoof(PhasePoints1[0].myPosition, -Vector3.forward);
        myAnimator.SetFacingGoal(-Vector3.forward);
        myAnimator.SetLayerAnimation("SummonSword");
        Audio_Manager.PlaySound(SummonSwordSFX, 1.5f);
        DisableCombat();
        myController.myType_Automaton.SetPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.Waiting);
        CamArea_Brag.SetOn(true);
        Sword_Disable();
        // The sword now counts as owned but stays hidden; Sword_Enable shows it later.
        swordExists = true;
        myAnimator.myAnim.SetBool("swordExists", true);
    }

    public void GiveSword()
    {
    }

    public void Narrate_Sword()
    {
        BlackPopEffect[0].Play();
        UI_Narration.NarrateLine(this, "Behold! The weapons of <color=white>The Employers</color>, at my very fingertips!", VoiceTypes.Cheer, true);
    }

    public void SwordPop()
    {
        BlackPopEffect[1].Play();
    }

    public void EndSwordSummon()
    {
        Instantiate(TeleportFrom_ShieldOn, myTransform.position, Quaternion.LookRotation(Vector3.up));
        Instantiate(TeleportFrom, myTransform.position, Quaternion.LookRotation(Vector3.up));
        Audio_Manager.PlaySound(TeleportSFX, myTransform.position, 0.7f);
        // The boss is parked 500 units up, out of play, before the dash sequence begins.
        myTransform.position = (Vector3.up * 500f);
        (myController as Controller_Phobos).BeginDashAttackSequence();
        CamArea_Brag.SetOn(false);
        LinkedLightning.SetActive(true);
    }

    void Sword_Enable()
    {
        // Without a summoned sword this does nothing, so the teleport and corpus-loss calls to
        // ReturnSword show nothing early in the fight.
        if (!swordExists)
        {
            return;
        }
        myAnimator.myAnim.SetFloat("idleState", 1f);
        myAnimator.myAnim.SetBool("hasSword", true);
        SwordObject.enabled = true;
        for (int i = 0; i < SwordEffects.Count; i++)
        {
            SwordEffects[i].Play();
        }
    }

    void Sword_Disable()
    {
        // Always hides the sword and stops its effects and the slash warning, even if no sword was
        // summoned.
        myAnimator.myAnim.SetFloat("idleState", 0f);
        SwordObject.enabled = false;
        for (int i = 0; i < SwordEffects.Count; i++)
        {
            SwordEffects[i].Stop();
        }
        SlashWarnEffect.Stop();
    }
    #endregion

    #region Phase2_Debug

    public void HideMeInFloor()
    {
        // The assignment moves myPosition 500 units down and passes that same value as the
        // teleport spot, hiding the boss under the floor.
        TeleportPoof( myPosition = myPosition + (Vector3.down * 500), -Vector3.forward );
        DisableCombat();
        myAnimator.SetLayerAnimation( "Hiding" );
    }

    public void BeginSkullBarrage()
    {
        HideMeInFloor();
        myController.myType_Automaton.SetPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.Waiting);
        // Targets are live foes within 100 of PhasePoints1[0]; with none, the barrage ends at once
        // and skips the coroutine.
        barrageTargets = Combat_Manager.ReturnAllTargetsInRange(this, PhasePoints1[0].myPosition, myRoom, 100, Combat_Manager.TargetType.Foe).FindAll(o => !o.AmDead());
        if (barrageTargets.Count == 0)
        {
            Debug.Log("No skull barrage targets! Ending now.");
            EndSkullBarrage();
            return;
        }
        StartCoroutine(SkullBarrage());
    }

    IEnumerator SkullBarrage()
    {
        yield return new WaitForSeconds(0.5f);

        int t = 0;
        // Delay between launchers is 0.75 - 0.1 × myAdvancement seconds; for example, 0.55 at
        // advancement 2.
        float waitFactor = 0.75f - (myController.myType_Automaton.myAdvancement * 0.1f);
        for (int i = 0; i < FireSkullLaunchers.Length; i++)
        {
            // Targets are assigned round-robin: 5 launchers and 3 targets give targets 0, 1, 2, 0,
            // 1.
            FireSkullLaunchers[i].OutsideHeatseekTargetAssign = barrageTargets[t];
            t++;
            if (t >= barrageTargets.Count)
            {
                t = 0;
            }
            FireSkullLaunchers[i].FireMe();
            yield return new WaitForSeconds(1f * waitFactor);
        }

        // A 3.5-second pause lets the last skulls land before the boss returns.
        yield return new WaitForSeconds(3.5f);
        EndSkullBarrage();

        yield return true;
    }

    private void EndSkullBarrage()
    {
        barrageTargets.Clear();
        // The melee chase and teleport strikes resume only if the phase is still Waiting, so a
        // phase change during the barrage is not overridden.
        if (myController.myType_Automaton.IsPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.Waiting))
        {
            (myController as Controller_Phobos).BeginMeleeChase();
            BeginTelestrike();
        }
    }

    public void BeginDashAttacks()
    {
        HideMeInFloor();
    }

    public void CreateDashHazard()
    {
        // Only one dash hazard exists at a time; a previous one is destroyed first.
        if (currentDashHazard)
        {
            Destroy(currentDashHazard);
        }

        // Players within 100 of the center are preferred; otherwise any foe within 999 is chosen.
        List<Target_Object> possibleTargets = Combat_Manager.ReturnAllTargetsInRange(this, PhasePoints1[0].myPosition, 100, Combat_Manager.TargetType.Foe).FindAll(o => o.amPlayer);
        Target_Object myDashTarget = possibleTargets.Count > 0 ? PriteVan.RandomElement(possibleTargets) : Combat_Manager.ReturnAnyTarget(this, myTransform.position, 999f, Combat_Manager.TargetType.Foe);

        Vector3 dir = PriteVan.randFacingVect();
        // The hazard starts 15 units behind the target along a random flat direction and faces the
        // target. With no target it is centered on PhasePoints1[0].
        Vector3 origin = (myDashTarget ? myDashTarget.myTransform.position : PhasePoints1[0].myPosition) - dir * 15f;

        currentDashHazard = Instantiate( haloIsOn ? DashHazardHalo : DashHazard, origin, Quaternion.LookRotation( dir ), myRoom.allObstacles.transform );

        Instantiate( DashPortalEffect, origin, Quaternion.LookRotation( dir ), myRoom.allDebris );

        Game_Manager.SlowMo( 0.7f, 0.7f );
        Cam_Main.CamShake( 10 );
    }

    public void EndDashAttacks()
    {
        if (currentDashHazard)
        {
            Destroy(currentDashHazard);
        }
    }

    public void CreateSlashHazard()
    {
        // Slash count is myAdvancement / 2 in integer division, clamped to 1..3: 1 up to
        // advancement 3, 2 at 4 or 5, and 3 from 6.
        int index = Mathf.Clamp(myController.myType_Automaton.myAdvancement / 2, 1, 3);
        Vector3 left = myTransform.forward - myTransform.right;
        Vector3 right = myTransform.forward + myTransform.right;
        for (int i = 1; i <= index; i++)
        {
            // The factors spread the slashes in a fan. With 3 slashes the directions are forward +
            // ⅔ left, forward + ⅔ forward, and forward + ⅔ right; a single slash goes straight
            // ahead.
            float leftFactor = (index - i) / 3f;
            float rightFactor = (i - 1) / 3f;
            Vector3 plusVect = (myTransform.forward + left * leftFactor + right * rightFactor);
            plusVect.y = 0;
            // Each slash spawns 2 × its unnormalized direction from the boss, so the side slashes
            // start slightly farther out.
            Instantiate( SlashHazard, myTransform.position + plusVect * 2f, Quaternion.LookRotation( plusVect ), myRoom.allObstacles.transform );
        }

        Audio_Manager.PlaySound(SwordLaserSFX, myTransform.position, 1f);
        SlashWarnEffect.Stop();
    }

    public void BeginTelestrike()
    {
        // Makes the boss fightable, grounded and in Base state before the chain of teleport
        // strikes starts.
        amTouchingFloor = true;
        ConsiderForAttack = false;
        SetState( StateList.Base );
        ResetToCombatReady(true);
        DudesToTelestrike.Clear();
        // Every foe within 999 of the center is shuffled randomly, then sorted so players come
        // first.
        DudesToTelestrike.AddRange( Combat_Manager.ReturnAllTargetsInRange( this, PhasePoints1[0].myPosition, 999f, Combat_Manager.TargetType.Foe ) );
        DudesToTelestrike.Sort( Combat_Manager.RandomSort );
        DudesToTelestrike.Sort( Combat_Manager.PlayerFirstSort );
        // The first strike uses the First type with slow motion; TeleEvent handles each of the
        // rest.
        Telestrike(DudesToTelestrike[0], TeleStrikeTypes.First);
        DudesToTelestrike.RemoveAt(0);
    }

    public void TeleEvent()
    {
        // When the queue is empty the chain ends and the boss returns to combat-ready.
        if (DudesToTelestrike.Count == 0)
        {
            ResetToCombatReady(true);
            return;
        }
        Telestrike(DudesToTelestrike[0], TeleStrikeTypes.Fast);
        DudesToTelestrike.RemoveAt(0);
        Cam_Main.CamShake(10f);
    }

    void Telestrike(Target_Object inTarget, TeleStrikeTypes inType)
    {
        if (inTarget)
        {
            Pathfind_Main.ClearWaypoints( inTarget );
        }
        // With no target, it falls back to its own position and keeps its current facing.
        Vector3 newPos = inTarget ? inTarget.lastStandPos : myTransform.position;

        // A grounded target's landing spot is pushed 2 units ahead along its movement direction.
        if (inTarget && inTarget.amTouchingFloor)
        {
            newPos += inTarget.myRigidbody.velocity.normalized * 2;
        }

        // The spot is adjusted into a valid spawn location near the chosen point.
        newPos = Spawn_Manager.ReturnSpawnLocation(newPos, 2.5f, 50, 0.01f, true, true);

        Pathfind_Main.ClearWaypoints(this);

        // The boss faces the target after teleporting; without a target it keeps its current
        // forward.
        TeleportPoof(newPos, inTarget ? inTarget.myTransform.position - newPos : myTransform.forward);
        Instantiate( PortalEffect, newPos, Quaternion.LookRotation( Vector3.up ), myRoom.allDebris );
        myAnimator.SetLayerAnimation( "Teleport.Attack" + inType );
        SetState( StateList.Melee );

        if (inType == TeleStrikeTypes.First)
        {
            Game_Manager.SlowMo( 0.3f, 0.5f, 0.9f );
        }


        // The target gets a chance to dodge along the boss's facing, and the boss takes on the
        // target's velocity to stay with it.
        if (inTarget)
        {
            myAnimator.SetFacingGoal(myTransform.forward);
            AI_Manager.SetKillTarget(myController, inTarget);
            inTarget.DecideLastMinuteDodge( myTransform.forward );
            ApplySuddenVelocityToCharacter(inTarget.myRigidbody.velocity);
        }
        PlayVoice(VoiceTypes.BigAttack, 9999f, true, true);
    }

    public void TeleStrikeHit()
    {
        myMeleeTarget = myController.myKillTarget;
        // The kill target becomes the melee target and is checked again before the hit test.
        Combat_Manager.ReconfirmMeleeTarget( this, false, 2 );

        if (myMeleeTarget && Combat_Manager.HitContact(this, myMeleeTarget, 1f, DamageSource.Unarmed, Weapons_H2H[2].myStats, Combat_Manager.H2H_HitTypes.Default, Combat_Manager.H2H_SwingTypes.Default))
        {
            myMeleeTarget.ApplyKnockbackHit(40f, 40f, 20f, myTransform.forward, PriteVan.RandomElement(myMeleeTarget.ReturnHitableParts()), Vector3.up * 0.5f + myTransform.forward * 3f);
            // Disarms hand 1 if it holds an item, otherwise hand 0, and throws the dropped item
            // along the boss's facing.
            Item_Held disarm = myMeleeTarget.myType_Combatant.DisarmMe(myMeleeTarget.AmHoldItem(1) ? 1 : 0, myTransform.forward, true, this);
            if (disarm)
            {
                disarm.myRigidbody.AddForce(myTransform.forward * 20, ForceMode.VelocityChange);
            }

            if (PriteVan.ScaledTimerFrameReached(frame_LastChatter, 500))
            {
                SpeakLine(PriteVan.RandomElement(speak_TeleHurt));
                frame_LastChatter = Game_Manager.timeInSceneScaled;
            }
        }

        // The force-palm sound and effect play whether or not the hit connected.
        Audio_Manager.PlaySound(ForcePalm.ExplosionSound, myTransform.position, 1f);
        Instantiate( ForcePalm.ExplosionEffect, Weapons_H2H[2].MeleePoints[1].position, myTransform.rotation, myRoom.allDebris );
        PlayVoice(VoiceTypes.Attack, 9999f, true, true);
    }

    public void ResetToCombatReady(bool noShieldAnim)
    {
        EndInvincible();
        ConsiderForAttack = true;
        AttractEnemyAttention(true);
        myRigidbody.isKinematic = false;
        amTouchingFloor = true;

        // Unbroken corpus blocks are rebuilt from their CorpusBlocks templates, undoing
        // DisableCombat's swap to CorpusStrong; broken blocks keep their broken state.
        for (int i = 0; i < MyCorpusTrack.Length; i++)
        {
            if (!MyCorpusTrack[i].amBroken)
            {
                MyCorpusTrack[i] = new Health_Manager.CorpusBlock(CorpusBlocks[i]);
            }
        }

        // The boss bar is added if none exists, otherwise its corpus display is rebuilt for the
        // restored blocks.
        if (!myHealthUI)
        {
            if (DisplayBossHealth)
            {
                UI_Game.AddBoss( this );
            }
        }
        else
        {
            // Reached only when the health UI already exists.
            myHealthUI.InitCorpus();
        }
        SetShield(false);
        // Snaps the shield straight to its off state instead of animating the drop.
        if (noShieldAnim)
        {
            Shield.Play("Off", 0, 1);
        }
    }

    public void DisableCombat()
    {
        // Puts the boss into its untouchable state: invincible, ignored by attackers, kinematic,
        // stunned and shielded.
        MakeInvincible();
        ConsiderForAttack = false;
        AI_TargetClaimer.ClearMyAttackers(this);
        amTouchingFloor = false;
        myRigidbody.isKinematic = true;
        SetState( StateList.Stun );

        // Unbroken blocks become CorpusStrong while combat is off; ResetToCombatReady restores
        // them.
        for (int i = 0; i < MyCorpusTrack.Length; i++)
        {
            if (!MyCorpusTrack[i].amBroken)
            {
                MyCorpusTrack[i] = new Health_Manager.CorpusBlock( CorpusStrong );
            }
        }

        if ( DisplayBossHealth)
        {
            UI_Game.RemoveBoss( this );
        }

        SetShield(true);
    }

    public bool SlugsComplete()
    {
        // True once the squad roster is down to 4 or fewer.
        return MySquad.myRoster.Count <= 4;
    }

    public void BlastWarn()
    {
        if (PriteVan.ScaledTimerFrameReached(frame_LastChatter, 500))
        {
            SpeakLine(PriteVan.RandomElement(speak_ChargeUp));
            frame_LastChatter = Game_Manager.timeInSceneScaled;
        }
        // The warning is parented to the boss so it follows it; TeleportPoof and SetHurtFloat stop
        // it.
        ChargeUpWarn = Instantiate( AOE_Summon, myTransform.position, Quaternion.LookRotation( Vector3.up ), myTransform ).GetComponent<ParticleSystem>();
    }

    public void AttackDodgeWarn()
    {
        // Tells nearby AI within 5 units of the boss to dodge.
        Hazard_DodgeAI.HandleGroupDodgePoint(myTransform.position, myRoom, 5f);
    }

    public void BlastEvent()
    {
        Bullet_Main.CreateAOE(myTransform.position, Vector3.up, AOE_Blast, myRoom, this, false, true);
    }

    public void SlamDownEvent()
    {
        Bullet_Main.CreateAOE(myTransform.position, Vector3.up, AOE_Slam, myRoom, this, false, true);
        // Falls back to the closest target when none is held.
        if (!myController.myKillTarget)
        {
            AI_Manager.SetKillTarget(myController, Combat_Manager.ReturnClosestTarget(this, myTransform.position));
        }
        if (myController.myKillTarget)
        {
            myTransform.forward = myController.myKillTarget.myTransform.position - myTransform.position;
            myAnimator.SetFacingGoal(myTransform.forward);
            // Lunges at the target with a velocity of 20 × the offset; a target 3 units away gives
            // speed 60.
            ApplySuddenVelocityToCharacter((myController.myKillTarget.myTransform.position - myTransform.position) * 20f);
            SetState(StateList.Melee);
            myAnimator.SetLayerAnimationFade("Combat.Unarmed1", 0.1f);
            Pathfind_Main.ClearWaypoints(this);
        }
    }

    public void ThrowSword()
    {
        Sword_Disable();
        // The boss stays unbreakable while the sword is thrown, until ReturnSword ends it.
        MakeUnbreakable();
        // Aims at the living PlayerOne's position plus its velocity, which leads a moving player;
        // otherwise it throws straight ahead.
        Vector3 dir = (Controller_Base.PlayerOne && !Controller_Base.PlayerOne.AmDead()) ? (Controller_Base.PlayerOne.Position - Position + Controller_Base.PlayerOne.myRigidbody.velocity).normalized : myTransform.forward;
        newSwordHazard = Hazard_FollowTarget.AttachFollower(Instantiate( SwordHazard_Spin[haloIsOn ? 1 : 0], myTransform.position, default, myRoom.allObstacles.transform ), this, dir);
        PlayVoice(VoiceTypes.BigAttack, 9999f, true, true);
    }

    public void ReturnSword()
    {
        // Unbreakable is ended even when no sword hazard exists.
        Sword_Enable();
        EndUnbreakable();
        if (!newSwordHazard)
        {
            return;
        }
        Instantiate(TeleportFrom, newSwordHazard.myTransform.position + Vector3.up, Quaternion.LookRotation(Position - newSwordHazard.myTransform.position));
        Audio_Manager.PlaySound(TeleportSFX, newSwordHazard.myTransform.position, 0.7f);
        Destroy(newSwordHazard.gameObject);
    }
    #endregion
    #region HaloStuff---------
    public void BeginHalo()
    {
        // Moves to the center facing -forward, goes untouchable and waits while the halo summon
        // animation plays.
        TeleportPoof(PhasePoints1[0].myPosition, -Vector3.forward);
        myAnimator.SetFacingGoal(-Vector3.forward);
        DisableCombat();
        myAnimator.SetLayerAnimation("SummonHalo");
        myController.myType_Automaton.SetPhase<Controller_Phobos.PhobosPhases>(Controller_Phobos.PhobosPhases.Waiting);
        CamArea_Brag.SetOn(true);
    }

    public void Narrate_Halo()
    {
        UI_Narration.NarrateLine(this, "I'll be having that <color>Keystone Fragment</color> back, Christoff.", VoiceTypes.Cheer, true);
    }

    public void SeparateHalo()
    {
        // Hides LinkedJeb's worn items whose names contain "Halo" and shows the take animation.
        for (int i = 0; i < LinkedJeb.Created_Worn.Count; i++)
        {
            if (LinkedJeb.Created_Worn[i].name.Contains("Halo"))
            {
                LinkedJeb.Created_Worn[i].gameObject.SetActive(false);
            }
        }
        HaloTakeAnim.gameObject.SetActive(true);
    }

    private void SetBodyTypeOn(int inBody)
    {
        for (int i = 0; i < BodyTypes.Count; i++)
        {
            // Exactly the chosen body and its glow are active; any index outside the range hides
            // them all.
            BodyTypes[i].SetActive(i == inBody);
            BodyGlows[i].SetActive(i == inBody);
        }
    }

    public void WearHalo()
    {
        haloIsOn = true;
        SetBodyTypeOn(2);
        for (int i = 0; i < SwordEffects.Count; i++)
        {
            ParticleSystem.MainModule main = SwordEffects[i].main;
            main.startColor = Color.red;
        }
        SwordObject.sharedMaterial = SwordNewColor;
        // The melee weapon is replaced with the halo sword and initialised again.
        Weapons_H2H[0].Weapon = SwordsThrown[1];
        Weapons_H2H[0].Init(this);
        LinkedJeb.myAnimator?.Play("HaloSteal", 0, 0.1f);
        Halo.enabled = true;
        HaloGlow.SetActive(true);
        foreach (ParticleSystem p in Halo.GetComponentsInChildren<ParticleSystem>())
        {
            p.Play();
        }
        foreach (Effect_Room_RendererEnabler e in Halo.GetComponentsInChildren<Effect_Room_RendererEnabler>(true))
        {
            e.gameObject.SetActive(true);
        }
        Projectors[0].gameObject.SetActive(false);
        Projectors[1].gameObject.SetActive(true);
        Icon_Narrate = Icon_Narrate_2;

        // Unbroken blocks and the CorpusBlocks templates both become CorpusFinal, so later calls
        // to ResetToCombatReady restore final-strength blocks.
        for (int i = 0; i < MyCorpusTrack.Length; i++)
        {
            if (!MyCorpusTrack[i].amBroken)
            {
                MyCorpusTrack[i] = new Health_Manager.CorpusBlock(CorpusFinal);
            }
        }
        for (int i = 0; i < CorpusBlocks.Length; i++)
        {
            CorpusBlocks[i] = CorpusFinal;
        }

        // Each call adds 1 to the first speed entry.
        Speed[0] += 1f;
        Instantiate(HaloExplode, myTransform.position, Quaternion.LookRotation(Vector3.up), myRoom.allDebris.transform);
        HaloTakeAnim.gameObject.SetActive(false);
        Instantiate(DashPortalEffect, HaloTakeAnim.transform.position, Quaternion.LookRotation(Vector3.forward), myRoom.allDebris);
    }

    public void EndHalo()
    {
        (myController as Controller_Phobos).BeginMeleeChase();
        CamArea_Brag.SetOn(false);
    }

    public void DragMeToHell()
    {
        Debug.Log("<color=red>PHOBOS GOING HOME!!!!!!</color>");
        // Turns this component off, marks the boss Dead and gives LinkedJeb its halo items back.
        enabled = false;
        SetState(StateList.Dead);
        for (int i = 0; i < LinkedJeb.Created_Worn.Count; i++)
        {
            if (LinkedJeb.Created_Worn[i].name.Contains("Halo"))
            {
                LinkedJeb.Created_Worn[i].gameObject.SetActive(true);
            }
        }
        LinkedJeb.myAnimator?.Play("HaloReturn", 0, 0.1f);
        Halo.enabled = false;
        HaloGlow.SetActive(false);
        foreach (ParticleSystem p in Halo.GetComponentsInChildren<ParticleSystem>())
        {
            p.Stop();
        }
        // The teleport sets the facing from PhasePoints2[1], and the next line sets it again after
        // the move.
        TeleportPoof(PhasePoints2[1].myPosition, PhasePoints2[1].ReturnForward());
        myTransform.forward = PhasePoints2[1].ReturnForward();
        DisableCombat();
        // DisableCombat raises the shield, then the object is hidden so it is not seen.
        Shield.gameObject.SetActive(false);
        Instantiate(HaloExplode, myTransform.position, Quaternion.LookRotation(Vector3.up), myRoom.allDebris.transform);
        EndGlitch();
        SuckEffect.Play(true);

        // Starts the ending cutscene, switches off the fire-wall hazards and all three camera
        // areas.
        EndCutscene.gameObject.SetActive(true);
        EndCutscene.enabled = true;
        HazardFireWalls.SetActive(false);

        CamArea_Default.SetOn(false);
        CamArea_Hover.SetOn(false);
        CamArea_Brag.SetOn(false);
    }

    /// <summary>
    /// Event callback whose arguments are ignored; it only forwards to BossEnd.
    /// </summary>
    public void BossEnd_EventAction(string s, int i, int e, bool b)
    {
        Debug.Log("DING");
        BossEnd();
    }

    public void BossEnd()
    {
        Instantiate(TeleportFrom, myTransform.position, Quaternion.LookRotation(Vector3.right + Vector3.forward * 2));
        Instantiate(CorpusLossEffect, ReturnAimPoint_Default().position, CorpusLossEffect.transform.rotation);
        Audio_Manager.PlaySound(TeleportSFX, myTransform.position, 0.7f);
        // Advances the linked fork to its next phase and turns on the linked toggle before the
        // blockers drop.
        LinkedFork.Phase_Gestalt3();
        LinkedGestaltToggleDebug.SetState(true);
        for (int i = 0; i < MyBlockers.Length; i++)
        {
            MyBlockers[i].SetActive(false);
        }

        // The boss object is deactivated and despawned, then room paths are rebuilt now that the
        // blockers are gone.
        gameObject.SetActive(false);
        DeSpawn();
        myRoom.ResetAllNodePaths();

        EndSoulSucker.SetActive(true);
        SuckEffect.Stop(true);
    }
    #endregion
}
