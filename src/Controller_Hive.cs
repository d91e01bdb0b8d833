/*
 * Chooses the Hive boss's phase and where it stands, and turns each phase into an animation that
 * the Automaton_Hive event methods finish. RunController waits until the boss is in its base state
 * with no pending waypoints, advances the phase, then either picks a perch and paths to it or
 * starts that phase's animation. Each started action bumps phaseCounter, which
 * RunPhasesAdvancement reads to cycle rockets and slugs; myAdvancement from lost corpora decides
 * whether storms join the cycle.
 */
using UnityEngine;

public class Controller_Hive : Controller_Automaton
{
    public enum HivePhases
    {
        Start,
        Slugs,
        Rocket_Solo,
        Rocket_Storm,
        Slam,
        Rocket_Energy,
        ChargeUp,
    }

    /// <summary>
    /// Index into PhasePoints1; -1 makes the first step land on 0.
    /// </summary>
    private int targetPerch = -1;
    private int perchDir = 1;

    //////////////////////////////////////////////////////////////////////////////////////////

    public override void Init()
    {
        base.Init();
    }

    public override void SetConnection(Automaton_Base inAutomaton)
    {
        base.SetConnection(inAutomaton);
        SetPhase(HivePhases.Start);
    }

    public override void SetPhase<T>(T inPhase)
    {
        // Make sure Slugs are ready
        if (inPhase.Equals(HivePhases.Slugs))
        {
            if (!(myAutomaton as Automaton_Hive).ReadyForSlugs())
            {
                ClearPhase();
                // Skip straight to rocket phase
                SetPhase(HivePhases.Rocket_Solo);
                return;
            }
        }
        base.SetPhase(inPhase);
    }

    protected override void RunPhasesAdvancement()
    {
        // Start leads to solo rockets, solo rockets lead to slugs, and slugs lead to a storm once
        // the boss has advanced, else back to solo rockets.
        if (IsPhase(HivePhases.Start))
        {
            SetPhase(HivePhases.Rocket_Solo);
        }
        else if (IsPhase(HivePhases.Rocket_Solo))
        {
            if (phaseCounter >= 1)
            {
                SetPhase(HivePhases.Slugs);
            }
        }
        else if (IsPhase(HivePhases.Slugs))
        {
            if (phaseCounter >= 1)
            {
                SetPhase((myAdvancement > 0 ? HivePhases.Rocket_Storm : HivePhases.Rocket_Solo));
            }
        }
        else if (IsPhase(HivePhases.Rocket_Storm))
        {
            if (phaseCounter >= 1)
            {
                SetPhase(HivePhases.Rocket_Solo);
            }
        }
        // Check for juice recharge
        else if (IsPhase(HivePhases.ChargeUp))
        {
            // Charging ends only at full juice; past advancement 1 it goes on with a storm.
            if (myAutomaton.type_Hive.MaxJuice())
            {
                SetPhase((myAdvancement > 1 ? HivePhases.Rocket_Storm : HivePhases.Rocket_Solo));
            }
        }
    }

    protected override void FindPhasePerch()
    {
        if (IsPhase(HivePhases.ChargeUp))
        {
            SetPhasePerch(myAutomaton.type_Hive.myConnectedBattery.myUseNode);
        }
        else
        {
            // Walks perches back and forth: with 3 points the order is 0, 1, 2, 1, 0, 1, 2,
            // bouncing by stepping two back on overflow.
            targetPerch += perchDir;
            if (targetPerch >= myAutomaton.PhasePoints1.Count || targetPerch < 0)
            {
                perchDir *= -1;
                targetPerch += 2 * perchDir;
            }
            SetPhasePerch(myAutomaton.PhasePoints1[targetPerch]);
        }

        // Flag to use next score of waypoints only for the phase perch
        Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, phasePerch.myPosition);
        // Paths to the perch, then faces the first waypoint and turns slowly at half facing speed.
        Pathfind_Main.SetFinalWaypointFacing(myOwner, phasePerch.ReturnForward());

