/*
 * Acts as the main menu panel. Init registers it as currentMenu and deselects any career. Each
 * button handler routes to PressButton, and Quit also raises the quit event. TurnOn and TurnOff
 * are mirrored onto the linked mod manager when it allows the menu to switch it.
 */
using UnityEngine;

public class UI_MainMenu : UI_MainMenu_Panel
{
	public static UI_MainMenu currentMenu;

	public UI_MainMenu_Button[] AllButtons = new UI_MainMenu_Button[0];

	[Space(10f)]
	public Mod_Manager LinkedModManager;

	/// <summary>
	/// Set only by Event_MenuLoaded and never cleared here.
	/// </summary>
	public static bool MenuLoaded
	{
		get;
		private set;
	}

	protected override void Init()
	{
		currentMenu = this;
		base.Init();
		Game_Manager.DeselectCareer();
	}

	public void Button_Story(GameObject inButton)
	{
		PressButton(inButton.GetComponent<UI_MainMenu_Button>());
	}

	public void Button_Arena(GameObject inButton)
	{
		PressButton(inButton.GetComponent<UI_MainMenu_Button>());
	}

	public void Button_Playground(GameObject inButton)
	{
		PressButton(inButton.GetComponent<UI_MainMenu_Button>());
	}

	public void Button_Options(UI_MainMenu_Button inButton)
	{
		PressButton(inButton.GetComponent<UI_MainMenu_Button>());
	}

	public void Button_Quit(UI_MainMenu_Button inButton)
	{
		PressButton(inButton.GetComponent<UI_MainMenu_Button>());
		UI_ButtonEvents.Main_Menu_Quit();
	}

	public void Event_MenuLoaded()
	{
		MenuLoaded = true;
		// Marks the menu as loaded, then runs the Steam Cloud save-discrepancy check.
		Saves_SteamCloud.CloudDiscrepency_Check(true);
	}

	/// <summary>
	/// The empty override skips the base panel's handling when the menu is turned off.
	/// </summary>
	protected override void TurnOff_MyGameObject()
	{
	}

	public override void TurnOn()
	{
		base.TurnOn();
		if (LinkedModManager != null && LinkedModManager.MainMenuCanTurnOff)
		{
			LinkedModManager.TurnOn();
		}
	}

	public override void TurnOff()
	{
		base.TurnOff();
		if (LinkedModManager != null && LinkedModManager.MainMenuCanTurnOff)
		{
			LinkedModManager.TurnOff();
		}
	}
}
