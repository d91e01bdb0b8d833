/*
 * Shows a loading screen while an asynchronous load runs. The static NewLoadScreen hides the room
 * and game camera, pauses the game and the ambience track, spawns the screen prefab and gives it
 * the loader. Progress arrives through the static SetProgress, and each frame UpdateBar eases a
 * displayed fill value toward it and flags completion once both reach the end. Help tips are drawn
 * at random from combat tips plus mode, custom-campaign and stage tips, each with the header of
 * its section. The screen fades out only after loading completes and the player presses submit,
 * and EndMe finalizes the load and destroys it.
 */
using System.Collections.Generic;

using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;


using System.Linq;
using SubClass;

public class Transition_LoadScreen : MonoBehaviour { //This is a Component for a LoadScreen Asset, at Assets/Resources/Effects/Transitions/LoadScreen_Basic
	
	//No UNet actions required manually in this component. It's just executed from the Game_Manager or Stage_Manager.
	
    public Image LoadBar;
    public Text HelpText;
    public Text HelpHeader;
    public Animator myAnimator;
    public Image BlackScreen;
    public Animator PressReturn;
    public Animator ThrobBars;
	/// <summary>
	/// Single active screen; NewLoadScreen does nothing while this is set, and EndMe clears it so
	/// another can be created.
	/// </summary>
	public static Transition_LoadScreen currentLoadScreen;
	protected AsyncLoad_Manager myAsync;


	/*============================================================================================*/
	// (> 0) /// ==== STUDIO ==== ====================================//
	
	[Header("          ====== Studio ======"), Space(20)]
	public Camera StudioCamera;
	public RawImage DisplayCharacter;
	public Light Light_Direct;
	public List<GameObject> CharacterObjectAssets = new List<GameObject>();
	public GameObject CharacterPlaceholder;
	
	/// <summary>
	/// Maps the end index (exclusive) of each tip section in allHelp to that section's header, so a
	/// tip's header is the value of the first key above its index.
	/// </summary>
	private Dictionary<int, string> HeaderByIndex = new Dictionary<int, string>();

	[FMODUnity.EventRefAttribute]
	public string SFX_Loaded;
	[FMODUnity.EventRefAttribute]
	public string SFX_ClickReturn;
	
	/// <summary>
	/// Combat tips followed by any mode, custom campaign and stage tips, in the order StoreHelpText
	/// appends them.
	/// </summary>
	private List<string> allHelp;

	private bool pressedReturn;
	private float barSpeed;
	private bool loadComplete;
	/// <summary>
	/// Set once the fade-out starts; Update then stops reading input and stops moving the bar.
	/// </summary>
	private bool transitionLocked;
	/// <summary>
	/// Raw progress from SetProgress; completion is checked as a value of 1 or more.
	/// </summary>
	private float percentLoaded;
	/// <summary>
	/// The displayed fill value, which trails percentLoaded at the rate held in barSpeed.
	/// </summary>
	private float prevPercentLoaded;

	private string[] Help_Combat = new string[]{ //Used regardless of game mode
		"Be aggressive! Landing hits speeds up your heal timer.",
		"You can cancel out of Melee with a Zip Dash or Dodge <color=yellow>[SPACE]</color>. If your hit hasn't landed yet, you won't be penalized",
		"Click attack again just before your Melee or Unarmed hit lands to make it a Critical!",
		"Double-tap a direction to begin Sprinting.",
		"Hold <color=yellow>[SHIFT]</color> and <color=yellow>[MMB]</color> to knock attackers away.",
		"Pistol Whip with <color=yellow>[MMB]</color> if you've got a ranged weapon. Shields bash the same way.",
		"Takedowns on Dizzied enemies are deadly, and give you back some Tac-Bar.",
		"<color=red>G03LMs</color> and other large, <color=red>Brute-class enemies</color> may not die right away from your Takedowns.",
		"Many large opponents may become frustrated by your hand-to-hand attacks, leaving them open to <color=white>Takedowns</color> from behind.",
		"Ranged weapons deal Critical Hits to targets within their Sweet Spot (indicated in green)",
		"Enemies who flash red are about to ruin your day.",
		"Perform a <color=white>Perfect Block</color> or <color=white>Perfect Dodge</color> by tapping <color=yellow>[RMB]</color> or <color=yellow>[SPACE]</color>",
		"To dual-wield, hold <color=yellow>[SHIFT]</color> when picking up a weapon. Some weapons are too heavy for your character to dual-wield.",
		"Throw a weapon by holding <color=yellow>[Q]</color> and clicking <color=yellow>[LMB]</color>.",
		"Pick up weapons at a distance by holding <color=yellow>[Q]</color> and clicking <color=yellow>[LMB]</color> or <color=yellow>[RMB]</color>.",
		
		"Some enemies are weaker to certain damage types.",
		"Press <color=yellow>[K]</color> to ragdoll yourself.",
	
	};
	
