using UnityEngine;
using System.Collections.Generic;

//--------CAMERA_AREA--------
public class Camera_Area : World_Object {
	//--------VARS--------
	public float Priority;
	public bool IgnoreWhenMultiplayer;
	
	public Transform CameraTarget;
	public Transform CameraPoint;
	
	[Header("MODIFIERS")]
	public bool CameraStationary;
	[Range(0,1)]public float InfluenceByDistance;
	private float calculatedInfluence;
	public bool IgnoreUseAxesForDistanceCheck;
	
	public bool SnapCamOnEnter;
	public bool SnapCamOnExit;
	
	[Space(10)]
	public float TransitionFrames = 40;
	
	[Range(0,1)]public float StationaryModifier = 1;
	[Range(0,1)]public float InfluenceMultiplier = 1;
	public float InfluenceDistanceStart = 3;
	
	[Header("AXES AND CUTOFF")]
	[Range(0,1)]public float X_Axis_Use = 1;
	[Range(0,1)]public float Y_Axis_Use = 1;
	[Range(0,1)]public float Z_Axis_Use = 1;
	public float DistanceCutoff = 200;
	private bool ignoreDistanceCutoff;
	public bool CutoffUsesAspectRatio = true;
	
	[HideInInspector]
	public bool amClaimed;
	private float transitionAmount;
	private List<Collider> CamZones = new List<Collider>();
	public bool SnapCamOnStartIn = true;
	
	private float aspectAmount = 1;
	
	//Activity Control:
	[Space(10)]
	public bool amOn = true;
	/// <summary>
	/// Resets the blend to 0, so toggling never leaves a partial transition.
	/// </summary>
	public void SetOn(bool inOn){
		amOn = inOn;
		transitionAmount = 0;
	}
	
