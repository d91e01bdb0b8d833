/*
 * Makes characters touching its trigger dodge, away from the hazard or along forceDodgeDirection.
 * It also offers static checks used for single or group dodges around a point. Each target dodges
 * at most once until the purge in Update drops it from the remembered list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hazard_DodgeAI : MonoBehaviour
{
	public bool ForceOnAllCharacters;
	[Range(0, 1)]
	public float DodgeLikelihood = 0.75f;
	private List<Target_Object> CharactersHitLastFrame = new List<Target_Object>();
	private Target_Object thisTarget;
	public bool BotsOnly;

	// Memory prevention stuff
	private float lastPurge = 60;
	public Vector3 forceDodgeDirection = Vector3.zero;

	void Update()
	{
		// After the first 60 frames, one remembered target is dropped per frame until the list is
		// empty, then the timer restarts at 90.
		lastPurge -= Game_Manager.timeScaled;
		if (lastPurge <= 0)
		{
			if (CharactersHitLastFrame.Count > 0)
				CharactersHitLastFrame.RemoveAt(0);
			else
				lastPurge = 90;
		}
	}

	void OnTriggerEnter(Collider inCollider)
	{
		if (inCollider.tag == "CharacterPart")
			thisTarget = inCollider.GetComponent<PartLogger>()?.myOwner;
		else if (inCollider.tag == "Character")
			thisTarget = inCollider.GetComponent<Combatant_Base>();
		else
			return;
		if (!thisTarget || !thisTarget.myType_Combatant || CharactersHitLastFrame.Contains(thisTarget))
			return;
		// ForceOnAllCharacters skips the chance roll, but the combatant and repeat checks still
		// apply.
		if (!ForceOnAllCharacters && !ReturnAutoDodgeAvoidance(thisTarget, DodgeLikelihood, BotsOnly))
			return;

		thisTarget.myType_Combatant.HandleDodge_Full((forceDodgeDirection != Vector3.zero ? forceDodgeDirection : thisTarget.Position - transform.position).normalized);
		CharactersHitLastFrame.Add(thisTarget);
	}



	public static bool ReturnAutoDodgeAvoidance(Target_Object inChar)
	{
		return ReturnAutoDodgeAvoidance(inChar, false);
	}
	public static bool ReturnAutoDodgeAvoidance(Target_Object inChar, bool botsOnly)
	{
		return ReturnAutoDodgeAvoidance(inChar, 0.75f, botsOnly);
	}
	public static bool ReturnAutoDodgeAvoidance(Target_Object inChar, float dodgeBaseChance, bool botsOnly)
	{
		// Non-NPC controllers, non-bots when botsOnly is set, mindless or unaware characters,
		// characters scaled above 1.25 and combatants in a cutscene never dodge.
		if (!inChar.myController.AmType_NPC() || (botsOnly && !inChar.myController.AmType_Bot()) || inChar.am_Mindless || inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware || inChar.MyScale > 1.25f || (inChar.myType_Combatant && inChar.myType_Combatant.myCutscene))
			return false;
		// Evasive characters always dodge; others roll dodgeBaseChance times acrobatic skill over
		// 3. For example, 0.75 with skill 2 gives 0.5.
		return inChar.HaveBehavior(BehaviorList.Evasive) || PriteVan.RandomChance(dodgeBaseChance * inChar.coreSkill_Acrobatic / 3);
	}

	public static void HandleGroupDodgePoint(Vector3 inPoint, Room_Main inRoom, float inRange, bool forceFullDodge = false)
	{
		HandleGroupDodgePoint(inPoint, inRoom, inRange, Factions.None, false, forceFullDodge);
	}
	public static void HandleGroupDodgePoint(Vector3 inPoint, Room_Main inRoom, float inRange, bool botsOnly, bool forceFullDodge)
	{
		HandleGroupDodgePoint(inPoint, inRoom, inRange, Factions.None, botsOnly, forceFullDodge);
	}
	public static void HandleGroupDodgePoint(Vector3 inPoint, Room_Main inRoom, float inRange, Factions inFaction, bool botsOnly, bool forceFullDodge)
	{
		List<Combatant_Base> testThese = inRoom.ReturnObjectsInArea<Combatant_Base>(inPoint, inRange, 1 << LayerMask.NameToLayer("Character"));
		for (int i = 0; i < testThese.Count; i++)
		{
			// Factions.None makes every combatant in range a candidate; these overloads use the
			// default 0.75 chance.
			if (inFaction == Factions.None || Combat_Manager.FactionIsAttackable(inFaction, testThese[i].myFaction))
			{
				if (ReturnAutoDodgeAvoidance(testThese[i], botsOnly))
					testThese[i].HandleDodge(!forceFullDodge, testThese[i].myTransform.position - inPoint);
			}
		}
	}
}