	private string[] Help_Weapons = new string[]{
		"TBD",
	};
	
	private string[] Help_Arena = new string[]{ //Used only in Arena Mode
		"If you're putting together a militia, then look no further than <color=#88FF88>Project Nexus</color> to meet your premium personnel needs!",
		"Replay stages at higher difficulties for better XP and Cash rewards.",
		"If a stage is too difficult, you may need to train up your skills by building XP in a previous stage.",
		
		"Higher Strength affects the size of weapons you can weild in one hand, and contributes to unarmed damage and recoil reduction, as well as knockdown resistance.",
		"Higher Endurance helps to resist stun/knockback, and to wear heavier armor without penalty. It also contributes to recoil reduction and unarmed damage, as well as Corpus regen.",
		"Higher Dexterity increases move speed, Tac-Bar, and recovery from being knocked down. It contributes to melee damage, throw distance, and accuracy.",
		"Higher Tactics lets you deal higher Tac damage, and recover yours more quickly. It contributes to critical hit damage and accuracy, as well as Corpus regen.",
		"Your maximum <color=white>Corpus</color> is equal to the Core Skill of your Focus Skill, plus one.",
		"Access your Warchest and Skills List by holding <color=yellow>[TAB]</color> or pressing <color=yellow>[I]</color>.",
		"<color=yellow>Imprints</color> are bonuses you receive for completing the game. They increase the attribute scores and health of you and all of your hirelings.",
	};
	
	private string[] Help_Story = new string[]{ //Used only in Story Mode
		"The Mission: Destroy <color=red>Project Nexus.</color> Piece of cake.",
		"The <color=red>NEXUS Core</color> is a highly trained defense force dedicated to the protection of Project Nexus at the heart of the city.",
		"The <color=red>MERCs</color> are a faction of engineers, foremen, and contractors who mobilized to defend their territory when Nexus City fell.",
		"No one knows for sure what <color=red>Project Nexus</color> really is, but rumors tell of sinister experimentation into soldier cloning and training.",
		"The outskirts that surround <color=red>Nexus City</color> are a desolate wasteland of dust and isolation, mostly inhabited by bandit tribes who worship hunger as strength.",
		"The <color=red>A.A.H.W.</color>, or the \"Agency Against Hank Wimbleton\", are the devoted antagonists of Hank (if you can believe that). They have no jurisdiction in <color=red>Nexus City</color> due to some outstanding contract with the <color=red>NEXUS Core</color>.",
		"No one is certain to whom <color=#88FF88>Hank</color> owes his true allegience, but his brutality and unparalleled combat expertise were too great for <color=#88FF88>Doc</color> to pass on recruiting him to the mission.",
		"<color=#88FF88>Sanford</color> and <color=#88FF88>Deimos</color> are top-ranked operatives for a mysterious agency known as <color=yellow>S.Q.</color>. All orders come down from a seasoned handler referred to as <color=#88FF88>Doc</color>.",
		"<color=red>Nexus City's</color> intentions for the <color=white>Mining Sector</color> are a tightly kept secret among even the city's locals. What buried resources could possibly draw the attention of the mighty <color=red>Director Phobos?</color>",
		"<color=red>Director Phobos</color> was the terrifying ruler of <color=red>Nexus City</color> from its very first days, until he was slain during an insurrection at the hands of a traitorous scientist.",
	};


