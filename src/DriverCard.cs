/*
 * Maps game state onto Animator parameters through a list of check-to-parameter pairs. Pairs
 * arrive as strings in Actions, and FormatNewCard turns them into typed KeyActionPair entries in
 * Actions_Converted. That array must be filled before RunDriver or any event method runs, since
 * both iterate it. RunDriver evaluates every pair against the vessel, target, waypoint, aim and
 * seated character and writes a bool, int or float, while event methods such as TookAHit or
 * SensedEnemy fire triggers. Every write is filtered through a ParamsByName lookup per Animator,
 * so a value only reaches animators that declare a parameter of that name and type.
 */
using UnityEngine;
using System.Collections.Generic;
using static Automaton_Modded;
using static Vessel_Modded;

[System.Serializable]
public class DriverCard
{
    /// <summary>
    /// Serialized form of a pair, with Check and CheckDir held as plain strings; the KeyActionPair
    /// constructor turns them into enums.
    /// </summary>
    [System.Serializable]
    public struct KeyActionPair_JSON
    {
        public string ParamName;
        public string Check;
        public string CheckDir;
    }
    /// <summary>
    /// Starts as an empty array, so FormatNewCard on a card with no configured actions yields an
    /// empty Actions_Converted instead of failing.
    /// </summary>
    public KeyActionPair_JSON[] Actions = new KeyActionPair_JSON[0];

    /// <summary>
    /// Typed pair used at runtime: Check selects what RunDriver evaluates or which event fires,
    /// ParamName names the animator parameter, and CheckDir is read only by the direction checks.
    /// </summary>
    public struct KeyActionPair
    {
        public string ParamName;
        public DriverChecks Check;
        public Dirs CheckDir;

        public KeyActionPair(KeyActionPair_JSON inPair)
        {
            ParamName = inPair.ParamName;
            // NONE is passed as the fallback, and RunDriver has no case for NONE, so such a pair
            // writes nothing; CheckDir likewise falls back to Ahead.
            Check = Converter_SC.ConvertToEnum(inPair.Check, DriverChecks.NONE);
            CheckDir = Converter_SC.ConvertToEnum(inPair.CheckDir, Dirs.Ahead);
        }
    }
    public string Filename;
    public string Type;
    public KeyActionPair[] Actions_Converted;

    public DriverCard FormatNewCard()
    {
        // The converted array always matches Actions in length, so indexes line up one to one.
        Actions_Converted = new KeyActionPair[Actions.Length];
        for (int i = 0; i < Actions.Length; i++)
        {
            // An entry with an empty ParamName is skipped, and its slot keeps the struct default:
            // null ParamName, Check equal to 0 (TargetIsDir) and CheckDir Ahead. A null ParamName
            // is not equal to the empty string, so it is converted normally.
            if (Actions[i].ParamName != "")
            {
                Actions_Converted[i] = new KeyActionPair(Actions[i]);
            }
        }

        // Returns the same instance so creation and formatting can be chained.
        return this;
    }
    /// <summary>
    /// These hold the target and waypoint from the latest RunDriver call; the waypoint values keep
    /// their previous contents when RunDriver receives no waypoint.
    /// </summary>
    public Target_Object CurrentTarget { get; private set; }
    public Vector3 CurrentWaypointPos { get; private set; }
    public Vector3 CurrentWaypointDir { get; private set; }

