/*
 * Drives a character's or automaton's Animator and the bones it poses. Init binds the owner once,
 * seeds the smoothed head, chest and abdomen aim from the current pose, and records the root's
 * rest rotation. Each frame, UpdateAnimation sends the horizontal speed and a 0–1 move angle to
 * the Animator. LateUpdateAnimation then tracks root drift, and, while the owner is seen by a
 * camera, turns the rigidbody toward its facing goal and blends the spine toward the look point.
 * On layer 0, Play and CrossFade calls first fold any leftover root offset into the owner's
 * position. Auto_PartLogger sends hits on an automaton's parts to the automaton.
 */
using UnityEngine;

public class AnimController_Base : MonoBehaviour
{
	public enum PartObject{Head, Chest, Abdomen, Hips, Root};

    [HideInInspector]
    public Target_Object myOwner;
    [HideInInspector]
    public Combatant_Base myCombatant;
    [HideInInspector]
    public Automaton_Base myAuto;

    /// <summary>
    /// Starts as an empty array rather than null, so loops over it are safe before parts are
    /// assigned.
    /// </summary>
    public Part_BodyPart[] allBodyParts = new Part_BodyPart[0];

    public Transform myTransform;
    public Animator myAnim;
    [HideInInspector]
    public AnimatorOverrideController myOverride;
    [HideInInspector]
    public Transform myArmature;
    public Transform myRoot;
    public Transform mySynchNode;
	public Rigidbody coreRigidbody;
    public Transform myHead;
    public Transform myChest;
    public Transform myAbdomen;
    public Transform myChatPoint;
    public Transform myCamViewPoint;

    [HideInInspector]
    public Rigidbody[] CoreParts;
    [HideInInspector]
    public Rigidbody[] DigitParts;
	[HideInInspector]
	public Rigidbody[] InvisParts;
    protected Transform[] hitableParts;
    [HideInInspector]
    public Vector3 aimTarget;
    [HideInInspector]
    public Vector3 lookDir;
    [HideInInspector]
    public Vector3 aimDir;
    /// <summary>
    /// Only the x and z of this direction are used when turning; see ApplyAutoFacing.
    /// </summary>
    public Vector3 myFacingGoal = Vector3.right;
    protected float myFacingSpeed = 6f;
    /// <summary>
    /// Shared by every instance; ResetFacingSpeed copies it into myFacingSpeed, which is the
    /// maximum degrees turned per unit of time scale.
    /// </summary>
    public static float FacingSpeedDefault = 6f;
    [HideInInspector]
    public float moveSpeed;
    [HideInInspector]
    public float moveAngle = 0.5f;
    [HideInInspector]
    public float moveSpin;
    [HideInInspector]
    public float meleeSpeed = 1f;
    public bool DisableRootUpdate;
    /// <summary>
    /// Smoothed world rotations for the spine bones; they persist between frames and are written
    /// back to the bones at the end of UpdateLookIK.
    /// </summary>
    protected Quaternion myHeadAim;
    protected Quaternion myChestAim;
    protected Quaternion myAbdomenAim;
    [HideInInspector]
    public float headChestAimSpeed = 9f;
    [HideInInspector]
    public float headChestAimSmoothing = 0.25f;
    [HideInInspector]
    public float bodyMaxIKRotate = 0.3f;
    [HideInInspector]
    public bool NoHeadLookAtTarget;
    protected bool haveInit;
    protected Vector3 flatPlaneVelocity;
    protected Vector3 prevForward;
    private float currentSmooth;
    protected Quaternion toRot_Abdomen;
    protected Quaternion toRot_Chest;
    protected Quaternion toRot_Head;
    /// <summary>
    /// Bone rotations from the previous UpdateLookIK, used to carry the animation's own change into
    /// the smoothed aims.
    /// </summary>
    protected Quaternion rotPrev_Abdomen;
    protected Quaternion rotPrev_Chest;
    protected Quaternion rotPrev_Head;
    private Quaternion defaultRootRotation;
    private Vector3 lastRootPos;
    private Vector3 lastRootVelocity;
    public Vector3 myUp = Vector3.up;



    public virtual void AddAnimationtoQueue(AnimationClip inClip, Catalog_Animations.OverrideStates inState)
    {}

    public bool AmCustom {get;set;}


