/*
 * Runs a boss as an NPC controller whose behavior moves through a list of pattern data as it loses
 * corpus entries. Each pattern adds and removes traits, behaviors, AI modules, one-shots and stat
 * bonuses, and then cycles through its own phase modules. AdvancePhase steps through those phase
 * modules, and SetPatternModules undoes the old pattern's phase modules and bonuses before it
 * applies the new one. The boss is registered with the game UI on connect and removed on
 * disconnect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Controller_Boss : Controller_NPC
{
    #region Vars
    public int currentPattern;
    public int currentPhase;

    public float myFrame_PhaseShifted = -1;

    public List<BossPatternData> myPatterns;

    private List<Bonus_Manager.Bonus> currentBonuses = new List<Bonus_Manager.Bonus>();

    public int BossInt_0;
    public int BossInt_1;
    public int BossInt_2;
    public int BossInt_3;

    public float BossFrame_0;
    public float BossFrame_1;
    public float BossFrame_2;
    #endregion

    #region Override
    #region Init
    public override void Init()
    {
        base.Init();

        myType_Boss = this;

        // Bosses start aware and will approach targets they cannot see, with no alert buildup
        // first.
        alwaysAware = true;
        alwaysApproachUnseen = true;
    }

    public override void SetConnection(Combatant_Base inCombatant)
    {
        base.SetConnection(inCombatant);
        UI_Game.AddBoss(inCombatant);
    }

    public override void LostConnection()
    {
        // The UI removal comes before base.LostConnection because the base call sets myOwner to
        // null.
        UI_Game.RemoveBoss(myOwner);
        base.LostConnection();
    }

    /// <summary>
    /// Starts at pattern and phase 0 and applies pattern 0 at once.
    /// </summary>
    public void LinkPatterns(List<BossPatternData> inPatterns)
    {
        myPatterns = inPatterns;
        currentPattern = 0;
        currentPhase = 0;
        SetPatternModules(0);
    }
    #endregion

    #region Controller
    public override void RunController()
    {
        base.RunController();
    }

    public override bool AmType_Boss() { return true; }

    public override bool DoBehavior_CombatEmotes() { return myOwner.HaveBehavior(BehaviorList.SpreadsJoy); }
    #endregion

    #region Modules
    protected override void RunModules()
    {
        base.RunModules();
    }
    #endregion

    #region DataPatterns
    public override void CorpusLoss()
    {
        // No patterns means corpus loss has no effect on this boss.
        if (myPatterns == null || myPatterns.Count == 0)
        {
            return;
        }

        if (Health_Manager.ReturnCharacterDead(myCombatant))
        {
            // On death, jumps straight to the last pattern and runs only that pattern's completion
            // event.
            currentPattern = myPatterns.Count - 1;
            CheckForCurrentPatternEvent();
            return;
        }

        // The fraction of corpus still left sets how many patterns should be done. For example,
        // with 4 patterns, 3 corpus entries and active index 1: factor = 2/3, ceil(4 × 2/3) = 3,
        // so max = 1. From pattern 0 the loop runs once: it fires pattern 0's completion event and
        // then switches to pattern 1. Several patterns can be passed in one loss, and each one
        // fires its own event as it is left.
        float factor = (Health_Manager.ReturnActiveCorpusIndex(myCombatant) + 1) / ((float)myCombatant.MyCorpusTrack.Length);
        for (int max = myPatterns.Count - Mathf.CeilToInt(myPatterns.Count * factor), i = currentPattern + 1; i <= max; i++)
        {
            CheckForCurrentPatternEvent();
            SetPatternModules(i);
        }
    }

    public BossPatternData CurrentPattern { get { return myPatterns[currentPattern]; } }

    public void CheckForCurrentPatternEvent()
    {
        if (CurrentPattern.CompletionEvent != null)
        {
            Event_Manager.CheckAndRunEventTicket(CurrentPattern.CompletionEvent);
        }
    }
    #endregion

    #region Combat Actions
    protected override bool CheckTimeToAttackTargetValid_Local(Target_Object inTarget) { return true; }
    public override bool CheckGreenLightToMeleeAttack() { return true; }
    #endregion

    #region Patterns
    public void SetPatternModules(int inNewPattern)
    {
        // Indexes past the list are ignored, so the boss stays on its current pattern.
        if (inNewPattern >= myPatterns.Count)
        {
            return;
        }

        AI_Modules.Modules foundModule;
        AI_OneShots.OneShots foundOneShot;

        // These are still the outgoing pattern's phase modules, because currentPattern changes
        // only further down.
        foreach (string s in CurrentPattern.PhaseModules)
        {
            foundModule = ReturnModuleByName(s);

            if (foundModule != null)
            {
                RemoveModule(foundModule);
            }
        }

        // Bonuses are tied to this controller as their source, so this removes only the bonuses
        // that earlier patterns granted.
        Bonus_Manager.RemoveBonuses(myCombatant.myData, this);

        currentPattern = inNewPattern;

        for (int i = 0; i < CurrentPattern.TraitAdd.Count; i++)
        {
            myCombatant.myData.myTraits.Add(CurrentPattern.TraitAdd[i]);
        }

        for (int i = 0; i < CurrentPattern.TraitRemove.Count; i++)
        {
            myCombatant.myData.myTraits.Remove(CurrentPattern.TraitRemove[i]);
        }

        for (int i = 0; i < CurrentPattern.BehaviorAdd.Count; i++)
        {
            myCombatant.myData.myBehaviors.Add(CurrentPattern.BehaviorAdd[i]);
        }

        for (int i = 0; i < CurrentPattern.BehaviorRemove.Count; i++)
        {
            myCombatant.myData.myBehaviors.Remove(CurrentPattern.BehaviorRemove[i]);
        }

        // Trait and behavior flags are rebuilt after all list changes, so they match the new
        // pattern.
        myCombatant.SetTraitBools();

        // A pattern can first reset modules to the defaults, and the pattern's constant modules
        // are then added on top.
        if (CurrentPattern.WipleModulesEachPattern)
        {
            SetDefaultModules();
        }

        foreach (string s in CurrentPattern.ConstantModules)
        {
            foundModule = ReturnModuleByName(s);
            if (foundModule != null)
            {
                AddModule(foundModule);
            }
        }

        foreach (string s in CurrentPattern.RemoveModules)
        {
            foundModule = ReturnModuleByName(s);
            if (foundModule != null)
            {
                RemoveModule(foundModule);
            }
        }

        foreach (string s in CurrentPattern.OneShots)
        {
            foundOneShot = Controller_NPC.ReturnOneShotByName(s);
            if (foundOneShot != null)
            {
                AddOneShot(foundOneShot);
            }
        }

        foreach (BonusStats s in CurrentPattern.PatternBonuses)
        {
            Bonus_Manager.GiveBonus(myCombatant.myData, s, this);
        }

        // Each new pattern starts at its first phase.
        SetPhaseModules(0);

        // The pattern's line is narrated only when BossSays has a Length above 1.
        if (CurrentPattern.BossSays.Length > 1)
        {
            UI_Narration.NarrateLine(myCombatant, CurrentPattern.BossSays, VoiceTypes.Dialogue, true);
        }
    }

    public void AdvancePhase()
    {
        // The module for the phase being left is removed before the next one is added. The phase
        // wraps, so with 3 phase modules, phase 2 advances to 0.
        if (CurrentPattern.PhaseModules.Count > 0)
        {
            AI_Modules.Modules toRemove = Controller_NPC.ReturnModuleByName(CurrentPattern.PhaseModules[currentPhase]);
            if (toRemove != null)
            {
                RemoveModule(toRemove);
            }
        }

        int inNewPhase = currentPhase + 1;

        if (inNewPhase >= CurrentPattern.PhaseModules.Count)
        {
            inNewPhase = 0;
        }

        SetPhaseModules(inNewPhase);
    }

    public void SetPhaseModules(int inNewPhase)
    {
        // currentPhase is set even when the pattern has no phase modules.
        currentPhase = inNewPhase;
        if (CurrentPattern.PhaseModules.Count == 0)
        {
            return;
        }
        AI_Modules.Modules foundModule = Controller_NPC.ReturnModuleByName(CurrentPattern.PhaseModules[currentPhase]);
        if (foundModule != null)
        {
            AddModule(foundModule);
        }
    }
    #endregion
    #endregion
}
