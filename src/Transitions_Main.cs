using UnityEngine;
using UnityEngine.UI;

//This class is responsible for controlling all Transition GameObjects.

public class Transitions_Main : MonoBehaviour { //Component for Assets/Res/Effects/Transitions/Transition_XXXXX
	
	/// <summary>
	/// The enum names are used in resource paths such as Effects/Transitions/Trans_FadeOut, so
	/// renaming a value breaks its prefab lookup.
	/// </summary>
	public enum TransitionType {WipeSide, WipeDown_UNUSED, FadeOut, DramaticFade, FastOutSlowIn}
	public enum TransitionPhase {Starting, Ending}
	public delegate void TransitionReadyTask();
    public delegate void TransitionCompleteTask();

	public static Transitions_Main currentTransition;
	[HideInInspector] public TransitionType myType;
	[HideInInspector] public Canvas myCanvas;
	[HideInInspector] public TransitionPhase myPhase;
	public TransitionReadyTask myReadyTask;
	public TransitionCompleteTask myCompleteTask;
	public Transition_AnimatorEvent[] myAnimators;

	private float delayStart;
	private bool animatorsStarted;
	private int transitionWaiting; //Used to delay the Event execution vs the visible transition when using Transition_TimedEvent


	
	/// <summary>
	/// Only one transition runs at a time; a call made while one is active is dropped along with
	/// its tasks.
	/// </summary>
	public static void CreateTransition(TransitionType inType, TransitionReadyTask inReadyTask, TransitionCompleteTask inCompleteTask = null) {
		if(currentTransition) {
			return;
		}
		
		currentTransition = (Instantiate(Resources.Load("Effects/Transitions/Trans_" + inType.ToString())) as GameObject).GetComponent<Transitions_Main>();
		currentTransition.myCanvas = currentTransition.GetComponent<Canvas>();
		currentTransition.myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		currentTransition.myReadyTask = inReadyTask;
        currentTransition.myCompleteTask = inCompleteTask;
		currentTransition.myType = inType;

        //Stop music/ambience track early so the overlap doesn't sound weird
        Music_Manager.StopTrack(Music_Manager.TrackTypes.Ambience);
        Music_Manager.StopTrack(Music_Manager.TrackTypes.Corpus);
        //Unless we're going to the same track, in which case... KEEP IT!!!
        if(Stage_Manager.currentStage && Stage_Manager.currentStage.ReturnTrack(false) != null
            && Stage_Manager.currentStage.ReturnTrack(false) != Music_Manager.track_Music.currentTrackName
            && Stage_Manager.currentStage.ReturnTrack(false) != "NONE") {

            Music_Manager.StopTrack(Music_Manager.TrackTypes.Music);
        }
	}
	
	
	public static bool ReturnTransitionRunning() {
		return currentTransition != null;
	}

    public static bool ReturnTransitionStarting() {
        return ReturnTransitionRunning() && currentTransition.myPhase == TransitionPhase.Starting;
    }

	void Start() {
		// Keeps the canvas across the scene load; RunTask_Complete destroys the object afterwards.
		DontDestroyOnLoad(myCanvas); //Will destroy itself when finished
	}
	
	void Update() {
		//Delay before beginning the transition...
		
		if(Time.timeSinceLevelLoad > 1 || Game_Manager.ReturnPaused()) {
			delayStart -= PriteVan.ReturnFrameTime_Real();
		}
		else {return;}
		
		if(delayStart > 0) {return;}
		
		if(!animatorsStarted) {
			foreach(Transition_AnimatorEvent eachAnim in myAnimators) {
				eachAnim.StartAnim(this);
			}
			animatorsStarted = true;
			Audio_Manager.PauseEmitters(true, true);
		}
		
	}

	[ContextMenu(" DEV > Force Transition Event")]
	public void RunTask_Ready() { //Normally ran by "Transition_AnimatorEvent"
        //Cancel cutscenes so that there are no issues with delayed scripts carrying over into the next stage
        if(Cutscene.Cutscene_Instance.currentCutscene) {
            Cutscene.Cutscene_Instance.currentCutscene.CancelCutscene();
        }

        if(myReadyTask == null) {
			Debug.LogWarning("Transition just tried to fire off its 'Ready Action', even though it already did it earlier. Investigate this!");
		}
		else {
			foreach(Transition_AnimatorEvent eachAnim in myAnimators) {
				eachAnim.myAnim.speed = 0;
			}

            //Prevent jarring audio issues due to instant load
            transitionWaiting = 10;

			myReadyTask();
		}
		
		myPhase = TransitionPhase.Ending;
		myReadyTask = null;
	}

	[ContextMenu(" DEV > Force Task Complete")]
	public void RunTask_Complete() { //Normally ran by "Transitions_DestroyMe"
        if(myCompleteTask != null) {
            myCompleteTask();
        }

        myCompleteTask = null;

        Destroy(gameObject);
    }

	public static void DelayTransition(float inDelay) {
		if(currentTransition) {
			currentTransition.delayStart = inDelay;
		}
	}
	
	public static void ForceTransition() {
		if(currentTransition) {
			currentTransition.delayStart = 0;
		}
	}

    void FixedUpdate() {
        //Currently just used to delay the Event execution slightly vs the visible Transition
		if(myPhase != TransitionPhase.Ending) {
			return;
		}

        //Wait...
        if(transitionWaiting > 0) {
            transitionWaiting -= 1;
            return;
        }

        if(Game_Manager.timeReal > 5) {
            return;
        }

        foreach(Transition_AnimatorEvent eachAnim in myAnimators) {
            eachAnim.myAnim.speed = 1;
        }
    }
}
