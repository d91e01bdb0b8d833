/*
 * Event tickets are indexed by condition type, and each condition change is queued and checked one
 * per frame in Update, against both the registered tickets and Mission_Manager. A ticket whose
 * conditions pass runs its actions. A repeating ticket then resets its progress, while a one-off
 * ticket is removed after the pass. Static dictionaries hold global bools, global ints and
 * World_Objects by serial number, and setting a global value queues its matching condition type.
 * EventPurposes are counted per serial number on the current manager, and on Start random
 * interactives are disabled down to a per-difficulty count.
 */
using System.Collections.Generic;
using UnityEngine;

public class Event_Manager : MonoBehaviour {
	public static Event_Manager currentManager;
	public Event_Cluster LocalEvents;

	/// <summary>
	/// Holds one list per condition type. A ticket with several conditions sits in the list of each
	/// of their types, but only once per type.
	/// </summary>
	public Dictionary<ConditionTypes, List<Event_Ticket>> EventsByCondition = new Dictionary<ConditionTypes, List<Event_Ticket>>();

	public List<Event_Ticket> allEvents = new List<Event_Ticket>();
	public List<StatCard_Event> LocalEventCards = new List<StatCard_Event>();

	/// <summary>
	/// Filled and emptied through the static RegisterPurpose and ClearPurpose on currentManager,
	/// and each change queues a TasksRemaining check.
	/// </summary>
	public Dictionary<string, List<EventPurpose>> PurposesBySerialNumber = new Dictionary<string, List<EventPurpose>>();

	/// <summary>
	/// First-in, first-out queue fed by CheckConditionParameters. Update takes one entry per frame,
	/// so a burst of changes is spread over as many frames.
	/// </summary>
	public List<ConditionToCheck> allConditionsToCheck = new List<ConditionToCheck>();
	public class ConditionToCheck {
		public ConditionTypes myType;
		public Parameters_ConditionCheck myParameters;
		public ConditionToCheck(ConditionTypes inType, Parameters_ConditionCheck inParameters) {
			myType = inType;
			myParameters = inParameters;
		}
	}
	/// <summary>
	/// Holds non-repeating tickets that fired until the loop over a condition list has ended, since
	/// that loop walks the same lists the removal edits.
	/// </summary>
	private List<Event_Ticket> EventsToRemove = new List<Event_Ticket>();

	void Update() {
		// Entry 0 goes to the events first, then to missions, and is dropped only afterwards.
		// Checks queued while it runs wait for later frames.
		if (allConditionsToCheck.Count > 0) {
			CheckConditions_Event(allConditionsToCheck[0]);
            Mission_Manager.CheckConditions(allConditionsToCheck[0]);
			allConditionsToCheck.RemoveAt(0);
		}
	}

    /// <summary>
    /// These are static, so they outlive any one manager instance and keep their values until
    /// ResetGlobalValues clears them.
    /// </summary>
    public static Dictionary<string, bool> GlobalBools = new Dictionary<string, bool>();
    public static Dictionary<string, int> GlobalInts = new Dictionary<string, int>();
    public static Dictionary<string, List<World_Object>> ObjectsBySerialNumber = new Dictionary<string, List<World_Object>>();

    void Awake() {
        // Set before registering anything, so the static helpers reach this instance from here on.
        currentManager = this;

        if (LocalEvents) {
            // Registers the tickets of a clone of LocalEvents, so resets and progress land on the
            // copy rather than on the assigned asset.
            RegisterEventList(Instantiate(LocalEvents).AllEvents);
        }

        // Cards are registered as they are, without cloning.
        foreach (var LEvent in LocalEventCards) {
            RegisterEventList(LEvent.Events);
        }
    }

    void Start() {
        RandomizeInteractives();
    }

    public static void ResetGlobalValues() {
        GlobalBools.Clear();
        GlobalInts.Clear();
        ObjectsBySerialNumber.Clear();
    }

