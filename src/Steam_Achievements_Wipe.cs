/*
 * Menu handlers that each open a confirmation dialog built from a title line and a body line.
 * "YES!" runs the matching Steam_Achievements delete method, while "Cancel" carries no action.
 */
using System.Collections.Generic;
using UnityEngine;

public class Steam_Achievements_Wipe : MonoBehaviour
{
    public void Button_ResetAchievements()
    {
        List<string> info = new List<string>();
        info.Add("Wipe All Achievements?");
        info.Add("Do you want to clear all achievements for this game from your profile?\n\nYour stats (kills, Imprints, etc.) will not be affected.\n\nProceed? <i>This action cannot be undone.</i>");

        // The bool-returning delete method is passed as the button's action; null gives Cancel
        // nothing to run beyond the menu's own handling.
        List<UI_MenuButtons.ButtonInfo> cancelAction = new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("YES!", Steam_Achievements.DeleteAllAchievements, true), new UI_MenuButtons.ButtonInfo("Cancel", null, true) };
        UI_MenuButtons.NewMenu(info, null, cancelAction, true, true);
    }

    public void Button_ResetStats()
    {
        List<string> info = new List<string>();
        info.Add("Reset All Stats?");
        info.Add("You will start all record of your kills from scratch. This won't affect in-game values like imprints, nor will it change your Achievements.\n\nProceed? <i>This action cannot be undone.</i>");

        // Same dialog layout as above, with the stat reset as the confirm action.
        List<UI_MenuButtons.ButtonInfo> cancelAction = new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("YES!", Steam_Achievements.DeleteAllStats, true), new UI_MenuButtons.ButtonInfo("Cancel", null, true) };
        UI_MenuButtons.NewMenu(info, null, cancelAction, true, true);
    }
}
