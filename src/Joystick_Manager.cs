/*
 * Tracks XInput gamepads, binds each joined pad to a player slot, and turns those bindings into
 * player or bot controllers for the squad. Each frame Update copies the current pad snapshots into
 * the previous ones, polls fresh states, then checks pads 0 to 3 for join or quit gestures. A join
 * takes the first free slot, updates both mapping arrays and the sorted active list, then gives
 * the slot a squadmate or queues it until PlayerSquad_AddWaitingPlayers can make one. Menu queries
 * compare the current and previous snapshots to detect presses. InitJoystickManager must run
 * first, since it fills the state dictionaries that GetState reads.
 */
using System.Collections.Generic;
using XInputDotNetPure;
using UnityEngine;

public class Joystick_Manager : MonoBehaviour
{
	public enum MenuButton_Main
	{
		Pause, Submit, Cancel
	}

	public enum MenuButton_Dpad
	{
		Left, Right, Up, Down
	}

	/// <summary>
	/// The single live instance; Init destroys any earlier one before replacing it.
	/// </summary>
	static Joystick_Manager currentManager;

	/// <summary>
	/// While false, player slot 0 stays on the keyboard: ReturnFirstEmptyPlayerNumber skips it and
	/// the active list starts with -1.
	/// </summary>
	public static bool Player1UseJoystick { get; private set; }
	public static readonly int MaxPlayersAllowed = 10;

	/// <summary>
	/// Incremented in Joystick_Joins and decremented in Joystick_Quits, so it counts joined pads.
	/// </summary>
	public static int ConnectedJoysticks = 0;

