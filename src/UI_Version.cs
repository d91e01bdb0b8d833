/*
 * Writes the game version and shows or hides a modded icon on the most recently started widget.
 * ResetVersion does nothing until a widget has started.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Version : MonoBehaviour
{
    public static UI_Version currentWidget;
    public Text Text_Version;
    public Image Image_Mods;

    void Start ()
    {
        currentWidget = this;
        ResetVersion();
	}

    public static void ResetVersion()
    {
        if (!currentWidget) return;
        currentWidget.Text_Version.text = "MADNESS: Project Nexus " + Game_Manager.ReturnGameVersion();
        currentWidget.Image_Mods.enabled = Mod_Manager.GameIsModded();
    }
}
