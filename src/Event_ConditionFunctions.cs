/*
 * Evaluates event conditions by dispatching on their type. DefineConditionFunctions must run
 * first. It fills a table that maps each ConditionTypes value to a public static method named
 * "Check_" plus that value's name, with Check_None as the fallback. RunConditionFunction then
 * looks up the condition's type and calls the method it finds. When alterValue is true, several
 * checks fold inValues into counters or flags stored on the condition itself. When it is false,
 * they only re-read that stored state or live game state. The ReturnMatch helpers supply the
 * faction, character and operator comparisons that the checks share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Event_System;
using static Squad_Main;

public class Event_ConditionFunctions
{
	private delegate bool ConditionFunction(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue);
	/// <summary>
	/// Stays null until DefineConditionFunctions runs. A lookup before then throws inside
	/// RunConditionFunction's try, so the condition counts as met.
	/// </summary>
	private static Dictionary<ConditionTypes, ConditionFunction> FunctionsByConditionType;

	/// <summary>
	/// Any exception from the lookup or the check is logged with the condition's type, name and
	/// frame, and the condition is reported as met. A missing key for a skipped type is one such
	/// exception.
	/// </summary>
	public static bool RunConditionFunction(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		try
		{
			return FunctionsByConditionType[inCondition.myType](inCondition, inValues, alterValue);
		}
		catch (System.Exception EX)
		{
			Debug.LogWarning("<color=red>[ERROR]</color> Event Condition FAILED: <color=yellow>" + inCondition.myType + "</color>   <color=#666666>(" + inCondition.name + ")</color> <color=grey>Frame " + Time.frameCount + "</color>\n" + EX);
			return true;
		}
	}

	public static void DefineConditionFunctions()
	{
		FunctionsByConditionType = new Dictionary<ConditionTypes, ConditionFunction>();
		foreach (ConditionTypes eC in PriteVan.ReturnEnumArray<ConditionTypes>())
		{
			// Names containing "___" get no entry. For those types RunConditionFunction throws
			// KeyNotFoundException, logs it and returns true.
			if (!eC.ToString().Contains("___"))
			{
				// For example, WaveCount resolves to Check_WaveCount. GetMethod(string) finds only
				// public methods, and the method's signature must match ConditionFunction or
				// CreateDelegate throws.
				System.Reflection.MethodInfo tempMI = typeof(Event_ConditionFunctions).GetMethod("Check_" + eC.ToString());
				if (tempMI == null) tempMI = typeof(Event_ConditionFunctions).GetMethod("Check_None");
				FunctionsByConditionType.Add(eC, Delegate.CreateDelegate(typeof(ConditionFunction), tempMI) as ConditionFunction);
			}
		}
	}

	public static bool Check_None(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return true;
	}


	/// <summary>
	/// Counts matching deaths in Amount_Progress and compares the total with Amount. A death counts
	/// only if it passes both the faction test, with Any as checkAgainst, and the target test.
	/// Example: Amount 1 with GEqual goes from 0 &gt;= 1 (false) to 1 &gt;= 1 (true) on the first
	/// match, since AmountChange is 1 for values built from a Target_Object.
	/// </summary>
	public static bool Check_CharacterDies(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		if (inValues != null && alterValue)
			if (ReturnMatch_Faction(inCondition.myParameters.myCharacterPrimary.Faction, inValues.Char0.Faction, Factions.Any))
				if (ReturnMatch_TargetType_Character(inCondition.myParameters.myCharacterPrimary, inValues.Char0))
				{
					inCondition.Amount_Progress += inValues.AmountChange;
				}

		return ReturnMatch_Operator(inCondition.Amount_Progress, inCondition.myParameters.Amount, inCondition.myParameters.myOperator);
	}

	public static bool Check_UNUSED_CharacterKills(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		Debug.LogWarning("<color=red>WARNING! You just used <color=white>CharacterKills</color> Event Condition, which has been REMOVED!</color>");
		return true;
	}


	/// <summary>
	/// Passes when the faction from the parameters has no living members and no existing wave;
	/// Bool1 is handed to both tests. With alterValue true, the check evaluates only if
	/// inValues.Enum equals the faction's number. An occurrence for another faction, or null
	/// inValues, returns false.
	/// </summary>
	public static bool Check_FactionDead(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		Factions eFac = Converter_Event.ReturnEnum<Factions>(inCondition.myParameters);
		if (!alterValue || (inValues != null && (int)eFac == inValues.Enum))
		{
			if(ReturnFactionStillAlive(eFac, inCondition.myParameters.Bool1))
			{
				return false;
			}
			if(Wave_Manager.ReturnFactionWaveExists(eFac, inCondition.myParameters.Bool1))
            {
				return false;
            }
			if (alterValue)
			{
				// Bool2 or a mod event card leaves ConditionWasMet unset. The PlayerImmortal
				// cluster sets Bool2 for this reason.
				if (!inCondition.AmModEventCard && !inCondition.myParameters.Bool2)
				{
					inCondition.ConditionWasMet = true;
				}
			}
			return true;
		}
		return false;
	}

	public static bool Check_MapStart(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return Game_Manager.MapLoadedReadyAndCutscenesComplete;
	}

	public static bool Check_EnterRoom(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return alterValue && inValues != null && inCondition.myParameters.Location == inValues.String;
	}


	public static bool Check_BooleanIs(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return inCondition.myParameters.Bool1 == Event_Manager.GetGlobalValue_Boolean(inCondition.myParameters.String1);
	}

	public static bool Check_IntegerIs(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		int A = Event_Manager.GetGlobalValue_Int(inCondition.myParameters.String1);
		int B = Event_Manager.GetGlobalValue_Int(inCondition.myParameters.String2, inCondition.myParameters.Int2);
		return ReturnMatch_Operator(A, B, inCondition.myParameters.myOperator);
	}

	public static bool Check_CheckWorldChange(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return Career_Data.CheckWorldChangeRecord(inCondition.myParameters.String1) == inCondition.myParameters.Bool1;
	}


	public static bool Check_StageStatusIs(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		StageCompletion eStatus = Converter_Event.ReturnEnum<StageCompletion>(inCondition.myParameters);
		return Stage_Manager.currentManager.currentStageCompletion == eStatus;
	}

	public static bool Check_WaveCount(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		// A missing or destroyed Wave_Manager fails through Unity's bool conversion. The goal is
		// Int1 - 1, so with Int1 3 and Equals the check passes once missionWavesComplete is 2.
		return Wave_Manager.currentManager && ReturnMatch_Operator(Wave_Manager.currentManager.missionWavesComplete, inCondition.myParameters.Int1 - 1, inCondition.myParameters.myOperator);
	}

	public static bool Check_WaveComplete(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		// Needs an occurrence with inValues. The expression reduces to Bool1 || inValues.Boolean.
		return alterValue && inValues != null && (inCondition.myParameters.Bool1 || (inValues.Boolean && !inCondition.myParameters.Bool1));
	}

	public static bool Check_TimedEvent(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return alterValue && inValues != null && inValues.String == inCondition.myParameters.String1;
	}

	public static bool Check_WavesRemaining(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		return Wave_Manager.currentManager && ReturnMatch_Operator(Wave_Manager.CountMissionWavesRemaining(), inCondition.myParameters.Int1, inCondition.myParameters.myOperator);
	}

	public static bool Check_TrackedEvent(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		// Follows the same accumulate-then-compare pattern as CharacterDies, keyed by String1. The
		// string constructor of Parameters_ConditionCheck leaves AmountChange at 0.
		if (alterValue && inValues != null && inValues.String == inCondition.myParameters.String1)
		{
			inCondition.Amount_Progress += inValues.AmountChange;
		}

		return ReturnMatch_Operator(inCondition.Amount_Progress, inCondition.myParameters.Amount, inCondition.myParameters.myOperator);
	}

	public static bool Check_TasksRemaining(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		// Recounts the purposes sharing the serial number only when alterValue is true, and caches
		// that count in Amount_Remaining. Polling calls compare the cached count with Int1.
		if (alterValue)
		{
			List<EventPurpose> tempList = new List<EventPurpose>(Event_Manager.ReturnPurposesBySerialNumber(inCondition.myParameters.SerialNumber));
			inCondition.Amount_Remaining = tempList.Count;
		}

		return ReturnMatch_Operator(inCondition.Amount_Remaining, inCondition.myParameters.Int1, inCondition.myParameters.myOperator);
	}

	/// <summary>
	/// A key matches when it equals the stage card's name, or equals String1 if String1 is
	/// non-empty. If there is no career or no matching key, the result is !Bool1. Example: with
	/// Bool1 true and the stage unrecorded, the check returns false.
	/// </summary>
	public static bool Check_CheckStageWasCompleted(Event_System.Condition inCondition, Parameters_ConditionCheck inValues, bool alterValue)
	{
		if (Game_Manager.currentCareer != null)
		{
			foreach (string S in Game_Manager.currentCareer.myStageData.Keys)
			{
				StatCard_Base CC = Converter_Event.ReturnCardRef<StatCard_Stage>(inCondition.myParameters);

				if ((CC && CC.name == S) || (inCondition.myParameters.String1 != "" && inCondition.myParameters.String1 == S))
				{
					// The > operator binds tighter than ==, so this reads (timesWon > 0) == Bool1.
					return (Game_Manager.currentCareer.myStageData[S].timesWon > 0 == inCondition.myParameters.Bool1);
				}
			}
		}

		return !inCondition.myParameters.Bool1;
	}



	/// <summary>
	/// Passes when the wanted faction is Any, matches the character's faction, or is Enemy while
	/// the character's faction differs from checkAgainst. With checkAgainst set to Any, Enemy
	/// matches every faction except Any.
	/// </summary>
	public static bool ReturnMatch_Faction(Factions checkFaction, Factions inMyFaction, Factions checkAgainst)
	{
		return (checkFaction == Factions.Any || inMyFaction == checkFaction || (checkFaction == Factions.Enemy && inMyFaction != checkAgainst));
	}

	public static bool ReturnMatch_TargetType_Character(Event_System.Parameters_Character inCharParams, Event_System.Parameters_Character inCheckChar)
	{
		return ReturnMatch_TargetType_Character(inCharParams, inCheckChar.myTargetType, inCheckChar.SerialNumber, inCheckChar.CharacterCardName);
	}

	public static bool ReturnMatch_TargetType_Character(Event_System.Parameters_Character inCharParams, Target_Object inChar)
	{
		return ReturnMatch_TargetType_Character(inCharParams, inChar.amPlayer ? Event_System.TargetType.Player : Event_System.TargetType.Any, inChar.ReturnSerialNumber(), inChar.myType_Combatant ? inChar.myType_Combatant.myData.myCardName : "");
	}

	/// <summary>
	/// Passes when the wanted type is Any, SerialNumber with equal serials, Player with a Player
	/// candidate, or Card with equal names. The expected card name is the Character asset's name if
	/// set, otherwise CharacterCardName. Example: a wanted serial of "PSQUAD0" matches a candidate
	/// serial of "PSQUAD0".
	/// </summary>
	public static bool ReturnMatch_TargetType_Character(Event_System.Parameters_Character inCharParams, Event_System.TargetType inTargetType, string inSerial, string inCardName)
	{
		if (inCharParams.myTargetType != Event_System.TargetType.Any)
			if (inCharParams.myTargetType != Event_System.TargetType.SerialNumber || inSerial != inCharParams.SerialNumber)
				if (inCharParams.myTargetType != Event_System.TargetType.Player || inTargetType != Event_System.TargetType.Player)
					if (inCharParams.myTargetType != Event_System.TargetType.Card || (inCardName != (inCharParams.Character ? inCharParams.Character.name : inCharParams.CharacterCardName)))
						return false;

		return true;
	}

	/// <summary>
	/// Any operator outside these six makes every clause false. Example: value 2, goal 1 passes
	/// with GEqual and fails with LEqual.
	/// </summary>
	public static bool ReturnMatch_Operator(int inValue, int inGoal, PriteVan.RelationalOps inOperator)
	{
		return ((inOperator == PriteVan.RelationalOps.Equals && inValue == inGoal) ||
			(inOperator == PriteVan.RelationalOps.Greater && inValue > inGoal) ||
			(inOperator == PriteVan.RelationalOps.Lesser && inValue < inGoal) ||
			(inOperator == PriteVan.RelationalOps.GEqual && inValue >= inGoal) ||
			(inOperator == PriteVan.RelationalOps.LEqual && inValue <= inGoal) ||
			(inOperator == PriteVan.RelationalOps.NotEqual && inValue != inGoal));
	}
}