	/// <summary>
	/// Indexed by pad number 0 to 3; true while that pad has joined.
	/// </summary>
	private static bool[] JoystickRolecall = new bool[4];
	/// <summary>
	/// Inverse of PlayerFromJoystickNumber, and Joins and Quits always write both. Example: pad 2
	/// joining as player 1 sets this to 2 at index 1 and the other to 1 at index 2.
	/// </summary>
	private static int[] JoystickFromPlayerNumber = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(-1, MaxPlayersAllowed));	// -1 == keyboard
	private static int[] PlayerFromJoystickNumber = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(-1, 4));					// -1 == not occupied
	/// <summary>
	/// Pad numbers in player-slot order, with a leading -1 for a keyboard player one.
	/// ReturnPlayerOrBotByJoystick picks controllers by position in this list.
	/// </summary>
	private static List<int> ActiveControls_SortedByPlayerNumber = new List<int>();

	/// <summary>
	/// Shared scratch arrays for the Check_ methods: index 0 holds the current frame, index 1 the
	/// previous one.
	/// </summary>
	private static GamePadButtons[] temp_Buttons = new GamePadButtons[2];
	private static GamePadDPad[] temp_DPads = new GamePadDPad[2];
	private static ButtonState[] temp_States = new ButtonState[2];

	/// <summary>
	/// While this popup exists, CheckJoystickJoin ignores every pad.
	/// </summary>
	private static UI_MenuButtons JoystickOptionWindow;
	/// <summary>
	/// Pad that opened the player-one popup, read back by the popup's button callbacks.
	/// </summary>
	private static int popup_CheckingJoystick;
	/// <summary>
	/// Slots that joined when no bot-controlled squadmate was free, in join order.
	/// </summary>
	private static List<int> PlayersWaitingForAdd = new List<int>();

	/// <summary>
	/// States and the active list are reset before the component exists, so the first Update finds
	/// dictionary entries to read.
	/// </summary>
	public static void InitJoystickManager()
	{
		ResetJoystickStates();
		ResetAndSortActiveControlsList();
		new GameObject("Joystick_Manager").AddComponent<Joystick_Manager>().Init();
	}
	private void Init()
	{
		DontDestroyOnLoad(gameObject);

		// manager/singleton deal
		if (currentManager) Destroy(currentManager.gameObject);
		currentManager = this;
	}

	/// <summary>
	/// Refreshing first means menu queries made later in this frame compare this frame against the
	/// last.
	/// </summary>
	void Update()
	{
		RefreshStates();

		// check player joins

		for (int i = 0; i < 4; i++)
		{
			CheckJoystickJoin(i);
		}
	}

	/// <summary>
	/// With registeredJoysticksOnly, joined pads are scanned in player order and the keyboard's -1
	/// entry is skipped; otherwise pads 0 to 3 are all checked. checkAmHeld makes a held button
	/// count, not only a fresh press.
	/// </summary>
	public static bool CheckJoystickMenuButton(MenuButton_Main inButton, bool registeredJoysticksOnly, bool checkAmHeld = false)
	{
		if (registeredJoysticksOnly)
		{
			for (int i = 0; i < ActiveControls_SortedByPlayerNumber.Count; i++)
			{
				if (ActiveControls_SortedByPlayerNumber[i] >= 0)
				{
					if (JoystickRolecall[ActiveControls_SortedByPlayerNumber[i]])
					{
						if (Check_ButtonPressed(inButton, ActiveControls_SortedByPlayerNumber[i], checkAmHeld))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < JoystickRolecall.Length; i++)
			{
				if (Check_ButtonPressed(inButton, i, checkAmHeld))
				{
					return true;
				}
			}

			return false;
		}

		return false;
	}
	public static bool CheckJoystickAxisDown(MenuButton_Dpad inButton, bool registeredJoysticksOnly)
	{
		if (registeredJoysticksOnly)
		{
			for (int i = 0; i < ActiveControls_SortedByPlayerNumber.Count; i++)
			{
				if (ActiveControls_SortedByPlayerNumber[i] >= 0)
				{
					if (JoystickRolecall[ActiveControls_SortedByPlayerNumber[i]])
					{
						if (Check_DpadPressed(inButton, ActiveControls_SortedByPlayerNumber[i], false))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < JoystickRolecall.Length; i++)
			{
				if (Check_DpadPressed(inButton, i, false))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Fires on the edge: Pressed now and Released last frame. Example: A held for two frames gives
	/// true then false, unless checkAmHeld.
	/// </summary>
	public static bool Check_ButtonPressed(MenuButton_Main inButton, int inJoystick, bool checkAmHeld)
	{
		temp_Buttons[0] = GetState(inJoystick).Buttons;
		temp_Buttons[1] = GetLastState(inJoystick).Buttons;

		switch (inButton)
		{
			case MenuButton_Main.Pause: temp_States[0] = temp_Buttons[0].Start; temp_States[1] = temp_Buttons[1].Start; break;
			case MenuButton_Main.Submit: temp_States[0] = temp_Buttons[0].A; temp_States[1] = temp_Buttons[1].A; break;
			case MenuButton_Main.Cancel: temp_States[0] = temp_Buttons[0].B; temp_States[1] = temp_Buttons[1].B; break;
		}

		return (temp_States[0] == ButtonState.Pressed && (checkAmHeld || temp_States[1] == ButtonState.Released));
	}
	public static bool Check_DpadPressed(MenuButton_Dpad inButton, int inJoystick, bool checkAmHeld)
	{
		temp_DPads[0] = GetState(inJoystick).DPad;
		temp_DPads[1] = GetLastState(inJoystick).DPad;

		switch (inButton)
		{
			case MenuButton_Dpad.Left: temp_States[0] = temp_DPads[0].Left; temp_States[1] = temp_DPads[1].Left; break;
			case MenuButton_Dpad.Right: temp_States[0] = temp_DPads[0].Right; temp_States[1] = temp_DPads[1].Right; break;
			case MenuButton_Dpad.Up: temp_States[0] = temp_DPads[0].Up; temp_States[1] = temp_DPads[1].Up; break;
			case MenuButton_Dpad.Down: temp_States[0] = temp_DPads[0].Down; temp_States[1] = temp_DPads[1].Down; break;
		}

		return (temp_States[0] == ButtonState.Pressed && (checkAmHeld || temp_States[1] == ButtonState.Released));
	}

	/// <summary>
	/// Start must be held. If either shoulder is released, an unjoined pad tries to join; if both
	/// shoulders are held, a joined pad quits, but only when UI_Keystrokes.ReserveButton_MenuSubmit
	/// returns true.
	/// </summary>
	static void CheckJoystickJoin(int inJoystick)
	{
		GamePadState state = GamePad.GetState((PlayerIndex)inJoystick);

		if (state.Buttons.Start == ButtonState.Released || (bool)JoystickOptionWindow) return;

		bool shouldAddJoystick = (state.Buttons.RightShoulder == ButtonState.Released || state.Buttons.LeftShoulder == ButtonState.Released);

		if (shouldAddJoystick && !JoystickRolecall[inJoystick])
		{
			// While player one is on the keyboard, the popup opens and returns true, which blocks
			// the direct join; joining then happens in the chosen button's callback.
			if (ConnectedJoysticks < MaxPlayersAllowed && !Popup_CheckPlayerOneJoystick(inJoystick)) Joystick_Joins(inJoystick);
		}
		else if (!shouldAddJoystick && JoystickRolecall[inJoystick])
		{
			if (UI_Keystrokes.ReserveButton_MenuSubmit()) Joystick_Quits(inJoystick);
		}
	}

	static bool Popup_CheckPlayerOneJoystick(int inJoystick)
	{
		// Once a pad controls player one, no more popups open and later pads join directly.
		if (Player1UseJoystick) return false;

		// The pad's display name is taken from Unity's joystick name list at the pad's index.
		string[] nones = Input.GetJoystickNames();

		popup_CheckingJoystick = inJoystick;
		bool haveVacancy = HaveVacancyForMorePlayers();

		List<string> Headers = new List<string>();
		Headers.Add("Control Player One?");
		Headers.Add("<color=#AACCFF>" + nones[inJoystick] + "</color>\nwill take over control of Player One." + (haveVacancy ? "" : "\n\n<color=red>  *Max Players Reached!*  </color>"));

		List<UI_MenuButtons.ButtonInfo> Options = new List<UI_MenuButtons.ButtonInfo>();
		Options.Add(new UI_MenuButtons.ButtonInfo("Yes", PopupButton_PlayerOneJoystick, true));
		// "No" gets a callback only when a vacancy exists; otherwise it gets null and false as its
		// third argument.
		Options.Add(new UI_MenuButtons.ButtonInfo("No", (haveVacancy ? PopupButton_PlayerOneKeyboard : (UI_MenuButtons.ButtonAction)null), haveVacancy));

		JoystickOptionWindow = UI_MenuButtons.NewMenu(Headers, null, Options, true, true);
		return true;
	}
	/// <summary>
	/// The flag is set before joining so ReturnFirstEmptyPlayerNumber can return slot 0 and this
	/// pad becomes player one.
	/// </summary>
	static bool PopupButton_PlayerOneJoystick()
	{
		Player1UseJoystick = true;
		Joystick_Joins(popup_CheckingJoystick);
		return true;
	}
	/// <summary>
	/// Keyboard keeps player one; the pad takes the next free slot from 1 up.
	/// </summary>
	static bool PopupButton_PlayerOneKeyboard()
	{
		Joystick_Joins(popup_CheckingJoystick);
		return true;
	}

	/// <summary>
	/// Does nothing when no slot is free. Mappings and the active list change before
	/// AddPlayerToGame, which reads the pad through JoystickFromPlayerNumber.
	/// </summary>
	static void Joystick_Joins(int inJoystick)
	{
		int emptyPlayerControlNumber = ReturnFirstEmptyPlayerNumber();
		if (emptyPlayerControlNumber == -1) return;

		JoystickRolecall[inJoystick] = true;

		JoystickFromPlayerNumber[emptyPlayerControlNumber] = inJoystick;
		PlayerFromJoystickNumber[inJoystick] = emptyPlayerControlNumber;
		ConnectedJoysticks += 1;

		ResetAndSortActiveControlsList();

		AddPlayerToGame(emptyPlayerControlNumber);

		UI_PlayerControllers.ForceUpdateController(emptyPlayerControlNumber, true);
		UI_PlayerControllers_Join.PlayerJoined(emptyPlayerControlNumber, true);

		Debug.Log("<color=#99FF99>CONTROLLER " + inJoystick + " JOINING</color> as <color=white>PLAYER " + emptyPlayerControlNumber + "</color> " + Debug_ControllersPlaying());
	}
	public static void Joystick_Quits(int inJoystick)
	{
		// A pad leaving player one hands that slot back to the keyboard; the flag is cleared, so
		// the list rebuild below re-adds the -1 entry.
		if (Player1UseJoystick && inJoystick == JoystickFromPlayerNumber[0])
		{
			Player1UseJoystick = false;
			Controller_Player.PlayerControllers[0].SetKeys(-1);
		}

		int quittingPlayer = ReturnPlayerOfJoystick(inJoystick);
		// A pad that never joined changes nothing past the player-one step.
		if (quittingPlayer == -1) return;

		JoystickRolecall[inJoystick] = false;

		JoystickFromPlayerNumber[quittingPlayer] = -1;
		PlayerFromJoystickNumber[inJoystick] = -1;
		ConnectedJoysticks -= 1;

		ResetAndSortActiveControlsList();

		RemovePlayerFromGame(quittingPlayer);

		UI_PlayerControllers.ForceUpdateController(quittingPlayer, false);
		UI_PlayerControllers_Join.PlayerJoined(quittingPlayer, false);

		Debug.Log("<color=#FF9999>CONTROLLER " + inJoystick + " QUITTING</color> as <color=white>PLAYER " + quittingPlayer + "</color> " + Debug_ControllersPlaying());
	}
	static string Debug_ControllersPlaying()
	{
		string final = "<color=#AAAAAA>[ ";
		for (int i = 0; i < JoystickFromPlayerNumber.Length; i++)
		{
			// An empty slot shows "--" for a keyboard player one and "X" otherwise; a used slot
			// shows C and the pad number in the player's colour.
			final += (JoystickFromPlayerNumber[i] == -1 ? "<color=grey>" + ((i == 0) && !Player1UseJoystick ? "--" : "X") : ("<color=#" + ColorUtility.ToHtmlStringRGBA(Controller_Player.ReturnPlayerColor(i)) + ">C" + JoystickFromPlayerNumber[i]));
			final += "</color>";

			if (i != JoystickFromPlayerNumber.Length - 1) final += " | ";
		}
		final += " ]</color>";

		return final;
	}

	public static int ReturnPlayerOfJoystick(int inJoystick)
	{
		return PlayerFromJoystickNumber[inJoystick];
	}
	public static int ReturnJoystickOfPlayer(int inPlayer)
	{
		return JoystickFromPlayerNumber[inPlayer];
	}

	public static bool PlayerOneIsKeyboard()
	{
		return (JoystickFromPlayerNumber[0] == -1);
	}

	/// <summary>
	/// Returns -1 when every slot is taken. Example: keyboard player one with slots 1 and 2 used
	/// returns 3.
	/// </summary>
	static int ReturnFirstEmptyPlayerNumber()
	{
		for (int i = 0; i < JoystickFromPlayerNumber.Length; i++)
		{
			if (i == 0 && !Player1UseJoystick) continue;
			if (JoystickFromPlayerNumber[i] == -1) return i;
		}

		return -1;
	}

	public static int ReturnActiveControlsCount()
	{
		return ActiveControls_SortedByPlayerNumber.Count;
	}

	/// <summary>
	/// True only for slots bound to a pad, so a keyboard player one gives false.
	/// </summary>
	public static bool ReturnPlayerActive(int inPlayer)
	{
		return (JoystickFromPlayerNumber[inPlayer] == -1 ? false : true);
	}
	public static string[] ReturnActiveJoysticks()
	{
		return Input.GetJoystickNames();
	}

	/// <summary>
	/// Example: keyboard player one, pad 3 in slot 1 and pad 0 in slot 2 give [-1, 3, 0].
	/// </summary>
	static void ResetAndSortActiveControlsList()
	{
		ActiveControls_SortedByPlayerNumber.Clear();

		if (!Player1UseJoystick) ActiveControls_SortedByPlayerNumber.Add(-1);

		for (int i = 0; i < JoystickFromPlayerNumber.Length; i++)
		{
			if (JoystickFromPlayerNumber[i] != -1)
			{
				ActiveControls_SortedByPlayerNumber.Add(JoystickFromPlayerNumber[i]);
			}
		}
	}

	/// <summary>
	/// Counts the keyboard entry too, unlike HaveVacancyForMoreJoysticks.
	/// </summary>
	public static bool HaveVacancyForMorePlayers()
	{
		return (ReturnActiveControlsCount() < MaxPlayersAllowed);
	}
	public static bool HaveVacancyForMoreJoysticks()
	{
		return (ConnectedJoysticks < MaxPlayersAllowed);
	}

	/// <summary>
	/// inPlayerCount is a position in the active list. With [-1, 3, 0], index 1 gives
	/// PlayerControllers[1] bound to pad 3, and index 3 gives a new bot.
	/// </summary>
	public static Controller_Base ReturnPlayerOrBotByJoystick(int inPlayerCount)
	{
		if (inPlayerCount < ReturnActiveControlsCount())
		{
			Controller_Player player = Controller_Player.PlayerControllers[inPlayerCount];
			player.SetKeys(ActiveControls_SortedByPlayerNumber[inPlayerCount]);
			return player;
		}

		return Controller_Bot.NewPlayerBot();
	}
	/// <summary>
	/// Controllable when the combatant's data sits in the current career's core or hired lists.
	/// </summary>
	public static bool ReturnPlayerControllable(Combatant_Base inDude)
	{
		Career_Data career = Game_Manager.currentCareer;
		return career.chars_Core.Contains(inDude.myData) || career.chars_Hired.Contains(inDude.myData);
	}

	/// <summary>
	/// Slot 0 only rebinds keys on its existing controller. Other slots take the first squadmate
	/// not under player control, or are queued if none is found.
	/// </summary>
	static void AddPlayerToGame(int inPlayer)
	{
		if (inPlayer == 0)
		{
			Controller_Player.PlayerControllers[0].SetKeys(JoystickFromPlayerNumber[inPlayer]);
			return;
		}

		foreach (Combatant_Base c in Squad_Main.playerSquad.ReturnSquadmateSprites())
		{
			if (!c.myController.AmType_Player())
			{
				c.AssignController(Controller_Player.PlayerControllers[inPlayer], true);
				Controller_Player.PlayerControllers[inPlayer].SetKeys(JoystickFromPlayerNumber[inPlayer]);
				return;
			}
		}

		PlayersWaitingForAdd.Add(inPlayer);
	}
	static void RemovePlayerFromGame(int inPlayer)
	{
		if (inPlayer == 0)
		{
			// The mapping is already -1 here after a quit, so slot 0 goes back to keyboard keys.
			Controller_Player.PlayerControllers[0].SetKeys(JoystickFromPlayerNumber[inPlayer]);
			return;
		}

		// A queued player has no squadmate yet, so leaving the queue is enough.
		if (PlayersWaitingForAdd.Remove(inPlayer)) return;

		PlayerSquad_AttemptRemovePlayer(inPlayer);
	}

	public static void PlayerSquad_ClearWaitingPlayers()
	{
		PlayersWaitingForAdd.Clear();
	}
	/// <summary>
	/// Each queued player, in join order, gets the first bonus character not already in the roster,
	/// which reserves the player's controller and spawns at inDude's room, position and rotation.
	/// </summary>
	public static void PlayerSquad_AddWaitingPlayers(Combatant_Base inDude)
	{
		while (PlayersWaitingForAdd.Count > 0)
		{
			int playerNum = PlayersWaitingForAdd[0];
			PlayersWaitingForAdd.RemoveAt(0);
			Controller_Player ControlNext = Controller_Player.PlayerControllers[playerNum];
			ControlNext.SetKeys(JoystickFromPlayerNumber[playerNum]);

			Char_Data newDude = null;

			if (Stage_Manager.currentStage && Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.MultiplayerSquadExpand))
			{
				StatCard_Stage_Story stage = Stage_Manager.currentStage as StatCard_Stage_Story;

				List<StatCard_Character> playerCharacters = new List<StatCard_Character>();
				foreach (Char_Data data in Squad_Main.playerSquad.myRoster) playerCharacters.Add(data.myCard);

				foreach (StageCharacterSet pChar in stage.BonusPlayerCharacters)
				{
					if (playerCharacters.Contains(pChar.MyCharacter)) continue;
					newDude = Game_Manager.currentCareer.CreateOrReturnSquadmateByCard(pChar.MyCharacter, true);
					newDude.ReserveController(ControlNext);
					Squad_Main.playerSquad.AddMember(newDude);
					Combatant_Base.CreateCombatant(newDude, inDude.myRoom, Controller_Base.ControllerType.DEFAULT, inDude.myTransform.position, inDude.myTransform.rotation, false);
					break;
				}
			}

			// Draining stops once no bonus character can be made. This player goes back to the head
			// of the queue and the rest stay queued for a later call, which may happen on a stage
			// with free bonus characters.
			if (newDude == null)
			{
				PlayersWaitingForAdd.Insert(0, playerNum);
				return;
			}
		}
	}
	/// <summary>
	/// Slot 0 is never removed. The character first gets a new bot controller.
	/// </summary>
	public static void PlayerSquad_AttemptRemovePlayer(int inPlayer)
	{
		if (inPlayer == 0) return;

		Combatant_Base player = Controller_Player.PlayerControllers[inPlayer].myOwner.myType_Character;
		player.AssignController(Controller_Bot.NewPlayerBot(), true);

		if (Stage_Manager.currentStage && Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.MultiplayerSquadExpand))
		{
			StatCard_Stage_Story stage = Stage_Manager.currentStage as StatCard_Stage_Story;
			// Hub stages, and rosters already no larger than the required list, keep the
			// character.
			if (stage.AmHub || Squad_Main.playerSquad.myRoster.Count <= stage.RequiredCharacters.Count) return;

			// A required character isn't removed: it takes the controller of the first
			// non-required squadmate that has a combatant, and that squadmate is removed instead.
			if (stage.RequiredCharacters.Find((StageCharacterSet o) => { return o.MyCharacter == player.MyCard; }) != null)
			{
				foreach (Char_Data dude in Squad_Main.playerSquad.myRoster)
				{
					if (stage.RequiredCharacters.Find((StageCharacterSet o) => { return o.MyCharacter == dude.myCard; }) == null && dude.ReturnMyCombatant())
					{
						Combatant_Base swapTo = dude.ReturnMyCombatant();
						player.AssignController(swapTo.myController, true);
						player = swapTo;
						break;
					}
				}
			}

			Squad_Main.playerSquad.RemoveMember(player.myData);
			player.TeleportPoof();
			player.DeSpawn();
		}
	}

	/// <summary>
	/// Keyed by pad index from 0 to MaxPlayersAllowed - 1, filled by ResetJoystickStates.
	/// </summary>
	static Dictionary<int, GamePadState> JoystickStates = new Dictionary<int, GamePadState>();
	static Dictionary<int, GamePadState> JoystickStates_Prev = new Dictionary<int, GamePadState>();

	public static void ResetJoystickStates()
	{
		JoystickStates.Clear();
		JoystickStates_Prev.Clear();

		for (int i = 0; i < MaxPlayersAllowed; i++)
		{
			JoystickStates.Add(i, new GamePadState());
			JoystickStates_Prev.Add(i, new GamePadState());
		}
	}

	/// <summary>
	/// Current is copied to previous before polling, so the Check_ methods compare consecutive
	/// frames.
	/// </summary>
	static void RefreshStates()
	{
		for (int i = 0; i < MaxPlayersAllowed; i++)
		{
			JoystickStates_Prev[i] = JoystickStates[i];
			JoystickStates[i] = GamePad.GetState((PlayerIndex)i);
		}
	}

	public static GamePadState GetState(int inJoystick)
	{
		return JoystickStates[inJoystick];
	}
	/// <summary>
	/// Polls the pad directly with the given dead zone, without touching the cached snapshots.
	/// </summary>
	public static GamePadState GetState(int inJoystick, GamePadDeadZone inZone)
	{
		return GamePad.GetState((PlayerIndex)inJoystick, inZone);
	}
	public static GamePadState GetLastState(int inJoystick)
	{
		return JoystickStates_Prev[inJoystick];
	}
}
