/*
 * Builds a pop-up menu from a prefab loaded from Resources, with header texts, a row of standard
 * buttons and an optional scrolling list of selectable rows. NewMenu is the entry point: it
 * instantiates the menu and calls Init, SetDetails, CreateButtons and ClearListButtons in that
 * order, then pushes the previous current menu onto a static stack. A standard button runs a
 * delegate, and a true result closes the menu. List rows toggle selection through the shared
 * lastSelected list, capped by maxListSelections. After each press the buttons re-run their enable
 * checks, and Update handles the opening scale pop and keyboard or joystick input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//	A ui element that builds and displays menu options for the player. Also adds the necessary sound and animation call-backs.

public class UI_MenuButtons : MonoBehaviour
{
    #region DataTypes
    /// <summary>
    /// Describes one standard button before it is built; AddButton copies each field onto a
    /// StandardButton clone.
    /// </summary>
    public struct ButtonInfo // don't store game dependent variables. this class should be reusable.
    {
        public string text;
        public ButtonAction action;
        public ButtonInteractiveCheck enableCheck;
        public bool disabled;

        /// <summary>
        /// inEnabled is stored inverted, so the default true leaves disabled false, and no enable
        /// check is set.
        /// </summary>
        public ButtonInfo(string inText, ButtonAction inAction = null, bool inEnabled = true)
        {
            this.text = inText;
            this.action = inAction;
            this.disabled = !inEnabled;
            this.enableCheck = null;
        }

        public ButtonInfo(string inText, ButtonAction inAction, ButtonInteractiveCheck inEnableCheck, bool inEnabled = true)
        {
            this.text = inText;
            this.action = inAction;
            this.disabled = !inEnabled;
            this.enableCheck = inEnableCheck;
        }
    }

    /// <summary>
    /// A true result makes RunButtonAction close the menu and play the close sound; false keeps it
    /// open and plays the error sound.
    /// </summary>
    public delegate bool ButtonAction();
    /// <summary>
    /// Evaluated each time CheckEnabledStatus runs, so the result can change after other buttons
    /// are pressed.
    /// </summary>
    public delegate bool ButtonInteractiveCheck();

    public enum ButtonStyle { Small, Medium }

    /// <summary>
    /// Added at runtime to the template by SetPrefab_Button, so every clone already carries it with
    /// myText and myUIButton wired.
    /// </summary>
    public class StandardButton : MonoBehaviour
    {
        public Text myText;
        public ButtonAction myAction;
        public ButtonInteractiveCheck myEnableCheck;
        public bool amDisabled;
        public UI_MainMenu_Button myUIButton;

        /// <summary>
        /// Hiding the template keeps the original out of view while its clones are shown; Init
        /// calls this before any AddButton.
        /// </summary>
        public static void SetPrefab_Button(UI_Ref_Storage inPrefab)
        {
            StandardButton myNewBoy = inPrefab.gameObject.AddComponent<StandardButton>();
            myNewBoy.myText = inPrefab.Text[0];
            myNewBoy.myUIButton = inPrefab.GetComponent<UI_MainMenu_Button>();

            inPrefab.gameObject.SetActive(false);
        }

        public void CheckEnabledStatus()
        {
            // Interactable only when not statically disabled and the optional check passes; a null
            // check counts as passing.
            myUIButton.SetInteractable(!amDisabled && (myEnableCheck == null || myEnableCheck()));
        }
    }
    #endregion

    #region ListButtons
    /// <summary>
    /// inToggle is true when the row is selected and false when it is deselected.
    /// </summary>
    public delegate void ListButtonAction(object inTarget, bool inToggle);
    public delegate bool ListButtonInteractiveCheck(object inTarget);

    /// <summary>
    /// Describes one list row; text and textColor are matched index by index to the template's Text
    /// slots, and target is handed back to action and enableCheck.
    /// </summary>
    public struct ListButtonInfo // don't store game dependent variables. this class should be reusable.
    {
        public List<string> text;
        public List<Color> textColor;
        public Color bgColor;
        public List<SpriteInfo> icons;
        public ListButtonAction action;
        public ListButtonInteractiveCheck enableCheck;
        public object target;

        public bool disabled;

        public ButtonStyle style;
        public bool StartSelected;

        /// <summary>
        /// Leaves bgColor clear, which AddListButton treats as keeping the template's button
        /// colours; the single icon is wrapped in a one-element list.
        /// </summary>
        public ListButtonInfo(List<string> inText, List<Color> inTextColor, SpriteInfo inIcon, ListButtonAction inAction, ListButtonInteractiveCheck inEnableCheck = null, object inTarget = null, ButtonStyle inStyle = ButtonStyle.Small, bool inEnabled = true)
        {
            this.text = inText;
            this.textColor = inTextColor;
            bgColor = Color.clear;
            this.icons = new List<SpriteInfo>() { inIcon };
            this.action = inAction;
            this.enableCheck = inEnableCheck;
            this.target = inTarget;
            this.style = inStyle;
            this.disabled = !inEnabled;
            this.StartSelected = false;
        }

        public ListButtonInfo(List<string> inText, List<Color> inTextColor, Color inBGColor, SpriteInfo inIcon, ListButtonAction inAction, ListButtonInteractiveCheck inEnableCheck = null, object inTarget = null, ButtonStyle inStyle = ButtonStyle.Small, bool inEnabled = true)
        {
            this.text = inText;
            this.textColor = inTextColor;
            this.bgColor = inBGColor;
            this.icons = new List<SpriteInfo>() { inIcon };
            this.action = inAction;
            this.enableCheck = inEnableCheck;
            this.target = inTarget;
            this.style = inStyle;
            this.disabled = !inEnabled;
            this.StartSelected = false;
        }
    }

    public struct SpriteInfo
    {
        public Sprite sprite;
        public Color color;

        public SpriteInfo(Sprite inSprite, Color inColor)
        {
            this.sprite = inSprite;
            this.color = inColor;
        }
    }

    /// <summary>
    /// A selectable row whose selection shows as the mySelected image and is recorded in the owning
    /// menu's lastSelected list.
    /// </summary>
    public class ListButton : MonoBehaviour
    {
        public Button myButton;
        public List<Text> myText = new List<Text>();
        public Image mySelected;
        public List<Image> myIcons = new List<Image>();
        public bool amDisabled;
        public UI_MainMenu_Button_List myUIButton;
        public ListButtonAction myAction;
        public ListButtonInteractiveCheck myEnableCheck;
        public object myTarget;
        public UI_MenuButtons myMenu;

        /// <summary>
        /// Expects Images[0] to be the selection marker and Images[1] and Images[2] to be icon
        /// slots, so the template needs at least three images and one button.
        /// </summary>
        public static void SetPrefab_ListButton(UI_Ref_Storage inPrefab)
        {
            ListButton myNewBoy = inPrefab.gameObject.AddComponent<ListButton>();

            myNewBoy.myText.AddRange(inPrefab.Text);
            myNewBoy.mySelected = inPrefab.Images[0];
            myNewBoy.myIcons.Add(inPrefab.Images[1]);
            myNewBoy.myIcons.Add(inPrefab.Images[2]);
            myNewBoy.myUIButton = inPrefab.GetComponent<UI_MainMenu_Button_List>();
            myNewBoy.myButton = inPrefab.Buttons[0];

            inPrefab.gameObject.SetActive(false);
        }

        public bool ToggleSelected()
        {
            // Whether the marker image is visible is the selection state.
            return mySelected.enabled ? DeselectMe() : SelectMe();
        }

        public bool SelectMe()
        {
            // With a cap of 1, picking a new row first deselects the old one, so selections swap.
            // With a larger cap, selection is refused and false returned once the list is full,
            // and a cap of 0 or less means no limit. Example: with a cap of 3 and three rows
            // selected, a fourth returns false without running its action.
            if (myMenu.maxListSelections == 1 && myMenu.lastSelected.Count == 1)
            {
                myMenu.lastSelected[0].DeselectMe();
            }
            else if (myMenu.maxListSelections > 0 && myMenu.lastSelected.Count >= myMenu.maxListSelections) { return false; }

            mySelected.enabled = true;
            myMenu.lastSelected.Add(this);

            // myAction is called without a null check, so a row needs an action before it can be
            // selected.
            myAction(myTarget, true);
            return true;
        }

        public bool DeselectMe()
        {
            mySelected.enabled = false;
            myMenu.lastSelected.Remove(this);

            myAction(myTarget, false);
            return true;
        }

        public void CheckEnabledStatus()
        {
            // Because the last || binds loosest, a selected row stays interactable even if it is
            // disabled or fails its check, so it can still be deselected.
            myUIButton.SetInteractable(!amDisabled && (myEnableCheck == null || myEnableCheck(myTarget)) || myMenu.lastSelected.Contains(this));
        }
    }
    #endregion

    /// <summary>
    /// currentMenu is the top open menu; menuStack holds the menus below it, with the most recently
    /// covered one at index 0.
    /// </summary>
    public static UI_MenuButtons currentMenu;
    public static List<UI_MenuButtons> menuStack = new List<UI_MenuButtons>();
    public UI_Ref_Storage prefabButton;
    public UI_Ref_Storage prefabListButton_Small, prefabListButton_Med;
    public RectTransform coreContainer;
    public GameObject ListArea;
    public Text listButtonSelectCount;
    public Button buttonClose;

    /// <summary>
    /// Header text components, filled in order by SetDetails.
    /// </summary>
    public List<Text> textObjects = new List<Text>(2);

    protected List<StandardButton> myButtons = new List<StandardButton>();
    protected List<ListButton> myListButtons = new List<ListButton>();
    protected bool disablePrevMenu;

    /// <summary>
    /// Passed with 8 to PriteVan.RealTimerFrameNotReached, which gates both the opening scale
    /// animation in Update and clicks in PressButton.
    /// </summary>
    public float myFrame_Born = -1;
    /// <summary>
    /// x is the minimum and y the maximum preferred height of the list area; Modify_Height changes
    /// y.
    /// </summary>
    Vector2 MinMaxHeight = new Vector2(45, 400);

    private Vector3 startScale;
    StandardButton currentButton_Standard;
    ListButton currentButton_List;

    /// <summary>
    /// Selection cap read by ListButton.SelectMe: 1 swaps, and 0 or less is unlimited.
    /// AddFeature_List sets it.
    /// </summary>
    protected int maxListSelections;
    /// <summary>
    /// ClearListButtons, which NewMenu calls, replaces this with a fresh list, so it exists before
    /// any row is selected.
    /// </summary>
    protected List<ListButton> lastSelected;

    private bool UseMaxHeight;

    public List<ListButton> GetListButtons() { return myListButtons; }

    // Use this for initialization
    void Start()
    {
        // Records the authored scale so Update can return to it after the pop.
        startScale = transform.localScale;
        // With joystick input, focus goes to the last standard button; otherwise focus is cleared.
        if (EventSystem.current)
            EventSystem.current.SetSelectedGameObject(Joystick_Manager.Player1UseJoystick && myButtons.Count > 0 ? myButtons[myButtons.Count - 1].gameObject : null);
    }

    // Update is called once per frame
    void Update()
    {
        // While the gate holds, the menu eases toward 110% scale. Afterwards it eases back and
        // snaps to startScale once x is within 0.01.
        if (PriteVan.RealTimerFrameNotReached(myFrame_Born, 8))
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * 1.1f, Game_Manager.timeReal * 0.05f);
        }
        else if (transform.localScale.x - startScale.x > 0.01f)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, startScale, Game_Manager.timeReal * 0.01f);
        }
        else
        {
            transform.localScale = startScale;
        }

        // Only one input is handled per frame, checked in this order.
        if (UI_Keystrokes.ReserveButton_MenuSubmit())
        {
            // Submit falls back to the first button when none is focused; a menu without
            // buttons ignores it.
            if (UI_Menu.ButtonIsSelected(currentButton_Standard) || myButtons.Count > 0)
                RunButtonAction(UI_Menu.ButtonIsSelected(currentButton_Standard) ? currentButton_Standard : myButtons[0]);
        }
        else if (UI_Keystrokes.ReserveButton_MenuCancel())
        {
            // Cancel closes the menu only when the close button is showing; otherwise it runs the
            // last standard button as if it were pressed.
            if (buttonClose.gameObject.activeSelf) CloseMenu();
            else if (myButtons.Count > 0) RunButtonAction(myButtons[myButtons.Count - 1]);
        }
        else if (UI_Keystrokes.PressMenuButton_Left(true))
        {
            // Left and right move focus across standard buttons; up and down move it across list
            // rows.
            UI_Menu.JoystickSelect<StandardButton>(-1, myButtons, ref currentButton_Standard);
        }
        else if (UI_Keystrokes.PressMenuButton_Right(true))
        {
            UI_Menu.JoystickSelect<StandardButton>(1, myButtons, ref currentButton_Standard);
        }
        else if (UI_Keystrokes.PressMenuButton_Up(true))
        {
            UI_Menu.JoystickSelect<ListButton>(-1, myListButtons, ref currentButton_List);
        }
        else if (UI_Keystrokes.PressMenuButton_Down(true))
        {
            UI_Menu.JoystickSelect<ListButton>(1, myListButtons, ref currentButton_List);
        }
    }

    /// <summary>
    /// inText needs at least one entry because its first string names the object. Example: opening
    /// B while A is current moves A to menuStack[0] and hides it when deactivatePrev is true. The
    /// open sound plays only when no menu was current.
    /// </summary>
    public static UI_MenuButtons NewMenu(List<string> inText, List<Color> inColor = null, List<ButtonInfo> inButtons = null, bool pauseGame = true, bool deactivatePrev = true)
    {
        UI_MenuButtons NewBoy = (Instantiate(Resources.Load("UI/UI_MenuButtons")) as GameObject).GetComponent<UI_MenuButtons>();
        NewBoy.name = "Menu_" + inText[0];

        // Must run before CreateButtons, because AddButton clones prefabButton and reads the
        // StandardButton added here.
        NewBoy.Init();
        NewBoy.SetDetails(inText, inColor);
        NewBoy.CreateButtons(inButtons);
        // Also creates lastSelected, which SelectMe and AdjustListSelectCountText read.
        NewBoy.ClearListButtons();
        NewBoy.disablePrevMenu = deactivatePrev;

        if (currentMenu)
        {
            menuStack.Insert(0, currentMenu);
            if (NewBoy.disablePrevMenu) { currentMenu.gameObject.SetActive(false); }
        }
        else
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyOpen);

        currentMenu = NewBoy;

        // The pause is keyed on this menu, and CloseMenu unpauses with the same instance.
        if (pauseGame) { Game_Manager.PauseGame(NewBoy); }

        return NewBoy;
    }

    public void Init()
    {
        StandardButton.SetPrefab_Button(prefabButton);
        ListButton.SetPrefab_ListButton(prefabListButton_Small);
        ListButton.SetPrefab_ListButton(prefabListButton_Med);
    }

    public void SetDetails(List<string> inText, List<Color> inColor)
    {
        for (int i = 0; i < textObjects.Count; i++)
        {
            // Missing entries blank the text instead of keeping the prefab's text; for example,
            // one string with two text objects leaves the second empty.
            textObjects[i].text = inText.Count >= i + 1 ? inText[i] : "";
            textObjects[i].text = TextFormatter.ConvertLineBreaks(textObjects[i].text);

            // Color.magenta means keep the existing colour; a null or short colour list keeps it
            // too.
            textObjects[i].color = inColor != null && inColor.Count >= i + 1 && inColor[i] != Color.magenta ? inColor[i] : textObjects[i].color;
        }

        // The close button starts hidden; AddFeature_CloseButton shows it.
        buttonClose.gameObject.SetActive(false);
    }

    public static void CloseCurrentMenu()
    {
        if (currentMenu)
        {
            currentMenu.CloseMenu();
        }
    }

    public void ClickX()
    {
        CloseMenu();
    }

    /// <summary>
    /// Returns true so it can serve as the default ButtonAction.
    /// </summary>
    public bool CloseMenu()
    {
        menuStack.Remove(this);
        // Prunes entries whose objects were already destroyed, so the menu revealed below is still
        // live.
        menuStack.RemoveAll(o => o == null || o.gameObject == null);

        // Only the current menu pops the stack; closing a lower menu just removes it. Example:
        // with C current and the stack [B, A], closing C makes B current and leaves [A].
        if (currentMenu == this)
        {
            currentMenu = null;
            if (menuStack.Count > 0)
            {
                currentMenu = menuStack[0];
                menuStack.RemoveAt(0);

                // Uses the closing menu's own disablePrevMenu, the flag that decided whether it
                // hid the menu below when it opened.
                if (disablePrevMenu) { currentMenu.gameObject.SetActive(true); }
            }
        }

        Game_Manager.UnpauseGame(this);
        Destroy(gameObject);

        return true;
    }

    public void CreateButtons(List<ButtonInfo> inButtons)
    {
        // A null list yields no buttons, while an empty list yields one disabled "Yup" button
        // whose action defaults to CloseMenu.
        if (inButtons == null)
            inButtons = new List<ButtonInfo>();
        else if (inButtons.Count == 0)
            inButtons = new List<ButtonInfo> { new ButtonInfo("Yup", null, false) };

        foreach (ButtonInfo bi in inButtons)
        {
            AddButton(bi);
        }

        prefabButton.gameObject.SetActive(false);
    }

    public void AddButton(ButtonInfo inInfo)
    {
        StandardButton NewButton = Instantiate(prefabButton.gameObject).GetComponent<StandardButton>();
        UI_Ref_Storage.MatchNewToOriginal(NewButton.transform, prefabButton.transform);

        // The name suffix is the button's index in myButtons.
        NewButton.name = "Button" + myButtons.Count;
        NewButton.myText.text = inInfo.text;
        // A button given no action simply closes the menu.
        NewButton.myAction = inInfo.action != null ? inInfo.action : CloseMenu;
        NewButton.myEnableCheck = inInfo.enableCheck;
        NewButton.amDisabled = inInfo.disabled;
        NewButton.CheckEnabledStatus();

        myButtons.Add(NewButton);
    }

    public void PressButton(UI_Ref_Storage thisButton)
    {
        // Clicks that arrive while the opening gate holds are dropped.
        if (PriteVan.RealTimerFrameNotReached(myFrame_Born, 8)) return;

        RunButtonAction(thisButton.GetComponent<StandardButton>());
    }

    public void RunButtonAction(StandardButton inButton)
    {
        // The action runs before enable states are refreshed, so the checks see its effects.
        bool success = inButton.myAction();
        CheckButtonEnabledStatus();

        if (success)
        {
            CloseMenu();
        }

        UI_ButtonEvents.MenuSound(success ? Audio_Manager.ButtonSounds.Close : Audio_Manager.ButtonSounds.SquadError);
    }

    public void CheckButtonEnabledStatus()
    {
        foreach (StandardButton sb in myButtons)
        {
            sb.CheckEnabledStatus();
        }
    }

    /// <summary>
    /// After a toggle, the count text and both kinds of buttons are refreshed, since standard
    /// checks may depend on what is selected. Clearing the EventSystem selection takes focus off
    /// the clicked row.
    /// </summary>
    public void PressListButton(UI_Ref_Storage thisButton)
    {
        if (thisButton.GetComponent<ListButton>().ToggleSelected())
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Icon);
        else
        {
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Icon);
        }

        AdjustListSelectCountText();
        CheckButtonEnabledStatus();
        CheckListButtonEnabledStatus();

        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Replaces any existing rows; selectMax defaults to a single choice with swap behaviour.
    /// </summary>
    public void AddFeature_List(List<ListButtonInfo> inButtons, int selectMax = 1)
    {
        ClearListButtons();

        foreach (ListButtonInfo bi in inButtons)
        {
            AddListButton(bi);
        }

        maxListSelections = selectMax;
        ListArea.SetActive(true);
        AdjustListUI();
    }

    public void AdjustListUI()
    {
        HorizontalOrVerticalLayoutGroup loot = ListArea.GetComponent<HorizontalOrVerticalLayoutGroup>();
        // Height is vertical padding, plus each row's preferred height, plus spacing times (rows +
        // 1). Example: padding 5+5, three 30-unit rows and spacing 4 give 10+90+16 = 116, which is
        // then clamped into [45, 400].
        float targetHeight = loot.padding.top + loot.padding.bottom;

        foreach (ListButton lb in myListButtons)
        {
            targetHeight += lb.GetComponent<LayoutElement>().preferredHeight;
        }

        // The spacing is read from the layout group on the small template's parent.
        targetHeight += prefabListButton_Small.transform.parent.GetComponent<VerticalLayoutGroup>().spacing * (myListButtons.Count + 1);

        // UseMaxHeight pins the area to the maximum regardless of content.
        ListArea.GetComponent<LayoutElement>().preferredHeight = UseMaxHeight ? MinMaxHeight.y : Mathf.Clamp(targetHeight, MinMaxHeight.x, MinMaxHeight.y);

        ScrollRect myScroll = ListArea.GetComponentInChildren<ScrollRect>(true);

        // The scrollbar is usable and shows its handle only when content exceeds the maximum.
        // Steps are one per 25 units, rounded up, so 116 gives 5.
        myScroll.verticalScrollbar.interactable = targetHeight > MinMaxHeight.y;
        myScroll.verticalScrollbar.handleRect.gameObject.SetActive(myScroll.verticalScrollbar.interactable);
        myScroll.verticalScrollbar.numberOfSteps = Mathf.CeilToInt(targetHeight / 25);

        AdjustListSelectCountText();
    }

    public void AdjustListSelectCountText()
    {
        // Blank for single-choice lists; otherwise it reads, for example, "2 Selected".
        listButtonSelectCount.text = maxListSelections == 1 ? "" : lastSelected.Count + " Selected";
    }

    public void AddListButton(ListButtonInfo inInfo)
    {
        // ButtonStyle.Small picks the small template; any other style picks the medium one.
        ListButton NewButton = Instantiate(inInfo.style == ButtonStyle.Small ? prefabListButton_Small.gameObject : prefabListButton_Med.gameObject).GetComponent<ListButton>();
        UI_Ref_Storage.MatchNewToOriginal(NewButton.transform, prefabListButton_Small.transform);

        for (int i = 0; i < NewButton.myText.Count; i++)
        {
            // Skips empty slots in the template's Text list.
            if (!NewButton.myText[i]) continue;

            // When a row has fewer strings than slots, the extra slots are blanked.
            if (inInfo.text.Count <= i)
                NewButton.myText[i].text = "";
            else
            {
                NewButton.myText[i].text = inInfo.text[i];

                if (inInfo.textColor != null && inInfo.textColor.Count > i)
                {
                    NewButton.myText[i].color = inInfo.textColor[i] == Color.magenta ? NewButton.myText[i].color : inInfo.textColor[i];
                }

                // A non-clear background tints the button. Normal is bgColor moved 40% toward a
                // dark grey, highlighted and pressed are 15% toward white, and selected is the
                // colour itself.
                if (inInfo.bgColor != Color.clear)
                {
                    ColorBlock blockCol = NewButton.myButton.colors;
                    blockCol.normalColor = Color.Lerp(inInfo.bgColor, Color.black + Color.gray / 2, 0.4f);
                    blockCol.highlightedColor = Color.Lerp(inInfo.bgColor, Color.white, 0.15f);
                    blockCol.pressedColor = blockCol.highlightedColor;
                    blockCol.selectedColor = inInfo.bgColor;
                    NewButton.myButton.colors = blockCol;
                }
            }
        }

        for (int i = 0; i < NewButton.myIcons.Count; i++)
        {
            if (!NewButton.myIcons[i]) continue;

            // Icon slots beyond the supplied icons are hidden.
            if (inInfo.icons == null || inInfo.icons.Count <= i)
                NewButton.myIcons[i].gameObject.SetActive(false);
            else
            {
                NewButton.myIcons[i].sprite = inInfo.icons[i].sprite;
                NewButton.myIcons[i].color = inInfo.icons[i].color;
            }
        }

        NewButton.myAction = inInfo.action;
        NewButton.myEnableCheck = inInfo.enableCheck;
        NewButton.myTarget = inInfo.target;
        // Must be set before SelectMe, which reads this menu's cap and lastSelected.
        NewButton.myMenu = this;
        NewButton.amDisabled = inInfo.disabled;
        NewButton.CheckEnabledStatus();

        // A starting selection runs the action with true, subject to the current cap.
        if (inInfo.StartSelected) NewButton.SelectMe();

        myListButtons.Add(NewButton);
    }

    public void ClearListButtons()
    {
        while (myListButtons.Count > 0)
        {
            // Slots whose object is already destroyed are still removed from the list.
            if (myListButtons[0]) Destroy(myListButtons[0].gameObject);
            myListButtons.RemoveAt(0);
        }

        // Replacing the list drops old selections without running any deselect action.
        lastSelected = new List<ListButton>();
        ListArea.SetActive(false);
    }

    public void CheckListButtonEnabledStatus()
    {
        foreach (ListButton lb in myListButtons)
        {
            lb.CheckEnabledStatus();
        }
    }

    /// <summary>
    /// Matches the target by reference; the first match wins, and null is returned if none match.
    /// </summary>
    public ListButton ReturnButtonByLinkedObject_List(object inObj)
    {
        for (int i = 0; i < myListButtons.Count; i++)
        {
            if (myListButtons[i].myTarget == inObj) return myListButtons[i];
        }
        return null;
    }

    public void AddFeature_CloseButton(bool amEnabled = true)
    {
        buttonClose.gameObject.SetActive(amEnabled);
    }

    public void Modify_WidthMin(int minimumWidth)
    {
        coreContainer.GetComponent<LayoutElement>().minWidth = minimumWidth;
    }

    /// <summary>
    /// Changing the maximum re-runs the list layout immediately.
    /// </summary>
    public void Modify_Height(int inHeight, bool forceUseMaxHeight = false)
    {
        MinMaxHeight.y = inHeight;
        UseMaxHeight = forceUseMaxHeight;

        AdjustListUI();
    }

    public void Modify_ContainerPos(Vector2 inPos)
    {
        coreContainer.localPosition = inPos;
    }
}
