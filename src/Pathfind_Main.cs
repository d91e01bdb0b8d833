/*
 * Builds and maintains waypoint lists that move characters and automatons through rooms.
 * CreatePathMission first tries a straight sphere-cast route, then a precomputed route between
 * Path_Node objects in the same room, and finally a route to a linked door. SealPathfind then
 * commits the path's lock, purpose and target. Each tick, CheckWaypoints removes redundant
 * waypoints, inserts detour points around obstacles, pops the waypoints the mover has reached, and
 * calls PathComplete once the list is empty. Many results are held in shared static scratch fields
 * such as testPath, bestNode and winningDoor, and the next call overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System;

public class Pathfind_Main {
	/// <summary>
	/// Holds -1 until SetLayerMask builds the real mask. As a mask, -1 has every bit set.
	/// </summary>
	public static int impassibleTerrain = -1;

	/// <summary>
	/// Added to points before node lookups so that the lookups start a little above the floor.
	/// </summary>
	private static Vector3 pathfind_CheckHeight = Vector3.up * 0.3f;
	/// <summary>
	/// One list shared by every path builder. Calculate_WaypointsFromNodes clears it, and
	/// ReturnPath, ReturnDoorPath and the node overload of CheckForSimplePath all return or pass
	/// this same instance.
	/// </summary>
	private static List<WaypointData> testPath = new List<WaypointData>();
	
	/// <summary>
	/// Static scratch values reused across calls. Each one is valid only until the next method that
	/// assigns it.
	/// </summary>
	private static Path_Node check_StartNode;
	private static Path_Node check_EndNode;
	private static Item_Main checkHeld;
	private static Entrance_Base check_MyDoor;
	private static List<Path_Node> winningPath;
	private static Path_Node bestNode;
	private static Path_Node checkNode;
	private static Entrance_Base thisEntr;
	private static Entrance_Base winningDoor;
	
	[Serializable]
	public class WaypointData{
		public Vector3 myPoint;
		public Vector3 myDir;
		
		public float maxSpeed;
		public float dirChangeSpeed;
		public float heightCheckMod;
		public float contactDistance;
		public bool amLocked;
		public bool AmFluff;
		public float WallColideCancelValue;
		public float DistBonusForContact;
		public World_Object myTarget;
		
		public PathPurpose myPurpose;
		
		/// <summary>
		/// Sets only the point and the facing. Every other field keeps its default, so maxSpeed and
		/// contactDistance are 0 and the waypoint is unlocked.
		/// </summary>
		public WaypointData(Room_Point inPoint){
			myPoint = inPoint.FloorContactPos;
			myDir = inPoint.ReturnForward();
		}
		
		public WaypointData(Vector3 inPoint, bool inLocked){
			myPoint = inPoint;
			myDir = Vector3.zero;
			maxSpeed = 999f;
			dirChangeSpeed = 0.5f;
			WallColideCancelValue =	1f;
			DistBonusForContact = 0f;
			if(inLocked){
				LockMe();
			}else{
				UnlockMe();
			}
		}
		
		/// <summary>
		/// A locked waypoint needs closer contact, 0.5 instead of 1. ClearWaypointRedundancy also
		/// refuses to skip it unless it is called with ignoreLocked.
		/// </summary>
		public void LockMe(){
			amLocked = true;
			heightCheckMod = 0.4f;
			contactDistance = 0.5f;
		}
		
		public void UnlockMe(){
			amLocked = false;
			heightCheckMod = 0.6f;
			contactDistance = 1f;
		}
		
		public void SetFacing(Vector3 inDir){
			myDir = inDir;
		}
		
		/// <summary>
		/// A zero vector is the marker for "no facing set".
		/// </summary>
		public bool HaveDir(){
			return myDir != Vector3.zero;
		}
		
		public void SetPurpose(PathPurpose inPurpose){
			myPurpose = inPurpose;
		}
		
		public void SetPurpose(PathPurpose inPurpose, World_Object inTarget){
			SetPurpose(inPurpose);
			myTarget = inTarget;
		}
	}
	
	#region PATH_GENERAL
	/// <summary>
	/// CreatePathMission compares these values with "&lt;". While waypoints remain, a request with
	/// a lower lock than the current one is refused. For example, a MoveLocked (10) request is
	/// refused while a Locked (20) path is active.
	/// </summary>
	public enum PathLock{None = 0, MoveLocked = 10, Locked = 20}	//THESE NUMBERS ARE IMPORTANT. Don't just change around the order or start at a different number OR YOU WILL CRASH EVERYTHING
	
	/// <summary>
	/// Stored on each waypoint and on the character. Pickup, DoorSeek and DoorInside trigger
	/// special handling in the path builders and in contact detection.
	/// </summary>
	public enum PathPurpose{
		None,
		Use, 
		Cover, 
		Pickup, 
		DoorSeek, 
		DoorInside,
		Hunting,
		Charge,
		Defend
	} //THESE NUMBERS ARE IMPORTANT. Don't just change around the order or start at a different number OR YOU WILL CRASH EVERYTHING
	
	/// <summary>
	/// The walk speed used when the character has no squad, or when the squad speed is -1 or lower.
	/// </summary>
	public readonly static float WalkSpeed = 2.0f;
	
	/// <summary>
	/// The liftFromFloor height used for obstacle and redundancy checks.
	/// </summary>
	static readonly float DefaultLiftHeight = 0.3f;
	
	/// <summary>
	/// Builds the combined impassable mask only once. Methods that use impassibleTerrain depend on
	/// this having run first.
	/// </summary>
	public static void SetLayerMask(){
		if(impassibleTerrain != -1){
			return;
		}
		impassibleTerrain = 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("TerrainInvis") | 1 << LayerMask.NameToLayer("TerrainObstacle") | 1 << LayerMask.NameToLayer("Interactive") | 1 << LayerMask.NameToLayer("Fence") | 1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("HazardTrigger") | 1 << LayerMask.NameToLayer("CharacterBlock") | 1 << LayerMask.NameToLayer("Default");
	}
	
	/// <summary>
	/// ORing the layer bit leaves the mask unchanged only if that bit is already set. For example,
	/// mask 0b1010 with layer 1 stays 0b1010, so the result is true.
	/// </summary>
	public static bool LayerMaskContainsLayer(int inMask, int inLayer){
		return inMask == (inMask | 1 << inLayer);
	}
	
	public static void SetImpassibleLayer_WithCharacters(Combatant_Base inChar){
		inChar.myImpassibleLayerMask = impassibleTerrain | 1 << LayerMask.NameToLayer("Character");
	}
	
	public static void SetImpassibleLayer_NoCharacters(Combatant_Base inChar){
		inChar.myImpassibleLayerMask = impassibleTerrain;
	}
	
	/// <summary>
	/// The obstacle-avoidance block runs only when there is no controller or the controller reports
	/// a double pulse. The contact-popping block below runs on every call.
	/// </summary>
	public static void CheckWaypoints(Combatant_Base inChar){
		if(!inChar.HaveController() || inChar.myController.IsPulseTimeDouble()){
			if(inChar.amTouchingFloor && inChar.myWaypoints.Count > 1){
				ClearWaypointRedundancy(inChar, false);
			}
			
			// Obstacle avoidance is skipped when the character is close to a door, when the path
			// is MoveLocked, or when the first waypoint is more than 0.5 away in height. A
			// blocking hit within 12 units, on a collider that is not set to ignore, inserts a
			// detour at the front.
			if(!ReturnNearDoorPath(inChar) && inChar.pathLock != PathLock.MoveLocked && PriteVan.CheckInRange(inChar.Position.y, inChar.myWaypoints[0].myPoint.y, 0.5f)){
				RaycastHit newHit;
				if(!ReturnPathClear(inChar.myTransform.position, inChar.myWaypoints[0].myPoint, inChar.myCollider.bounds.size.x, DefaultLiftHeight, out newHit, Color.magenta - Color.white * 0.25f, inChar.myImpassibleLayerMask) && !Physics.GetIgnoreCollision(inChar.myCollider, newHit.collider) && newHit.distance < 12f){
					if(!Physics.GetIgnoreCollision(inChar.myCollider, newHit.collider) && inChar.AvoidObstacleLayer()){
						AddBufferWaypoint(inChar, newHit.point, inChar.myCollider.bounds.size.x, true, true, 0);
					}
				}
			//Go around the damn thing
			}
		}
		
		if(inChar.myWaypoints.Count > 0){
			// Skips popping on the same scaled time at which SealPathfind stamped a new path, so a
			// fresh path is not used up in the frame it was made. Several waypoints can be popped
			// in one call.
			while(inChar.myWaypoints.Count > 0 && inChar.myFrame_LastPathfind != Game_Manager.timeInSceneScaled && DetectWaypointContact(inChar, inChar.myWaypoints[0])){
				inChar.lastWaypointContacted = inChar.myWaypoints[0].myPoint;
				RemoveTopWaypoint(inChar);
				// When exactly two waypoints are left, the first may be dropped even if it is
				// locked, as long as the second is reachable directly.
				if(inChar.myWaypoints.Count == 2){
					ClearWaypointRedundancy(inChar, true);
				}
			}
			// FinalWaypointContact_Character runs only after popping has emptied the list.
			if(inChar.myWaypoints.Count == 0){
				FinalWaypointContact_Character(inChar);
			}
		}
	}

	/// <summary>
	/// Draws a ray to the first waypoint and a ray between each pair of consecutive waypoints, then
	/// pops every waypoint in contact the same way the character version does, without pruning or
	/// detours.
	/// </summary>
	public static void CheckWaypoints(Automaton_Base inAuto){
		Debug.DrawRay(inAuto.myTransform.position, inAuto.myWaypoints[0].myPoint - inAuto.myTransform.position, Color.white);
		for(int i = 0; i < inAuto.myWaypoints.Count; i++){
			if(i < inAuto.myWaypoints.Count - 1){
				Debug.DrawRay(inAuto.myWaypoints[i].myPoint, inAuto.myWaypoints[i + 1].myPoint - inAuto.myWaypoints[i].myPoint, Color.Lerp(Color.white, Color.green, i * 0.005f));
			}
		}
		while(inAuto.myWaypoints.Count > 0 && inAuto.myFrame_LastPathfind != Game_Manager.timeInSceneScaled && DetectWaypointContact(inAuto, inAuto.myWaypoints[0])){
			RemoveTopWaypoint(inAuto);
		}
		
		if(inAuto.myWaypoints.Count == 0){
			FinalWaypointContact(inAuto);
		}
	}
	
	/// <summary>
	/// True while the character is approaching a door or has a current repository, and has at most
	/// one waypoint left. This turns off obstacle detours in CheckWaypoints.
	/// </summary>
	public static bool ReturnNearDoorPath(Combatant_Base inChar){
		return (inChar.AmDoorPath_Approaching() || inChar.currentRepository) && inChar.myWaypoints.Count <= 1;
	}
	
	/// <summary>
	/// Clears the list first, so PathComplete receives the last reached waypoint, which
	/// RemoveTopWaypoint recorded, and finds an empty list it may refill.
	/// </summary>
	public static void FinalWaypointContact(Target_Object inTarget){
		ClearWaypoints(inTarget);
		inTarget.PathComplete(inTarget.pathfind_LastWaypointReached);
	}
	
	/// <summary>
	/// PathComplete may have started a new path. The target and purpose are cleared only if the
	/// list is still empty afterwards.
	/// </summary>
	public static void FinalWaypointContact_Character(Combatant_Base inChar){
		FinalWaypointContact(inChar);
		if(inChar.myWaypoints.Count == 0){
			ClearPathTarget(inChar);
		}
	}
	
	public static void ClearWaypointsAndTarget(Combatant_Base inChar){
		ClearWaypoints(inChar);
		ClearPathTarget(inChar);
	}
	
	public static void ClearPathTarget(Combatant_Base inChar){
		inChar.myPathfindPurpose = PathPurpose.None;
		inChar.myPathfindTarget = null;
	}
	
	/// <summary>
	/// Resets the lock, wall-touch safety and retry count, and restores the contact distance to
	/// half the mover's scale.
	/// </summary>
	public static void ClearWaypoints(Target_Object inTarget){
		inTarget.myWaypoints.Clear();
		inTarget.pathLock = PathLock.None;
		inTarget.pathfindWallTouchSafety = 0f;
		inTarget.pathfindRetries = 0f;
		inTarget.pathfindDistance = ReturnDefaultPathfindDistance(inTarget);
	}
	#endregion
	#region MAKE PATH
	public static void CreatePathMission(Combatant_Base inChar, World_Object inTarget, PathPurpose inPurpose = PathPurpose.None, PathLock pathLock = PathLock.None){
		CreatePathMission(inChar, inTarget.Position, inTarget, inPurpose, pathLock);
	}
	public static void CreatePathMission(Combatant_Base inChar, Vector3 endPoint, PathPurpose inPurpose = PathPurpose.None, PathLock pathLock = PathLock.None){
		CreatePathMission(inChar, endPoint, null, inPurpose, pathLock);
	}
	/// <summary>
	/// Reuses the character's current target and purpose with a new end point. RetryPathMission
	/// uses this overload.
	/// </summary>
	public static void CreatePathMission(Combatant_Base inChar, WaypointData inWP, PathLock pathLock){
		CreatePathMission(inChar, inWP.myPoint, inChar.myPathfindTarget, inChar.myPathfindPurpose, pathLock);
	}
	public static void CreatePathMission(Combatant_Base inChar, Vector3 endPoint, World_Object inTarget, PathPurpose inPurpose, PathLock pathLock){
		// noPathing always wins. Otherwise a lower lock is refused only while a path is active.
		// With an empty list, any lock is accepted.
		if(inChar.noPathing || pathLock < inChar.pathLock && inChar.myWaypoints.Count > 0){
			return;
		}
		
		Vector3 startPoint = inChar.Position;
		bool ableToMakeSimplePath = !inTarget || inTarget.myRoom == inChar.myRoom;
		// A failed room test skips the simple path checks entirely. For pickups the
		// sphere test stops short of the item by the pickup distance, so the item itself does not
		// block the line.
		ableToMakeSimplePath = ableToMakeSimplePath && (inPurpose == PathPurpose.Pickup ? CheckForSimplePath(inChar, startPoint, endPoint, Vector3.MoveTowards(endPoint, startPoint, ReturnPickupDistance(inChar, inTarget as Item_Main))) : CheckForSimplePath(inChar, startPoint, endPoint));
		// Tries a node route when the straight test fails. ConfirmNodeReachableWithoutDoor also
		// returns true when either node is null. In that case ReturnPath yields just the end
		// point.
		if(!ableToMakeSimplePath){
			inChar.AssignClosestNode(true);
			check_StartNode = inChar.myClosestNode ? inChar.myClosestNode : ReturnClosestNode(inChar.myRoom.myNodes, null, startPoint + pathfind_CheckHeight);
			check_EndNode = inTarget && inTarget.myClosestNode ? inTarget.myClosestNode : ReturnClosestNode((inTarget ? inTarget : inChar).myRoom.myNodes, null, endPoint + pathfind_CheckHeight);
			if(ConfirmNodeReachableWithoutDoor(check_StartNode, check_EndNode)){
				inChar.SetWaypointPath(ReturnPath(check_StartNode, check_EndNode, endPoint, false));
			}else if(!CreatePathMission_OutsideRoom(inChar, inTarget ? inTarget.myRoom : inChar.myRoom, endPoint, pathLock)){
				ClearWaypointsAndTarget(inChar);
			}
		}

		// Nothing to seal when no path was built. Door-seek paths were already sealed by
		// CreatePathMission_Door and are returned as they are.
		if(inChar.myWaypoints.Count == 0 || inChar.myWaypoints[0].myPurpose == PathPurpose.DoorSeek){
			return;
		}

		// Pruning runs before SealPathfind locks the final waypoint. With ignoreLocked set, the
		// first waypoint can be removed even if it is locked.
		ClearWaypointRedundancy(inChar, true);
		SealPathfind(inChar, inPurpose, inTarget, pathLock);
		
		// Appends the door's enter point and tags every waypoint as DoorSeek.
		if(inPurpose == PathPurpose.DoorSeek && inTarget){
			Person_Repository isDoor = inTarget as Person_Repository;
			ConvertToDoorPath(isDoor, inChar.myWaypoints, false);
		}
		
		// Claims the item for this character. SealPathfind set the final contact distance to 0, so
		// the pickup reach is added back here. For example, a reach of 1.75 gives a final
		// contactDistance of 1.75.
		if(inTarget && inPurpose == PathPurpose.Pickup){
			checkHeld = inTarget.GetComponent<Item_Main>();
			checkHeld.myClaimant = inChar;
			inChar.myWaypoints[inChar.myWaypoints.Count - 1].contactDistance += ReturnPickupDistance(inChar, checkHeld);
		}
	}
	
	/// <summary>
	/// Commits a new path and needs at least one waypoint. The final waypoint is locked with
	/// contactDistance 0 and DistBonusForContact 1, and the timestamp stops same-frame popping. Any
	/// lock other than None also ends blocking and aiming.
	/// </summary>
	static void SealPathfind(Combatant_Base inChar, PathPurpose inPurpose, World_Object inTarget, PathLock pathLock){
		inChar.pathLock = pathLock;
		inChar.pathfindWallTouchSafety = 0f;
		inChar.myPathfindPurpose = inPurpose;
		inChar.myPathfindTarget = inTarget;
		inChar.pathfindDistance = ReturnDefaultPathfindDistance(inChar);
		
		inChar.myWaypoints[inChar.myWaypoints.Count - 1].LockMe();
		inChar.myWaypoints[inChar.myWaypoints.Count - 1].contactDistance = 0f;
		inChar.myWaypoints[inChar.myWaypoints.Count - 1].DistBonusForContact = 1f;
		
		inChar.myFrame_LastPathfind = Game_Manager.timeInSceneScaled;
		
		inChar.AttemptEndEmote(true);
		
		if(pathLock != PathLock.None){
			Combat_Manager.EndBlock(inChar);
			Combat_Manager.CancelAim(inChar.myType_Character);
		}
	}
	
	public static float ReturnPickupDistance(Combatant_Base inChar, Item_Main inItem){
		// Worked example: scale 1, modded size 4 and no trait give 0.75 + 0.5 + 0.5 = 1.75. With
		// RemotePickup, the result is 26.75.
		return 0.75f + inChar.MyScale / 2f + inItem.myData.mySize_Modded / 8f + (Stats_Manager.HaveTrait(inChar, TraitList.RemotePickup) ? 25f : 0f);
	}
	
	static float ReturnDefaultPathfindDistance(Target_Object inTarget){
		// Half the mover's scale, so a scale of 2 gives a base contact radius of 1.
		return inTarget.MyScale / 2f;
	}
	
	public static bool CreatePathMission_OutsideRoom(Combatant_Base inChar, Room_Main targetRoom, Vector3 checkPoint, PathLock pathLock = PathLock.None){
		// Uses the door in the target room that ranks nearest to the point as the destination
		// door.
		return CreatePathMission_OutsideRoom(inChar, ReturnClosestSeenDoor(targetRoom, checkPoint), pathLock);
	}
	
	static bool CreatePathMission_OutsideRoom(Combatant_Base inChar, Entrance_Base theirDoor, PathLock pathLock){
		// Uses the character's current entrance if one is set. Otherwise it picks the door
		// reachable from the character's node that has the shortest recorded route to the
		// destination door.
		check_MyDoor = inChar.currentEntrance ? inChar.currentEntrance : ReturnClosestPathDoor(inChar, inChar.myRoom, theirDoor);
		
		// Fails when either door is missing, when the destination is not among my door's keys, or
		// when the character fails the door's vocation requirement.
		if(!check_MyDoor || !theirDoor || !check_MyDoor.myEntranceKeys.Contains(theirDoor) || !check_MyDoor.ReturnMeetVocationRequirements(inChar)){
			return false;
		}
		
		if(!check_MyDoor.myLinkedEntrance){
			return false;
		}
		
		// The character walks only to its own door in this room. The route goes no further than
		// that door.
		CreatePathMission_Door(inChar, check_MyDoor, pathLock);
		return true;
	}
	
	public static void CreatePathMission_Door(Combatant_Base inChar, Person_Repository targetDoor, PathLock pathLock = PathLock.None){
		// Builds the node route to the door's closest node, then appends the door's enter point,
		// with every waypoint tagged as DoorSeek.
		inChar.SetWaypointPath(ReturnDoorPath(inChar.AssignClosestNode(true) ?? ReturnClosestNode(inChar.myRoom.myNodes, null, inChar.myTransform.position + pathfind_CheckHeight), targetDoor, false));
		// Prunes only an unlocked first waypoint, then seals the path with the door as its target.
		ClearWaypointRedundancy(inChar, false);
		SealPathfind(inChar, PathPurpose.DoorSeek, targetDoor, pathLock);
	}
	
	public static bool ConfirmNodeReachableWithoutDoor(Path_Node startNode, Path_Node endNode){
		// Returns true when either node is null, or when both nodes are in the same room and
		// connected.
		return !startNode || !endNode || (startNode.myRoom == endNode.myRoom && startNode.ConnectedToNode(endNode));
	}
	
	/// <summary>
	/// Copies the precomputed winning route from the start node to the end node. A waypoint is
	/// locked if the caller asks for it or if the node is marked unskippable. The list is empty
	/// when the start node is null or the nodes are not connected.
	/// </summary>
	static List<WaypointData> Calculate_WaypointsFromNodes(Path_Node startNode, Path_Node endNode, bool unskippable){
		testPath.Clear();
		if(startNode && startNode.ConnectedToNode(endNode)){
			winningPath = startNode.myNodeConnections[endNode].myWinningPath;
			for(int i = 0; i < winningPath.Count; i++){
				testPath.Add(new WaypointData(winningPath[i].myPosition, unskippable || winningPath[i].unskippablePath));
			}
		}
		
		return testPath;
	}
	
	static List<WaypointData> ReturnPath(Path_Node startNode, Path_Node endNode, Vector3 endPoint, bool unskippable){
		Calculate_WaypointsFromNodes(startNode, endNode, unskippable);
		// The exact end point always becomes the final waypoint, even when the node part is empty.
		testPath.Add(new WaypointData(endPoint, unskippable));
		
		return testPath;
	}
	
	static List<WaypointData> ReturnDoorPath(Path_Node startNode, Person_Repository inDoor, bool unskippable){
		Calculate_WaypointsFromNodes(startNode, inDoor.myClosestNode, unskippable);
		testPath = ConvertToDoorPath(inDoor, testPath, unskippable);
		return testPath;
	}
	
	static List<WaypointData> ConvertToDoorPath(Person_Repository inDoor, List<WaypointData> inPath, bool unskippable){
		// The enter point is added before the tagging loop, so it is tagged DoorSeek as well.
		inPath.Add(new WaypointData(inDoor.ReturnEnterPoint(), unskippable));
		for(int i = 0; i < inPath.Count; i++){
			inPath[i].SetPurpose(PathPurpose.DoorSeek);
		}
		return inPath;
	}
	
	/// <summary>
	/// Assigns the locked node route without any line test.
	/// </summary>
	public static void CheckForSimplePath(Target_Object inChar, Path_Node inStart, Path_Node inEnd){
		inChar.SetWaypointPath(Calculate_WaypointsFromNodes(inStart, inEnd, true));
	}
	
	public static bool CheckForSimplePath(Target_Object inChar, Vector3 inStart, Vector3 inEnd){
		return CheckForSimplePath(inChar, inStart, inEnd, inEnd);
	}
	
	/// <summary>
	/// Casts a sphere of half the mover's scale from the start, raised by 0.3 plus the radius. The
	/// cast stops size/2.1 short of the override point. Example: scale 1 and a distance of 10 give
	/// a radius of 0.5 and a cast length of about 9.76.
	/// </summary>
	public static bool CheckForSimplePath(Target_Object inChar, Vector3 inStart, Vector3 inEnd, Vector3 overrideEndSphereTest){
		float size = inChar.MyScale/2f;
		
		Ray declarationRay = new Ray(inStart + pathfind_CheckHeight + Vector3.up * size, inEnd - inStart);
		RaycastHit sphereHit;
		// A room with no nodes always gets the direct route. On success the single unlocked
		// waypoint is already assigned when the method returns.
		if(inChar.myRoom.myNodes.Count == 0 || !Physics.SphereCast(declarationRay, size, out sphereHit, ((overrideEndSphereTest - inStart).magnitude - size/2.1f), Path_Node.hitLayers)){
			inChar.SetWaypointPath(new List<WaypointData> { new WaypointData(inEnd, false) });
			return true;
		}
		return false;
	}
	
	public static void CreatePathMission_Simple(Target_Object inChar, Vector3 inStart, Vector3 inEnd, bool unskippable = false){
		if(CheckForSimplePath(inChar, inStart, inEnd)){
			return;
		}
		
		check_StartNode = ReturnClosestNode(inChar.myRoom.myNodes, null, inStart + pathfind_CheckHeight);
		// The end node is chosen only from the start node's node keys.
		check_EndNode = ReturnClosestNode(inChar.myRoom.myNodes, check_StartNode, inEnd + pathfind_CheckHeight);
		inChar.SetWaypointPath(ReturnPath(check_StartNode, check_EndNode, inEnd, unskippable));
	}
	
	#endregion
	#region WORKING_WITH_PATHS
	
	public static void TrimWaypointAt(Target_Object inChar, int i){
		inChar.myWaypoints.RemoveAt(i);
	}
	
	public static void AddWaypoint(Target_Object inChar, Vector3 inVector3, bool unskippable = false){
		AddWaypointAt(inChar, inVector3, inChar.myWaypoints.Count, unskippable);
	}
	
	public static void AddWaypointAt(Target_Object inChar, Vector3 inVector3, int i, bool unskippable){
		inChar.myWaypoints.Insert(i, new WaypointData(inVector3, unskippable));
	}
	
	/// <summary>
	/// Records the popped waypoint so that FinalWaypointContact can pass it to PathComplete.
	/// </summary>
	public static void RemoveTopWaypoint(Target_Object inChar){
		inChar.pathfind_LastWaypointReached = inChar.myWaypoints[0];
		TrimWaypointAt(inChar, 0);
	}
	
	/// <summary>
	/// Adds the mover's own scale to the contact radius. The list must not be empty.
	/// </summary>
	public static bool CheckCloseEnough(Combatant_Base inChar){
		if(!DetectWaypointContact(inChar, inChar.myWaypoints[0], inChar.MyScale)){
			return false;
		}
		
		RemoveTopWaypoint(inChar);
		return true;
	}
	
	public static void RetryPathMission(Combatant_Base inChar){
		// Captured before the path is rebuilt, so that its speed can be reapplied to the new
		// waypoints.
		WaypointData endWaypoint = inChar.myWaypoints[inChar.myWaypoints.Count - 1];
		CreatePathMission(inChar, endWaypoint, inChar.pathLock);
		WalkMode(inChar, endWaypoint.maxSpeed);
	}
	
	public static void WalkMode(Combatant_Base inChar){
		WalkMode(inChar, inChar.myData.mySquad != null && inChar.myData.mySquad.squadSpeed > -1 ? inChar.myData.mySquad.squadSpeed : WalkSpeed);
	}
	
	public static void WalkMode(Combatant_Base inChar, float inSpeed){
		for(int i = 0; i < inChar.myWaypoints.Count; i++){
			WalkMode(inChar, inSpeed, i);
		}
	}
	
	/// <summary>
	/// Also sets a turn rate of 0.2, slower than the constructor's 0.5.
	/// </summary>
	public static void WalkMode(Target_Object inChar, float inSpeed, int i){
		inChar.myWaypoints[i].maxSpeed = inSpeed;
		inChar.myWaypoints[i].dirChangeSpeed = 0.2f;
	}
	
	public static void MatchSpeedOfWaypoint(Target_Object inChar, int i, int k){
		// Copies nothing unless both indices are in range.
		if(inChar.myWaypoints.Count > Mathf.Max(i, k)){
			inChar.myWaypoints[i].maxSpeed = inChar.myWaypoints[k].maxSpeed;
			inChar.myWaypoints[i].dirChangeSpeed = inChar.myWaypoints[k].dirChangeSpeed;
		}
	}
	
	public static bool DetectWaypointContact(Target_Object inChar, WaypointData inWP){
		// The wall-touch safety is scaled down by 10, so a value of 5 widens contact by 0.5.
		return DetectWaypointContact(inChar, inWP, inChar.pathfindWallTouchSafety / 10f);
	}
	
	public static bool DetectWaypointContact(Target_Object inChar, WaypointData inWP, float inDistanceBonus){
		// Example: an unlocked waypoint (1), scale 1 (0.5) and no bonus give 1.5. The waypoint's
		// height is replaced with the mover's height, so only the horizontal offset is tested.
		float totalDist = inWP.contactDistance + inChar.pathfindDistance + inDistanceBonus;
		Vector3 waypointPoint = inWP.myPoint;
		waypointPoint.y = inChar.Position.y;
		return PriteVan.CheckInRange(inChar.Position, waypointPoint, totalDist) || (inChar.myType_Combatant && DetectSlidePickupContact(inChar.myType_Combatant, inWP));
	}
	
	public static bool DetectSlidePickupContact(Combatant_Base inChar, WaypointData inWP){
		// A sprinting character can reach a pickup waypoint from further away. The allowed
		// distance is pathfindDistance plus 0.75 times MaxSpeed, with the height difference under
		// 0.5.
		return inChar.amSprinting && inWP.myPurpose == PathPurpose.Pickup && inChar.myType_Character.ReturnSlidePickupConditions() && Mathf.Abs(inChar.Position.y - inWP.myPoint.y) < 0.5f && PriteVan.CheckInRange(inChar.Position, new Vector3(inWP.myPoint.x, inChar.myTransform.position.y, inWP.myPoint.z), inChar.pathfindDistance + inChar.MaxSpeed * 0.75f);
	}

	/// <summary>
	/// The overloads without a mask use the impassable layers plus PathBlock.
	/// </summary>
	public static bool ReturnPathClear(Vector3 inLocation, Vector3 inDestination, float testWidth, float liftFromFloor, Color inTestColor){
		RaycastHit thisContact;
		return ReturnPathClear(inLocation, inDestination, testWidth, liftFromFloor, out thisContact, inTestColor, impassibleTerrain | 1 << LayerMask.NameToLayer("PathBlock"));
	}
	
	public static bool ReturnPathClear(Vector3 inLocation, Vector3 inDestination, float testWidth, float liftFromFloor, Color inTestColor, int inLayerMask){
		RaycastHit thisContact;
		return ReturnPathClear(inLocation, inDestination, testWidth, liftFromFloor, out thisContact, inTestColor, inLayerMask);
	}

	public static bool ReturnPathClear(Vector3 inLocation, Vector3 inDestination, float testWidth, float liftFromFloor, out RaycastHit thisContact, Color inTestColor){
		return ReturnPathClear(inLocation, inDestination, testWidth, liftFromFloor, out thisContact, inTestColor, impassibleTerrain | 1 << LayerMask.NameToLayer("PathBlock"));
	}
	
	/// <summary>
	/// Returns true when nothing blocks the way. thisContact holds the raw cast result even when
	/// the normal test below discards the hit.
	/// </summary>
	public static bool ReturnPathClear(Vector3 inLocation, Vector3 inDestination, float testWidth, float liftFromFloor, out RaycastHit thisContact, Color inTestColor, int inLayerMask){
		Vector3 dirTo = (inDestination - inLocation).normalized;
		float differenceRatio = 1;
		// Example: a collider 1 unit wide is tested with a sphere of radius 0.35, raised by that
		// radius above the lifted start point.
		testWidth *= 0.35f;
		inLocation.y += liftFromFloor;
		inDestination.y += liftFromFloor;
		
		RaycastHit contact;
		
		// A hit counts only when the dot product of the travel direction and the hit normal is
		// below 0.65. A wall faced head-on gives about -1 and blocks. Normals pointing mostly
		// along the travel direction are ignored. PathBlock is always added to the mask.
		bool hit = Physics.SphereCast(inLocation + Vector3.up * testWidth * differenceRatio, testWidth, dirTo, out contact, Vector3.Distance(inLocation, inDestination),inLayerMask | 1 << LayerMask.NameToLayer("PathBlock")) && Vector3.Dot(dirTo, contact.normal) < 0.65f;
		
		if(hit){
			inTestColor = Color.red * 0.9f;
		}
		
		thisContact = contact;
		return !hit;
	}
	
	public static void ClearWaypointRedundancy(Target_Object inChar, bool ignoreLocked = false){
		if(inChar.myWaypoints.Count > 1){
			
			// Drops the first waypoint when it is unlocked, or when locks are ignored, and the
			// second waypoint has a clear line from the mover. In rooms of size 90 or more, the
			// second waypoint must also be within 15 units.
			if((ignoreLocked || !inChar.myWaypoints[0].amLocked) && (inChar.myRoom.myRoomSize < 90f || PriteVan.CheckInRange(inChar.myWaypoints[1].myPoint, inChar.myTransform.position, 15f)) && ReturnPathClear(inChar.myTransform.position, inChar.myWaypoints[1].myPoint, inChar.myCollider.bounds.size.x, DefaultLiftHeight, Color.gray)){ 
				RemoveTopWaypoint(inChar);
			}
		}
	}
	
	public static void AddBufferWaypoint(Combatant_Base inChar, Vector3 inContactPoint, float inSize, bool bufferPointSkippable, bool clearOnFail, int inAdditionalLayerMasks){
		// The sideways axis is perpendicular to the line toward the first waypoint. objStart sits
		// half the mover's size behind the mover.
		Vector3 cross = Vector3.Cross(Vector3.up, (inChar.myWaypoints[0].myPoint - inChar.Position).normalized);
		Vector3 objStart = inChar.Position - (inChar.myWaypoints[0].myPoint - inChar.Position).normalized * (inSize * 0.5f);
		// Example: a contact 4 units away gives max(5, 4.6) = 5.
		float maxDist = Mathf.Max(5f, (inContactPoint - objStart).magnitude * 1.15f);
		Vector3 faceMaxDist = objStart + (inContactPoint - objStart).normalized * maxDist * (inSize / 1.4f);
		float subdivisions = 5f;
		// Searches from the widest side offset down to narrower ones. Each width is tried at five
		// steps between the far point and the side point, first to the right (g = 1) and then to
		// the left. The first terrain point reached by a clear path is inserted at the front.
		for(float r = 1f; r > 0; r -= 0.2f){
			for(int i = 1; i <= subdivisions; i++){
				for(int g = 1; g >= -1; g -= 2){
					RaycastHit contact;
					// Casts downward from 5 units above the candidate point over 10 units, so the
					// detour point lands on Terrain. The clear-path test uses
					// inAdditionalLayerMasks shifted as a single layer index.
					if(Physics.Raycast(Vector3.Lerp(faceMaxDist, objStart + cross * g * (maxDist * r), i/subdivisions) + Vector3.up * 5f, Vector3.down, out contact, 10f, 1 << LayerMask.NameToLayer("Terrain")) &&
					ReturnPathClear(objStart, contact.point, inSize, DefaultLiftHeight, Color.yellow, impassibleTerrain | 1 << LayerMask.NameToLayer("PathBlock") | 1 << inAdditionalLayerMasks)){
							AddWaypointAt(inChar, contact.point, 0, !bufferPointSkippable);
						if(bufferPointSkippable){
							SetWaypointFluff(inChar, 0);
						}
						MatchSpeedOfWaypoint(inChar, 0, 1);
						return;
					}
				}
			}
		}
		// If no candidate passes, the path and target can be dropped entirely.
		if(clearOnFail){
			ClearWaypointsAndTarget(inChar);
		}
	}
	
	public static bool FluffWaypoints(Combatant_Base inChar, Vector3 avoidLocation, float inDot, bool inZigZag){
		Vector3 charPos = inChar.transform.position;
		Vector3 waypointPoint = inChar.myWaypoints[0].myPoint;
		int zigZagPolarity = 1;
		if(inZigZag){
			zigZagPolarity = -1;
		}
		// The sideways direction is perpendicular to the line toward the avoided location. It is
		// flipped so that it points away from the waypoint side, or toward that side when inZigZag
		// is set.
		Vector3 startWaypointDir = Vector3.Cross(avoidLocation - charPos, Vector3.up).normalized;
		startWaypointDir = (Vector3.Dot(startWaypointDir, (waypointPoint - charPos).normalized) * zigZagPolarity > 0) ? startWaypointDir * -1 : startWaypointDir;
		
		Vector3 waypointPointAvoidMid = charPos + (waypointPoint - charPos) * 0.5f;
		Vector3 waypointPointAvoidRight = waypointPointAvoidMid + startWaypointDir * (charPos - waypointPointAvoidMid).magnitude;
		Vector3 attemptLocation = waypointPointAvoidRight;
		int probeSteps = 0;
		
		// Moves the probe back toward the midpoint by a quarter step each time until it points
		// within inDot of the avoid direction or passes the midpoint; reaching either means no
		// point was found.
		while(Vector3.Dot((attemptLocation - charPos).normalized, (avoidLocation - charPos).normalized) < inDot && probeSteps <= 4){
			Debug.DrawRay(attemptLocation, Vector3.up, new Color(1f, 1f, 0f, 0.3f), 0.5f);
			RaycastHit hitInfo;
			// Needs terrain within 1.2 units below a point 1 unit above the probe, and a
			// terrain-free line from the character to that point.
			if(Physics.Raycast(attemptLocation + Vector3.up, Vector3.down, out hitInfo, 1.2f, 1 << LayerMask.NameToLayer("Terrain")) && !Physics.Raycast(charPos, ((hitInfo.point - charPos) + Vector3.up * 0.2f), (hitInfo.point - charPos).magnitude, 1 << LayerMask.NameToLayer("Terrain"))){
				// Removes an existing fluff waypoint at the front first, so the new detour
				// replaces it rather than stacking on it.
				CheckRemoveFluff(inChar, 0);
				AddWaypointAt(inChar, hitInfo.point, 0, true);
				SetWaypointFluff(inChar, 0);
				return true;
			}else{
				attemptLocation += (waypointPointAvoidMid - waypointPointAvoidRight) * 0.25f;
				probeSteps++;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Marks the front waypoint, raises its WallColideCancelValue to 10, and gives it the next
	/// waypoint's speed and turn rate.
	/// </summary>
	public static void SetWaypointFluff(Combatant_Base inChar, int i){
		inChar.myWaypoints[0].AmFluff = true;
		inChar.myWaypoints[0].WallColideCancelValue = 10f;
		MatchSpeedOfWaypoint(inChar, 0, 1);
	}
	
	public static void CheckRemoveFluff(Combatant_Base inChar, int i){
		if(inChar.myWaypoints.Count > i && inChar.myWaypoints[i].AmFluff){
			inChar.myWaypoints.RemoveAt(i);
		}
	}
	
	public static void CheckRemoveFluff(Combatant_Base inChar){
		for(int i = 0; i < inChar.myWaypoints.Count; i++){
			if(inChar.myWaypoints[i].AmFluff){
				// After a removal, the following items shift down by one, so i is stepped back to
				// check the same index again.
				inChar.myWaypoints.RemoveAt(i);
				i--;
			}
		}
	}
	
	public static void MakeWaypointsUnskippable(Combatant_Base inChar){
		// Every waypoint except the last is locked. The last keeps whatever SealPathfind set.
		for(int i = 0; i < inChar.myWaypoints.Count - 1; i++){
			inChar.myWaypoints[i].LockMe();
		}
	}
	
	public static void SetDoorPath(Combatant_Base inChar, Vector3 inPoint, PathLock inPathLock, bool speedBoost){
		// Replaces any path with a single locked DoorInside waypoint that has no target, sealed
		// with the given lock.
		ClearWaypointsAndTarget(inChar);
		WaypointData newWP = new WaypointData(inPoint, true);
		newWP.SetPurpose(PathPurpose.DoorInside);
		inChar.myWaypoints.Add(newWP);
		SealPathfind(inChar, PathPurpose.DoorInside, null, inPathLock);
	}
	
	public static Vector3 ValidatePointAccessibleForCharacter(Vector3 targetPoint, Target_Object inChecker, bool mustBeTaggedAsFloor){
		// Tests with half the collider's width. A checkNumber of 0 gives white debug rays.
		return ValidatePointAccessibleForCharacter(targetPoint, inChecker.myCollider.bounds.size.x * 0.5f, 0f, mustBeTaggedAsFloor);
	}
	
	/// <summary>
	/// Returns Vector3.zero on failure, so callers must treat the origin as "no valid point". The
	/// method casts down over 6 units from 3 units above the target.
	/// </summary>
	public static Vector3 ValidatePointAccessibleForCharacter(Vector3 targetPoint, float testWidth, float checkNumber, bool mustBeTaggedAsFloor = false){
		Ray confirmLand = new Ray(targetPoint + Vector3.up * 3f, Vector3.down);
		Debug.DrawRay(targetPoint, confirmLand.origin - targetPoint, Color.Lerp(Color.white, Color.red, checkNumber * 0.3f), 0.5f);
		Debug.DrawRay(confirmLand.origin, targetPoint - confirmLand.origin, Color.Lerp(Color.white, Color.red, checkNumber * 0.3f), 0.5f);
		RaycastHit checkLand;
		if(!Physics.Raycast(confirmLand, out checkLand, 6f, impassibleTerrain)){
			return Vector3.zero;
		}else if((mustBeTaggedAsFloor || checkLand.collider.gameObject.layer != LayerMask.NameToLayer("Terrain")) && checkLand.collider.gameObject.tag != "Floor"){
			return Vector3.zero;
		}else if(Physics.CheckSphere(checkLand.point + Vector3.up * testWidth * 1.5f, testWidth, impassibleTerrain | 1 << LayerMask.NameToLayer("PathBlock"))){
			return Vector3.zero;
		}
		return checkLand.point;
	}
	#endregion
	#region NODE_GETTERS
	/// <summary>
	/// Picks the nearest node with an unobstructed line from checkPoint, among the key nodes of
	/// inNodeKey if one is given. The squared cutoff of 9999 excludes nodes more than about 100
	/// units away. Returns null when no node qualifies.
	/// </summary>
	public static Path_Node ReturnClosestNode(List<Path_Node> inNodes, Path_Node inNodeKey, Vector3 checkPoint){
		float nodeWinning = 9999;
		bestNode = null;
		float dist;
		for(int i = 0; i < inNodes.Count; i++){
			dist = (inNodes[i].myTransform.position - checkPoint).sqrMagnitude;
			if(!inNodeKey || inNodeKey.myNodeKeys.Contains(inNodes[i])){
				if(dist < nodeWinning && !Physics.Raycast(checkPoint, inNodes[i].myTransform.position - checkPoint, Mathf.Sqrt(dist), Path_Node.hitLayers)){
					nodeWinning = dist;
					bestNode = inNodes[i];
				}
			}
		}
		return bestNode;
	}
	#endregion
	#region DOORS
	/// <summary>
	/// Ranks each door in the room. A door whose closest node is keyed from checkPoint's node ranks
	/// by its squared route distance and needs no line of sight. Any other door ranks by squared
	/// straight-line distance and counts only if the ray from the door to the point is
	/// unobstructed.
	/// </summary>
	public static Entrance_Base ReturnClosestSeenDoor(Room_Main inRoom, Vector3 checkPoint){
		checkNode = ReturnClosestNode(inRoom.myNodes, null, checkPoint);
		winningDoor = null;
		Vector3 checkDoorLocation;
		float rank;
		float doorWinning = 9999999f;
		for(int i = 0; i < inRoom.myEntrances.Count; i++){
			thisEntr = inRoom.myEntrances[i];
			if(inRoom.myEntrances[i]){
				checkDoorLocation = thisEntr.ReturnEnterPoint();
				
				rank = (checkPoint - checkDoorLocation).sqrMagnitude;
				
				if(checkNode && thisEntr.myClosestNode && checkNode.myNodeKeys.Contains(thisEntr.myClosestNode)){
					rank = Mathf.Pow(checkNode.myNodeConnections[thisEntr.myClosestNode].distanceValue, 2f);
					if(rank < doorWinning){
						doorWinning = rank;
						
						winningDoor = thisEntr;
					}
				}else if(!Physics.Raycast(checkDoorLocation, checkPoint - checkDoorLocation, Mathf.Sqrt(rank), Path_Node.hitLayers) && rank < doorWinning){
					doorWinning = rank;
					
					winningDoor = thisEntr;
				}
			}
		}
		
		return winningDoor;
	}

	/// <summary>
	/// Looks up the start node from checkPoint and then applies the node-based selection.
	/// </summary>
	public static Entrance_Base ReturnClosestPathDoor(Vector3 checkPoint, Room_Main inRoom, Entrance_Base endDoor){
		return ReturnClosestPathDoor(ReturnClosestNode(inRoom.myNodes, null, checkPoint), inRoom, endDoor);
	}
	
	/// <summary>
	/// Uses the checker's assigned closest node as the start.
	/// </summary>
	public static Entrance_Base ReturnClosestPathDoor(World_Object inChecker, Room_Main inRoom, Entrance_Base endDoor){
		return ReturnClosestPathDoor(inChecker.AssignClosestNode(true), inRoom, endDoor);
	}
	
	/// <summary>
	/// Returns the entrance reachable from inNode whose recorded route to endDoor is shortest.
	/// Returns null if either input is missing or no entrance leads to endDoor.
	/// </summary>
	public static Entrance_Base ReturnClosestPathDoor(Path_Node inNode, Room_Main inRoom, Entrance_Base endDoor){
		if(!inNode || !endDoor){
			return null;
		}
		
		winningDoor = null;
		float thisDist;
		float doorWinning = 999999f;
		for(int i = 0; i < inNode.myLinkedEntrances_ICanReach.Count; i++){
			if(inNode.myLinkedEntrances_ICanReach[i].myEntranceKeys.Contains(endDoor)){
				thisDist = inNode.myLinkedEntrances_ICanReach[i].entrancePathRecords[endDoor].distanceValue;
				if(thisDist < doorWinning){
					doorWinning = thisDist;
					winningDoor = inNode.myLinkedEntrances_ICanReach[i];
				}
			}
		}
		
		return winningDoor;
	}

	/// <summary>
	/// Makes the same selection as the Path_Node overload. The start node is found from checkPoint
	/// and left in checkNode.
	/// </summary>
	public static Entrance_Base ReturnClosestPathDoor2(Vector3 checkPoint, Room_Main inRoom, Entrance_Base endDoor){
		checkNode = ReturnClosestNode(inRoom.myNodes, null, checkPoint);
		
		if(!checkNode || !endDoor){
			return null;
		}
		
		winningDoor = null;
		float thisDist;
		float doorWinning = 999999f;
		for(int i = 0; i < checkNode.myLinkedEntrances_ICanReach.Count; i++){
			if(checkNode.myLinkedEntrances_ICanReach[i].myEntranceKeys.Contains(endDoor)){
				thisDist = checkNode.myLinkedEntrances_ICanReach[i].entrancePathRecords[endDoor].distanceValue;
				if(thisDist < doorWinning){
					doorWinning = thisDist;
					winningDoor = checkNode.myLinkedEntrances_ICanReach[i];
				}
			}
		}
		
		return winningDoor;
	}
	#endregion
	#region FACING

	/// <summary>
	/// Needs a non-empty list. Only the final waypoint's facing is changed.
	/// </summary>
	public static void SetFinalWaypointFacing(Target_Object inChar, Vector3 inDir){
		inChar.myWaypoints[inChar.myWaypoints.Count - 1].SetFacing(inDir);
	}
	#endregion
	#region WAYPOINT_DISTANCE

	/// <summary>
	/// Returns the walking length of the whole path. Example: position (0,0,0) with waypoints
	/// (3,0,4) and (3,0,10) gives 5 + 6 = 11.
	/// </summary>
	public static float ReturnWaypointsDistance(Target_Object inChar){
		if(inChar.myWaypoints.Count == 0){
			return 0f;
		}
		float allDistances = (inChar.myTransform.position - inChar.myWaypoints[0].myPoint).magnitude;
		for(int i = 1; i < inChar.myWaypoints.Count; i++){
			allDistances += (inChar.myWaypoints[i].myPoint - inChar.myWaypoints[i - 1].myPoint).magnitude;
		}
		return allDistances;
	}
	#endregion
	#region Flanker Path
	
	public static void FlankPathfind(){

	}
	#endregion
}