	//--------BUILT IN FUNCTIONS--------
	void Awake(){
		Init_WorldObject();
		FindRoom();
		
		//camera zone awareness
		Collider[] myZones = GetComponentsInChildren<Collider>();
		for (int i = 0; i < myZones.Length; i++){
			// Only colliders tagged "Area" count as zones; their renderers are removed so they
			// stay invisible.
			if (myZones[i].tag == "Area"){
				CamZones.Add(myZones[i]);
				Destroy(myZones[i].GetComponent<Renderer>());
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		//if no valid target, shut off always
		gameObject.SetActive(CameraTarget && CameraPoint);
		if (!gameObject.activeSelf){ return; }
		
		//make everything invisible
		Destroy(CameraPoint.GetComponent<Camera>());
		
		Destroy(CameraTarget.GetComponent<Renderer>());
		Destroy(CameraPoint.GetComponent<Renderer>());
		
		//if a camera zone fits within the distance cutoff, ignore distance.
		ignoreDistanceCutoff = false;
		for (int i = 0; i < CamZones.Count; i++){
			// If any zone fits within half the cutoff on every axis, the cutoff is never applied.
			ignoreDistanceCutoff = ignoreDistanceCutoff || (CamZones[i].bounds.extents.x <= (DistanceCutoff/2) && CamZones[i].bounds.extents.y <= (DistanceCutoff/2) && CamZones[i].bounds.extents.z <= (DistanceCutoff/2));
		}
		
		//influence calc:
		calculatedInfluence = InfluenceMultiplier;
	}
	
	public override void DeSpawn(){
		myRoom?.myCameraAreas.Remove(this);
		base.DeSpawn();
	}
	
	public bool ReturnPointInMyZone(Vector3 inPoint){
		for (int i = 0; i < CamZones.Count; i++){
			if (CamZones[i].bounds.Contains(inPoint)){
				return true;
			}
		}
		
		return false;
	}
	
	public bool ReturnCanInfluenceCamera(bool ignoreClaimed){
		// Can influence while claimed or still fading out (transitionAmount above 0).
		return isActiveAndEnabled && (ignoreClaimed || amClaimed || transitionAmount > 0) && amOn;
	}
	
	void Update(){
		//clear claim at start of Update, will be claimed at end, if valid.
		amClaimed = false;
	}
	
	public void ClaimMe(){
		amClaimed = amOn;
	}
	
	public void SnapTransition(){
		transitionAmount = 1;
		calculatedInfluence = InfluenceMultiplier;
	}
	
	public void UndoSnapTransition(){
		transitionAmount = 0;
	}
	
	public void CalculateTransition(){
		//undo transition
		if (TransitionFrames == 0){
			// With zero frames the blend jumps straight to 0 or 1, also avoiding a divide by zero
			// below.
			transitionAmount = amClaimed ? 1 : 0;
		}
		else{
			//initial setup if anything changed
			if (transitionAmount == 0 && SnapCamOnEnter && amClaimed){
				transitionAmount = 1;
			}
			else if (SnapCamOnExit && !amClaimed){
				transitionAmount = 0;
			}
			else{
				//transition camera
				transitionAmount = Mathf.Clamp01(transitionAmount + (Game_Manager.timeScaled/TransitionFrames * (amClaimed ? 1 : -1)));
			}
		}
	}
	
	public Vector3 ReturnPosition(Vector3 inCamTarget, Vector3 inPosition){
		//if target above camera target, camera target should be higher
		inCamTarget += Vector3.up *0.05f;
		
		// Non-stationary: keeps the authored offset between point and target around the live
		// target.
		Vector3 returnPos = CameraStationary ? CameraPoint.position : (inCamTarget + (CameraPoint.position - CameraTarget.position));
		
		//allow axes:
		returnPos.x = Mathf.Lerp(CameraPoint.position.x, returnPos.x, X_Axis_Use);
		returnPos.y = Mathf.Lerp(CameraPoint.position.y, returnPos.y, Y_Axis_Use);
		returnPos.z = Mathf.Lerp(CameraPoint.position.z, returnPos.z, Z_Axis_Use);
		
		//allow stationary control
		returnPos = Vector3.Lerp(CameraPoint.position, returnPos, StationaryModifier);
		
		//position distance cutoff
		aspectAmount = CutoffUsesAspectRatio ? (1/Cam_Main.gameCam.myCamera.aspect) : 1;
		
		if (!ignoreDistanceCutoff && !PriteVan.CheckInRange(returnPos, CameraPoint.position, DistanceCutoff * aspectAmount)){
			// Clamps to the cutoff sphere around the camera point along the same direction.
			returnPos = CameraPoint.position + ((returnPos - CameraPoint.position).normalized * DistanceCutoff * aspectAmount);
		}
		
		//handle influence by distance.
		if (InfluenceByDistance > 0 && inCamTarget != CameraTarget.position){
			
			Vector3 comparePoint1 = inCamTarget;
			Vector3 comparePoint2 = CameraTarget.position;
		
			//by default be aware of axes that don't track player.
			if (!IgnoreUseAxesForDistanceCheck){
				// Axes that do not follow the player also count less in the distance check.
				comparePoint1.x *= X_Axis_Use;
				comparePoint2.x *= X_Axis_Use;
				
				comparePoint1.y *= Y_Axis_Use;
				comparePoint2.y *= Y_Axis_Use;
				
				comparePoint1.z *= Z_Axis_Use;
				comparePoint2.z *= Z_Axis_Use;
			}
			
			// Influence stays full up to InfluenceDistanceStart, then drops by
			// InfluenceByDistance/10 per unit. E.g. 0.5 at 13 units: 1 - 10 * 0.05 = 0.5.
			calculatedInfluence = InfluenceMultiplier * Mathf.MoveTowards(1, 0, (Vector3.Distance(comparePoint1, comparePoint2) - InfluenceDistanceStart) *(InfluenceByDistance/10));
		}
		
		returnPos = Vector3.Lerp(inPosition, returnPos, transitionAmount * calculatedInfluence);
		
		return returnPos;
	}
	
	public Quaternion ReturnRotation(Vector3 inCamTarget, Quaternion inRotation){
		//if target above camera target, camera target should be higher
		inCamTarget += Vector3.up *0.05f;
		
		//stationary logic will be handled in cam_main. The point rotation acts as a stationary rotation.
		Quaternion returnRot = CameraStationary ? CameraPoint.rotation : 
									CameraPoint.rotation;
		
		//return rotation:
		return Quaternion.Slerp(inRotation, returnRot, transitionAmount * calculatedInfluence);
	}
	
	public Vector3 ReturnCameraEars(Vector3 inCamPositon, Vector3 inCamEars){
		//ears locked to position and rotation, right now.
		inCamPositon = CameraTarget.position + (inCamPositon - CameraPoint.position);
		
		// Ears use only transitionAmount, not calculated influence.
		return Vector3.Lerp(inCamEars, inCamPositon, transitionAmount);
	}
	
	void OnEnable(){
		// Re-enabling clears any partial transition.
		SetOn(amOn);
	}
}
