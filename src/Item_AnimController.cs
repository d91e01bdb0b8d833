/*
 * Moves a held item toward a snap transform every frame. When runMoveInFixed is set, it moves
 * through its Rigidbody in FixedUpdate; otherwise Update sets the transform directly. Init must
 * run first: it links the item and picks the default physics mover. PostInit then supplies the
 * Rigidbody and the grip points. Target position and rotation come from delegates picked by
 * SetPositionRotationDelegates, based on whether a snap object exists and on the aim height. The
 * hand delegate set in RefreshGunHoldDistance offsets the target so that the grip, not the pivot,
 * lands on the snap point. Snap speed eases toward a goal set through EscalateSpeedWhenClose.
 */
using UnityEngine;

public class Item_AnimController : MonoBehaviour {
    [HideInInspector]
    public Item_Held myWeapon;
    /// <summary>
    /// A single static default, 25, shared by every instance through ResetDefaultSpeed,
    /// EscalateSpeedWhenClose and SetMySnap.
    /// </summary>
    [HideInInspector]
    public static float defaultSnapSpeed = 25;
    public Transform mySnapObject;
    public float mySnapSpeed;
    Transform myTransform;

    public Transform myGrip1;
    public Transform myGrip2;
    [HideInInspector]
    float gripDistance;

    public GunAimHeight myAimHeight = GunAimHeight.Normal;
    public enum GunAimHeight { Normal, High, Up}
    public bool am2xHand = false;
    [HideInInspector]
    public Vector3 handPosition;
    [HideInInspector]
    public float currentGunDistance;
    [HideInInspector]
    public float currentGunLift;



    public delegate void MoveFunction();
    public MoveFunction myMoveFunction;
    public float myEscalationSpeedGoal;
    
    public void Init(Item_Held inItem){
		myWeapon = inItem;
		myWeapon.myAnimator = this;
		myTransform = transform;
		SetMoveFunction (MoveMe_Default, true);
        SetPositionRotationDelegates();
    }

    Rigidbody myRigidbody;
    public void PostInit(Rigidbody inRB){
        myRigidbody = inRB;
		UpdateGripPoints();
    }
    
	public void UpdateGripPoints(){
		
		myGrip1 = myWeapon.Return_OrientPoint_1();
		myGrip2 = myWeapon.Return_OrientPoint_2();

        // When both grips share a parent, only their local z gap counts: z 0.2 and -0.4 gives 0.6.
        // Otherwise the world distance is used.
        if (myGrip1.parent == myGrip2.parent) gripDistance = Mathf.Abs(myGrip1.localPosition.z - myGrip2.localPosition.z);
        else gripDistance = Vector3.Distance(myGrip1.position, myGrip2.position);

        // The stored value is half the grip span, so the 0.6 example becomes 0.3.
        gripDistance *= .5f;
    }


    void Start() {
        CalculateGunHoldDistance();
    }

    float dist_Default = 0;
    float dist_2xHand = 0;
    float dist_AimUp = 0;
	/// <summary>
	/// Melee items only reset dist_Default to 0. Ranged items get 0.5, or 0.8 with a 0.25 drop in
	/// lift when leaning back. dist_AimUp grows for short weapons: length 0.9 gives 0.5 + (0.5 -
	/// 0.3) = 0.7, and any length of 1.5 or more gives 0.5.
	/// </summary>
	public void CalculateGunHoldDistance(){
		dist_Default = 0;
        
        if(myWeapon.amRanged){
			dist_Default = .5f;
			currentGunLift = 0;
			if (myWeapon.leanBackWield){ dist_Default += .3f; currentGunLift = -.25f; }
			dist_AimUp = .5f + Mathf.Max(0,.5f - (myWeapon.myStats.Length_Full / 3));
			dist_2xHand = -.5f;
			currentGunDistance = dist_Default;
		}
	}
	/// <summary>
	/// Two-handed holding subtracts 0.5, so a ranged default of 0.5 becomes 0. Ranged items always
	/// take the one-hand grip point; only two-handed melee averages the grips. This assigns the
	/// hand delegate that ReturnPos calls, so it must run before the first move.
	/// </summary>
	public void RefreshGunHoldDistance(){
		currentGunDistance = dist_Default;
        if(am2xHand) currentGunDistance += dist_2xHand;
        if (myWeapon.amRanged || !am2xHand) myReturnPosByHand = ReturnHandPos_OneHand;
        else myReturnPosByHand = ReturnHandPos_TwoHand;
    }

