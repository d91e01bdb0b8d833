/*
 * Holds the per-combatant UI state for a Target_Object owner and builds its floating popups:
 * alerts, combat notices, speech, name tags, damage numbers and a wake-up effect. Init must set
 * myOwner first, since every other method reads the owner's animator points, room or flags. Each
 * popup slot ends its old popup before making a new one. Damage numbers merge hits that arrive
 * close together into one ticker, and NPC areas are kept sorted by Priority, with at most the
 * first enabled one active after each change.
 */
using UnityEngine;

[System.Serializable]
public class Interface_Combatant {

    public Target_Object myOwner;
    public Popup.Popup_Name myNamePopup;
	public Popup.Popup_Base mySpeech;
    public Popup.Popup_Base myCombatNotice;
    public Interface_Tacbar myTacBarVisual;
    public BuffCanvas myBuffCanvas;
    public UI_TantrumCounter myTantrumCounter;

    public Interface_SniperAim mySniperAim_Attacker;
    public Interface_SniperAim mySniperAim_Victim;
    public Popup.Popup_Base myAlertPopup;

	public string myDisplayName = "";
	private float frame_LastTick = 0f;
	private Popup.Popup_Ticker lastTick = null;
	private float lastTickVal = 0f;
	public string myDeathRattle = "";
	private int currentSpeechPriority = -1;
    public NPC_Area myNPCArea;
    public System.Collections.Generic.List<NPC_Area> allNPCAreas = new System.Collections.Generic.List<NPC_Area>();

    /// <summary>
    /// Returns this so the call can be chained onto construction.
    /// </summary>
    public Interface_Combatant Init(Target_Object inOwner) {
        myOwner = inOwner;
        return this;
    }
    
	public void SetDisplayName(string inName) {
		myDisplayName = inName;
		// The null-conditional call skips the name refresh when the owner holds no health UI
		// reference.
		myOwner.myHealthUI?.ResetName();
	}

    public void DisplayAlert(string inAlert, Color inColor) {
		// The old alert is ended before the HUD check, so with the HUD off the previous alert
		// still goes away but nothing replaces it.
		if (myAlertPopup != null)
        	myAlertPopup.EndPopup();

        if (!UI_Game.HudOn())
            return;

        myAlertPopup = UI_Popup.CreatePopup(UI_Popup.PopupType.Alert,
            myOwner.myAnimator.ReturnTopPoint(), myOwner.myRoom, myOwner,
            TextFormatter.ColorizeString(inAlert, inColor), 120, 1.5f, Vector3.right*0.5f + Vector3.up*0.5f + Vector3.forward*0.25f
        );
	}

    public void HuntingEffect() {
		// The colour is an average of four parts yellow to one part red.
		DisplayAlert("<size=5>...</size>?", (Color.yellow*4f+Color.red)/5f);
    }

    public void WakeupEffect() {
        if (!UI_Game.HudOn())
            return;

		GameObject Waker = (GameObject)GameObject.Instantiate(Resources.Load("Effects/Alert_Wakeup"),
			myOwner.myAnimator.ReturnTopPoint().position,
			Quaternion.LookRotation(Cam_Main.gameCam.myTransform.forward),
			myOwner.myTransform
		);
		// Parented to the owner and scaled by its MyScale so the effect follows and matches the
		// character.
		Waker.transform.localScale *= myOwner.MyScale;
    }
	
	public void DisplayCombatNotice(int i) {

		if (myCombatNotice != null)
        	myCombatNotice.EndPopup();

        if (!UI_Game.HudOn())
            return;

		myCombatNotice = Popup.Popup_Image.CreatePopup( 
			myOwner.ReturnAimPoint_Head(), Vector3.zero, Vector3.zero, 
			myOwner.myRoom, 60, 
			myOwner.amPlayer ? 0.75f : 0.5f,
			Vector3.up*1.5f,
			i,
			Squad_Main.AmPlayerSquad(myOwner.MySquad) ? Color.white :
			Color.Lerp(Color.red, Color.white, 0.3f)
		);
	}
    
	public void SpeakLine(string inLine, UI_Popup.PopupType inType, Font inFont, FontStyle inStyle, int inSize, Color inColor, int inPriority) {
		if (mySpeech != null) {
			// Equal priority does not interrupt: with the current line at 5, a line of 5 is
			// dropped, while 6 or 999 cuts the old line short and replaces it.
			if (inPriority > currentSpeechPriority || inPriority >= 999) {
				mySpeech.myLifespan = mySpeech.maxLifespan;
			} else
				return;
		}
        currentSpeechPriority = inPriority;

        inLine = TextFormatter.ReplaceSerialNumbersWithName(myOwner, inLine, false);

 // Wrap width grows with length up to a cap: a 150-character line wraps at 20+15 = 35 and lives
 // 120+450 = 570; any line of 400 characters or more wraps at 60.
 mySpeech = (Popup.Popup_Simple)UI_Popup.CreatePopup(
			inType,
			myOwner.myAnimator.ReturnChatterPoint(), myOwner.myRoom, myOwner,
			UI_Popup.StringSet("", 
				TextFormatter.AddLineBreaksByMaxLineLength(20+Mathf.Min(inLine.Length/10, 40), inLine),
				inFont, inStyle, inSize, inColor,  Vector3.up*0.01f
			), Mathf.FloorToInt(120f+inLine.Length*3f), 1f, Vector3.zero
		);
    }
	
