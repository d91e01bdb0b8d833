/*
 * Turns one human player's keyboard and mouse, or XInput gamepad, into actions for the combatant
 * it controls. SetKeys picks the detector delegates and the direction functions for the input
 * type. Each RunController tick first clears the previous frame's selection bookkeeping, then
 * polls raw input into press, hold and release flags with timestamps, and then runs aiming,
 * movement, attacks, squad orders and interactive selection. It ends by dropping highlights and
 * selections that were not refreshed during the tick. Static slots hold up to four controllers,
 * and ClaimedControllers[0] acts as the leader that other players are teleported back to.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using System.Collections.Generic;

[System.Serializable]
public class Controller_Player : Controller_Base
{
	#region Variables
	/// <summary>
	/// Four player slots indexed by PlayerNumber; AssignPlayerNumber fills the first null slot and
	/// InitPlayerControllers overwrites all four.
	/// </summary>
	public static Controller_Player[] PlayerControllers = new Controller_Player[4];
	/// <summary>
	/// Controllers currently attached to a combatant, in connection order: SetConnection appends
	/// and LostConnection removes. Element 0 is treated as the squad leader by
	/// CheckMultiplayer_ReturnToSquadLeader.
	/// </summary>
	public static List<Controller_Player> ClaimedControllers = new List<Controller_Player>();
	#endregion

	#region ContextAssignment
	[HideInInspector]
	public Target_Main myTargetReticle;
	public int PlayerNumber;
	public int JoystickNumber;

	/// <summary>
	/// Produces a floor-plane direction; SetKeys swaps in the keyboard or joystick versions for
	/// forward and right.
	/// </summary>
	private delegate Vector3 CalcDir();

	/// <summary>
	/// Shortcut to slot 0, which is null until a controller is stored there.
	/// </summary>
	public static Controller_Player PlayerController { get { return PlayerControllers[0]; } }

	public bool AmPlayerOne()
	{
		return (PlayerNumber == 0);
	}
	public bool AmKeyboard()
	{
		// -1 marks keyboard input; InitPlayerControllers passes i-1, so slot 0 gets the keyboard
		// and slots 1–3 get gamepads 0–2.
		return (JoystickNumber == -1);
	}
	#endregion

	#region Keys
	public bool HOLD_Up { get { return holdUp; } }
	public bool HOLD_Down { get { return holdDown; } }
	public bool HOLD_Left { get { return holdLeft; } }
	public bool HOLD_Right { get { return holdRight; } }

	/// <summary>
	/// holdAttack indices are 0 for the main attack, 1 for block or aim, and 2 for the third attack
	/// button.
	/// </summary>
	public bool HOLD_Attack { get { return holdAttack[0]; } }
	public bool HOLD_Block { get { return holdAttack[1]; } }
	public bool HOLD_Whip { get { return holdAttack[2]; } }
	public bool HOLD_Grenade { get { return holdGrenade; } }

	public bool HOLD_Jump { get { return holdJump; } }
	public bool HOLD_Headshot { get { return holdHeadshot; } }

	/// <summary>
	/// Real-time timestamp of the autowalk press; RunControls_Others turns a 30-unit hold into
	/// autowalk plus sprint.
	/// </summary>
	private float myFrame_Autowalk;
	private bool pressAutoWalk;
	private bool holdAutoWalk;
	private bool holdSprint;
	private bool toggleAutoWalk;

	private bool pressProfile_Inventory;

	private bool holdGrenade;
	private bool pressGrenade;

	private bool holdHeavy;

	/// <summary>
	/// Alternate-purpose flags modify attacks, dodges, pickups and squad selection; release is true
	/// only on the frame the button goes up.
	/// </summary>
	private bool pressAltPurpose;
	private bool holdAltPurpose;
	private bool releaseAltPurpose;

	private bool holdHeadshot;

	private bool pressLeft;
	private bool holdLeft;
	private bool lockLeft;
	private Vector3 myRelativeForward = Vector3.forward;
	/// <summary>
	/// Per-direction press and release timestamps, -1 until first set. The keyboard move detector
	/// compares them to decide which of two opposite keys wins and to recognise quick taps for
	/// double-tap sprinting.
	/// </summary>
	private float myFrame_RightRelease = -1;
	private float myFrame_Right = -1;
	private float myFrame_LeftRelease = -1;
	private float myFrame_Left = -1;

	private bool pressRight;
	private bool holdRight;
	private bool lockRight;
	private Vector3 myRelativeRight = Vector3.right;
	private float myFrame_UpRelease = -1;
	private float myFrame_Up = -1;
	private float myFrame_DownRelease = -1;
	private float myFrame_Down = -1;

	private bool pressUp;
	private bool holdUp;
	private bool lockUp;

	private bool pressDown;
	private bool holdDown;
	private bool lockDown;

	/// <summary>
	/// Analog axis values in the range -1..1; the keyboard path writes only -1, 0 or 1.
	/// </summary>
	private float moveGradient_Up = 0;
	private float moveGradient_Right = 0;
	
	[Space(10)]
	bool[] pressAttack = new bool[3];
	bool[] holdAttack = new bool[3];
	bool[] releaseAttack = new bool[3];
	
	/// <summary>
	/// Set by LockAttackKey and LockAttackKeys; while set, RunControls_Attacks and
	/// RunControls_CharacterOnly ignore that button.
	/// </summary>
	bool[] lockAttack = new bool[3];

	private bool pressJump;
	private bool holdJump;

	private bool pressPickup;
	private bool holdPickup;

	private bool holdThrow;

	private bool pressDrop;

	private bool holdSwap;

	private bool pressRagdoll;
	
	[HideInInspector]
	public bool pressUse;
	[HideInInspector]
	public bool holdUse;

	private bool pressFlashlight;

	private bool holdSquadOrders;

	private bool pressSwapSquadmate;
	/// <summary>
	/// Squadmates currently chosen for orders; it has selection rings and UI markers kept in step
	/// by SelectSquadmate and DeselectSquadmate.
	/// </summary>
	private List<Combatant_Base> squadmatesSelected = new List<Combatant_Base>();

	private bool pressGrapple;
	
	/// <summary>
	/// Start times of the current holds, -1 while the button is not held; DetectKeys_Attack uses
	/// the -1 state to detect the first held frame.
	/// </summary>
	float[] myFrame_HoldAttack = new float[] { -1, -1, -1 };
	float myFrame_HoldJump = -1;
	float myFrame_HoldPickup = -1;
	float myFrame_HoldSwap = -1;
	float myFrame_HoldGrenade = -1;
	float myFrame_HoldSquad = -1;
	/// <summary>
	/// Window after a direction key's release in which pressing it again starts a sprint, checked
	/// in RunControls_Others.
	/// </summary>
	static float dashFlexibility = 8;
	/// <summary>
	/// A melee charge that has run for 1.5 times this value is released automatically in
	/// RunControls_Attacks.
	/// </summary>
	public static float ChargeUpMaxTime = 90;

	private bool lockSprint;
	[HideInInspector]
	public Stage_Starter currentStageStarter;
	[HideInInspector]
	public Event_Speech currentSpeechArea;
	[HideInInspector]
	public NPC_Area currentNPCArea;
	#endregion

	#region Controls
	private string[] key_Attack;

	private string[] key_Move;

	private string[] key_Mouse;

	private string key_AimMode;
	private string key_AlternateFire;

	private string key_Grenade;
	private string key_Dodge;
	private string key_Use;
	private string key_Pickup;
	private string key_Drop;
	private string key_Throw;
	private string key_Swap;

	private string key_Heavy;
	private string key_Headshot;

	private string key_Cover;
	private string key_Flashlight;
	private string key_Autowalk;

	private string key_Sprint;

	private string key_Counter;

	private string key_Grapple;

	private string key_Squad;
	private string key_SquadSwap;

	private string key_Menu_Inventory;

	[HideInInspector]
	public InputType myInputType;

	/// <summary>
	/// MyControls chains the attack, move and button detectors in that order; MyMouse updates the
	/// aim position. Both are set by SetKeys and called by DetectKeys.
	/// </summary>
	private RunControlls MyControls;
	private RunControlls MyMouse;
	private Vector2 myMousePosition;
	private Vector2 myAimPosition;
	[HideInInspector]
	public float lockOnTargetRange = 1f;
	/// <summary>
	/// Cut-off between a tap and a hold for the pickup, squad and grenade buttons: releasing before
	/// it elapses counts as a tap.
	/// </summary>
	static float holdButtonMax = 10;
	#endregion

	#region Mouse
	/// <summary>
	/// Free-aim mode for the joystick, flipped by the D-pad left edge; toggle_AltAim_Released makes
	/// one press flip it only once.
	/// </summary>
	private bool toggle_AltAim;
	private static float JoystickDZ = 0.2f;
	private bool toggle_AltAim_Released = true;
	/// <summary>
	/// Smoothed stick direction and distance from the previous frame, blended into the next frame's
	/// joystick aim.
	/// </summary>
	private Vector3 prevDir = Vector3.right;
	private float prevDist = 0;
	#endregion

	#region Aim
	protected Vector3 reticlePoint;
	protected Vector3 reticleNormal;
	#endregion

	#region CalcDir
	private CalcDir calcDir_Forward;
	private CalcDir calcDir_Right;
	#endregion

	#region MISC
	private Target_Object targetEnemy;
	private Item_Main targetItem;
	private float myFrame_LastSwapped = -1;
	private List<Combatant_Base> allSquad = new List<Combatant_Base>();
	private List<Item_Main> targetItems = new List<Item_Main>();

	/// <summary>
	/// At most one selected object per selection type. SelectObject deselects any existing entry of
	/// that type before it calls Add, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	public Dictionary<SelectionTypes, World_Object> globalSelectedObjects = new Dictionary<SelectionTypes, World_Object>();
	/// <summary>
	/// Selection types that were selected, kept or consumed this frame; cleared at the start of
	/// each tick. Selection code skips a type already listed, so the first routine to claim
	/// Interact wins, and RunPlayerUIEffects deselects any type not listed.
	/// </summary>
	private List<SelectionTypes> foundSelectable = new List<SelectionTypes>();
	/// <summary>
	/// Highlights from the previous and current frame; SelectionProcessComplete removes those not
	/// renewed this frame.
	/// </summary>
	private List<World_Object> prevHighlightedObjs = new List<World_Object>();
	private List<World_Object> highlightedObjs = new List<World_Object>();
	/// <summary>
	/// Snapshot of the dictionary keys, so entries can be removed while iterating.
	/// </summary>
	private static List<SelectionTypes> allTypes;
	#endregion

	#region Visuals
	private Color myColor;
	public enum SelectionColors
	{
		Select,
		Highlight,
		Invalid,
		Important,
		/// <summary>
		/// NONE sits at 100, apart from the low consecutive values.
		/// </summary>
		NONE = 100
	};

	/// <summary>
	/// Values double as indices into the button sprite list in Select_Button.
	/// </summary>
	public enum SelectionTypes
	{
		Item,
		Interact,
		AllItems,
		NONE = 100
	};

	public delegate void RunControlls();

	public enum InputType
	{
		Keyboard,
		Joystick
	}

	private StatCard_Textures buttonCard;
	/// <summary>
	/// Indexed by PlayerNumber 0–3.
	/// </summary>
	static Color[] PlayerColors = new Color[4]
{
		Color.green,
		Color.blue + Color.green * 0.2f + Color.red * 0.1f,
		Color.yellow * 1.2f,
		Color.red + Color.white * 0.3f + Color.blue * 0.15f
};
	#endregion

	#region Basic
	/// <summary>
	/// Player controllers stay in combat alert; SetAlertStatusLocal forces the value back after any
	/// change.
	/// </summary>
	public override void Init()
	{
		base.Init();
		myType_Player = this;
		myAlertStatus = AI_Wakeup.AlertStatus.Combat;
		AssignPlayerNumber();
	}
	/// <summary>
	/// Builds all four slots; SetKeys(i-1) gives slot 0 the keyboard and slots 1–3 joysticks 0–2.
	/// </summary>
	public static void InitPlayerControllers()
	{
		Debug.LogWarning("<color=#55FF55>Initializing Player Controllers...</color> (" + PlayerControllers.Length + ")\n");
		for (int i = 0; i < PlayerControllers.Length; i++)
		{
			PlayerControllers[i] = Controller_Base.NewController<Controller_Player>();
			PlayerControllers[i].SetKeys(i-1);
		}
	}

	/// <summary>
	/// Takes the first empty slot. If all four are full, PlayerNumber and the colour stay
	/// unchanged.
	/// </summary>
	private void AssignPlayerNumber()
	{
		for (int i = 0; i < PlayerControllers.Length; i++)
		{
			if (PlayerControllers[i] == null)
			{
				PlayerNumber = i;
				SetPlayerColor();
				PlayerControllers[PlayerNumber] = this;
				break;
			}
		}
	}

	/// <summary>
	/// Returns the first slot with no combatant attached, otherwise a fresh controller that is not
	/// stored in a slot here.
	/// </summary>
	public static Controller_Player FindUnusedController()
	{
		for (int i = 0; i < PlayerControllers.Length; i++)
		{
			if (PlayerControllers[i].myCombatant == null)
			{
				return PlayerControllers[i];
			}
		}
		return Controller_Base.NewController<Controller_Player>();
	}
	#endregion
	#region Connection
	/// <summary>
	/// The reticle is created lazily and must exist before SetTargetVisible dereferences it.
	/// Attaching also marks the combatant as a player, sets PlayerOne for slot 0, gives it game
	/// focus, resets the aim to the camera focus and registers the controller in
	/// ClaimedControllers.
	/// </summary>
	public override void SetConnection(Combatant_Base inCombatant)
	{
		base.SetConnection(inCombatant);
		if (!myTargetReticle)
		{
			myTargetReticle = Target_Main.CreateTarget(this);
		}
		myTargetReticle.UpdateTargetData();
		SetTargetVisible();
		myTargetReticle.UseControllerAimBase(false);
		inCombatant.amPlayer = true;
		if (PlayerNumber == 0)
		{
			Controller_Base.PlayerOne = inCombatant;
		}
		Game_Manager.MakeGameFocus(myCombatant);
		ResetMousePosition();
		ClaimedControllers.Add(this);
		Pathfind_Main.SetImpassibleLayer_NoCharacters(myCombatant);
	}

	/// <summary>
	/// Undoes SetConnection: clears the player flag and PlayerOne, removes focus, hides the
	/// reticle, drops every selection and unregisters, before the base class detaches the
	/// combatant.
	/// </summary>
	public override void LostConnection()
	{
		myCombatant.amPlayer = false;
		if (PlayerNumber == 0)
		{
			Controller_Base.PlayerOne = null;
		}
		Game_Manager.RemoveGameFocus(myCombatant);
		myTargetReticle.SetEnabled(false);
		DeselectAll();
		ClaimedControllers.Remove(this);
		base.LostConnection();
	}
	#endregion

	#region RunController_Loop
	/// <summary>
	/// Runs once per tick in a fixed order. Selection bookkeeping is cleared first, input is read
	/// before anything acts on it, and aim and floor axes are updated before movement uses them.
	/// Each stage has its own try, so an exception is logged with the stage name and later stages
	/// still run. RunControls_Others has no try, and SelectionProcessComplete runs even when
	/// CheckCancelRunControls skips the action stages.
	/// </summary>
	public override void RunController()
	{
		CheckMultiplayer_ReturnToSquadLeader();
		ManagePreviouslySelected();
		try { DetectKeys(); UnlockKeys(); }
		catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! DetectKeys()\n" + e); }
		try { CheckOrders(); }
		catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! CheckOrders()\n" + e); }
		try { RunControls_MouseAim(); RunControls_FloorPlaneAxis(); }
		catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls AIM\n" + e); }
		if (!CheckCancelRunControls())
		{
			try { RunControls_Movement(); }
			catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls MOVEMENT\n" + e); }
			RunControls_Others();
			try { RunControls_SquadOrders(); }
			catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls SQUAD\n" + e); }
			try { RunControls_CharacterOnly(myCombatant.myType_Character); }
			catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls CHARACTER\n" + e); }
			try { RunControls_PlayerInteractiveSelection(myCombatant.myType_Character); }
			catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls INTERACTIVE SELECTION\n" + e); }
			try { RunControls_Attacks(); }
			catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunControls ATTACKS\n" + e); }
		}
		try { FindLookTarget_Player(); }
		catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! FindLookTarget_Player\n" + e); }
		try { RunPlayerUIEffects(); }
		catch (System.Exception e) { Debug.LogError("<color=red>CONTROLLER ERROR: " + myOwner.name + "</color>! RunPlayerUIEffects\n" + e); }
		SelectionProcessComplete();
	}

	/// <summary>
	/// While dead, the only work is hiding the reticle.
	/// </summary>
	public override void RunController_Dead()
	{
		myTargetReticle.ToggleTargetVisible(false);
	}
	#endregion

	#region Controls
	#region LockKeys
	/// <summary>
	/// Locks all four directions. UnlockKeys keeps a direction lock only while that key stays held,
	/// so a held key does nothing until it is released and pressed again.
	/// </summary>
	public override void LockDirectionKeys()
	{
		base.LockDirectionKeys();
		lockRight = lockLeft = lockUp = lockDown = true;
		ResetMovementKeys();
	}

	/// <summary>
	/// Locks only directions held now, so keys pressed later still work.
	/// </summary>
	public override void LockHeldDirectionKeys()
	{
		lockRight = holdRight;
		lockLeft = holdLeft;
		lockUp = holdUp;
		lockDown = holdDown;
		ResetMovementKeys();
	}

	public override void LockAttackKey(int inKey)
	{
		lockAttack[inKey] = true;
	}

	public void LockAttackKeys()
	{
        // A new array sets all three locks, then ResetAttackKeys clears the press and hold state
        // and the timestamps.
        lockAttack = new bool[] { true, true, true };
		ResetAttackKeys();
	}
	#endregion
	#region Reset
	public override void ResetAllControls()
	{
		base.ResetAllControls();
		ResetMovementKeys();
		ResetAttackKeys();
		ResetOtherKeys();
	}

	public void ResetMovementKeys()
	{
		holdRight = false;
		holdLeft = false;
		holdUp = false;
		holdDown = false;
		pressLeft = false;
		pressRight = false;
		pressUp = false;
		pressDown = false;
	}

	/// <summary>
	/// Timestamps go back to -1, so the next held frame registers as a fresh press in
	/// DetectKeys_Attack.
	/// </summary>
	public override void ResetAttackKeys()
	{
        pressAttack = new bool[3];
        holdAttack = new bool[3];
		myFrame_HoldAttack = new float[] { -1, -1, -1 };
		myFrame_HoldPickup = -1;
		myFrame_HoldSwap = -1;
	}

	public void ResetOtherKeys()
	{
		pressJump = false;
		pressPickup = false;
		holdPickup = false;
		holdSwap = false;
		pressUse = false;
		holdUse = false;
		holdHeavy = false;
		holdHeadshot = false;
		holdGrenade = false;
		pressFlashlight = false;
	}
	#endregion

	#region OtherLocks
	public override void LockController(Object inSource)
	{
		base.LockController(inSource);
		DeselectAllSquadmates();
	}
	/// <summary>
	/// -1 selects keyboard; any other value is an XInput index. When the owner has a player health
	/// UI, it is told whether a joystick is connected and the controller is locked for a single
	/// frame.
	/// </summary>
	public void SetKeys(int inJoystick)
	{
		JoystickNumber = inJoystick;
		if (AmKeyboard())
		{
			SetKeys_Keyboard();
		}
		else
		{
			SetKeys_Controller(inJoystick);
		}
		if (myOwner && myOwner.myHealthUI != null)
		{
			(myOwner.myHealthUI as UI_Game_PlayerStats).ConnectJoystick(!AmKeyboard());
			LockController_SingleFrame();
		}
	}
	#endregion

	#region ConnectControls
	/// <summary>
	/// The keyboard detectors read key codes from UI_Options; the strings here matter mainly for
	/// the key_Headshot versus key_Heavy comparison in RunControls_MouseAim.
	/// </summary>
	private void SetKeys_Keyboard()
	{
		myInputType = InputType.Keyboard;
		Debug.Log("<color=orange>Connecting " + PlayerNumber + "</color>: <color=white>" + myInputType.ToString().ToUpper() + " </color>");
		key_Attack = new string[] { "Attack1", "Attack2", "Attack3" };
		key_Move = new string[] { "Move Horizontal", "Move Vertical" };
		key_Mouse = new string[] { "Mouse X", "Mouse Y" };
		key_Heavy = "Heavy";
		key_AlternateFire = "Heavy";

		key_Grenade = "Grenade";
		key_Dodge = "Dodge";
		key_Use = "Use";
		key_Pickup = "Pickup";
		key_Drop = "Drop";
		key_Throw = "Pickup";
		key_Swap = "Swap";
		key_Headshot = "Heavy";

		key_AimMode = "EMPTY";

		key_Cover = "Cover";
		key_Flashlight = "Flashlight";
		key_Autowalk = "Autowalk";

		key_Sprint = "EMPTY";

		key_Squad = "Squad";
		key_SquadSwap = "Squad";

		key_Menu_Inventory = "Menu Inventory";

		// Resetting to null before += keeps repeated SetKeys calls from stacking detectors on the
		// multicast delegate.
		MyControls = null;
		MyControls += DetectKeys_Attack_Keyboard;
		MyControls += DetectKeys_Move_Keyboard;
		MyControls += DetectKeys_Buttons_Keyboard;
		MyMouse = DetectMouse;

		calcDir_Forward = CalculateCameraRelativeForward_Keyboard;
		calcDir_Right = CalculateCameraRelativeRight_Keyboard;
	}
	private void SetKeys_Controller(int controller)
	{
		myInputType = InputType.Joystick;
		Debug.Log("<color=orange>Connecting " + PlayerNumber + "</color>: <color=white>" + myInputType.ToString().ToUpper() + " " + controller + " </color>");
		// Axis names carry the joystick index plus one, so joystick 0 reads "RightTrigger1" and
		// similar.
		string j = (controller + 1).ToString();
		key_Attack = new string[] { "RightTrigger" + j, "LeftTrigger" + j, "RightBumper" + j };
		key_Move = new string[] { "LeftHorizontal" + j, "LeftVertical" + j };
		key_Mouse = new string[] { "RightHorizontal" + j, "RightVertical" + j };
		key_Heavy = "RightTrigger" + j;
		key_AlternateFire = "LeftBumper" + j;

		key_Grenade = "DpadVertical" + j;
		key_Dodge = "Button A" + j;
		key_Use = "Button Y" + j;
		key_Pickup = "Button X" + j;
		key_Drop = "DpadVertical" + j;
		key_Throw = "LeftBumper" + j;
		key_Swap = "Button B" + j;
		key_Headshot = "RightStick" + j;

		key_AimMode = "DpadHorizontal" + j;

		key_Cover = "Button B" + j;
		key_Flashlight = "EMPTY";
		key_Autowalk = "EMPTY";

		key_Sprint = "LeftStick" + j;

		key_Squad = "Back" + j;
		key_SquadSwap = "Back" + j;

		key_Menu_Inventory = "Menu Inventory";
		MyControls = null;
		MyControls += DetectKeys_Attack_Controller;
		MyControls += DetectKeys_Move_Controller;
		MyControls += DetectKeys_Buttons_Controller;
		MyMouse = DetectMouse_Controller;

		calcDir_Forward = CalculateCameraRelativeForward_Joystick;
		calcDir_Right = CalculateCameraRelativeRight_Joystick;
	}
	#endregion

	#region KeyDetection
	/// <summary>
	/// Aim is read before the button detectors, and MyControls runs the attack, move and button
	/// detectors in the order they were added.
	/// </summary>
	protected void DetectKeys()
	{
		MyMouse();
		MyControls();
        
	}
	#endregion

	#region ControlMath
	public Vector2 ReturnMousePosition()
	{
		return Input.mousePosition;
	}
	public Vector2 ReturnAimPosition()
	{
		return myAimPosition;
	}
	/// <summary>
	/// The joystick aim starts at the camera's look-at point projected to screen space; the mouse
	/// copy is clamped to the screen.
	/// </summary>
	public void ResetMousePosition()
	{
		myMousePosition = new Vector2(Mathf.Clamp(Input.mousePosition.x, 0, Screen.width), Mathf.Clamp(Input.mousePosition.y, 0, Screen.height));
		Vector3 adjustment = Cam_Main.gameCam.myCamera.WorldToScreenPoint(Cam_Main.gameCam.viewLookAt);
		myAimPosition.x = adjustment.x;
		myAimPosition.y = adjustment.y;
	}
	/// <summary>
	/// The mouse aim is the cursor clamped to the screen rectangle; myMousePosition keeps the raw
	/// value.
	/// </summary>
	private void DetectMouse()
	{
        
		myMousePosition = Input.mousePosition;
		myAimPosition.x = Mathf.Clamp(Input.mousePosition.x, 0, Screen.width);
		myAimPosition.y = Mathf.Clamp(Input.mousePosition.y, 0, Screen.height);
	}
	/// <summary>
	/// The right stick drives the aim in one of two modes. Free aim moves a screen cursor. Follow
	/// aim places the aim point at a radius around the combatant in the stick's direction and
	/// projects it to the screen.
	/// </summary>
	private void DetectMouse_Controller()
	{

		float horizontal = Joystick_Manager.GetState(JoystickNumber, GamePadDeadZone.IndependentAxes).ThumbSticks.Right.X;
		float vertical = Joystick_Manager.GetState(JoystickNumber, GamePadDeadZone.IndependentAxes).ThumbSticks.Right.Y;

		// The D-pad left edge flips free aim; the released flag blocks repeats while the button is
		// held.
		bool pressLJ = Joystick_Manager.GetState(JoystickNumber).DPad.Left == ButtonState.Pressed;

		if (toggle_AltAim_Released && pressLJ)
        {
			toggle_AltAim = !toggle_AltAim;
		}
		toggle_AltAim_Released = !pressLJ;

		// MoveTowards with a signed step: a positive axis moves toward the screen centre and a
		// negative one moves away, then the position is clamped to the screen.
		myMousePosition.x = Mathf.MoveTowards(myMousePosition.x, Screen.width * 0.5f, 20 * horizontal);
		myMousePosition.y = Mathf.MoveTowards(myMousePosition.y, Screen.height * 0.5f, 20 * vertical);
		myMousePosition.x = Mathf.Clamp(myMousePosition.x, 0, Screen.width);
		myMousePosition.y = Mathf.Clamp(myMousePosition.y, 0, Screen.height);

		Vector2 dir = new Vector2(horizontal, vertical);
		// Square dead zone: both axes must lie inside ±0.2 to zero out. (0.15, -0.1) becomes zero,
		// while (0.3, 0.1) is kept.
		if (dir.x < JoystickDZ && dir.x > -JoystickDZ && dir.y < JoystickDZ && dir.y > -JoystickDZ)
        {
			dir = Vector2.zero;
		}
		dir = Vector2.ClampMagnitude(dir, 1);
		Vector2 trueDir = dir.normalized;
		float dist = dir.magnitude;

		// With the stick at rest the last direction is kept, so the reticle does not jump back to
		// a default.
		if (trueDir == Vector2.zero)
        {
			trueDir = prevDir;
		}

		myTargetReticle.UseControllerAimBase(toggle_AltAim);

		// Free aim blends 40% toward the new input, then maps distance to a step table. Distance
		// 0.5 gives index round(8 × 0.5) = 4 and a step of 4 pixels per frame; full deflection
		// gives 40. The cursor stays 50 pixels from every edge.
		if (toggle_AltAim)
        {
			trueDir = Vector3.Lerp(prevDir, trueDir, 0.4f);
			dist = Mathf.Lerp(prevDist, dist, 0.4f);
			float[] mods = new float[] { 0, 1, 2, 3, 4, 6, 8, 10, 40 };
			float mod = mods[Mathf.RoundToInt((mods.Length-1)* dist)];

			myAimPosition += trueDir * mod;
			myAimPosition.x = Mathf.Clamp(myAimPosition.x, 50, Screen.width - 50);
			myAimPosition.y = Mathf.Clamp(myAimPosition.y, 50, Screen.height - 50);
			lockOnTargetRange = 2;
		}
		else
		{
			// Follow aim blends direction by 25%, lets distance move at most 0.5 toward the stick
			// and then only 10% of that. At rest the radius is 4.25 for melee or unarmed and 5
			// otherwise, growing with distance by half or 1.25 times the lerped sweet-spot size.
			trueDir = Vector3.Lerp(prevDir, trueDir, 0.25f);
			dist = Mathf.Lerp(prevDist, Mathf.MoveTowards(prevDist, dist, 0.5f), 0.1f);
			float mod = Mathf.Lerp(0, Bullet_Main.defaultSweetSpotSize, dist);
			mod = myCombatant.AmMeleeOrUnarmed ? 4.25f + mod / 2f  : 5f + mod * 1.25f;

			// Uses the camera-relative basis from RunControls_FloorPlaneAxis, so stick up points
			// along myRelativeForward.
			Vector3 adjustedPlacement = (myRelativeForward * trueDir.y + myRelativeRight * trueDir.x);
            Vector3 worldPlacement = myCombatant.myTransform.position + adjustedPlacement.normalized * mod;
			dir = Cam_Main.gameCam.myCamera.WorldToScreenPoint(worldPlacement);
			myAimPosition = dir;
			lockOnTargetRange = 1;
		}
		// Stored for the next frame's blending.
		prevDir = trueDir;
		prevDist = dist;
    }

	/// <summary>
	/// holdAttack[0] still has last frame's value here, so heavy is dropped once the trigger was
	/// already up. Triggers above 0.05 count as held, and heavy latches once the right trigger
	/// reaches full travel.
	/// </summary>
	private void DetectKeys_Attack_Controller()
	{
        if (!holdAttack[0] && holdHeavy)
        {
			ReleaseHeavyAttack();
        }
        holdAttack[0] = Joystick_Manager.GetState(JoystickNumber).Triggers.Right > 0.05f;
		holdAttack[1] = Joystick_Manager.GetState(JoystickNumber).Triggers.Left > 0.05f;
		holdAttack[2] = Joystick_Manager.GetState(JoystickNumber).Buttons.RightShoulder == ButtonState.Pressed;

		holdHeavy = holdHeavy || Joystick_Manager.GetState(JoystickNumber).Triggers.Right >= 1f;
		
		DetectKeys_Attack();
	}
	/// <summary>
	/// Keyboard heavy is the live key state and is not latched.
	/// </summary>
	private void DetectKeys_Attack_Keyboard()
	{
		holdAttack[0] = Input.GetKey(UI_Options.keys_Attack[0]);
		holdAttack[1] = Input.GetKey(UI_Options.keys_Attack[1]);
		holdAttack[2] = Input.GetKey(UI_Options.keys_Attack[2]);
		holdHeavy = Input.GetKey(UI_Options.key_Heavy);
		DetectKeys_Attack();
	}

	/// <summary>
	/// A press is the first held frame, found by a -1 timestamp; a release is the first unheld
	/// frame after a press. Held at t=5 gives press and timestamp 5; the following held frames give
	/// neither; the first unheld frame gives release and timestamp -1.
	/// </summary>
	private void DetectKeys_Attack()
	{
		for (int i = 0; i <= 2; i++)
		{
			pressAttack[i] = holdAttack[i] && myFrame_HoldAttack[i] == -1;
			releaseAttack[i] = false;
			if (pressAttack[i])
			{
				myFrame_HoldAttack[i] = Game_Manager.timeInSceneReal;
			}
			else if (!holdAttack[i] && myFrame_HoldAttack[i] > -1)
			{
				myFrame_HoldAttack[i] = -1;
				releaseAttack[i] = true;
			}
		}
	}

	/// <summary>
	/// The circular dead zone applies to the left stick, and beyond 0.2 a direction is held. Since
	/// holding already needs a non-zero value, press is true on every held frame and the press
	/// timestamps track the latest held frame.
	/// </summary>
	private void DetectKeys_Move_Controller()
	{
		moveGradient_Right = Joystick_Manager.GetState(JoystickNumber, GamePadDeadZone.Circular).ThumbSticks.Left.X;
		moveGradient_Up = Joystick_Manager.GetState(JoystickNumber, GamePadDeadZone.Circular).ThumbSticks.Left.Y;

		holdRight = moveGradient_Right > 0.2F;
		pressRight = holdRight && moveGradient_Right != 0;
		if (pressRight)
		{
			myFrame_Right = Game_Manager.timeInSceneReal;
		}
		holdLeft = moveGradient_Right < -0.2F;
		pressLeft = holdLeft && moveGradient_Right != 0;
		if (pressLeft)
		{
			myFrame_Left = Game_Manager.timeInSceneReal;
		}
		holdUp = moveGradient_Up > 0.2F;
		pressUp = holdUp && moveGradient_Up != 0;
		if (pressUp)
		{
			myFrame_Up = Game_Manager.timeInSceneReal;
		}
		holdDown = moveGradient_Up < -0.2F;
		pressDown = holdDown && moveGradient_Up != 0;
		if (pressDown)
		{
			myFrame_Down = Game_Manager.timeInSceneReal;
		}
	}
	/// <summary>
	/// Release times are taken before the hold flags are refreshed, so they compare last frame's
	/// hold with this frame's key.
	/// </summary>
	private void DetectKeys_Move_Keyboard()
	{
		if (holdUp && !Input.GetKey(UI_Options.keys_Move[0]))
		{
			myFrame_UpRelease = Game_Manager.timeInSceneReal;
		}
		if (holdDown && !Input.GetKey(UI_Options.keys_Move[1]))
		{
			myFrame_DownRelease = Game_Manager.timeInSceneReal;
		}
		if (holdLeft && !Input.GetKey(UI_Options.keys_Move[2]))
		{
			myFrame_LeftRelease = Game_Manager.timeInSceneReal;
		}
		if (holdRight && !Input.GetKey(UI_Options.keys_Move[3]))
		{
			myFrame_RightRelease = Game_Manager.timeInSceneReal;
		}
		holdUp = Input.GetKey(UI_Options.keys_Move[0]);
		pressUp = holdUp && Input.GetKeyDown(UI_Options.keys_Move[0]);
		if (pressUp)
		{
			myFrame_Up = Game_Manager.timeInSceneReal;
		}
		holdDown = Input.GetKey(UI_Options.keys_Move[1]);
		pressDown = holdDown && Input.GetKeyDown(UI_Options.keys_Move[1]);
		if (pressDown)
		{
			myFrame_Down = Game_Manager.timeInSceneReal;
		}
		holdLeft = Input.GetKey(UI_Options.keys_Move[2]);
		pressLeft = holdLeft && Input.GetKeyDown(UI_Options.keys_Move[2]);
		if (pressLeft)
		{
			myFrame_Left = Game_Manager.timeInSceneReal;
		}
		holdRight = Input.GetKey(UI_Options.keys_Move[3]);
		pressRight = holdRight && Input.GetKeyDown(UI_Options.keys_Move[3]);
		if (pressRight)
		{
			myFrame_Right = Game_Manager.timeInSceneReal;
		}
		// When both opposite keys are held, the one pressed more recently wins. Up pressed at 10
		// and Down at 12 gives -1; with only one held, that one wins.
		moveGradient_Up = holdUp && (myFrame_Up > myFrame_Down || !holdDown) ? 1 : (holdDown && (myFrame_Down > myFrame_Up || !holdUp) ? -1 : 0);
		moveGradient_Right = holdRight && (myFrame_Right > myFrame_Left || !holdLeft) ? 1 : (holdLeft && (myFrame_Left > myFrame_Right || !holdRight) ? -1 : 0);

		// While sprinting, lockSprint is true. When unlocked, it locks once any held direction has
		// lasted 15. When locked, it unlocks only after a direction was tapped, meaning released
		// less than 15 after its press and within the last 15. RunControls_Others starts a sprint
		// only while unlocked.
		lockSprint = myOwner.amSprinting
			? true
			: !lockSprint
			? (holdRight && (PriteVan.RealTimerFrameReached(myFrame_Right, 15))) || (holdLeft && (PriteVan.RealTimerFrameReached(myFrame_Left, 15))) || (holdUp && (PriteVan.RealTimerFrameReached(myFrame_Up, 15))) || (holdDown && (PriteVan.RealTimerFrameReached(myFrame_Down, 15)))
			: !((!holdRight && myFrame_RightRelease > myFrame_Right && myFrame_RightRelease - myFrame_Right < 15 && PriteVan.RealTimerFrameNotReached(myFrame_RightRelease, 15)) || (!holdLeft && myFrame_LeftRelease > myFrame_Left && myFrame_LeftRelease - myFrame_Left < 15 && PriteVan.RealTimerFrameNotReached(myFrame_LeftRelease, 15)) || (!holdUp && myFrame_UpRelease > myFrame_Up && myFrame_UpRelease - myFrame_Up < 15 && PriteVan.RealTimerFrameNotReached(myFrame_UpRelease, 15))
			|| (!holdDown && myFrame_DownRelease > myFrame_Down && myFrame_DownRelease - myFrame_Down < 15 && PriteVan.RealTimerFrameNotReached(myFrame_DownRelease, 15)));
	}


	/// <summary>
	/// Edges come from comparing Joystick_Manager's current and last state. The jump time uses
	/// scaled time because RunControls_Others tests it with scaled timers.
	/// </summary>
	private void DetectKeys_Buttons_Controller()
	{
		holdJump = Joystick_Manager.GetState(JoystickNumber).Buttons.A == ButtonState.Pressed;
		pressJump = holdJump && Joystick_Manager.GetLastState(JoystickNumber).Buttons.A == ButtonState.Released;
		if (pressJump)
		{
			myFrame_HoldJump = Game_Manager.timeInSceneScaled;
		}
		holdUse = Joystick_Manager.GetState(JoystickNumber).Buttons.Y == ButtonState.Pressed;
		pressUse = holdUse && Joystick_Manager.GetLastState(JoystickNumber).Buttons.Y == ButtonState.Released;
		pressFlashlight = Input.GetButtonDown(key_Flashlight);
		holdAltPurpose = Joystick_Manager.GetState(JoystickNumber).Buttons.LeftShoulder == ButtonState.Pressed;
		// Alternate-purpose release and press are both edge-detected against the last
		// left-shoulder state.
		releaseAltPurpose = !holdAltPurpose && Joystick_Manager.GetLastState(JoystickNumber).Buttons.LeftShoulder == ButtonState.Pressed;
		pressAltPurpose = holdAltPurpose && Joystick_Manager.GetLastState(JoystickNumber).Buttons.LeftShoulder == ButtonState.Released;
		holdPickup = Joystick_Manager.GetState(JoystickNumber).Buttons.X == ButtonState.Pressed;
		if (holdPickup)
		{
			if (Joystick_Manager.GetLastState(JoystickNumber).Buttons.X == ButtonState.Released)
			{
				myFrame_HoldPickup = Game_Manager.timeInSceneReal;
			}
		}
		holdHeadshot = Joystick_Manager.GetState(JoystickNumber).Buttons.RightStick == ButtonState.Pressed;
		pressAutoWalk = Input.GetButtonDown(key_Autowalk);
		holdAutoWalk = Input.GetButton(key_Autowalk);
		holdSprint = Joystick_Manager.GetState(JoystickNumber).Buttons.LeftStick == ButtonState.Pressed;
		pressRagdoll = Joystick_Manager.GetState(JoystickNumber).DPad.Right == ButtonState.Pressed && Joystick_Manager.GetLastState(JoystickNumber).DPad.Right == ButtonState.Released;
		pressProfile_Inventory = Input.GetButtonDown(key_Menu_Inventory);

		holdSquadOrders = Joystick_Manager.GetState(JoystickNumber).Buttons.Back == ButtonState.Pressed;
		if (holdSquadOrders)
        {
            if (Joystick_Manager.GetLastState(JoystickNumber).Buttons.Back == ButtonState.Released)
            {
				myFrame_HoldSquad = Game_Manager.timeInSceneReal;
            }
        }

		// Letting go of Back before holdButtonMax counts as a tap and requests a squadmate swap; a
		// longer hold is for giving squad orders.
		if (!holdSquadOrders && PriteVan.RealTimerFrameNotReached(myFrame_HoldSquad, holdButtonMax))
        {
			pressSwapSquadmate = true;
			myFrame_HoldSquad = -1;
        }

		pressDrop = Joystick_Manager.GetState(JoystickNumber).DPad.Up == ButtonState.Pressed && Joystick_Manager.GetLastState(JoystickNumber).DPad.Up == ButtonState.Released;
		// The timestamp is cleared only when swap was not held last frame, then set on the first
		// held frame, so it marks the start of the current hold. RunControls_CharacterOnly swaps
		// weapons on release, and RunControls_Others opens the inventory after a 35-unit hold.
		if (!holdSwap)
		{
			myFrame_HoldSwap = -1;
		}
		holdSwap = Joystick_Manager.GetState(JoystickNumber).Buttons.B == ButtonState.Pressed;
		if (holdSwap && myFrame_HoldSwap == -1)
		{
			myFrame_HoldSwap = Game_Manager.timeInSceneReal;
		}

		holdThrow = Joystick_Manager.GetState(JoystickNumber).Buttons.LeftShoulder == ButtonState.Pressed;
		pressGrenade = Joystick_Manager.GetState(JoystickNumber).DPad.Down == ButtonState.Pressed && Joystick_Manager.GetLastState(JoystickNumber).DPad.Down == ButtonState.Released;
	}
	/// <summary>
	/// Keyboard mapping shares keys: throw uses the pickup key, and headshot and alternate purpose
	/// use the heavy key. holdGrenade is forced false at the end.
	/// </summary>
	private void DetectKeys_Buttons_Keyboard()
	{
		pressJump = Input.GetKeyDown(UI_Options.key_Dodge);
		holdJump = Input.GetKey(UI_Options.key_Dodge);
		if (pressJump)
		{
			myFrame_HoldJump = Game_Manager.timeInSceneScaled;
		}
		pressUse = Input.GetKeyDown(UI_Options.key_Use);
		holdUse = Input.GetKey(UI_Options.key_Use);
		pressFlashlight = Input.GetKeyDown(UI_Options.key_Flashlight);
		
		// Evaluated before holdAltPurpose is refreshed, so it is true on the frame the key goes
		// up.
		releaseAltPurpose = holdAltPurpose && !Input.GetKey(UI_Options.key_Heavy);
		pressAltPurpose = Input.GetKeyDown(UI_Options.key_Heavy);
		holdAltPurpose = Input.GetKey(UI_Options.key_Heavy);
		holdPickup = Input.GetKey(UI_Options.key_Pickup);
		if (Input.GetKeyDown(UI_Options.key_Pickup))
		{
			myFrame_HoldPickup = Game_Manager.timeInSceneReal;
		}
		holdHeadshot = Input.GetKey(UI_Options.key_Heavy);
		pressAutoWalk = Input.GetKeyDown(UI_Options.key_Autowalk);
		holdAutoWalk = Input.GetKey(UI_Options.key_Autowalk);
		pressRagdoll = Input.GetKeyDown(KeyCode.K);
		pressProfile_Inventory = Input.GetKeyDown(UI_Options.key_Menu_Inventory);

		holdSquadOrders = Input.GetKey(UI_Options.key_Squad);
		if (Input.GetKeyDown(UI_Options.key_Squad))
		{
			myFrame_HoldSquad = Game_Manager.timeInSceneReal;
		}
		if (!holdSquadOrders && PriteVan.RealTimerFrameNotReached(myFrame_HoldSquad, holdButtonMax))
		{
			pressSwapSquadmate = true;
			myFrame_HoldSquad = -1;
		}

		pressDrop = Input.GetKeyDown(UI_Options.key_Drop);
		if (!holdSwap)
		{
			myFrame_HoldSwap = -1;
		}
		holdSwap = Input.GetKey(UI_Options.key_Swap);
		if (holdSwap && myFrame_HoldSwap == -1)
		{
			myFrame_HoldSwap = Game_Manager.timeInSceneReal;
		}
		holdThrow = Input.GetKey(UI_Options.key_Pickup);
		pressGrenade = Input.GetKeyDown(UI_Options.key_Grenade);

		holdGrenade = false;
	}

	private void ReleaseHeavyAttack()
    {
		holdHeavy = false;
    }
	#endregion

	#region UnlockKeys
	private void UnlockKeys()
	{
        lockRight = lockRight && holdRight;
        lockLeft = lockLeft && holdLeft;
        lockUp = lockUp && holdUp;
        lockDown = lockDown && holdDown;
        lockAttack[0] = lockAttack[0] && !holdAttack[0];
        lockAttack[1] = lockAttack[1] && !holdAttack[1];
        lockAttack[2] = lockAttack[2] && !holdAttack[2];
    }
	#endregion
	#endregion

	#region Multiplayer
	/// <summary>
	/// Moves a non-leader player next to the leader, who is ClaimedControllers[0], when both checks
	/// pass. It prefers the nearest spawn-enabled entrance that can reach the leader's node and
	/// lies within 15 units. Otherwise it teleports to a spawn location from Spawn_Manager and
	/// plays a respawn effect there.
	/// </summary>
	private void CheckMultiplayer_ReturnToSquadLeader()
	{
		if (PlayerNumber == 0 || !Check_CanReturnToSquadLeader(myCombatant, ClaimedControllers[0].myCombatant))
		{
			return;
		}
		Path_Node botNode = ClaimedControllers[0].myCombatant.myClosestNode;
		if (botNode && botNode.myLinkedEntrances_CanReachMe.Count > 0)
		{
			List<Entrance_Base> all = new List<Entrance_Base>(botNode.myLinkedEntrances_CanReachMe);
			// Sorts candidate entrances by ascending squared distance to the leader, so the loop
			// tries the nearest first.
			all.Sort(delegate (Entrance_Base a, Entrance_Base b)
			{
				float bot = (ClaimedControllers[0].myCombatant.Position - a.Position).sqrMagnitude;
				return bot.CompareTo((ClaimedControllers[0].myCombatant.Position - b.Position).sqrMagnitude);
			});
			for (int i = 0; i < all.Count; i++)
			{
				if (!all[i].disableSpawn && PriteVan.CheckInRange(ClaimedControllers[0].myCombatant.Position, all[i].Position, 15))
				{
					all[i].GiveCharacterToMe(myCombatant);
					return;
				}
			}
		}
		Vector3 spawnLoc = Spawn_Manager.ReturnSpawnLocation(ClaimedControllers[0].myCombatant.Position);
		// If Spawn_Manager returns the leader's own position, the spawn is raised 4 units so the
		// two do not overlap.
		if (spawnLoc == ClaimedControllers[0].myCombatant.Position)
		{
			spawnLoc += Vector3.up * 4;
		}
		myCombatant.TeleportTo(spawnLoc, myCombatant.myTransform.forward, ClaimedControllers[0].myCombatant.myRoom);
		GameObject.Instantiate(Resources.Load("Effects/Effect_Respawn"), spawnLoc, Quaternion.LookRotation(Vector3.up), myCombatant.myRoom.allDebris);
	}

	/// <summary>
	/// Requires the teammate to be off-screen, the leader to exist and be on-screen, and the room
	/// to allow teleports. The teammate must also be in Base state on the floor, with no repository
	/// or path lock. The camera must sit within 1 unit of its final position.
	/// </summary>
	public static bool Check_CanReturnToSquadLeader(Combatant_Base inTeammate, Combatant_Base inLeader)
    {
		if (inTeammate.seenByCamera || !inLeader || !inLeader.seenByCamera || inTeammate.myRoom.NoTeammateTeleport)
        {
			return false;
		}
		if (inTeammate.myState != StateList.Base || !inTeammate.amTouchingFloor || inTeammate.currentRepository || inTeammate.pathLock != Pathfind_Main.PathLock.None)
        {
			return false;
		}
		if (!PriteVan.CheckInRange(Cam_Main.gameCam.myTransform.position, Cam_Main.gameCam.GetFinalPosition(), 1))
		{
			return false;
		}
		return true;
	}
	#endregion

	#region RunControls
	#region MouseAim
	/// <summary>
	/// The camera turns the screen aim into a world point and surface normal. When the controller
	/// is locked, the aim is replaced: 5 units ahead along the velocity if the combatant is
	/// following waypoints, otherwise the previous intended aim.
	/// </summary>
	protected void RunControls_MouseAim()
	{
		Cam_Main.gameCam.UpdateTargetReticlePoint(myCombatant.myPosition, ReturnAimPosition(), out reticlePoint, out reticleNormal);
		SetTargetVisible();
		if (AmLocked())
		{
			if (myCombatant.myWaypoints.Count > 0)
			{
				reticlePoint = myCombatant.aim_Final = myCombatant.myTransform.position + myCombatant.myRigidbody.velocity.normalized * 5;
			}
			else
			{
				reticlePoint = myCombatant.aim_Intended;
			}
		}
		myCombatant.aim_Intended = reticlePoint;
		// Headshot aim requires the headshot key to differ from heavy or the main weapon to be
		// ranged. On keyboard both are "Heavy", so a melee heavy attack does not trigger headshot
		// aim.
		Target_Main.SetCharacterAim(this, myTargetReticle, reticlePoint, reticleNormal, holdHeadshot && (key_Headshot != key_Heavy || myCombatant.ReturnUsedWeapon(0).AmRanged));
		myTargetReticle.UseSquadOrdersBase(holdSquadOrders && (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Cover));
	}
	public override void ResetIntendedAim()
	{
		RunControls_MouseAim();
	}
	/// <summary>
	/// The reticle shows only when the combatant is not killed or locked, no repository disables it
	/// and no interactive is in use.
	/// </summary>
	private void SetTargetVisible()
	{
		myTargetReticle.ToggleTargetVisible(!myOwner.HaveRunKillMe && !AmLocked() && (!myCombatant.currentRepository || !myCombatant.currentRepository.DisableAimReticle()) && !myCombatant.myType_Character.currentInteractive);
	}
	#endregion

	#region ButtonMethods
	public override bool StillHoldingTrigger(int inHand)
	{
		return holdAttack[inHand];
	}
	#endregion
	#region TypeCheckers
	public override bool AmType_Player()
	{
		return true;
	}

	public override bool AmType_Complex()
	{
		return true;
	}

	public override bool AmType_ComplexPlayerSquad()
	{
		return true;
	}

	public override bool AttemptingAlternateInteract()
	{
		return holdAltPurpose;
	}

	#endregion
	#endregion

	#region Movement
	/// <summary>
	/// A fresh direction press snaps the movement basis to the camera. Otherwise it drifts at most
	/// 0.05 per tick, so a held direction does not jump when the camera turns.
	/// </summary>
	protected void RunControls_FloorPlaneAxis()
	{
		if (pressRight || pressLeft || pressUp || pressDown)
		{
			UpdateControlDirections();
		}
		else
		{
			UpdateControlDirections(0.05f);
		}
	}
	/// <summary>
	/// Manual input cancels waypoint walking only when no path lock and no combat orders are
	/// active.
	/// </summary>
	protected override void RunControls_Movement()
	{
		myCombatant.myControllerDirection = CalculateVelocity();
		if (myCombatant.myWaypoints.Count > 0)
		{
			if (myCombatant.pathLock == Pathfind_Main.PathLock.None && myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Count == 0)
			{
				if (holdLeft || holdRight || holdUp || holdDown)
				{
					myCombatant.ResetWaypoints();
				}
			}
		}
	}
	/// <summary>
	/// Autowalk heads for the aim point: the offset is shortened by 1 and divided by 3. Four units
	/// away gives 1, 2.5 gives 0.5, and within 1 unit gives zero. Manual input sums the scaled
	/// forward and right axes, and the result is clamped to length 1, so a diagonal of (1, 1) is
	/// cut to 1.
	/// </summary>
	protected override Vector3 CalculateVelocity()
	{
		targetVelocity = Vector3.zero;
		if (toggleAutoWalk)
		{
			targetVelocity = Vector3.MoveTowards(myCombatant.aim_Intended - myCombatant.myTransform.position, Vector3.zero, 1) / 3;
		}
		else
		{
			if ((holdUp && !lockUp) || holdDown && !lockDown)
			{
				targetVelocity += myRelativeForward * moveGradient_Up;
			}
			if ((holdRight && !lockRight) || (holdLeft && !lockLeft))
			{
				targetVelocity += myRelativeRight * moveGradient_Right;
			}
		}
		return Vector3.ClampMagnitude(targetVelocity, 1);
	}
	#region TrueDownCalc
	/// <summary>
	/// Skipped when there is no owner, since the joystick basis reads the owner's position.
	/// </summary>
	public void ForceUpdateControlDirections()
	{
		if (myOwner)
		{
			UpdateControlDirections();
		}
	}
	private void UpdateControlDirections()
	{
		myRelativeForward = calcDir_Forward();
		myRelativeRight = calcDir_Right();
	}
	private void UpdateControlDirections(float inChange)
	{
		myRelativeForward = Vector3.MoveTowards(myRelativeForward, calcDir_Forward(), inChange);
		myRelativeRight = Vector3.MoveTowards(myRelativeRight, calcDir_Right(), inChange);
	}
	/// <summary>
	/// Keyboard movement uses the camera's floor-plane axes.
	/// </summary>
	private Vector3 CalculateCameraRelativeForward_Keyboard()
	{
		return Cam_Main.gameCam.myFloorPlaneForward;
	}
	private Vector3 CalculateCameraRelativeRight_Keyboard()
	{
		return Cam_Main.gameCam.myFloorPlaneRight;
	}
	/// <summary>
	/// Joystick forward is the flattened direction from camera to owner; right is the camera's own
	/// right vector.
	/// </summary>
	private Vector3 CalculateCameraRelativeForward_Joystick()
	{
		Vector3 dir = myOwner.Position - Cam_Main.gameCam.myTransform.position;
		dir.y = 0;
		return dir.normalized;
	}
	private Vector3 CalculateCameraRelativeRight_Joystick()
	{
		return Cam_Main.gameCam.myTransform.right;
	}
	#endregion
	#endregion
	#region Attack
	/// <summary>
	/// Pressing a direction clears a locked melee combo. A melee charge begins when the main attack
	/// is held in Base state with charging allowed and no charge already running.
	/// </summary>
	protected override void RunControls_Attacks()
	{
		if (ReturnAbortAttack())
		{
			return;
		}
		if (pressUp || pressDown || pressLeft || pressRight)
		{
			Combat_Manager.ClearMeleeComboLock(myCombatant);
		}

		if (myOwner.myState == StateList.Base && holdAttack[0] && myCombatant.can_ChargeUpAttack
				&& myCombatant.AmMeleeOrUnarmed && myCombatant.myFrame_ChargingUp == -1 && Combat_Manager.ReturnInGeneralAttackAllowableState(myCombatant))
		{
			myCombatant.myFrame_ChargingUp = Game_Manager.timeInSceneScaled;
		}
		if (!lockAttack[0])
		{
			// Melee fires on release when charging is possible outside melee, on press when it is
			// not or while already in melee, or when a charge has run 1.5 × ChargeUpMaxTime. It
			// then uses a plain attack if sprinting, restrained, mid-melee, dodging or emoting,
			// and a charged attack otherwise.
			if (myCombatant.AmMeleeOrUnarmed && ((myCombatant.can_ChargeUpAttack && myCombatant.myState != StateList.Melee && releaseAttack[0]) || (!myCombatant.can_ChargeUpAttack || myCombatant.myState == StateList.Melee) && pressAttack[0] || PriteVan.ScaledTimerFrameReached(myCombatant.myFrame_ChargingUp, ChargeUpMaxTime * 1.5f))
				&& Combat_Manager.ReturnInMeleeAllowableState(myCombatant))
			{
				if (myCombatant.amSprinting || !myCombatant.can_ChargeUpAttack || !myCombatant.ReturnHandsUnrestrained() || myCombatant.myState == StateList.Melee || myCombatant.InLesserDodge(false) || myCombatant.myState == StateList.Emote)
				{
					Combat_Manager.EngageAttack(myCombatant, 0, holdHeavy);
					ReleaseHeavyAttack();
				}
				else
				{
					Combat_Manager.EngageAttack_ChargeUp(myCombatant, 0, holdHeavy, myCombatant.ReturnChargeAttackInt());
					myCombatant.myFrame_ChargingUp = -1;
					ReleaseHeavyAttack();
				}
			}
			else if (pressAttack[0] || holdAttack[0])
			{
				if (myCombatant.ReturnUsedWeapon(0).AmRanged)
				{
					if (ReturnFirearmAttackButtonTrue(0) && Combat_Manager.ReturnInShootAllowableState(myOwner))
					{
						Combat_Manager.EngageAttack(myCombatant, 0, holdHeavy);
					}
				}
				else if (PriteVan.ScaledTimerFrameReached(myCombatant.myFrame_ChargingUp, 10))
				{
					Combat_Manager.EngageChargeUp(myCombatant, myCombatant.aim_Intended - myCombatant.myTransform.position);
				}
			}
			else if (!myCombatant.AmMeleeOrUnarmed && myCombatant.amAiming && releaseAttack[0])
			{
				myCombatant.ReturnHeld_Item(0).amRanged.CheckEndAutofire();
            }
        }

		// The off-hand button fires only ranged weapons through ReturnFirearmAttackButtonTrue;
		// slot 2 passes alternate purpose as its heavy flag.
		if (!lockAttack[1] && ReturnFirearmAttackButtonTrue(1))
		{
			Combat_Manager.EngageAttack(myCombatant, 1, false);
		}
		if (pressAttack[2] && !lockAttack[2])
		{
			Combat_Manager.EngageAttack(myCombatant, 2, holdAltPurpose);
		}
		// Slot 3 is the grenade: it fires on press, or on a release before holdButtonMax after the
		// hold timestamp.
		if (pressGrenade || !holdGrenade && PriteVan.RealTimerFrameNotReached(myFrame_HoldGrenade, holdButtonMax))
		{
			Combat_Manager.EngageAttack(myCombatant, 3, false);
		}
		if (myFrame_HoldGrenade > -1 && !holdGrenade)
		{
			myFrame_HoldGrenade = -1;
		}
    }
	private bool ReturnAbortAttack()
    {
		// holdUse aborts only while walking waypoints; the other held buttons abort on their own.
		return holdPickup || holdGrenade || holdSquadOrders || holdUse && myCombatant.myWaypoints.Count > 0;
    }
	private bool ReturnFirearmAttackButtonTrue(int inHand)
	{
		// True on any press, or on held frames for an automatic ranged weapon in that hand.
		return pressAttack[inHand] || holdAttack[inHand] && myCombatant.ReturnUsedWeapon(inHand).AmRanged && myCombatant.ReturnUsedWeapon(inHand).AmAutomatic;
	}
	/// <summary>
	/// A block counts as perfect within inTimeFrame of the block click; combo breakers also need
	/// the combo-breaker timer within that frame.
	/// </summary>
	public override bool Check_PerfectBlock(float inTimeFrame, bool isComboBreaker)
	{
		return PriteVan.ScaledTimerFrameNotReached(myCombatant.myFrame_BlockClick, inTimeFrame) && (!isComboBreaker || PriteVan.ScaledTimerFrameNotReached(myCombatant.myFrame_ComboBreakerTimer, inTimeFrame));
	}
	public override bool Check_PerfectDodge(float inTimeFrame, bool isComboBreaker)
	{
		return PriteVan.ScaledTimerFrameNotReached(myCombatant.myFrame_DodgeClick, inTimeFrame) && (!isComboBreaker || PriteVan.ScaledTimerFrameNotReached(myCombatant.myFrame_ComboBreakerTimer, inTimeFrame));
	}
	/// <summary>
	/// A thrown item is caught when pickup is held in Base state.
	/// </summary>
	public override bool Check_CatchThrown(Item_Held inItem)
	{
		return holdPickup && myOwner.myState == StateList.Base;
	}
	#endregion

	#region POVCombat
	#region OverrideMovement
	/// <summary>
	/// Dodges follow the current movement input and fall back to the base direction when idle.
	/// </summary>
	public override Vector3 ReturnDodgeDirection()
	{
		if (myOwner.myControllerDirection != Vector3.zero)
		{
			return myOwner.myControllerDirection;
		}
		return base.ReturnDodgeDirection();
	}
	#endregion
	#endregion
	#region OtherToggles
	public override void RunEnabled()
	{
		if (myTargetReticle)
		{
			myTargetReticle.ToggleTargetVisible(!AmLocked());
		}
	}
	/// <summary>
	/// Checks every reference before hiding, since this can run while objects are being torn down.
	/// </summary>
	public override void RunDisabled()
	{
		if (myTargetReticle && myTargetReticle.transform && myTargetReticle.isActiveAndEnabled && myOwner && myOwner.gameObject)
		{
			myTargetReticle.ToggleTargetVisible(false);
		}
	}
	#endregion

	#region Others
	/// <summary>
	/// The ragdoll key toggles ragdoll when not killed, paused or path-locked. Debug builds skip
	/// the attack-state check. A manual ragdoll is marked emotive for 60, which keeps the player
	/// attackable via CanBeAttacked_RagdollCheck.
	/// </summary>
	protected override void RunControls_Others()
	{
		if (pressRagdoll && !myCombatant.HaveRunKillMe && !Game_Manager.ReturnPaused() && myCombatant.pathLock == Pathfind_Main.PathLock.None)
		{
			if (Combat_Manager.ReturnInAttackingAllowableState(myCombatant) || Debug.isDebugBuild)
			{
				if (myCombatant.amRagdoll)
				{
					myCombatant.EndRagdoll();
				}
				else
				{
					if (myCombatant.ApplyRagdoll())
					{
						myCombatant.emotiveRagdoll = true;
						myCombatant.ResetRagdollTime(60);
					}
				}
			}
		}

		// After 40 scaled units without attacking, an empty weapon is reloaded on the pulse; the
		// loop stops at the first hand whose reload starts.
		if (IsPulseTimeDouble() && PriteVan.ScaledTimeSinceFrame(myCombatant.myFrame_LastAnyAttack) > 40)
		{
			for (int i = 0; i <= 1; i++)
			{
				if (!myCombatant.ReturnUsedWeapon(i).LinkedHeld.AmLoaded())
				{
					if (myCombatant.ReloadWeapon(i))
                    {
						break;
                    }
				}
			}
		}

		try
		{
			if (pressJump)
			{
				if ((myCombatant.myState == StateList.Base && myCombatant.calculatedVelocity.sqrMagnitude > 0) || (myCombatant.myState == StateList.Cover && myCombatant.myCoverPoint.myCover.VaultAnim != null))
				{
					if (myCombatant.myState == StateList.Cover)
					{
						myCombatant.BeginVaulting(myCombatant.myCoverPoint);
					}
					else
					{
						myCombatant.AttemptVaulting();
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("ERROR! Tried to SPACE away from cover when I probably had my cover point removed!!\n" + e);
		}
		// Dodging happens on press or after holding 18 scaled units. The timestamp is kept only on
		// the press frame, so the hold is timed from that press.
		if (pressJump || holdJump && PriteVan.ScaledTimerFrameReached(myFrame_HoldJump, 18))
		{
			myCombatant.HandleDodge(!holdAltPurpose);
			if (myFrame_HoldJump != Game_Manager.timeInSceneScaled)
			{
				myFrame_HoldJump = -1;
			}
		}
		// With the kip-up or fall-roll skill, jump adjusts the safe-landing window: an open window
		// is set to 10 in the past, and a closed one is opened for 8 ahead.
		if (pressJump)
		{
			if ((myCombatant.amRagdoll && Stats_Manager.HaveSkill(myCombatant, SkillsList.TimedKipUp)) || (!myCombatant.amRagdoll && !myCombatant.amTouchingFloor && Stats_Manager.HaveSkill(myCombatant, SkillsList.FallRoll)))
			{
				if (myCombatant.myFrame_LandSafelyFromFallUntil > -1)
				{
					myCombatant.myFrame_LandSafelyFromFallUntil = Game_Manager.timeInSceneScaled - 10;
				}
				else
				{
					myCombatant.myFrame_LandSafelyFromFallUntil = Game_Manager.timeInSceneScaled + 8;
				}
			}
		}
		// The inventory menu opens on its key or after swap is held 35 real units. It is skipped
		// during the stage-end screen, and the swap timestamp is reset so releasing does not also
		// swap weapons.
		if (Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.UseInventoryMenu) && (pressProfile_Inventory || PriteVan.RealTimerFrameReached(myFrame_HoldSwap, 35)))
		{
			if (!UI_StageEnd.currentEndScreen)
			{
				myFrame_HoldSwap = -1;
				List<UI_PlayerMenu.MenuData> menuDat = new List<UI_PlayerMenu.MenuData>();
				if (Game_Manager.currentGameMode == GameModes.Playground || Headquarters_Manager.UpgradeUnlocked(Headquarters_Manager.ArenaStageUpgrades.WarchestAccess))
				{
					menuDat.Add(new UI_PlayerMenu.MenuData("", UI_PlayerMenu.MenuTypes.Skills));
				}
				if (Game_Manager.currentGameMode == GameModes.Playground)
				{
					menuDat.Add(new UI_PlayerMenu.MenuData("", UI_PlayerMenu.MenuTypes.Equipped));
				}
				if (Game_Manager.currentGameMode == GameModes.Arena && Headquarters_Manager.UpgradeUnlocked(Headquarters_Manager.ArenaStageUpgrades.WarchestAccess))
				{
					menuDat.Add(new UI_PlayerMenu.MenuData("", UI_PlayerMenu.MenuTypes.Storage));
				}
				if (menuDat.Count > 0)
				{
					if (Game_Manager.currentGameMode == GameModes.Playground)
					{
						UI_PlayerMenu.CreateMenu(Controller_Base.PlayerOne.myData, menuDat);
					}
					else
					{
						UI_PlayerMenu.CreateMenu(!Stage_Manager.currentStage || Stage_Manager.currentStage.AmHub ? Career_Data.ReturnAllCharacters() : Career_Data.ReturnAllCharacters_Squad(), menuDat);
					}
				}
				else
				{
					myOwner.SpeakLine("I haven't got any gear right now.");
				}
			}
		}
		// A sprint starts from a double tap, meaning a direction pressed within dashFlexibility of
		// its own release while unlocked. It is cancelled when no direction, autowalk or waypoint
		// drives movement, and while it continues it awards acrobatics XP on the pulse.
		if (!myCombatant.amSprinting)
		{
			if (!lockSprint && ((pressRight && PriteVan.RealTimerFrameNotReached(myFrame_RightRelease, dashFlexibility)) || (pressLeft && PriteVan.RealTimerFrameNotReached(myFrame_LeftRelease, dashFlexibility)) || (pressUp && PriteVan.RealTimerFrameNotReached(myFrame_UpRelease, dashFlexibility)) || (pressDown && PriteVan.RealTimerFrameNotReached(myFrame_DownRelease, dashFlexibility))))
			{
				myCombatant.BeginSprint();
			}
		}
		else
		{
			if (!holdRight && !holdLeft && !holdUp && !holdDown && !toggleAutoWalk && myOwner.myWaypoints.Count == 0)
			{
				myCombatant.CancelSprint();
			}
			else if (IsPulseTimeDouble())
			{
				Stage_Manager.BroadcastXP(myCombatant, DamageSource.Terrain, Stats_Manager.ReturnSkewedAcroXP(0.6f * Game_Manager.timeScaled, myOwner));
			}
		}

		if (holdSprint)
		{
			myCombatant.BeginSprint();
		}
		// The autowalk key toggles autowalking; holding it 30 real units enables autowalk plus
		// sprint. Any direction input or leaving Base state turns autowalk off.
		if (pressAutoWalk)
		{
			toggleAutoWalk = !toggleAutoWalk;
			myFrame_Autowalk = Game_Manager.timeInSceneReal;
		}
		if (holdAutoWalk && !myCombatant.amSprinting && PriteVan.RealTimerFrameReached(myFrame_Autowalk, 30))
		{
			toggleAutoWalk = true;
			myCombatant.BeginSprint();
			myFrame_Autowalk = -1;
		}
		if (!holdAutoWalk && myFrame_Autowalk > -1)
		{
			myFrame_Autowalk = -1;
		}
		if ((toggleAutoWalk && (holdUp || holdDown || holdRight || holdLeft)) || myCombatant.myState != StateList.Base)
		{
			toggleAutoWalk = false;
		}
	}
	public override void ResetController()
	{
		base.ResetController();
		pressUse = holdUse = false;
	}
	#endregion


	#region SquadOrders
	/// <summary>
	/// While the squad button is held, all squadmates are selected if none are and the roster has
	/// more than one member. Block selects or deselects a squadmate at the aim, attack or the third
	/// button issues an order, and Use swaps. Releasing clears the selection; a tap swaps control.
	/// </summary>
	protected void RunControls_SquadOrders()
	{
		if (holdSquadOrders && myCombatant.myState != StateList.Dead)
        {
			if (squadmatesSelected.Count == 0 && myCombatant.myData.mySquad.myRoster.Count > 1)
			{
				SelectSquadmates(myCombatant.myData.mySquad.ReturnSquadmateSprites(myCombatant, true));
			}
			if (pressAttack[1])
            {
				SelectOrDeselectTarget(myCombatant.aim_Intended);
            }
			else if (pressAttack[0] || pressAttack[2])
            {
				FindTargetAndIssueOrder(myCombatant.aim_Intended);
            }
			else if (pressUse)
            {
				SwapControllersWithSquadmate(false);
            }
        }
		else if (squadmatesSelected.Count > 0)
        {
			SelectSquadmates(new List<Combatant_Base>());
        }

		if (pressSwapSquadmate)
        {
			SwapControllersWithSquadmate(false);
        }
	}

    #region Squadmate Selection
    public void SelectSquadmate(Combatant_Base inChar)
	{
		Target_Selector.CreateOrSetSelector(inChar, Color.cyan * 1.2f, 1, 1.25f);
		squadmatesSelected.Add(inChar);
		SubClass.SquadmateUI.AdjustSelected(inChar, true);
	}

	public void DeselectSquadmate(Combatant_Base inChar)
    {
		if (inChar.mySelectionRing)
        {
			Target_Selector.Deselect(inChar);
		}
		squadmatesSelected.Remove(inChar);
		SubClass.SquadmateUI.AdjustSelected(inChar, false);
	}

	/// <summary>
	/// Entries kept in the new set, or null, are dropped without visuals, then every member of the
	/// new set is selected again, so the rings and UI are refreshed.
	/// </summary>
	public void SelectSquadmates(List<Combatant_Base> inSelectedChars)
	{
        while (squadmatesSelected.Count > 0)
        {
			if (squadmatesSelected[0] != null && !inSelectedChars.Contains(squadmatesSelected[0]))
            {
				DeselectSquadmate(squadmatesSelected[0]);
            }
			else
            {
				squadmatesSelected.RemoveAt(0);
            }
		}
		for (int i = 0; i < inSelectedChars.Count; i++)
        {
			SelectSquadmate(inSelectedChars[i]);
        }
	}

	/// <summary>
	/// Each DeselectSquadmate removes index 0, so the loop ends when the list is empty.
	/// </summary>
	public void DeselectAllSquadmates()
    {
        while (squadmatesSelected.Count > 0)
        {
			DeselectSquadmate(squadmatesSelected[0]);
        }
    }
    #endregion
    #region Targeting
    /// <summary>
    /// With alternate purpose held the character's membership is toggled; otherwise it replaces the
    /// whole selection.
    /// </summary>
    public void SelectSquadmate_SelectOrToggle(Combatant_Base inChar, bool checkHoldingSquadOrdersKey)
	{
        if (checkHoldingSquadOrdersKey && !holdSquadOrders)
        {
			return;
        }
        if (!holdAltPurpose)
        {
			// This replaces this controller's selection with the single character.
			SelectSquadmates(new List<Combatant_Base>() { inChar });
        }
		else
        {
            if (squadmatesSelected.Contains(inChar))
            {
				DeselectSquadmate(inChar);
            }
            else
            {
				SelectSquadmate(inChar);
            }
        }
	}

	/// <summary>
	/// Picks the closest squadmate within 6 of the point. With heavy held it adds or removes that
	/// squadmate, but never removes the last one; otherwise it selects only that one.
	/// </summary>
	public void SelectOrDeselectTarget(Vector3 inLocation)
    {
		Target_Object bob = Combat_Manager.ReturnClosestTarget(myCombatant, inLocation, 6, Combat_Manager.TargetType.Friend, null, myCombatant.myData.mySquad.ReturnSquadmateSprites(myCombatant, true).ToArray());
		if (bob)
        {
            if (holdHeavy)
            {
				List<Combatant_Base> list = new List<Combatant_Base>(squadmatesSelected);
                if (!squadmatesSelected.Contains(bob.myType_Combatant))
                {
					list.Add(bob.myType_Combatant);
                }
                else if (squadmatesSelected.Count > 1)
                {
					list.Remove(bob.myType_Combatant);
				}
				SelectSquadmates(list);
			}
            else
            {
				SelectSquadmates(new List<Combatant_Base>() { bob.myType_Combatant });
			}
        }
    }

	/// <summary>
	/// Looks for candidate targets near the point (a combatant within about 2, and an interactive,
	/// a pickup or an unoccupied cover point within 1), sorts them by distance, and builds the
	/// order around the nearest. The third button alone, without the main attack, sets a Defend
	/// context that replaces the point.
	/// </summary>
	public void FindTargetAndIssueOrder(Vector3 inLocation)
    {
		if (squadmatesSelected.Count == 0)
        {
			return;
        }
		List<Combatant_Base> allSelected = new List<Combatant_Base>(squadmatesSelected);
		List<Combatant_Base> sendToLocations = new List<Combatant_Base>(squadmatesSelected);
		bool doSpecialAttackLogic = pressAttack[0] || pressAttack[2];

		Target_Object targetCombatant = !doSpecialAttackLogic ? null : Combat_Manager.ReturnClosestTarget(myCombatant, inLocation, 2.000001f, Combat_Manager.TargetType.AnyIncludingMe, Combat_Manager.CheckVsParameter_PlayerSquadOrderTarget);
		Interactive_Main targetInteract = !doSpecialAttackLogic ? null : myCombatant.myRoom.ReturnClosestInteractive(inLocation, 1);
		Item_Held targetItem = !doSpecialAttackLogic ? null : myCombatant.myRoom.ReturnClosestPickup(inLocation, myCombatant, 1, WeaponCategories.None);
        Cover_Point targetCover = !doSpecialAttackLogic ? null : Cover_Main.ReturnClosestValidCoverPoint(null, myCombatant.myRoom, null, 1, inLocation);
		List<World_Object> validTargets = new List<World_Object>();
		if (targetCombatant)
		{
			validTargets.Add(targetCombatant);
		}
		if (targetInteract)
		{
			validTargets.Add(targetInteract);
		}
        if (targetItem)
        {
			validTargets.Add(targetItem);
        }
		if (targetCover && !targetCover.ReturnAmOccupied())
        {
			validTargets.Add(targetCover);
        }
		Combat_Manager.checkPoint = inLocation;
		validTargets.Sort(Combat_Manager.DistanceSort);


		Vector3 fullTargetLoc = inLocation;
		bool replacePoint = pressAttack[2] && !pressAttack[0];
		Orders_Manager.OrderContext fullContext = replacePoint ? Orders_Manager.OrderContext.Defend : Orders_Manager.OrderContext.None;

		// A hostile combatant gives Kill, a friendly one gives Follow. With several selected, the
		// followed squadmate is removed from the group; with one selected targeting itself, it
		// falls back to a plain move.
		if (validTargets.Count > 0 && validTargets[0] == targetCombatant)
        {
			fullContext = Combat_Manager.FactionIsAttackable(myCombatant, targetCombatant) ? Orders_Manager.OrderContext.Kill : Orders_Manager.OrderContext.Follow;
			if (fullContext == Orders_Manager.OrderContext.Follow && targetCombatant.myType_Combatant)
            {
				if (allSelected.Count > 1)
				{
					sendToLocations.Remove(targetCombatant.myType_Combatant);
					allSelected.Remove(targetCombatant.myType_Combatant);
				}
				else if (allSelected[0] == targetCombatant)
                {
					fullContext = Orders_Manager.OrderContext.None;
					validTargets.RemoveAt(0);
				}
			}
		}
		// Only squadmates that can highlight the interactive are sent. If none can, the next
		// candidate is used.
		if (validTargets.Count > 0 && validTargets[0] == targetInteract)
        {
			sendToLocations.RemoveAll(o => !targetInteract.ReturnAmHighlightable(o));
			if (sendToLocations.Count == 0)
            {
				validTargets.RemoveAt(0);
            }
			else
            {
				fullContext = Orders_Manager.OrderContext.Interact;
				replacePoint = false;
				fullTargetLoc = (validTargets[0] as Interactive_Main).ReturnInteractPoint();
			}
		}
		if (validTargets.Count > 0 && validTargets[0] == targetItem)
        {
			fullContext = Orders_Manager.OrderContext.Pickup;
			replacePoint = false;
			fullTargetLoc = validTargets[0].Position;
		}
		if (validTargets.Count > 0 && validTargets[0] == targetCover)
        {
			fullContext = Orders_Manager.OrderContext.Cover;
			fullTargetLoc = validTargets[0].Position;
		}
		World_Object targetObject = validTargets.Count > 0 ? validTargets[0] : null;

		Orders_Manager.OrderTypes type = targetObject ? Orders_Manager.OrderTypes.Target : Orders_Manager.OrderTypes.Move;
        // For a non-combatant target, one squadmate is sent to it: the nearest that can reach it
        // without a door, else the nearest. The rest get a Move/Defend order to the location.
        if (!targetCombatant && targetObject && sendToLocations.Count > 0)
        {
			Combat_Manager.checkPoint = targetObject.myTransform.position;
			sendToLocations.Sort(Combat_Manager.DistanceSort);
			Combatant_Base chosen = sendToLocations.Find(o => Pathfind_Main.ConfirmNodeReachableWithoutDoor(o.myClosestNode, targetObject.myClosestNode));
            if (chosen == null)
            {
				chosen = sendToLocations[0];
            }
			allSelected.Remove(chosen);
			Orders_Manager.IssueOrder(allSelected, !holdHeavy, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Defend, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, fullTargetLoc, Vector3.zero, null, myCombatant.myRoom, false, false);
            allSelected = new List<Combatant_Base>() { chosen };
		}

        if (validTargets.Count == 0)
        {
			fullTargetLoc = inLocation;
		}


		// A successful order pings the map and plays an acknowledgement; the squad sound plays
		// either way.
		if (Orders_Manager.IssueOrder(allSelected, !holdHeavy, type, fullContext, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, fullTargetLoc, Vector3.zero, targetObject, myCombatant.myRoom, replacePoint, replacePoint))
        {
			Orders_Manager.PingMap(fullContext, fullTargetLoc, targetObject);
			if (allSelected[0])
			{ allSelected[0].PlayVoice(VoiceTypes.Affirmative, 0.3f); }
		}
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Squad1);
	}
    #endregion
	/// <summary>
	/// Runs at most once per timeReal value. Without overrideChecks it refuses while locked or
	/// inside an entrance. The squad list is rotated so the current combatant is last, and the
	/// search starts after it and wraps: [A,B,C,D] with B current becomes [C,D,A,B]. An existing
	/// selection limits the candidates.
	/// </summary>
	public override bool SwapControllersWithSquadmate(bool overrideChecks)
    {
		if (myFrame_LastSwapped == Game_Manager.timeReal)
        {
			return false;
		}
        if (!overrideChecks)
        {
			if (AmLocked() || myCombatant.currentEntrance)
            {
				return false;
            }
        }
		myFrame_LastSwapped = Game_Manager.timeReal;

		pressUse = false;
		pressSwapSquadmate = false;
		allSquad.Clear();
		allSquad.AddRange(myCombatant.myData.mySquad.ReturnSquadmateSprites(null, false));
        if (allSquad.Count > 1 && allSquad.Contains(myCombatant))
        {
            while (allSquad[allSquad.Count-1] != myCombatant)
            {
                allSquad.Add(allSquad[0]);
				allSquad.RemoveAt(0);
			}
        }
        if (squadmatesSelected.Count > 0)
        {
			allSquad.RemoveAll(o => !squadmatesSelected.Contains(o));
        }
		DeselectAllSquadmates();
        for (int i = 0; i < allSquad.Count; i++)
        {
            if (overrideChecks || !allSquad[i].myController.AmLocked())
            {
                if (CanBePlayerControlled(allSquad[i]))
                {
					SwapControllersWithSquadmate(allSquad[i]);
					return true;
				}
			}
		}
		return false;
    }
	/// <summary>
	/// A candidate must be alive and NPC-controlled, and either both it and the current combatant
	/// are core career characters, or it shares the current combatant's unique ID.
	/// </summary>
	public bool CanBePlayerControlled(Combatant_Base inDude)
    {
		return !inDude.AmDead() && inDude.myController.AmType_NPC()
				&& ((Game_Manager.currentCareer.chars_Core.Contains(inDude.myData) && Game_Manager.currentCareer.chars_Core.Contains(myCombatant.myData))
					|| inDude.myData.myUniqueID.Equals(myCombatant.myData.myUniqueID));
	}
	/// <summary>
	/// Moves this controller onto the squadmate; myCombatant refers to the new body after
	/// AssignController, so the old one is kept in previous. The old body gets a reload one-shot
	/// and follows if no enemies are in its room, and squad leadership passes to the new body. For
	/// a same-ID clone the serial number moves to the new body.
	/// </summary>
	public void SwapControllersWithSquadmate(Combatant_Base inSquadmate)
	{
		SelectSquadmates(new List<Combatant_Base>());
		foundSelectable.Clear();
		DeselectAllNotIncluded(foundSelectable);
		UI_Game.UnLinkCharacter(myCombatant);
		UI_Game.RemoveSquadmate(inSquadmate);
		myCombatant.CancelFlash();
		Combatant_Base previous = myCombatant;
		inSquadmate.AssignController(myCombatant.myController, true);
		UI_Game.ApplySquadmates();
		Controller_NPC.AttemptAddOneShot(previous.myController, AI_OneShots.OS_Reload);
		myCombatant.FlashColor(Color.green, 8, 2);
		Cam_Main.CancelZoom();
		if (!previous.HaveEnemiesInRoom())
		{
			Orders_Manager.IssueOrder(previous, false, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, myCombatant.myPosition, Vector3.zero, myCombatant, myCombatant.myRoom, false, false);
		}
		myCombatant.myOrders[Orders_Manager.OrderUrgency.Combat].Clear();
		if (Squad_Main.ReturnAmLeader(previous.myData))
		{
			previous.myData.mySquad.MakeLeader(myCombatant.myData);
		}
		myCombatant.AttemptEndEmote(true);

        if (myCombatant.myData.myUniqueID == previous.myData.myUniqueID
                && myCombatant.ReturnSerialNumberEmpty())
        {
			string swap = previous.ReturnSerialNumber();
			previous.RemoveSerialNumber();
			myCombatant.SetSerialNumber(swap);
			Arena_Manager.Clone_Swap(previous, myCombatant);
        }
	}

	/// <summary>
	/// In Arena mode, crossing into another room kills all clones and nothing else happens.
	/// Otherwise each non-player squadmate is regenerated (or chatters if that fails), ordered to
	/// follow and pathed to the door, and given a spawn point past it when one is free.
	/// </summary>
	public static void PlayerEntersDoor(Combatant_Base inDude, Entrance_Base inEntrance)
	{
		if (Game_Manager.currentGameMode == GameModes.Arena)
		{
			if (inEntrance.myLinkedEntrance && inEntrance.myLinkedEntrance.myRoom != inEntrance.myRoom)
			{
				Arena_Manager.Clone_KillAll();
			}
			return;
		}
		List<Combatant_Base> all = inDude.myData.mySquad.ReturnSquadmateSprites(inDude, false);
		for (int i = 0; i < all.Count; i++)
		{
			if (!all[i].amPlayer)
			{
				if (!all[i].RegenerateMe(0, true))
				{
					all[i].SpeakChatter(ChatterTypes.Waiting, 1f);
				}
				Orders_Manager.IssueOrder(all[i], true, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, inDude.myTransform.position, Vector3.zero, inDude, inDude.myRoom, true, true);
				Pathfind_Main.CreatePathMission(all[i], inEntrance.ReturnEnterPathPoint(all[i].Position), Pathfind_Main.PathPurpose.DoorSeek, Pathfind_Main.PathLock.None);
				if (inEntrance.EnterPoint && inEntrance.ReturnSpawnPointsAvailable())
				{
					all[i].myWaypoints.Add(new Pathfind_Main.WaypointData(inEntrance.ReturnEmptySpawnPoint(all[i]).position, true));
				}
			}
		}
	}

	/// <summary>
	/// Squadmates elsewhere that are alive or incapacitated, still parented and not already using
	/// this entrance are reset to Base and handed to the entrance, then ordered to follow.
	/// </summary>
	public static void PlayerPassesThroughDoor(Combatant_Base inDude, Entrance_Base inEntrance)
	{
		Joystick_Manager.PlayerSquad_AddWaitingPlayers(inDude);
		List<Combatant_Base> all = inDude.myData.mySquad.ReturnSquadmateSprites(inDude, false);
		for (int i = 0; i < all.Count; i++)
		{
			if (inEntrance.myRoom != all[i].myRoom && all[i].myTransform.parent != null)
			{
				if (!all[i].AmDead() || all[i].amIncapacitated)
				{
					if (all[i].currentEntrance != inEntrance)
					{
						all[i].RegenerateMe(0, true);
						AI_TargetClaimer.UnclaimMyTarget(all[i].myController);
						all[i].CancelSynch();
						all[i].CancelSnap();
						all[i].SetState(StateList.Base);
						inEntrance.GiveCharacterToMe(all[i]);
						Orders_Manager.IssueOrder(all[i], true, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, inDude.myTransform.position, Vector3.zero, inDude, inDude.myRoom, true, true);
					}
				}
			}
		}
	}

	#region Selectable
	/// <summary>
	/// Tries interactions in priority order: takedown target, ally revive, useable object, vehicle
	/// exit, then items. Each checks whether Interact is already in foundSelectable, so the first
	/// match this frame wins.
	/// </summary>
	protected void RunControls_PlayerInteractiveSelection(Combatant_Character myCharacter)
	{
		if (!myCharacter)
		{
			return;
		}
		if (myCombatant.CanDoExecute() && !foundSelectable.Contains(SelectionTypes.Interact))
		{
			targetEnemy = Combat_Manager.ReturnClosestTarget(myCombatant, myCharacter.myTransform.position + myCharacter.myTransform.forward, Combat_Manager.ReturnExecutionRange(myOwner) + 1, Combat_Manager.TargetType.Foe, Combat_Manager.CheckVsParameter_Execute);
			if (targetEnemy)
			{
                if (pressUse && Execution_Manager.SpecialRules_Use(Execution_Manager.out_Execution.Special, myCombatant, targetEnemy.myType_Combatant))
                {
					myCombatant.Synch_Execution(targetEnemy.myType_Combatant, Execution_Manager.out_Execution);
					DeselectObject_OnUse(SelectionTypes.Interact);
				}
				else
                {
                    // Alternate purpose pressed or released deselects the current target, so it is
                    // selected again below with a fresh description.
                    if (pressAltPurpose || releaseAltPurpose)
                    {
                        if (TargetIsSelectedAlready(SelectionTypes.Interact, targetEnemy))
                        {
							DeselectObject_OnUse(SelectionTypes.Interact);
						}
                    }

					if (!TargetIsSelectedAlready_ThenReselect(SelectionTypes.Interact, targetEnemy))
					{
						targetEnemy.myUseDescription = "Takedown";
                        // Bribes show the cost in green when affordable and red otherwise.
                        if (Execution_Manager.out_Execution.Special == StatCard_Execution.SpecialRules.Bribe)
                        {
							int cost = Market_Main.ReturnBribeCost(targetEnemy);
							targetEnemy.myUseDescription = "Bribe: " + (Market_Main.CanAfford(myCombatant.myData, cost) ? "<color=#00FF00>" : "<color=red>") + TextFormatter.ConvertToDollars(cost) + "</color>";
                        }
						SelectObject(targetEnemy, SelectionTypes.Interact, Execution_Manager.out_Execution.SelectColor);
					}
				}
			}
		}

		if ((myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote) && !foundSelectable.Contains(SelectionTypes.Interact))
		{
			Combatant_Base unconsc = null;
			// The first other roster member who is incapacitated, killed, not ragdolled and within
			// 3 units can be revived.
			foreach (Char_Data allies in myCombatant.myData.mySquad.myRoster)
			{
				if (allies != myCharacter.myData && allies.ReturnMyCombatant() && allies.ReturnMyCombatant().amIncapacitated && allies.ReturnMyCombatant().HaveRunKillMe && !allies.ReturnMyCombatant().amRagdoll && PriteVan.CheckInRange(allies.ReturnMyCombatant(), myCombatant, 3))
				{
					unconsc = allies.ReturnMyCombatant();
					break;
				}
			}
			if (unconsc)
			{
				unconsc.myUseDescription = "Revive Ally";
				SelectObject(unconsc, SelectionTypes.Interact, SelectionColors.Select);
				if (pressUse)
				{
					myCombatant.PrepareHealTarget(unconsc);
				}
			}
		}
		if (myCombatant.AmInInteractiveState() && !foundSelectable.Contains(SelectionTypes.Interact))
		{
			Useable_Object closestUseable = Useable_Object.ReturnClosestUseable(myCombatant, myCharacter.myTransform.position);
			if (closestUseable)
			{
				if (pressUse)
				{
					DeselectObject_OnUse(SelectionTypes.Interact);
					closestUseable.TryUseMe(myCharacter);
				}
				else
				{
					SelectObject(closestUseable.ReturnActualObject(), SelectionTypes.Interact, SelectionColors.Select);
					closestUseable.AttemptSelect();
				}
			}
		}
		// Exiting a vehicle is claimed here; vehicles with LeaveOnAnyAction also exit on any
		// movement or jump.
		if (myCombatant.currentVehicle && myCombatant.currentVehicle.CanLeave() && myCombatant.myPathfindPurpose == Pathfind_Main.PathPurpose.None && !foundSelectable.Contains(SelectionTypes.Interact))
		{
			foundSelectable.Add(SelectionTypes.Interact);
			SelectObject(myCombatant.currentVehicle, SelectionTypes.Interact, SelectionColors.NONE);
			if (pressUse || (myCombatant.currentVehicle.LeaveOnAnyAction && (pressUp || pressDown || pressRight || pressLeft || pressJump)))
			{
				myCombatant.currentVehicle.Leave_Start(myCombatant);
			}
		}
		if (holdPickup || holdThrow)
        {
			if (myCombatant.myState == StateList.Melee && myCombatant.nextMeleeAttackLockedIn)
			{
				Combat_Manager.ClearMeleeComboLock(myCombatant);
            }
        }
		// Items are searched around the default aim point; after holding pickup past
		// holdButtonMax, or on an attack press, the reticle is used instead. Range is MyScale − 1
		// + 5, or + 2.5 on a short press with the main hand full: a scale of 1 gives 5 or 2.5.
		if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Cover || myCombatant.myState == StateList.Emote)
		{
			if (!foundSelectable.Contains(SelectionTypes.Item) && myCombatant.ReturnHandsUnrestrained())
			{
				Vector3 returnDefaultTargetItem = myCharacter.ReturnAimPoint_Default().position;
				bool useMouse = PriteVan.RealTimerFrameReached(myFrame_HoldPickup, holdButtonMax);
				if (useMouse || pressAttack[0] || pressAttack[1])
				{
					returnDefaultTargetItem = reticlePoint;
				}
				float targetItemRange = myCharacter.MyScale - 1 + (useMouse || !myCharacter.AmHoldItem(0) ? 5 : 2.5f);
				targetItems.Clear();
				targetItems.AddRange(myCombatant.myRoom.ReturnAllPickups(returnDefaultTargetItem, myCombatant, targetItemRange, WeaponCategories.None));
				targetItems.AddRange(myCombatant.myRoom.ReturnAllCollectibles(returnDefaultTargetItem, myCombatant, targetItemRange));
				targetItem = myCombatant.myRoom.ReturnClosestItem(returnDefaultTargetItem, myCombatant, targetItemRange, targetItems);
				// With throw held and no free item targeted, the first hand holding something
				// whose attack was pressed throws it, and that press is consumed. A thrown-type
				// item fires via shoot, and anything else goes to EnactThrow when it can be
				// thrown.
				if (holdThrow)
				{
					if (!targetItem || targetItem.amHeld)
					{
						for (int i = 0; i < 2; i++)
						{
							if (myCombatant.AmHoldItem(i) && pressAttack[i])
							{
								pressAttack[i] = false;
								Item_Held grapple = myCombatant.ReturnUsedWeapon(i).LinkedHeld;
								if (grapple.amThrown)
								{
									Combat_Manager.EngageAttack_Shoot(myCombatant, i, grapple.amRanged);
								}
								else if (myCharacter.CanThrowItem(grapple))
								{
									myCombatant.EnactThrow(i, holdHeavy);
								}
								targetItem = null;
								break;
							}
						}
					}
				}
				if (targetItem)
				{
					// Pickup happens on a tap of pickup, or pickup or grenade held with an attack
					// press. Hand 0 is used unless alternate purpose or block is pressed; then
					// hand 1 if the main hand is full and the item fits the off hand.
					if ((holdPickup || holdGrenade) && (pressAttack[0] || pressAttack[1]) || (!holdPickup && PriteVan.RealTimerFrameNotReached(myFrame_HoldPickup, holdButtonMax)))
					{
						myCharacter.AttemptGetWeapon_PathOrPickup(targetItem, !holdAltPurpose && !pressAttack[1] ? 0 : myCharacter.AmHoldItem(0) && targetItem.amHeld && myCharacter.myData.ReturnCanPickupOffhand(targetItem.amHeld.myData) ? 1 : 0);
						DeselectObject_OnUse(SelectionTypes.Item);
					}
					else if (myFrame_HoldPickup == -1 || holdPickup)
					{
						SelectObject(targetItem, SelectionTypes.Item, SelectionColors.Select);
					}
				}
				for (int i = 0; i < targetItems.Count; i++)
				{
					if (targetItems[i] != targetItem)
					{
						HighlightObject(targetItems[i], SelectionTypes.AllItems);
					}
				}
			}
			// Drop releases the off-hand item first, unless it is flagged dropMeLast while the
			// main hand is full; alternate purpose drops the main hand.
			if (myCharacter.myGrabPurpose != Combatant_Character.GrabList.Pickup && myCharacter.myPathfindPurpose != Pathfind_Main.PathPurpose.Pickup && pressDrop)
			{
				if (!holdAltPurpose && myCharacter.AmHoldItem(1))
				{
					if (!myCharacter.ReturnUsedWeapon(1).LinkedHeld.dropMeLast || !myCharacter.AmHoldItem(0))
					{
						myCharacter.DropHeld(0, 1);
					}
					else if (myCharacter.AmHoldItem(0))
					{
						myCharacter.DropHeld(0, 0);
					}
				}
				else if (myCharacter.AmHoldItem(0))
				{
					myCharacter.DropHeld(0, 0);
				}
			}
			if (myFrame_HoldPickup > -1 && !holdPickup)
			{
				myFrame_HoldPickup = -1;
			}
		}
	}
	#endregion


	/// <summary>
	/// Block-button input tries aiming first; blocking runs only when not aiming. A swap press that
	/// ends before the inventory reset swaps weapons, and a grapple is mashed with jump or attack.
	/// </summary>
	protected override void RunControls_CharacterOnly(Combatant_Character myCharacter)
	{
		if (!myCharacter)
		{
			return;
		}
		if (holdAttack[1] && !myCharacter.amAiming && !lockAttack[1] && !ReturnAbortAttack() && Combat_Manager.ReturnCanAim(myCharacter))
		{
			Combat_Manager.EngageAim(myCharacter);
		}
		else if (!holdAttack[1])
		{
			Combat_Manager.CancelAim(myCharacter);
		}

		if (holdAttack[1] && !myCharacter.amAiming && !lockAttack[1] && !ReturnAbortAttack())
		{
			Combat_Manager.EngageBlock(myCharacter, pressAttack[1]);
		}
		else if (!holdAttack[1] || myCharacter.myState != StateList.Base)
		{
			Combat_Manager.EndBlock(myCharacter);
		}
		if (!holdSwap && myFrame_HoldSwap > -1)
		{
			myFrame_HoldSwap = -1;
			if (myCharacter.ReturnCanSwapWeapons())
			{
				myCharacter.AttemptSwapProcess();
			}
		}
		if (myCharacter.myState == StateList.Grapple)
		{
			if (pressJump)
			{
				Grapple_Manager.MashGrapple(myCharacter, Grapple_Manager.MashType.Dodge, 1.25f);
			}
			if (pressAttack[0])
			{
				Grapple_Manager.MashGrapple(myCharacter, Grapple_Manager.MashType.Attack, 1.26f);
			}
		}
		else if (pressJump && Anim_EventHandler.ReturnCurrentStateTagIs(myOwner, "grapple", 0))
		{
			myOwner.ApplyRagdoll();
		}

		// Continuous interactives stop when Use is released or movement input appears.
		if (myCharacter.currentInteractive && myCharacter.currentInteractive.ReturnAmContinuousUse() && myCharacter.myState == StateList.Interact)
		{
			if (!holdUse || myCharacter.myControllerDirection != Vector3.zero)
			{
				myCharacter.EndInteractive();
			}
			else if (myCharacter.currentInteractive.ReturnAmContinuousUse())
            {
				myCharacter.currentInteractive.ContinueUsingInteractive();
            }
		}

		if (currentStageStarter)
		{
			if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote)
			{
				if (!foundSelectable.Contains(SelectionTypes.Interact) && currentStageStarter.ReturnPlayerInMe(myCombatant))
				{
					if (pressUse)
					{
						UI_StageMenu.CreateStageMenu(currentStageStarter.Stage);
						DeselectObject_OnUse(SelectionTypes.Interact);
					}
					else
					{
						SelectObject(currentStageStarter, SelectionTypes.Interact, SelectionColors.NONE);
					}
				}
			}
		}
		if (currentSpeechArea)
		{
			if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote)
			{
				if (!foundSelectable.Contains(SelectionTypes.Interact) && currentSpeechArea.ReturnPlayerInMe(myCombatant) && currentSpeechArea.linkedCharacter)
				{
					currentSpeechArea.linkedCharacter.myUseDescription = "Talk to <color=#55FF55>" + currentSpeechArea.linkedCharacter.ReturnFullName() + "</color>";
					if (pressUse)
					{
						DeselectObject_OnUse(SelectionTypes.Interact);
					}
					else
					{
						SelectObject(currentSpeechArea.linkedCharacter, SelectionTypes.Interact, SelectionColors.Select);
					}
				}
			}
		}
		if (currentNPCArea)
        {
            if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote)
            {
                if (!foundSelectable.Contains(SelectionTypes.Interact) && currentNPCArea.CanBeUsed(myCombatant) && Game_Manager.MapLoadedReadyAndCutscenesComplete)
                {
                    if (pressUse)
                    {
						currentNPCArea.UseMe(myCombatant);
						DeselectObject_OnUse(SelectionTypes.Interact);
					}
                    else
                    {
						currentNPCArea.linkedCharacter.myUseDescription = currentNPCArea.ReturnUseText();
						SelectObject(currentNPCArea.linkedCharacter, SelectionTypes.Interact, currentNPCArea.SelectColor);
                    }
				}
			}
        }
		if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote)
		{
			if (pressFlashlight)
			{
				myCombatant.ToggleFlashlight();
			}
		}
	}

	/// <summary>
	/// The base status is applied, then forced back to Combat.
	/// </summary>
	protected override void SetAlertStatusLocal(AI_Wakeup.AlertStatus inStatus)
	{
		base.SetAlertStatusLocal(inStatus);
		myAlertStatus = AI_Wakeup.AlertStatus.Combat;
	}

	/// <summary>
	/// Look targets are used only during cutscenes; they are searched on the pulse within 12 units.
	/// </summary>
	public void FindLookTarget_Player()
	{
		if (myLookTarget && !myCombatant.myCutscene)
		{
			myLookTarget = null;
		}
		if (!myCombatant.myCutscene || !IsPulseTimeDouble())
		{
			return;
		}
		FindLookTarget(myCombatant.myTransform.position, 12, Combat_Manager.CheckVsParameter_SeeAValidEnemy);
	}
	#endregion

	#region UI
	/// <summary>
	/// Any selection type not touched this frame is deselected.
	/// </summary>
	private void RunPlayerUIEffects()
	{
		DeselectAllNotIncluded(foundSelectable);
	}

	protected override void UpdateUI_ItemPickup()
	{
		myTargetReticle.SweetSpot_Reconfigure();
	}
	#endregion

	#region Selectables
	/// <summary>
	/// Records the type even when the object is already selected, so the selection survives
	/// RunPlayerUIEffects. A use prompt appears for non-empty descriptions. An object that is
	/// already highlighted is only added to the selection instead of being reassigned.
	/// </summary>
	public void SelectObject(World_Object inObj, SelectionTypes inType, SelectionColors inColor)
	{
		foundSelectable.Add(inType);
		if (inObj.AmSelectedByUser(myCombatant))
		{
			return;
		}
		if (inType == SelectionTypes.Item || inType == SelectionTypes.Interact)
		{
			if (inObj.Return_UseDescript() != "")
			{
				myCombatant.myHealthUI.SelectUseable(inObj, Select_Button(inType), Select_Key(inType));
			}
		}
		DeselectObject_OnUse(inType);
		globalSelectedObjects.Add(inType, inObj);
		if (inObj.AmHighlighted())
		{
			inObj.Selection_AddOnly(myCombatant);
			return;
		}
		inObj.Select_Assign(inType, inColor, myCombatant);
	}
	/// <summary>
	/// Marks the type as still in use without changing the object.
	/// </summary>
	public void ReselectObject(SelectionTypes inType)
	{
		foundSelectable.Add(inType);
	}
	public void DeselectObject(SelectionTypes inType)
	{
		if (!globalSelectedObjects.ContainsKey(inType))
		{
			return;
		}
		globalSelectedObjects[inType].DeselectObject(myCombatant);
		globalSelectedObjects.Remove(inType);
	}
	/// <summary>
	/// Also marks the type as used, so later code this frame does not select it again.
	/// </summary>
	public void DeselectObject_OnUse(SelectionTypes inType)
	{
		foundSelectable.Add(inType);
		DeselectObject(inType);
	}
	/// <summary>
	/// Acts only when the Interact selection is a "Character"-tagged object.
	/// </summary>
	public override void DeselectExecuteTarget()
	{
		if (!globalSelectedObjects.ContainsKey(SelectionTypes.Interact) || globalSelectedObjects[SelectionTypes.Interact] == null || globalSelectedObjects[SelectionTypes.Interact].tag != "Character")
		{
			return;
		}
		DeselectObject(SelectionTypes.Interact);
	}
	/// <summary>
	/// Starts the tick: the current highlights become the previous set, ready for comparison.
	/// </summary>
	private void ManagePreviouslySelected()
	{
		foundSelectable.Clear();
		prevHighlightedObjs.Clear();
		prevHighlightedObjs.AddRange(highlightedObjs);
		highlightedObjs.Clear();
	}

	private void SelectionProcessComplete()
	{
		for (int i = 0; i < prevHighlightedObjs.Count; i++)
		{
			if (!highlightedObjs.Contains(prevHighlightedObjs[i]))
			{
				HighlightObject_Remove(prevHighlightedObjs[i]);
			}
		}
	}

	public bool TargetIsSelectedAlready_ThenReselect(SelectionTypes inType, World_Object inObj)
	{
		if (TargetIsSelectedAlready(inType, inObj))
		{
			ReselectObject(inType);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The callers here pass Interact.
	/// </summary>
	public bool TargetIsSelectedAlready(SelectionTypes inType, World_Object inObj)
	{
		return globalSelectedObjects.ContainsKey(inType) && inObj == globalSelectedObjects[SelectionTypes.Interact];
	}

	public void HighlightObject(World_Object inObj, SelectionTypes inType)
	{
		highlightedObjs.Add(inObj);
		if (inObj.AmHighlighted())
		{
			return;
		}
		inObj.Select_Assign(inType, SelectionColors.Highlight, myCombatant);
	}

	public void HighlightObject_Remove(World_Object inObj)
	{
		if (!inObj.AmHighlighted())
		{
			return;
		}
		inObj.DeselectObject(myCombatant);
	}

	public void DeselectAllNotIncluded(List<SelectionTypes> inTypes)
	{
		allTypes = new List<SelectionTypes>(globalSelectedObjects.Keys);
		for (int i = 0; i < allTypes.Count; i++)
		{
			if (!inTypes.Contains(allTypes[i]))
			{
				DeselectObject_OnUse(allTypes[i]);
			}
		}
	}
	/// <summary>
	/// Unlike DeselectAllNotIncluded, this clears every selection and highlight, then removes stale
	/// highlights through SelectionProcessComplete.
	/// </summary>
	public void DeselectAll()
	{
		allTypes = new List<SelectionTypes>(globalSelectedObjects.Keys);
		for (int i = 0; i < allTypes.Count; i++)
		{
			globalSelectedObjects[allTypes[i]].DeselectObject();
		}
		globalSelectedObjects.Clear();
		highlightedObjs.Clear();
		SelectionProcessComplete();
	}
	#endregion

	#region Visuals
	private void SetPlayerColor()
	{
		myColor = PlayerColors[PlayerNumber];
	}

	public static Color ReturnPlayerColor(int inPlayer)
	{
		return PlayerColors[inPlayer];
	}
	public Color ReturnPlayerColor()
	{
		return ReturnPlayerColor(PlayerNumber);
	}

	/// <summary>
	/// Only joysticks get a button sprite; the card is loaded once and indexed by the
	/// SelectionTypes value.
	/// </summary>
	private Sprite Select_Button(SelectionTypes inType)
    {
		if (myInputType != InputType.Joystick)
        {
			return null;
        }
		if (!buttonCard)
        {
			buttonCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_Control_Xbox");
        }
		return buttonCard.Sprites1[(int)inType];
    }

	private string Select_Key(SelectionTypes inType)
    {
		if (inType == SelectionTypes.Interact)
        {
			return "E";
        }
		else if (inType == SelectionTypes.Item)
        {
			return "Q";
        }
		return "";
    }
	#endregion

	/// <summary>
	/// A player in ragdoll can be attacked only if the ragdoll was triggered emotively.
	/// </summary>
	public override bool CanBeAttacked_RagdollCheck(Controller_Base inAttacker)
	{
		return !myOwner.amRagdoll || myCombatant.emotiveRagdoll;
	}
}
