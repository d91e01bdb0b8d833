/// <summary>
/// Defines the enumerations shared by gameplay and UI code; none of them holds logic. Every member
/// has an explicit integer, so numbers stay fixed when members are added or moved, and a new member
/// must take a value not already used. ActionTypes and BonusType are split into numbered ranges,
/// each opened by an underscore-named member at a round value. Those markers are ordinary members,
/// so anything that lists or parses these enums will meet them.
/// </summary>
public enum ActionTypes
{
    None = 0,
    /// <summary>
    /// Marker opening the 200 range, followed by unit actions at 201 to 214; the range has room up
    /// to 249 before it would collide with the next marker.
    /// </summary>
    __________UNITS = 200,
    SpawnUnit = 201,
    KillUnit = 202,
    HealSquad = 203,
    SwapFactions = 204,
    WakeupUnits = 205,
    RegenerateSquad = 206,
    SendToDoor = 207,
    UnitSays = 208,
    SetAIModule = 209,
    MoveUnits = 210,
    MakeInvincible = 211,
    EnableNPCZone = 212,
    FollowUnit = 213,
    PickUpOrUse = 214,
    /// <summary>
    /// Item actions use 251 to 258, which ends below the 300 marker.
    /// </summary>
    __________ITEMS = 250,
    SpawnItem = 251,
    KillItem = 252,
    GiveGear = 253,
    SetFlashlight = 254,
    OpenLocker = 255,
    RemoveGear = 256,
    ClearAwayWeapons = 257,
    ResetPlayerLoadout = 258,
    __________POPUPS = 300,
    Notification = 301,
    __________WORLD = 400,
    EnableWorldObject = 401,
    SetDoorLock = 402,
    GiveInteractivePurpose = 403,
    GiveEventAreaPurpose = 404,
    ClearTasks = 405,
    AlterSerial = 406,
    LockInteractivePurpose = 407,
    GiveTargetPurpose = 408,
    SetTogglable = 409,
    FlashObject = 410,
    SetHazardEnable = 411,
    SetSpawnerActive = 412,
    CameraAreaOn = 413,
    SetDoorConnection = 414,
    PurgeSeat = 415,
    RunMethod = 416,
    SetRoomLockout = 417,
    __________VARIABLES = 500,
    BooleanSet = 501,
    SetWorldChange = 502,
    SetStartScene = 503,
    IntegerSet = 504,
    CashSet = 505,
    __________EVENTS = 600,
    EnableCutscene = 601,
    PlayMusic = 602,
    StopMusic = 603,
    ResetMusic = 604,
    ClearAnnouncements = 605,
    SetStageMusic = 606,
    SlowMo = 607,
    __________STAGES = 700,
    SetStageStatus = 701,
    EndStage = 702,
    Announcement = 703,
    TimerStart = 704,
    LoadStageWaves = 705,
    SpawnNextWave = 706,
    PauseSpawning = 707,
    ForceBeginMission = 708,
    ToggleNeverendingWaves = 709,
    ClearAllWaves = 710,
    RestartScene = 711,
    GoToScene = 712,
    CancelAllTimers = 713,
    __________MISSIONS = 800,
    PayoutCash = 801,
    PayoutXP = 802,
    PayoutItem = 803,
    SetQuestStatus = 804,
    SetQuestMarker = 805,
    AchievementUnlock = 806,
    SetLoadout = 807,
    SetWardrobe = 808,
    /// <summary>
    /// This range jumps to 5000, leaving a wide gap after the mission actions at 801 to 808.
    /// </summary>
    __________MODDING = 5000,
    GiveInteractiveTask = 5001,
    GiveZoneTask = 5002,
    GiveDestroyTask = 5003,
    LockInteractiveTask = 5004,
    SetSerialNumber = 5005,
    RunDynamicMethod = 5006,
    RunLua = 5007,
    PlayStage = 5008,
    QuitToMenu = 5009,
    SaveProgress = 5010,
}

public enum AddonConfiguration
{
    Default = 0,
    Wand = 1,
}

