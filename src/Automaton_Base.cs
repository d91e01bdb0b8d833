/*
 * Runs a scene-placed automaton enemy. Awake and Start do the target-object setup, then Init
 * builds its corpus track, animator, body parts, stats, voice, footsteps and weapons, and
 * registers it with its parent room. Each unpaused frame, Update runs the controller, look point,
 * waypoint checks and automatic fire. FixedUpdate turns a waypoint or the controller direction
 * into smoothed rigidbody velocity, and LateUpdate finishes animation. Animation events arrive as
 * strings through H2HEvent and RangedEvent and are parsed into swings, sweeps and shots. The
 * KillMe overloads all lead into one guarded path that sets the dead state and then runs
 * FinalDeath cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_Base : Target_Object
{
    [Tooltip("Only Used if individual Automaton applies it in their Init(). Most do NOT. Mech Arms do, for example.")]
    public AI_Wakeup.AlertStatus Aware = AI_Wakeup.AlertStatus.Combat;

    [SerializeField, Space(20), Header("\t-----AUTOMATON-----")]
    public string Name;

    public int Level = 15;
    public float Scale = 1;

    [Tooltip("Strength / Endurance / Dexterity / Tactics")]
    public int[] Attributes = new int[] { 5, 5, 5, 5 };

    /// <summary>
    /// Converted into myCorpusTrack by Health_Manager.ReturnNewCorpusTrack during Init.
    /// </summary>
    public StatCard_Corpus[] CorpusBlocks = new StatCard_Corpus[1];

    public bool AmBoss = false;
    public int Health = 50;
    /// <summary>
    /// When set, Init adds this automaton to the boss health UI and FinalDeath removes it again.
    /// </summary>
    public bool DisplayBossHealth = false;
    public float Armor_RangedMod = 1;
    /// <summary>
    /// Only the x component is read, through MyArmor_Head and MyArmor_Body.
    /// </summary>
    public Vector2 Armor_Head;
    public Vector2 Armor_Body;

    [Tooltip("Speed, Accel, Deaccel")]
    public Vector3 Speed = new Vector3(10, .5f, .5f);
    /// <summary>
    /// Multiplies the base facing spin speed in ReturnFacingSpinSpeed.
    /// </summary>
    public float TurnFacingMod = 1;

    [Space(10)] public Texture Icon_Narrate;
    public StatCard_VoiceSet Voice;
    public StatCard_Chatter Chatter;
    public GameObject BloodSpurt;
    public bool BlodDroplets = true;
    public Color Blood;

    public Transform AimAt_Head;
    public Transform AimAt_Default;

    /// <summary>
    /// Every slot is initialised in Init and indexed by hand number in ReturnUsedWeapon and
    /// ReturnUnarmed, so each entry must be assigned.
    /// </summary>
    public Weapon_Simulated[] Weapons_H2H = new Weapon_Simulated[2];
    /// <summary>
    /// Slot 0 is the gun used by FireRound(), automatic fire and ReturnUsedRanged; a "fireN" ranged
    /// event picks slot N.
    /// </summary>
    public Weapon_Simulated[] Weapons_Gun = new Weapon_Simulated[2];

    /// <summary>
    /// Read by Controller_Automaton when it starts a melee attack, to decide whether to call
    /// Combat_Manager.CheckForAttackFlashVsPlayer.
    /// </summary>
    public bool MyAttacksFlash = true;

    #region DEBUG

    public List<Room_Point> PhasePoints1 = new List<Room_Point>();
    public List<Room_Point> PhasePoints2 = new List<Room_Point>();
    public List<Room_Point> PhasePoints3 = new List<Room_Point>();

    #endregion

    [SerializeField, Space(10), Header("\tAnimation Dependent Sounds")]
    [Tooltip("Hit sound in ADDITION to the default of the weapon. 0 is Graze, 1 is Hit, 2 is Stopped/Blocked")]
    [FMODUnity.EventRef]
    public string[] HitByWeaponSFX = new string[3];

    [Tooltip("0 = Walk, 1 = Run")][FMODUnity.EventRef]
    public string[] Footsteps = new string[] { "event:/Foley/Footsteps/FootstepPavement", "event:/Foley/Footsteps/RunstepPavement" };

    [Tooltip("0 = Heavy, 1 = Light, 2 = Jump, 3 = JumpHurt")][FMODUnity.EventRef]
    public string[] FallLandAudio = new string[] { "event:/Combat/Bloody/NeckBreak", "event:/Combat/Falls/Fall", "event:/Foley/Char Movement/Landing" };

    public GameObject FallLand;

    /// <summary>
    /// Built by ApplyAllStats from Attributes; the action values are exposed through
    /// MyActionValues.
    /// </summary>
    Dictionary<AttributeList, int> myAttributes;
    Dictionary<Stats_Manager.AttributeAction, float> myAttributeActionValues;
    Health_Manager.CorpusBlock[] myCorpusTrack;

    /// <summary>
    /// Typed self-references that each subclass fills in its own Init; for example,
    /// Automaton_Coinholder sets type_Coinholder.
    /// </summary>
    [HideInInspector] public Automaton_Hive type_Hive;
    [HideInInspector] public Automaton_Ghoul type_Ghoul;
    [HideInInspector] public Automaton_Drone type_Drone;
    [HideInInspector] public Automaton_Coinholder type_Coinholder;
    [HideInInspector] public Automaton_GodHead type_GodHead;

    Squad_Main mySquad;
    [HideInInspector] public Weapon_Stats myKillWeapon;
    /// <summary>
    /// While true, UpdateFunction fires gun slot 0 whenever its cooldown is zero. It is set by the
    /// "auto" ranged event and cleared by "autoend", by PhaseReset, by a return to Base state, or
    /// once HaveRunKillMe is set.
    /// </summary>
    [HideInInspector] public bool FireRangedIndefinitely;
    /// <summary>
    /// Written by Controller_Automaton.SetPhase with the name of the new phase.
    /// </summary>
    public string Debug_BossPhase = "";

    #region INITALIZE
    private void Awake()
    {
        // Base target-object setup runs first, so AwakeAction overrides can rely on it.
        Init_TargetObject();

        AwakeAction();
    }
    protected virtual void AwakeAction() { }

    private void Start()
    {
        // The room is looked up on a parent and may be null, and Init only registers with it when
        // it exists. Init has to complete before PostInit_TargetObject and Ready run.
        Init(GetComponentInParent<Room_Main>());

        PostInit_TargetObject();

        Ready();
    }

    public virtual void Init(Room_Main inRoom)
    {
        // Subclasses call base.Init first and then assign their own controller and type field.
        myType_Auto = this;
        myCorpusTrack = Health_Manager.ReturnNewCorpusTrack(CorpusBlocks);

        if (DisplayBossHealth) { UI_Game.AddBoss(this); }

        myAnimator = GetComponent<AnimController_Base>();
        // The animator must be initialised before StoreDefaultParts, which reads its allBodyParts.
        myAnimator.InitAnimController(this);

        Part_BodyPart.StoreDefaultParts(ref myBodyPartsBySlot, myAnimator.allBodyParts, myTransform);

        ApplyAllStats();

        if (inRoom) { inRoom.GiveToRoom(this); }

        SetVoice();
        SetFootsteps();
        // Both flags are forced on, so the automaton keeps behaving normally while it is off
        // camera.
        seenByCamera = actNormalWhileOffCamera = true;

        // Hand-to-hand weapons get owner Init and then stats PostInit; guns also get Init_Ranged
        // between those two calls.
        for (int i = 0; i < Weapons_H2H.Length; i += 1)
        {
            Weapons_H2H[i].Init(this);
            Weapons_H2H[i].myStats.PostInit();
        }
        for (int i = 0; i < Weapons_Gun.Length; i += 1)
        {
            Weapons_Gun[i].Init(this);
            Weapons_Gun[i].Init_Ranged();
            Weapons_Gun[i].myStats.PostInit();
        }

        // Starts grounded, so the first FixedUpdate applies movement (MoveMe only runs when
        // touching the floor or when gravity is off).
        amTouchingFloor = true;
    }

    protected virtual void SetDifficulty() { }

    protected float difficultyMult = 1;
    /// <summary>
    /// Reads myAdvancement through the controller's myType_Automaton link, which
    /// Controller_Automaton.Init sets, and scales it; for example, advancement 3 with
    /// difficultyMult 1.5 gives 4.5.
    /// </summary>
    public float AdvancementByDifficulty()
    {
        return myController.myType_Automaton.myAdvancement * difficultyMult;
    }
    #endregion

    #region RUNNING
    private void Update()
    {
        if (Game_Manager.ReturnPaused()) { return; }

        Update_MobileObject();
        UpdateFunction();
    }
    private void FixedUpdate()
    {
        if (Game_Manager.ReturnPaused()) { return; }

        FixedUpdateFunction();
    }
    private void LateUpdate()
    {
        if (Game_Manager.ReturnPaused()) { return; }

        LateUpdateFunction();
    }
    protected virtual void UpdateFunction()
    {
        // The controller can be null until a subclass assigns one in its Init.
        if (myController != null) { myController.RunController(); }
        RegulateLookPoint();

        // Only updated while grounded, so during a fall it keeps the last floor position;
        // Controller_Automaton aims at other automatons' lastStandPos.
        if (amTouchingFloor) { lastStandPos = myTransform.position; }
        // An animator moveSpeed above 1 counts as sprinting.
        amSprinting = myAnimator.moveSpeed > 1;

        // Waypoints are only advanced in Base state, so melee, stun or emote states pause path
        // following.
        if (myWaypoints.Count > 0 && myState == StateList.Base) { Pathfind_Main.CheckWaypoints(this); }

        if (FireRangedIndefinitely)
        {
            // Automatic fire ends once the automaton is back in Base state or HaveRunKillMe is
            // set.
            if (myState == StateList.Base || HaveRunKillMe) { FireRangedIndefinitely = false; }
            else
            {
                if (Weapons_Gun.Length > 0 && Weapons_Gun[0].myCooldown == 0) { FireRound(Weapons_Gun[0]); }
            }
        }
    }
    protected virtual void FixedUpdateFunction()
    {
        if (ReturnCanMove())
        {
            // Heads for the first waypoint when one exists, otherwise uses the direction the
            // controller supplies.
            calculatedDirection = myWaypoints.Count > 0 ? myWaypoints[0].myPoint - myTransform.position : myControllerDirection;
            // With gravity on, the vertical part is dropped before normalising, so speed is purely
            // horizontal; for example, (3,4,0) becomes (1,0,0), then (10,0,0) at Speed.x 10.
            if (myRigidbody.useGravity) { calculatedDirection.y = 0; }
            calculatedDirection.Normalize();
            calculatedVelocity = calculatedDirection * (MoveSpeed);
        }
        else { calculatedDirection = calculatedVelocity = Vector3.zero; }

        // When airborne under gravity, no velocity is set and the physics engine keeps control.
        if (amTouchingFloor || !myRigidbody.useGravity) { MoveMe(calculatedVelocity); }

        myAnimator.UpdateAnimation(Game_Manager.timeScaled);
    }

    protected virtual float MoveSpeed { get { return Speed.x; } }
    protected virtual void MoveMe(Vector3 inDir)
    {
        // Uses the acceleration rate when the new target velocity is longer than the previous one,
        // and the deceleration rate otherwise.
        float normSpeed = previousVelocity.sqrMagnitude < inDir.sqrMagnitude ? Speed.y : Speed.z;

        myRigidbody.velocity = ApplyMovementVelocity(inDir, normSpeed);
        // A kinematic body does not integrate velocity itself, so it is moved by one fixed step
        // here.
        if (myRigidbody.isKinematic) { myRigidbody.MovePosition(myTransform.position + (myRigidbody.velocity) * Time.fixedDeltaTime); }

        // Stored for the next step's Lerp and for the acceleration/deceleration comparison.
        previousVelocity = myRigidbody.velocity;
    }
    protected virtual Vector3 ApplyMovementVelocity(Vector3 inDir, float inDirMod)
    {
        // Lerp clamps its factor to 0..1. For example, previous velocity zero, target (10,0,0),
        // rate 0.5 and timeScaled 1 give (5,0,0), then (7.5,0,0) on the next step.
        return Vector3.Lerp(previousVelocity, inDir, inDirMod * Game_Manager.timeScaled);
    }
    protected virtual void LateUpdateFunction()
    {
        myAnimator.LateUpdateAnimation(Game_Manager.timeScaled);
    }

    public virtual bool Animator_DecideAutoFacing()
    {
        return false;
    }
    public override float ReturnFacingSpinSpeed()
    {
        return base.ReturnFacingSpinSpeed() * TurnFacingMod;
    }
    #endregion

    #region VARIABLES
    public virtual void ApplyAllStats()
    {
        myAttributes = Catalog_Characters.SetBaseAttributes(Attributes);

        Stats_Manager.CalculateAllSubAttributes(myAttributes);
        myAttributeActionValues = Stats_Manager.PackageAttributeActionStats(myAttributes);
    }

    public override float MaxSpeed
    {
        get => Speed.x;
        // Assignments are ignored, so MaxSpeed always follows Speed.x.
        set { }
    }
    public override float MyScale { get => Scale; }

    public override Squad_Main MySquad
    {
        get { return mySquad; }
        set { mySquad = value; }
    }
    public override int MyLevel { get => Level; }
    public override float MyHealth { get => Health; }
    public override Color MyBlood { get => Blood; }
    public override GameObject MyBloodSpurt { get => BloodSpurt; }
    public override float MyArmor_Head { get => Armor_Head.x; }
    public override float MyArmor_Body { get => Armor_Body.x; }
    public override float MyArmor_RangedMod { get => Armor_RangedMod; }
    public override Health_Manager.CorpusBlock[] MyCorpusTrack { get => myCorpusTrack; }
    public override Dictionary<Stats_Manager.AttributeAction, float> MyActionValues { get => myAttributeActionValues; }
    public override StatCard_Chatter MyChatter { get => Chatter; }

    #endregion

    #region CONDITIONING
    public virtual void PhaseReset()
    {
        // Called by Controller_Automaton.SetPhase on every phase change, which stops any automatic
        // fire.
        FireRangedIndefinitely = false;
    }

    public override Weapon_Stats ReturnUsedWeapon(int inHand)
    {
        return Weapons_H2H[inHand].myStats;
    }
    public override Weapon_Stats ReturnUnarmed(int inHand) { return Weapons_H2H[inHand].myStats; }
    public override Weapon_Stats ReturnUsedRanged() { return Weapons_Gun[0].myStats; }

    protected void AdjustGunPivots()
    {
        for (int i = 0; i < Weapons_Gun.Length; i += 1)
        {
            Weapons_Gun[i].Return_Shoot().LookAt(aim_Final);
        }
    }

    public override void RegulateLookPoint()
    {
        // With a target, looks at its head aim point. Otherwise it looks at aim_Final, offset by
        // the default aim point's offset from the root.
        if (myController.myKillTarget) { lookPoint = myController.myKillTarget.ReturnAimPoint_Head().position; }
        else { lookPoint = aim_Final + (ReturnAimPoint_Default().position - myTransform.position); }
    }
    public virtual bool OverrideHeadChestSpeed() { return false; }

    public override Transform ReturnAimPoint_Default() { return AimAt_Default; }
    public override Transform ReturnAimPoint_Head() { return AimAt_Head; }
    /// <summary>
    /// True only when the weapon's linked simulated weapon is owned by this automaton and marked
    /// unblockable; a null weapon or a null link gives false.
    /// </summary>
    public override bool AttackerUnblockable(Target_Object inAttacker, Weapon_Stats inWeapon) { return inWeapon?.LinkedSimulated?.myOwner == this && !inWeapon.LinkedSimulated.AmBlockable; }
    public override void SwungWeapon()
    {
        PlayVoice(VoiceTypes.Attack, 999);
    }

    public void SetMyKillWeapon(Weapon_Stats inWeapon) { myKillWeapon = inWeapon; }
    public void KillMe(Target_Object inKiller, Weapon_Stats inWpn)
    {
        // Uses the previously stored myKillSource.
        KillMe(inKiller, myKillSource, inWpn);
    }
    public void KillMe(Target_Object inKiller, KillSource inSource, Weapon_Stats inWpn)
    {
        // A null weapon keeps whichever kill weapon was recorded before.
        if (inWpn != null) { SetMyKillWeapon(inWpn); }
        KillMe(inKiller, inSource);
    }
    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        // Makes repeated kills a no-op, so the death state and FinalDeath cleanup run at most
        // once.
        if (HaveRunKillMe) { return; }
        base.KillMe(inKiller, inSource);

        // The dead state is set before cleanup, so the listeners in FinalDeath see the automaton
        // as dead.
        KillMe_NoFinalDeath();

        FinalDeath();
    }
    protected void KillMe_NoFinalDeath()
    {
        // Records the scaled scene time of death, fades the "Dead" animation layer in, and
        // switches to Dead state; it is kept separate from FinalDeath so callers can run the two
        // steps apart.
        myFrame_Died = Game_Manager.timeInSceneScaled;
        myAnimator.SetLayerAnimationFade("Dead", 0);
        SetState(StateList.Dead);
    }
    /// <summary>
    /// Performs steps that finish and clean up a death.
    /// </summary>
    public void FinalDeath()
    {
        // Undoes the boss-bar registration made in Init under the same flag.
        if (DisplayBossHealth) { UI_Game.RemoveBoss(this); }
        myRoom.UpdateFactionPresent(this, false);
        // Releases this automaton's own target claim, then clears any claims others hold on it,
        // and finally raises the CharacterDies condition.
        AI_TargetClaimer.UnclaimMyTarget(myController);
        AI_TargetClaimer.ClearMyAttackers(this);
        Event_Manager.CheckCondition(ConditionTypes.CharacterDies, this);
    }
    public virtual void HeadSplode()
    {
        Gore_PartChunks.GenerateGore(myBodyPartsBySlot[ModelParts.Head].myGore_Bashing[0], this, ModelParts.Head, -ReturnAimPoint_Head().right, 30, 1, 1);

        Audio_Manager.PlaySound("/Combat/Bloody/Dismember", 2);
        Audio_Manager.PlaySound("/Combat/Executions/ExectionGore", 1);
        Audio_Manager.PlaySound("/Combat/Explosions/Small Blast", 1);

        Wounds_System.GenerateGibs(ReturnAimPoint_Head().position, Vector3.up * 2, 50, true, this, false, 50, 5);
        Wounds_System.GenerateGibs(ReturnAimPoint_Head().position, -ReturnAimPoint_Head().right + Vector3.up, 100, true, this, false, 50, 25);
        Wounds_System.GenerateGibs(ReturnAimPoint_Head().position + ReturnAimPoint_Head().right * .5f, ReturnAimPoint_Head().right + Vector3.up, 150, true, this, false, 4, .5f, .5f, Wounds_System.GibCard.Objects2);
        Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Head), 50, ReturnAimPoint_Head().position + ReturnAimPoint_Head().right, -myTransform.forward, ReturnAimPoint_Head().forward, DamageType.Explosive, true);
        Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Head), 50, ReturnAimPoint_Head().position + ReturnAimPoint_Head().right, Vector3.up, ReturnAimPoint_Head().forward, DamageType.Explosive, true);
        Wounds_System.ApplyBloodSpraySpurt(ReturnAimPoint_Head(), ReturnAimPoint_Head().position, -ReturnAimPoint_Head().right, 50, MyBlood, 360, myRoom, MyBloodSpray);

        Instantiate(Resources.Load("Effects/ExplosionSmall"), ReturnAimPoint_Head().position, Quaternion.LookRotation(-ReturnAimPoint_Head().right));
        Game_Manager.SlowMo();
    }

    protected override void SetVoice()
    {
        StatCard_VoiceSet inSet = Voice.OrOverride();

        // A fresh dictionary on each call lets SetVoice run again without Add throwing on
        // duplicate keys.
        VoiceList = new Dictionary<VoiceTypes, string>();
        VoiceList.Add(VoiceTypes.Angry, inSet.Angry);
        VoiceList.Add(VoiceTypes.Attack, inSet.Attack);
        VoiceList.Add(VoiceTypes.BigAttack, inSet.BigAttack);
        VoiceList.Add(VoiceTypes.Cheer, inSet.Cheer);
        VoiceList.Add(VoiceTypes.Laugh, inSet.Laugh);
        VoiceList.Add(VoiceTypes.Affirmative, inSet.Affirmative);
        VoiceList.Add(VoiceTypes.Dialogue, inSet.Dialogue);
        VoiceList.Add(VoiceTypes.Grunt, inSet.Grunt);
        VoiceList.Add(VoiceTypes.Pain, inSet.Pain);
        VoiceList.Add(VoiceTypes.Death, inSet.Death);
    }
    public override void PlayHitSound(int i, Vector3 inLoc, float inVol)
    {
        // Indices past the end of the array are ignored. The volume is moved at most 0.5 toward
        // 1.5: 0.8 becomes 1.3, 1.2 becomes 1.5, and 2.5 becomes 2.0.
        if (HitByWeaponSFX.Length > i) { Audio_Manager.PlaySound(HitByWeaponSFX[i], inLoc, Mathf.MoveTowards(inVol, 1.5f, .5f)); }
    }
    public override void NewEvent(string inCat)
    {
        inCat = inCat.ToLower();
    }

    public override void PlayLandingSound(int i, Vector3 inPoint, float inVol)
    {
        Audio_Manager.PlaySound(FallLandAudio[i], inPoint, inVol);
    }
    public override void LandingPuff()
    {
        Instantiate(FallLand, myTransform.position, Quaternion.LookRotation(Vector3.up));
    }
    #endregion

    #region ANIMATION
    public override void H2HEvent(string inCat)
    {
        inCat = inCat.ToLower();
        // Pads short names with underscores so that Substring(0, 3) cannot throw; for example, "m"
        // becomes "m__".
        for (; inCat.Length < 3; inCat += "_") { };

        if (inCat.Substring(0, 3) == "swi")
        {
            SetState(StateList.Melee);
            Combat_Manager.DecideMeleeTarget(this);
            // The text after "swing" is passed on as the swing descriptor; for example, "swing1"
            // gives "1".
            Anim_EventHandler.ConvertStringTo_Swing(this, inCat.Replace("swing", ""));
            return;
        }
        if (inCat.Substring(0, 3) == "swe")
        {
            SetState(StateList.Melee);

            // The sweep index comes from the final character, as in "sweep2" → "2"; any name
            // containing "end" ends the sweep instead of starting it.
            int Index = TextFormatter.ConvertStringToInt(inCat.Substring(inCat.Length - 1));
            if (inCat.Contains("end")) { Combat_Manager.MeleeEvent_EndSweep(this, Index); }
            else
            {
                Combat_Manager.MeleeEvent_Sweep(this, Index, false, true);
            }
            return;
        }
        // Other names starting with "m" or "u" go to the generic melee event parser with the
        // default swing type.
        if (inCat.Substring(0, 1) == "m" || inCat.Substring(0, 1) == "u")
        {
            Anim_EventHandler.ConvertStringTo_MeleeEvent(this, inCat, Combat_Manager.H2H_SwingTypes.Default);
            return;
        }
        // "end" starts with "e", so no earlier prefix check catches it.
        if (inCat == "end")
        {
            inMeleeSwing = false;
            return;
        }
        if (inCat == "kick") { Combat_Manager.MeleeEvent_Special(this, true, 0); }
    }

    public override void RangedEvent(string inCat)
    {
        inCat = inCat.ToLower();
        // "auto" switches automatic fire on and "autoend" switches it off, because the text left
        // after removing "auto" is then "end".
        if (inCat.Substring(0, 3) == "aut")
        {
            inCat = inCat.Replace("auto", "");
            FireRangedIndefinitely = inCat != "end";
            return;
        }
        if (inCat.Substring(0, 3) == "fir")
        {
            inCat = inCat.Replace("fire", "");

            // The digits left after removing "fire" pick the gun slot; for example, "fire1" uses
            // Weapons_Gun[1].
            FireRound(Weapons_Gun[TextFormatter.ConvertStringToInt(inCat)]);
            return;
        }
    }
    #endregion

    #region WEAPONS
    public virtual void FireRound() { FireRound(Weapons_Gun[0]); }
    public virtual void FireRound(Weapon_Simulated inWeapon)
    {
        FireRound(inWeapon, null);
    }
    public virtual void FireRound(Weapon_Simulated inWeapon, Target_Object inHeatseak)
    {
        // Ammo without gravity is fired along the weapon's own aim.
        if (!inWeapon.myStats.AmmoData.useGravity) { inWeapon.FireRound(false, inHeatseak); return;}

        // Ammo with gravity gets a launch direction from the first ranged point toward aim_Final,
        // worked out from the ammo's speed and gravity so the arc ends at the aim point.
        inWeapon.FireRound(false, inHeatseak, PriteVan.ReturnGravityArc_Direction(aim_Final, inWeapon.RangedPoints[0].position, inWeapon.myStats.AmmoData.mySpeed, inWeapon.myStats.AmmoData.gravity, 0f).normalized, inWeapon.RangedPoints[0].position);
    }
    #endregion

    protected override void SetFootsteps()
    {
        // The walk and run events are copied in before base.SetFootsteps runs, so the base class
        // works with these values.
        footstepAudio[0] = Footsteps[0];
        footstepAudio[1] = Footsteps[1];
        base.SetFootsteps();
    }

    #region SCRIPTING
    public void PlayEmote(string inEmote, bool fadeIntoEmote)
    {
        // true gives a 0.1 fade and false an instant switch.
        PlayEmote(inEmote, fadeIntoEmote ? .1f : 0);
    }
    public void PlayEmote(string inEmote, float inFade)
    {
        // An empty name is ignored and the state is left unchanged.
        if (inEmote == "") { return; }

        SetState(StateList.Emote);
        // A fade of zero or less snaps straight to the emote; otherwise it is faded in over
        // inFade.
        if (inFade <= 0) { myAnimator.SetLayerAnimation(inEmote); return; }
        myAnimator.SetLayerAnimationFade(inEmote, 0, inFade);
    }
    #endregion

    public override string ReturnName() { return Name; }
}
