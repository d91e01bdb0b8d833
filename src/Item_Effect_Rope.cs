/*
 * Draws a sagging line between two transforms with a LineRenderer, redrawn every frame until
 * either end is gone. Slack starts at zero and changes only through LoosenRope and TightenRope,
 * which the return effect calls.
 */
using UnityEngine;

public class Item_Effect_Rope : MonoBehaviour {
	static int maxSegments = 20;

	Transform connectedObj1;
	Transform connectedObj2;

	LineRenderer myLine;
	float segmentMultiplier;
	float sagSlack;

	float thisLength;
	float thisPercent;
	float thisHalfwayPercent;
	int totalSegments;

	Vector3 myDown;

	public static Item_Effect_Rope AttachRope(Transform inParent, Transform inConnected1, Transform inConnected2, float inWidth) {
		return AttachRope(inParent, inConnected1, inConnected2, inWidth, Resources.Load("Materials/Mat_Rope") as Material);
	}
	public static Item_Effect_Rope AttachRope(Transform inParent, Transform inConnected1, Transform inConnected2, float inWidth, Material inMat) {
		// An object that already has a LineRenderer gets no rope, and null is returned.
		if(inParent.GetComponent<LineRenderer>()) {
			return null;
		}
		Item_Effect_Rope createdObj = inParent.gameObject.AddComponent<Item_Effect_Rope>();
		createdObj.Init(inConnected1, inConnected2, 0.5f, inWidth, inMat);
		return createdObj;
	}


	void Init(Transform inConnected1, Transform inConnected2, float inSegmentMult, float inWidth, Material inMat) {
		myLine = gameObject.AddComponent<LineRenderer>();
		myLine.sharedMaterial = inMat;

		connectedObj1 = inConnected1;
		connectedObj2 = inConnected2;

		segmentMultiplier = inSegmentMult;

		myLine.startWidth = myLine.endWidth = inWidth;
		SetLine();
	}

	void Update() {
		if(!connectedObj1 || !connectedObj2) {
			EndMe();
			return;
		}
		SetLine();
	}

	void SetLine() {
		thisLength = (connectedObj1.position - connectedObj2.position).magnitude;
		// The point count is length × slack × multiplier, kept between 2 and 20. With zero slack
		// the rope is a straight two-point line; length 10, slack 2 and multiplier 0.5 give 10
		// points.
		totalSegments = Mathf.FloorToInt(Mathf.Min(maxSegments, Mathf.Max(2, thisLength * sagSlack * segmentMultiplier)));
		myLine.positionCount = totalSegments;
		// After the decrement, totalSegments holds the last index, so the percent goes from 0 at
		// the first end to 1 at the other.
		totalSegments--;

		for(int q = 0; q < myLine.positionCount; q++) {
			thisPercent = q * 1f / totalSegments;
			// A parabola that is 0 at both ends and 1 at the middle. With 10 points (last index
			// 9), point 4 gives 1 − (−0.5/4.5)² ≈ 0.99, so it sags about 1.98 below the straight
			// line when slack is 2.
			thisHalfwayPercent = 1f - Mathf.Pow((q - totalSegments / 2f) / (totalSegments / 2f), 2);

			myDown = Vector3.down * thisHalfwayPercent * sagSlack;
			myLine.SetPosition(q, connectedObj1.position + (connectedObj2.position - connectedObj1.position)*thisPercent + myDown);
		}
	}

	public void LoosenRope(float inVal, float maxSlack) {
		// Slack grows by inVal but never goes past maxSlack.
		sagSlack = Mathf.Min(sagSlack + inVal, maxSlack);
	}

	public void TightenRope(float inVal) {
		// Slack shrinks by inVal but never below zero, which is the straight line.
		sagSlack = Mathf.Max(sagSlack - inVal, 0);
	}

	public void EndMe() {
		Destroy(myLine);
		Destroy(this);
	}
}
