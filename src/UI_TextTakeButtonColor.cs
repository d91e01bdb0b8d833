/*
 * Tints a Text, or an Image if there is no Text, to follow whether a linked button is
 * interactable. Start works out an on and an off colour once, and Update applies one of them every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;




public class UI_TextTakeButtonColor : MonoBehaviour
{
    private Text myText;
    private Image myImage;

    private Color originalColor;
    private Color buttonColor;
    private Color onColor;
    private Color offColor;

    public Button LinkedButton;
    public Vector2 OnOffColorMultiplier = Vector2.one;

    public bool ignoreButtonImageColor;



    private void Start()
    {
        myText = gameObject.GetComponent<Text>();
        // A Text component is preferred; the Image is looked up only when there is no Text.
        myImage = myText != null ? null : gameObject.GetComponent<Image>();

        if ((!myText && !myImage) || !LinkedButton)
            Destroy(this);


        originalColor = myText ? myText.color : myImage.color;
        // With ignoreButtonImageColor set, the element's own colour is used as the base instead of
        // the button image's colour.
        buttonColor   = ignoreButtonImageColor ? originalColor : LinkedButton.image.color;

        // A multiplier of 0 keeps the original colour and 1 uses the full button colour times the
        // button's tint; x sets the on colour and y the off colour.
        onColor  = Color.Lerp(originalColor, buttonColor * LinkedButton.colors.normalColor,    OnOffColorMultiplier.x);
        offColor = Color.Lerp(originalColor, buttonColor * LinkedButton.colors.disabledColor,  OnOffColorMultiplier.y);
    }

    private void Update()
    {
        if (myText)
            myText.color = LinkedButton.interactable ? onColor : offColor;
        else if (myImage)
            myImage.color = LinkedButton.interactable ? onColor : offColor;
    }
}
