/*
 * Title screen controller. Start records the singleton, collects the four core menus and their
 * buttons, hides them, shows the base menu, sets button states and starts the music. ShowMenu
 * swaps between core menus, while peripheral menus such as Options toggle on top of the current
 * one. ResetButtons maps each core menu to a game mode by its object name and enables each button
 * according to its name, the existing saves and the supported modes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UI_TitleMenu : MonoBehaviour
{
    RectTransform activeMenu;
    public RectTransform Menu_Base;
    public RectTransform Menu_Story;
    public RectTransform Menu_Arena;
    public RectTransform Menu_Zed;
    public RectTransform Menu_Options;

    public RectTransform Window_News;

    public Color ButtonOn;
    public Color ButtonOff;

    private HashSet<RectTransform> coreMenus;
    private HashSet<RectTransform> peripherapMenus;
    private Dictionary<RectTransform, Button[]> coreButtonList;
    private Vector3 localScaleStart;






    public static UI_TitleMenu currentMenu;
    private void Start()
    {
        currentMenu = this;

        coreMenus = new HashSet<RectTransform>(new RectTransform[] { Menu_Base, Menu_Story, Menu_Arena, Menu_Zed });
        peripherapMenus = new HashSet<RectTransform>(new RectTransform[] { Menu_Options });


        coreButtonList = new Dictionary<RectTransform, Button[]>();
        foreach (RectTransform menu in coreMenus)
        {
            // Unassigned menus are skipped, so they never get a button list.
            if (!menu)
                continue;
                
            menu.gameObject.SetActive(false);
            // Passing true includes inactive buttons, which matters because the menu was just
            // hidden.
            coreButtonList.Add(menu, menu.GetComponentsInChildren<Button>(true));
        }

        ShowMenu(Menu_Base);
        ResetButtons();

        Music_Manager.PlayTrack("/Music/Lanterex/MadnessThemeDraft", Music_Manager.TrackTypes.Music, 1);
        Music_Manager.ForceTrack(Music_Manager.TrackTypes.Music);
        Music_Manager.PauseTrack(Music_Manager.TrackTypes.Ambience, true);
    }

    private void Update()
    {

    }



    public void ShowMenu(RectTransform inMenu)
    {
        // Opening a core menu hides the current one. Opening a peripheral keeps it visible, so
        // Options shows over Menu_Base.
        if (activeMenu)
            activeMenu.gameObject.SetActive(!coreMenus.Contains(inMenu));

        // Toggles the menu: calling this on an open peripheral closes it. Re-showing the active
        // core menu works because the line above has just hidden it.
        inMenu.gameObject.SetActive(!inMenu.gameObject.activeSelf);
        if (coreMenus.Contains(inMenu))
        {
            activeMenu = inMenu;
            DisablePeripherals();

            SelectTopButton(activeMenu);
        }

        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
    }
    public void DisablePeripherals()
    {
        foreach (RectTransform peripherapMenu in peripherapMenus)
            peripherapMenu.gameObject.SetActive(false);
    }

    public void SelectTopButton(RectTransform inMenu)
    {
        EventSystem sceneEventSystem = EventSystem.current;
        // Only active buttons are searched. The first interactable one gets focus, and if there is
        // none the selection is left as it is.
        Button[] buttons = inMenu.GetComponentsInChildren<Button>();
        for (int loop = 0; loop < buttons.Length; ++loop)
        {
            if (buttons[loop].IsInteractable())
            {
                sceneEventSystem.SetSelectedGameObject(buttons[loop].gameObject);
                return;
            }
        }
    }




    /// <summary>
    /// Strips "Menu_" from the object name and matches it to a mode name, so "Menu_Arena" gives
    /// Arena. A menu with no match, such as Menu_Base, gets the first mode.
    /// </summary>
    public GameModes ReturnLocalGameMode(RectTransform inMenu)
    {
        GameModes[] allModes = Game_Manager.ReturnModeArray();

        for (int loop = 0; loop < allModes.Length; ++loop)
            if (inMenu.name.Replace("Menu_", "") == allModes[loop].ToString())
                return allModes[loop];

        return allModes[0];
    }

    public void ResetButtons()
    {
        foreach (RectTransform menu in coreButtonList.Keys)
        {
            Button[] buttons = coreButtonList[menu];

            for (int loop = 0; loop < buttons.Length; ++loop)
            {
                // The button's name without "Button_" is the option key checked by
                // DetermineButtonActive.
                string name = buttons[loop].name.Replace("Button_", "");
                SetButtonActive(buttons[loop], DetermineButtonActive(ReturnLocalGameMode(menu), name));
            }
        }
    }

    /// <summary>
    /// Option names not listed here are always enabled.
    /// </summary>
    public static bool DetermineButtonActive(GameModes inGameMode, string inOption)
    {
        if (inOption == "New")
            return true;

        if (inOption == "Continue")
            return Saves_Manager.CheckExists_PlayerLog(inGameMode);

        if (inOption == "Load")
            return Saves_Manager.CheckAnyCareersExist(inGameMode);

        if (inOption == "Story")
            return Game_Manager.SupportedGameModes.Contains(GameModes.Story);

        if (inOption == "Arena")
            return Game_Manager.SupportedGameModes.Contains(GameModes.Arena);

        if (inOption == "Tutorial")
            return Game_Manager.SupportedGameModes.Contains(GameModes.Tutorial);

        if (inOption == "Custom")
            return Game_Manager.SupportedGameModes.Contains(GameModes.Custom);

        return true;
    }
    /// <summary>
    /// Recolours children named exactly "Text" (white when active, ButtonOff when not) and "Border"
    /// (ButtonOn or ButtonOff). Those children must have a Text or an Image component respectively.
    /// </summary>
    public void SetButtonActive(Button inButton, bool amActive)
    {
        inButton.interactable = amActive;

        RectTransform[] buttonRects = inButton.GetComponentsInChildren<RectTransform>(true);
        for (int loop = 0; loop < buttonRects.Length; ++loop)
        {
            if (buttonRects[loop].name == "Text")
            {
                if (amActive)
                    buttonRects[loop].GetComponent<Text>().color = Color.white;
                else
                    buttonRects[loop].GetComponent<Text>().color = ButtonOff;
            }

            if (buttonRects[loop].name == "Border")
            {
                if (amActive)
                    buttonRects[loop].GetComponent<Image>().color = ButtonOn;
                else
                    buttonRects[loop].GetComponent<Image>().color = ButtonOff;
            }
        }
    }
}
