/*
 * Drives a menu camera that drifts around its start position and slowly turns toward a look point
 * fixed 20 units ahead, offset by a random viewShift. Update runs CameraUnsteadyCam each frame: it
 * picks small horizontal destinations, eases position and facing toward them, and picks a new,
 * wider offset once the view is nearly aligned. shiftSpeed, shared by all the motion, is reset to
 * 0 on each new offset and climbs back to 1.
 */
using UnityEngine;

public class Cam_Menu : MonoBehaviour {
	private Vector3 myStartPoint, myGotoPoint;
	
	//look specific
	private Vector3 myLookPoint, myLookCenter;
	private Vector3 viewShift;
	
	private float shiftSpeed;
	
	//---------built in functions---------
	void Start(){
		myStartPoint = transform.position;
		// Both look values start at the same point, and CameraUnsteadyCam never changes
		// myLookPoint, so every aim is this point plus viewShift.
		myLookCenter = myLookPoint = transform.position + transform.forward * 20;
		randomizeView();
	}
	void FixedUpdate(){
		
	}
	void Update(){
		CameraUnsteadyCam();
	}
	//---------custom functions---------
	void CameraHandheld_Old(){
		//find goto pos
		if (Random.Range(0,150) == 0){
			myGotoPoint = PriteVan.randVect(-6,6) * 0.5f;
			myGotoPoint.y = myStartPoint.y;
		}
		
		transform.position = Vector3.Lerp(transform.position, myStartPoint+myGotoPoint, shiftSpeed * Game_Manager.timeScaled * 0.001f);
		
		//adding speed for transition
		if (shiftSpeed < 0.7f){
			shiftSpeed += 0.1f * Game_Manager.timeScaled;
		}
		
		//move and turn towards center of monitor
		myLookPoint = Vector3.Lerp(myLookPoint, myLookCenter + viewShift, shiftSpeed * Game_Manager.timeScaled);
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(myLookPoint - transform.position, Vector3.up), shiftSpeed * Game_Manager.timeScaled * 0.001f);
		
		//make it look around randomly
		if (PriteVan.randNum(0,20) == 0 && Vector3.Distance(myLookCenter, myLookPoint + viewShift) < 1){
			randomizeView();
		}
		
		if (Vector3.Distance(myLookPoint, myLookCenter + viewShift) <= 0.1f){
			
			if (Vector3.Dot(transform.forward, (myLookPoint - transform.position).normalized) > 0.99f){
				shiftSpeed = 0;
			}
			
			randomizeView();
		}
	}
	void CameraUnsteadyCam(){
		//if random, or too close, new destination
		if (PriteVan.RandomChance(0.0075f) || PriteVan.CheckInRange(transform.position, myStartPoint+myGotoPoint, 0.1f)) {
			// y is zeroed because the offset is added to myStartPoint, so the camera keeps its
			// starting height.
			myGotoPoint = PriteVan.randVect(-6,6) * 0.1f;
			myGotoPoint.y = 0;
		}
		
		//move towards destination
		transform.position = Vector3.Lerp(transform.position, myStartPoint+myGotoPoint, shiftSpeed * 0.005f);
		
		// This is a unit direction from the camera, not a position, which is why it is compared
		// with transform.forward below.
		Vector3 focusPoint = (myLookPoint + viewShift - transform.position).normalized;
		
		//spin focus point
		transform.forward = Vector3.Lerp(transform.forward, focusPoint, shiftSpeed * Game_Manager.timeReal * 0.0003f);
		
		//speed up turning on snap
		shiftSpeed = Mathf.MoveTowards(shiftSpeed, 1, 0.1f);
		
		float myDot = Vector3.Dot(transform.forward,focusPoint);
		
		//snap
		if ((myDot > 0.9f && PriteVan.RandomChance(0.05f)) || myDot > 0.9999f){
			shiftSpeed = 0;
			// This offset is ten times wider than the one from randomizeView.
			viewShift = PriteVan.randVect(-5,5) * 1;
		}
		
		Debug.DrawRay(myStartPoint, myLookPoint - myStartPoint, Color.grey);
		Debug.DrawRay(transform.position, transform.forward * (myLookPoint - myStartPoint).magnitude, Color.green);
		Debug.DrawRay(transform.position, focusPoint * (myLookPoint - myStartPoint).magnitude, Color.red);
	}
	
	void randomizeView(){
		viewShift = PriteVan.randVect(-5,5) * 0.1f;
	}
}
