/*
 * Shows one XP type's share of the arena XP as a colored bar and a number that count up together.
 * Init sets the type, value, speed and fill share, then disables the component. StartCounter
 * re-enables it so Update runs, and Update removes the component once the shown value reaches the
 * target. Event_AppearComplete hands control back to the arena screen to reveal the next icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StageEnd_XPIcon : MonoBehaviour
{
    public UI_StageEnd_Arena myUI;
    public Image myMask;
    public Image[] myBars;
    public Text myText;
    public Animator myAnimator;
    public XP.Types myType;

    private int myVal;
    private float showVal;
    private float myIncrement;
    private float myPercent;

    /// <summary>
    /// Only these types get a stat-card icon and type colors; others, such as None, keep the
    /// default look.
    /// </summary>
    private List<XP.Types> AllowedTypes = new List<XP.Types>()
    {
        XP.Types.Acrobatic,
        XP.Types.Unarmed,
        XP.Types.Ranged,
        XP.Types.Melee,
    };
    
    public void Init(XP.Types inType, int inValue, float inIncrement, float percentToFill)
    {
        myVal = inValue;
        myIncrement = inIncrement;
        myPercent = percentToFill;
        myType = inType;
        if (AllowedTypes.Contains(inType))
        {
            if (StatCard_Base.ReturnCardByName<StatCard_XP>(inType.ToString()))
                myBars[1].sprite = myMask.sprite = StatCard_Base.ReturnCardByName<StatCard_XP>(inType.ToString()).Icon;
            else
                Debug.LogWarning(
                    $"<color=orange>BAD EXP TYPE detected! [TEST #1] </color> (Type: {inType})");
            myBars[0].color = myBars[1].color = XP.ReturnTypeColor(inType);
            myText.color = Color.Lerp(Color.white, XP.ReturnTypeColor(inType), 0.25f);
            myBars[0].fillAmount = myBars[1].fillAmount = 0;
        }
        myText.gameObject.SetActive(false);
        enabled = false;
    }

    public void StartCounter()
    {
        enabled = true;
        myText.gameObject.SetActive(true);
    }

    void Update()
    {
        // Because of the ceiling, the count finishes once showVal is within one below myVal. The
        // rest of this frame still runs, and Destroy(this) removes only this component, so the
        // icon stays visible.
        if (Mathf.CeilToInt(showVal) == myVal)
        {
            enabled = false;
            Destroy(this);
        }
        if (myUI.PressingSkip() || myUI.DisplayAtTargetValue())
            showVal = myVal;
        else
            showVal = Mathf.MoveTowards(showVal, myVal, Game_Manager.timeReal * myIncrement);
        myText.text = Mathf.RoundToInt(Mathf.Min(showVal, myVal)).ToString();
        
        // The back bar leads the front bar by 0.05 fill; both reach their myPercent-based fill
        // when showVal reaches myVal.
        myBars[0].fillAmount = showVal / myVal * myPercent  + .05f;
        myBars[1].fillAmount = showVal / myVal * myPercent;

    }

    public void Event_AppearComplete()
    {
        myUI.EnableNextXPIcon();
    }

    [FMODUnity.EventRef] public string[] XpSounds = new string[4];
    
    public void PlaySound()
    {
        // The type's integer value indexes XpSounds, so types outside its range play nothing.
        if ((int)myType < 0 || (int)myType >= XpSounds.Length)
            return;
        
        Audio_Manager.PlaySound(XpSounds[(int)myType], 1);
    }
}
