/*
 * Shows which joystick slots have a device by tinting the name labels and swapping the on and off
 * images. The last panel to run Init is kept in a static, so other code can force a refresh
 * through UpdateJoysticks. LateUpdate also refreshes every frame, throttled by a timer check. The
 * display changes only when the active joystick count differs from the stored previous count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenu_Panel_Controller : UI_MainMenu_Panel
{
	public Text[]	JoystickName	= new Text[3];
	public Image[]	Joystick_On		= new Image[3];
	public Image[]	Joystick_Off	= new Image[3];

	public static UI_MainMenu_Panel_Controller currentControllerPanel;
	Button	buttonNowBinding;
	string	bindingKeyName;


	public static KeyCode key_Heavy				= KeyCode.LeftShift;
	public static KeyCode key_Grenade			= KeyCode.G;
	public static KeyCode key_Dodge				= KeyCode.Space;
	public static KeyCode key_Reload			= KeyCode.X;
	public static KeyCode key_Use				= KeyCode.E;
	public static KeyCode key_Pickup			= KeyCode.Q;	
	public static KeyCode key_Drop				= KeyCode.R;	
	public static KeyCode key_Swap				= KeyCode.Tab;
	public static KeyCode key_Cover				= KeyCode.C;
	public static KeyCode key_Flashlight		= KeyCode.F;
	public static KeyCode key_Autowalk			= KeyCode.CapsLock;
	public static KeyCode key_Squad				= KeyCode.LeftControl;
	public static KeyCode key_Menu_Inventory	= KeyCode.I;
	public static KeyCode key_Menu_Stats		= KeyCode.P;
	public static KeyCode key_Menu_Skills		= KeyCode.O;

	protected override void Init()
	{
		base.Init();

		currentControllerPanel = this;
		RefreshControllerDisplay();
	}


	void LateUpdate()
	{


		RefreshControllerDisplay();




	}

	public static void UpdateJoysticks()
	{
		if ( currentControllerPanel )
		{
			currentControllerPanel.RefreshControllerDisplay();
		}
	}

	private int[] totalJoysticks = new int[]{-1,0}; // prev, now
	private float frame_LastJoystickCheck = -1f;
	void RefreshControllerDisplay()
	{
		// When the timer check says the interval has not passed, nothing is read; otherwise the
		// current real scene time becomes the new check point.
		if ( PriteVan.RealTimerFrameNotReached( frame_LastJoystickCheck, 60 ) )
		{
			return;
		}
		frame_LastJoystickCheck = Game_Manager.timeInSceneReal;

		totalJoysticks[1] = Joystick_Manager.ReturnActiveJoysticks().Length;

		if ( totalJoysticks[0] == totalJoysticks[1] )
		{
			return;
		}

		for ( int n = 0; n < JoystickName.Length; n++ )
		{
			// Slots below the count are active: with 2 joysticks, slots 0 and 1 turn bright with
			// the on image and slot 2 dims with the off image. Joystick_On and Joystick_Off must
			// be at least as long as JoystickName.
			bool active = n < totalJoysticks[1];

			JoystickName[n].color = (!active) ? new Color( 0.3f, 0.2f, 0.2f ) : new Color( 1f, 0.92f, 0.92f );

			Joystick_On[n].enabled = active;
			Joystick_Off[n].enabled = ( !active );

		}

	}




}
