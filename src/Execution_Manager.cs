/*
 * Chooses which execution an attacker may perform on a victim. Executions live in per-source lists
 * kept in descending Priority order: one universal set built by DefineDefaultExecutions, plus each
 * combatant's offensive and defensive sets filled by SetDefaults. CheckCanExecute first checks
 * both sides' readiness and line of sight. ReturnExecution then picks one source and searches
 * three lists for the highest-priority entry that passes CheckExecute, storing it in
 * out_Execution. DefineDefaultExecutions must run before any lookup, because it creates the
 * universal lists and loads Bribe.
 */
using System.Collections.Generic;
using UnityEngine;

public class Execution_Manager
{

    public enum Source
    {
        Dizzy,
        Backstab,
        Auto,
    }

    public enum Conditions
    {
        //Location
        Front,  //The attacker is aiming at the victim's front
        Back,  //The attacker is aiming at the victim's back

        //Action
        Melee = 10, //Attacker is using melee weapon
        Unarmed, //Attacker is using unarmed
        Ranged, //Attacker is using ranged weapons



        //Target State
        InExecute = 40, //Victim is in the middle of an execution animation. Can check for counter executions
        Ragdolled, //The victim is in the middle of ragdolling

        //Miscellaneous
        OnHoldHeavy = 60, //Player is holding down heavy attack input. Typically for Stealth Executions
        Sprint, //Attacker is sprinting
        PlayerBotsOnly,
        HoldMelee_0, //In first QuickItembar slot is melee
        HoldMelee_1, //In second QuickItembar slot is melee
        LastCorpus,
        NonEssentials,
        FirstCorpus,
        PlayerOnly, //This is the player


    }

    /// <summary>
    /// Execution granted to combatants with the bribe origin trait; loaded in
    /// DefineDefaultExecutions.
    /// </summary>
    private static StatCard_Execution Bribe;

    private static Dictionary<Source, List<StatCard_Execution>> Executes_Universal;

