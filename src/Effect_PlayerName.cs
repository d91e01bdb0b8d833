using UnityEngine;
using UnityEngine.UI;

public class Effect_PlayerName : MonoBehaviour 
{
    public Text NameText;
    public int PlayerNumber;
    /// <summary>
    /// Out-of-range player numbers and empty slots return early and leave the text as set in the
    /// editor.
    /// </summary>
    void Start()
    {
        // If !0-4
        if (Mathf.Clamp(PlayerNumber,0,Controller_Player.PlayerControllers.Length-1) !=PlayerNumber)
            return;

        // If no one is using it, don't worry about it
        if (!Controller_Player.PlayerControllers[PlayerNumber].myOwner)
            return;

        NameText.text = Controller_Player.PlayerControllers[PlayerNumber].myOwner.ReturnName();
    }
}
