/*
 * Moves game settings between the saved options record (Game_Manager.gameOptions), the live audio,
 * graphics and input systems, and the main menu's options panel. LoadOptions reads the saved
 * record and pushes it into the managers and QualitySettings. SetOptionsDefaultValues copies the
 * record into the panel's widgets. SaveOptions rebuilds the record from the live managers and
 * writes it out. Key bindings live in individual static fields and travel to and from saves as one
 * flat 22-entry list whose slot order is fixed by FormatListToCurrentBindings and
 * TakeKeybindingsFromList. DefineDefaultKeys must run before TakeKeybindingsFromList, whose
 * fallback indexes DefaultKeys and fails while that list is still empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public static class UI_Options
{
    //Boolean used to control for errant update loops
    public static bool valueChangeLockout = false;
    //Input Bindings
    public static KeyCode[] keys_Attack = new KeyCode[] { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 };
    /// <summary>
    /// Move keys are stored in W, S, A, D order, so index 0 to 3 here becomes slot 3 to 6 of the
    /// flat bindings list.
    /// </summary>
    public static KeyCode[] keys_Move = new KeyCode[] { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D };
    /// <summary>
    /// Each single key from here down takes the next list slot in declaration order, from key_Heavy
    /// at slot 7 to key_Menu_Skills at slot 21.
    /// </summary>
    public static KeyCode key_Heavy = KeyCode.LeftShift;
    public static KeyCode key_Grenade = KeyCode.G;
    public static KeyCode key_Dodge = KeyCode.Space;
    public static KeyCode key_Reload = KeyCode.X;
    public static KeyCode key_Use = KeyCode.E;
    public static KeyCode key_Pickup = KeyCode.Q;
    public static KeyCode key_Drop = KeyCode.R;
    public static KeyCode key_Swap = KeyCode.Tab;
    public static KeyCode key_Cover = KeyCode.C;
    public static KeyCode key_Flashlight = KeyCode.F;
    public static KeyCode key_Autowalk = KeyCode.CapsLock;
    public static KeyCode key_Squad = KeyCode.LeftControl;
    public static KeyCode key_Menu_Inventory = KeyCode.I;
    public static KeyCode key_Menu_Stats = KeyCode.P;
    public static KeyCode key_Menu_Skills = KeyCode.O;
    /// <summary>
    /// Starts empty and is filled only by DefineDefaultKeys; once filled, its Count of 22 is the
    /// length a loaded bindings list must have to be accepted.
    /// </summary>
    public static List<KeyCode> DefaultKeys = new List<KeyCode>();

    ////// BINDING KEYS \\\\\\
    //Takes the current key binds and adds them to the menu list in Main Menu
    public static void DefineDefaultKeys()
    {
        // Captures whatever the fields hold at call time, so calling it before any loaded bindings
        // replace them keeps the initializer values as the fallback set.
        FormatListToCurrentBindings(ref DefaultKeys);
    }

    /// <summary>
    /// If registring a List of the defined KeyBinds now.
    /// </summary>
    /// <param name="inKeyList"></param>
    public static void FormatListToCurrentBindings(ref List<KeyCode> inKeyList)
    {
        //If the key list DNE, create an empty one for the remaining logic to use.
        if (inKeyList == null)
        {
            // Because the list is passed by ref, the new list reaches the caller's variable, so a
            // null Inputs_Keybindings in the saved options ends up holding a real list.
            inKeyList = new List<KeyCode>();
        }
        else
        {
            // Clearing reuses the caller's instance; without it the 22 new entries would be
            // appended after the old ones and the count would no longer match DefaultKeys.
            inKeyList.Clear();
        }
        //Pass the key data to the variable list
        inKeyList.Add(keys_Attack[0]);
        inKeyList.Add(keys_Attack[1]);
        inKeyList.Add(keys_Attack[2]);
        inKeyList.Add(keys_Move[0]);
        inKeyList.Add(keys_Move[1]);
        inKeyList.Add(keys_Move[2]);
        inKeyList.Add(keys_Move[3]);
        inKeyList.Add(key_Heavy);
        inKeyList.Add(key_Grenade);
        inKeyList.Add(key_Dodge);
        inKeyList.Add(key_Reload);
        inKeyList.Add(key_Use);
        inKeyList.Add(key_Pickup);
        inKeyList.Add(key_Drop);
        inKeyList.Add(key_Swap);
        inKeyList.Add(key_Cover);
        inKeyList.Add(key_Flashlight);
        inKeyList.Add(key_Autowalk);
        inKeyList.Add(key_Squad);
        inKeyList.Add(key_Menu_Inventory);
        inKeyList.Add(key_Menu_Stats);
        inKeyList.Add(key_Menu_Skills);
    }

    //Takes from the list of keys to define the key controls.
    public static void TakeKeybindingsFromList(List<KeyCode> inKeys)
    {
        //If the list of format doesn't align, use the defaults.
        inKeys = (inKeys != null && inKeys.Count == DefaultKeys.Count) ? inKeys : DefaultKeys;
        // A list of any other length, such as a 20-entry list, is ignored entirely in favour of
        // DefaultKeys, so bindings are never half-applied; fresh arrays are built rather than
        // written into the old ones.
        keys_Attack = new KeyCode[] { inKeys[0], inKeys[1], inKeys[2] };
        keys_Move = new KeyCode[] { inKeys[3], inKeys[4], inKeys[5], inKeys[6] };
        key_Heavy = inKeys[7];
        key_Grenade = inKeys[8];
        key_Dodge = inKeys[9];
        key_Reload = inKeys[10];
        key_Use = inKeys[11];
        key_Pickup = inKeys[12];
        key_Drop = inKeys[13];
        key_Swap = inKeys[14];
        key_Cover = inKeys[15];
        key_Flashlight = inKeys[16];
        key_Autowalk = inKeys[17];
        key_Squad = inKeys[18];
        key_Menu_Inventory = inKeys[19];
        key_Menu_Stats = inKeys[20];
        key_Menu_Skills = inKeys[21];
    }

    ////// MAIN MENU \\\\\\
    //Set the values of the Main Menu's options panel to the values of the options file
    /// <summary>
    /// Sets the default values in the Options panel from ensuing valid Game_Manager.gameOptions
    /// </summary>
    /// <param name="inPanel"></param>
    public static void SetOptionsDefaultValues(UI_MainMenu_Panel_Options inPanel)
    {
        // Assigning value or isOn on Unity UI widgets fires their change events, and this flag
        // stays raised until the last line so listeners can tell these programmatic writes apart
        // from user input.
        valueChangeLockout = true;
        //Audio
        inPanel.Slider_MasterVol.value = Game_Manager.gameOptions.Audio_Vol_Master * 100;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_MasterVol, 1);
        inPanel.Slider_SFX.value = Game_Manager.gameOptions.Audio_Vol_SFX * 100;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_SFX, 1);
        inPanel.Slider_Music.value = Game_Manager.gameOptions.Audio_Vol_Music * 100;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Music, 1);
        inPanel.Slider_Ambience.value = Game_Manager.gameOptions.Audio_Vol_Ambient * 100;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Ambience, 1);
        // The voices slider is also scaled by GlobalVolMod_Voices, so a stored 0.5 with a modifier
        // of 2 would show as 100.
        inPanel.Slider_Voices.value = Game_Manager.gameOptions.Audio_Vol_Voices * (100 * Audio_Manager.GlobalVolMod_Voices);
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Voices, 1);
        inPanel.Toggle_MuteAll.isOn = Game_Manager.gameOptions.Audio_MuteAll;
        inPanel.Toggle_SFX.isOn = Game_Manager.gameOptions.Audio_On_SFX;
        inPanel.Toggle_Music.isOn = Game_Manager.gameOptions.Audio_On_Music;
        inPanel.Toggle_Ambience.isOn = Game_Manager.gameOptions.Audio_On_Ambient;
        inPanel.Toggle_Voices.isOn = Game_Manager.gameOptions.Audio_On_Voices;
        //Graphics
        inPanel.Slider_Quality.value = Game_Manager.gameOptions.Graphics_Quality;
        UI_MainMenu_Panel_Options.SetText_Quality(inPanel.Slider_Quality);
        inPanel.Slider_Alias.value = Game_Manager.gameOptions.Graphics_AntiAlias;
        UI_MainMenu_Panel_Options.SetText_Alias(inPanel.Slider_Alias);
        inPanel.Slider_Bodies.value = Game_Manager.gameOptions.Graphics_Bodies;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Bodies, 1);
        inPanel.Slider_Debris.value = Game_Manager.gameOptions.Graphics_Debris;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Debris, 1);
        inPanel.Slider_Holes.value = Game_Manager.gameOptions.Graphics_Holes;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Holes, 1);
        inPanel.Slider_Splats.value = Game_Manager.gameOptions.Graphics_Splats;
        UI_MainMenu_Panel_Options.SetText_Number(inPanel.Slider_Splats, 1);
        inPanel.Toggle_Vsync.isOn = Game_Manager.gameOptions.Graphics_On_VSync;
        inPanel.Toggle_Bloom.isOn = Game_Manager.gameOptions.Graphics_On_Bloom;
        inPanel.Toggle_Grain.isOn = Game_Manager.gameOptions.Graphics_On_Grain;
        inPanel.Toggle_Damage.isOn = Game_Manager.gameOptions.Graphics_On_Damage;
        inPanel.Toggle_Fog.isOn = Game_Manager.gameOptions.Graphics_On_Fog;
        inPanel.Toggle_HitReg.isOn = Game_Manager.gameOptions.UI_HitReg;
        inPanel.Toggle_ShowDamage.isOn = Game_Manager.gameOptions.UI_ShowDamage;
        inPanel.Toggle_Dream.isOn = Game_Manager.gameOptions.Graphics_DisableDreamFilter;
        inPanel.Toggle_Fullscreen.isOn = Game_Manager.gameOptions.Graphics_Fullscreen;
        //Res is slightly different - populate from current screen resolutions
        List<Dropdown.OptionData> resOps = new List<Dropdown.OptionData>();
        // Inserting each entry at the front reverses the order, so dropdown entry d stands for
        // Screen.resolutions[Length - 1 - d].
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            resOps.Insert(0, new Dropdown.OptionData(Screen.resolutions[i].width + " x " + Screen.resolutions[i].height + " @ " + Screen.resolutions[i].refreshRate + "Hz"));
        }
        //Then Fill in dropdown
        inPanel.Dropdown_Res.ClearOptions();
        inPanel.Dropdown_Res.AddOptions(resOps);
        // Converts the saved resolution index into the reversed dropdown order; with 10
        // resolutions, saved index 9 selects entry 0 and saved index 0 selects entry 9.
        inPanel.Dropdown_Res.value = Screen.resolutions.Length - Game_Manager.gameOptions.Graphics_Resolution - 1;

        //Game
        inPanel.Toggle_HitHelper.isOn = Game_Manager.gameOptions.Game_HitHelper_On;
        // The cloud toggle reflects Saves_SteamCloud's live state rather than a field of the
        // options record.
        inPanel.Toggle_CloudSaves.isOn = Saves_SteamCloud.CloudSavesOn;
        // The toggle is usable only when the account has cloud saves enabled and no career is
        // loaded; otherwise it is locked and dimmed.
        SetToggleOffOnLoad(inPanel.Toggle_CloudSaves, Saves_SteamCloud.CloudSavesOn_Account && (Game_Manager.currentCareer == null));
        inPanel.Toggle_Blood.isOn = Game_Manager.gameOptions.Game_Blood_On;
        inPanel.Toggle_Gore.isOn = Game_Manager.gameOptions.Game_Gore_On;
        inPanel.Toggle_Chatter.isOn = Game_Manager.gameOptions.Game_Chatter_On;
        inPanel.Toggle_ZoomIn.isOn = Game_Manager.gameOptions.Effects_MeleeZoom_On;
        inPanel.Toggle_Slowmo.isOn = Game_Manager.gameOptions.Effect_Slowmo_On;
        // This option is an OptionBool, so only Enabled ticks the box and every other value shows
        // as off.
        inPanel.Toggle_Indicators.isOn = (Game_Manager.gameOptions.Effect_Indicators_On == Saves_Manager.GameOptions.OptionBool.Enabled);
        inPanel.Toggle_IndicatorsPlayer.isOn = (Game_Manager.gameOptions.Effect_PlayerIndicators_On == Saves_Manager.GameOptions.OptionBool.Enabled);
        inPanel.Toggle_Hud.isOn = Game_Manager.gameOptions.UI_Hud_Enabled;
        inPanel.Toggle_Tooltip.isOn = Game_Manager.gameOptions.UI_Tooltips_Enabled;
        inPanel.Toggle_Cursor.isOn = Game_Manager.gameOptions.UI_Cursor_AlwaysOn;

        valueChangeLockout = false;
    }

    //Temp Storage for Quality AntiAlias Index for menuing/Load/Save
    private static int storedAntiAliasIndex = 2;
    /// <summary>
    /// Called at Hard Set points to the options - sets widget interactableness dependent on container state
    /// </summary>
    public static void SetToggleOffOnLoad(Toggle inTog, bool amOn)
    {
        // Interactability alone leaves the graphics looking normal, which is why the disabled case
        // below also fades them.
        inTog.interactable = amOn;
        if (!amOn)
        {
            // GetComponentsInChildren includes the toggle itself, so every graphic in it has its
            // alpha halved, 1 becoming 0.5; a second disabled call halves again to 0.25, because
            // nothing here restores it.
            foreach (MaskableGraphic mg in inTog.GetComponentsInChildren<MaskableGraphic>())
            {
                Color trans = mg.color;
                trans.a /= 2;
                mg.color = trans;
            }
        }
    }
    /// <summary>
    /// Gated options at the moment are dependent on current graphics quality settings
    /// If we change graphics quality, make sure to ReApply these settings to ensure they stick.
    /// </summary>
    public static void ReapplyGraphicsQualityDependentSettings(UI_MainMenu_Panel_Options inPanel)
    {
        // Unity quality levels carry their own vSync and anti-aliasing values, so switching levels
        // can overwrite both; they are re-applied from the panel's widgets.
        ApplyVSync(inPanel.Toggle_Vsync.isOn);
        ApplyAntiAlias(inPanel.Slider_Alias.value);
    }
    //Applies the anti-aliasing quality setting
    /// <summary>
    /// Apply new anti-alias setting from values given to us at set menu
    /// </summary>
    /// <param name="inSliderVal"></param>
    public static void ApplyAntiAlias(float inSliderVal)
    {
        // The index is kept because QualitySettings stores the sample count, not the slider
        // position, and SaveOptions needs the position.
        storedAntiAliasIndex = Mathf.FloorToInt(inSliderVal);
        // Maps slider positions 0 to 3 onto 0, 2, 4 and 8 samples, so a value of 2.0 gives index 2
        // and 4x MSAA; values outside 0 to 3 fall outside the table.
        QualitySettings.antiAliasing = (new int[] { 0, 2, 4, 8 })[storedAntiAliasIndex];
    }
    /// <summary>
    /// Turn on or off VSync, if we're given a new state
    /// </summary>
    /// <param name="isOn"></param>
    public static void ApplyVSync(bool isOn)
    {
        // A vSyncCount of 1 waits for every vertical blank, and 0 disables waiting.
        QualitySettings.vSyncCount = (isOn) ? 1 : 0;
    }

    /// <summary>
    /// Takes the options data loaded, and applies setting to internal values
    /// </summary>
    public static void LoadOptions()
    {
        //Load Saves
        Game_Manager.gameOptions = Saves_Manager.Load_GameOptions();

        //Audio
        Audio_Manager.Volume_Master = Game_Manager.gameOptions.Audio_Vol_Master;
        Audio_Manager.Volume_SFX = Game_Manager.gameOptions.Audio_Vol_SFX;
        Audio_Manager.Volume_Voices = Game_Manager.gameOptions.Audio_Vol_Voices;
        // The Music, Ambience and Corpus tracks are looked up by type on every line and their loop
        // volumes set directly.
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).loopVolume = Game_Manager.gameOptions.Audio_Vol_Music;
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Ambience).loopVolume = Game_Manager.gameOptions.Audio_Vol_Ambient;
        // Corpus takes the ambient volume and enabled flag, but SaveOptions reads only the
        // Ambience track back, so Corpus simply follows whatever Ambience holds.
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Corpus).loopVolume = Game_Manager.gameOptions.Audio_Vol_Ambient;

        Audio_Manager.SFX_On = Game_Manager.gameOptions.Audio_On_SFX;
        Audio_Manager.Voices_On = Game_Manager.gameOptions.Audio_On_Voices;
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).amEnabled = Game_Manager.gameOptions.Audio_On_Music;
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Ambience).amEnabled = Game_Manager.gameOptions.Audio_On_Ambient;
        Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Corpus).amEnabled = Game_Manager.gameOptions.Audio_On_Ambient;

        //Graphics
        QualitySettings.SetQualityLevel(Game_Manager.gameOptions.Graphics_Quality);
        // Anti-aliasing here and vSync below are applied after SetQualityLevel, because setting
        // the quality level can reset both.
        ApplyAntiAlias(Game_Manager.gameOptions.Graphics_AntiAlias);
        Decay_Manager.SetCount_Bodies(Game_Manager.gameOptions.Graphics_Bodies);
        Decay_Manager.SetCount_Debris(Game_Manager.gameOptions.Graphics_Debris);
        Decay_Manager.SetCount_Holes(Game_Manager.gameOptions.Graphics_Holes);
        Decay_Manager.SetCount_Splats(Game_Manager.gameOptions.Graphics_Splats);
        ApplyVSync(Game_Manager.gameOptions.Graphics_On_VSync);
        Cam_Main.UseBloomEffects = Game_Manager.gameOptions.Graphics_On_Bloom;
        Cam_Main.UseGrainEffects = Game_Manager.gameOptions.Graphics_On_Grain;
        Cam_UI.UseDamageEffects = Game_Manager.gameOptions.Graphics_On_Damage;
        Cam_Main.UseFog = Game_Manager.gameOptions.Graphics_On_Fog;
        Effect_DreamCam.ResetEnabled();
        //Secure Resolution input - otherwise load a resolution value
        int res = Mathf.Clamp(Game_Manager.gameOptions.Graphics_Resolution, 0, Screen.resolutions.Length - 1);
        // The index was clamped just above, so a saved index of 15 with 10 available resolutions
        // uses index 9; fullscreen is applied as a borderless full-screen window, not exclusive
        // mode.
        Screen.SetResolution(Screen.resolutions[res].width, Screen.resolutions[res].height, (Game_Manager.gameOptions.Graphics_Fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed), Screen.resolutions[res].refreshRate);
        Game_Manager.ResetTargetFrameRate();

        //Game
        //Input/Controls
        TakeKeybindingsFromList(Game_Manager.gameOptions.Inputs_Keybindings);
        //Other Gameplay
        UI_Game.SetVisible_GameHud(Game_Manager.gameOptions.UI_Hud_Enabled);
    }
    ////// SAVEING FILES \\\\\\
    //Package the current options into a file
    /// <summary>
    /// Saves our settings for the current options, essentially by encoding all valid option settings ot Game_Manager.gameOptions
    /// </summary>
    /// <param name="inPanel"></param>
    public static void SaveOptions(UI_MainMenu_Panel_Options inPanel)
    {
        Debug.LogWarning("****SAVING OPTIONS*****");
        //Apply new values to local data list
        //Audio
        Game_Manager.gameOptions.Audio_Vol_Master = Audio_Manager.Volume_Master;
        // Values are read back from the live managers, not the panel's widgets, so only settings
        // already applied elsewhere are saved; the panel is consulted only for resolution and
        // cloud saves.
        Game_Manager.gameOptions.Audio_Vol_SFX = Audio_Manager.Volume_SFX;
        Game_Manager.gameOptions.Audio_Vol_Voices = Audio_Manager.Volume_Voices;
        Game_Manager.gameOptions.Audio_Vol_Music = Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).loopVolume;
        Game_Manager.gameOptions.Audio_Vol_Ambient = Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Ambience).loopVolume;
        Game_Manager.gameOptions.Audio_On_SFX = Audio_Manager.SFX_On;
        Game_Manager.gameOptions.Audio_On_Voices = Audio_Manager.Voices_On;
        Game_Manager.gameOptions.Audio_On_Music = Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).amEnabled;
        Game_Manager.gameOptions.Audio_On_Ambient = Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Ambience).amEnabled;
        //Graphics
        Game_Manager.gameOptions.Graphics_Quality = QualitySettings.GetQualityLevel();
        // Uses the index remembered by ApplyAntiAlias, because QualitySettings holds only the
        // sample count.
        Game_Manager.gameOptions.Graphics_AntiAlias = storedAntiAliasIndex;
        Game_Manager.gameOptions.Graphics_Bodies = Decay_Manager.GetCount_Bodies();
        Game_Manager.gameOptions.Graphics_Debris = Decay_Manager.GetCount_Debris();
        Game_Manager.gameOptions.Graphics_Holes = Decay_Manager.GetCount_Holes();
        Game_Manager.gameOptions.Graphics_Splats = Decay_Manager.GetCount_Splats();
        // Only a vSyncCount of exactly 1 is saved as on; a value of 2 or more is saved as off.
        Game_Manager.gameOptions.Graphics_On_VSync = (QualitySettings.vSyncCount == 1) ? true : false;
        Game_Manager.gameOptions.Graphics_On_Bloom = Cam_Main.UseBloomEffects;
        Game_Manager.gameOptions.Graphics_On_Grain = Cam_Main.UseGrainEffects;
        Game_Manager.gameOptions.Graphics_On_Damage = Cam_UI.UseDamageEffects;
        Game_Manager.gameOptions.Graphics_On_Fog = Cam_Main.UseFog;
        Target_Selector.ResetAllSelectors();
        // Fullscreen is read from Screen, while resolution comes from the dropdown, so a
        // resolution picked in the dropdown is saved even if it was never applied.
        Game_Manager.gameOptions.Graphics_Fullscreen = Screen.fullScreen;
        // Reverses the mapping used when filling the dropdown; with 10 resolutions, dropdown entry
        // 0 saves as index 9.
        int resIndex = Screen.resolutions.Length - inPanel.Dropdown_Res.value - 1;
        Game_Manager.gameOptions.Graphics_Resolution = resIndex;

        //Game
        //Inputs/Controls
        FormatListToCurrentBindings(ref Game_Manager.gameOptions.Inputs_Keybindings);
        //Gameplay
        Saves_SteamCloud.SetCloudSaves(inPanel.Toggle_CloudSaves.isOn);
        // When the panel flags cloud saves to be applied on close, all cloud saves are pulled and
        // a discrepancy check is run after the new cloud setting has been set.
        if (inPanel.applyOnClose_CloudSaves)
        {
            // These two logs record the account's cloud state before and after the pull and check.
            Debug.Log("OPTIONS A: " + Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount());
            Saves_SteamCloud.PullAllCloudSaves();
            Saves_SteamCloud.CloudDiscrepency_Check(false);
            Debug.Log("OPTIONS B: " + Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount());
        }
        // The write comes last so that every field updated above, including the rebuilt bindings
        // list, is included in the saved file.
        Saves_Manager.Save_GameOptions();
    }
}
