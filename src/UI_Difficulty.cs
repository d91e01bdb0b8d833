/*
 * Drives a row of difficulty toggles whose list positions match GameDifficulty values. The chosen
 * toggle is scaled up and named in Text_Difficulty. If the linked stage menu refuses a change, a
 * dialog asks first: Confirm applies the clicked difficulty, and Abort re-checks the previous
 * toggle. Applying a difficulty also stores it in the game options and saves them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Difficulty : MonoBehaviour
{
    public UI_StageMenu Linked_StageMenu;
    public List<Toggle> AllToggles = new List<Toggle>();
    public List<Image> AllCheckmarks = new List<Image>();
    public Text Text_Difficulty;
    public Image LockMadness;

    public void SetDefault(GameDifficulty inDiff)
    {
        // Checking without notification keeps this setup from running Event_SelectDifficulty.
        AllToggles[(int)inDiff].SetIsOnWithoutNotify(true);
        AdjustShownDifficulty(inDiff);
    }

    public void LockMadnessDifficulty(bool inLocked)
    {
        // Slot 3 is the difficulty locked here; the lock image shows while it is locked.
        AllToggles[3].interactable = !inLocked;
        LockMadness.enabled = inLocked;
    }

    private Toggle current_Highlight, current_Selected;
    public void Event_MouseOver(Toggle toggle)
    {
        current_Highlight = toggle;
    }
    public void Event_MouseOut(Toggle toggle)
    {
        if (current_Highlight != toggle)
        {
            return;
        }
        current_Highlight = null;
    }

    private void AdjustShownDifficulty(GameDifficulty inDiff)
    {
        Toggle toggle = AllToggles[(int)inDiff];
        if (current_Selected && current_Selected != toggle)
        {
            current_Selected.transform.localScale = Vector3.one;
        }
        current_Selected = toggle;
        toggle.transform.localScale = Vector3.one * 1.1f;
        Text_Difficulty.text = Stage_Manager.ReturnDifficultyName[inDiff].ToUpper();
        // The label takes the toggle's highlight colour, moved 30% toward white.
        Text_Difficulty.color = Color.Lerp(toggle.colors.highlightedColor, Color.white, 0.3f);
    }

    /// <summary>
    /// Held for ChangeDifficulty, since dialog callbacks receive no arguments.
    /// </summary>
    private GameDifficulty clickedDifficulty;
    public void Event_SelectDifficulty(Toggle toggle)
    {
        // Clicking the toggle that is already shown does nothing.
        if (current_Selected == toggle)
        {
            return;
        }

        // The toggle must be in AllToggles; its position becomes the difficulty.
        clickedDifficulty = (GameDifficulty)AllToggles.IndexOf(toggle);
        if (Linked_StageMenu.CanChangeDifficulty(clickedDifficulty))
        {
            ApplyDifficulty(clickedDifficulty);
            return;
        }
        List<string> txtEntries = new List<string>();
        txtEntries.Add("Reset Waves?");
        txtEntries.Add("Doing this will <color=red>reset your wave progress</color> for this stage.\n\nAre you <i>sure</i> this is what you want to do?");
        UI_MenuButtons.ButtonInfo infoConfirm = new UI_MenuButtons.ButtonInfo("<color=#DDFFDD>Confirm</color>", ChangeDifficulty, null, true);
        UI_MenuButtons.ButtonInfo infoReset = new UI_MenuButtons.ButtonInfo("<color=#FF9999>Abort</color>", ResetDifficulty, null, true);
        List<UI_MenuButtons.ButtonInfo> buttons = new List<UI_MenuButtons.ButtonInfo>();
        buttons.Add(infoConfirm);
        buttons.Add(infoReset);

        UI_MenuButtons.NewMenu(txtEntries, null, buttons, true, true);
    }
    private bool ChangeDifficulty()
    {
        return ApplyDifficulty(clickedDifficulty);
    }
    /// <summary>
    /// Updates the display, passes the change to the stage menu, and saves the choice as the last
    /// difficulty.
    /// </summary>
    private bool ApplyDifficulty(GameDifficulty inDifficulty)
    {
        AdjustShownDifficulty(inDifficulty);
        Linked_StageMenu.ChangeDifficulty(inDifficulty);

        Game_Manager.gameOptions.Game_LastDifficulty = inDifficulty;
        Saves_Manager.Save_GameOptions();

        return true;
    }
    private bool ResetDifficulty()
    {
        // Re-checks the previous toggle without notification, undoing the click without
        // re-entering Event_SelectDifficulty.
        current_Selected.SetIsOnWithoutNotify(true);
        return true;
    }
}
