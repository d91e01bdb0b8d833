using System.Collections.Generic;
using UnityEngine;
using System;

public class Path_Node : Room_Point
{
	public static LayerMask hitLayers = -1;

	public List<Path_Node> DEBUG_SeenNodes = new List<Path_Node>();

	public Dictionary<Path_Node, NodeDeets> myNodeConnections = new Dictionary<Path_Node, NodeDeets>();//Think "when this node is asked to make a path to you, it goes through 'myNodeConnections[thisNode].myPath to get there, it will walk 'myNodeConnections[thisNode].distanceValue distance to get there.'"
	public HashSet<Path_Node> myNodeKeys = new HashSet<Path_Node>();

	[Tooltip("Use this if a Toggleable Path Blocker start off blocking a route, to force the connection to that node.")]
	public List<Path_Node> ForceCanSeeTheseNodes = new List<Path_Node>();
	public bool unskippablePath;

	/// <summary>
	/// distanceValue is the summed straight-line length of the route. myWinningPath runs from this
	/// node through to the target, ending with the target.
	/// </summary>
	public struct NodeDeets
	{
		public float distanceValue;
		public List<Path_Node> myWinningPath;
	}

	public static float MaxDistance = 100;
	private static readonly float sphereRadius = 0.3f;

	public List<Entrance_Base> myLinkedEntrances_CanReachMe = new List<Entrance_Base>();
	public List<Entrance_Base> myLinkedEntrances_ICanReach = new List<Entrance_Base>();

	[System.NonSerialized]
	public HashSet<Path_Node> mySeenNodes;
	[NonSerialized]
	public Color thisRayColor;

	public bool ConnectedToNode(Path_Node inNode)
    {
		return myNodeKeys.Contains(inNode);
    }

	public static void SetLayerMask()
    {
		// -1 means not built yet, so the mask is built only once. The layers are combined with +
		// rather than |, so this holds only while every name resolves to a different layer.
		if ((int)hitLayers != -1)
		{
			return;
		}
		hitLayers =
			(1 << LayerMask.NameToLayer("Terrain"))
		+ (1 << LayerMask.NameToLayer("TerrainInvis"))
		+ (1 << LayerMask.NameToLayer("TerrainObstacle"))
		+ (1 << LayerMask.NameToLayer("Interactive"))
		+ (1 << LayerMask.NameToLayer("Fence"))
		+ (1 << LayerMask.NameToLayer("PathBlock"))
		+ (1 << LayerMask.NameToLayer("CharacterBlock"))
		+ (1 << LayerMask.NameToLayer("HazardTrigger"));
	}

	public override void Init()
	{
		/*Nodes have a delay of InitDoors() because NODES are initialized one at a time, in somewhat random order,
		* while DOORS are initialized from their nodes.  multiple nodes linke to each door, but the system picks
		* one node for that DOOR to rely on.

		 This means we don't want to try and find the doors until we have all the nodes in the scene!
		 */

		base.Init();
	}

	public override void PostInit()
	{
		InitDoors_CanReachMe();
		InitDoors_ICanReach();

		//Node update comes later
	}

	public override void DeSpawn()
	{
		base.DeSpawn();

		myRoom.myNodes.Remove(this);
	}

