/*
 * Runs the in-game pause menu, with at most one instance referenced through currentMenu.
 * CreatePauseMenu instantiates the prefab from Resources and closes any previous menu. It then
 * shows and enables buttons for the current stage, labels the arena quit button, and fills in a
 * random flavor line, the stage name and the playtime. Finally PerformEffects pauses the game and
 * audio. ClosePauseMenu runs the close effects and destroys the object, and both methods do
 * nothing while a transition is running. Update moves the selection left or right over the visible
 * buttons through JoystickSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public class UI_Menu : MonoBehaviour {

	/// <summary>
	/// Null whenever no pause menu is open; UI_Keystrokes checks it to choose between closing and
	/// creating.
	/// </summary>
	public static UI_Menu currentMenu;
	private static string[] allFlavorText = new string[]{
		"If you quit now, you're dead to me.",
		"Quitting is for losers. You're not a LOSER, are you?",
		"But there's so much left to kill!",
		"What's the matter, champ? Need to sit down?",
		"The entire office is betting that you'll fail.",
		"Fine, take a little baby bottle break, little baby.",
		"Your little noodle arms be lookin' pretty flabby.",
		"While you're up, can you get me a soda?",
		"Yeah, you would quit, wouldn't you? Typical.",
		"I may be lame, but I'm just a menu. What's your excuse?",
		"Quitting Project Nexus is one of my triggers.",
		"Need a safe space, chum? Gonna cry a little?",
		"Quit if you like. I've given up on you already.",
		"For you, I guess failure IS an option.",
		"K Bye.",
		"Were you looking for a cheat menu or something, Chester McCheaterson?",
		"Achievement Unlocked: World's Biggest Quitter",
		"Pack it up, guys. This one's already giving up.",
		"Can't say we're gonna miss you very much.",
		"I hear screaming into a pillow helps with losing.",
		"Bet you wish this game had an even easier difficulty, huh?",
		"Tell you what - I'll ask the badguys to hold still so you have a chance.",
		"Take a break, little guy. I know you need it.",
		"Say it ain't so!",
		"The world needs one less quitter.",
		"Cowardice is a viable option...for you.",
		"See ya later, coward!",
		"Oh boy! Another little baby gets ready to leave!",
		"Go on then, git! Who needs ya!",
		"Ready to just give up like you <i>always</i> do?",
		"Just make like a tree and GIVE UP ALREADY",
		"You can turn the gore off if it's making you scream.",
		"Coward says what?",
		"Well <i>you</i> didn't last long, huh?",
		"Go join the others in the losers bracket.",
		"You waited this long just to quit?",
		"I didn't hold out high hopes for you.",
		"Hey, get a load of the quitter!",
		"Loser say what?",
		"Project Nexus? More like Project Goodbye Noob.",
		"Game's hard. You're soft. See ya.",
		"Don't @ me if you can't win.",
		"Oof. That was embarrassing.",
		"Didn't take long to break you.",
		"You can restart missions on a different difficulty. For you, I recommend \"Tourist\".",
		"The most difficult thing about this game is watching you play.",
		"To unlock more content, try beating a stage for once.",
		"Take all the time you need, champ. This game was made for adults.",
		"No one is going to judge you for losing, because we already have.",
		"If you're having trouble winning, try doing anything other than what you're doing now.",
		"If you run now, we'll give you a head start.",
		"Would it help if all the scary bad guys went away?",
		"Go. We tire of you.",
		"So this is you trying, huh?",
		"I saw that. Everyone saw that. We're all laughing.",
		"The safest place on the battlefield is right where you're aiming.",
		"Your lack of progress leaves me time to go fold laundry.",
		"What's your favorite part of the game? I'll start. It's you dying.",
		"<i>Hahahaha</i>. Sorry, I was just watching you try to play.",
		"I heard a joke recently, and you're the punchline.",
		"We do a little quitting.",
		"It's official Madness canon how bad you are.",
	};

	public Text FlavorText;
	public Text NowPlaying;
	public Text PlayTime;

	public UI_MainMenu_Button Button_Restart;
	public UI_MainMenu_Button Button_Options;
	public UI_MainMenu_Button Button_Quit;
	public UI_MainMenu_Button Button_MainMenu;
    /// <summary>
    /// Built in CreatePauseMenu with hidden buttons removed, so Update navigates only the visible
    /// ones.
    /// </summary>
    private List<UI_MainMenu_Button> finalButtons;

	public enum MenuAction{ Open, Close }
	private UI_MainMenu_Button currentButton;

	/// <summary>
	/// Moves the selection one step without wrapping. If the current button is not in the list, or
	/// the EventSystem has no selected object of type T, the index is pushed far out of range so
	/// the clamp lands on an end. For example, with 3 buttons: a direction of -1 gives 9998,
	/// clamped to 2 (the last); +1 gives -9998, clamped to 0. From index 2 with +1, Clamp(3, 0, 2)
	/// stays at 2. An empty list changes nothing.
	/// </summary>
	public static void JoystickSelect<T>(int inDir, List<T> inButtons, ref T inCurrentButton) where T : MonoBehaviour{
		if(inButtons.Count <= 0){ return; }
        int foundIndex = inButtons.IndexOf( inCurrentButton );
        // Also restarts from an end when focus has moved to an object of another type.
        if( foundIndex == -1 || !EventSystem.current.currentSelectedGameObject || !EventSystem.current.currentSelectedGameObject.GetComponent<T>() ){
            foundIndex = (inDir < 0) ? 9999 : -9999;
		}
        inCurrentButton = inButtons[ Mathf.Clamp( foundIndex + inDir, 0, inButtons.Count-1 ) ];
        EventSystem.current.SetSelectedGameObject(inCurrentButton.gameObject);
	}
    public static bool ButtonIsSelected( MonoBehaviour inButton ){
        // The Unity null check on inButton also treats destroyed buttons as not selected.
        return inButton && EventSystem.current.currentSelectedGameObject == inButton.gameObject;
    }
	void Update () {
        // Arguments mean registered joysticks only, and arrow keys count only together with
        // Input.anyKeyDown.
        if( UI_Keystrokes.PressMenuButton_Left( true, true ) ){
            JoystickSelect( -1, finalButtons, ref currentButton);
        }
		else if( UI_Keystrokes.PressMenuButton_Right( true, true ) ){
            JoystickSelect( 1, finalButtons, ref currentButton);
        }
	}
    public static UI_Menu CreatePauseMenu(){
        if(Transitions_Main.ReturnTransitionRunning()){ return null; }
		// The new menu is created before the old one is closed, so the close effects and Destroy
		// apply only to the previous currentMenu.
		UI_Menu newMenu = Instantiate( (GameObject)Resources.Load("UI/Menu_Game_Pause") ).GetComponent<UI_Menu>();
		ClosePauseMenu();
		UI_Menu.currentMenu = newMenu;
        // Restart is disabled on the overworld hub and whenever Arena_Manager forbids it.
        currentMenu.Button_Restart.SetInteractable(!Stage_Manager.ReturnStageIsOverworldHub() && !Arena_Manager.CannotRestartPauseMenu());
        currentMenu.Button_MainMenu.gameObject.SetActive( Career_Data.QuitGoesToMenu() );
        // Quit is shown exactly when Main Menu is hidden, so only one of the two exit buttons
        // appears.
        currentMenu.Button_Quit.gameObject.SetActive( !currentMenu.Button_MainMenu.gameObject.activeSelf );
        currentMenu.finalButtons = new List<UI_MainMenu_Button>(){
            newMenu.Button_Restart,
            newMenu.Button_Options,
            newMenu.Button_Quit,
            newMenu.Button_MainMenu,
		};
        // Keeps the order Restart, Options, then whichever exit button is active.
        currentMenu.finalButtons.RemoveAll( o=>!o.gameObject.activeSelf );

		// Only in an arena whose stage has at least one wave sequence does the quit label switch,
		// to SAFE QUIT or ABORT depending on SafeToQuit.
		if(Arena_Manager.AmArenaStage() && (Stage_Manager.currentStage as StatCard_Stage_Arena).WaveSequences.Count > 0){
            foreach(Text thisText in currentMenu.Button_Quit.GetComponentsInChildren<Text>()){
                thisText.text = Arena_Manager.SafeToQuit() ? "SAFE QUIT" : "ABORT";
            }
		}
		newMenu.FlavorText.text = allFlavorText.RandomElement();
		if(Stage_Manager.currentStage){
            // The stage name is hidden on hub stages, although its text and the playtime are still
            // filled in.
            newMenu.NowPlaying.gameObject.SetActive( !Stage_Manager.currentStage.AmHub );
            newMenu.NowPlaying.text = Stage_Manager.currentStage.FullName;
            // The playtime is rounded up before formatting and wrapped in brackets, so a value of
            // 120.2 is passed as 121.
            newMenu.PlayTime.text = "[" + TextFormatter.ConvertFramesToTime( Mathf.CeilToInt( Stage_Manager.ReturnCurrentStagePlaytime() ) ) + "]";
        }else{  newMenu.NowPlaying.gameObject.SetActive(false); }
        newMenu.PerformEffects(MenuAction.Open);
		return UI_Menu.currentMenu;
    }
    public static void ClosePauseMenu(){
        if(Transitions_Main.ReturnTransitionRunning()){ return; }
		if(!currentMenu){ return; }
		// Effects run before Destroy, so UnpauseGame receives the same menu instance that
		// PauseGame was given on open.
		currentMenu.PerformEffects(MenuAction.Close);
		if(currentMenu.gameObject){ Destroy( currentMenu.gameObject ); }
		currentMenu = null;
	}


	public void PerformEffects(MenuAction inAction){
		if(inAction == MenuAction.Open){
			Game_Manager.PauseGame(this);
			UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close,1f);
		}
		if(inAction == MenuAction.Close){
			Game_Manager.UnpauseGame(this);
            // The close sound is skipped if a transition is running when the effects are
            // performed.
            if(!Transitions_Main.ReturnTransitionRunning()){
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close,1f);
            }
		}
		// One flag pauses music and sound emitters on Open and resumes them on Close.
		Music_Manager.PauseAllTracks(inAction == MenuAction.Open);
		Audio_Manager.PauseEmitters(inAction == MenuAction.Open, true);
	}
}
