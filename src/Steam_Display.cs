/*
 * Shows the Steam persona name in a Text label, or hides its own GameObject when Steam isn't
 * initialized.
 */
using UnityEngine;
using UnityEngine.UI;

using Steamworks;

public class Steam_Display : MonoBehaviour
{
    public Text Name;

    private void Start()
    {
        if (!SteamManager.Initialized)
        {
            gameObject.SetActive(false);
            return;
        }
        
        Name.text = SteamFriends.GetPersonaName();
    }
}
