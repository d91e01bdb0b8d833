/*
 * Each frame, colours child Text and additionalObjects with colorActive when this object's Button
 * or Toggle is interactable, and with colorDisabled otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ButtonTextMatcher : MonoBehaviour {

    Text[] myText;
    Button myButton;
    Toggle myToggle;

    public bool textAutoIncluded = true;

    public Color colorActive = Color.white;
    public Color colorDisabled = Color.grey;

    public MaskableGraphic[] additionalObjects;

    Color thisColor;

    void Awake () {
        myButton = GetComponent<Button>();
	    myToggle = GetComponent<Toggle>();
        // Passing true includes inactive children.
        myText = GetComponentsInChildren<Text>(true);
    }
	
	void Update ()
    {
	    // With neither a Button nor a Toggle, the disabled colour is used.
	    if ((myButton && myButton.interactable) || (myToggle && myToggle.interactable))
            thisColor = colorActive;
        else
            thisColor = colorDisabled;

        if (textAutoIncluded)
        {
            for (int i = 0; i < myText.Length; i++)
                myText[i].color = thisColor;
        }

        for (int i = 0; i < additionalObjects.Length; i++)
        {
            // Null entries are skipped.
            if (additionalObjects[i])
                additionalObjects[i].color = thisColor;
        }
    }
}
