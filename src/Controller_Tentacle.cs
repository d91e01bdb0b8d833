/*
 * Drives tentacle-type automata. The controller waits in Start until its owner is in Base state
 * and no longer unaware, then stays in Melee, where it faces its target and tries to engage each
 * call. After attack lulls it drops the target so the next search can choose again. Melee starts
 * only when the owner faces the target closely enough. An Automaton_MechArm owner entering combat
 * for the first time also wakes its listed allies and runs its wake-up actions.
 */
using UnityEngine;

public class Controller_Tentacle : Controller_Automaton {

    public enum ArmPhases { Start, Melee};

    
    public override void Init()
    {
        base.Init();
    }

    public override void SetConnection(Automaton_Base inAutomaton)
    {
        base.SetConnection(inAutomaton);
        SetPhase(ArmPhases.Start);
    }


    protected override void RunPhasesAdvancement()
    {
        if (IsPhase(ArmPhases.Start))
        {
            if (myOwner.myState == StateList.Base && myAlertStatus != AI_Wakeup.AlertStatus.Unaware)
            {
                SetPhase(ArmPhases.Melee);
            }
        }
    }


    public override void RunController()
    {
        base.RunController();
        if (CheckCancelRunControls()) return;
        myOwner.myAnimator.SetFaceTarget();
        // Facing still updates above, but the rest runs only in Base or Emote state.
        if (myAutomaton.myState != StateList.Base && myAutomaton.myState != StateList.Emote) return;

        if (IsPulseTimeDouble())
        {
            SetCanSeeTarget();
        }
        RunPhasesAdvancement();
        if (IsPhase(ArmPhases.Melee))
        {
            // After 1.5 * 60 frames without an attack and 2 * 60 frames since the last decision,
            // the target is cleared, so FindTargetAndEngageMelee picks again.
            if (myKillTarget != null && PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastAnyAttack, 1.5f * 60) && PriteVan.ScaledTimerFrameReached(myFrame_LastDecision, 2 * 60))
            {
                myFrame_LastDecision = Game_Manager.timeInSceneScaled;
                myKillTarget = null;
            }
            FindTargetAndEngageMelee(true);
        }
    }

    protected override void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
    {
        // Read before the base call changes the status, so the wake-up runs only on entering
        // combat for the first time.
        bool prevCombat = myAlertStatus == AI_Wakeup.AlertStatus.Combat;
        base.SetAlertStatusLocal(inStatus);
        // Exact type check, so subclasses of Automaton_MechArm do not run the wake-up.
        if (inStatus == AI_Wakeup.AlertStatus.Combat && !prevCombat && myAutomaton.GetType() == typeof(Automaton_MechArm))
        {
            foreach (Target_Object tempObj in (myAutomaton as Automaton_MechArm).WakeupAllies)
            {
                if (tempObj.HaveController() && tempObj.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
                {
                    Controller_Base.SetAlertStatus(tempObj.myController, AI_Wakeup.AlertStatus.Combat);
                }
            }
            (myAutomaton as Automaton_MechArm).WakeUpActions();
        }
    }

    public override void EngageMeleeAnim()
    {
        myOwner.myAnimator.SetLayerAnimationFade("Attack" + PriteVan.randNum(1, 2), 0, 0.05f);
        myOwner.myAnimator.SetFacingSpeed(0.5f);
    }


    public override bool CheckEngageMelee()
    {
        // Needs 1.5 * 60 frames since any attack or a 2.5% scaled roll. The flattened target
        // direction must also be within about 25.8 degrees of forward, since acos 0.9 is about
        // 25.8 degrees.
        return (PriteVan.ScaledTimerFrameReached(myOwner.myFrame_LastAnyAttack, 1.5f * 60) || PriteVan.RandomChance(0.025f * Game_Manager.timeScaled)) &&
            Vector3.Dot(myOwner.myTransform.forward, PriteVan.ReturnVectorNoY(myKillTarget.myTransform.position - myOwner.myTransform.position).normalized) > 0.9f;
    }
}
