/*
 * Runs a bot as an NPC controller that is always in combat and can also act as a player squadmate.
 * As a squadmate it takes less combo damage, uses a fixed difficulty and is harder to hit while
 * ragdolled. Its overrides use the owner's target claimer, the lists of enemies claiming this bot,
 * to pick dodges, retarget to melee attackers, choose walk or run and pick attack positions. Alert
 * changes never drop it to Calm and always re-add the executions module.
 */
using System;
using UnityEngine;

[Serializable]
public class Controller_Bot : Controller_NPC
{
    #region Vars
    /// <summary>
    /// Set only by MakePlayerBot; it switches on the squadmate rules used in the combo, difficulty,
    /// ragdoll and squad checks.
    /// </summary>
    public bool AmPlayerSquadmate;
    #endregion

    #region Override
    #region Init
    public override void Init()
    {
        base.Init();

        myType_Bot = this;

        alwaysAware = true;
        alwaysApproachUnseen = true;
    }

    public override void SetConnection(Combatant_Base inCombatant)
    {
        base.SetConnection(inCombatant);

        // Called after base.SetConnection, so the bot goes into combat alert on every new
        // connection.
        Controller_Base.SetAlertStatus(this, AI_Wakeup.AlertStatus.Combat);
    }
    #endregion

    #region Controller
    public override bool AmType_Bot() { return true; }
    public override bool AmType_Complex() { return true; }
    public override bool AmType_ComplexPlayerSquad() { return AmPlayerSquadmate; }

    /// <summary>
    /// The cast assumes the factory's Bot case returns a Controller_Bot.
    /// </summary>
    public static Controller_Bot NewPlayerBot() { return (Controller_Base.NewController(Controller_Base.ControllerType.Bot) as Controller_Bot).MakePlayerBot(); }

    public Controller_Bot MakePlayerBot()
    {
        AmPlayerSquadmate = true;
        return this;
    }

    public override bool DoBehavior_CombatEmotes() { return false; }
    #endregion

    #region Combat Actions
    public override float ReturnInnacuracyScore_CheckForWand() { return ReturnInnacuracyScore(); }
    protected override bool CheckTimeToAttackTargetValid_Local(Target_Object inTarget) { return true; }

    public override bool CheckGreenLightToMeleeAttack() { return true; }
    #endregion

    #region Reset
    /// <summary>
    /// Bots use the fast double pulse where other controllers use the slow one.
    /// </summary>
    public override bool IsPulseTimeSlow_BotsDouble() { return IsPulseTimeDouble(); }

    protected override void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
    {
        // Calm becomes Hunting, so a bot never settles back to calm.
        if (inStatus == AI_Wakeup.AlertStatus.Calm)
        {
            inStatus = AI_Wakeup.AlertStatus.Hunting;
        }

        base.SetAlertStatusLocal(inStatus);

        // The last-seen time is cleared on every alert change, not only when the bot first enters
        // combat.
        myFrame_LastSawTarget = -1;

        AddModule(new AI_Modules.Modules(AI_Modules.M_Executions));
    }

    public override bool DecideDoExecute() { return true; }
    /// <summary>
    /// A ragdolled player squadmate can be hit only by attackers whose controllers report
    /// AmType_Complex.
    /// </summary>
    public override bool CanBeAttacked_RagdollCheck(Controller_Base inAttacker) { return (!myOwner.amRagdoll || !AmPlayerSquadmate || inAttacker.AmType_Complex()); }

    public override bool DecideTargetLooksDead(Target_Object inTarget) { return inTarget.AmDead(); }

    public override void SetBotModules()
    {
        // Dodging is given only with the Acrobatic1 skill. Each module is removed before it is
        // added, so repeated calls rebuild the same set.
        if (Stats_Manager.HaveSkill(myCombatant, SkillsList.Acrobatic1))
        {
            RemoveModule(new AI_Modules.Modules(AI_Modules.M_Dodging));
            AddModule(new AI_Modules.Modules(AI_Modules.M_Dodging));
        }

        RemoveModule(new AI_Modules.Modules(AI_Modules.M_HoldCover));
        AddModule(new AI_Modules.Modules(AI_Modules.M_HoldCover));

        RemoveModule(new AI_Modules.Modules(AI_Modules.M_TargetShy));
        AddModule(new AI_Modules.Modules(AI_Modules.M_TargetShy));

        Pathfind_Main.SetImpassibleLayer_WithCharacters(myCombatant);
    }
    #endregion

