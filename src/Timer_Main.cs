/*
 * Frame-based countdown component created through GenerateTimer. That method spawns a GameObject,
 * adds it to the static AllTimers list and records a non-empty TimedEventString in AllTimedEvents.
 * Each Update subtracts scaled time unless paused, pulses the text near the end and refreshes the
 * UI text. The timer ends when time runs out or, for timers with text that are skippable or
 * running in a debug build, on a menu-submit press. EndTimer runs the completion delegate and the
 * timed event, then CancelTimer hides the text, unregisters the timer and destroys it.
 * GenerateSimpleTimer instead builds Timer_Simple components timed in seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SubClass;
public class Timer_Main : TimedEvent
{
	public float myTime;
	public string myTimeString;
	Boolean amPaused;
	public static List<string> AllTimedEvents = new List<string>();

	public delegate void TimerComplete();
	public TimerComplete myCompleteAction;

	public delegate void Countdown54321 (int inTime);
	public Countdown54321 myCountdownAction;

	public Text myTextUI;
	Animator myTextUIAnimator;
	static List<Timer_Main> AllTimers = new List<Timer_Main>();

	public bool canSkip;

	public static void ClearAllTimers ()
	{
		// Destroyed timers are dropped first so CancelTimer is only called on live ones. Each
		// CancelTimer removes its own entry, which is what ends the loop.
		AllTimers.RemoveAll (o => !o);
		while (AllTimers.Count != 0)
			AllTimers[0].CancelTimer ();

		AllTimedEvents.Clear ();
	}
	void Start ()
	{
		if (myTextUI)
		{
			myTextUI.enabled = true;
			myTextUI.color = Color.white;
		}
	}
	void Update ()
	{
		if (!ReturnAmPaused ())
			myTime -= Game_Manager.timeScaled;

		// Ticks
		if (myTime/PulseTimer.FPS <= 5 &&
			myTimeString != ReturnTimeString ())
			TickTimer ();
		
		// This is stored after the tick check, so that check compares against last frame's text.
		// TickTimer therefore fires once per change in displayed time, once myTime /
		// PulseTimer.FPS is at most 5.
		myTimeString = ReturnTimeString ();
		if (myTextUI)
			myTextUI.text = myTimeString;
		
		// && binds tighter than ||, so this reads: time up, or (has text and (skippable or debug
		// build) and submit reserved). The submit button is only queried while time remains.
		if (myTime <= 0 || (myTextUI && (canSkip || Debug.isDebugBuild)) && UI_Keystrokes.ReserveButton_MenuSubmit())
			EndTimer ();
	}

	public bool ReturnAmPaused ()
	{
		return Game_Manager.ReturnPaused () || amPaused;
	}
	public void SetPaused (Boolean inPaused)
	{
		amPaused = inPaused;
	}
	string ReturnTimeString ()
	{
		// Adds 60 frames to the rounded-up time before formatting. For example, myTime 30.2
		// becomes 31 + 60 = 91 frames.
		return TextFormatter.ConvertFramesToTime (Mathf.CeilToInt (myTime)+60, 0);
	}
	public static Timer_Main GenerateTimer (int inTimeInFrames, TimerComplete inCompleteAction, Countdown54321 inCountdownAction, Text inTextUI, string TimedEventString, Boolean inCanSkipTimer)
	{
		Timer_Main t = new GameObject ().AddComponent<Timer_Main> ();
		t.name = "Timer_";
		AllTimers.Add (t);
		t.myTime = inTimeInFrames;
		t.myCompleteAction = inCompleteAction;
		t.myCountdownAction = inCountdownAction;
		t.myTextUI = inTextUI;
		t.TimedEventString = TimedEventString;
		t.canSkip = inCanSkipTimer;
		if (TimedEventString != null && TimedEventString != "")
			AllTimedEvents.Add (TimedEventString);
		if (inTextUI)
			t.myTextUIAnimator = inTextUI.GetComponent<Animator>();
		return t;
	}
	public void EndTimer ()
	{
		if (myCompleteAction != null)
			myCompleteAction ();
		
		CheckAndRunEventSystem_TimedEvent ();

		CancelTimer ();
	}
	public void CancelTimer ()
	{
		if (myTextUI)
		{
			myTextUI.enabled = false;
			myTextUI = null;
		}

		AllTimers.Remove(this);
		AllTimedEvents.Remove (TimedEventString);
		Destroy (gameObject);
	}
	void OnDestroy ()
	{
		
	}

	#region Simple Timers

	public static Timer_Simple GenerateSimpleTimer (float inSeconds, TimerComplete inCompleteAction)
	{
		return GenerateSimpleTimer (null, inSeconds, inCompleteAction);
	}
	public static Timer_Simple GenerateSimpleTimer (GameObject inAttached, float inSeconds, TimerComplete inCompleteAction)
	{
		// With no attached object, a fresh GameObject is created and flagged destroyAttached.
		// Seconds convert at 60 per second, so 2.5 s gives myTime 150.
		bool amLocal = inAttached == null;
		Timer_Simple t = (amLocal ? new GameObject () : inAttached).AddComponent<Timer_Simple> ();
		t.myTime = inSeconds * 60f;
		t.destroyAttached = amLocal;
		t.myCompleteAction = inCompleteAction;
		if (amLocal)
			t.name = "Timer_Simple - " + inCompleteAction;
		return t;
	}

	#endregion
	public void TickTimer ()
	{
		// A timer whose text has no Animator skips the red tint and the blip sound as well as the
		// pulse.
		if (!myTextUIAnimator)
			return;

		myTextUI.color = Color.red;
		Audio_Manager.PlaySound ("/Menu Sounds/Blip 1", 1);
		myTextUIAnimator.SetTrigger ("pulseMe");
	}
}
