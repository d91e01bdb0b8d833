/*
 * Links a sub-window to its UI_Profile and registers it, so ShowWindow only refreshes it
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Window : MonoBehaviour
{
	[HideInInspector] public UI_Profile linkUI_Profile;
	public Button myProfileButton;

	public void LinkToUIProfile(UI_Profile inProfile)
	{
		linkUI_Profile = inProfile;
		// A null profile only clears the link and registers nothing.
		if(inProfile)
			inProfile.InitUIElement(this);
	}
}