/// <summary>
/// Values do not follow slot order: ordered by number they read Barrel1, Butt, Rail, Mag, Barrel2,
/// Barrel0, Barrel2b.
/// </summary>
public enum AddonLocations
{
    Barrel1 = 0,
    Butt = 1,
    Rail = 2,
    Mag = 3,
    Barrel2 = 4,
    Barrel0 = 5,
    Barrel2b = 6,
}

/// <summary>
/// Consecutive values 0 to 8, not powers of two, so one value names one trait and several traits
/// cannot be packed into a single value with bitwise OR; UNUSED still occupies 2.
/// </summary>
public enum ArmorTraits
{
    DestroyOnUnequip = 0,
    Deflecty = 1,
    UNUSED = 2,
    NoKnockoff = 3,
    NeverUnequip = 4,
    NoHands = 5,
    MeleeRemove = 6,
    NegateGore = 7,
    NeverSell = 8,
}

public enum AttributeList
{
    Strength = 0,
    Endurance = 1,
    Dexterity = 2,
    Tactics = 3,
    Force = 4,
    Lethality = 5,
    Critical = 6,
    Athletics = 7,
    Strive = 8,
    Senses = 9,
}

/// <summary>
/// Grouped like ActionTypes, with a marker at each hundred; in the weapon range the numbers skip
/// from 114 to 120, and members named REMOVED or UNUSED keep their values.
/// </summary>
public enum BonusType
{
    NONE = 0,
    ___WeaponStats___ = 100,
    RangedDamage = 101,
    MeleeDamage = 102,
    UnarmedDamage = 103,
    PistolDamage = 104,
    SlashingDamage = 105,
    BluntDamage = 106,
    H2HSpeed = 107,
    MeleeSpeed = 108,
    AllDamage = 109,
    ExplosionDamage = 110,
    UnarmedSpeed = 111,
    RateOfFireNon_Automatics = 112,
    RecoilRecovery = 113,
    RangedAccuracy = 114,
    ExtraMags = 120,
    ExtraMags_Handgun = 121,
    ExtraMags_Standard = 122,
    ExtraMags_Heavy = 123,
    ExtraAmmo_Thrown = 124,
    ___ArmorStats___ = 200,
    ArmorDefense = 201,
    EncumbranceMax = 202,
    ___CharacterStats___ = 300,
    ResistDizzy = 301,
    TacDefense = 302,
    TraumaRegen = 303,
    MoveSpeed = 304,
    WakeupDist_UNUSED = 305,
    ___DamageSources___ = 400,
    DamageFromH2H = 401,
    DamageFromFire = 402,
    DamageFromShock = 403,
    DamageFromNega = 404,
    DamageFromStun = 405,
    DamageFromElements = 406,
    DamageFromPhysical = 407,
    DamageFromCold = 408,
    DamageFromAcid = 409,
    DamageFromPrime = 410,
    DamageFromAll = 411,
    DamageFromSlash = 412,
    DamageFromBlunt = 413,
    DamageFromBullet = 414,
    DamageFromBite = 415,
    DamageFromPierce = 416,
    DamageFromExplosive = 417,
    DamageFromDeRes = 418,
    DamageFromForce = 419,
    ___Mission_World___ = 500,
    CashBonus = 501,
    REMOVED_InteractSpeed = 502,
    REMOVED_BountyTargets = 503,
    ___Squad___ = 600,
    REMOVED_SquadAttack = 601,
    MaxHirelingLevel = 602,
    __Attributes__ = 700,
    Stat_Strength = 701,
    Stat_Dexterity = 702,
    Stat_Endurance = 703,
    Stat_Tactics = 704,
    Stat_Force = 705,
    Stat_Lethality = 706,
    Stat_Critical = 707,
    Stat_Athletics = 708,
    Stat_Strive = 709,
    Stat_Senses = 710,
    __Headquarters__ = 800,
    HirelingRecoveryTime = 801,
    _NextCategoryRename__ = 900,
}