	public static void NewLoadScreen(AsyncLoad_Manager inAsyncLoader) {
		
		if(currentLoadScreen) {
			return;
		}
		
		// The room's children and the game camera are hidden so the screen is the only thing
		// rendered during the load.
		if(Cam_Main.currentRoom) {
			Cam_Main.currentRoom.MakeChildrenVisible(false);
		}
		if(Cam_Main.gameCam) {
			Cam_Main.gameCam.gameObject.SetActive(false);
		}
		
		RenderSettings.ambientLight = Color.black;
		RenderSettings.fog = false;
		
		// The prefab is loaded from Resources by path, so the asset must stay at that path and
		// carry this component.
		Transition_LoadScreen newScreen = (Instantiate(Resources.Load("Effects/Transitions/LoadScreen_Basic")) as GameObject).GetComponent<Transition_LoadScreen>();
		currentLoadScreen = newScreen;
		
		// Init does not use myAsync, so assigning the loader after it is fine; StartMe needs it.
		newScreen.Init();
		newScreen.myAsync = inAsyncLoader;
		
		currentLoadScreen.LoadBar.fillAmount = 0;
		
		Game_Manager.PauseGame(newScreen);
		
		newScreen.BlackScreen.color = Color.black;
		
		Music_Manager.PauseTrack(Music_Manager.TrackTypes.Ambience, true);
	}
	
	private void Init() {
		enabled = true;
		
		CreateCameraStudio();
		
		// Kept across scene loads so the screen survives the load it covers, until EndMe destroys
		// it.
		DontDestroyOnLoad(this);
		myAnimator.Play("FadeIn", 0, 0);
		
		myAnimator.SetFloat("TextPlaySpeed", 0);
		myAnimator.speed = 0; //Freezes on first frame
		LoadBar.fillAmount = 0;
		// With percentLoaded and prevPercentLoaded both 0, this first call leaves the bar empty.
		UpdateBar();
		StoreHelpText();
		
		
	}
	
	/// <summary>
	/// Builds allHelp and the section-end keys; e.g. in Arena mode, 17 combat tips give key 17 and
	/// 10 arena tips give key 27.
	/// </summary>
	private void StoreHelpText() {
		
		// Key 0 holds an empty header; no tip index is below 0, so it is never the first key above
		// a tip's index.
		HeaderByIndex.Add(0, "");
		
		allHelp = new List<string>(Help_Combat);
		HeaderByIndex.Add(allHelp.Count, "COMBAT TIP");
		
		if(Game_Manager.currentGameMode == GameModes.Arena) {
			allHelp.AddRange(Help_Arena);
			HeaderByIndex.Add(allHelp.Count, "ARENA COMBAT");
		}
		
		if(Game_Manager.currentGameMode == GameModes.Story) {
			allHelp.AddRange(Help_Story);
			HeaderByIndex.Add(allHelp.Count, "STORY CAMPAIGN");
		}
		
		StatCard_CustomCampaign tCampaign;
		// Custom campaign tips are added only when the career returns a campaign that has a
		// non-empty tip list.
		if(Game_Manager.currentGameMode == GameModes.Custom && Game_Manager.currentCareer != null && Game_Manager.currentCareer.GetCampaign(out tCampaign) && tCampaign.LoadScreenTips != null && tCampaign.LoadScreenTips.Any()) {
			allHelp.AddRange(tCampaign.LoadScreenTips);
			HeaderByIndex.Add(allHelp.Count, tCampaign.ShortName);
		}
		
		if(Stage_Manager.currentStage && Stage_Manager.currentStage.LoadScreenTips.Length > 0) {
			allHelp.AddRange(Stage_Manager.currentStage.LoadScreenTips);
			// Every section added here has at least one tip, so each end index is a new key.
			HeaderByIndex.Add(allHelp.Count, Stage_Manager.currentStage.FullName);
		}
	}
	
	/// <summary>
	/// Picks a random tip and looks up its header. In Arena mode with keys 0, 17 and 27, tip 20
	/// reaches key 27 and shows ARENA COMBAT, and tip 5 reaches key 17 and shows COMBAT TIP.
	/// </summary>
	public void Event_SwapHelpText() {
		
		int randTip = PriteVan.randNum(0, allHelp.Count - 1); //Select...
		
		int helpIndex = 0;
		// Takes the first key above randTip, which assumes the keys come back in the ascending
		// order in which they were added.
		foreach(int eachIndex in HeaderByIndex.Keys) {
			if(eachIndex > randTip) {
				helpIndex = eachIndex;
				break;
			}
		}
		
		HelpText.text = allHelp[randTip];
		HelpHeader.text = HeaderByIndex[helpIndex];
	}
    
