/*
 * Drives a Button's images and objects by hand instead of using Unity's transition types. Start
 * records each Toggleables image's colour and the button's highlighted colour. Update polls the
 * EventSystem selection and applies actionSelected or actionDeselected when it changes. SelectMe,
 * called from outside, applies roll-over or roll-out and shows or hides SelectObjects. Without a
 * Button on the same object, the component disables itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_ButtonSelectedToggle : MonoBehaviour {
    // ==================================================================================
    // Change Color and display things onMouse-Over
    // Intentionally NOT using a 
    //  Color> Tint
    //  Sprite> Swap
    //  Animation> animations
    //  transition type
    // ... which I actually tried at first, but it locked up in behaviour, so we're free-bootin' it
    // ==================================================================================

    public enum ButtonAction
    {
        None, Enable, Disable, ColorHighlight, ColorNormal
    }

    /// <summary>
    /// ColorNormal looks up this dictionary, so every image it acts on must have been in
    /// Toggleables when Start ran.
    /// </summary>
    public Dictionary<Image, Color> toggleDefaultColors;
    Color highlightColor;

    public Image[] Toggleables = new Image[0];
    public GameObject[] SelectObjects = new GameObject[0];
    public ButtonAction actionRollOver;
    public ButtonAction actionRollOut;
    public ButtonAction actionClick;
    public ButtonAction actionSelected;
    public ButtonAction actionDeselected;


    Button myButton;
    /// <summary>
    /// Holds the selection state last handled, so actions fire only on changes.
    /// </summary>
    bool amSelected;

    void Start ()
    {
        myButton = GetComponent<Button>();
        if (myButton)
        {
            highlightColor = myButton.colors.highlightedColor;
            toggleDefaultColors = new Dictionary<Image, Color>();
            for (int i = 0; i < Toggleables.Length; i++)
            {
                toggleDefaultColors.Add(Toggleables[i], Toggleables[i].color);
            }
        }
        else
            enabled = false;
    }
	void Update ()
    {
        // If amSelected is false and this object has just become selected, actionSelected runs and
        // amSelected flips to true.
        if (amSelected == (EventSystem.current.currentSelectedGameObject == gameObject))
            return;

        for (int i = 0; i < Toggleables.Length; i++)
            PerformAction(Toggleables[i], amSelected ? actionDeselected : actionSelected);
        amSelected = !amSelected;
	}

    /// <summary>
    /// Enable and Disable switch the image's GameObject on or off. ColorHighlight uses the button's
    /// highlighted colour captured in Start.
    /// </summary>
    public void PerformAction(Image inToggleable, ButtonAction inAction)
    {
        if (inAction == ButtonAction.None)
            return;
        if (inAction == ButtonAction.Enable || inAction == ButtonAction.Disable)
            inToggleable.gameObject.SetActive(inAction == ButtonAction.Enable);
        else if(inAction == ButtonAction.ColorHighlight)
            inToggleable.color = highlightColor;
        else if (inAction == ButtonAction.ColorNormal)
            inToggleable.color = toggleDefaultColors[inToggleable];
    }
    

    public void SelectMe(bool inSelected)
    {
        // Pointer actions are ignored while the button is missing or not interactable.
        if (!myButton || !myButton.interactable)
            return;

        for (int i = 0; i < Toggleables.Length; i++)
        {
            if (inSelected)
                PerformAction(Toggleables[i], actionRollOver);
            else
                PerformAction(Toggleables[i], actionRollOut);
        }

        // SelectObjects follow inSelected directly, whatever actions are set.
        for (int i = 0; i < SelectObjects.Length; i++)
            SelectObjects[i].SetActive(inSelected);
    }

}