    /// <summary>
    /// Evaluates every converted pair in array order and writes each result to the named parameter
    /// on every animator in inAnimators that declares it. inChar and inDestruct are optional.
    /// </summary>
    public void RunDriver(Mobile_Object inVessel, Target_Object inTarget, Pathfind_Main.WaypointData inWP, Vector3 inAim, Dictionary<Animator, ParamsByName> inAnimators, Combatant_Base inChar = null, Interactive_Target inDestruct = null)
    {
        CurrentTarget = inTarget;
        if (inWP != null)
        {
            CurrentWaypointPos = inWP.myPoint;
            CurrentWaypointDir = inWP.myDir;
        }

        // Throws before the try if Actions_Converted was never assigned, so FormatNewCard or a
        // direct assignment must come first.
        foreach (KeyActionPair actionPair in Actions_Converted)
        {
            // Each pair is guarded on its own. A failing check, such as a null inTarget for
            // TargetIsDir or DistanceFromTarget, is swallowed and leaves that parameter at its
            // previous value, while the remaining pairs still run.
            try
            {
                // Only state checks have cases here. The event checks in the 300 and 400 ranges,
                // and NONE, fall through without writing, because the event methods fire those as
                // triggers.
                switch (actionPair.Check)
                {
                    case DriverChecks.Always:
                        SetParam_Bool(inAnimators, actionPair.ParamName, true);
                        continue;
                    case DriverChecks.Never:
                        SetParam_Bool(inAnimators, actionPair.ParamName, false);
                        continue;
                    // Writes zero under both types with the same name; each setter only touches
                    // animators that declare a parameter of its type, so whichever one exists is
                    // reset.
                    case DriverChecks.Zero:
                        SetParam_Float(inAnimators, actionPair.ParamName, 0);
                        SetParam_Int(inAnimators, actionPair.ParamName, 0);
                        continue;
                    case DriverChecks.TargetIsDir:
                        SetParam_Bool(inAnimators, actionPair.ParamName, TargetIsDir(inVessel, inTarget.Position, actionPair.CheckDir));
                        continue;
                    case DriverChecks.AimIsDir:
                        SetParam_Bool(inAnimators, actionPair.ParamName, AimIsDir(inVessel, inAim, actionPair.CheckDir));
                        continue;
                    case DriverChecks.WaypointIsDir:
                        // The && short-circuits, so a missing waypoint writes false instead of
                        // throwing.
                        SetParam_Bool(inAnimators, actionPair.ParamName, inWP != null && TargetIsDir(inVessel, inWP.myPoint, actionPair.CheckDir));
                        continue;
                    case DriverChecks.WaypointFacingIsDir:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inWP != null && AimIsDir(inVessel, inWP.myDir, actionPair.CheckDir));
                        continue;
                    case DriverChecks.HaveTarget:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inTarget != null);
                        continue;
                    case DriverChecks.HaveUser:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar != null);
                        continue;
                    case DriverChecks.TouchingFloor:
                        // A vessel reads TouchingFloor; anything else is cast to Automaton_Modded.
                        // A type that is neither becomes null and throws, which the catch absorbs.
                        SetParam_Bool(inAnimators, actionPair.ParamName, typeof(Vessel_Modded).IsAssignableFrom(inVessel.GetType()) ? (inVessel as Vessel_Modded).TouchingFloor : (inVessel as Automaton_Modded).amTouchingFloor);
                        continue;
                    case DriverChecks.TargetIsDead:
                        // Short-circuits on a null target and writes false.
                        SetParam_Bool(inAnimators, actionPair.ParamName, inTarget != null && inTarget.AmDead());
                        continue;
                    case DriverChecks.CurrentPhase:
                        // These pass the vessel as an automaton to CurrentPhase and
                        // CurrentPhaseCounter. A non-automaton vessel throws and is skipped.
                        SetParam_Int(inAnimators, actionPair.ParamName, CurrentPhase(inVessel as Automaton_Modded));
                        continue;
                    case DriverChecks.CurrentPhaseCounter:
                        SetParam_Int(inAnimators, actionPair.ParamName, CurrentPhaseCounter(inVessel as Automaton_Modded));
                        continue;
                    case DriverChecks.PlayerSquadCount:
                        // Called with its default argument, so dead members and members without a
                        // combatant are not counted.
                        SetParam_Int(inAnimators, actionPair.ParamName, PlayerSquadCount());
                        continue;
                    case DriverChecks.CurrentWaypoint:
                        SetParam_Int(inAnimators, actionPair.ParamName, CurrentWaypoint(inVessel));
                        continue;
                    case DriverChecks.DistanceFromTarget:
                        SetParam_Float(inAnimators, actionPair.ParamName, DistanceFromTarget(inVessel, inTarget));
                        continue;
                    case DriverChecks.AngleFromTarget:
                        SetParam_Float(inAnimators, actionPair.ParamName, AngleFromTarget(inVessel, inTarget));
                        continue;
                    case DriverChecks.CurrentDamage:
                        // An explicit destructible takes precedence; otherwise the vessel is read
                        // as an automaton.
                        SetParam_Float(inAnimators, actionPair.ParamName, inDestruct != null ? CurrentDamage(inDestruct) : CurrentDamage(inVessel as Automaton_Modded));
                        continue;
                    case DriverChecks.CurrentSpeed:
                        // Objects that are not vessels report a speed of 0.
                        SetParam_Float(inAnimators, actionPair.ParamName, typeof(Vessel_Modded).IsAssignableFrom(inVessel.GetType()) ? ((Vessel_Modded)inVessel).CurrentSpeed : 0);
                        continue;

                    case DriverChecks.Up:
                        // The input checks are true only when a character is present (via the
                        // implicit bool conversion on inChar), its controller is a player
                        // controller and the matching button is held. With any other controller
                        // they write false.
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Up);
                        continue;
                    case DriverChecks.Down:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Down);
                        continue;
                    case DriverChecks.Left:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Left);
                        continue;
                    case DriverChecks.Right:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Right);
                        continue;
                    case DriverChecks.Attack:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Attack);
                        continue;
                    case DriverChecks.Block:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Block);
                        continue;
                    case DriverChecks.Whip:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Whip);
                        continue;
                    case DriverChecks.Grenade:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Grenade);
                        continue;
                    case DriverChecks.Jump:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Jump);
                        continue;
                    case DriverChecks.Headshot:
                        SetParam_Bool(inAnimators, actionPair.ParamName, inChar && inChar.myController.AmType_Player() && inChar.myController.myType_Player.HOLD_Headshot);
                        continue;
                }
            }
            catch 
            {
                // The bare catch covers every exception type and logs nothing.
                continue;
            }
        }
    }

    /// <summary>
    /// Sets the bool on every animator whose cached bool list contains inParam, so one name shared
    /// by several animators updates them all. Contains is a linear scan of that list.
    /// </summary>
    private void SetParam_Bool(Dictionary<Animator, ParamsByName> inAnimators, string inParam, bool inVal)
    {
        foreach (Animator animKey in inAnimators.Keys)
        {
            if (inAnimators[animKey].Params_Bool.Contains(inParam))
            {
                animKey.SetBool(inParam, inVal);
            }
        }
    }
    /// <summary>
    /// Follows the same pattern as SetParam_Bool, filtered by the int list.
    /// </summary>
    private void SetParam_Int(Dictionary<Animator, ParamsByName> inAnimators, string inParam, int inVal)
    {
        foreach (Animator animKey in inAnimators.Keys)
        {
            if (inAnimators[animKey].Params_Int.Contains(inParam))
            {
                animKey.SetInteger(inParam, inVal);
            }
        }
    }
    /// <summary>
    /// Follows the same pattern, filtered by the float list.
    /// </summary>
    private void SetParam_Float(Dictionary<Animator, ParamsByName> inAnimators, string inParam, float inVal)
    {
        foreach (Animator animKey in inAnimators.Keys)
        {
            if (inAnimators[animKey].Params_Float.Contains(inParam))
            {
                animKey.SetFloat(inParam, inVal);
            }
        }
    }
    /// <summary>
    /// Unlike the value setters, this one finds the names itself. Every pair whose Check equals
    /// inCheck fires its trigger, so several trigger names can hang off one event, and a card with
    /// no such pair does nothing.
    /// </summary>
    private void SetParam_Trigger(Dictionary<Animator, ParamsByName> inAnimators, DriverChecks inCheck)
    {
        foreach (KeyActionPair actionPair in Actions_Converted)
        {
            if (actionPair.Check == inCheck)
            {
                foreach (Animator animKey in inAnimators.Keys)
                {
                    if (inAnimators[animKey].Params_Triggers.Contains(actionPair.ParamName))
                    {
                        animKey.SetTrigger(actionPair.ParamName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Directions relative to the user's transform; GetDirFromUser maps each one to a local axis.
    /// </summary>
    public enum Dirs
    {
        Ahead,
        Back,
        Left,
        Right,
        Above,
        Below,
    }
    /// <summary>
    /// True when inPos lies strictly on the given side of the user. Example: with forward (0,0,1)
    /// and offset (3,0,-1) the dot product is -1, so Ahead is false and Back is true. An offset
    /// exactly sideways gives 0 and is false for both Ahead and Back.
    /// </summary>
    public bool TargetIsDir(Mobile_Object inUser, Vector3 inPos, Dirs inDir)
    {
        return Vector3.Dot(GetDirFromUser(inUser, inDir), inPos - inUser.Position) > 0;
    }
    /// <summary>
    /// Same test, but inAim is used directly as a direction, not a position, so its length never
    /// changes the sign.
    /// </summary>
    public bool AimIsDir(Mobile_Object inUser, Vector3 inAim, Dirs inDir)
    {
        return Vector3.Dot(GetDirFromUser(inUser, inDir), inAim) > 0;
    }

    private static Vector3 GetDirFromUser(Mobile_Object inUser, Dirs inDir)
    {
        // Starts at zero so an unlisted value returns a zero vector, which makes both direction
        // tests false.
        Vector3 dir = Vector3.zero;
        switch (inDir)
        {
            case Dirs.Ahead:
                dir = inUser.transform.forward;
                break;
            case Dirs.Back:
                dir = -inUser.transform.forward;
                break;
            case Dirs.Left:
                dir = -inUser.transform.right;
                break;
            case Dirs.Right:
                dir = inUser.transform.right;
                break;
            case Dirs.Above:
                dir = inUser.transform.up;
                break;
            case Dirs.Below:
                dir = -inUser.transform.up;
                break;
        }

        return dir;
    }

    /// <summary>
    /// Values are grouped in ranges that follow how they are used. Always, Never and Zero write
    /// fixed values, and NONE writes nothing. 0 to 7 are written as bools, the 100s as ints and the
    /// 200s as floats. The 300s and 400s are triggers fired by the event methods, and the 1000s are
    /// player input bools.
    /// </summary>
    public enum DriverChecks
    {
        NONE = -1000,
        Always = -999,
        Never = -998,
        Zero = -997,
        TargetIsDir = 0,
        AimIsDir = 1,
        WaypointIsDir = 2,
        WaypointFacingIsDir = 3,
        HaveTarget = 4,
        HaveUser = 5,
        TouchingFloor = 6,
        TargetIsDead = 7,

        CurrentPhase = 100,
        CurrentPhaseCounter = 101,
        PlayerSquadCount = 102,
        CurrentWaypoint = 103,

        DistanceFromTarget = 200,
        AngleFromTarget = 201,
        CurrentDamage = 202,
        CurrentSpeed = 203,

        TookAHit = 300,
        StoppedAHit = 301,
        LostCorpus = 302,
        Died = 303,
        SniperDone = 304,

        SensorAny = 400,
        SensorEnemy = 401,
        SensorTarget = 402,
        SensorPlayer = 403,
        SensorPlayerSquad = 404,
        Collision = 405,

        Up = 1000,
        Down = 1001,
        Left = 1002,
        Right = 1003,
        Attack = 1004,
        Block = 1005,
        Whip = 1006,
        Grenade = 1007,
        Jump = 1008,
        Headshot = 1009
    }

    /// <summary>
    /// The as cast yields null for a controller of another type, and reading Phase then throws;
    /// inside RunDriver that skips the pair.
    /// </summary>
    public int CurrentPhase(Automaton_Modded inUser)
    {
        return (inUser.myController as Controller_Automaton_Modded).Phase;
    }
    public int CurrentPhaseCounter(Automaton_Modded inUser)
    {
        return (inUser.myController as Controller_Automaton_Modded).PhaseCounter;
    }
    /// <summary>
    /// Counts roster members minus those that are dead or have no combatant; the || subtracts a
    /// member that is both only once. Example: a roster of 5 with 1 dead and 1 lacking a combatant
    /// gives 3. With no player squad the result is 0.
    /// </summary>
    public int PlayerSquadCount(bool removeDead = true)
    {
        if (Squad_Main.playerSquad == null) { return 0; }

        int count = Squad_Main.playerSquad.myRoster.Count;
        if (removeDead)
        {
            foreach (Char_Data character in Squad_Main.playerSquad.myRoster)
            {
                if (character.AmDead() || character.ReturnMyCombatant() == null) { count--; }
            }
        }
        return count;
    }
    /// <summary>
    /// Non-vessels report 0, the same value as a vessel at waypoint index 0.
    /// </summary>
    public int CurrentWaypoint(Mobile_Object inUser)
    {
        if (typeof(Vessel_Modded).IsAssignableFrom(inUser.GetType()))
        {
            return (inUser as Vessel_Modded).CurrentWPIndex;
        }
        else { return 0; }
    }

    /// <summary>
    /// Throws on a null target; RunDriver catches it.
    /// </summary>
    public float DistanceFromTarget(World_Object inUser, World_Object inTarget)
    {
        return Vector3.Distance(inUser.Position, inTarget.Position);
    }
    /// <summary>
    /// Unsigned angle in degrees, from 0 to 180, between facing and the direction to the target, so
    /// left and right are not told apart. A target straight behind gives 180.
    /// </summary>
    public float AngleFromTarget(World_Object inUser, World_Object inTarget)
    {
        return Vector3.Angle(inUser.transform.forward, inTarget.Position - inUser.Position);
    }
    /// <summary>
    /// Two overloads exist; RunDriver picks the Interactive_Target one whenever inDestruct is
    /// given.
    /// </summary>
    public float CurrentDamage(Automaton_Modded inUser)
    {
        return inUser.MyDamagePercent;
    }
    public float CurrentDamage(Interactive_Target inUser)
    {
        return inUser.DamageTaken / inUser.Health;
    }

    /// <summary>
    /// Each event method fires the triggers of every pair whose Check matches its event.
    /// </summary>
    public void TookAHit(Target_Object inAttacker, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.TookAHit);
    }
    public void StoppedAHit(Target_Object inAttacker, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.StoppedAHit);
    }
    public void LostCorpus(Target_Object inAttacker, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.LostCorpus);
    }
    public void Died(Target_Object inAttacker, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.Died);
    }
    public void SniperDone(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SniperDone);
    }
    

    /// <summary>
    /// The sensor events map onto the Sensor checks of the same kind, for example SensedAny onto
    /// SensorAny.
    /// </summary>
    public void SensedEnemy(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SensorEnemy);
    }
    public void SensedTarget(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SensorTarget);
    }
    public void SensedAny(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SensorAny);
    }
    public void SensedPlayer(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SensorPlayer);
    }
    public void SensedPlayerSquad(Target_Object inTarget, Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.SensorPlayerSquad);
    }
    /// <summary>
    /// Collision is fired without a target argument.
    /// </summary>
    public void Collide(Dictionary<Animator, ParamsByName> inAnimators)
    {
        SetParam_Trigger(inAnimators, DriverChecks.Collision);
    }
    /// <summary>
    /// Snapshot of one Animator's parameter names split by type, taken once at construction.
    /// Parameters added to the controller later are not seen until a new instance is built.
    /// </summary>
    public struct ParamsByName
    {
        public List<string> Params_Bool;
        public List<string> Params_Int;
        public List<string> Params_Float;
        public List<string> Params_Triggers;

        public ParamsByName(Animator inAnimator)
        {
            Params_Bool = new List<string>();
            Params_Int = new List<string>();
            Params_Float = new List<string>();
            Params_Triggers = new List<string>();

            // Each parameter is added to the list for its type.
            foreach (AnimatorControllerParameter parameter in inAnimator.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool)
                {
                    Params_Bool.Add(parameter.name);
                }
                else if (parameter.type == AnimatorControllerParameterType.Int)
                {
                    Params_Int.Add(parameter.name);
                }
                else if (parameter.type == AnimatorControllerParameterType.Float)
                {
                    Params_Float.Add(parameter.name);
                }
                else if (parameter.type == AnimatorControllerParameterType.Trigger)
                {
                    Params_Triggers.Add(parameter.name);
                }
            }
        }
    }
}
