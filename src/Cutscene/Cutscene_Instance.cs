namespace Cutscene {
	using System.Collections.Generic;							// Needed for Lists and such.
	using UnityEngine;											// Needed for Unity types.

	[SelectionBase]
	public class Cutscene_Instance : World_Object
	{
		#region "Variables"
		// --------------- METADATA ------- //
		[TextArea(1, 10)]
		public new string Description = "";					// For level designer's notes.
		[Tooltip("If WorldChange is not left blank, this Cutscene will only run once EVER for this save, and will alter this value henceforth on completion. This should only EVER be used for Hubs and Headquarters.")]
		public string WorldChange = "";					// Line of code to change a value if the scene ever completes if required.
		[Tooltip("Never run this cutscene in Developer Mode. For bugtesting.")]
		public bool Debug_SkipInDeveloperMode;
		public int CutscenePriority;                    // We should NOT run a new cutscene if this number if the current cutscene's number, and DisplayDialog isn't enabled on X cutscene. <=
		[Tooltip("If true, conversation will be as Narration. If false, it will be overhead Chatter.")]
		public bool DialogAsNarration;                        // Should we NOT run dialog bubbles? This is useful to disable for Cutscenes in the WorldMap, etc.
		[Tooltip("If true, Cutscene will begin as soon as Player enters Room or Area, regardless of who the Actors are. If false, all AssignedActors must be in the Area or Room.")]
		public bool PlayerOnlyActivation;               // If true, only the Player(s) need enter the area to start this cutscene, else we require Serial numbers of characters listed to be present as well.
		public bool Unskippable = true;                       // If Unskippable, no player control interruptsthis.
		[Tooltip("If true, this Cutscene will sort through all Steps and run their Actions and TrackedEvents if the scene was cancelled.")]
		public bool RunActionsOnCancel;
		[Tooltip("If true, Cutscene won't fire if any AssignedActors are missing or unassigned. If false, it happens no matter what. Their lines will just be skipped.")]
		public bool AllActorsRequired = true;                         // If true, this Cutscene only goes when Actors are there, if NOT, it happens no matter what. Just won't show the actors maybe.
		[Tooltip("Unless you're a player, this cutscene won't start if you're in combat.")]
		public bool SkipInCombat;
		public DisableControlsList DisableControls;
		public float StartDelay = 1.5f;                       // After activation, how long to wait until we can begin?
		private float StartTimer = 0;                       // How many frames until we can run? Needed to prevent instant cutscenes (which would just be room enters mostly)
		// ------------ CONDITIONS ------------ //
		public StartConditions StartCondition;  // Does the player need to enter any room to start this cutscene? Not counting hallways and other artificial rooms. The WorldMap is a common example.
		public Event_Area Area;  // Is this cutscene confined to an Area?

		[Tooltip("Can we look up and use actors not included in our main list?")]
		public bool AllowOutsideActors;

		[Tooltip("If true, events can target this cutscene again (if it still exists)")]
		public bool AmReplayable;

		// -------------- STEPS ------------- //
		protected float StepTime = 0;
		[Range(0, 1)]
		public float CameraWeight = 1.0f;					// How close to viewing the camera do we get? 
		[HideInInspector] public Cutscene_Camera CurrentCamera; // The current camera for this part of the cutscene. When it's null, screen goes back to the player's controls and flows to the room's camera.
		[HideInInspector]
		public bool IgnoreCutscenOnOffObjects;				// Should we ignore On/Off objects?
		public Vector2 CameraChangeFrames = new Vector2(30, 30);  // How many frames (at 60p) does it take to start a cut camera(A) and finish a cut camera (B)?
		public bool ClearMoveOrdersOnComplete = true;       // Do you want to clear move orders when the cutscene is done (i.e. Doing a Soul Snatch)

		[Space(20)]
		// ------------ ACTORS ------------ //
		public List<string> ActorSerials = new List<string>(); // What characters do we need (if any) to run this Cutscene? See ReturnIfICanChat().
		[Tooltip("When a Step in this cutscene fires off StepAction.ForceActorList Action, all Actors will be wiped and replaced with new ones (as needed)")]
		public List<StatCard_Character> ForceNewPlayerSquad = new List<StatCard_Character>();
		protected Dictionary<string, Target_Object> AssignedActorList = new Dictionary<string, Target_Object>();  // The MAIN list of our Actors (found from Sim.CharList) we use to play this cutscene. Reset upon cutscene end.
		[Space(20)]
		[SerializeField]
		public List<Step> Steps = new List<Step>();             // Each Step in this cutscene is composed of Dialog, Actions, and Triggers
		public int CurrentStep = -1;

		// Cutscene camera is set by default to follow the player and can be overridden 

		private Quaternion myActorRot = Quaternion.identity;
		private float snapActor = 1;
		protected float CamTimer;
		[HideInInspector]
		public Target_Object currentFocalActor;				// Who has the camera's attention in this cutscene?

		private HashSet<Target_Object> lockedChars = new HashSet<Target_Object>();

		private bool amStarted;

		public static Cutscene_Instance currentCutscene;
		#endregion

		System.Action myCompletionAction;

		/// <summary>
		/// Takes in an Action to invoke when this cutscene finishes
		/// </summary>
		public void AssignCompletionEvent(System.Action inAction) {
			myCompletionAction = inAction;
		}

		public Step ReturnCurrentStep() {
			if (CurrentStep < 0) { return Steps[0]; }
			return Steps[CurrentStep];
		}

		public int ReturnCurrentStepIndex() {
			return CurrentStep;
		}

		private void Awake() {
			Init();
		}

		private void Init() {
			// myRoom is set by FindRoom below, so a set room means Init already ran; this lets
			// CheckCutscene_Room call Init again safely.
			if (myRoom != null) { return; }
			// --- DISABLE ALL RENDERERS ON INIT
			Renderer[] foundSprites = GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in foundSprites)
			{
				// Editor gizmo renderers are destroyed so nothing shows in play, but particle
				// systems are kept.
				if (!typeof(ParticleSystemRenderer).IsAssignableFrom(renderer.GetType()))
				{
					Destroy(renderer);
				}

			}

			// --- DISABLE ALL CAMERAS ON INIT
			Camera[] foundCams = GetComponentsInChildren<Camera>();
			foreach (Camera renderer in foundCams) { renderer.enabled = false; }
			var uiCanvas = GetComponentInChildren<Canvas>(true);
			if (uiCanvas) uiCanvas.enabled = false;

			Init_WorldObject();
			FindRoom();
			// Once the save records WorldChange as done, the component stays disabled and the
			// start checks always fail.
			enabled &= !Career_Data.CheckWorldChangeRecord(WorldChange);    // check if this cutscene is "one time only" for this save
		}

		/// <summary>
		/// Init() or OnCutsceneEnable() must be run prior to Start()
		/// </summary>
		private void Start() {
			// Disable cutscene's cameras right away
			foreach (Camera cam in GetComponentsInChildren<Camera>()) {
				cam.enabled = false;
			}

			// Scenes that start after the first frame are spawned later, so they add themselves to
			// the room; earlier ones are gathered by the room.
			if (Game_Manager.timeInSceneReal > 0) { // only if we ran Start() AFTER the first frame, do this (TESTING)
				myRoom.myCutscenes.Add(this);
				myRoom.SortCutscenes();
			}
			OnCutsceneEnable();     // This double checks if this cutscene should playout at WorldMap loadtime.

			if (Area) {
				Area.LinkToCutscene(this);
			}
		}

		public void OnCutsceneEnable() {
			CheckCutscene_Area();       // This double checks if this cutscene should playout upon load
			CheckCutscene_Room();
			CheckCutscene_Anywhere();
		}

		// Called once per FRAME
		private void Update() {
			if (CurrentStep >= 0) { // I'm running!
				ManageCutscene();
			}
			// The countdown only runs while the game camera exists and the player is in this room,
			// so a delayed scene waits until then.
			if (Cam_Main.gameCam && myRoom == Cam_Main.currentRoom && StartTimer > 0) {
				StartTimer -= Game_Manager.timeScaled;
				if (StartTimer <= 0) { BeginCutscene(); }
			}
		}

		private void FindAndAssignMyActors() {
			AssignedActorList.Clear();
			// Find Characters needed for cutscene and put them in the above list.
			for (int i = 0; i < ActorSerials.Count; i++) {
				// Duplicates are first narrowed to this room unless outside actors are allowed or
				// the scene runs anywhere; the first match is used either way.
				var charsWithSerial = Event_Manager.ReturnObjectsBySerialAndType<Target_Object>(ActorSerials[i]);
				if (charsWithSerial.Count > 1) {
					if (!AllowOutsideActors && StartCondition != StartConditions.Anywhere) {
						charsWithSerial = charsWithSerial.FindAll(o => o.myRoom == myRoom);
					}
					if (charsWithSerial.Count > 1) {
						Debug.LogWarning("Cutscene found duplicates of a character by serial number '" + ActorSerials[i] + "' in the scene. We should only have one.", this);
					}
				}
				if (charsWithSerial.Count > 0) {
					AssignedActorList.Add(ActorSerials[i], charsWithSerial[0]);
					charsWithSerial[0].myCutscene = this;
				} else {
					// A missing actor still gets a null entry so later lookups by serial don't
					// throw; code reading the list must skip nulls.
					AssignedActorList.Add(ActorSerials[i], null);
					Debug.LogWarning("Cutscene could not find <color=white>" + ActorSerials[i] + "</color> in the scene, active OR inactive. Make sure a character was given that serial.", this);
				}
			}
		}

		public void GiveActorsAndAssign(List<Target_Object> inActors) {
			AssignedActorList.Clear();
			for (int i = 0; i < inActors.Count; ++i) {
				// Keys are serials, so two actors with the same serial throw on Add.
				AssignedActorList.Add(inActors[i].ReturnSerialNumber(), inActors[i]);
			}
			RegenRequiredActors();
			LockControls();
		}

		public List<Target_Object> ReturnCurrentActors() {
			return new List<Target_Object>(AssignedActorList.Values);
		}

		/// <summary>
		/// Called on Cutscene_Area Area Transition so it needn't do a full CheckAllCutscenes
		/// </summary>
		public bool CheckCutscene_Area() {
			if (!enabled || CurrentStep > -1 || StartCondition != StartConditions.Area || Area == null) { return false; }
			// Player-only checks just player one; otherwise the area checks serials, allowing
			// partial presence when not all actors are required.
			if (PlayerOnlyActivation && !Area.CheckObjInMe(Controller_Base.PlayerOne) || (!PlayerOnlyActivation && !Area.CheckSerialsInMe(ActorSerials, !AllActorsRequired))) { return false; }
			if (StartDelay <= 0) {
				BeginCutscene();
			} else {
				BeginDelayedCutscene();
			}
			return true;
		}

		/// <summary>
		/// Called on adding cutscene to Room. Will check to see if anyone's there. If they are and they're on the list, we begin cutscene.
		/// </summary>
		public bool CheckCutscene_Room() {
			if (StartCondition != StartConditions.Room) { return false; }
			foreach (var r in myRoom.myOccupants) {
				CheckCutscene_Room(r);
				if (amStarted) { return true; }
			}
			return false;
		}

		public bool CheckCutscene_Room(Target_Object inChar) {
			if (!enabled || CurrentStep > -1 || StartCondition != StartConditions.Room || !inChar.HasSerialNumber()) {
				return false;
			}
			Init();
			// In serial mode the entering character must be on the list, and if all actors are
			// required the whole list must already be in the room.
			if ((PlayerOnlyActivation && !inChar.amPlayer) || (!PlayerOnlyActivation && (!ActorSerials.Contains(inChar.SerialNumber) || (AllActorsRequired == true && !myRoom.CheckSerialInMe(ActorSerials))))) {
				return false;
			}
			if (StartDelay <= 0) {
				BeginCutscene();
			} else {
				BeginDelayedCutscene();
			}
			return true;
		}

		/// <summary>
		/// Called after an arbitrary time, checks to see if the conditions for activation are met.
		/// </summary>
		public bool CheckCutscene_Anywhere() {
			if (!enabled || CurrentStep > -1 || StartCondition != StartConditions.Anywhere) { return false; }
			if ((!PlayerOnlyActivation && !myRoom.CheckSerialInMe(ActorSerials)) || (PlayerOnlyActivation && Controller_Base.PlayerOne != null && !myRoom.CheckSerialInMe(Controller_Base.PlayerOne.ReturnSerialNumber()))) {
				return false;
			}
			if (StartDelay <= 0) {
				BeginCutscene();
			} else {
				BeginDelayedCutscene();
			}
			return true;
		}

		/// <summary>
		/// Waits for player to be loadeded (Cam_Main.gameCam.ready) and then begins.
		/// </summary>
		public void BeginDelayedCutscene() {
			// StartDelay is in seconds and StartTimer in frames at 60fps, so 1.5 gives 90. The
			// 0.01 floor keeps the timer above zero so Update still fires BeginCutscene.
			StartTimer = Mathf.Max(StartDelay, 0.01f) * 60; // convert to frames!
			enabled = true;
			amStarted = true;
		}

		/// <summary>
		/// Begins this cutscene's activation. THIS WILL STOP ANY OTHER CUTSCENE (if it has a higher priority)
		/// </summary>
		public void BeginCutscene() {
			// Stop cutscene on its feet if this is better than the current one
			if (currentCutscene != null) {
				if (CheckCancelPrevCutscene()) {
					currentCutscene.CancelCutscene();
				} else {
					Debug.Log("<color=#BB9999>Cutscene: <color=white>" + name + "</color> is ABORTED (it tried to start, but the current cutscene <color=purple>" + currentCutscene.name +
							  "</color> outranks it!) on step " + CurrentStep + " of " + Steps.Count + "</color> (Frame " + Time.frameCount + ")", this);
					return;
				}
			}
			Debug.Log("<color=#9999BB>Cutscene: <color=white>" + name + "</color> STARTED </color>: " + Game_Manager.timeInSceneReal + "\n", this);
			CurrentStep = 0;
			CamTimer = 0f;
			// reset replays
			if (AmReplayable) {
				AmCancelled = false;
				foreach (Step s in Steps) {
					s.stepComplete = false;
					if (s.ViewCamera) {
						Animator a = s.ViewCamera.GetComponent<Animator>();
						if (a && a.runtimeAnimatorController) {
							a.ResetTrigger("ToggleMe");
							a.Play("Off");
						}
					}

				}
			}
			// --- Attach Cutscene to Cam_Main's cool "Rules" system.
			enabled = true;
			amStarted = true;
			currentCutscene = this;
			FindAndAssignMyActors();
			RegenRequiredActors();
			LockControls();
			BeginStep(CurrentStep);
			Cam_Main.RegisterCutscene(this);
			myActorRot = Quaternion.identity;
			myRoom.RoomBecomesFocus("BeginCutscene() [An ANYWHERE Cutscene just started in another room]");
			if (CameraChangeFrames[0] <= 0) {
				Cam_Main.ForceSnap();
			}
			CheckSetGameUIActive(false);
		}

		private void RegenRequiredActors() {
			if (!AllActorsRequired) { return; }    // Only needed if this cutscene requires them all (and cancels out otherwise)
			for (int i = 0; i < ActorSerials.Count; i++) { // Simulate step 0 of all ActorActions so we can alter the various cutscene characters options
				// Only runs when all actors are required, so every serial has an entry from
				// FindAndAssignMyActors, though the value may be null.
				if (AssignedActorList[ActorSerials[i]]?.myType_Combatant) {
					if (AssignedActorList[ActorSerials[i]].myType_Combatant.myData.lockedIntoSquad || AssignedActorList[ActorSerials[i]].myType_Combatant.incapForced) {
						if (AssignedActorList[ActorSerials[i]].myType_Combatant.RegenerateMe(
								0, true)) {
							AssignedActorList[ActorSerials[i]].SetStateLite(StateList.Base);
						}
					}
				}
			}
		}

		private void ManageCutscene() {
			if (CheckCancelCutscene()) {
				CancelCutscene();
				return;
			}
			// Several steps may finish in the same frame, so keep advancing until one is still
			// running. EndCutscene sets CurrentStep negative, which ends the loop.
			while (Steps != null && CurrentStep < Steps.Count && CurrentStep > -1 && Steps[CurrentStep].ReturnFinished(this, StepTime, Unskippable)) {
				Steps[CurrentStep].CompleteStep();
				++CurrentStep;
				// Guards against a step's completion having ended or cancelled the cutscene and
				// reset CurrentStep.
				if (CurrentStep < 0) { return; }
				if (CurrentStep >= Steps.Count) {
					EndCutscene();
				} else {
					BeginStep(CurrentStep);
				}
			}
			// StepTime is reset by BeginStep, so it counts scaled time within the current step
			// only.
			StepTime += Game_Manager.timeScaled;
		}

		public void BeginStep(int inStepIndex) {
			StepTime = 0;
			Steps[inStepIndex].BeginMe(AssignedActorList, this, !Unskippable, DialogAsNarration, AllowOutsideActors);
			AssignNewCutsceneCamera(Steps[inStepIndex].ViewCamera);
			Cutscene_ObjectEnabler.CheckToggleEnabledObjects();
		}

		#region "Cancelling"

		public bool CheckCancelPrevCutscene() {
			// A new scene wins if it has a higher priority, or is narration over chatter, or
			// unskippable over skippable. Equal priority alone never replaces the current scene.
			if (CutscenePriority > currentCutscene.CutscenePriority || (DialogAsNarration && !currentCutscene.DialogAsNarration) || (Unskippable && !currentCutscene.Unskippable)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks to see if our current actor is dead, or if the room we're in left town. At which point the cutscene will cancel.
		/// </summary>
		public bool CheckCancelCutscene() {
			// Am I Unskippable?
			if (CurrentStep != -9999 && CurrentStep < Steps.Count && Steps[CurrentStep].myActor) {
				// --- [[REQUIRED CUTSCENES CANCEL WHEN THE ACTOR DIES]]
				if ((AllActorsRequired && Steps[CurrentStep].myActor.AmDead() && !Steps[CurrentStep].myActor.ReturnIncapacitated() && (!AllowOutsideActors || ActorSerials.Contains(Steps[CurrentStep].myActor.ReturnSerialNumber())))	// and the character has died	and not an incaped character))
					|| (SkipInCombat && (AI_Wakeup.ReturnInCombatAlertState(Steps[CurrentStep].myActor.myController) || Steps[CurrentStep].myActor.AmDead()))) {
					return true;
				}
			}
			// --- [[REQUIRED CUTSCENES CANCEL WHEN THE PLAYER TURNS PAST THE SILHOUETTE OUT OF THE ROOM]]
			if (!Unskippable && myRoom != Cam_Main.currentRoom && StartCondition != StartConditions.Anywhere) {
				return true;
			}
			return false;
		}

		public void CancelCutscene() {
			// Guards against ending twice when cancel is asked for from several places in one
			// frame.
			if (AmCancelled) { return; }
			AmCancelled = true;
			EndCutscene();
		}

		public bool AmCancelled { get; private set; }

		#endregion

		private void EndCutscene() {
			Debug.Log("<color=#" + (AmCancelled ? "BB9999" : "9999BB") + ">Cutscene: <color=white>" + name + "</color> is " + (AmCancelled ? "CANCELLED (actor may be missing or dead -OR- Player left room)" : "DONE") +
					  " on step " + CurrentStep + " of " + Steps.Count + "</color>\n", this);
			enabled = false;
			// Steps before CurrentStep already ran, so only the current step is completed and the
			// rest run their actions without dialog. CurrentStep is still in range here because it
			// is reset just below.
			if (RunActionsOnCancel && CurrentStep > -1 && CurrentStep < Steps.Count) {
				Steps[CurrentStep].CompleteStep();
				CurrentStep++;
				// only run actions
				for (int i = CurrentStep; i < Steps.Count; ++i) {
					Steps[i].RunActions(AssignedActorList, AllowOutsideActors, this);
					Steps[i].CompleteStep();
				}
			}
			// Replayable scenes return to -1 so the Check methods can start them again; -9999
			// keeps every start check failing for good, and CheckCancelCutscene skips its step
			// lookup on that value.
			CurrentStep = AmReplayable ? -1 : -9999;
			CamTimer = 0;
			amStarted = false;
			foreach (var c in AssignedActorList.Values) {
				if (c != null) {
					if (c.myCutscene == this) {
						c.UnregisterCutscene();
					}
					// clear move orders on cutscene completion, in case we had move orders on, say, a soulsnatch
					if (ClearMoveOrdersOnComplete) {
						if (c.myType_Combatant != null) {
							Orders_Manager.ClearMoveOrders(c.myType_Combatant, Orders_Manager.OrderUrgency.Combat, false, Orders_Manager.OrderContext.CutsceneMark);
						}
					}
				}
			}
			UnlockControls();
			CheckSetGameUIActive(true);
			// Another scene may have already taken over currentCutscene after cancelling this one;
			// only clear it and show queued announcements if it is still ours.
			if (currentCutscene == this) {
				currentCutscene = null;
				
				UI_Announcement.CreateNextAnnouncement();
			}
			IgnoreCutscenOnOffObjects = false;
			Cutscene_ObjectEnabler.CheckToggleEnabledObjects();
			Cam_Main.CancelFocusOverride(currentFocalActor);
			// update save if this cutscene is one-time-only
			Career_Data.UpdateWorldChangeRecord(WorldChange, PriteVan.BoolOps.True);

			// Runs last so the callback sees controls unlocked, UI restored and currentCutscene
			// cleared.
			if (myCompletionAction != null) myCompletionAction();
		}

		/// <summary>
		/// Checks the Current Step to see if we're unskippable based on the overall state of the cutscene and the current step.
		/// In debug builds, holding Left Ctrl and Left Shift makes it skippable.
		/// </summary>
		public bool CurrentStepUnskippable() {
			// A step's SkipOverride flips the scene's Unskippable setting. In debug builds,
			// holding both Ctrl and Shift makes any step skippable.
			return (CurrentStep >= 0 && (Unskippable != Steps[CurrentStep].SkipOverride) && (!Debug.isDebugBuild || !Input.GetKey(KeyCode.LeftControl) || !Input.GetKey(KeyCode.LeftShift)));
		}

		/// <summary>
		/// Receives and spit back a position an Quaternion (because C# Delegates don't ref).
		/// </summary>
		public void SetGameCamPosition(Vector3 inCamPos, Quaternion inCamRot, out Vector3 finalPos, out Quaternion finalRot) {
			SetMyCamPosition(inCamPos, inCamRot);
			/* THE LAST STEP WILL TRIGGER THE CUTSCENE TO END AFTER A 30 FRAME TRANSITION */ // Use CurrentCamera = value over 30 frames to transition back to gamecam.
			int lastStep = CurrentStep < 0 ? 0 : 1;
			// CameraChangeFrames.x paces the blend in while running, .y paces the blend out once
			// CurrentStep drops below zero. Speed is per-frame real time over frames, so 30 frames
			// at 60fps takes half a second; a zero entry snaps in one call.
			float speed = CameraChangeFrames[1 - lastStep] == 0 ? 1.0f : Game_Manager.timeReal / (CameraChangeFrames[1 - lastStep]);
			camTransitionAmount = Mathf.MoveTowards(camTransitionAmount, lastStep, speed);
			finalPos = Vector3.Lerp(inCamPos, myCamPos, (camTransitionAmount * CameraWeight));
			finalRot = Quaternion.Slerp(inCamRot, myCamRot, (camTransitionAmount * CameraWeight));
			// we're done?
			if (CurrentStep < 0 && camTransitionAmount == 0) {
				// Only unregister once the blend has fully returned to the game camera, otherwise
				// the view would jump back mid-transition.
				Cam_Main.UnregisterCutscene(this);
			}
		}

		private Vector3 myCamPos;
		private Quaternion myCamRot;
		private float camTransitionAmount;

		private void SetMyCamPosition(Vector3 inDefaultPos, Quaternion inDefaultRot) {
			if (CurrentCamera) {
				myCamPos = CurrentCamera.myTransform.position;
				myCamRot = CurrentCamera.myTransform.rotation;
			} else {
				myCamPos = inDefaultPos;
				myCamRot = inDefaultRot;
			}
			// Actor Camera Override.
			if (myActorRot == Quaternion.identity) {
				myActorRot = myCamRot;
			} else if (CurrentStep >= 0 && Steps[CurrentStep].myActor && Steps[CurrentStep].FocusOnSpeakerAmount > 0) {
				Quaternion targetRot = GetCurrentActorLookRotation(myCamPos);
				// Slerps a twentieth of the way per scaled frame toward the speaker, so the turn
				// eases instead of snapping.
				myActorRot = Quaternion.Slerp(myActorRot, targetRot, Game_Manager.timeScaled / 20);
				myCamRot = Quaternion.Slerp(myCamRot, myActorRot, Steps[CurrentStep].FocusOnSpeakerAmount);
				snapActor = 0;
			} else if (CurrentStep > 0) {
				// After focus ends, snapActor climbs back to 1 over 20 scaled frames, blending the
				// camera back to its own rotation.
				snapActor = Mathf.MoveTowards(snapActor, 1, Game_Manager.timeScaled / 20);
				myCamRot = myActorRot = Quaternion.Slerp(myActorRot, myCamRot, snapActor);
			}
		}

		private Quaternion GetCurrentActorLookRotation(Vector3 checkFrom) {
			// LookRotation needs a non-zero direction, so keep the last rotation when the camera
			// sits on the focus point.
			if ((Steps[CurrentStep].myActor.myAnimator.ReturnCameraFocusPoint().position - checkFrom) != Vector3.zero) {
				return Quaternion.LookRotation((Steps[CurrentStep].myActor.myAnimator.ReturnCameraFocusPoint().position - checkFrom), Vector3.up);
			}
			return myActorRot;
		}

		private void AssignNewCutsceneCamera(Camera inCam) {
			// A cut between two different cameras after the first step snaps fully, with no blend
			// from the previous shot.
			if (CurrentStep > 0 && inCam != null && CurrentCamera != null && inCam != CurrentCamera.myCam) {	// Camera_A
				myActorRot = Steps[CurrentStep].myActor ? GetCurrentActorLookRotation(inCam.transform.position) : Quaternion.identity;
				camTransitionAmount = snapActor = 1;
				Cam_Main.ForceSnap();
			}
			// Any camera without a Cutscene_Camera gets one added so CurrentCamera is never a bare
			// Camera.
			CurrentCamera = inCam ? inCam.GetComponent<Cutscene_Camera>() ?? inCam.gameObject.AddComponent<Cutscene_Camera>() : null;
			IgnoreCutscenOnOffObjects = !CurrentCamera || CurrentCamera.IgnoreCutscenOnOffObjects;
		}

		public void LockControls() {
			lockedChars.Clear();
			if (DisableControls == DisableControlsList.Actors || DisableControls == DisableControlsList.ActorsAndPlayer) {
				// lockedChars remembers exactly who was locked so UnlockControls releases the same
				// set even if the actor list changes.
				lockedChars.UnionWith(AssignedActorList.Values);
			}
			if (DisableControls == DisableControlsList.ActorsAndPlayer && Controller_Base.PlayerOne) {
				foreach (var s in Controller_Base.PlayerOne.myData.mySquad.myRoster) {
					lockedChars.Add(s.ReturnMyCombatant());
				}
			}
			foreach (var c in lockedChars) {
				if (c != null) {
					if (c.myController != null) {
						c.myController.LockController(this);
					}
				}
			}
		}

		public void UnlockControls() {
			foreach (var c in lockedChars) {
				if (c != null) {
					if (c.HaveController()) {
						c.myController.ReleaseController(this);
					}
					// Before removing a move order, make sure we're not removing an object-based Action Order -- we need those!
					if (c.myType_Combatant != null && c.myType_Combatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0 && !c.myType_Combatant.myOrders[Orders_Manager.OrderUrgency.Combat][0].targetObj) {
						c.myType_Combatant.myOrders[Orders_Manager.OrderUrgency.Combat].Clear();
						c.pathLock = Pathfind_Main.PathLock.None;
					}
				}
			}
		}

		public void CheckSetGameUIActive(bool isActive) {
			// Only the active cutscene controls the HUD, so an aborted or replaced scene can't
			// hide or show it.
			if (this != currentCutscene) { return; }
			// In a 1v1 dialog OR when talking to others... UI should NOT be disabled at all!
			isActive |= (DisableControls != DisableControlsList.ActorsAndPlayer);
			UI_Game.SetVisible_CutsceneBars(isActive);
			UI_Game.SetVisible_GameHud(isActive);
		}

		public bool CutsceneOverridesDoF(Step inStep) {
			return inStep.ViewCamera && inStep.myActor;
		}

		// END OF FILE
	}
}