    public static bool GetGlobalValue_Boolean(string inKey) {
        // A missing key is first added with false, so an unknown name reads as false and stays in
        // the dictionary.
        PriteVan.VerifyDictionaryKey(GlobalBools, inKey, false);
        return GlobalBools[inKey];
    }
    public static void SetGlobalValue_Boolean(string inKey, PriteVan.BoolOps inVal) {
        Debug.Log("Setting Global Bool of <color=white>" + inKey + "</color> to <color=green>" + inVal + "</color>");

        //Bools are " = false" by default, no need to set a backup

        PriteVan.VerifyDictionaryKey(GlobalBools, inKey, false);
        GlobalBools[inKey] = PriteVan.AlterBoolByOperator(GlobalBools[inKey], inVal);

        // Queued with null parameters, so this check carries no value of its own.
        CheckCondition(ConditionTypes.BooleanIs);
    }
    public static int GetGlobalValue_Int(string inKey) {
        PriteVan.VerifyDictionaryKey(GlobalInts, inKey, 0);
        return GlobalInts[inKey];
    }
    /// <summary>
    /// Only a null or empty key yields the backup, and any other unknown key reads 0. Example: ("",
    /// 5) gives 5, while ("Missing", 5) gives 0 and adds that key.
    /// </summary>
    public static int GetGlobalValue_Int(string inKey, int inBackupVal) {
        if (inKey == null || inKey == "") {
            return inBackupVal;
        }

        return GetGlobalValue_Int(inKey);
    }
    public static void SetGlobalValue_Int(string inKey, int inVal, PriteVan.MathOps inOp) {
        Debug.Log(inOp + "ing  Global Int of <color=white>" + inKey + "</color> with <color=green>" + inVal + "</color>");

        //Ints will be set to zero by default if not found; no need to set a backup
        PriteVan.VerifyDictionaryKey(GlobalInts, inKey, 0);
        // The operator combines the stored value with inVal; for a fresh key the stored side
        // starts at 0.
        GlobalInts[inKey] = PriteVan.AlterIntByOperator(GlobalInts[inKey], inOp, inVal);

        CheckCondition(ConditionTypes.IntegerIs);
    }

    public static void RegisterSerialNumber(string inSN, World_Object inWO) {
        // The first registration creates the list, and one serial number can map to many objects.
        PriteVan.VerifyDictionaryKey(ObjectsBySerialNumber, inSN, new List<World_Object>());
        ObjectsBySerialNumber[inSN].Add(inWO);
    }
    public static void UnregisterSerialNumber(string inSN, World_Object inWO) {
        // Removing from a serial that was never seen still creates an empty list for it.
        PriteVan.VerifyDictionaryKey(ObjectsBySerialNumber, inSN, new List<World_Object>());
        ObjectsBySerialNumber[inSN].Remove(inWO);
    }
	public static World_Object ReturnObjectBySerial(string serialNumber) {
		var returnList = ReturnObjectsBySerial(serialNumber);
		// Takes the first registered object, or null when none is listed.
		return returnList.Count == 0 ? null : returnList[0];
	}
	public static List<World_Object> ReturnObjectsBySerial(string serialNumber) {
        PriteVan.VerifyDictionaryKey(ObjectsBySerialNumber, serialNumber, new List<World_Object>());
		return ObjectsBySerialNumber[serialNumber];
	}
	public static T ReturnObjectBySerialAndType<T>(string serialNumber) where T : World_Object {
		var returnList = ReturnObjectsBySerialAndType<T>(serialNumber);
        // Unlike the untyped lookup, this picks a random match rather than the first one.
        return returnList.Count == 0 ? null : PriteVan.RandomElement<T>(returnList);
	}
    public static List<T> ReturnObjectsBySerialAndType<T>(string serialNumber) where T : World_Object {
        // The `o &&` test uses Unity's object check to drop destroyed entries still in the list.
        // The double cast lets each filtered World_Object become T.
        return ReturnObjectsBySerial(serialNumber).FindAll(o => o && typeof(T).IsAssignableFrom(o.GetType())).ConvertAll(o => (T)(object)o);
    }

    public static List<T> ReturnObjectsByType<T>() where T : World_Object {
        // Scans the scene with FindObjectsOfType instead of using the serial registry, so objects
        // that were never registered are found too.
        return new List<T>(FindObjectsOfType<T>());
    }
	public static void RegisterPurpose(EventPurpose inPurpose) {
		if (inPurpose.SerialNumber == "") { return; }

		PriteVan.VerifyDictionaryKey(currentManager.PurposesBySerialNumber, inPurpose.SerialNumber, new List<EventPurpose>());
		currentManager.PurposesBySerialNumber[inPurpose.SerialNumber].Add(inPurpose);

		// Queued after the add, so TasksRemaining conditions see the new count.
		CheckCondition(ConditionTypes.TasksRemaining);
	}
	public static void ClearPurpose(EventPurpose inPurpose) {
		if (inPurpose.SerialNumber == "") { return; }

		// A serial that was never registered is tolerated, and the TasksRemaining check is still
		// queued.
		if (currentManager.PurposesBySerialNumber.ContainsKey(inPurpose.SerialNumber)) {
			currentManager.PurposesBySerialNumber[inPurpose.SerialNumber].Remove(inPurpose);
		}

		CheckCondition(ConditionTypes.TasksRemaining);
	}
	public static List<EventPurpose> ReturnPurposesBySerialNumber(string inSN) {
		// Without a manager or an entry, this returns a fresh empty list. Otherwise it returns the
		// stored list itself, so edits to the result change the registry.
		if (!currentManager || !currentManager.PurposesBySerialNumber.ContainsKey(inSN)) {
			return new List<EventPurpose>();
		}

		return currentManager.PurposesBySerialNumber[inSN];
	}