        myOwner.myAnimator.SetFacingGoal(myOwner.myWaypoints[0].myDir);
        myOwner.myAnimator.SetFacingSpeed(0.5f);
    }

    public override void RunController()
    {
        base.RunController();
        if (CheckCancelRunControls())
            return;

        // Attacking
        if (myAutomaton.myState != StateList.Base)
            return;

        // Set targets
        if (IsPulseTimeDouble())
        {
            SetCanSeeTarget();
        }

        // To interact with box, go to waypoints
        if (myOwner.myWaypoints.Count > 0)
        {
            myOwner.myAnimator.SetFacingGoal(myOwner.myWaypoints[myOwner.myWaypoints.Count - 1].myDir);
            return;
        }

        // Check for new action if at current destination
        RunPhasesAdvancement();

        // Find Destination
        if (!phasePerch)
        {
            FindPhasePerch();
        }
        else
        {
            // Phase Actions
            if (IsPhase(HivePhases.Rocket_Solo) || IsPhase(HivePhases.Rocket_Storm))
            {
                string layerTag = "Ranged.Rocket_";
                if (IsPhase(HivePhases.Rocket_Solo))
                {
                    layerTag += "Prep";
                }
                else
                {
                    layerTag += "Storm";
                }
                // Fire rockets
                myOwner.SetState(StateList.Stun);
                myOwner.myAnimator.SetLayerAnimationFade(layerTag, 0, 0.2f);
                // Counts this action toward RunPhasesAdvancement.
                phaseCounter++;

                AI_Manager.SetKillTarget(this, Combat_Manager.ReturnClosestTarget(myOwner, myOwner.myTransform.position, Combat_Manager.TargetType.Foe));
            }
            else if (IsPhase(HivePhases.Slugs))
            {
                // Spawn Slugs
                myOwner.SetState(StateList.Stun);
                // Past AdvancementByDifficulty 2 the stronger slug animation plays.
                myOwner.myAnimator.SetLayerAnimationFade("Spawn.Slug" + (myAutomaton.AdvancementByDifficulty() > 2 ? "2" : "1"), 0, 0.2f);
                phaseCounter++;

                AI_Manager.SetKillTarget(this, Combat_Manager.ReturnClosestTarget(myOwner, myOwner.myTransform.position, Combat_Manager.TargetType.Foe));
            }
            else if (IsPhase(HivePhases.ChargeUp))
            {
                // Plug into battery port
                myOwner.SetState(StateList.Stun);
                // Side 0 batteries use the right plug animation, other sides the left.
                myOwner.myAnimator.SetLayerAnimationFade("Juice.Plug_" + (myAutomaton.type_Hive.myConnectedBattery.SideOfStage == 0 ? "R" : "L"), 0, 0.8f);
            }
        }
    }

    public override void EngageMeleeAnim()
    {
        // Melee Attack Forward into backstep
        Vector3 fDir = myOwner.myTransform.forward;
        // A dot above 0.4 (within about 66 degrees ahead) is a front attack, 50% sweep, with a
        // number from randNum(1, 2); below -0.4 is rear; otherwise the right-vector dot picks a
        // side, so a target straight to the right gives "Combat.Attack_R".
        float aDot = Vector3.Dot((myKillTarget.myTransform.position - myOwner.myTransform.position).normalized, fDir);
        string layerTag = "Combat.Attack";

        if (aDot > 0.4f)
        {
            layerTag = ((PriteVan.RandomChance(0.5f) ? "Combat.Sweep" : layerTag)) + PriteVan.randNum(1, 2).ToString();
        }
        else if (aDot < -0.4f)
        {
            layerTag += "_REAR";
        }
        else
        {
            aDot = Vector3.Dot((myKillTarget.myTransform.position - myOwner.myTransform.position).normalized, myOwner.myTransform.right);
            layerTag += (aDot > 0 ? "_R" : "_L");
        }

        myOwner.myAnimator.SetLayerAnimationFade(layerTag, 0, 0.2f);
        myOwner.myAnimator.SetFacingGoal(fDir);
    }
}
