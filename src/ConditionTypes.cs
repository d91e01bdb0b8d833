/// <summary>
/// What can fire a scripted event. Event_ConditionFunctions binds each entry by name to its
/// Check_ method; entries whose names hold "___" are block markers and get none. Every entry has
/// an explicit number, so adding one never shifts the others.
/// </summary>
public enum ConditionTypes
{
    None = 0,
    __________UNITS = 200,
    CharacterDies = 201,
    UNUSED_CharacterKills = 202,
    FactionDead = 203,
    __________STAGE = 300,
    MapStart = 301,
    EnterRoom = 302,
    StageStatusIs = 303,
    CheckStageWasCompleted = 304,
    __________WAVES = 400,
    WaveCount = 401,
    WaveComplete = 402,
    WavesRemaining = 403,
    __________VALUES = 500,
    BooleanIs = 501,
    IntegerIs = 502,
    CheckWorldChange = 503,
    __________TRACKING = 600,
    TimedEvent = 601,
    TrackedEvent = 602,
    TasksRemaining = 603,
}
