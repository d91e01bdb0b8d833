/*
 * Runs the main menu's options panel, turning each slider, toggle and dropdown change into a live
 * change to audio volumes, graphics settings, decay limits or fields of Game_Manager.gameOptions.
 * Every handler returns at once while UI_Options.valueChangeLockout is set, so setting control
 * values in code does not fire these side effects. A change the user makes enables the Apply tab
 * through DirtyApply(true), and ClickSaveOptions saves through UI_Options.SaveOptions and disables
 * it again. OnEnable loads the stored options and pushes them into the controls, and OnDisable
 * loads them again and re-enables music tracks to match.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu_Panel_Options : UI_MainMenu_Panel
{
	/// <summary>
	/// Set in Init, so it points at the panel instance that initialized last.
	/// </summary>
	public static UI_MainMenu_Panel_Options currentOptions;

	public Slider Slider_MasterVol;

	public Slider Slider_SFX;

	public Slider Slider_Music;

	public Slider Slider_Ambience;

	public Slider Slider_Voices;

	public Toggle Toggle_MuteAll;

	public Toggle Toggle_SFX;

	public Toggle Toggle_Music;

	public Toggle Toggle_Ambience;

	public Toggle Toggle_Voices;

	public Slider Slider_Quality;

	public Slider Slider_Alias;

	public Slider Slider_Bodies;

	public Slider Slider_Debris;

	public Slider Slider_Holes;

	public Slider Slider_Splats;

	public Toggle Toggle_Vsync;

	public Toggle Toggle_Bloom;

	public Toggle Toggle_Grain;

	public Toggle Toggle_Damage;

	public Toggle Toggle_Fog;

	public Toggle Toggle_HitReg;

	public Toggle Toggle_ShowDamage;

	public Toggle Toggle_Dream;

	public Toggle Toggle_Fullscreen;

	public Dropdown Dropdown_Res;

	public Toggle Toggle_HitHelper;

	public Toggle Toggle_CloudSaves;

	public Toggle Toggle_Blood;

	public Toggle Toggle_Gore;

	public Toggle Toggle_ZoomIn;

	public Toggle Toggle_Slowmo;

	public Toggle Toggle_Indicators;

	public Toggle Toggle_IndicatorsPlayer;

	public Toggle Toggle_Chatter;

	public Toggle Toggle_Hud;

	public Toggle Toggle_Tooltip;

	public Toggle Toggle_Cursor;

	public UI_MainMenu_Button ApplyTab;

	/// <summary>
	/// Holds the cloud-save toggle's choice rather than writing it into the game options; OnStart
	/// clears it to false.
	/// </summary>
	public bool applyOnClose_CloudSaves;

	protected override void Init()
	{
		base.Init();
		currentOptions = this;
	}

	protected override void OnStart()
	{
		// Starts each run with no cloud-save choice pending, whatever value was serialized.
		applyOnClose_CloudSaves = false;
	}

	public void ClickResetKeybinds()
	{
		// Replaces the current bindings with the defaults, then refreshes the keybind panel so it
		// shows them; the reset is not saved, so the Apply tab is enabled.
		UI_Options.TakeKeybindingsFromList(UI_Options.DefaultKeys);
		UI_MainMenu_Panel_Keybind.UpdateKeybindings();
		DirtyApply(amUseable: true);
	}

	public void ClickSaveOptions()
	{
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Icon);
		// The panel is passed in, and afterwards the tab is disabled because the stored options
		// now match what is applied.
		UI_Options.SaveOptions(this);
		DirtyApply(amUseable: false);
	}

	public void DirtyApply(bool amUseable)
	{
		// Calls SetInteractable only when the tab's state actually changes, so repeated calls with
		// the same flag do nothing.
		if (!(ApplyTab.button.interactable == amUseable))
		{
			ApplyTab.SetInteractable(amUseable);
		}
	}

	public void Main_Menu_Options_MasterVolume(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// Divides the slider value by 100 to get the stored volume, e.g. 75 becomes 0.75.
			// Master scales everything, so music is refreshed and emitters of every audio type are
			// refreshed.
			Audio_Manager.Volume_Master = inSlider.value / 100f;
			Music_Manager.RefreshVolume();
			StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.Any);
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_SoundVolume(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Audio_Manager.Volume_SFX = inSlider.value / 100f;
			StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.SFX);
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_VoiceVolume(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// The stored voice volume is also divided by the global voice modifier; with a
			// modifier of 2, a slider value of 50 stores 50 / 200 = 0.25.
			Audio_Manager.Volume_Voices = inSlider.value / (100f * Audio_Manager.GlobalVolMod_Voices);
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	/// <summary>
	/// Plays the menu tick sound with no lockout check, so it sounds even while values are being
	/// set in code.
	/// </summary>
	public void Main_Menu_Options_SoundVolume_TICK()
	{
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
	}

	public void Main_Menu_Options_MusicVolume(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// Music volume goes through the loop-track adjuster, not an Audio_Manager field, and
			// then the music emitters are refreshed.
			Music_Manager.AdjustLoopVolume(Music_Manager.TrackTypes.Music, inSlider.value / 100f);
			StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.Music);
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_AmbienceVolume(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Music_Manager.AdjustLoopVolume(Music_Manager.TrackTypes.Ambience, inSlider.value / 100f);
			StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.Ambient);
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public static void SetText_Number(Slider inSlider, float inMult)
	{
		// Needs a UI_Ref_Storage on the slider with at least one Text. The label is the scaled
		// value rounded down, e.g. 73.6 with a multiplier of 1 shows "73".
		inSlider.GetComponent<UI_Ref_Storage>().Text[0].text = Mathf.FloorToInt(inSlider.value * inMult).ToString();
	}

	public void Main_Menu_Options_SoundOn(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Audio_Manager.SFX_On = inToggle.isOn;
			StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.SFX);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_VoicesOn(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Audio_Manager.Voices_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_MusicOn(Toggle inToggle)
	{
		if (UI_Options.valueChangeLockout)
		{
			return;
		}
		// With no current menu, EnableTrack changes playback at once. Inside a menu, only the
		// track's amEnabled flag is set.
		if (!UI_Menu.currentMenu)
		{
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Music, inToggle.isOn);
		}
		else
		{
			Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Music).amEnabled = inToggle.isOn;
		}
		StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.Music);
		DirtyApply(amUseable: true);
	}

	public void Main_Menu_Options_AmbienceOn(Toggle inToggle)
	{
		if (UI_Options.valueChangeLockout)
		{
			return;
		}
		if (!UI_Menu.currentMenu)
		{
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Ambience, inToggle.isOn);
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Corpus, inToggle.isOn);
		}
		else
		{
			// The chained assignment gives the Corpus and Ambience tracks the same enabled flag,
			// just as the two EnableTrack calls above do.
			Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Ambience).amEnabled = (Music_Manager.ReturnTrackByType(Music_Manager.TrackTypes.Corpus).amEnabled = inToggle.isOn);
		}
		StudioEventEmitter_Belvelia.RefreshAllEmitterVolume(BelveliaAudio.AudioTypes.Ambient);
		DirtyApply(amUseable: true);
	}

	public void Main_Menu_Options_GraphicsQuality(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// Rounds the slider value down to a quality index and applies expensive changes too.
			// Settings that depend on quality are reapplied after the level is set, so they act on
			// the new level.
			QualitySettings.SetQualityLevel(Mathf.FloorToInt(inSlider.value), applyExpensiveChanges: true);
			SetText_Quality(inSlider);
			DirtyApply(amUseable: true);
			UI_Options.ReapplyGraphicsQualityDependentSettings(this);
		}
	}

	public static void SetText_Quality(Slider inSlider)
	{
		// Clamps to the range of quality names before rounding down, so an out-of-range value
		// still indexes the array; with six names a value of 7 shows the name at index 5.
		int num = Mathf.FloorToInt(Mathf.Clamp(inSlider.value, 0f, QualitySettings.names.Length - 1));
		inSlider.GetComponent<UI_Ref_Storage>().Text[0].text = QualitySettings.names[num];
	}

	public void Main_Menu_Options_AntiAliasing(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			UI_Options.ApplyAntiAlias(inSlider.value);
			SetText_Alias(inSlider);
			DirtyApply(amUseable: true);
		}
	}

	public static void SetText_Alias(Slider inSlider)
	{
		// There are four labels, so the rounded-down slider value must be between 0 and 3; a value
		// of 2 shows "x4".
		string[] array = new string[4] { "None", "x2", "x4", "x8" };
		inSlider.GetComponent<UI_Ref_Storage>().Text[0].text = array[Mathf.FloorToInt(inSlider.value)];
	}

	public void Main_Menu_Options_GraphicsBodies(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// Each decay limit gets the slider value rounded down to a whole count.
			Decay_Manager.SetCount_Bodies(Mathf.FloorToInt(inSlider.value));
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_GraphicsDebris(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Decay_Manager.SetCount_Debris(Mathf.FloorToInt(inSlider.value));
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_GraphicsHoles(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Decay_Manager.SetCount_Holes(Mathf.FloorToInt(inSlider.value));
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_GraphicsSplats(Slider inSlider)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Decay_Manager.SetCount_Splats(Mathf.FloorToInt(inSlider.value));
			SetText_Number(inSlider, 1f);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_VSync(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			UI_Options.ApplyVSync(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_Bloom(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Cam_Main.ApplyBloomEffect(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_Grain(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Cam_Main.ApplyGrainEffect(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_Damage(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Cam_UI.UseDamageEffects = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_Fog(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Cam_Main.ToggleFog(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_HitReg(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.UI_HitReg = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_ShowDamage(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.UI_ShowDamage = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Dream(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Graphics_DisableDreamFilter = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_GraphicsFullscreen(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			_ = Screen.currentResolution.width;
			// On shows the game as a fullscreen window and off as a normal window.
			Screen.fullScreenMode = (inToggle.isOn ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
			Dropdown_Res.value = Dropdown_Res.value;
			DirtyApply(amUseable: true);
		}
	}

	public void Main_Menu_Options_GraphicsResolution(Dropdown inDropdown)
	{
		if (!UI_Options.valueChangeLockout)
		{
			_ = Screen.currentResolution.width;
			_ = Screen.currentResolution;
			// The dropdown lists resolutions in reverse order: with 10 entries in
			// Screen.resolutions, dropdown value 2 picks index 10 - 2 - 1 = 7. Passing
			// Screen.fullScreen keeps the current fullscreen state.
			Resolution resolution = Screen.resolutions[Screen.resolutions.Length - inDropdown.value - 1];
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, resolution.refreshRate);
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_HitHelper(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Game_HitHelper_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_CloudSaves(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// Only records the choice in applyOnClose_CloudSaves; nothing here writes it to the
			// game options.
			applyOnClose_CloudSaves = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Blood(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Game_Blood_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Gore(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Game_Gore_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_ZoomIn(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Effects_MeleeZoom_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_SlowMo(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Effect_Slowmo_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Indicators(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			// The toggle's bool goes through ConvertBool before it is stored, and the player
			// indicator option below does the same.
			Game_Manager.gameOptions.Effect_Indicators_On = Saves_Manager.GameOptions.ConvertBool(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_IndicatorsPlayer(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Effect_PlayerIndicators_On = Saves_Manager.GameOptions.ConvertBool(inToggle.isOn);
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Chatter(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.Game_Chatter_On = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_HUD(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.UI_Hud_Enabled = inToggle.isOn;
			// Unlike most game options, the HUD change is shown at once by setting the in-game
			// HUD's visibility.
			UI_Game.SetVisible_GameHud(Game_Manager.gameOptions.UI_Hud_Enabled);
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Cursor(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.UI_Cursor_AlwaysOn = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	public void Event_Options_Game_Tooltips(Toggle inToggle)
	{
		if (!UI_Options.valueChangeLockout)
		{
			Game_Manager.gameOptions.UI_Tooltips_Enabled = inToggle.isOn;
			DirtyApply(amUseable: true);
		}
	}

	private void OnDisable()
	{
		// Loads the stored options on close. Music, Ambience and Corpus are then re-enabled from
		// the stored audio flags only when no menu is current, the same case in which the toggles
		// above call EnableTrack directly.
		UI_Options.LoadOptions();
		if (!UI_Menu.currentMenu)
		{
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Music, Game_Manager.gameOptions.Audio_On_Music);
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Ambience, Game_Manager.gameOptions.Audio_On_Ambient);
			Music_Manager.EnableTrack(Music_Manager.TrackTypes.Corpus, Game_Manager.gameOptions.Audio_On_Ambient);
		}
		// Leaves the Apply tab disabled for the next time the panel opens.
		DirtyApply(amUseable: false);
	}

	private void OnEnable()
	{
		// Loads the stored options before filling the controls, so the panel opens showing saved
		// values and with nothing to apply.
		UI_Options.LoadOptions();
		UI_Options.SetOptionsDefaultValues(this);
		DirtyApply(amUseable: false);
	}
}
