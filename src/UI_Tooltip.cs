/*
 * Shows a hover tooltip for a UI element. The window appears only after the pointer has rested on
 * the element for a set time, and it closes only after a decay once the pointer leaves. Awake
 * builds the title and text and attaches an EventTrigger_Tooltip. That trigger calls
 * Event_RollOver and Event_RollOut, which switch on Update. Update fills or drains a hover meter
 * and then calls CreateTooltip or EndMe. Every instance shares one popup window and a static
 * record of which tooltip owns it, so only one tooltip is visible at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI_Tooltip : MonoBehaviour
{
    private static UI_Tooltip currentTooltip;
    private static UI_Ref_Storage popupWindow;
    /// <summary>
    /// CustomTitle and CustomText are the text shown to the player; for the Attribute and Tokens
    /// types, ConvertTypeToText overwrites whatever the inspector holds.
    /// </summary>
    public string CustomTitle = ""; [TextArea(3, 5)] public string CustomText = "";
    public Canvas ParentCanvas;

    public enum TooltipType {Custom,
        Attribute, Tokens,
    };
    public TooltipType Type;
    [Space(20)] public AttributeList myAttribute;

    public enum StatValues
    {
        NONE, Damage,Piercing,Accuracy,Range,Ammo,Recoil,RoF,Loudness,
        Recovery, MeleeDamage, MeleePiercing, MeleeType,
        Defense, Durability, 
        Shuriken, Improvised, Bonus, Heavy, 
        Armor,Encumber,
        Shots,Spread,Heatseek,Gravity,Speed,Accel,
        AoE,DoT,Splosive,
        Debuff
    }


    /// <summary>
    /// This is the hover-meter level at which the window opens. With a step of 1 per update,
    /// opening takes 25 updates, and draining at 1.5 times that rate takes 17 updates.
    /// </summary>
    private static float OverlapTimeTilOpen = 25f;
    /// <summary>
    /// The meter rises while hovered and falls otherwise; it is always kept between 0 and
    /// OverlapTimeTilOpen.
    /// </summary>
    private float overlapValue;
    private bool amHovered;

    /// <summary>
    /// The array must hold at least two strings: index 0 is the title and index 1 is the body.
    /// </summary>
    public void Init(string[] inTitleText)
    {
        Init(inTitleText[0], inTitleText[1]);
    }
    public void Init(string inTitle, string inText)
    {
        CustomTitle = inTitle; CustomText = inText;
        Init();
    }
    private void Init()
    {
        // Disabling the component stops Update from running until a pointer event turns it back
        // on.
        enabled = false;
        ConvertTypeToText();
        // The title is uppercased after the type conversion, so generated titles are uppercased
        // too.
        CustomTitle = CustomTitle.ToUpper();

        if(CustomTitle == "" && CustomText == "")
        {
            Debug.LogWarning("UH OH! Tooltip Empty: " + name, this);
        }
    }
    private void Awake()
    {
        // When tooltips are turned off in the options, the component removes itself before any
        // trigger is attached, so the element never reacts to hover.
        if(!Game_Manager.gameOptions.UI_Tooltips_Enabled) {
            Destroy(this); return;
        }
        Init();
        gameObject.AddComponent<EventTrigger_Tooltip>().linkedToolTip = this;
        // If no canvas was assigned, the nearest Canvas among the parents is used for placing the
        // window.
        if (!ParentCanvas) ParentCanvas = GetComponentInParent<Canvas>();
    }

    /// <summary>
    /// The text is built once per Init, so a Tokens tooltip keeps the wording chosen at that moment
    /// even if the world record changes later.
    /// </summary>
    private void ConvertTypeToText()
    {
        switch (Type)
        {
            case TooltipType.Attribute:
                CustomTitle = myAttribute.ToString();
                CustomText = Stats_Manager.AttributeDescriptions[myAttribute];
                CustomText += "\n\n" + myAttribute.ToString() + " affects the following actions:";

                // Each action tied to the attribute adds one line. The action's first description
                // entry is shown in yellow and its second in italics, so every entry needs at
                // least two strings.
                foreach(var pair in Stats_Manager.ActionsByAttribute[myAttribute])
                {
                    CustomText += "\n";
                    CustomText += "<color=yellow>" + Stats_Manager.ActionDescriptions[pair][0] + "</color>";
                    CustomText += " <i>" + Stats_Manager.ActionDescriptions[pair][1] + "</i>";
                }

                break;
            case TooltipType.Tokens:
                if(Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueFence))
                {
                    CustomTitle = "Boon Tokens";
                    CustomText = "A bizarre currency of favors. These tokens can be exchanged for odd gifts from <color=#88FF88>the Fence</color> <color=white>outside the HQ,</color> or for <color=white>custom alterations at your Loft.</color>" +
                        "\n\nAcquire more by defeating new stages on higher difficulties, or by releasing them from special opponents during infinite waves.";
                }
                else
                {
                    CustomTitle = "Strange Tokens";
                    CustomText = "These mysterious tokens reverberate in your hand. I wonder what they're for...";
                }
                break;
            default:
                break;
        }
    }

    private void Update()
    {
        // Opening uses the step timeReal, while closing drains at 1.5 times that step.
        if (amHovered) overlapValue = Mathf.MoveTowards(overlapValue, OverlapTimeTilOpen, Game_Manager.timeReal);
        else overlapValue = Mathf.MoveTowards(overlapValue, 0f, Game_Manager.timeReal * 1.5f);

        // The window hides only after the meter has fully drained. Rolling back over the element
        // during the drain keeps it open.
        if (!amHovered && overlapValue <= 0f) EndMe();
        if (amHovered && overlapValue >= OverlapTimeTilOpen) CreateTooltip();
    }

    /// <summary>
    /// Claims the shared window, fills it and places it near the mouse, clamped inside the canvas.
    /// </summary>
    private void CreateTooltip()
    {
        if (currentTooltip == this) return;
        // Update is stopped while the window is shown, so the meter stays full until the pointer
        // leaves.
        enabled = false;
        if(currentTooltip) currentTooltip.EndMe();
        currentTooltip = this;

        // The window prefab is loaded lazily on first use and then reused by every tooltip.
        if (!popupWindow) popupWindow = (Instantiate(Resources.Load("UI/UI_Tooltip_Window")) as GameObject).GetComponent<UI_Ref_Storage>();
        popupWindow.Text[0].text = CustomTitle;
        popupWindow.Text[1].text = CustomText;
        // The layout is rebuilt at once so that the text's sizeDelta reflects the new content
        // before it is used for clamping below.
        LayoutRebuilder.ForceRebuildLayoutImmediate(popupWindow.Transforms[0]);
        Canvas.ForceUpdateCanvases();

        Vector3 pos = Vector3.zero, mpos = Input.mousePosition;
        popupWindow.gameObject.SetActive(true);
        popupWindow.transform.SetParent(ParentCanvas.transform); 
        popupWindow.transform.localScale = Vector3.one;
        popupWindow.transform.rotation = ParentCanvas.transform.rotation;
        popupWindow.transform.position = ParentCanvas.transform.position;

        Vector2 cSize = ParentCanvas.GetComponent<RectTransform>().sizeDelta;
        // The mouse position is mapped to canvas-centred units. For a 1920x1080 canvas and screen
        // with the mouse at (1800,900), x = 1920*(0.9375-0.5) = 840 and y = 1080*(0.833-0.5) =
        // 360, then 330 after the 30-unit drop.
        pos.x = cSize.x * ((mpos.x / Screen.width) - 0.5f);
        pos.y = cSize.y * ((mpos.y / Screen.height) - 0.5f);
        pos.y -= 30f;

        float cscale = popupWindow.Text[1].rectTransform.lossyScale.x/ParentCanvas.transform.lossyScale.x;
        float wlimit = Screen.width / 100f;
        float hlimit = Screen.height / 100f;
        float w = popupWindow.Text[1].rectTransform.sizeDelta.x * cscale;
        float h = popupWindow.Text[1].rectTransform.sizeDelta.y * cscale;
        // The window is kept inside the canvas with a margin of 1% of the screen size. For a width
        // w of 400, the largest x is (1920-400)/2 - 19.2 = 740.8, so the 840 from above becomes
        // 740.8.
        pos.x = Mathf.Clamp(pos.x, (-cSize.x + w) / 2f + wlimit, (cSize.x - w) / 2f - wlimit);
        pos.y = Mathf.Clamp(pos.y, (-cSize.y + h) / 2f + hlimit, (cSize.y - h) / 2f - hlimit);
        popupWindow.Transforms[0].localPosition = pos;
    }
    /// <summary>
    /// Every instance stops its Update here, but only the current owner clears the shared window.
    /// </summary>
    public void EndMe()
    {
        enabled = false;
        if (currentTooltip != this) return;
        currentTooltip = null;
        if(popupWindow) popupWindow.gameObject.SetActive(false);
    }
    public void Event_RollOver()
    {
        enabled = true; amHovered = true;
        // If any tooltip is already showing, the new one opens immediately without waiting for the
        // meter.
        if (currentTooltip) CreateTooltip();
    }
    public void Event_RollOut()
    {
        enabled = true; amHovered = false;
    }
}

/// <summary>
/// Forwards pointer events on the same GameObject to the linked tooltip. A click hides the window
/// straight away.
/// </summary>
class EventTrigger_Tooltip : UnityEngine.EventSystems.EventTrigger
{
    public UI_Tooltip linkedToolTip;
    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData data)
    {
        linkedToolTip.Event_RollOver();
    }
    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
    {
        linkedToolTip.Event_RollOut();
    }
    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
    {
        linkedToolTip.EndMe();
    }
}