	public void SetAnimValue_MeleeSpeed (float inVal)
	{
		meleeSpeed = inVal;
		myAnim.SetFloat("meleeSpeed",inVal);
	}

    public virtual void InitAnimController(Automaton_Base inAuto)
    {
        myAuto = inAuto;
        Init(inAuto);
    }

    /// <summary>
    /// Only the combatant path builds an override controller; the automaton overload does not.
    /// </summary>
    public virtual void InitAnimController(Combatant_Base inChar)
    {
        myCombatant = inChar;

        Init(inChar);
        // myOverride is not shown in the inspector, so unless something set it, this passes null
        // and a blank override wrapping the current controller is made.
        CreateMyAnimatorOverride(myOverride);
    }

    /// <summary>
    /// Runs once per instance because of haveInit. myRoot, myHead, myChest and myAbdomen must be
    /// assigned, and myRoot must have a parent, which becomes myArmature.
    /// </summary>
    protected virtual void Init(Target_Object inOwner)
    {
        if (haveInit)
        {
            return;
        }

        myOwner = inOwner;
        myTransform = inOwner.myTransform;

        // Seeding the smoothed aims from the current pose stops the first look update from
        // slerping from identity.
        ReallignHeadAndChest();
        if (myCamViewPoint == null)
        {
            myCamViewPoint = ReturnCentralPoint();
        }
        myArmature = myRoot.parent;
        // This becomes the rest rotation that the root checks below compare against and restore.
        defaultRootRotation = myRoot.localRotation;
        ResetFacingSpeed();
        DestroyPointRenderers();
        haveInit = true;
    }


    public virtual void DestroyPointRenderers()
    {}


    public virtual void UpdateAnimation(float inTimeScaletoUse)
    {
        // Only horizontal motion counts. moveSpeed moves toward it by at most 0.99 × time scale
        // per call; from 0 toward 3 at scale 1, it reads 0.99 after one call.
        flatPlaneVelocity = myOwner.myRigidbody.velocity;
        flatPlaneVelocity.y = 0f;
        moveSpeed = Mathf.MoveTowards(moveSpeed, flatPlaneVelocity.magnitude, (0.99f * inTimeScaletoUse));
        // When the x and z components sum to zero, the previous angle is kept, so a stopped
        // character holds its last move angle.
        moveAngle = (flatPlaneVelocity.x + flatPlaneVelocity.z) == 0 ? moveAngle : ReturnMoveAngle(flatPlaneVelocity);

        if (myAnim.isInitialized)
        {
            // The speed is divided by the value halfway between the owner scale and 1. At scale 2
            // the divisor is 1.5, so a speed of 3 is sent as 2.
            myAnim.SetFloat("moveSpeed", moveSpeed / Mathf.Lerp(myOwner.MyScale, 1f, 0.5f));
            myAnim.SetFloat("moveAngle", moveAngle);
        }
    }

    public float ReturnMoveAngle(Vector3 inVelocity)
    {
        return ReturnMoveAngle(inVelocity, myOwner.ReturnAimPoint_Base().forward);
    }

    /// <summary>
    /// The unsigned angle over 360 gives 0 to 0.5. It is negated when the cross product's y is
    /// negative, then shifted by 0.5 into 0–1. Moving right while facing forward gives a cross y of
    /// −1, so −0.25 + 0.5 = 0.25. Moving straight back gives 1.0.
    /// </summary>
    public float ReturnMoveAngle(Vector3 inVelocity, Vector3 faceDir)
    {
        float result = (Vector3.Angle(inVelocity, faceDir) / 360f);

        if (result != 0f && Vector3.Cross(inVelocity, faceDir).y < 0f)
        {
            result *= -1f;
        }

        result += 0.5f;

        return result;
    }

    public virtual void UpdateAnimController_BeforeAnimation ()
    {
    }

    public virtual void LateUpdateAnimation(float inTimeScaletoUse)
    {
        // Root tracking runs every frame so its velocity stays current. Facing and look IK are
        // skipped when no camera sees the owner, while pivot aim and weapon sweeps still run.
        UpdateRootPosition();
		
        if (myOwner.seenByCamera)
        {
            LateUpdateStandardMethods(inTimeScaletoUse);
        }
        UpdatePivotAim(inTimeScaletoUse);
        WeaponSweepTracker.RunSweeps(myOwner);
    }