	public void RegisterEventList(List<Event_Ticket> inList) {
		for (int i = 0; i < inList.Count; i++) {
			RegisterEvent(inList[i]);
		}
	}
	public void RegisterEvent(Event_Ticket inEvent) {
		allEvents.Add(inEvent);
		// Each condition is reset and its parameters are initialised as it is indexed, so a ticket
		// starts from zero progress when registered.
		for (int i = 0; i < inEvent.Conditions.Count; i++) {
			//Add to dictionary
			PriteVan.VerifyDictionaryKey(EventsByCondition, inEvent.Conditions[i].myType, new List<Event_Ticket>());
			inEvent.Conditions[i].ResetProgress();
			inEvent.Conditions[i].InitParameters();

			// Without this test, two conditions of the same type would list the ticket twice and
			// check it twice in one pass.
			if (!EventsByCondition[inEvent.Conditions[i].myType].Contains(inEvent)) {
				EventsByCondition[inEvent.Conditions[i].myType].Add(inEvent);
			}
		}
	}

	public static bool ConfirmCondition(ConditionTypes inType) {
		// True once any ticket has registered this type, even if its list has since emptied
		// through removals.
		return currentManager.EventsByCondition.ContainsKey(inType);
	}
	public static void CheckCondition(ConditionTypes inType) {
		CheckConditionParameters(inType, null);
	}
	public static void CheckCondition(ConditionTypes inType, int inAmount) {
		CheckConditionParameters(inType, new Parameters_ConditionCheck(inAmount));
	}
	public static void CheckCondition(ConditionTypes inType, string inString) {
		CheckConditionParameters(inType, new Parameters_ConditionCheck(inString));
	}
	public static void CheckCondition(ConditionTypes inType, bool inBool) {
		CheckConditionParameters(inType, new Parameters_ConditionCheck(inBool));
	}
	public static void CheckCondition(ConditionTypes inType, Target_Object inChar) {
		CheckConditionParameters(inType, new Parameters_ConditionCheck(inChar));
	}
    public static void CheckCondition(ConditionTypes inType, List<Item_Main> inItems) {
        CheckConditionParameters(inType, new Parameters_ConditionCheck(inItems));
    }
	public static void CheckCondition(ConditionTypes inType, Parameters_ConditionCheck inValues) {
		CheckConditionParameters(inType, inValues);
	}
	public static void CheckConditionParameters(ConditionTypes inType, Parameters_ConditionCheck inValues) {
		// With no manager, the check is dropped rather than kept for later.
		if (!currentManager) { return; }

		currentManager.allConditionsToCheck.Add(new ConditionToCheck(inType, inValues));
	}

	/// <summary>
	/// Holds the list for the current type; it is the list stored in EventsByCondition itself, not
	/// a copy.
	/// </summary>
	List<Event_Ticket> checkTickets;
	public void CheckConditions_Event(ConditionToCheck inStoredCondition) {
		if (!ConfirmCondition(inStoredCondition.myType)) { return; }

		checkTickets = EventsByCondition[inStoredCondition.myType];
		for (int i = 0; i < checkTickets.Count; i++) {
			if (TrackAndConfirmConditions(checkTickets[i].Name, inStoredCondition.myType, checkTickets[i].Conditions, inStoredCondition.myParameters)) {
				FireOffEvent(checkTickets[i]);
			}
		}

		//Remove Events that said to be removed
		while (EventsToRemove.Count > 0) {
			for (int i2 = 0; i2 < EventsToRemove[0].Conditions.Count; i2++) {
				EventsByCondition[EventsToRemove[0].Conditions[i2].myType].Remove(EventsToRemove[0]);
			}
			Debug.Log("<color=blue>REMOVING EVENT: " + EventsToRemove[0].Name + "</color>");
			allEvents.Remove(EventsToRemove[0]);
			EventsToRemove.RemoveAt(0);
		}
	}
	/// <summary>
	/// Returns true only when the whole condition list passes. The local flag, despite its name,
	/// turns true once some condition fails, and it is negated on return.
	/// </summary>
	public static bool TrackAndConfirmConditions(string inSource, ConditionTypes inCoreType, List<Event_System.Condition> inConditions, Parameters_ConditionCheck inParameters) {
		bool allConditionsMet = false;
		for (int i = 0; i < inConditions.Count; i++) {
			var meetsCoreCondition = inConditions[i].myType == inCoreType;
			//verify condition, and as soon as there's a condition that didn't succeed, ignore the rest
			if (meetsCoreCondition || !allConditionsMet) {
				if (inConditions[i].ConditionWasMet || Event_ConditionFunctions.RunConditionFunction(inConditions[i], meetsCoreCondition ? inParameters : null, meetsCoreCondition)) {
					if (inConditions[i].TrueForever) {
						inConditions[i].ConditionWasMet = true;
					}
					continue;
				}
			}
			allConditionsMet = true;
			if (inConditions[i].CheckpointCondition) { break; }
		}
		return !allConditionsMet;
	}

