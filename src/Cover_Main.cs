/*
 * Turns a static scene object into usable cover. On start it finds its room, converts legacy cover
 * point objects, and initializes each active Cover_Point, keeping only those that survive. It
 * hands itself to the room only if at least one point registered. A static search then picks the
 * nearest free, reachable point in a room. Instance methods find the nearest own point, alert
 * occupants when the cover is shot, and clear point highlights on deselection.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;



public class Cover_Main : Static_Object
{
	[Header("	Disable This Cover?")]
	public bool ConvertToDecoration;
	public static float ValidDistanceFromCoverPoint = 3f;

	[Space(10f)]
	public AnimationClip myCoverAnimation;
	public bool UserInvincibleFromFront;
	public AnimationClip VaultAnim;

	[FormerlySerializedAs("myCoverPoints")]
	public GameObject[] myCoverPoints_DO_NOT_USE = new GameObject[0];
	public Cover_Point[] CoverPoints = new Cover_Point[0];
	[HideInInspector]
	public List<Cover_Point> myCoverPoints_Registered = new List<Cover_Point>();
	public Cover_Point highlightedPoint;


	void Awake ()
	{
		if (ConvertToDecoration) // Pretend it doesn't exist
		{
			// Destroys the point objects as well as this component, leaving the mesh as plain
			// scenery.
			for (int i = 0; i < CoverPoints.Length; i++)
			{
				Destroy(CoverPoints[i].gameObject);
			}
			Destroy(this);
			return;
		}
	}
	
	void Start ()
	{
		Init_StaticObject();

		FindRoom();
		// Without a room the cover cannot be registered, so the component disables itself before
		// any point is initialized.
		if (!myRoom)
		{
			enabled = false;
			return;
		}
		
		// Update legacy stuff
		if (myCoverPoints_DO_NOT_USE.Length > 0)
		{
			Debug.LogWarning("LEGACY COVER: " + name + " needs cover point updating!", this);

			// Starts from the assigned array, so legacy points are appended rather than replacing
			// it.
			List<Cover_Point> newCoverPoints = new List<Cover_Point>(CoverPoints);
			for (int i = 0; i < myCoverPoints_DO_NOT_USE.Length; i++)
			{
				if (myCoverPoints_DO_NOT_USE[i])
				{
					Cover_Point newPoint = myCoverPoints_DO_NOT_USE[i].GetComponent<Cover_Point>();
					if (!newPoint || !newCoverPoints.Contains(newPoint))
					{
						newCoverPoints.Add(myCoverPoints_DO_NOT_USE[i].AddComponent<Cover_Point>());
					}
				}
			}
			CoverPoints = newCoverPoints.ToArray();
		}

		for (int i = 0; i < CoverPoints.Length; i++)
		{
			// Init can deactivate a point whose ground check fails, so registration is rechecked
			// after it. Missing or inactive entries are skipped.
			if (CoverPoints[i] && CoverPoints[i].gameObject.activeSelf)
			{
				CoverPoints[i].Init(this);
				if (CoverPoints[i].isActiveAndEnabled)
				{
					myCoverPoints_Registered.Add(CoverPoints[i]);
				}
			}
		}

		if (myCoverPoints_Registered.Count > 0) myRoom.AddCover(this);
	}

	public override void DeSpawn ()
	{
		Debug.Log("<color=red>DESPAWNING</color> " + name + " in " + (myRoom ? myRoom.name : "null"));
		if (myRoom) myRoom.RemoveCover(this);

		base.DeSpawn();
	}

	/// <summary>
	/// Searches inRoom, or inNode's room when inRoom is null, and returns null when neither is
	/// given. A point qualifies if its cover is enabled, it is unoccupied, and it has a closest
	/// node. When inNode is set, that node must also connect to it. The nearest by squared distance
	/// to checkPoint, within inRange, wins.
	/// </summary>
	public static Cover_Point ReturnClosestValidCoverPoint (Combatant_Base inChar, Room_Main inRoom, Path_Node inNode, float inRange, Vector3 checkPoint)
	{
		if (!inRoom)
		{
			if (!inNode) return null;
			inRoom = inNode.myRoom;
		}

		Cover_Point newPoint = null;
		// Sentinel on squared distance: a point farther than about 316 units (the square root of
		// 99999) can never be chosen.
		float bestDist = 99999;

		for (int i = 0; i < inRoom.myCoverPoints.Count; i++)
		{
			if (inRoom.myCoverPoints[i].myCover.isActiveAndEnabled && inRoom.myCoverPoints[i].ReturnAmUseable(inChar) && inRoom.myCoverPoints[i].myClosestNode)
			{
				if (!inNode || inNode.ConnectedToNode(inRoom.myCoverPoints[i].myClosestNode))
				{
					float checkDist = Mathf.Abs((checkPoint - inRoom.myCoverPoints[i].myTransform.position).sqrMagnitude);
					if (checkDist < bestDist && checkDist <= inRange)
					{
						bestDist = checkDist;
						newPoint = inRoom.myCoverPoints[i];
					}
				}
			}
		}

		return newPoint;
	}

	/// <summary>
	/// Nearest registered point by squared distance, with no occupancy filter; null when nothing is
	/// registered.
	/// </summary>
	public Cover_Point ReturnMyClosestCoverPoint (Vector3 checkPoint)
	{
		Cover_Point newPoint = null;
		float bestDist = 99999;

		float checkDist;
		for (int i = 0; i < myCoverPoints_Registered.Count; i++)
		{
			checkDist = Mathf.Abs((checkPoint - myCoverPoints_Registered[i].transform.position).sqrMagnitude);
			if (checkDist < bestDist)
			{
				bestDist = checkDist;
				newPoint = myCoverPoints_Registered[i];
			}
		}

		return newPoint;
	}

	public void ShotByCharacter (Target_Object inSource)
	{
		for (int i = 0; i < myCoverPoints_Registered.Count; i++)
		{
			// Only occupants hostile to the shooter react; empty points and friendly occupants are
			// skipped.
			if (myCoverPoints_Registered[i].ReturnAmOccupied() && Combat_Manager.FactionIsAttackable(inSource, myCoverPoints_Registered[i].myCurrentUser))
			{
				// Add to attack list and possibly cancel scripted animation
				myCoverPoints_Registered[i].myCurrentUser.SetLastAttacker(inSource, 1);
				if (myCoverPoints_Registered[i].myCurrentUser.myPersonalInterface.mySniperAim_Attacker)
				{
					myCoverPoints_Registered[i].myCurrentUser.myPersonalInterface.mySniperAim_Attacker.CancelMe();
				}
			}
		}
	}

	public override Material ReturnDefaultSelectionMaterial (int inColorIndex, Combatant_Base inUser)
	{
		// inColorIndex is ignored; index 1 is always passed on.
		return base.ReturnDefaultSelectionMaterial(1, inUser);
	}

	public override bool ReturnMatchSelectionLayers (int inLayer)
	{
		// Every layer except GUI and Decal counts as a match.
		return (inLayer != LayerMask.NameToLayer("GUI") && inLayer != LayerMask.NameToLayer("Decal") ? true : false);
	}

	protected override void Deselect_Unassign ()
	{
		base.Deselect_Unassign();

		for (int i = 0; i < myCoverPoints_Registered.Count; i++)
		{
			myCoverPoints_Registered[i].DeselectCoverPointVisual(this);
		}
	}

	public override string Return_UseDescript ()
	{
		return ("Take Cover");
	}
}
