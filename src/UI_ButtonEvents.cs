/*
 * Static and instance handlers for pause-menu and end-screen buttons. Each one starts a transition
 * through Game_Manager.GameTransitions, resets stage state through Stage_Manager and plays a menu
 * sound. The pause handlers also clear the EventSystem selection. Instance methods forward to
 * static versions, so UI events and code calls share one path. Returning to HQ during an arena run
 * that is not safe to quit first opens a confirmation dialog, and that dialog's Confirm button
 * runs Action_ReturnToHQ.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UI_ButtonEvents : MonoBehaviour {
    public static void MenuSound(Audio_Manager.ButtonSounds inType)
    {
        MenuSound(inType, 1f);
    }
    public static void MenuSound(Audio_Manager.ButtonSounds inType, float inVol)
    {
        // Every menu sound plays at half the requested volume, so end-screen buttons that pass 2.5
        // play at 1.25.
        Audio_Manager.PlaySound(inType, inVol * 0.5f);
    }    

    public void Game_Pause_Quit()
    {
        StaticEvent_Game_Pause_Quit();
    }

    public static void StaticEvent_Game_Pause_Quit()
    {
        Game_Manager.GameTransitions.ReturnToMenu(Transitions_Main.TransitionType.FadeOut);
        // The hub check runs before the stage and last-stage data are cleared below.
        if (Stage_Manager.ReturnStageIsOverworldHub())
            Game_Manager.SaveCareer();
        Stage_Manager.ClearStage(false);
        Stage_Manager.ClearLastStageData();
        MenuSound(Audio_Manager.ButtonSounds.Exit);
        // Clearing the selection stops the pressed button from keeping keyboard or controller
        // focus.
        EventSystem.current.SetSelectedGameObject(null);
    }
    public void Game_Pause_ReturnToHQ()
    {
        if (Game_Manager.currentGameMode == GameModes.Arena && !Arena_Manager.SafeToQuit())
        {
            List<string> newText = new List<string>();
            newText.Add("Abort Mission?");
            newText.Add("If you leave now, you'll <color=red>lose ALL progress</color> as if you had died.\n\nThat means starting over from Wave 1.\n\n<b>Are you sure?</b>");

            List<UI_MenuButtons.ButtonInfo> newButtons = new List<UI_MenuButtons.ButtonInfo>();

            // The return only happens if the player picks Confirm; Cancel is built with no action.
            newButtons.Add(new UI_MenuButtons.ButtonInfo("Confirm", Action_ReturnToHQ));
            newButtons.Add(new UI_MenuButtons.ButtonInfo("Cancel"));

            UI_MenuButtons.NewMenu(newText, null, newButtons, true);
        }
        else
            Action_ReturnToHQ();
        EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// Returns true to fit the callback that ButtonInfo takes. Arena runs leave through
    /// Arena_Manager; other modes reload the current career's saved start scene.
    /// </summary>
    bool Action_ReturnToHQ()
    {
        Stage_Manager.ApplyTransitionScene(false);
        if (Game_Manager.currentGameMode == GameModes.Arena)
            Arena_Manager.QuitArena(true);
        else
            Game_Manager.GameTransitions.ReturnToSavedStartScene(Game_Manager.currentCareer, false);
        Stage_Manager.ClearStage();
        Music_Manager.StopAllTracks();
        MenuSound(Audio_Manager.ButtonSounds.Restart);
        return true;
    }
    public void Game_Pause_Restart()
    {
        // In arena mode the arena is quit with false before the level restarts.
        if (Game_Manager.currentGameMode == GameModes.Arena)
            Arena_Manager.QuitArena(false);
        Game_Manager.GameTransitions.RestartLevel();
        Stage_Manager.RetryFromCheckpoint();
        Music_Manager.StopAllTracks();
        MenuSound(Audio_Manager.ButtonSounds.Restart);
        EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// This instance wrapper can be bound to UI events and always passes the Victory completion.
    /// </summary>
    public void ScreenEnd_Continue(MonoBehaviour inScreen)
    {
        ScreenEnd_Continue_Static();
    }
    public static void ScreenEnd_Continue_Static(StageCompletion inCompletion = StageCompletion.Victory)
    {
        Game_Manager.GameTransitions.LeavingStage(inCompletion);
        MenuSound(Audio_Manager.ButtonSounds.StageEnd, 2.5f);
    }
    public void ScreenEnd_RetryMission(MonoBehaviour inScreen)
    {
        ScreenEnd_RetryMission_Static();
    }
    public static void ScreenEnd_RetryMission_Static()
    {
        Game_Manager.GameTransitions.RestartLevel();
        Stage_Manager.RetryFromCheckpoint();
        MenuSound(Audio_Manager.ButtonSounds.Restart, 2.5f);
    }
    public static void Main_Menu_Quit()
    {
        Game_Manager.GameTransitions.QuitProgram();
        MenuSound(Audio_Manager.ButtonSounds.Exit);
    }
    // ================================================================
    // Utility
    // ================================================================
    public void DeselectAll(EventSystem inEventSystem) { inEventSystem.SetSelectedGameObject(null); }
}
