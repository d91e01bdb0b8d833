/*
 * Holds the serializable settings for one interaction purpose: highlight and in-use text, a color,
 * timers, an icon, a success effect, a priority and a lock flag, with property wrappers around the
 * private fields. Instances come from the constructors or from ClonePurpose, which copies field by
 * field. A list of them can be ordered with SortByPriority, where locked entries sink below
 * unlocked ones. Completing a purpose fires its completion event and clears the tracked event
 * unless it is marked repeatable. Changing the lock asks the owning Interactive_Main to refresh
 * its purpose list.
 */
using UnityEngine;


[System.Serializable]
public class InteractivePurpose : EventPurpose
{
    public string Get_TextHighlight
    {
        get
        {
            return Text_Highlight;
        }
        set
        {
            Text_Highlight = value;
        }
    }
    public string Get_TextUse
    {
        get
        {
            return Text_Use;
        }
        set
        {
            Text_Use = value;
        }
    }
    public float Get_TimeGoal
    {
        get
        {
            return Time_Goal;
        }
        set
        {
            Time_Goal = value;
        }
    }
    public float Get_TimeDisuse
    {
        get
        {
            return Time_Disuse;
        }
        set
        {
            Time_Disuse = value;
        }
    }
    public float Get_TimeDelay
    {
        get
        {
            return Time_Delay;
        }
        set
        {
            Time_Delay = value;
        }
    }
    public float Get_StartBonus
    {
        get
        {
            return Time_StartBonus;
        }
        set
        {
            Time_StartBonus = value;
        }
    }
    public ColorCategories Get_UseColor
    {
        get
        {
            return UseColor;
        }
        set
        {
            UseColor = value;
        }
    }




    /// <summary>
    /// These defaults apply to inspector-authored entries and to the parameterless constructor; the
    /// Range attributes only bound inspector editing, not values set through the properties or
    /// SetUseTimers.
    /// </summary>
    [Space(10)] [Header("	INTERACTION")] [SerializeField] private string Text_Highlight = "Hack";
    [SerializeField] private string Text_Use = "Hacking";
    [SerializeField] private ColorCategories UseColor = ColorCategories.Blue;
    [Space(10)] [SerializeField] [Range(0, 60)] private float Time_Goal = 3;
    [SerializeField] [Range(0, 60)] private float Time_Disuse = 5;
    [SerializeField] [Range(-1, 60)] private float Time_Delay = 1;
    [SerializeField] [Range(-1, 60)] private float Time_StartBonus = 0.1f;
    [SerializeField] public Sprite Icon;
    public GameObject SuccessBurst;
    [Space(10)] [Range(0, 999)] public int Priority;
    public float SortingTiebreaker;
    public Interactive_Main.InteractiveEvents myAutoEvent;
    public bool Locked;


    public InteractivePurpose()
    {
    }
    /// <summary>
    /// Sets the EventPurpose serial number and tracked event alongside the display fields; the
    /// timers keep their field defaults.
    /// </summary>
    public InteractivePurpose(string inSerialNumber, string inTrackedEvent, string inHighlight, string inUse, ColorCategories inColor)
    {
        SerialNumber = inSerialNumber;
        TrackedEvent = inTrackedEvent;
        Text_Highlight = inHighlight;
        Text_Use = inUse;
        UseColor = inColor;
    }
    /// <summary>
    /// Leaves SerialNumber and TrackedEvent at their EventPurpose defaults.
    /// </summary>
    public InteractivePurpose(string inHighlight, string inUse, ColorCategories inColor)
    {
        Text_Highlight = inHighlight;
        Text_Use = inUse;
        UseColor = inColor;
    }

    /// <summary>
    /// Takes its arguments in the order goal, disuse, delay, and leaves Time_StartBonus unchanged.
    /// </summary>
    public void SetUseTimers(float inGoal, float inDisuse, float inDelay)
    {
        Time_Goal = inGoal;
        Time_Delay = inDelay;
        Time_Disuse = inDisuse;
    }
    /// <summary>
    /// Resources.Load returns null when nothing is found at the path, so a bad path clears Icon
    /// through the Sprite overload.
    /// </summary>
    public void SetUseIcon(string inPath)
    {
        SetUseIcon(Resources.Load<Sprite>(inPath));
    }
    public void SetUseIcon(Sprite inSprite)
    {
        Icon = inSprite;
    }
    /// <summary>
    /// Copies the EventPurpose fields through CloneInit, then copies the interaction fields onto a
    /// fresh instance.
    /// </summary>
    public static InteractivePurpose ClonePurpose(InteractivePurpose inPurpose)
    {
        InteractivePurpose CP = new InteractivePurpose();
        CP.CloneInit(inPurpose);
        CP.Text_Highlight = inPurpose.Text_Highlight;
        CP.Text_Use = inPurpose.Text_Use;
        CP.UseColor = inPurpose.UseColor;
        CP.Time_Goal = inPurpose.Time_Goal;
        // The copy's disuse time is held at 0.0001 or more, so a zero on the source becomes 0.0001
        // while 5 stays 5.
        CP.Time_Disuse = Mathf.Max(0.0001f, inPurpose.Time_Disuse);
        CP.Time_Delay = inPurpose.Time_Delay;
        CP.Time_StartBonus = inPurpose.Time_StartBonus;
        CP.Icon = inPurpose.Icon;
        CP.SuccessBurst = inPurpose.SuccessBurst;
        CP.Priority = inPurpose.Priority;
        CP.myAutoEvent = inPurpose.myAutoEvent;
        CP.Locked = inPurpose.Locked;

        return CP;
    }
    /// <summary>
    /// Comparison for List.Sort that puts higher Priority first; each side's key is its Priority
    /// plus the other side's tiebreaker times 0.0001, minus 9999 when locked. Example: a is
    /// Priority 5 and unlocked, b is Priority 10 and locked: b's key is -9989 and a's key is 5, so
    /// the result is -1 and a sorts first. At equal priority, the entry with the larger
    /// SortingTiebreaker sorts later.
    /// </summary>
    public static int SortByPriority(InteractivePurpose a, InteractivePurpose b)
    {
        return (b.Priority + (a.SortingTiebreaker * 0.0001f) - (b.Locked ? 9999 : 0)).CompareTo(a.Priority + (b.SortingTiebreaker * 0.0001f) - (a.Locked ? 9999 : 0));
    }

    /// <summary>
    /// Fires the completion event with value 1, then clears TrackedEvent unless it contains
    /// "repeat" in any letter case, so a repeatable purpose keeps its event for later completions.
    /// </summary>
    public void CompleteMe(Target_Object inActivator)
    {
        ProcessCompletionEvent(1, inActivator);

        if (!TrackedEvent.ToLower().Contains("repeat"))
        {
            TrackedEvent = "";
        }
    }

    public void SetLockedStatus(bool inLocked)
    {
        // The flag is stored before the owner refresh so the refresh sees the new value; nothing
        // is refreshed when there is no owner.
        Locked = inLocked;
        if (myOwner)
        {
            ((Interactive_Main)myOwner).RefreshPurposeList(true);
        }
    }
    /// <summary>
    /// Applies the BoolOps operator to the current lock state and goes through the bool overload,
    /// so the owner refresh still runs.
    /// </summary>
    public void SetLockedStatus(PriteVan.BoolOps inToggle)
    {
        SetLockedStatus(PriteVan.AlterBoolByOperator(Locked, inToggle));
    }
}