/// <summary>
/// NONE is 100 rather than the next number, keeping it apart from the 0 to 3 block; ChatterTypes
/// and DamageType place their none member at 100 the same way.
/// </summary>
public enum ChargeAction
{
    Angry = 0,
    Bullrush = 1,
    Grapple = 2,
    Steamroll = 3,
    NONE = 100,
}

public enum ChatterTypes
{
    Wakeup = 0,
    Spawned = 1,
    Chasing = 2,
    Waiting = 3,
    Attacking = 4,
    Wounded = 5,
    Died = 6,
    FriendDied = 7,
    EnemyDown = 8,
    Taunt = 9,
    NONE = 100,
}

public enum ColorCategories
{
    None = 0,
    Green = 1,
    Red = 2,
    Blue = 3,
    Highlight = 4,
    Cyan = 5,
    Objective = 6,
    Execute = 7,
    Prize = 8,
    ItemGhost = 9,
    StoryInfo = 10,
    White = 11,
}

public enum DamageSource
{
    Ranged = 0,
    Melee = 1,
    Unarmed = 2,
    Thrown = 3,
    Explosion = 4,
    Terrain = 5,
    Hazard = 6,
}

public enum DamageType
{
    Ballistic = 0,
    Slashing = 1,
    Blunt = 2,
    Explosive = 3,
    Burn = 4,
    Piercing = 5,
    Biting = 6,
    Shock = 7,
    Stun = 8,
    Negative = 9,
    DeRes = 10,
    Cold = 11,
    Caustic = 12,
    Force = 13,
    Prime = 14,
    None = 100,
}

/// <summary>
/// Values are sequential, not bit flags: MajorDamage (1) OR Headshot (2) gives 3, which reads as
/// HeadDestroyed. GodKilled and PermaQuiet sit apart at 100 and 101.
/// </summary>
public enum DeathFlags
{
    NONE = 0,
    MajorDamage = 1,
    Headshot = 2,
    HeadDestroyed = 3,
    Executed = 4,
    BodyDestroyed = 5,
    Obliterated = 6,
    Bodyshot = 7,
    Electrocuted = 8,
    Burned = 9,
    Nega = 10,
    Frozen = 11,
    GodKilled = 100,
    PermaQuiet = 101,
}

/// <summary>
/// None is 50, between the kinds at 0 to 6 and the entries from 150 up.
/// </summary>
public enum EventTypes
{
    LevelSelect_REMOVED = 0,
    Quartermaster_REMOVED = 1,
    DeadZone_REMOVED = 2,
    DestroyZone_REMOVED = 3,
    WeaponUnreachable = 4,
    RagdollZone = 5,
    SafeFallZone = 6,
    None = 50,
    TutorialWorkbench_REMOVED = 150,
    Recruitment_REMOVED = 151,
    HolidaySanta = 200,
}

/// <summary>
/// Any is 100, apart from the list at 0 to 17, where None, Environment, Neutral and Enemy are
/// ordinary values.
/// </summary>
public enum Factions
{
    Player = 0,
    TwoShoes = 1,
    AAHW = 2,
    Nexus = 3,
    MERCs = 4,
    Bandits = 5,
    Daisies = 6,
    Zeds = 7,
    None = 8,
    Environment = 9,
    Neutral = 10,
    Enemy = 11,
    Toughs = 12,
    Spaghett = 13,
    Vampires = 14,
    N51 = 15,
    PrivSec = 16,
    Machine = 17,
    Any = 100,
}

/// <summary>
/// Disgraceful is -1, so ranks compare numerically from -1 to 8; Enum.GetValues orders by unsigned
/// magnitude, which puts -1 after Godlike in that array.
/// </summary>
public enum FighterRank
{
    Disgraceful = -1,
    Ordinary = 0,
    Tough = 1,
    Daunting = 2,
    Dangerous = 3,
    Deadly = 4,
    Savage = 5,
    Frightening = 6,
    Nightmarish = 7,
    Godlike = 8,
}

/// <summary>
/// Values rise with difficulty, so numeric comparisons such as at least Hard work directly.
/// </summary>
public enum GameDifficulty
{
    Easy = 0,
    Normal = 1,
    Hard = 2,
    Madness = 3,
}
