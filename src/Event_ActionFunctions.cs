/*
 * Maps each event action type to a static handler and runs it, so scripted events can spawn, kill,
 * move or re-equip characters, place items, change music, scenes, waves, doors, purposes and
 * serial numbers, or call methods by reflection. DefineActionFunctions builds the lookup table by
 * matching enum names to methods named "Act_" plus the name, and it must run before
 * RunActionFunction dispatches anything. Handlers read their inputs from the loosely typed fields
 * of the action's parameters (String1-3, Int1-2, Amount, Bool1-2, myBoolOp, Location,
 * SerialNumber), and what each field means differs per handler. Most handlers find their targets
 * through Event_Manager serial-number lookups, or through ReturnTargetsByLocation and
 * ReturnMobObjsByLocation. Those helpers and FindAndReturnQualifiedCharacters share the static
 * lists below across all calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using Object = UnityEngine.Object;

public class Event_ActionFunctions
{
	public class EventSpawnerClass : MonoBehaviour
	{
	}

	/// <summary>
	/// Signature that Act_RunMethod binds a target's instance method to; only methods taking
	/// (string, int, int, bool) and returning void can be bound.
	/// </summary>
	public delegate void ActionMethodTarget(string s, int i, int e, bool b);

	/// <summary>
	/// Tells GiveCharactersToLocation whether its chosen location is an entrance, where combatants
	/// are handed over, or a room point, where characters are placed directly.
	/// </summary>
	public enum SpawnType
	{
		Door,
		SpawnPoint
	}

	/// <summary>
	/// Every entry in FunctionsByActionType has this shape, so each Act_ method reached by name
	/// lookup must take one Event_System.Action and return bool.
	/// </summary>
	private delegate bool ActionFunction(Event_System.Action inAction);

	/// <summary>
	/// Filled only by DefineActionFunctions; enum members whose names contain "___" get no entry
	/// here.
	/// </summary>
	private static Dictionary<ActionTypes, ActionFunction> FunctionsByActionType;

	/// <summary>
	/// Shared scratch list of characters. Most character handlers and
	/// FindAndReturnQualifiedCharacters assign it, so its contents only describe the most recent
	/// search.
	/// </summary>
	private static List<Target_Object> foundChars;

	private static List<Item_Main> foundItems;

	/// <summary>
	/// Holds the result of the latest ReturnTargetsByLocation call. It is replaced with a new list
	/// each time rather than cleared, so a list handed out earlier keeps its contents.
	/// </summary>
	private static List<Target_Object> locationChars;

	/// <summary>
	/// Cleared at the start of each location lookup (and by ReturnMobObjsByLocation), so its
	/// contents only describe the latest call.
	/// </summary>
	private static List<Event_Area> targetAreas = new List<Event_Area>();

	private static List<Room_Main> targetRooms = new List<Room_Main>();

	/// <summary>
	/// Looks up the handler for the action's type and returns that handler's result. Any exception
	/// is caught, logged and reported as true. This includes a type with no table entry (the
	/// dictionary indexer throws) and a table that was never built.
	/// </summary>
	public static bool RunActionFunction(Event_System.Action inAction)
	{
		Debug.Log((object)("<color=white>Running</color><color=cyan> ACTION </color><color=yellow>" + inAction.myType.ToString() + "</color>  <color=#666666>(" + inAction.name + ")</color> <color=grey>Frame " + Time.frameCount + "</color>"));
		try
		{
			return FunctionsByActionType[inAction.myType].Invoke(inAction);
		}
		catch (Exception ex)
		{
			Debug.LogWarning((object)("<color=red>[ERROR]</color> Event Action FAILED:  <color=yellow>" + inAction.myType.ToString() + "</color> \n" + ex));
			// A failed action returns true here, so callers cannot tell it apart from a handler
			// that succeeded.
			return true;
		}
	}

	/// <summary>
	/// Rebuilds the table from scratch on every call. For each enum member it reflects a public
	/// method named "Act_" plus the member name, for example ActionTypes.KillUnit resolves to
	/// Act_KillUnit. Members with no matching method fall back to Act_None.
	/// </summary>
	public static void DefineActionFunctions()
	{
		FunctionsByActionType = new Dictionary<ActionTypes, ActionFunction>();
		ActionTypes[] array = PriteVan.ReturnEnumArray<ActionTypes>();
		foreach (ActionTypes actionTypes in array)
		{
			// Names containing "___" are skipped entirely, so they are absent from the table
			// rather than mapped to Act_None.
			if (!actionTypes.ToString().Contains("___"))
			{
				MethodInfo method = typeof(Event_ActionFunctions).GetMethod("Act_" + actionTypes.ToString());
				if (method == null)
				{
					method = typeof(Event_ActionFunctions).GetMethod("Act_None");
				}
				// CreateDelegate throws if the found method's signature does not match
				// ActionFunction, so every Act_ method reached here must be static, take one
				// Event_System.Action and return bool.
				FunctionsByActionType.Add(actionTypes, Delegate.CreateDelegate(typeof(ActionFunction), method) as ActionFunction);
			}
		}
	}

	public static bool Act_None(Event_System.Action inAction)
	{
		return true;
	}

	public static bool Act_RunLua(Event_System.Action inAction)
	{
		_ = inAction.myParameters.String1;
		_ = inAction.myParameters.String2;
		return true;
	}

	/// <summary>
	/// Builds the list of character cards to spawn, creates a combatant for each, sets their serial
	/// numbers, then places them all at one location. If placement fails it despawns them.
	/// Otherwise it adds them to a squad.
	/// </summary>
	public static bool Act_SpawnUnit(Event_System.Action inAction)
	{
		// The optional card reference is an animation card; when it resolves, each spawned
		// combatant starts stunned in that animation.
		StatCard_Animation inStatCard = Converter_Event.ReturnCardRef<StatCard_Animation>(inAction.myParameters) as StatCard_Animation;
		List<StatCard_Character> list = new List<StatCard_Character>();
		if (inAction.myParameters.myCharacterPrimary.mySpawnType == Event_System.SpawnType.Card)
		{
			// Spawns Amount copies but at least one: Amount 0 or negative gives 1 copy, and Amount
			// 3 gives 3.
			for (int i = 0; i < inAction.myParameters.Amount || i < 1; i++)
			{
				list.Add(inAction.myParameters.myCharacterPrimary.Character);
			}
		}
		else if (inAction.myParameters.myCharacterPrimary.mySpawnType == Event_System.SpawnType.Squad)
		{
			// The squad leader, when present, goes first so that index 0 refers to the leader for
			// the serial-number rule below.
			if ((Object)(object)inAction.myParameters.myCharacterPrimary.Squad.Leader != (Object)null)
			{
				list.Add(inAction.myParameters.myCharacterPrimary.Squad.Leader);
			}
			list.AddRange(inAction.myParameters.myCharacterPrimary.Squad.Members);
		}
		List<Target_Object> list2 = new List<Target_Object>();
		List<Char_Data> list3 = new List<Char_Data>();
		for (int j = 0; j < list.Count; j++)
		{
			Char_Data charData = Char_Data.CreateCharacter(list[j], null);
			// Bool2 skips the default-weapon assignment. Otherwise the second argument is 0 for
			// awake spawns and 1 for the rest.
			if (!inAction.myParameters.Bool2)
			{
				Wave_Generator.AssignAllDefaultWeapons(charData, inAction.myParameters.myCharacterPrimary.Awake ? 0 : 1);
			}
			// Combatants are created at the origin; GiveCharactersToLocation moves them
			// afterwards.
			Combatant_Base combatant = Combatant_Base.CreateCombatant(charData, null, Controller_Base.ControllerType.NPC, Vector3.zero, default(Quaternion), false);
			Controller_Base.SetAlertStatus(combatant.myController, inAction.myParameters.myCharacterPrimary.Awake ? AI_Wakeup.AlertStatus.Alert : AI_Wakeup.AlertStatus.Patrol);
			// ReturnCardOrOverride may substitute another animation card. The stun state, stun
			// layer and a zero-time Animator update are applied so the pose shows at once.
			if ((Object)(object)inStatCard != (Object)null && ((StatCard_Base)inStatCard).ReturnIsType(typeof(StatCard_Animation)))
			{
				StatCard_Animation animationOverride = StatCard_Base.ReturnCardOrOverride<StatCard_Animation>(inStatCard as StatCard_Animation);
				Catalog_Animations.ApplyAnimationFromCard(combatant, animationOverride, Catalog_Animations.OverrideStates.Stun, true);
				combatant.SetState(StateList.Stun);
				combatant.myAnimator.SetLayerAnimation("Stun");
				combatant.myAnimator.myAnim.Update(0f);
			}
			// Wandering stays enabled only when Bool1 is set and the faction is Enemy; any other
			// combination disables it.
			combatant.wanderingDisabled = !inAction.myParameters.Bool1 || inAction.myParameters.myCharacterPrimary.Faction != Factions.Enemy;
			list2.Add(combatant);
			list3.Add(charData);
		}
		for (int k = 0; k < list2.Count; k++)
		{
			// With OnlySquadLeaderGetsSerial set, only the first spawned combatant gets the
			// serial. For a squad that is the leader, or the first member when there is no leader.
			if (!inAction.myParameters.myCharacterPrimary.OnlySquadLeaderGetsSerial || k == 0)
			{
				list2[k].SetSerialNumber(inAction.myParameters.myCharacterPrimary.SerialNumber);
			}
		}
		// Placement happens before the squad is assigned, because list2[0].myRoom is read below
		// when joining an existing squad.
		if (!GiveCharactersToLocation(list2, inAction.myParameters.Location, inAction.myParameters.myCharacterPrimary.mySpawnMethod))
		{
			Debug.LogWarning((object)("FAILED TO SPAWN " + list2.Count + " characters!!"));
			foreach (Target_Object item in list2)
			{
				item.DeSpawn();
			}
			return true;
		}
		// Faction Any resolves to the first card's DefaultFaction.
		Factions factions = ((inAction.myParameters.myCharacterPrimary.Faction == Factions.Any) ? list[0].DefaultFaction : inAction.myParameters.myCharacterPrimary.Faction);
		(inAction.myParameters.Bool1 ? list2[0].myRoom.ReturnSquadInRoomByTeam(factions, true) : Squad_Main.CreateSquad(factions)).AddMembers(list3);
		return true;
	}

	/// <summary>
	/// Kills or removes every qualified character found by location. The death flag is set first,
	/// so it is already on the combatant when KillMe or RemoveFromGame runs.
	/// </summary>
	public static bool Act_KillUnit(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		for (int i = 0; i < foundChars.Count; i++)
		{
			if ((Object)(object)foundChars[i].myType_Combatant != (Object)null)
			{
				foundChars[i].myType_Combatant.GiveDeathFlag(DeathFlags.GodKilled);
				if (inAction.myParameters.Bool2)
				{
					// Bool2 clears incapForced before the kill call runs.
					foundChars[i].myType_Combatant.incapForced = false;
				}
			}
			// Bool1 removes the target from the game instead of killing it.
			if (inAction.myParameters.Bool1)
			{
				foundChars[i].RemoveFromGame();
			}
			else
			{
				foundChars[i].KillMe();
			}
		}
		return true;
	}

	/// <summary>
	/// TacBar and Trauma are always refreshed. Bool1 chooses AllCorpus over OneCorpus, and Respawn
	/// is added unless Bool2 is set. For example, with both flags false the refresh covers TacBar,
	/// Trauma, OneCorpus and Respawn.
	/// </summary>
	public static bool Act_HealSquad(Event_System.Action inAction)
	{
		List<Career_Data.RefreshList> list = new List<Career_Data.RefreshList>
		{
			Career_Data.RefreshList.TacBar,
			Career_Data.RefreshList.Trauma
		};
		list.Add(inAction.myParameters.Bool1 ? Career_Data.RefreshList.AllCorpus : Career_Data.RefreshList.OneCorpus);
		if (!inAction.myParameters.Bool2)
		{
			list.Add(Career_Data.RefreshList.Respawn);
		}
		Career_Data.RefreshSquad(list, true);
		return true;
	}

	/// <summary>
	/// Same refresh as Act_HealSquad with both flags at their fullest: respawn, tac bar, trauma and
	/// every corpus.
	/// </summary>
	public static bool Act_RegenerateSquad(Event_System.Action inAction)
	{
		Career_Data.RefreshSquad(new List<Career_Data.RefreshList>
		{
			Career_Data.RefreshList.Respawn,
			Career_Data.RefreshList.TacBar,
			Career_Data.RefreshList.Trauma,
			Career_Data.RefreshList.AllCorpus
		}, true);
		return true;
	}

	public static bool Act_WakeupUnits(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		for (int i = 0; i < foundChars.Count; i++)
		{
			// Dead targets are included even when ReturnCanWakeUp rejects them.
			if (AI_Wakeup.ReturnCanWakeUp(foundChars[i], true) || foundChars[i].AmDead())
			{
				// The current "is in Combat" value is passed through myBoolOp. A true result sets
				// Combat and a false result sets Patrol.
				Controller_Base.SetAlertStatus(foundChars[i].myController, PriteVan.AlterBoolByOperator(foundChars[i].myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat, inAction.myParameters.myBoolOp) ? AI_Wakeup.AlertStatus.Combat : AI_Wakeup.AlertStatus.Patrol);
			}
		}
		return true;
	}

	public static bool Act_SwapFactions(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		// Faction Any in the attacker slot maps to Factions.None.
		Factions faction = ((inAction.myParameters.myCharacterAttacker.Faction == Factions.Any) ? Factions.None : inAction.myParameters.myCharacterAttacker.Faction);
		for (int i = 0; i < foundChars.Count; i++)
		{
			// Living combatants change faction by joining a squad of that faction in their current
			// room. Dead targets and non-combatants only get ChangeFaction.
			if (!foundChars[i].AmDead() && (Object)(object)foundChars[i].myType_Combatant != (Object)null)
			{
				foundChars[i].myRoom.ReturnSquadInRoomByTeam(faction, inAction.myParameters.Bool1).AddMember(foundChars[i].myType_Combatant.myData);
			}
			else
			{
				foundChars[i].ChangeFaction(faction);
			}
		}
		return true;
	}

	/// <summary>
	/// Returns false when no characters match or no Person_Repository carries SerialNumber.
	/// Otherwise each combatant flees to those repositories, with Bool1 and Bool2 passed through.
	/// </summary>
	public static bool Act_SendToDoor(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		if (foundChars.Count == 0)
		{
			return false;
		}
		List<Person_Repository> list = Event_Manager.ReturnObjectsBySerialAndType<Person_Repository>(inAction.myParameters.SerialNumber);
		if (list.Count == 0)
		{
			return false;
		}
		for (int i = 0; i < foundChars.Count; i++)
		{
			if ((Object)(object)foundChars[i].myType_Combatant != (Object)null)
			{
				foundChars[i].myType_Combatant.FleeToDoor(list, inAction.myParameters.Bool1, inAction.myParameters.Bool2);
			}
		}
		return true;
	}

	public static bool Act_FollowUnit(Event_System.Action inAction)
	{
		// Both the empty and the null serial return false before any lookup.
		if (inAction.myParameters.SerialNumber == "" || inAction.myParameters.SerialNumber == null)
		{
			return false;
		}
		Target_Object myTarget = Event_Manager.ReturnObjectBySerialAndType<Target_Object>(inAction.myParameters.SerialNumber);
		if ((Object)(object)myTarget == (Object)null)
		{
			return false;
		}
		// Only targets with a character component can take orders, so all others are filtered out.
		foundChars = ReturnTargetsByLocation(inAction.myParameters).FindAll((Target_Object o) => (Object)(object)o.myType_Character != (Object)null);
		for (int i = 0; i < foundChars.Count; i++)
		{
			// The order context is chosen per follower: Kill when the follower's faction can
			// attack the target, Follow otherwise.
			Orders_Manager.IssueOrder(foundChars[i].myType_Character, inAction.myParameters.Bool1, Orders_Manager.OrderTypes.Target, Combat_Manager.FactionIsAttackable(foundChars[i], myTarget) ? Orders_Manager.OrderContext.Kill : Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, myTarget.Position, Vector3.zero, myTarget, myTarget.myRoom, true, true);
		}
		return true;
	}

	/// <summary>
	/// Orders characters to pick up or use the object whose serial is SerialNumber. Returns false
	/// when the serial is empty, nothing matches, or the object has neither an item nor an
	/// interactive component.
	/// </summary>
	public static bool Act_PickUpOrUse(Event_System.Action inAction)
	{
		if (inAction.myParameters.SerialNumber == "" || inAction.myParameters.SerialNumber == null)
		{
			return false;
		}
		World_Object myTarget = Event_Manager.ReturnObjectBySerialAndType<World_Object>(inAction.myParameters.SerialNumber);
		if ((Object)(object)myTarget == (Object)null)
		{
			return false;
		}
		Item_Main component = myTarget.GetComponent<Item_Main>();
		Interactive_Main interactive_Main = myTarget.GetComponent<Interactive_Main>();
		if ((Object)(object)component == (Object)null && (Object)(object)interactive_Main == (Object)null)
		{
			return false;
		}
		foundChars = ReturnTargetsByLocation(inAction.myParameters).FindAll((Target_Object o) => (Object)(object)o.myType_Character != (Object)null);
		for (int i = 0; i < foundChars.Count; i++)
		{
			// An item component means Pickup, else Interact. The destination is the interactive's
			// interact point when it has one, else the object's position. Bool1 is passed as the
			// second order argument and also selects WalkOrder NEVER over ALWAYS.
			Orders_Manager.IssueOrder(foundChars[i].myType_Character, inAction.myParameters.Bool1, Orders_Manager.OrderTypes.Target, ((Object)(object)component != (Object)null) ? Orders_Manager.OrderContext.Pickup : Orders_Manager.OrderContext.Interact, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, ((Object)(object)interactive_Main != (Object)null) ? interactive_Main.ReturnInteractPoint() : myTarget.Position, Vector3.zero, myTarget, myTarget.myRoom, true, false, false, inAction.myParameters.Bool1 ? Orders_Manager.UnitOrder.WalkOrder.NEVER : Orders_Manager.UnitOrder.WalkOrder.ALWAYS);
		}
		return true;
	}

	/// <summary>
	/// When the chatter card reference resolves, the line is narrated through that card and the
	/// method returns early. Otherwise a random qualified character speaks or narrates String1.
	/// </summary>
	public static bool Act_UnitSays(Event_System.Action inAction)
	{
		StatCard_Chatter statCard_Chatter = Converter_Event.ReturnCardRef<StatCard_Chatter>(inAction.myParameters) as StatCard_Chatter;
		VoiceTypes voiceTypes = Converter_SC.ConvertToEnum(inAction.myParameters.Enum_String, VoiceTypes.Dialogue);
		if ((Object)(object)statCard_Chatter != (Object)null)
		{
			StatCard_Chatter myChatter = null;
			// If the resolved card fails the chatter type check, myChatter stays null and the line
			// is narrated without a card.
			if (((StatCard_Base)statCard_Chatter).ReturnIsType(typeof(StatCard_Chatter)))
			{
				myChatter = StatCard_Base.ReturnCardOrOverride<StatCard_Chatter>(statCard_Chatter as StatCard_Chatter);
			}
			// In this branch String2 is passed before String1, unlike the character branches
			// below.
			UI_Narration.NarrateLine(myChatter, inAction.myParameters.String2, inAction.myParameters.String1, voiceTypes, inAction.myParameters.Bool2);
			return true;
		}
		List<Target_Object> list = ((((Object)(object)statCard_Chatter == (Object)null)) ? FindAndReturnQualifiedCharacters(inAction.myParameters.myCharacterPrimary) : null);
		// When no character qualifies, the line is still narrated with no speaker, so the action
		// never goes silent for lack of a speaker.
		if (list == null || list.Count == 0)
		{
			UI_Narration.NarrateLine(null, inAction.myParameters.String2, inAction.myParameters.String1, voiceTypes, inAction.myParameters.Bool2);
		}
		else if (!inAction.myParameters.Bool1)
		{
			// Bool1 false makes the character speak String1 in the world; Bool1 true narrates it
			// through UI_Narration with that character as speaker.
			list.RandomElement().SpeakLine(inAction.myParameters.String1);
		}
		else
		{
			UI_Narration.NarrateLine(list.RandomElement(), inAction.myParameters.String1, voiceTypes, inAction.myParameters.Bool2);
		}
		return true;
	}

	/// <summary>
	/// String1 holds comma-separated module names. The method returns false when String1 is empty,
	/// the list converts to nothing, or no character qualifies.
	/// </summary>
	public static bool Act_SetAIModule(Event_System.Action inAction)
	{
		if (inAction.myParameters.String1.Length == 0)
		{
			return false;
		}
		foundChars = FindAndReturnQualifiedCharacters(inAction.myParameters.myCharacterPrimary);
		List<string> list = TextFormatter.ConvertCommasToArray(inAction.myParameters.String1);
		if (list.Count == 0 || foundChars.Count == 0)
		{
			return false;
		}
		for (int i = 0; i < foundChars.Count; i++)
		{
			Controller_NPC.AssignModulesToController(foundChars[i].myController, list, inAction.myParameters.myBoolOp);
		}
		return true;
	}

	/// <summary>
	/// Searches by Location but sends the characters to the location named in String1.
	/// </summary>
	public static bool Act_MoveUnits(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		// With Amount 1 or more, random targets are removed until exactly Amount remain. For
		// example, 5 found with Amount 2 removes 3. Amount 0 keeps everyone.
		while (inAction.myParameters.Amount >= 1 && foundChars.Count > inAction.myParameters.Amount)
		{
			foundChars.RemoveAt(PriteVan.randNum(0, foundChars.Count - 1));
		}
		GiveCharactersToLocation(foundChars, inAction.myParameters.String1, inAction.myParameters.myCharacterPrimary.mySpawnMethod);
		return true;
	}

	/// <summary>
	/// Each target is switched on when myBoolOp is True, or when it is Toggle and the target is not
	/// currently invincible. Every other case switches it off. Bool2 works on the unbreakable state
	/// instead of invincibility.
	/// </summary>
	public static bool Act_MakeInvincible(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		for (int i = 0; i < foundChars.Count; i++)
		{
			if ((inAction.myParameters.myBoolOp == PriteVan.BoolOps.Toggle && !foundChars[i].ReturnAmInvincible()) || inAction.myParameters.myBoolOp == PriteVan.BoolOps.True)
			{
				// A duration is only passed when Amount is positive; Amount 0 or less uses the
				// overloads without a duration.
				float invinceTime = ((inAction.myParameters.Amount <= 0) ? (-1) : inAction.myParameters.Amount);
				if (inAction.myParameters.Bool2)
				{
					if (inAction.myParameters.Amount <= 0)
					{
						foundChars[i].MakeUnbreakable();
					}
					else
					{
						foundChars[i].MakeUnbreakable(invinceTime);
					}
				}
				else if (inAction.myParameters.Amount <= 0)
				{
					foundChars[i].MakeInvincible();
				}
				else
				{
					foundChars[i].MakeInvincible(invinceTime);
				}
			}
			else if (inAction.myParameters.Bool2)
			{
				foundChars[i].EndUnbreakable();
			}
			else
			{
				foundChars[i].EndInvincible();
			}
			// Bool1 also respawns dead combatants, whatever the on/off branch was.
			if (inAction.myParameters.Bool1 && foundChars[i].AmDead() && (Object)(object)foundChars[i].myType_Combatant != (Object)null)
			{
				Career_Data.RefreshCharacter(foundChars[i].myType_Combatant.myData, new List<Career_Data.RefreshList> { Career_Data.RefreshList.Respawn }, true);
			}
		}
		return true;
	}

	public static bool Act_EnableNPCZone(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		for (int i = 0; i < foundChars.Count; i++)
		{
			foreach (NPC_Area allNPCArea in foundChars[i].myPersonalInterface.allNPCAreas)
			{
				// An empty SerialNumber matches every NPC area on each target's personal
				// interface.
				if (inAction.myParameters.SerialNumber == "" || inAction.myParameters.SerialNumber == allNPCArea.SerialNumber)
				{
					allNPCArea.SetEnabled(PriteVan.AlterBoolByOperator(((Behaviour)allNPCArea).enabled, inAction.myParameters.myBoolOp));
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Tries SerialNumber first and returns those objects unfiltered. Only when that yields nothing
	/// are all Target_Objects filtered by TrimUnqualifiedCharacters. The result is also stored in
	/// the shared foundChars.
	/// </summary>
	public static List<Target_Object> FindAndReturnQualifiedCharacters(Event_System.Parameters_Character inCharacterParams)
	{
		foundChars = new List<Target_Object>();
		// The non-short-circuit & still evaluates both comparisons; neither comparison throws on
		// null, so the result matches &&.
		if ((inCharacterParams.SerialNumber != "") & (inCharacterParams.SerialNumber != null))
		{
			foundChars = Event_Manager.ReturnObjectsBySerialAndType<Target_Object>(inCharacterParams.SerialNumber);
		}
		if (foundChars.Count == 0)
		{
			foundChars = TrimUnqualifiedCharacters(Event_Manager.ReturnObjectsByType<Target_Object>(), inCharacterParams);
		}
		return foundChars;
	}

	/// <summary>
	/// Keeps objects that are non-null, are not menu-dummy combatants, match the character target
	/// type, and match the faction, with Factions.Any passed as the third argument of the faction
	/// match.
	/// </summary>
	public static List<Target_Object> TrimUnqualifiedCharacters(List<Target_Object> inDudes, Event_System.Parameters_Character inCharacterParams)
	{
		return inDudes.FindAll((Target_Object o) => ((Object)(object)o != (Object)null) ? ((((Object)(object)o.myType_Combatant == (Object)null) || !o.myType_Combatant.amMenuDummy) ? (Event_ConditionFunctions.ReturnMatch_TargetType_Character(inCharacterParams, o) ? Event_ConditionFunctions.ReturnMatch_Faction(inCharacterParams.Faction, o.myFaction, Factions.Any) : false) : false) : false);
	}

	/// <summary>
	/// Creates Amount items (at least one) at the origin, places them all, and only then applies
	/// the quest flag, spawn effect and start velocity. This order makes those steps act on the
	/// placed items.
	/// </summary>
	public static bool Act_SpawnItem(Event_System.Action inAction)
	{
		List<Item_Main> list = new List<Item_Main>();
		for (int i = 0; i < inAction.myParameters.Amount || i < 1; i++)
		{
			Item_Main item_Main = Item_DataAssigner.Create_Item(inAction.myParameters.myItem.Item, null, Vector3.zero, Quaternion.identity);
			if (inAction.myParameters.myItem.MissionOnly)
			{
				item_Main.myData.myItemTraits.Add(ItemTraits.MissionOnly);
			}
			if (inAction.myParameters.myItem.Registered)
			{
				item_Main.myData.RegisterMe();
			}
			item_Main.SetSerialNumber(inAction.myParameters.myItem.SerialNumber);
			((Object)item_Main).name = ((Object)item_Main).name + "_" + inAction.myParameters.Location;
			list.Add(item_Main);
		}
		GiveItemsToLocation(list, inAction.myParameters.Location, inAction.myParameters.myItem.mySpawnMethod);
		for (int j = 0; j < list.Count; j++)
		{
			if (inAction.myParameters.myItem.AmQuest)
			{
				list[j].QuestObject_Assign();
			}
			if (inAction.myParameters.Bool2)
			{
				list[j].SpawnPoof();
			}
			// Bool1 applies the card's StartVelocity, but only to items that have a rigidbody.
			if (inAction.myParameters.Bool1 && (Object)(object)list[j].myRigidbody != (Object)null)
			{
				list[j].myRigidbody.velocity = inAction.myParameters.myItem.StartVelocity;
			}
		}
		return true;
	}

	public static bool Act_KillItem(Event_System.Action inAction)
	{
		List<Item_Main> list = ReturnMobObjsByLocation<Item_Main>(inAction);
		for (int i = 0; i < list.Count; i++)
		{
			// Bool2 spares quest items. Bool1 despawns the rest, and otherwise they break.
			if (!inAction.myParameters.Bool2 || !list[i].AmQuest())
			{
				if (inAction.myParameters.Bool1)
				{
					list[i].DeSpawn();
				}
				else
				{
					list[i].BreakMe();
				}
			}
		}
		return true;
	}

	public static bool Act_GiveGear(Event_System.Action inAction)
	{
		foundChars = ReturnTargetsByLocation(inAction.myParameters);
		// Equips at most max(Amount, 1) of the found characters in list order; Amount 0 still
		// equips one.
		for (int i = 0; i < Mathf.Min(foundChars.Count, Mathf.Max(inAction.myParameters.Amount, 1)); i++)
		{
			if (!((Object)(object)foundChars[i] == (Object)null) && !((Object)(object)foundChars[i].myType_Combatant == (Object)null))
			{
				if (typeof(StatCard_Armor).IsAssignableFrom(((object)inAction.myParameters.myItem.Item).GetType()))
				{
					Item_Armor item_Armor = Char_DataAssigner.GiveArmorToCharacter(Catalog_Armor.GenerateArmor(inAction.myParameters.myItem.Item as StatCard_Armor), foundChars[i].myType_Combatant, true);
					item_Armor.SetSerialNumber(inAction.myParameters.myItem.SerialNumber);
				}
				else if (typeof(StatCard_Weapon).IsAssignableFrom(((object)inAction.myParameters.myItem.Item).GetType()))
				{
					// Int1 and Int2 are clamped to 0..1, so 5 becomes 1 and -2 becomes 0. An item
					// card that is neither armor nor weapon gives nothing.
					int default_walking = ((inAction.myParameters.Int1 < 0) ? 0 : ((inAction.myParameters.Int1 > 1) ? 1 : inAction.myParameters.Int1));
					int default_aiming = ((inAction.myParameters.Int2 < 0) ? 0 : ((inAction.myParameters.Int2 > 1) ? 1 : inAction.myParameters.Int2));
					Item_Held item_Held = Char_DataAssigner.GiveItemToCharacter(Catalog_Weapons.GenerateWeapon(inAction.myParameters.myItem.Item as StatCard_Weapon), foundChars[i].myType_Combatant, default_walking, default_aiming);
					item_Held.SetSerialNumber(inAction.myParameters.myItem.SerialNumber);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Has two modes. When items carry SerialNumber, those items are removed (optionally only ones
	/// made from the given card). When none match but a card is given, matching armor and held or
	/// stowed weapons are stripped from the targets found by location.
	/// </summary>
	public static bool Act_RemoveGear(Event_System.Action inAction)
	{
		foundItems = Event_Manager.ReturnObjectsBySerialAndType<Item_Main>(inAction.myParameters.SerialNumber);
		if ((Object)(object)inAction.myParameters.myItem.Item != (Object)null)
		{
			// With a card set, items whose card differs are dropped from the serial matches.
			foundItems.RemoveAll((Item_Main o) => (Object)(object)o.myData.myCard != (Object)(object)inAction.myParameters.myItem.Item);
		}
		// When Bool1 is set and items matched, foundChars is left as it is, because the loop below
		// ignores ownership in that case.
		foundChars = ((inAction.myParameters.Bool1 && foundItems.Count > 0) ? foundChars : ReturnTargetsByLocation(inAction.myParameters));
		if (foundItems.Count > 0)
		{
			for (int i = 0; i < foundItems.Count; i++)
			{
				// Without Bool1, an item is only removed when its owner is among the targets found
				// by location.
				if (inAction.myParameters.Bool1 || foundChars.Contains(foundItems[i].myOwner))
				{
					if (typeof(Item_Armor).IsAssignableFrom(((object)foundItems[i]).GetType()))
					{
						if ((Object)(object)foundItems[i].myOwner != (Object)null)
						{
							Combatant_Base myOwner = foundItems[i].myOwner;
							Catalog_Armor.ArmorSlots slot = (foundItems[i] as Item_Armor).mySlot;
							// Bool2 turns armor into debris instead of despawning it; either way
							// the slot is then cleared from the owner's data.
							if (inAction.myParameters.Bool2)
							{
								myOwner.TurnArmorToDebris(slot);
							}
							else
							{
								myOwner.DespawnArmor(slot);
							}
							myOwner.myData.RemoveArmor(slot);
						}
					}
					else if (typeof(Item_Held).IsAssignableFrom(((object)foundItems[i]).GetType()))
					{
						// For held items, Bool2 means drop rather than despawn, and it only acts
						// when the item has an owner.
						if (!inAction.myParameters.Bool2)
						{
							foundItems[i].DeSpawn();
						}
						else if ((Object)(object)foundItems[i].myOwner != (Object)null)
						{
							foundItems[i].myOwner.DropHeld(foundItems[i] as Item_Held);
						}
					}
				}
			}
		}
		else if ((Object)(object)inAction.myParameters.myItem.Item != (Object)null)
		{
			for (int j = 0; j < foundChars.Count; j++)
			{
				if (!((Object)(object)foundChars[j].myType_Combatant == (Object)null))
				{
					if (typeof(StatCard_Armor).IsAssignableFrom(((object)inAction.myParameters.myItem.Item).GetType()))
					{
						Catalog_Armor.ArmorSlots slot2 = (inAction.myParameters.myItem.Item as StatCard_Armor).Slot;
						// Armor is only stripped when the target's slot holds armor built from
						// this exact card.
						if (foundChars[j].myType_Combatant.myArmorSlots.ContainsKey(slot2) && (Object)(object)foundChars[j].myType_Combatant.myArmorSlots[slot2].myData.myCard == (Object)(object)inAction.myParameters.myItem.Item)
						{
							if (inAction.myParameters.Bool2)
							{
								foundChars[j].myType_Combatant.TurnArmorToDebris(slot2);
							}
							else
							{
								foundChars[j].myType_Combatant.DespawnArmor(slot2);
							}
							foundChars[j].myType_Combatant.myData.RemoveArmor(slot2);
						}
						continue;
					}
					if (!typeof(StatCard_Weapon).IsAssignableFrom(((object)inAction.myParameters.myItem.Item).GetType()))
					{
						continue;
					}
					List<Item_Held> list = foundChars[j].myType_Combatant.ReturnAllHeldAndStowedItems();
					for (int k = 0; k < list.Count; k++)
					{
						if ((Object)(object)list[k] != (Object)null && (Object)(object)list[k].myData.myCard == (Object)(object)inAction.myParameters.myItem.Item)
						{
							if (!inAction.myParameters.Bool2)
							{
								list[k].DeSpawn();
							}
							else
							{
								foundChars[j].myType_Combatant.DropHeld(list[k]);
							}
						}
					}
				}
			}
		}
		return true;
	}

	public static bool Act_SetFlashlight(Event_System.Action inAction)
	{
		foundChars = FindAndReturnQualifiedCharacters(inAction.myParameters.myCharacterPrimary);
		int num = 0;
		// Changes at most Amount combatants, so Amount 0 changes none. Non-combatants are skipped
		// and do not count toward the limit.
		for (int i = 0; i < foundChars.Count && num < inAction.myParameters.Amount; i++)
		{
			if (!((Object)(object)foundChars[i].myType_Combatant == (Object)null))
			{
				// A true result from applying myBoolOp to "has a flashlight" adds one, and a false
				// result removes it.
				if (PriteVan.AlterBoolByOperator(foundChars[i].myType_Combatant.HaveFlashlight(), inAction.myParameters.myBoolOp))
				{
					foundChars[i].myType_Combatant.AddFlashlight();
				}
				else
				{
					foundChars[i].myType_Combatant.RemoveFlashlight();
				}
				num++;
			}
		}
		return true;
	}

	public static bool Act_OpenLocker(Event_System.Action inAction)
	{
		List<Addon_LockerStorage> list = Event_Manager.ReturnObjectsBySerialAndType<Addon_LockerStorage>(inAction.myParameters.SerialNumber);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].OpenLockerInteractive();
		}
		return true;
	}

	public static bool Act_ClearAwayWeapons(Event_System.Action inAction)
	{
		Room_Main room_Main = null;
		// A non-empty Location picks a room by serial; when that is missing or finds nothing, the
		// camera's current room is used instead.
		if ((inAction.myParameters.Location != "") & (inAction.myParameters.Location != null))
		{
			room_Main = Event_Manager.ReturnObjectBySerialAndType<Room_Main>(inAction.myParameters.Location);
		}
		(room_Main ?? Cam_Main.currentRoom).DespawnAllWeapons(null, !inAction.myParameters.Bool1);
		return true;
	}

	public static bool Act_ResetPlayerLoadout(Event_System.Action inAction)
	{
		Game_Manager.currentCareer.ApplyLoadoutsToSquad(true, false);
		return true;
	}

	public static bool Act_Notification(Event_System.Action inAction)
	{
		UI_Game.NewNotification(inAction.myParameters.String1);
		return true;
	}

	public static bool Act_BooleanSet(Event_System.Action inAction)
	{
		Event_Manager.SetGlobalValue_Boolean(inAction.myParameters.String1, inAction.myParameters.myBoolOp);
		return true;
	}

	public static bool Act_IntegerSet(Event_System.Action inAction)
	{
		// The amount comes from Event_Manager.GetGlobalValue_Int with the global named in String2
		// and a number that is a random pick between Int1 and Int2 when Bool1 is set, else Int1.
		// It is then written to the global named in String1 using myMathOp.
		int amount = Event_Manager.GetGlobalValue_Int(inAction.myParameters.String2, inAction.myParameters.Bool1 ? PriteVan.randNum(inAction.myParameters.Int1, inAction.myParameters.Int2) : inAction.myParameters.Int1);
		Event_Manager.SetGlobalValue_Int(inAction.myParameters.String1, amount, inAction.myParameters.myMathOp);
		return true;
	}

	public static bool Act_SetWorldChange(Event_System.Action inAction)
	{
		// Unlike most handlers, this passes through the world-change update's own result.
		return Career_Data.UpdateWorldChangeRecord(inAction.myParameters.String1, inAction.myParameters.myBoolOp);
	}

	public static bool Act_SetStartScene(Event_System.Action inAction)
	{
		// The start scene is set only when String1 names a known custom scene; otherwise nothing
		// changes and the action still returns true.
		if (Mod_Manager.HaveCustomScene_FindByName(inAction.myParameters.String1, out var sceneRef))
		{
			Career_Data.SetStartScene(sceneRef, inAction.myParameters.String2);
		}
		return true;
	}

	/// <summary>
	/// Applies myBoolOp to the enabled state of each component of type T with the serial. With
	/// enableGameObject set, the GameObject's active state is then made to match. This helper
	/// returns true after every run.
	/// </summary>
	public static bool Act_ENABLE_WORLDOBJECT<T>(string inSerialNumber, PriteVan.BoolOps inBoolOp, bool enableGameObject) where T : World_Object
	{
		List<T> list = Event_Manager.ReturnObjectsBySerialAndType<T>(inSerialNumber);
		for (int i = 0; i < list.Count; i++)
		{
			if (!((Object)(object)list[i] == (Object)null))
			{
				((Behaviour)list[i]).enabled = PriteVan.AlterBoolByOperator(((Behaviour)list[i]).enabled, inBoolOp);
				if (enableGameObject)
				{
					((Component)list[i]).gameObject.SetActive(((Behaviour)list[i]).enabled);
				}
			}
		}
		return true;
	}

	public static bool Act_EnableWorldObject(Event_System.Action inAction)
	{
		Act_ENABLE_WORLDOBJECT<World_Object>(inAction.myParameters.SerialNumber, inAction.myParameters.myBoolOp, inAction.myParameters.Bool1);
		return true;
	}

	public static bool Act_EnableCutscene(Event_System.Action inAction)
	{
		// The condition is always true. OnCutsceneEnable runs only for instances that are enabled
		// and active in the hierarchy after the change, so cutscenes on inactive GameObjects are
		// skipped.
		if (Act_ENABLE_WORLDOBJECT<Cutscene.Cutscene_Instance>(inAction.myParameters.SerialNumber, inAction.myParameters.myBoolOp, inAction.myParameters.Bool1))
		{
			foreach (Cutscene.Cutscene_Instance item in Event_Manager.ReturnObjectsBySerialAndType<Cutscene.Cutscene_Instance>(inAction.myParameters.SerialNumber))
			{
				if (((Object)(object)item != (Object)null) && ((Behaviour)item).enabled && ((Behaviour)item).isActiveAndEnabled)
				{
					item.OnCutsceneEnable();
				}
			}
		}
		return true;
	}

	public static bool Act_PlayMusic(Event_System.Action inAction)
	{
		string text = inAction.myParameters.String1;
		// With String1 empty or null, the stage's track is used when a stage and track exist, else
		// the manager's default music. Otherwise "/Music/" is prefixed when that path exists, so
		// "Boss" becomes "/Music/Boss", and the raw string is used when it does not.
		text = ((inAction.myParameters.String1 == null || inAction.myParameters.String1 == "") ? (((Object)(object)Stage_Manager.currentStage != (Object)null && Stage_Manager.currentStage.ReturnTrack(false) != null) ? Stage_Manager.currentStage.ReturnTrack(false) : Stage_Manager.currentManager.defaultMusic) : (RuntimeManager.BELVELIA_DoesPathExist("/Music/" + inAction.myParameters.String1) ? ("/Music/" + inAction.myParameters.String1) : inAction.myParameters.String1));
		Music_Manager.PlayTrack(text, Music_Manager.TrackTypes.Music, 1f);
		Music_Manager.ForceTrack(Music_Manager.TrackTypes.Music);
		// Bool1 resumes the new track at the previous track's time; this runs after ForceTrack so
		// it acts on the track now playing.
		if (inAction.myParameters.Bool1)
		{
			Music_Manager.track_Music.MatchPrevTime();
		}
		return true;
	}

	public static bool Act_StopMusic(Event_System.Action inAction)
	{
		// Mod event cards read the fade value from Int1 and other cards from Amount. Only a
		// positive value is passed as the extra argument.
		int num = (inAction.AmModEventCard ? inAction.myParameters.Int1 : inAction.myParameters.Amount);
		if (num > 0)
		{
			Music_Manager.PlayTrack("NONE", Music_Manager.TrackTypes.Music, 1f, num);
		}
		else
		{
			Music_Manager.PlayTrack("NONE", Music_Manager.TrackTypes.Music, 1f);
		}
		return true;
	}

	public static bool Act_ResetMusic(Event_System.Action inAction)
	{
		Music_Manager.PlaySongForStageOrMission(Stage_Manager.currentStage);
		if (inAction.myParameters.Bool1)
		{
			Music_Manager.track_Music.MatchPrevTime();
		}
		return true;
	}

	public static bool Act_SetStageMusic(Event_System.Action inAction)
	{
		Stage_Manager.currentManager.defaultMusic = inAction.myParameters.String1;
		return true;
	}

	public static bool Act_SlowMo(Event_System.Action inAction)
	{
		if (inAction.myParameters.Int1 <= 0)
		{
			Game_Manager.SlowMo();
		}
		else
		{
			// Int1 is a percentage: 50 becomes a 0.5 factor. Int1 of 0 or less uses the default
			// SlowMo call.
			Game_Manager.SlowMo((float)inAction.myParameters.Int1 / 100f, 0.2f, 0.15f);
		}
		return true;
	}

	public static bool Act_SetStageStatus(Event_System.Action inAction)
	{
		StageCompletion stageCompletion = Converter_Event.ReturnEnum<StageCompletion>(inAction.myParameters);
		Stage_Manager.currentManager.currentStageCompletion = stageCompletion;
		return true;
	}

	public static bool Act_EndStage(Event_System.Action inAction)
	{
		Stage_Manager.EndStage();
		return true;
	}

	public static bool Act_Announcement(Event_System.Action inAction)
	{
		UI_Announcement.AnnouncementTypes announcementTypes = Converter_Event.ReturnEnum<UI_Announcement.AnnouncementTypes>(inAction.myParameters);
		List<string> newElements = new List<string>
		{
			TextFormatter.CheckForAnnouncementReplace(inAction.myParameters.String2),
			TextFormatter.CheckForAnnouncementReplace(inAction.myParameters.String3)
		};
		UI_Announcement.NewAnnouncement(announcementTypes, newElements, null, 0, null, null, inAction.myParameters.String1);
		return true;
	}

	public static bool Act_ClearAnnouncements(Event_System.Action inAction)
	{
		UI_Announcement.ClearAllAnnouncements();
		return true;
	}

	public static bool Act_TimerStart(Event_System.Action inAction)
	{
		Timer_Main.GenerateTimer(inAction.myParameters.Int1, null, null, inAction.myParameters.Bool1 ? UI_Game.currentUI_Game.Timer : null, inAction.myParameters.String1, inAction.myParameters.Bool2);
		return true;
	}

	public static bool Act_CancelAllTimers(Event_System.Action inAction)
	{
		Timer_Main.ClearAllTimers();
		return true;
	}

	public static bool Act_LoadStageWaves(Event_System.Action inAction)
	{
		return Act_LoadWaves_CurrentMission(inAction);
	}

	public static bool Act_LoadWaves_CurrentMission(Event_System.Action inAction)
	{
		// Only a stage whose exact runtime type is StatCard_Stage_Arena qualifies; subclasses fail
		// the equality check and return false.
		if (!((Object)(object)Stage_Manager.currentStage == (Object)null) && ((object)Stage_Manager.currentStage).GetType() == typeof(StatCard_Stage_Arena))
		{
			Wave_Tandem waves = Wave_Manager.GiveWaves((Stage_Manager.currentStage as StatCard_Stage_Arena).ReturnWaves(Stage_Manager.currentDifficulty), Factions.Enemy, null, Wave_Manager.TandemTypes.MissionWaves, null, AI_Wakeup.AlertStatus.Combat);
			for (int i = 0; i < waves.myWaves.Count; i++)
			{
				// Non-mod cards always enable heat-seeking on every loaded wave; mod cards use
				// Bool1.
				waves.myWaves[i].HeatseekTargets = !inAction.AmModEventCard || inAction.myParameters.Bool1;
			}
			return true;
		}
		return false;
	}

	public static bool Act_SpawnNextWave(Event_System.Action inAction)
	{
		Wave_Manager.BeginMissionWaves();
		return true;
	}

	public static bool Act_PauseSpawning(Event_System.Action inAction)
	{
		// With a serial that matches assigners, only their created waves are paused and the method
		// returns. This happens even if none of them has a created wave yet. Otherwise the global
		// spawning flag is changed.
		if ((inAction.myParameters.SerialNumber != "") & (inAction.myParameters.SerialNumber != null))
		{
			List<Squad_DataAssigner> list = Event_Manager.ReturnObjectsBySerialAndType<Squad_DataAssigner>(inAction.myParameters.SerialNumber);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].myCreatedWave != null)
				{
					list[i].myCreatedWave.PausedWave = PriteVan.AlterBoolByOperator(list[i].myCreatedWave.PausedWave, inAction.myParameters.myBoolOp);
				}
			}
			if (list.Count > 0)
			{
				return true;
			}
		}
		Wave_Manager.currentManager.SpawningPaused = PriteVan.AlterBoolByOperator(Wave_Manager.currentManager.SpawningPaused, inAction.myParameters.myBoolOp);
		return true;
	}

	public static bool Act_ForceBeginMission(Event_System.Action inAction)
	{
		if ((Object)(object)Mission_Manager.currentManager == (Object)null || Mission_Manager.currentManager.MissionsByCondition.Count == 0)
		{
			return false;
		}
		// Matching missions are gathered first and begun only after the enumeration of
		// MissionsByCondition finishes, so BeginMission never runs during that enumeration.
		List<Mission_Instance> list = new List<Mission_Instance>();
		foreach (List<Mission_Instance> value in Mission_Manager.currentManager.MissionsByCondition.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				if (value[i].mySerialNumber == inAction.myParameters.SerialNumber)
				{
					list.Add(value[i]);
				}
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			Mission_Manager.BeginMission(list[j]);
		}
		Mission_Manager.currentManager.ClearRemoveableMissions();
		return true;
	}

	public static bool Act_ToggleNeverendingWaves(Event_System.Action inAction)
	{
		foreach (Squad_DataAssigner item in Event_Manager.ReturnObjectsBySerialAndType<Squad_DataAssigner>(inAction.myParameters.SerialNumber))
		{
			item.ToggleNeverendingWave(inAction.myParameters.myBoolOp);
		}
		return true;
	}

	public static bool Act_ClearAllWaves(Event_System.Action inAction)
	{
		Wave_Manager.CancelAllWaves();
		return true;
	}

	public static bool Act_RestartScene(Event_System.Action inAction)
	{
		Game_Manager.GameTransitions.RestartLevel();
		return true;
	}

	public static bool Act_GoToScene(Event_System.Action inAction)
	{
		Transitions_Main.TransitionType transitionType = Converter_Event.ReturnEnum<Transitions_Main.TransitionType>(inAction.myParameters);
		string text;
		// An empty or null String1 uses the career's start scene. Otherwise a custom scene found
		// by name takes priority, and then String1 is used as given.
		string sceneRef = ((!(inAction.myParameters.String1 == null) && !(inAction.myParameters.String1 == "")) ? ((!Mod_Manager.HaveCustomScene_FindByName(inAction.myParameters.String1, out text)) ? inAction.myParameters.String1 : text) : Game_Manager.currentCareer.StartScene);
		// Bool1 passes the parsed transition type; otherwise the default LoadScene overload is
		// used.
		bool flag = (inAction.myParameters.Bool1 ? Game_Manager.GameTransitions.LoadScene(sceneRef, transitionType) : Game_Manager.GameTransitions.LoadScene(sceneRef));
		// The entry point is String2 when it is not empty, else the career's start-scene entry, or
		// "" without a career.
		string text2 = ((inAction.myParameters.String2 != "") ? inAction.myParameters.String2 : ((Game_Manager.currentCareer != null) ? Game_Manager.currentCareer.StartScene_Entry : ""));
		// Bool2, after a successful load, builds a fresh squad and only records the entry door.
		// Otherwise the existing squad is sent through that entry.
		if (flag && inAction.myParameters.Bool2)
		{
			Game_Manager.currentCareer.CreateMySquad(forceNewSquad: true);
			Spawn_Manager.ClearTransitionSquad();
			if (text2 != "")
			{
				Spawn_Manager.SetTransitionDoor(text2);
			}
		}
		else if (text2 != "")
		{
			Spawn_Manager.TransitionSquad(text2);
		}
		return true;
	}

	public static bool Act_PlayStage(Event_System.Action inAction)
	{
		// Returns false unless the named card is a custom stage flagged MenuType_Custom.
		StatCard_Stage_Custom statCard_Stage_Custom = StatCard_Base.ReturnCardByName<StatCard_Stage_Custom>(inAction.myParameters.CardRef_String);
		if ((Object)(object)statCard_Stage_Custom != (Object)null && statCard_Stage_Custom.MenuType_Custom)
		{
			if (inAction.myParameters.Bool1)
			{
				Career_Data.CheckAndSetQueuedStage(Game_Manager.currentCareer, statCard_Stage_Custom);
			}
			// Hubs, or Bool2, load the stage directly using the transition named in Enum_String,
			// with FadeOut when it does not parse. Other stages open the stage menu instead.
			if (statCard_Stage_Custom.AmHub || inAction.myParameters.Bool2)
			{
				Stage_Manager.StageSelectedFromMenu(statCard_Stage_Custom, Stage_Manager.currentDifficulty);
				Game_Manager.GameTransitions.LoadScene(Stage_Manager.currentStage.SceneName, Enum.TryParse<Transitions_Main.TransitionType>(inAction.myParameters.Enum_String, out var result) ? result : Transitions_Main.TransitionType.FadeOut);
			}
			else
			{
				UI_StageMenu.CreateStageMenu(statCard_Stage_Custom);
			}
			return true;
		}
		return false;
	}

	public static bool Act_QuitToMenu(Event_System.Action inAction)
	{
		Game_Manager.GameTransitions.ReturnToMenu(Enum.TryParse<Transitions_Main.TransitionType>(inAction.myParameters.Enum_String, out var result) ? result : Transitions_Main.TransitionType.FadeOut);
		return true;
	}

	public static bool Act_SaveProgress(Event_System.Action inAction)
	{
		Game_Manager.SaveCareer();
		return true;
	}

	public static bool Act_SetRoomLockout(Event_System.Action inAction)
	{
		foreach (Room_Main allRoom in Room_Main.allRooms)
		{
			// An empty SerialNumber changes the lockout flag on every room.
			if (inAction.myParameters.SerialNumber == "" || allRoom.SerialNumber == inAction.myParameters.SerialNumber)
			{
				allRoom.disableLockout = PriteVan.AlterBoolByOperator(allRoom.disableLockout, inAction.myParameters.myBoolOp);
			}
		}
		return true;
	}

	public static bool Act_SetDoorLock(Event_System.Action inAction)
	{
		// Entrances and vehicles that share the serial are both locked through the
		// Person_Repository base, with myBoolOp, Bool2 and Bool1 passed on.
		List<Person_Repository> list = new List<Person_Repository>(Event_Manager.ReturnObjectsBySerialAndType<Entrance_Base>(inAction.myParameters.SerialNumber));
		list.AddRange(Event_Manager.ReturnObjectsBySerialAndType<Vehicle_Base>(inAction.myParameters.SerialNumber));
		foreach (Person_Repository item in list)
		{
			item.LockMe(inAction.myParameters.myBoolOp, inAction.myParameters.Bool2, inAction.myParameters.Bool1);
		}
		return true;
	}

	/// <summary>
	/// Relinks the entrance with SerialNumber. A String2 naming an existing scene makes a
	/// cross-scene link; otherwise String1 names a local entrance, and Bool1 keeps the link
	/// two-way. A missing entrance still returns true.
	/// </summary>
	public static bool Act_SetDoorConnection(Event_System.Action inAction)
	{
		Entrance_Base entrance_Base = Event_Manager.ReturnObjectBySerialAndType<Entrance_Base>(inAction.myParameters.SerialNumber);
		if ((Object)(object)entrance_Base == (Object)null)
		{
			return true;
		}
		// For cross-scene links String1 is the entry point in the other scene, and any local link
		// is cleared.
		if (inAction.myParameters.String2 != null && inAction.myParameters.String2 != "" && Game_Manager.GameTransitions.ReturnSceneExists(inAction.myParameters.String2))
		{
			entrance_Base.LinkedScene_Entry = inAction.myParameters.String1;
			entrance_Base.LinkedScene = inAction.myParameters.String2;
			entrance_Base.myLinkedEntrance = null;
		}
		else
		{
			// When linking two-way, the old partner's back-link is cleared first, but only if it
			// still points here, so it is not left pointing at this entrance.
			if (inAction.myParameters.Bool1 && (Object)(object)entrance_Base.myLinkedEntrance != (Object)null && (Object)(object)entrance_Base.myLinkedEntrance.myLinkedEntrance == (Object)(object)entrance_Base)
			{
				entrance_Base.myLinkedEntrance.myLinkedEntrance = null;
			}
			// An empty String1 unlinks the entrance by setting the link to null.
			Entrance_Base myLinkedEntrance = ((inAction.myParameters.String1 == "") ? null : Event_Manager.ReturnObjectBySerialAndType<Entrance_Base>(inAction.myParameters.String1));
			entrance_Base.myLinkedEntrance = myLinkedEntrance;
			if ((Object)(object)myLinkedEntrance != (Object)null && inAction.myParameters.Bool1)
			{
				myLinkedEntrance.myLinkedEntrance = entrance_Base;
			}
		}
		// Bool2 plays the entrance's lock sound at its position, whichever branch ran.
		if (inAction.myParameters.Bool2)
		{
			Audio_Manager.PlaySound(entrance_Base.LockSound, entrance_Base.myTransform.position);
		}
		return true;
	}

	public static bool Act_PurgeSeat(Event_System.Action inAction)
	{
		List<Vehicle_Base> list = Event_Manager.ReturnObjectsBySerialAndType<Vehicle_Base>(inAction.myParameters.SerialNumber);
		if (list.Count == 0)
		{
			return true;
		}
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Evacuate();
		}
		return true;
	}

	/// <summary>
	/// Calls the method named String1 on each object with SerialNumber, passing String2, Int1,
	/// Enum1 and Bool1. Objects without a public method of that name are skipped.
	/// </summary>
	public static bool Act_RunMethod(Event_System.Action inAction)
	{
		List<World_Object> list = Event_Manager.ReturnObjectsBySerial(inAction.myParameters.SerialNumber);
		for (int i = 0; i < list.Count; i++)
		{
			// CreateDelegate throws when the found method's signature does not match
			// ActionMethodTarget. RunActionFunction catches that, and the objects after it in the
			// list are not reached.
			if (!(((object)list[i]).GetType().GetMethod(inAction.myParameters.String1) == (MethodInfo)null))
			{
				(Delegate.CreateDelegate(typeof(ActionMethodTarget), list[i], inAction.myParameters.String1) as ActionMethodTarget)(inAction.myParameters.String2, inAction.myParameters.Int1, inAction.myParameters.Enum1, inAction.myParameters.Bool1);
			}
		}
		return true;
	}

	public static bool Act_RunDynamicMethod(Event_System.Action inAction)
	{
		// String2 is a comma-separated argument list; a string that is blank after removing spaces
		// means zero arguments.
		List<string> list = ((inAction.myParameters.String2.Replace(" ", "").Length == 0) ? new List<string>() : TextFormatter.ConvertCommasToArray(inAction.myParameters.String2, removeAllSpaces: false));
		Type[] array = new Type[list.Count];
		object[] array2 = new object[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			string text = list[i];
			// A value wrapped in single quotes becomes a string with the quotes stripped, so 'hi'
			// becomes "hi".
			if (text.Length >= 2 && text.Substring(0, 1) == "'" && text.Substring(text.Length - 1, 1) == "'")
			{
				array2[i] = TextFormatter.RemoveCharactersFromFrontAndBack(text, "'");
				array[i] = typeof(string);
			}
			else if (text.Length >= 2 && text.Substring(0, 1) == "(" && text.Substring(text.Length - 1, 1) == ")")
			{
				text = text.Replace("(", "").Replace(")", "");
				while (text.Contains("  "))
				{
					text = text.Replace("  ", " ");
				}
				text = TextFormatter.RemoveSpaceFromFrontAndBack(text);
				List<string> list2 = TextFormatter.ConvertToArray(text, " ", false);
				float[] array3 = new float[list2.Count];
				for (int j = 0; j < list2.Count; j++)
				{
					// A number that does not parse is left at 0, so (1 x 3) becomes a Vector3 of
					// 1, 0, 3.
					if (float.TryParse(list2[j], NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
					{
						array3[j] = result;
					}
				}
				if (array3.Length == 2)
				{
					array2[i] = new Vector2(array3[0], array3[1]);
					array[i] = typeof(Vector2);
				}
				else if (array3.Length == 3)
				{
					array2[i] = new Vector3(array3[0], array3[1], array3[2]);
					array[i] = typeof(Vector3);
				}
				else if (array3.Length == 4)
				{
					array2[i] = new Vector4(array3[0], array3[1], array3[2], array3[3]);
					array[i] = typeof(Vector4);
				}
			}
			else if (bool.TryParse(text, out var result2))
			{
				array2[i] = result2;
				array[i] = typeof(bool);
			}
			else if (text.Contains(".") && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var result3))
			{
				array2[i] = result3;
				array[i] = typeof(float);
			}
			else if (int.TryParse(text, out var result4))
			{
				array2[i] = result4;
				array[i] = typeof(int);
			}
			else if (text.Contains("."))
			{
				int num = text.LastIndexOf(".");
				if (num >= 0)
				{
					string inString = text.Substring(0, num).Replace(".", "+");
					string inString2 = text.Substring(num + 1, text.Length - num - 1);
					array[i] = PriteVan.GetEnumType(inString);
					if (array[i] != null)
					{
						// Enum.Parse throws for an unknown member; RunActionFunction catches that.
						array2[i] = Enum.Parse(array[i], inString2);
					}
				}
			}
			// Any argument whose type could not be determined stops the whole call with a warning
			// before anything is invoked.
			if (array[i] == null)
			{
				Debug.LogWarning((object)$"RunMethod FAILED on element [{i}] with ({list.Count}) parameters, failed on: {text}");
				return true;
			}
		}
		for (int k = 0; k < array.Length; k++)
		{
			Debug.Log((object)$"<color=black>Param {k}: {array2[k]}  ->  {array[k]}</color>");
		}
		// A Location naming a class calls a static method on it, and only when the class is in
		// this assembly. Otherwise the method is looked up on each object with SerialNumber.
		if (inAction.myParameters.Location != "" && inAction.myParameters.Location != null)
		{
			Type type = PriteVan.GetClassType(inAction.myParameters.Location);
			Debug.Log((object)("CLASS TEST: " + type));
			if (type != null && type.Assembly == typeof(Event_ActionFunctions).Assembly)
			{
				// The lookup needs an exact match of name and parsed argument types, so passing 3
				// finds a method taking int but not one taking float.
				MethodInfo method = type.GetMethod(inAction.myParameters.String1, array);
				if (method == null)
				{
					Debug.Log((object)("RunMethod Not Found: <color=red>" + inAction.myParameters.String1 + "</color>"));
				}
				else
				{
					Debug.Log((object)("RunMethod Found: <color=white>" + method + "</color>"));
					method.Invoke(null, array2);
				}
			}
		}
		else
		{
			List<World_Object> list3 = Event_Manager.ReturnObjectsBySerial(inAction.myParameters.SerialNumber);
			for (int num2 = 0; num2 < list3.Count; num2++)
			{
				MethodInfo method2 = ((object)list3[num2]).GetType().GetMethod(inAction.myParameters.String1, array);
				if (method2 == null)
				{
					Debug.Log((object)("RunMethod Not Found: <color=red>" + inAction.myParameters.String1 + "</color>"));
				}
				else
				{
					Debug.Log((object)("RunMethod Found: <color=white>" + method2 + "</color>"));
					method2.Invoke(list3[num2], array2);
				}
			}
		}
		return true;
	}

	public static bool Act_GiveInteractivePurpose(Event_System.Action inAction)
	{
		return ACT_GIVEPURPOSE_INTERACTIVE(inAction, inAction.myParameters.Int1);
	}

	public static bool Act_GiveInteractiveTask(Event_System.Action inAction)
	{
		return ACT_GIVEPURPOSE_INTERACTIVE(inAction, inAction.myParameters.Amount);
	}

	/// <summary>
	/// Gives a cloned copy of the configured interactive purpose to randomly chosen interactives
	/// with SerialNumber. inAmount 0 or less gives one to every match, and a positive value caps
	/// the count.
	/// </summary>
	private static bool ACT_GIVEPURPOSE_INTERACTIVE(Event_System.Action inAction, int inAmount)
	{
		List<Interactive_Main> list = Event_Manager.ReturnObjectsBySerialAndType<Interactive_Main>(inAction.myParameters.SerialNumber);
		List<Interactive_Main> list2 = new List<Interactive_Main>();
		List<string> list3 = new List<string>(inAction.myParameters.myInteractivePurpose.Get_PopupComplete);
		// With Bool2 set, completion popups are handed out without repeats, but only when there
		// are at least as many popups as targets. For example, 3 popups and 2 targets gives two
		// different popups, while 1 popup and 3 targets reuses it.
		bool flag = (inAction.myParameters.Bool2 ? (!(list3.Count < list.Count)) : false);
		while ((inAmount <= 0 || list2.Count < inAmount) && list.Count > 0)
		{
			Interactive_Main interactive_Main = list.RandomElement();
			list2.Add(interactive_Main);
			list.Remove(interactive_Main);
			InteractivePurpose myPurpose = InteractivePurpose.ClonePurpose(inAction.myParameters.myInteractivePurpose);
			// Bool1 replaces the clone's popup list with one randomly picked entry from the
			// configured list.
			if (inAction.myParameters.Bool1)
			{
				myPurpose.Get_PopupComplete = new List<string>();
				int index = PriteVan.randNum(0, list3.Count - 1);
				myPurpose.Get_PopupComplete.Add(list3[index]);
				if (flag)
				{
					list3.RemoveAt(index);
				}
			}
			interactive_Main.AddPurpose(myPurpose);
		}
		return true;
	}

	public static bool Act_GiveEventAreaPurpose(Event_System.Action inAction)
	{
		return Act_GIVEPURPOSE_EVENT(inAction, inAction.myParameters.Int1);
	}

	public static bool Act_GiveZoneTask(Event_System.Action inAction)
	{
		// Amount 0 or less becomes -1, which the helper treats as every match.
		return Act_GIVEPURPOSE_EVENT(inAction, (inAction.myParameters.Amount > 0) ? inAction.myParameters.Amount : (-1));
	}

	/// <summary>
	/// Unlike the interactive and target helpers, here only a negative inAmount means unlimited.
	/// Act_GiveEventAreaPurpose passing Int1 0 therefore gives no area a purpose.
	/// </summary>
	public static bool Act_GIVEPURPOSE_EVENT(Event_System.Action inAction, int inAmount)
	{
		List<Event_Area> list = Event_Manager.ReturnObjectsBySerialAndType<Event_Area>(inAction.myParameters.SerialNumber);
		List<Event_Area> list2 = new List<Event_Area>();
		while ((inAmount < 0 || list2.Count < inAmount) && list.Count > 0)
		{
			Event_Area area = list.RandomElement();
			list2.Add(area);
			list.Remove(area);
			EventAreaPurpose newPurpose = EventAreaPurpose.ClonePurpose(inAction.myParameters.myEventAreaPurpose);
			area.AddPurpose(newPurpose);
		}
		return true;
	}

	public static bool Act_ClearTasks(Event_System.Action inAction)
	{
		// The purposes are copied into a new list first, so the loop works on a snapshot rather
		// than on the collection Event_Manager returned.
		List<EventPurpose> list = new List<EventPurpose>(Event_Manager.ReturnPurposesBySerialNumber(inAction.myParameters.SerialNumber));
		Debug.Log((object)("<color=yellow>Clearing " + list.Count.ToString() + " Event Purposes from list</color>"));
		for (int i = 0; i < list.Count; i++)
		{
			list[i].myOwner.EndPurpose(list[i]);
		}
		return true;
	}

	public static bool Act_AlterSerial(Event_System.Action inAction)
	{
		return ACT_SERIALNUMBER(inAction, inAction.myParameters.Int1);
	}

	public static bool Act_SetSerialNumber(Event_System.Action inAction)
	{
		// An Amount of 0 is written back into the parameters as -1 before the call, which the
		// helper treats as every match.
		return ACT_SERIALNUMBER(inAction, inAction.myParameters.Amount = ((inAction.myParameters.Amount != 0) ? inAction.myParameters.Amount : (-1)));
	}

	/// <summary>
	/// Moves objects from SerialNumber to the serial in String1 in random order until inAmount have
	/// changed. A negative inAmount changes all of them, and 0 changes none.
	/// </summary>
	public static bool ACT_SERIALNUMBER(Event_System.Action inAction, int inAmount)
	{
		List<World_Object> list = Event_Manager.ReturnObjectsBySerial(inAction.myParameters.SerialNumber);
		int num = 0;
		while ((inAmount < 0 || num < inAmount) && list.Count > 0)
		{
			World_Object world_Object = list.RandomElement();
			num++;
			list.Remove(world_Object);
			Debug.Log((object)("<color=white>" + ((Object)world_Object).name + "</color> changed serials from <color=white>" + inAction.myParameters.SerialNumber + "</color> to <color=white>" + inAction.myParameters.String1 + "</color>\n in room " + ((Object)world_Object.myRoom).name + " (" + num + " out of " + inAmount + ")"));
			world_Object.SetSerialNumber(inAction.myParameters.String1);
		}
		return true;
	}

	public static bool Act_LockInteractivePurpose(Event_System.Action inAction)
	{
		List<EventPurpose> list = new List<EventPurpose>(Event_Manager.ReturnPurposesBySerialNumber(inAction.myParameters.SerialNumber));
		Debug.Log((object)("<color=yellow>" + (inAction.myParameters.Bool1 ? "Locking " : "Unlocking ") + "<color=white>" + list.Count + "</color> Event Purposes with serial <color=white>" + inAction.myParameters.SerialNumber + "</color></color>"));
		for (int i = 0; i < list.Count; i++)
		{
			if (typeof(InteractivePurpose).IsAssignableFrom(((object)list[i]).GetType()))
			{
				(list[i] as InteractivePurpose).SetLockedStatus(inAction.myParameters.Bool1);
			}
		}
		return true;
	}

	public static bool Act_LockInteractiveTask(Event_System.Action inAction)
	{
		List<EventPurpose> list = new List<EventPurpose>(Event_Manager.ReturnPurposesBySerialNumber(inAction.myParameters.SerialNumber));
		for (int i = 0; i < list.Count; i++)
		{
			if (typeof(InteractivePurpose).IsAssignableFrom(((object)list[i]).GetType()))
			{
				(list[i] as InteractivePurpose).SetLockedStatus(inAction.myParameters.myBoolOp);
			}
		}
		return true;
	}

	public static bool Act_GiveTargetPurpose(Event_System.Action inAction)
	{
		return Act_GIVEPURPOSE_TARGET(inAction, inAction.myParameters.Int1);
	}

	public static bool Act_GiveDestroyTask(Event_System.Action inAction)
	{
		return Act_GIVEPURPOSE_TARGET(inAction, inAction.myParameters.Amount);
	}

	/// <summary>
	/// Same selection and popup rules as ACT_GIVEPURPOSE_INTERACTIVE, applied to Interactive_Target
	/// objects with a cloned TargetPurpose.
	/// </summary>
	public static bool Act_GIVEPURPOSE_TARGET(Event_System.Action inAction, int inAmount)
	{
		List<Interactive_Target> list = Event_Manager.ReturnObjectsBySerialAndType<Interactive_Target>(inAction.myParameters.SerialNumber);
		List<Interactive_Target> list2 = new List<Interactive_Target>();
		List<string> list3 = new List<string>(inAction.myParameters.myTargetPurpose.Get_PopupComplete);
		bool flag = (inAction.myParameters.Bool2 ? (!(list3.Count < list.Count)) : false);
		while ((inAmount <= 0 || list2.Count < inAmount) && list.Count > 0)
		{
			Interactive_Target interactive_Target = list.RandomElement();
			list2.Add(interactive_Target);
			list.Remove(interactive_Target);
			TargetPurpose myPurpose = TargetPurpose.ClonePurpose(inAction.myParameters.myTargetPurpose);
			if (inAction.myParameters.Bool1)
			{
				myPurpose.Get_PopupComplete = new List<string>();
				int index = PriteVan.randNum(0, list3.Count - 1);
				myPurpose.Get_PopupComplete.Add(list3[index]);
				if (flag)
				{
					list3.RemoveAt(index);
				}
			}
			interactive_Target.AddPurpose(myPurpose);
		}
		return true;
	}

	public static bool Act_SetTogglable(Event_System.Action inAction)
	{
		foreach (Toggleable_Main item in Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Main>(inAction.myParameters.SerialNumber))
		{
			// The activator is set before the state change, so the change already has the
			// activating character and interactive available.
			item.SetActivator(inAction.ActivatingCharacter, inAction.ActivatingInteractive);
			item.SetState(inAction.myParameters.myBoolOp);
			// Bool1 also sets stated toggleables to the numbered state in Int1.
			if (inAction.myParameters.Bool1 && typeof(Toggleable_Stated).IsAssignableFrom(((object)item).GetType()))
			{
				(item as Toggleable_Stated).SetState(inAction.myParameters.Int1);
			}
		}
		// Controllers sharing the serial get their automator state changed with the same operator.
		foreach (Toggleable_Controller item2 in Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Controller>(inAction.myParameters.SerialNumber))
		{
			item2.SetAutomatorState(inAction.myParameters.myBoolOp);
		}
		return true;
	}

	public static bool Act_FlashObject(Event_System.Action inAction)
	{
		Color val = Color.white;
		int num = 20;
		int num2 = 3;
		// Non-mod cards always flash white with 20 and 3. Mod cards take Int1 and Int2 as given,
		// even 0, and an HTML colour in String1 such as "#FF0000"; an unparsable colour stays
		// white.
		if (inAction.AmModEventCard)
		{
			if (ColorUtility.TryParseHtmlString(inAction.myParameters.String1, out var color))
			{
				val = color;
			}
			num = inAction.myParameters.Int1;
			num2 = inAction.myParameters.Int2;
		}
		foreach (World_Object item in Event_Manager.ReturnObjectsBySerialAndType<World_Object>(inAction.myParameters.SerialNumber))
		{
			item.FlashColor(val, num, num2);
		}
		return true;
	}

	public static bool Act_SetHazardEnable(Event_System.Action inAction)
	{
		foreach (Hazard_Toggleable item in Event_Manager.ReturnObjectsBySerialAndType<Hazard_Toggleable>(inAction.myParameters.SerialNumber))
		{
			item.SetAutomation(inAction.myParameters.myBoolOp);
		}
		return true;
	}

	public static bool Act_SetSpawnerActive(Event_System.Action inAction)
	{
		foreach (DataAssigner item in Event_Manager.ReturnObjectsBySerialAndType<DataAssigner>(inAction.myParameters.SerialNumber))
		{
			if ((Object)(object)item != (Object)null)
			{
				// StartMe is called after the flag changes, so the spawner reacts to its new
				// state.
				item.SpawnEnabled = PriteVan.AlterBoolByOperator(item.SpawnEnabled, inAction.myParameters.myBoolOp);
				item.StartMe("Event: SpawnerActive");
			}
		}
		return true;
	}

	public static bool Act_CameraAreaOn(Event_System.Action inAction)
	{
		foreach (Camera_Area item in Event_Manager.ReturnObjectsBySerialAndType<Camera_Area>(inAction.myParameters.SerialNumber))
		{
			item.SetOn(PriteVan.AlterBoolByOperator(item.amOn, inAction.myParameters.myBoolOp));
		}
		return true;
	}

	public static bool Act_PayoutCash(Event_System.Action inAction)
	{
		return true;
	}

	public static bool Act_PayoutXP(Event_System.Action inAction)
	{
		return true;
	}

	public static bool Act_PayoutItem(Event_System.Action inAction)
	{
		return true;
	}

	public static bool Act_SetLoadout(Event_System.Action inAction)
	{
		// Bool1 removes the card name from the career's loadouts, and otherwise it is added.
		// Act_SetWardrobe follows the same rule for wardrobes.
		if (inAction.myParameters.Bool1)
		{
			Game_Manager.currentCareer.myLoadouts.Remove(inAction.myParameters.CardRef_String);
		}
		else
		{
			Game_Manager.currentCareer.myLoadouts.Add(inAction.myParameters.CardRef_String);
		}
		return true;
	}

	public static bool Act_SetWardrobe(Event_System.Action inAction)
	{
		if (inAction.myParameters.Bool1)
		{
			Game_Manager.currentCareer.myWardrobes.Remove(inAction.myParameters.CardRef_String);
		}
		else
		{
			Game_Manager.currentCareer.myWardrobes.Add(inAction.myParameters.CardRef_String);
		}
		return true;
	}

	public static bool Act_SetQuestStatus(Event_System.Action inAction)
	{
		foreach (Mobile_Object item in ReturnMobObjsByLocation<Mobile_Object>(inAction))
		{
			// A true result from applying myBoolOp to "is a quest object" assigns quest status,
			// and false removes it.
			if (PriteVan.AlterBoolByOperator(item.AmQuest(), inAction.myParameters.myBoolOp))
			{
				item.QuestObject_Assign();
			}
			else
			{
				item.QuestObject_Remove();
			}
		}
		return true;
	}

	public static bool Act_SetQuestMarker(Event_System.Action inAction)
	{
		List<World_Object> inObjs = Event_Manager.ReturnObjectsBySerialAndType<World_Object>(inAction.myParameters.SerialNumber);
		// Enum_String picks the marker type, with Default used when it does not convert.
		Interface_QuestMarker.Types overrideType = Converter_SC.ConvertToEnum(inAction.myParameters.Enum_String, Interface_QuestMarker.Types.Default);
		foreach (World_Object item in inObjs)
		{
			if (PriteVan.AlterBoolByOperator(item.HaveQuestMarker(), inAction.myParameters.myBoolOp))
			{
				Interface_QuestMarker.CreateIndicator(item, inAction.myParameters.Bool1, overrideType);
			}
			else
			{
				item.CheckForAndResolveQuestMarker();
			}
		}
		return true;
	}

	public static bool Act_AchievementUnlock(Event_System.Action inAction)
	{
		// Enum.Parse throws for a name that is not an achievement; the catch logs it and the
		// action still returns true.
		try
		{
			Steam_Achievements.SetAchievement((Steam_Achievements.MPN_Achievements)Enum.Parse(typeof(Steam_Achievements.MPN_Achievements), inAction.myParameters.String1));
		}
		catch
		{
			Debug.LogWarning((object)("ERROR: No such achievement as " + inAction.myParameters.String1));
			return true;
		}
		return true;
	}

	/// <summary>
	/// Collects the room points and entrances with the location serial and picks one of them at
	/// random for the whole group, so every character goes to the same place. Returns false with an
	/// error only when nothing matches.
	/// </summary>
	public static bool GiveCharactersToLocation(List<Target_Object> allChars, string inLocationSerialNumber, Event_System.SpawnCharMethod inSpawnMethod)
	{
		List<Room_Point> list = Event_Manager.ReturnObjectsBySerialAndType<Room_Point>(inLocationSerialNumber);
		List<Entrance_Base> list2 = Event_Manager.ReturnObjectsBySerialAndType<Entrance_Base>(inLocationSerialNumber);
		if (list.Count + list2.Count == 0)
		{
			Debug.LogError((object)("Characters spawn to NO point! Make sure Serial Numbers are valid. (Tried sending to " + inLocationSerialNumber + ")"));
			return false;
		}
		List<Static_Object> list3 = new List<Static_Object>();
		for (int i = 0; i < list.Count; i++)
		{
			list3.Add(list[i]);
		}
		for (int j = 0; j < list2.Count; j++)
		{
			list3.Add(list2[j]);
		}
		Static_Object myStaticObj = list3.RandomElement();
		// The spawn type follows the picked object's runtime type: an Entrance_Base means Door,
		// and anything else is treated as a room point.
		SpawnType spawnType = ((!typeof(Entrance_Base).IsAssignableFrom(((object)myStaticObj).GetType())) ? SpawnType.SpawnPoint : SpawnType.Door);
		for (int k = 0; k < allChars.Count; k++)
		{
			// At a door only combatants are handed over; non-combatants are left where they are.
			if (spawnType == SpawnType.Door && (Object)(object)allChars[k].myType_Combatant != (Object)null)
			{
				(myStaticObj as Entrance_Base).GiveCharacterToMe(allChars[k].myType_Combatant);
			}
			else if (spawnType == SpawnType.SpawnPoint)
			{
				// At a spawn point each character joins the room first. Combatants then teleport
				// to the spawn location facing the point's forward direction.
				myStaticObj.myRoom.GiveToRoom(allChars[k]);
				if ((Object)(object)allChars[k].myType_Combatant != (Object)null)
				{
					allChars[k].myType_Combatant.TeleportTo(Spawn_Manager.ReturnSpawnLocation((myStaticObj as Room_Point).myPosition), (myStaticObj as Room_Point).ReturnForward());
					continue;
				}
				// Non-combatants are positioned and rotated directly, given a small downward push
				// of 2 units and reattached to the nearest node.
				allChars[k].myTransform.position = Spawn_Manager.ReturnSpawnLocation((myStaticObj as Room_Point).myPosition);
				allChars[k].myTransform.rotation = Quaternion.LookRotation((myStaticObj as Room_Point).ReturnForward(), Vector3.up);
				allChars[k].ApplySuddenVelocityToCharacter(Vector3.down * 2f);
				allChars[k].AssignClosestNode(true);
			}
		}
		return true;
	}

	/// <summary>
	/// Places items at random room points or lockers that carry the serial. With no match it
	/// returns silently and the items stay where they were created.
	/// </summary>
	public static void GiveItemsToLocation(List<Item_Main> allItems, string inLocationSerialNumber, Event_System.SpawnCharMethod inSpawnMethod)
	{
		List<Room_Point> list = Event_Manager.ReturnObjectsBySerialAndType<Room_Point>(inLocationSerialNumber);
		List<Addon_LockerStorage> list2 = Event_Manager.ReturnObjectsBySerialAndType<Addon_LockerStorage>(inLocationSerialNumber);
		if (list.Count + list2.Count == 0)
		{
			return;
		}
		Room_Point room_Point = null;
		Addon_LockerStorage addon_LockerStorage = null;
		foreach (Item_Main allItem in allItems)
		{
			if (!((Object)(object)room_Point != (Object)null) && !((Object)(object)addon_LockerStorage != (Object)null))
			{
				// The room-point chance is their share of all candidates: 3 points and 1 locker
				// pass 0.75. With no lockers a room point is always chosen.
				if (list2.Count == 0 || PriteVan.RandomChance((float)list.Count * 1f / (float)(list2.Count + list.Count)))
				{
					room_Point = list.RandomElement();
				}
				else
				{
					addon_LockerStorage = list2.RandomElement();
				}
			}
			if ((Object)(object)room_Point != (Object)null)
			{
				allItem.myTransform.position = room_Point.myTransform.position;
				allItem.myTransform.rotation = room_Point.myTransform.rotation;
				allItem.ItemDrop(room_Point.myRoom);
			}
			else if ((Object)(object)addon_LockerStorage != (Object)null)
			{
				addon_LockerStorage.GiveItemToLocker(allItem);
			}
			// Random spawning resets the choice after every item, so each item picks again. Any
			// other method sends every item to the first choice.
			if (inSpawnMethod == Event_System.SpawnCharMethod.Random)
			{
				room_Point = null;
				addon_LockerStorage = null;
			}
		}
	}

	/// <summary>
	/// Gathers qualified characters from every Event_Area and Room_Main whose serial is Location.
	/// When none match, it falls back to FindAndReturnQualifiedCharacters. Any exception gives an
	/// empty list.
	/// </summary>
	public static List<Target_Object> ReturnTargetsByLocation(Event_System.Parameters inParams)
	{
		targetAreas.Clear();
		targetRooms.Clear();
		try
		{
			if ((inParams.Location != "") & (inParams.Location != null))
			{
				targetAreas.AddRange(Event_Manager.ReturnObjectsBySerialAndType<Event_Area>(inParams.Location));
				targetRooms.AddRange(Event_Manager.ReturnObjectsBySerialAndType<Room_Main>(inParams.Location));
			}
			if (targetAreas.Count > 0 || targetRooms.Count > 0)
			{
				locationChars = new List<Target_Object>();
				for (int i = 0; i < targetAreas.Count; i++)
				{
					// Areas and rooms are added without merging, so a character inside both a
					// matched area and a matched room appears twice.
					locationChars.AddRange(TrimUnqualifiedCharacters(targetAreas[i].ReturnObjectsInMeByType<Target_Object>(), inParams.myCharacterPrimary));
				}
				for (int j = 0; j < targetRooms.Count; j++)
				{
					// The occupants are copied before filtering, so the result is a new list
					// rather than the room's own list.
					locationChars.AddRange(TrimUnqualifiedCharacters(new List<Target_Object>(targetRooms[j].myOccupants), inParams.myCharacterPrimary));
				}
			}
			else
			{
				locationChars = FindAndReturnQualifiedCharacters(inParams.myCharacterPrimary);
				// A null Location also reaches this warning, since only "" is excluded.
				if (inParams.Location != "")
				{
					Debug.LogWarning((object)("Zero Rooms or Areas with name <color=white>" + inParams.Location + "</color>. Check this was on purpose!"));
				}
			}
			if (locationChars.Count == 0)
			{
				Debug.LogWarning((object)$"Search in {targetRooms.Count} Rooms and {targetAreas.Count} Areas with name <color=white>{inParams.Location}</color> returned <color=red>ZERO</color> mathches. Check this was on purpose!");
			}
		}
		catch
		{
			locationChars = new List<Target_Object>();
		}
		return locationChars;
	}

	/// <summary>
	/// Returns objects of type T with SerialNumber. When a Location is given, only those whose room
	/// has that serial, or that lie in an Event_Area with that serial, are kept. Any exception
	/// gives an empty list.
	/// </summary>
	public static List<T> ReturnMobObjsByLocation<T>(Event_System.Action inAction) where T : Mobile_Object
	{
		List<T> result;
		try
		{
			if (inAction.myParameters.Location != null && inAction.myParameters.Location != "")
			{
				result = new List<T>();
				targetAreas.Clear();
				targetAreas.AddRange(Event_Manager.ReturnObjectsBySerialAndType<Event_Area>(inAction.myParameters.Location));
				List<T> list = Event_Manager.ReturnObjectsBySerialAndType<T>(inAction.myParameters.SerialNumber);
				foreach (T item in list)
				{
					// A room match adds the object and skips the area checks; the break then stops
					// it being added twice when several areas contain it.
					if ((Object)(object)((World_Object)item).myRoom != (Object)null && ((World_Object)item).myRoom.SerialNumber == inAction.myParameters.Location)
					{
						result.Add(item);
						continue;
					}
					for (int i = 0; i < targetAreas.Count; i++)
					{
						if (targetAreas[i].CheckObjInMe(item))
						{
							result.Add(item);
							break;
						}
					}
				}
			}
			else
			{
				result = Event_Manager.ReturnObjectsBySerialAndType<T>(inAction.myParameters.SerialNumber);
			}
		}
		catch
		{
			result = new List<T>();
		}
		return result;
	}
}