	public void LateUpdateStandardMethods (float inTimeScaletoUse)
	{
		UpdateAutoFacing();
		ApplyAutoFacing(inTimeScaletoUse);
		UpdateFingerIK(inTimeScaletoUse);
		UpdateLookIK(inTimeScaletoUse);
	}

	public virtual void ResetIKValues ()
	{}

    public virtual void UpdateAutoFacing()
    {
        // Waypoints steer facing only in the Base state. The owner's spin speed replaces
        // myFacingSpeed on every call, so SetFacingSpeed lasts only until the next
        // UpdateAutoFacing.
        if (myOwner.myWaypoints.Count > 0 && myOwner.myState == StateList.Base)
        {
            SetFacingGoal(myOwner.myWaypoints[0].myPoint - myOwner.myTransform.position);
        }
        myFacingSpeed = myOwner.ReturnFacingSpinSpeed();
    }

    public virtual void ApplyAutoFacing(float inTimeScaletoUse)
    {
        prevForward = myOwner.myTransform.forward;
        // A goal that flattens to zero falls back to the current forward, so LookRotation never
        // receives a zero vector.
        myFacingGoal = new Vector3(myFacingGoal.x, prevForward.y, myFacingGoal.z).normalized;
        if (myFacingGoal == Vector3.zero)
        {
            myFacingGoal = prevForward;
        }
        // Only x and z feed the look rotation around myUp. RotateTowards caps the turn; at speed 6
        // and scale 1 the body turns at most 6° per call, through the rigidbody rather than the
        // transform.
        Quaternion rotToGoal = Quaternion.LookRotation((Vector3.right * myFacingGoal.x) + (Vector3.forward*myFacingGoal.z), myUp);
        myOwner.myRigidbody.MoveRotation(Quaternion.RotateTowards(myOwner.myTransform.rotation, rotToGoal, myFacingSpeed * inTimeScaletoUse));
    }

    public virtual void UpdateFingerIK(float inTimeScaletoUse)
    {

    }

	public virtual void UpdateHeadChestAimSpeed ()
	{
        // Calm states track the look target more slowly (12) than action states (20). This value
        // is the goal that headChestAimSmoothing eases toward.
        if (myOwner.myState == StateList.Base || myOwner.myState == StateList.Dodge || myOwner.myState == StateList.Cover || myOwner.myState == StateList.Emote)
        {
            headChestAimSpeed = 12;
        }
        else
        {
            headChestAimSpeed = 20;
        }
	}

	public virtual float ReturnBodyMaxRotate ()
	{
		return 0.4f;
	}

