/*
 * An event area that picks a random line when a player-squad Character enters. It shows the line
 * as narration or as a popup on a resolved speaker, with an optional emote and sound. The speaker
 * comes from a spawner, a linked object, or the entering character. Players inside are tracked so
 * a player controller can point at one current speech area. With RunPurposeOnUse set, the
 * completion ticket runs while a player uses the area, instead of through the area's purposes.
 */
using Popup;
using System.Collections.Generic;
using UnityEngine;

public class Event_Speech : Event_Area {
    public Object linkedObject;
    public GameObject linkedGameObject;
    public Char_DataAssigner linkedSpawner;
    [HideInInspector]
	public Combatant_Base linkedCharacter;
	[TextArea(3, 10)]
    public List<string> mySpeech = new List<string>();
	public UI_Popup.PopupType myType;
    public Vector3 textOffset = Vector3.zero;
    [FMODUnity.EventRef]
	public string SpeechSound;
	public StatCard_Animation myAction;
    public AnimationClip myAnimation;
    private Popup_Base myPopup;
    private UI_Narration.NarrationEntry myNarration;
    public bool playOnce;
    public bool playAsNarration;
    public bool RunPurposeOnUse;
    public bool RunEventOnce;
    public bool InterruptCurrent;
    private Combatant_Base enterChar;

    public bool highlightTarget = true;
    public ColorCategories highlightColor = ColorCategories.Blue;
    public string highlightText = "Talk";
    public bool playInCombat = true;

    public VoiceTypes NarrateVoice = VoiceTypes.Dialogue;

    List<Combatant_Base> PlayersInMe = new List<Combatant_Base>();

	protected override void InitArea () {
		base.InitArea ();

		if (linkedSpawner) {
			linkedSpawner.LinkToEventArea (this);
		}
		// linkedObject may be a component or a GameObject. Each cast gives null on a mismatch, and
		// touching that null throws, which moves on to the next attempt; the tag self-assignment
		// serves only as that probe. Only MonoBehaviour components pass the first try, and
		// anything that resolves to neither clears both fields.
		if (linkedObject && !linkedGameObject) {
			//linkedObject is a Component
			try {
				linkedGameObject = (linkedObject as MonoBehaviour).gameObject;
				linkedGameObject.tag = linkedGameObject.tag;
			}

			//It's not a component, so maybe it's a GameObject?
			catch {
				try {
					linkedGameObject = linkedObject as GameObject;
					linkedGameObject.tag = linkedGameObject.tag;
				}
				//Wasn't a Component nor a GameObject
				catch {
					linkedGameObject = null;
					linkedObject = null;
				}
			}
		}
	}

    protected override void RunUpdate() {
        base.RunUpdate();

        if (RunPurposeOnUse) {
            // This runs on every update while a player uses the area, so without RunEventOnce the
            // ticket can run on successive frames.
            if (PlayerUsingThisArea()) {
                Event_Manager.CheckAndRunEventTicket(CompletionEvent);
                if (RunEventOnce) { gameObject.SetActive(false); }
            }
        }
    }

