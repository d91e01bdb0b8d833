/*
 * A hidden trigger volume that tracks which characters and weapons are inside it and reacts when
 * they enter and leave. Physics callbacks first filter for player one when PlayerOnly is set.
 * TriggerEnter and TriggerExit then update the occupant and serial sets, feed every
 * EventAreaPurpose, swap the idle animation and run the optional enter action. A purpose adds
 * matching objects to its tracked set and either completes at once or runs a timer, which can be
 * shown in a popup. Completions are queued and run after the scan. The component stays enabled
 * only while it has purposes or an enter action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class Event_Area : Event_Object {    

    /// <summary>
    /// Occupants are kept in a set, so an object entering twice is stored once.
    /// </summary>
    protected HashSet<Mobile_Object> myOccupants = new HashSet<Mobile_Object>();
    [HideInInspector]
    public bool PlayerInMe = false,
                AmOccupied = false;
    public HashSet<string> SerialNumbersInMe = new HashSet<string>();


    [Header("This specifically requires PLAYER ONE to activate it!")]
    [Space(20)]
    public bool PlayerOnly = true;
    [Space(10)]
    public List<GameObject> occupiedObjects = new List<GameObject>();
    /// <summary>
    /// Shared by every purpose that displays a timer; it is created by the first such purpose to
    /// start counting.
    /// </summary>
    Popup.Popup_Simple myTimerUI = null;

    [Header("     ANIM  ")]
    [Space(10)]
    public AnimationClip UseAnim;
    [Header("     EVENT  ")]
    [Space(10)]
    public EventTypes myEvent = EventTypes.None;
    public EventAreaPurpose.TrackType EventTrack_Type = EventAreaPurpose.TrackType.None;
    public string EventTrack_Serial = "";
    public Factions EventTrack_Faction = Factions.Any;
    public delegate void EventAction(World_Object inObj);
    public EventAction myEventEnter;

    protected Mobile_Object thisObj;
    string DebugContents;
    protected Item_Held thisItem;
    protected Combatant_Base thisChar;

    [Header("     PURPOSES  ")]
    [Space(10)]
    public List<EventAreaPurpose> allPurposes = new List<EventAreaPurpose>();
    /// <summary>
    /// Purposes whose completion is deferred until the current purpose scan finishes.
    /// </summary>
    List<EventAreaPurpose> purposesToComplete = new List<EventAreaPurpose>();
    [HideInInspector]
    public List<Cutscene.Cutscene_Instance> LinkedCutscenes = new List<Cutscene.Cutscene_Instance> (); 

    



    /// <summary>
    /// SetAutomaticEventActions runs before ApplyStartupPrograms because SetUseable reads
    /// myEventEnter to decide whether the component stays enabled.
    /// </summary>
    protected virtual void InitArea() {
        Init_StaticObject();
        FindRoom();
        CheckAnyPurposeActive();
        SetAutomaticEventActions();
        ApplyStartupPrograms();

        // The area's mesh serves only as an editor marker and is hidden at runtime.
        if (GetComponent<Renderer>()) GetComponent<Renderer>().enabled = false;
    }
    void Awake() {
        InitArea();
    }
    void Update() {
        RunUpdate();
    }
    protected virtual void RunUpdate() {

    }

    public bool PlayerUsingThisArea() {
        // True only when player one is inside, is pressing use, and the game is not paused.
        return PlayerInMe && Controller_Base.PlayerOne.myController.myType_Player.pressUse && !Game_Manager.ReturnPaused();
    }

    void OnEnable() {
        SetObjectsEnabledByUseable(true);
        // Turning the collider off and on makes physics re-detect overlaps, so objects already
        // inside get a fresh enter callback.
        myCollider.enabled = false;
        myCollider.enabled = true;
    }
    void OnDisable() {
        DisableMe();
    }
    protected virtual void DisableMe() {
        SetObjectsEnabledByUseable(false);
        // Without a usage animation nothing was applied to occupants, so there is nothing to
        // restore.
        if (!UseAnim) return;

        foreach (Mobile_Object thisOccupant in myOccupants) {
             if (thisOccupant && thisOccupant.tag == "Character") SetUsageAnimation(thisOccupant.GetComponent<Combatant_Base>(), false);
        }
    }
    void OnTriggerEnter(Collider inCollider) {
        if (PlayerOnly && !CheckCondition_Player(inCollider.gameObject)) return;
        TriggerEnter (inCollider);
        
    }
    void OnCollisionEnter(Collision inCollision) {
        if (PlayerOnly && !CheckCondition_Player(inCollision.collider.gameObject)) return;
        TriggerEnter(inCollision.collider);
    }
    /// <summary>
    /// Returns true only when the collider was accepted as an occupant; subclasses such as
    /// Event_Area_DeadDrop stop their own handling when it returns false.
    /// </summary>
    public virtual bool TriggerEnter (Collider inCollider) {
        if (inCollider.tag != "Character" && inCollider.tag != "Weapon") return false;

        //Decides how generic or not generic this should be as a thing....maybe we only need it to be a cut list of relevant types
        thisObj = inCollider.GetComponent<Mobile_Object>();
        // The base check only rejects a missing Mobile_Object; subclasses narrow it further.
        if (!CheckOccupantValid(thisObj)) return false;

        ObjectInMe_Add (thisObj);
        CheckAllAreaPurposes(thisObj, true);
        Debug_ListOfContents();
        if (inCollider.tag == "Character") {
            CheckLinkedCutscenes();
            if (UseAnim) SetUsageAnimation(thisObj as Combatant_Base, true);
        }

        // The enter action runs only while enabled and only for objects that pass the EventTrack
        // filters. Collision messages still reach a disabled component, which is why enabled is
        // checked here.
        if (enabled && myEventEnter != null && EventAreaPurpose.ReturnTrackTypeIsMatch(thisObj, EventTrack_Type, EventTrack_Faction, EventTrack_Serial)) myEventEnter(thisObj);

        return true;
    }
    void OnTriggerExit (Collider inCollider) {
        if (PlayerOnly && !CheckCondition_Player(inCollider.gameObject)) return;
        TriggerExit(inCollider);
    }
    /// <summary>
    /// Unlike entry, exit applies no occupant-validity check; removal from the sets simply has no
    /// effect for an object that was never added.
    /// </summary>
    protected virtual void TriggerExit (Collider inCollider) {
        if (inCollider.tag == "Character" || inCollider.tag == "Weapon") {
            thisObj = inCollider.GetComponent<Mobile_Object>();
            ObjectInMe_Remove (thisObj);
            CheckAllAreaPurposes(thisObj, false);
            Debug_ListOfContents();
        }

        if (inCollider.tag == "Character" && UseAnim) {
            try {SetUsageAnimation(thisObj as Combatant_Base, false);}
            catch { Debug.LogError("Idle Anim Event Area ERROR"); }
        }
      
    }
    void Debug_ListOfContents() {
    }

    public void SetUsageAnimation(Combatant_Base inChar, bool inUseAnim) {
        // On exit the idle slot is restored only while it still holds UseAnim, so an idle override
        // applied in the meantime by something else is left in place.
        if (!inUseAnim && inChar.myAnimator.myOverride[Catalog_Animations.DefaultAnimatorClips[Catalog_Animations.OverrideStates.Idle]] != UseAnim) return;

        if (inUseAnim) Catalog_Animations.ApplyAnimationFromClip(inChar, UseAnim, Catalog_Animations.OverrideStates.Idle, true);
        else Catalog_Animations.ApplyAnimationFromCard (inChar, inChar.myAnimSet.IdleAnimation, Catalog_Animations.OverrideStates.Idle, true);
    }

    public static bool CheckCondition_Player(GameObject inCheckObj) {
        return inCheckObj.tag == "Character" && Controller_Base.PlayerOne && inCheckObj == Controller_Base.PlayerOne.gameObject;
    }
    public static bool CheckCondition_PlayerSquad(GameObject inCheckObj) {
        return inCheckObj.tag == "Character" && Squad_Main.AmPlayerSquad(inCheckObj.GetComponent<Combatant_Base>().myData.mySquad);
    }

    /// <summary>
    /// Every listed character must be inside; an empty list gives true.
    /// </summary>
    public bool CheckCharactersInMe(List<Combatant_Base> inChars) {
        foreach (Combatant_Base thisChar in inChars) if (!CheckObjInMe(thisChar)) return false;
        return true;
    }
    public bool CheckObjInMe(Mobile_Object inObj) {
        return myOccupants.Contains(inObj);
    }
    /// <summary>
    /// With OnlyOneMatchRequired true this returns true on the first serial found, otherwise false
    /// (an any-match). With it false it returns false on the first serial missing, otherwise true
    /// (an all-match). For example, serials A and B with only A inside give true in the first mode
    /// and false in the second. An empty list gives false in the first mode and true in the second.
    /// </summary>
    public bool CheckSerialsInMe(List<string> inSerials, bool OnlyOneMatchRequired) {
        foreach (string inSerial in inSerials) {
            if (CheckSerialInMe(inSerial) == OnlyOneMatchRequired) return OnlyOneMatchRequired;
        }
        return !OnlyOneMatchRequired;
    }
    public bool CheckSerialInMe(string inSerial) {
        return SerialNumbersInMe.Contains(inSerial);
    }
    protected virtual bool CheckOccupantValid(Mobile_Object inOccupant) {
        return inOccupant;
    }

    public void ObjectInMe_Add(Mobile_Object inObject) {
        // Only objects that carry a serial number are added to SerialNumbersInMe; the object also
        // records this area in its own occupied-areas list.
        if (inObject.HasSerialNumber()) SerialNumbersInMe.Add(inObject.ReturnSerialNumber());
        myOccupants.Add (inObject);
        UpdateOccupation();

        inObject.myOccupiedAreas.Add(this);
    }
    public void ObjectInMe_Remove (Mobile_Object inObject) {
        // The occupant set and flags are updated before the try block, so they stay correct even
        // when the object itself has been destroyed.
        myOccupants.Remove (inObject);  
        UpdateOccupation();

        try { //If the object was null or deleted then failsafe here
            if (inObject.HasSerialNumber()) SerialNumbersInMe.Remove(inObject.ReturnSerialNumber());
            inObject.myOccupiedAreas.Remove(this);
        } catch {}
    }
    public virtual void UpdateOccupation() {
        AmOccupied = myOccupants.Count > 0;
        PlayerInMe = myOccupants.Contains(Controller_Base.PlayerOne);
    }

    public List<T> ReturnObjectsInMeByType<T>() where T : Mobile_Object {
        // Copies the occupants into a list and keeps those whose runtime type is T or derives from
        // T.
        return new List<Mobile_Object>(myOccupants).FindAll(o => typeof(T).IsAssignableFrom(o.GetType())).ConvertAll(o => o as T);
    }

    public void SetAutomaticEventActions () {
        // Event types not listed leave myEventEnter unchanged.
        switch (myEvent) {
            case EventTypes.WeaponUnreachable: myEventEnter = Enter_UnreachableZone; break;
            case EventTypes.RagdollZone: myEventEnter = Enter_RagdollZone; break;
            case EventTypes.SafeFallZone: myEventEnter = Enter_SafeFallZone; break;
            case EventTypes.HolidaySanta: myEventEnter = Action_HolidaySanta; break;
        }
    }
    
    public void Action_LevelSelect(World_Object enterObject) {

    }
    public void Action_Recruitment(World_Object enterObject) {

    }
    public void Action_Quartermaster(World_Object enterObject) {

    }
    /// <summary>
    /// Only objects tagged Weapon that are Item_Held are sent to FallToDeath.
    /// </summary>
    public void Enter_UnreachableZone(World_Object enterObject) {
        if (enterObject.tag != "Weapon") return;
        thisItem = enterObject as Item_Held;
        if (thisItem) thisItem.FallToDeath(false);

        
    }
    public void Enter_RagdollZone(World_Object enterObject) {
        if (enterObject.tag != "Character") return;
        thisChar = enterObject as Combatant_Base;
        // Characters currently using an entrance or riding a vehicle are ignored.
        if (thisChar && !thisChar.currentEntrance && !thisChar.currentVehicle) {
            // A character that is already down or falling plays the death voice.
            if (!thisChar.ReturnAmStanding() || thisChar.AmFalling()) thisChar.PlayVoice(VoiceTypes.Death);
            if (!thisChar.amRagdoll) {
                // The squeak plays only for a character that is still upright and not falling when
                // it is knocked over.
                if (thisChar.ReturnAmStanding() && !thisChar.AmFalling()) Audio_Manager.PlaySound("event:/Foley/Footsteps/SneakerSqueek", thisChar.Position, 1f);
                thisChar.ApplyRagdoll();
                // The force is the current velocity, with an extra downward push of 2 when the
                // character was standing, applied to the body part.
                thisChar.myAnimator_Character.ApplyRagdollForce(thisChar.myRigidbody.velocity + Vector3.down * (thisChar.ReturnAmStanding() ? 2 : 0), 15, thisChar.ReturnPartByType_REDUNDANT(ModelParts.Body));
                thisChar.ResetRagdollTime (60);
            }
        }
    }
    public void Enter_SafeFallZone(World_Object enterObject) {
        if (enterObject.tag != "Character") return;
        thisChar = enterObject as Combatant_Base;
        if (thisChar && !thisChar.currentEntrance && !thisChar.currentVehicle) {
            // Only sets the flag; this area does not clear it on exit.
            thisChar.safeFromFallDamage = true;
        }
    }
    public void Enter_TutorialWorkbench(World_Object enterObject) {

    }

    public void Action_HolidaySanta(World_Object enterObject) {
        
    }     
    
     
    



    public override void ApplyStartupPrograms() {
        for (int i = 0; i < allPurposes.Count; ++i) RegisterPurpose(allPurposes[i]);
        SetUseable();
    }

    /// <summary>
    /// Occupants already inside are applied immediately, so a purpose added while its targets are
    /// in the area can start its timer or complete without anyone having to re-enter.
    /// </summary>
    public override void AddPurpose(EventPurpose inPurpose) {
        allPurposes.Add(inPurpose as EventAreaPurpose);
        RegisterPurpose(inPurpose as EventAreaPurpose);
        SetUseable();
        ApplyOccupantsToNewPurpose(inPurpose as EventAreaPurpose);
    }
    public override void EndPurpose(EventPurpose inPurpose) {
        base.EndPurpose(inPurpose);
        // A repeating purpose is removed and re-added, which moves it to the end of the list
        // rather than dropping it.
        allPurposes.Remove(inPurpose as EventAreaPurpose);
        if (inPurpose.Repeating) allPurposes.Add(inPurpose as EventAreaPurpose);
        if (myTimerUI) myTimerUI.EndPopup();
        CheckAnyPurposeActive();
        SetUseable();
    }
    public override void SetUseable() {
        // Purposes and the enter action are the only reasons to run; with neither, the component
        // disables itself.
        enabled = allPurposes.Count > 0 || myEventEnter != null; 
    }
    
    
    public void CheckAreaPurpose (EventAreaPurpose purpose, Mobile_Object inObj, bool objectIsEntering) {
        if (!EventAreaPurpose.ReturnTrackTypeIsMatch(inObj, purpose)) return;

        // Entering adds the object to the tracked set unless the purpose tracks objects outside
        // the area; with TrackOutsideArea the roles swap, so leaving adds and entering removes.
        if (objectIsEntering != purpose.TrackOutsideArea) {
            purpose.ModifyTrackedObjects(inObj, true);
            // With RequiredAmount 3 and two objects tracked, this returns before any timer starts
            // or any display changes; the third matching object lets it proceed.
            if (purpose.RequiredAmount > 1 &&  purpose.TrackedObjects.Count < purpose.RequiredAmount) return;

            if (purpose.DisplayTimer && !myTimerUI) myTimerUI = UI_Popup.CreatePopup(UI_Popup.PopupType.Simple, myTransform, myRoom, null, UI_Popup.StringSet(purpose.TimerName, "0:00"), -1, 1, Vector3.up*4) as Popup.Popup_Simple;

            // A purpose with no timer is queued rather than completed here, because completing
            // ends the purpose and changes allPurposes while the caller is still looping over it.
            if (purpose.TimerLength <= 0) purposesToComplete.Add(purpose);
            else if (!purpose.currentTimer) {
                purpose.RememberActivator = inObj;
                // The timer is created once per purpose; TimerLength seconds are converted to
                // frames, and on expiry the parameterless CompleteMe runs with the remembered
                // activator.
                purpose.currentTimer = Timer_Main.GenerateTimer (PulseTimer.SecondsToFrames(purpose.TimerLength), purpose.CompleteMe, null, myTimerUI ? myTimerUI.myPopup.myText : null, null, false);
            }
        } else {
            purpose.ModifyTrackedObjects(inObj, false);
        }

        if (!purpose.DisplayTimer) return;

        // While anything is tracked, the popup is drawn at full brightness and the timer runs;
        // once nothing is tracked, the popup is dimmed and the timer is paused rather than reset.
        if (purpose.TrackedObjects.Count > 0) {
            if (myTimerUI) {
                myTimerUI.myPopup.myTitle.fontSize = 10;
                myTimerUI.myPopup.myText.fontSize = 12;
                myTimerUI.myPopup.myText.color = Color.white;
                myTimerUI.myPopup.myTitle.color = Color.Lerp(Color.white, Color.red, 0.5f);
            }
            if (purpose.currentTimer) {
                purpose.currentTimer.SetPaused(false);
                return; //So that we dont stop it from running
            }
        } else {
            if (myTimerUI) {
                myTimerUI.myPopup.myTitle.fontSize = 8;
                myTimerUI.myPopup.myText.fontSize = 12;
                myTimerUI.myPopup.myText.color = Color.Lerp(Color.white, Color.black, 0.34f);
                myTimerUI.myPopup.myTitle.color =  Color.Lerp(myTimerUI.myPopup.myText.color, Color.black, 0.34f);
            }
            if (purpose.currentTimer) purpose.currentTimer.SetPaused(true);
        }
        

    }
    public virtual void CheckAllAreaPurposes(Mobile_Object inObj, bool objectIsEntering) {
        // Skipped while disabled, so the purposes see no entries or exits during that time.
        if (!enabled) return;
        for (int i = 0; i < allPurposes.Count; ++i) CheckAreaPurpose(allPurposes[i], inObj, objectIsEntering);
        // Queued completions run in order after the scan, each receiving the object that triggered
        // this check.
        while (purposesToComplete.Count > 0) {
            purposesToComplete[0].CompleteMe(inObj);
            purposesToComplete.RemoveAt(0);
        }

        CheckAnyPurposeActive();
    }
    public void CheckAnyPurposeActive() {
        bool isActive = false;
        for (int i = 0; i < allPurposes.Count; ++i) {
            if (allPurposes[i].TrackedObjects.Count > 0) { isActive = true; break; }
        }
        // The occupiedObjects are shown only while at least one purpose tracks at least one
        // object.
        for (int i = 0; i < occupiedObjects.Count; ++i) occupiedObjects[i].SetActive(isActive);
    }
    public void ApplyOccupantsToNewPurpose (EventAreaPurpose inPurpose) {
        foreach (Mobile_Object thisObj in myOccupants) {
            CheckAreaPurpose(inPurpose, thisObj, true);
            // Once a completion is queued, the purpose has ended, so the remaining occupants are
            // not applied to it.
            if (purposesToComplete.Count > 0) {
                while (purposesToComplete.Count > 0) {
                    purposesToComplete[0].CompleteMe(thisObj);
                    purposesToComplete.RemoveAt(0);
                }
                break;
            }
        }
    }
    public void LinkToCutscene (Cutscene.Cutscene_Instance inCutscene) {
        LinkedCutscenes.Add(inCutscene);
    }
    void CheckLinkedCutscenes() {
        // Called on every character entry so that each linked cutscene can re-check its area
        // condition.
        for (int i = 0; i < LinkedCutscenes.Count; ++i) LinkedCutscenes[i].CheckCutscene_Area();
    }


}

[System.Serializable]
public class EventAreaPurpose : EventPurpose
{
    /// <summary>
    /// None matches everything; SerialNumber matches any tag; Player and Faction match only objects
    /// tagged Character.
    /// </summary>
    public enum TrackType { Player, SerialNumber, Faction, None }
    public TrackType TrackThisType;
     [UnityEngine.SerializeField]
    public string Track_SerialNumber;
    public Factions Track_Faction;
    

    [Space(10)]
    public string TimerName;
    [Space(10)]
    [Range (0,1000)]
    public float TimerLength;
    public bool TrackOutsideArea,
                DisplayTimer,
                DespawnTarget;
    [HideInInspector]
    public HashSet<Mobile_Object> TrackedObjects = new HashSet<Mobile_Object>();
    public int RequiredAmount = 1;
    [HideInInspector]
    public Timer_Main currentTimer;
    

    /// <summary>
    /// Copies configuration only; tracked objects and timer start fresh.
    /// </summary>
    public static EventAreaPurpose ClonePurpose(EventAreaPurpose inPurpose) {
        EventAreaPurpose newPurpose = new EventAreaPurpose();
        newPurpose.CloneInit(inPurpose);

        newPurpose.TrackThisType = inPurpose.TrackThisType;
        newPurpose.Track_SerialNumber = inPurpose.Track_SerialNumber;
        newPurpose.Track_Faction = inPurpose.Track_Faction;
        newPurpose.TimerName = inPurpose.TimerName;
        newPurpose.TimerLength = inPurpose.TimerLength;
        newPurpose.TrackOutsideArea = inPurpose.TrackOutsideArea;
        newPurpose.DisplayTimer = inPurpose.DisplayTimer;
        newPurpose.DespawnTarget = inPurpose.DespawnTarget;
        newPurpose.RequiredAmount = inPurpose.RequiredAmount;

        return newPurpose;
    }

    /// <summary>
    /// Tracked objects form a set, so adding one twice has no extra effect.
    /// </summary>
    public void ModifyTrackedObjects (Mobile_Object inObj, bool inAdd) {
        if (inAdd) TrackedObjects.Add(inObj);
        else TrackedObjects.Remove(inObj);
    }
    public Mobile_Object RememberActivator {get; set;}  //I dont know why when the timer is done for some reason the activator is null =(
    /// <summary>
    /// The parameterless form is the one passed to the timer; it clears the remembered activator
    /// after use.
    /// </summary>
    public void CompleteMe () {
        CompleteMe (RememberActivator);
        RememberActivator = null;
    }
    public void CompleteMe(Mobile_Object inActivator) {
        // The owner must be an Event_Area, which ends the purpose after the completion event has
        // been processed with the number of tracked objects.
        ProcessCompletionEvent (TrackedObjects.Count, inActivator);
        (myOwner as Event_Area).EndPurpose(this);
    }

    public static bool ReturnTrackTypeIsMatch (Mobile_Object inObj, EventAreaPurpose inPurpose) {
        return ReturnTrackTypeIsMatch (inObj, inPurpose.TrackThisType, inPurpose.Track_Faction, inPurpose.Track_SerialNumber);
    }
    public static bool ReturnTrackTypeIsMatch (Mobile_Object inObj, TrackType inTypeToTrack, Factions inFaction, string inSerial) {
        if (inTypeToTrack == TrackType.None) return true;
        if (inTypeToTrack == TrackType.SerialNumber) return inObj.HasSerialNumber(inSerial);

        if (inObj.tag != "Character") return false;
        if (inTypeToTrack == TrackType.Player) return (inObj as Target_Object).amPlayer;
        if (inTypeToTrack == TrackType.Faction) {
            // Factions.Any accepts every character.
            return inFaction == Factions.Any || (inObj as Target_Object).myFaction == inFaction;
        }
        return false;
    }
}
