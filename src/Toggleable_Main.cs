using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Two-state object that drives an animator's "ToggleMe" bool, plays sounds and swaps Up/Down
/// object lists.
/// </summary>
public class Toggleable_Main : Mobile_Object
{
	public Animator myAnimator; // Our main animator
	private bool actionComplete; // When true, our animation has finished
    [Tooltip("When UP, these objects are active. When DOWN, they are off.")]
    public List<GameObject> UpObjects = new List<GameObject>(); // Objects that become active when we go up
    [Tooltip("When DOWN, these objects are active. When UP, they are off.")]
    public List<GameObject> DownObjects = new List<GameObject>(); // Objects that become active when we go down

    [Header("       STATES")]
    [Tooltip("When ENABLED, any transition to another state will reset my room's Path nodes.")]
    public bool ResetPathNodesAfterChange;
    [Tooltip("If provided, a WorldChange that matches this String will invert the StartUp quality of this Toggleable.")]
	public string WorldChange_InvertStartUp = "";
	public bool ActionComplete { get { return actionComplete; } set { actionComplete = value; } }
	public bool StartUp; // Do we start up?
	public bool PlayFirstAnim; // If we start in a DOWN state do we want to animate UP first?

    [Header("       SOUNDS")]
    [FMODUnity.EventRef]
    public string OnSound;
    [FMODUnity.EventRef]
    public string OffSound;

	public bool amUp; // Am I in UP state?
	protected bool stateChanged; // Have we just changed state? (Keeps us from checking next frame if we finished animating)

	// Get initial state
	protected virtual void Init()
	{
		Init_MobileObject ();
		FindRoom ();
		myAnimator = myAnimator ? myAnimator : GetComponent<Animator> (); // Try to find our animator? (Add Linked Animator??)

		// A recorded world change flips the start state before it is applied.
		if (Career_Data.CheckWorldChangeRecord (WorldChange_InvertStartUp)) 
		{
			StartUp = !StartUp;
		}
			
		SetState (StartUp);
		// Without PlayFirstAnim the animator jumps to the end of the start state and samples at
		// once, so nothing animates on load.
		if (!PlayFirstAnim && myAnimator)
		{
			myAnimator.Play (StartUp ? "Up" : "Down", 0, 1f);
			myAnimator.Update (0); // Apply Animation
		}
		ActionComplete = true;
	}

	void Awake()
	{
		Init ();
	}

	// Determine our first beginning state
	void Start () 
	{
		
	}
	
	// Update toggle anim
	void Update () 
	{
		Update_Toggle ();
	}

	protected virtual void Update_Toggle()
	{
		// Skips the frame of a change, while the animator still reports the old state.
		if (stateChanged) 
		{
			stateChanged = false;
		}
		else if (!ActionComplete)
		{
			// Done when there is no animator or controller, or layer 0 has finished its state and
			// is not transitioning.
			if (!myAnimator || !myAnimator.runtimeAnimatorController || (!myAnimator.IsInTransition (0) && myAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1)) 
			{
				ActionComplete = true;
			}

            if (ActionComplete && ResetPathNodesAfterChange)
            {
                myRoom.ResetAllNodePaths();
            }
		}
	}

	[ContextMenu("Toggle Me")]
	private void ToggleStateFromEditor()
	{
		SetState (PriteVan.BoolOps.Toggle);
	}

    protected Mobile_Object myLastActivator;
    protected Event_Object myLastInteractive;
    public virtual void SetActivator(Mobile_Object inActivator, Event_Object inInteractive)
    {
        myLastActivator = inActivator;
        myLastInteractive = inInteractive;
    }

    /// <summary>
    /// Used by Automator
    /// </summary>
    /// <param name="inBoolOp"></param>
    public virtual void SetState(PriteVan.BoolOps inBoolOp)
    {
        // The current state is read from the animator bool when there is an animator, otherwise
        // from amUp.
        SetState(PriteVan.AlterBoolByOperator(myAnimator ? myAnimator.GetBool("ToggleMe") : amUp, inBoolOp));
    }

    /// <summary>
    /// Sets animator state
    /// </summary>
    /// <param name="inActive"></param>
    public virtual void SetState(bool inActive)
    {
        // A sound plays only when the state really changes; setting the same state is silent.
        if (inActive != amUp)
        {
            Audio_Manager.PlaySound(inActive ? OnSound : OffSound, myTransform.position, 1f, myRoom);
        }

        amUp = inActive;
        if (myAnimator)
        {
            myAnimator.SetBool("ToggleMe", inActive);

            // Forces a jump when a finished non-looping clip is in the wrong state, or in the
            // first real second of the scene, which snaps to the end so objects start settled.
            if ((myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName(StateNameByUpDown(inActive))) || Game_Manager.timeInSceneReal <= 1f)
            { 
                foreach (AnimatorClipInfo animState in myAnimator.GetCurrentAnimatorClipInfo(0))
                {
                    if (!animState.clip.isLooping)
                    {
                        myAnimator.Play(StateNameByUpDown(inActive), 0, Game_Manager.timeInSceneReal <= 1f ? 1 : 0);
                        break;
                    }
                }
            }

            myAnimator.Update(0f); // Force a new animation frame (Addresses weird player jitter bug)
        }

        SetUpDownActiveObjects(amUp);

        // Every call, including an unchanged state, restarts the completion wait.
        ActionComplete = false;
		stateChanged = true;
    }

    string StateNameByUpDown(bool inUp)
    {
        return inUp ? "Up" : "Down";
    }

    protected void SetUpDownActiveObjects(bool inAmUp)
    {
        for (int i = 0; i < UpObjects.Count; i++)
        {
            if (UpObjects[i])
                UpObjects[i].SetActive(inAmUp);
        }

        for (int i = 0; i < DownObjects.Count; i++)
        {
            if (DownObjects[i])
                DownObjects[i].SetActive(!inAmUp);
        }
    }

    public virtual void LinkedAnimatorEvent(string inEvent)
    { }

    /// <summary>
    /// Sets this object and every child Toggleable_Main down.
    /// </summary>
    public void ResetToggleable()
    {
        // Turn off, remove ptcles, etc (Used by Hot_Plug)
        Toggleable_Main[] mains = GetComponentsInChildren<Toggleable_Main>();
        for (int i = 0; i < mains.Length; i++)
        {
            mains[i].SetState(false);
        }
    }
}
