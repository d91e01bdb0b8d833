/*
 * Provides the shared controller state and default behavior that every AI or player controller
 * inherits, and the factory that builds one from a ControllerType. A controller is bound to a body
 * through SetConnection, which resets controls and timers and then locks input for a single frame.
 * Input locks are kept as a set of source objects: any source locks the controller, and the null
 * source is released by the next CheckCancelRunControls so it lasts one run. Pulse ticks drawn at
 * Init spread periodic work across frames, and most decision hooks are virtual defaults that
 * return a neutral answer for subclasses to override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Controller_Base
{
    public enum ControllerType
    {
        Empty = 0,
        Player = 1,
        Network = 2,
        NPC = 3,
        Boss = 4,
        Simple = 5,
        Bot = 6,
        Turret = 7,

        DEFAULT = 100
    }
    #region Static
    /// <summary>
    /// Player controllers are reused through Controller_Player.FindUnusedController instead of
    /// being built new. Network, DEFAULT and any other value fall through to null, so callers must
    /// handle a null result.
    /// </summary>
    public static Controller_Base NewController(Controller_Base.ControllerType inType)
    {
        switch (inType)
        {
            case ControllerType.Empty:
                {
                    return NewController<Controller_Base>();
                }
            case ControllerType.Player:
                {
                    return Controller_Player.FindUnusedController();
                }
            case ControllerType.NPC:
                {
                    return NewController<Controller_NPC>();
                }
            case ControllerType.Boss:
                {
                    return NewController<Controller_Boss>();
                }
            case ControllerType.Simple:
                {
                    return NewController<Controller_Simple>();
                }
            case ControllerType.Bot:
                {
                    return NewController<Controller_Bot>();
                }
            case ControllerType.Turret:
                {
                    return NewController<Controller_Turret>();
                }
        }

        return null;
    }

    /// <summary>
    /// Init runs right after construction so every controller built here has pulse ticks and a
    /// debug_ID before it is connected.
    /// </summary>
    public static T NewController<T>() where T : Controller_Base, new()
    {
        T toReturn = new T();
        toReturn.Init();
        return toReturn;
    }
    #endregion
    #region Links
    public Target_Object myOwner;
    public Combatant_Base myCombatant;
    public Automaton_Base myAutomaton;

    public static Combatant_Base PlayerOne;

    public string debug_OwnerName;
    [NonSerialized]
    public Controller_Player myType_Player;
    [NonSerialized]
    public Controller_NPC myType_NPC;
    [NonSerialized]
    public Controller_Boss myType_Boss;
    [NonSerialized]
    public Controller_Simple myType_Simple;
    [NonSerialized]
    public Controller_Bot myType_Bot;
    [NonSerialized]
    public Controller_Turret myType_Turret;
    [NonSerialized]
    public Controller_Automaton myType_Automaton;

    /// <summary>
    /// Each distinct source adds one lock, and the controller counts as locked while the set holds
    /// any entry; null is a valid key and marks a one-frame lock.
    /// </summary>
    private HashSet<UnityEngine.Object> LockSources = new HashSet<UnityEngine.Object>();
    #endregion

    #region Vars

    #region Targeting
    public AI_Wakeup.AlertStatus myAlertStatus;
    public Target_Object myKillTarget;
    public Target_Object myPrevKillTarget;
    public Target_Object myFollowTarget;
    public Target_Object myLookTarget;
    public float myPriority;
    public int myAttackerRank;
    public int myMeleeRank;
    /// <summary>
    /// Defaults to 5.
    /// </summary>
    public float blackNinjaRange = 5;

    public bool meleeApproach;
    public bool targetInSights;
    public bool engageSeenTarget = true;

    public bool erraticGunWave;
    #endregion

    #region Tiempo
    /// <summary>
    /// Time stamps here hold -1 as a "never happened" marker; ResetTimers and ResetAttackKeys
    /// restore those markers.
    /// </summary>
    public float myFrame_LastSawTarget = -1;
    public float myFrame_ChangedAlert = -1;

    public Vector3 targetLastLocation;

    public bool amMeleePursuing;
    public bool amApproachingToSwing;
    public float targetDistanceBuffer;

    public float myFrame_LastDecision;
    public float myFrame_LastPositionChangeCheck;

    /// <summary>
    /// Both ticks are compared against PulseTimer.tick in IsPulseTime and IsPulseTimeOpposite, so
    /// the opposite tick gives a second check point per pulse cycle.
    /// </summary>
    public int myPulseTick;
    public int myPulseTick_Opposite;

    public float myFrame_LastCommandGiven = -1;
    public float myFrame_SprintAttackStart = -1;
    public float myFrame_LastSprintAttack = 0;
    #endregion

    #region Moving
    protected Vector3 targetVelocity;
    #endregion

    #region Attacking
    public Target_Object lockTarget;
    #endregion

    #region OneShots
    public bool alwaysAware;
    public bool alwaysApproachUnseen;

    public Cover_Point remember_CoverPoint;
    #endregion
    #endregion

    #region Debug
    public string debug_ID;
    private bool haveBeenFormatted;

    public List<string> moduleBugtest = new List<string>();
    public List<string> oneshotBugtest = new List<string>();
    #endregion

    #region Main
    #region Init
    /// <summary>
    /// The opposite tick is derived from the first one so the two checks fall on different frames.
    /// </summary>
    public virtual void Init()
    {
        myPulseTick = PulseTimer.ReturnRandomPulseTimerTick();
        myPulseTick_Opposite = PulseTimer.ReturnRandomPulseTimerTick_Opposite(myPulseTick);

        // Remove(0, 11) drops the first 11 characters of the runtime type name, so Controller_Boss
        // becomes "Boss" before the random suffix is added. The flag keeps a second Init call from
        // replacing the ID.
        if (!haveBeenFormatted)
        {
            debug_ID = (GetType().ToString()).Remove(0, 11) + "_" + TextFormatter.ReturnRandomLettersAndNumbers(5, 0.3f);
        }

        haveBeenFormatted = true;
    }

    /// <summary>
    /// Unlike ResetAttackKeys, this also clears both sprint-attack times.
    /// </summary>
    public virtual void ResetTimers()
    {
        myFrame_LastSawTarget = -1;
        myFrame_ChangedAlert = -1;

        myFrame_LastDecision = 0;
        myFrame_LastPositionChangeCheck = 0;

        myFrame_LastCommandGiven = -1;

        myFrame_SprintAttackStart = -1;
        myFrame_LastSprintAttack = 0;
    }

    public virtual void SetConnection(Combatant_Base inCombatant)
    {
        // Reconnecting to the same combatant returns early, so controls are not reset and no new
        // one-frame lock is added.
        if (myCombatant == inCombatant)
        {
            return;
        }

        myCombatant = inCombatant;
        myOwner = inCombatant;

        debug_OwnerName = inCombatant.name;

        NewConnection();
    }

    public virtual void SetConnection(Automaton_Base inAutomaton)
    {
        if (myAutomaton == inAutomaton)
        {
            return;
        }

        myAutomaton = inAutomaton;
        myOwner = inAutomaton;

        debug_OwnerName = myAutomaton.name;

        NewConnection();
    }

    /// <summary>
    /// Release clears every lock source before the single-frame lock is added. Reversing the order
    /// would wipe the new lock at once, and a new body would receive input on its first frame.
    /// </summary>
    public void NewConnection()
    {
        ResetAllControls();
        ResetController();

        ReleaseController();
        LockController_SingleFrame();
    }

    /// <summary>
    /// Only the null one-frame lock is released here, and other sources stay in the set. The target
    /// claim is dropped so other controllers can take that target.
    /// </summary>
    public virtual void LostConnection()
    {
        ReleaseController(null);
        myCombatant = null;
        myOwner = null;
        myAutomaton = null;
        AI_TargetClaimer.UnclaimMyTarget(this);
    }
    #endregion

    #region Override
    public void LinkDeathActions(string inDeathSpeech, bool amIncapDeath)
    {
        // Speech made only of spaces leaves the current death rattle in place. The incap flag is
        // OR-ed in, so this call can set it but never clear it.
        if (inDeathSpeech.Replace(" ", "").Length > 0)
        {
            myCombatant.myPersonalInterface.myDeathRattle = inDeathSpeech;
        }
        myCombatant.incapForced |= amIncapDeath;
    }

    public virtual bool AmType_Player() { return false; }
    public virtual bool AmType_NPC() { return false; }
    public virtual bool AmType_Boss() { return false; }
    public virtual bool AmType_Bot() { return false; }
    public virtual bool AmType_Turret() { return false; }
    public virtual bool AmType_Automaton() { return false; }
    public virtual bool AmType_Complex() { return false; }

    public virtual bool AmType_ComplexPlayerSquad() { return false; }
    public virtual bool DoBehavior_CombatEmotes() { return false; }
    public virtual bool AttemptingAlternateInteract() { return false; }

    #region New
    public virtual void ResetAllControls()
    {
        // Stamps the command time as now, while ResetAttackKeys and ResetTimers set it back to -1.
        myFrame_LastCommandGiven = Game_Manager.timeInSceneScaled;

        targetVelocity = Vector3.zero;

        if (myCombatant)
        {
            myCombatant.myControllerDirection = Vector3.zero;
        }
    }

    public virtual void ResetAttackKeys()
    {
        myFrame_LastCommandGiven = myFrame_LastSawTarget = myFrame_ChangedAlert = -1;

        myFrame_LastDecision = myFrame_LastPositionChangeCheck = 0;
    }

    public virtual void LockAttackKey(int inKey = 0) { }

    public virtual void LockDirectionKeys()
    {
        myOwner.myControllerDirection = Vector3.zero;
    }
    public virtual void LockHeldDirectionKeys() { }

    public void LockController_SingleFrame() { LockController(null); }
    /// <summary>
    /// Adds the lock and also cancels the combatant's sprint, so a locked controller does not keep
    /// sprinting.
    /// </summary>
    public virtual void LockController(UnityEngine.Object inSource)
    {
        LockController_Basic(inSource);
        myCombatant.CancelSprint(true);
    }

    protected void LockController_Basic(UnityEngine.Object inSource)
    {
        LockSources.Add(inSource);

        // clear all inputs
        myOwner.myControllerDirection = targetVelocity = Vector3.zero;
    }

    /// <summary>
    /// Removes every lock source at once, whatever object added it.
    /// </summary>
    public void ReleaseController() { LockSources.Clear(); }
    public void ReleaseController(UnityEngine.Object inSource)
    {
        LockSources.Remove(inSource);
    }

    public bool AmLocked() { return LockSources.Count > 0; }
    #endregion

    #region Aim
    public virtual void ResetIntendedAim() { }
    #endregion

    #region Movement
    /// <summary>
    /// True when there is no owner, the owner is dead or its pathing is locked; none of these
    /// depend on controller locks.
    /// </summary>
    public virtual bool CheckCancelRunControls_EnvironmentOnly()
    {
        return !myOwner || myOwner.AmDead() || myOwner.pathLock == Pathfind_Main.PathLock.Locked;
    }
    public bool CheckCancelRunControls()
    {
        if (CheckCancelRunControls_EnvironmentOnly())
        {
            return true;
        }

        // Clears the null lock as it reports the lock, so LockController_SingleFrame blocks
        // exactly one run. Locks from real sources stay until they are released by name.
        if (AmLocked())
        {
            if (LockSources.Contains(null))
            {
                ReleaseController(null);
            }

            return true;
        }

        return false;
    }

    public virtual void RunController() { }

    public virtual void RunController_Dead() { }

    protected virtual void RunControls_Movement() { }

    protected virtual Vector3 CalculateVelocity() { return targetVelocity; }

    protected void CheckOrders()
    {
        // Order completion is checked only on this controller's pulse tick, and only while the
        // owner is in the Base, Emote or Cover state.
        if (IsPulseTime())
        {
            if (myOwner.myState == global::StateList.Base || myOwner.myState == global::StateList.Emote || myOwner.myState == global::StateList.Cover)
            {
                Orders_Manager.CheckOrderComplete(myCombatant);
            }
        }
    }
    #endregion

    #region Contextual Attacks
    protected virtual void RunControls_Attacks() { }
    #endregion
    #endregion

    #region Corpus
    public virtual void CorpusLoss() { }
    #endregion

    #region Combat Actions
    public static bool CheckTimeToAttackTargetValid(Controller_Base C, Target_Object inTarget) { return C.CheckTimeToAttackTargetValid_Local(inTarget); }
    protected virtual bool CheckTimeToAttackTargetValid_Local(Target_Object inTarget)
    {
        // The required wait shrinks with difficulty: 70 at difficulty 0, 50 at 1, 30 at 2. The
        // result is true once the target's lastMelee time is past that wait.
        return !PriteVan.ScaledTimerFrameNotReached(inTarget.myTargetClaimer.lastMelee, 70 - Stage_Manager.CurrentDifficultyInt * 20);
    }

    #region Autoblock
    public virtual bool Check_PerfectBlock(float inTimeFrame, bool isComboBreaker = false) { return false; }

    public virtual bool Check_PerfectDodge(float inTimeFrame, bool isComboBreaker) { return false; }

    public virtual bool AutoBlock() { return false; }

    public virtual bool Check_CatchThrown(Item_Held inItem) { return false; }

    /// <summary>
    /// Uses the owner's calculated direction first, then its rigidbody velocity, and falls back to
    /// backward from its facing when both are zero.
    /// </summary>
    public virtual Vector3 ReturnDodgeDirection()
    {
        if (myOwner.calculatedDirection != Vector3.zero)
        {
            return myOwner.calculatedDirection;
        }
        else
        {
            if (myOwner.myRigidbody.velocity != Vector3.zero)
            {
                return myOwner.myRigidbody.velocity;
            }
            else
            {
                return -myOwner.myTransform.forward;
            }
        }
    }
    #endregion
    #endregion

    #region Reset
    public virtual void RunEnabled() { }
    public virtual void RunDisabled() { }
    #endregion

    #region Others
    protected virtual void RunControls_Others() { }

    public virtual void ResetController()
    {
        // All three flags end up false here, even though engageSeenTarget is initialized to true.
        meleeApproach = targetInSights = engageSeenTarget = false;
        targetLastLocation = Vector3.zero;
        myFrame_LastSawTarget = myFrame_ChangedAlert = -1;
        targetVelocity = Vector3.zero;
    }

    protected virtual void RunControls_CharacterOnly(Combatant_Character myCharacter) { }

    #endregion
    #endregion

    #region Pulse
    public bool IsPulseTime()
    {
        return PulseTimer.tick == myPulseTick;
    }

    public bool IsPulseTimeOpposite()
    {
        return PulseTimer.tick == myPulseTick_Opposite;
    }

    public bool IsPulseTimeDouble()
    {
        return IsPulseTime() || IsPulseTimeOpposite();
    }

    public bool IsPulseTimeSlow()
    {
        // Slow pulses use tick_slow, shifted by half of PulseTimer.MaxFrames, so the slow check
        // falls at a different point in the cycle than the fast one.
        return PulseTimer.tick_slow == (myPulseTick + PulseTimer.MaxFrames_Half);
    }

    public virtual bool IsPulseTimeSlow_BotsDouble() { return IsPulseTimeSlow(); }
    #endregion

    #region AI_Wakeup
    public static void SetAlertStatus(Controller_Base C, AI_Wakeup.AlertStatus inStatus)
    {
        C.SetAlertStatusLocal(inStatus);
    }
    /// <summary>
    /// Records when the alert changed, so the change time can be measured against the scene's
    /// scaled clock.
    /// </summary>
    protected virtual void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
    {
        myAlertStatus = inStatus;
        myFrame_ChangedAlert = Game_Manager.timeInSceneScaled;
    }

    public virtual bool CanShowAlert() { return false; }
    #endregion

    #region AI_Manager
    public static void SeekTarget(Controller_Base C) { C.SeekTargetLocal(); }
    protected virtual void SeekTargetLocal() { }
    #endregion

    #region Target Searching
    public void SetCanSeeTarget()
    {
        // With no kill target the result is false. The XRay behavior skips the sight check, and
        // snipers or targets with MyScale above 3 pass true as the third argument to
        // CheckSeeTarget.
        SetCanSeeTarget(myKillTarget && (myOwner.HaveBehavior(BehaviorList.XRay) || AI_Wakeup.CheckSeeTarget(myOwner, myKillTarget, myOwner.am_Sniper || myKillTarget.MyScale > 3)));
    }

    public void SetCanSeeTarget(bool canSeeTarget)
    {
        targetInSights = canSeeTarget;

        // Outside the player squad, any visible target is engaged. Player squad members engage a
        // visible target only when it is awake.
        engageSeenTarget = targetInSights && myKillTarget &&
            ((!Squad_Main.AmPlayerSquad(myOwner.MySquad)) || myKillTarget.AmAwake());
    }

    public void FindLookTarget(Vector3 fromPoint, float range, Combat_Manager.CombatCheckParameter inChackParameter)
    {
        // Each call has a 2% chance to drop the current look target, and it is also dropped once
        // it leaves a box four times the search range, so the look target changes from time to
        // time.
        if (PriteVan.RandomChance(0.02f) || (myLookTarget && !PriteVan.CheckInBox(myLookTarget.myTransform.position, fromPoint, range * 4)))
        {
            myLookTarget = null;
        }

        if (!myLookTarget)
        {
            // A Blind owner always ends with no look target.
            myLookTarget = myOwner.HaveTrait(TraitList.Blind) ? null : Combat_Manager.ReturnClosestTarget(
                myOwner, 
                fromPoint, 
                range,
                Combat_Manager.TargetType.LookTarget,
                inChackParameter);
        }

        // Runs on every call, whether or not the look target changed.
        myOwner.myAnimator.ResetHeadAimSpeed();
    }
    #endregion

    #region Controller Specifics
    public virtual bool StillHoldingTrigger(int inHand) { return false; }
    public virtual void DeselectExecuteTarget() { }

    public virtual bool AbortMeleeTarget() { return false; }

    public virtual bool CanBeAttacked_RagdollCheck(Controller_Base inAttacker) { return true; }
    #endregion

    #region Modifications
    public virtual float Mod_ComboVsMe(Target_Object inAttacker) { return 1; }

    public virtual float Mod_GameDifficulty() { return Stage_Manager.CurrentDifficultyInt; }

    public virtual bool EvadeDodge(Vector3 inDanger) { return false; }
    public virtual float JukeEnemyMeleeDistance(Controller_Base C) { return 0; }

    public virtual bool PushCollidedDude(Controller_Base C) { return false; }
    #endregion

    #region Move / Aim Decisions
    public virtual bool DecideWalk() { return true; }
    public virtual bool PlayerSquadWillApproachMe() { return true; }
    #endregion

    #region Interact
    public virtual bool SwapControllersWithSquadmate(bool overrideChecks = false) { return false; }
    #endregion

    #region User Interface
    /// <summary>
    /// Dispatches to the target's own controller, so subclasses can override the protected method.
    /// </summary>
    public static void UpdateUI_ItemPickup(Target_Object inTarget) { inTarget.myController.UpdateUI_ItemPickup(); }
    protected virtual void UpdateUI_ItemPickup() { }
    #endregion
}
