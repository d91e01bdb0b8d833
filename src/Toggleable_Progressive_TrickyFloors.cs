/*
 * Drives one tile of a trap floor. TileAction records a new state and hazard and starts the panel
 * animation. Event_FloorUpdsideDown, Event_LoadTileState and Event_TileReady then each read
 * currentHazard and currentState to hide the old contents, stage the new ones and arm them. A
 * turret or electric hazard sits under LoadObjectParent while loading and is moved onto FloorBlock
 * by the UnparentLoadedObject event. While amLocked is set, TileAction and ResetTile do nothing,
 * so the tile keeps what it shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Progressive_TrickyFloors : Toggleable_Progressive
{
	public enum TileHazard
	{
		NONE,
		Fire,
		Electric,
		Turret,
		Cover
	}

	public enum TileState
	{
		Safe,
		Pit,
		Armed
	}

	public GameObject FloorBlock;

	public GameObject myFloor;

	public GameObject myFloorReal;

	public GameObject myFloorArmed;

	public Animator myWarning;

	public Animator LoadBase;

	public Transform LoadObjectParent;

	public Vector3 SpawnFacing = new Vector3(0f, 0f, -1f);

	public Hazard_Flame myFlameHazard;

	public Hazard_ElectroTurret myElectroHazard;

	public GameObject myCover;

	public StatCard_Character TurretCard;

	public List<StatCard_Ranged> TurretWeapons;

	[HideInInspector]
	public bool amLocked;

	private Combatant_Turret myTurret;

	private Squad_Main mySquad;

	public TileHazard currentHazard;

	public TileState currentState;

	public Engine_MurderTime linkedEngine;

	[HideInInspector]
	public float frame_LastGroupChange = -1f;

	public RowColumn RowAndColumn { get; set; }

	protected override void Init()
	{
		base.Init();
		// myFloorReal is optional; when assigned it starts hidden and the plain myFloor is shown
		// instead.
		if ((bool)myFloorReal)
		{
			myFloorReal.SetActive(value: false);
			myFloor.SetActive(value: true);
		}
		myWarning.gameObject.SetActive(value: true);
		// Turrets spawned by Event_TileReady are created into this squad.
		mySquad = Squad_Main.CreateSquad(Factions.Nexus, "TrickyPlaythings");
	}

	public void TileAction(TileState inState, TileHazard inHazard)
	{
		if (amLocked)
		{
			return;
		}
		// Clearing first kills any live turret and lowers raised hazards, so a new action never
		// stacks on the old contents.
		ResetTile();
		myAnimator.SetTrigger("ActivatePanel");
		myAnimator.SetInteger("State", (int)inState);
		currentHazard = inHazard;
		currentState = inState;
	}

	public void ResetTile()
	{
		if (amLocked)
		{
			return;
		}
		// An armed tile gets the panel trigger set again; any other state clears a pending
		// trigger.
		if (currentState != TileState.Armed)
		{
			myAnimator.ResetTrigger("ActivatePanel");
		}
		else
		{
			myAnimator.SetTrigger("ActivatePanel");
		}
		if ((bool)myTurret && !myTurret.AmDead())
		{
			myTurret.KillMe();
		}
		if (myFlameHazard.amUp)
		{
			myFlameHazard.SetState(false);
		}
		if (myElectroHazard.amUp)
		{
			myElectroHazard.SetState(false);
		}
		currentHazard = TileHazard.NONE;
		currentState = TileState.Safe;
		myAnimator.SetInteger("State", 0);
		myWarning.SetBool("ToggleMe", value: false);
	}

	public void Event_FloorUpdsideDown()
	{
		// Plain floor shows only for NONE and any hazard shows the armed floor; currentHazard != 0
		// is the same test, since NONE is the first enum value.
		if ((bool)myFloorReal)
		{
			myFloor.SetActive(value: false);
			myFloorReal.SetActive(currentHazard == TileHazard.NONE);
		}
		else
		{
			myFloor.SetActive(currentHazard == TileHazard.NONE);
		}
		myFloorArmed.SetActive(currentHazard != 0);
		LoadBase.gameObject.SetActive(value: false);
		if ((bool)myTurret)
		{
			// Nulling the turret here means a later UnparentLoadedObject event falls through to
			// the electric check.
			myTurret.DeSpawn();
			myTurret = null;
		}
		myFlameHazard.gameObject.SetActive(value: false);
		if (myFlameHazard.amUp)
		{
			myFlameHazard.SetState(false);
		}
		myElectroHazard.gameObject.SetActive(value: false);
		if (myElectroHazard.amUp)
		{
			myElectroHazard.SetState(false);
		}
		myCover.SetActive(value: false);
		if (currentState == TileState.Pit)
		{
			// Only a pit raises the warning; Event_LoadTileState and Event_TileReady turn it back
			// off.
			myWarning.SetBool("ToggleMe", value: true);
		}
	}

	public void Event_LoadTileState()
	{
		myWarning.SetBool("ToggleMe", value: false);
		// The load base is used only for turret and electric hazards.
		LoadBase.gameObject.SetActive(currentHazard == TileHazard.Turret || currentHazard == TileHazard.Electric);
		if (currentHazard != TileHazard.Turret)
		{
			myTurret?.DeSpawn();
		}
		if (currentHazard == TileHazard.Fire)
		{
			// Fire is made visible but kept off, with automation and the component disabled, until
			// Event_TileReady enables it.
			myFlameHazard.gameObject.SetActive(value: true);
			myFlameHazard.SetState(false);
			myFlameHazard.SetAutomation(PriteVan.BoolOps.False);
			myFlameHazard.enabled = false;
		}
		else
		{
			myFlameHazard.gameObject.SetActive(value: false);
		}
		if (currentHazard == TileHazard.Electric)
		{
			myElectroHazard.gameObject.SetActive(value: false);
		}
		if (currentHazard == TileHazard.Cover)
		{
			myCover.SetActive(value: true);
		}
		else
		{
			myCover.SetActive(value: false);
		}
	}

	public void Event_TileReady()
	{
		if (myWarning.isActiveAndEnabled)
		{
			myWarning.SetBool("ToggleMe", value: false);
		}
		if (LoadBase.isActiveAndEnabled)
		{
			LoadBase.Play("Open");
		}
		if (currentHazard == TileHazard.Turret)
		{
			// For Turret: a character from TurretCard joins mySquad and spawns at LoadObjectParent
			// facing SpawnFacing. It gets a ranged weapon picked at random from TurretWeapons,
			// starts Hunting, and is parented to LoadObjectParent so it moves with the loader.
			myTurret = Combatant_Base.CreateCombatant(Char_Data.CreateCharacter(TurretCard, mySquad), myRoom, Controller_Base.ControllerType.Turret, LoadObjectParent.position, Quaternion.LookRotation(SpawnFacing)) as Combatant_Turret;
			Char_DataAssigner.GiveItemToCharacter(Catalog_Weapons.GenerateWeapon_Ranged(PriteVan.RandomElement(TurretWeapons)), myTurret, 0, 0);
			Controller_Base.SetAlertStatus(myTurret.myController, AI_Wakeup.AlertStatus.Hunting);
			myTurret.myTransform.SetParent(LoadObjectParent);
		}
		else if (currentHazard == TileHazard.Fire)
		{
			myFlameHazard.SetAutomation(PriteVan.BoolOps.True);
			myFlameHazard.enabled = true;
		}
		else if (currentHazard == TileHazard.Electric)
		{
			myElectroHazard.gameObject.SetActive(value: true);
			myElectroHazard.SetState(true);
			myElectroHazard.SetAutomation(PriteVan.BoolOps.True);
			myElectroHazard.enabled = true;
			myElectroHazard.myTransform.SetParent(LoadObjectParent);
			myElectroHazard.myTransform.localPosition = Vector3.zero;
		}
		// Node paths are rebuilt after the tile's contents change.
		myRoom.ResetAllNodePaths();
	}

	public override void LinkedAnimatorEvent(string inEvent)
	{
		// A live turret reference takes priority; the electric hazard is moved only when there is
		// no turret.
		if (inEvent == "UnparentLoadedObject")
		{
			if ((bool)myTurret)
			{
				myTurret.myTransform.SetParent(FloorBlock.transform);
			}
			else if (currentHazard == TileHazard.Electric)
			{
				myElectroHazard.myTransform.SetParent(FloorBlock.transform);
			}
		}
	}

	public void SpawnTurret()
	{
	}

	public void SpawnFire()
	{
	}

	public void SpawnElectricity()
	{
	}

	public void SpawnCover()
	{
	}
}
