/*
 * Tracks a two-cart train through CartsLeft: StartUp sets it to 2, and DestroyCart removes one at
 * a time. When the train is empty, Update_Toggle waits out a delay, then NewCart triggers the
 * animator and disables the component. DestroyCart re-enables the component and schedules the next
 * cart SecondsTilNewCart after the last loss. ResetCart refills to 2, and GenerateSquad spawns a
 * budgeted group while the room is on camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Unique_Minecart : Toggleable_Main
{
	public int StartupCartDelay = 10;

	public int SecondsTilNewCart = 10;

	private float myFrame_LastDestroyed = -1f;

	public int[] myBudget = new int[2] { 10, 20 };

	public List<StatCard_Character> mySpawnGuys = new List<StatCard_Character>();

	public List<StatCard_Loadout> myWeapons = new List<StatCard_Loadout>();

	public List<Spawn_Point> mySpawnPoints = new List<Spawn_Point>();

	public List<AnimationClip> Emotes = new List<AnimationClip>();

	public Animator[] myWarnings = new Animator[2];

	public Transform[] myCenterpoints = new Transform[2];

	[HideInInspector]
	public int CartsLeft = 2;

	protected override void Init()
	{
		CartsLeft = (StartUp ? 2 : 0);
		base.Init();
	}

	protected override void Update_Toggle()
	{
		if (CartsLeft > 0 || (bool)Cutscene.Cutscene_Instance.currentCutscene || myRoom != Cam_Main.currentRoom)
		{
			return;
		}
		if (myFrame_LastDestroyed == -1f)
		{
			// Reaches this while still -1 only when the train started empty; otherwise DestroyCart
			// has already set the timer.
			myFrame_LastDestroyed = Game_Manager.timeInSceneScaled + (float)StartupCartDelay * 60f;
		}
		if (PriteVan.ScaledTimerFrameReached(myFrame_LastDestroyed))
		{
			NewCart();
			base.Update_Toggle();
		}
	}

	public Transform ReturnCenterPoint()
	{
		// With 2 carts this is myCenterpoints[1]; with 1 cart, myCenterpoints[0].
		return myCenterpoints[CartsLeft - 1];
	}

	public bool ReturnHaveCarts()
	{
		return CartsLeft > 0;
	}

	public void CartWarn(bool amActive)
	{
		myWarnings[CartsLeft - 1].gameObject.SetActive(value: true);
		myWarnings[CartsLeft - 1].SetBool("ToggleMe", amActive);
	}

	public void DestroyCart()
	{
		myAnimator.SetTrigger("TriggerMe");
		CartsLeft--;
		if (!ReturnHaveCarts())
		{
			myFrame_LastDestroyed = Game_Manager.timeInSceneScaled + (float)SecondsTilNewCart * 60f;
			base.enabled = true;
		}
	}

	public void NewCart()
	{
		myAnimator.SetTrigger("NewCart");
		base.enabled = false;
	}

	public void GenerateSquad()
	{
		if (myRoom != Cam_Main.currentRoom || mySpawnGuys.Count == 0)
		{
			return;
		}
		CartPhysics_Sticky();
		// Example: a budget of 15 spawns a level-10 character, leaving 5, and the loop stops if no
		// card has Level 5 or less. Picks come from the whole list, so a spawn can take the budget
		// below zero, which also ends the loop.
		int thisBudget = PriteVan.randNum(myBudget[0], myBudget[1]);
		Squad_Main squad_Main = new Squad_Main();
		// The whole squad takes the first card's default faction.
		squad_Main.squadFaction = mySpawnGuys[0].DefaultFaction;
		while (thisBudget > 0)
		{
			if (mySpawnGuys.FindAll((StatCard_Character o) => o.Level <= thisBudget).Count == 0)
			{
				thisBudget = 0;
				break;
			}
			Char_Data inData = Char_Data.CreateCharacter(PriteVan.RandomElement(mySpawnGuys), squad_Main);
			StatCard_Loadout statCard_Loadout = ((myWeapons.Count > 0) ? PriteVan.RandomElement(myWeapons) : null);
			if ((bool)statCard_Loadout)
			{
				Wave_Generator.AssignWeaponToCharacter(inData, statCard_Loadout.WeaponsStockpile, WeaponDraft.DraftTypes.IgnorePref);
			}
			Wave_Generator.AssignAllDefaultWeapons(inData);
			Spawn_Point spawn_Point = PriteVan.RandomElement(mySpawnPoints);
			Combatant_Base combatant_Base = Spawn_Manager.SpawnCharacterToPoint(inData, spawn_Point.myTransform.position, spawn_Point.myRoom, Controller_Base.ControllerType.NPC);
			// A failed spawn ends the group at once.
			if (!combatant_Base)
			{
				thisBudget = 0;
				Debug.Log(base.name + " FAILED TO SPAWN!");
				break;
			}
			Controller_Base.SetAlertStatus(combatant_Base.myController, AI_Wakeup.AlertStatus.Combat);
			combatant_Base.PlayAsEmote(PriteVan.RandomElement(Emotes));
			combatant_Base.seenByCamera = (combatant_Base.actNormalWhileOffCamera = true);
			thisBudget -= combatant_Base.myData.myLevel;
		}
	}

	public void ResetCart()
	{
		CartsLeft = 2;
		CartPhysics_Realistic();
	}

	private void CartPhysics_Sticky()
	{
		myAnimator.updateMode = AnimatorUpdateMode.Normal;
	}

	private void CartPhysics_Realistic()
	{
		myAnimator.updateMode = AnimatorUpdateMode.AnimatePhysics;
	}
}