    public virtual void UpdateLookIK(float inTimeScaletoUse)
    {
		UpdateHeadChestAimSpeed();

        float myHeadTargetWeight = 1f;
        if (!NoHeadLookAtTarget)
        {	
            Vector3 lookPos = myOwner.lookPoint;
            if (myOwner.myState == StateList.Base || myOwner.myState == StateList.Cover || myOwner.myState == StateList.Emote || myOwner.myState == StateList.Melee || myOwner.CanLookAroundInVehicle())
            {
                // offsetForward places a reference point ahead of the owner, farther for larger
                // scales. The angle minus 90 is positive only when the look point lies behind the
                // plane through that point.
                float offsetForward = 0.3f + (1.5f * myOwner.MyScale);
                float headToForwardAngle = -90f + Vector3.Angle(myOwner.myTransform.forward, myOwner.lookPoint - (myOwner.myTransform.position + (myOwner.myTransform.forward * offsetForward)));
                if (headToForwardAngle > 0f)
                {
                    // A target behind is pushed forward by sin(angle) × distance and held at head
                    // height. A target straight behind gives 90°, so it is moved forward by its
                    // full distance.
                    lookPos = ReturnFixedLookTarget(headToForwardAngle, myOwner.myTransform.position + (myOwner.myTransform.forward * offsetForward), lookPos, myOwner.myTransform.forward);
                    lookPos.y = myHead.position.y;
                }
                

                // Heavier head armor and larger scale lower the weight. At scale 1 with armor 0
                // the weight is 1; with armor 20 it is 1/(1 + 1) = 0.5. The 3.5 cap keeps it at
                // 0.286 or above.
                myHeadTargetWeight = 1f / Mathf.Min(3.5f, Mathf.Lerp(myOwner.MyScale, 1f, 0.5f) + (myOwner.MyArmor_Head/20f/myOwner.MyScale));

                // The weight is the maximum number of radians the aim may turn away from body
                // forward; a weight of 1 allows about 57°.
                Vector3 aimDir = Vector3.RotateTowards(myOwner.myTransform.forward, lookPos - myHead.position, myHeadTargetWeight, 0f);
                
                bodyMaxIKRotate = ReturnBodyMaxRotate();
                
                Quaternion aimRotDif =  Quaternion.FromToRotation(myOwner.myTransform.forward, aimDir);

                // Abdomen and chest get only the bodyMaxIKRotate fraction of the turn (0.4 by
                // default), while the head gets all of it. Pre-multiplying applies the turn in
                // world space on top of the animated pose.
                Quaternion lerpRotDif = Quaternion.SlerpUnclamped(Quaternion.identity, aimRotDif, bodyMaxIKRotate);
                toRot_Abdomen = lerpRotDif * myAbdomen.rotation;
                toRot_Chest = lerpRotDif * myChest.rotation;
                toRot_Head =  aimRotDif * myHead.rotation;

                UpdateBodyIK_RecoilLean(aimDir);
                // At smoothing 12, scale 1 and weight 1, the blend is 12/66 ≈ 0.18 per call.
                currentSmooth = headChestAimSmoothing * inTimeScaletoUse / 66f * myHeadTargetWeight;
            }
            else
            {
                toRot_Abdomen = myAbdomen.rotation;
                toRot_Chest = myChest.rotation;
                toRot_Head = myHead.rotation;
                // The blend ramps toward 1, so the bones settle back onto the plain animated pose.
                currentSmooth = Mathf.Lerp(currentSmooth, 1f, 0.2f * inTimeScaletoUse);
            }
        }
        else
        {
            toRot_Abdomen = myAbdomen.rotation;
            toRot_Chest = myChest.rotation;
            toRot_Head = myHead.rotation;
            currentSmooth = Mathf.Lerp(currentSmooth, 1f, 0.2f * inTimeScaletoUse);
        }


        // The smoothing eases toward headChestAimSpeed by 10% of the time scale per call.
        // ReallignHeadAndChest zeroes it and ResetHeadAimSpeed quarters it, so tracking restarts
        // softly.
        headChestAimSmoothing = Mathf.Lerp(headChestAimSmoothing, headChestAimSpeed, inTimeScaletoUse * 0.1f);
        // Adding the animation's change since the last call keeps the smoothed aims riding on the
        // animated motion instead of lagging behind it.
        myAbdomenAim *= Quaternion.Inverse(rotPrev_Abdomen) * myAbdomen.rotation;
        myChestAim *= Quaternion.Inverse(rotPrev_Chest) * myChest.rotation;
        myHeadAim *= Quaternion.Inverse(rotPrev_Head) * myHead.rotation;
        rotPrev_Abdomen = myAbdomen.rotation;
        rotPrev_Chest = myChest.rotation;
        rotPrev_Head = myHead.rotation;
        
        // This writes over the Animator's bone output, so it has to run after the Animator has
        // evaluated, which is why it lives in the late update.
        myAbdomen.rotation = myAbdomenAim = Quaternion.Slerp(myAbdomenAim, toRot_Abdomen, currentSmooth);
        myChest.rotation = myChestAim = Quaternion.Slerp(myChestAim, toRot_Chest, currentSmooth);
        myHead.rotation = myHeadAim = Quaternion.Slerp(myHeadAim, toRot_Head, currentSmooth);
    }

	public virtual void UpdateBodyIK_RecoilLean (Vector3 inAimDirection)
	{}

    public void ResetHeadAndChest()
    {
        // Only the head aim is reset, using the owner's right as the up vector.
        myHeadAim = toRot_Head = Quaternion.LookRotation(myOwner.myTransform.forward, myOwner.myTransform.right);
    }

	public virtual void ResetHeadAimSpeed ()
	{
		headChestAimSmoothing *= 0.25f;
	}

	public void ReallignHeadAndChest ()
	{
        myAbdomenAim = toRot_Abdomen = myAbdomen.rotation;
        myChestAim = toRot_Chest = myChest.rotation;
        myHeadAim = toRot_Head = myHead.rotation;
		headChestAimSmoothing = 0f;
	}

