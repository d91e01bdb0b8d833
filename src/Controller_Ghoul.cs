/*
 * Chooses what the ghoul does each tick from a phase value. It walks to a random perch, turns to
 * face it, then starts a ranged attack animation. After a corpus break it also handles the hang,
 * melee chase and slamdown phases. RunController handles the hang timeout first, then runs the
 * rest only in the Base state. That covers phase advancement, perch selection and target pursuit.
 * Each attack increments phaseCounter, which RunPhasesAdvancement uses to move LaserSweep to
 * Sniper, Sniper to Autofire and Autofire back to LaserSweep.
 */
using System.Collections.Generic;
using UnityEngine;

public class Controller_Ghoul : Controller_Automaton
{

    #region START
    public override void Init()
    {
        base.Init();
    }

    public override void SetConnection(Automaton_Base inAutomaton)
    {
        base.SetConnection(inAutomaton);
        // Every new connection begins in Start, which moves to LaserSweep once the owner leaves
        // its initial stun.
        SetPhase(GhoulPhases.Start);
    }
    #endregion

    #region PHASE
    public enum GhoulPhases
    {
        Start,
        MeleeChasing, LaserSweep, Autofire, Sniper, Slamdown, Hang
    }

    protected override void RunPhasesAdvancement()
    {
        // Each ranged phase advances once phaseCounter reaches 1, which RunController increments
        // when it starts an attack.
        if (IsPhase(GhoulPhases.Start))
        {
            if (myOwner.myState == StateList.Base)
                SetPhase(GhoulPhases.LaserSweep);
        }
        else if (IsPhase(GhoulPhases.Sniper))
        {
            if (phaseCounter >= 1)
                SetPhase(GhoulPhases.Autofire);
        }
        else if (IsPhase(GhoulPhases.Autofire))
        {
            if (phaseCounter >= 1)
                SetPhase(GhoulPhases.LaserSweep);
        }
        else if (IsPhase(GhoulPhases.LaserSweep))
        {
            if (phaseCounter >= 1)
                SetPhase(GhoulPhases.Sniper);
        }
        else if (IsPhase(GhoulPhases.MeleeChasing) && PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 800))
        {
            SetPhase(GhoulPhases.Autofire);
        }
    }

    /// <summary>
    /// Static scratch list shared by every ghoul controller and refilled on each call.
    /// </summary>
    static List<Room_Point> foundPerchPoints;
    protected override void FindPhasePerch()
    {
        // Candidates are active perch points more than 3 units from the ghoul, so it never picks
        // the spot it is standing on.
        foundPerchPoints = myAutomaton.PhasePoints1.FindAll(o => o.isActiveAndEnabled && !PriteVan.CheckInRange(myOwner.myTransform.position, o.myPosition, 3));
        if(foundPerchPoints.Count == 0)
        {
            //keep existing phase perch
            return;
        }

        //Set Perch
        SetPhasePerch(PriteVan.RandomElement(foundPerchPoints));

        //Set Path
        Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, phasePerch.myPosition, false);
        // The path ends facing the perch's forward, which RunController checks before attacking.
        Pathfind_Main.SetFinalWaypointFacing(myOwner, phasePerch.ReturnForward());
    }
    #endregion

    #region CORE
    public override void RunController()
    {
        base.RunController();

        if (CheckCancelRunControls())
            return;

        //Start melee phase-----------
        if (IsPhase(GhoulPhases.Hang) && PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 200))
        {
            myOwner.MakeUnbreakable();
            myOwner.ApplyStun("Climb1");
            // The second argument is -1 when the last corpus block is active and the current scene
            // time otherwise.
            SetPhase(GhoulPhases.MeleeChasing, Health_Manager.ReturnActiveCorpusIndex(myOwner.MyCorpusTrack) == 0 ? -1 : Game_Manager.timeInSceneScaled);
            myAutomaton.Speed[0] += .5f;
        }

        // Everything below runs only in the Base state, so stuns and attack animations pause phase
        // logic.
        if (myOwner.myState != StateList.Base)
            return;

        //ZAP DIST
        if (IsPulseTimeDouble())
            SetCanSeeTarget();

        RunPhasesAdvancement();

        //Phase unique commands
        if (IsPhase(GhoulPhases.Autofire) || IsPhase(GhoulPhases.LaserSweep) || IsPhase(GhoulPhases.Sniper))
        {
            // With no perch, one is chosen and the tick ends; arrival is detected as an empty
            // waypoint list.
            if (!phasePerch)
            {
                FindPhasePerch();
                return;
            }
            if (myOwner.myWaypoints.Count == 0)
            {
                // The ghoul turns until its facing is within about 32 degrees of the perch
                // forward, since the dot product must reach 0.85.
                if (Vector3.Dot(myOwner.myTransform.forward, phasePerch.ReturnForward()) < 0.85f)
                {
                    myOwner.myAnimator.SetFacingGoal(phasePerch.ReturnForward());
                    return;
                }

                //Activene new attack
                if (myKillTarget || FindATarget())
                {
                    // LaserSweep uses the Stun state and the others use Melee. Both leave Base, so
                    // RunController stops driving the ghoul until the animation returns it.
                    myOwner.SetState(IsPhase(GhoulPhases.LaserSweep) ? StateList.Stun : StateList.Melee);   //Stun just prevents a lot of influence
                    string inAnimString = "Ranged.";
                    if (IsPhase(GhoulPhases.Sniper))
                        inAnimString += "Sniper";
                    else if (IsPhase(GhoulPhases.Autofire))
                        inAnimString += "Autofire";
                    else
                        inAnimString += "LaserSweep" + PriteVan.randNum(1, 2);

                    myOwner.myAnimator.SetLayerAnimationFade(inAnimString, 0, 0.05f);
                    // Clearing the perch makes the next ranged attack start by finding a new
                    // perch.
                    SetPhasePerch(null);
                    phaseCounter++;

                    //AlertsAudio/Visule
                    Combat_Manager.DangerAttackFlash(myOwner);
                    myOwner.PlayVoice(VoiceTypes.Attack);
                    return;
                }
                else  //If target null.  Likely feared
                {
                    // Dropping the perch sends the ghoul to find a new one on the next tick.
                    phasePerch = null;
                }
            }
            else
            {
                myOwner.myControllerDirection = Vector3.zero;   //stop to cast
            }
        }
        else if (IsPhase(GhoulPhases.MeleeChasing))
        {
            FindTargetAndEngageMelee(true);
            if (myKillTarget)
            {
                // With a clear line of sight the ghoul steers straight at the target and drops its
                // path. Otherwise it builds a new path only after the old one runs out.
                if (targetInSights)
                {
                    myOwner.myControllerDirection = (myKillTarget.lastStandPos - myOwner.myTransform.position).normalized;
                    Pathfind_Main.ClearWaypoints(myOwner);
                    return;
                }
                if (myOwner.myWaypoints.Count == 0)
                {
                    Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, myKillTarget.lastStandPos, false);
                }
            }
            else
            {
                myOwner.myWaypoints.Clear();
                myOwner.myControllerDirection = Vector3.zero;
                return;
            }
        }
        else if (IsPhase(GhoulPhases.Slamdown))
        {
            if (IsPulseTime())
                FindATarget();
        }
    }

    /// <summary>
    /// PlayerOne is preferred while alive; otherwise the closest foe to the ghoul becomes the kill
    /// target.
    /// </summary>
    public override bool FindATarget()
    {
        return AI_Manager.SetKillTarget(this, !Controller_Base.PlayerOne.AmDead() ? Controller_Base.PlayerOne : Combat_Manager.ReturnClosestTarget(myOwner, myOwner.Position, Combat_Manager.TargetType.Foe, null));
    }
    #endregion

    #region FLAVOR
    public override void EngageMeleeAnim()
    {
        // Picks a numbered attack animation with PriteVan.randNum(1, 4).
        myOwner.myAnimator.SetLayerAnimationFade("Combat.Attack" + PriteVan.randNum(1, 4), 0, 0.05f);
    }
    #endregion
}
