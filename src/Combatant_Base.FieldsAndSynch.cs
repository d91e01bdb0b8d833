/*
 * Holds a combatant's per-frame hooks, its large block of state fields, and its handling of
 * repository spawning, landing, leaping, flashlights, snapping, cover and paired "synch"
 * animations between two combatants. Unity's Update, FixedUpdate and LateUpdate each run an
 * optional delegate chain, so other code can plug per-frame work in without subclassing. Most
 * frame fields start at -1 as a "not yet happened" marker. The synch methods share state across
 * both characters. SetSynch links the pair as leader and follower, sets a shared synchSpeed
 * animator float and per-side snap speeds, and switches off collision between their colliders;
 * every Synch_ variant calls it before applying states and paired animations. CancelSynch and
 * EndSynchAnimationCleanly undo that link and turn collision back on, with only CancelSynch also
 * resetting synchSpeed to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Combatant_Base : Target_Object
{
    /// <summary>
    /// Signature shared by myAction_Death and myAction_Deactivate; the affected combatant is passed
    /// in, so one handler can serve many combatants.
    /// </summary>
    public delegate void DeathAction(Combatant_Base inVictim);
    /// <summary>
    /// Parameterless hook type; each of the three fields below holds a multicast chain that the
    /// matching Unity callback runs once per frame or physics step.
    /// </summary>
    public delegate void UpdateFunction();
    [HideInInspector] public UpdateFunction myUpdateFunction;
    [HideInInspector] public UpdateFunction myFixedUpdateFunction;
    [HideInInspector] public UpdateFunction myLateUpdateFunction;

    private void Update()
    {
        // The null check is required because invoking an empty delegate throws a
        // NullReferenceException; with no hook added, the callback does nothing.
        if (myUpdateFunction != null)
        {
            myUpdateFunction();
        }
    }
    private void FixedUpdate()
    {
        if (myFixedUpdateFunction != null)
        {
            myFixedUpdateFunction();
        }
    }
    private void LateUpdate()
    {
        if (myLateUpdateFunction != null)
        {
            myLateUpdateFunction();
        }
    }
    /// <summary>
    /// Uses +=, so functions chain rather than replace one another; adding the same function twice
    /// makes it run twice per LateUpdate.
    /// </summary>
    public void AddLateUpdateFunction(UpdateFunction inFunction) { myLateUpdateFunction += inFunction; }

    public enum FallIntensity { SafeFall, Death, Removal }

    #region Variables
    #region    REFS
    public HashSet<DyingRagdollShaker> myRagdollShakers = new HashSet<DyingRagdollShaker>(); // List of ragdoll shaker components placed on object for cleanup if required: Any HEAVY amount of shaking

    [HideInInspector] public Item_Held[]    myItemsHeld     = new Item_Held[2]; // Current items held
    [HideInInspector] public Item_Held[]    myUnarmed = new Item_Held[5];   // Unarmed attack styles: Front Punch, Back Punch, Tailwhip DEPRECATED, Uppercut DEPRECATED, Flying Kick DEPRECATED
    [HideInInspector] public List<Item_Held> myWeaponsStuckInMe = new List<Item_Held>(); // List of weapons stuck in this character, to the point of no longer functioning
    [HideInInspector] public Dictionary<Catalog_Armor.ArmorSlots, Item_Armor> myArmorSlots = new Dictionary<Catalog_Armor.ArmorSlots, Item_Armor>();
    #endregion
    #region    MISC
    /// <summary>
    /// Frame fields use -1 as "never happened yet". Each method below that reads one of them
    /// compares it through PriteVan's scaled timers or against -1 directly.
    /// </summary>
    [HideInInspector] public float    myFrame_Ragdolled    = -1f; // Frame have we last been ragdolled on?
    [HideInInspector] public float[]  myFrames_LastAttack  = new float[3] { -9999,-9999,-9999 }; // Frame have we last attempted an attack: Updates on attack for recharging
    [HideInInspector] public float[]  myFrames_LastNewShotFired = new float[3] { -1.0f,-1.0f,-1.0f }; // Frame have we last fired each weapon: Doesn't update if shooting off of the same trigger press
    [HideInInspector] public float    myFrames_LastRecoil   = -1f; // Frame have we last fired: Updates on every fire to create recoil
    [HideInInspector] public float    myFrame_LastClickMelee = -1f; // Did we recently initiate a Melee attack?   This is for melee automatically after Reload Aim ends
    [HideInInspector] public float    myFrame_LastAttackedAttempt = -1f; // Frame have we last attempted an attack, including blocks and dodges: Used in AI Gamepad Inputs
    [HideInInspector] public float    myFrame_TacbarHit       = -1f; // Frame have we last been hit by a tacbar user? Updates on successful tactical bar hits
    [HideInInspector] public float    myFrame_ThrewWeapon     = -1f; // Frame have we just thrown our weapon away?  We're unequipped for a bit
    [HideInInspector] public float    myFrame_TrackAutofire   = -1f;
    [HideInInspector] public float    myFrame_LastChargeUpAttack = -1f;
    /// <summary>
    /// Two shot slots; -1 means a slot is empty, and ReturnReadyToReturnToCover requires both slots
    /// to be -1 before the character may go back into cover.
    /// </summary>
    [HideInInspector] public float[]  myFrame_FireQueue       = new float[2] { -1f, -1f };
    [HideInInspector] public float    myFrame_LastCommandReceived = -1f;
    [HideInInspector] public float    myFrame_CounterUntil    = -1f; // Time until which we're addressing a counter on hitting oopsie alert
    [HideInInspector] public float    myFrame_LandSafelyFromFallUntil = -1f; // Time in which we're safe from falling under what heights like last standing
    [HideInInspector] public float    myFrame_DenyTacBarUntil = -1f; // Players can't do tactical bar for a while

    [HideInInspector] public float    myFrame_TookDamage      = -1f; // Last time we took damage from any source
    [HideInInspector] public float    myFrame_DodgeClick      = -1f; // Last time we clicked the dodge button on our Gamepad inputs
    [HideInInspector] public float    myFrame_BlockClick      = -1f; // Last time we clicked the block button on our Gamepad inputs
    [HideInInspector] public float    myFrame_Block           = -1f; // Last time we were in a block region of our Animation
    public float myFrame_EndBlock = -1f; // Last time we were in a block region of our Animation, for counters/ending blocks
    [HideInInspector] public float    myFrame_LastStrikeOrWasStruck = -1f; // global frame have we last struck?  Only resets between actors who could possibly be striking eachother: Players and enemies
    [HideInInspector] public float    myFrame_ComboBreakerTimer = -1f; // Frame that a combo breaker is usable on, inct of the above
    public float myFrame_ChargingUp = -1f; // If we're charging up an attack due to performing it again before 0.25s are up

    [HideInInspector] public float  myFrame_LeftGround = -1f; // When did we last leave the ground?  Hardlock tracking jump speed
    [HideInInspector] public float  myFrame_HitGround  = -1f; // last time we hit the ground, used to clear timers such as regain jump
    [HideInInspector] public List<FixedJoint> HazardJoints = new List<FixedJoint>(); // Dangerous joints we're using, we must remember them to throw them away

    [HideInInspector] public float    myFrame_LastStanding    = -1f; // Frame that I had 95% hp or higher
    [HideInInspector] public float    myFrame_Sprint          = -1f; // Frame that we last pressed the sprint button
    [HideInInspector] public float    myFrame_Water           = -1f; // Frame that we last credited water under us, for Dynamic IK
    [HideInInspector] public float    penaltyAccel            = 1.0f; // Fake global multiplier to acceleration while taking the hit penalty, slow down and then recover.
    private float    softenAccel             = 1.0f; // Base Acceleration speed is lerped down by this much.
    [HideInInspector] public float    speedPulse              = 1.0f; // Current speed pulse, players that find target enemies may receive a pulse of speed
    
    [HideInInspector] public float    speedMod_FromCarried    = 1.0f; // Speed penalty of any large enemies being carried
    [HideInInspector] public int      myImpassibleLayerMask   = -1; // DEPRECATED: Dynamic avoidance bitmask for Collision Predictions, give us the full array of layers to avoid

    public UnityEngine.Vector3 mySnapPoint = new UnityEngine.Vector3(0.0f, 0.0f, 9999f);
    public UnityEngine.Vector3 myMeleeSnapPoint = new UnityEngine.Vector3(0.0f, 0.0f, 9999f);
    [HideInInspector] public float myTurretAimSpeed = 1;
    [HideInInspector] public ChargeAction myChargeAction = ChargeAction.NONE;
    [HideInInspector] public float chargeFacingBonus = 1;

    [HideInInspector] public TeleportAction myTeleportAction = TeleportAction.NONE;

    public HashSet<DeathFlags> myDeathFlags = new HashSet<DeathFlags>();

    [HideInInspector] public Vector3[] myRecoilOffset = new Vector3[2] { new Vector3(), new Vector3() }; // Recoil camera offset based on current weapon(line 0):  Spread for aimpoint is line 1

    /// <summary>
    /// readonly fixes only the array reference; its five per-slot multipliers can still be changed.
    /// The five slots line up with the five entries of myUsedWeapon and myUnarmed.
    /// </summary>
    private readonly float[] meleeWeaponSpeed = new float[5] { 1f,1f,1f,1f,1f }; // Current Melee Swing speed multiplier for each slot
    float myMeleeAttackSpeed = 1.0f; // Current Melee Swing speed multiplier

    protected Item_Held[] myUsedWeapon = new Item_Held[5] { null, null, null, null, null }; // Current weapon attacks are being thrown with, for melee
    Item_Disposable[] myDisposables = new Item_Disposable[2]; // Active disposables: Instant burger, first aid kit etc

    [HideInInspector] public Char_Data myData; // Data of the character this combatant embodies
    [HideInInspector] public Char_AnimController myAnimator_Character;
    [HideInInspector] public StatCard_AnimSet myAnimSet;
    [HideInInspector] public StatCard_Animation MyCard_Dodge;
    [HideInInspector] public StatCard_Chatter myChatter;
    [HideInInspector] public StatCard_Textures myBloodSpray;
    [HideInInspector] public StatCard_Textures myGibs;
    [HideInInspector] public StatCard_Character stored_ConvertToCharacter;
    [HideInInspector] public Factions stored_ConvertToFaction;
    [HideInInspector] public Person_Repository currentRepository;
    [HideInInspector] public Entrance_Base currentEntrance;
    [HideInInspector] public Entrance_Base lastEntrance;
    [HideInInspector] public Entrance_Base overrideNextEntrance;
    [HideInInspector] public Vehicle_Base currentVehicle;
    [HideInInspector] public Cover_Point myCoverPoint;
    [HideInInspector] public Pathfind_Main.PathPurpose myPathfindPurpose;
    [HideInInspector] public World_Object myPathfindTarget;
    [HideInInspector] public WaveContainer myWave;
    [HideInInspector] public GrappleEncounter grappleCurrent;
    [HideInInspector] public ComboData currentCombo;
    [HideInInspector] public Combatant_Base healTarget;
    [HideInInspector] public DeathEvents myRecoveryFromDeathEvent;
    [HideInInspector] public Accessory_Flashlight myFlashlight;
    [HideInInspector] public HitApplicator myHitApplicator;
    [HideInInspector] public Dictionary<ModelParts, SubClass.GutsPart> myGutsParts;
    [HideInInspector] public Wounds_System.GoreDeathEffect myGoreDeathEffect;
    [HideInInspector] public Effect_RagdollStars myRagdollStars;
    [HideInInspector] public SubClass.BloodTrickleEffect myBloodTrickle;
    [HideInInspector] public Item_Collectible myItemCollectible;
    [HideInInspector] public Popup.Popup_Base myIncapPopup;
    [HideInInspector] public Transform myLifeEffect;
    [HideInInspector] public Transform myDeathEffect;
    [HideInInspector] public Transform mySnapObject;
    [HideInInspector] public Transform myPlatform;
    [HideInInspector] public ParticleSystem myBladelockEffect;
    /// <summary>
    /// Static, so a single pair of materials is shared by every combatant in the scene.
    /// </summary>
    [HideInInspector] public static PhysicMaterial PhysMat_Stopped;
    [HideInInspector] public static PhysicMaterial PhysMat_Moving;
    [HideInInspector] public PhysicMaterial targetMaterial;
    [HideInInspector] public int prevMaterialID;
    [HideInInspector] public int teleportsInARow;
    [HideInInspector] public int emoteState;
    [HideInInspector] public Dictionary<Execution_Manager.Source, List<StatCard_Execution>> myExecutes_Offensive;
    [HideInInspector] public Dictionary<Execution_Manager.Source, List<StatCard_Execution>> myExecutes_Defensive;
    [HideInInspector] public DeathAction myAction_Death;
    [HideInInspector] public DeathAction myAction_Deactivate;
    [HideInInspector] public Stage_Manager.GainXpDelegate myGainXPMethod;
    [HideInInspector] public StateList autofireState;
    [HideInInspector] public Vector3 myStoredDodgeDirection;
    [HideInInspector] public float speedMax;
    [HideInInspector] public float speedAccel;
    [HideInInspector] public float speedDeAccel;
    [HideInInspector] public float speedSprintMult = 1f;
    [HideInInspector] public float speedSprintBuildup;
    [HideInInspector] public float aimMovePenalty;
    /// <summary>
    /// Starts at snapSpeed_Default (20). SetSynch and the SetSnap overloads overwrite it,
    /// Synch_Emote scales it, and CancelSnap puts it back to 20.
    /// </summary>
    [HideInInspector] public float mySnapSpeed = snapSpeed_Default;
    [HideInInspector] public float myRecoil;
    [HideInInspector] public float myTacTrauma;
    [HideInInspector] public float myMeleeDistance;
    [HideInInspector] public float healWaitTime;
    [HideInInspector] public float emoteLength;
    /// <summary>
    /// Synch_Execution pushes this forward by 120 when the victim is already ragdolled.
    /// </summary>
    [HideInInspector] public float myFrame_RagdollUntil = -1f;
    [HideInInspector] public float myFrame_LastLeaveEntrance = -1f;
    [HideInInspector] public float autofire_ReleaseTriggerTime = -1f;
    [HideInInspector] public float traumaRecoverMult = 1f;
    [HideInInspector] public float tacDamageMult = 1f;
    [HideInInspector] public float rangeDamageMod = 1f;
    [HideInInspector] public float h2hAttackRangeIncrease;
    [HideInInspector] public float chargeUpRangeIncrease;
    [HideInInspector] public bool amMenuDummy;
    [HideInInspector] public bool amIncapacitated;
    [HideInInspector] public bool incapForced;
    [HideInInspector] public bool amBlocking_Active;
    [HideInInspector] public bool amCombatIdle;
    [HideInInspector] public bool amTeleporting;
    [HideInInspector] public bool amDodgeInvincible;
    [HideInInspector] public bool amSwapping;
    [HideInInspector] public bool amInExecute;
    [HideInInspector] public bool wanderingDisabled;
    [HideInInspector] public bool scaleDownOnDeath;
    [HideInInspector] public bool dieImmediately;
    [HideInInspector] public bool haveBeenKilled;
    [HideInInspector] public bool handsBound;
    [HideInInspector] public bool infAmmo;
    [HideInInspector] public bool emotiveRagdoll;
    [HideInInspector] public bool disarmForceDrop;
    [HideInInspector] public bool removeAfterUseEntrance;
    [HideInInspector] public bool noRagdollInCombat;
    [HideInInspector] public bool noHeavyAttacks;
    [HideInInspector] public bool noLightAttacks;
    [HideInInspector] public bool noCombo;
    [HideInInspector] public bool noPathing;
    [HideInInspector] public bool noMeleePursue;
    [HideInInspector] public bool noGore_Helmet;
    [HideInInspector] public bool noGore_Armor;
    [HideInInspector] public bool lightAttacksCountAsHeavy;
    [HideInInspector] public bool ignoreMeleeSpeed;
    [HideInInspector] public bool can_BlockWithSkill;
    [HideInInspector] public bool can_QuickLightAttack;
    [HideInInspector] public bool can_BlockMeleeWithUnarmed;
    [HideInInspector] public bool autofireCompOn;
    [HideInInspector] public bool sprintLock;
    [HideInInspector] public bool forceSprintASAP;
    [HideInInspector] public bool alreadyStanding;
    [HideInInspector] public bool emoteIsLoop;
    [HideInInspector] public bool snapEndOnArrival;
    [HideInInspector] public bool am_Robotic;
    [HideInInspector] public bool am_NoExecute;
    [HideInInspector] public bool am_Catlike;
    [HideInInspector] public bool am_StableRanged;
    [HideInInspector] public bool am_SlowWitted;
    [HideInInspector] public bool am_NoFallDamage;
    [HideInInspector] public bool am_MovingTacBarBonus;
    [HideInInspector] public bool am_Lumbering;
    [HideInInspector] public bool am_AutoExecuteImmune;
    [HideInInspector] public bool ignoreSquadLockForGibbing;
    [HideInInspector] public bool giveStarsOnRagdoll;
    [HideInInspector] public bool myBulletsAutoHit;

    [HideInInspector] public StateList inMeleeCancelState = StateList.NONE; // If we perform a weapon pickup during a Melee Attack, cache the previous melee state and resume post-pickup
    #endregion
    #region    ORDERS
    [Header("    ORDERS")]
    public Dictionary<Orders_Manager.OrderUrgency, List<Orders_Manager.UnitOrder>> myOrders = new Dictionary<Orders_Manager.OrderUrgency, List<Orders_Manager.UnitOrder>>();
    public List<Orders_Manager.UnitOrder> myOrders_Combat = new List<Orders_Manager.UnitOrder>();
    public List<Orders_Manager.UnitOrder> myOrders_Idle = new List<Orders_Manager.UnitOrder>(); 
    #endregion
    #region    ATTACK RELATED
    private static readonly float defaultWeaponSpeed = 1.5f;

    #endregion
    #region SYNCH
    private static readonly float snapSpeed_Default = 20f;
    #endregion
    #region SYNCH ANIMATION
    public static float DefaultDizzyAmount = 600f;
    #endregion   
    #endregion
    private static readonly int fallVelocityThresh = 23;
    private static readonly int fallVelocityNoRecover = 45;
    /// <summary>
    /// Filled once by LoadDefaultTeleport; the `as GameObject` cast leaves it null if the resource
    /// is missing or is not a GameObject.
    /// </summary>
    private static GameObject Default_Teleport;
    /// <summary>
    /// BeforeSceneLoad makes Unity run this once at startup, before the first scene loads, so the
    /// prefab is already cached before any combatant needs it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void LoadDefaultTeleport() { Default_Teleport = Resources.Load("Effects/Effect_Respawn") as GameObject; }
    private List<Bonus_Manager.Bonus> myBonuses_Origin = new List<Bonus_Manager.Bonus>();

    /// <summary>
    /// inFloorTouch picks the repository callback and whether to fall: 0 waits for the leave
    /// animation, 1 finishes the leave and starts falling, and any other value (e.g. 2) finishes
    /// the leave without falling.
    /// </summary>
    public void SpawningComplete(int inFloorTouch)
    {
        // Unity's object truthiness treats a destroyed repository as absent, so a combatant
        // spawned without one skips straight to the fall and chatter checks.
        if (currentRepository)
        {
            if (inFloorTouch == 0)
            {
                currentRepository.CheckLeaveDonefterAnimation(this);
            }
            else
            {
                currentRepository.Leave_Done(this);
            }
        }

        if (inFloorTouch == 1)
        {
            BeginFalling();
        }

        // Spawn chatter only plays when the controller is in a combat alert state; 0.1 is passed
        // as the chatter's second argument.
        if (AI_Wakeup.ReturnInCombatAlertState(myController))
        {
            SpeakChatter(ChatterTypes.Spawned, 0.1f);
        }
    }
    /// <summary>
    /// Reports the end of an enter animation back to the repository; without a repository this does
    /// nothing.
    /// </summary>
    public void EnterComplete()
    {
        if (currentRepository)
        {
            currentRepository.Enter_Done(this);
        }
    }
    public void LeftRepository()
    {
        myController.ResetIntendedAim();
    }
    /// <summary>
    /// Both checks rely on Unity truthiness, so a missing or destroyed entrance or addon component
    /// silently skips the effects.
    /// </summary>
    public void TriggerEntranceAddonEffects()
    {
        if (currentEntrance && currentEntrance.myAddonEffects)
        {
            currentEntrance.myAddonEffects.EffectsCheck_AnimEvent();
        }
    }

    #region    COMBAT
    #region Melee
    public enum MeleePhase { Warmup, Swing, Cooldown, Done }
    #endregion
    #endregion
    #region Real Combat
    /// <summary>
    /// The base-signature override forwards with a full jangle volume of 1, so every landing
    /// through it also plays the equipment jangle.
    /// </summary>
    public override void LandFromFall(int i = 0, float inVol = 1f) { LandFromFall(i, inVol, 1f); }

    public void LandFromFall(int i, float inVol, float jangleVol)
    {
        // The base landing runs first and the jangle follows it, so the landing sound and the
        // jangle come from the same landing.
        base.LandFromFall(i, inVol);
        PlayEquipmentJangleAudio(jangleVol);
    }
    public override void PlayLandingSound(int i, Vector3 inPoint, float inVol)
    {
        // Volume scales with MyScale: inVol 1 at scale 0.5 plays at 0.5. An index i outside
        // FallLandAudio throws.
        Audio_Manager.PlaySound(myAnimSet.FallLandAudio[i], inPoint, inVol * MyScale);
    }
    #region Dodge
    /// <summary>
    /// While frozen, the puff spawns at the animator root instead of the transform position; it
    /// always points straight up.
    /// </summary>
    public override void LandingPuff() { LandingPuff(AmFrozen() ? myAnimator.myRoot.position : myTransform.position, UnityEngine.Vector3.up); }
    public void LandingPuff(UnityEngine.Vector3 inPos, UnityEngine.Vector3 inNormal)
    {
        // The puff is rotated so its forward axis follows inNormal and is parented under the
        // room's debris container.
        Instantiate(myData.myCard.FallLand, inPos, UnityEngine.Quaternion.LookRotation(inNormal), myRoom.allDebris);
    }
    #endregion

    /// <summary>
    /// The short overload skips the player by default.
    /// </summary>
    public Combatant_Base ReturnCelebrateSquadmate(float inRange) { return ReturnCelebrateSquadmate(inRange, true); }
    /// <summary>
    /// Walks the squad roster in order and returns the first member that has a live combatant, is
    /// not this one, passes the player filter, can emote and passes the size check. An inRange of 0
    /// or less removes the distance limit. Returns null when no member qualifies.
    /// </summary>
    public Combatant_Base ReturnCelebrateSquadmate(float inRange, bool noPlayer)
    {
        foreach (Char_Data i in MySquad.myRoster)
        {
            Combatant_Base c = i.ReturnMyCombatant();
            if (c && c != this && (!noPlayer || !c.amPlayer) && c.CanEmote(true) && ReturnSynchPartnerSizeCheck(c))
            {
                if (inRange <= 0f || PriteVan.CheckInRange(this, c, inRange)) { return c; }
            }
        }
        return null;
    }
    #region Jumping
    public override void AttemptLeap(Vector3 inLeapTo, float heightMult, float capMaxDistance, JumpAction inJumpAction)
    {
        // Sprint is cancelled before the base leap starts.
        CancelSprint();
        base.AttemptLeap(inLeapTo, heightMult, capMaxDistance, inJumpAction);
        // Set after the base call; LeapAtEvent later turns this intention into myJumpAction.
        myJumpIntention = inJumpAction;
        // Max only raises the penalty: a current value of 2 becomes 5, while 7 stays at 7.
        penaltyAccel = UnityEngine.Mathf.Max(penaltyAccel, 5f);
    }

    public override void LeapAtEvent()
    {
        // Default to UNPLANNED if we weren't intending anything
        myJumpAction = myJumpIntention == JumpAction.NONE ? JumpAction.Unplanned : myJumpIntention;
        // The intention is consumed here, so a later leap without AttemptLeap reads as Unplanned.
        myJumpIntention = JumpAction.NONE;

        base.LeapAtEvent();
        // Any leap other than a plain Jump is treated as dangerous: NPCs flash a danger warning,
        // and a group dodge point is placed at leapTo with radius 5. Unplanned leaps pass
        // Factions.None instead of this combatant's faction.
        if (myJumpAction != JumpAction.Jump)
        {
            if (!amPlayer)
            {
                Combat_Manager.DangerAttackFlash(this);
            }

            Hazard_DodgeAI.HandleGroupDodgePoint(leapTo, myRoom, 5f, (myJumpAction == JumpAction.Unplanned ? Factions.None : myFaction), false, false);
        }
    }
    /// <summary>
    /// The chained assignment clears both the intention and the current action to NONE in one
    /// statement.
    /// </summary>
    protected void ClearJumpAction() { myJumpAction = (myJumpIntention = JumpAction.NONE); }
    #endregion
    #region Tactical Actions
    /// <summary>
    /// Facing bonus doubles to 2 while a charge action is set; ClearChargeAttackAction restores
    /// both fields to NONE and 1.
    /// </summary>
    public void SetChargeAttackAction(ChargeAction inAction)
    {
        myChargeAction = inAction;
        chargeFacingBonus = 2f;
    }
    public void ClearChargeAttackAction() { myChargeAction = ChargeAction.NONE; chargeFacingBonus = 1f; }
    #endregion
    #endregion
    #region Targeting/System
    public override void FlashColor(Color inColor, float framesPerFlash, float inFlashTimes)
    {
        base.FlashColor(inColor, framesPerFlash, inFlashTimes);
    }

    #region Return Name
    public override string ReturnName() { return myData.ReturnFirstName(); }
    public override string ReturnFullName()
    {
        // A non-empty display name from the personal interface takes priority over the character
        // data's stored name.
        if (myPersonalInterface.myDisplayName != "") { return myPersonalInterface.myDisplayName; }
        return myData.myName;
    }
    #endregion
    #endregion
    #region Unique Accessories
    #region Flashlight
    /// <summary>
    /// A plain class, not a component, that bundles the spawned holder object, its light and an
    /// optional animator from the ear armor.
    /// </summary>
    public class Accessory_Flashlight
    {
        public GameObject holder;
        public Light spotlight;
        public Animator gear;
        public void SetActive(bool inActive)
        {
            spotlight.enabled = inActive;
            // The gear animator is optional; without it only the light toggles.
            if (gear) { gear.SetBool("ToggleOn", inActive); }
        }
    }

    public void AddFlashlight()
    {
        // Does nothing if a flashlight already exists, so repeated calls never stack lights.
        if (myFlashlight == null)
        {
            myFlashlight = new Accessory_Flashlight(); // I can't dirtily attach it huh?  Have to create a class that holds the GameObject and Light Component like a buncha dummies:  Not worth worth instantiating both the PARENTING cuber AND overhead cuber AND the entire object
            // Spawned at the head aim point with its rotation and parented to it, so the light
            // follows the head.
            myFlashlight.holder = Instantiate(Resources.Load("Characters/Accessories/Flashlight_Spotlight"), ReturnAimPoint_Head().position, ReturnAimPoint_Head().rotation, ReturnAimPoint_Head()) as GameObject;
            myFlashlight.spotlight = myFlashlight.holder.GetComponentInChildren<Light>();
            // Only an equipped Ear armor piece supplies the animator; otherwise gear stays null
            // and SetActive skips it.
            myFlashlight.gear = myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Ear) ? myArmorSlots[Catalog_Armor.ArmorSlots.Ear].GetComponent<Animator>() : null;
            SetFlashlightActive(true);
        }
    }
    /// <summary>
    /// Destroying the holder also removes the child light. Nulling the reference makes
    /// HaveFlashlight false straight away.
    /// </summary>
    public void RemoveFlashlight() { if (myFlashlight != null) { Destroy(myFlashlight.holder); myFlashlight = null; } }
    public bool HaveFlashlight() { return myFlashlight != null; }
    /// <summary>
    /// The light's enabled flag is the single source of truth for on and off; no separate field is
    /// kept.
    /// </summary>
    public bool FlashlightIsActive() { return HaveFlashlight() && myFlashlight.spotlight.enabled; }
    public void ToggleFlashlight() { if (HaveFlashlight()) { SetFlashlightActive(!FlashlightIsActive()); } }
    /// <summary>
    /// Requires myFlashlight to be set, or the SetActive call throws. AddFlashlight and
    /// ToggleFlashlight only reach it with one present. The bulb sound plays on every call, whether
    /// switching on, off or to the same state.
    /// </summary>
    public void SetFlashlightActive(bool inActive)
    {
        Audio_Manager.PlaySound("/Ambience/BulbOff", myTransform.position, 1f, myRoom);
        myFlashlight.SetActive(inActive);
    }
    #endregion
    #endregion
    #region Snapping
    /// <summary>
    /// Defaults: snapSpeed_Default (20) and no ending on arrival.
    /// </summary>
    public void SetSnap(Transform inSnapObject) { SetSnap(inSnapObject, snapSpeed_Default); }
    public void SetSnap(Transform inSnapObject, float inSpeed) { SetSnap(inSnapObject, inSpeed, false); }
    public void SetSnap(Transform inSnapObject, float inSpeed, bool endOnArrival)
    {
        mySnapObject = inSnapObject;
        mySnapSpeed = inSpeed;
        snapEndOnArrival = endOnArrival;
        // Applied immediately, so a grounded character stops and turns toward the snap target in
        // the same call.
        ManageSnap();
    }
    public void ManageSnap()
    {
        // Only on the floor: both the rigidbody velocity and previousVelocity are zeroed, and the
        // facing goal is set to the snap object's forward. In the air, nothing changes.
        if (amTouchingFloor) { myRigidbody.velocity = (previousVelocity = Vector3.zero); if (mySnapObject) { myAnimator.SetFacingGoal(mySnapObject.forward); } }
    }
    public override void CancelSnap()
    {
        // Clears the cover point too, so cancelling a snap also drops cover; CheckPopOutOfCover
        // uses ClearSnapObject instead so the cover point is kept.
        ClearSnapObject();
        myCoverPoint = null;
        MeleeSnapPointReset();
        mySnapSpeed = snapSpeed_Default;
    }
    public void ClearSnapObject() { mySnapObject = null; }
    public void RidePlatform(Transform inContainer)
    {
        myPlatform = inContainer;
        // Parenting makes the character move with the container.
        myTransform.SetParent(inContainer);
    }
    public void LeavePlatform(Transform inContainer)
    {
        // Ignores a leave request from any container other than the current platform, so exiting
        // one platform cannot unparent a character riding another.
        if (myPlatform != inContainer)
            return;
        myPlatform = null;
        // Returns the character to the room's shared character container.
        myTransform.SetParent(myRoom.allCharacters.transform);
    }
    #endregion
    #region Cover
    #region Cover
    public void BeginCover(Cover_Point inPoint)
    {
        // The cover point is told first. The animation check below reads myCoverPoint rather than
        // inPoint, so it relies on myCoverPoint already being set here.
        inPoint.TakeCover(this);
        SetSnap(inPoint.myTransform);
        // Aiming and blocking are both ended before entering cover.
        Combat_Manager.CancelAim(myType_Character);
        Combat_Manager.EndBlock(this);
        // If the cover has its own animation, that clip is applied as the Cover override and a
        // full SetState runs; otherwise only SetStateLite switches to Cover.
        if (myCoverPoint.myCover.myCoverAnimation)
        {
            Catalog_Animations.ApplyAnimationFromClip(this, myCoverPoint.myCover.myCoverAnimation, Catalog_Animations.OverrideStates.Cover, true);
            SetState(StateList.Cover);
        }
        else
        {
            SetStateLite(StateList.Cover);
        }

        // Characters with TurtleForever do not get the behind-cover AI module.
        if (!Stats_Manager.HaveBehavior(this, BehaviorList.TurtleForever))
        {
            Controller_NPC.AttemptAddModule(myController, AI_Modules.M_BehindCover);
        }
    }
    public void CancelCover()
    {
        // Without a cover point there is nothing to undo.
        if (!myCoverPoint) { return; }
        // The Cover state is dropped back to Base; any other state is left as it is.
        if (myState == StateList.Cover)
        {
            SetState(StateList.Base);
        }
        // CancelSnap also nulls myCoverPoint, which is why the early return above works on the
        // next call.
        CancelSnap();
        if (myState == StateList.Base)
        {
            // The Base layer fade runs only if the character actually ended up in Base.
            myAnimator.SetLayerAnimationFade("Base", 0, 0.1f);
        }
    }
    #endregion
    #region Cover Return
    /// <summary>
    /// True only when both the last attack and the last tac-bar hit are more than 30 behind on
    /// PriteVan's scaled timer.
    /// </summary>
    public bool PopBackIntoCoverTimer() { return PriteVan.ScaledTimeSinceFrame(myFrame_LastAnyAttack) > 30f && PriteVan.ScaledTimeSinceFrame(myFrame_TacbarHit) > 30f; }
    /// <summary>
    /// Also requires being within 3 units of the cover point and both fire-queue slots empty (-1).
    /// Reads myCoverPoint directly, so a cover point must be set.
    /// </summary>
    public bool ReturnReadyToReturnToCover() { return PopBackIntoCoverTimer() && PriteVan.CheckInRange(myTransform.position, myCoverPoint.myPosition, 3f) && myFrame_FireQueue[0] == -1f && myFrame_FireQueue[1] == -1f; }
    public void CheckPopOutOfCover()
    {
        // Only acts while in the Cover state.
        if (myState != StateList.Cover) { return; }
        SetState_ReturnToBase();
        // Only the snap object is cleared; myCoverPoint stays, so the next line can read its
        // shoot-out velocity and ReturnReadyToReturnToCover can later find it again.
        ClearSnapObject();
        ApplySuddenVelocityToCharacter(myCoverPoint.ReturnVelocityToShootOutFrom());
        myAnimator.SetFacingGoal(myAnimator.aimDir);
        Pathfind_Main.ClearWaypointsAndTarget(this);
    }
    #endregion
    #endregion
    #region Movement
    /// <summary>
    /// Velocity is the remaining offset times inLerp times 50 on the ground or 10 in the air. A
    /// 2-unit offset with inLerp 0.1 gives a velocity of length 10 grounded, or 2 airborne.
    /// </summary>
    public void MoveMe(Vector3 inFinalPosition, float inLerp) { if (myTransform.position != inFinalPosition) { ApplySimpleVelocity((inFinalPosition - myTransform.position) * inLerp * (amTouchingFloor ? 50f : 10f)); } }

    #region    SYNCH
    #region Synch
    // Leader is the attacker in an execute, follower is victim
    // Synch partner is just the other guy in a grapple
    public override bool ReturnCanSynched() { return !HaveRunKillMe && !amSynched && !currentRepository; }
    /// <summary>
    /// Makes this combatant the leader and inTarget the follower. Each side's synchPartner points
    /// at the other, while this side's leader and the target's follower are nulled. Both sides
    /// share one frame_Synch timestamp.
    /// </summary>
    public void SetSynch(Combatant_Base inTarget)
    {
        Combatant_Base a, b;
        amSynched = (inTarget.amSynched = true);
        synchPartner = (synchFollower = inTarget);
        a = this;
        b = inTarget;

        inTarget.synchLeader = (inTarget.synchPartner = this);
        a.synchLeader = (b.synchFollower = null);
        frame_Synch = inTarget.frame_Synch = Game_Manager.timeInSceneScaled;

        // The shared animation speed is 1 over the lerp of the smaller scale toward 1. A smaller
        // scale of 0.5 gives 1/0.75 ≈ 1.33; a smaller scale of 2 gives 1/1.5 ≈ 0.67.
        float derp = ((float)1/Mathf.Lerp(Mathf.Min(MyScale, inTarget.MyScale), 1f, 0.5f));
        myAnimator.myAnim.SetFloat("synchSpeed", derp);
        // synchFollower is inTarget here, so both animators get the same value and play in step.
        synchFollower.myAnimator.myAnim.SetFloat("synchSpeed", derp);

        myAnimator.SetFacingGoal(inTarget.Position - Position);
        myAnimator.SetFacingSpeed(50f);
        // If the target is more than 10% larger, this side snaps at 6 and the target at 3;
        // otherwise 3 and 6. Each value is then divided by its own scale: scales 1 and 1.5 give 6
        // and 2.
        if (inTarget.MyScale > MyScale * 1.1f)
        {
            mySnapSpeed = 6f;
            inTarget.mySnapSpeed = 3f;
        }
        else
        {
            mySnapSpeed = 3f;
            inTarget.mySnapSpeed = 6f;
        }
        mySnapSpeed /= MyScale;
        inTarget.mySnapSpeed /= inTarget.MyScale;

        // The target may be woken by this combatant when the wakeup source is valid.
        if (AI_Wakeup.ReturnWakeupSourceValid(inTarget, this)) { AI_Wakeup.ApplyWakeup(inTarget, this, myTransform.position, false, "synch"); }

        // The two capsules ignore each other for the whole pair animation;
        // EndSynchAnimationCleanly or CancelSynch turns the collision back on.
        Physics.IgnoreCollision(myCollider, inTarget.myCollider, true);
        // Player-squad members become intangible for the pair; ClearSynchValues ends it.
        if (Squad_Main.AmPlayerSquad(MySquad)) { MakeIntangible(); }
    }
    public override bool CancelSynch()
    {
        // Returns false without side effects when not synched.
        if (!amSynched) { return false; }
        else
        {
            // A locked synch animation is allowed to finish instead of being forced back to base.
            if (!synchAnimLock)
            {
                SetState_ReturnToBase();
            }
            // Clearing first sets amSynched false. When the partner's CancelSynch calls back into
            // this one, that call returns false at once, which ends the mutual recursion.
            // synchPartner survives this call, so the partner can still be reached below.
            ClearSynchValues();
            if (synchPartner)
            {
                Physics.IgnoreCollision(myCollider, synchPartner.myCollider, false);
                synchPartner.CancelSynch();
            }
            // Undoes the shared synchSpeed that SetSynch set.
            myAnimator.myAnim.SetFloat("synchSpeed", 1f);
            // A combatant that died during the pair animation goes to ragdoll.
            if (AmDead()) { ApplyRagdoll(); }
            return true;
        }
    }
    #endregion
    #region Synch Helpers
    public void ClearSynchValues()
    {
        // Guarded, so a second call after the pair has separated does nothing.
        if (!amSynched) { return; }
        amSynched = amInExecute = false;
        // synchPartner is deliberately left set; CancelSynch and EndSynchAnimationCleanly still
        // need it.
        synchFollower = synchLeader = null;
        synchAnimLock = (synchLifeLock = false);
        frame_Synch = -1f;
        // Only the player's camera zoom from an execution is cancelled.
        if (amPlayer) { Cam_Main.CancelZoom(); }
        Combat_Manager.EndMeleeAttack(this);
        EndIntangible();
    }
    #endregion
    #region Synch Animation
    /// <summary>
    /// Has no effect unless synched, so a stale lock cannot be set on a free character.
    /// </summary>
    public override void LockSynchAnimation() { if (amSynched) { synchAnimLock = true; } }
    public void EndSynchAnimationCleanly() // Called via an animation event, do cleanup without the synchPartner resetting
    {
        // Ends this side first. The partner is locked rather than cancelled, so if it later
        // cancels it skips the return to base, and it keeps its own synch flags until then.
        ClearSynchValues();
        if (synchPartner)
        {

            synchPartner.LockSynchAnimation();
            if (synchPartner)
            {
                Physics.IgnoreCollision(myCollider, synchPartner.myCollider, false);
            }
            // Only the partner's leader and follower links are cut; its own synchPartner and
            // amSynched stay as they are.
            synchPartner.synchFollower = (synchPartner.synchLeader = null);
            synchPartner = null;
            // A combatant left dead in the Dead state is killed at the end of the pair animation;
            // this check runs only when a partner was still linked.
            if (Health_Manager.ReturnCharacterDead(this) && myState == StateList.Dead) { KillMe(); return; }
        }
    }
    #endregion
    #region Synch Executions
    public override bool AmInExecute { get { return amInExecute; } }
    /// <summary>
    /// The card comes from Execution_Manager; a null card makes the next overload return early.
    /// </summary>
    public void Synch_Execution(Combatant_Base inTarget) { Synch_Execution(inTarget, Execution_Manager.ReturnExecution(this, inTarget, true)); }
    public void Synch_Execution(Combatant_Base inTarget, StatCard_Execution inCard)
    {
        if (!inCard) { return; }
        // Whether this execute will kill picks the animation pair, and the negated prediction is
        // passed to ReturnExecuteAnimPair.
        bool finisher = Combat_Manager.ReturnExecuteWillKill(this, inTarget);
        if (inTarget.amStaggered) { inTarget.RecoverFromStaggered(); }

        AnimationPair pairSet = inCard.ReturnExecuteAnimPair(!finisher);
        Synch_Execution(inTarget, pairSet.Leader, pairSet.Target);
        
        // When the attacker is smaller and the pair asks for it, the shared speed is multiplied by
        // the squared scale ratio. Scales 0.8 and 1.2 give 1.11 × 0.444 ≈ 0.49.
        if (pairSet.SizeDifferenceSpeed && MyScale < inTarget.MyScale)
        {
            float inMultiplier = myAnimator.myAnim.GetFloat("synchSpeed") * Mathf.Pow(MyScale / inTarget.MyScale, 2f);
            myAnimator.myAnim.SetFloat("synchSpeed", inMultiplier);
            inTarget.myAnimator.myAnim.SetFloat("synchSpeed", inMultiplier);
        }

        // Dizzied and Distracted are removed from the victim at once.
        Buffs_Manager.RemoveBuffInstantly(inTarget, Buffs_Manager.BuffEffects.Dizzied);
        Buffs_Manager.RemoveBuffInstantly(inTarget, Buffs_Manager.BuffEffects.Distracted);
    }
    public void Synch_Execution(Combatant_Base inTarget, AnimationClip anim_Attacker, AnimationClip anim_Victim)
    {
        // If the target is already in another execute, its animation is locked and its old partner
        // is ragdolled before the new link overwrites synchPartner.
        if (inTarget.AmInExecute && inTarget.synchPartner)
        {
            inTarget.LockSynchAnimation();
            inTarget.synchPartner.ApplyRagdoll();
        }
        SetSynch(inTarget);
        // SetStateLite runs before the clips are applied and a full SetState runs after, on both
        // sides; the other Synch_ variants follow the same order.
        SetStateLite(StateList.Stun);
        inTarget.SetStateLite(StateList.Stun);
        inTarget.inMeleeHeavy = (inMeleeHeavy = true);

        Catalog_Animations.ApplyAnimationFromClip(this, anim_Attacker, Catalog_Animations.OverrideStates.Synch, true);
        Catalog_Animations.ApplyAnimationFromClip(inTarget, anim_Victim, Catalog_Animations.OverrideStates.Synch, true);
        SetState(StateList.Stun);
        inTarget.SetState(StateList.Stun);
        // The victim's life lock and the leader's animation lock are both set for the execute.
        inTarget.synchLifeLock = true;
        LockSynchAnimation();
        // NPCs that do combat emotes queue a celebrate one-shot. Otherwise a player attacker gets
        // a camera zoom of 0.75 over the larger scale (0.5 at a scale of 1.5).
        if (myController.DoBehavior_CombatEmotes())
        {
            Controller_NPC.AttemptAddOneShot(myController, AI_OneShots.OS_Celebrate);
        }
        else if (amPlayer)
        {
            Cam_Main.CamZoom(0.75f / Mathf.Max(MyScale, inTarget.MyScale), 3f);
        }
        // Set after SetSynch; ClearSynchValues resets it on both sides.
        amInExecute = (inTarget.amInExecute = true);

        // A ragdolled victim's ragdoll timer is extended by 120 so it lasts through the execute.
        if (inTarget.amRagdoll) { inTarget.myFrame_RagdollUntil += 120f; }
    }
    #endregion
    #region Synch Tactical
    public void Synch_Grapple(Combatant_Base inTarget)
    {
        SetSynch(inTarget);
        // The target leaves cover first so its snap and cover point do not fight the grapple.
        inTarget.CancelCover();
        SetState(StateList.Grapple);
        inTarget.SetState(StateList.Grapple);
        Controller_NPC.AttemptAddModule(myController, AI_Modules.M_InAGrapple);
        // Targets with NoCombat do not get the grapple AI module; the leader always gets one.
        if (!inTarget.HaveBehavior(BehaviorList.NoCombat)) { Controller_NPC.AttemptAddModule(inTarget.myController, AI_Modules.M_InAGrapple); }
        LockSynchAnimation();
        inTarget.LockSynchAnimation();
    }
    public void Synch_Counter(Combatant_Base inTarget)
    {
        SetSynch(inTarget);
        SetStateLite(StateList.Stun);
        inTarget.SetStateLite(StateList.Stun);
        // A single call sets up the counter animation for this combatant and the target.
        Anim_CharacterPacks.SetAnimation_Counter(this, true, inTarget);
        SetState(StateList.Stun);
        inTarget.SetState(StateList.Stun);
        LockSynchAnimation();
        inTarget.LockSynchAnimation();
    }
    public void Synch_HeadLeap(Combatant_Base inTarget)
    {
        SetSynch(inTarget);
        // Faces the target before the head-leap animation is applied.
        myAnimator.SetFacingGoal(inTarget.myTransform.position - myTransform.position);
        SetStateLite(StateList.Stun);
        inTarget.SetStateLite(StateList.Stun);
        Anim_CharacterPacks.SetAnimaton_HeadLeap(this, true, inTarget);
        SetState(StateList.Stun);
        inTarget.SetState(StateList.Stun);
        LockSynchAnimation();
        inTarget.LockSynchAnimation();
    }
    public void Synch_Throw(Combatant_Base inTarget)
    {
        SetSynch(inTarget);
        // The flattened vector points from the target to this combatant, so the thrower faces away
        // from the target.
        myAnimator.SetFacingGoal(PriteVan.ReturnVectorNoY(Position - inTarget.Position));
        SetStateLite(StateList.Stun);
        inTarget.SetStateLite(StateList.Stun);

        StatCard_Animation anim = StatCard_Animation.ReturnCardByName("Ex_ThrowImmediate");
        // Pair side 0 goes to the leader and side 1 to the target, both from pair 0 of the card.
        Catalog_Animations.ApplyAnimationFromCard_Pair(this, anim, 0, 0, Catalog_Animations.OverrideStates.Synch, true);
        Catalog_Animations.ApplyAnimationFromCard_Pair(inTarget, anim, 1, 0, Catalog_Animations.OverrideStates.Synch, true);
        SetState(StateList.Stun);
        inTarget.SetState(StateList.Stun);
        LockSynchAnimation();
        inTarget.LockSynchAnimation();
    }
    public void Synch_Emote(Combatant_Base inTarget, StatCard_Animation inCard, float snapSpeedMult = 1f)
    {
        // A card with no pairs logs a warning and returns before any synch state is set.
        if (inCard.myPairs.Length == 0) { Debug.LogWarning("<color=red>WARNING!</color> <color=white>" + name + "</color> tried to Synch_Emote() with <color=white>" + inTarget.name + "</color> but doesn't have a Celebrate animation in their set!"); return; }
        SetSynch(inTarget);
        // Scaled after SetSynch, because SetSynch overwrites both snap speeds.
        mySnapSpeed *= snapSpeedMult;
        inTarget.mySnapSpeed *= snapSpeedMult;
        SetStateLite(StateList.Stun);
        inTarget.SetStateLite(StateList.Stun);
        // One pair index is drawn and used for both sides so the two clips match. Unlike the other
        // Synch_ variants, neither animation is locked, so CancelSynch returns both characters to
        // base.
        int pairIndex = inCard.ReturnAnimPairIndex();
        Catalog_Animations.ApplyAnimationFromCard_Pair(this, inCard, 0, pairIndex, Catalog_Animations.OverrideStates.Synch, true);
        Catalog_Animations.ApplyAnimationFromCard_Pair(inTarget, inCard, 1, pairIndex, Catalog_Animations.OverrideStates.Synch, true);
        SetState(StateList.Stun);
        inTarget.SetState(StateList.Stun);
    }
    #endregion
    #endregion
    #endregion
    #region Odds and Ends
    public void CheckForBladelockEffect()
    {
        // Any previous effect is stopped and its reference dropped first, so only the new one is
        // tracked.
        CheckEndBladelockEffect();

        myBladelockEffect = (Instantiate(Resources.Load("Effects/Particles_SwordLock")) as GameObject).GetComponent<ParticleSystem>();
        Transform bladeLockTransform = myBladelockEffect.transform;
        bladeLockTransform.parent = ReturnUsedWeapon(0).LinkedHeld.transform;
        // Placed halfway between the grip and the blade end of used weapon 0, and parented to its
        // held object.
        bladeLockTransform.position = ReturnUsedWeapon(0).Return_MeleeGrip().position + ((ReturnUsedWeapon(0).Return_MeleeEnd().position - ReturnUsedWeapon(0).Return_MeleeGrip().position) / 2f);
    }
    public void CheckEndBladelockEffect()
    {
        // Stops emission if an effect exists; the reference is cleared either way.
        if (myBladelockEffect) { myBladelockEffect.Stop(); }
        myBladelockEffect = null;
    }

    public void ApplyOriginBonuses()
    {
    }
    public override bool CanDoExecute()
    {
        // Allowed from Base, Emote and Cover, from Stun during Attack or Angry stuns, or from
        // Melee when not in follow-through and not charging. It also requires no path lock,
        // unrestrained hands and being free to synch.
        return (myState == StateList.Base || myState == StateList.Emote || myState == StateList.Cover || ((myState == StateList.Stun && (myStunAction == StunAction.Attack || myStunAction == StunAction.Angry)) || (myState == StateList.Melee && !inMeleeFollowthrough && myChargeAction == ChargeAction.NONE))) && pathLock == Pathfind_Main.PathLock.None && ReturnHandsUnrestrained() && ReturnCanSynched();
    }
    public override bool CanBeExecuted(Target_Object inAttacker)
    {
        // A combatant already in an execute can still be executed, which Synch_Execution handles
        // by ragdolling the old partner. It is blocked while dead or dodging, before 10 has passed
        // on PriteVan's scaled timer since leaving an entrance, and while in a vehicle or
        // entrance.
        return (ReturnCanSynched() || AmInExecute) && myState != StateList.Dead && myState != StateList.Dodge && !PriteVan.ScaledTimerFrameNotReached(myFrame_LastLeaveEntrance, 10f) && !currentVehicle && !currentEntrance;
    }
    /// <summary>
    /// Rejects complex and boss controllers and Unconvertable targets, and requires the active
    /// corpus index to be 0.
    /// </summary>
    public bool CanBribe(Combatant_Base inTarget) { return !inTarget.myController.AmType_Complex() && !inTarget.myController.AmType_Boss() && !inTarget.HaveTrait(TraitList.Unconvertable) && Health_Manager.ReturnActiveCorpusIndex(inTarget) == 0; }
    #endregion
    #region Bonuses
    /// <summary>
    /// Both bonus lookups are delegated to Bonus_Manager with this character's data.
    /// </summary>
    public override float Bonus_ReturnBonusValue(BonusType inType, float startingValue) { return Bonus_Manager.ReturnBonusValue(myData, inType, startingValue); }
    public override float Bonus_ReturnValueWithBonus(BonusType inType, float startingValue) { return Bonus_Manager.ReturnValueWithBonus(myData, inType, startingValue); }
    public override bool HaveBonuses() { return myData.HaveBonuses; }
    #endregion
    /// <summary>
    /// A non-neutral faction trusts the room's enemy flag. Factions.None also counts any occupants
    /// beyond its own squad: 5 occupants with a squad of 3 returns true.
    /// </summary>
    public override bool HaveEnemiesInRoom() { return (myFaction != Factions.Neutral && myRoom.EnemiesPresent) || (myFaction == Factions.None && myRoom.myOccupants.Count > myData.mySquad.myRoster.Count); }
}
