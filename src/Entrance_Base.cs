/*
 * Runs a door that characters walk into, get handed to another door or scene, wait inside, and
 * then spawn from and walk out of. Each character moves through four lists in turn:
 * InboundCharacters while walking in, TransferringCharacters on the linked door until handed over,
 * CharacterQueue while inactive inside, and OutboundCharacters after release to a claimed spawn
 * point. Update_Default drives the cycle each frame: it self-closes the door, releases the queue
 * when every gate passes, starts exits, repairs stuck characters, and goes idle once closed and
 * empty. LogSeenEntrances must run on every entrance, as Init does, before LogEntranceConnections
 * builds routes through door links. Access light animators mirror the door's state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;




using FMOD;

using FMODUnity;

/// <summary>
/// A door repository that holds many occupants at once. Its amActive flag lets Update_Default skip
/// the per-frame work when nothing is happening.
/// </summary>
public class Entrance_Base : Person_Repository {

	[Header("       ACCESS STATUS")]
	public bool disableSpawn;
	public bool noReturn;

	/// <summary>
	/// Start_Default forces this on when the linked door is in the same room, and
	/// ReturnCanBeEntered passes its negation into AmLockedDown.
	/// </summary>
	public bool ignoreStoryModeLockdown;

	[Header("       DEV: Characters / Addons")]
	public List<Combatant_Base> InboundCharacters;
	public List<Combatant_Base> OutboundCharacters;
	public List<Combatant_Base> CharacterQueue;
	public List<Combatant_Base> TransferringCharacters;
	public Entrance_AddonEffects myAddonEffects;
	/// <summary>
	/// When set, queued characters are released only while the door is closed, and characters who
	/// finish entering are frozen until it closes.
	/// </summary>
	public bool spawnWhenClosed;
	/// <summary>
	/// Lets outbound characters start leaving even while the door has not reached Open.
	/// </summary>
	public bool exitWhenClosed;

	public bool noClosingOrOpening;

	/// <summary>
	/// Init clears this when there are no ExitPoints, and RegisterUnskippableExitPath can set it
	/// again.
	/// </summary>
	public bool ForcePathLockOnExit;

	[Header("       VALUES")]

	[Tooltip("Time between spawns before the next may begin.")]
	public float spawnBuffer;
	/// <summary>
	/// Stamped in Leave_Done and checked against spawnBuffer, so the next release waits for the
	/// previous one to finish leaving.
	/// </summary>
	protected float myFrame_LastFinishedSpawning;

	/// <summary>
	/// Static, so one value is shared by every entrance: no queue is released before scene time
	/// reaches it.
	/// </summary>
	public static float startupBuffer;

	/// <summary>
	/// When set, the first released character sets startupWaitTime to -1 for this door.
	/// </summary>
	public bool ClearStartupWaitAfterFirst;

	/// <summary>
	/// Stamped only when the queue goes from empty to one character, so startupWaitTime counts from
	/// the first arrival, not the latest.
	/// </summary>
	protected float myFrame_LastGiven;
	/// <summary>
	/// CheckCanEnableCharactersInQueue compares this with the current scene time, so a
	/// spawnWhenClosed door can keep releasing within the same frame after it starts opening.
	/// </summary>
	protected float myFrame_LastEnabled;

	/// <summary>
	/// CalibrateLights hides and drops every access light on a door with no linked entrance when
	/// this is set.
	/// </summary>
	public bool DisableLightIfNoLink;

	[Header("       SOUNDS")]

	[EventRef]
	public string OpenSound;
	[EventRef]
	public string CloseSound;

	public Entrance_Base myLinkedEntrance;

	public bool HaveGrabber;
	
	private bool initDone;

	/// <summary>
	/// Turned on by any entry, hand-over, open or status change; turned off only when the door is
	/// Closed and AmTotallyEmpty holds.
	/// </summary>
	private bool amActive;

	public override bool AmEntrance() {return true;}

	/// <summary>
	/// A static snapshot buffer shared by all entrances; the _All loops walk a copy because
	/// Enter_Done and Leave_Start change the live lists.
	/// </summary>
	private static Combatant_Base[] TempList_Concat;

	/// <summary>
	/// The order of steps matters: an entrance without spawn points is disabled before anything
	/// else runs, the door is forced Closed before base.Init, and the seen-entrance scan runs
	/// before the marker renderers are removed and the lists are rebuilt.
	/// </summary>
	public override void Init () {
		
		type_Entrance=this;

		if(initDone) {
			
			Debug.LogWarning("<color=red>ENTRANCE ALREADY INITIALIZED, WHY ARE YOU CALLING THIS AGAIN???</color>");
			return;
			
		}

		// Much of the code later indexes SpawnPoints[0], so a door without a valid first spawn
		// point is switched off instead.
		if(SpawnPoints.Count==0 || SpawnPoints[0]==null) {

			Debug.LogWarning(name+" has no spawn points!");
			gameObject.SetActive(false);
			return;

		}

		// A door with doorOpenTime below zero never self-closes, so it keeps its inspector status
		// here.
		if(doorOpenTime>=0) {
			SetDoorsOpen(DoorStatus.Closed);
		}

		base.Init();
		
		LogSeenEntrances();

		// Exit and spawn markers lose their renderers so they are invisible at runtime, while
		// their transforms stay in use as positions.
		for(int i=0; i<ExitPoints.Count; i++) {
	
			if(ExitPoints[i]) {
		
				Renderer R=ExitPoints[i].GetComponent<Renderer>();

				if(R) {

					Destroy(R);

				}

			}

		}

		for(int i=0; i<SpawnPoints.Count; i++) {

			if(SpawnPoints[i]) {

				Renderer R=SpawnPoints[i].GetComponent<Renderer>();

				if(R) {

					Destroy(R);

				}

			}

		}
		
		CharacterQueue=new List<Combatant_Base>();
		OutboundCharacters=new List<Combatant_Base>();
		InboundCharacters=new List<Combatant_Base>();
		TransferringCharacters=new List<Combatant_Base>();

		CalibrateLights();

		// A path lock needs somewhere to walk to, so it is kept only if at least one exit point
		// exists.
		ForcePathLockOnExit&=ExitPoints.Count>0;
		
		if(myAddonEffects) {

			myAddonEffects.Init(this);

		}

	}

	protected override void Start_Default () {
		
		ignoreStoryModeLockdown|=myLinkedEntrance && myLinkedEntrance.myRoom==myRoom;

	}

	/// <summary>
	/// When an open door is re-enabled, the animator is jumped to the end of the Open state
	/// (normalized time 1) instead of replaying it.
	/// </summary>
	protected override void OnEnable_Default() {

		if(myDoorStatus==DoorStatus.Open) {
			
			if(myAnimator) {

				SetToggle(true);
				myAnimator.Play("Open", 0, 1);

			}

			if(myAddonEffects) {

				myAddonEffects.EffectsCheck_DoorOpen(null);

			}
			
		} else {
			
			base.OnEnable_Default();
		
		}

	}

	/// <summary>
	/// The door closes when its open-request timer has run out and only inbound characters remain,
	/// or, for spawnWhenClosed, when nothing is outbound but characters are queued or transferring,
	/// so that the queue can be released.
	/// </summary>
	protected override void Update_Default() {

		if(amActive) {
			
			if(
				(
					doorOpenTime>=0 && 
					PriteVan.ScaledTimerFrameReached(myFrame_LastOpenRequest, doorOpenTime) && 
					ReturnExitQueueEmpty(true, true)
				) || (
					spawnWhenClosed &&
					ReturnExitQueueEmpty(false, false) && CharacterQueue.Count+TransferringCharacters.Count>0
				)
			) {
			
				CloseMe();
			
			}
		
			if(CheckCanEnableCharactersInQueue()) {
		
				EnableCharactersInQueue();
		
			}
			
			// While anyone is outbound the open request is refreshed every frame, which keeps the
			// auto-close timer from firing mid-exit.
			if(OutboundCharacters.Count > 0) {
				
				SetLastOpenRequestTime(Game_Manager.timeInSceneScaled);
				
				// readyForNewLoadOfGuys is cleared by Leave_Start and set again only once the
				// outbound list is empty, so Leave_Start_All fires once per batch.
				if(readyForNewLoadOfGuys && (myDoorStatus == DoorStatus.Open || myAnimator == null || exitWhenClosed)) {
					
					Leave_Start_All();
				
				}
			
			} else {
				
				readyForNewLoadOfGuys = true;

			}

			CheckAndResolveErrantCharacters();

			// Going idle here is the only place amActive is cleared.
			if(
				myDoorStatus==DoorStatus.Closed && 
				AmTotallyEmpty()
			) {

				EnableMe(false);

			}
		
		}

		// Runs even while idle, so the lights follow lock and link changes made from outside.
		UpdateAccessLightStatus();

	}
	
	private void EnableMe(bool inActive) {
		
		amActive=inActive;
		
	}

	/// <summary>
	/// Unregisters from the room and cancels every user before the base despawn.
	/// </summary>
	public override void DeSpawn () {
		
		if(myRoom) {
			
			myRoom.RemoveDoor(this);
			
		}

		PurgeAllUsers();

		base.DeSpawn();

	}

	/// <summary>
	/// A character can use this door if there is an active linked door whose room is not locked
	/// out, if there is a scene to load, or if the character is already pathfinding to this door. A
	/// null character is accepted and only fails the last test.
	/// </summary>
	public bool AmLinked(Combatant_Base inChar) {
		return (
			myLinkedEntrance!=null && 
			myLinkedEntrance.isActiveAndEnabled && 
			!myLinkedEntrance.myRoom.amLockedOut
		) || (
			LinkedScene!=""
		) || (
			inChar && inChar.myPathfindTarget==this
		);
	}

	/// <summary>
	/// The lock and room lockdown are bypassed for characters flagged removeAfterUseEntrance and
	/// for those whose first combat order is an entrance order aimed at this door.
	/// </summary>
	public override bool ReturnCanBeEntered (Combatant_Base inChar) {

		return base.ReturnCanBeEntered(inChar) && (
			(inChar && (inChar.removeAfterUseEntrance || (inChar.myOrders_Combat.Count > 0 && inChar.myOrders_Combat[0].myContext==Orders_Manager.OrderContext.Entrance && inChar.myOrders_Combat[0].targetRepository == this))) ||
			(!amLocked && !myRoom.AmLockedDown(!ignoreStoryModeLockdown))
		);

	}

	public override bool ReturnCharacterCanEnterMe (Combatant_Base inChar) {

		return AmLinked(inChar) && base.ReturnCharacterCanEnterMe(inChar);
	
	}

	/// <summary>
	/// Outbound characters always count; the two flags add transferring and queued characters to
	/// the check.
	/// </summary>
	public bool ReturnExitQueueEmpty(bool considerTransferringCharacters, bool considerQueuedCharacters) {

		return 
			OutboundCharacters.Count==0 && 
			(!considerTransferringCharacters || TransferringCharacters.Count==0) && 
			(!considerQueuedCharacters || CharacterQueue.Count==0);

	}

	public bool AmTotallyEmpty() {
		
		return
			OutboundCharacters.Count + 
			InboundCharacters.Count + 
			TransferringCharacters.Count + 
			CharacterQueue.Count == 0;
		
	}

	/// <summary>
	/// Assigns rather than ORs, so a door with no exit points ends up unlocked.
	/// </summary>
	public void RegisterUnskippableExitPath() {

		ForcePathLockOnExit=ExitPoints.Count>0;

	}

	public override bool ReturnExitIsPathlocked () {

		return ForcePathLockOnExit;

	}

	/// <summary>
	/// The character is registered on the linked door as transferring before it arrives, so that
	/// door's light and emptiness checks already see it. The door path is locked, the player hook
	/// fires only after 10 scaled seconds of scene time, and the door opens with the lock
	/// overridden.
	/// </summary>
	public override void Enter_Start (Combatant_Base inChar) {
		
		EnableMe(true);
		
		InboundCharacters.Add(inChar);

		if(myLinkedEntrance) {

			myLinkedEntrance.TransferringCharacters.Add(inChar);
			myLinkedEntrance.SetLastOpenRequestTime_CharacterEntering();
		
		}

		inChar.AttachToEntrance(this);

		base.Enter_Start(inChar);

		Pathfind_Main.SetDoorPath(inChar, ReturnEnterPathPoint(inChar.Position), Pathfind_Main.PathLock.Locked, userExitSpeed!=Entrance_Base.ExitSpeed.Walk);

		myRoom.ModifySerialsInMe(inChar, false);

		if(inChar.myController.AmType_Player() && Game_Manager.timeInSceneScaled>10) {
			
			Controller_Player.PlayerEntersDoor(inChar, this);
			
		}
		
		OpenMe(inChar, true);
		
		if(userExitSpeed == Entrance_Base.ExitSpeed.Sprint) {
			
			inChar.BeginSprint();
			
		}

	}
	
	/// <summary>
	/// Ignores characters that are not inbound. A looping enter animation never ends by itself, so
	/// the scene load or the Enter_Done check starts here.
	/// </summary>
	public override void Enter_Arrive(Combatant_Base inChar) {

		if(InboundCharacters.Contains(inChar)) {

			base.Enter_Arrive(inChar);

			if(myEnterAnimation && myEnterAnimation.isLooping) {

				if(LinkedScene!="") {
					
					Spawn_Manager.TransitionSquad(LinkedScene_Entry);
					Game_Manager.GameTransitions.LoadScene(LinkedScene, Transitions_Main.TransitionType.WipeSide);
					
				} else {

					CheckAndRun_Enter_Done(inChar);

				}

			}

		}

	}

	/// <summary>
	/// For spawnWhenClosed doors a character is frozen and the door is closed; SetDoorsOpen then
	/// calls Enter_Done_All when the door reaches Closed.
	/// </summary>
	public override void CheckAndRun_Enter_Done(Combatant_Base inChar) {

			if(spawnWhenClosed && myDoorStatus!=DoorStatus.Closed) {
				
				Enter_Done_NowYouWait(inChar);
				
			} else {
				
				Enter_Done(inChar);
				
			}

	}

	public void Enter_Done_All() {
		
		TempList_Concat=InboundCharacters.ToArray();

		for(int i=0; i<TempList_Concat.Length; i++) {
			
			Enter_Done(TempList_Concat[i]);
			
		}

	}

	/// <summary>
	/// Routes a finished entrant in priority order: removal from the game, the linked scene, the
	/// character's override entrance, the linked entrance, and finally back into this door.
	/// </summary>
	public override void Enter_Done (Combatant_Base inChar) {

		if(InboundCharacters.Contains(inChar)) {

			base.Enter_Done(inChar);

			InboundCharacters.Remove(inChar);

			if(inChar.removeAfterUseEntrance) {

				inChar.gameObject.SetActive(false);
				inChar.RemoveFromGame();

			} else if(LinkedScene!="") {
				
				// Any casing of "victory" ends the stage instead of loading a scene.
				if(LinkedScene.ToLower()=="victory" || LinkedScene=="victory" || LinkedScene=="Victory" || LinkedScene=="VICTORY"|| LinkedScene.ToUpper()=="VICTORY"|| LinkedScene.ToLower()=="VICTORY".ToLower()) {
					
					Stage_Manager.EndStage(StageCompletion.Victory);
			
				} else if(!Game_Manager.GameTransitions.LoadScene(LinkedScene, Transitions_Main.TransitionType.WipeSide)) {
					
					GiveCharacterToMe(inChar);
					Spawn_Manager.ClearTransitionSquad();
					
				} else {

					Spawn_Manager.TransitionSquad(LinkedScene_Entry);
					
					// Once the last inbound character is through, the open-request stamp is
					// zeroed.
					if(InboundCharacters.Count==0) {

						SetLastOpenRequestTime(0);

					}

					inChar.gameObject.SetActive(false);
				}

				// Cleared after any scene handling, so the scene link works only once.
				LinkedScene="";
			
			} else if(inChar.overrideNextEntrance) {
				
				inChar.overrideNextEntrance.GiveCharacterToMe(inChar);
				inChar.overrideNextEntrance = null;
			
			} else if(myLinkedEntrance) {
			
				myLinkedEntrance.GiveCharacterToMe(inChar);
			
			} else {

				Debug.Log("BanditDoor E: NOWHERE to go!");
				
				GiveCharacterToMe(inChar);
			
			}

		}

	}
	
	public void Enter_Done_NowYouWait(Combatant_Base inChar) {

		CloseMe();
		inChar.SetFrozen(true);
	
	}

	public override ExitSpeed ReturnExitSpeed() {

		return userExitSpeed;

	}

	/// <summary>
	/// Detaches the character from its previous door first. The base call can reject it, which
	/// leaves currentEntrance elsewhere and ends the method early.
	/// </summary>
	public override void GiveCharacterToMe (Combatant_Base inChar) {

		if(inChar.currentEntrance) {

			inChar.currentEntrance.ClearOccupant(inChar);

		}

		inChar.AttachToEntrance(this);
		
		base.GiveCharacterToMe(inChar);

		if(inChar.currentEntrance != this) {

			return;

		}

		EnableMe(true);
		
		if(inChar.amPlayer) {
			
			// Players go to the front of the queue, so in a mixed load they are released first.
			CharacterQueue.Insert(0, inChar);
			
		} else {
			
			CharacterQueue.Add(inChar);
			
		}

		if(CharacterQueue.Count==1) {

			myFrame_LastGiven=Game_Manager.timeInSceneScaled;

		}

		// This character has now arrived, so it comes off the transferring list.
		SetLastOpenRequestTime_CharacterEntering();
		TransferringCharacters.Remove(inChar);
		inChar.gameObject.SetActive(false);
		
		Pathfind_Main.ClearWaypoints(inChar);
		
		// Parked, while inactive, at the first spawn point, or at the door itself if that point is
		// missing.
		inChar.myTransform.position = SpawnPoints.Count > 0 && SpawnPoints[0] ? SpawnPoints[0].position : myTransform.position;
		inChar.ForceAimAndLookPoints(myTransform.forward, false);
		
		if(inChar.AmHoldItem(0)) {
			
			inChar.ReturnHeld_Item(0).OwnerGivenToDoor(inChar.Position, myTransform);
			
		}

		if(inChar.AmHoldItem(1)) {
			
			inChar.ReturnHeld_Item(1).OwnerGivenToDoor(inChar.Position, myTransform);
			
		}
		
		// Parented to the door so that it moves with the door, unless it is riding a platform.
		if(!inChar.RidingPlatform()) {
			
			inChar.myTransform.SetParent(myTransform);
			
		}
		
		// Tries an immediate release instead of waiting for the next Update_Default.
		if(CheckCanEnableCharactersInQueue()) {
		
			EnableCharactersInQueue();
		
		}

		inChar.lastEntrance=this;

		if(inChar.myController.AmType_Player()) {

			Controller_Player.PlayerPassesThroughDoor(inChar, this);

		}

	}

	/// <summary>
	/// Every gate must pass: the door is not Closing, the static startupBuffer time has been
	/// reached, the queue is not empty, the spawnBuffer and startupWaitTime timers are satisfied, a
	/// spawn point is free, the spawnWhenClosed rule is met, no scene transition is starting, and
	/// no mutually exclusive door is busy.
	/// </summary>
	public bool CheckCanEnableCharactersInQueue() {
		
		return myDoorStatus != DoorStatus.Closing && 
				Game_Manager.timeInSceneScaled >= startupBuffer && 
				CharacterQueue.Count > 0 && 
				PriteVan.ScaledTimerFrameReached(myFrame_LastFinishedSpawning, spawnBuffer) && 
				PriteVan.ScaledTimerFrameReached(myFrame_LastGiven, startupWaitTime) && 
				ReturnSpawnPointsAvailable() && 
				(
					!spawnWhenClosed || 
					myAnimator == null || 
					myDoorStatus == DoorStatus.Closed || 
					myFrame_LastEnabled == Game_Manager.timeInSceneScaled
				) && 
				!Transitions_Main.ReturnTransitionStarting() &&
				!ReturnMutuallyExclusiveDoorIsSpawning();
	
	}

	/// <summary>
	/// A linked door is busy if it is not Closed or still has outbound characters. Finding one also
	/// re-activates this door, so it keeps polling until the other door is done.
	/// </summary>
	private bool ReturnMutuallyExclusiveDoorIsSpawning() {

		for(int i=0; i<MutuallyExclusiveDoors.Count; i++) {
			
			if(MutuallyExclusiveDoors[i]) {
				
				if(MutuallyExclusiveDoors[i].myDoorStatus != DoorStatus.Closed || MutuallyExclusiveDoors[i].OutboundCharacters.Count > 0) {
					
					EnableMe(true);

					return true;
					
				}
				
			}

		}

		return false;

	}

	/// <summary>
	/// Turns a queued character back on: held items are told first, then its head, aim and look
	/// target are reset, and lastStandPos starts from the spawn position.
	/// </summary>
	public void EnableCharacter(Combatant_Base inChar) {
	
		if(ClearStartupWaitAfterFirst) {

			startupWaitTime=-1;

		}

		if(inChar.AmHoldItem(0)) {

			inChar.ReturnHeld_Item(0).OwnerEnabledInDoor(inChar.Position);

		}

		if(inChar.AmHoldItem(1)) {

			inChar.ReturnHeld_Item(1).OwnerEnabledInDoor(inChar.Position);

		}
		
		inChar.myType_Character.EnableItemSnap();
		
		inChar.gameObject.SetActive(true);
		
		inChar.myAnimator_Character.ResetHeadAndChest();
		inChar.ResetAimAndLookPoints();
		inChar.myController.myLookTarget = null;

		inChar.lastStandPos=inChar.myTransform.position;

		myFrame_LastEnabled=Game_Manager.timeInSceneScaled;
		
	}

	/// <summary>
	/// Opens the door with the lock overridden, then pops characters from the front of the queue
	/// while spawn points remain. Each one gets a claimed point, a pose, 0.5 of invincibility and
	/// an idle animation, and starts leaving at once if the door allows it.
	/// </summary>
	public void EnableCharactersInQueue() {
		
		Combatant_Base frontChar = null;

		OpenMe(true);

		while(ReturnSpawnPointsAvailable() && CharacterQueue.Count>0) {
			
			frontChar = CharacterQueue[0];
			CharacterQueue.RemoveAt(0);
			
			OutboundCharacters.Add(frontChar);
			
			Transform mySpawnPoint = ReturnEmptySpawnPoint(frontChar);
			ClaimSpawnPoint(mySpawnPoint, frontChar);
			
			frontChar.SetSnap(mySpawnPoint);

			if(frontChar.amPlayer) {
				
				// Locks held direction keys when the player faces well away from the door's
				// forward: facing opposite gives a dot of -1, which locks them, while a 60 degree
				// turn gives 0.5, which does not.
				if(Vector3.Dot(frontChar.myTransform.forward, transform.forward) < 0.4f) {
					
					frontChar.myController.LockHeldDirectionKeys();
					
				}
			}

			frontChar.MakeInvincible(0.5f);
			
			frontChar.myTransform.position = mySpawnPoint.position;
			frontChar.myTransform.forward = mySpawnPoint.forward;
			frontChar.myAnimator.WipeRootChange();

			frontChar.ForceAimAndLookPoints(mySpawnPoint.forward, true);
			
			Debug.DrawRay(frontChar.myTransform.position, Vector3.up*10f, Color.white, 20);

			EnableCharacter(frontChar);
			
				PlayAnimationAndState(frontChar, ReturnIdleAnim(mySpawnPoint), Catalog_Animations.OverrideStates.Interact, false);

				CharacterNearDoor_SetIntangible(frontChar, true, true);

				if((myDoorStatus == DoorStatus.Open || myAnimator == null || exitWhenClosed)) {

					Leave_Start(frontChar);

				}

		}

		// The enter sound plays once per batch, at the last released character's position.
		if(frontChar) {

			Audio_Manager.PlaySound(EnterSound, frontChar.myTransform.position);

		}

	}

	/// <summary>
	/// Picks an idle loop by spawn point index, clamped to the last loop: with three spawn points
	/// and two loops, spawn point 2 uses loop 1.
	/// </summary>
	public AnimationClip ReturnIdleAnim (Transform inSpawnPoint) {

		return base.ReturnIdleAnim(
			myIdleAnimLoops.Length == 0 ? 
			0 : 
			Mathf.Min(
				SpawnPoints.IndexOf(inSpawnPoint),
				myIdleAnimLoops.Length - 1
			)
		);

	}

	/// <summary>
	/// With a claimed spawn point and more than one spawn point, the exit animation index is the
	/// spawn point index clamped to the last animation; with no animations or no claim it is 0.
	/// </summary>
	public override AnimationClip ReturnExitAnim(Combatant_Base inChar) {

		Transform spawnPoint = ReturnSpawnPointByCharacter(inChar);

		return ReturnExitAnim(
			myExitAnimations.Length==0 || spawnPoint == null ? 
			0 : (
				SpawnPoints.Count <= 1 ? 
				PriteVan.randNum(SpawnPoints.Count) : 
				Mathf.Min(
					SpawnPoints.IndexOf(spawnPoint),
					myExitAnimations.Length - 1
				)
			)
		);
	}

	public void Leave_Start_All () {

		TempList_Concat=OutboundCharacters.ToArray();

		for(int i=0; i<TempList_Concat.Length; i++) {
			
			Leave_Start(TempList_Concat[i]);
			
		}

	}

	/// <summary>
	/// A character already in the Base state with no path lock finishes leaving at once; the others
	/// finish through CheckLeaveDonefterAnimation or their waypoints.
	/// </summary>
	public override void Leave_Start (Combatant_Base inChar) {

		base.Leave_Start(inChar);

		ForceCharacterExit(inChar);
		
		if(myAddonEffects) {

			myAddonEffects.EffectsCheck_CharacterLeaving(inChar);

		}

		readyForNewLoadOfGuys = false;
		
		if(inChar.myState == StateList.Base && !ForcePathLockOnExit) {
			
			Leave_Done(inChar);
			
		}
	
		if(userExitSpeed==Entrance_Base.ExitSpeed.Sprint) {

			inChar.ForceOrQueueSprint(false);
		
		}

	}

	public void ForceCharacterExit(Combatant_Base inChar) {

		ForceCharacterExit(inChar, SpawnPoints.IndexOf(ReturnSpawnPointByCharacter(inChar)));

	}

	/// <summary>
	/// With no exit points, only a character in a cutscene is moved, and it walks back to its own
	/// spawn point. Otherwise ReturnExitPoint picks the target, and ForcePathLockOnExit chooses
	/// whether the path is locked.
	/// </summary>
	public void ForceCharacterExit(Combatant_Base inChar, int inOriginalSpawnPoint) {

		if(ExitPoints.Count==0 && inChar.myCutscene==null) {

			return;

		}

		Vector3 targetPoint = 
			ExitPoints.Count == 0 && inChar.myCutscene!=null ? 
			SpawnPoints[inOriginalSpawnPoint].position :
			ReturnExitPoint(inOriginalSpawnPoint)
		;

		OpenMe(true);
		
		inChar.AssignClosestNode(this);

		Pathfind_Main.SetDoorPath(inChar, targetPoint, ForcePathLockOnExit ? Pathfind_Main.PathLock.Locked : Pathfind_Main.PathLock.None, userExitSpeed!=Entrance_Base.ExitSpeed.Walk);

	}

	/// <summary>
	/// With a path lock the character is made intangible and keeps walking; Leave_Done waits for
	/// the waypoint or QuickExit.
	/// </summary>
	public override void CheckLeaveDonefterAnimation(Combatant_Base inChar) {
		
		if(ForcePathLockOnExit) {

			UnStickCharacter(inChar);
			inChar.SetTangible(false);

		} else {
			
			Leave_Done(inChar);
		
		}

	}

	/// <summary>
	/// Only outbound characters stamp the finish time that spawnBuffer measures from.
	/// </summary>
	public override void Leave_Done (Combatant_Base inChar) {
		
		if(OutboundCharacters.Contains(inChar)) {

			myFrame_LastFinishedSpawning = Game_Manager.timeInSceneScaled;
	
			base.Leave_Done(inChar);

		}

	}

	/// <summary>
	/// Walks the character away from the door only when others are queued behind it.
	/// </summary>
	protected override void WalkAwayFromDoor(Combatant_Base inChar) {
		
		if(CharacterQueue.Count > 0) {
			
			base.WalkAwayFromDoor(inChar);
			
		}
	
	}

	/// <summary>
	/// A path-locked outbound character is placed at the exit point first, then handled as if it
	/// had reached its waypoint.
	/// </summary>
	public override void QuickExit (Combatant_Base inChar) {

		if(ForcePathLockOnExit && OutboundCharacters.Contains(inChar)) {

			inChar.myTransform.position = ReturnExitPoint();

		}

		CharacterReachedWaypoint(inChar);

	}

	public override void ResetToUnused () {

		base.ResetToUnused ();

		myDoorStatus = DoorStatus.Closed;

	}

	public void CharacterDoneWithEntrance (Combatant_Base inChar) {

		if(inChar.DetachFromEntrance(this) && myAddonEffects != null) {
			
			myAddonEffects.SpawningDone();
			
		}

	}

	public override bool HaveOccupants() {

		return OutboundCharacters.Count + CharacterQueue.Count + TransferringCharacters.Count + InboundCharacters.Count > 0;

	}

	public override bool AcceptMultipleOccupants () {

		return true;

	}

	/// <summary>
	/// Removes the character from every list here and from the linked door's transferring list,
	/// then frees its spawn point and makes the wall solid for it again.
	/// </summary>
	public override void ClearOccupant(Combatant_Base inChar) {
		
		base.ClearOccupant(inChar);
		
		InboundCharacters.Remove(inChar);
		OutboundCharacters.Remove(inChar);
		CharacterQueue.Remove(inChar);
		TransferringCharacters.Remove(inChar);

		if(myLinkedEntrance) {

			myLinkedEntrance.TransferringCharacters.Remove(inChar);
		
		}

		UnclaimSpawnPoint(inChar);

		CharacterDoneWithEntrance(inChar);

		CharacterNearDoor_SetIntangible(inChar, false, true);

	}

	/// <summary>
	/// Works on a copy because each CancelUse removes the character from the live lists.
	/// Transferring characters are not included.
	/// </summary>
	public void CancelUse (bool playExitAnim) {
		
		List<Combatant_Base> myCharsToCancel = new List<Combatant_Base>();
		
		myCharsToCancel.AddRange(InboundCharacters);
		myCharsToCancel.AddRange(OutboundCharacters);
		myCharsToCancel.AddRange(CharacterQueue);
		
		for(int i=0; i<myCharsToCancel.Count; i++) {
			
			CancelUse(myCharsToCancel[i], playExitAnim);
		
		}

	}

	/// <summary>
	/// The character is moved to the first exit point and enabled before the base cancels its use.
	/// </summary>
	public override void CancelUse (Combatant_Base inChar, bool playExitAnim) {

		inChar.myTransform.position = ReturnExitPoint(0);
	
		EnableCharacter(inChar);

		base.CancelUse(inChar, playExitAnim);

	}

	/// <summary>
	/// Finishes outbound characters, then passes every character to Enter_Arrive, which ignores any
	/// that are not inbound.
	/// </summary>
	public override void CharacterReachedWaypoint (Combatant_Base inChar) {
		
		if(OutboundCharacters.Contains(inChar)) {
			
			Leave_Done(inChar);
			
		}
		
		Enter_Arrive(inChar);
		
	}

	/// <summary>
	/// forceOpen starts the open animation regardless of status; openMe opens only if the door can
	/// be entered; otherwise a locked door closes.
	/// </summary>
	public override void LockMe (bool inLocked, bool openMe, bool forceOpen, bool playSound) {

		base.LockMe(inLocked, openMe, forceOpen, playSound);
		
		if(forceOpen) {
			
			BeginDoorOpenAnimation(null);
			
		} else if(openMe) {

			OpenMe(false);

		} else if(amLocked) {
		
			CloseMe();

		}
		
		ApplyLockEffects();
		
	}

	public void ApplyLockEffects () {
		
		if(myAddonEffects) {
			
			if(amLocked) {
				
				myAddonEffects.EffectsCheck_Locked();
				
			} else {
				
				myAddonEffects.EffectsCheck_Unlocked();
				
			}
			
		}

	}
	
	public void OpenMe (bool overrideDoorLock) {
	
		OpenMe(null, overrideDoorLock);
	
	}
	
	/// <summary>
	/// Without the override, a door that cannot be entered is left alone. The open request is
	/// refreshed even when the door is already open, which restarts the auto-close countdown.
	/// </summary>
	public void OpenMe (Combatant_Base inChar, bool overrideDoorLock) {

		if(!overrideDoorLock && !ReturnCanBeEntered(inChar)) {
			
			return;
			
		}

		SetLastOpenRequestTime(Game_Manager.timeInSceneScaled);

		if(myDoorStatus != DoorStatus.Closed) {

			return;

		}

		BeginDoorOpenAnimation(inChar);

	}

	/// <summary>
	/// A normalized time at or above 1 means the current state has finished, so Open is replayed
	/// directly; otherwise the ToggleMe flag drives the transition. A door with no animator becomes
	/// Open at once.
	/// </summary>
	public void BeginDoorOpenAnimation (Combatant_Base inChar) {

		EnableMe(true);

		if(myAnimator) {

			if(!noClosingOrOpening) {
			
				SetDoorsOpen(DoorStatus.Opening);

			}

			SetToggle(true);

			if(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {

				myAnimator.Play("Open", 0);

			}

		} else {
			
			SetDoorsOpen(DoorStatus.Open);

		}

		// The sound plays at the wall mask if there is one, otherwise at the door.
		Audio_Manager.PlaySound(OpenSound, myWallMask? myWallMask.position : myTransform.position);
		
		if(myAddonEffects) {
			
			myAddonEffects.EffectsCheck_DoorOpen(inChar);
			
		}

	}

	private void SetToggle(bool amOpen){
		
		myAnimator.SetBool("ToggleMe", amOpen);
	
	}

	/// <summary>
	/// The -1 stamp always passes the filter in SetLastOpenRequestTime. Only a fully Open door
	/// starts closing.
	/// </summary>
	public void CloseMe () {

		SetLastOpenRequestTime(-1);

		if(myDoorStatus != DoorStatus.Open) {
			
			return;

		}

		if(myAnimator) {
			
			if(!noClosingOrOpening) {

				SetDoorsOpen(DoorStatus.Closing);

			}

			SetToggle(false);

			if(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				
				myAnimator.Play("Closed", 0);
				
			}

		} else {

			SetDoorsOpen(DoorStatus.Closed);

		}
	
		Audio_Manager.PlaySound(CloseSound, myWallMask? myWallMask.position : myTransform.position);

	}

	/// <summary>
	/// Casts in enum declaration order: 0 Open, 1 Closed, 2 Opening, 3 Closing.
	/// </summary>
	public void SetDoorsOpen(int inOpenClosed) {

		SetDoorsOpen((DoorStatus)inOpenClosed);

	}
	
	/// <summary>
	/// Reaching Open with no exit points starts every outbound exit. Reaching Closed on a
	/// spawnWhenClosed door finishes every waiting entrant. Every status change restamps the open
	/// request.
	/// </summary>
	public void SetDoorsOpen(DoorStatus inOpenClosed) {
		
		myDoorStatus = inOpenClosed;
		
		if(myDoorStatus == DoorStatus.Open && ExitPoints.Count==0) {
		
			Leave_Start_All();

		} else if(spawnWhenClosed && myDoorStatus == DoorStatus.Closed) {
			
			Enter_Done_All();
		
		}

		EnableMe(true);
		SetLastOpenRequestTime(Game_Manager.timeInSceneScaled);

	}

	public void ResolveAllInboundCharacters() {

	}

	/// <summary>
	/// Makes the door's wall passable or solid for one character. Unless overrideBecauseExiting is
	/// set, the wall opens only for characters who may use this door, are in the Base or Dodge
	/// state, and can enter it now; when the wall is made solid, the door is also deselected for
	/// that character.
	/// </summary>
	public void CharacterNearDoor_SetIntangible(Combatant_Base inChar, bool makeWallIntangible, bool overrideBecauseExiting = false) {

		if(
			!inChar ||
			!myWall ||
			(makeWallIntangible && !overrideBecauseExiting && !ReturnCharacterCanEnterMe(inChar))
		) {

			return;

		}

		makeWallIntangible&=overrideBecauseExiting || ((inChar.myState==StateList.Base || inChar.myState==StateList.Dodge) && ReturnCanBeEntered(inChar)); 

		inChar.MakePlayerAndPartsIntangible(myWall, makeWallIntangible);

		if(!makeWallIntangible) {

			DeselectUseableEntrance(inChar);

		}

	}

	public void CharacterNearDoor_AttemptOpen (Combatant_Base inChar) {
		
		if(!ReturnCharacterCanEnterMe(inChar)) {
		
			return;

		}
		
		OpenMe(inChar, false);
		
		if(ReturnCanBeEntered(inChar)) {

			SetLastOpenRequestTime(Game_Manager.timeInSceneScaled);

		}

	}
	
	/// <summary>
	/// A door with doorOpenTime below zero ignores time stamps but still accepts -1.
	/// </summary>
	private void SetLastOpenRequestTime(float inTime) {

		if(inTime >= 0 && doorOpenTime<0) {

			return;

		}
		
		SetLastOpenRequestTime_Forced(inTime);

	}

	/// <summary>
	/// Sets the stamp to 0 only for spawnWhenClosed doors, bypassing the doorOpenTime filter.
	/// </summary>
	private void SetLastOpenRequestTime_CharacterEntering () {

		if(spawnWhenClosed) {

			SetLastOpenRequestTime_Forced(0);

		}

	}

	private void SetLastOpenRequestTime_Forced(float inTime) {

		myFrame_LastOpenRequest = inTime;

	}

	/// <summary>
	/// Scratch state for ReturnClosestSpawnPoint, reset on each call.
	/// </summary>
	private float bestDist=99999;

	/// <summary>
	/// Indexed by the inWarning argument: 0 for inbound, 1 for outbound.
	/// </summary>
	private string[] errorMessage = new string[]{"entering", "leaving"};

	/// <summary>
	/// Reused buffer, so stuck characters are resolved only after the scan of the list is done.
	/// </summary>
	private List<Combatant_Base> charsToHandle = new List<Combatant_Base>();

	public bool ReturnSpawnPointsAvailable() {
		
		// Compares counts only: with four points and three claims, one is still free.
		return SpawnPoints.Count > ClaimedSpawnPoints.Count;

	}

	/// <summary>
	/// Returns the first unclaimed point in list order, or null when all are claimed.
	/// </summary>
	public Transform ReturnEmptySpawnPoint(Combatant_Base inChar) {
		
		for(int i=0; i<SpawnPoints.Count; i++) {
			
			if(!ClaimedSpawnPoints.ContainsValue(SpawnPoints[i])) {
				
				return SpawnPoints[i];
				
			}
			
		}

		return null;
		
	}

	private float thisDist;
	private Transform targetPoint;

	/// <summary>
	/// The routing graph: LogSeenEntrances fills the seen list and distances, and
	/// LogEntranceConnections fills the rest.
	/// </summary>
	public List<Entrance_Base> mySeenEntrances;
	public Dictionary<Entrance_Base, float> mySeenEntrancesDistanceLog;
	public Dictionary<Entrance_Base, Entrance_Base> myEntranceConnections;
	public List<Entrance_Base> myEntranceKeys;
	public Dictionary<Entrance_Base, PathDeets> entrancePathRecords;

	/// <summary>
	/// A single spawn point is returned without measuring; otherwise squared distances are
	/// compared, which picks the same point as true distances would.
	/// </summary>
	public Transform ReturnClosestSpawnPoint(Vector3 inPosition) {

		if(SpawnPoints.Count==1) {

			return SpawnPoints[0];

		}

		bestDist = 99999;
		
		for(int i=0; i<SpawnPoints.Count; i++) {
			
			thisDist = (inPosition - SpawnPoints[i].position).sqrMagnitude;

			if((inPosition - SpawnPoints[i].position).sqrMagnitude < bestDist) {

				bestDist = thisDist;
				targetPoint = SpawnPoints[i];

			}

		}

		return targetPoint;

	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each character may hold only one claim at a
	/// time.
	/// </summary>
	public void ClaimSpawnPoint(Transform spawnPoint, Combatant_Base inChar) {
		
		ClaimedSpawnPoints.Add(inChar, spawnPoint);
		
	}
	
	public void UnclaimSpawnPoint(Combatant_Base inChar) {
		
		if(!ClaimedSpawnPoints.ContainsKey(inChar)) {
			
			return;
			
		}

		ClaimedSpawnPoints.Remove(inChar);
		
	}
	
	public Transform ReturnSpawnPointByCharacter(Combatant_Base inChar) {
		
		if(!ClaimedSpawnPoints.ContainsKey(inChar)) {
			
			return null;
			
		} else {
			
			return ClaimedSpawnPoints[inChar];
			
		}
		
	}
	
	/// <summary>
	/// Wraps a spawn index onto the exit list, so with two exits spawn point 2 uses exit 0. With no
	/// exit, or a missing one, the target is three units ahead of the spawn point.
	/// </summary>
	public Vector3 ReturnExitPoint(int inOriginalSpawnPoint) {

		if(ExitPoints.Count > 0) {
		
			while(inOriginalSpawnPoint >= ExitPoints.Count) {
				
				inOriginalSpawnPoint -= ExitPoints.Count;
				
			}
		
		}

		if(ExitPoints.Count == 0 || ExitPoints[inOriginalSpawnPoint] == null) {
		
			return SpawnPoints[inOriginalSpawnPoint].position + (SpawnPoints[inOriginalSpawnPoint].forward*3f);

		} else {
			return ExitPoints[inOriginalSpawnPoint].position;
		}

	}

	public override Transform ReturnExitObject () {

		return ExitPoints.Count > 0 && ExitPoints[0] ? ExitPoints[0] : SpawnPoints[0];

	}

	public Vector3 ReturnEnterPathPoint (Vector3 inCheckFrom) {

		if(EnterPoint) {

			return EnterPoint.position;

		}

		return ReturnClosestSpawnPoint(inCheckFrom).position;

	}

	/// <summary>
	/// Falls back to the first exit point when no EnterPoint is set.
	/// </summary>
	public override Vector3 ReturnEnterPoint () {

		if(EnterPoint) {

			return EnterPoint.position;

		}

		return ReturnExitPoint(0);

	}



	/// <summary>
	/// Inbound characters on spawnWhenClosed doors are skipped, because they wait frozen on
	/// purpose.
	/// </summary>
	private void CheckAndResolveErrantCharacters() {
		
		if(!spawnWhenClosed) {

			CheckAndResolveErrantCharacters(InboundCharacters, 0, ResolveCharacter_Inbound);

		}
		
		CheckAndResolveErrantCharacters(OutboundCharacters, 1, ResolveCharacter_Outbound);

		CheckAndResolveQueue();

		CheckAndResolveTransferringCharacters();

	}
	private void CheckAndResolveErrantCharacters(List<Combatant_Base> inList, int inWarning, ResolveCharacter inResolveFunction) {

		if(inList.Count == 0) {

			return;

		}

		charsToHandle.Clear();

		for(int i=0; i<inList.Count; i++) {

			// Counted as stuck: not dead, not stunned, off the inside door path, and with a solid
			// collider.
			if(
				inList[i].myState!=StateList.Dead && 
				!inList[i].AmDoorPath_Inside() && 
				inList[i].myState!=StateList.Stun &&
				!inList[i].myCollider.isTrigger
			) {

				charsToHandle.Add(inList[i]);

				Debug.LogError("<color=red>Uh oh!</color> " + inList[i].name + "got stuck in a door (<color=white>" + name + "</color>) while " + errorMessage[inWarning] + "! (" + Game_Manager.timeInSceneReal + ")" + "\n    Path: " + inList[i].myPathfindPurpose + ", AmDoorPath_Inside: " + inList[i].AmDoorPath_Inside() + " (" + inList[i].myWaypoints.Count + " WPs), State: " + inList[i].myState, inList[i]);

			}

		}

		for(int i=0; i<charsToHandle.Count; i++) {
			
			inResolveFunction(charsToHandle[i]);

		}

	}

	private delegate void ResolveCharacter(Combatant_Base inChar);

	private void ResolveCharacter_Inbound(Combatant_Base inChar) {
		
		Enter_Done(inChar);

	}

	/// <summary>
	/// A stuck outbound character is sent out again using spawn point 0.
	/// </summary>
	private void ResolveCharacter_Outbound(Combatant_Base inChar) {
		
		ForceCharacterExit(inChar, 0);

	}

	private void CheckAndResolveQueue() {

		if(CharacterQueue.Count==0) {

			return;

		}

		// Drops queued characters that are now attached to another door.
		CharacterQueue.RemoveAll(delegate (Combatant_Base o) {
			
			return o.currentEntrance != this;

		});

	}

	private void CheckAndResolveTransferringCharacters() {

		if(TransferringCharacters.Count==0) {

			return;

		}

		// Keeps only characters whose current door links back to this one.
		TransferringCharacters.RemoveAll(delegate (Combatant_Base o) {
			
			return !o.currentEntrance || o.currentEntrance.myLinkedEntrance != this;
		
		});

	}

	/// <summary>
	/// A disabled door still holding characters gets a purger on the game manager's object, unless
	/// a scene transition is running, because its own update no longer runs.
	/// </summary>
	private void OnDisable () {

		if(
			OutboundCharacters.Count + 
			InboundCharacters.Count + 
			TransferringCharacters.Count + 
			CharacterQueue.Count == 0 ||
			Transitions_Main.ReturnTransitionRunning()
		) {

			return;

		}

		DoorPurger.NewPurger(this);

	}

	/// <summary>
	/// Lives for one LateUpdate: it cancels every user of its door and then destroys itself.
	/// </summary>
	private class DoorPurger : MonoBehaviour {

		protected Entrance_Base myEntrance;

		public static void NewPurger (Entrance_Base inEntrance) {

			if(!Game_Manager.currentManager) {

				return;

			}

			Game_Manager.currentManager.gameObject.AddComponent<DoorPurger>().myEntrance = inEntrance;

		}

		private void LateUpdate () {
			
			Debug.Log("Purging <color=white>" + (myEntrance.OutboundCharacters.Count + myEntrance.InboundCharacters.Count + myEntrance.TransferringCharacters.Count + myEntrance.CharacterQueue.Count) + "</color> Units inside " + myEntrance.name, myEntrance);

			myEntrance.PurgeAllUsers();

			Destroy(this);

		}

	}

	/// <summary>
	/// Each loop ends only once CancelUse has taken the front character off that list.
	/// </summary>
	public void PurgeAllUsers () {

		while(OutboundCharacters.Count>0) {
			
			CancelUse(OutboundCharacters[0], true);
			
		}
		
		while(InboundCharacters.Count>0) {
			
			CancelUse(InboundCharacters[0], true);
			
		}
		
		while(CharacterQueue.Count>0) {
			
			CancelUse(CharacterQueue[0], true);
			
		}
		
		while(TransferringCharacters.Count>0) {
			
			CancelUse(TransferringCharacters[0], true);
			
		}

	}

	/// <summary>
	/// Casts down four units from two units above the first exit point against the Terrain layer
	/// and moves the door to 0.01 above the hit. With the door at y 1.5 and a hit at 1.0, it moves
	/// down 0.49.
	/// </summary>
	public void AlignToFloor() {
		
		myWall = Window_Main.ReturnAndAlignToWall(transform, myWallMask);
		
		if(!snapToFloor) {
			
			return;
			
		}
		
		RaycastHit tempHit;
		
		if(Physics.Raycast(ReturnExitPoint(0) + Vector3.up*2f, Vector3.down, out tempHit, 4f, 1 << LayerMask.NameToLayer("Terrain"))) {
			
			float startHeight = transform.position.y;
			float endHeight = tempHit.point.y;
			
			transform.position += Vector3.down * (startHeight - endHeight - 0.01f);
			
		}
		
	}

	/// <summary>
	/// Another entrance in the room counts as seen if a ray between the two first exit points,
	/// stopping 0.5 short, hits nothing. Failing that, it counts if their closest nodes are
	/// connected, and its distance is the sum of the two exit-to-node legs and the node link.
	/// </summary>
	public void LogSeenEntrances() {

		mySeenEntrances = new List<Entrance_Base>();
		mySeenEntrancesDistanceLog = new Dictionary<Entrance_Base, float>();

		if(!myRoom || myRoom.myEntrances == null) {

			return;

		}

		for(int i=0; i<myRoom.myEntrances.Count; i++) {

			Entrance_Base otherEntrance = myRoom.myEntrances[i];

			if(!otherEntrance || otherEntrance == this) {

				continue;

			}

			Vector3 myExit = ReturnExitPoint(0);
			Vector3 otherExit = otherEntrance.ReturnExitPoint(0);

			if(!Physics.Raycast(myExit, otherExit - myExit, Vector3.Distance(otherExit, myExit) - 0.5f, Path_Node.hitLayers)) {

				mySeenEntrances.Add(otherEntrance);
				mySeenEntrancesDistanceLog.Add(otherEntrance, Vector3.Distance(otherExit, myExit));

			} else if(myClosestNode && otherEntrance.myClosestNode && myClosestNode.ConnectedToNode(otherEntrance.myClosestNode)) {

				mySeenEntrances.Add(otherEntrance);

				float nodeDistance = Vector3.Distance(myExit, myClosestNode.myTransform.position);
				nodeDistance += Vector3.Distance(otherExit, otherEntrance.myClosestNode.myTransform.position);
				nodeDistance += myClosestNode.myNodeConnections[otherEntrance.myClosestNode].distanceValue;

				mySeenEntrancesDistanceLog.Add(otherEntrance, nodeDistance);

			}

		}

	}

	[Header("       BOOLEANS")]
	public bool snapToFloor=true;

	public ExitSpeed userExitSpeed=ExitSpeed.Run;
	public float useSpeedMult=2;

	[Tooltip("Time before door self-closes (-1 means never)")]
	public float doorOpenTime=30;

	[Tooltip("Time to wait after being given a guy (when I was empty) before spawning him. Gives time for others to spawn to me before I open (ex: Lifts)")]
	public float startupWaitTime=-1;

	public enum ExitSpeed {Walk, Run, Sprint}

	/// <summary>
	/// Starts at -1 and is set to -1 again by CloseMe.
	/// </summary>
	protected float myFrame_LastOpenRequest = -1;

	private bool readyForNewLoadOfGuys=true;

	/// <summary>
	/// The int overload of SetDoorsOpen relies on this declaration order.
	/// </summary>
	public enum DoorStatus {Open, Closed, Opening, Closing}
	public DoorStatus myDoorStatus=DoorStatus.Closed;

	public List<Animator> AccessLights = new List<Animator> ();

	[Header("       ENTER/SPAWN")]
	public List<Transform> SpawnPoints = new List<Transform>();
	public List<Transform> ExitPoints = new List<Transform>();

	[Header("       DOOR LINKS")]
	public List<Entrance_Base> MutuallyExclusiveDoors=new List<Entrance_Base>();
	public string LinkedScene="";
	public string LinkedScene_Entry="";

	/// <summary>
	/// Maps each released character to its spawn point; its count is what
	/// ReturnSpawnPointsAvailable compares against.
	/// </summary>
	private Dictionary<Combatant_Base, Transform> ClaimedSpawnPoints=new Dictionary<Combatant_Base, Transform>();

	public bool AmLinkedToActiveEntranceInScene() {

		return myLinkedEntrance && myLinkedEntrance.gameObject.activeSelf;

	}
	
	/// <summary>
	/// Searches outward for the cheapest routes. It seeds this door at 0 and each seen entrance at
	/// its distance, naming itself as the first hop, then expands through door links. The result
	/// maps each farther entrance to the seen entrance where its best route starts, and every
	/// reachable entrance must already have run LogSeenEntrances.
	/// </summary>
	public void LogEntranceConnections() {
		
		List<Entrance_Base> entrancesToCheck = new List<Entrance_Base>();
		
		entrancePathRecords=new Dictionary<Entrance_Base, PathDeets>();
		
		AddEntrancePathDeets(0, this, this, entrancePathRecords, entrancesToCheck);
		
		for(int i=0; i<mySeenEntrances.Count; i++) {
			
			AddEntrancePathDeets(mySeenEntrancesDistanceLog[mySeenEntrances[i]], mySeenEntrances[i], mySeenEntrances[i], entrancePathRecords, entrancesToCheck);
			
		}
		
		while(entrancesToCheck.Count>0) {
			
			// Copied so that recording distances cannot disturb the walk over the neighbours.
			Entrance_Base[] deetsOfNodes=entrancesToCheck[0].mySeenEntrances.ToArray();
			
			for(int i=0; i<deetsOfNodes.Length; i++) {
				
				// The cost is the queued door's recorded cost plus the hop to the neighbour;
				// crossing a link adds nothing.
				float thisNodeDistance = entrancesToCheck[0].mySeenEntrancesDistanceLog[deetsOfNodes[i]] + entrancePathRecords[entrancesToCheck[0]].distanceValue;
				
				if(!entrancePathRecords.ContainsKey(deetsOfNodes[i]) || thisNodeDistance < entrancePathRecords[deetsOfNodes[i]].distanceValue) {
					
					AddEntrancePathDeets(thisNodeDistance, entrancePathRecords[entrancesToCheck[0]].myOriginalEntrance, deetsOfNodes[i], entrancePathRecords, entrancesToCheck);
					
				}
				
			}
			
			// Queue order is first in, first out, and an improved record queues its door again.
			entrancesToCheck.RemoveAt(0);
			
		}
		
		myEntranceConnections = new Dictionary<Entrance_Base, Entrance_Base>();
		myEntranceKeys = new List<Entrance_Base>();
		
		foreach(Entrance_Base myKey in entrancePathRecords.Keys) {
			
			// Skips this door and the directly seen entrances, which are their own first hop.
			if(myKey == this || myKey == entrancePathRecords[myKey].myOriginalEntrance) {
				
				continue;
				
			}
			
			myEntranceConnections.Add(myKey, entrancePathRecords[myKey].myOriginalEntrance);
			myEntranceKeys.Add(myKey);
			
		}
		
	}
	
	/// <summary>
	/// Overwrites the target's record. The linked partner gets the same record and is queued for
	/// expansion only if it has no record or a worse one.
	/// </summary>
	private static void AddEntrancePathDeets(float inDistance, Entrance_Base inOriginalEntrance, Entrance_Base targetEntrance, Dictionary<Entrance_Base, PathDeets> inEntrancePathRecord, List<Entrance_Base> inEntrancesToCheck) {

		PathDeets tempRecord = new PathDeets();
		tempRecord.distanceValue = inDistance;
		tempRecord.myOriginalEntrance = inOriginalEntrance;
		
		inEntrancePathRecord.Remove(targetEntrance);
		inEntrancePathRecord.Add(targetEntrance, tempRecord);
		
		if(!targetEntrance.myLinkedEntrance) {

			return;

		}
		
		if(inEntrancePathRecord.ContainsKey(targetEntrance.myLinkedEntrance) && inEntrancePathRecord[targetEntrance.myLinkedEntrance].distanceValue > inDistance) {

			inEntrancePathRecord.Remove(targetEntrance.myLinkedEntrance);

		}
		
		if(!inEntrancePathRecord.ContainsKey(targetEntrance.myLinkedEntrance)) {
			
			inEntrancePathRecord.Add(targetEntrance.myLinkedEntrance, tempRecord);
			inEntrancesToCheck.Add(targetEntrance.myLinkedEntrance);
			
		}

	}
	
	public struct PathDeets {
		
		public float distanceValue;
		public Entrance_Base myOriginalEntrance;
		
	}
	
	/// <summary>
	/// Null animators are removed, and the rest are renamed and set to animate even when off
	/// screen.
	/// </summary>
	public void CalibrateLights () {

		if(DisableLightIfNoLink && !myLinkedEntrance) {

			for(int i=0; i<AccessLights.Count; i++) {

				AccessLights[i].gameObject.SetActive(false);

			}

			AccessLights.Clear();
			
			return;

		}

		AccessLights.RemoveAll(delegate (Animator o) {
		
			return !o;

		});

		for(int i=0; i<AccessLights.Count; i++) {

			AccessLights[i].name = "Light";

			AccessLights[i].cullingMode = AnimatorCullingMode.AlwaysAnimate;

		}

	}

	/// <summary>
	/// Runs only for the room the camera shows and only while the first light is active. Status is
	/// 1 while characters wait or leave, 0 if enterable (Operating while in use or animating), -1
	/// if unlinked, and 2 otherwise.
	/// </summary>
	private void UpdateAccessLightStatus () {

		if(AccessLights.Count == 0 || myRoom != Cam_Main.currentRoom) {

			return;

		}

		if(!AccessLights[0].isActiveAndEnabled) {

			return;

		}

		lightStatus = 0;
		amOperating = false;

		if(OutboundCharacters.Count + TransferringCharacters.Count + CharacterQueue.Count > 0) {

			lightStatus = 1;

		} else if(ReturnCanBeEntered(null)) {

			amOperating = InboundCharacters.Count>0 || 
				myDoorStatus == DoorStatus.Opening || myDoorStatus == DoorStatus.Open || myDoorStatus == DoorStatus.Closing ||
				(myAnimator && noClosingOrOpening && myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

		} else if(!AmLinked(null)) {

			lightStatus = -1;

		} else {

			lightStatus = 2;

		}

		for(int i=0; i<AccessLights.Count; i++) {

			AccessLights[i].SetInteger("Status", lightStatus);
			AccessLights[i].SetBool("Operating", amOperating);

		}

	}

	private int lightStatus;
	private bool amOperating;

	/// <summary>
	/// Sets every light to status -1 without Operating, the same values used for an unlinked door.
	/// </summary>
	public void DisableLights () {

		for(int i=0; i<AccessLights.Count; i++) {

			if(AccessLights[i]) {
				
				AccessLights[i].SetInteger("Status", -1);
				AccessLights[i].SetBool("Operating", false);
				
			}

		}

	}

}