    #region Mods
    public override float Mod_ComboVsMe(Target_Object inAttacker)
    {
        // A squadmate bot takes a quarter of the combo effect from attackers that are not bots.
        return (AmPlayerSquadmate && !inAttacker.myController.AmType_Bot()) ? 0.25f : 1;
    }

    public override float Mod_GameDifficulty()
    {
        // Squadmates use a fixed difficulty of 2, whatever the stage setting.
        return AmPlayerSquadmate ? 2f : base.Mod_GameDifficulty();
    }

    public override bool EvadeDodge(Vector3 inDanger)
    {
        // Dodge chance is acrobatic skill / 3 × squad defense; for example, skill 3 and defense
        // 0.5 give 0.5. The dodge goes away from the danger point, and it is attempted only when
        // the roll passes.
        return PriteVan.RandomChance(myOwner.coreSkill_Acrobatic / 3f * myOwner.MySquad.squadDefense) &&
            myCombatant.HandleDodge(true, myOwner.Position - inDanger);
    }

    public override float JukeEnemyMeleeDistance(Controller_Base C)
    {
        // Bosses and complex controllers get no juke distance, and all others get 3.
        return C.AmType_Complex() || C.AmType_Boss() ? 0 : 3;
    }

    public override bool DecideDodge_Surrounded()
    {
        // Checked only on the bot's pulse tick, and only when at least three melee attackers and
        // three claimants exist and the third claimant is a melee or unarmed owner with positive
        // priority.
        if (IsPulseTime() && myOwner.myTargetClaimer.totalMeleeAttackers >= 3 &&
            myOwner.myTargetClaimer.myClaimants.Count >= 3 && myOwner.myTargetClaimer.myClaimants[2].myOwner.AmMeleeOrUnarmed &&
            myOwner.myTargetClaimer.myClaimants[2].myPriority > 0)
        {
            int counter = 0;
            Vector3 dir = Vector3.zero;
            // Averages the unit directions toward each living claimant with positive priority,
            // then points the dodge the opposite way, away from the group.
            for (int i = 0; i < myOwner.myTargetClaimer.myClaimants.Count; i++)
            {
                if (myOwner.myTargetClaimer.myClaimants[i].myPriority > 0 && !myOwner.myTargetClaimer.myClaimants[i].myOwner.AmDead())
                {
                    counter++;
                    dir += (myOwner.myTargetClaimer.myClaimants[i].myOwner.Position - myOwner.Position).normalized;
                }
            }

            dir /= counter;
            myOwner.calculatedDirection = -dir.normalized;
            return true;
        }

        return false;
    }
    #endregion