    public override bool TriggerEnter(Collider inCollider){
		// Only tagged Characters that pass the player-squad check count; anything else returns
		// false with no effect.
		if (inCollider.tag != "Character" || !Event_Area.CheckCondition_PlayerSquad(inCollider.gameObject)) {
			return false;
		}
		enterChar = inCollider.GetComponent<Combatant_Base>();

		SelectTarget(inCollider.GetComponent<Combatant_Base>());

		// The speaker is the spawner's character if a spawner is linked. Otherwise it is the
		// entering character when no GameObject is linked. With a linked GameObject,
		// linkedCharacter keeps whatever it held before.
		if (linkedSpawner) {
			linkedCharacter = linkedSpawner.ReturnMyCreatedChar ();
		}
		else if (!linkedGameObject) {
			linkedCharacter = inCollider.GetComponent<Combatant_Base> ();
		}

		// A line plays only when the last popup is gone and the last narration has finished.
		// Unless playInCombat is set, it also needs a living speaker that is not on combat alert.
		// Without a speaker, those speaker tests pass.
		if ((!linkedCharacter || playInCombat || !linkedCharacter.AmDead()) && !myPopup && !UI_Narration.IsNarrationEntryPresent(myNarration) && (playInCombat || !linkedCharacter || !AI_Wakeup.ReturnInCombatAlertState(linkedCharacter.myController)))
		{
			// *PLAYER* becomes the entering character's first name, and an empty mySpeech gives an
			// empty line.
			string printLine = mySpeech.Count == 0 ? "" : PriteVan.RandomElement(mySpeech).Replace("*PLAYER*", enterChar.myData.ReturnFirstName());
			if (playAsNarration) {
				myNarration = UI_Narration.NarrateLine(linkedCharacter, printLine, NarrateVoice, InterruptCurrent);
			} else {
				// Popup time is 60 plus 5 per character, so a 12-character line gives 120. Chatter
				// goes through the speaker's SpeakLine. Without a speaker, the popup sits on the
				// linked GameObject or on this area.
				myPopup = linkedCharacter ? (myType == UI_Popup.PopupType.Chatter ? linkedCharacter.SpeakLine(printLine) : UI_Popup.CreatePopup(myType, linkedCharacter.myAnimator.ReturnChatterPoint(), linkedCharacter.myRoom, linkedCharacter, printLine, 60 + printLine.Length * 5, 1.0f, textOffset)) : UI_Popup.CreatePopup(myType, linkedGameObject ? linkedGameObject.transform : myTransform, myRoom, null, printLine, 60 + printLine.Length * 5, 1.0f, textOffset);
			}
			if (linkedCharacter) {
				if (myAction) {
					linkedCharacter.PlayAsEmote(myAction.OrOverride());
				} else if (myAnimation) {
					linkedCharacter.PlayAsEmote(myAnimation, true);
				}
			}
			Audio_Manager.PlaySound(SpeechSound, Position, 1.0f);
		}

		base.TriggerEnter (inCollider);
		// Deactivation comes after base.TriggerEnter, so the base handling still runs for this
		// entry.
		if (playOnce) {
			gameObject.SetActive (false);
		}

		// Clearing it makes the next entry resolve the speaker again.
		if (!highlightTarget) {
			linkedCharacter = null;
		}

		return true;
	}

    public bool ReturnPlayerInMe(Combatant_Base inChar) {
        return PlayersInMe.Contains(inChar);
    }
    void AddPlayer(Combatant_Base inChar) {
        PlayersInMe.Add(inChar);
        // A player claims this as its speech area only when it has none, and RemovePlayer releases
        // the area only if it still points here, so overlapping areas don't clear each other.
        if (inChar.myController.AmType_Player() && inChar.myController.myType_Player.currentSpeechArea == null) {
            inChar.myController.myType_Player.currentSpeechArea = this;
        }
    }
    void RemovePlayer(Combatant_Base inChar) {
        PlayersInMe.Remove(inChar);
        if (inChar.myController.AmType_Player() && inChar.myController.myType_Player.currentSpeechArea == this) {
            inChar.myController.myType_Player.currentSpeechArea = null;
        }
    }
    void SelectTarget(Combatant_Base inDude) {
        if (inDude.amPlayer) {
            AddPlayer(inDude);
        }
    }
    void DeselectTarget(Combatant_Base inDude) {
        if (PlayersInMe.Contains(inDude)) {
            RemovePlayer(inDude);
        }
    }
    protected override void TriggerExit(Collider inCollider) {
        if (inCollider.tag == "Character") {
            base.TriggerExit(inCollider);
            DeselectTarget(inCollider.GetComponent<Combatant_Base>());
        }
    }
	public override void CheckAllAreaPurposes (Mobile_Object inObj, bool objectIsEntering) {
		// With RunPurposeOnUse set, purposes advance only through RunUpdate, not on entry or exit.
		if (RunPurposeOnUse) {
			return;
		}
		base.CheckAllAreaPurposes (inObj, objectIsEntering);
	}

	protected override void DisableMe() {
		base.DisableMe();

		// Walks backward, since each call shrinks PlayersInMe.
		for (int i = PlayersInMe.Count - 1; i >= 0; i--) {
			DeselectTarget(PlayersInMe[i]);
		}
	}

	public override void SetUseable(){
		enabled = true;
	}
}
