/*
 * Draws sagging wires from each of this object's points to the matching point on a target
 * powerline, and may scatter decorations along them. Awake removes the visible mesh from each
 * point and breaks a mutual link so that only one of two linked poles draws the wires. It then
 * pairs up the points and gives each one a LineRenderer that traces a downward parabola.
 */
using UnityEngine;

public class Deet_Powerline : MonoBehaviour
{
	public GameObject[] myPoints = new GameObject[2];
	public Material lineMaterial;
	public float lineWidth = 0.1f;
	public float lineSag = 0.25f;
	public float segmentMultiplier = 1f;
	private LineRenderer[] myLines;
	public Deet_Powerline myTarget;
	private GameObject[] myTargetPoints;
	System.Collections.Generic.List<GameObject> PointObjects = new System.Collections.Generic.List<GameObject>();

	void Awake()
	{
		for (int i = 0; i < myPoints.Length; i++)
		{
			if (myPoints[i] && myPoints[i].GetComponent<Renderer>())
			{ 
				Destroy(myPoints[i].GetComponent<Renderer>());
			}
		}
		// When two poles target each other, the first to wake clears the other's target, so the
		// same span is not drawn twice.
		if (myTarget && myTarget.myTarget == this)
		{
			myTarget.myTarget = null;
        }

		if (!myTarget || myTarget.myPoints.Length == 0)
		{
			myTargetPoints = new GameObject[0];
		}
		else
		{
			// If the target has fewer points, the loop below repeats its last point for the
			// remaining ones.
			myTargetPoints = new GameObject[myPoints.Length];
		}
		if (myTargetPoints.Length > 0)
		{
			GameObject lastObj = myTargetPoints[0];
			for (int i = 0; i < myTargetPoints.Length; i++)
			{
				if (myTarget.myPoints.Length > i) myTargetPoints[i] = myTarget.myPoints[i];
				else myTargetPoints[i] = lastObj;
				lastObj = myTargetPoints[i];
			}

			// Decoration prefabs are only loaded while this event is live; otherwise the list
			// stays empty and nothing is spawned.
			if(HolidaySettings_SO.EventIsLive(HolidayEvents.Christmas)) PointObjects = StatCard_Base.ReturnCardByName<StatCard_Textures>("XmasLights").Objects1;
		}
		
		if (myTargetPoints.Length > 0)
		{
			// Make the line renderer from the two points
			myLines = new LineRenderer[myPoints.Length];
			for (int i = 0; i < myPoints.Length; i++)
			{
				myLines[i] = myPoints[i].AddComponent<LineRenderer>();
				myLines[i].sharedMaterial = lineMaterial;

				Vector3 myFirst = myPoints[i].transform.position;
				Vector3 mySecond = myTargetPoints[i].transform.position;

				// One segment per five units of distance, scaled by the multiplier. For example, a
				// distance of 20 with a multiplier of 1 gives 4 segments and 5 positions.
				int SEGMENTS = Mathf.CeilToInt((Vector3.Distance(myFirst, mySecond)*0.2f)*segmentMultiplier);
			
				myLines[i].positionCount = Mathf.FloorToInt(SEGMENTS + 1);

				// write all the points 
				for (int ptNum = 0; ptNum <= SEGMENTS; ptNum++)
				{
					float ptLerp = ptNum * 1f / (SEGMENTS );
					// This is a parabola that is 0 at both ends and 1 at the midpoint. With 4
					// segments, point 1 gives 1 - (1/2)^2 = 0.75 of lineSag and point 2 gives the
					// full sag.
					float mySag = 1 - Mathf.Pow((Mathf.Abs(ptNum - (SEGMENTS / 2f))) / (SEGMENTS / 2f), 2);
					Vector3 mySagVect = Vector3.down * mySag * lineSag;
					Vector3 myPoint = (myFirst + ((mySecond - myFirst) * ptLerp)) + mySagVect;
					myLines[i].SetPosition(ptNum, myPoint);
					// The chance argument gets smaller as segmentMultiplier rises.
					if (PointObjects != null && PointObjects.Count > 0 && PriteVan.RandomChance(5f / segmentMultiplier))
					{
						int myIndex = PriteVan.randNum(0, PointObjects.Count - 1);
						if (PointObjects[myIndex])
						{
							GameObject myBall = Instantiate(PointObjects[myIndex]);
							myBall.transform.position = myPoint;
							myBall.transform.parent = transform;
						}
					}
				}

				myLines[i].startWidth = myLines[i].endWidth = lineWidth;
			}
		}
	}
}
