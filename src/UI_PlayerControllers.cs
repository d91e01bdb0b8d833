using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds more references to the various Controller UIs
/// </summary>
public class UI_PlayerControllers : MonoBehaviour
{
    //Keyboard Image
    public Image Keyboard;
    //Array of Controller Images
    public Image[] Controllers;
    //The most recent game controller, for other controllers_messages
    private static UI_PlayerControllers currentUI;
    public GameObject PressStart, PressQuit;

    private void Start()
    {
        // The most recent instance wins, so static updates only reach the newest screen.
        currentUI = this;
        //Enable to controller status to the player state
        for (var i = 0; i < Joystick_Manager.MaxPlayersAllowed; i++)
        {
            SetController(i, Joystick_Manager.ReturnPlayerActive(i), false);
        }
        UpdatePressStart();
    }

    public static void ForceUpdateController(int inController, bool amOn)
    {
        // There is no controller screen yet, so updates are dropped. Start re-reads every player's
        // state when a screen appears.
        if (!currentUI)
        {
            return;
        }
        currentUI.SetController(inController, amOn, true);
        currentUI.UpdatePressStart();
    }

    public void SetController(int inController, bool amOn, bool justJoined)
    {
        bool keyOn = ((inController == 0) && Joystick_Manager.PlayerOneIsKeyboard());
        // Slot 0 counts as active whenever player one is on keyboard, whatever state is passed in.
        amOn |= keyOn;//If keyboard is on, specifically turn the active controller on if unset

        // Slot 0 recolours the keyboard image instead of its controller image when it is in
        // keyboard mode.
        Image curCont = keyOn ? (Keyboard) : (Controllers[inController]);
        //Ternary set the appropriate color
        curCont.color = amOn ? (ActiveControllerColor(inController)) : InactiveControllerColor();

        if (inController == 0)
        {//If player one, switch between controller and keyboard graphic
            Keyboard.gameObject.SetActive(keyOn);
            Controllers[0].gameObject.SetActive(!keyOn);
        }

        // Flashes only on a live join, not on the initial sync from Start.
        if (justJoined && amOn)
        {//Play animation if just joined
            curCont.GetComponent<Animator>().Play("Flash");
        }
    }

    private void UpdatePressStart()
    {
        PressStart.SetActive(Joystick_Manager.HaveVacancyForMoreJoysticks());
        PressQuit.SetActive(Joystick_Manager.ConnectedJoysticks > 0);
    }

    public static Color ActiveControllerColor(int inPlayer)
    {
        // Halfway between the player colour and white, also used for popup text.
        return Color.Lerp(Controller_Player.ReturnPlayerColor(inPlayer), Color.white, 0.5f);
    }

    public static Color InactiveControllerColor()
    {
        return new Color(0.3f, 0.3f, 0.3f, 1f);
    }

    public void RetireController(int i)
    {
        Joystick_Manager.Joystick_Quits(Joystick_Manager.ReturnJoystickOfPlayer(i));
    }
}
