/*
 * Shows an older tooltip prefab at the mouse position. CreateTooltip ends any tooltip already
 * shown and loads a fresh prefab, which it records in the static currentTooltip. Init then fills
 * the texts and places the panel at the clamped mouse position plus an offset. End destroys the
 * canvas of the current tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_Tooltip_OLD : MonoBehaviour
{
    public static UI_Tooltip_OLD currentTooltip;

    public Text myTitle;
    public Text myText;
    public RectTransform infoPanel;
    public Canvas myCanvas;
    private Vector3 screenPoint;

    /// <summary>
    /// This is the stillness threshold that TooltipTracker compares against.
    /// </summary>
    public static float hoverTime = 15f;

    private bool updatedPosition;

    public void Init(Vector2 inOffset, string inTitle, string inText)
    {
        myTitle.text = inTitle;
        myText.text = inText;
        screenPoint = new Vector2(Keystroke_Manager.MousePosition_X_Clamped, Keystroke_Manager.MousePosition_Y_Clamped) + inOffset;

        transform.localPosition = Vector3.up * -9000f;
        SetPosition(screenPoint);
    }

	private void Update ()
    {
    }

    public static UI_Tooltip_OLD CreateTooltip(Vector2 inOffset, UI_Popup.UI_Strings inStrings)
    {
        if (currentTooltip) currentTooltip.End();
        UI_Tooltip_OLD tooltip = ((GameObject)Instantiate(Resources.Load("UI/UI_Tooltip"))).GetComponent<UI_Tooltip_OLD>();
        currentTooltip = tooltip;
        tooltip.Init(inOffset, inStrings.myTitle, inStrings.myText);
        return tooltip;
    }
    public void End()
    {
        Destroy(currentTooltip.myCanvas.gameObject);
    }

    public void SetPosition(Vector3 inScreenPoint)
    {
        // The origin is moved to the canvas centre by subtracting half the pixel rect. A clamp
        // then keeps the whole panel 5 pixels inside the canvas. For a 1600x900 rect, the point
        // (100,50) and a 300x200 panel, the result (-700,-400) is clamped to (-645,-345), then
        // divided by a scaleFactor of 2 to give (-322.5,-172.5) in local units.
        Vector3 pos = (Vector3.left * myCanvas.pixelRect.width / 2f + Vector3.down * myCanvas.pixelRect.height / 2f);
        pos.x += inScreenPoint.x; pos.y += inScreenPoint.y;

        float overlap = 5f;
        pos.x = Mathf.Clamp(pos.x, (-myCanvas.pixelRect.width + infoPanel.sizeDelta.x) / 2f + overlap, (myCanvas.pixelRect.width - infoPanel.sizeDelta.x) / 2f - overlap);
        pos.y = Mathf.Clamp(pos.y, (-myCanvas.pixelRect.height + infoPanel.sizeDelta.y) / 2f + overlap, (myCanvas.pixelRect.height - infoPanel.sizeDelta.y) / 2f - overlap);

        pos /= myCanvas.scaleFactor;
        infoPanel.localPosition = pos;
    }
}