	/// <summary>
	/// The angle is in degrees. The target moves along inFacing by sin(angle) × its distance from
	/// the stand point.
	/// </summary>
	public static Vector3 ReturnFixedLookTarget (float inDegreeAngle, Vector3 inStandPoint, Vector3 inLookTarget, Vector3 inFacing)
	{
		inDegreeAngle *= Mathf.Deg2Rad;
		
		float lookDistance = Vector3.Distance(inStandPoint, inLookTarget);
		float lookOffset = Mathf.Sin(inDegreeAngle) * lookDistance;
		
		return inLookTarget + (inFacing * lookOffset);
	}

    public virtual void SetComboEnd(bool inEnd)
    { }

    public virtual void SetLayerAnimation(string inState)
    {
        SetLayerAnimation(inState, 0);
    }

    public virtual void SetLayerAnimation(string inState, int inLayer)
    {
        SetLayerAnimation(inState, 0f, inLayer);
    }

    /// <summary>
    /// A layer 0 call first folds root drift into the owner. Any exception from Play, such as an
    /// unknown state, is swallowed, so a failed call changes nothing visible.
    /// </summary>
    public virtual void SetLayerAnimation (string inState, float inStartTime, int inLayer = 0)
    {
        try
        {
            if (inLayer == 0)
            {
                CheckStartRootUpdate();
            }
            myAnim.Play(inState, inLayer, inStartTime);
            SetAnimationTransitionSafety();
        }
        catch
        { }
    }

    public virtual void SetLayerAnimationFade(string inState, float inCrossFade = 0.1f)
    {
        SetLayerAnimationFade(inState, 0, inCrossFade);
    }

    public virtual void SetLayerAnimationFade(string inState, int inLayer, float inCrossFade)
    {
        SetLayerAnimationFade(inState, inLayer, inCrossFade, 0f);
    }

    public virtual void SetLayerAnimationFade(string inState, int inLayer, float inCrossFade, float inStartTime)
    {
        try
        {
            if (inLayer == 0)
            {
                CheckStartRootUpdate();
            }
            myAnim.CrossFadeInFixedTime(inState, inCrossFade, inLayer, inStartTime);
            SetAnimationTransitionSafety();
        }
        catch
        { }
    }

    public virtual void SetLayerWeight(int inLayer, float inWeight)
    {
        myAnim.SetLayerWeight(inLayer, inWeight);
    }





    /// <summary>
    /// Every Play and CrossFade in this class sets the controller's TransitionSafety integer to 2
    /// right after starting the state.
    /// </summary>
    protected void SetAnimationTransitionSafety()
    {
        myAnim.SetInteger("TransitionSafety", 2);
    }

    public void SetFaceTarget()
    {
        if (myOwner.myController.myKillTarget != null)
        {
            if(!myOwner.amSprinting && !myOwner.amFrictionless) {
                SetFacingGoal(myOwner.myController.myKillTarget.Position - myOwner.Position);
            }
        }
    }

    public void SetFacingGoal(Vector3 inDir)
    {
        myFacingGoal = inDir;
    }
    
    public void ResetFacingSpeed()
    {
        SetFacingSpeed(FacingSpeedDefault);
    }

    public virtual void SetFacingSpeed(float inSpeed)
    {
		myFacingSpeed = inSpeed;
	}

    /// <summary>
    /// Chest, the default case and Abdomen resolve to myChest through the virtual getters, Head to
    /// myHead, and Hips and Root to myRoot, unless a subclass overrides them.
    /// </summary>
    public virtual Transform ReturnPoint(PartObject inPart)
    {
        switch (inPart)
        {
            case PartObject.Chest:
                {
                    return ReturnCentralPoint();
                }
            case PartObject.Abdomen:
                {
                    return ReturnAimAtPoint();
                }
            case PartObject.Hips:
                {
                    return ReturnParentPoint();
                }
            case PartObject.Head:
                {
                    return ReturnTopPoint();
                }
			case PartObject.Root:
				{
					return myRoot;
				}
            default:
                {
                    return ReturnCentralPoint();
                }
        }
    }

    public virtual Quaternion ReturnFacingDirection(PartObject inPart)
    {
        Transform selectedPart = ReturnPoint(inPart);
        // The part's negated right axis is used as up, so the result depends on how the bone's
        // axes are laid out.
        return Quaternion.LookRotation(selectedPart.forward, -selectedPart.right);
    }

    public virtual Transform ReturnFocalPoint ()
    {
        return myOwner.myTransform;
    }

