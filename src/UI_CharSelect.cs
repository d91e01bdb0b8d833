/*
 * Shows a sideways carousel of characters from a camera prefab loaded from Resources, and pauses
 * the game while it is open. One menu is held in the static currentSelect, and opening a new one
 * closes the old one first. Callers pass delegates that decide whether the current entry can be
 * selected, and what select, cancel, format and delete do. Each of these reads
 * allCharacterUI[selected]. The static default handlers load a career, warn about missing mods,
 * and delete careers through a confirmation dialog. Closing unpauses, optionally runs the cancel
 * delegate, and destroys the menu's parent object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UI_CharSelect : MonoBehaviour
{
    #region Variables, Getters, Setters
    /// <summary>
    /// Callback shapes passed into CreateCharSelect. The format callback also receives the menu so
    /// it can write into its text fields.
    /// </summary>
    public delegate bool CanSelectCharacter(Char_Data selectedChar);
    public delegate void OnSelectCharacter(Char_Data selectedChar);
    public delegate void OnCancelSelect();
    public delegate void OnFormatCharacter(Char_Data inDude, UI_CharSelect inSelectMenu);

    /// <summary>
    /// Only one menu exists at a time. The static close, delete and remove methods all act on this
    /// instance and return early when it is null.
    /// </summary>
    public static UI_CharSelect currentSelect;

    public Text ExtraDetailsText, ModsText;
    public UI_MainMenu_Button SelectButton, DeleteButton;

    public UI_Character templateCharacter;
    private List<UI_Character> allCharacterUI;
    private List<Char_Data> allCharacterData;

    public UI_Stats_Character CharacterStats;

    public Light lightSelected, lightBG;


    /// <summary>
    /// When true, cancel and character changes are ignored.
    /// </summary>
    private bool selectLocked = false;
    /// <summary>
    /// Index into allCharacterUI, not into allCharacterData.
    /// </summary>
    private int selected;
    private bool amShowingStats;

    public CanSelectCharacter myCanSelectCharacter;
    public OnSelectCharacter mySelectFunction;
    public OnCancelSelect myCancelSelectFunction;
    public OnFormatCharacter myFormatCharacterFunction;
    public OnSelectCharacter myDeleteFunction;

    /// <summary>
    /// "XXXX" in an entry is replaced with the character's short name by ReturnDeleteButtonText.
    /// </summary>
    private static List<string> allDeleteButtons = new List<string>(new string[]
    {
        "Smoke 'em!",
        "Hell yes!",
        "Sayonara, jackass!",
        "Goodbye, XXXX!",
        "Destroy 'em!",
        "CYA Noob!",
        "YES!",
        "See you in hell!",
        "XXXX sucks!",
        "DO IT",
    });

    #endregion

    #region Init / Setup

    private void Update()
    {
        // The else-if chain handles one action per frame, with cancel first. Steps of ±1 and ±5
        // are clamped in ChangeCharacter.
        if (UI_Keystrokes.ReserveButton_MenuCancel() && !selectLocked)
        {
            CloseCharSelect();
        }
        else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ChangeCharacter(-1);
        }
        else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            ChangeCharacter(+1);
        }
        else if (Input.GetKeyDown(KeyCode.PageUp))
        {
            ChangeCharacter(-5);
        }
        else if (Input.GetKeyDown(KeyCode.PageDown))
        {
            ChangeCharacter(+5);
        }
    }

    private void Awake()
    {

    }


    public static UI_CharSelect CreateCharSelect(List<Char_Data> inCharData, int inSelected, string inSelectText, 
        CanSelectCharacter inCanSelectFunction, OnSelectCharacter inSelectFunction, 
        OnCancelSelect inCancelFunction, OnFormatCharacter inFormatCharacterFunction, OnSelectCharacter inDeleteFunction = null,
        bool showStats = true, bool showBrokenCharacters = false)
    {
        // Closing the old menu here runs its cancel delegate.
        if (currentSelect)
        {
            CloseCharSelect();
        }

        GameObject cam = (GameObject)Instantiate(Resources.Load("Cameras/Camera_CharSelect"));
        currentSelect = cam.GetComponentInChildren<UI_CharSelect>();
        // The menu itself is the pause key; CloseCharSelect unpauses with the same object.
        Game_Manager.PauseGame(currentSelect);
        currentSelect.Init(inCharData, inSelected, inSelectText, inCanSelectFunction, inSelectFunction, inCancelFunction, inFormatCharacterFunction, inDeleteFunction, showStats, showBrokenCharacters);
        // If Init built no character UI it has already closed the menu, so this returns null.
        return currentSelect;
    }

    #endregion

    #region Event Based Functions
    /// <summary>
    /// Does nothing when the entry has no career, failed to format, or a transition is starting.
    /// Each name in ActiveMods that has no loaded mod by that name counts as missing. Example:
    /// ActiveMods ["A","B"] with only A loaded gives 1, a dialog titled "Mod Missing", and no load
    /// until "Yes" is chosen.
    /// </summary>
    public static void DefaultCharacterSelectMethod(Char_Data inChar)
    {
        if (inChar.myCareer == null || inChar.formatFailed || Transitions_Main.ReturnTransitionStarting())
        {
            return;
        }
        
        // Clears any character held over from an earlier unanswered dialog.
        rememberCharacter = null;
        if (inChar.myCareer.ActiveMods != null && inChar.myCareer.ActiveMods.Count > 0)
        {
            List<ModItem> modItems = Mod_Manager.ReturnAllMods(false);
            int missingMods = 0;
            foreach (string modName in inChar.myCareer.ActiveMods)
            {
                if (modItems.Find((o) => {return o.Name == modName;}) == null)
                {
                    missingMods++;
                }
            }
            if (missingMods > 0)
            {
                string modString = "This career was last saved while using mods that are currently disabled or missing.\n\n<color=#FF3333>Continuing without enabling those mods may result in errors.</color>"
                    + "\n\n<i>Play anyway?</i>";

                UI_MenuButtons.NewMenu(new List<string>(new string[] { $"Mod{ (missingMods == 1 ? "" : "s") } Missing", modString }),
                    null, new List<UI_MenuButtons.ButtonInfo>(new UI_MenuButtons.ButtonInfo[]
                    {
                        new UI_MenuButtons.ButtonInfo("Yes", CharacterSelected_ModIgnore, null, true),
                        new UI_MenuButtons.ButtonInfo("Cancel", null, null, true)
                    }), true, false).Modify_WidthMin(950);

                // The dialog's Yes callback takes no arguments, so the character waits here for
                // CharacterSelected_ModIgnore.
                rememberCharacter = inChar;
                return;
            }
        }
        CharacterSelected(inChar);
    }

    private static Char_Data rememberCharacter { get; set; }
    private static bool CharacterSelected_ModIgnore()
    {
        CharacterSelected(rememberCharacter);
        return true;
    }
    /// <summary>
    /// Records the career as last played, converts it from storage, makes it the active career, and
    /// resets difficulty to the mode's default, all before starting the transition into it.
    /// </summary>
    private static void CharacterSelected(Char_Data inChar)
    {
        rememberCharacter = null;
        Debug.Log($"<color=yellow>Selected: </color>{inChar.myCareer.uniqueID}");
        Saves_Manager.Save_PlayerLog(inChar.myCareer.careerGameMode, inChar.myCareer.uniqueID);
        Career_Data.ConvertFromStorage(inChar.myCareer, true);
        Game_Manager.SelectCareer(inChar.myCareer);
        Stage_Manager.SetDifficulty(Stage_Manager.ReturnDefaultDifficulty(inChar.myCareer.careerGameMode));

        Game_Manager.GameTransitions.ReturnToSavedStartScene(inChar.myCareer, true);
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Restart);
        Music_Manager.StopAllTracks();
    }

    /// <summary>
    /// Instance wrapper so a UI event can close the menu and run the cancel delegate.
    /// </summary>
    public void Event_CloseCharSelect()
    {
        CloseCharSelect();
    }
    public static void CloseCharSelect()
    {
        CloseCharSelect(true);
    }
    /// <summary>
    /// Unpauses before the cancel delegate runs. Clearing currentSelect afterwards makes a second
    /// call return at once.
    /// </summary>
    public static void CloseCharSelect(bool runCancelFunction)
    {
        if (!currentSelect)
        {
            return;
        }
        Game_Manager.UnpauseGame(currentSelect);
        if(runCancelFunction)
        {
            currentSelect.myCancelSelectFunction?.Invoke();
        }
        // Destroys the menu's parent object, not just this component.
        Destroy(currentSelect.transform.parent.gameObject);
        currentSelect = null;
    }
    #endregion

    //Init
    public void Init(List<Char_Data> inCharData, int inSelected, string inSelectText,
        CanSelectCharacter inCanSelectFunction, OnSelectCharacter inSelectFunction,
        OnCancelSelect inCancelFunction, OnFormatCharacter inFormatCharacterFunction, OnSelectCharacter inDeleteFunction,
        bool showStats, bool showBrokenCharacters)
    {
        allCharacterData = inCharData;
        myCanSelectCharacter = inCanSelectFunction;
        mySelectFunction = inSelectFunction;
        myCancelSelectFunction = inCancelFunction;
        myFormatCharacterFunction = inFormatCharacterFunction;
        myDeleteFunction = inDeleteFunction;
        // The delete button appears only when a delete delegate is given.
        DeleteButton.gameObject.SetActive(myDeleteFunction != null);

        amShowingStats = showStats;
        CharacterStats.gameObject.SetActive(amShowingStats);

        // Both the on and off labels of the select button get the caller's text.
        SelectButton.myLabel.text = SelectButton.myOffLabel.text = inSelectText;
        ExtraDetailsText.text = "";
        ModsText.text = "";

        allCharacterUI = new List<UI_Character>();
        UI_Character newChar = null;
        // Null entries get no UI. If any entry is skipped, or a broken one is destroyed,
        // allCharacterUI and allCharacterData stop lining up by index. Select, delete and display
        // all read allCharacterUI[selected].
        for (int c = 0; c < allCharacterData.Count; c++)
        {
            if (allCharacterData[c] != null)
            {
                try
                {
                    newChar = Instantiate(templateCharacter);
                    newChar.transform.SetParent(transform);
                    newChar.transform.localScale = templateCharacter.transform.localScale;
                    newChar.transform.localPosition = templateCharacter.transform.localPosition;

                    // A missing card is thrown so the catch below handles it like any other
                    // creation failure.
                    if (allCharacterData[c].myCard == null)
                    {
                        throw new System.Exception($" << NO CARD >> (Couldn't find <color=white>{ allCharacterData[c].myCardName }</color>)");
                    }
                    newChar.CreateCharacter(allCharacterData[c], false);
                    allCharacterUI.Add(newChar);
                }
                catch (System.Exception e)
                {
                    string nameStr = "NONE";
                    // With showBrokenCharacters the entry stays in the carousel, marked by
                    // FormatFailed. Otherwise it and its dummy clone are destroyed.
                    if (newChar)
                    {
                        allCharacterUI.Remove(newChar);
                        if (!showBrokenCharacters)
                        {
                            if (newChar.myDummyClone)
                            {
                                Destroy(newChar.myDummyClone.gameObject);
                            }

                            Destroy(newChar.gameObject);
                        }
                        else
                        {
                            newChar.FormatFailed(allCharacterData[c]);
                            allCharacterUI.Add(newChar);
                        }
                        nameStr = newChar.myData.myName;
                    }
                    Debug.LogWarning($"<color=red>[CHAR SELECT FAIL] </color> Failed to create character [{ nameStr }]\n{ e }");
                }
            }
        }
        // Nothing to show: close without running the cancel delegate.
        if (allCharacterUI.Count == 0)
        {
            CloseCharSelect(false);
            return;
        }
        // inSelected is not clamped, so it must be a valid index into allCharacterUI or the reads
        // in UpdateCharacters throw.
        selected = inSelected;
        UpdateCharacters();
        // Hidden only after every clone has copied its scale and position. Its localPosition stays
        // the anchor for slide targets.
        templateCharacter.gameObject.SetActive(false);
    }
    public void UpdateCharacters()
    {
        UI_Character newChar;
        UI_Character_Slider newSlider;

        for (int i = 0; i < allCharacterUI.Count; i++)
        {
            newChar = allCharacterUI[i];
            // Only entries within 4 slots of the selection stay active.
            newChar.gameObject.SetActive(Mathf.Abs(i - selected) <= 4);
            newSlider = newChar.GetComponent<UI_Character_Slider>();
            if (!newSlider)
            {
                // The slider removes itself on arrival, so one is added again whenever positions
                // change.
                newSlider = newChar.gameObject.AddComponent<UI_Character_Slider>();
            }
            newSlider.targetLocation = templateCharacter.transform.localPosition + (Vector3.right * (i - selected) * 350f * 0.5f);
            // Side entries are pulled toward a point 1500 units forward by 0.1 per slot of
            // distance. Example: two slots right starts at +350 x; a factor of 0.2 gives 280 x and
            // 300 z from the template.
            newSlider.targetLocation = Vector3.Lerp(
                newSlider.targetLocation, 
                templateCharacter.transform.localPosition + (Vector3.forward * 3000f * 0.5f), 
                Mathf.Abs(i - selected) * 0.1f);

            if (newChar.myDummyClone)
            {
                // Turns each dummy toward the camera and angles it more the further it sits from
                // the selection.
                newChar.myDummyClone.transform.localRotation = Quaternion.LookRotation(Vector3.back + (Vector3.left * 0.3f) + (Vector3.right * (i - selected) * 0.5f), Vector3.up);
                newChar.myDummyClone.myAnimator.SetFacingGoal(newChar.myDummyClone.transform.forward);

                if (i == selected)
                {
                    newChar.myDummyClone.Emote_Combat(Vector3.zero);
                    
                }
                else
                {
                    newChar.myDummyClone.myAnimator.SetLayerAnimationFade("Base", 0.1f);
                }
                newChar.SetLightsAll((i == selected) ? lightSelected : lightBG);
            }
            newChar.ShowText(i == selected);
        }
        // The format callback runs before the select check so the text matches the entry being
        // judged. A null check delegate leaves Select enabled.
        myFormatCharacterFunction?.Invoke(allCharacterUI[selected].myData, this);
        
        SelectButton.SetInteractable(myCanSelectCharacter == null || myCanSelectCharacter(allCharacterUI[selected].myData));
        if (amShowingStats)
        {
            CharacterStats.InitNewChar(allCharacterUI[selected].myData);
        }
    }

    /// <summary>
    /// Both texts are cleared first so a career-less entry does not keep the previous entry's
    /// details.
    /// </summary>
    public static void Format_CareerCharacters(Char_Data inDude, UI_CharSelect inSelectMenu)
    {
        inSelectMenu.ExtraDetailsText.text = "";
        inSelectMenu.ModsText.text = "";
        if (inDude.myCareer == null)
        {
            return;
        }
        
        inSelectMenu.ExtraDetailsText.text = $"<color=white>{inDude.myCareer.record_LastStage}</color>" +
            $"\n<size=30>Last Played:</size> <size=30><color=#AAAAAA>{inDude.myCareer.record_LastPlayed}</color></size>";

        if (inDude.myCareer.ActiveMods != null && inDude.myCareer.ActiveMods.Count > 0)
        {
            List<string> modNames = inDude.myCareer.ActiveMods;
            List<ModItem> loadedMods = Mod_Manager.ReturnAllMods(false);

            string modString = "";
            for (int i = 0; i < modNames.Count; i++)
            {
                // Loaded mods are listed in grey and missing ones in red, separated by commas with
                // none after the last.
                modString += $"{(loadedMods.Find((o) => { return o.Name == modNames[i];  }) != null ? "<color=#AAAAAA>" : "<color=red>")}{modNames[i]}</color>" + ((i == modNames.Count - 1) ? "" : ", ");
            }
            inSelectMenu.ModsText.text = "<size=30>Mods:</size> <size=25>" + modString + "</size>";
            if (inDude.myCareer.GetCampaign(out StatCard_CustomCampaign campaign))
            {
                // The campaign line goes above the mod list, and only when the career has mods.
                inSelectMenu.ModsText.text = "<size=30>Campaign:</size> <size=25><color=#AAAAAA>" + campaign.ShortName + "</color></size>\n" + inSelectMenu.ModsText.text;
            }
        }
        else if (inDude.formatFailed)
        {
            inSelectMenu.ModsText.text = "<size=30>LOAD ERROR: </size> <size=25> Data missing!</size>";
        }
    }

    public void ChangeCharacter(int inChange)
    {
        if (selectLocked)
        {
            return;
        }
        int oldSelected = selected;
        // Example: selected 2 of 4 entries with +5 clamps to 3. Redrawing happens only when the
        // index moves, but the sound plays even at an end.
        selected = Mathf.Clamp(selected + inChange, 0, allCharacterUI.Count - 1);
        if (oldSelected != selected)
        {
            UpdateCharacters();
        }
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Icon);
    }
    public void SelectCharacter()
    {
        mySelectFunction(allCharacterUI[selected].myData);
    }
    public void DeleteCharacter()
    {
        myDeleteFunction(allCharacterUI[selected].myData);
    }
    public static void DeleteCharacter_Default(Char_Data inDude)
    {
        List<string> txtEntries = new List<string>();
        txtEntries.Add($"Delete { (inDude.myCareer.careerGameMode == GameModes.Arena ? "Character" : "Career") }");
        txtEntries.Add("<i>Are you sure?</i>\n\nThis career will be gone forever.");
        // "Yes" runs DeleteSelectedCharacter, which deletes whatever is selected when clicked, not
        // inDude.
        UI_MenuButtons.ButtonInfo infoYes = new UI_MenuButtons.ButtonInfo(ReturnDeleteButtonText(inDude), DeleteSelectedCharacter, true);
        UI_MenuButtons.ButtonInfo infoNo = new UI_MenuButtons.ButtonInfo("Cancel", null, true);
        List<UI_MenuButtons.ButtonInfo> buttons = new List<UI_MenuButtons.ButtonInfo>();
        buttons.Add(infoYes);
        buttons.Add(infoNo);

        UI_MenuButtons.NewMenu(txtEntries, null, buttons, false, false);
    }
    public static string ReturnDeleteButtonText(Char_Data inDude)
    {
        return PriteVan.RandomElement(allDeleteButtons).Replace("XXXX", inDude.ReturnNameShort());
    }
    public static bool DeleteSelectedCharacter()
    {
        if (!currentSelect)
        {
            return true;
        }

        Char_Data charData = currentSelect.allCharacterUI[currentSelect.selected].myData;
        // If the deleted career is the mode's last played one, the log is set to "CLEARED" so it
        // no longer points at it.
        if (Saves_Manager.CheckExists_PlayerLog(charData.myCareer.careerGameMode) && charData.myCareer.uniqueID == Saves_Manager.Load_PlayerLog(charData.myCareer.careerGameMode).lastPlayedCareer)
        {
            Saves_Manager.Save_PlayerLog(charData.myCareer.careerGameMode, "CLEARED");
        }
        Saves_Manager.Delete_Career(charData.myCareer);
        if (UI_TitleMenu.currentMenu)
        {
            UI_TitleMenu.currentMenu.ResetButtons();
        }
        RemoveSelectedCharacter();
        return true;
    }
    public static void RemoveSelectedCharacter()
    {
        if (!currentSelect)
        {
            return;
        }
        // Emptying the carousel closes the menu and runs its cancel delegate.
        currentSelect.RemoveCharacter(currentSelect.selected);
        if (currentSelect.allCharacterUI.Count == 0)
        {
            CloseCharSelect();
        }
    }
    private void RemoveCharacter(int inSlot)
    {
        UI_Character charUI = currentSelect.allCharacterUI[inSlot];
        // The data entry is removed by reference, so the data list keeps whatever order and gaps
        // it already had.
        allCharacterData.Remove(charUI.myData);
        allCharacterUI.RemoveAt(inSlot);
        Destroy(charUI.gameObject);

        // Selection falls back by one when the last entry is removed. Example: removing slot 2 of
        // 3 leaves selected 1. An empty list gives -1, which is why the redraw below is skipped.
        selected = Mathf.Min(selected, allCharacterUI.Count - 1);

        if (currentSelect.allCharacterUI.Count > 0)
        {
            UpdateCharacters();
        }
    }
    /// <summary>
    /// Stock check for load menus: entries that failed to format cannot be selected.
    /// </summary>
    public static bool CanSelectCharacter_LOAD(Char_Data selectedChar)
    {
        return !selectedChar.formatFailed;
    }
    public class UI_Character_Slider : MonoBehaviour
    {
        public Vector3 targetLocation;
        private void Update()
        {
            // Moves 40% of the remaining distance each frame, then snaps and removes itself once
            // within 0.001.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetLocation, 0.4f);
            if (Vector3.Distance(transform.localPosition, targetLocation) < 0.001f)
            {
                transform.localPosition = targetLocation;
                Destroy(this);
            }
        }
    }
}
