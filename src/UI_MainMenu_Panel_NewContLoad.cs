/*
 * Backs the continue, new and load buttons for one game mode. Init enables Continue when a player
 * log exists for the mode and Load when any career exists; the New slot keeps its scene setup.
 * Each handler starts its game transition, then clears the last stage data and plays a menu sound.
 * New and continue also stop the music unless a level select is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_MainMenu_Panel_NewContLoad : UI_MainMenu_Panel
{
	[Header( "CONTINUE / NEW / LOAD" )]
	public UI_MainMenu_Button[] myButtons = new UI_MainMenu_Button[3];
	public GameModes myGameMode = GameModes.None;


	protected override void Init()
	{
		base.Init();

		if ( myButtons[0] )
		{
			myButtons[0].SetInteractable( Saves_Manager.CheckExists_PlayerLog( myGameMode ) );
		}
		if ( myButtons[2] )
		{
			myButtons[2].SetInteractable( Saves_Manager.CheckAnyCareersExist( myGameMode ) );
		}

	}

	public void Button_New()
	{
        if ( myGameMode == GameModes.Custom )
        {
	        // For custom mode the campaign comes from the mod manager. When NewGame returns false
	        // the main menu is turned off, and the shared steps below run in either case.
	        if ( !Game_Manager.GameTransitions.NewGame( UI_MainMenu.currentMenu.LinkedModManager.currentViewedCampaign ) )
	        {
		        UI_MainMenu.currentMenu.TurnOff();
	        }
        }
        else
        {
	        Game_Manager.GameTransitions.NewGame( myGameMode );
        }

        Stage_Manager.ClearLastStageData();

		UI_ButtonEvents.MenuSound( Audio_Manager.ButtonSounds.Restart, 1.3f );

		if ( !UI_StageMenu.currentLevelSelect )
		{
			Music_Manager.StopAllTracks();
		}
		UI_MainMenu.currentMenu.LinkedModManager.TurnOff();
	}

	public void Button_Continue()
	{
		if ( !Game_Manager.GameTransitions.ContinueGame( myGameMode ) )
		{
			// A failed continue leaves everything as it was: no stage data is cleared and the
			// menus stay open.
			return;
		}

		// Reset Stage but not Mission
		Stage_Manager.ClearStage( false );
		Stage_Manager.ClearLastStageData();

		UI_ButtonEvents.MenuSound( Audio_Manager.ButtonSounds.Restart, 1.3f );

		if ( !UI_StageMenu.currentLevelSelect )
		{
			Music_Manager.StopAllTracks();
		}

		UI_MainMenu.currentMenu.LinkedModManager.TurnOff();
	}

	public void Button_Load()
	{
		// The cast gives the conditional a delegate type, since two method groups alone have none.
		// The chosen callback reopens the matching menu if character select is cancelled.
		if ( Game_Manager.GameTransitions.LoadGame( myGameMode, ( myGameMode == GameModes.Custom ) ? CharacterSelectAbort_Custom : ( UI_CharSelect.OnCancelSelect ) CharacterSelectAbort ) )
		{
			UI_MainMenu.currentMenu.TurnOff();
			TurnOff();

			// Reset Stage but not Mission
			Stage_Manager.ClearStage( false );
			Stage_Manager.ClearLastStageData();

			UI_ButtonEvents.MenuSound( Audio_Manager.ButtonSounds.Main4, 1.3f );
		}
	}

	public void CharacterSelectAbort()
	{
		UI_MainMenu.currentMenu.TurnOn();
		TurnOn();
	}
	public void CharacterSelectAbort_Custom()
	{
		UI_MainMenu.currentMenu.LinkedModManager.TurnOn();
	}


}