	/// <summary>
	/// Narrates the rattle once and clears it, so every later call returns false.
	/// </summary>
	public bool AttemptSpeakDeathRattle() {
		if (myDeathRattle == "")
			return false;
		
		if (myDeathRattle != "")
			UI_Narration.NarrateLine(myOwner, myDeathRattle, VoiceTypes.Death, true);
		myDeathRattle = "";
		return true;
	}
	
	public void EnableNamePopup() {
		// Only one name popup is made; later calls return while the reference is still live.
		if (myNamePopup != null)
			return;
		
		myNamePopup = (Popup.Popup_Name)UI_Popup.CreatePopup(UI_Popup.PopupType.Name,
			myOwner.myAnimator.ReturnTopPoint(), myOwner.myRoom, null, myOwner.ReturnName(), -1, 1f, Vector3.up*1.5f
		);
	}
	
	public void EndNamePopup() {
		if (myNamePopup != null)
			myNamePopup.EndPopup();
	}

	public void DamageTick(float inDmg, Target_Object inSource, bool hitWeakSpot) {
		if (UI_Game.HudLocked() || !Game_Manager.gameOptions.UI_ShowDamage || myOwner.myRoom != Cam_Main.currentRoom || inDmg <= 0)
            return;

		// Precedence groups this as (source exists and is player) or owner is player, so hits on
		// the player also use the larger size 62.
		bool PlayerSrced = inSource != null && inSource.amPlayer || myOwner.amPlayer;

		// Non-player owners blend toward grey by 0.8 for a missing or non-player source, 0 (pure
		// white) for player weak-spot hits, and 0.4 for other player hits.
		Color tapColor = myOwner.amPlayer ? Color.red : Color.Lerp(Color.white, Color.grey, !inSource || !inSource.amPlayer ? 0.8f : hitWeakSpot ? 0f : 0.4f);
		// The number sits 1 unit from the aim point toward the camera.
		Vector3 tapPoint = myOwner.ReturnAimPoint_Default().position + (Cam_Main.gameCam.myTransform.position - myOwner.ReturnAimPoint_Default().position).normalized*1f;
		
		// Hits arriving within 10 of the last tick, per PriteVan.RealTimerFrameReached, merge into
		// the same number instead of spawning a new one.
		if (!PriteVan.RealTimerFrameReached(frame_LastTick, 10) && lastTick) {

			// The merged total is rounded again: 2.3 plus 0.46 gives 2.76, shown as 2.7.
			lastTickVal = RoundTickDmg(inDmg + lastTickVal);

			lastTick.UpdateText(lastTickVal.ToString());
			lastTick.UpdatePos(tapPoint);
			lastTick.myText.color = tapColor;

		} else {

			lastTickVal = RoundTickDmg(inDmg);

			lastTick = Popup.Popup_Ticker.NewTick(lastTickVal.ToString(), PlayerSrced ? 62 : 54, tapColor, tapPoint, 0.75f);

		}

		// Stamped on every shown hit, so a steady stream of hits keeps extending the merge window.
		frame_LastTick = Game_Manager.timeInSceneReal;
	}

	/// <summary>
	/// From 10 up the fraction is dropped (12.9 becomes 12); below 10 one decimal is kept by
	/// flooring, never under 0.1 (3.47 becomes 3.4, 0.02 becomes 0.1).
	/// </summary>
	private float RoundTickDmg(float inVal) {
		return inVal >= 10 ? Mathf.FloorToInt(inVal) : Mathf.Max(1, Mathf.FloorToInt(inVal*10)) / 10f;
	}

	public void AttachNPCArea(NPC_Area inArea) {
        inArea.linkedCharacter = myOwner.myType_Combatant;
        allNPCAreas.Add(inArea);
        // Sorted by ascending Priority, so SetActiveNPCArea picks the enabled area with the lowest
        // Priority value.
        allNPCAreas.Sort((NPC_Area a, NPC_Area b) => { return a.Priority.CompareTo(b.Priority); });
        SetActiveNPCArea();
	}

    /// <summary>
    /// Deactivates every area, then reactivates only the first Enabled one in list order; if none
    /// is enabled, myNPCArea stays null.
    /// </summary>
    public void SetActiveNPCArea() {
        myNPCArea = null;
        for (int i=0; i<allNPCAreas.Count; i++) {
            allNPCAreas[i].gameObject.SetActive(false);
            if (allNPCAreas[i].Enabled && !myNPCArea)
                myNPCArea = allNPCAreas[i];
        }
        if (myNPCArea)
            myNPCArea.gameObject.SetActive(true);
    }
}
