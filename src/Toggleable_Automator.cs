/*
 * Flips a Toggleable_Main on a timer, holding it up for TimeStayUp and down for TimeStayDown in
 * scaled scene time since the last change. Cycling waits for the toggle's animation to finish. It
 * pauses when the automator is off, when wave-only mode finds no active waves, or when the camera
 * is in another room.
 */
using UnityEngine;

public class Toggleable_Automator : Toggleable_Controller 
{
	public float TimeStayDown = 60; // How long to stay off
	public float TimeStayUp = 60;
	public bool startUp; // Do you start up or down?
	public bool AutomatorEnabled = true; // Select to start automator on or off (Can be controller by local Toggleables
	public bool RunInActiveRoomOnly = true;


	public float StartTime;
	public float myFrame_LastChange = -1;
	public bool OnlyRunDuringWaves;

	protected override void Init()
	{
		base.Init ();
		// A component disabled in the inspector starts with the automator off.
		AutomatorEnabled &= enabled;
		SetAutomatorState (AutomatorEnabled);
	}

	void Start () 
	{
		if (myToggleable.myAnimator) 
		{
			myToggleable.myAnimator.Play (startUp ? "Up" : "Down", 0, 1f);
		}

		myToggleable.SetState (startUp);
	}
	
	void Update () 
	{
		if (!myToggleable.ActionComplete || (OnlyRunDuringWaves && Wave_Manager.NoWavesActive ()) )
		{ return; }

		if (!AutomatorEnabled || (RunInActiveRoomOnly && Cam_Main.currentRoom != myRoom))
		{ return; }

		if (Game_Manager.timeInSceneScaled > myFrame_LastChange + (myToggleable.amUp? TimeStayUp : TimeStayDown))
		{
			CycleToggleable ();
		}
	}

	public override void SetAutomatorState(PriteVan.BoolOps inBoolOp)
	{
		SetAutomatorState (PriteVan.AlterBoolByOperator (AutomatorEnabled, inBoolOp));
	}

	public void SetAutomatorState(bool amOn)
	{
		AutomatorEnabled = enabled = amOn;
		// Rewinds the last change so the first flip comes StartTime after this call. At time 100,
		// with StartTime 5 and a 60-second current phase, this stores 45 and the flip happens
		// after 105.
		myFrame_LastChange = Game_Manager.timeInSceneScaled + StartTime - (myToggleable.amUp? TimeStayUp : TimeStayDown);
	}

	private void CycleToggleable()
	{
		myToggleable.SetState (PriteVan.BoolOps.Toggle);
		myFrame_LastChange = Game_Manager.timeInSceneScaled;
	}
}
