/*
 * Lets the player rebind keyboard actions. Clicking a keybind button puts the panel into a waiting
 * state, and the next key press seen in LateUpdate is stored in the UI_Options key fields and
 * shown on the labels. The button's name picks the action, so a button named Keybind_Dodge rebinds
 * Dodge. Escape or Return cancels the wait, and enabling or disabling the panel also cancels any
 * pending binding. After each assignment the options screen is marked dirty so the new key gets
 * applied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UI_MainMenu_Panel_Keybind : UI_MainMenu_Panel
{
	// KEYBOARD
#pragma warning disable IDE1006
	public Text show_Attack1;
	public Text show_Attack2;
	public Text show_Attack3;
	public Text show_Up;
	public Text show_Down;
	public Text show_Left;
	public Text show_Right;
	public Text show_Heavy;
	public Text show_Grenade;
	public Text show_Dodge;
	public Text show_Reload;
	public Text show_Use;
	public Text show_Pickup;
	public Text show_Drop;
	public Text show_Swap;
	public Text show_Cover;
	public Text show_Flashlight;
	public Text show_Autowalk;
	public Text show_Squad;
	public Text show_MenuInventory;
	public Text show_MenuStats;
	public Text show_MenuSkills;

	public static UI_MainMenu_Panel_Keybind currentKeybindPanel;
	Button	buttonNowBinding;
	string	bindingKeyName;
	/// <summary>
	/// Holds the frame number of the last assignment; PressKeybindButton ignores a press made in
	/// that same frame.
	/// </summary>
	float	frame_AssignedButton = -1;
#pragma warning restore

	/// <summary>
	/// SetKey and RefreshKeyDisplay read and write the UI_Options fields, not these statics.
	/// </summary>
	public static	KeyCode key_Heavy			= KeyCode.LeftShift;
	public static	KeyCode key_Grenade			= KeyCode.G;
	public static	KeyCode key_Dodge			= KeyCode.Space;
	public static	KeyCode key_Reload			= KeyCode.X;
	public static	KeyCode key_Use				= KeyCode.E;
	public static	KeyCode key_Pickup			= KeyCode.Q;	
	public static	KeyCode key_Drop			= KeyCode.R;	
	public static	KeyCode key_Swap			= KeyCode.Tab;
	public static	KeyCode key_Cover			= KeyCode.C;
	public static	KeyCode key_Flashlight		= KeyCode.F;
	public static	KeyCode key_Autowalk		= KeyCode.CapsLock;
	public static	KeyCode key_Squad			= KeyCode.LeftControl;
	public static	KeyCode key_Menu_Inventory	= KeyCode.I;
	public static	KeyCode key_Menu_Stats		= KeyCode.P;
	public static	KeyCode key_Menu_Skills		= KeyCode.O;

	protected override void Init()
	{
		base.Init();

		currentKeybindPanel = this;
		RefreshKeyDisplay();
	}


	void LateUpdate()
	{
		if ( buttonNowBinding != null && Input.anyKeyDown )
		{
			// Escape and Return can never be bound, because they always end the wait instead.
			if ( Input.GetKeyDown( KeyCode.Escape ) || Input.GetKeyDown( KeyCode.Return ) )
			{
				CancelKeybind();
				return;
			}

			// Zero stays as the result if no held key is found, so the action is then bound to
			// KeyCode.None.
			KeyCode foundKey = 0;
			// Enum values are scanned in declaration order and the first held key wins. Any value
			// whose name contains Joystick is skipped, so controller buttons cannot be bound here.
			foreach ( KeyCode vkey in Enum.GetValues( typeof( KeyCode ) ) )
			{
				if ( Input.GetKey( vkey ) && !vkey.ToString().Contains( "Joystick" ) )
				{
					foundKey = vkey;
					break;
				}
			}
			SetKey( bindingKeyName, foundKey );
			buttonNowBinding = null;
			// Recording the frame stops the same key press, if it also clicks the focused button,
			// from starting a new binding straight away. Clearing the selection takes focus off
			// the button.
			frame_AssignedButton = Time.frameCount;
			EventSystem.current.SetSelectedGameObject( null );

		}

	}

	public void PressKeybindButton( Button inButton )
	{
		if ( buttonNowBinding || frame_AssignedButton == Time.frameCount  )
		{
			return;
		}
		// The part of the name after the Keybind_ prefix names the action. The button needs a
		// child named Key with a Text component, which shows ??? until a key is set or the binding
		// is cancelled.
		bindingKeyName = inButton.name.Replace( "Keybind_", "" );
		buttonNowBinding = inButton;
		inButton.transform.Find( "Key" ).GetComponent<Text>().text = "???";

	}

	void CancelKeybind()
	{
		// Redrawing every label restores the text of the button that was showing ???.
		RefreshKeyDisplay();
		if ( EventSystem.current )
		{
			EventSystem.current.SetSelectedGameObject( null );
		}
		buttonNowBinding = null;
	}

	void SetKey( string inName, KeyCode inKey )
	{
		// Attack Buttons & Movement Buttons
		if ( inName == "Attack1" )	 { UI_Options.keys_Attack[0] = inKey; }
		else if ( inName == "Attack2" )   { UI_Options.keys_Attack[1] = inKey; }
		else if ( inName == "Attack3" )   { UI_Options.keys_Attack[2] = inKey; }
		else if ( inName == "Up" )		 { UI_Options.keys_Move  [0] = inKey; }
		else if ( inName == "Down" )      { UI_Options.keys_Move  [1] = inKey; }
		else if ( inName == "Left" )      { UI_Options.keys_Move  [2] = inKey; }
		else if ( inName == "Right" )     { UI_Options.keys_Move  [3] = inKey; }
		else if ( inName == "Heavy" )		 { UI_Options.key_Heavy		= inKey; }
		else if ( inName == "Grenade" )		 { UI_Options.key_Grenade	= inKey; }
		else if ( inName == "Dodge" )		 { UI_Options.key_Dodge		= inKey; }
		else if ( inName == "Reload" )		 { UI_Options.key_Reload	= inKey; }
		else if ( inName == "Use" )		 { UI_Options.key_Use		= inKey; }
		else if ( inName == "Pickup" )		 { UI_Options.key_Pickup	= inKey; }
		else if ( inName == "Drop" )		 { UI_Options.key_Drop		= inKey; }
		else if ( inName == "Swap" )		 { UI_Options.key_Swap		= inKey; }
		else if ( inName == "Cover" )		 { UI_Options.key_Cover		= inKey; }
		else if ( inName == "Flashlight" )	 { UI_Options.key_Flashlight= inKey; }
		else if ( inName == "Autowalk" )	 { UI_Options.key_Autowalk	= inKey; }
		else if ( inName == "Squad" )		 { UI_Options.key_Squad		= inKey; }

		else if ( inName == "MenuInventory" )		 { UI_Options.key_Menu_Inventory	= inKey; }
		else if ( inName == "MenuStats" )		 { UI_Options.key_Menu_Stats	= inKey; }
		else if ( inName == "MenuSkills" )		 { UI_Options.key_Menu_Skills	= inKey; }

		// An unrecognised name changes no key, but the labels are still redrawn and the options
		// are still marked dirty.
		RefreshKeyDisplay();
		UI_MainMenu_Panel_Options.currentOptions.DirtyApply( true );
	}

	void RefreshKeyDisplay()
	{
		show_Attack1.text	= SanitizeKey(UI_Options.keys_Attack[0]);	
		show_Attack2.text	= SanitizeKey(UI_Options.keys_Attack[1]);
		show_Attack3.text	= SanitizeKey(UI_Options.keys_Attack[2]);
		show_Up.text		= SanitizeKey(UI_Options.keys_Move[0]);
		show_Down.text		= SanitizeKey(UI_Options.keys_Move[1]);
		show_Left.text		= SanitizeKey(UI_Options.keys_Move[2]);
		show_Right.text		= SanitizeKey(UI_Options.keys_Move[3]);

		show_Heavy.text		= SanitizeKey(UI_Options.key_Heavy);
		show_Grenade.text		= SanitizeKey(UI_Options.key_Grenade);
		show_Dodge.text		= SanitizeKey(UI_Options.key_Dodge);
		show_Reload.text		= SanitizeKey(UI_Options.key_Reload);
		show_Use.text			= SanitizeKey(UI_Options.key_Use);
		show_Pickup.text		= SanitizeKey(UI_Options.key_Pickup);
		show_Drop.text		= SanitizeKey(UI_Options.key_Drop);
		show_Swap.text		= SanitizeKey(UI_Options.key_Swap);
		show_Cover.text		= SanitizeKey(UI_Options.key_Cover);
		show_Flashlight.text	= SanitizeKey(UI_Options.key_Flashlight);
		show_Autowalk.text		= SanitizeKey(UI_Options.key_Autowalk);
		show_Squad.text		= SanitizeKey(UI_Options.key_Squad);

		show_MenuInventory.text	= SanitizeKey(UI_Options.key_Menu_Inventory);
		show_MenuSkills.text		= SanitizeKey(UI_Options.key_Menu_Skills);
		show_MenuStats.text	= SanitizeKey(UI_Options.key_Menu_Stats);
	}

	/// <summary>
	/// Lets code outside this panel redraw the labels after UI_Options keys change; it does nothing
	/// if no keybind panel has run Init.
	/// </summary>
	public static void UpdateKeybindings()
	{
		if ( currentKeybindPanel )
		{
			currentKeybindPanel.RefreshKeyDisplay();
		}
	}

	/// <summary>
	/// Mouse buttons are renamed first and then words are shortened: Mouse0 becomes LeftMouse and
	/// then L.Mouse, and LeftControl becomes L.Ctrl.
	/// </summary>
	string SanitizeKey( KeyCode inKey )
	{
		string saniTxt = inKey.ToString();
		if ( saniTxt == "Mouse0" ) { saniTxt = "LeftMouse"; }
		if ( saniTxt == "Mouse1" ) { saniTxt = "RightMouse"; }
		if ( saniTxt == "Mouse2" ) { saniTxt = "MiddleMouse"; }

		return saniTxt.Replace( "Left", "L." ).Replace( "Right", "R," ).Replace( "Middle", "M." ).Replace( "Control", "Ctrl" );
	}



	/// <summary>
	/// Cancelling on both enable and disable stops a half-finished binding from surviving a panel
	/// switch.
	/// </summary>
	void OnEnable()
	{
		CancelKeybind();
	}

	void OnDisable()
	{
		CancelKeybind();
	}




	public void Main_Menu_Options_Contoll_PlayerOneJoystick( Toggle inToggle )
	{

	}

}
