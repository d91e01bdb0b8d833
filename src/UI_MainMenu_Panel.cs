/*
 * Manages a tree of menu panels in which each parent records one active sub-panel and each panel
 * tracks its pressed button. Awake links every listed sub-panel to this panel and turns it off, so
 * children must be in mySubPanels for sibling switching to work. TurnOn closes the siblings, marks
 * itself as active, hides the HideOnEnable objects and clicks the start button. TurnOff undoes the
 * hiding only when this panel was the active one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu_Panel : MonoBehaviour
{
	public bool HidesParentPanel;

	[Header( "Assign a Button here to start with it selected." )]
	public UI_MainMenu_Button button_StartSelected;

	public List< GameObject >			HideOnEnable			= new List< GameObject >();
	public List< UI_MainMenu_Panel >	mySubPanels				= new List< UI_MainMenu_Panel >();
	public List< UI_MainMenu_Button >	myTabs					= new List< UI_MainMenu_Button >();
	public GameObject[]SelectObjects = new GameObject[0];

	protected UI_MainMenu_Button		selectedButton;
	protected UI_MainMenu_Panel			activePanel;
	protected UI_MainMenu_Panel			parentPanel;


	void Awake()
	{
		Init();
	}

	void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
		

	}

	protected virtual void Init()
	{
		// Setup My Sub-Panels
		for ( int i = 0; i < mySubPanels.Count; i++ )
		{
			mySubPanels[i].parentPanel = this;
			mySubPanels[i].TurnOff();
		}

        // If I have a Selected Tab at Start, Refresh it
        if ( button_StartSelected )
        {
			button_StartSelected.PressMe( false );
		}

	}

	public void PressButton( UI_MainMenu_Button inButton )
	{
		// Pressing the already selected button returns before DeselectMe, so its select objects
		// and tab panel stay on.
		if ( inButton == selectedButton )
		{
			return;
		}

		if ( selectedButton ){ selectedButton.DeselectMe(); }
		selectedButton = inButton;
	}


	public virtual void TurnOn()
	{
		if ( parentPanel )
		{
			// Returning here keeps a repeated TurnOn from clicking the start button again or
			// refreshing the navigation links again.
			if ( parentPanel.activePanel == this )
			{
				return;
			}
			
			// Turn off my Siblings
			for ( int i = 0; i < parentPanel.mySubPanels.Count; i++ )
			{
				if ( parentPanel.mySubPanels[i] != this )
				{
					parentPanel.mySubPanels[i].TurnOff();
				}
			}
			// And say I am the active child.

			parentPanel.activePanel = this;
		}

		gameObject.SetActive( true );
		HideObjects( true );			

		if ( button_StartSelected )
		{
			// Invoking onClick runs the handlers wired to the button in the scene; it does not
			// call SelectMe directly.
			button_StartSelected.button.onClick.Invoke();
		}
		for ( int i = 0; i < SelectObjects.Length; i++ )
		{
			SelectObjects[i].SetActive( true );
		}


		// Refresh all My Tabs Navigation Links
		foreach ( UI_MainMenu_Button mbs in myTabs )
		{
			mbs.RefreshDynamicSelectionLinks();
		}

	}


	public virtual void TurnOff()
	{
		// Only the active child restores the HideOnEnable objects. During Init the parent has no
		// active panel yet, so those objects are left alone.
		if ( parentPanel && parentPanel.activePanel == this )
		{
			HideObjects( false );	
		}
        if ( parentPanel && parentPanel.activePanel == this )
        {
            parentPanel.activePanel = null;
        }

        TurnOff_MyGameObject();

		for ( int i = 0; i < SelectObjects.Length; i++ )
		{
			SelectObjects[i].SetActive( false );
		}

	}

	protected virtual void TurnOff_MyGameObject()
	{
		gameObject.SetActive( false );

	}

	/// <summary>
	/// Toggles only the GameObject, leaving activePanel and the HideOnEnable objects unchanged.
	/// </summary>
	public void Suspend( bool inOff )
	{
		gameObject.SetActive( !inOff );
	}

	void HideObjects( bool amEnabled )
	{
		for ( int i = 0; i < HideOnEnable.Count; i++ )
		{
			HideOnEnable[i]?.SetActive( !amEnabled );
		}
	}
}
