/*
 * Runs the end-of-stage results screen as a chain of update delegates. CreateEndScreen
 * instantiates a per-mode prefab, makes it the single static currentEndScreen, optionally pauses
 * the game and calls Init, which arms Update_Start. Update calls whatever myUpdate holds: a key
 * press starts the rundown, which counts up kills and then time with Update_Stats, then moves to
 * bonuses on victory or straight to Update_Done, which waits for keys to close or retry. Each
 * count stage sets its target, text format, animator layer and the following stage in
 * mySetNextUpdate. StageEndData carries the results, and BonusData and BonusIcon describe and
 * animate bonus entries.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class UI_StageEnd : MonoBehaviour
{
	public class StageEndData
	{
		public StageCompletion completion = StageCompletion.None;

		public GameDifficulty difficulty;

		public int waves;

		public int kills;

		public int time;

		public int cash;

		public int[] cash_Arena;

		public string[] cash_Arena_Desc;

		public int xp;

		public int[] xp_Arena;

		public string[] xp_Arena_Desc;

		public int tokens;

		public int endXP;

		public Dictionary<XP.Types, int> assignedXP;

		public List<string> StageCasualties = new List<string>();

		public List<BonusData> bonuses;

		/// <summary>
		/// Leaves kills, time and the other counts at zero and gives an empty bonus list; the other
		/// constructor stores the caller's bonus list as passed.
		/// </summary>
		public StageEndData(GameDifficulty inDifficulty, StageCompletion inCompletion)
		{
			difficulty = inDifficulty;
			completion = inCompletion;
			bonuses = new List<BonusData>();
		}

		public StageEndData(GameDifficulty inDifficulty, StageCompletion inCompletion, int inKills, int inTime, List<BonusData> inBonuses)
		{
			difficulty = inDifficulty;
			completion = inCompletion;
			kills = inKills;
			time = inTime;
			bonuses = inBonuses;
		}
	}

	public enum BonusCategory
	{
		Cash,
		XP,
		Loadout,
		Wardrobe,
		Weapon,
		WeaponMod,
		Tokens
	}

	/// <summary>
	/// subTitle is empty except with the title-and-subtitle constructor, and value is 0 in both
	/// constructors that take no int.
	/// </summary>
	public struct BonusData
	{
		public string title;

		public int value;

		public string subTitle;

		public BonusCategory category;

		public BonusData(string inTitle, int inValue, BonusCategory inCat)
		{
			title = inTitle;
			value = inValue;
			subTitle = "";
			category = inCat;
		}

		public BonusData(string inTitle, BonusCategory inCat)
		{
			title = inTitle;
			value = 0;
			subTitle = "";
			category = inCat;
		}

		public BonusData(string inTitle, string inSubTitle, BonusCategory inCat)
		{
			title = inTitle;
			value = 0;
			subTitle = inSubTitle;
			category = inCat;
		}
	}

	public class BonusIcon : MonoBehaviour
	{
		public Text myTitle;

		public Text myValue;

		public Text myModifiedValue;

		public BonusData myData;

		private float life;

		private void Start()
		{
			// Sits 225 units right of the modified-value text's parent and adds its own value to
			// the number shown there, e.g. text parsed as 100 plus a value of 50 shows 150 in
			// dollar format.
			base.transform.localPosition = myModifiedValue.transform.parent.localPosition + Vector3.right * 225f;
			myModifiedValue.text = TextFormatter.ConvertToDollars(TextFormatter.ConvertStringToInt(myModifiedValue.text) + myData.value);
		}

		private void Update()
		{
			// Holding any key adds five extra real-time steps, so the icon ages six times faster.
			life += Game_Manager.timeReal;
			if (UI_StageEnd.currentEndScreen.HoldingSkip())
			{
				life += 5f * Game_Manager.timeReal;
			}
			if (!(life > 30f))
			{
				return;
			}
			// Past 30 the icon turns and falls a little more each frame, e.g. at life 40 it
			// rotates by -1 and drops 5 units; past 90 it is destroyed.
			base.transform.Rotate(Vector3.forward * (0f - (life - 30f) / 10f));
			base.transform.position += Vector3.down * ((life - 30f) / 2f);
			if (life > 90f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		/// <summary>
		/// Only the title and value texts are wired here; myModifiedValue is not set, and Start
		/// reads it.
		/// </summary>
		public static BonusIcon InitPrefab(UI_Ref_Storage inRef)
		{
			BonusIcon icon = inRef.gameObject.AddComponent<BonusIcon>();
			icon.myTitle = inRef.Text[0];
			icon.myValue = inRef.Text[1];
			return icon;
		}

		public static BonusIcon NewIcon(BonusIcon inPrefab, BonusData inData)
		{
			BonusIcon icon = UnityEngine.Object.Instantiate(inPrefab).GetComponent<BonusIcon>();
			icon.myData = inData;
			UI_Ref_Storage.MatchNewToOriginal(icon.GetComponent<RectTransform>(), inPrefab.transform.GetComponent<RectTransform>());
			icon.gameObject.SetActive(value: true);
			icon.myTitle.text = inData.title;
			// Zero and positive values get a "+" and white text, negative ones red text; cash uses
			// dollar format and every other category comma format.
			icon.myValue.text = ((inData.value >= 0) ? "+" : "") + ((inData.category == BonusCategory.Cash) ? TextFormatter.ConvertToDollars(inData.value) : TextFormatter.ConvertToCommas(inData.value));
			icon.myValue.color = ((inData.value >= 0) ? Color.white : Color.red);
			return icon;
		}
	}

	protected delegate void UpdateMethod();

	protected delegate string TextFormat(int inVal);

	/// <summary>
	/// Only one end screen is live at a time; Start destroys any instance that is not this one.
	/// </summary>
	public static UI_StageEnd currentEndScreen;

	public Animator myAnimator;

	public Text[] myTextObjects;

	public UI_Ref_Storage[] myRefObjects;

	public RectTransform containerBG;

	public UI_Ref_Storage buttonContinue;

	public UI_Ref_Storage Popup_Kills;

	public UI_Ref_Storage Popup_Time;

	public UI_StageEnd_BonusPopup BonusPopupPrefab;

	public StudioEventEmitter_Belvelia CountUpDing;

	[EventRef]
	public string Ding_Bonus;

	[EventRef]
	public string Ding_Complete;

	[EventRef]
	public string Ding_Next;

	[EventRef]
	public string Ding_XPCash;

	public Sprite VictoryColor;

	public Sprite FailureColor;

	protected StageEndData myStageData;

	protected UpdateMethod myUpdate;

	protected UpdateMethod myUpdateDone;

	protected UpdateMethod mySetNextUpdate;

	protected UpdateMethod mySetUpdateAfterBonuses;

	/// <summary>
	/// displayValue moves toward targetValue by incrementValue per unit of Game_Manager.timeReal
	/// while a stat counts up.
	/// </summary>
	protected float displayValue;

	protected float targetValue;

	protected float pauseValue;

	protected float incrementValue = 10f;

	/// <summary>
	/// -1 means no animator layer has been played yet.
	/// </summary>
	protected int currentLayer = -1;

	protected UI_Ref_Storage targetElementUI;

	protected TextFormat myTextFormat;

	/// <summary>
	/// While true, Update_Stats stops at the target and never advances to the next stage.
	/// </summary>
	protected bool doNotAdvanceNextUpdate;

	protected UI_StageEnd_BonusPopup currentBonusPopup;

	private void Start()
	{
		if (currentEndScreen != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public static void CreateEndScreen(StageEndData inData, bool pause, GameModes style = GameModes.Story)
	{
		// The prefab path comes from the mode name, e.g. GameModes.Story loads
		// "UI/StageEnd_Story".
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/StageEnd_" + style));
		UI_StageEnd endScreen = gameObject.GetComponent<UI_StageEnd>();
		if (!endScreen)
		{
			Debug.LogWarning("End Screen not found!");
			return;
		}
		endScreen.gameObject.SetActive(value: true);
		// Set before the new screen's Start runs, so that check keeps it instead of destroying it.
		currentEndScreen = endScreen;
		if (pause)
		{
			Game_Manager.PauseGame(endScreen);
		}
		endScreen.Init(inData);
	}

	public virtual void Init(StageEndData inData)
	{
		myStageData = inData;
		myRefObjects[0].Images[0].sprite = ((myStageData.completion == StageCompletion.Failure) ? FailureColor : VictoryColor);
		myUpdate = Update_Start;
		BonusPopupPrefab.gameObject.SetActive(value: false);
		Popup_Kills.Text[0].text = (Popup_Time.Text[0].text = "0");
		CountUpDing.enabled = false;
		// Evaluates the animator at once so its initial pose applies before the first frame.
		myAnimator.Update(0f);
	}

	public virtual bool HoldingSkip()
	{
		return Input.anyKey;
	}

	public virtual bool PressingSkip()
	{
		return Input.anyKeyDown;
	}

	/// <summary>
	/// Virtual input checks let a derived screen use other controls; by default any key counts.
	/// </summary>
	public virtual bool PressingClose()
	{
		return PressingSkip();
	}

	private void Update()
	{
		myUpdate();
	}

	protected void Update_Start()
	{
		if (PressingSkip())
		{
			Event_BeginRundown();
		}
	}

	protected string DefaultFormat(int inVal)
	{
		return TextFormatter.ConvertToCommas(inVal);
	}

	protected void Update_Stats()
	{
		if (PressingSkip())
		{
			// Skipping jumps to the target and drops pauseValue far below zero so the pause after
			// it ends at once.
			pauseValue = -999f;
			displayValue = targetValue;
		}
		else
		{
			displayValue = Mathf.MoveTowards(displayValue, targetValue, Game_Manager.timeReal * incrementValue);
		}
		if (CountUpDing.enabled)
		{
			// While counting up, CounterSpeed runs from 0.77 toward 1.04 with progress, e.g.
			// halfway gives 0.905; at the target it drops, e.g. 100 of 100 gives 0.5.
			CountUpDing.SetParameter("CounterSpeed", 0.77f + 0.27f * ((displayValue < targetValue) ? (displayValue / targetValue) : (targetValue / (0f - displayValue))));
		}
		targetElementUI.Text[0].text = myTextFormat(Mathf.CeilToInt(displayValue));
		// Advances only once the rounded-up display equals the rounded-up target.
		if (!(DisplayAtTargetValue() && Mathf.CeilToInt(displayValue) == Mathf.CeilToInt(targetValue)))
		{
			return;
		}
		// Also waits until the animator is stopped, or its layer-0 state has finished and is not
		// in a transition.
		if (myAnimator.speed == 0f || (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f && !myAnimator.IsInTransition(0)))
		{
			if (CountUpDing.enabled)
			{
				CountUpDing.enabled = false;
				Audio_Manager.PlaySound("event:/Menu Sounds/Blips For Squad/Blip 2");
			}
			if (!doNotAdvanceNextUpdate)
			{
				// pauseValue starts at 0.25 and loses timeReal/60 each frame, so the next stage
				// begins once about 15 units of timeReal have passed; myUpdateDone runs first if
				// set.
				if (pauseValue <= 0f)
				{
					myUpdateDone?.Invoke();
					mySetNextUpdate();
				}
				pauseValue -= Game_Manager.timeReal / 60f;
			}
		}
	}

	protected void StartCountUpDing()
	{
		// No ding when there is nothing to count, e.g. zero kills.
		if (targetValue != displayValue)
		{
			CountUpDing.enabled = true;
			CountUpDing.SetParameter("CounterSpeed", 0.75f);
		}
	}

	public bool DisplayAtTargetValue()
	{
		return Mathf.CeilToInt(displayValue) == Mathf.CeilToInt(targetValue);
	}

	protected void Update_Empty()
	{
	}

	protected virtual void Update_Done()
	{
		if (Transitions_Main.ReturnTransitionRunning())
		{
			return;
		}
		// Victory is the only case where any key closes; other completions close on Escape
		// and retry on any other key.
		if (Input.GetKeyDown(KeyCode.Escape) && myStageData.completion != StageCompletion.Victory)
		{
			CloseMe();
			UI_Keystrokes.ReserveAllKeystrokeTimes();
		}
		else if (PressingSkip() && myStageData.completion == StageCompletion.Victory)
		{
			CloseMe();
			UI_Keystrokes.ReserveAllKeystrokeTimes();
		}
		else if (PressingSkip())
		{
			UI_ButtonEvents.ScreenEnd_RetryMission_Static();
			UI_Keystrokes.ReserveAllKeystrokeTimes();
		}
	}

	/// <summary>
	/// Stops updates and clears the static slot but leaves the object alive, unlike CancelMe, which
	/// destroys it.
	/// </summary>
	public virtual void CloseMe()
	{
		myUpdate = Update_Empty;
		if (currentEndScreen == this)
		{
			currentEndScreen = null;
		}
	}

	public void CancelMe()
	{
		myUpdate = Update_Empty;
		if (currentEndScreen == this)
		{
			UnityEngine.Object.Destroy(currentEndScreen.gameObject);
			currentEndScreen = null;
		}
	}

	protected void SetAndPlayLayer(string inLayer)
	{
		// Plays "Done" on the previous layer where it has that state, then "On" on the new one; an
		// empty name only finishes the previous layer.
		if (currentLayer > -1 && myAnimator.HasState(currentLayer, Animator.StringToHash("Done")))
		{
			myAnimator.Play("Done", currentLayer);
		}
		if (!(inLayer == ""))
		{
			currentLayer = myAnimator.GetLayerIndex(inLayer);
			myAnimator.Play("On", currentLayer);
		}
	}

	protected void SetUpdate_Stats_Kills()
	{
		myUpdate = Update_Stats;
		myTextFormat = DefaultFormat;
		mySetNextUpdate = SetUpdate_Stats_Time;
		SetAndPlayLayer("Kills");
		displayValue = 0f;
		targetElementUI = Popup_Kills;
		targetValue = myStageData.kills;
		pauseValue = 0.25f;
		SetCountdownIncrement(targetValue);
		StartCountUpDing();
	}

	protected virtual void SetUpdate_Stats_Time()
	{
		myUpdate = Update_Stats;
		// Time is held in frames and shown as a clock.
		myTextFormat = TextFormatter.ConvertFramesToTime;
		// Only a victory goes on to bonuses; every other completion goes straight to the done
		// state.
		mySetNextUpdate = ((myStageData.completion != StageCompletion.Victory) ? new UpdateMethod(SetUpdate_Done) : new UpdateMethod(SetUpdate_Bonuses));
		SetAndPlayLayer("Time");
		displayValue = 0f;
		targetElementUI = Popup_Time;
		targetValue = myStageData.time;
		pauseValue = 0.25f;
		SetCountdownIncrement(targetValue);
		StartCountUpDing();
	}

	protected void SetUpdate_Bonuses()
	{
		// Progress in this stage is left to CheckForNextBonusPopup, which is virtual and empty in
		// this class; mySetNextUpdate already points to the done state.
		myUpdate = Update_Empty;
		mySetNextUpdate = SetUpdate_Done;
		CheckForNextBonusPopup();
	}

	protected void SetUpdate_Done()
	{
		myUpdate = Update_Done;
		SetAndPlayLayer("");
		myAnimator.SetBool("anyKey", value: true);
		Audio_Manager.PlaySound_Menu(Ding_Complete, 1f);
	}

	protected void SetCountdownIncrement(float fromValue)
	{
		// The step is a sixtieth of the target with a floor of 9.2, e.g. 3600 frames gives 60, so
		// a count lasts at most 60 units, while 30 kills take about 3.3. The assignment to
		// fromValue changes only the local copy.
		incrementValue = Mathf.Max(9.2f, fromValue /= 60f);
	}

	public void Event_BeginRundown()
	{
		// Only the first press from the start state begins the rundown, so later presses do not
		// restart it.
		if (myUpdate == Update_Start)
		{
			myUpdate = Update_Stats;
			SetUpdate_Stats_Kills();
		}
	}

	public void Event_CloseEndScreen()
	{
		// Clears the static slot and destroys the object whether or not this is the current
		// screen.
		currentEndScreen = null;
		UnityEngine.Object.Destroy(base.gameObject);
		base.enabled = false;
	}

	public void Event_Sound_Swoosh()
	{
		Audio_Manager.PlaySound_Menu(Ding_Next, 1f);
	}

	public void CreateBonusPopup(BonusData inBonus)
	{
		// Any existing popup is skipped before the new one replaces it, so only one is current.
		if ((bool)currentBonusPopup)
		{
			currentBonusPopup.SkipMe(true);
		}
		UI_StageEnd_BonusPopup popup = UnityEngine.Object.Instantiate(BonusPopupPrefab);
		UI_Ref_Storage.MatchNewToOriginal(popup.Transforms[0], BonusPopupPrefab.Transforms[0]);
		popup.Init(this, inBonus);
		currentBonusPopup = popup;
		Audio_Manager.PlaySound_Menu(Ding_Bonus, 1f);
	}

	public virtual void CheckForNextBonusPopup()
	{
	}
}