    void FixedUpdate() {
        if (mySnapObject == null || !runMoveInFixed) return;
        // The owner's movement over one physics step is added in MoveMeToPlacePhysics so that the
        // item keeps pace with a moving owner.
        ownerVelocity = myWeapon.myOwner.myRigidbody.velocity * Time.fixedDeltaTime;
        myMoveFunction();
    }
    void Update() {
        if (mySnapObject == null) return;
        if (!runMoveInFixed) {
            // Transform-driven moves ignore owner velocity, so it is cleared.
            ownerVelocity = Vector3.zero;
            myMoveFunction();
        }
        // Eases the speed toward the goal by 0.5 × Game_Manager.timeScaled per frame, and runs in
        // either move mode.
        mySnapSpeed = Mathf.MoveTowards(mySnapSpeed, myEscalationSpeedGoal, .5f * Game_Manager.timeScaled);
	}

    public void ResetDefaultSpeed() {
        SetMySpeed(defaultSnapSpeed);
    }
    public void SetMySpeed(float inSpeed) {
        // Setting both values means there is no ramp; Update has nothing left to ease.
        mySnapSpeed = myEscalationSpeedGoal = inSpeed;
    }

    public void EscalateSpeedWhenClose() {
        EscalateSpeedWhenClose(defaultSnapSpeed);
    }
    public void EscalateSpeedWhenClose(float inSpeedGoal) {
        // Only the goal changes; Update ramps mySnapSpeed toward it over later frames.
        myEscalationSpeedGoal = inSpeedGoal;
    }
    
	public void MoveMe_Default() {
        // The lerp factor is speed × fixedDeltaTime × 1.5 × timeScale. At speed 25, a step of 0.02
        // and scale 1, the item covers 0.75 of the remaining gap each step. A factor above 1 is
        // clamped by Lerp.
        MoveMeToPlacePhysics(Time.fixedDeltaTime * 1.5f * Time.timeScale);
	}
	
	public void MoveMe_Unpauseable () {
        // Real time drives this mover, so the item keeps moving while the game is paused.
        MoveMeToPlace(Game_Manager.timeReal*50);
	}

	public void MoveMeToPlace (float timeIncrement) {
		myTransform.position = Vector3.Lerp (myTransform.position, ReturnPos(), mySnapSpeed * timeIncrement);
		// Rotation closes its gap at 0.65 of the position rate.
		myTransform.rotation = Quaternion.Slerp (myTransform.rotation, ReturnRot(), mySnapSpeed * timeIncrement * .65f);
    }

	public void MoveMeToPlacePhysics (float timeIncrement) {
		myRigidbody.MovePosition (Vector3.Lerp (myTransform.position, ReturnPos(), mySnapSpeed * timeIncrement) + ownerVelocity);
        myRigidbody.MoveRotation (Quaternion.Slerp (myTransform.rotation, ReturnRot(), mySnapSpeed * timeIncrement * .65f));
    }
	public void SetMoveFunction(MoveFunction inMoveFunction, bool inFixedUpdateMovement = false){
		myMoveFunction = inMoveFunction;
		runMoveInFixed = inFixedUpdateMovement;
	}

    public void SetMySnap(Transform inObject, Combatant_Base inChar) {
        SetMySnap(inObject, defaultSnapSpeed, inChar);
    }
    public void SetMySnap(Transform inObject, float inSpeed, Combatant_Base inChar) {
        // Menu objects are re-parented next to their character. Other items are handed to the
        // character's room, if it has one.
        if (myWeapon.AmMenuObject) myTransform.parent = inChar.myTransform.parent;
        else if (inChar.myRoom) inChar.myRoom.GiveToRoom(myWeapon);

		SetMySpeed (inSpeed);
		mySnapObject = inObject;
		SetInterpolation ();
        // The target delegates depend on mySnapObject, so they are refreshed after it changes.
        SetPositionRotationDelegates();
	}

	public void PutMeAway(Transform inParent, Vector3 inPos, Quaternion inRot){
		if (myTransform.parent != inParent)myTransform.parent = inParent;
		myTransform.localPosition = inPos;
		// Position is set in the new parent's local space, but rotation is set in world space.
		// Clearing the snap then stops any further pulling.
		myTransform.rotation = inRot;
		CancelSnap();
	}
    
	public void CancelSnap(){
		mySnapObject = null;
		SetInterpolation ();
        SetPositionRotationDelegates();
    }
    public bool ReturnAmAway() {
        // A menu item counts as away when its parent differs from its owner's parent. Any other
        // item counts as away when its parent is not named "Items".
        return ((myWeapon.AmMenuObject && myWeapon.myTransform.parent != myWeapon.myOwner.myTransform.parent) ||
            (!myWeapon.AmMenuObject && myWeapon.myTransform.parent.name != "Items"));
    }
    public bool ReturnIsIK() {
        // Snapping to anything other than the item's own parent counts as IK.
        return (AmSnapping() && mySnapObject != myTransform.parent);
    }
    public bool AmSnapping() {
        return mySnapObject != null;
    }

