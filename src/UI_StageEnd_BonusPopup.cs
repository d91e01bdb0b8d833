/*
 * Shows one bonus step's title, amount and category icon, and drives the results screen through
 * animation events. One event adds the amount to the running total, another cues the next popup,
 * and a last one destroys the popup. Flags let each of the first two happen at most once, and a
 * skip press fires both together.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_StageEnd_BonusPopup : UI_Ref_Storage
{
    public Animator myAnimator;
    private UI_StageEnd myStageUI;
    private UI_StageEnd.BonusCategory myCategory;
    private UI_StageEnd.BonusData myData;
    private bool triggeredNextPopup;
    private bool appliedToValue;
    
    private float frame_Born = -1;
    
    public List<Sprite> CategoryIcons = new List<Sprite>();
    
    private void Update()
    {
        if (myStageUI.PressingSkip())
            SkipMe(false);
    }

    public void Init(UI_StageEnd inStageUI, UI_StageEnd.BonusData inBonus)
    {
        myStageUI = inStageUI;
        frame_Born = Game_Manager.timeInSceneReal;
        myData = inBonus;
        Text[0].text = inBonus.title;
        Text[1].text = inBonus.subTitle;
        // The category enum value indexes CategoryIcons, so the list order must match the enum.
        Images[0].sprite = CategoryIcons[(int) inBonus.category];
    }

    public void Event_CueNextBonus()
    {
        if(triggeredNextPopup)
            return;
        triggeredNextPopup = true;
        myStageUI.CheckForNextBonusPopup();
    }

    public void Event_BonsDone()
    {
        Destroy(gameObject);
    }

    public void SkipMe(bool forceClose)
    {
        if(appliedToValue)
            return;
        Event_AddValueToTotal();
        Event_CueNextBonus();
        myAnimator.SetBool("done", true);
    }

    public void Event_AddValueToTotal()
    {
        if (appliedToValue)
            return;
        appliedToValue = true;
        // Only an exact UI_StageEnd_Arena resumes counting here; any other stage-end screen just
        // marks the value as applied.
        if(myStageUI.GetType() == typeof(UI_StageEnd_Arena))
            ((UI_StageEnd_Arena)myStageUI).ApplyCurrentXPorCash();
    }
    
}
