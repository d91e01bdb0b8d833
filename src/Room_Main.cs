/*
 * Manages one level room. Awake gathers its child nodes, entrances, spawn points, sirens and
 * camera areas and builds the path network. RoomBecomesFocus switches lights, fog, audio and
 * spawners to this room, then calls RoomExit on the previous room. Characters enter through
 * GiveToRoom and leave through LeaveRoom, which keep myOccupants, the serial numbers and the
 * per-faction sets in step. RefreshFactionPresent derives EnemiesPresent and door locking from
 * those sets. LockDownBattleRoom and ReleaseBattleRoom start and end a BattleRoom lockdown, and
 * the Return queries use physics overlap tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Room_Main : Static_Object
{
	/// <summary>
	/// Returns the field itself, so callers that modify the result change the room's own set.
	/// </summary>
	public HashSet<Factions> ReturnTeamsInRoom()
	{
		return teamsInRoom;
	}

	public void SortCutscenes()
	{
		// Sorts by CutscenePriority ascending and moves destroyed entries to the end: a missing b
		// ranks a first, and a missing a ranks b first.
		myCutscenes.Sort((Cutscene.Cutscene_Instance a, Cutscene.Cutscene_Instance b) => !b ? (-1) : ((!a) ? 1 : a.CutscenePriority.CompareTo(b.CutscenePriority)));
	}

	/// <summary>
	/// Cave-in effects stay hidden until CaveIn starts them.
	/// </summary>
	public void AddCavein(Effect_CaveIn inObject)
	{
		CaveinEvents.Add(inObject);
		inObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts every registered cave-in effect.
	/// </summary>
	public void CaveIn(CaveInEvent inCause, Vector3 inPos)
	{
		for (int i = 0; i < CaveinEvents.Count; i++)
		{
			CaveinEvents[i].StartCaveIn();
		}
	}

	/// <summary>
	/// Only the latest bang is kept; each new one replaces the record, and ReturnCanHear treats it
	/// as audible for five frames.
	/// </summary>
	public void CreateBang(Combatant_Base inChar, Vector3 inLocation, float inLoudness)
	{
		myLastBangRecord = new BangRecord(inChar, Time.frameCount, inLocation, inLoudness);
	}

	/// <summary>
	/// Order matters here: entrances are registered before automatic nodes are made, nodes before
	/// FinalizeEntranceNodes, and all of these before the node network is built.
	/// </summary>
	private void Awake()
	{
		Init_StaticObject();
		allRooms.Add(this);
		// Background segments start hidden.
		Background_Segment[] componentsInChildren = GetComponentsInChildren<Background_Segment>();
		foreach (Background_Segment background_Segment in componentsInChildren)
		{
			background_Segment.gameObject.SetActive(false);
		}
		RegisterEntrancesAndVehicles();
		// The camera, target and border markers are used here only for their positions, so their
		// renderers are destroyed and the camera is disabled.
		startCamera.enabled = false;
		UnityEngine.Object.Destroy(startCamera.gameObject.GetComponent<Renderer>());
		UnityEngine.Object.Destroy(cameraTarget.gameObject.GetComponent<Renderer>());
		UnityEngine.Object.Destroy(borderX[0].GetComponent<Renderer>());
		UnityEngine.Object.Destroy(borderX[1].GetComponent<Renderer>());
		UnityEngine.Object.Destroy(borderZ[0].GetComponent<Renderer>());
		UnityEngine.Object.Destroy(borderZ[1].GetComponent<Renderer>());
		// Room size is the mean of the X and Z border spans; e.g. borders 20 apart on X and 10 on
		// Z give 15.
		myRoomSize = (Vector3.Distance(borderX[0].transform.position, borderX[1].transform.position) + Vector3.Distance(borderZ[0].transform.position, borderZ[1].transform.position)) / 2f;
		borderX_Positions = new float[2] { borderX[0].transform.position.x, borderX[1].transform.position.x };
		borderZ_Positions = new float[2] { borderZ[0].transform.position.z, borderZ[1].transform.position.z };
		allPowerups = new GameObject().transform;
		allPowerups.name = "Powerups";
		allDebris = new GameObject().transform;
		allDebris.name = "Debris";
		allArmatures = new GameObject().transform;
		allArmatures.name = "Armatures";
		// The chained assignments give all three containers the same parent and origin.
		allDebris.parent = (allArmatures.parent = (allPowerups.parent = base.transform));
		allDebris.localPosition = (allArmatures.localPosition = (allPowerups.localPosition = Vector3.zero));
		// Inactive children are included, so terrain and dead drops that are switched off at load
		// are still found.
		allTerrain = GetComponentsInChildren<Terrain>(true);
		allDeadDrops = GetComponentsInChildren<Event_Area_DeadDrop>(true);
		// Entrance nodes are generated before RegisterNodes gathers the Path_Node children, and
		// before FinalizeEntranceNodes fills in any entrance still without a node.
		AutomaticEntranceNodes();
		RegisterNodes();
		RegisterSpawnPoints();
		FinalizeEntranceNodes();
		// With no yielding, StartCoroutine runs the whole build before Awake continues.
		ResetAllNodePaths(false);
		mySirens = base.gameObject.GetComponentsInChildren<Deet_Siren>(true);
		RegisterCameraAreas();
		// A Sounds container is created only if none was assigned.
		if (!allSounds)
		{
			allSounds = new GameObject("Sounds");
			allSounds.transform.parent = base.transform;
		}
		// Emitters start muted until the room becomes focus.
		SetRoomEmitterVolume_Off(false);
		// Only active DataAssigner children count as starters.
		myCharacterStarters = GetComponentsInChildren<DataAssigner>(false);
		// The fall-death height is the lowest of the room origin and every dead drop; the
		// fly-death height is 2000 above the origin.
		fallToDeathYPoint = myTransform.position.y;
		for (int j = 0; j < allDeadDrops.Length; j++)
		{
			fallToDeathYPoint = Mathf.Min(fallToDeathYPoint, allDeadDrops[j].transform.position.y);
		}
		flyToDeathYPoint = myTransform.position.y + 2000f;
		// Drops destroyed or unassigned entries.
		ActiveRoomObjects.RemoveAll((GameObject o) => !o);
		// The toy templates are hidden; RoomBecomesFocus spawns active copies of them into
		// Toys_Dupes.
		for (int k = 0; k < Toys_ResetOnReEnter.Length; k++)
		{
			Toys_ResetOnReEnter[k].SetActive(false);
		}
		Toys_Dupes = new GameObject[Toys_ResetOnReEnter.Length];
	}

	/// <summary>
	/// This overload yields between nodes, so the build spreads over several frames.
	/// </summary>
	public void ResetAllNodePaths()
	{
		ResetAllNodePaths(true);
	}

	public void ResetAllNodePaths(bool inYieldTime)
	{
		// Skips rebuilding at the same scene time the room became focus.
		if (Game_Manager.timeInSceneReal == myFrameReal_RoomBecameFocus)
		{
			return;
		}
		if (myNodes.Count == 0)
		{
			return;
		}
		// Stops any unfinished build before starting a new one.
		if (coroutine_NodeNetwork != null)
		{
			StopCoroutine(coroutine_NodeNetwork);
		}
		coroutine_NodeNetwork = BuildNodeNetwork(inYieldTime);
		StartCoroutine(coroutine_NodeNetwork);
	}

	/// <summary>
	/// Runs after Awake, so cutscenes are gathered after the room's registration, and the distance
	/// box uses the positions read there.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < myEntrances.Count; i++)
		{
			myEntrances[i].LogEntranceConnections();
		}
		FindAndRunCutscenes_AllCharacters_FromStart();
		ResetDistanceBox(1.15f);
	}

	public void ResetDistanceBox(float inMult)
	{
		// Camera distance is (target-to-camera distance / 1.3)^0.81; e.g. 13 units gives 10^0.81,
		// about 6.5.
		camDistance = Mathf.Pow(Vector3.Distance(cameraTarget.transform.position, startCamera.transform.position) / 1.3f, 0.81f);
		// The dot product is in -1..1, so the Z modifier ranges from -1.75 to 2.25 depending on
		// how the start camera faces the room's forward.
		distanceZMod = 0.25f + Vector3.Dot(startCamera.transform.forward, base.transform.forward) * 2f;
		// Width is scaled by the game camera's aspect when a game camera exists, and depth is at
		// least 15 times the Z modifier; e.g. distance 10, aspect 1.6, modifier 1.25 and mult 1.15
		// give (18.4, 11.5, 21.56).
		ViewDistanceBox = new Vector3(((bool)Cam_Main.gameCam) ? (camDistance * Cam_Main.gameCam.myCamera.aspect) : camDistance, camDistance, Mathf.Max(camDistance, 15f * distanceZMod)) * inMult;
		// Takes the larger of the box's width and depth.
		ViewDistance = Mathf.Max(ViewDistanceBox.x, ViewDistanceBox.z);
	}

	private void Update()
	{
	}

	public void RoomBecomesFocus(string inDebug)
	{
		// Does nothing if this room is already the camera's room or its object is inactive.
		if (!(Cam_Main.currentRoom == this) && base.gameObject.activeSelf)
		{
			// Keeps the previous room so it can be exited after this one is set as current.
			Room_Main currentRoom = Cam_Main.currentRoom;
			// ResetAllNodePaths compares against this to skip a rebuild at the same scene time.
			myFrameReal_RoomBecameFocus = Game_Manager.timeInSceneReal;
			MakeChildrenVisible(true);
			SetSkybox();
			SetFog();
			SetAmbientAudio();
			SetRoomEmitterVolume_On(false);
			Cam_Main.SetCurrentRoom(this);
			for (int i = 0; i < myCharacterStarters.Length; i++)
			{
				if ((bool)myCharacterStarters[i])
				{
					myCharacterStarters[i].StartMe("Room: RoomBecomesFocus");
				}
			}
			Arena_Manager.EnterNewArenaRoom(this);
			if ((bool)currentRoom)
			{
				currentRoom.RoomExit(this);
			}
			// Occupants are only adjusted after the first ten seconds of scene time.
			if (Game_Manager.timeInSceneReal > 10f)
			{
				foreach (Target_Object myOccupant in myOccupants)
				{
					// Only combatants that are not inside a repository are adjusted.
					if ((bool)myOccupant.myType_Combatant && !myOccupant.myType_Combatant.currentRepository)
					{
						Orders_Manager.CheckOrderComplete(myOccupant.myType_Combatant);
						// A base-state occupant outside a 0.5 box around its first waypoint is
						// faced toward that waypoint. It is moved at the lower of its own and the
						// waypoint's max speed, and its look and aim points are set one unit
						// ahead.
						if (myOccupant.myState == StateList.Base && myOccupant.myWaypoints.Count > 0 && !PriteVan.CheckInBox(myOccupant.Position, myOccupant.myWaypoints[0].myPoint, 0.5f))
						{
							myOccupant.myAnimator.SetFacingGoal(myOccupant.myWaypoints[0].myPoint - myOccupant.myTransform.position);
							myOccupant.myTransform.forward = myOccupant.myAnimator.myFacingGoal;
							myOccupant.myAnimator.moveSpeed = Mathf.Min(myOccupant.MaxSpeed, myOccupant.myWaypoints[0].maxSpeed);
							myOccupant.myType_Combatant.ApplySimpleVelocity(myOccupant.myTransform.forward * myOccupant.myAnimator.moveSpeed);
							myOccupant.lookPoint = (myOccupant.aim_Intended = (myOccupant.aim_Final = myOccupant.myTransform.position + myOccupant.myTransform.forward));
							myOccupant.myAnimator.myAnim.Update(3f);
						}
						// Checks used-weapon slots 0 and 1; a held weapon whose animator is
						// snapping is moved to its final location.
						for (int j = 0; j < 2; j++)
						{
							if ((bool)myOccupant.ReturnUsedWeapon(j).LinkedHeld.myAnimator && myOccupant.ReturnUsedWeapon(j).LinkedHeld.myAnimator.AmSnapping())
							{
								myOccupant.ReturnUsedWeapon(j).LinkedHeld.myAnimator.snapToFinalLocation();
							}
						}
						myOccupant.myAnimator.UpdateAnimation(999f);
					}
				}
			}
			for (int k = 0; k < myEffects.Count; k++)
			{
				myEffects[k].RoomEnter();
			}
			// Fresh copies of each toy are made at the template's pose and parent on every focus,
			// overwriting the slots; RoomExit despawns or destroys them.
			for (int l = 0; l < Toys_ResetOnReEnter.Length; l++)
			{
				Toys_Dupes[l] = UnityEngine.Object.Instantiate(Toys_ResetOnReEnter[l], Toys_ResetOnReEnter[l].transform.position, Toys_ResetOnReEnter[l].transform.rotation, Toys_ResetOnReEnter[l].transform.parent);
				Toys_Dupes[l].SetActive(true);
			}
			Interface_QuestMarker.ResetQuestMarkers();
		}
	}

	public void RoomExit(Room_Main newRoom)
	{
		// Lights, terrain, backgrounds and emitters are switched off whether or not lockout
		// applies.
		MakeChildrenVisible(false);
		SetRoomEmitterVolume_Off(false);
		List<Career_Data.RefreshList> inType = new List<Career_Data.RefreshList>
		{
			Career_Data.RefreshList.TacBar
		};
		// Refreshes the squad's tac bar.
		Career_Data.RefreshSquad(inType, true);
		// On lockout the room is emptied: its running cutscene is cancelled, entrances are
		// despawned, objects cleared and spawners deactivated. It is then marked locked out and
		// disabled unless keepRoomActiveOnLeave is set.
		if (DisableRoomOnLeave(this, newRoom))
		{
			if ((bool)Cutscene.Cutscene_Instance.currentCutscene && Cutscene.Cutscene_Instance.currentCutscene.myRoom == this)
			{
				Cutscene.Cutscene_Instance.currentCutscene.CancelCutscene();
			}
			for (int i = 0; i < myEntrances.Count; i++)
			{
				if ((bool)myEntrances[i])
				{
					myEntrances[i].DeSpawn();
				}
			}
			ClearRoomOfObjects();
			for (int j = 0; j < myCharacterStarters.Length; j++)
			{
				if ((bool)myCharacterStarters[j])
				{
					myCharacterStarters[j].SpawnerDeactivate();
				}
			}
			amLockedOut = true;
			if (!keepRoomActiveOnLeave)
			{
				base.gameObject.SetActive(false);
			}
		}
		else
		{
			// Without lockout, only the entrance lights are switched off.
			for (int k = 0; k < myEntrances.Count; k++)
			{
				if ((bool)myEntrances[k])
				{
					myEntrances[k].DisableLights();
				}
			}
		}
		for (int l = 0; l < myEffects.Count; l++)
		{
			if ((bool)myEffects[l])
			{
				myEffects[l].RoomLeave();
			}
		}
		// Toy copies that have World_Object children are despawned one by one; copies without any
		// are destroyed outright.
		for (int m = 0; m < Toys_Dupes.Length; m++)
		{
			if (!Toys_Dupes[m])
			{
				continue;
			}
			World_Object[] componentsInChildren = Toys_Dupes[m].GetComponentsInChildren<World_Object>(true);
			if (componentsInChildren.Length == 0)
			{
				UnityEngine.Object.Destroy(Toys_Dupes[m]);
				continue;
			}
			for (int n = 0; n < componentsInChildren.Length; n++)
			{
				componentsInChildren[n].DeSpawn();
			}
		}
	}

	/// <summary>
	/// Lockout needs the RoomExitLockout feature, a stage other than the overworld hub, and two
	/// different rooms. Then either neither disableLockout on the room left nor
	/// disableLockoutEntering on the room entered is set, or the room entered has
	/// forcePrevRoomLockout. A null enterRoom does not block lockout.
	/// </summary>
	public static bool DisableRoomOnLeave(Room_Main leaveRoom, Room_Main enterRoom)
	{
		return Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.RoomExitLockout) && !Stage_Manager.ReturnStageIsOverworldHub() && leaveRoom != enterRoom && ((!leaveRoom.disableLockout && (!(bool)enterRoom || !enterRoom.disableLockoutEntering)) || ((bool)enterRoom && enterRoom.forcePrevRoomLockout));
	}

	public void ClearRoomOfObjects()
	{
		// Iterates over copies of listPowerups and myOccupants, so the originals can change during
		// the loop.
		List<Item_Powerup> list = new List<Item_Powerup>(listPowerups);
		for (int i = 0; i < list.Count; i++)
		{
			if ((bool)list[i])
			{
				list[i].DeSpawn();
			}
		}
		List<Target_Object> list2 = new List<Target_Object>(myOccupants);
		for (int j = 0; j < list2.Count; j++)
		{
			// Only occupants with no squad or a temporary squad, and not marked essential, are
			// removed.
			if ((bool)list2[j] && (list2[j].MySquad == null || list2[j].MySquad.squadTemporary) && !list2[j].amEssential)
			{
				list2[j].RemoveFromGame();
			}
		}
		DespawnAllWeapons();
	}

	/// <summary>
	/// Despawns weapons in every registered room.
	/// </summary>
	public static void ClearAllWeaponsInAllRooms()
	{
		foreach (Room_Main allRoom in allRooms)
		{
			allRoom.DespawnAllWeapons();
		}
	}

	/// <summary>
	/// Clears objects in every registered room, then clears the decay manager.
	/// </summary>
	public static void ClearAllObjectsInAllRooms()
	{
		foreach (Room_Main allRoom in allRooms)
		{
			allRoom.ClearRoomOfObjects();
		}
		Decay_Manager.ClearAll();
	}

	public void MakeChildrenVisible(bool inVisible)
	{
		// Lights tagged Character, CharacterIntangible or Item are skipped; every other child
		// light, inactive ones included, follows inVisible.
		Light[] componentsInChildren = GetComponentsInChildren<Light>(true);
		foreach (Light light in componentsInChildren)
		{
			if (light.transform.tag != "Character" && light.transform.tag != "CharacterIntangible" && light.transform.tag != "Item")
			{
				light.enabled = inVisible;
			}
		}
		for (int j = 0; j < allTerrain.Length; j++)
		{
			allTerrain[j].enabled = inVisible;
		}
		if ((bool)allBackgrounds)
		{
			allBackgrounds.SetActive(inVisible);
		}
		for (int k = 0; k < ActiveRoomObjects.Count; k++)
		{
			if ((bool)ActiveRoomObjects[k])
			{
				ActiveRoomObjects[k].SetActive(inVisible);
			}
		}
		// Interactives and breakables only toggle their icons.
		for (int l = 0; l < myInteractives.Count; l++)
		{
			myInteractives[l].SetIconVisible(inVisible);
		}
		for (int m = 0; m < myBreakables.Count; m++)
		{
			myBreakables[m].SetIconVisible(inVisible);
		}
	}

	/// <summary>
	/// Dispatches by runtime type to the Target_Object or Item_Main overload; other Mobile_Object
	/// types are ignored.
	/// </summary>
	public void GiveToRoom(Mobile_Object inObj)
	{
		if (typeof(Target_Object).IsAssignableFrom(inObj.GetType()))
		{
			GiveToRoom(inObj as Target_Object);
		}
		else if (typeof(Item_Main).IsAssignableFrom(inObj.GetType()))
		{
			GiveToRoom(inObj as Item_Main);
		}
	}

	public void GiveToRoom(Target_Object inChar)
	{
		// A character riding a platform is not reparented to the room.
		GiveToRoom(inChar, !inChar.RidingPlatform());
	}

	public void GiveToRoom(Target_Object inChar, bool parentToRoom)
	{
		// The character leaves its previous room first, so that room drops it from its occupant,
		// serial and faction records.
		if ((bool)inChar.myRoom && inChar.myRoom != this)
		{
			inChar.myRoom.LeaveRoom(inChar);
		}
		inChar.EnterRoom(this);
		// Dead characters enter without counting toward faction presence.
		if (inChar.myState != StateList.Dead)
		{
			UpdateFactionPresent(inChar, true);
		}
		if (parentToRoom)
		{
			inChar.myTransform.SetParent(allCharacters.transform);
		}
		// When the camera's focal character enters, this room becomes focus if it is not already,
		// and every player's control directions are refreshed.
		if (Cam_Main.FocalCharacter_Global == inChar)
		{
			if (this != Cam_Main.currentRoom)
			{
				RoomBecomesFocus("GiveToRoom(" + inChar.name + ")");
			}
			foreach (Controller_Player playerController in Controller_Player.PlayerControllers)
			{
				playerController.ForceUpdateControlDirections();
			}
		}
		// Registering the serial can start room cutscenes for this character through
		// FindAndRunCutscenes.
		ModifySerialsInMe(inChar, true);
		myOccupants.Add(inChar);
		// Held and stowed items in both slots follow the combatant and are reparented only when
		// their animator reports IK. A thrown item only enters the room, with no reparenting.
		if ((bool)inChar.myType_Combatant)
		{
			if (inChar.myType_Combatant.AmHoldItem(0))
			{
				GiveToRoom(inChar.myType_Combatant.ReturnHeld_Item(0), inChar.myType_Combatant.ReturnHeld_Item(0).myAnimator.ReturnIsIK());
			}
			if (inChar.myType_Combatant.AmHoldItem(1))
			{
				GiveToRoom(inChar.myType_Combatant.ReturnHeld_Item(1), inChar.myType_Combatant.ReturnHeld_Item(1).myAnimator.ReturnIsIK());
			}
			if (inChar.myType_Combatant.AmStowItem(0))
			{
				GiveToRoom(inChar.myType_Combatant.ReturnStowed_Item(0), inChar.myType_Combatant.ReturnStowed_Item(0).myAnimator.ReturnIsIK());
			}
			if (inChar.myType_Combatant.AmStowItem(1))
			{
				GiveToRoom(inChar.myType_Combatant.ReturnStowed_Item(1), inChar.myType_Combatant.ReturnStowed_Item(1).myAnimator.ReturnIsIK());
			}
			if ((bool)inChar.myType_Combatant.ReturnThrown_Item())
			{
				inChar.myType_Combatant.ReturnThrown_Item().EnterRoom(this);
			}
		}
		// A character entering during a lockdown is set to combat alert.
		CheckAlertFromRoomLockdown(inChar);
		CheckCustomEvents(true);
		if (Cam_Main.FocalCharacter_Global == inChar)
		{
			// EnterRoom conditions fire with this room's serial number only for the focal
			// character.
			Event_Manager.CheckCondition(ConditionTypes.EnterRoom, SerialNumber);
		}
	}

	public void GiveToRoom(Item_Main inItem)
	{
		GiveToRoom(inItem, true);
	}

	/// <summary>
	/// When setParent is false the item keeps its current parent, as IK-driven held items do.
	/// </summary>
	public void GiveToRoom(Item_Main inItem, bool setParent)
	{
		if (setParent)
		{
			inItem.myTransform.parent = allItems.transform;
		}
		inItem.EnterRoom(this);
	}

	public void GiveToRoom(Debris_Main inDebris)
	{
		inDebris.myTransform.parent = allDebris;
		inDebris.EnterRoom(this);
	}

	public void GiveToRoom(Item_Powerup inPowerup)
	{
		inPowerup.myTransform.parent = allPowerups;
		inPowerup.EnterRoom(this);
	}

	public void LeaveRoom(Target_Object inChar)
	{
		// Mirrors the bookkeeping in GiveToRoom; removing the faction entry can call squadmates
		// back once no enemies remain.
		ModifySerialsInMe(inChar, false);
		myOccupants.Remove(inChar);
		UpdateFactionPresent(inChar, false);
		CheckCustomEvents(false);
	}

	public static void ClearAllRooms()
	{
		allRooms.Clear();
	}

	public void DespawnAllWeapons()
	{
		// Weapons are turned into debris only when this room is the camera's current room.
		DespawnAllWeapons(null, Cam_Main.currentRoom == this);
	}

	public void DespawnAllWeapons(List<Item_Data> exemptions, bool turnToDebris)
	{
		// Outside the current room, exemptions are dropped and every weapon is despawned instead
		// of turned into debris.
		if (Cam_Main.currentRoom != this)
		{
			turnToDebris = false;
			exemptions = null;
		}
		// With exemptions, exempted weapons stay and the tracking sets are left as they are;
		// without them, every set is cleared afterwards.
		bool flag = exemptions != null && exemptions.Count > 0;
		List<Item_Held> list = new List<Item_Held>(listHeld);
		for (int i = 0; i < list.Count; i++)
		{
			// Destroyed entries and quest items are never despawned here.
			if (!list[i] || list[i].AmQuest())
			{
				continue;
			}
			if (flag && exemptions.Contains(list[i].myData))
			{
				continue;
			}
			// Weapons with a non-kinematic rigidbody become debris unless trait_DecayOnFloor is
			// set, in which case they are left alone; all others despawn.
			if (turnToDebris && (bool)list[i].myRigidbody && !list[i].myRigidbody.isKinematic)
			{
				if (!list[i].trait_DecayOnFloor)
				{
					list[i].ConvertToDebris();
				}
			}
			else
			{
				list[i].DeSpawn();
			}
		}
		if (flag)
		{
			return;
		}
		list.Clear();
		listHeld.Clear();
		listWeapons.Clear();
		listMelee.Clear();
		listRanged.Clear();
		listThrown.Clear();
	}

	public int ReturnOccupantsByFaction(Factions inFaction)
	{
		// Returns zero when the faction has no entry.
		if (ReturnFactionPresentInRoom(inFaction))
		{
			return myOccupantsByFaction[inFaction].Count;
		}
		return 0;
	}

	public int ReturnTotalCombatFactionsPresent()
	{
		// Counts only factions with a counted occupant, since UpdateFactionPresent removes sets
		// once they are empty.
		return myOccupantsByFaction.Keys.Count;
	}

	public bool ReturnFactionPresentInRoom(Factions inFaction)
	{
		return myOccupantsByFaction.ContainsKey(inFaction);
	}

	public string ReturnFactionsPresentAsString()
	{
		string text = "";
		foreach (Factions key in myOccupantsByFaction.Keys)
		{
			// Each faction adds a colored "Name: count, " entry, so the result ends with a
			// trailing separator.
			text = text + "<color=white>" + key.ToString() + ":</color> " + myOccupantsByFaction[key].Count + ", ";
		}
		return text;
	}

	public void UpdateFactionPresent(Target_Object inDude, bool inAdd)
	{
		// Neutral characters are never counted; characters with the NoCombatLock trait are not
		// added but are still removed.
		if (inDude.myFaction == Factions.Neutral || (inAdd && Stats_Manager.HaveTrait(inDude, TraitList.NoCombatLock)))
		{
			return;
		}
		if (inAdd)
		{
			// Each faction's set is created on the first add and removed when it empties, so a key
			// exists only while the faction has members.
			if (!myOccupantsByFaction.ContainsKey(inDude.myFaction))
			{
				myOccupantsByFaction.Add(inDude.myFaction, new HashSet<Target_Object>());
			}
			myOccupantsByFaction[inDude.myFaction].Add(inDude);
		}
		else if (myOccupantsByFaction.ContainsKey(inDude.myFaction))
		{
			myOccupantsByFaction[inDude.myFaction].Remove(inDude);
			if (myOccupantsByFaction[inDude.myFaction].Count == 0)
			{
				myOccupantsByFaction.Remove(inDude.myFaction);
			}
		}
		RefreshFactionPresent();
		// When a character not in player one's faction leaves player one's room, no enemies remain
		// and no waves are active, the player squad is called.
		if (!inAdd && !EnemiesPresent && (bool)Controller_Base.PlayerOne && Controller_Base.PlayerOne.myRoom == this && inDude.myFaction != Controller_Base.PlayerOne.myFaction && Wave_Manager.NoWavesActive())
		{
			Orders_Manager.CallSquadmates(Squad_Main.playerSquad, false);
		}
	}

	public void RefreshFactionPresent()
	{
		// Enemies are present when two or more factions are counted; e.g. the player's faction
		// plus one hostile faction gives 2.
		EnemiesPresent = ReturnTotalCombatFactionsPresent() > 1;
		// Doors lock when enemies or waves exist, unless disableEnemyLeaveLock is set, and only
		// outside the hub unless forceEnemyLeaveLock is set.
		RoomDoorsLocked = !disableEnemyLeaveLock && (EnemiesPresent || myWaves.Count > 0) && (forceEnemyLeaveLock || !Stage_Manager.ReturnStageIsOverworldHub());
		if (Cam_Main.currentRoom == this)
		{
			UI_Game.SetCombatLockOn(RoomDoorsLocked);
		}
	}

	public Squad_Main ReturnSquadInRoomByTeam(Factions inFaction, bool usePlayerSquad = false)
	{
		// Reuses the squad of the first combatant occupant whose squad belongs to the faction;
		// otherwise it creates a squad at the stage's difficulty.
		if (ReturnFactionPresentInRoom(inFaction))
		{
			foreach (Target_Object item in myOccupantsByFaction[inFaction])
			{
				if ((bool)item.myType_Combatant && item.MySquad != null && item.MySquad.squadFaction == inFaction)
				{
					// For the faction with value 0, the squad must match usePlayerSquad; other
					// factions take the first match.
					if (inFaction != 0 || usePlayerSquad == Squad_Main.AmPlayerSquad(item.MySquad))
					{
						return item.myType_Combatant.myData.mySquad;
					}
				}
			}
		}
		Squad_Main squad_Main = Squad_Main.CreateSquad(inFaction);
		squad_Main.SetSquadDifficulty(Stage_Manager.CurrentDifficultyInt, Stage_Manager.ReturnTierDifficulty(), 0f);
		return squad_Main;
	}

	public AI_Wakeup.AlertStatus ReturnHighestAlertByFaction(Factions inFaction)
	{
		if (!ReturnFactionPresentInRoom(inFaction))
		{
			return AI_Wakeup.AlertStatus.Unaware;
		}
		// Takes the highest alert value among living occupants of the faction, and returns at once
		// when the value reaches 3.
		int num = 0;
		foreach (Target_Object myOccupant in myOccupants)
		{
			if (myOccupant.myState != StateList.Dead && myOccupant.myFaction == inFaction)
			{
				int num2 = (int)myOccupant.myController.myAlertStatus;
				if (num2 > num)
				{
					num = num2;
				}
				if (num == 3)
				{
					return (AI_Wakeup.AlertStatus)num;
				}
			}
		}
		return (AI_Wakeup.AlertStatus)num;
	}

	public void SetSkybox()
	{
		RenderSettings.skybox = mySkybox;
		RenderSettings.ambientLight = myAmbientLight;
	}

	public void SetFog()
	{
		// Fog is on only when the camera allows fog and the density is positive.
		RenderSettings.fog = Cam_Main.UseFog && fogDensity > 0f;
		RenderSettings.fogColor = myFog;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogLinearStartEnd.x;
		RenderSettings.fogEndDistance = fogLinearStartEnd.y;
	}

	public void SetAmbientAudio()
	{
		// A null or empty ambient event plays the track named NONE.
		Music_Manager.PlayTrack(myAmbientSound == null || myAmbientSound == "" ? "NONE" : myAmbientSound, Music_Manager.TrackTypes.Ambience, myAmbientVolume);
	}

	public void SetRoomEmitterVolume_On(bool inFade)
	{
		foreach (FMODUnity.StudioEventEmitter_Belvelia allEmitter in allEmitters)
		{
			if ((bool)allEmitter)
			{
				allEmitter.EnteredCurrentRoom(inFade);
			}
		}
	}

	public void SetRoomEmitterVolume_Off(bool inFade)
	{
		foreach (FMODUnity.StudioEventEmitter_Belvelia allEmitter in allEmitters)
		{
			if ((bool)allEmitter)
			{
				allEmitter.ExitedCurrentRoom(inFade);
			}
		}
	}

	public void Emitter_AttachToRoom(FMODUnity.StudioEventEmitter_Belvelia e)
	{
		// An emitter is taken out of any other room's set before it joins this one.
		if ((bool)e.myRoom && e.myRoom != this)
		{
			e.myRoom.Emitter_RemoveFromRoom(e);
		}
		allEmitters.Add(e);
	}

	public void Emitter_RemoveFromRoom(FMODUnity.StudioEventEmitter_Belvelia e)
	{
		allEmitters.Remove(e);
	}

	private void RegisterNodes()
	{
		// Only active Path_Node children are gathered; each is renamed by index, e.g. Path_Node_0,
		// and initialized with this room.
		myNodes = new List<Path_Node>(GetComponentsInChildren<Path_Node>());
		for (int i = 0; i < myNodes.Count; i++)
		{
			myNodes[i].name = "Path_Node_" + i;
			myNodes[i].Init(this);
		}
		mySniperNodes = GetComponentsInChildren<Sniper_Node>();
	}

	private void RegisterSpawnPoints()
	{
		// Drops missing points and then any paths left empty. Guard points are cleaned and
		// flagged, which keeps them out of the public spawn list.
		for (int i = 0; i < PatrolPaths.Count; i++)
		{
			PatrolPaths[i].AllPathPoints.RemoveAll((Room_Point o) => !o);
		}
		PatrolPaths.RemoveAll((PatrolPath o) => o.AllPathPoints.Count == 0);
		GuardPoints.RemoveAll((Spawn_Point o) => !o);
		for (int j = 0; j < GuardPoints.Count; j++)
		{
			GuardPoints[j].amGuardPoint = (GuardPoints[j].disablePublicUse = true);
		}
		List<Spawn_Point> list = new List<Spawn_Point>(allWaypoints.GetComponentsInChildren<Spawn_Point>());
		// Spawn points marked disablePublicUse are excluded, including the guard points flagged
		// above.
		list.RemoveAll((Spawn_Point o) => o.disablePublicUse);
		mySpawnPoints = list.ToArray();
		mySpawnLocations = Spawn_Manager.ReturnAllSpawnPointPositions(this);
		// Falls back to a single origin location, so the array is never empty.
		if (mySpawnLocations.Length == 0)
		{
			mySpawnLocations = new Vector3[1] { Vector3.zero };
		}
	}

	/// <summary>
	/// Updates every node's position, then runs three full passes over a snapshot of the nodes:
	/// seen-node search, connection registration, then PostInit.
	/// </summary>
	private IEnumerator BuildNodeNetwork(bool inYieldTime)
	{
		// A second build started at the same scene time is ignored.
		if (myFrame_TimeStarted == Game_Manager.timeInSceneReal)
		{
			yield break;
		}
		// Stamps the start time; a newer build restamps it, and the passes compare against it.
		float localFrameStarted = (myFrame_TimeStarted = Game_Manager.timeInSceneReal);
		Path_Node[] currentNodes = myNodes.ToArray();
		for (int i = 0; i < currentNodes.Length; i++)
		{
			currentNodes[i].UpdatePosition();
		}
		for (int j = 0; j < currentNodes.Length; j++)
		{
			// With nodeLoops at 1, j % nodeLoops is always 0, so a yielding build handles one node
			// per frame.
			if (inYieldTime && j % nodeLoops == 0)
			{
				yield return null;
			}
			if (localFrameStarted != myFrame_TimeStarted)
			{
				yield return false;
			}
			currentNodes[j].FindSeenNodes();
		}
		for (int k = 0; k < currentNodes.Length; k++)
		{
			if (inYieldTime && k % nodeLoops == 0)
			{
				yield return null;
			}
			if (localFrameStarted != myFrame_TimeStarted)
			{
				yield return false;
			}
			currentNodes[k].RegisterNodeConnections();
		}
		for (int l = 0; l < currentNodes.Length; l++)
		{
			if (inYieldTime && l % nodeLoops == 0)
			{
				yield return null;
			}
			if (localFrameStarted != myFrame_TimeStarted)
			{
				yield return false;
			}
			currentNodes[l].PostInit();
		}
		yield return true;
	}

	public void RegisterEntrancesAndVehicles()
	{
		// Entrances and vehicles with a positive PressEnterRange also become usable objects.
		myVehicles.AddRange(GetComponentsInChildren<Vehicle_Base>());
		myEntrances.AddRange(GetComponentsInChildren<Entrance_Base>());
		for (int i = 0; i < myEntrances.Count; i++)
		{
			if (myEntrances[i].PressEnterRange > 0f)
			{
				myUseableObjects.Add(myEntrances[i]);
			}
		}
		for (int j = 0; j < myVehicles.Count; j++)
		{
			if (myVehicles[j].PressEnterRange > 0f)
			{
				myUseableObjects.Add(myVehicles[j]);
			}
		}
	}

	public void AddDoor(Entrance_Base inEntrance)
	{
		// Duplicate doors are ignored.
		if (!myEntrances.Contains(inEntrance))
		{
			myEntrances.Add(inEntrance);
			if (inEntrance.PressEnterRange > 0f)
			{
				myUseableObjects.Add(inEntrance);
			}
		}
	}

	public void RemoveDoor(Entrance_Base inEntrance)
	{
		myEntrances.Remove(inEntrance);
		if (inEntrance.PressEnterRange > 0f)
		{
			myUseableObjects.Remove(inEntrance);
		}
	}

	public void AddInteractive(Interactive_Main inInter)
	{
		myInteractives.Add(inInter);
		myUseableObjects.Add(inInter);
	}

	public void RemoveInteractive(Interactive_Main inInter)
	{
		myInteractives.Remove(inInter);
		myUseableObjects.Remove(inInter);
	}

	public void AddCover(Cover_Main inCover)
	{
		// Only the first registered point is checked for duplicates, so the cover needs at least
		// one registered point.
		if (!myCoverPoints.Contains(inCover.myCoverPoints_Registered[0]))
		{
			for (int i = 0; i < inCover.myCoverPoints_Registered.Count; i++)
			{
				myCoverPoints.Add(inCover.myCoverPoints_Registered[i]);
				myUseableObjects.Add(inCover.myCoverPoints_Registered[i]);
			}
		}
	}

	public void RemoveCover(Cover_Main inCover)
	{
		for (int i = 0; i < inCover.myCoverPoints_Registered.Count; i++)
		{
			myCoverPoints.Remove(inCover.myCoverPoints_Registered[i]);
			myUseableObjects.Remove(inCover.myCoverPoints_Registered[i]);
		}
	}

	public void AutomaticEntranceNodes()
	{
		// Each entrance is aligned to the floor; only entrances linked to an active entrance get a
		// generated node at their enter point.
		for (int i = 0; i < myEntrances.Count; i++)
		{
			myEntrances[i].AlignToFloor();
			if (myEntrances[i].AmLinkedToActiveEntranceInScene())
			{
				myEntrances[i].myClosestNode = GenerateAutomaticNode(myEntrances[i].ReturnEnterPoint());
			}
		}
	}

	public Path_Node GenerateAutomaticNode(Vector3 inPoint)
	{
		// Creates a bare node object at inPoint under allWaypoints.
		GameObject nodeObject = new GameObject
		{
			transform = 
			{
				position = inPoint
			}
		};
		nodeObject.transform.SetParent(allWaypoints.transform);
		return nodeObject.AddComponent<Path_Node>();
	}

	public void FinalizeEntranceNodes()
	{
		for (int i = 0; i < myEntrances.Count; i++)
		{
			if (!myEntrances[i].myClosestNode)
			{
				// Entrances still without a node use the registered node nearest to a point 0.3
				// above their exit point.
				myEntrances[i].myClosestNode = Pathfind_Main.ReturnClosestNode(myNodes, null, myEntrances[i].ReturnExitPoint() + Vector3.up * 0.3f);
			}
		}
	}

	public void RegisterCameraAreas()
	{
		myCameraAreas.AddRange(allWaypoints.GetComponentsInChildren<Camera_Area>(true));
		// Sorts by Priority, ascending.
		myCameraAreas.Sort((Camera_Area a, Camera_Area b) => a.Priority.CompareTo(b.Priority));
	}

	public List<T> ReturnObjectsInArea<T>(Vector3 inPoint, float inRange, string inLayer) where T : World_Object
	{
		// Turns the layer name into a single-bit mask; e.g. layer 8 gives 256.
		return ReturnObjectsInArea<T>(inPoint, inRange, 1 << LayerMask.NameToLayer(inLayer));
	}

	public List<T> ReturnObjectsInArea<T>(Vector3 inPoint, float inRange, int inLayer) where T : World_Object
	{
		// Trigger colliders are included; colliders without a T component map to null and are
		// removed.
		List<T> list = new List<Collider>(Physics.OverlapSphere(inPoint, inRange, inLayer, QueryTriggerInteraction.Collide)).ConvertAll<T>(ColliderToObject<T>);
		list.RemoveAll((T o) => o == null);
		return list;
	}

	public static T ColliderToObject<T>(Collider inCollider) where T : World_Object
	{
		return inCollider.GetComponent<T>();
	}

	public Interactive_Main ReturnClosestInteractive(Vector3 checkFrom, float inRange)
	{
		if (myInteractives.Count == 0)
		{
			return null;
		}
		// A non-positive inRange falls back to each interactive's own interactRange, and results
		// are sorted nearest first. The list is static and shared between calls.
		checkInteractives = myInteractives.FindAll((Interactive_Main o) => (bool)o && o.ReturnAmHighlightable(null) && PriteVan.CheckInRange(checkFrom, o.ReturnInteractPoint(), (inRange > 0f) ? inRange : o.interactRange));
		checkInteractives.Sort((Interactive_Main a, Interactive_Main b) => (checkFrom - a.ReturnInteractPoint()).sqrMagnitude.CompareTo((checkFrom - b.ReturnInteractPoint()).sqrMagnitude));
		if (checkInteractives.Count <= 0)
		{
			return null;
		}
		return checkInteractives[0];
	}

	public Item_Held ReturnClosestPickup(Vector3 checkFrom, Combatant_Base inChar, float inRange, WeaponCategories inCategories)
	{
		return ReturnClosestPickup(checkFrom, inChar, inRange, ReturnAllPickups(checkFrom, inChar, inRange, inCategories));
	}

	public Item_Held ReturnClosestPickup(Vector3 checkFrom, Combatant_Base inChar, float inRange, List<Item_Held> inTemporaryList)
	{
		if (inTemporaryList.Count == 0)
		{
			return null;
		}
		// Sorts the caller's list in place, nearest first by squared distance.
		inTemporaryList.Sort((Item_Held a, Item_Held b) => (checkFrom - a.myTransform.position).sqrMagnitude.CompareTo((checkFrom - b.myTransform.position).sqrMagnitude));
		if (inTemporaryList.Count <= 0)
		{
			return null;
		}
		return inTemporaryList[0];
	}

	public List<Item_Held> ReturnAllPickups(Vector3 checkFrom, Combatant_Base inChar, float inRange, WeaponCategories inCategories)
	{
		// Searches the Item and Obstacle layers and keeps Weapon-tagged items. It then drops items
		// this character can't pick up, items outside inCategories (unless that is None), items
		// that can't be targeted and hidden ones. The returned list is a shared static list that
		// the next call reuses.
		checkItems = ReturnObjectsInArea<Item_Held>(checkFrom, inRange, (1 << LayerMask.NameToLayer("Item")) | (1 << LayerMask.NameToLayer("Obstacle"))).FindAll((Item_Held o) => o.transform.tag == "Weapon");
		if (checkItems.Count > 0)
		{
			checkItems.RemoveAll((Item_Held o) => !o.CanBePickedupBy(inChar) || (inCategories != WeaponCategories.None && o.myStats.WeaponCategory != inCategories) || !o.CanTargetForPickup() || o.DontShowAsPickupable);
		}
		return checkItems;
	}

	public Item_Collectible ReturnClosestCollectible(Vector3 checkFrom, Combatant_Base inChar, float inRange)
	{
		checkCollectibles = ReturnObjectsInArea<Item_Collectible>(checkFrom, inRange, 1 << LayerMask.NameToLayer("Item"));
		if (checkCollectibles.Count == 0)
		{
			return null;
		}
		// Filters after the empty check, so a non-empty search can still return null once
		// filtered.
		checkCollectibles.RemoveAll((Item_Collectible o) => !o.CanBePickedupBy(inChar));
		checkCollectibles.Sort((Item_Collectible a, Item_Collectible b) => (checkFrom - a.myTransform.position).sqrMagnitude.CompareTo((checkFrom - b.myTransform.position).sqrMagnitude));
		if (checkCollectibles.Count <= 0)
		{
			return null;
		}
		return checkCollectibles[0];
	}

	public List<Item_Collectible> ReturnAllCollectibles(Vector3 checkFrom, Combatant_Base inChar, float inRange)
	{
		// Keeps only Item-tagged collectibles; the result is a shared static list.
		checkCollectibles2 = ReturnObjectsInArea<Item_Collectible>(checkFrom, inRange, 1 << LayerMask.NameToLayer("Item")).FindAll((Item_Collectible o) => o.transform.tag == "Item");
		if (checkCollectibles2.Count > 0)
		{
			checkCollectibles2.RemoveAll((Item_Collectible o) => !o.CanBePickedupBy(inChar));
		}
		return checkCollectibles2;
	}

	public Item_Main ReturnClosestItem(Vector3 checkFrom, Combatant_Base inChar, float inRange, List<Item_Main> inTemporaryList)
	{
		if (inTemporaryList.Count == 0)
		{
			return null;
		}
		// Sorts the caller's list in place, nearest first.
		inTemporaryList.Sort((Item_Main a, Item_Main b) => (checkFrom - a.myTransform.position).sqrMagnitude.CompareTo((checkFrom - b.myTransform.position).sqrMagnitude));
		if (inTemporaryList.Count <= 0)
		{
			return null;
		}
		return inTemporaryList[0];
	}

	public void ModifySerialsInMe(Target_Object inChar, bool inAdd)
	{
		// Characters without a serial number are skipped; adding one also checks the room's
		// cutscenes for that character.
		if (!inChar.HasSerialNumber())
		{
			return;
		}
		if (inAdd)
		{
			mySerialNumbers.Add(inChar.ReturnSerialNumber());
			FindAndRunCutscenes(inChar, false);
		}
		else
		{
			mySerialNumbers.Remove(inChar.ReturnSerialNumber());
		}
	}

	public bool CheckCharacterInMe(Combatant_Base inChar)
	{
		return myOccupants.Contains(inChar);
	}

	public bool CheckSerialInMe(List<string> inSerials)
	{
		// True only if every serial is present; an empty list returns true.
		for (int i = 0; i < inSerials.Count; i++)
		{
			if (!CheckSerialInMe(inSerials[i]))
			{
				return false;
			}
		}
		return true;
	}

	public bool CheckSerialInMe(string inSerial)
	{
		return mySerialNumbers.Contains(inSerial);
	}

	public void FindAndRunCutscenes_AllCharacters_FromStart()
	{
		myCutscenes.AddRange(allEvents.GetComponentsInChildren<Cutscene.Cutscene_Instance>(false));
		SortCutscenes();
		List<Target_Object> list = new List<Target_Object>(myOccupants);
		for (int i = 0; i < list.Count; i++)
		{
			FindAndRunCutscenes(list[i], true);
		}
	}

	public void FindAndRunCutscenes(Target_Object inChar, bool playOnFirstFrame)
	{
		// Unless playOnFirstFrame is set, cutscenes are checked only once scene time is past zero.
		if (playOnFirstFrame || Game_Manager.timeInSceneReal != 0f)
		{
			for (int i = 0; i < myCutscenes.Count; i++)
			{
				// Only cutscenes that are active in the hierarchy are checked.
				if ((bool)myCutscenes[i] && myCutscenes[i].gameObject.activeInHierarchy)
				{
					myCutscenes[i].CheckCutscene_Room(inChar);
				}
			}
		}
	}

	public bool AmLockedDown(bool checkEnemiesPresent)
	{
		// An active BattleRoom always counts; locked doors and waves count only when
		// checkEnemiesPresent is set.
		return LockedDown != null || (checkEnemiesPresent && (RoomDoorsLocked || !Arena_Manager.WavesDisabled()));
	}

	public void LockDownBattleRoom(WaveContainer inWave)
	{
		// During an existing lockdown, a new wave only adds its faction to the alerted set.
		if ((bool)LockedDown)
		{
			LockedDown.factiosnAlerted.Add(inWave.myFaction);
			return;
		}
		LockedDown = BattleRoom.StartBattleRoom(this, inWave.myFaction);
		// Each living, non-despawning combatant is woken if possible and set to combat alert.
		// Members of the wave's faction outside the player squad join the wave.
		foreach (Target_Object myOccupant in myOccupants)
		{
			if (myOccupant.AmDead() || myOccupant.AmDespawning || !myOccupant.myType_Combatant)
			{
				continue;
			}

			if (AI_Wakeup.ReturnCanWakeUp(myOccupant, false))
			{
				AI_Wakeup.ApplyWakeup(myOccupant.myType_Combatant, null, Vector3.zero, true, "Battle Room");
			}

			CheckAlertFromRoomLockdown(myOccupant);
			if (myOccupant.myFaction == inWave.myFaction && !Squad_Main.AmPlayerSquad(myOccupant.MySquad))
			{
				inWave.AddUnit(myOccupant.myType_Combatant);
			}
		}
	}

	public void ReleaseBattleRoom()
	{
		// Ends the lockdown through TriggerEnd, and the BattleRoom clears LockedDown itself when
		// it finishes.
		if ((bool)LockedDown)
		{
			LockedDown.TriggerEnd();
		}
	}

	public void CheckAlertFromRoomLockdown(Target_Object inChar)
	{
		// During a lockdown, each character with a controller goes to combat alert, and NPCs of
		// alerted factions become always aware.
		if ((bool)LockedDown && inChar.myController != null)
		{
			Controller_Base.SetAlertStatus(inChar.myController, AI_Wakeup.AlertStatus.Combat);
			if (inChar.myController.AmType_NPC() && LockedDown.factiosnAlerted.Contains(inChar.myFaction))
			{
				inChar.myController.myType_NPC.alwaysAware = true;
			}
		}
	}

	public void SuckFactionIntoWave(Factions inFaction, WaveContainer inWave)
	{
		// Only combatant occupants of inFaction outside the player squad are assigned to the wave.
		foreach (Target_Object myOccupant in myOccupants)
		{
			if (myOccupant.myFaction == inFaction && (bool)myOccupant.myType_Combatant && !Squad_Main.AmPlayerSquad(myOccupant.MySquad))
			{
				myOccupant.myType_Combatant.myWave = inWave;
			}
		}
	}

	public void AddCustomEventObject(Event_Custom inEvent)
	{
		allCustomEvents.Add(inEvent);
	}

	private void CheckCustomEvents(bool inEnable)
	{
		// Notifies every custom event: true on entry, false on exit.
		for (int i = 0; i < allCustomEvents.Count; i++)
		{
			allCustomEvents[i].CheckMe(inEnable);
		}
	}
}