    public static void DefineDefaultExecutions()
    {
        Execution_Manager.FormatExecuteList(ref Execution_Manager.Executes_Universal);
        // FindAll with e => e keeps only entries that convert to true, so a lookup that yields
        // null is never inserted.
        Execution_Manager.ApplyExecutes(Execution_Manager.Executes_Universal,
            System.Array.FindAll(new StatCard_Execution[] {
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Ragdoll_M"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Ragdoll_U"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Sprint_Front"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Sprint_Back"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Backstab_M"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Backstab_U"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Backstab_M_vBrute"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Backstab_U_vBrute"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_M"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_U"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_M_vBrute_Front"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_U_vBrute_Front"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_M_vBrute_Back"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_U_vBrute_Back"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_U_vSmall"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_R_vTiny"),
            StatCard_Base.ReturnCardByName<StatCard_Execution>("0_Standard_U_vTiny"),
            }, e => e));
        Execution_Manager.Bribe = StatCard_Base.ReturnCardByName<StatCard_Execution>("O_Bribe");
    }

    /// <summary>
    /// Replaces the caller's dictionary with a new one holding an empty list for every Source, so
    /// later indexing by source cannot miss a key.
    /// </summary>
    public static void FormatExecuteList(ref Dictionary<Source, List<StatCard_Execution>> inList)
    {
        inList = new Dictionary<Source, List<StatCard_Execution>>() {
            {Source.Backstab, new List<StatCard_Execution>()},
            {Source.Dizzy, new List<StatCard_Execution>()},
            {Source.Auto, new List<StatCard_Execution>()},
        };
    }

    /// <summary>
    /// Expects the combatant's dictionaries to already hold a list for each source; the bribe
    /// execution is added on top only with the origin trait.
    /// </summary>
    public static void SetDefaults(Combatant_Base inDude)
    {
        Execution_Manager.ApplyExecutes(inDude.myExecutes_Defensive, inDude.MyCard.Executions_Defensive);
        Execution_Manager.ApplyExecutes(inDude.myExecutes_Offensive, inDude.MyCard.Executions_Offensive);
        if (Career_Data.HaveOriginTrait(SkillsList.BribeEnemy, inDude.myData))
        { Execution_Manager.ApplyExecute(inDude.myExecutes_Offensive, Execution_Manager.Bribe); }
    }

    public static void ApplyExecutes(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution[] inExecutes)
    {
        for (int i = 0; i < inExecutes.Length; i++)
        {
            ApplyExecute(inDict, inExecutes[i]);
        }
    }

    public static void RemoveExecutes(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution[] inExecutes)
    {
        for (int i = 0; i < inExecutes.Length; i++)
        {
            RemoveExecute(inDict, inExecutes[i]);
        }
    }

    /// <summary>
    /// Keeps the list sorted by Priority, highest first. A card goes before the first entry with
    /// strictly lower priority, so equal priorities keep insertion order. Inserting 4 into [5,3,3]
    /// gives [5,4,3,3], inserting 3 appends it, and an empty list takes the card at index 0.
    /// </summary>
    public static void ApplyExecute(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution inExecute)
    {
        // May replace the card with its override, so the list and source used below are the
        // override's.
        StatCard_Base.FixForOverride(ref inExecute);
        // Runs to Count inclusive so the final pass can append when no lower-priority entry was
        // found.
        for (int i = 0; i <= inDict[inExecute.mySource].Count; i++)
        {
            if (i == inDict[inExecute.mySource].Count)
            {
                AddExecute(inDict, inExecute);
                return;
            }
            if (inExecute.Priority > inDict[inExecute.mySource][i].Priority)
            {
                ApplyExecute(inDict, inExecute, i);
                return;
            }
        }
    }

    private static void ApplyExecute(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution inExecute, int inIndex)
    {
        inDict[inExecute.mySource].Insert(inIndex, inExecute);
    }

    private static void AddExecute(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution inExecute)
    {
        inDict[inExecute.mySource].Add(inExecute);
    }

    private static void RemoveExecute(Dictionary<Source, List<StatCard_Execution>> inDict, StatCard_Execution inExecute)
    {
        // The override is removed because ApplyExecute stores the override, not the card as
        // passed, under the override's own mySource.
        StatCard_Base.FixForOverride(ref inExecute);
        // List.Remove drops only the first match, so a card applied twice needs two removals.
        inDict[inExecute.mySource].Remove(inExecute);
    }

    public static bool CheckCanExecute(Target_Object inAttacker, Target_Object inVictim, bool skipSightCheck, bool countTargetAsDizzy)
    {
        // Cleared first so every failed check leaves out_Execution null.
        out_Execution = null;
        // The dev free-execute check can force the dizzy path.
        countTargetAsDizzy |= Dev_Control.CheckDev_FreeExecute(inAttacker);
        // The line-of-sight probe uses a radius of half the victim's scale, capped at 0.4: e.g.
        // 0.25 for scale 0.5 and 0.4 for scale 2. skipSightCheck bypasses the probe.
        if (!inAttacker.CanDoExecute() || !inVictim.CanBeExecuted(inAttacker) || (!skipSightCheck && !AI_Wakeup.CheckSeeTarget(inAttacker, inVictim, inAttacker.ReturnAimPoint_Default().position,
            inVictim.ReturnAimPoint_Default().position, Pathfind_Main.impassibleTerrain, Mathf.Min(0.4f, inVictim.MyScale * 0.5f), true)))
        {
            return false;
        }
        out_Execution = ReturnExecution(inAttacker.myType_Combatant, inVictim.myType_Combatant, countTargetAsDizzy);
        return out_Execution != null;
    }

    public static StatCard_Execution ReturnExecution(Combatant_Base inAttacker, Combatant_Base inVictim, bool countTargetAsDizzy)
    {
        // Front means the attacker is not behind the victim; holding the alternate interact counts
        // as holding heavy.
        return ReturnExecution(inAttacker, inVictim, !Combat_Manager.ReturnAttackerBehindTarget(inAttacker, inVictim),
            inAttacker.myController.AttemptingAlternateInteract(), countTargetAsDizzy);
    }

    /// <summary>
    /// Shared static result of CheckCanExecute, overwritten on each call.
    /// </summary>
    public static StatCard_Execution out_Execution;
    /// <summary>
    /// Scratch value reused across the three list searches.
    /// </summary>
    private static StatCard_Execution targetExecute;
    /// <summary>
    /// Only the first source whose gate passes is searched. If a backstab is possible but no
    /// backstab execution qualifies, the result is null, and Dizzy and Auto are not tried.
    /// </summary>
    public static StatCard_Execution ReturnExecution(Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront, bool holdHeavy, bool countTargetAsDizzy)
    {
        if (Execution_Manager.CanExecute_Backstab(inAttacker, inVictim, amFront))
        {
            return ReturnExecution(Source.Backstab, inAttacker, inVictim, amFront, holdHeavy);
        }
        if((countTargetAsDizzy || Execution_Manager.CanExecute_Dizzy(inAttacker, inVictim, amFront)))
        {
            return ReturnExecution(Source.Dizzy, inAttacker, inVictim, amFront, holdHeavy);
        }
        if(Execution_Manager.CanExecute_Auto(inAttacker, inVictim))
        {
            return ReturnExecution(Source.Auto, inAttacker, inVictim, amFront, holdHeavy);
        }
        return null;

    }
    private static StatCard_Execution ReturnExecution(Source inSource, Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront, bool holdHeavy)
    {
        // Searches the attacker's offensive list, then the victim's defensive list, then the
        // universal list. Each later list replaces the candidate only with a passing entry of
        // strictly higher priority, so ties go to the earlier list.
        targetExecute = Execution_Manager.ReturnExecution(inAttacker.myExecutes_Offensive[inSource], null, inAttacker, inVictim, amFront, holdHeavy);
        targetExecute = Execution_Manager.ReturnExecution(inVictim.myExecutes_Defensive[inSource], targetExecute, inAttacker, inVictim, amFront, holdHeavy);
        targetExecute = Execution_Manager.ReturnExecution(Execution_Manager.Executes_Universal[inSource], targetExecute, inAttacker, inVictim, amFront, holdHeavy);
        return targetExecute;
    }
    private static StatCard_Execution ReturnExecution(List<StatCard_Execution> inExecutes, StatCard_Execution competingHighestExecute, Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront, bool holdHeavy)
    {
        // Depends on the descending sort: once an entry's priority is no higher than the
        // competitor's, no later entry can beat it, so the search stops. Example: competitor 5
        // against [7 failing, 5 passing] stays 5.
        for (int i = 0; i < inExecutes.Count; i++)
        {
            if (competingHighestExecute != null && competingHighestExecute.Priority >= inExecutes[i].Priority)
            { return competingHighestExecute; }
            if (Execution_Manager.CheckExecute(inExecutes[i], inAttacker, inVictim, amFront, holdHeavy))
            {
                return inExecutes[i];
            }
        }
        return competingHighestExecute;
    }


    /// <summary>
    /// Every check can veto. The scale ratio is victim scale over attacker scale and must lie
    /// within ScaleDiffMinMax, so with bounds 0.8 to 1.2 a victim 1.5 times the attacker's size
    /// fails. InExecute and Ragdolled have no case here and are checked after the loop.
    /// </summary>
    private static bool CheckExecute(StatCard_Execution inExecute, Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront, bool holdHeavy)
    {
        //to check scale constraint
        float offenseSize = inVictim.MyScale / inAttacker.MyScale;

        //to analyze sizes
        if (offenseSize < inExecute.ScaleDiffMinMax[0] || offenseSize > inExecute.ScaleDiffMinMax[1])
        { return false; }

        //analyze conditions
        for (int i = 0; i < inExecute.myConditions.Count; i++)
        {
            switch (inExecute.myConditions[i])
            {
                case Conditions.Front:
                    if (!amFront) { return false; }
                    break;
                case Conditions.Back:
                    if (amFront) { return false; }
                    break;
                case Conditions.Melee:
                    if (!inAttacker.AmMelee) { return false; }
                    break;
                case Conditions.Unarmed:
                    if (!inAttacker.AmUnarmed) { return false; }
                    break;
                case Conditions.Ranged:
                    // Ranged means neither melee nor unarmed.
                    if (inAttacker.AmMelee || inAttacker.AmUnarmed) { return false; }
                    break;
                case Conditions.Sprint:
                    if (!inAttacker.amSprinting) { return false; }
                    break;
                case Conditions.OnHoldHeavy:
                    if (!holdHeavy) { return false; }
                    break;
                case Conditions.PlayerOnly:
                    if (!inAttacker.myController.AmType_Player()) { return false; }
                    break;
                case Conditions.PlayerBotsOnly:
                    if (!inAttacker.myController.AmType_Complex()) { return false; }
                    break;
                case Conditions.HoldMelee_0:
                    if (!inAttacker.ReturnUsedWeapon(0).AmMelee) { return false; }
                    break;
                case Conditions.HoldMelee_1:
                    if (!inAttacker.ReturnUsedWeapon(1).AmMelee) { return false; }
                    break;
                case Conditions.LastCorpus:
                    // Requires the active corpus index to be 0.
                    if (Health_Manager.ReturnActiveCorpusIndex(inVictim.MyCorpusTrack) > 0)
                    { return false; }
                    break;
                case Conditions.NonEssentials:
                    if (inVictim.amEssential || inVictim.myType_Character.incapForced)
                    { return false; }
                    break;
                case Conditions.FirstCorpus:
                    // Requires the active corpus index to be the last one, Length - 1.
                    if (Health_Manager.ReturnActiveCorpusIndex(inVictim.MyCorpusTrack) < (inVictim.MyCorpusTrack.Length - 1))
                    { return false; }
                    break;
            }
        }
        if (!Execution_Manager.SpecialRules_Select(inExecute.Special, inAttacker, inVictim))
        { return false; }
        if (!Interactive_Main.ReturnRequirementValid_Item(inExecute.RequiredItem, inAttacker, !inExecute.CheckOffHand))
        { return false; }
        // Both state conditions work both ways. The card must list InExecute exactly when the
        // victim is mid-execution, and Ragdolled exactly when it is ragdolled, so a card without
        // Ragdolled never matches a ragdolled victim.
        if (inVictim.AmInExecute != inExecute.myConditions.Contains(Conditions.InExecute))
        { return false; }
        if (inVictim.amRagdoll != inExecute.myConditions.Contains(Conditions.Ragdolled))
        { return false; }
        return true;
    }

    private static bool CanExecute_Backstab(Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront)
    {
        // Needs the attacker behind an unaware victim.
        return !inVictim.am_NoExecute && !amFront && inVictim.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware;
    }
    private static bool CanExecute_Dizzy(Combatant_Base inAttacker, Combatant_Base inVictim, bool amFront)
    {
        // Dizzied allows it from any side, Distracted only from behind.
        return !inVictim.am_NoExecute && (Buffs_Manager.HasBuff(inVictim, Buffs_Manager.BuffEffects.Dizzied) ||
            (!amFront && Buffs_Manager.HasBuff(inVictim, Buffs_Manager.BuffEffects.Distracted)));
    }
    private static bool CanExecute_Auto(Combatant_Base inAttacker, Combatant_Base inVictim)
    {
        // Victims with head armor of 100 or more cannot be auto-executed.
        return !inVictim.am_AutoExecuteImmune && inVictim.MyArmor_Head < 100f;
    }

    /// <summary>
    /// Decides whether a card can be chosen; SpecialRules_Use below instead checks the bribe cost
    /// against the attacker's data.
    /// </summary>
    public static bool SpecialRules_Select(StatCard_Execution.SpecialRules inSpecial, Combatant_Base inAttacker, Combatant_Base inVictim)
    {
        switch (inSpecial)
        {
            case StatCard_Execution.SpecialRules.Bribe:
                return inAttacker.CanBribe(inVictim);
            case StatCard_Execution.SpecialRules.ImprovWeapon:
                return inAttacker.can_ImprovWeapon;
            default:
                return true;
        }
    }

    /// <summary>
    /// A bribe passes only if the attacker can afford the victim's bribe cost; improvised-weapon
    /// and other rules always pass here.
    /// </summary>
    public static bool SpecialRules_Use(StatCard_Execution.SpecialRules inSpecial, Combatant_Base inAttacker, Combatant_Base inVictim)
    {
        switch (inSpecial)
        {
            case StatCard_Execution.SpecialRules.Bribe:
                return Market_Main.CanAfford(inAttacker.myData, Market_Main.ReturnBribeCost(inVictim));
            case StatCard_Execution.SpecialRules.ImprovWeapon:
                return true;
            default:
                return true;
        }
    }
}
