/*
 * Drives a main menu button that shows or hides groups of GameObjects for three states:
 * interactable, selected and deselected. Selecting it tells the parent panel first, which
 * deselects the previously pressed button. It then opens the linked tab panel, and only after that
 * does the base class selection run. Panels call RefreshDynamicSelectionLinks when they turn on,
 * so controller navigation points at whichever candidate target is active at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu_Button : UI_Button
{
	public Text myLabel;
	public Text myOffLabel;
	public UI_MainMenu_Panel myParentMenu;
	[Header( "Opens this Panel (like a tab)" )]
	public UI_MainMenu_Panel myTabPanel;

	public bool KeepSelectedOnPress;


	[Header( "When Interactable or Not" )]
	public GameObject[]OnObjects = new GameObject[0];
	public GameObject[]OffObjects = new GameObject[0];

	[Header( "When the current clicked button/tab" )]
	public GameObject[]SelectObjects = new GameObject[0];
	public GameObject[]DeselectObjects = new GameObject[0];

	[Header( "Swap Links on Tab Change" )]
	public List< Selectable >DynamicSelection_Up = new List< Selectable >();
	public List< Selectable >DynamicSelection_Down = new List< Selectable >();
	public List< Selectable >DynamicSelection_Left = new List< Selectable >();
	public List< Selectable >DynamicSelection_Right = new List< Selectable >();

	protected override void OnStart()
	{
		base.OnStart();
		SetInteractable( button.interactable );
	}

	protected override void SelectMe()
	{
		// Selection is dropped entirely while the menu is not loaded and the save discrepancy flag
		// is set: no objects toggle, the parent is not told and the base SelectMe does not run.
		if ( !UI_MainMenu.MenuLoaded && Saves_SteamCloud.HaveSaveDiscrepencies )
		{
			return;
		}

		for ( int i = 0; i < SelectObjects.Length; i++ )
		{
			SelectObjects[i].SetActive( true );
		}
		for ( int i = 0; i < DeselectObjects.Length; i++ )
		{
			DeselectObjects[i].SetActive( false );
		}

		// The parent deselects its previous button here, so that button's tab panel turns off
		// before this one turns on.
		if ( myParentMenu )
		{
			myParentMenu.PressButton( this );
		}
		if ( myTabPanel )
		{
			myTabPanel.TurnOn();
		}

		base.SelectMe();
	}


	/// <summary>
	/// Unlike SelectMe, this has no load check, calls no base implementation and does not notify
	/// the parent; the parent panel calls it when another button is pressed.
	/// </summary>
	public override void DeselectMe()
	{
		for ( int i = 0; i < SelectObjects.Length; i++ )
		{
			SelectObjects[i].SetActive( false );
		}
		for ( int i = 0; i < DeselectObjects.Length; i++ )
		{
			DeselectObjects[i].SetActive( true );
		}

		if ( myTabPanel )
		{
			myTabPanel.TurnOff();
		}
	}

	/// <summary>
	/// OffObjects always take the opposite state of OnObjects; OnStart passes the button's current
	/// interactable value so both groups match the inspector setting.
	/// </summary>
	public void SetInteractable( bool inInteractable )
	{
		button.interactable = inInteractable;

		for ( int i = 0; i < OnObjects.Length; i++ )
		{
			OnObjects[i].SetActive( inInteractable );
		}
		for ( int i = 0; i < OffObjects.Length; i++ )
		{
			OffObjects[i].SetActive( !inInteractable );
		}
	}

	public void RefreshDynamicSelectionLinks()
	{

		// Navigation is a struct, so edits go to this copy and take effect only when it is
		// assigned back at the end.
		Navigation myNav = button.navigation;
		// Each loop keeps overwriting, so the last active and enabled entry wins: with Down = [A
		// inactive, B active, C active] the down link becomes C. If no entry is active, the
		// existing link is kept.
		for ( int i = 0; i < DynamicSelection_Down.Count; i++ )
		{
			if ( DynamicSelection_Down[i].isActiveAndEnabled )
			{
				myNav.selectOnDown = DynamicSelection_Down[i];
			}
		}
		for ( int i = 0; i < DynamicSelection_Up.Count; i++ )
		{
			if ( DynamicSelection_Up[i].isActiveAndEnabled )
			{
				myNav.selectOnUp = DynamicSelection_Up[i];
			}
		}
		for ( int i = 0; i < DynamicSelection_Right.Count; i++ )
		{
			if ( DynamicSelection_Right[i].isActiveAndEnabled )
			{
				myNav.selectOnRight = DynamicSelection_Right[i];
			}
		}
		for ( int i = 0; i < DynamicSelection_Left.Count; i++ )
		{
			if ( DynamicSelection_Left[i].isActiveAndEnabled )
			{
				myNav.selectOnLeft = DynamicSelection_Left[i];
			}
		}
		button.navigation = myNav;
	}


}