    public virtual Transform ReturnCentralPoint()
    {
        return myChest;
    }

    public virtual Transform ReturnTopPoint()
    {
        return myHead;
    }

    public virtual Transform ReturnAimAtPoint()
    {
        return myChest;
    }

    public virtual Transform ReturnParentPoint()
    {
        return myRoot;
    }

    public virtual Transform ReturnFloorPoint()
    {
        return myRoot;
    }

    public virtual Transform ReturnChatterPoint()
    {
        // Falls back to the head when no chat point is assigned.
        return myChatPoint ?? ReturnTopPoint();
    }

    public virtual Transform ReturnCameraFocusPoint()
    {
        return myCamViewPoint;
    }

    public virtual Transform ReturnPivotPoint()
    {
        return myOwner.myTransform;
    }

    public virtual Transform ReturnHandPoint(int inHand)
    {
        return myOwner.myTransform;
    }
    
    public virtual Transform ReturnFootPoint(int inFoot)
    {
        return myOwner.myTransform;
    }

	public virtual Transform[] ReturnHitableParts ()
	{
		return hitableParts;
	}
    
    public virtual Transform ReturnDeathEffectPoint()
    {
        return myChest;
    }

    public virtual Transform ReturnThrowablePoint()
    {
        return ReturnTopPoint();
    }

    public virtual Vector3 ReturnBlockDirection()
    {
        return myOwner.myTransform.forward;
    }