	public void FindSeenNodes()
	{
		List<Path_Node> listA = myRoom.myNodes;//I like this way, as it ensures we don't give ourselves 2 things while ALSO forcing an update to this list.
											   //If something else updates, we'll have to return back here BEFORE using the list again.

		HashSet<Path_Node> seenNodes = new HashSet<Path_Node>();

		// Each part falls between 0.05 and 1 and is used only to give this node's debug rays a
		// colour.
		Vector3 randomDirection = new Vector3(PriteVan.randNum(5, 100), PriteVan.randNum(5, 100), PriteVan.randNum(5, 100)) / 100;

		if(randomDirection.y + randomDirection.z < randomDirection.x/2.5f)//semi-normalize so they don't ALL come out white
        {
			randomDirection.y = randomDirection.x;
			randomDirection.x = randomDirection.z;
			randomDirection.z = randomDirection.y;
        }

		// The largest possible square length is 3, so only vectors near full length keep it. Every
		// other one is normalized.
		if(randomDirection.sqrMagnitude < 2.25f)
        {
			randomDirection.Normalize();
        }
		
		thisRayColor = new Color(randomDirection.x, randomDirection.y, randomDirection.z);

		Vector3 extraHeight = Vector3.up * ((sphereRadius * 1.5f) + 0.1f);

		Vector3 myBasePosition = myPosition + (Vector3.up * 0.4f);
		Debug.DrawRay(myBasePosition + extraHeight, Vector3.up, thisRayColor, 3f);

		for (int q = 0; q < listA.Count; q++)//Code copied from mostly "And" test.
		{
			Vector3 VA = listA[q].myPosition - myPosition;

			// Forced links skip every range and obstacle test below.
			if (ForceCanSeeTheseNodes.Contains(listA[q]))//This is a path blocker flag, so we can force open link to places that can never connect naturally.
			{
				seenNodes.Add(listA[q]);
				DEBUG_SeenNodes.Add(listA[q]);

				Debug.DrawRay(myBasePosition + extraHeight, Vector3.up, thisRayColor, 3f);
				Debug.DrawRay(myBasePosition + extraHeight, listA[q].myPosition - myBasePosition, thisRayColor, 3f);
			}
			else if ((this != listA[q] && !PriteVan.CheckInRange(myPosition, listA[q].myPosition, MaxDistance))
				|| Physics.SphereCast(new Ray(myPosition + extraHeight, VA), sphereRadius, Vector3.Distance(myPosition, listA[q].myPosition) - sphereRadius, (int)hitLayers)
	|| Physics.Raycast(new Ray(myPosition + extraHeight - (VA.normalized * sphereRadius), VA), Vector3.Distance(myPosition, listA[q].myPosition), (int)hitLayers)
				)
			{
				continue;
			}

			int textI = 0;
			Vector3 DEBUGRAYEND = myPosition;
			float totalDistance = Vector3.Distance(myPosition, listA[q].myPosition);

			// When this node is more than 2 units above the target, the allowed drop grows from 3
			// to 15 as the line turns steeper downward. Otherwise it is 2. For example, a line
			// pointing straight down gives 15.
			float maxHeight = (myPosition.y > listA[q].myPosition.y + 2f)
				? Mathf.Lerp(15, 3, Vector3.Angle(Vector3.down, listA[q].myPosition - myPosition) / 90f) : 2f;

			textI = 0;
			// Steps about one unit apart along the line, each checking for ground beneath within
			// maxHeight. A gap stops the walk.
			for (; textI < totalDistance - 1f; textI++)
			{
				DEBUGRAYEND = myPosition + (VA * (textI / totalDistance));
				if (!Physics.Raycast(DEBUGRAYEND + (Vector3.up * sphereRadius), Vector3.down, maxHeight + sphereRadius, (int)hitLayers))
				{
					Debug.DrawRay(DEBUGRAYEND + extraHeight, Vector3.down * maxHeight, new Color(1, 0, 0.1f, 0.5f), 3f);

					break;
				}
			}
			// For example, with a distance of 10.5, steps run from 0 to 9. Breaking at step 8 or
			// later, or taking no break at all, counts as reaching the node.
			if (textI >= totalDistance - 2f)//reached the end
			{
				seenNodes.Add(listA[q]);
				DEBUG_SeenNodes.Add(listA[q]);
				Debug.DrawRay(myBasePosition + extraHeight, listA[q].myPosition - myBasePosition, thisRayColor, 3f);
			}
			else//did not reach target
			{
				Debug.DrawRay(myBasePosition + extraHeight, DEBUGRAYEND - myBasePosition, new Color(1, 0, 0, 0.4f), 3f);
			}
		}

		mySeenNodes = seenNodes;
	}

	public void AddNodeDeets(Path_Node inNode, Dictionary<Path_Node, NodeDeets> inNodePathRecord, float inDistance, List<Path_Node> inPathSoFar)
	{
		// Removing first lets a shorter route replace an older entry, where Add alone would throw
		// on the duplicate key.
		inNodePathRecord.Remove(inNode);
			NodeDeets tempDeets = new NodeDeets();
		tempDeets.distanceValue = inDistance;
		tempDeets.myWinningPath = new List<Path_Node>();
		// The path is copied so later changes to the parent's path don't change this one.
		tempDeets.myWinningPath.AddRange(inPathSoFar);
		tempDeets.myWinningPath.Add(inNode);
		inNodePathRecord.Add(inNode, tempDeets);
	}

