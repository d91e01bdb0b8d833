/*
 * Base controller for automatons. It holds the current phase as a boxed struct, usually an enum
 * value, which starts as the string "NONE", together with a phase counter and perch points.
 * SetPhase picks or sets a phase, and on each real change resets the per-phase state, tells the
 * automaton to PhaseReset and drops its target claim. RunController steers aim_Intended toward the
 * kill target or straight ahead, then applies aim limits. The melee helpers find a target, face
 * it, and start a melee attack when it is in range.
 */
using UnityEngine;

public class Controller_Automaton : Controller_Base
{
    public int myAdvancement = 0;

    /// <summary>
    /// A string at first, so a struct phase never equals it and the first SetPhase after start or
    /// ClearPhase always counts as a change.
    /// </summary>
    public System.IConvertible myPhase = "NONE";
    protected int phaseCounter;

    protected Room_Point phasePerch;
    protected Room_Point phasePerch_Prev;

    protected float myFrame_ChangedPhase = -1;
    protected float myFrame_ChangedPerch = -1;

    public override void Init()
    {
        base.Init();
        myType_Automaton = this;
    }
    public override void LockController(Object inSource)
    {
        LockController_Basic(inSource);
    }

    public override bool AmType_Automaton() { return true; }

    public void SetPhase<T>(T[] inPhases, bool excludeCurrentPhase) where T : struct, System.IConvertible
    {
        T inPhase = default(T);
        if (inPhases.Length > 0)
        {
            // Re-rolls while the pick matches the current phase, but only when there is more than
            // one option; for example, with {A, B} and current A it loops until it picks B. An
            // empty array falls through to default(T).
            do
            {
                inPhase = PriteVan.RandomElement(inPhases);
            } while (inPhases.Length > 1 && excludeCurrentPhase && IsPhase(inPhase));
        }

        SetPhase(inPhase);
    }
    public virtual void SetPhase<T>(T inPhase) where T : struct, System.IConvertible
    {
        SetPhase(inPhase, Game_Manager.timeInSceneScaled);
    }
    public virtual void SetPhase<T>(T inPhase, float inTrackChangeFromTime) where T : struct, System.IConvertible
    {
        // Setting the same phase again does nothing, so timers, counter and perch are kept.
        if (IsPhase(inPhase)) { return; }

        myPhase = inPhase;
        myFrame_ChangedPhase = inTrackChangeFromTime;
        phaseCounter = 0;
        phasePerch = null;

        // Resets the owner's per-phase behaviour and releases this controller's target claim.
        myAutomaton.PhaseReset();
        AI_TargetClaimer.UnclaimMyTarget(this);

        myOwner.myType_Auto.Debug_BossPhase = myPhase.ToString();
    }
    public void ClearPhase()
    {
        myPhase = "NONE";
    }
    public bool IsPhase<T>(T inPhase) where T : struct, System.IConvertible
    {
        return myPhase.Equals(inPhase);
    }
    public void ConvertPhase<T>(T inPhase) where T : struct, System.IConvertible { }

    public void SetPhasePerch(Room_Point inNode)
    {
        // Keeps the perch it replaces in phasePerch_Prev and stamps the change time.
        phasePerch_Prev = phasePerch;
        phasePerch = inNode;
        myFrame_ChangedPerch = Game_Manager.timeInSceneScaled;
    }
    public Room_Point GetPhasePerch()
    {
        return phasePerch;
    }
    protected virtual void RunPhasesAdvancement() { }
    protected virtual void FindPhasePerch() { }

    public override void RunController()
    {
        // Targeting is skipped whenever CheckCancelRunControls returns true.
        if (CheckCancelRunControls()) { return; }
            
        RunTargetting();
    }
    public void RunTargetting()
    {
        // With no target, aim drifts toward a point 10 units ahead at timeScaled / MyScale, so at
        // scale 2 it moves half as fast. A sniper-aim attacker tracks the target's position at
        // 0.75 × timeScaled. A target in the same room, with the controller not locked, is tracked
        // at its lastStandPos. In any other case the aim is left unchanged.
        if (!myKillTarget) { myOwner.aim_Intended = Vector3.Lerp(myOwner.aim_Intended, myOwner.myTransform.position + myOwner.myTransform.forward * 10, Game_Manager.timeScaled / myOwner.MyScale); }
        else if (myOwner.myPersonalInterface.mySniperAim_Attacker) { myOwner.aim_Intended = Vector3.Lerp(myOwner.aim_Intended, myKillTarget.myTransform.position, Game_Manager.timeScaled * .75f); }
        else if (myKillTarget.myRoom == myOwner.myRoom && !AmLocked()) { myOwner.aim_Intended = Vector3.Lerp(myOwner.aim_Intended, myKillTarget.lastStandPos, Game_Manager.timeScaled / myOwner.MyScale); }

        // Limits are applied against the target only when it is in the same room; otherwise they
        // are applied against the owner itself.
        Target_Main.ApplyAimLimits(myOwner, myKillTarget && myKillTarget.myRoom == myOwner.myRoom ? myKillTarget : myOwner, myOwner.aim_Intended);
    }

    public virtual bool FindATarget()
    {
        return AI_Manager.SetKillTarget(this, Combat_Manager.ReturnClosestTarget(myOwner, myOwner.Position, Combat_Manager.TargetType.Foe));
    }
    public virtual bool FindTargetAndEngageMelee(bool wipeWaypoints) { return FindTargetAndEngageMelee(wipeWaypoints, 0); }
    /// <summary>
    /// Returns true only when a melee attack actually starts, which requires the owner to be in
    /// Base state.
    /// </summary>
    public virtual bool FindTargetAndEngageMelee(bool wipeWaypoints, int inHand)
    {
        if (!myKillTarget) { FindATarget(); }
        if (myKillTarget && myOwner.myState == StateList.Base)
        {
            myOwner.myAnimator.SetFacingGoal(myKillTarget.myTransform.position - myOwner.myTransform.position);
            if (CheckEngageMelee() && CheckInMeleeRange(myKillTarget, inHand))
            {
                myOwner.SetState(StateList.Melee); EngageMeleeAnim();
                if (wipeWaypoints) { Pathfind_Main.ClearWaypoints(myOwner); }
                if (myAutomaton.MyAttacksFlash) { Combat_Manager.CheckForAttackFlashVsPlayer(myOwner); }
                return true;
            }
            else if (myKillTarget.ReturnAppearDeadAndInert()) { AI_TargetClaimer.UnclaimMyTarget(this); }
        }
        
        return false;
    }
    public virtual void EngageMeleeAnim() { }
    public virtual bool CheckEngageMelee() { return true; }
    public virtual bool CheckInMeleeRange(Target_Object inTarget, int inHand)
    {
        return Combat_Manager.ReturnInRange_H2H(myOwner, myKillTarget, inHand);
    }

}
