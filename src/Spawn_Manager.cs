/*
 * Static helpers that choose where characters appear and that move squads between scenes. Point
 * searches go through ReturnSpawnLocation, which turns and widens a probe around a position until
 * it finds a reachable spot with no character on it. ReturnValidSpawnPosition runs that search
 * over a room's candidate points, and the spawn and place methods then create a combatant there or
 * teleport one there. The entrance and node pickers filter doors or path nodes and then pick one
 * at random. Scene transitions share two static fields: TransitionSquad records a destination door
 * serial and the squad, and CheckForTransitioningSquads later spawns that squad at a matching
 * Person_Repository and clears both fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spawn_Manager
{
	/// <summary>
	/// Scratch list for ReturnAdjecentRoomNode, rebuilt on every call.
	/// </summary>
	private static List<Entrance_Base> seenEntrances;
	/// <summary>
	/// Scratch set for ReturnConnectedEntrance, rebuilt on every call.
	/// </summary>
	private static HashSet<Entrance_Base> allEntrances;

	/// <summary>
	/// Squad waiting to spawn after a scene transition, or null when none is pending; set by
	/// TransitionSquad and reset by ClearTransitionSquad.
	/// </summary>
	public static Squad_Main destinationEntry_TransitioningSquad;

	/// <summary>
	/// Finds a node in a room next to inNode by going through one of the doors that can reach it.
	/// Returns null when no door qualifies; when the far node has no keys, that node itself is
	/// returned.
	/// </summary>
	public static Path_Node ReturnAdjecentRoomNode(Path_Node inNode, bool SpawnCloseToDoor)
    {
		seenEntrances = new List<Entrance_Base>(inNode.myLinkedEntrances_CanReachMe);
		Entrance_Base nextDoor = null;

		// Draws doors at random without replacement until one passes the checks or none are left.
		while (!nextDoor && seenEntrances.Count > 0)
        {
			Entrance_Base door = seenEntrances.RandomElement();
			// A door qualifies only if its link is active, the linked door has a closest node, and
			// that linked door is in a different room, so the result always lies across a doorway.
			if (door.AmLinkedToActiveEntranceInScene() && door.myLinkedEntrance.myClosestNode && door.myLinkedEntrance.myRoom != door.myRoom)
				nextDoor = door;
			else
				seenEntrances.Remove(door);
		}

		if (!nextDoor)
			return null;

		Path_Node entryNode = nextDoor.myLinkedEntrance.myClosestNode;
		List<Path_Node> possibleNodes = new List<Path_Node>(entryNode.myNodeKeys);
		Path_Node inRoomNode = entryNode;

		if (possibleNodes.Count > 0)
        {
			// Picks a random key node, then swaps the candidates for the stored winning path from
			// the entry node to that key, so the chosen node lies on that path.
			inRoomNode = possibleNodes.RandomElement();
			possibleNodes = new List<Path_Node>(entryNode.myNodeConnections[inRoomNode].myWinningPath);
			
			// Keeps only the first three path entries; a 7-entry path loses entries 3 to 6.
			if (SpawnCloseToDoor && possibleNodes.Count > 3)
				possibleNodes.RemoveRange(3, possibleNodes.Count - 3);

			inRoomNode = possibleNodes.RandomElement();
		}

		// Debug ray marking the chosen node in the editor view.
		Debug.DrawRay(inRoomNode.myPosition, Vector3.up * 9999f, Color.white, 50000f);
		return inRoomNode;
	}

	/// <summary>
	/// Returns a random key node of inNode that the camera cannot see, or null when the camera sees
	/// all of them.
	/// </summary>
	public static Path_Node ReturnUnseenNode(Path_Node inNode)
	{
		HashSet<Path_Node> possibleNodes = new HashSet<Path_Node>(inNode.myNodeKeys);
		// Tests a point a quarter of the way from the node toward the camera's look-at point, not
		// the node itself; a node at (0,0,0) with look-at (8,0,0) tests (2,0,0).
		possibleNodes.RemoveWhere(o => Cam_Main.ReturnCameraSees(o.myPosition + ((Cam_Main.gameCam.viewLookAt - o.myPosition) * 0.25f)));
		return possibleNodes.Count == 0 ? null : new List<Path_Node>(possibleNodes).RandomElement();
	}

	/// <summary>
	/// Picks a random entrance that suits checkingCharacter, or returns null when the filters
	/// remove all of them.
	/// </summary>
	public static Entrance_Base ReturnConnectedEntrance(Path_Node inNode, bool anyDoor, Char_Data checkingCharacter)
	{
		// With anyDoor, every entrance of the node's room is a candidate; otherwise the candidates
		// start as the entrances that can reach the node.
		allEntrances = anyDoor ? new HashSet<Entrance_Base>(inNode.myRoom.myEntrances) : new HashSet<Entrance_Base>(inNode.myLinkedEntrances_CanReachMe);

		// For each door whose linked door is in this node's room, adds the entrances seen from
		// that linked door, then drops those whose own link leads back into this room.
		if (!anyDoor)
		{
			List<Entrance_Base> secondBatch = new List<Entrance_Base>();
			foreach (Entrance_Base next in allEntrances)
            {
				if (next.AmLinkedToActiveEntranceInScene())
					if (next.myLinkedEntrance.myRoom == inNode.myRoom)
						secondBatch.AddRange(next.myLinkedEntrance.mySeenEntrances);
			}
			secondBatch.RemoveAll(new Predicate<Entrance_Base>((Entrance_Base o) => o.myLinkedEntrance && o.myLinkedEntrance.myRoom == inNode.myRoom));
			allEntrances.UnionWith(secondBatch);
		}

		// This filter applies in both modes and removes spawn-disabled entrances, inactive
		// entrances and entrances whose vocation check fails.
		allEntrances.RemoveWhere(new Predicate<Entrance_Base>((Entrance_Base o) => o.disableSpawn || o.gameObject.activeInHierarchy == false || o.ReturnMeetVocationRequirements(checkingCharacter) == false));

		return allEntrances.Count <= 0 ? null : allEntrances.RandomElement<Entrance_Base>();
	}

	/// <summary>
	/// The overloads forward to the eight-argument version, with defaults of start distance 0, 10
	/// tries, lift 0.2, character and floor checks on, multiplier 1 and width 1.
	/// </summary>
	public static Vector3 ReturnSpawnLocation(Vector3 inCheckLocation)
    {
		return ReturnSpawnLocation(inCheckLocation, 0f, 10, 0.2f, true, true, 1f, 1f);
    }
	
	public static Vector3 ReturnSpawnLocation(Vector3 inCheckLocation, float inDistanceStart, int tries, bool checkCollideCharacter, bool checkForFloor)
    {
		return ReturnSpawnLocation(inCheckLocation, inDistanceStart, tries, 0.2f, checkCollideCharacter, checkForFloor, 1f, 1f);
    }

	public static Vector3 ReturnSpawnLocation(Vector3 inCheckLocation, float inDistanceStart, int tries, float placeAboveGround = 0.2f, bool checkCollideCharacter = true, bool checkForFloor = true)
	{
		return ReturnSpawnLocation(inCheckLocation, inDistanceStart, tries, placeAboveGround, checkCollideCharacter, checkForFloor, 1f, 1f);
	}
	
	public static Vector3 ReturnSpawnLocation(Vector3 inCheckLocation, float inDistanceStart, int tries, float placeAboveGround, bool checkCollideCharacter, bool checkForFloor, float distSearchMult)
	{
		return ReturnSpawnLocation(inCheckLocation, inDistanceStart, tries, placeAboveGround, checkCollideCharacter, checkForFloor, distSearchMult, 1f);
	}

	/// <summary>
	/// Tells callers whether the last search succeeded, because a failed search returns the input
	/// position unchanged.
	/// </summary>
	public static bool lastSpawnPointSuccess = false;
    /// <summary>
    /// Probes around inCheckLocation for a point that Pathfind_Main adjusts and AI_Manager accepts,
    /// optionally with no character within radius 1. On success returns that point raised by
    /// placeAboveGround; after all tries it returns inCheckLocation.
    /// </summary>
    public static Vector3 ReturnSpawnLocation(Vector3 inCheckLocation, float inDistanceStart, int tries, 
											  float placeAboveGround, bool checkCollideCharacter, bool checkForFloor,
											  float distSearchMult, float width)
    {
        Vector3 toRay = inCheckLocation;
        Vector3 randDir = PriteVan.randFacingVect();
        float num = 80f;
        PriteVan.RandomFiftyFifty();
        // num2 adds up the rotation so far, and floor(num2 / 360) is the ring index that sets how
        // far past inDistanceStart the probe reaches. A larger start distance lowers the starting
        // count, so the first outward step comes later.
        float num2 = Mathf.Max(0f, 359.9f - 360f * inDistanceStart);
		// Doubled, so each ring adds 2 * distSearchMult units.
		distSearchMult *= 2f;
        for (int i = 0; i < tries; i++)
        {
			// Each try turns the direction by 80 degrees. Trace with start 0 and multiplier 1: try
			// 0 has num2 359.9, ring 0 and offset 0, so it tests the point itself; try 1 has
			// 439.9, ring 1, 2 units out; ring 2 starts at try 5, where num2 is 759.9.
			randDir = Quaternion.AngleAxis(num, Vector3.up) * randDir;
			Vector3 toAdd = randDir * inDistanceStart;
			toAdd += randDir * (distSearchMult * Mathf.FloorToInt(num2 / 360f));
			num2 += num;
			// The candidate is first adjusted by Pathfind_Main, and the adjusted point is the one
			// tested and returned.
			toRay = Pathfind_Main.ValidatePointAccessibleForCharacter(inCheckLocation + toAdd, width / 2f, 1f, checkForFloor);
			// The overlap sphere covers both the Character and CharacterIntangible layers and is
			// skipped when checkCollideCharacter is false.
			if (AI_Manager.ReturnPointValid(toRay) && (!checkCollideCharacter || !Physics.CheckSphere(toRay, 1f, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible"))))
            {
				toRay += Vector3.up * placeAboveGround;
                lastSpawnPointSuccess = true;
                return toRay;
            }
        }
        lastSpawnPointSuccess = false;
        return inCheckLocation;
    }

	/// <summary>
	/// Casts 10 units down from 2 units above the point against the Terrain layer and returns the
	/// hit point.
	/// </summary>
	private static Vector3 ReturnSpawnFloor(Vector3 inCheckLocation)
    {
		RaycastHit hitInfo;
		Physics.Raycast(inCheckLocation + Vector3.up * 2f, Vector3.down, out hitInfo, 10f, 1 << LayerMask.NameToLayer("Terrain"));
		return hitInfo.point;
	}

	/// <summary>
	/// Collects floor positions under every node and every spawn point of the room, nodes first.
	/// </summary>
	public static Vector3[] ReturnAllSpawnPointPositions(Room_Main inRoom)
    {
        List<Vector3> allCheckPoints = new List<Vector3>();
		for (int i = 0; i < inRoom.myNodes.Count; i++)
			allCheckPoints.Add(ReturnSpawnFloor(inRoom.myNodes[i].transform.position));
		
        for (int j = 0; j < inRoom.mySpawnPoints.Length; j++)
			allCheckPoints.Add(ReturnSpawnFloor(inRoom.mySpawnPoints[j].transform.position));

        return allCheckPoints.ToArray();
    }

	/// <summary>
	/// Spawns out of view only when the room is the camera's current room; Vector3.zero means there
	/// is no preferred point.
	/// </summary>
	public static Combatant_Base SpawnCharacterInRoom(Char_Data inChar, Room_Main inRoom, Controller_Base.ControllerType inController)
	{
		return SpawnCharacterInRoom(inChar, inRoom, inController, inRoom == Cam_Main.currentRoom, Vector3.zero, PriteVan.randFacingVect());
	}

	public static Combatant_Base SpawnCharacterInRoom(Char_Data inChar, Room_Main inRoom, Controller_Base.ControllerType inController, bool onlySpawnUnseen, Vector3 checkFirst, Vector3 inFacing)
    {
		return SpawnCharacterInRoom(inChar, inRoom, inController, onlySpawnUnseen, checkFirst, inFacing, null);
    }

	public static Combatant_Base SpawnCharacterInRoom(Char_Data inChar, Room_Main inRoom, Controller_Base.ControllerType inController, bool onlySpawnUnseen, Vector3 checkFirst, Vector3 inFacing, Path_Node mustReachNode)
	{
		// Returns null when no candidate gives a usable position.
		if (!ReturnValidSpawnPosition(inRoom, onlySpawnUnseen, checkFirst, out Vector3 finalPos, mustReachNode))
			return null;
		
		return Combatant_Base.CreateCombatant(inChar, inRoom, inController, finalPos, Quaternion.LookRotation(inFacing, Vector3.up), false);
	}

	/// <summary>
	/// Runs the same search as SpawnCharacterInRoom but moves an existing combatant with TeleportTo
	/// instead of creating one.
	/// </summary>
	public static bool PlaceCharacterIntoRoom(Target_Object inDude, Room_Main inRoom, bool onlySpawnUnseen, Vector3 checkFirst, Vector3 inFacing, Path_Node mustReachNode)
	{
		if (!ReturnValidSpawnPosition(inRoom, onlySpawnUnseen, checkFirst, out Vector3 finalPos, mustReachNode))
			return false;

		inDude.myType_Combatant.TeleportTo(finalPos, inFacing, inRoom);
		return true;
	}

	/// <summary>
	/// Tries the candidates in random order, with checkFirst first when it is not zero. A candidate
	/// succeeds when ReturnSpawnLocation returns a point other than the input and, with
	/// onlySpawnUnseen, the camera cannot see that point. A failed candidate is removed, so each is
	/// tried at most once, and finalPos stays zero when all of them fail.
	/// </summary>
	private static bool ReturnValidSpawnPosition(Room_Main inRoom, bool onlySpawnUnseen, Vector3 checkFirst, out Vector3 finalPos, Path_Node mustReachNode)
	{
		// With mustReachNode, the candidates are the positions of the nodes connected to it;
		// otherwise they are a copy of the room's spawn locations.
		List<Vector3> potentialSpawn = mustReachNode ? mustReachNode.NodesConnectedToMe_Positions() : new List<Vector3>(inRoom.mySpawnLocations);
		if (checkFirst != Vector3.zero)
			potentialSpawn.Insert(0, checkFirst);

		finalPos = Vector3.zero;
		while (potentialSpawn.Count > 0)
		{
			int spawnIndex = PriteVan.randNum(0, potentialSpawn.Count - 1);

			// Clearing checkFirst after the first pass forces index 0 only once. Because zero
			// means unset, a preferred point exactly at the origin is ignored.
			if (checkFirst != Vector3.zero)
			{
				spawnIndex = 0;
				checkFirst = Vector3.zero;
			}

			finalPos = ReturnSpawnLocation(potentialSpawn[spawnIndex]);
			if (finalPos != potentialSpawn[spawnIndex] && (!onlySpawnUnseen || !Cam_Main.ReturnCameraSees(finalPos)))
			{
				return true;
			}

			potentialSpawn.RemoveAt(spawnIndex);
		}

		return false;
	}

	/// <summary>
	/// Creates the combatant at the repository's position, facing the repository's forward
	/// direction, then gives it to the repository.
	/// </summary>
	public static Combatant_Base SpawnCharacterToEntrance(Char_Data inChar, Person_Repository inEntrance, Controller_Base.ControllerType inController)
	{
		Combatant_Base combatant_Base = Combatant_Base.CreateCombatant(inChar, inEntrance.myRoom, inController, inEntrance.myTransform.position, Quaternion.LookRotation(inEntrance.transform.forward, Vector3.up), false);
		inEntrance.GiveCharacterToMe(combatant_Base);
		return combatant_Base;
	}

	public static Combatant_Base SpawnCharacterToPoint(Char_Data inChar, Vector3 inPoint, Room_Main inRoom, Controller_Base.ControllerType inController)
	{
		return SpawnCharacterToPoint(inChar, inPoint, inRoom, inController, 0f);
	}

	/// <summary>
	/// Searches with 12 tries and multiplier 0.75; returns null when the search fails, seen as the
	/// result still equalling inPoint.
	/// </summary>
	public static Combatant_Base SpawnCharacterToPoint(Char_Data inChar, Vector3 inPoint, Room_Main inRoom, Controller_Base.ControllerType inController, float startDist)
    {
		Vector3 spawnLocation = ReturnSpawnLocation(inPoint, startDist, 12, 0.2f, true, true, 0.75f);
		if (spawnLocation != inPoint)
		{
			return Combatant_Base.CreateCombatant(inChar, inRoom, inController, spawnLocation, Quaternion.LookRotation(PriteVan.randFacingVect(), Vector3.up), false);
		}
		return null;
    }

	public static Combatant_Base SpawnCharacter_Ambush(Char_Data inChar, Target_Object inTarget, Controller_Base.ControllerType inControlType)
	{
		// The target point is a random direction times 4 times both scales; with scales 1.5 and 2
		// it lies 12 units from the target.
		Combatant_Base newCombatant = SpawnCharacterToPoint(inChar, inTarget.Position + PriteVan.randFacingVect() * 4f * inChar.myScale * inTarget.MyScale, inTarget.myRoom, inControlType);

		if (!newCombatant)
			return null;

		// Applies the spawn-in animation with a Stun override and sets the Stun state; the
		// zero-time animator update evaluates that state before the combatant is turned to face
		// the target.
		Catalog_Animations.ApplyAnimationFromCard(newCombatant, newCombatant.myAnimSet.SpawnIn, Catalog_Animations.OverrideStates.Stun, true, true);
		newCombatant.SetState(StateList.Stun);
		newCombatant.myAnimator.SetLayerAnimation("Stun", 0f, 0);
		newCombatant.myAnimator.myAnim.Update(0);
		newCombatant.myTransform.forward = inTarget.Position - newCombatant.Position;
		newCombatant.myAnimator.SetFacingGoal(newCombatant.myTransform.forward);

		return newCombatant;
	}

	public static bool TransitionSquadWaitingToSpawn()
	{
		return destinationEntry_TransitioningSquad != null && destinationEntry_TransitioningSquad.myRoster.Count > 0;
	}

	/// <summary>
	/// Records the destination door serial and, when a career is active, stores its squad and
	/// prepares it for the transition; CheckForTransitioningSquads finishes the job.
	/// </summary>
	public static void TransitionSquad(string inEntryDoor)
	{
		Debug.Log("--------------| " + "<color=#88FF44>SETTING DESTINATION DOOR FOR TRANSITION FROM</color>" + " [" + Spawn_Manager.destinationEntry + "] to [" + inEntryDoor + "] |--------------");
		Spawn_Manager.SetTransitionDoor(inEntryDoor);

		if (Game_Manager.currentCareer != null)
        {
			Spawn_Manager.destinationEntry_TransitioningSquad = Game_Manager.currentCareer.mySquad;
			Spawn_Manager.destinationEntry_TransitioningSquad.PrepareForSceneTransition();
		}
	}

	public static void SetTransitionDoor(string inEntryDoor)
    {
		destinationEntry = inEntryDoor;
	}

	/// <summary>
	/// Returns a random Person_Repository whose serial matches destinationEntry, or null when the
	/// serial is empty or nothing matches; clearDoor empties the serial after the lookup.
	/// </summary>
	public static Person_Repository ReturnTransitionDoor(bool clearDoor)
    {
		if (destinationEntry == "")
			return null;

		List<Person_Repository> targetList = new List<Person_Repository>(Event_Manager.ReturnObjectsBySerialAndType<Person_Repository>(destinationEntry));

		if (clearDoor)
			destinationEntry = "";

		return targetList.Count == 0 ? null : targetList.RandomElement();
    }

	/// <summary>
	/// Places the pending squad at the transition door, snaps the camera, makes the non-leaders
	/// follow the leader, registers the squad and clears the transition state. When no door
	/// matches, the squad is still registered and cleared, but no characters are handed over.
	/// </summary>
	public static void CheckForTransitioningSquads()
	{
		if (!Spawn_Manager.TransitionSquadWaitingToSpawn())
		{
			Debug.Log("--------------| " + "<color=#666666>TRANSITION SQUAD FAIL: NO ONE TRANSITIONING...</color>" + " |--------------");
		}
		else
		{
			Debug.Log("--------------| " + "<color=88FF44>TRANSITION SQUAD SUCCESS!!!!!</color>" + " |--------------");
			Person_Repository person_Repository = ReturnTransitionDoor(true);
			if (person_Repository)
			{
				person_Repository.GiveCharactersToMe(CreateTransitionCharacters(person_Repository));
				Cam_Main.gameCam.SnapCameraAreasOnEnterRoom();
				Cam_Main.SnapToPosition();
				foreach (Char_Data c_Data in destinationEntry_TransitioningSquad.myRoster)
				{
					if (!Squad_Main.ReturnAmLeader(c_Data) && c_Data.ReturnMyCombatant())
						Squad_Main.FollowLeader(c_Data.ReturnMyCombatant());
				}
			}

			Squad_Main.RegisterSquadInScene(destinationEntry_TransitioningSquad);
			
			if (destinationEntry_TransitioningSquad == Game_Manager.currentCareer.mySquad)
            {
				Game_Manager.currentCareer.PostInitCareerSquad();
            }
			ClearTransitionSquad();
		}
	}

	/// <summary>
	/// Reuses each roster member's existing combatant, or creates one with no room at the origin,
	/// and resets its controller timers.
	/// </summary>
	public static List<Combatant_Base> CreateTransitionCharacters(Person_Repository targetRepository)
	{
		List<Combatant_Base> list = new List<Combatant_Base>();
		foreach (Char_Data c_Data in Spawn_Manager.destinationEntry_TransitioningSquad.myRoster)
		{
			Combatant_Base combatant_Base = (c_Data.ReturnMyCombatant() != null) ? c_Data.ReturnMyCombatant() : Combatant_Base.CreateCombatant(c_Data, null, Controller_Base.ControllerType.DEFAULT, Vector3.zero, Quaternion.identity, false);
			combatant_Base.myController.ResetTimers();
			// Leaves out members already in targetRepository; the others are collected and their
			// previous repository is reset to unused.
			if (!targetRepository || !(combatant_Base.currentRepository == targetRepository))
			{
				list.Add(combatant_Base);
				if (combatant_Base.currentRepository)
				{
					combatant_Base.currentRepository.ResetToUnused();
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Resets both transition fields, so TransitionSquadWaitingToSpawn returns false afterward.
	/// </summary>
	public static void ClearTransitionSquad()
	{
		destinationEntry = "";
		destinationEntry_TransitioningSquad = null;
	}

	/// <summary>
	/// Serial of the door the next transition squad enters through; an empty string means none is
	/// set.
	/// </summary>
	public static string destinationEntry = "";
}
