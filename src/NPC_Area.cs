/*
 * Interaction zone for NPCs. A copy placed in a scene with a Char_DataAssigner waits until it is
 * disabled. It then builds a fresh area from the Resources prefab on the character that assigner
 * created, copies its settings across, sets up vendors, items and position, and destroys itself.
 * World-change flags can delete it instead. On the character, the player entering or leaving the
 * trigger claims or releases the player's current NPC area, plays hello or goodbye emotes, and
 * shows either a narration line or a speech bubble. UseMe starts a cutscene or passes UseEvent to
 * Headquarters_Manager. linkedCharacter is read but never assigned in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NPC_Area : MonoBehaviour
{
    public int Priority;
    public bool Enabled = true;
    public string SerialNumber;
    /// <summary>
    /// An empty string turns this check off, and the same holds for WorldChange_Forbidden.
    /// </summary>
    public string WorldChange_Required;
    public string WorldChange_Forbidden;
    public InteractTypes Type;
    public InteractEvents UseEvent;
    public Controller_Player.SelectionColors SelectColor;
    public Cutscene.Cutscene_Instance UseCutscene;
    public StatCard_Weapon myHeld;
    public String UseText = "";
    public float ScaleMult = 1f;
    public AnimationClip anim_Idle;
    public AnimationClip[] anims_IdleEmote = new AnimationClip[0];
    public AnimationClip anim_Hello;
    public AnimationClip anim_Goodbye;
    public bool ImportantNPC;
    public bool FixedInPlace;
    public bool NeverNarrate;
    public bool OnlyTalkOnce;
    [TextArea(2, 3)]
    public string[] CustomTalk = new string[0];
    public string[] CustomBye = new string[0];
    public Room_Point StartPoint;
    public enum InteractTypes
    {
        Hireling, Recruit, Minion, Vendor, NONE = 100
    }
    /// <summary>
    /// Vendors gathered with LinkVendor are copied onto the created character in OnDisable and
    /// handed to the GenericVendor screen.
    /// </summary>
    List<Addon_VendingMachine> myLinkedVendors = new List<Addon_VendingMachine>();
    public enum InteractEvents
    {
        Recruit = 0,
        /// <summary>
        /// These members have explicit numbers, so adding entries does not shift the existing
        /// values.
        /// </summary>
        LevelSelect = 50, Quartermaster = 51, Recruiter = 52, Blackmarket = 53, Doctor = 54, Fence = 55, GenericVendor = 56, Cutscene = 75, NONE = 100
    }
    [HideInInspector] public Combatant_Base linkedCharacter;
    Combatant_Base collideDude;
    UI_Narration.NarrationEntry myNarrate;
    Popup.Popup_Base myChatter;
    public void LinkVendor(Addon_VendingMachine inVendor) { myLinkedVendors.Add(inVendor); }


    void OnDisable()
    {
        // An area already living on a character does nothing here. Only the scene-placed copy
        // hands over its settings.
        if (tag == "Character") { return; }
        // Because && binds tighter than ||, the copy is destroyed if a required flag is set but
        // unrecorded, or if a forbidden flag is set and recorded.
        if (WorldChange_Required != "" && !Career_Data.CheckWorldChangeRecord(WorldChange_Required) || WorldChange_Forbidden != "" && Career_Data.CheckWorldChangeRecord(WorldChange_Forbidden)) { Destroy(this); return; }

        // If the assigner has not produced a character yet, nothing happens and the area stays.
        if (GetComponent<Char_DataAssigner>() && GetComponent<Char_DataAssigner>().ReturnMyCreatedChar())
        {
            Char_DataAssigner myChar = GetComponent<Char_DataAssigner>();
            // The new area receives type, event, talk and bye lines, scale and select colour at
            // creation. The remaining fields are copied afterwards.
            NPC_Area tmpArea = AssignNewArea(myChar.ReturnMyCreatedChar(), Type, UseEvent, CustomTalk, CustomBye, ScaleMult, SelectColor);
            tmpArea.ImportantNPC = this.ImportantNPC;
            tmpArea.NeverNarrate = NeverNarrate;
            tmpArea.Priority = Priority;
            tmpArea.SerialNumber = SerialNumber;
            tmpArea.UseText = UseText;
            tmpArea.OnlyTalkOnce = OnlyTalkOnce;
            tmpArea.UseCutscene = UseCutscene;
            tmpArea.SetAnimations(anim_Idle, anim_Hello, anim_Goodbye);
            tmpArea.SetEnabled(Enabled);

            // Each vendor is copied onto the created character, so the new area points at
            // components that outlive this object.
            foreach(Addon_VendingMachine i in myLinkedVendors) { tmpArea.myLinkedVendors.Add(i.CopyTo(myChar.ReturnMyCreatedChar().gameObject)); }
            // Comparing b to a sorts by PlayerMenu_TabPriority from highest to lowest.
            tmpArea.myLinkedVendors.Sort(delegate (Addon_VendingMachine a, Addon_VendingMachine b) { return b.PlayerMenu_TabPriority.CompareTo(a.PlayerMenu_TabPriority); });
            // The held item is generated and given to the character in slot 0 with 0.
            if (myHeld) { Char_DataAssigner.GiveItemToCharacter(myHeld.GenerateMe() as Item_Data_Held, myChar.ReturnMyCreatedChar(), 0, 0); }

            if (StartPoint) {
                myChar.ReturnMyCreatedChar().myTransform.position = StartPoint.Position;
                // A character moved to a point in another room is also handed to that room.
                if (StartPoint.myRoom != myChar.ReturnMyCreatedChar().myRoom) { StartPoint.myRoom.GiveToRoom(myChar.ReturnMyCreatedChar()); }
            }

            // Fixed NPCs are frozen and have wandering turned off.
            if (FixedInPlace) { myChar.ReturnMyCreatedChar().SetFrozen(true); myChar.ReturnMyCreatedChar().wanderingDisabled = true; }
            GameObject.Destroy(this);
            return;

        }
    }

    /// <summary>
    /// Sets both the component's enabled state and the serialized Enabled flag, then asks the
    /// character's personal interface to refresh its active area.
    /// </summary>
    public void SetEnabled(bool amEnabled) { enabled = Enabled = amEnabled; linkedCharacter.myPersonalInterface.SetActiveNPCArea(); }
    /// <summary>
    /// Defaults: no custom talk or bye lines, scale 1 and the Select colour.
    /// </summary>
    public static NPC_Area AssignNewArea(Combatant_Base inDude, InteractTypes inType, InteractEvents inUseEvent) { return AssignNewArea(inDude, inType, inUseEvent, new string[0], new string[0], 1f, Controller_Player.SelectionColors.Select); }
    public static NPC_Area AssignNewArea(Combatant_Base inDude, InteractTypes inType, InteractEvents inUseEvent, string[] inCustomTalk, string[] inCustomBye, float inScaleMult, Controller_Player.SelectionColors inSelect)
    {
        // Loads the NPC_Area prefab, instantiates it parented to the character at the character's
        // position, and takes its NPC_Area component.
        NPC_Area newDude = ((GameObject)GameObject.Instantiate(Resources.Load("Characters/Accessories/NPC_Area"), inDude.myTransform.position, new Quaternion(), inDude.myTransform)).GetComponent<NPC_Area>();
        // Multiplies the prefab's own scale rather than replacing it.
        newDude.transform.localScale *= inScaleMult;
        newDude.Type = inType;
        newDude.UseEvent = inUseEvent;
        newDude.CustomTalk = inCustomTalk;
        newDude.CustomBye = inCustomBye;
        newDude.SelectColor = inSelect;

        // The personal interface attaches the new area before it is returned.
        inDude.myPersonalInterface.AttachNPCArea(newDude);

        return newDude;
    }
    void SetAnimations(AnimationClip inIdle, AnimationClip inHello, AnimationClip inGoodbye)
    {
        // The condition reduces to inIdle || anim_Idle. A new clip is applied as the idle
        // override. If no clip is given but one was set before, the anim set's default idle is
        // applied again.
        if (inIdle || (anim_Idle && !inIdle))
        { Catalog_Animations.ApplyAnimationFromClip(linkedCharacter, inIdle ? inIdle : linkedCharacter.myAnimSet.IdleAnimation.ReturnAnimClip(), Catalog_Animations.OverrideStates.Idle, true); }
        anim_Idle = inIdle;
        anim_Hello = inHello;
        anim_Goodbye = inGoodbye;
    }
    void OnTriggerEnter(Collider inCollider)
    {
        if(inCollider.tag != "Character") { return; }
        collideDude = inCollider.GetComponent<Combatant_Base>();
        if (AmPlayer(inCollider))
        {
            Check_BecomePlayerTarget(inCollider);
            if(!AmValid()) { return; }
            // The hello emote plays only when there are custom lines and no narration or speech
            // bubble is already showing.
            if (anim_Hello && CustomTalk.Length != 0 && myNarrate == null && myChatter == null) { linkedCharacter.PlayAsEmote(anim_Hello, true); }
            linkedCharacter.myController.myLookTarget = inCollider.GetComponent<Target_Object>();
            // Types other than Hireling and Recruit stay silent unless they have custom talk
            // lines.
            if(Type!= InteractTypes.Hireling && Type!= InteractTypes.Recruit && CustomTalk.Length == 0) { return; }
            if (!NeverNarrate)
            {
                // Parsed as ImportantNPC || (no narration running && not a Minion). A narration
                // that is still running is kept rather than restarted, and returning skips the
                // speech bubble.
                if (ImportantNPC || !UI_Narration.ReturnNarrationRunning() && Type != InteractTypes.Minion) { myNarrate = UI_Narration.ReturnNarrationRunning(myNarrate) ? myNarrate : UI_Narration.NarrateLine(linkedCharacter, ReturnPlayerChat_Enter(), VoiceTypes.Dialogue, true); return; }
            }
            // Without narration, a speech bubble is created only when CheckCreateNewChatter allows
            // it. Otherwise the old one is kept.
            myChatter = !CheckCreateNewChatter() ? myChatter : linkedCharacter.SpeakLine(ReturnPlayerChat_Enter(), 1, VoiceTypes.Dialogue);
        }
    }
    void OnTriggerExit(Collider inCollider)
    {
        if(inCollider.tag != "Character") { return; }
        collideDude = inCollider.GetComponent<Combatant_Base>();
        if (AmPlayer(inCollider))
        {
            Check_ReleasePlayerTarget(inCollider);
            // OnlyTalkOnce disables the area before the validity check, so it also happens when
            // the NPC is busy or dead.
            if (OnlyTalkOnce) { SetEnabled(false); }
            if (!AmValid()) { return; }
            if (anim_Goodbye && CustomBye.Length != 0 && myChatter == null) { linkedCharacter.PlayAsEmote(anim_Goodbye, true); }
            if (Type != InteractTypes.Hireling && Type != InteractTypes.Recruit && CustomBye.Length == 0) { return; }
            myChatter = !CheckCreateNewChatter() ? myChatter : linkedCharacter.SpeakLine(ReturnPlayerChat_Exit(), 1, VoiceTypes.Dialogue);
        }
    }
    /// <summary>
    /// A new bubble is allowed when the previous one is null or its object is gone, and this area's
    /// narration is not running.
    /// </summary>
    bool CheckCreateNewChatter() { return (myChatter == null || !myChatter.gameObject) && !(UI_Narration.ReturnNarrationRunning(myNarrate)); }
    /// <summary>
    /// Uses custom lines first, then hire-me phrases for Recruit types, and hello phrases
    /// otherwise. Names are filled in for player one.
    /// </summary>
    string ReturnPlayerChat_Enter() { return Squad_Hireling.CleanLineForNames(CustomTalk.Length != 0 ? CustomTalk : Type == InteractTypes.Recruit ? Squad_Hireling.phrases_HireMe : Squad_Hireling.phrases_Hello, Controller_Base.PlayerOne); }
    string ReturnPlayerChat_Exit() { return Squad_Hireling.CleanLineForNames(CustomBye.Length != 0 ? CustomBye : Squad_Hireling.phrases_Bye, Controller_Base.PlayerOne); }
    bool AmPlayer(Collider inCollider) { return inCollider == Controller_Base.PlayerOne.myCollider; }
    void Check_BecomePlayerTarget(Collider inCollider)
    {
        if (UseEvent == InteractEvents.NONE) { return; }
        // A claim already held by another area wins unless this NPC is important. Areas with no
        // use event never claim.
        if (Controller_Base.PlayerOne.myController.myType_Player.currentNPCArea && !ImportantNPC) { return; }
        Controller_Base.PlayerOne.myController.myType_Player.currentNPCArea = this;
        
    }
    void Check_ReleasePlayerTarget(Collider inCollider)
    {
        // Releases only a claim this area holds, so leaving one overlapping area does not clear
        // another's claim.
        if (Controller_Base.PlayerOne.myController.myType_Player.currentNPCArea != this) { return; }
        Controller_Base.PlayerOne.myController.myType_Player.currentNPCArea = null;
    }

    public void UseMe(Combatant_Base inUser)
    {
        // A pending cutscene runs instead of the event. It is then cleared, so later uses go to
        // the switch.
        if(UseCutscene)
        { UseCutscene.BeginCutscene(); UseCutscene = null; return; }
        switch (UseEvent)
        {
            case InteractEvents.Recruiter:      Headquarters_Manager.Event_HireFireScreen(); break;
            case InteractEvents.LevelSelect:   Headquarters_Manager.Event_LevelSelect(); break;
            case InteractEvents.Quartermaster:  Headquarters_Manager.Event_Quartermaster(inUser.myData, linkedCharacter.myData); break;
            case InteractEvents.Recruit:        Headquarters_Manager.Event_OpenHireScreen(null, true); break;
            case InteractEvents.Blackmarket:    Headquarters_Manager.Event_Blackmarket(inUser.myData, linkedCharacter.myData); break;
            case InteractEvents.Doctor:         Headquarters_Manager.Event_Doctor(linkedCharacter); break;
            case InteractEvents.Fence:          Headquarters_Manager.Event_Fence(inUser.myData, linkedCharacter.myData); break;
            case InteractEvents.GenericVendor:  Headquarters_Manager.Event_GenericVendor(inUser.myData, linkedCharacter.myData, myLinkedVendors); break;
            case InteractEvents.Cutscene:       if (UseCutscene) { UseCutscene.BeginCutscene(); UseEvent = InteractEvents.NONE; } break;
        }

        // The interact voice plays after every switch outcome, but not after the cutscene early
        // return.
        linkedCharacter.PlayVoice_Narration(VoiceTypes.Interact);
    }

    /// <summary>
    /// Falls back to "Talk to" followed by the character's full name in green.
    /// </summary>
    public String ReturnUseText() { return UseText != "" ? UseText : "Talk to <color=#55FF55>" + linkedCharacter.ReturnFullName() + "</color>"; }
    /// <summary>
    /// A null inUser is allowed and skips the user-cutscene check.
    /// </summary>
    public bool CanBeUsed(Combatant_Base inUser) { return AmValid() && UseEvent!= InteractEvents.NONE && gameObject.activeSelf && (!inUser || !inUser.myCutscene); }
    /// <summary>
    /// The NPC is busy when it is in a cutscene, at an entrance, or dead.
    /// </summary>
    bool AmValid() { return gameObject.activeSelf && !linkedCharacter.myCutscene && !linkedCharacter.currentEntrance && !linkedCharacter.AmDead(); }
}
