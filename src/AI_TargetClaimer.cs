/*
 * Tracks which AI controllers have claimed one target and decides which of them may press an
 * attack. ClaimTarget and UnclaimMyTarget add and remove claimants. Update periodically rescores
 * each claimant with SetPriority, then UpdateLists sorts them, assigns attacker ranks and picks
 * the melee claimants allowed to approach, within the static difficulty limits set by
 * DefineMaxMeleeAttackers. Melee timing is further gated by a per-target pulse window checked in
 * GreenLightMeleeAttacks. The static helpers also track combo ownership and last-attacked times on
 * the target's claimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_TargetClaimer : MonoBehaviour
{
    /// <summary>
    /// Static limits shared by every claimer; DefineMaxMeleeAttackers overwrites them, so these
    /// starting values hold only until it runs.
    /// </summary>
    private static int MaxMeleeAttackers = 1;
    private static int MinMeleeAttackers = 1;
    private static float MaxMeleePercent = 1f;

    /// <summary>
    /// Indexed by Stage_Manager.CurrentDifficultyInt, so that index must stay within 0..3; index 2
    /// gives min 3, max 5 and 50 percent.
    /// </summary>
    private static int[] MinMeleeCount = new int[]{1, 1, 3, 5};
    private static int[] MaxMeleeCount = new int[]{2, 3, 5, 10};
    
    private static float[] MeleePercent = new float[]{0.25f, 0.35f, 0.5f, 0.75f};

    /// <summary>
    /// Half-width, in combat ticks, of the window around attackPulse in which melee is allowed; set
    /// by SetAttackPulseRangeByDifficulty.
    /// </summary>
    private static int PulseRange = 60;

    /// <summary>
    /// While the target is stunned, only this attacker passes TargetNotInCombo.
    /// </summary>
    public Target_Object comboClaimaint;
    public Controller_Base AttackerClosingForMelee;

    public bool RelentlessMelee;
    public float lastAttacked;
    public float lastMelee;
    public float lastApproachForMelee;
    public int myAllowedMeleeAttackerCount;

    /// <summary>
    /// Scaled scene times of the last priority and list passes, which Update compares against to
    /// pace them.
    /// </summary>
    private float myFrame_LastUpdatePriorities;
    private float myFrame_LastUpdateList;

    protected Target_Object myOwner;

    /// <summary>
    /// Combat tick at the centre of this target's melee window.
    /// </summary>
    public int attackPulse;

    /// <summary>
    /// Scratch slot that each SetPriority call overwrites with the claimant's weapon, not this
    /// target's.
    /// </summary>
    private Weapon_Stats myWeapon;

    /// <summary>
    /// Every controller that has claimed this target; after UpdateLists it runs from highest to
    /// lowest priority.
    /// </summary>
    public List<Controller_Base> myClaimants = new List<Controller_Base>();

    /// <summary>
    /// After DetermineMeleeApproachers, holds only the melee or unarmed claimants allowed to
    /// approach, in priority order.
    /// </summary>
    public List<Controller_Base> myMeleeClaimants = new List<Controller_Base>();

    /// <summary>
    /// Melee claimant count from the last list pass, decremented by UnclaimMyTarget; the average
    /// position covers all of them, taken before the list is trimmed.
    /// </summary>
    public int totalMeleeAttackers;
    public Vector3 AverageMeleeAttackerPosition;

    public static void ApplyTargetClaimer(Target_Object inTarget)
    {
        // Reuses an existing claimer. Otherwise auto or empty targets get the Automaton subclass
        // and all others the base class; Init then links it back to the target.
        var gameObject = inTarget.myTargetClaimer != null
            ? inTarget.myTargetClaimer
            : (inTarget.myType_Auto || inTarget.myType_Empty)
                ? inTarget.gameObject.AddComponent<AI_TargetClaimer_Automaton>()
                : inTarget.gameObject.AddComponent<AI_TargetClaimer>();
        inTarget.myTargetClaimer = gameObject.Init(inTarget);
    }

    protected virtual AI_TargetClaimer Init(Target_Object inTarget)
    {
        myOwner = inTarget;
        inTarget.myTargetClaimer = this;

        // Drawing the pulse between PulseRange and MaxFrames_Combat - PulseRange keeps the
        // plus-or-minus PulseRange window inside 0..MaxFrames_Combat.
        attackPulse = PriteVan.randNum(PulseRange, PulseTimer.MaxFrames_Combat - PulseRange);

        return this;
    }

    public static void DefineMaxMeleeAttackers()
    {
        // Read by difficulty index; index 0, for example, gives min 1, max 2 and 25 percent of
        // melee claimants.
        MinMeleeAttackers = MinMeleeCount[Stage_Manager.CurrentDifficultyInt];
        MaxMeleeAttackers = MaxMeleeCount[Stage_Manager.CurrentDifficultyInt];
        MaxMeleePercent = MeleePercent[Stage_Manager.CurrentDifficultyInt];

        // A RankMod above 1 effectively lifts the caps, so every melee claimant may approach.
        if (Game_Manager.RankMod > 1)
        {
            MinMeleeAttackers = MaxMeleeAttackers = 999;
            MaxMeleePercent = 1;
        }
    }

    public bool ReadyForMeleeApproach()
    {
        // Ready only when no other attacker is still closing in its Base state, the pulse window
        // is open, and the wait since lastApproachForMelee has reached 60 + 120 /
        // (MaxMeleeAttackers + totalMeleeAttackers / 3). With max 2 and 3 melee claimants, that
        // wait is 60 + 120 / 3 = 100. Higher caps shorten it toward 60.
        return (AttackerClosingForMelee == null || AttackerClosingForMelee.myOwner == null ||
                AttackerClosingForMelee.myOwner.myState != StateList.Base) && GreenLightMeleeAttacks() &&
               PriteVan.ScaledTimerFrameReached(lastApproachForMelee,
                   60f + 120f / (MaxMeleeAttackers + totalMeleeAttackers / 3f));
    }

    public bool GreenLightMeleeAttacks()
    {
        // True only while the combat tick lies within PulseRange of attackPulse on either side.
        return PulseTimer.tick_combat >= attackPulse - PulseRange && PulseTimer.tick_combat <= attackPulse + PulseRange;
    }

    public static void SetAttackPulseRangeByDifficulty(GameDifficulty inDiff)
    {
        // Example with a difficulty value of 4 and FPS 60: 4^1.5 = 8, times 15 gives 120. 60 *
        // 0.83333331 is just under 50, so the sum floors to 169. Pulses already drawn in Init stay
        // where they are; only their window width changes.
        float num = Mathf.Pow((float) inDiff, 1.5f);
        num *= PulseTimer.FPS / 4f;

        PulseRange = Mathf.FloorToInt(PulseTimer.FPS * 0.83333331f + num);
    }

    private void Awake()
    {
        // Takes whatever static cap is current when the component is created;
        // DetermineMeleeApproachers later replaces it with the actual count.
        myAllowedMeleeAttackerCount = MaxMeleeAttackers;
    }

    private void Update()
    {
        // Priorities refresh at an interval of 10 for players and 30 otherwise; the list pass uses
        // 60.
        if (PriteVan.ScaledTimerFrameReached(myFrame_LastUpdatePriorities, (myOwner.amPlayer ? 10 : 30)))
        {
            UpdatePriorities();
        }

        if (PriteVan.ScaledTimerFrameReached(myFrame_LastUpdateList, 60f))
        {
            UpdateLists();
        }
    }

    public void UpdatePriorities()
    {
        for (var i = 0; i < myClaimants.Count; i++)
        {
            SetPriority(myClaimants[i]);
        }

        myFrame_LastUpdatePriorities = Game_Manager.timeInSceneScaled;
    }

    public void UpdateLists()
    {
        // Order matters. The reorder reads the meleeApproach flags from the previous selection
        // before clearing them, and the melee selection relies on the freshly sorted order.
        ReorderListByPriority();
        DetermineMeleeApproachers();

        myFrame_LastUpdateList = Game_Manager.timeInSceneScaled;
    }

    public void SetPriority(Controller_Base C)
    {
        if (C.myOwner == Controller_Base.PlayerOne)
        {
            // Player One sits near the bottom of the order. -500 marks controllers with no kill
            // target or no sight of it, and ClaimTarget's -1005 marks ones not yet scored.
            C.myPriority = -1001f;
            return;
        }

        myWeapon = C.myOwner.ReturnUsedWeapon(0);

        if (C.myKillTarget == null || !C.targetInSights)
        {
            C.myPriority = -500f;
            return;
        }

        // Base score is 0.3 per level; the ranged and melee branches then adjust it.
        var num = C.myOwner.MyLevel * 0.3f;

        if (C.myOwner.AmRanged)
        {
            if (myWeapon.LinkedRanged != null)
            {
                if (myWeapon.LinkedRanged.AmReloading() || (!C.myOwner.myController.AmType_Complex() && PriteVan.ScaledTimeSinceFrame(C.myOwner.myFrame_LastHit_H2H) < 60f))
                {
                    // Reloading, or a non-complex controller hit in melee within the last 60,
                    // replaces the score with -20 instead of adding to it.
                    num = -20f;
                }
                else if (C.myOwner.myState == StateList.Cover || (Stats_Manager.HaveBehavior(C.myOwner, BehaviorList.Personal) &&
                                                           PriteVan.CheckInBox(C.myOwner.Position, C.myKillTarget.Position, 6f)))
                {
                    num += 3f;
                }
                else
                {
                    // Fewer range increments to the target score higher, and at least 1 is added;
                    // an increment of 0 adds 3, while an increment of 4 still adds 1.
                    num += Mathf.Max(1,
                        3 - Bullet_Main.ReturnRangeIncrementFromGun(C.myOwner, myWeapon, C.myKillTarget.Position, true));
                }
            }

            if (C.myOwner.amSprinting)
            {
                num -= 5f;
            }
        }
        else
        {
            if (Combat_Manager.ReturnInRange_H2H(C.myOwner, C.myKillTarget, 0, C.myOwner.MyH2HReach + C.myKillTarget.myController.JukeEnemyMeleeDistance(C)))
            {
                // Claimants within reach, including the target's juke distance, gain 8 per unit of
                // scale. Those out of reach lose 100 plus squared distance over 25, so one 10
                // units away loses 104.
                num += 8f * C.myOwner.MyScale;
            }
            else
            {
                num -= 100f + (C.myOwner.myPosition - C.myKillTarget.myPosition).sqrMagnitude / 25f;
            }
        }

        // Scores above 5.1 while in cover lose 5, which pushes covering claimants down the order.
        if (num > 5.1f && C.myOwner.myState == StateList.Cover)
        {
            num -= 5f;
        }

        C.myPriority = num;
    }

    private void ReorderListByPriority()
    {
        // Negating both keys sorts in descending order, highest priority first.
        myClaimants.Sort((a, b) => (-a.myPriority).CompareTo(-b.myPriority));

        for (var i = 0; i < myClaimants.Count; i++)
        {
            // Bots, free attackers and last pass's melee approachers all share rank 0; everyone
            // else takes their sorted index. Melee rank 10 is the unranked value, which
            // DetermineMeleeApproachers overwrites for melee claimants and UnclaimMyTarget tests.
            myClaimants[i].myAttackerRank = myClaimants[i].AmType_Bot() || myClaimants[i].myOwner.am_FreeAttacker || myClaimants[i].meleeApproach
                ? 0
                : i;
            myClaimants[i].meleeApproach = false;
            myClaimants[i].myMeleeRank = 10;
        }
    }

    private void DetermineMeleeApproachers()
    {
        myMeleeClaimants.Clear();
        // FindAll keeps the priority order, so the first entries are the best-scored melee
        // claimants.
        myMeleeClaimants.AddRange(myClaimants.FindAll(o => o.myOwner.AmMeleeOrUnarmed));
        AverageMeleeAttackerPosition = Vector3.zero;
        totalMeleeAttackers = myMeleeClaimants.Count;

        // The allowed count works as a budget spent by scale, with each claimant taking away
        // MyScale - 1. With a budget of 2, a first claimant of scale 2 approaches and leaves 1, so
        // the second, at index 1, does not.
        var num = (float) ReturnAllowedMeleeAttackerCount();

        myAllowedMeleeAttackerCount = 0;

        // With no melee claimants the count stays 0 and the average stays at zero, which avoids
        // dividing by zero below.
        if (totalMeleeAttackers == 0) return;

        for (var i = 0; i < myMeleeClaimants.Count; i++)
        {
            myMeleeClaimants[i].meleeApproach = i < num;
            myMeleeClaimants[i].myMeleeRank = i;
            // Ideal weapon range, plus 0.1 per melee rank, plus a random 2 to 6.
            myMeleeClaimants[i].blackNinjaRange =
                myMeleeClaimants[i].myOwner.ReturnUsedWeapon(0).Return_IdealRange(myMeleeClaimants[i].myOwner.MyScale) + i * 0.1f +
                PriteVan.randNum(2f, 6f);
            num -= myMeleeClaimants[i].myOwner.MyScale - 1f;
            AverageMeleeAttackerPosition += myMeleeClaimants[i].myOwner.Position;

            if (myMeleeClaimants[i].meleeApproach)
            {
                myAllowedMeleeAttackerCount++;
            }
        }

        AverageMeleeAttackerPosition /= (float) myMeleeClaimants.Count;

        // Only the number of approachers is kept, so this keeps the leading entries; when all
        // scales are 1 or more, these are exactly the approachers.
        if (myMeleeClaimants.Count > myAllowedMeleeAttackerCount)
        {
            myMeleeClaimants.RemoveRange(myAllowedMeleeAttackerCount, myMeleeClaimants.Count - myAllowedMeleeAttackerCount);
        }
    }

    protected virtual int ReturnAllowedMeleeAttackerCount()
    {
        // The percentage of melee claimants is floored, then clamped to the difficulty range; 8
        // claimants at 50 percent give 4, which lies inside 3..5.
        return Mathf.Clamp((int)Mathf.FloorToInt(totalMeleeAttackers * MaxMeleePercent), MinMeleeAttackers, MaxMeleeAttackers);
    }

    public static void UnclaimMyTarget(Controller_Base C)
    {
        // Without a target, or a claimer on it, there is nothing to release.
        if (C == null || C.myKillTarget == null || C.myKillTarget.myTargetClaimer == null) return;

        C.targetDistanceBuffer = 0f;

        C.myKillTarget.myTargetClaimer.myClaimants.Remove(C);
        C.myKillTarget.myTargetClaimer.myMeleeClaimants.Remove(C);

        // A melee rank below 10 means the last list pass counted this controller as a melee
        // claimant.
        if (C.myMeleeRank < 10)
        {
            C.myKillTarget.myTargetClaimer.totalMeleeAttackers--;
        }

        // The remaining claimants are rescored at once rather than at the next timed pass.
        if (C.myKillTarget.myTargetClaimer.myClaimants.Count > 0)
        {
            C.myKillTarget.myTargetClaimer.UpdatePriorities();
        }

        // The old target is kept as the previous one, which SetActualEnemySource falls back on.
        C.myPrevKillTarget = C.myKillTarget;
        C.myKillTarget = null;
        C.SetCanSeeTarget(false);
    }

    public static void ClaimTarget(Controller_Base C, Target_Object inTarget)
    {
        if (C.myOwner == null)
        {
            // Both warnings only log, and the claim still goes ahead.
            Debug.LogWarning("<color=red>No Combatant!</color>");
        }

        if ((C.myOwner != null && C.myOwner.HaveRunKillMe))
        {
            Debug.LogWarning("<color=red>Dead combatant!</color>");
        }

        inTarget.myTargetClaimer.myClaimants.Add(C);
        // New claimants rank last and carry a placeholder priority until the next UpdatePriorities
        // scores them.
        C.myAttackerRank = inTarget.myTargetClaimer.myClaimants.Count;
        C.myMeleeRank = 10;
        C.myPriority = -1005f; //note that it needs to be updated
        C.targetDistanceBuffer = 0f;
    }

    public static void ClearMyAttackers(Target_Object inChar)
    {
        if (inChar.myTargetClaimer == null) return;

        for (var i = 0; i < inChar.myTargetClaimer.myClaimants.Count; i++)
        {
            // Only each claimant's kill target is cleared here.
            inChar.myTargetClaimer.myClaimants[i].myKillTarget = null;
        }

        inChar.myTargetClaimer.myClaimants.Clear();
    }

    public static void AttackingTarget(Target_Object inAttacker, Target_Object inTarget, bool amMelee)
    {
        // Only the target's timers change; the attacker is not recorded.
        ResetAttackedTimer(inTarget, amMelee);
    }

    public static void ResetAttackedTimer(Target_Object inTarget, bool amMelee)
    {
        inTarget.myTargetClaimer.lastAttacked = Game_Manager.timeInSceneScaled;

        if (amMelee)
        {
            inTarget.myTargetClaimer.lastMelee = Game_Manager.timeInSceneScaled;
        }
    }

    public static bool TargetNotInCombo(Target_Object inAttacker, Target_Object inTarget)
    {
        // Passes when the target is not stunned, has no combo owner, or the attacker already owns
        // the combo.
        return (inTarget.myState != StateList.Stun ||
           inTarget.myTargetClaimer.comboClaimaint == null ||
           inAttacker == inTarget.myTargetClaimer.comboClaimaint);
    }

    public static void ClearComboClaimer(Target_Object inTarget)
    {
        inTarget.myTargetClaimer.comboClaimaint = null;
    }

    public static void ComboTarget(Target_Object inAttacker, Target_Object inTarget)
    {
        if (TargetNotInCombo(inAttacker, inTarget))
        {
            // While the target is stunned, ownership cannot pass to another attacker; otherwise
            // each call hands it to the caller.
            inTarget.myTargetClaimer.comboClaimaint = inAttacker;
        }
    }

    public static void ClearMeleeClaimants(Target_Object inTarget)
    {
        for (var i = 0; i < inTarget.myTargetClaimer.myMeleeClaimants.Count; i++)
        {
            // Only claimants still meleeing this target are released, and their melee direction
            // resets to where they face.
            if (inTarget.myTargetClaimer.myMeleeClaimants[i].myOwner != null &&
                inTarget.myTargetClaimer.myMeleeClaimants[i].myOwner.myMeleeTarget == inTarget)
            {
                Combat_Manager.ClearMeleeTarget(inTarget.myTargetClaimer.myMeleeClaimants[i].myOwner);
                inTarget.myTargetClaimer.myMeleeClaimants[i].myOwner.myMeleeDir =
                    inTarget.myTargetClaimer.myMeleeClaimants[i].myOwner.myTransform.forward;
            }
        }
    }
}