    void Update() {
        if(transitionLocked) {
            return;
        }

        UpdateBar();

        // Press the Return key to progess to the next scene
        if(!pressedReturn && UI_Keystrokes.ReserveButton_MenuSubmit()) {
            PressReturn.SetBool("Waiting", true);
            pressedReturn = true;
            Audio_Manager.PlaySound_Menu(SFX_ClickReturn, 0.6f);
        }
            // Display next help text line
            else if(Input.anyKeyDown) {
                // Extra key presses advance the tip only after the current state on animator layer
                // 1 has played through once.
                if(myAnimator.GetCurrentAnimatorStateInfo(1).normalizedTime >= 1) {
                    myAnimator.SetTrigger("NextHelp");
            }
        }

        // Transition when loaded and we've met the button requirements
        if(loadComplete && pressedReturn) {
            PressReturn.SetBool("Waiting", false); //Prevents spam of click SFX farther down
            PressReturn.SetBool("Ready", false);
            myAnimator.Play("FadeOut");
            // Locking here means this block and the sound that goes with the Ready state both run
            // only once.
            transitionLocked = true;
        }
    }

    /// <summary>
    /// The animator's speed is held at 0, so it is stepped by hand a fixed 0.01 seconds per frame
    /// and then frozen again, which keeps it from also running on its own.
    /// </summary>
    void LateUpdate() {
        myAnimator.speed = 1;
        myAnimator.Update(0.01f);
        myAnimator.speed = 0;
    }

    /// <summary>
    /// barSpeed changes by at most 0.0005 per call toward a target of 0.025, or toward a tenth of
    /// the remaining gap when that is smaller. For example, with percentLoaded 0.5 and everything
    /// else 0, the target is 0.025, barSpeed becomes 0.0005 and the bar shows 0.0005; barSpeed
    /// reaches 0.025 after 50 calls.
    /// </summary>
    protected void UpdateBar() {
        barSpeed = Mathf.MoveTowards(barSpeed, (percentLoaded >= 1 ? 0.025f : Mathf.Min((percentLoaded - prevPercentLoaded) * 0.1f, 0.025f)), 0.0005f);
        prevPercentLoaded = Mathf.MoveTowards(prevPercentLoaded, percentLoaded, barSpeed);

        LoadBar.fillAmount = prevPercentLoaded;

        if(loadComplete) {
            return;
        }

        // If load is complete
        if(percentLoaded >= 1 && prevPercentLoaded >= 0.99f) {
            loadComplete = true;
            Audio_Manager.PlaySound_Menu(SFX_Loaded, 0.75f);
            // The Ready prompt is shown only if the player has not already pressed submit during
            // the load.
            PressReturn.SetBool("Ready", !pressedReturn);
            ThrobBars.SetBool("Done", true);
        }
    }
	
	/// <summary>
	/// Starts the actual load through the loader given in NewLoadScreen, and unfreezes the text
	/// animation parameter that Init set to 0.
	/// </summary>
	public void StartMe() {
		myAsync.BeginAsyncLoad();
		myAnimator.SetFloat("TextPlaySpeed", 1);
	}
	
	/// <summary>
	/// Finalizes the load, then clears the static reference before destroying the object, which
	/// lets NewLoadScreen run again.
	/// </summary>
	public void EndMe() {		
		myAsync.FinalizeAsyncLoad();
		enabled = false;
		currentLoadScreen = null;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Stores progress on the active screen; with no screen the value is dropped and only a log
	/// line is written.
	/// </summary>
	public static void SetProgress(string inDebug, float inProgress) {
		if(currentLoadScreen) {
			currentLoadScreen.percentLoaded = inProgress;
		}
		else {
			UnityEngine.Debug.Log("Updating: NO LOAD SCREEN");
		}
	}

    private void CreateCameraStudio() {
        //Rendering will be done after rendering gameCam,
        //so RenderTexture shouldn't render cirularly.
        StudioCamera.targetTexture = new RenderTexture(1280, 1280, 16);
        // The studio camera draws into this texture, and the UI image shows that texture as a live
        // character portrait.
        DisplayCharacter.texture = StudioCamera.targetTexture;

        //Assign CharacterObject as a child of CharacterPlaceholder
        //and delete CharacterPlaceholder
        GameObject newCharacter = Instantiate(PriteVan.RandomElement(CharacterObjectAssets),
                                              CharacterPlaceholder.transform.position,
                                              CharacterPlaceholder.transform.rotation,
                                              CharacterPlaceholder.transform.parent);
        // The spawned character takes the placeholder's name, scale, world position, rotation and
        // parent, so anything that looks the placeholder up by name or place finds the character
        // instead.
        newCharacter.name = CharacterPlaceholder.name;
        newCharacter.transform.localScale = CharacterPlaceholder.transform.localScale;
        Destroy(CharacterPlaceholder);
    }
}