	/// <summary>
	/// Needs mySeenNodes on this node and on every node it can reach, or the foreach throws.
	/// </summary>
	public void RegisterNodeConnections()//I Don't consider this node valid UNLTIL this code has been run.  That way, other Nodes know that my visible Nodes list can't change without me alerting them.
	{
		myNodeConnections.Clear();
		myNodeKeys = new HashSet<Path_Node>();
		// A node is queued again only when a strictly shorter route is found, so zero-length loops
		// cannot repeat forever.
		Dictionary<Path_Node, NodeDeets> myClimbProtoDic = new Dictionary<Path_Node, NodeDeets>();//key + value record assures that we don't make any cyclical paths

		// This node is entered at distance 0 with a path of just itself, so it also ends up among
		// its own connections.
		AddNodeDeets(this, myClimbProtoDic, 0, new List<Path_Node>());//haha get it.PROTODIC
		List<Path_Node> myNodesToGo = new List<Path_Node>();
		myNodesToGo.Add(this);
		float tempDist;

		//This isn't a recursive method anymore, since (hopefully) this WILL run on awake, and not just after each door spawns as intended.

		int DEBUGCOUNTER = 0;
		while (myNodesToGo.Count > 0)
		{
			DEBUGCOUNTER++;
			// A first-in, first-out queue with relaxation. A node can be revisited when a shorter
			// route to it is found, and its neighbours then update from the new distance.
			foreach (Path_Node tempNodePos in myNodesToGo[0].mySeenNodes)
			{
				tempDist = Vector3.Distance(myNodesToGo[0].myPosition, tempNodePos.myPosition);
				if (!myClimbProtoDic.ContainsKey(tempNodePos) || tempDist + myClimbProtoDic[myNodesToGo[0]].distanceValue < myClimbProtoDic[tempNodePos].distanceValue)
				{
					AddNodeDeets(tempNodePos, myClimbProtoDic, tempDist + myClimbProtoDic[myNodesToGo[0]].distanceValue, myClimbProtoDic[myNodesToGo[0]].myWinningPath);
					if (!myNodesToGo.Contains(tempNodePos))
					{
						myNodesToGo.Add(tempNodePos);
					}
				}
			}

			myNodesToGo.RemoveAt(0);
		}

		foreach (Path_Node tempNodePath in myClimbProtoDic.Keys)
		{
			myNodeConnections.Add(tempNodePath, myClimbProtoDic[tempNodePath]);

			myNodeKeys.Add(tempNodePath);
		}


	}

	public static bool returnContainsNode(Vector3 inVector3, Vector3[] inArray)
	{
		for (int q = 0; q < inArray.Length; q++)
		{
			if (inArray[q] == inVector3)
			{
				return true;
			}
		}
		return false;
	}

	void InitDoors_CanReachMe()
    {
		myLinkedEntrances_CanReachMe.Clear();

		//for each entrance, path through my myNodeConnections to find the best one, and then compare against my best one too, and the one that wins wins.

		for (int q = 0; q < myRoom.myEntrances.Count; q++)
        {
			// An entrance counts only if its closest node has a route to this node.
			if (myRoom.myEntrances[q].myClosestNode && myRoom.myEntrances[q].myClosestNode.ConnectedToNode(this))
            {
				myLinkedEntrances_CanReachMe.Add(myRoom.myEntrances[q]);
            }
        }


		try
		{
			// Sorted from nearest to farthest by route length from each entrance's closest node. A
			// lookup error is caught and logged, leaving the list in whatever order the sort left
			// it.
			myLinkedEntrances_CanReachMe.Sort((Entrance_Base a, Entrance_Base b) =>
			{
				NodeDeets aINodeDeets = a.myClosestNode.myNodeConnections[this];

				return aINodeDeets.distanceValue.CompareTo(b.myClosestNode.myNodeConnections[this].distanceValue);
			});
		}
		catch
        {
			Debug.LogError("ERROR! Node failed to sort list of Entrances", this);
        }
	}

	void InitDoors_ICanReach()
	{
		myLinkedEntrances_ICanReach.Clear();

		//for each entrance, path through my myNodeConnections to find the best one, and then compare against my best one too, and the one that wins wins.

		for (int q = 0; q < myRoom.myEntrances.Count; q++)
		{
			if (myRoom.myEntrances[q].myClosestNode && ConnectedToNode(myRoom.myEntrances[q].myClosestNode))
			{
				myLinkedEntrances_ICanReach.Add(myRoom.myEntrances[q]);
			}
		}


		try
		{
			// Sorted from nearest to farthest by this node's own route length to each entrance's
			// closest node.
			myLinkedEntrances_ICanReach.Sort((Entrance_Base a, Entrance_Base b) =>
			{
				NodeDeets aINodeDeets = myNodeConnections[a.myClosestNode];

				return aINodeDeets.distanceValue.CompareTo(myNodeConnections[b.myClosestNode].distanceValue);
			});
		}
		catch
		{
			Debug.LogError("ERROR! Node failed to sort list of Entrances", this);
		}
	}

	public List<Vector3> NodesConnectedToMe_Positions()
    {
		List<Vector3> returnVectors = new List<Vector3>();

		for (int q=0; q< myRoom.myNodes.Count; q++)
        {
			if(myRoom.myNodes[q].myNodeKeys.Contains(this))//can see this node
            {
				returnVectors.Add(myRoom.myNodes[q].Position);
            }
        }

		return returnVectors;
    }

	public Path_Node ReturnFurthestConnectedNode()
    {
		// Starting at -1 lets a node at distance 0 win. When myNodeKeys is empty the result is
		// null.
		float largestValue = -1;
		Path_Node returnNode = null;
		foreach(Path_Node keysKey in myNodeKeys)
        {
			if(myNodeConnections[keysKey].distanceValue > largestValue)
            {
				largestValue = myNodeConnections[keysKey].distanceValue;
				returnNode = keysKey;
            }
        }
		return returnNode;
    }
}