    public Vector3 ReturnPos() {
        // handPosition is refreshed first because ReturnPosition_SnapObject reads it.
        handPosition = myReturnPosByHand();
        return myReturnPositionFunction();
    }
    public Quaternion ReturnRot() {
        return myReturnRotationFunction();
    }

    public delegate Vector3 ReturnPositionFunction();
    protected ReturnPositionFunction myReturnPositionFunction;
    protected ReturnPositionFunction myHandPositionFunction;
    public delegate Quaternion ReturnRotationFunction();
    protected ReturnRotationFunction myReturnRotationFunction;
    delegate Vector3 ReturnPosByHand();
    ReturnPosByHand myReturnPosByHand;

    public void SetPositionRotationDelegates() {
        
        if (mySnapObject == null) {
            myReturnPositionFunction = ReturnPosition_None;
            myReturnRotationFunction = ReturnRotation_None;
            return;
        }

        if(myAimHeight == GunAimHeight.Up) {
            myReturnPositionFunction = ReturnPosition_AimUp;
            myReturnRotationFunction = ReturnRotation_AimUp;
            return;
        }

        myReturnPositionFunction = ReturnPosition_SnapObject;
        myReturnRotationFunction = ReturnRotation_SnapObject;


    }

    public Vector3 ReturnPosition_None() {
        return myTransform.position;
    }
    public Vector3 ReturnPosition_SnapObject() {
        // Subtracting the pivot-to-hand offset puts the hand point, not the pivot, on the snap
        // point. The cover offset and the lift along the snap's up axis are then added.
        return mySnapObject.position + aimOverCoverMod - (handPosition - myTransform.position) + mySnapObject.up * currentGunLift;
    }
    public Vector3 ReturnPosition_AimUp() {
        // Places the item dist_AimUp above the owner, shifted sideways by half the snap's local y,
        // scaled by its parent's world y scale.
        return mySnapObject.position + aimOverCoverMod + myWeapon.myOwner.myTransform.up * dist_AimUp
            + myWeapon.myOwner.myTransform.right * mySnapObject.localPosition.y * .5f * mySnapObject.parent.lossyScale.y;
    }
    public Quaternion ReturnRotation_None() {
        return myWeapon.myTransform.rotation;
    }
    public Quaternion ReturnRotation_SnapObject() {
        return mySnapObject.rotation;
    }
    public Quaternion ReturnRotation_AimUp() {
        // Faces mostly upward (three parts up to one part snap-forward), with the snap's backward
        // direction as the up vector.
        return Quaternion.LookRotation((Vector3.up * 3) +mySnapObject.forward,-mySnapObject.forward);
    }



    public float returnSnapSpeed() {
        return mySnapSpeed;
    }

	public void snapToFinalLocation(){
		if (mySnapObject == null) return;
        // Rotation is applied before position because the hand offset used in ReturnPos depends on
        // the item's current rotation.
        myTransform.rotation = ReturnRot();
        myTransform.position = ReturnPos();
	}

    [HideInInspector]
    public Vector3 aimOverCoverMod = Vector3.zero;
    [HideInInspector]
    public bool runMoveInFixed = true;
    Vector3 ownerVelocity = Vector3.zero;

    public void ResetAimUp() {
        applyAimUp(GunAimHeight.Normal);
        applyAimMod(Vector3.zero);
        ResetDefaultSpeed();
    }

    public void applyAimUp(GunAimHeight inAimUp) {
        myAimHeight = inAimUp;
        SetPositionRotationDelegates();
        SetHandPosMethod();
    }
    public void applyAimMod(Vector3 inMod) {
        aimOverCoverMod = inMod;
    }
    
    public void ApplyTwoHanded(bool in2x) {
        am2xHand = in2x;
		RefreshGunHoldDistance();
        SetHandPosMethod();
    }

    void SetHandPosMethod() {
    }

    Vector3 ReturnHandPos_OneHand() {
        return myGrip1.position;
    }

    Vector3 ReturnHandPos_TwoHand() {
        // Weights the grips 2:1 toward grip 2: with grips at 0 and 3, the result is (3 + 3 + 0) /
        // 3 = 2.
        return (myGrip2.position + myGrip2.position + myGrip1.position) / 3;
    }

	public void SetInterpolation(){
		if (myRigidbody != null) {
            // Interpolation is switched off only for kinematic bodies that are not IK-snapping;
            // any other body interpolates.
            if (myRigidbody.isKinematic == true && !ReturnIsIK()) {
                myRigidbody.interpolation = RigidbodyInterpolation.None;
            } else {
                myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }
		}
    }
}
