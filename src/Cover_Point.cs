/*
 * One standing spot on a cover object, initialized by its Cover_Main. Init snaps the point to
 * terrain or deactivates it, links it to the nearest path node and hides its marker renderers.
 * Characters first reserve a point as claimant, then take it as current user. Occupancy holds only
 * while the user still points back here, so a user who leaves needs no cleanup.
 */
using UnityEngine;



public class Cover_Point : Useable_Object
{
	public Combatant_Base myCurrentUser;
	public Combatant_Base myClaimant;
	public Cover_Main myCover;
	public Transform LeapOutPoint;

	private Renderer[] myRenderers = new Renderer[0];


	public void Init (Cover_Main inCover)
	{
		Init_StaticObject();

		myCover = inCover;
		myRoom = inCover.myRoom;
		if (myRoom) myClosestNode = Pathfind_Main.ReturnClosestNode(myRoom.myNodes, null, myTransform.position + Vector3.up * 0.5f);

		ValidateMe();
		if (!LeapOutPoint)
		{
			LeapOutPoint = myTransform;
		}
		else
		{
			Destroy(LeapOutPoint.GetComponent<Renderer>());
		}
		
		// The false argument leaves out inactive children; every renderer found starts hidden
		// until the point is selected.
		myRenderers = GetComponentsInChildren<Renderer>(false);
		SetRenderers(false);
	}

	public void SetRenderers (bool inEnabled)
	{
		for (int i = 0; i < myRenderers.Length; i++)
		{
			if (myRenderers[i]) myRenderers[i].enabled = inEnabled;
		}
	}

	public void ValidateMe ()
	{
		// Casts 1.4 units down from 0.2 above the point, so terrain up to 1.2 units below is
		// accepted; otherwise the point is deactivated and its cover will not register it.
		Ray myRay = new Ray(transform.position + Vector3.up * 0.2f, -Vector3.up);
		RaycastHit myHit = new RaycastHit();
		if (gameObject.activeSelf && Physics.Raycast(myRay, out myHit, 1.4f, 1 << LayerMask.NameToLayer("Terrain")))
		{
			transform.position = myHit.point;
		}
		else
		{
			gameObject.SetActive(false);
			enabled = false;
		}
	}

	public override void TryUseMe (Combatant_Character inChar)
	{
		if (inChar.AmInInteractiveState())
		{
			inChar.BeginCover(this);
		}
	}

	public override float ReturnUseRange ()
	{
		return (1.5f);
	}

	public override bool ReturnCheckRangeAndValid (Combatant_Base inChar, Vector3 checkFrom, float inRange)
	{
		return (myCover.isActiveAndEnabled && ReturnAmUseable(inChar));
	}

	public override Vector3 ReturnInteractPoint ()
	{
		return myTransform.position;
	}

	public bool ReturnAmUseable (Combatant_Base inChar)
	{
		return ReturnAmUseable();
	}

	public bool ReturnAmUseable ()
	{
		return !ReturnAmOccupied();
	}

	public bool ReturnAmUnclaimed (Combatant_Base inChar)
	{
		// Free, and either unclaimed, claimed by inChar, or claimed by someone neither sitting
		// here nor pathing here, so stale reservations lapse without being cleared.
		return (ReturnAmUseable() && (!myClaimant || myClaimant == inChar || myClaimant.myCoverPoint != this && myClaimant.ReturnPathTarget() != this));
	}

	public bool ReturnAmOccupied ()
	{
		return (myCurrentUser && myCurrentUser.myCoverPoint == this);
	}

	public Cover_Point ReserveMe (Combatant_Base inChar)
	{
		myClaimant = inChar;

		return this;
	}

	public void TakeCover (Combatant_Base inChar)
	{
		inChar.myCoverPoint = this;
		myCurrentUser = inChar;
		myClaimant = null;
	}

	public void SelectCoverPointVisual (Cover_Main inParent)
	{
		SetRenderers(true);
		// Keeps only one highlighted point per cover by hiding the previous one.
		if (inParent.highlightedPoint && inParent.highlightedPoint != this)
		{
			inParent.highlightedPoint.DeselectCoverPointVisual(inParent);
		}
		inParent.highlightedPoint = this;
	}

	public void DeselectCoverPointVisual (Cover_Main inParent)
	{
		SetRenderers(false);
		inParent.highlightedPoint = null;
	}

	public Vector3 ReturnVelocityToShootOutFrom ()
	{
		// Example: LeapOutPoint one unit along its own forward (0,0,1) gives (0,0,12) minus
		// (0,0,6) = (0,0,6). With the default LeapOutPoint the offset is zero, giving six units
		// against its forward.
		return ((LeapOutPoint.position - myTransform.position) * 12 - (LeapOutPoint.forward * 6));
	}

	public override World_Object ReturnActualObject ()
	{
		return(myCover);
	}

	public override void AttemptSelect ()
	{
		SelectCoverPointVisual(myCover);
	}

	public Cover_Point ReturnSiblingCoverPointsByDirection (Vector3 inDir)
	{
		Cover_Point outPoint = null;
		float bestDot = -2;
		float checkDot;
		for (int i = 0; i < myCover.myCoverPoints_Registered.Count; i++)
		{
			if (!myClosestNode || !myCover.myCoverPoints_Registered[i].myClosestNode || myClosestNode == myCover.myCoverPoints_Registered[i].myClosestNode || myClosestNode.ConnectedToNode(myCover.myCoverPoints_Registered[i].myClosestNode))
			{
				// Candidates share or connect to this point's node, or lack one. This point is a
				// candidate too: its zero offset normalizes to zero for a dot of 0, so siblings
				// facing away from inDir lose to it.
				checkDot = Vector3.Dot((myCover.myCoverPoints_Registered[i].transform.position - transform.position).normalized, inDir);
				if (checkDot > bestDot)
				{
					bestDot = checkDot;
					outPoint = myCover.myCoverPoints_Registered[i];
				}
			}
		}

		return (!outPoint ? this : outPoint);
	}
}
