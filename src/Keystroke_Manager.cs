/*
 * Exposes the player controller's mouse position as static properties, plus forms clamped to the
 * screen.
 */
using UnityEngine;

public class Keystroke_Manager
{

	public static float MousePosition_X { get { return Controller_Player.PlayerController.ReturnMousePosition().x; } }
	public static float MousePosition_Y { get { return Controller_Player.PlayerController.ReturnMousePosition().y; } }

	/// <summary>
	/// Clamps to 0..Screen.width, so a cursor at x -20 reads 0.
	/// </summary>
	public static float MousePosition_X_Clamped { get { return Mathf.Clamp(MousePosition_X, 0, Screen.width); } }
	public static float MousePosition_Y_Clamped { get { return Mathf.Clamp(MousePosition_Y, 0, Screen.height); } }

	public static Vector3 MousePosition_Clamped
	{ get { return new Vector3(MousePosition_X_Clamped, MousePosition_Y_Clamped, 0); } }

}