	public void FireOffEvent(Event_Ticket inEvent) {
		string fullText = "<color=white>Event Occurs: </color><color=#00FF22>" + inEvent.Name + "</color>";
		// RepeatEvent only marks the log line here; its effect comes after the actions.
		if (inEvent.RepeatEvent) {
			fullText += " <color=yellow>(REPEATING)</color>";
		}
		for (int i = 0; i < inEvent.Conditions.Count; i++) {
			fullText += " <color=grey>[" + inEvent.Conditions[i].myType.ToString() + "]</color>";
		}
		Debug.Log(fullText);
		for (int i = 0; i < inEvent.Actions.Count; i++) {
			// Actions run in list order, immediately, before the ticket is reset or queued for
			// removal.
			Event_ActionFunctions.RunActionFunction(inEvent.Actions[i]);
		}

		//Check on removal protocol
		if (inEvent.RepeatEvent) {
			for (int i = 0; i < inEvent.Conditions.Count; i++) {
				// Resetting progress lets the repeating ticket fire again once its conditions are
				// met anew.
				inEvent.Conditions[i].ResetProgress();
			}
		} else {
			// The ticket is only queued here; CheckConditions_Event removes it after its loop.
			EventsToRemove.Add(inEvent);
		}
	}
	public static void CheckAndRunEventTicket(Event_Ticket inTicket) {
		// A null ticket, or one with neither actions nor conditions, does nothing. A ticket with
		// actions but no conditions passes the check and runs.
		if (inTicket == null || inTicket.Actions.Count + inTicket.Conditions.Count == 0) { return; }

		// ConditionTypes.None is the core type and the parameters are null, so no condition is
		// evaluated after the first failure. Actions run at once, and the ticket is neither reset
		// nor removed.
		if (TrackAndConfirmConditions(inTicket.Name, ConditionTypes.None, inTicket.Conditions, null)) {
			for (int i = 0; i < inTicket.Actions.Count; i++) {
				Event_ActionFunctions.RunActionFunction(inTicket.Actions[i]);
			}
		}
	}

	[System.Serializable]
	public class RandomRef {
		[SerializeField]
		public string SerialNumber;
		[SerializeField]
        private int[] Count = new int[] { 1, 1, 1, 1 };
        public int ReturnCount(int i)
        {
            return Count[i];
        }
    }
	public List<RandomRef> randomInteractives = new List<RandomRef>();
	/// <summary>
	/// Called from Start, which runs after Awake, so objects that register their serial numbers in
	/// Awake are already listed.
	/// </summary>
	public void RandomizeInteractives() {
		//Find the specified Use Stations, disable enough to meet difficulty setting
		foreach (var rand in randomInteractives) {
			var theseInteractives = new List<Interactive_Main>(ReturnObjectsBySerialAndType<Interactive_Main>(rand.SerialNumber));
			Debug.Log("<color=green>RANDOMIZING! " + theseInteractives.Count + " found of type " + rand.SerialNumber + "</color>");
			// Disables random picks until no more than the difficulty's count remain, and stops at
			// zero if the count is negative. Example: 5 found with a count of 2 disables 3.
			// Removing each pick from the local list keeps it from being chosen twice.
			while (theseInteractives.Count > rand.ReturnCount(Stage_Manager.CurrentDifficultyInt) && theseInteractives.Count > 0) {
				int selRand = PriteVan.randNum(theseInteractives.Count - 1);
				theseInteractives[selRand].RandomlyDisable();
				theseInteractives.RemoveAt(selRand);
			}
		}
	}
}
