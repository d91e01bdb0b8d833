/*
 * Provides the shared base for anything in the game that can be targeted, hit, killed and heard.
 * It builds on Mobile_Object's movement and adds state, aim, hit timers, invulnerability windows,
 * voice, footsteps and animation-event handlers. Many virtual members return neutral defaults
 * (false, zero, null or nothing) that subclasses override. The concrete members work through
 * static managers such as Health_Manager, AI_TargetClaimer, Combat_Manager and Voice_Box. Setup
 * runs Init_TargetObject, then PostInit_TargetObject once the animator's aim points exist, and
 * Ready stamps the birth time. Time fields hold Game_Manager.timeInSceneScaled values; the
 * invulnerability-style timers use -1 for permanent and 0 for ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SubClass;
using System;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Unity's SelectionBase makes a click on any child object in the Scene view select this object
/// instead.
/// </summary>
[SelectionBase]
public class Target_Object : Mobile_Object
{
	#region Access Subclasses

	//	Grab the various components of this guy
	[SerializeField]
	public Controller_Base myController;
	[HideInInspector]
	public AnimController_Base myAnimator;

	//	Setup the delegates
	public delegate bool CharacterAction(Target_Object inDude, HitData inHit);

	[HideInInspector]
	public bool amPlayer;
	[HideInInspector]
	public Combatant_Base myType_Combatant;
	[HideInInspector]
	public Automaton_Base myType_Auto;
	[HideInInspector]
	public Combatant_Character myType_Character;
	[HideInInspector]
	public Combatant_Turret myType_Turret;
	[HideInInspector]
	public Automaton_Empty myType_Empty;

	[HideInInspector]
	public bool amEssential;

	[HideInInspector]
	public Dictionary<ModelParts, Part_BodyPart> myBodyPartsBySlot;

	public float myColliderWidth;

	public Interface_Combatant myPersonalInterface;
	/// <summary>
	/// Compared against MyHealth by MyDamagePercent and reset through Health_Manager.ResetTrauma
	/// when LostACorpus runs.
	/// </summary>
	public float myTrauma;	//	How damaged are you?

	[HideInInspector]
	public List<DoT_Instance> myDoTs = new List<DoT_Instance>();
	public Dictionary<Buffs_Manager.BuffEffects, Buff_Effect> myBuffs = new Dictionary<Buffs_Manager.BuffEffects, Buff_Effect>();

	//	For UI
	[HideInInspector]
	public SubClass.CharUI myHealthUI;

	#endregion

	#region States

	[Header("    STATES"), Space(10)]
	//	What state are we in?
	public StateList myState = StateList.Base;
	/// <summary>
	/// While true, TantrumHit_ValidState refuses to grow the tantrum count, so a ragdolled
	/// character's hits restart it at 1.
	/// </summary>
	public bool amRagdoll = false;

	/// <summary>
	/// An Angry value here also blocks TantrumHit_ValidState, so hits taken while angry restart the
	/// tantrum count.
	/// </summary>
	public StunAction myStunAction = StunAction.NONE;
	[HideInInspector]
	public MeleeAction myMeleeAction = MeleeAction.NONE;
	[HideInInspector]
	public PassiveAction myPassiveAction = PassiveAction.NONE;
	[HideInInspector]
	public JumpAction myJumpAction = JumpAction.NONE;

	[HideInInspector]
	public JumpAction myJumpIntention = JumpAction.NONE;

	[HideInInspector]
	public int prevMecanimStateHash;
	[HideInInspector]
	public bool amSprinting = false;

	public bool amFrictionless = false;
	[HideInInspector]
	protected Vector3 frictionlessDirection;

	//	Bonus Stuff
	[HideInInspector]
	public float buff_DamageH2H = 1f;
	[HideInInspector]
	public int buff_InfAmmo = 1;

	[HideInInspector]
	public bool amStaggered = false;

	//	Some melee effects
	public Factions myFaction;

	//	Hit related attacks
	public Target_Object myMeleeTarget;

	[HideInInspector]
	public bool dodgeIsSnap = false;
	[HideInInspector]
	public bool inMeleeFinisher = false;
	[HideInInspector]
	public int timesHitMelee_Stunlock = 0;
	public FighterRank myRank;
	[HideInInspector]
	public float buff_Kinetic = 0;
	[HideInInspector]
	public bool buff_IgnoreArmorEdged = false;
	[HideInInspector]
	public bool buff_NoDash = false;
	[HideInInspector]
	public List<WeaponSweepTracker> mySweeps = new List<WeaponSweepTracker>();
	/// <summary>
	/// Two slots written by SetLastAttacker; a write to slot 0 gets the higher chance of turning
	/// this controller toward the attacker.
	/// </summary>
	[HideInInspector]
	public Target_Object[] myLastAttacker = new Target_Object[2];

	//	Special stuff for preventing stun-locks
	[HideInInspector]
	public int timesHitMelee_BeforeAngry = 0;

	[HideInInspector]
	public bool justMeleeAttacked = false;
	[HideInInspector]
	public bool inMeleeSwing = false;
	[HideInInspector]
	public bool inMeleeFollowthrough = false;
	public bool nextMeleeAttackLockedIn = false;
	[HideInInspector]
	public bool heavyLockedIn = false;
	[HideInInspector]
	public bool inMeleeHeavy = false;
	[HideInInspector]
	public bool forceUseUnarmedDistance = false;
	[HideInInspector]
	public int meleeAttacksThisCombo = 0;
	[HideInInspector]
	public Vector3 myMeleeDir;
	[HideInInspector]
	public bool dontFindTargetOnSwing = false;
	[HideInInspector]
	public int meleeHitAttemptsThisAnimation = 0;

	#endregion

	#region Aim and Raycast Logger Segment

	/// <summary>
	/// Filled by RegisterPartLogger with every part that is not intangible; ReturnClosestPart and
	/// ReturnHitablePart pick from this list.
	/// </summary>
	[HideInInspector]
	protected List<PartLogger> myHitableParts = new List<PartLogger>();
	/// <summary>
	/// Indexes every registered part by ModelParts, intangible ones included; a type with no parts
	/// has no key at all, so lookups return null rather than an empty list.
	/// </summary>
	[HideInInspector]
	public Dictionary<ModelParts, List<PartLogger>> myPartsByType = new Dictionary<ModelParts, List<PartLogger>>();
	/// <summary>
	/// Stays Damage until SetMyKillSource records a different source; from then on that first
	/// non-Damage source is kept.
	/// </summary>
	[HideInInspector]
	public KillSource myKillSource = KillSource.Damage;


	//	"Aim" vars are intended for use with Character Aim script. 
	//  Intended means it will point exactly where its told next frame,
	//  Final means it will angle up/down to best accomodate where its 
	//  potentially going. Feedback comes when the Final value is used 
	//  to set the aim position in Mecanim, and when the frame is over,
	//  ApplyAim is called again. Any places that aren't being run every
	//  frame but need an updated fix on the player will use the next frame's
	//  change between the last frame's final value, since the PreFinal calc
	//  likely won't change.
	[HideInInspector]
	public bool amAiming = false;
	[HideInInspector]
	public Vector3 aim_Intended;
	[HideInInspector]
	public Vector3 aim_PreFinal;
	[HideInInspector]
	public Vector3 aim_Final;
	[HideInInspector]
	public Vector3 aim_FinalLastFrame;

	//	Do I have a target and am I looking at it?
	[HideInInspector]
	public Vector3 lookPoint;
	/// <summary>
	/// Its myClaimants are the controllers that have claimed this object as a target;
	/// CueAttackerVoice and AttemptScareAttackers draw from them.
	/// </summary>
	public AI_TargetClaimer myTargetClaimer;

	[HideInInspector]
	public bool aimBlock = false;

	#endregion

	#region Transform Segments (tehe)

	[Header("    MOVEMENT"), Space(10)]
	[HideInInspector]
	public Vector3 myControllerDirection = new Vector3();
	//	Do we have our own movement data or are we going off of the waypoint+physics system?
	[HideInInspector]
	public Vector3 calculatedVelocity = new Vector3();
	public Vector3 calculatedDirection;
	[HideInInspector]
	public Vector3 previousVelocity;
	[HideInInspector]
	public Vector3 lastStandPos;

	/// <summary>
	/// Element 0 is the next waypoint; AmDoorPath_Approaching and AmDoorPath_Inside read only its
	/// purpose.
	/// </summary>
	public List<Pathfind_Main.WaypointData> myWaypoints = new List<Pathfind_Main.WaypointData>();
	[HideInInspector]
	public float pathfindDistance = 1f;
	[HideInInspector]
	public Pathfind_Main.WaypointData pathfind_LastWaypointReached;
	[HideInInspector]
	public Vector3 lastWaypointContacted;
	[HideInInspector]
	public float pathfindWallTouchSafety = 0;
	[HideInInspector]
	public float pathfindRetries = 0;
	public Pathfind_Main.PathLock pathLock;

	/// <summary>
	/// Read by ReturnCanMove and by the blood-footprint step, which lays a print only while this is
	/// true.
	/// </summary>
	public bool amTouchingFloor = false;
	/// <summary>
	/// BeginFalling sets this to 2 and EndFalling to 0.
	/// </summary>
	protected int haveCheckedFall = 0;

	#endregion

	#region Synching Segment

	[Header("    SYNCHING"), Space(10)]
	public Combatant_Base synchFollower = null;
	public Combatant_Base synchLeader = null;
	public Combatant_Base synchPartner = null;
	public float frame_Synch = -1;
	public bool synchLifeLock = false;
	public bool synchAnimLock = false;
	public bool amSynched = false;

	#endregion

	#region Check and Ping Logger Segment

	[Header("    CUTSCENE"), Space(10)]
	//	Cutscene info is for Cutscenes by NPCs or cutscenes that track NPCs
	//	particularly cutscenes from mission scripts
	[HideInInspector]
	public Cutscene.Cutscene_Instance myCutscene;

	/// <summary>
	/// -1 until Ready stamps the real time; BornThisFrame also treats -1 as just born.
	/// </summary>
	[HideInInspector]
	public float myFrame_Born = -1f;
	[HideInInspector]
	public float myFrame_Died = -1f;

	[HideInInspector]
	public float myFrame_LastMeleeAttackCheck = 0;
	[HideInInspector]
	public float myFrame_LastAnyAttack = -9999f;
	[HideInInspector]
	public float myFrame_LastSnipedAt = 0;
	/// <summary>
	/// This and myFrame_Heal are stamped together by ApplyHitTimer. The -9999 start places the
	/// first hit far in the past, so time-since checks pass at once.
	/// </summary>
	[HideInInspector]
	public float myFrame_LastHit = -9999f;
	/// <summary>
	/// TantrumHit_ValidState reads this before ApplyHitTimer overwrites it, so it measures the gap
	/// back to the previous hand-to-hand hit.
	/// </summary>
	[HideInInspector]
	public float myFrame_LastHit_H2H = -9999f;
	[HideInInspector]
	public float myFrame_Heal = -9999f;
	[HideInInspector]
	public float myFrame_LastBaseState = 0;
	[HideInInspector]
	public float myFrame_LastStateChange = 0;
	/// <summary>
	/// Stamped by LostACorpus.
	/// </summary>
	[HideInInspector]
	public float myFrame_LostCorpus = -1f;

	[HideInInspector]
	public float myFrame_LastPathfind = -1f;

	public Action myAction_CorpusLoss;
	public Action myAction_Ragdolled;
	public Action myAction_BigKill;
	public Action myAction_Kill;

	/// <summary>
	/// Starts on CharacterAction_Empty, so the hook can be invoked without a null check and lets
	/// every hit through until replaced.
	/// </summary>
	public CharacterAction myAction_Block = new CharacterAction(CharacterAction_Empty);
	public CharacterAction myAction_HitValid = new CharacterAction(CharacterAction_Empty);

	#endregion

	#region UI-related

	[HideInInspector]
	public bool noRegenTrauma = false;
	[HideInInspector]
	public float speedBoost_OffCam;
	[HideInInspector]
	public bool seenByCamera = false;
	[HideInInspector]
	public float myViewDistance = 1f;
	/// <summary>
	/// When false, ReturnCanMove lets the character move without touching the floor, and
	/// PlayFootstep plays nothing at all.
	/// </summary>
	public bool actNormalWhileOffCamera = true;

	#endregion

	#region Gameplay Design Flags (Do not overlap with Behavior_Base traits)

	[HideInInspector]
	public bool am_Sniper = false;
	[HideInInspector]
	public bool am_FreeAttacker = false;
	[HideInInspector]
	public bool am_AlwaysJamAttack=false;
	[HideInInspector]
	public bool am_Staggerable;
	[HideInInspector]
	public bool am_Flankable;
	[HideInInspector]
	public bool am_Tantrum;
	[HideInInspector]
	public bool am_PlayerFightOnly = false;
	[HideInInspector]
	public bool am_Mindless = true;

	#endregion

	#region /================================ VITRUVIAN EXPERIENCE ================/

	[HideInInspector]
	public bool can_MagicBullet = false;
	[HideInInspector]
	public bool can_SweetSpot = false;
	[HideInInspector]
	public bool can_ChargeUpAttack = false;
	[HideInInspector]
	public int chargeAttackLevels;	//	Not to be confused with normal MaxChargelevels
	[HideInInspector]
	public bool can_SprintAndShoot = false;
	[HideInInspector]
	public bool can_GrazeKill = false;
	[HideInInspector]
	public bool can_PinDown = false;
	[HideInInspector]
	public bool can_Aim;
	[HideInInspector]
	public bool can_StandRecoverRecoil = false;
	[HideInInspector]
	public bool can_NoAimMovePenalty = false;
	[HideInInspector]
	public bool can_NoWalkPenalty = false;
	[HideInInspector]
	public bool can_RecoverRecoilOnHit = false;
	[HideInInspector]
	public bool can_AimAndMove = false;
	[HideInInspector]
	public bool can_BlockBullets = false;
	[HideInInspector]
	public bool can_ImprovWeapon = false;
	[HideInInspector]
	public bool can_TeleportMelee = false;

	#endregion
	#region /================================ SKILLSET ============================/

	[HideInInspector]
	public bool check_NoobAim = false;
	[HideInInspector]
	public float val_NoobAim = 0;

	[HideInInspector]
	public int coreSkill_Unarmed = 0;
	[HideInInspector]
	public int coreSkill_Melee = 0;
	[HideInInspector]
	public int coreSkill_Ranged = 0;
	[HideInInspector]
	public int coreSkill_Acrobatic = 0;

	[HideInInspector]
	public int subSkill_TacBar = 0;

	#endregion
	#region /==================================== VISUALS ========================/

	[HideInInspector]
	public bool failsafe_InitAimColliders = false;

	/// <summary>
	/// -1 means permanent, 0 means ended, and any other value is the scaled scene time at which the
	/// temporary window closes. The unbreakable and intangible fields below use the same encoding.
	/// </summary>
	[HideInInspector]
	public float myFrame_InvincibleUntil = 0;
	[HideInInspector]
	public float myFrame_UnbreakableUntil = 0;
	[HideInInspector]
	public float myFrame_IntangibleUntil = 0;

	//	For player counters
	[HideInInspector]
	public bool knockdownShield = false;

	#endregion
	#region /======================================= CONFIG =======================/

	/// <summary>
	/// AttemptLeap clears this. If it is set again by the time LeapAtEvent runs, the leap retargets
	/// to the melee target's predicted position.
	/// </summary>
	[HideInInspector]
	public bool reCheckLeapTarget = false;
	/// <summary>
	/// Cached by PostInit_TargetObject from the animator's aim point and returned by
	/// ReturnAimCollider_Default; collider_Head does the same for the top point.
	/// </summary>
	private Collider collider_Default;
	private Collider collider_Head;

	#endregion
	#region /======================================= DEATH and KILL ================/

	/// <summary>
	/// Default hook body: accepts any character and hit and has no side effects.
	/// </summary>
	private static bool CharacterAction_Empty(Target_Object inDude, HitData inHit)
	{
		return true;
	}

	#endregion
	/// <summary>
	/// Written by SetMyKiller; the KillMe overloads fall back to it when no killer is passed.
	/// </summary>
	[HideInInspector]
	public Target_Object myKiller;
	#region /================================ FALLING =============================/
	/// <summary>
	/// Set by BeginFalling, cleared by EndFalling and read through AmFalling.
	/// </summary>
	protected bool amFalling;
	/// <summary>
	/// Landing target stored by AttemptLeap and consumed, and possibly replaced, by LeapAtEvent
	/// when the animation event fires.
	/// </summary>
	protected Vector3 leapTo;
	protected bool landOnADime;
	public bool safeFromFallDamage = true;

	#endregion
	#region /==================================== VOICE and BLOOD =================/

	//	Strange Place, but whatever.
	//	This does interrupt priority, NOT voice command priority
	public static Dictionary<VoiceTypes, int> VoicePriority = new Dictionary<VoiceTypes, int>
	{
		{VoiceTypes.Angry,12 },
		{VoiceTypes.Attack,9 },
		{VoiceTypes.BigAttack,10 },
		{VoiceTypes.Cheer, 2},
		{VoiceTypes.Laugh, 2},
		{VoiceTypes.Affirmative, 8},
		{VoiceTypes.Dialogue, 6},
		{VoiceTypes.Grunt,9 },
		{VoiceTypes.Gasp, 6},
		{VoiceTypes.Pain, 20},
		{VoiceTypes.Death, 50},
	};

	/// <summary>
	/// Maps each voice type to an audio event path. SetVoice fills it, and it must run before
	/// PlayVoice, ReturnVoiceSFX or PlayVoice_Narration, because they index it directly.
	/// </summary>
	protected Dictionary<VoiceTypes, string> VoiceList;

	[HideInInspector]
	public StudioEventEmitter_Belvelia myVoiceEmitter;

	/// <summary>
	/// Static, so every instance passes this same handle by ref to PlaySound_ReplacePrevious.
	/// </summary>
	static EventInstance ref_Narrationvoice;

	/// <summary>
	/// Fraction by which PlayVoice pulls a chance of 1 or less toward 1: with 0.1, a 0.25 chance
	/// becomes 0.25 + 0.75 * 0.1 = 0.325.
	/// </summary>
	public static float TalkChanceLerpAmount = 0.1f;
	public static float GlobalChatterTimeMax = 60;

	#endregion
	#region Footsteps, Speed changes, and Death

	protected float speedMath = 0;
	protected delegate void FootstepEvent(int inFoot, bool runStep);
	/// <summary>
	/// Multicast delegate built by SetFootsteps and extended by BloodyFeet. PlayFootstep invokes it
	/// directly, so SetFootsteps must run before the first footstep event.
	/// </summary>
	protected FootstepEvent myFootstpEvent;
	/// <summary>
	/// Index 0 is the walking step and index 1 the running step, chosen by runStep in
	/// FootstepEvent_Basic.
	/// </summary>
	protected string[] footstepAudio = new string[]
	{
		"event:/Foley/Footsteps/FootstepPavement",
		"event:/Foley/Footsteps/RunstepPavement",
	};
	/// <summary>
	/// -1 means no foot has stepped yet. SetStateLite resets it, so the first step after a state
	/// change is never rejected as a repeat of the same foot.
	/// </summary>
	protected int lastFoot = -1;
	protected float footstepVol = 1;
	/// <summary>
	/// One timestamp per foot, indexed by inFoot, so footstep events must pass 0 or 1.
	/// </summary>
	protected float[] myFrames_LastFootstep = new float[2];

	protected GameObject targetFootstepPuff;

	/// <summary>
	/// BloodyFeet refuses to start footprints while this is null.
	/// </summary>
	protected Material myFootprint;
	private Color footprintColor;
	/// <summary>
	/// Decreased by MyScale rounded to an integer for each print laid; at zero or below the blood
	/// handler removes itself.
	/// </summary>
	private int footprintsRemaining;
	private Splat_Blood footprintPrefab;

	/// <summary>
	/// Loaded on first use by ReturnDefaultSelectionMaterial and then shared by every instance.
	/// </summary>
	private static StatCard_Textures selectionMaterials_Target;

	#endregion
	#region /================== INITIALIZATION ==================/

	/// <summary>
	/// Runs Mobile_Object setup first, then builds the personal interface and attaches a target
	/// claimer. PostInit_TargetObject and many later calls rely on both existing.
	/// </summary>
	public void Init_TargetObject()
	{
		Init_MobileObject();
		myPersonalInterface = new Interface_Combatant().Init(this);
		AI_TargetClaimer.ApplyTargetClaimer(this);
	}

	/// <summary>
	/// Caches the colliders on the animator's aim and top points and the main collider's width. A
	/// point without a Collider leaves its cached field null, and failsafe_InitAimColliders records
	/// that this step has run.
	/// </summary>
	public void PostInit_TargetObject()
	{
		collider_Default = ReturnAimPoint_Default().GetComponent<Collider>();
		collider_Head = ReturnAimPoint_Head().GetComponent<Collider>();
		myColliderWidth = myCollider.bounds.size.x;
		failsafe_InitAimColliders = true;
	}

	public virtual bool HaveController()
	{
		return myController != null;
	}

	/// <summary>
	/// Stamps the birth time and points every aim value straight ahead without touching the facing
	/// goal.
	/// </summary>
	protected virtual void Ready()
	{
		myFrame_Born = Game_Manager.timeInSceneScaled;
		ForceAimAndLookPoints(myTransform.forward, false);
	}

	/// <summary>
	/// True on the frame Ready ran, and also before Ready runs, while the birth time is still -1.
	/// </summary>
	public bool BornThisFrame()
	{
		return myFrame_Born == Game_Manager.timeInSceneScaled || myFrame_Born == -1f;
	}

	#endregion
	#region /================ WHO ARE YOU? ================/

	/// <summary>
	/// The setter ignores its value here. With the base AmUnarmed and AmMelee both returning true,
	/// the getter is always true unless a subclass overrides them.
	/// </summary>
	public virtual bool AmMeleeOrUnarmed {
		get {
			return AmUnarmed || AmMelee;
		}
		set {
		}
	}

	public virtual bool AmUnarmed {
		get {
			return true;
		}
		set {
		}
	}

	public virtual bool AmMelee {
		get {
			return true;
		}
		set {
		}
	}

	public virtual bool AmRanged {
		get {
			return false;
		}
	}

	public virtual float MaxSpeed {
		get {
			return 1f;
		}
		set {
		}
	}
	/// <summary>
	/// Reads only the x axis of the local scale. Reach, spin speed, footsteps, leap-related checks
	/// and synch-size checks all scale with it.
	/// </summary>
	public virtual float MyScale {
		get {
			return myTransform.localScale.x;
		}
	}
	public virtual int MyLevel {
		get
		{
			return 1;
		}
	}
	public virtual float MyTacBar {
		get {
			return 0;
		}
		set {
		}
	}
	public virtual float MyHealth {
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// Trauma as a fraction of MyHealth: 30 trauma on 120 health gives 0.25. It relies on a
	/// subclass supplying a nonzero MyHealth.
	/// </summary>
	public virtual float MyDamagePercent {
		get {
			return myTrauma / MyHealth;
		}
	}

	public virtual Squad_Main MySquad {
		get {
			return null;
		}
		set {
		}
	}

	public virtual Color MyBlood {
		get
		{
			return Color.cyan;
		}
	}

	public virtual GameObject MyBloodSpurt {
		get
		{
			return null;
		}
	}

	public virtual StatCard_Textures MyBloodSpray {
		get
		{
			return Wounds_System.SprayCard;
		}
	}

	public virtual float MyToughness {
		get
		{
			return 0;
		}
	}

	public virtual float MyArmor_Head {
		get
		{
			return 0;
		}
	}

	public virtual float MyArmor_Body {
		get
		{
			return 0;
		}
	}

	public virtual float MyArmor_RangedMod {
		get {
			return 1f;
		}
	}

	public virtual float MyH2HReach {
		get {
			return MyScale;
		}
	}

	public virtual Health_Manager.CorpusBlock[] MyCorpusTrack {
		get
		{
			return null;
		}
	}

	public virtual Dictionary<Stats_Manager.AttributeAction, float> MyActionValues {
		get
		{
			return null;
		}
	}

	public virtual StatCard_Chatter MyChatter {
		get
		{
			return null;
		}
	}

	public virtual bool HaveSkill(SkillsList inStat)
	{
		return false;
	}

	public virtual bool HaveBehavior(BehaviorList inStat)
	{
		return false;
	}

	public virtual bool HaveTrait(TraitList inStat)
	{
		return false;
	}

	public virtual bool HaveVocation(VocationList inStat)
	{
		return false;
	}

	public virtual bool HaveAnyVocations(List<VocationList> inStats) {
		return false;
	}

	public virtual bool HaveAllVocations(List<VocationList> inStats) {
		return false;
	}

	public virtual bool HaveSpecialTrait(SkillsList inStat)
	{
		return false;
	}

	private bool considerForAttack = true;

	/// <summary>
	/// Turning the flag off first clears every attacker's claim on this object, then stores it;
	/// turning it on only stores the flag.
	/// </summary>
	public virtual bool ConsiderForAttack {
		get {
			return considerForAttack;
		}
		set {
			if (!value)
				AI_TargetClaimer.ClearMyAttackers(this);
			considerForAttack = value;
		}
	}

	#endregion
	#region /================== STATE STUFF =====================/

	/// <summary>
	/// Spin speed is 12 divided by scale, raised by half in the Melee state: scale 2 in melee gives
	/// 12 / 2 * 1.5 = 9.
	/// </summary>
	public virtual float ReturnFacingSpinSpeed()
	{
		return 12 / MyScale * (myState == StateList.Melee ? 1.5f : 1f) ;
	}

	/// <summary>
	/// Changes state without whatever extra work overrides of SetState add. Entering Base stamps
	/// myFrame_LastBaseState and drops the knockdown shield; every call resets lastFoot and stamps
	/// the change time.
	/// </summary>
	public virtual void SetStateLite(StateList inState)
	{
		if (inState == StateList.Base)
		{
			myFrame_LastBaseState = Game_Manager.timeInSceneScaled;
			knockdownShield = false;
		}
		myState = inState;
		lastFoot = -1;
		myFrame_LastStateChange = Game_Manager.timeInSceneScaled;
	}

	/// <summary>
	/// Overridable entry point; in this base it does exactly what SetStateLite does.
	/// </summary>
	public virtual void SetState(StateList inState)
	{
		SetStateLite(inState);
	}

	/// <summary>
	/// Supplies a 0.05 fade; in this base the float overload ignores the fade and only its
	/// overrides can use it.
	/// </summary>
	public void SetState_ReturnToBase()
	{
		SetState_ReturnToBase(.05f);
	}

	public virtual void SetState_ReturnToBase(float inFade)
	{
		SetState(StateList.Base);
	}

	public virtual void SetStaggeredState(bool inStaggerMe)
	{
	}


	//	Are we doing stuff that we shouldn't be allowed to mess with?
	public virtual bool InUninterruptableAnimation()
	{
		return false;
	}
	//	Should the guy wake up, turn his colliders on, etc.

	public virtual bool AmAwake()
	{
		return true;
	}

	public virtual bool CanWakeupEnemies()
	{
		return !AmDead();
	}

	public virtual bool RidingPlatform()
	{
		return false;
	}

	public virtual Transform ReturnPlatform()
	{
		return null;
	}

	public virtual void UnregisterCutscene()
	{
		myCutscene = null;
	}

	#endregion
	#region /================== WEAPON STUFF ====================/

	public virtual Weapon_Stats ReturnUnarmed(int inHand)
	{
		return null;
	}

	public virtual Weapon_Stats ReturnUsedWeapon(int inHand = 0)
	{
		return null;
	}

	/// <summary>
	/// Checks hand 0 before hand 1, so a ranged weapon in the first hand wins, and null comes back
	/// when neither is ranged.
	/// </summary>
	public virtual Weapon_Stats ReturnUsedRanged()
	{
		if (ReturnUsedWeapon(0).AmRanged)
			return ReturnUsedWeapon(0);
		if (ReturnUsedWeapon(1).AmRanged)
			return ReturnUsedWeapon(1);
		return null;
	}

	//	If the character doesn't have the weapon+hand combo, will return unarmed
	public Weapon_Stats ReturnAttackingWeapon_Stats(ref DamageSource inSource, int inHand)
	{
		// A Melee request whose weapon is in the Unarmed category is turned into Unarmed. Because
		// the source is passed by ref, the caller's variable changes too and later damage code
		// sees Unarmed.
		if (inSource == DamageSource.Melee && ReturnUsedWeapon(inHand).WeaponCategory == WeaponCategories.Unarmed)
			inSource = DamageSource.Unarmed;
		if (inSource == DamageSource.Unarmed)
			return ReturnUnarmed(inHand);
		return ReturnUsedWeapon(inHand);
	}

	/// <summary>
	/// Unlike the ref overload, this one never converts Melee to Unarmed; only an explicit Unarmed
	/// source selects ReturnUnarmed.
	/// </summary>
	public Weapon_Stats ReturnAttackingWeapon_Stats(DamageSource inSource, int inHand)
	{
		if (inSource == DamageSource.Unarmed)
			return ReturnUnarmed(inHand);
		return ReturnUsedWeapon(inHand);
	}

	public virtual Weapon_Stats ReturnBlockingWeapon()
	{
		return ReturnUsedWeapon(0);
	}

	public virtual bool AmHoldItem(int inHand)
	{
		return false;
	}
	/// <summary>
	/// Fires through the first ranged weapon found, returning early when there is none.
	/// </summary>
	public virtual void FireSniperShot(Target_Object inTarget, Vector3 inLocation, bool amHeatseek)
	{
		Weapon_Stats sniperWeapon = ReturnUsedRanged();
		if(sniperWeapon == null || !sniperWeapon.AmRanged)
			return;

		// A weapon linked to a held model first leaves cover. While the camera sees this
		// character, it then waits until the held weapon's animator reports IK. The cover exit
		// stays in effect even when the shot is put off this way.
		if (sniperWeapon.LinkedHeld)
		{
			if (myState == StateList.Cover)
				SetState_ReturnToBase();
			//	Hey, not yet!
			if (seenByCamera && !sniperWeapon.LinkedHeld.myAnimator.ReturnIsIK())
				return;
		}
		// A target that is dodging, in cover or dead turns homing off, yet the target is still
		// passed whenever amHeatseek is set.
		bool seekingDead = inTarget && (inTarget.myState == StateList.Dodge || inTarget.myState == StateList.Cover || inTarget.myState == StateList.Dead);
		sniperWeapon.FireSniperRound(amHeatseek && !seekingDead, amHeatseek ? inTarget : null, inLocation);
		// Stamps the target's sniped-at time even for an unaimed shot, as long as a target was
		// given.
		if(inTarget)
			inTarget.myFrame_LastSnipedAt = Game_Manager.timeInSceneScaled;
	}

	public virtual bool AmValidSniperTarget()
	{
		return myState != StateList.Dead;
	}

	public virtual bool AttackerCanForgetMe(bool attackerWasAttacked)
	{
		return true;
	}

	public virtual Item_Armor ReturnArmor(Catalog_Armor.ArmorSlots inSlot)
	{
		return null;
	}

	#endregion
	#region /================== TARGETING ENEMIES ===============/

	//	Intended means it will point exactly where its told next frame,
	//  Final means it will angle up/down to best accomodate where its potentially going
	//	Feedback comes when the Final value is used to set the aim position in Mecanim,
	//	and when the frame is over, ApplyAim is called again, any places that aren't being run every frame
	//	but need an updated fix on the player will use the next frame's change between the last frame's final value,
	//	since the PreFinal calc likely won't change

	public virtual void RegulateLookPoint()
	{
		// Base behavior snaps the look point onto the final aim with no smoothing.
		lookPoint = aim_Final;
	}

	public void ResetAimAndLookPoints()
	{
		ForceAimAndLookPoints(myTransform.forward, true);
	}

	/// <summary>
	/// Sets every aim value, the look point and the animator's aim target to one point 20 units
	/// ahead and 2 up, scaled by lossyScale.x. At scale 1 facing +z, that is position + (0, 2, 20).
	/// The pivot aim is then updated with the current scaled time.
	/// </summary>
	public void ForceAimAndLookPoints(Vector3 inForward, bool setFacingGoal = true)
	{
		lookPoint = aim_Intended = aim_Final = aim_PreFinal = aim_FinalLastFrame = myAnimator.aimTarget = myTransform.position + (inForward * 20f + Vector3.up * 2f) * myTransform.lossyScale.x;
		myAnimator.UpdatePivotAim(Game_Manager.timeScaled);
		if (setFacingGoal)
			myAnimator.SetFacingGoal(inForward);
	}

	#endregion
	#region /============ SAY HELLO TO MY LITTLE FRIENDS! ============/

	/// <summary>
	/// Intangible parts stay out of the hitable list but are still indexed by type, so
	/// ReturnPartByType can still find them.
	/// </summary>
	public void RegisterPartLogger(PartLogger inPart)
	{
		if(inPart.Vitality != PartLogger.PartVitality.Intangible)
			myHitableParts.Add(inPart);
		if (!myPartsByType.ContainsKey(inPart.PartType))
		{
			myPartsByType.Add(inPart.PartType, new List<PartLogger>());
		}
		myPartsByType[inPart.PartType].Add(inPart);
	}

	public List<PartLogger> ReturnHitableParts()
	{
		return myHitableParts;
	}

	/// <summary>
	/// Random pick from the hitable list, with no check for disabled colliders.
	/// </summary>
	public PartLogger ReturnHitablePart()
	{
		return myHitableParts.RandomElement();
	}

	/// <summary>
	/// Returns the stored list itself, not a copy, or null when the type was never registered.
	/// </summary>
	public List<PartLogger> ReturnPartsByType(ModelParts inType)
	{
		if (!myPartsByType.ContainsKey(inType))
			return null;
		return myPartsByType[inType];
	}

	public PartLogger ReturnPartByType(ModelParts inType)
	{
		if (!myPartsByType.ContainsKey(inType))
			return null;
		return myPartsByType[inType].RandomElement();
	}

	public PartLogger ReturnPartByType_REDUNDANT(ModelParts inType)
	{
		return ReturnPartByType(inType);
	}

	/// <summary>
	/// Compares squared distances and skips parts whose collider is disabled. With no enabled part
	/// under a squared distance of 99999, about 316 units, lastIndex stays 0 and the first hitable
	/// part is returned.
	/// </summary>
	public PartLogger ReturnClosestPart(Vector3 checkFrom)
	{
		float dist;
		float shortestDist = 99999f;
		int lastIndex = 0;
		for (int i = 0; i < myHitableParts.Count; i++)
		{
			dist = (myHitableParts[i].myTransform.position - checkFrom).sqrMagnitude;
			if (dist >= shortestDist)
				continue;
			if (!myHitableParts[i].myCollider.enabled)
				continue;
			shortestDist = dist;
			lastIndex = i;
		}
		return myHitableParts[lastIndex];
	}

	#endregion
	#region /======================= ARE YOU A GODDAMN HUMAN OR SOMETHING? =====================/

	/// <summary>
	/// Converts seconds to scaled time at 60 per second and only ever extends the window: at time
	/// 600, 2 seconds asks for 720, but an existing 800 is kept. Does nothing while the state is
	/// permanent (-1).
	/// </summary>
	public void MakeInvincible(float inSeconds)
	{
		if(myFrame_InvincibleUntil > -1f)
			myFrame_InvincibleUntil = Mathf.Max(Game_Manager.timeInSceneScaled + inSeconds * 60f, myFrame_InvincibleUntil);
	}

	/// <summary>
	/// Permanent until EndInvincible; the timed overload will not shorten or replace it.
	/// </summary>
	public void MakeInvincible()
	{
		myFrame_InvincibleUntil = -1f;
	}

	/// <summary>
	/// Writing 0 clears both the permanent and the temporary state.
	/// </summary>
	public void EndInvincible()
	{
		myFrame_InvincibleUntil = 0f;
	}

	public virtual bool ReturnAmInvincible()
	{
		return ReturnAmInvincible(false);
	}

	/// <summary>
	/// &amp;&amp; binds before ||, so the result is true when invincibility is permanent, or when a
	/// temporary window is active and not being ignored.
	/// </summary>
	public virtual bool ReturnAmInvincible(bool ignoreTemporaryInvincibility)
	{
		return myFrame_InvincibleUntil == -1f || !ignoreTemporaryInvincibility && ReturnAmInvincible_Temporary();
	}

	/// <summary>
	/// Excludes the permanent -1 and is true only while the stored end time has not been reached.
	/// </summary>
	public virtual bool ReturnAmInvincible_Temporary()
	{
		return myFrame_InvincibleUntil > -1f && !PriteVan.ScaledTimerFrameReached(myFrame_InvincibleUntil);
	}

	public void MakeUnbreakable(float inSeconds)
	{
		if (myFrame_UnbreakableUntil > -1f)
			myFrame_UnbreakableUntil = Mathf.Max(Game_Manager.timeInSceneScaled + inSeconds * 60f, myFrame_UnbreakableUntil);
	}

	public void MakeUnbreakable()
	{
		myFrame_UnbreakableUntil = -1f;
	}

	public void EndUnbreakable()
	{
		myFrame_UnbreakableUntil = 0f;
	}

	/// <summary>
	/// Leaves a permanent (-1) unbreakable state in place and clears only a timed one.
	/// </summary>
	public void EndUnbreakable_TemporaryOnly()
	{
		if (myFrame_UnbreakableUntil > -1f)
		{
			EndUnbreakable();
		}
	}

	public virtual bool ReturnAmUnbreakable()
	{
		return ReturnAmUnbreakable(false);
	}

	/// <summary>
	/// Same rule as ReturnAmInvincible with the temporary test written inline; despite its name,
	/// the flag here controls the unbreakable window.
	/// </summary>
	public virtual bool ReturnAmUnbreakable(bool ignoreTemporaryInvincibility)
	{
		return myFrame_UnbreakableUntil == -1f || !ignoreTemporaryInvincibility && !PriteVan.ScaledTimerFrameReached(myFrame_UnbreakableUntil);
	}

	public void MakeIntangible(float inSeconds)
	{
		if (myFrame_IntangibleUntil > -1f)
			myFrame_IntangibleUntil = Mathf.Max(Game_Manager.timeInSceneScaled + inSeconds * 60f, myFrame_IntangibleUntil);
	}

	public void MakeIntangible()
	{
		myFrame_IntangibleUntil = -1f;
	}

	public void EndIntangible()
	{
		myFrame_IntangibleUntil = 0f;
	}

	public virtual bool ReturnAmIntangible()
	{
		return ReturnAmIntangible(false);
	}

	public virtual bool ReturnAmIntangible(bool ignoreTemporaryInvincibility)
	{
		return myFrame_IntangibleUntil == -1f || !ignoreTemporaryInvincibility && !PriteVan.ScaledTimerFrameReached(myFrame_IntangibleUntil);
	}

	public virtual bool AmTargetable()
	{
		return true;
	}

	public virtual bool AmBlocking()
	{
		return false;
	}
	/// <summary>
	/// Here this object is the attacker and inTarget the defender. A scale above 1.9 times the
	/// defender's makes the attack unblockable: 2.0 against 1.0 is unblockable, 1.8 against 1.0 is
	/// not.
	/// </summary>
	public virtual bool AttackerUnblockable(Target_Object inTarget, Weapon_Stats inWeapon)
	{
		return MyScale > inTarget.MyScale * 1.9f;
	}

	/// <summary>
	/// Stamps the loss time, resets trauma through Health_Manager and tells the health UI when one
	/// is attached.
	/// </summary>
	public virtual void LostACorpus()
	{
		myFrame_LostCorpus = Game_Manager.timeInSceneScaled;
		Health_Manager.ResetTrauma(this);
		if (myHealthUI)
			myHealthUI.LostCorpus();
	}

	#endregion

	#region /======= OW FUCK DAMMIT WHY! ========/

	/// <summary>
	/// Updates the hit timers before flashing the health UI, so the UI sees the new hit time.
	/// </summary>
	public virtual void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
	{
		ApplyHitTimer(inSource);
		if (myHealthUI)
			myHealthUI.FlashHit(inDmg, inAttacker);
	}

	/// <summary>
	/// Hand-to-hand hits feed the tantrum counter and their own timestamp; every source then goes
	/// through the plain ApplyHitTimer.
	/// </summary>
	public void ApplyHitTimer(DamageSource inSource)
	{
		if (inSource == DamageSource.Melee || inSource == DamageSource.Unarmed)
		{
			// A melee hit within UI_TantrumCounter.AngryFrames of the previous one adds to the
			// count. A hit outside that window, or one taken while angry, ragdolled, synched or
			// dead, restarts it at 1. Three quick hits give 1, 2, 3, and a tantrum-capable
			// character's counter UI updates on the second and third.
			if (TantrumHit_ValidState())
			{
				timesHitMelee_BeforeAngry++;
				if (timesHitMelee_BeforeAngry >= 2 && am_Tantrum)
				{
					UI_TantrumCounter.SetTantrumHits(this, timesHitMelee_BeforeAngry);
				}
			}
			else
			{
				timesHitMelee_BeforeAngry = 1;
			}
			// Stamped only after the check above, so the window is measured from the previous
			// hand-to-hand hit, not this one.
			myFrame_LastHit_H2H = Game_Manager.timeInSceneScaled;
		}
		ApplyHitTimer();
	}

	public bool TantrumHit_ValidState()
	{
		return PriteVan.ScaledTimeSinceFrame(myFrame_LastHit_H2H) < UI_TantrumCounter.AngryFrames && myStunAction != StunAction.Angry && !amRagdoll && !amSynched && !AmDead();
	}

	/// <summary>
	/// Stamps the last-hit time and the heal timer to now, whatever the damage source.
	/// </summary>
	public void ApplyHitTimer()
	{
		myFrame_LastHit = Game_Manager.timeInSceneScaled;
		myFrame_Heal = Game_Manager.timeInSceneScaled;
	}

	/// <summary>
	/// Flashes only for Crit or Hit severity on a living, on-camera character whose attacker exists
	/// and is not its synch partner. One side must be the player, the HUD must not be locked and
	/// hit registration must be enabled in the options.
	/// </summary>
	public virtual void FlashAfterHit(Target_Object inAttacker, float inMult, Combat_CharacterHit.HitSeverity inSeverity)
	{
		if (UI_Game.HudLocked())
			return;
		if (!Game_Manager.gameOptions.UI_HitReg)
			return;
		if (!seenByCamera)
			return;
		if (inSeverity != Combat_CharacterHit.HitSeverity.Crit && inSeverity != Combat_CharacterHit.HitSeverity.Hit)
			return;
		if (myState == StateList.Dead)
			return;
		if (!inAttacker)
			return;
		if (synchPartner == inAttacker)
			return;
		//	Only apply my damage if I or them are the player
		if (!amPlayer && !inAttacker.amPlayer)
			return;
		//	Only flash if I'm not already doing so.
		if (myFlashColor != null)
			return;
		// The player flashes in Combat_Manager.HitColor_Player and everyone else in
		// HitColor_Enemy, each multiplied by inMult.
		if (amPlayer)
			FlashAfterHit_Player(inMult);
		else
			FlashAfterHit_Enemy(inMult);
	}

	void FlashAfterHit_Player(float inMult)
	{
		FlashColor(Combat_Manager.HitColor_Player * inMult,8,1);
	}

	void FlashAfterHit_Enemy(float inMult)
	{
		FlashColor(Combat_Manager.HitColor_Enemy * inMult,5,1);
	}

	public virtual float ReturnDamageAfterBonuses(DamageType inType, DamageSource inSource, float inDmg)
	{
		return inDmg;
	}

	public virtual float ReturnDamageAfterAveraging(DamageType inType, DamageSource inSource, float inDmg, bool onlyReduce)
	{
		return inDmg;
	}

	public virtual Transform ReturnAimPoint_Default()
	{
		return myAnimator.ReturnAimAtPoint();
	}

	public virtual Transform ReturnAimPoint_Head()
	{
		return myAnimator.ReturnTopPoint();
	}

	public virtual Transform ReturnAimPoint_Base()
	{
		return myAnimator.ReturnParentPoint();
	}

	public virtual Transform ReturnAimPoint_Floor()
	{
		return myAnimator.ReturnFloorPoint();
	}

	public virtual Transform ReturnAimPoint_View()
	{
		return ReturnAimPoint_Head();
	}

	public virtual Vector3 ReturnCoverPoint_View()
	{
		return ReturnAimPoint_View().position;
	}

	public virtual Collider ReturnAimCollider_Default()
	{
		return collider_Default;
	}

	public virtual Collider ReturnAimCollider_Head()
	{
		return collider_Head;
	}

	/// <summary>
	/// Records an attacker that exists, is not despawning and has an attackable faction, then may
	/// switch this controller's kill target to it. The switch chance is .05 + (1 - i) * .15, so
	/// slot 0 uses 0.2 and slot 1 uses 0.05. Returns whether the attacker was recorded.
	/// </summary>
	public virtual bool SetLastAttacker(Target_Object inSource, int i = 0)
	{
		if (inSource && !inSource.AmDespawning && Combat_Manager.FactionIsAttackable(this, inSource))
		{
			myLastAttacker[i] = inSource;
			if (AI_Manager.Decide_ChangeTargetsToMyAttacker(myController, inSource, .05f + (2 - i - 1) * .15f))
			{
				AI_Manager.SetKillTarget(myController, inSource);
			}
			return true;
		}
		return false;
	}

	#endregion
	#region /================= RECOILS and ATTACK SPEEDS ==========================/
	public virtual float MyRecoil {
		get {
			return 0f;
		}
	}

	public virtual void ReduceRecoil(float inAmount) { }

	//	How fast can your melee attacks be?
	public virtual void CalculateMeleeSpeed(float inBonus, int inHand, Combatant_Base.MeleePhase inPhase) { }
	public virtual void EndMeleeAttack_Between() { }
	public virtual void EndMeleeAttack_Finished() { }

	public virtual void SuccessfulHit(Target_Object inVictim, bool killedEnemy, DamageSource inDmgSource, float inDmg, Combat_CharacterHit.HitSeverity inHitSeverity)
	{
	}

	#endregion

	#region /================= THROW STUFF =================/

	/// <summary>
	/// Heavy swings ask for 0.5 and others for 0.1; PlayVoice then pulls these toward 1, giving
	/// 0.55 and 0.19.
	/// </summary>
	public virtual void SwungWeapon()
	{
		PlayVoice(VoiceTypes.Attack, inMeleeHeavy ? .5f : .1f);
	}

	/// <summary>
	/// Always tries the dizzy chance against the Body part.
	/// </summary>
	public bool ApplyStunHit(float inDizzyChance, bool overrideResist, bool amCrit)
	{
		return AttemptDizzyChance(inDizzyChance, ModelParts.Body, overrideResist, amCrit);
	}

	public virtual bool AttemptDizzyChance(float inDizzyChance, ModelParts inPartHit, bool overrideResist, bool amCrit)
	{
		return false;
	}

	public virtual void ApplyStun(ModelParts inPartHit, bool inCrit = false, StunAction inAction = StunAction.NONE)
	{
		
	}

	/// <summary>
	/// Resolves the card's override before taking its clip, then uses the clip-based overload.
	/// </summary>
	public void ApplyStun(StatCard_Animation inCard, StunAction inAction = StunAction.NONE)
	{
		ApplyStun(inCard.OrOverride().ReturnAnimClip(), inAction);

	}

	public virtual void ApplyStun(AnimationClip inAnim, StunAction inAction = StunAction.NONE)
	{

	}

	//	When a thing is heavy and powerful. Violent, even.
	//	For main characters
	public virtual void ApplyKnockbackHit(float knockdown, float impact, float stun, Vector3 dir, PartLogger hitPart, Vector3 knockdownVelocity)
	{

	}

	/// <summary>
	/// Breaks any synch before entering Stun, then fades to the named state on animator layer 0
	/// over 0.05.
	/// </summary>
	public void ApplyStun(string inState)
	{
		CancelSynch();
		SetState(StateList.Stun);
		myAnimator.SetLayerAnimationFade(inState, 0, .05f);
	}


	/// <summary>
	/// In this base this simply tries ApplyRagdoll, which reports false unless overridden.
	/// </summary>
	public virtual bool AttemptRagdoll()
	{
		return ApplyRagdoll();
	}

	//	Copied over from Squad_Regime_Base "ActionDriveBy"
	public virtual bool ApplyRagdoll()
	{
		return false;
	}

	public virtual void EndRagdoll()
	{

	}

	/// <summary>
	/// Marks the object Dead, records the killer, releases this controller's target claim and
	/// breaks synch unless the animation is locked to it.
	/// </summary>
	public virtual void CondemnMe(Target_Object inKiller, KillSource inSource, bool amHeadshot = false)
	{
		SetState(StateList.Dead);
		SetMyKiller(inKiller);
		AI_TargetClaimer.UnclaimMyTarget(myController);
		if (!synchAnimLock)
			CancelSynch();
		// A death rattle from the personal interface takes precedence. Only when none is spoken
		// and a killer is known does the 10% Died chatter roll run.
		if (!myPersonalInterface.AttemptSpeakDeathRattle() && myKiller)
			SpeakChatter(ChatterTypes.Died, .1f);
		// Runs last, and SetMyKillSource keeps any non-Damage source already set.
		SetMyKillSource(inSource);
	}

	/// <summary>
	/// A null killer is ignored. The first killer may get a Celebrate one-shot if it has a
	/// controller that does combat emotes and counts this object as attackable. Later calls replace
	/// myKiller without another celebration.
	/// </summary>
	public void SetMyKiller(Target_Object inKiller)
	{
		if (!inKiller)
			return;
		if (!myKiller && inKiller.HaveController() && inKiller.myController.DoBehavior_CombatEmotes() && Combat_Manager.FactionIsAttackable(inKiller, this))
			Controller_NPC.AttemptAddOneShot(inKiller.myController, new AI_OneShots.OneShots (AI_OneShots.OS_Celebrate));
		myKiller = inKiller;
	}

	/// <summary>
	/// Only the first non-Damage source sticks: after God is set, a later Damage or other source is
	/// ignored.
	/// </summary>
	public void SetMyKillSource(KillSource inSource)
	{
		if (myKillSource == KillSource.Damage)
			myKillSource = inSource;
	}

	/// <summary>
	/// These overloads fill in any missing argument from myKiller and myKillSource.
	/// </summary>
	public void KillMe()
	{
		KillMe(myKiller, myKillSource);
	}

	public void KillMe(KillSource inSource)
	{
		KillMe(myKiller, inSource);
	}

	public void KillMe(Target_Object inKiller)
	{
		KillMe(inKiller, myKillSource);
	}

	/// <summary>
	/// Credits the killer through RecordKill when one exists, then resolves any quest marker on
	/// this object.
	/// </summary>
	public virtual void KillMe(Target_Object inKiller, KillSource inSource)
	{
		if (inKiller)
			inKiller.RecordKill(this);
		CheckForAndResolveQuestMarker();
	}

	protected virtual void RecordKill(Target_Object inVictim)
	{
	}

	public virtual bool CanOnlyLoseCorpusToPlayer()
	{
		return false;
	}

	/// <summary>
	/// Leaves the room and retires the controller first. It then disables the collider inside a try
	/// that swallows any exception, so base.DeSpawn still runs.
	/// </summary>
	public override void DeSpawn()
	{
		if(myRoom)
			myRoom.LeaveRoom(this);
		RetireController();
		try
		{
			myCollider.enabled = false;
		}
		catch
		{
		}
		base.DeSpawn();
	}

	/// <summary>
	/// Both paths end with myController set to null, so HaveController returns false afterward.
	/// </summary>
	public void RetireController()
	{
		if (myController != null)
		{
			myController.LostConnection();
		}
		else
		{
			AI_TargetClaimer.UnclaimMyTarget(myController);
		}
		myController = null;
	}

	public virtual bool ReturnIncapacitated()
	{
		return false;
	}

	public virtual bool AmDead()
	{
		return Health_Manager.ReturnCharacterDead(this);
	}

	/// <summary>
	/// Dead, and PriteVan.ScaledTimerFrameReached reports myFrame_Died plus 45 reached.
	/// </summary>
	public virtual bool ReturnAppearDeadAndInert()
	{
		return AmDead() && PriteVan.ScaledTimerFrameReached(myFrame_Died, 45);
	}

	/// <summary>
	/// Needs both Health_Manager's dead verdict and the Dead state; the setter discards its value.
	/// </summary>
	public virtual bool HaveRunKillMe {
		get {
			return AmDead() && myState == StateList.Dead;
		}
		set {
		}
	}

	/// <summary>
	/// The AmDespawning guard keeps a repeated call from running KillMe and DeSpawn twice.
	/// </summary>
	public virtual void RemoveFromGame()
	{
		if (AmDespawning)
			return;
		KillMe();
		DeSpawn();
	}

	//	Mostly, Riot juggernauts can no longer be cold-blooded executed
	//	(By anyone), So they have a bool to prevent that
	public virtual bool HasDeathFlag(DeathFlags inFlag)
	{
		return false;
	}

	//	From an in-game trigger effect
	public virtual void GiveDeathFlag(DeathFlags inFlag)
	{
		
	}

	public void CheckForSlowMoDeath(Target_Object inAttacker)
	{
		CheckForSlowMoDeath(inAttacker, Vector3.zero);
	}

	/// <summary>
	/// Triggers slow motion and camera shake when the player dies, a boss dies, or the last enemy
	/// of a room goes down.
	/// </summary>
	public void CheckForSlowMoDeath(Target_Object inAttacker, Vector3 inDir)
	{
		bool bossDeath = HaveController() && myController.AmType_Boss();
		// A last-enemy death needs a player killer or Arena mode, an empty room, an aware
		// controller, and either no active waves or a first tandem with no active and no remaining
		// squads.
		bool lastEnemyDown = ((inAttacker && inAttacker.amPlayer) || Game_Manager.currentGameMode == GameModes.Arena)
			&& myRoom && !myRoom.EnemiesPresent && HaveController() && myController.myAlertStatus != AI_Wakeup.AlertStatus.Unaware
			&& (Wave_Manager.NoWavesActive() || Wave_Manager.currentManager.TandemsToSpawn[0].activeSquads.Count + Wave_Manager.currentManager.TandemsToSpawn[0].myWaves[0].remainingSquads.Count == 0);
		if (!amPlayer && !bossDeath && !lastEnemyDown)
			return;
		Game_Manager.SlowMo(.2f, .2f);
		Cam_Main.CamShake(30, false);
		// Only a combatant outside the player squad gets the ragdoll push, and only when a
		// direction was given, mostly along it with a fifth of upward lift.
		if (myType_Combatant && !Squad_Main.AmPlayerSquad(myType_Combatant.myData.mySquad) && inDir != Vector3.zero)
			myType_Combatant.myAnimator.ApplyRagdollForce(inDir * .8f + Vector3.up * .2f, 15f, ReturnPartByType_REDUNDANT(ModelParts.Body));
		// 999 is above 1, so PlayVoice skips its random roll and the cheer is never dropped by
		// chance.
		if (inAttacker)
			inAttacker.PlayVoice(VoiceTypes.Cheer, 999f);
	}

	#endregion

	#region /================= POSITION STUFF =================/

	public virtual void EndAction()
	{
		CheckRootUpdate();
	}

	/*  Happens when you emerge from the dirt with body parts stuck in the terrain.
	 *  Consider fixing this by just upping the dang the terrain settings.
	 */
	public void CheckRootUpdate()
	{
		myAnimator.CheckStartRootUpdate();
	}

	#endregion

	/*	Regular movement.
	 *	Past this point, the calculatedVelocity total is used by sync,
	 *	so be versatile with it.
	 */

	public virtual bool InActiveDodge(bool mustBeInvincible = false)
	{
		return myState == StateList.Dodge;
	}

	public virtual bool InLesserDodge(bool mustBeInvincible = false)
	{
		return false;
	}

	public virtual bool AmDodgeInvincible()
	{
		return false;
	}

	public virtual void DecideLastMinuteDodge(Vector3 inDir)
	{
	}

	public virtual void DecideLastMinuteDodge(HitData inHit)
	{
		DecideLastMinuteDodge(inHit.myDir);
	}

	public virtual void DecideLastMinuteDodge(Bullet_Main inBullet, HitData inHit)
	{
		DecideLastMinuteDodge(inHit);
	}

	public virtual bool DecideDodgeThrown(Vector3 inWeaponDir)
	{
		return false;
	}

	public virtual bool CanCancelAction(StateList inState)
	{
		return true;
	}

	public virtual void ReserveActionForCancel(StateList cancelFrom)
	{
	}

	public virtual bool AmInExecute
	{
		get { return false; }
	}

	public virtual bool ReturnCanSynched()
	{
		return false;
	}

	public bool ReturnSynchPartnerSizeCheck(Target_Object inPotentialPartner)
	{
		return Mathf.Abs(MyScale - inPotentialPartner.MyScale) <= .2f;
	}

	public virtual void CancelSnap()
	{
		
	}

	public virtual bool CancelSynch()
	{
		return true;
	}

	public virtual void LockSynchAnimation()
	{
	}

	/// <summary>
	/// Projects along the current rigidbody velocity at a quarter of the given time: velocity (8,
	/// 0, 0) and 2 seconds give a point 4 units ahead.
	/// </summary>
	public Vector3 ReturnVelocityPositionByTime(float inSeconds)
	{
		return myTransform.position + myRigidbody.velocity * (inSeconds / 4f);
	}

	/// <summary>
	/// The prediction goes through Spawn_Manager.ReturnSpawnLocation; when that returns the
	/// prediction unchanged, the character's current position is used instead.
	/// </summary>
	public Vector3 ReturnVelocityPositionByTime_ValidOnly(float inSeconds)
	{
		Vector3 predictLocation = ReturnVelocityPositionByTime(inSeconds);
		Vector3 launderedLocation = Spawn_Manager.ReturnSpawnLocation(predictLocation, .1f, 10,0,false,false);
		if (predictLocation == launderedLocation)
			launderedLocation = myTransform.position;
		return launderedLocation;
	}

	/// <summary>
	/// Keeps previousVelocity equal to the new velocity so both trackers agree.
	/// </summary>
	public virtual void ApplySuddenVelocityToCharacter(Vector3 inForce)
	{
		myRigidbody.velocity = previousVelocity = inForce;
	}

	/*	When you are getting sent flying, and your animations are ragdoll or locked into a launch pose,
	 *	Use this to stop movement.
	 */
	public void StopMoving()
	{
		// Zeroes the rigidbody velocity and both velocity trackers in one step.
		myRigidbody.velocity = previousVelocity = calculatedVelocity = Vector3.zero;
	}



	/// <summary>
	/// The animator's Am_Falling bool and amFalling are kept in step by this and EndFalling.
	/// </summary>
	public void BeginFalling()
	{
		haveCheckedFall = 2;
		myAnimator.myAnim.SetBool("Am_Falling", true);
		amFalling = true;
	}

	public void EndFalling()
	{
		haveCheckedFall = 0;
		myAnimator.myAnim.SetBool("Am_Falling", false);
		amFalling = false;
	}

	public bool AmFalling()
	{
		return amFalling;
	}

	/// <summary>
	/// Any value of i except 1 adds a landing puff and, for bodies of mass 100 or more, a camera
	/// shake of mass / 3 (150 gives 50). Every landing plays the sound.
	/// </summary>
	public virtual void LandFromFall(int i, float inVol)
	{
		if (i != 1)
		{
			if (myRigidbody.mass >= 100f)
			{
				Cam_Main.CamShake_Clamped(myRigidbody.mass / 3f, myTransform.position);
			}
			LandingPuff();
		}
		PlayLandingSound(i, myTransform.position, inVol);
		// Restores the layer that LeapAtEvent switched to Debris for the flight.
		if (gameObject.layer == LayerMask.NameToLayer("Debris"))
		{
			gameObject.layer = LayerMask.NameToLayer("Character");
		}
	}

	public virtual void PlayLandingSound(int i, Vector3 inPoint, float inVol)
	{
	}

	public virtual void LandingPuff()
	{
	}

	/*	Used when you want to bypass your own spin or control.
	 *	Like for UI menus or pauses.
	 */
	public virtual bool CanLookAroundInVehicle()
	{
		return false;
	}

	public void AttemptLeap(Vector3 inLeapTo)
	{
		AttemptLeap(inLeapTo, 1, 15f, JumpAction.Jump);
	}

	float leapHeightMult = 1;

	/// <summary>
	/// Stores the target for LeapAtEvent, enters Stun through SetStateLite, plays the Leaping layer
	/// animation, makes the body non-kinematic and marks it falling. Only actions other than Jump
	/// flash a danger warning.
	/// </summary>
	public virtual void AttemptLeap(Vector3 inLeapTo, float heightMult, float capMaxDistance, JumpAction inJumpAction)
	{
		leapHeightMult = heightMult;
		// A target outside a box of twice the cap is clamped to capMaxDistance. The clamped value
		// is the offset added to the current position.
		if (!PriteVan.CheckInBox(inLeapTo, myTransform.position, capMaxDistance * 2f))
			inLeapTo = myTransform.position + (inLeapTo - myTransform.position).normalized * Mathf.Min(capMaxDistance, (inLeapTo - myTransform.position).magnitude);
		leapTo = inLeapTo;
		myAnimator.SetFacingGoal(leapTo - myTransform.position);
		SetStateLite(StateList.Stun);
		myAnimator.SetLayerAnimation("Leaping");
		myAnimator.SetFacingGoal(leapTo - myTransform.position);

		myRigidbody.isKinematic = false;
		reCheckLeapTarget = false;
		BeginFalling();
		if (inJumpAction != JumpAction.Jump)
		{
			Combat_Manager.DangerAttackFlash(this);
		}
	}

	/// <summary>
	/// Runs from the animation event and turns the stored target into a launch velocity.
	/// </summary>
	public virtual void LeapAtEvent()
	{
		if (myJumpAction == JumpAction.Unplanned)
		{
			leapTo = Vector3.MoveTowards(Position, aim_Final, 30);
		}
		// Flight time grows with distance: 34 units gives 0.8 + 34 / 85 = 1.2 seconds, then
		// multiplied by the height factor AttemptLeap stored.
		float leapTime = 0.8f + Vector3.Distance(Position, leapTo) / 85f;
		leapTime *= leapHeightMult;
		// An unplanned jump keeps its aim-based target. Otherwise, with a recheck requested and
		// the target in sights, the jump aims where the melee target is predicted to be after the
		// flight time.
		if (myJumpAction != JumpAction.Unplanned && reCheckLeapTarget && myMeleeTarget != null && myController.targetInSights)
			leapTo = myMeleeTarget.ReturnVelocityPositionByTime_ValidOnly(leapTime);
		reCheckLeapTarget = false;
		Vector3 velocityToApply = PriteVan.CalculateTrajectoryVelocity(Position, leapTo, leapTime);
		ApplySuddenVelocityToCharacter(velocityToApply);

		myAnimator.SetFacingGoal(leapTo - Position);
		BeginFalling();
		landOnADime = true;

		PlayVoice(VoiceTypes.Grunt, 1);

		Audio_Manager.PlaySound("event:/Foley/Char Movement/Jump", Position, 1);

		// Apart from grapple and unplanned jumps by combatants, the jumper moves from the
		// Character layer to Debris for the flight; LandFromFall moves it back.
		if (!myType_Combatant || (myType_Combatant.myJumpAction != JumpAction.Grapple && myType_Combatant.myJumpAction != JumpAction.Unplanned))
		{
			if (gameObject.layer == LayerMask.NameToLayer("Character"))
			{
				gameObject.layer = LayerMask.NameToLayer("Debris");
			}
		}
		safeFromFallDamage = true;
	}



	#region================================= VOICE STUFF =================================/

	/// <summary>
	/// Creates the full key set, Buy, Sell and Interact included, so every lookup by voice type
	/// finds an entry; subclasses can override it to supply their own paths.
	/// </summary>
	protected virtual void SetVoice()
	{
		VoiceList = new Dictionary<VoiceTypes, string>
		{
			{VoiceTypes.Angry, "" },
			{VoiceTypes.Attack, "" },
			{VoiceTypes.BigAttack, "" },
			{VoiceTypes.Cheer, "" },
			{VoiceTypes.Laugh, "" },
			{VoiceTypes.Affirmative, "" },
			{VoiceTypes.Dialogue, "" },
			{VoiceTypes.Grunt, "" },
			{VoiceTypes.Pain, "" },
			{VoiceTypes.Death, "" },
			{VoiceTypes.Gasp, "" },
			{VoiceTypes.Buy, "" },
			{VoiceTypes.Sell, "" },
			{VoiceTypes.Interact, "" },
		};
	}

	/// <summary>
	/// Direct index, so SetVoice must have run first.
	/// </summary>
	public string ReturnVoiceSFX(VoiceTypes inVoice)
	{
		return VoiceList[inVoice];
	}

	/// <summary>
	/// Does nothing while voices are off; otherwise it plays louder than normal voices, at 1.5
	/// times the voice volume multiplier.
	/// </summary>
	public void PlayVoice_Narration(VoiceTypes inVoice)
	{
		if (!Audio_Manager.Voices_On)
			return;
		Audio_Manager.PlaySound_ReplacePrevious(ref ref_Narrationvoice, VoiceList[inVoice], 1.5f * Audio_Manager.VolumeMult_Voices);
	}

	public bool PlayVoice(VoiceTypes inVoice)
	{
		return PlayVoice(inVoice, 999f);
	}

	public bool PlayVoice(VoiceTypes inVoice, float inChance)
	{
		return PlayVoice(inVoice, inChance, false, false);
	}

	public virtual bool PlayVoice(VoiceTypes inVoice, float inChance, bool interruptAlreadyPlaying, bool ignoreDeath)
	{
		return PlayVoice(inVoice, inChance, 1f, interruptAlreadyPlaying, ignoreDeath);
	}

	/// <summary>
	/// Dead characters stay silent unless ignoreDeath is set. Chances above 1 skip the roll
	/// entirely.
	/// </summary>
	public virtual bool PlayVoice(VoiceTypes inVoice, float inChance, float volMod, bool interruptAlreadyPlaying, bool ignoreDeath = false)
	{
		if (HaveRunKillMe && !ignoreDeath)
			return false;
		if (!Audio_Manager.Voices_On)
			return false;
		//	Add logarithmic random element to compensate for cluster call outs
		if (inChance <= 1 && !PriteVan.RandomChance(Mathf.Lerp(inChance, 1, TalkChanceLerpAmount)))
			return false;
		volMod *= Audio_Manager.VolumeMult_Voices;
		// VoicePriority is indexed with the same key, so a voice type needs an entry there as well
		// as in VoiceList.
		return Voice_Box.PlayVoice(this, VoiceList[inVoice], VoicePriority[inVoice], volMod, interruptAlreadyPlaying);
	}

	public bool VoiceAlreadyPlaying()
	{
		return Voice_Box.ReturnAmPlaying(this);
	}

	/// <summary>
	/// With dontInterruptDeathVoice set, a playing emitter whose priority is at least Death's (50)
	/// is left running.
	/// </summary>
	public void StopVoice(bool dontInterruptDeathVoice = false)
	{
		if (dontInterruptDeathVoice && myVoiceEmitter && myVoiceEmitter.belveliaVar_Priority >= VoicePriority[VoiceTypes.Death])
		{
			return;
		}
		Voice_Box.StopVoice(this);
	}

	public virtual float VoiceVolumeMult
	{
		get { return 1f + Game_Manager.currentManager.VolBoost_Voices; }
	}

	/// <summary>
	/// A random claimant's owner speaks at a 0.25 chance, which PlayVoice raises to 0.325; false
	/// when nothing has claimed this object.
	/// </summary>
	public bool CueAttackerVoice(VoiceTypes inVoice)
	{
		if (!myTargetClaimer || myTargetClaimer.myClaimants.Count <= 0)
			return false;
		return myTargetClaimer.myClaimants.RandomElement().myOwner.PlayVoice(inVoice, .25f);
	}

	public virtual bool CueAllyVoice(VoiceTypes inVoice)
	{
		return false;
	}

	/// <summary>
	/// Needs chatter enabled, the same room as the camera, a passed random roll, and a position the
	/// camera can see.
	/// </summary>
	public bool CanChatter(float inChance)
	{
		return Game_Manager.gameOptions.Game_Chatter_On && myRoom == Cam_Main.currentRoom && PriteVan.RandomChance(inChance) && Cam_Main.ReturnCameraSees(myTransform.position);
	}

	/// <summary>
	/// In this base, passing CanChatter is all that happens; nothing is spoken.
	/// </summary>
	public virtual bool SpeakChatter(ChatterTypes inType, float inChance)
	{
		if (!CanChatter(inChance))
			return false;
		return true;
	}

	/// <summary>
	/// Reports success without speaking anything in this base.
	/// </summary>
	public virtual bool SpeakChatter(ChatterTypes inType)
	{
		return true;
	}

	public Popup.Popup_Base SpeakLine(string inLine)
	{
		return SpeakLine(inLine, 999);
	}

	/// <summary>
	/// Reads font, style, size and color from MyChatter, so it needs a non-null chatter card.
	/// </summary>
	public virtual Popup.Popup_Base SpeakLine(string inLine, int inPriority)
	{
		myPersonalInterface.SpeakLine(inLine, UI_Popup.PopupType.Chatter, MyChatter.Font, MyChatter.Style, MyChatter.Size, MyChatter.Color, inPriority);
		return myPersonalInterface.mySpeech;
	}

	/// <summary>
	/// Starts the voice before the text popup; the voice goes through the 999 chance, so no roll is
	/// made.
	/// </summary>
	public virtual Popup.Popup_Base SpeakLine(string inLine, int inPriority, VoiceTypes inVoice)
	{
		PlayVoice(inVoice);
		return SpeakLine(inLine, inPriority);
	}

	#endregion

	#region /================================ MORE MOVEMENT EVENTS ===================================/

	private FMOD.Studio.EventInstance sfx_Shot;

	public virtual void PlayHitSound(int i, Vector3 inLoc, float inVol = 1f)
	{
	}

	#endregion

	/// <summary>
	/// Reuses the cached node unless skipChecks is set, there is no controller, it is the
	/// controller's pulse time, or nothing is cached.
	/// </summary>
	public override Path_Node AssignClosestNode(bool skipChecks)
	{
		if (!skipChecks && HaveController() && !myController.IsPulseTime() && myClosestNode)
			return myClosestNode;
		return AssignClosestNode();
	}

	/// <summary>
	/// Waypoints that carry a direction turn the character to face it when the path ends.
	/// </summary>
	public virtual void PathComplete(Pathfind_Main.WaypointData inWP)
	{
		if(inWP.HaveDir())
			ForceAimAndLookPoints(inWP.myDir, true);
	}

	/// <summary>
	/// Copies into the existing list instead of keeping inPath, so later changes to inPath do not
	/// affect it.
	/// </summary>
	public void SetWaypointPath(List<Pathfind_Main.WaypointData> inPath)
	{
		myWaypoints.Clear();
		myWaypoints.AddRange(inPath);
	}

	public virtual bool AmDoorPath_Approaching()
	{
		return myWaypoints.Count > 0 && myWaypoints[0].myPurpose == Pathfind_Main.PathPurpose.DoorSeek;
	}

	public virtual bool AmDoorPath_Inside()
	{
		return myWaypoints.Count > 0 && myWaypoints[0].myPurpose == Pathfind_Main.PathPurpose.DoorInside;
	}

	/// <summary>
	/// Movement needs the Base state plus one of: floor contact, no gravity, off-camera behavior
	/// turned off, or a trigger collider.
	/// </summary>
	public virtual bool ReturnCanMove()
	{
		return myState == StateList.Base && (amTouchingFloor || !myRigidbody.useGravity || !actNormalWhileOffCamera || myCollider.isTrigger);
	}

	#region /========================= FOOTSTEPS AND EVENT FUNCTIONS =======================/

	public virtual void NewEvent(string inCat)
	{
	}

	public virtual void RunEvent(string inCat)
	{
	}

	/// <summary>
	/// Animation-driven landing at full volume.
	/// </summary>
	public void LandEvent(int i)
	{
		LandFromFall(i,1);
	}

	public void JumpEvent()
	{
		Audio_Manager.PlaySound("event:/Foley/Char Movement/Jump", Position, 1);
	}

	/// <summary>
	/// The int is cast to VoiceTypes; the 999 chance always plays and may interrupt a running
	/// voice.
	/// </summary>
	public virtual void VoiceEvent(int i)
	{
		PlayVoice((VoiceTypes)i, 999f, true, false);
	}

	/// <summary>
	/// 0.2 becomes 0.28 after PlayVoice pulls it toward 1.
	/// </summary>
	public virtual void VoiceEvent_20(int i)
	{
		PlayVoice((VoiceTypes)i, .2f, true,false);
	}

	public void SpeakEvent(string inLine)
	{
		SpeakLine(inLine, 999);
	}

	public void ChatterEvent(int inChatter)
	{
		SpeakChatter((ChatterTypes)inChatter, 999f);
	}

	public void WeaponSoundEvent(int inEnum)
	{
		Weapon_Stats.PlaySound(ReturnUsedWeapon(0), (WeaponSounds)inEnum);
	}

	/// <summary>
	/// Passes -1 as the hand index, while SlamEvent_Sourced passes 0.
	/// </summary>
	public void SplodeEvent(UnityEngine.Object inObject)
	{
		Combat_Manager.MeleeEvent_Slam(this, -1, inObject as StatCard_Explosion);
	}

	/// <summary>
	/// Skips quietly when no explosion card has that name.
	/// </summary>
	public void SplodeEvent_ByName(string inName)
	{
		var card = StatCard_Base.ReturnCardByName<StatCard_Explosion>(inName);
		if (card)
			SplodeEvent(card);
	}

	public void SplodeEvent_Friendly(UnityEngine.Object inObject)
	{
		Bullet_Main.CreateAOE(myTransform.position, Vector3.up, inObject as StatCard_Explosion, myRoom, this, false, true, true);
	}

	public void SplodeEvent_Friendly_ByName(string inName)
	{
		var card = StatCard_Base.ReturnCardByName<StatCard_Explosion>(inName);
		if (card)
			SplodeEvent_Friendly(card);
	}

	/// <summary>
	/// Spawns at hand 0's unarmed weapon, lowered to the character's own height so the blast sits
	/// at floor level.
	/// </summary>
	public void SplodeEvent_Friendly_Hand(UnityEngine.Object inObject)
	{
		Vector3 putStuffHere = ReturnUnarmed(0).Transform.position;
		putStuffHere.y = myTransform.position.y;
		Bullet_Main.CreateAOE(putStuffHere, Vector3.up, (inObject as StatCard_Explosion), myRoom, this, false, true, true);
	}

	public void SplodeEvent_Friendly_Hand_ByName(string inName)
	{
		var card = StatCard_Base.ReturnCardByName<StatCard_Explosion>(inName);
		if (card)
			SplodeEvent_Friendly_Hand(card);
	}

	public virtual void SlamEvent_Sourced(UnityEngine.Object inObject)
	{
		Combat_Manager.MeleeEvent_Slam(this, 0, inObject as StatCard_Explosion);
	}

	public virtual void SlamEvent(int inHand)
	{
	}

	//	Used for slams, levels, and overwatch kills
	public virtual void SplodeDeath(UnityEngine.Object inObject)
	{
		// Kills with the God source before the explosion spawns.
		KillMe(KillSource.God);
		SplodeEvent(inObject);
	}

	//	Used for aerial shenanigans, and stock animation since its got one part for a few different scenarios
	//	Names are trying to smell less splodey and gross cause its bound to hit more animations
	public void ShootEvent_Sourced(UnityEngine.Object inObject)
	{
		// Wraps the additional weapon card as weapon stats and fires from the collider's center
		// along the current facing.
		Weapon_Stats fakeWeapon = Weapon_Stats.ConvertStatCardToWeaponStats(inObject as StatCard_WeaponStats_Additional);
		Effect_WeaponAutoShooter.FireShot(fakeWeapon, this, myFaction, null, myCollider.bounds.center,myTransform.forward,myRoom,(inObject as StatCard_WeaponStats_Additional).mySoundPath, false, ref sfx_Shot, null);
		Effect_WeaponAutoShooter.ShootFlare(fakeWeapon, myTransform.position, myTransform.forward, myRoom);
	}

	public void ShootEvent_Sourced_ByName(string inCard)
	{
		var card = StatCard_Base.ReturnCardByName<StatCard_Weapon>(inCard);
		// Fires only when the found card is a StatCard_WeaponStats_Additional, which
		// ShootEvent_Sourced casts it to.
		if (card && typeof(StatCard_WeaponStats_Additional).IsAssignableFrom(card.GetType()))
			ShootEvent_Sourced(card);
	}

	public virtual void H2HEvent(string inCat)
	{
	}

	public virtual void RangedEvent(string inCat)
	{
	}

	/// <summary>
	/// The creation events differ only in spawn point and parent: room, character, hand or none.
	/// </summary>
	public void CreationEvent(UnityEngine.Object inObject)
	{
		Instantiate(inObject, myTransform.position, myTransform.rotation, myRoom.transform);
	}

	public void CreationEvent_Center(UnityEngine.Object inObject)
	{
		Instantiate(inObject, ReturnAimPoint_Default().position, myTransform.rotation, myRoom.transform);
	}

	public void CreationEvent_Head(UnityEngine.Object inObject)
	{
		Instantiate(inObject, ReturnAimPoint_Head().position, myTransform.rotation, myRoom.transform);
	}

	public void CreationEvent_Center_ParentCapsule(UnityEngine.Object inObject)
	{
		Instantiate(inObject, ReturnAimPoint_Default().position, myTransform.rotation, myTransform);
	}

	/// <summary>
	/// Unlike the others, this spawn gets no parent.
	/// </summary>
	public void CreationEvent_Chest(UnityEngine.Object inObject)
	{
		Instantiate(inObject, ReturnAimPoint_Default().position, myTransform.rotation);
	}

	/// <summary>
	/// The instance is cast to GameObject before parenting, so the object passed in must be a
	/// GameObject.
	/// </summary>
	public void CreationEvent_HandR(UnityEngine.Object inObject)
	{
		(Instantiate(inObject, myAnimator.ReturnHandPoint(0).position, myAnimator.ReturnHandPoint(0).rotation) as GameObject).transform.SetParent(myAnimator.ReturnHandPoint(0));
	}

	public void CreationEvent_HandL(UnityEngine.Object inObject)
	{
		(Instantiate(inObject, myAnimator.ReturnHandPoint(1).position, myAnimator.ReturnHandPoint(1).rotation) as GameObject).transform.SetParent(myAnimator.ReturnHandPoint(1));
	}

	public void CreationEvent_Aim(UnityEngine.Object inObject)
	{
		Instantiate(inObject, aim_Intended, Quaternion.LookRotation(myTransform.forward), myRoom.transform);
	}

	public void CreationEvent_ByName(string inName)
	{
		CreationEvent(FindCreationObjectByName(inName));
	}

	public void CreationEvent_Center_ByName(string inName)
	{
		CreationEvent_Center(FindCreationObjectByName(inName));
	}

	public void CreationEvent_Head_ByName(string inName)
	{
		CreationEvent_Head(FindCreationObjectByName(inName));
	}

	/// <summary>
	/// Instantiates directly rather than calling CreationEvent_Center_ParentCapsule, with the same
	/// position and parent.
	/// </summary>
	public void CreationEvent_Center_ParentCapsule_ByName(string inName)
	{
		Instantiate(FindCreationObjectByName(inName), ReturnAimPoint_Default().position, myTransform.rotation, myTransform);
	}

	public void CreationEvent_Chest_ByName(string inName)
	{
		CreationEvent_Chest(FindCreationObjectByName(inName));
	}

	public void CreationEvent_HandR_ByName(string inName)
	{
		CreationEvent_HandR(FindCreationObjectByName(inName));
	}

	public void CreationEvent_HandL_ByName(string inName)
	{
		CreationEvent_HandL(FindCreationObjectByName(inName));
	}

	public void CreationEvent_Aim_ByName(string inName)
	{
		CreationEvent_Aim(FindCreationObjectByName(inName));
	}

	public UnityEngine.Object FindCreationObjectByName(string inName)
	{
		return Storage_GameAssets.LoadGameObject(inName);
	}

	/// <summary>
	/// Runs the ticket only when the string converts to one.
	/// </summary>
	public void TriggerEvent(string inEvent)
	{
		Event_Ticket myTicket = Converter_Event.ReturnEvent(inEvent);
		if (myTicket != null)
			Event_Manager.CheckAndRunEventTicket(myTicket);
	}

	public void CutsceneEvent(string inSN)
	{
		Event_ActionFunctions.Act_ENABLE_WORLDOBJECT<Cutscene.Cutscene_Instance>(inSN, PriteVan.BoolOps.True, true);
	}

	private void CamShakeEvent(float inShake)
	{
		Cam_Main.CamShake_Clamped(inShake, Position);
	}

	/// <summary>
	/// Only characters in the player squad trigger the slow motion.
	/// </summary>
	private void SlowMoEvent_PlayerSquad()
	{
		if (!Squad_Main.AmPlayerSquad(MySquad))
			return;
		Game_Manager.SlowMo();
	}

	/// <summary>
	/// Plays a walk or run step depending on amSprinting, while Runstep always plays the run step.
	/// </summary>
	public void Footstep(int inFoot)
	{
		PlayFootstep(inFoot, amSprinting);
	}

	public void Runstep(int inFoot)
	{
		PlayFootstep(inFoot, true);
	}

	/// <summary>
	/// Filters footstep events before firing the delegate chain.
	/// </summary>
	protected virtual void PlayFootstep(int inFoot, bool runStep)
	{
		// Minimum gap between steps, in scaled frames: moveSpeed 10 with no spin gives (21 - 10) *
		// .8 = 8.8.
		speedMath = (21 - myAnimator.moveSpeed - myAnimator.moveSpin * 2) * .8f;
		// Outside the Base state, steps always pass once camera, room and off-camera checks
		// succeed. In Base a step is dropped when nearly still with little spin, when it repeats
		// the last foot, or when either foot stepped within the gap.
		if (Cam_Main.gameCam == null || myRoom != Cam_Main.currentRoom || !actNormalWhileOffCamera || (myState == StateList.Base && (myAnimator.moveSpeed < MaxSpeed * .1f && myAnimator.moveSpin < .51f && myAnimator.moveSpin > -.15f || inFoot == lastFoot || !PriteVan.ScaledTimerFrameReached(myFrames_LastFootstep[inFoot], speedMath) || !PriteVan.ScaledTimerFrameReached(myFrames_LastFootstep[1 - inFoot], speedMath))))
			return;
		myFootstpEvent(inFoot, runStep);
		lastFoot = inFoot;
		myFrames_LastFootstep[inFoot] = Game_Manager.timeInSceneScaled;
	}

	/// <summary>
	/// Picks the silent or basic handler by disableSounds; scale 2 or more adds a dust puff, and
	/// scale 3 or more also a camera shake.
	/// </summary>
	protected virtual void SetFootsteps()
	{
		myFootstpEvent = Game_Manager.currentManager.disableSounds == 0 ? FootstepEvent_Basic : FootstepEvent_None;
		if (MyScale >= 2)
		{
			targetFootstepPuff = Resources.Load("Effects/Effect_LandFall") as GameObject;
			myFootstpEvent += FootstepEvent_Puff;
			if (MyScale >= 3)
			{
				myFootstpEvent += FootstepEvent_Shake;
			}
		}
	}

	protected void FootstepEvent_None(int inFoot, bool runStep)
	{

	}

	/// <summary>
	/// In Base the volume is min(.3 * scale, speed * scale / 45 + .2): scale 1 at speed 9 gives
	/// min(.3, .4) = .3. Other states play at full volume.
	/// </summary>
	protected void FootstepEvent_Basic(int inFoot, bool runStep)
	{
		if (!seenByCamera)
			return;
		Audio_Manager.PlaySound(footstepAudio[runStep ? 1 : 0], myAnimator.ReturnFootPoint(inFoot).position, myState == StateList.Base ? (Mathf.Min(.3f * MyScale, myAnimator.moveSpeed * MyScale / 45 + .2f)) : 1);
	}

	protected void FootstepEvent_Puff(int inFoot, bool runStep)
	{
		if (!seenByCamera)
			return;
		Instantiate(targetFootstepPuff, myAnimator.ReturnFootPoint(inFoot).position, Quaternion.identity);
	}

	/// <summary>
	/// Shake is scale minus one, capped at 5: scale 3 gives 2.
	/// </summary>
	protected void FootstepEvent_Shake(int inFoot, bool runStep)
	{
		if (!seenByCamera)
			return;
		Cam_Main.CamShake(Mathf.Min(5, MyScale - 1), myTransform.position);
	}

	/// <summary>
	/// Removes itself from the delegate once the print count runs out.
	/// </summary>
	protected void FootstepEvent_Blood(int inFoot, bool runStep)
	{
		if (footprintsRemaining <= 0)
		{
			myFootstpEvent -= FootstepEvent_Blood;
			return;
		}
		// The last few prints fade: alpha is multiplied by .75 / round(scale) each step, so at
		// scale 1 each print keeps three quarters of the previous alpha.
		if (footprintsRemaining < 5)
			footprintColor.a *= .75f / Mathf.RoundToInt(MyScale);
		// Casts from a quarter unit above the foot, straight down, as far as twice the scale,
		// hitting only the Terrain layer.
		if (amTouchingFloor && Physics.Raycast(new Ray(myAnimator.ReturnFootPoint(inFoot).position + Vector3.up * .25f, Vector3.down), out RaycastHit floorHit, 2 * MyScale, 1 << LayerMask.NameToLayer("Terrain")))
		{
			Transform parent = RidingPlatform() ? ReturnPlatform() : floorHit.transform;
			// The splat sits just off the surface, mirrored for each foot, and is parented to the
			// platform when riding one so it moves with it.
			Splat_Blood.CreateSplat(myRoom, floorHit.point + floorHit.normal * .01f, Quaternion.LookRotation(floorHit.normal * (inFoot == 1 ? 1 : -1), myTransform.forward), footprintColor, parent, MyScale * .7f, MyScale * .7f, Wounds_System.FootprintCard, myFootprint);
			footprintsRemaining -= Mathf.RoundToInt(MyScale);
		}
	}

	/// <summary>
	/// Zeroes the count; the blood handler removes itself on its next step.
	/// </summary>
	public void ClearFootprints()
	{
		footprintsRemaining = 0;
	}

	/// <summary>
	/// Refuses when the current count already covers inSteps or no footprint material exists. The
	/// blood handler is added only when the count was zero. Returns the steps added: 3 left and 10
	/// requested gives 7.
	/// </summary>
	public int BloodyFeet(Color inColor, int inSteps, bool paintFeet)
	{
		if (footprintsRemaining >= inSteps || myFootprint == null)
			return 0;
		footprintColor = inColor;
		if (paintFeet)
			Wounds_System.PaintBlood(50, DamageType.Blunt, Wounds_System.ReturnPartRenderers(this, ModelParts.Feet), myTransform.position, inColor, Vector3.up, 1, 1, ModelParts.NONE);
		if (footprintsRemaining <= 0)
			myFootstpEvent += FootstepEvent_Blood;
		int prevFootprints = footprintsRemaining;
		footprintsRemaining = inSteps;
		return inSteps - prevFootprints;
	}

	#endregion
	#region /==================================== UTILITY ... =====================================/	

	public void MakePlayerAndPartsIntangible(Target_Object inDude, bool collisionOff)
	{
		MakePlayerAndPartsIntangible(inDude.myCollider, collisionOff);
	}

	/// <summary>
	/// collisionOff true makes the physics engine ignore contacts between the two colliders; false
	/// restores them.
	/// </summary>
	public void MakePlayerAndPartsIntangible(Collider inColldier, bool collisionOff)
	{
		Physics.IgnoreCollision(myCollider, inColldier, collisionOff);
	}

	/// <summary>
	/// The scare chance is half the summed intimidation of this object and the victim, times
	/// inScaryMult: 0.4 + 0.2 at multiplier 1 gives 0.3. Zed or Robotic victims never trigger it.
	/// </summary>
	public void AttemptScareAttackers(float inScaryMult, Target_Object inVictim)
	{
		if (!isActiveAndEnabled || !myTargetClaimer || inVictim.HaveTrait(TraitList.Zed) || inVictim.HaveTrait(TraitList.Robotic))
			return;
		float scareFactor = Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.Intimidation);
		scareFactor += Stats_Manager.ReturnAttributeActionCalc(inVictim, Stats_Manager.AttributeAction.Intimidation);
		scareFactor *= inScaryMult;
		scareFactor *= .5f;
		if (!PriteVan.RandomChance(scareFactor))
			return;
		// A copy of this object's claimants plus those of the victim's kill target, keeping only
		// controllers with their target in sights.
		List<Controller_Base> myGangedAttackers = new(myTargetClaimer.myClaimants);
		if (inVictim.myController.myKillTarget && inVictim.myController.myKillTarget.myTargetClaimer)
			myGangedAttackers.AddRange(inVictim.myController.myKillTarget.myTargetClaimer.myClaimants);
		myGangedAttackers.RemoveAll(o => o.targetInSights == false);
		if (myGangedAttackers.Count == 0)
			return;
		StartCoroutine(AttemptScareAttackers(inVictim.myFaction, scareFactor * 10, myGangedAttackers));
	}

	/// <summary>
	/// Scares one controller per delay from the head of the list, and only those whose owner shares
	/// the victim's faction.
	/// </summary>
	public IEnumerator AttemptScareAttackers(Factions inFaction, float inScareFactor, List<Controller_Base> inTargets)
	{
		// The delay shrinks with crowd size but never exceeds 0.1 seconds: 20 targets give 0.05.
		float delayBetweenScares_Seconds = Mathf.Min(.1f, 1f / inTargets.Count);
		yield return new WaitForSeconds(delayBetweenScares_Seconds);
		while (inTargets.Count > 0)
		{
			// Checks again on every step that the controller and this transform still exist,
			// because objects can be destroyed between waits.
			if (inTargets[0] != null && !inTargets[0].AmType_Complex() && myTransform && inTargets[0].myOwner != null && inTargets[0].myOwner.myFaction == inFaction)
				inTargets[0].myOwner.AttemptScareMe(myTransform.position, inScareFactor, this);
			inTargets.RemoveAt(0);
			yield return new WaitForSeconds(delayBetweenScares_Seconds);
		}
	}

	public virtual bool AttemptScareMe(Vector3 inSource, float inIntimidation, Target_Object inAttacker)
	{
		return false;
	}

	/// <summary>
	/// Sends every NPC in the room that can attack this faction and is not in the same squad into
	/// Combat against this object, optionally sparing those who already have a kill target.
	/// </summary>
	public void AttractEnemyAttention(bool onlyIfHaveNoKillTarget)
	{
		foreach (var attacker in myRoom.myOccupants)
		{
			if (attacker && attacker.myController.AmType_NPC())
			{
				if (onlyIfHaveNoKillTarget && attacker.myController.myKillTarget)
					continue;
				if (Combat_Manager.FactionIsAttackable(attacker, this) && MySquad != attacker.MySquad)
				{
					AI_Manager.SetKillTarget(attacker.myController, this);
					Controller_Base.SetAlertStatus(attacker.myController, AI_Wakeup.AlertStatus.Combat);
				}
			}
		}
	}

	public virtual bool CanDoExecute()
	{
		return false;
	}

	public virtual bool CanBeExecuted(Target_Object inAttacker)
	{
		return false;
	}

	public virtual float Bonus_ReturnBonusValue(BonusType inType, float startingValue)
	{
		return 0f;
	}

	public virtual float Bonus_ReturnValueWithBonus(BonusType inType, float startingValue)
	{
		return startingValue;
	}

	public virtual bool HaveBonuses()
	{
		return false;
	}

	#endregion

	#region /================================= FACTION STUFF ========================================/

	/// <summary>
	/// Living characters are taken out of the room's faction tally under the old faction and put
	/// back under the new one. Target claims in both directions are then cleared.
	/// </summary>
	public void ChangeFaction(Factions inFaction)
	{
		if (inFaction != myFaction)
		{
			if(!HaveRunKillMe)
				myRoom.UpdateFactionPresent(this, false);
			myFaction = inFaction;
			if(!HaveRunKillMe)
				myRoom.UpdateFactionPresent(this, true);
			AI_TargetClaimer.UnclaimMyTarget(myController);
			AI_TargetClaimer.ClearMyAttackers(this);
		}
	}

	/// <summary>
	/// Enum.Parse throws when the string matches no Factions name.
	/// </summary>
	public void Event_ChangeFaction(string s)
	{
		ChangeFaction((Factions)(Enum.Parse(typeof(Factions), s)));
	}

	public virtual bool HaveEnemiesInRoom()
	{
		return true;
	}

	#endregion

	#region /================================= CHARACTER SELECTION ========================================/

	public override void Select_Assign(Controller_Player.SelectionTypes inType, Controller_Player.SelectionColors inColorIndex, Combatant_Base inUser)
	{
		base.Select_Assign(inType, inColorIndex, inUser);
	}

	protected override void Deselect_Unassign()
	{
		myPersonalInterface.EndNamePopup();
		base.Deselect_Unassign();
	}

	public override bool ReturnMatchSelectionLayers(int inLayer)
	{
		return inLayer == LayerMask.NameToLayer("Character") || inLayer == LayerMask.NameToLayer("Decal");
	}

	/// <summary>
	/// The lazily loaded card is shared by all instances; inColorIndex must be a valid index into
	/// its Materials.
	/// </summary>
	public override Material ReturnDefaultSelectionMaterial(int inColorIndex, Combatant_Base inUser)
	{
		if (!selectionMaterials_Target)
			selectionMaterials_Target = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_Selection_Target");
		return selectionMaterials_Target.Materials[inColorIndex];
	}

	#endregion

	#region Case File - Descriptive Parameter

	/// <summary>
	/// Returns the text set in myUseDescription.
	/// </summary>
	public override string Return_UseDescript()
	{
		return myUseDescription;
	}

	[HideInInspector]
	public string myUseDescription = "";

	#endregion
}
