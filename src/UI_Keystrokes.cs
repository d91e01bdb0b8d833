/*
 * Reads menu input and decides which caller handles a menu button in a given frame. The static
 * fields store the Time.frameCount on which cancel or submit was last claimed. A Reserve method
 * returns true only when its button is pressed and not yet claimed this frame, then claims it, so
 * later callers in the same frame get false. Update opens or closes the pause menu on a pause
 * press, unless cancel or submit was already claimed this frame. It then claims both, so no menu
 * reacts to the same press. The Press helpers combine Input-manager buttons or arrow keys with
 * Joystick_Manager checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Keystrokes : MonoBehaviour {

	/// <summary>
	/// A value equal to the current Time.frameCount means cancel has already been consumed in this
	/// frame.
	/// </summary>
	public static int lastFramePress_MenuCancel = 9999;
	public static int lastFramePress_MenuSubmit = 9999;
	void Update () {
        if( Game_Manager.CanPause() 
            && lastFramePress_MenuSubmit != Time.frameCount
            && lastFramePress_MenuCancel != Time.frameCount
            && PressMenuButton_Pause() ){
            
            // Both claims are made before toggling, so the menu opened or closed here does not
            // also read this press as cancel or submit.
            ReserveAllKeystrokeTimes();
            if(UI_Menu.currentMenu){ UI_Menu.ClosePauseMenu(); }else{ UI_Menu.CreatePauseMenu(); }
        }
	}
    public static void ReserveAllKeystrokeTimes(){
        lastFramePress_MenuCancel = lastFramePress_MenuSubmit = Time.frameCount;
    }
	// A function that returns true AND invalidates further menu checks this frame
	public static bool ReserveButton_MenuCancel(){
		if( PressMenuButton_Cancel() && lastFramePress_MenuCancel != Time.frameCount){
			lastFramePress_MenuCancel = Time.frameCount;
			return true;
		}
		return false;
	}
	public static bool ReserveButton_MenuSubmit(){
		if( PressMenuButton_Submit() && lastFramePress_MenuSubmit != Time.frameCount){
			lastFramePress_MenuSubmit = Time.frameCount;
			return true;
		}
		return false;
	}
	public static bool ReserveButton_MenuSkip_Hold(){
		// Skip shares submit's frame slot, so a held skip and a submit press cannot both be
		// claimed in one frame.
		if( HoldMenuButton_Skip() && lastFramePress_MenuSubmit != Time.frameCount){
			lastFramePress_MenuSubmit = Time.frameCount;
			return true;
		}
		return false;
	}
    public static bool PressMenuButton_Pause(){ return Input.GetButtonDown("Menu Cancel") || Joystick_Manager.CheckJoystickMenuButton( Joystick_Manager.MenuButton_Main.Pause, true); }
    /// <summary>
    /// The joystick Pause button counts as both cancel and submit, as well as pause.
    /// </summary>
    public static bool PressMenuButton_Cancel(bool registeredJoysticksOnly=false){ return ( Input.GetButtonDown("Menu Cancel") || Joystick_Manager.CheckJoystickMenuButton( Joystick_Manager.MenuButton_Main.Cancel, registeredJoysticksOnly) || Joystick_Manager.CheckJoystickMenuButton( Joystick_Manager.MenuButton_Main.Pause, registeredJoysticksOnly) ); }
    public static bool PressMenuButton_Submit(bool registeredJoysticksOnly=false){ return ( Input.GetButtonDown("Menu Submit") || Joystick_Manager.CheckJoystickMenuButton( Joystick_Manager.MenuButton_Main.Submit, registeredJoysticksOnly) || Joystick_Manager.CheckJoystickMenuButton( Joystick_Manager.MenuButton_Main.Pause, registeredJoysticksOnly) ); }
    /// <summary>
    /// Uses GetButton rather than GetButtonDown, so it returns true on every frame the submit
    /// button is held, not only the first.
    /// </summary>
    public static bool HoldMenuButton_Skip(bool registeredJoysticksOnly=false){ return ( Input.GetButton("Menu Submit") ); }
    /// <summary>
    /// With checkAnyKeyDown set, the left arrow counts only if Input.anyKeyDown is also true; the
    /// joystick d-pad check does not depend on that flag.
    /// </summary>
    public static bool PressMenuButton_Left(bool registeredJoysticksOnly=false, bool checkAnyKeyDown=false){ return ((!checkAnyKeyDown || Input.anyKeyDown) && Input.GetKeyDown( KeyCode.LeftArrow ) ) || Joystick_Manager.CheckJoystickAxisDown( Joystick_Manager.MenuButton_Dpad.Left, registeredJoysticksOnly); }
    public static bool PressMenuButton_Right(bool registeredJoysticksOnly=false, bool checkAnyKeyDown=false){ return ((!checkAnyKeyDown || Input.anyKeyDown) && Input.GetKeyDown( KeyCode.RightArrow ) ) || Joystick_Manager.CheckJoystickAxisDown( Joystick_Manager.MenuButton_Dpad.Right, registeredJoysticksOnly); }
    public static bool PressMenuButton_Up(bool registeredJoysticksOnly=false, bool checkAnyKeyDown=false){ return ((!checkAnyKeyDown || Input.anyKeyDown) && Input.GetKeyDown( KeyCode.UpArrow ) ) || Joystick_Manager.CheckJoystickAxisDown( Joystick_Manager.MenuButton_Dpad.Up, registeredJoysticksOnly); }
    public static bool PressMenuButton_Down(bool registeredJoysticksOnly=false, bool checkAnyKeyDown=false){ return ((!checkAnyKeyDown || Input.anyKeyDown) && Input.GetKeyDown( KeyCode.DownArrow ) ) || Joystick_Manager.CheckJoystickAxisDown( Joystick_Manager.MenuButton_Dpad.Down, registeredJoysticksOnly); }

}
