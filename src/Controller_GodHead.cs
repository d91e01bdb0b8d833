using UnityEngine;

public class Controller_GodHead : Controller_Automaton
{
    public enum GodPhases
    {
        Start,
        Turtle,
        Patrol,
        MegaLaser,
        Panic
    }

    public override void SetConnection(Automaton_Base inAutomaton)
    {
        // - This is the base function all controllers must have so they are properly accessible to their Automaton.
        base.SetConnection(inAutomaton);
        
        // The boss always starts in Start so that the first RunPhasesAdvancement moves him into
        // Patrol with the shield open.
        this.SetPhase(GodPhases.Start);
        ResetEyeCannons();
    }
    /// <summary>
    /// Called at the very beginning of RunController() before the state is checked for not-Idle.
    /// This lets us check for phase-change pertinent data each frame no matter the state even though our only state is Idle.
    /// </summary>
    protected override void RunPhasesAdvancement()
    {
        if (this.IsPhase(GodPhases.Start))
        {
            this.SetPhase(GodPhases.Patrol); // The fight begins in the Patrol phase.
            myAutomaton.type_GodHead.SetShieldOpen(true);
        }
        else if (this.IsPhase(GodPhases.Turtle))
        {
            if (myAutomaton.type_GodHead.WavesDefeated()) // The Turtle phase ends after the Waves are destroyed.
            {
                this.SetPhase(GodPhases.Patrol);
                myAutomaton.SetState(StateList.Stun);
                myAutomaton.type_GodHead.SetShieldOpen(true);
                myAutomaton.type_GodHead.Event_ShieldOpened_Instant();
                myAutomaton.myAnimator.SetLayerAnimationFade("Roar", 0, 0.1f);
            }
        }
        else if (this.IsPhase(GodPhases.Patrol))
        {
            // The interrupt needs four things. The eye cycle must sit on the first eye. The active
            // corpus index must be below half the block count; with 6 blocks, index 0 to 2
            // qualify. There must be a slow pulse. And at least 1600 scaled frames must have
            // passed since the phase began.
            if(lastEye == 0 && IsPulseTimeSlow() && Health_Manager.ReturnActiveCorpusIndex(myOwner) < myAutomaton.CorpusBlocks.Length / 2
                && PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 1600))
            {
                // The flag starts false, so the first Patrol interrupt is always MegaLaser, then
                // Panic, and so on.
                this.SetPhase(lastPatrolInterruptWasLaser ? GodPhases.Panic : GodPhases.MegaLaser); // Alternate between the two Patrol interrupts.
                lastPatrolInterruptWasLaser = !lastPatrolInterruptWasLaser;
            }
        }
        else if (this.IsPhase(GodPhases.MegaLaser))
        {
            if (phaseCounter > 0 && !myAutomaton.type_GodHead.amLaser) // The MegaLaser phase ends once the laser has been charged and is no longer active.
            {
                this.SetPhase(GodPhases.Patrol);
                myAutomaton.type_GodHead.SetShieldOpen(true);
            }
        }
        else if (this.IsPhase(GodPhases.Panic))
        {
            // It's at a fixed interval.
            if (PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 600))
            {
                EndPanic(false);
            }
        }
    }
    public override void SetPhase<T>(T inPhase)
    {
        base.SetPhase(inPhase);

        // There are certain settings to initialize or adjust each time a new phase is entered. Especially when returning to a phase, as we want it fresh.
        myOwner.myAnimator.SetFacingGoal(Vector3.back);
        myOwner.myAnimator.SetFacingSpeed(1);

        if (this.IsPhase(GodPhases.MegaLaser))
        {
            // We set the phasePerch ourselves since Patrol will be too random for this.
            laserInCenter = !laserInCenter;
            myOwner.myAnimator.myAnim.SetFloat("laserEndTime", laserInCenter ? 0.5f : 1.0f);
            laserRandDir = PriteVan.RandomChance(0.5f) ? -1 : 1;
            SetPhasePerch(laserInCenter ? myAutomaton.PhasePoints3[0] : myAutomaton.PhasePoints2[1]);
            
            myAutomaton.type_GodHead.JumpUp();
            myAutomaton.type_GodHead.SpawnWave(true, true);
        }
        else if (this.IsPhase(GodPhases.Panic))
        {
            myAutomaton.type_GodHead.JumpUp();
            myAutomaton.type_GodHead.SpawnWave(true, true);
            // The comparison uses integer division. With 6 blocks the half is 3, so index 4 gives
            // type 0 (hazard 3 on) and index 3 or lower gives type 1 (spin with the shield open).
            this.panicType = Health_Manager.ReturnActiveCorpusIndex(myOwner) > myAutomaton.CorpusBlocks.Length / 2 ? 0 : 1;
        }
        
        // The God Head can only be broken during the Patrol phase; every other phase makes him unbreakable.
        if (!this.IsPhase(GodPhases.Patrol))
        {
            // Entering any phase other than Patrol makes him unbreakable again, including a
            // re-entry from a Turtle or MegaLaser ending.
            myOwner.MakeUnbreakable();
        }
        else
        {
            myOwner.EndUnbreakable();
        }
    }

    /// <summary>
    /// Ends the Panic phase and returns to the Turtle phase, optionally with a Roar.
    /// </summary>
    public void EndPanic(bool doRoar)
    {
        this.SetPhase(GodPhases.Turtle);
        // Hazards 2 and 3 are turned off here because Panic type 0 switches hazard 3 on every
        // frame while the phase runs.
        myAutomaton.type_GodHead.Event_MeleeHazards_Off(2);
        myAutomaton.type_GodHead.Event_MeleeHazards_Off(3);

        // Even if you ended the panic early, you set this bool to get the flow of states and animation to end properly.
        myAutomaton.myAnimator.myAnim.SetBool("attack_Done", true);

        // Leaving Panic always returns to Turtle with a fresh wave, and that wave must be beaten
        // before Patrol resumes.
        myAutomaton.type_GodHead.SpawnWave(false, false);
        myOwner.myAnimator.SetFacingGoal(myOwner.myTransform.forward);

        if (doRoar)
        {
            myAutomaton.myAnimator.SetLayerAnimationFade("Roar", 0.01f);
            myAutomaton.type_GodHead.Event_MeleeHazards_Off(2);
            myAutomaton.type_GodHead.Event_ShieldOpened_Instant();
            myAutomaton.SetState(StateList.Stun);
        }
    }
    private void FiredEyeCannon()
    {
        // Used to both set the next eye to fire and to count how many shots are being made against the player.
        lastEye = 1 - lastEye;
        totalShots++;
        frame_LastShot = Game_Manager.timeInSceneScaled;
        // After 8 shots the cycle resets. totalShots returning to 0 is also what allows melee
        // again.
        if (totalShots >= maxEyeShots)
            ResetEyeCannons();
    }
    public void ResetValuesAndTimers()
    {
        ResetEyeCannons();
        frame_LastMelee = 0;
    }
    private void ResetEyeCannons()
    {
        lastEye = 0;
        totalShots = 0;
        cannonPrep = 0;
        // Delays the next shot by pushing the last shot time into the future.
        frame_LastShot = Game_Manager.timeInSceneScaled + 560;
    }
    public void FindLaserPerch()
    {
        // Only look for a new perch when the laser is not fired from the center.
        if (laserInCenter) return;
        FindPhasePerch();
    }
    /// <summary>
    /// Picks the next perch for the current phase and orders a path to it.
    /// In MegaLaser the perch closest to the player is chosen, otherwise a random perch from the phase's point list.
    /// </summary>
    protected override void FindPhasePerch()
    {
        // In MegaLaser with no perch yet, PhasePoints2[1] is used. Otherwise MegaLaser takes the
        // PhasePoints2 entry closest to the player, excluding the current perch. Patrol picks a
        // random PhasePoints1 entry and every other phase a random PhasePoints2 entry, again
        // excluding the current perch, so he never re-picks the spot he stands on.
        SetPhasePerch(this.IsPhase(GodPhases.MegaLaser) ? (!phasePerch ? myAutomaton.PhasePoints2[1] : PriteVan.ReturnClosestWorldObject(myAutomaton.PhasePoints2.FindAll(o => o != phasePerch).ConvertAll(o => (World_Object)o), Controller_Base.PlayerOne.Position) as Room_Point) : PriteVan.RandomElement((this.IsPhase(GodPhases.Patrol) ? myAutomaton.PhasePoints1 : myAutomaton.PhasePoints2).FindAll(o => o != phasePerch)));
        Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, phasePerch.myPosition, false);
        Pathfind_Main.SetFinalWaypointFacing(myOwner, phasePerch.ReturnForward());
        myOwner.myAnimator.SetFacingGoal(myOwner.myWaypoints[0].myDir);
        myOwner.myAnimator.SetFacingSpeed(0.5f);
    }
    public override void EngageMeleeAnim()
    {
        myOwner.myAnimator.SetLayerAnimationFade("Melee_" + PriteVan.RandomElement(new string[] { "Gnash", "Slash", "Bash", "Thrash" }), 0, 0.2f);
        myOwner.myAnimator.SetFacingGoal(myOwner.myTransform.forward);
    }
    public override void RunController()
    {
        // Generic pre-state-check code.
        base.RunController();

        // Cancels the entire RunController() execution if the Automaton is stunned, dead, or otherwise in a state that shouldn't be given any controller orders.
        if (CheckCancelRunControls()) return;

        if (myAutomaton.myState != StateList.Base) return;
        
        if (!myKillTarget) AI_Manager.SetKillTarget(this, Combat_Manager.ReturnClosestTarget(myOwner, myOwner.myTransform.position, Combat_Manager.TargetType.Foe));
        
        if (IsPulseTimeDouble()) SetCanSeeTarget();
        
        // This checks for the phases here and sees what we can do about getting on to the next one.
        RunPhasesAdvancement();
        // RunPhasesAdvancement may have put him into Stun, for example on leaving Turtle. Nothing
        // below may run in that case.
        if (myAutomaton.myState != StateList.Base) return;

        RaycastHit hit;
        // A rebound happens only while a path is active and the velocity is not within 2 of zero.
        // The ray starts one unit behind the body, so an obstacle already touching the front is
        // still hit, and it reaches 6 units on the Interactive layer only.
        if (myOwner.myWaypoints.Count > 0 && !PriteVan.CheckInRange(Vector3.zero,(myOwner.previousVelocity), 2) 
            && Physics.Raycast(myOwner.Position - myOwner.myTransform.forward, myOwner.previousVelocity, out hit, 6, 1 << LayerMask.NameToLayer("Interactive")))
        {
            // Rebound off the obstacle ahead, bending the direction toward the center point:
            Vector3 reboundVec = Vector3.Reflect(myOwner.previousVelocity, hit.normal);
            // Half of the reflection is bent toward the center point, so repeated rebounds drift
            // him back into the arena instead of along a wall.
            reboundVec = Vector3.Lerp(reboundVec, myAutomaton.PhasePoints3[0].Position - myOwner.Position, 0.5f);
            if (this.IsPhase(GodPhases.Panic) && myKillTarget && !myKillTarget.amRagdoll && myKillTarget.myType_Combatant && !myKillTarget.myType_Combatant.currentRepository)
            {
                reboundVec = Vector3.Lerp(reboundVec, myKillTarget.Position - myOwner.Position, 0.5f);
            }
            // The direction is flattened and cut to a length of 0.01, so this sets only the
            // heading for the next frame, not a real push.
            myOwner.myRigidbody.velocity = (myOwner.previousVelocity = PriteVan.ReturnVectorNoY(reboundVec).normalized * 0.01f);
        }
        if (this.IsPhase(GodPhases.Patrol) || this.IsPhase(GodPhases.Turtle))
        {
            if (!phasePerch || myOwner.myWaypoints.Count == 0)
            {
                FindPhasePerch();
                // The method returns right after ordering the path, so no attack logic runs on the
                // frame a new perch is chosen.
                return;
            }
        }
        // Phase in which he charges and fires the massive laser attack:
        if (this.IsPhase(GodPhases.MegaLaser))
        {
            // phaseCounter makes the charge start only once per MegaLaser. Once it is above zero,
            // the phase ends as soon as the laser is no longer active.
            if (phaseCounter == 0)
            {
                // Begins the charging of the laser:
                myAutomaton.type_GodHead.ChargeLaser();
                phaseCounter++;
                // If he is set up in the center, he slowly rotates in place while he charges the laser, otherwise he stays still.
                if (laserInCenter)
                {
                    // The rotation speed depends on the active corpus index.
                    myOwner.myAnimator.SetFacingSpeed(1.0f + 0.1f / (Health_Manager.ReturnActiveCorpusIndex(myOwner) + 1));

                    // There are no waypoints ordered in MegaLaser, this will stop him from rounding off the rotation while firing.
                    Pathfind_Main.ClearWaypoints(myAutomaton);
                }
            }
            else if (laserInCenter)
            {
                // With 5 radians allowed and length 1, the goal is the full sideways vector.
                // Re-aiming it every frame keeps him spinning toward the side chosen by
                // laserRandDir.
                myOwner.myAnimator.SetFacingGoal(Vector3.RotateTowards(myOwner.transform.forward, myOwner.transform.right * laserRandDir, 5, 1));
            }
        }
        else if (this.IsPhase(GodPhases.Turtle))
        {
            // Turtle keeps the shield closed for the whole phase.
            if (!myAutomaton.type_GodHead.AmShieldsUp())
                myAutomaton.type_GodHead.SetShieldOpen(false);
            if (PriteVan.ScaledTimerFrameReached(frame_LastShot, 900))
            {
                myAutomaton.type_GodHead.FireBarrage();
                FiredEyeCannon();
            }
        }
        else if (this.IsPhase(GodPhases.Patrol))
        {
            if (!myAutomaton.type_GodHead.AmShieldsUp())
            {
                if (PriteVan.ScaledTimerFrameReached(myFrame_ChangedPhase, 240) && PriteVan.ScaledTimerFrameReached(frame_LastShot, 20))
                {
                    // The first pass only plays the prep and stuns him. Later passes fire once the
                    // animator's current or next state is no longer tagged "prepfire".
                    if (cannonPrep == 0)
                    {
                        myOwner.PlayVoice(VoiceTypes.Angry, 999);
                        myOwner.myAnimator.SetLayerAnimationFade("FireBoltPrep", 0.5f);
                        myOwner.SetState(StateList.Stun);
                        cannonPrep = 1;
                    }
                    else if (!Anim_EventHandler.ReturnCurrentOrNextStateTagIs(myOwner, "prepfire"))
                    {
                        Vector3 shootDir = myAutomaton.Weapons_Gun[lastEye].Return_Shoot().forward;
                        // Aim is bent toward the target only when the target is in front.
                        if (myKillTarget && Vector3.Dot(myOwner.myTransform.forward, myKillTarget.Position - myOwner.Position) > 0)
                        {
                            // Distance 7 gives 0.7. Below 5 it is clamped to 0.5, and at 10 or
                            // more it is 1, meaning fully aimed at the target.
                            float distDim = Vector3.Distance(myOwner.Position, myKillTarget.Position) / 10;
                            distDim = Mathf.Clamp(distDim, 0.5f, 1.0f);
                            shootDir = Vector3.Lerp(shootDir, (myKillTarget.Position - myAutomaton.Weapons_Gun[lastEye].Return_Shoot().position).normalized, distDim);
                        }
                        myAutomaton.Weapons_Gun[lastEye].FireRoundToward(false, myKillTarget, myAutomaton.Weapons_Gun[lastEye].Return_Shoot().position + shootDir);
                        FiredEyeCannon();
                    }
                }

                // Melee when a foe is close in front while no eye shots have been fired yet:
                if (IsPulseTimeDouble() && totalShots == 0 && PriteVan.ScaledTimerFrameReached(frame_LastMelee, 400) && Combat_Manager.ReturnAllTargetsInRange(myOwner, myOwner.Position + myOwner.myTransform.forward * 2 , 8, Combat_Manager.TargetType.Foe).Count > 0)
                {
                    // A melee strike opens the shield, which ends the eye-cannon block above until
                    // it is raised again.
                    myAutomaton.type_GodHead.SetShieldOpen(true);
                    myOwner.SetState(StateList.Melee);
                    EngageMeleeAnim();
                    frame_LastMelee = Game_Manager.timeInSceneScaled;
                }
            }
        }
        else if (this.IsPhase(GodPhases.Panic))
        {
            switch (panicType)
            {
                case 0:
                    if (!myAutomaton.type_GodHead.MeleeHazards[3].enabled)
                    {
                        myAutomaton.type_GodHead.Event_MeleeHazards_On(3);
                    }
                    break;
                case 1:
                    if (myAutomaton.type_GodHead.AmShieldsUp())
                    {
                        if(myAutomaton.type_GodHead.AmShieldsUp())
                        {
                            myAutomaton.type_GodHead.SetShieldOpen(true);
                        }
                        myAutomaton.type_GodHead.Event_ShieldOpened();
                        myAutomaton.myAnimator.SetLayerAnimation("Spin Start", 2);
                        myAutomaton.myAnimator.myAnim.SetBool("attack_Done", false);
                    }
                    break;
            }
            // Chase the target, or keep moving forward if there is none.
            Vector3 goal = myKillTarget ? myKillTarget.Position : (myOwner.Position + myOwner.myTransform.forward);
            // A single waypoint is reused by moving its point, so the chase path is not rebuilt
            // every frame.
            if (myOwner.myWaypoints.Count != 1)
            {
                Pathfind_Main.CreatePathMission_Simple(myOwner, myOwner.myTransform.position, goal, false);
            }
            else
            {
                myOwner.myWaypoints[0].myPoint = goal;
            }
            // A zero velocity would give no facing direction, so the last facing is kept in that
            // case.
            if (myOwner.previousVelocity != Vector3.zero)
            {
                myOwner.myAnimator.SetFacingGoal(myOwner.previousVelocity);
            }
            myOwner.myAnimator.SetFacingSpeed(8);
        }
    }

    private bool laserInCenter = true;
    private int laserRandDir = -1;
    private int panicType = 0;
    private bool lastPatrolInterruptWasLaser = false;
	private int lastEye;
	private int maxEyeShots = 8;
	private int totalShots = 0;
	private float frame_LastShot;
    private float frame_LastMelee = 60;
    private int cannonPrep = 0;
}
