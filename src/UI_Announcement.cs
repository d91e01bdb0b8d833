/*
 * Queues and shows on-screen announcements, with at most one live per type. NewAnnouncement packs
 * its arguments into AnnouncementData, appends it to that type's pending list and calls
 * CreateNextAnnouncement. That method spawns the type's prefab only when no cutscene or narration
 * is playing and no announcement of that type is current, and it calls Init, which fills texts and
 * colors and sets a finish time. Update counts toward that time. EndAnnouncement then plays the
 * close animations, drops the type from currentAnnouncements, fires the timed event and close
 * action and starts the next queued announcement of that type. The object is destroyed 60 time
 * units later.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System;
using SubClass;

public class UI_Announcement : TimedEvent { //Component for Assets/Resources/UI/UI_Announcements/UI_Announcement_XXXX
	
	public Text myTitle;
	public Text myText;
	public Text myExtra;
	public float fixedLifespan;
	public AnnouncementData myData;
    /// <summary>
    /// -1 until Init runs; Update acts only on 0 and 1, so an uninitialised announcement never ends
    /// by itself.
    /// </summary>
    public int myState = -1; //0: Active, 1: Finishing
	private float myStartFrame;
	/// <summary>
	/// While active this is the end time; after EndAnnouncement it holds the time closing began.
	/// </summary>
	public float myFinishedFrame;
	
	public enum AnnouncementTypes {Mission, Objective, ObjectiveComplete, Wave, Overworld, Manual, Notice, Standard, NextWave, OutOfWaves};
    public static Dictionary<AnnouncementTypes, UI_Announcement> currentAnnouncements = new Dictionary<AnnouncementTypes, UI_Announcement>();
    /// <summary>
    /// First-in, first-out per type; CreateNextAnnouncement always takes index 0.
    /// </summary>
    public static Dictionary<AnnouncementTypes, List<AnnouncementData>> pendingAnnouncements = new Dictionary<AnnouncementTypes, List<AnnouncementData>>();
    public static bool AnnouncementLock = false;

	/// <summary>
	/// myText holds the title at index 0, the body at 1 and an optional extra at 2; myColor uses
	/// the same indices, with magenta meaning the prefab's color is kept.
	/// </summary>
	public struct AnnouncementData {
		public AnnouncementTypes myType;
		public List<string> myText;
		public string myTimedEventString;
		public GameObject mySource;
		public Action myCloseAction;
		public List<Color> myColor;
		public int myLifespanPlus;
		public GameObject libraryRef;
	}
	
	void Start() {

        //Hold this announcement for later if there's a cutscene or narration, then delete the attempted one
        if(Cutscene.Cutscene_Instance.currentCutscene || UI_Narration.NarrationIsPlaying()) {
            // Reinserting at the front means the deferred announcement is the next one shown for
            // its type.
            pendingAnnouncements[myData.myType].Insert(0, myData);
            Destroy(gameObject);
            return;
        }


		//OnStarts cannot run first upon Instantiating a Prefab, so this Start function was necessary.
		if(myData.myText == null) {//Testing
			CreateTestAnnouncement();
		}


		myStartFrame = Game_Manager.timeInSceneReal;
	}
	
	protected void Init(AnnouncementData inData) {
		
		PriteVan.VerifyDictionaryKey(currentAnnouncements, inData.myType, this);
		
		myData = inData;
		if(myTitle) {
			// Title and body are read by index, so myText needs at least two entries when these
			// fields are set.
			myTitle.text = inData.myText[0];
		}
		
		if(myText) {
			myText.text = inData.myText[1];
		}
		
		if(myExtra) {
			myExtra.text = (inData.myText.Count > 2 ? inData.myText[2] : "");
		}
		
		if(inData.myColor != null) { //Set announcement colors
			if(inData.myColor.Count > 0 && inData.myColor[0] != Color.magenta) {
				myTitle.color = inData.myColor[0];
			}
			if(inData.myColor.Count > 1 && inData.myColor[1] != Color.magenta) {
				myText.color = inData.myColor[1];
			}
			if(inData.myColor.Count > 2 && inData.myColor[2] != Color.magenta && myExtra) {
				myExtra.color = inData.myColor[2];
			}
		}
		
		// Times are in units of 60 per second. For example, a 10-character title and a
		// 40-character body give 150; with no fixedLifespan and myLifespanPlus 2, the finish time
		// is now + 180 + 150 + 120 = now + 450. A fixedLifespan of 4 gives now + 240 instead.
		float defaultLifespan = Mathf.Ceil((myTitle.text.Length + (myText ? myText.text.Length : 0)) * 3);
		myFinishedFrame = (fixedLifespan > 0 ? Game_Manager.timeInSceneReal + (fixedLifespan * 60) : Game_Manager.timeInSceneReal + 180 + defaultLifespan + (inData.myLifespanPlus * 60));
		TimedEventString = inData.myTimedEventString;
		myState = 0;
		
		GetComponent<Canvas>().worldCamera = Cam_UI.currentCamUI.myCam;
		
	}
	
	void Update() {
		//60 min/s
		
		if(Game_Manager.ReturnPaused()) {
			// While the game is paused, the finish time moves forward with the clock, so the
			// countdown holds.
			myFinishedFrame += Game_Manager.timeReal;
		}
		//Time shortening if stuff is queued up:
		else if(pendingAnnouncements[myData.myType].Count > 0) {
			// A backlog of the same type wears the lifespan down faster.
			myFinishedFrame -= Game_Manager.timeReal * 0.1f;
		}
		
		if(myState == 0) {
			// Skipping requires 30 units since Start, a skippable type and a claimed submit press.
			if(Game_Manager.timeInSceneReal >= myFinishedFrame || (Game_Manager.timeInSceneReal > myStartFrame + 30 && ReturnAnnouncementIsSkipable() && UI_Keystrokes.ReserveButton_MenuSubmit())) {
				EndAnnouncement();
			}
		}
		else {
			if(myState == 1 && Game_Manager.timeInSceneReal >= myFinishedFrame + 60) {
				CloseAnnouncement();
			}
		}
		
	}
	
	void EndAnnouncement() {
		// Passing true includes inactive children, so hidden parts also get the close trigger.
		foreach(Animator eachAnim in GetComponentsInChildren<Animator>(true)) {
			eachAnim.SetTrigger("amDone");
		}
		myFinishedFrame = Game_Manager.timeInSceneReal; //Time the close animation began.
		myState = 1;
		// The type entry is removed before CreateNextAnnouncement, otherwise the next announcement
		// of this type would be blocked.
		currentAnnouncements.Remove(myData.myType);
		CheckAndRunEventSystem_TimedEvent();
		if(myData.myCloseAction != null) {
			myData.myCloseAction();
		}
		CreateNextAnnouncement(myData.myType);
	}
	
	public void CloseAnnouncement() {
		Destroy(gameObject);
	}
	
	public bool ReturnAnnouncementIsSkipable() {
		//Won't let you skip the first Mission or Overworld announcements. User must either wait out the current Objective (Clear Room XXX, for example), or wait for the next Objective to be queued.
		return myData.myType == AnnouncementTypes.Mission && (!currentAnnouncements.ContainsKey(AnnouncementTypes.Objective) || currentAnnouncements[AnnouncementTypes.Objective] == null) || myData.myType == AnnouncementTypes.Objective;
	}
	
	public static bool HaveAnnouncements() {
		return currentAnnouncements.Count > 0;
	}
	
	public static void NewAnnouncement(AnnouncementTypes inType, List<string> inText, List<Color> inColor, int inLifespanBonus, GameObject inSource, Action inCloseAction) {
		NewAnnouncement(inType, inText, inColor, inLifespanBonus, inSource, inCloseAction, "");
	}
	public static void NewAnnouncement(AnnouncementTypes inType, List<string> inText, List<Color> inColor, int inLifespanBonus, GameObject inSource, Action inCloseAction, string TimedEventString) {
		NewAnnouncement(inType, inText, inColor, inLifespanBonus, inSource, inCloseAction, TimedEventString, null);
	}
    public static void NewAnnouncement(AnnouncementTypes inType, List<string> inText, List<Color> inColor = null, int inLifespanBonus = 0, GameObject inSource = null, Action inCloseAction = null, string TimedEventString = "", GameObject animationOverride = null) {
		AnnouncementData newData = new AnnouncementData();
		newData.myType = inType;
		newData.myText = inText;
		newData.myColor = inColor;
		newData.myLifespanPlus = inLifespanBonus;
		newData.mySource = inSource;
		newData.myCloseAction = inCloseAction;
		newData.myTimedEventString = TimedEventString;
		newData.libraryRef = animationOverride;
		
		// Ensures the type has a pending list before the Add below.
		PriteVan.VerifyDictionaryKey(pendingAnnouncements, inType, new List<AnnouncementData>());
		
		pendingAnnouncements[inType].Add(newData);
		
		CreateNextAnnouncement(inType);
		
	}
	
	/// <summary>
	/// Retries the head of every queue, for example once a cutscene or narration that held them
	/// back is over.
	/// </summary>
	public static void CreateNextAnnouncement() {
        foreach(AnnouncementTypes eachType in pendingAnnouncements.Keys) {
			CreateNextAnnouncement(eachType);
		}
	}
	
	private static void CreateNextAnnouncement(AnnouncementTypes inType) {

        //Cease announcements during cutscenes and narrations
        if(Cutscene.Cutscene_Instance.currentCutscene || UI_Narration.NarrationIsPlaying()) {
            return;
        }

        //Don't continue if we already have an announcement of the same type, it will have to be queued later.
        if(currentAnnouncements.ContainsKey(inType) && currentAnnouncements[inType] != null) {
            return;
        }

        if(pendingAnnouncements.ContainsKey(inType) == false || pendingAnnouncements[inType].Count == 0) {
            return;
        }

        AnnouncementData data = pendingAnnouncements[inType][0];
		pendingAnnouncements[inType].RemoveAt(0);
        (Instantiate(data.libraryRef != null ? data.libraryRef : Resources.Load("UI/UI_Announcement_" + data.myType.ToString())) as GameObject)
            .GetComponent<UI_Announcement>().Init(data);
	}
    /// <summary>
    /// Only the queues are emptied; announcements already on screen run their course.
    /// </summary>
    public static void ClearAllAnnouncements() {
        foreach(List<AnnouncementData> eachList in pendingAnnouncements.Values) {
            eachList.Clear();
        }
    }
	
	private void CreateTestAnnouncement() {
		AnnouncementData newData = new AnnouncementData();
		newData.myType = AnnouncementTypes.Mission;
		List<string> newText = new List<string>();
		newText.Add("Madness:\nProject Nexus 2");
		newText.Add("I spent all day yesterday making shelves that got emptier the more you searched them,\n as well as a particle effect that threw papers all over the place as you did.");
		newText.Add("Hello!");
		newData.myText = newText;
		newData.myLifespanPlus = 0;
		newData.mySource = null;
		newData.myCloseAction = null;
		newData.myColor = null;
		
		Init(newData);
	}
	
	/// <summary>
	/// The two magenta entries keep the prefab's title and body colors, so only the extra line is
	/// recolored.
	/// </summary>
	public static List<Color> ReturnExtraColorOnly(Color inColor) {
		List<Color> newList = new List<Color>();
		newList.Add(Color.magenta);
		newList.Add(Color.magenta);
		newList.Add(inColor);
		return newList;
	}

}
