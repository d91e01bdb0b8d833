/*
 * Plays the arena results screen as a chain of phases: time stats, cash counting up, each cash
 * bonus popup, XP counting up, each XP bonus popup, per-type XP icons, earned tokens, then waiting
 * to close. Each SetUpdate_ method swaps the per-frame delegate myUpdate and the next-phase
 * delegate mySetNextUpdate. mySetUpdateAfterBonuses holds the phase to enter once a category's
 * bonuses run out. Bonus popups call back CheckForNextBonusPopup to advance and
 * ApplyCurrentXPorCash to resume counting, and XP icons call EnableNextXPIcon to chain their
 * reveals. valueIndex and the target arrays are reset for each category and shared by its bonus
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StageEnd_Arena : UI_StageEnd
{
    public UI_Ref_Storage Popup_Cash;
    public UI_Ref_Storage Popup_XP;
    public UI_Ref_Storage Popup_Tokens;
    public UI_StageEnd_XPIcon Popup_XP_Icon;

    public UI_StageEnd_BonusPopup CashXPPopupPrefab;
    
    /// <summary>
    /// Position in targetValueArray of the total being counted; index 0 is the base amount and
    /// later entries are running totals after each bonus.
    /// </summary>
    private int valueIndex;
    private int[] targetValueArray;
    /// <summary>
    /// Bonus descriptions, aligned by index with targetValueArray.
    /// </summary>
    private string[] targetStringArray;

    /// <summary>
    /// Next XP icon to reveal; it moves one past allXPIcons.Count once every icon is shown and the
    /// counters have started.
    /// </summary>
    private int xpIconIndex;
    private List<UI_StageEnd_XPIcon> allXPIcons;

    public override void Init(StageEndData inData)
    {
        base.Init(inData);
        // Completion None gets the continue prompt and the safe-leave hint; any other completion
        // gets the exit prompt and an empty hint line.
        Audio_Manager.PlaySound((myStageData.completion == StageCompletion.None ? "/Menu Sounds/GunHandleExtra" : "/Vehicles/Helicopter/HeliOff"), 1);
        myTextObjects[1].text = myStageData.completion == StageCompletion.None ? "[ PRESS ENTER TO CONTINUE ]" : "[ PRESS ENTER TO EXIT ]";
        myTextObjects[2].text = myStageData.completion == StageCompletion.None ? "[ YOU MAY SAFELY LEAVE FROM THE PAUSE MENU ]" : "";
        
        //Cleanup unused things
        CashXPPopupPrefab.gameObject.SetActive(false);
        // The popup prefab and the XP icon are templates cloned in BeginNextBonus and
        // RunXPCategories, so the originals stay hidden.
        Popup_XP_Icon.gameObject.SetActive(false);
    }

    protected override void Update_Done()
    {
        // Close input is ignored while the return transition runs, so a press during it does not
        // close the screen.
        if (Transitions_Main.ReturnTransitionRunning())
            return;
        if (PressingClose())
            CloseMe();
    }

    public override void CloseMe()
    {
        // Closes the wave stats panel first, then puts the animator's DONE layer in its On state
        // with progress 10 before the shared close.
        Arena_Manager.CloseWaveStatsUI();
        myAnimator.Play("On", myAnimator.GetLayerIndex("DONE"));
        myAnimator.SetInteger("progress", 10);
        base.CloseMe();
    }
    
    #region Buttons

    public override bool HoldingSkip()
    {
        return UI_Keystrokes.ReserveButton_MenuSkip_Hold();
    }

    public override bool PressingSkip()
    {
        return UI_Keystrokes.PressMenuButton_Submit(true);
    }
    public override bool PressingClose()
    {
        // Either submit or cancel closes the screen.
        return UI_Keystrokes.ReserveButton_MenuSubmit() || UI_Keystrokes.ReserveButton_MenuCancel();
    }
    #endregion
    
    #region Update Methods

    protected override void SetUpdate_Stats_Time()
    {
        base.SetUpdate_Stats_Time();
        // Chains the arena-only cash phase after the shared time phase.
        mySetNextUpdate = SetUpdate_Stats_Cash;
    }
    
    protected void SetUpdate_Stats_Cash()
    {
        myUpdate = Update_Stats;
        myTextFormat = TextFormatter.ConvertToDollars;
        mySetNextUpdate = SetUpdate_Bonus_Cash;
        mySetUpdateAfterBonuses = SetUpdate_Stats_XP;
        SetAndPlayLayer("Cash");
        displayValue = 0;
        valueIndex = 0;
        targetValueArray = myStageData.cash_Arena;
        targetStringArray = myStageData.cash_Arena_Desc;
        targetElementUI = Popup_Cash;
        // Counting starts at the base amount in index 0, and later indices are reached through
        // BeginNextBonus. Example: cash_Arena {100, 100, 150} counts to 100, then the bonus step
        // skips the repeated 100 and pops up +$50 while counting on to 150.
        targetValue = targetValueArray[valueIndex];
        pauseValue = 0.25F;
        SetCountdownIncrement(targetValue);
        StartCountUpDing();
        // The last entry is the final total, so a positive total plays the coin sound and zero or
        // less plays the error blip.
        if (targetValueArray[targetValueArray.Length - 1] > 0)
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/CoinsLong", 1.5F);
        else
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1.5f);
    }
    
    protected void SetUpdate_Stats_XP()
    {
        myUpdate = Update_Stats;
        myTextFormat = DefaultFormat;
        mySetNextUpdate = SetUpdate_Bonus_XP;
        // When the XP bonuses run out, BeginNextBonus goes to RunXPCategories instead, and the
        // tokens phase is reached later through BonusesComplete.
        mySetUpdateAfterBonuses = SetUpdate_Stats_Tokens;
        SetAndPlayLayer("XP");
        displayValue = 0;
        valueIndex = 0;
        targetValueArray = myStageData.xp_Arena;
        targetStringArray = myStageData.xp_Arena_Desc;
        targetElementUI = Popup_XP;
        targetValue = targetValueArray[valueIndex];
        pauseValue = 0.25F;
        SetCountdownIncrement(targetValue);
        StartCountUpDing();
        if (targetValueArray[targetValueArray.Length - 1] > 0)
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/SkillUnlock", 1.5F);
        else
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1.5f);
    }

    protected void SetUpdate_Stats_Tokens()
    {
        // With no tokens, the token phase is skipped and the screen goes straight to the done
        // state.
        if (myStageData.tokens == 0)
        {
            SetUpdate_Done();
            return;
        }

        // The first token image is a hidden template that Update_Tokens clones once per whole
        // token.
        Popup_Tokens.Images[0].gameObject.SetActive(false);
        myUpdate = Update_Tokens;
        mySetNextUpdate = SetUpdate_Done;
        SetAndPlayLayer("Tokens");
        // Starting at -2 with targetValue 0 delays the first token: displayValue must climb to 1
        // before its floor exceeds 0, which is three units at 0.1 per timeReal unit.
        displayValue = -2;
        targetValue = 0;
        pauseValue = 0.5f;
        incrementValue = 0.1f;
    }

    void Update_Tokens()
    {
        // Skip jumps straight to the full count, but only once displayValue has risen past 0;
        // holding skip moves five times faster.
        if (PressingSkip() && displayValue > 0)
            displayValue = myStageData.tokens;
        else
            displayValue = Mathf.MoveTowards(displayValue, myStageData.tokens,
                Game_Manager.timeReal * incrementValue * (HoldingSkip() ? 5 : 1));

        var played = false;
        // Spawns one token clone for each whole number displayValue has passed since the last
        // frame, so a skip spawns all remaining tokens at once; the sound plays at most once per
        // frame.
        while (Mathf.FloorToInt(displayValue) > Mathf.FloorToInt(targetValue))
        {
            UI_Ref_Storage.MatchNewToOriginal(Instantiate(Popup_Tokens.Images[0].gameObject).transform, Popup_Tokens.Images[0].transform);
            targetValue++;
            if (!played)
                Audio_Manager.PlaySound("event:/Menu Sounds/ArenaToken", 1);
            played = true;
        }
        
        if (displayValue >= myStageData.tokens)
        {
            // pauseValue is tested before it is reduced, so the phase advances on the first frame
            // after it has drained to 0 or below; it drains by timeReal / 60 per frame.
            if(pauseValue <= 0)
                mySetNextUpdate();
            pauseValue -= Game_Manager.timeReal / 60f;
        }
    }
    
    protected void SetUpdate_Bonus_Cash()
    {
        BeginNextBonus(BonusCategory.Cash);
    }

    protected void SetUpdate_Bonus_XP()
    {
        BeginNextBonus(BonusCategory.XP);
    }
    
    void BeginNextBonus(BonusCategory inCat)
    {
        // Counting halts on Update_Empty until the popup created below calls ApplyCurrentXPorCash;
        // doNotAdvanceNextUpdate stays set until BonusesComplete or EnableNextXPIcon clears it.
        myUpdate = Update_Empty;
        doNotAdvanceNextUpdate = true;
        valueIndex++;
        // An entry equal to the previous total carries no change, so it gets no popup.
        while (valueIndex < targetValueArray.Length && targetValueArray[valueIndex] == targetValueArray[valueIndex - 1])
            valueIndex++;

        if (valueIndex >= targetValueArray.Length)
        {
            // With no bonuses left, cash moves on to its after-bonus phase (XP), while XP moves on
            // to the per-type icons.
            if (inCat == BonusCategory.Cash)
                BonusesComplete();
            else
                RunXPCategories();
            return;
        }

        targetValue = targetValueArray[valueIndex];
        // The popup shows the difference for this step, not the running total; for example, totals
        // 250 then 180 give -70, which is formatted and wrapped in red.
        var prev = targetValueArray[valueIndex] - targetValueArray[valueIndex - 1];
        SetCountdownIncrement(prev);
        var val = inCat == BonusCategory.Cash ? TextFormatter.ConvertToDollars(prev) : TextFormatter.ConvertToCommas(prev);
        if (prev < 0)
            val = "<color=red>" + val + "</color>";
        var bonus = Instantiate(CashXPPopupPrefab);
        UI_Ref_Storage.MatchNewToOriginal(bonus.Transforms[0], CashXPPopupPrefab.Transforms[0]);
        // The description comes from the same index as the new total.
        bonus.Init(this, new BonusData(targetStringArray[valueIndex], val, inCat));
        Audio_Manager.PlaySound_Menu(Ding_XPCash, 1.5F);
        if(inCat == BonusCategory.Cash)
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/CoinsShort2", 1.5f);
    }

    void BonusesComplete()
    {
        // Resumes counting and routes the next advance to the phase stored for after this
        // category's bonuses.
        mySetNextUpdate = mySetUpdateAfterBonuses;
        myUpdate = Update_Stats;
        doNotAdvanceNextUpdate = false;
    }

    public void Event_WaitForBonuses()
    {
        //NOTE: Bonuses waiting is now integrated into the core system.  This is no longer needed but was left in to avoid breaking animator references
    }

    public void ApplyCurrentXPorCash()
    {
        // Called by a popup once its value is applied; it resumes counting toward the targetValue
        // set in BeginNextBonus.
        myUpdate = Update_Stats;
        StartCountUpDing();
    }

    public override void CheckForNextBonusPopup()
    {
        // Popups call this to advance; during a bonus phase the delegate is SetUpdate_Bonus_Cash
        // or SetUpdate_Bonus_XP, which starts the next bonus step.
        mySetNextUpdate();
    }

    protected void RunXPCategories()
    {
        // The increment is taken from a quarter of the final XP total before targetValue is
        // cleared.
        SetCountdownIncrement(targetValue / 4.0f);
        targetValue = 0;
        allXPIcons = new List<UI_StageEnd_XPIcon>();
        foreach (var x in myStageData.assignedXP.Keys)
        {
            var newIcon = Instantiate(Popup_XP_Icon);
            UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, Popup_XP_Icon.transform);
            // Each icon's share of the final XP total sets both its fill and its speed. For
            // example, 150 of 300 gives 0.5 fill at half of incrementValue, so every icon takes
            // the same time to count up its own value.
            var percentToFill = myStageData.assignedXP[x] * 1f / myStageData.xp_Arena[myStageData.xp_Arena.Length - 1] ;
            newIcon.Init(x, myStageData.assignedXP[x], incrementValue * percentToFill, percentToFill);
            allXPIcons.Add(newIcon);
        }

        if (myStageData.assignedXP.Count == 0)
        {
            var newIcon = Instantiate(Popup_XP_Icon);
            UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, Popup_XP_Icon.transform);
            // With no assigned XP, a single placeholder icon of type None with value 0 and a full
            // bar is shown.
            newIcon.Init(XP.Types.None, 0,1, 1);
            allXPIcons.Add(newIcon);
        }

        xpIconIndex = 0;
        // Until skip is pressed, reveals advance only as each icon's appear animation calls
        // EnableNextXPIcon.
        myUpdate = CheckSkipXPIcons;
        EnableNextXPIcon();
    }

    void CheckSkipXPIcons()
    {
        if (!PressingSkip())
            return;

        // Runs through every remaining reveal and then the final step that starts all counters;
        // the loop stops once xpIconIndex passes Count.
        while (xpIconIndex <= allXPIcons.Count)
            EnableNextXPIcon();
    }
    
    public void EnableNextXPIcon()
    {
        // Past the final step every call is ignored, so late appear-animation callbacks after a
        // skip do nothing.
        if (xpIconIndex > allXPIcons.Count)
            return;
        // At index == Count every icon has been shown, so this starts their counters, resumes
        // counting and routes the next advance through BonusesComplete to the tokens phase. Moving
        // the index past Count makes this run only once.
        if (xpIconIndex >= allXPIcons.Count)
        {
            xpIconIndex++;
            foreach (var x in allXPIcons)
                x.StartCounter();
            
            myUpdate = Update_Stats;
            StartCountUpDing();
            doNotAdvanceNextUpdate = false;
            mySetNextUpdate = BonusesComplete;
            pauseValue = 0.5f;
            return;
        }
        
        // Reveals one icon; its appear animation later calls back here for the next one.
        allXPIcons[xpIconIndex].PlaySound();
        allXPIcons[xpIconIndex].myAnimator.Play("Display");
        xpIconIndex++;
    }
    #endregion
}
