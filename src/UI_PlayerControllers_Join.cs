using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Displays new player/disconnect messages
/// Animation Call triggers
/// </summary>
public class UI_PlayerControllers_Join : MonoBehaviour
{
    //bool flipflop to gate animations
    private bool amReady = true;//Self trig to run these checks after anim done

    /// <summary>
    /// A player number is in at most one of these lists, because each add removes it from the other
    /// list first.
    /// </summary>
    public static List<int> PlayersJoining = new List<int>(), PlayersQuitting = new List<int>();
    //Singletonish reference to Object
    private static UI_PlayerControllers_Join currentJoin;

    public Animator myAnimator;
    public Image Controller;
    public Text JoinMessage;

    private void Start()
    {
        currentJoin = this;
    }

    public static void PlayerJoined(int inController, bool amOn)
    {
        // Events arriving while a menu is open are dropped, not queued.
        if ((!currentJoin) || UI_Menu.currentMenu)
        {//If Missing the Prefab Controller or we're in the menus, abort (offload to UI_menu controller
            return;
        }
        if (amOn)
        {//On state, add to queue and process rotation
            currentJoin.PlayerJoin(inController);
        }
        else
        {//Off State, remove from "JOIN" queue and add to "QUIT" queue
            currentJoin.PlayerQuit(inController);
        }
    }

    private void PlayerJoin(int inPlayer)
    {
        if (PlayersJoining.Contains(inPlayer))
        {//Found in joining queue, so ignore - input spam?
            return;
        }
        PlayersQuitting.Remove(inPlayer);//Ensure not in the quitting queue
        // When popups are already pending, the animator is told to hurry up so the queue clears
        // faster.
        if ((PlayersQuitting.Count + PlayersJoining.Count) > 0)
        {//If already ones in the queue, play the animation faster to show we're processing
            myAnimator.SetTrigger("HurryUp");
        }
        PlayersJoining.Add(inPlayer);
        CheckStartNextPopup();
    }

    private void PlayerQuit(int inPlayer)
    {
        if (PlayersQuitting.Contains(inPlayer))
        {//Found in quitting queue, so ignore - input spam?
            return;
        }
        PlayersJoining.Remove(inPlayer);//Ensure not in the joining queue
        if ((PlayersQuitting.Count + PlayersJoining.Count) > 0)
        {//If already ones in the queue, play the animation faster to show we're processing
            myAnimator.SetTrigger("HurryUp");
        }
        PlayersQuitting.Add(inPlayer);
        CheckStartNextPopup();
    }

    //Called at end of each queue to prepare for the next popup
    private void Event_AnimDone()
    {//This main trigger starts process, and the check done event keeps it chugging along
        amReady = true;
        CheckStartNextPopup();
    }

    private void CheckStartNextPopup()
    {//Defer until ready flipflop set, and there are popups to process
        if ((!amReady) || ((PlayersJoining.Count + PlayersQuitting.Count) == 0))
        {
            return;
        }
        // Joins are shown before quits.
        bool inJoin = PlayersJoining.Count > 0;
        int inP = inJoin ? (PlayersJoining[0]) : (PlayersQuitting[0]);
        // Removed from both lists; the entry exists in only one.
        PlayersJoining.Remove(inP);
        PlayersQuitting.Remove(inP);
        NewPopup(inJoin, inP);
    }

    private void NewPopup(bool inJoin, int inPlayer)
    {
        Color col = UI_PlayerControllers.ActiveControllerColor(inPlayer);
        // Player numbers are zero-based internally, so slot 0 is shown as Player 1.
        JoinMessage.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(col) + ">Player " + (inPlayer + 1) + "</color>\n" + (inJoin ? "Connected" : "<color=red>Disconnected</color>");
        Controller.color = inJoin ? col : UI_PlayerControllers.InactiveControllerColor();
        myAnimator.Play("Join");
        // Blocks new popups until Event_AnimDone reopens the gate.
        amReady = false;//Prepare for ignoring anim triggers
    }
}
