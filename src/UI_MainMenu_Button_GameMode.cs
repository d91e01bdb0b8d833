/*
 * A main menu button for one game mode. On start it is forced into its deselected state. It is
 * then made interactable only when the mode is supported and the current release status is not
 * forbidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UI_MainMenu_Button_GameMode : UI_MainMenu_Button
{
	[Header( "MAIN MENU" )]
	[Space(20)]
	public GameModes	activeOnMode		= GameModes.None;

	public List< Game_Manager.ReleaseStatus > ForbiddenVersions = new List< Game_Manager.ReleaseStatus >();

	protected override void OnStart()
	{
		base.OnStart();

		DeselectMe();
		SetInteractable( Game_Manager.SupportedGameModes.Contains( activeOnMode ) && !ForbiddenVersions.Contains( Game_Manager.currentReleaseStatus ) );
	}

	protected override void SelectMe()
	{
		base.SelectMe();
	}

	public override void DeselectMe()
	{
		base.DeselectMe();

	}


}
