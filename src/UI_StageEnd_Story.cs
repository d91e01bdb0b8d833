/*
 * Story stage-end screen: the title and prompts follow the completion result, and queued bonuses
 * are shown one popup at a time from the front of the list until it is empty. Closing continues or
 * retries based on the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_StageEnd_Story : UI_StageEnd
{
    public override void Init(StageEndData inData)
    {
        base.Init(inData);
        
        myTextObjects[0].text = "STAGE " + myStageData.completion.ToString().ToUpper();
        Audio_Manager.PlaySound((myStageData.completion == StageCompletion.Victory ? "/Menu Sounds/GunHandleExtra" : "/Vehicles/Helicopter/HeliOff"), 1);

        myTextObjects[1].text = (myStageData.completion == StageCompletion.Victory ? "[ PRESS ANY KEY ]" : "[ PRESS ANY KEY TO RETRY ]");
        myTextObjects[2].text = (myStageData.completion == StageCompletion.Victory ? "" : "[ PRESS (ESC) TO GIVE UP ]");
        
        // Evaluates the animator once right away, so its current state applies before the next
        // frame.
        myAnimator.Update(0);
    }

    public override void CheckForNextBonusPopup()
    {
        if (myStageData.bonuses.Count == 0)
        {
            SetUpdate_Done();
            return;
        }
        CreateBonusPopup(myStageData.bonuses[0]);
        // Removing the shown bonus makes each call consume one, and an empty list leads to the
        // done state.
        myStageData.bonuses.RemoveAt(0);
    }
    
    public override void CloseMe()
    {
        UI_ButtonEvents.ScreenEnd_Continue_Static(myStageData.completion);
        UI_ButtonEvents.MenuSound((myStageData.completion == StageCompletion.Victory ? Audio_Manager.ButtonSounds.Exit : Audio_Manager.ButtonSounds.Restart));
        base.CloseMe();
    }
}
