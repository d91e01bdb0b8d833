/*
 * Runs a ranged boss that cycles laser, sniper and autofire attacks and reacts to each broken
 * corpus block by stunning itself and moving to the Slamdown phase. It jumps through a moving
 * hazard marker, may break a floor lock on landing, and then hangs before melee chasing. Init
 * creates a Controller_Ghoul, which picks the phases. The animator calls the public event methods
 * at set frames. Difficulty and each corpus loss raise animator speeds and movement speed.
 * pickedLock is the only state carried from the landing callback to the break event.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Automaton_Ghoul : Automaton_Base
{
    [Space(20), Header("\t-----GHOUL-----")]
    public Hazard_LaserBeam myLaser;
    public GameObject myLaserChargeup;
    /// <summary>
    /// Lock found under the landing point by JumpHazard_Done; JumpBreakEvent acts on it only if it
    /// is set.
    /// </summary>
    Toggleable_Main pickedLock;

    #region COMBAT
    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);
        // Registers this instance in type_Ghoul right after base setup.
        type_Ghoul = this;

        if (myLaser)
        {
            // The laser object is switched on and its automation is immediately turned off, so it
            // exists but does not fire until LaserStart.
            myLaser.gameObject.SetActive(true);
            LaserEnd();
        }

        myController = Controller_Base.NewController<Controller_Ghoul>();  // AI start up
        myController.SetConnection(this);  // AI start up
        // Starts stunned; the controller's Start phase waits for the Base state before the first
        // laser sweep.
        SetState(StateList.Stun);
    }

    protected override void SetDifficulty()
    {
        // Difficulty scales everything linearly. At difficulty 2, attack and fall speed become 0.9
        // + 0.2 = 1.1, Speed[0] gains -0.2 + 0.4 = 0.2, and each armor value gains 2.
        myAnimator.myAnim.SetFloat("attackSpeed", 0.9f + Stage_Manager.CurrentDifficultyInt / 10f);
        myAnimator.myAnim.SetFloat("fallSpeed", 0.9f + Stage_Manager.CurrentDifficultyInt / 10f);
        Speed[0] += -.2f + Stage_Manager.CurrentDifficultyInt / 5f;

        Armor_Body[0] += Stage_Manager.CurrentDifficultyInt * 1;
        Armor_Head[0] += Stage_Manager.CurrentDifficultyInt * 1;
    }

    protected override void LateUpdateFunction()
    {
        base.LateUpdateFunction();
        // Gun pivots are adjusted after the base late update has run.
        AdjustGunPivots();
    }

    public override void PhaseReset()
    {
        base.PhaseReset();

        LaserEnd();
    }

    public override void LostACorpus()
    {
        base.LostACorpus();
        if (AmDead())
            return;

        //breaks//
        int corpscount = Health_Manager.ReturnActiveCorpusIndex(MyCorpusTrack);

        MakeInvincible();
        MakeUnbreakable();
        ConsiderForAttack = false;
        if (myController.myType_Automaton.IsPhase(Controller_Ghoul.GhoulPhases.MeleeChasing))
        {
            // Cancels the 0.5 speed bonus the controller adds when it enters MeleeChasing.
            Speed[0] -= 0.5f;
        }

        if (myController.myType_Automaton.IsPhase(Controller_Ghoul.GhoulPhases.Hang))
        {
            // While hanging, the climb stun animation depends on blocks left: index above 1 plays
            // "Climb1", otherwise "Climb2". A waypoint two units ahead then moves the ghoul off
            // the wall.
            ApplyStun("Climb" + (corpscount > 1 ? "1" : "2"));
            myController.myType_Automaton.SetPhase(Controller_Ghoul.GhoulPhases.Slamdown);
            Pathfind_Main.ClearWaypoints(this);
            Pathfind_Main.AddWaypoint(this, myTransform.position + myTransform.forward * 2, true);
        }
        else
        {
            ApplyStun("Stun");
            myController.myType_Automaton.SetPhase(Controller_Ghoul.GhoulPhases.Slamdown);
            // The collider stays off until JumpBreakEvent turns it back on after a floor break.
            myCollider.enabled = false;

            PlayVoice(VoiceTypes.Angry, 999, true, false);
        }

        myAnimator.myAnim.SetFloat("attackSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.1f);
        // fallSpeed is computed from the just-raised attackSpeed. For example, attackSpeed 1.1
        // becomes 1.2 and fallSpeed becomes 1.25.
        myAnimator.myAnim.SetFloat("fallSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.05f);

        Speed[0] += 0.15f;
        FlashColor(Color.yellow * 0.45f, 15, 2);

        Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Head), 50, ReturnAimPoint_Head().position, ReturnAimPoint_Head().forward, ReturnAimPoint_Head().forward, DamageType.Explosive, false, true);

        LaserEnd();

        // On the last block, speed rises by another 0.5 on top of the 0.15 above.
        if (corpscount == 0)
        {
            Speed[0] += .5f;
        }
    }

    public override Transform ReturnAimPoint_Default()
    {
        // Aiming targets the head only during the Hang phase.
        if (!myController.myType_Automaton.IsPhase(Controller_Ghoul.GhoulPhases.Hang))
            return AimAt_Default;
        else
            return AimAt_Head;
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        base.KillMe(inKiller, inSource);
        LaserEnd();

        PlayVoice(VoiceTypes.Death, 9999, true, true);

        Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Ghoul);
    }
    #endregion

    #region ATTACK EVENTS
    public void LaserCharge()
    {
        if (myLaserChargeup)
            myLaserChargeup.SetActive(true);
    }

    public void LaserStart()
    {
        if (!myLaser)
            return;
        myLaser.SetAutomation(PriteVan.BoolOps.True);
    }
    public void LaserEnd()
    {
        if (!myLaser)
            return;
        myLaser.SetAutomation(PriteVan.BoolOps.False);
    }

    /// <summary>
    /// Animation hook. With a target it opens the sniper aim; without one it fades the base layer
    /// back in to drop the attack.
    /// </summary>
    public void SniperEvent()
    {
        myController.myType_Automaton.FindATarget();
        if (myController.myKillTarget)
            Interface_SniperAim.NewSniper_Aim(this, myController.myKillTarget, false);
        else
            myAnimator.SetLayerAnimationFade("Base", 0, 0.05f);
    }

    public void JumpUpEvent()
    {
        // The warning marker carries the attack. JumpHazard_Update runs while it is active and
        // JumpHazard_Done runs when it finishes.
        Hazard_Warning.NewWarning(null, myRoom, null, myTransform.position, 1, 3, 0.5f, JumpHazard_Update, null, JumpHazard_Done);
        myController.myType_Automaton.FindATarget();
        // The ghoul is lifted 1000 units with gravity off, and its attackers are released while it
        // is airborne.
        myTransform.position += Vector3.up * 1000;
        myRigidbody.useGravity = false;
        AI_TargetClaimer.ClearMyAttackers(this);
    }

    public void JumpHazard_Update(Hazard_Warning inWarning)
    {
        // With no target the marker is not steered, and the ghoul is simply kept on its position.
        if (!myController.myKillTarget)
        {
            myTransform.position = inWarning.myTransform.position;
            return;
        }
        // Top speed is one tenth of the distance to the target, clamped to 0.2 to 0.5. At distance
        // 3 that is 0.3; at distance 8, 0.8 is clamped to 0.5.
        float speed = Vector3.Distance(myController.myKillTarget.lastStandPos, inWarning.myTransform.position) / 10f;
        speed = Mathf.Clamp(speed, 0.2f, 0.5f);
        // Velocity turns toward the target by at most 0.01 times the scaled time step per call, so
        // the marker curves instead of snapping to the target.
        inWarning.myVelocity = Vector3.MoveTowards(inWarning.myVelocity, (myController.myKillTarget.lastStandPos - inWarning.myTransform.position).normalized * speed, 0.01f * Game_Manager.timeScaled);
        inWarning.myTransform.position += inWarning.myVelocity;
        myTransform.position = inWarning.myTransform.position;
    }

    public void JumpHazard_Done(Hazard_Warning inWarning)
    {
        myAnimator.SetLayerAnimation("Land", 0);

        myRigidbody.useGravity = true;

        Vector3 groundPosition = inWarning.myTransform.position;
        // A 0.5-radius sphere cast starts one unit above the marker and looks five units down on
        // the Terrain layer. With no hit, the marker position is used.
        if (Physics.SphereCast(inWarning.myTransform.position + Vector3.up, 0.5f, Vector3.down, out RaycastHit hit, 5, 1 << LayerMask.NameToLayer("Terrain")))
            groundPosition = hit.point;
        myTransform.position = groundPosition;

        // Vertical velocity is dropped so the ghoul faces along the ground in the direction it was
        // travelling.
        inWarning.myVelocity.y = 0;
        myTransform.forward = inWarning.myVelocity;
        myAnimator.SetFacingGoal(myTransform.forward);

        //CHECK FOR OBSTRUCTION//
        pickedLock = null;
        // Looks for lock objects within 2.5 units on the TerrainObstacle layer whose amUp is
        // false; the first match is used.
        List<Toggleable_Main> myLocks = myRoom.ReturnObjectsInArea<Toggleable_Main>(myTransform.position, 2.5f, 1 << LayerMask.NameToLayer("TerrainObstacle")).FindAll(o => !o.amUp);
        if (myLocks.Count > 0)
        {
            pickedLock = myLocks[0];
            // The ghoul snaps onto the lock and faces along its up axis before the FloorBreak
            // trigger plays.
            myTransform.position = pickedLock.myTransform.position;
            myTransform.forward = pickedLock.myTransform.up;
            myAnimator.SetFacingGoal(myTransform.forward);
            myAnimator.myAnim.SetTrigger("FloorBreak");
        }
    }

    /// <summary>
    /// Break-frame hook: the picked lock is switched on and the ghoul moves to the Hang phase,
    /// stunned, with its collider enabled.
    /// </summary>
    public void JumpBreakEvent()
    {
        if (!pickedLock)
            return;

        pickedLock.SetState(true);
        SetState(StateList.Stun);
        myController.myType_Automaton.SetPhase(Controller_Ghoul.GhoulPhases.Hang);
        myCollider.enabled = true;
    }
    #endregion
}
