/*
 * A usable world object whose enabled state and interactability switch four lists of GameObjects
 * on and off, and which owns a completion ticket whose actions are initialised in Awake.
 * EventPurposes are attached through RegisterPurpose, which records the owner and counts the
 * purpose in Event_Manager by serial number; EndPurpose removes that count. When a purpose
 * completes, ProcessCompletionEvent runs the owner's ticket at once and queues a TrackedEvent
 * condition carrying the amount.
 */
using Popup;
using System.Collections.Generic;
using UnityEngine;

public class Event_Object : Useable_Object{
	[Space(10.0f)]
	public Event_Ticket CompletionEvent;

	[Space(10.0f)]
	public List<GameObject> EnabledObjects = new List<GameObject>();
	public List<GameObject> DisabledObjects = new List<GameObject>();
	public List<GameObject> UnlockedPurposeObjects = new List<GameObject>();
	public List<GameObject> LockedPurposeObjects = new List<GameObject>();
	[Tooltip("When I'm locked, don't enable my Enabled/Disabled Objects")]
	public bool OnlyShowLockedObjectsWhenLocked = false;

	Popup_Speech myPopupComplete;

    void Awake() {
        Init();
	}
	/// <summary>
	/// A subclass that overrides Init has to call base.Init, or the room lookup and the ticket's
	/// action setup are skipped.
	/// </summary>
	protected virtual void Init() {
		Init_StaticObject();

        FindRoom();
        if (CompletionEvent != null)
        {
            for (int i = 0; i < CompletionEvent.Actions.Count; i++)
            {
                CompletionEvent.Actions[i].InitParameters();
            }
        }
	}

	/// <summary>
	/// Null or destroyed entries are skipped. Example for a locked object with inEnabled true: the
	/// Disabled and Unlocked lists go off and the Locked list goes on. The Enabled list goes on
	/// only if OnlyShowLockedObjectsWhenLocked is false. With inEnabled false, only the Disabled
	/// list is switched on.
	/// </summary>
	public void SetObjectsEnabledByUseable(bool inEnabled) {
		for (int i = 0; i < EnabledObjects.Count; i++) {
			if (EnabledObjects[i]) {
				EnabledObjects[i].SetActive(inEnabled && (!OnlyShowLockedObjectsWhenLocked || ReturnAmInteractable()));
			}
		}
		for (int i = 0; i < DisabledObjects.Count; i++) {
			if (DisabledObjects[i]) {
				DisabledObjects[i].SetActive(!inEnabled);
			}
		}
		for (int i = 0; i < UnlockedPurposeObjects.Count; i++) {
			if (UnlockedPurposeObjects[i]) {
				UnlockedPurposeObjects[i].SetActive(inEnabled && ReturnAmInteractable());
			}
		}
		for (int i = 0; i < LockedPurposeObjects.Count; i++) {
			if (LockedPurposeObjects[i]) {
				LockedPurposeObjects[i].SetActive(inEnabled && !ReturnAmInteractable());
			}
		}
	}
    /// <summary>
    /// By default, being interactable simply means this component is enabled.
    /// </summary>
    public virtual bool ReturnAmInteractable() {
        return this.enabled;
    }

    public virtual void ApplyStartupPrograms() {
    }

	public virtual void AddPurpose(EventPurpose inPurpose) {
	}
	public void RegisterPurpose(EventPurpose inPurpose) {
		// The owner is set first, so ProcessCompletionEvent can reach this object's
		// CompletionEvent.
		inPurpose.myOwner = this;
		Event_Manager.RegisterPurpose(inPurpose);
	}
	public virtual void SetUseable(){
	}

	//When EventPurpose is complete; 
	public virtual void EndPurpose(EventPurpose inPurpose) {
		Event_Manager.ClearPurpose(inPurpose);
	}
    public void PopupTextOnComplete(EventPurpose inPurpose, Transform linkedObject) {
        // Any earlier completion popup is ended, so only one shows at a time.
        if (myPopupComplete) {
            myPopupComplete.EndPopup();
        }

        if (inPurpose.Get_PopupComplete.Count > 0) {
            string randomPopup = PriteVan.RandomElement(inPurpose.Get_PopupComplete);
            // The popup's duration grows with the line: a 20-character line gives 180 + floor(50)
            // = 230.
            myPopupComplete = UI_Popup.CreatePopup(UI_Popup.PopupType.Speech, linkedObject, myRoom, null, randomPopup, 180 + Mathf.FloorToInt(randomPopup.Length * 2.5f), 1.0f, Vector3.up * 2.0f) as Popup_Speech;
        }
    }
}
[System.Serializable]
public class EventPurpose {
	[HideInInspector] public Event_Object myOwner;

	public List<string> Get_PopupComplete {
        get { return Popup_Complete; }
        set { Popup_Complete = value; }
    }

    [Space(10.0f)]
    public string SerialNumber = "";
    [Header("Add \"repeat\" to make TrackedEvent repeat!")]
    [Tooltip("NOTE: Tracked event will wipe after a single use if this Purpose was set to Repeating = TRUE, UNLESS you include the word \"REPEAT\" somewhere in the name!")]
    public string TrackedEvent = "";
    [Space(10.0f)]
	public bool Repeating;
	public bool RunOwnerInteractiveCompletionEvent = false;
	[Space(10.0f)]
	[SerializeField][TextArea(1,15)]
	protected List<string> Popup_Complete = new List<string>();

	public bool AmModdedTask { get; set; }
	
	/// <summary>
	/// By default an empty array leaves the existing lines in place; passing false lets an empty
	/// array clear them.
	/// </summary>
	public void SetPopupComplete(string[] inPopups, bool skipIfEmpty = true){
		if (skipIfEmpty && inPopups.Length == 0) { return; }
		Popup_Complete = new List<string>(inPopups);
	}
	/// <summary>
	/// Copies the settings into a new popup list, so the two purposes don't share it. myOwner and
	/// AmModdedTask are not copied.
	/// </summary>
	public void CloneInit(EventPurpose inPurpose) {
        SerialNumber = inPurpose.SerialNumber;
        TrackedEvent = inPurpose.TrackedEvent;
        Repeating = inPurpose.Repeating;
		RunOwnerInteractiveCompletionEvent = inPurpose.RunOwnerInteractiveCompletionEvent;
		Popup_Complete = new List<string>(inPurpose.Popup_Complete);
	}

    public void ProcessCompletionEvent(int inAmount, Mobile_Object inActivator) {
        if (RunOwnerInteractiveCompletionEvent && myOwner && myOwner.CompletionEvent != null) {
            for (int i = 0; i < myOwner.CompletionEvent.Actions.Count; i++) {
                // These values are written into the owner's shared ticket, so they stay set after
                // the run until the next completion overwrites them.
                myOwner.CompletionEvent.Actions[i].ActivatingCharacter = inActivator;
                myOwner.CompletionEvent.Actions[i].ActivatingInteractive = myOwner;
            }
            Event_Manager.CheckAndRunEventTicket(myOwner.CompletionEvent);
        }
        // An empty TrackedEvent skips the queued check. The string and the amount travel in the
        // parameters for TrackedEvent conditions to match.
        if (TrackedEvent != "") {
            var newCondition = new Parameters_ConditionCheck();
            newCondition.String = TrackedEvent;
            newCondition.AmountChange = inAmount;
            Event_Manager.CheckCondition(ConditionTypes.TrackedEvent, newCondition);
        }
    }
}
