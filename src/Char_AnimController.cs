/*
 * Drives a humanoid character's bone rig on top of AnimController_Base. Each frame it feeds
 * animator parameters, turns the body toward a facing goal, aims the weapon pivots, and after
 * animation overrides arm, hand and finger bones with a two-bone arm solver. LateUpdateAnimation
 * sets the per-frame order: root position, part-velocity sampling, the standard look/body methods
 * and pivot aim when not ragdolled, weapon sweeps, then hand IK. Per-hand arrays use index 0 for
 * the right side and 1 for the left, and IK_Enable, RunIK and the rewind methods share that state.
 * The sampled part velocities are handed to rigidbodies when ApplyRagdollJoints switches the rig
 * to physics, and DisableRagdollJoints reverses the switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Char_AnimController : AnimController_Base
{
  // Stores the animation clips we're going to put into the animator
  [HideInInspector]
  public List<AnimationQueueTicket> myAnimationQueue = new List<AnimationQueueTicket>();
  [HideInInspector]
  public AutoQueueTicketRedeemer myQueueRedeemer;

  /// <summary>
  /// Root of the physics bone hierarchy. Ragdolling reparents it away from the character, and
  /// DisableRagdollJoints puts it back under myRoot. adjustAllPartLayers and PutMeToSleep search
  /// its children.
  /// </summary>
  public Transform myHips;

  public Transform myUpArm_R;
  public Transform myLowArm_R;
  public Transform myUpArm_L;
  public Transform myLowArm_L;
  public Transform myUpLeg_R;
  public Transform myLowLeg_R;
  public Transform myUpLeg_L;
  public Transform myLowLeg_L;

  /// <summary>
  /// Index 0 is the right hand or foot and index 1 the left, matching lastPosHandR/lastPosFootR and
  /// the right-side arm bones stored at index 0 in InitArmIKValues.
  /// </summary>
  public Transform[] myHands = new Transform[2];
  public Transform[] myFeet = new Transform[2];

  public Transform myFinger1_R;
  public Transform myFinger2_R;
  public Transform myThumb_R;

  public Transform myFinger1_L;
  public Transform myFinger2_L;
  public Transform myThumb_L;

  /// <summary>
  /// Per-hand attachment points. Their local position offsets grab targets in
  /// ReturnGrabPositionMod_World, and SetWeaponToHandPosAndRot parents held items under them.
  /// </summary>
  public Transform[] SnapWeapon = new Transform[2];
  /// <summary>
  /// SnapWeapon local rotations captured by StoreDefaultPivotPositions at init and written back by
  /// ResetSnapPositions.
  /// </summary>
  Quaternion[] grabRotBackup = new Quaternion[3];

  [HideInInspector]
  public Vector3 lastPosHead;
  [HideInInspector]
  public Vector3 lastPosFootL = Vector3.zero;

  [HideInInspector]
  public Vector3 lastPos_Hips;
  [HideInInspector]
  public Vector3 lastPosHandR;
  [HideInInspector]
  public Vector3 lastPosHandL;
  [HideInInspector]
  public Vector3 lastPosFootR;

  [HideInInspector]
  public Vector3 lastVelocity_Head;
  [HideInInspector]
  public Vector3 lastVelocity_Hips = Vector3.zero;
  [HideInInspector]
  public Vector3[] lastVelocity_Hand = new Vector3[] { Vector3.zero, Vector3.zero };
  [HideInInspector]
  public Vector3[] lastVelocity_Foot = new Vector3[] { Vector3.zero, Vector3.zero };

  /// <summary>
  /// World rotations that ApplyIK outputs per hand; RunIK blends the bones toward them.
  /// </summary>
  Quaternion[] aimGoal_Arm_Up = new Quaternion[2];
  Quaternion[] aimGoal_Arm_Low = new Quaternion[2];
  Quaternion[] aimGoal_Hand = new Quaternion[2];
  /// <summary>
  /// Local arm rotations recorded at the end of each RunIK; IK_Enable copies them as the start pose
  /// of the next blend.
  /// </summary>
  Quaternion[] prevAim_Arm_Up = new Quaternion[2];
  Quaternion[] prevAim_Arm_Low = new Quaternion[2];
  Quaternion[] prevAim_Hand = new Quaternion[2];
  /// <summary>
  /// Filled by InitArmIKValues so per-hand loops can index arm bones by hand.
  /// </summary>
  Transform[] myUpArms = new Transform[2];
  Transform[] myLowArms = new Transform[2];
  [HideInInspector]
  public List<CharacterJoint> CreatedJoints = new List<CharacterJoint>();
  [HideInInspector]
  public float[] grabSpeed = new float[2] { 10f, 10f };
  /// <summary>
  /// Rest targets for the hands while the combatant reports its hands as restrained.
  /// </summary>
  public Transform[] mySide = new Transform[2];

  [HideInInspector]
  public float leanBackAmount;

  public Transform myPivot1hR;
  public Transform myPivot1hL;
  public Transform myPivot2h;
  public Transform myPocketR;
  public Transform myPocketL;
  public Transform myPivotReloadR;
  public Transform myPivotReloadL;
  public Transform myMeleeR;
  public Transform myMeleeL;
  public Transform myMelee2H;
  public Transform myShield;
  public Transform myStableR;
  public Transform myCarried;
  public Transform myBack;
  public Transform myThrown;
  public Transform myBigThrown;

  [HideInInspector]
  public Transform[] RotateParts;
  [HideInInspector]
  public Transform[] MoveParts;

  public RaycastHit reticleLineHitTest;
  /// <summary>
  /// Blend from 0 to 1 sent to the animator as "meleeIdle"; ApplyAutoFacing also pulls it down
  /// while turning.
  /// </summary>
  protected float thisMeleeIdle;
  /// <summary>
  /// Weight of animator layer 1, eased each UpdateAnimation call.
  /// </summary>
  float layerWeight;
  Vector3 shootFrom;
  Item_Held targetWeapon;

  [HideInInspector]
  public HashSet<LivingRagdollAccelerator> allRagdollAccels = new HashSet<LivingRagdollAccelerator>();

  public List<Rigidbody> DeathParts = new List<Rigidbody>();

  /// <summary>
  /// Component that adds small random sway to a head and a chest transform after animation each
  /// frame. AddHeadShake keeps at most one per GameObject by reusing an existing instance.
  /// </summary>
  public class HeadShake : MonoBehaviour
  {
    public Target_Object myDude;
    public Transform myHead;
    public Transform myChest;
    float amount;

    Vector3 thisRand;
    Vector3 targetRand;

    public static void AddHeadShake(Char_Data inDude, GameObject inObject, Transform inHead, Transform inChest)
    {
      AddHeadShake(null, inObject, inHead, inChest, inDude.myLevel / inDude.myScale);
    }
    public static void AddHeadShake(StatCard_Character inCard, GameObject inObject, Transform inHead, Transform inChest)
    {
      AddHeadShake(null, inObject, inHead, inChest, Mathf.MoveTowards((float)inCard.Level, 15f, .5f) / inCard.Scale);
    }
    public static void AddHeadShake(Target_Object attachedDude, Transform inHead, Transform inChest)
    {
      AddHeadShake(attachedDude, attachedDude.gameObject, inHead, inChest, Mathf.MoveTowards((float)attachedDude.MyLevel, 15f, .5f) / attachedDude.MyScale);
    }
    public static void AddHeadShake(Target_Object attachedDude, GameObject inObject, Transform inHead, Transform inChest, float inAmount)
    {
      // An existing HeadShake on the object is updated in place, so repeated calls change the
      // settings instead of stacking sway.
      HeadShake newShake = inObject.GetComponent<HeadShake>();

      if (!newShake)
        newShake = inObject.AddComponent<HeadShake>();

      newShake.myHead = inHead;
      newShake.myChest = inChest;

      newShake.amount = inAmount;
      newShake.myDude = attachedDude;
    }

    public static void RemoveHeadShake(Target_Object attachedDude)
    {
      Destroy(attachedDude.GetComponent<HeadShake>());
    }

    void LateUpdate()
    {
      // No sway while paused, or while a linked Target_Object is dead, off camera or in another
      // room. The Char_Data and StatCard overloads link none, so only the pause stops theirs.
      if ((myDude && (myDude.myState == StateList.Dead || myDude.myRoom != Cam_Main.currentRoom || !myDude.seenByCamera)) || Game_Manager.ReturnPaused())
        return;

      // A new target is picked when the current one is reached, or with a 10% chance per scaled
      // step. Subtracting half the old target biases the new direction away from it, and the
      // result always has length 2.
      if (targetRand == thisRand || PriteVan.RandomChance(.1f * Game_Manager.timeScaled))
        targetRand = (PriteVan.randVect(1) - targetRand * .5f).normalized * 2f;

      // Moves at most 3 units per scaled step. Targets have length 2, so two targets are at most 4
      // apart and the offset reaches a new target within two steps at timeScaled 1.
      thisRand = Vector3.MoveTowards(thisRand, targetRand, 3f * Game_Manager.timeScaled);

      if (thisRand == Vector3.zero)
        return;

      // Rotate adds to the pose already set this frame. The head gets a fortieth and the chest a
      // thirtieth of the offset times amount: an offset of length 2 with amount 5 turns the head
      // by a vector of length 0.25 and the chest by about 0.33.
      myHead.Rotate(thisRand / 40f * amount);
      myChest.Rotate(thisRand / 30f * amount);
    }
  }

  /// <summary>
  /// grabSpeed resets to this value, and ReturnGrabSpeedToDefault eases back to it.
  /// </summary>
  public static float defaultHandIKSpeed = 2f;
  /// <summary>
  /// Multiplies every grabProgress increment. At grabSpeed 2 and time scale 1, progress rises 0.15
  /// per call, so a grab passes 1 on the 7th call.
  /// </summary>
  static readonly float universalHandSpeedMod = .075f;

  public override void AddAnimationtoQueue(AnimationClip inClip, Catalog_Animations.OverrideStates inState)
  {
    myAnimationQueue.Add(new AnimationQueueTicket(inClip, inState));
  }

  public bool AmRagdollJoints()
  {
    return CreatedJoints.Count > 0;
  }

  public override void InitAnimController(Combatant_Base inChar)
  {
    if (haveInit)
      return;

    base.InitAnimController(inChar);

    allRagdollAccels = allRagdollAccels ?? new HashSet<LivingRagdollAccelerator>();

    Anim_CharacterPacks.SetAnimations_Startup(myCombatant);

    // StoreDefaultPivotPositions records the pivots' current local positions and snap rotations as
    // the defaults the Reset methods restore.
    ResetIKValues();
    InitArmIKValues();
    StoreDefaultPivotPositions();

    hitableParts = new Transform[] { myHips, myAbdomen, myChest, myHead };

    myFacingGoal = aimDir = myTransform.forward;

    // The order of these arrays is relied on by index elsewhere. CoreParts: 0 hips, 1 head, 2
    // chest, 3 abdomen. DigitParts: left hand, right hand, left foot, right foot. InvisParts:
    // right upper leg, right lower leg, left upper leg, left lower leg, right upper arm, right
    // lower arm, left upper arm, left lower arm.
    CoreParts = new Rigidbody[] { myHips.GetComponent<Rigidbody>(), myHead.GetComponent<Rigidbody>(), myChest.GetComponent<Rigidbody>(), myAbdomen.GetComponent<Rigidbody>() };
    DigitParts = new Rigidbody[] { myHands[1].GetComponent<Rigidbody>(), myHands[0].GetComponent<Rigidbody>(), myFeet[1].GetComponent<Rigidbody>(), myFeet[0].GetComponent<Rigidbody>() };
    InvisParts = new Rigidbody[] { myUpLeg_R.GetComponent<Rigidbody>(), myLowLeg_R.GetComponent<Rigidbody>(), myUpLeg_L.GetComponent<Rigidbody>(), myLowLeg_L.GetComponent<Rigidbody>(), myUpArm_R.GetComponent<Rigidbody>(), myLowArm_R.GetComponent<Rigidbody>(), myUpArm_L.GetComponent<Rigidbody>(), myLowArm_L.GetComponent<Rigidbody>() };

    RotateParts = new Transform[] { myHead, myChest, myAbdomen, myHips };
    MoveParts = new Transform[] { myHands[1], myHands[0], myFeet[1], myFeet[0] };

    SetLayerAnimation("Base");

    // Masses scale with the square of the owner's scale, so scale 2 multiplies them by 4;
    // RevertCorePartMassByOwnerScale divides by the same factor.
    SetCorePartMassByOwnerScale(inChar.MyScale * inChar.MyScale);
  }
  public void InitArmIKValues()
  {
    myUpArms[0] = myUpArm_R;
    myUpArms[1] = myUpArm_L;
    myLowArms[0] = myLowArm_R;
    myLowArms[1] = myLowArm_L;

    for (int i = 0; i < 2; i++)
    {
      aimGoal_Arm_Up[i] = prevAim_Arm_Up[i] = myUpArms[i].localRotation;
      aimGoal_Arm_Low[i] = prevAim_Arm_Low[i] = myLowArms[i].localRotation;
      aimGoal_Hand[i] = prevAim_Hand[i] = myHands[i].localRotation;
    }

    lastVelocity_Head = lastVelocity_Hips = Vector3.zero;
    lastPosHead = lastPos_Hips = lastPosHandR = lastPosHandL = lastPosFootR = lastPosFootL = Vector3.zero;
  }

  public override void DestroyPointRenderers()
  {
    Effects_ObjectVisuals.DestroyRenderers(new Transform[] { myPivot1hL, myPivot1hR, myPivot2h, myPocketL, myPocketR, myPivotReloadR, myPivotReloadL, myMeleeR, myMeleeL, myMelee2H, myShield, myStableR,
      mySide[0], mySide[1], myBack, myCarried, myThrown, myBigThrown });
  }

  /// <summary>
  /// Per-hand grip category, rebuilt on every UpdateFingerIK call. Beyond the values listed there,
  /// 2 means the left hand holds the main item's off-hand grip point under snap grip.
  /// </summary>
  int[] heldWeaponCat = new int[] { -1, -1 };
  public override void UpdateAnimation(float inTimeScaletoUse)
  {
    // Skipped until the animator is initialized, and for characters that are neither menu dummies
    // nor seen by the camera.
    if (!myAnim.isInitialized || (!myCombatant.amMenuDummy && !myCombatant.seenByCamera))
      return;

    base.UpdateAnimation(inTimeScaletoUse);

    // Eases toward 1 in combat idle with no spin, otherwise toward 0, by 0.075 per scaled frame
    // divided by scale. A full swing takes about 14 steps at scale 1 and 27 at scale 2.
    thisMeleeIdle = Mathf.MoveTowards(thisMeleeIdle, myCombatant.amCombatIdle && moveSpin == 0f ? 1 : 0, Game_Manager.timeScaled * .075f / myOwner.MyScale);
    myAnim.SetFloat("meleeIdle", thisMeleeIdle);

    myAnim.SetBool("Am_Blocking", myCombatant.amBlocking_Active);

    // In Base, Cover, Emote or a vehicle, layer 1 moves 0.3 per call toward 1 (Base or Emote) or
    // 0.3 (other states) when either Anim_EventHandler check fails, and otherwise falls by 0.2 per
    // call. Every other state also fades it out by 0.2 per call.
    if (myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Cover || myCombatant.myState == StateList.Emote ||
      myCombatant.currentVehicle)
    {
      if (!Anim_EventHandler.IsStatePlaying(myCombatant, Anim_EventHandler.ModStates.None) || !Anim_EventHandler.NotInTransition(myCombatant, 1))
      {
        layerWeight = Mathf.MoveTowards(layerWeight, myCombatant.myState == StateList.Base || myCombatant.myState == StateList.Emote ? 1 : .3f, .3f);
      }
      else
      {
        layerWeight = Mathf.MoveTowards(layerWeight, 0f, .2f);
      }
    }
    else
    {
      layerWeight = Mathf.MoveTowards(layerWeight, 0f, .2f);
    }

    SetLayerWeight(1, layerWeight);
  }
  public override void SetLayerWeight(int inLayer, float inWeight)
  {
    myAnim.SetLayerWeight(inLayer, inWeight);
  }
  public override void UpdateAnimController_BeforeAnimation()
  {
  }
  public override void LateUpdateAnimation(float inTimeScaletoUse)
  {
    UpdateRootPosition();
    // Sampled before this frame's look, pivot and hand overrides, so velocities use bone positions
    // as animation or physics left them.
    UpdatePartVelocities(inTimeScaletoUse);

    if (!myOwner.amRagdoll)
    {
      if (myCombatant.amMenuDummy || myCombatant.seenByCamera)
      {
        if (!myOwner.amRagdoll)
          LateUpdateStandardMethods(inTimeScaletoUse);
      }

      // Runs for unseen characters too, so weapon pivots keep aiming while off camera.
      UpdatePivotAim(inTimeScaletoUse);
    }

    // Runs even while ragdolled.
    WeaponSweepTracker.RunSweeps(myOwner);

    UpdateHandIK(inTimeScaletoUse);
  }
  public void UpdatePartVelocities(float inTimeScale)
  {
    // Returns before the last positions are updated, so they stay as they were when the pause
    // began.
    if (Game_Manager.ReturnPaused())
      return;

    // Displacement is divided by a third of the time scale. At time scale 1, a move of 0.1 gives a
    // velocity of 0.3.
    inTimeScale /= 3f;

    lastVelocity_Head = (myHead.position - lastPosHead) / inTimeScale;
    lastVelocity_Hips = (myHips.position - lastPos_Hips) / inTimeScale;
    lastVelocity_Hand[0] = (myHands[0].position - lastPosHandR) / inTimeScale;
    lastVelocity_Hand[1] = (myHands[1].position - lastPosHandL) / inTimeScale;

    lastVelocity_Foot[0] = (myFeet[0].position - lastPosFootR) / inTimeScale;
    lastVelocity_Foot[1] = (myFeet[1].position - lastPosFootL) / inTimeScale;

    lastPosHead = myHead.position;
    lastPos_Hips = myHips.position;
    lastPosHandR = myHands[0].position;
    lastPosHandL = myHands[1].position;

    lastPosFootR = myFeet[0].position;
    lastPosFootL = myFeet[1].position;
  }

  public override void UpdateAutoFacing()
  {
    // aimDir takes the previous forward's y, keeping facing goals level with the current facing.
    aimDir = aimTarget - myTransform.position;
    aimDir.y = prevForward.y;
    aimDir.Normalize();

    // Checks run in priority order: locked path in Base faces the next waypoint, sprinting faces
    // the movement direction, then the Base rules, then Charging.
    if (myCombatant.pathLock == Pathfind_Main.PathLock.Locked && myCombatant.myWaypoints.Count > 0 && myCombatant.myState == StateList.Base)
      SetFacingGoal(myCombatant.myWaypoints[0].myPoint - myTransform.position);

    else if (myCombatant.amSprinting)
      SetFacingGoal(myCombatant.calculatedDirection);

    else if (myCombatant.myState == StateList.Base && !myCombatant.amMenuDummy)
    {
      if (myCombatant.am_Robotic)
      {
        if (myOwner.calculatedDirection != Vector3.zero)
          SetFacingGoal(myOwner.calculatedDirection);
      }
      else
      {
        // When moving faster than 1, the goal switches to the aim direction if aim is closer to
        // the velocity than the current goal is.
        if (moveSpeed > 1f && Vector3.Angle(myCombatant.calculatedVelocity, aimDir) < Vector3.Angle(myCombatant.calculatedVelocity, myFacingGoal))
          SetFacingGoal(aimDir);
        else if (returnCharCanSpin() && Vector3.Angle(prevForward, aimDir) > 80f / myOwner.MyScale)
          SetFacingGoal(aimDir);
      }
    }
    else if (myCombatant.myState == StateList.Charging)
    {
      SetFacingGoal(aimDir);
      // Set after the goal so the slower charge turn rate also rescales acceleration through the
      // override below.
      SetFacingSpeed(.15f);
    }
  }
  public override void SetFacingSpeed(float inSpeed)
  {
    base.SetFacingSpeed(inSpeed);

    // Turret aim speed over scale squared blends the base speed down. Aim speed 1 at scale 1 keeps
    // it, aim speed 0 gives a quarter, and aim speed 1 at scale 2 gives 0.25 + 0.75/4 = 0.4375
    // times.
    myFacingSpeed *= .25f + .75f * myCombatant.myTurretAimSpeed / (myCombatant.MyScale * myCombatant.MyScale);
    // Acceleration and deceleration become half the data values times the ratio of facing speed to
    // the default, so slower turners also speed up and slow down more gently.
    myCombatant.speedAccel = myCombatant.myData.mySpeedAccel * .5f * (myFacingSpeed / FacingSpeedDefault);
    myCombatant.speedDeAccel = myCombatant.myData.mySpeedDeAccel * .5f * (myFacingSpeed / FacingSpeedDefault);
  }

  public override void ApplyAutoFacing(float inTimeScaletoUse)
  {
    prevForward = myTransform.forward;

    // A character in a repository with a fully frozen rigidbody is rotated directly on its
    // transform at double speed, toward the full 3D goal. Everyone else turns through the
    // rigidbody around the vertical axis.
    if (myCombatant.currentRepository && myCombatant.myRigidbody.constraints == RigidbodyConstraints.FreezeAll)
    {
      Quaternion dirToRot = Quaternion.LookRotation(myFacingGoal, myUp);
      myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, dirToRot, myFacingSpeed * 2f * inTimeScaletoUse);
    }
    else
    {
      // The goal's y is replaced by the previous forward's y before normalizing. If that gives a
      // zero vector, the current forward is kept, so LookRotation never gets a zero direction.
      myFacingGoal = new Vector3(myFacingGoal.x, prevForward.y, myFacingGoal.z).normalized;
      if (myFacingGoal == Vector3.zero)
        myFacingGoal = prevForward; 

      Quaternion dirToRot = Quaternion.LookRotation(Vector3.right * myFacingGoal.x + Vector3.forward * myFacingGoal.z, myUp);
      myCombatant.myRigidbody.MoveRotation(Quaternion.RotateTowards(myTransform.rotation, dirToRot, myFacingSpeed * myCombatant.chargeFacingBonus * inTimeScaletoUse));
    }

    if (prevForward == myFacingGoal)
      moveSpin = Mathf.MoveTowards(moveSpin, 0f, .2f * Game_Manager.timeScaled);
    else
    {
      // Target spin is the angle gap as a fraction of 90 degrees (capped at 1) times facing speed
      // and scale. A 45-degree gap at facing speed 10 and scale 1 targets 5, approached by 0.2 per
      // scaled frame.
      moveSpin = Mathf.MoveTowards(moveSpin, Mathf.Clamp01(Vector3.Angle(prevForward, myFacingGoal) / 90f) * myFacingSpeed * myOwner.MyScale, .2f * Game_Manager.timeScaled);
      thisMeleeIdle = Mathf.Lerp(thisMeleeIdle, 0f, .1f * inTimeScaletoUse);
    }

    // The cross product's y sign gives the turn side: a goal to the left of the current forward
    // makes moveSpin negative.
    myAnim.SetFloat("moveSpin", moveSpin * (moveSpin != 0f && Vector3.Cross(prevForward, myFacingGoal).y < 0f ? -1f : 1f));
  }

  public override void UpdateFingerIK(float inTimeScaletoUse)
  {
    heldWeaponCat[0] = -1; //-1 none, 0 melee, 1 ranged
    heldWeaponCat[1] = -1;

    // Item 0 with ShowInOffHand puts its category on the left hand instead of the right. An item
    // in hand 1 then overrides the left category.
    if (myCombatant.AmHoldItem(0))
    {
      if (myCombatant.ReturnHeld_Item(0).myData.myWeaponTraits.Contains(WeaponTraits.ShowInOffHand))
        heldWeaponCat[1] = myCombatant.ReturnHeld_Item(0).ReturnAmMeleeOrThrown() ? 0 : 1;
      else
        heldWeaponCat[0] = myCombatant.ReturnHeld_Item(0).ReturnAmMeleeOrThrown() ? 0 : 1;

      if (grabTarget[1] == myCombatant.ReturnHeld_Item(0).Return_GripPoint_OffHand() && snapGrip[1])
        heldWeaponCat[1] = 2;
    }
    if (myCombatant.AmHoldItem(1))
    {
      heldWeaponCat[1] = myCombatant.ReturnHeld_Item(1).ReturnAmMeleeOrThrown() ? 0 : 1;
    }

    if (heldWeaponCat[0] == 0)
    {
      // Each pose starts from a reset world rotation and then applies fixed Euler turns. The left
      // poses mirror the right by negating the x turns and the thumb's z.
      myFinger1_R.rotation = myFinger2_R.rotation = myThumb_R.rotation = new Quaternion(0f, 0f, 0f, 0f);
      myFinger1_R.Rotate(new Vector3(-1.35f, 296.5f, 353.1f));
      myFinger2_R.Rotate(new Vector3(25f, -58.8f, 358f));
      myThumb_R.Rotate(new Vector3(0f, 268f, 27f));
    }
    else if (heldWeaponCat[0] == 1)
    {
      myFinger1_R.rotation = myFinger2_R.rotation = myThumb_R.rotation = new Quaternion(0f, 0f, 0f, 0f);
      // The trigger finger's y turn is -80 + (0.3t)^2.6, capped at 0, where t is the scaled time
      // since the last attack. It starts at -80 right after firing and reaches 0 at about t = 18.
      myFinger1_R.Rotate(new Vector3(20f, Mathf.Min(0f, -80f + Mathf.Pow(PriteVan.ScaledTimeSinceFrame(myCombatant.myFrames_LastAttack[0]) * .3f, 2.6f)), 0f));
      myFinger2_R.Rotate(new Vector3(45f, -58.8f, 358f));
      myThumb_R.Rotate(new Vector3(0f, 268f, 27f));
    }

    if (heldWeaponCat[1] == 0)
    {
      myFinger1_L.rotation = myFinger2_L.rotation = myThumb_L.rotation = new Quaternion(0f, 0f, 0f, 0f);
      myFinger1_L.Rotate(new Vector3(1.35f, 296.5f, 353.1f));
      myFinger2_L.Rotate(new Vector3(-25f, -58.8f, 358f));
      myThumb_L.Rotate(new Vector3(0f, 268f, -27f));
      return;
    }
    else if (heldWeaponCat[1] == 1)
    {
      myFinger1_L.rotation = myFinger2_L.rotation = myThumb_L.rotation = new Quaternion(0f, 0f, 0f, 0f);
      myFinger1_L.Rotate(new Vector3(-20f, Mathf.Min(0f, -80f + Mathf.Pow(PriteVan.ScaledTimeSinceFrame(myCombatant.myFrames_LastAttack[1]) * .3f, 2.6f)), 0f));
      myFinger2_L.Rotate(new Vector3(-45f, -58.8f, 358f));
      myThumb_L.Rotate(new Vector3(0f, 268f, -27f));
      return;
    }
    else if (heldWeaponCat[1] == 2)
    {
      myFinger1_L.rotation = myFinger2_L.rotation = myThumb_L.rotation = new Quaternion(0f, 0f, 0f, 0f);
      myFinger1_L.Rotate(new Vector3(1.35f, 296.5f, 353.1f));
      myFinger2_L.Rotate(new Vector3(-20f, -58.8f, 358f));
      myThumb_L.Rotate(new Vector3(5.6f, 1.1f, 94f));
    }
  }

  public override void UpdateHeadChestAimSpeed()
  {
    // Menu dummies turn head and chest at 100, other non-Base states that are not an active dodge,
    // Cover or Emote at 20, and the rest at 12.
    if (myCombatant.amMenuDummy)
      headChestAimSpeed = 100f;
    else if (myOwner.myState != StateList.Base && !myOwner.InActiveDodge(true) && myOwner.myState != StateList.Cover && myOwner.myState != StateList.Emote)
      headChestAimSpeed = 20f;
    else
      headChestAimSpeed = 12f;
  }
  public override float ReturnBodyMaxRotate()
  {
    // Body rotation is limited to 0.1 in Cover, Emote or a vehicle. Otherwise it is 0.6 once the
    // melee idle blend is above zero and 0.4 below.
    return myOwner.myState != StateList.Cover && myOwner.myState != StateList.Emote && !myCombatant.currentVehicle ? thisMeleeIdle <= 0f ? .4f : .6f : .1f;
  }

  public override void UpdateLookIK(float inTimeScaletoUse)
  {
    // Dead characters skip look IK unless a cutscene is running.
    if (myOwner.AmDead() && !myCombatant.myCutscene)
      return;

    base.UpdateLookIK(inTimeScaletoUse);
  }

  public override void UpdateBodyIK_RecoilLean(Vector3 inAimDirection)
  {
    // Nothing leans unless lean-back plus recoil is positive.
    if (leanBackAmount + myOwner.MyRecoil <= 0f)
      return;

    // Lean is a strike term that decays to 0 six units after the last strike, scaled up by recoil
    // (capped at 10), plus 3 or 10 while aiming, plus leanBackAmount. Two units after a strike, at
    // scale 1 with recoil 5 and aiming out of combat idle, this gives 4 × 2 + 10 = 18.
    float u = Mathf.Max(6f - PriteVan.ScaledTimeSinceFrame(myCombatant.myFrame_LastStrikeOrWasStruck), 0f) / myOwner.MyScale * (1f + Mathf.Clamp(myOwner.MyRecoil, 0f, 10f) * .2f) +
      (!myOwner.amAiming ? 0f : myCombatant.amCombatIdle ? 3f : 10f) + leanBackAmount;

    if (u > 0f)
    {
      // The horizontal axis perpendicular to the aim, scaled by the lean, is used as Euler angles
      // and pre-multiplied onto the abdomen and chest targets.
      Vector3 direction = Vector3.Cross(inAimDirection, Vector3.up).normalized * u;
      toRot_Abdomen = Quaternion.Euler(direction) * toRot_Abdomen;
      toRot_Chest = Quaternion.Euler(direction) * toRot_Chest;
    }
  }

  public void IK_Enable(int hand, Transform inTarget)
  {
    enabledIK[hand] = true;
    grabTarget[hand] = inTarget;

    // For an unseen character, an item grab reports hand contact at once instead of waiting for
    // the blend to finish. The blend still restarts from 0 below.
    if (!myOwner.seenByCamera && !snapGrip[hand])
    {
      grabProgress[hand] = 1f;

      if (myCombatant.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Item)
        myCombatant.myType_Character.HandContact(hand);
    }

    grabProgress[hand] = 0;

    // Resets the return delay of both hands. Callers that want a different delay for one hand,
    // such as RewindIKArm, must set it after this call.
    grabSpeed_ReturnDelay[0] = grabSpeed_ReturnDelay[1] = 1f;

    // The start pose is local; RunIK multiplies it by the parent's current rotation, so the start
    // follows the moving body.
    IK_Start_Upper[hand] = prevAim_Arm_Up[hand];
    IK_Start_Lower[hand] = prevAim_Arm_Low[hand];
    IK_Start_Hand[hand] = prevAim_Hand[hand];
  }
  public void IK_Disable()
  {
    IK_Disable(0);
    IK_Disable(1);
  }

  public void IK_Disable(int hand)
  {
    enabledIK[hand] = false;
  }

  public bool AmGrabbingInIK(int hand)
  {
    return enabledIK[hand] && !snapGrip[hand];
  }

  public void Set_SnapGrip(bool inOn)
  {
    Set_SnapGrip(0, inOn);
    Set_SnapGrip(1, inOn);
  }
  public void Set_SnapGrip(int hand, bool inOn)
  {
    snapGrip[hand] = inOn;
  }
  public void ClearSnapTarget(int hand)
  {
    grabTarget[hand] = null;
  }

  [HideInInspector]
  public Transform[] grabTarget = new Transform[2];
  /// <summary>
  /// Last solved world position of each hand's grab target.
  /// </summary>
  [HideInInspector]
  public Vector3[] grabTargetPos = new Vector3[2];
  [HideInInspector]
  public Vector3[] grabForward = new Vector3[2];
  [HideInInspector]
  public bool[] enabledIK = new bool[2];
  float[] grabProgress = new float[2];
  Quaternion[] IK_Start_Upper = new Quaternion[2];
  Quaternion[] IK_Start_Lower = new Quaternion[2];
  Quaternion[] IK_Start_Hand = new Quaternion[2];
  [HideInInspector]
  public bool[] snapGrip = new bool[2];
  Color[] debugArmDraw = new Color[2];
  /// <summary>
  /// Scales how fast grabSpeed eases back to default; while it is zero or negative, grabSpeed does
  /// not move.
  /// </summary>
  float[] grabSpeed_ReturnDelay = new float[2];

  bool UpdateHandIKPosition()
  {
    return myCombatant.amMenuDummy || myCombatant.seenByCamera;
  }

  public void UpdateHandIK(float inTimeScaletoUse)
  {
    if (myCombatant.ReturnHandsUnrestrained())
    {
      RunIK(0, inTimeScaletoUse);
      RunIK(1, inTimeScaletoUse);
    }
    else if (UpdateHandIKPosition())
    {
      for (int i = 0; i < 2; i++)
      {
        ApplyIK(this, myUpArms[i], myLowArms[i], myHands[i], ReturnGrabPositionMod_World(i, mySide[i]), mySide[i].up, -myChest.up + PriteVan.Return01asPos1Neg1(i) * myChest.right, mySide[i].forward, i,
          out aimGoal_Arm_Up[i], out aimGoal_Arm_Low[i], out aimGoal_Hand[i]);

        myUpArms[i].rotation = aimGoal_Arm_Up[i];
        myLowArms[i].rotation = aimGoal_Arm_Low[i];
        myHands[i].rotation = aimGoal_Hand[i];
      }
    }
  }

  void RunIK(int hand, float inTimeScale)
  {
    if (enabledIK[hand])
    {
      if (grabTarget[hand] != null)
      {
        // With a target, the solve is repeated every visible frame, because the target can move.
        if (UpdateHandIKPosition())
        {
          grabTargetPos[hand] = ReturnGrabPositionMod_World(hand, grabTarget[hand]);

          ApplyIK(this, myUpArms[hand], myLowArms[hand], myHands[hand], grabTargetPos[hand], grabTarget[hand].up,
            -myChest.up + PriteVan.Return01asPos1Neg1(hand) * myChest.right, grabTarget[hand].forward, hand, out aimGoal_Arm_Up[hand], out aimGoal_Arm_Low[hand], out aimGoal_Hand[hand]);
        }
      }
      else
      {
        // Without a target, the goal is the pose animation produced this frame, so the blend
        // carries the arm back from the start pose to animation.
        aimGoal_Arm_Up[hand] = myUpArms[hand].rotation;
        aimGoal_Arm_Low[hand] = myLowArms[hand].rotation;
        aimGoal_Hand[hand] = myHands[hand].rotation;

        ReturnGrabSpeedToDefault(hand, inTimeScale);
      }

      if (!snapGrip[hand])
      {
        // Slerp clamps its factor to 0 to 1, so progress above 1 holds the goal and negative
        // progress after RewindIKArm holds the start pose.
        grabProgress[hand] += inTimeScale * grabSpeed[hand] * universalHandSpeedMod;

        myUpArms[hand].rotation = Quaternion.Slerp(myUpArms[hand].parent.rotation * IK_Start_Upper[hand], aimGoal_Arm_Up[hand], grabProgress[hand]);
        myLowArms[hand].rotation = Quaternion.Slerp(myLowArms[hand].parent.rotation * IK_Start_Lower[hand], aimGoal_Arm_Low[hand], grabProgress[hand]);
        myHands[hand].rotation = Quaternion.Slerp(myHands[hand].parent.rotation * IK_Start_Hand[hand], aimGoal_Hand[hand], grabProgress[hand]);

        // Once progress passes 1, a target-less hand switches IK off, while a hand with a target
        // calls HandContact on every call from then on.
        if (grabProgress[hand] > 1f)
        {
          if (grabTarget[hand] == null)
            IK_Disable(hand);
          else
            myCombatant.myType_Character.HandContact(hand); ;
        }
      }
      else
      {
        // Snap grip skips the blend and places the bones on the goal immediately.
        myUpArms[hand].rotation = aimGoal_Arm_Up[hand];
        myLowArms[hand].rotation = aimGoal_Arm_Low[hand];
        myHands[hand].rotation = aimGoal_Hand[hand];
      }

      debugArmDraw[hand] = Color.green;
    }
    else
      debugArmDraw[hand] = Color.cyan / 1.25f;

    // Recorded for every hand, IK or not, so the next IK_Enable starts from the pose shown this
    // frame.
    prevAim_Arm_Up[hand] = myUpArms[hand].localRotation;
    prevAim_Arm_Low[hand] = myLowArms[hand].localRotation;
    prevAim_Hand[hand] = myHands[hand].localRotation;

    Debug.DrawRay(myUpArms[hand].position, myLowArms[hand].position - myUpArms[hand].position, debugArmDraw[hand]);
    Debug.DrawRay(myLowArms[hand].position, myHands[hand].position - myLowArms[hand].position, debugArmDraw[hand]);
    Debug.DrawRay(myHands[hand].position, -myHands[hand].right * .2f, debugArmDraw[hand] * 1.25f);
  }

  public void RewindIKArm(int inHand, float inBounceMult)
  {
    prevAim_Arm_Up[inHand] = myUpArms[inHand].localRotation;
    prevAim_Arm_Low[inHand] = myLowArms[inHand].localRotation;
    prevAim_Hand[inHand] = myHands[inHand].localRotation;

    IK_Enable(inHand, null);
    grabSpeed[inHand] = inBounceMult * -1.3f;
    grabSpeed_ReturnDelay[inHand] = -.1f * inBounceMult;
  }

  public void UndoRewindIKArm(int inHand)
  {
    IK_Disable(inHand);
    Set_SnapGrip(inHand, false);
    grabSpeed[inHand] = defaultHandIKSpeed;
    grabSpeed_ReturnDelay[inHand] = 1f;
  }

  public void ReturnGrabSpeedToDefault(int inHand, float inTimeScale)
  {
    // Speed moves toward default by twice the delay times the time scale: at delay 1 and time
    // scale 1, that is 2 per call. The delay itself climbs toward 1 by 0.05 per scaled step.
    grabSpeed[inHand] = Mathf.MoveTowards(grabSpeed[inHand], defaultHandIKSpeed, Mathf.Max(0f, grabSpeed_ReturnDelay[inHand]) * inTimeScale * 2f);
    grabSpeed_ReturnDelay[inHand] = Mathf.MoveTowards(grabSpeed_ReturnDelay[inHand], 1f, .05f * inTimeScale);
  }

  public override void ResetIKValues()
  {
    grabSpeed[0] = grabSpeed[1] = defaultHandIKSpeed;
    grabSpeed_ReturnDelay[0] = grabSpeed_ReturnDelay[1] = 1f;
    Set_SnapGrip(false);
    IK_Disable();
  }

  /// <summary>
  /// Default local positions of the 1h right, 1h left and 2h pivots, restored by
  /// ResetPivotPositions.
  /// </summary>
  Vector3[] pivotAimBackup = new Vector3[3];
  public override void UpdatePivotAim(float inTimeScaleToUse)
  {
    // The turret correction adjusts the target, whose height is then taken from the final aim
    // point.
    aimTarget = Target_Main.CorrectAimForTurret(myCombatant, myCombatant.aim_Final, aimTarget, inTimeScaleToUse);
    aimTarget.y = myCombatant.aim_Final.y;

    // Pivots aim at the target only in Base (when not sprinting, or when sprint-shooting is
    // allowed) and in Dodge. Otherwise all three face straight along the body.
    if ((myCombatant.myState == StateList.Base && (!myCombatant.amSprinting || myCombatant.myType_Character.can_SprintAndShoot)) || myCombatant.myState == StateList.Dodge)
      ApplyFinalPivotPositions();
    else
      myPivot1hR.forward = myPivot2h.forward = myPivot1hL.forward = myTransform.forward;
  }

  void StoreDefaultPivotPositions()
  {
    pivotAimBackup[0] = myPivot1hR.localPosition;
    pivotAimBackup[1] = myPivot1hL.localPosition;
    pivotAimBackup[2] = myPivot2h.localPosition;

    grabRotBackup[0] = SnapWeapon[0].localRotation;
    grabRotBackup[1] = SnapWeapon[1].localRotation;
  }
  public void ApplyFinalPivotPositions()
  {
    if (myCombatant.ReturnUsedWeapon(0).AmRanged && myCombatant.ReturnUsedWeapon(0).Return_Shoot())
    {
      // targetWeapon and shootFrom are scratch fields overwritten for each hand.
      targetWeapon = myCombatant.ReturnUsedWeapon(0).LinkedHeld;
      shootFrom = targetWeapon.myStats.Return_Shoot().position;

      Quaternion dirToRot = Quaternion.LookRotation(targetWeapon.ReturnShootDir(aimTarget, shootFrom), -myPivot1hR.parent.right);
      dirToRot = Quaternion.Euler(myCombatant.myRecoilOffset[0]) * dirToRot;
      myPivot1hR.rotation = dirToRot;

      dirToRot = Quaternion.LookRotation(targetWeapon.ReturnShootDir(aimTarget, shootFrom), -myPivot2h.parent.right);
      dirToRot = Quaternion.Euler(myCombatant.myRecoilOffset[0]) * dirToRot;
      myPivot2h.rotation = dirToRot;

      if (myCombatant.check_NoobAim)
        myPivot1hR.Rotate(Vector3.forward, myCombatant.val_NoobAim);
    }
    if (myCombatant.ReturnUsedWeapon(1).AmRanged && myCombatant.ReturnUsedWeapon(1).Return_Shoot())
    {
      targetWeapon = myCombatant.ReturnUsedWeapon(1).LinkedHeld;
      shootFrom = targetWeapon.myStats.Return_Shoot().position;

      Quaternion dirToRot = Quaternion.LookRotation(targetWeapon.ReturnShootDir(aimTarget, shootFrom), -myPivot1hL.parent.right);
      dirToRot = Quaternion.Euler(myCombatant.myRecoilOffset[1]) * dirToRot;
      myPivot1hL.rotation = dirToRot;

      if (myCombatant.check_NoobAim)
        myPivot1hL.Rotate(Vector3.forward, -myCombatant.val_NoobAim);
    }
  }
  public void ResetPivotPositions()
  {
    myPivot1hR.localPosition = pivotAimBackup[0];
    myPivot1hL.localPosition = pivotAimBackup[1];
    myPivot2h.localPosition = pivotAimBackup[2];
  }
  public void ResetSnapPositions()
  {
    SnapWeapon[0].localRotation = grabRotBackup[0];
    SnapWeapon[1].localRotation = grabRotBackup[1];
  }

  public static void ApplyIK(Char_AnimController inChar, Transform inArmUpper, Transform inArmLower, Transform inHandTransform, Vector3 inTarget, Vector3 inUp, Vector3 inElbowDir, Vector3 inHandFacing, int inHand,
    out Quaternion rotUpper, out Quaternion rotLower, out Quaternion rotHand)
  {
    float upperLength = Vector3.Distance(inArmUpper.position, inArmLower.position);
    float lowerLength = Vector3.Distance(inArmLower.position, inHandTransform.position);

    float dirLength = Mathf.Min(Vector3.Distance(inArmUpper.position, inTarget), upperLength + lowerLength);

    float tempUpperLength = dirLength * (upperLength / (upperLength + lowerLength));
    float tempLowerLength = dirLength * (lowerLength / (upperLength + lowerLength));

    // Rounding to two decimals keeps float error from pushing the ratio above 1, where Acos would
    // return NaN.
    float angle = Mathf.Acos(Mathf.Round((tempUpperLength / upperLength) * 100) / 100);
    float sideAngleDistance = upperLength * Mathf.Sin(angle);

    Vector3 normalPoint = (inTarget - inArmUpper.position).normalized;
    // The elbow is moved along the direction perpendicular to both the reach line and the elbow
    // hint.
    Vector3 sideFacing = 1f * Vector3.Cross(normalPoint, inElbowDir).normalized;

    Vector3 elbowPos = inArmUpper.position + normalPoint * tempUpperLength + sideFacing * sideAngleDistance;
    // The hand comes back onto the reach line at the capped distance, so it sits short of targets
    // beyond the arm's length.
    Vector3 handTargetPos = elbowPos + normalPoint * tempLowerLength - sideFacing * sideAngleDistance;

    Debug.DrawRay(inArmUpper.position, elbowPos - inArmUpper.position, Color.red);
    Debug.DrawRay(elbowPos, handTargetPos - elbowPos, Color.red);
    Debug.DrawRay(handTargetPos, inHandFacing * .2f, Color.green);

    // Outputs are world rotations. Each bone gets a fixed Euler correction that differs between
    // hand 0 and hand 1.
    rotUpper = Quaternion.LookRotation(elbowPos - inArmUpper.position, inChar.myChest.right + inChar.myChest.forward * PriteVan.Return01asPos1Neg1(inHand));
    rotUpper = rotUpper * Quaternion.Euler(90 * (1 - inHand), 90f, 0);

    rotLower = Quaternion.LookRotation(handTargetPos - elbowPos, inChar.myChest.right);
    rotLower = rotLower * Quaternion.Euler(180 * (1 - inHand), 90f, 0);

    rotHand = Quaternion.LookRotation(inHandFacing, -inUp);
    rotHand = rotHand * Quaternion.Euler(180 * (1 - inHand), 90f, 0);
  }

  bool returnCharCanSpin()
  {
    return myCombatant.myController.myKillTarget && myCombatant.myTurretAimSpeed < 1f && myCombatant.amCombatIdle || 
      ((myCombatant.AmHoldItem(0) && myCombatant.ReturnUsedWeapon(0).AmRanged) || myCombatant.amBlocking_Active && myCombatant.myType_Character.aimBlock);
  }

  public void ApplyRagdollJoints(bool forceAdd = false)
  {
    // forceAdd skips this check and adds another full set of joints.
    if (!forceAdd && AmRagdollJoints())
      return;

    // Hips move to the room's armature container, or to the character's parent, so the physics
    // bones move apart from the character transform. The animator is disabled so it stops writing
    // the bones.
    myHips.parent = myCombatant.myRoom ? myCombatant.myRoom.allArmatures : myTransform.parent;
    myAnim.enabled = false;

    // Renamed with the character's name; DisableRagdollJoints restores "Hips".
    myHips.name = myCombatant.name + "_Hips";

    for (int i = 0; i < CoreParts.Length; ++i)
    {
      CoreParts[i].isKinematic = false;
      CoreParts[i].maxAngularVelocity = 100f;
    }
    for (int i = 0; i < DigitParts.Length; ++i)
    {
      // Hand and foot colliders are on only while ragdolled; DisableRagdollJoints turns them off
      // again.
      DigitParts[i].GetComponent<Collider>().enabled = true;
      DigitParts[i].isKinematic = false;
      DigitParts[i].maxAngularVelocity = 100f;
    }
    for (int i = 0; i < InvisParts.Length; ++i)
    {
      InvisParts[i].isKinematic = false;
      InvisParts[i].maxAngularVelocity = 100f;
    }

    // Chain: abdomen to hips, chest to abdomen, head to chest, upper arms to chest, lower arms to
    // upper arms, upper legs to hips, lower legs to upper legs, hands to lower arms and feet to
    // lower legs, 15 joints in all.
    CreatedJoints.Add(myAbdomen.gameObject.AddComponent<CharacterJoint>()); //Abdomen
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[0];

    CreatedJoints.Add(myChest.gameObject.AddComponent<CharacterJoint>()); //Chest
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[3];

    CreatedJoints.Add(myHead.gameObject.AddComponent<CharacterJoint>()); //Head
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[2];

    CreatedJoints.Add(myUpArm_R.gameObject.AddComponent<CharacterJoint>()); //UA_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[2];

    CreatedJoints.Add(myLowArm_R.gameObject.AddComponent<CharacterJoint>()); //LA_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[4];

    CreatedJoints.Add(myUpArm_L.gameObject.AddComponent<CharacterJoint>()); //UA_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[2];

    CreatedJoints.Add(myLowArm_L.gameObject.AddComponent<CharacterJoint>()); //LA_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[6];

    CreatedJoints.Add(myUpLeg_R.gameObject.AddComponent<CharacterJoint>()); //UL_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[0];

    CreatedJoints.Add(myLowLeg_R.gameObject.AddComponent<CharacterJoint>()); //LL_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[0];

    CreatedJoints.Add(myUpLeg_L.gameObject.AddComponent<CharacterJoint>()); //UL_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = CoreParts[0];

    CreatedJoints.Add(myLowLeg_L.gameObject.AddComponent<CharacterJoint>()); //LL_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[2];

    CreatedJoints.Add(myHands[0].gameObject.AddComponent<CharacterJoint>()); //H_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[5];

    CreatedJoints.Add(myHands[1].gameObject.AddComponent<CharacterJoint>()); //H_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[7];

    CreatedJoints.Add(myFeet[0].gameObject.AddComponent<CharacterJoint>()); //F_R
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[1];

    CreatedJoints.Add(myFeet[1].gameObject.AddComponent<CharacterJoint>()); //F_L
    CreatedJoints[CreatedJoints.Count - 1].connectedBody = InvisParts[3];

    // Held and stowed items get EnableCollision(false, false); DisableRagdollJoints calls it with
    // (false, true).
    if (myCombatant.AmHoldItem(0))
      myCombatant.ReturnHeld_Item(0).EnableCollision(false, false);
    if (myCombatant.AmHoldItem(1))
      myCombatant.ReturnHeld_Item(1).EnableCollision(false, false);

    if (myCombatant.myType_Character.AmStowItem(0))
      myCombatant.myType_Character.ReturnStowed_Item(0).EnableCollision(false, false);
    if (myCombatant.myType_Character.AmStowItem(1))
      myCombatant.myType_Character.ReturnStowed_Item(1).EnableCollision(false, false);
  }

  public void ApplyJointSpring(float inSpring, float inDamp, float inLimitLowTwist, float inLimitHighTwist, float inLimitSwing1, float inLimitSwing2)
  {
    if (!AmRagdollJoints())
      return;

    SoftJointLimit LowTwistLimit = new SoftJointLimit();
    LowTwistLimit.limit = inLimitLowTwist;
    LowTwistLimit.bounciness = 10f;

    SoftJointLimit HighTwistLimit = new SoftJointLimit();
    HighTwistLimit.limit = inLimitHighTwist;
    HighTwistLimit.bounciness = 10f;

    SoftJointLimit Swing1Limit = new SoftJointLimit();
    Swing1Limit.limit = inLimitSwing1;
    Swing1Limit.bounciness = 10f;

    SoftJointLimit Swing2Limit = new SoftJointLimit();
    Swing2Limit.limit = inLimitSwing2;
    Swing2Limit.bounciness = 10f;

    SoftJointLimitSpring JointSpring = new SoftJointLimitSpring();
    JointSpring.spring = inSpring;
    JointSpring.damper = inDamp;

    for (int i = 0; i < CreatedJoints.Count; ++i)
    {
      CreatedJoints[i].lowTwistLimit = LowTwistLimit;
      CreatedJoints[i].highTwistLimit = HighTwistLimit;
      CreatedJoints[i].swing1Limit = Swing1Limit;
      CreatedJoints[i].swing2Limit = Swing2Limit;
      CreatedJoints[i].twistLimitSpring = CreatedJoints[i].swingLimitSpring = JointSpring;
    }
  }
  public float ReturnHipDotProduct()
  {
    return Vector3.Dot(Vector3.up, myHips.forward);
  }

  public void DisableRagdollJoints()
  {
    if (!AmRagdollJoints())
      return;

    RaycastHit GroundHit;
    // The character is placed 0.1 above ground found within 3 units below the hips, against the
    // wall-blocking and Fence layers, or at the hips if nothing is hit.
    myTransform.position = Physics.Raycast(myHips.position, Vector3.down, out GroundHit, 3f, Cam_Main.blockGunInWall | (1 << LayerMask.NameToLayer("Fence"))) ? 
      GroundHit.point + Vector3.up * .1f : myHips.position;

    // Facing comes from the hips' right axis, flattened and flipped by the sign of the hip dot
    // product.
    Vector3 hipDir = -myHips.right;
    hipDir.y = 0f;
    myTransform.forward = ReturnHipDotProduct() > 0f ? -hipDir : hipDir;

    // Hips return under myRoot before the animator is re-enabled, so animation drives them again.
    myHips.parent = myRoot;

    myAnim.enabled = true;

    myHips.name = "Hips";

    // Removing every joint makes AmRagdollJoints false.
    while (CreatedJoints.Count > 0)
    {
      Destroy(CreatedJoints[0]);
      CreatedJoints.RemoveAt(0);
    }

    for (int i = 0; i < CoreParts.Length; ++i)
    {
      // Every part goes back to kinematic, with gravity on.
      CoreParts[i].isKinematic = CoreParts[i].useGravity = true;
    }
    for (int i = 0; i < DigitParts.Length; ++i)
    {
      DigitParts[i].GetComponent<Collider>().enabled = false;
      DigitParts[i].isKinematic = DigitParts[i].useGravity = true;
    }
    for (int i = 0; i < InvisParts.Length; ++i)
    {
      InvisParts[i].isKinematic = InvisParts[i].useGravity = true;
    }

    if (myCombatant.AmHoldItem(0))
      myCombatant.ReturnHeld_Item(0).EnableCollision(false, true);
    if (myCombatant.AmHoldItem(1))
      myCombatant.ReturnHeld_Item(1).EnableCollision(false, true);

    if (myCombatant.myType_Character.AmStowItem(0))
      myCombatant.myType_Character.ReturnStowed_Item(0).EnableCollision(false, true);
    if (myCombatant.myType_Character.AmStowItem(1))
      myCombatant.myType_Character.ReturnStowed_Item(1).EnableCollision(false, true);

    // Joints that hazards made on the combatant are removed too.
    while (myCombatant.HazardJoints.Count > 0)
    {
      Debug.Log("Destroying " + myCombatant.name + "'s joint on Hazard " + myCombatant.HazardJoints[0].name);
      Destroy(myCombatant.HazardJoints[0]);
      myCombatant.HazardJoints.RemoveAt(0);
    }
  }

  public void DestroyRagdollArmature()
  {
    Destroy(myHips.gameObject);
  }

  public override void adjustAllPartLayers(string inLayer)
  {
    int tempInt = LayerMask.NameToLayer(inLayer);
    Rigidbody[] allParts = myHips.GetComponentsInChildren<Rigidbody>();
    for (int i = 0; i < allParts.Length; ++i)
    {
      if (allParts[i].gameObject.tag == "CharacterPart")
        allParts[i].gameObject.layer = tempInt;
    }
  }

  public Vector3 ReturnAverageVelocity()
  {
    return (lastVelocity_Hips + lastVelocity_Head) / 2f;
  }

  public void ConvertPreviousVelocityToRagdollVelocity(bool inStandingShove = false, bool ignoreCurrentVelocity = false)
  {
    ApplyRagdollVelocity(ReturnAverageVelocity() * ReturnVelocityMod(), inStandingShove, ignoreCurrentVelocity);
  }

  public override void ClearPartVelocityTracking()
  {
    lastVelocity_Head = lastVelocity_Hips = lastVelocity_Hand[0] = lastVelocity_Hand[1] = lastVelocity_Foot[0] = lastVelocity_Foot[1] = Vector3.zero;
    lastPosHead = myHead.position;
    lastPos_Hips = myHips.position;
    lastPosHandR = myHands[0].position;
    lastPosHandL = myHands[1].position;
    lastPosFootR = myFeet[0].position;
    lastPosFootL = myFeet[1].position;
  }

  public override void ApplyRagdollVelocity(Vector3 inVelocity, bool inStandingShove, bool ignoreCurrentVelocity)
  {
    // A vertical speed beyond ±200 is treated as a spike: the velocity is cut to length 20,
    // tracking is reset and tracked velocity is ignored.
    if (inVelocity.y > 200f || inVelocity.y < -200f)
    {
      Debug.LogWarning(" <color=red>WARNING!</color> [<color=white>" + name + "</color>] Tried to FLYING HIGH! with ragdoll velocity (<color=white>" + inVelocity + "</color>) to a character going WAY too fast! (Probably ragdolled on a teleport or spawn): ", this);
      inVelocity = inVelocity.normalized * 20f;
      ClearPartVelocityTracking();
      ignoreCurrentVelocity = true;
    }

    if (!ignoreCurrentVelocity)
    {
      // Hips, head and the four DigitParts get their tracked velocity times 3.5 times the velocity
      // mod, in array order. Chest and abdomen take the unscaled hip velocity. Half of the input
      // is then added to every core part.
      float myMult = ReturnVelocityMod() * 3.5f;
      CoreParts[0].velocity = lastVelocity_Hips * myMult;
      CoreParts[1].velocity = lastVelocity_Head * myMult;

      CoreParts[2].velocity = lastVelocity_Hips;
      CoreParts[3].velocity = lastVelocity_Hips;

      DigitParts[0].velocity = lastVelocity_Hand[0] * myMult;
      DigitParts[1].velocity = lastVelocity_Hand[1] * myMult;
      DigitParts[2].velocity = lastVelocity_Foot[0] * myMult;
      DigitParts[3].velocity = lastVelocity_Foot[1] * myMult;

      inVelocity *= .5f;

      for (int i = 0; i < CoreParts.Length; i++)
      {
        CoreParts[i].velocity += inVelocity;
      }
    }
    else
    {
      // Core parts are set to the input exactly.
      for (int i = 0; i < CoreParts.Length; i++)
      {
        CoreParts[i].velocity = inVelocity;
      }
    }

    for (int i = 0; i < DigitParts.Length; i++)
    {
      // Digit parts take the input when ignoring tracked velocity, and add the halved input
      // otherwise.
      DigitParts[i].velocity = ignoreCurrentVelocity ? inVelocity : DigitParts[i].velocity + inVelocity;
    }

    // A standing shove with an input shorter than 0.5 gets a random horizontal kick, repeated
    // until it is at least 0.5 long. The head takes the kick, the chest half of it, and both feet
    // the opposite.
    while (inStandingShove && inVelocity.sqrMagnitude < .25f)
    {
      inVelocity = new Vector3(PriteVan.randNum(-7, 7), 0, PriteVan.randNum(-7, 7));
      CoreParts[1].velocity = inVelocity;
      CoreParts[2].velocity = CoreParts[1].velocity * .5f;

      DigitParts[2].velocity = DigitParts[3].velocity = -(CoreParts[1].velocity);
    }
  }

  public override void ApplyRagdollSpin(float inMagnitude, PartLogger inPart)
  {
    // Impulse torque around the part's own right axis.
    if (inPart.myRigidbody)
      inPart.myRigidbody.AddRelativeTorque(Vector3.right * inMagnitude, ForceMode.Impulse);
  }
  public override void ApplyRagdollSpin(float inMagnitude)
  {
    // Sets the chest and head to the same absolute world rotation, with each Euler axis drawn
    // within about ±inMagnitude degrees.
    CoreParts[2].rotation = CoreParts[1].rotation = Quaternion.Euler(inMagnitude * (PriteVan.randNum(-100, 100) / 100f), inMagnitude * (PriteVan.randNum(-100, 100) / 100f), inMagnitude * (PriteVan.randNum(-100, 100) / 100f));
  }

  public override void SetComboEnd(bool inEnd)
  {
    myAnim.SetBool("Combo_End", inEnd);
  }

  /// <summary>
  /// Anchor queries map onto this rig: root, chest, head, hips, abdomen and the chat and camera
  /// points.
  /// </summary>
  public override Transform ReturnFocalPoint()
  {
    return myRoot;
  }
  public override Transform ReturnCentralPoint()
  {
    return myChest;
  }
  public override Transform ReturnTopPoint()
  {
    return myHead;
  }
  public override Transform ReturnParentPoint()
  {
    return myHips;
  }
  public override Transform ReturnAimAtPoint()
  {
    return myAbdomen;
  }
  public override Transform ReturnChatterPoint()
  {
    return myChatPoint;
  }
  public override Transform ReturnCameraFocusPoint()
  {
    return myCamViewPoint;
  }

  public override Transform ReturnPivotPoint()
  {
    return myPivot1hR;
  }
  /// <summary>
  /// Index 0 is the right hand or foot.
  /// </summary>
  public override Transform ReturnHandPoint(int inHand)
  {
    return myHands[inHand];
  }
  public override Transform ReturnFootPoint(int inFoot)
  {
    return myFeet[inFoot];
  }

  public override Transform ReturnDeathEffectPoint()
  {
    return myChest;
  }

  public override Transform ReturnThrowablePoint()
  {
    return myThrown;
  }

  public override Vector3 ReturnBlockDirection()
  {
    // Forward turned at most one radian toward aim: with aim 90 degrees off, the block faces about
    // 57 degrees off.
    return Vector3.RotateTowards(myTransform.forward, aimDir, 1f, 999f);
  }

  public Vector3 ReturnGrabPositionMod_World(int inHand, Transform inGrabTarget)
  {
    return (Vector3.zero + inGrabTarget.forward * SnapWeapon[inHand].localPosition.x - inGrabTarget.right * SnapWeapon[inHand].localPosition.z * PriteVan.Return01asPos1Neg1(inHand) - inGrabTarget.up * SnapWeapon[inHand].localPosition.y * PriteVan.Return01asPos1Neg1(inHand)) *
      SnapWeapon[inHand].lossyScale.x + inGrabTarget.position;
  }
  public void SetWeaponToHandPosAndRot(int inHand, Item_Held inItem)
  {
    // World rotation that cancels the grip point's local rotation, so the grip lines up with the
    // snap point. Reparenting before applying it does not change its value.
    Quaternion addOn = SnapWeapon[inHand].rotation * Quaternion.Inverse(inItem.Return_GripPoint().localRotation);

    if (inItem.myTransform.parent != SnapWeapon[inHand])
    {
      inItem.myTransform.SetParent(SnapWeapon[inHand]);
    }

    inItem.myTransform.rotation = addOn;
    // Shifts the item so its grip point lands on the snap point's origin, scaled by the item's
    // local x scale.
    inItem.myTransform.localPosition = Vector3.zero - inItem.myTransform.InverseTransformPoint(inItem.Return_GripPoint().position) * inItem.myTransform.localScale.x;
  }

  public override void SetCorePartMassByOwnerScale(float inScale)
  {
    for (int i = 0; i < CoreParts.Length; ++i)
    {
      CoreParts[i].mass *= inScale;
    }
    for (int i = 0; i < DigitParts.Length; ++i)
    {
      DigitParts[i].mass *= inScale;
    }
  }
  public override void RevertCorePartMassByOwnerScale(float inScale)
  {
    for (int i = 0; i < CoreParts.Length; ++i)
    {
      CoreParts[i].mass /= inScale;
    }
    for (int i = 0; i < DigitParts.Length; ++i)
    {
      DigitParts[i].mass /= inScale;
    }
  }

  public void PutMeToSleep()
  {
    foreach (Rigidbody r in myHips.GetComponentsInChildren<Rigidbody>())
      r.Sleep();
  }
}
