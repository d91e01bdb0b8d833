/*
 * Static object that players can interact with, measured from a use point that defaults to its own
 * transform. ReturnClosestUseable filters the user's room useables with a box test at twice each
 * use range. It sorts the results by squared distance and returns the first that passes the exact
 * range check, or null. Range checks, distance checks and closest-node lookups all go through
 * ReturnInteractPoint, so overriding it moves all of them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SubClass;

public class Useable_Object : Static_Object
{
	protected Transform myUsePoint;
	// Inventory & Usage
	protected void Init_UseableObject ()
	{
		Init_StaticObject ();
		myUsePoint = myTransform;
	}

	// Usability
	public virtual float ReturnUseRange ()
	{
		return 3f;
	}
	public Boolean ReturnCheckRangeAndValid (Combatant_Base inChar, Vector3 checkFrom)
	{
		return ReturnCheckRangeAndValid (inChar, checkFrom, ReturnUseRange ());
	}
	public virtual Boolean ReturnCheckRangeAndValid (Combatant_Base inChar, Vector3 checkFrom, float inRange)
	{
		return PriteVan.CheckInRange (checkFrom, ReturnInteractPoint (), inRange);
	}
	public override Vector3 ReturnPositionForDistCheck ()
	{
		return ReturnInteractPoint ();
	}
	public virtual Vector3 ReturnInteractPoint ()
	{
		return myUsePoint.position;
	}
	public virtual World_Object ReturnActualObject ()
	{
		return this;
	}
	public static Useable_Object ReturnClosestUseable (Combatant_Base inChar, Vector3 checkFrom)
	{
		// testUseables is a static scratch list shared by every call, so it is emptied first.
		testUseables.Clear ();
		testUseables.AddRange (inChar.myRoom.myUseableObjects.FindAll (o => o && PriteVan.CheckInBox (checkFrom, o.ReturnInteractPoint (), o.ReturnUseRange () * 2f)));
		// Squared distances sort the same way as real distances without a square root. For
		// example, 4 and 9 order as 2 and 3 would.
		testUseables.Sort ((a, b) => (checkFrom - a.ReturnInteractPoint ()).sqrMagnitude.CompareTo ((checkFrom - b.ReturnInteractPoint ()).sqrMagnitude));

		for (int i = 0; i < testUseables.Count; i++)
			if (testUseables[i].ReturnCheckRangeAndValid (inChar, checkFrom))
				return testUseables[i];
		return null;
	}
	public virtual void TryUseMe (Combatant_Character inUser)
	{
		
	}
	public override Path_Node ReturnClosestNode ()
	{
		return Pathfind_Main.ReturnClosestNode (myRoom.myNodes, null, ReturnInteractPoint ());
	}

	static List<Useable_Object> testUseables = new List<Useable_Object> ();
}