    public virtual void adjustAllPartLayers(string inLayer)
    {
        int useLayer = LayerMask.NameToLayer(inLayer);
        // Only objects that carry a Rigidbody, on this object or its children, have their layer
        // changed.
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            r.gameObject.layer = useLayer;
        }
    }

    public virtual void UpdatePivotAim(float inTimeScaleToUse)
    {}

    public void CreateMyAnimatorOverride(AnimatorOverrideController inOverride)
    {
        // A copy is made so that clip overrides set on it stay on this instance and leave the
        // shared asset alone.
        if (inOverride)
        {
            myOverride = (AnimatorOverrideController)Instantiate( inOverride );
            myOverride.name = inOverride.name + "_Copy";
        }
        else
        {
            myOverride = new AnimatorOverrideController();
            myOverride.name += "AOC_Blank";
            myOverride.runtimeAnimatorController = myAnim.runtimeAnimatorController;
        }
        myAnim.runtimeAnimatorController = myOverride;
    }
    
    public void FinalizeAvatar_DISABLED()
    {
    }

    public void FinalizeAvatar()
    {
        myAnim.Rebind();
    }

    public static float ReturnVelocityMod()
    {
        return 10f;
    }

    public void CheckStartRootUpdate()
    {
        // The root is folded in only when no fix is already running, root updates are allowed,
        // root motion and ragdoll are both off, and the root has moved more than 0.001 from its
        // local origin or turned away from its rest rotation.
        if (rootFixing <= -1 && !DisableRootUpdate && !myAnim.applyRootMotion && !myOwner.amRagdoll && ((myRoot.localPosition != Vector3.zero && !PriteVan.CheckInBox(Vector3.zero, myRoot.localPosition, 0.001f)) || myRoot.localRotation != defaultRootRotation))
        {
            FormatRootForUpdate();
        }
    }

    public void FormatRootForUpdate()
    {
        // The root's last per-frame velocity, scaled by 10, becomes a sudden velocity on the owner
        // so momentum carries over.
        myOwner.CancelSnap();
        myOwner.ApplySuddenVelocityToCharacter(lastRootVelocity * ReturnVelocityMod());
        // With the root detached, moving the owner transform cannot drag the root along. The root
        // is extrapolated one frame, and the owner is placed there and turned to the root's flat
        // forward.
        myRoot.parent = null;
        myRoot.position = lastRootPos + lastRootVelocity;
        myOwner.myTransform.position = myRoot.position;

        myOwner.myTransform.forward = new Vector3(myRoot.forward.x, 0f, myRoot.forward.z);
        SetFacingGoal(myOwner.myTransform.forward);

        myRoot.parent = myArmature;
        // A value of 0 switches UpdateRootPosition into its fixing mode until the root settles.
        rootFixing = 0;
    }

    public void ManuallySetRootPos(Vector3 inPos)
    {
        // The Animator is advanced 0.2 s first so the pose is current before both transforms are
        // moved to inPos.
        myAnim.Update(0.2f);
        myTransform.position = inPos;
        ReturnParentPoint().position = inPos;
    }

    public void WipeRootChange()
    {
        lastRootVelocity = Vector3.zero;
        lastRootPos = myOwner.myTransform.position;
        myRoot.localPosition = Vector3.zero;
        myRoot.localRotation = defaultRootRotation;
        // A value of −1 means no root fix is pending.
        rootFixing = -1;
    }

    // we can only affect root when animator doesn't
    private int rootFixing = -1;
    /// <summary>
    /// Holds the scene time of the last snap, so the root is snapped at most once per distinct
    /// timeInSceneReal value.
    /// </summary>
    private float myFrame_LastCheckRoot = -1f;
    public void UpdateRootPosition()
    {
        // Velocity and position are recorded before the early return so FormatRootForUpdate always
        // has last frame's data.
        lastRootVelocity = myRoot.position - lastRootPos;
        lastRootPos = myRoot.position;
        if (rootFixing == -1) return;
        if (Game_Manager.timeInSceneReal != myFrame_LastCheckRoot)
		{
			// While the root sits more than 0.01 off its local origin, or faces away from the
			// owner, it is snapped back. Once it is aligned and layer 0 is not in a transition,
			// fixing stops.
			if (!PriteVan.CheckInRange(myRoot.localPosition, Vector3.zero, 0.01f) || !PriteVan.CheckInRange(myRoot.forward, myOwner.myTransform.forward, 0.01f))
			{
				myRoot.position = myOwner.myTransform.position;
				myRoot.localRotation = defaultRootRotation;
				myFrame_LastCheckRoot = Game_Manager.timeInSceneReal;
			}
			else if (!myAnim.IsInTransition(0))
			{
				rootFixing = -1;
			}
		}

    }

    public virtual void ClearPartVelocityTracking ()
    {}

    public virtual void ApplyRagdollVelocity(Vector3 inVelocity, bool inStandingShove = false, bool ignoreCurrentVelocity = false)
    {}

    public virtual void ApplyRagdollSpin(float inMagnitude, PartLogger inPart)
    {}
    
    public virtual void ApplyRagdollSpin(float inMagnitude)
    {}

    public void ApplyRagdollForce(Vector3 inForce, float inMagnitude, PartLogger inPart)
    {
        // Force is applied only when ragdolled with the Animator off. The vertical part is
        // doubled, so force (1,1,0) at magnitude 2 adds (2,4,0) to the part's velocity.
        if (myOwner.amRagdoll && !myAnim.enabled && inPart.myRigidbody)
        {
            inForce.y *= 2f;
            inPart.myRigidbody.velocity += inForce * inMagnitude;
            // Torque is added only while angular speed is below 4 rad/s, the square root of 16. At
            // magnitude 2 the bound is 150, divided by 10 for x and by 50 for y and z, so x gets
            // the widest spread.
            if (inPart.myRigidbody.angularVelocity.sqrMagnitude < 16)
            {
                int trqDist = Mathf.FloorToInt(inMagnitude * 75f);
                inPart.myRigidbody.AddRelativeTorque(PriteVan.randNum(-trqDist, trqDist)/10f, PriteVan.randNum(-trqDist, trqDist)/50f, PriteVan.randNum(-trqDist, trqDist)/50f, ForceMode.Impulse);
            }
        }
    }

	public virtual void SetCorePartMassByOwnerScale (float inScale)
	{}
	
	public virtual void RevertCorePartMassByOwnerScale (float inScale)
	{}
}

/// <summary>
/// A part logger whose owner is the nearest Automaton_Base above it, and whose hits are resolved
/// against that automaton.
/// </summary>
public class Auto_PartLogger : PartLogger
{
	[HideInInspector]
	public Automaton_Base myAutomaton;
    

    protected override void Init()
    {
        base.Init();
		// This runs after base.Init and before PostInit, so PostInit sees the automaton owner
		// already set.
		myAutomaton = GetComponentInParent<Automaton_Base>();
        myOwner = myAutomaton;
        myType_Auto = this;
        PostInit();
    }

    public override bool HitMe(HitData inHit)
    {
        // The hit goes to the whole automaton rather than to this part alone, and the result of
        // that call is returned.
        return Combat_CharacterHit.HitAutomaton(myAutomaton, inHit);
    }
}