    #region Decisions
    public override bool ForceChangeKillTarget()
    {
        if (myKillTarget && myOwner.myTargetClaimer.totalMeleeAttackers > 0)
        {
            // The switch is skipped while the first combat order is a Kill order, so ordered
            // targets are kept.
            if (myCombatant.myOrders_Combat.Count == 0 || myCombatant.myOrders_Combat[0].myContext != Orders_Manager.OrderContext.Kill)
            {
                if (myOwner.myTargetClaimer.myMeleeClaimants.Count > 0 &&
                    myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner && myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner != myKillTarget &&
                    myOwner.myTargetClaimer.myMeleeClaimants[0].targetInSights &&
                    PriteVan.CheckInBox(myOwner.Position, myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner.Position, 14))
                {
                    // The melee claimant must be closer by a squared-distance margin of more than
                    // 2. For example, a claimant 3 away (9) against a target 4 away (16) gives 9 <
                    // 14, so the bot switches.
                    if ((myOwner.Position - myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner.Position).sqrMagnitude <
                        (myOwner.Position - myKillTarget.Position).sqrMagnitude - 2)
                    {
                        AI_Manager.SetKillTarget(this, myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override float IncreaseAttackChance(float inVal)
    {
        // Chances of 1 or more, or two or fewer claimants, pass through unchanged.
        if (inVal >= 1 || myOwner.myTargetClaimer.myClaimants.Count <= 2)
        {
            return inVal;
        }

        // Each claimant beyond two moves the result a tenth of the way toward four times the
        // chance. For example, 0.2 with 7 claimants gives t = 0.5, so the result is 0.5;
        // Mathf.Lerp clamps t, so 12 or more claimants give 4× the chance.
        return Mathf.Lerp(inVal, inVal * 4, (myOwner.myTargetClaimer.myClaimants.Count - 2) / 10f);
    }

    public override bool PushCollidedDude(Controller_Base C)
    {
        return !C.AmType_Complex() && !C.AmType_Boss() && C.myKillTarget == myOwner;
    }

    public override bool DecideWalk()
    {
        // Walks when no one is melee-claiming it, or when the first melee claimant sees it and is
        // outside a box of 20. Otherwise it does not walk.
        if (myOwner.myTargetClaimer.myMeleeClaimants.Count == 0 || myOwner.myTargetClaimer.myMeleeClaimants[0].targetInSights)
        {
            if (myOwner.myTargetClaimer.myMeleeClaimants.Count == 0 || myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner &&
                !PriteVan.CheckInBox(myOwner.Position, myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner.Position, 20))
            {
                return true;
            }
        }

        return false;
    }

    public override bool DecideWalk_ApproachInCombat(Vector3 toPoint)
    {
        return DecideWalk() && base.DecideWalk_ApproachInCombat(toPoint);
    }
    #endregion

    #region Positioning
    public override bool ChangePositionDueToEnemies()
    {
        // Only ranged bots move away from melee attackers.
        if (!myOwner.AmRanged)
        {
            return false;
        }

        // Checks the final waypoint when a path exists, so a position already being moved to is
        // tested rather than the current spot.
        Vector3 comparePoint = myOwner.myWaypoints.Count > 0 ? myOwner.myWaypoints[myOwner.myWaypoints.Count - 1].myPoint : myOwner.Position;

        for (int i = 0; i < myOwner.myTargetClaimer.myMeleeClaimants.Count; i++)
        {
            if (myOwner.myTargetClaimer.myMeleeClaimants[i].myOwner && !myOwner.myTargetClaimer.myMeleeClaimants[i].myOwner.AmDead() &&
                PriteVan.CheckInBox(comparePoint, myOwner.myTargetClaimer.myMeleeClaimants[i].myOwner.Position, 8))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Distances Modifiers
    public override float ReturnDistanceLeeway()
    {
        // A ranged bot gets one unit of leeway for each melee claimant.
        return (myOwner.AmRanged && myOwner.myTargetClaimer) ? myOwner.myTargetClaimer.myMeleeClaimants.Count : base.ReturnDistanceLeeway();
    }
    #endregion

    #region Target Destinations
    public override Vector3 ReturnAttackFromPoint(Target_Object inTarget)
    {
        if (inTarget.am_Flankable)
        {
            return AI_PersonalityDelegates.FindAttackPosition_Flank(myOwner.Position, inTarget);
        }
        else
        {
            if (myOwner.myTargetClaimer.myMeleeClaimants.Count > 0 && myOwner.myTargetClaimer.myMeleeClaimants[0].myOwner)
            {
                // Picks a point one unit past the target, on the side away from the average
                // position of the bot's melee attackers.
                return inTarget.Position + (inTarget.Position - myOwner.myTargetClaimer.AverageMeleeAttackerPosition).normalized;
            }
        }

        return base.ReturnAttackFromPoint(inTarget);
    }
    #endregion

    #region Move / Aim Decisions
    public override bool PlayerSquadWillApproachMe() { return true; }
    #endregion

    #region Interact
    public override bool WantThrownWeaponPickups() { return true; }
    #endregion
    #endregion
}
