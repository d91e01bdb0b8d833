/*
 * Simulates a fired or thrown projectile and works out what it hits. CreateBullet builds the
 * component from weapon stats. Start then chains per-frame actions into two delegates: Update runs
 * fuses, lifetime, heatseeking and aiming, and FixedUpdate applies gravity and steps the bullet,
 * raycasting each step through CheckBulletPath. That method sorts hits by distance and passes
 * characters to ReturnCharacterHit, walls and obstacles to ApplyWallHit, and any impact to
 * BulletImpactEvent, which can turn the projectile into debris or call the CreateAOE overloads.
 * CondemnBullet and RedirectBullet set noMoveUntilUpdateRuns, which holds FixedUpdate off until
 * the next Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet_Main : Mobile_Object {

	#region Engine

	[HideInInspector]
	public float mySpeed;
	/// <summary>
	/// Set from the ammo data in CreateBullet. It decides in Start whether the gravity step is
	/// chained, and whether the accumulated gravity tilts the aim direction.
	/// </summary>
	private bool useGravity;
	/// <summary>
	/// Counts Update calls after CondemnBullet, so a condemned bullet lingers for a speed-dependent
	/// number of frames before it is destroyed.
	/// </summary>
	private int killTimer;
	/// <summary>
	/// RedirectBullet sets this to 10 and block reflections reset it to 0.
	/// ReturnRicochetOffObstacle only steers a bullet whose value is 0.
	/// </summary>
	private float myRecoil;
	private Vector3 myOrigin;
	private Vector3 myDestination;
	private float myRange;
	/// <summary>
	/// When true, AmAutoHit makes character hits use a range modifier of -1 instead of a distance
	/// band.
	/// </summary>
	private bool myAutoHit;
	private Target_Object myHeatSeekTarget;
	private bool amHeatSeek;
	private Target_Object myHitGuy;
	/// <summary>
	/// One-shot latches for the fuse warnings in BulletAction_CheckSplode, so the popup and the
	/// flash each fire once.
	/// </summary>
	private bool explodeWarning;
	private bool flashExplode;
	private Item_Ranged.FirearmSFX impactAction;
	private bool impactBang;
	/// <summary>
	/// Set on the first dodge check in BulletAction_Heatseek so that a seeking bullet gives its
	/// target one auto-dodge chance at most.
	/// </summary>
	private bool checkedHeatseekDodge;
	[HideInInspector]
	private HitData myHitData;
	private Item_Data_Ammo linkedAmmoData;
	
	public static StatCard_Textures BulletHoleCard;

	protected delegate void BulletAction();

	/// <summary>
	/// ApplyWallHit passes this card to CreateBulletHole, which reads its prefab and materials, so
	/// it must be loaded before bullets start making holes.
	/// </summary>
	public static void DefineBulletHoles () {
		BulletHoleCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("BulletHoles");
	}

	private void Awake(){
		// The raycast mask for CheckBulletPath: the camera's bullet-path layers plus both
		// character layers.
		myBulletLayer = Cam_Main.bulletPathLayer | (1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible"));
	}

	/// <summary>
	/// Multicast chains built in Start. Actions remove themselves with -= when their job ends, and
	/// CondemnBullet or EndMe replace or clear the whole chain.
	/// </summary>
	protected BulletAction myBulletUpdate;
	protected BulletAction myBulletFixedUpdate;

	/// <summary>
	/// Delegates run in the order they were added, so in FixedUpdate PrevMove re-tests the last
	/// step before Gravity updates the offset and Move takes a new step.
	/// </summary>
	private void Start () {
		//Assign update method
		if (myExplodeTime >= 0 && !linkedAmmoData.becomeDebrisOnHit) {
			myBulletUpdate += BulletAction_CheckSplode;
		} else {
			myBulletUpdate += BulletAction_CheckOldAge;
		}
		if (linkedAmmoData.mySpeedBoost > 0) {
			myBulletUpdate += BulletAction_SpeedBoost;
		}
		myBulletUpdate += BulletAction_DirectionAim;
		//Assign fixed update method
		if (mySpeed < 100) {
			myBulletFixedUpdate += BulletAction_Fixed_PrevMove;
		}
		if (useGravity) {
			myBulletFixedUpdate += BulletAction_Fixed_Gravity;
		}
		// A speed of 0 chains no movement, so such a projectile only stays in place and runs its
		// timers.
		if (mySpeed > 0) {
			myBulletFixedUpdate += BulletAction_Fixed_Move;
		}
		if (myHeatSeekTarget) {
			myBulletUpdate += BulletAction_Heatseek;
			amHeatSeek = true;
		}

		//Set up kill timer
		frame_Die = Game_Manager.timeInSceneScaled + Mathf.Min(300, 100/(mySpeed * 0.01f));
	}

	private Vector3 currentGravity = Vector3.zero;
	private float gravityMult = 1;

	private void Update () {
		if (myBulletUpdate != null) {
			myBulletUpdate();
		}
		// Cleared after the update chain runs, so a pause requested during FixedUpdate lasts
		// exactly until one Update has run.
		noMoveUntilUpdateRuns = false;
	}

	private void FixedUpdate () {
		if (myBulletFixedUpdate != null && !noMoveUntilUpdateRuns) {
			myBulletFixedUpdate();
		}
	}

	/// <summary>
	/// Fast bullets that reach frame_Die simply vanish. Slower ones still run their impact
	/// (explosion or debris) at the last step's position and are then condemned.
	/// </summary>
	protected void BulletAction_CheckOldAge () {
		if (PriteVan.ScaledTimerFrameReached(frame_Die)) {
			if (mySpeed >= 50) {
				EndMe();
			} else {
				BulletImpactEvent(wasDir, wasDist);
				CondemnBullet();
			}
		}
	}

	protected void BulletAction_KillMeNextTurn () {
		killTimer++;
		// The delay shrinks as speed rises: at speed 100 the bullet is destroyed on the 29th call
		// (more than 28.8), and at speed 288 on the 11th. A speed of 0 or less ends it at once.
		if (mySpeed <= 0 || killTimer > 2880f/(mySpeed)) {
			EndMe();
		}
	}

	protected void BulletAction_CheckSplode () {
		// The fuse burns in scaled time. In BecomeDebris this action is added even when the fuse
		// started at -1, and then the bullet explodes on the next Update.
		myExplodeTime -= Game_Manager.timeScaled;
		if (useGravity && linkedAmmoData.myCard_Explosion) {
			// Only lobbed explosives warn. With 60 units left the bullet flashes and nearby AI get
			// a dodge point the size of the blast.
			if (!flashExplode && myExplodeTime <= 60) {
				FlashColor(Color.red * 2, 10, 6);
				flashExplode = true;
				Hazard_DodgeAI.HandleGroupDodgePoint(myTransform.position, myRoom, linkedAmmoData.myCard_Explosion.Range);
			}
			if (!explodeWarning && myExplodeTime <= 120) {
				// The warning popup is given the remaining fuse less 10 as its duration, so it
				// clears just before detonation.
				Popup.Popup_Image.CreatePopup(myTransform, Vector3.zero, Vector3.zero, myRoom, Mathf.FloorToInt(myExplodeTime) - 10, 0.75f, Vector3.up, 3, Color.red);
				explodeWarning = true;
			}
		}
		if (myExplodeTime <= 0) {
			if (linkedAmmoData.myCard_Explosion) {
				// The blast is credited to the current source, which can differ from the original
				// shooter after a deflection.
				CreateAOE(myTransform.position, Vector3.up, linkedAmmoData.myCard_Explosion, myRoom, myHitData.mySource);
			}
			CondemnBullet();
		}
	}

	private void AttemptExplode () {
		if (linkedAmmoData.myCard_Explosion) {
			CreateAOE(myTransform.position, Vector3.up, linkedAmmoData.myCard_Explosion, myRoom, myHitData.mySource);
		}
		CondemnBullet();
	}

	protected void BulletAction_Heatseek () {
		// Seeking stops for good once the target is gone, or when a strongly curving bullet (curve
		// above 35) meets a target that is in the dodge state.
		if (!myHeatSeekTarget || (myHeatSeekCurve > 35 && myHeatSeekTarget.myState == StateList.Dodge)) {
			amHeatSeek = false;
			myBulletUpdate -= BulletAction_Heatseek;
		} else {
			myDestination = myHeatSeekTarget.ReturnAimPoint_Default().position;

			float viableBullet = 1;
			//If the bullet is a thrown object and really slow (impractical to use Heatseek) stop using the check
			//If Meteor Hammer, don't check
			if (linkedAmmoData.becomeDebrisOnHit || linkedAmmoData.myWeaponCat != WeaponCategories.Thrown || mySpeed >= 20) {
				// Adding myDir to the offset biases the dot product forward, so a target just
				// level with the bullet still counts as slightly ahead.
				viableBullet = Vector3.Dot(myHitData.myDir, myDestination - myTransform.position + myHitData.myDir);
			}
			if (viableBullet < 0) {
				//If the bullet is travelling away from the target (perpendicular or worse), start turning much much slower
				myHeatSeekCurve = Mathf.Lerp(myHeatSeekCurve, 0, 0.99f * Game_Manager.timeScaled);
			}
			if (viableBullet < -0.5f || myHeatSeekCurve < 0.1f) {
				amHeatSeek = false;
				myBulletUpdate -= BulletAction_Heatseek;
			} else {
				// RotateTowards takes curve / 100 * timeScaled as a radian limit. A curve of 45 at
				// timeScaled 1 turns the bullet up to 0.45 rad per Update, and magnitude is kept
				// (last argument 0).
				myHitData.myDir = Vector3.RotateTowards(myHitData.myDir, (myDestination - myTransform.position).normalized, myHeatSeekCurve / 100 * Game_Manager.timeScaled, 0);
				// The dodge test runs once, only when the target can act, is inside a box that
				// grows with speed, and lies ahead of the bullet.
				if (CheckHeatseekDodgePossible(myHeatSeekTarget) && Combat_Manager.ReturnInMeleeAllowableState(myHeatSeekTarget) && PriteVan.CheckInBox(this, myHeatSeekTarget, (mySpeed/3) * 2) && Vector3.Dot(myHitData.myDir, myHeatSeekTarget.myTransform.position - myTransform.position) > 0) {
					checkedHeatseekDodge = true;
					if (myHeatSeekTarget.HaveSkill(SkillsList.Acrobatic2) && Hazard_DodgeAI.ReturnAutoDodgeAvoidance(myHeatSeekTarget, (30-mySpeed)/25, false)) {
						float dodgeSpeed = 5;
						// The crossing of the bullet-to-target direction with up gives a sideways
						// escape, applied at speed 5.
						Vector3 direc = Vector3.Cross( (myHeatSeekTarget.myTransform.position - myTransform.position).normalized, Vector3.up );
						myHeatSeekTarget.myType_Combatant.HandleDodge( true, direc * dodgeSpeed );
					}
				}
			}
		}
	}
	public bool CheckHeatseekDodgePossible (Target_Object inDude) {
		// && binds tighter than ||, so the check passes for slow seekers (speed above 0 and up to
		// 30) or for this target with a start curve above 30, always provided it has not been
		// checked yet and seeking is still on.
		return !checkedHeatseekDodge && amHeatSeek && (mySpeed > 0 && mySpeed <= 30 || (myHeatSeekTarget == inDude && myHeatSeekCurve_Start > 30));
	}

	protected void BulletAction_DirectionAim () {
		// With gravity on, the model points along the real arc of travel, not only along the
		// firing direction.
		myTransform.forward = myHitData.myDir + (useGravity ? currentGravity : Vector3.zero);
	}

	protected void BulletAction_SpeedBoost () {
		// Speed climbs to the ammo's maximum at mySpeedBoost per scaled time. The curve climbs
		// toward double its start at a tenth of that rate, so faster rockets also turn harder.
		mySpeed = Mathf.MoveTowards(mySpeed, linkedAmmoData.mySpeedBoostMax, linkedAmmoData.mySpeedBoost * Game_Manager.timeScaled);
		myHeatSeekCurve = Mathf.MoveTowards(myHeatSeekCurve, myHeatSeekCurve_Start*2, linkedAmmoData.mySpeedBoost * Game_Manager.timeScaled * 0.1f);
		// The exact equality holds because MoveTowards returns the target value once it gets
		// there, and then the action removes itself.
		if (mySpeed == linkedAmmoData.mySpeedBoostMax) {
			myBulletUpdate -= BulletAction_SpeedBoost;
		}
	}

	/// <summary>
	/// Clears both chains before the destroy, so no action runs in the frame where Destroy is still
	/// pending.
	/// </summary>
	private void EndMe () {
		myBulletUpdate = null;
		myBulletFixedUpdate = null;
		Destroy(gameObject);
	}

	#endregion

	#region Movement & Collision Calculation

	/// <summary>
	/// Colliders already used by this bullet. ReturnCanHit refuses them, and RedirectBullet can
	/// clear the list so deflected shots can hit the same characters again.
	/// </summary>
	public List<Collider> myHitList = new List<Collider>();

	/// <summary>
	/// The curve defaults to 45 and CreateBullet overwrites both values. The start value is the
	/// reference for the boost doubling and for the dodge check.
	/// </summary>
	private float myHeatSeekCurve_Start = 45;
	private float myHeatSeekCurve = 45;
	/// <summary>
	/// A value of -1 means no fuse, so Start chains the old-age check instead of the countdown.
	/// </summary>
	private float myExplodeTime = -1;
	private float frame_Die = -1;

	protected void BulletAction_Fixed_PrevMove () {
		// wasDist is reset after each re-test, so the same segment is checked again at most once.
		if (wasDist != 0 && !noMoveUntilUpdateRuns) {
			Debug.DrawRay(wasPos + Vector3.up * 0.3f, wasDir * wasDist, Color.red);
			CheckAndCondemn(wasPos, wasDir, wasDist);
			wasDist = 0;
		}
	}

	protected void BulletAction_Fixed_Gravity () {
		// Gravity builds up as an extra displacement per fixed step rather than a velocity times
		// time. With gravity (0,-9.81,0), fixedDeltaTime 0.02 and multiplier 1, each step adds
		// about -0.00327 units more drop.
		currentGravity += Physics.gravity * Time.fixedDeltaTime / 60 * gravityMult;
	}

	protected void BulletAction_Fixed_Move () {
		// The step is the direction times speed over one fixed tick, plus the gravity offset. At
		// speed 50 and a 0.02 s tick that is 1 unit forward.
		Vector3 sizeOfJump = myHitData.myDir * mySpeed * Time.fixedDeltaTime + currentGravity;
		wasPos = myTransform.position;
		wasDist = sizeOfJump.magnitude;
		wasDir = sizeOfJump.normalized;
		Debug.DrawRay(wasPos + Vector3.up * 0.15f, wasDir * wasDist, Color.green);
		CheckAndCondemn(wasPos, wasDir, wasDist);
		// A path test that condemned or redirected the bullet sets the pause flag, and the bullet
		// is then left where CheckBulletPath or RedirectBullet put it.
		if (!noMoveUntilUpdateRuns){
			myTransform.position += wasDir * wasDist;
		}
	}

	private void CheckAndCondemn (Vector3 inPos, Vector3 dir, float dist) {
		if (CheckBulletPath(inPos, dir, dist)) {
			CondemnBullet();
		}
	}

	Vector3 wasPos;
	Vector3 wasDir;
	float wasDist;

	private bool noMoveUntilUpdateRuns = false;
	public void CondemnBullet () {
		myBulletFixedUpdate = null;
		myBulletUpdate = null;
		myBulletUpdate += BulletAction_KillMeNextTurn;
		// Movement stays blocked until Update has run KillMeNextTurn, which later destroys the
		// object.
		noMoveUntilUpdateRuns = true;

		Renderer[] checkRend = GetComponentsInChildren<Renderer>();
		foreach (Renderer e in checkRend) {
			if (e.GetType() != typeof(ParticleSystemRenderer)) {
				// Only renderers on the bullet's own GameObject stay on. Child meshes and trails
				// are hidden, while particle renderers are left on and their systems are stopped
				// so emitted particles can finish.
				e.enabled = e.gameObject == gameObject;
			}
		}
		ParticleSystem[] checkParts = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem e in checkParts) {
			e.Stop();
		}
	}

	private bool dontKillMeThisRound = false;

	/// <summary>
	/// Used for deflections and magic-bullet turns. Setting dontKillMeThisRound makes the
	/// CheckBulletPath call that led here return false, so the bullet flies on instead of being
	/// condemned.
	/// </summary>
	public void RedirectBullet (Vector3 fromPoint, Vector3 inDir, bool resetHitList) {
		myTransform.position = fromPoint;
		noMoveUntilUpdateRuns = true;
		myHitData.myDir = inDir;
		myRecoil = 10;
		dontKillMeThisRound = true;
		TrailRenderer[] checkTrails = GetComponentsInChildren<TrailRenderer>();
		foreach (TrailRenderer e in checkTrails) {
			Vector3[] allPositions = new Vector3[e.positionCount];
			e.GetPositions(allPositions);
			if (allPositions.Length > 0) {
				// Moves the last stored trail point to the new position.
				allPositions[allPositions.Length - 1] = myTransform.position;
				e.SetPositions(allPositions);
			}
		}
		if (resetHitList) {
			myHitList.Clear();
		}
	}

	/// <summary>
	/// Static scratch references, reused across calls within BecomeDebris.
	/// </summary>
	private static Rigidbody checkRB;
	private static TrailRenderer checkTrail;
	private static XftWeapon.XWeaponTrail checkTrail2;
	private static Animator checkAnimator;
	private FMODUnity.StudioEventEmitter_Belvelia Emitter;

	/// <summary>
	/// inDir is the whole step vector, so backing off by it returns the object to where that step
	/// began, before it gets physics.
	/// </summary>
	public void BecomeDebris (Vector3 inDir, HitData inHitData) {
		myBulletUpdate = null;
		myBulletFixedUpdate = null;
		gameObject.layer = LayerMask.NameToLayer("Debris");

		myTransform.position -= inDir;

		float checkMat = 0;
		foreach (Collider e in GetComponents<Collider>()) {
			// Only the bounciness of the last collider found is kept.
			checkMat = e.material.bounciness;
			e.enabled = true;
		}
		checkRB = gameObject.GetComponent<Rigidbody>();
		if (checkRB) {
			checkRB.isKinematic = false;
			checkRB.useGravity = true;
			// The bounce speed is the reflected step scaled by (40 * bounciness + 10) / 2. A
			// bounciness of 0.5 gives 15 times the step, and 0 gives 5 times.
			checkRB.velocity = Vector3.Reflect(inDir, inHitData.myNormal) * (40 * checkMat + 10) * 0.5f;
			// On surfaces facing mostly up (normal y above 0.7) the debris also gets an upward
			// kick of 5.
			if (inHitData.myNormal.y > 0.7f) {
				checkRB.velocity += Vector3.up * 5;
			}
			checkRB.angularVelocity = PriteVan.randVect(40);
			checkRB.maxAngularVelocity = 100;
		}
		checkTrail = GetComponentInChildren<TrailRenderer>();
		checkTrail2 = GetComponentInChildren<XftWeapon.XWeaponTrail>();
		if (checkTrail) {
			checkTrail.enabled = false;
		}
		if (checkTrail2) {
			checkTrail2.enabled = false;
		}
		checkAnimator = GetComponentInChildren<Animator>();
		if (checkAnimator) {
			checkAnimator.StopPlayback();
			checkAnimator.enabled = false;
		}
		Emitter = GetComponent<FMODUnity.StudioEventEmitter_Belvelia>();
		if (Emitter) {
			Destroy(Emitter);
		}
		// Plain thrown items hand control to Debris_Main and switch this script off. Explosive
		// ones keep their fuse through CheckSplode.
		if (!linkedAmmoData.myCard_Explosion) {
			gameObject.AddComponent<Debris_Main>().InitDebris(myRoom, Debris_Main.DebrisType.Item);
			this.enabled = false;
		} else {
			myBulletUpdate += BulletAction_CheckSplode;
		}
		// Keeps the CheckBulletPath call that led here from condemning the new debris.
		dontKillMeThisRound = true;
	}

	private void OnCollisionEnter (Collision inCollision){
		// Only collisions faster than about 8.94 units/s (squared 80) fire the impact action. Its
		// first argument is the speed over 20, capped at 1, so 15 units/s gives 0.75.
		if (inCollision.relativeVelocity.sqrMagnitude > 80f) {
			impactAction?.Invoke(  Mathf.Min(1, inCollision.relativeVelocity.magnitude/20f), myTransform.position );
		}
	}

	public static Bullet_Main CreateBullet(Weapon_Stats inSource, Target_Object inShooter, DamageSource inDmgSource, GameObject inPrefab, Vector3 inShooterOrigin, Vector3 inStart, Vector3 inDir, float inRecoil, Room_Main inRoom, bool inAutoHit, Target_Object myHeatseekTarget, float inHeatseekCurve, float inRange, bool inHitSFX, bool impactBang, Item_Ranged.FirearmSFX inImpactAction) {
		// The rotation given here is replaced by LookRotation(inDir) further down.
		Bullet_Main mainBullet = Instantiate(inPrefab, inStart, Quaternion.Euler(inDir), inRoom.allDebris).AddComponent<Bullet_Main>();
		mainBullet.Init_MobileObject_NoRigidbody();
		// The hit record starts with damage stats from the weapon and the shooter's faction, or
		// Factions.None when there is no shooter.
		mainBullet.myHitData = new HitData().SetValues(inSource.Damage, inSource.ArmorPiercing, inSource.DamageType, inDmgSource, inDir, 0, Vector3.zero, Vector3.zero, inShooter ? inShooter.myFaction : Factions.None, inShooter, inSource);
		mainBullet.linkedAmmoData = inSource.AmmoData;
		mainBullet.mySpeed = inSource.Speed;
		mainBullet.myExplodeTime = inSource.AmmoData.explodeTime;
		mainBullet.useGravity = inSource.AmmoData.useGravity;
		mainBullet.gravityMult = inSource.AmmoData.gravity;

		mainBullet.myRecoil = inRecoil;
		mainBullet.myAutoHit = inAutoHit;
		mainBullet.myHeatSeekTarget = myHeatseekTarget;
		mainBullet.myRange = inRange;
		mainBullet.myHeatSeekCurve = mainBullet.myHeatSeekCurve_Start = inHeatseekCurve;
		mainBullet.myTransform.rotation = Quaternion.LookRotation(inDir);
		mainBullet.myOrigin = inShooterOrigin;
		mainBullet.impactAction = inImpactAction;
		mainBullet.impactBang = impactBang;
		mainBullet.myRoom = inRoom;
		mainBullet.myTransform.SetParent( inRoom.allDebris );

		// Explosives that do not become debris carry noDeflect, which SetHitDataBonuses copies
		// into every character hit.
		mainBullet.noDeflect = !mainBullet.linkedAmmoData.becomeDebrisOnHit && mainBullet.linkedAmmoData.myCard_Explosion;
		return mainBullet;
	}

	private static RaycastHit[] hitTestList;
	private RaycastHit thisHit;

	[HideInInspector]
	public LayerMask myBulletLayer;
	/// <summary>
	/// Tests one step of travel and returns true when the bullet should be condemned. Side effects
	/// include moving the bullet to the hit point, recording hit colliders and applying damage.
	/// </summary>
	public bool CheckBulletPath(Vector3 inStartTest, Vector3 inDir, float inSpeed) {
		// A paused game tests nothing, so bullets cannot hit while time is stopped.
		if (Time.deltaTime == 0) {
			return false;
		}
		bool detectedHit = false;
		bool haltBullet = false;
		hitTestList = Physics.RaycastAll(inStartTest, inDir, inSpeed, myBulletLayer);
		// RaycastAll does not order its results, so they are sorted by distance so that the
		// nearest surface is resolved first.
		System.Array.Sort(hitTestList, PriteVan.CompareRayDistance);
		int checkHitLayer;
		for (int i = 0; i < hitTestList.Length; i++) {
			thisHit = hitTestList[i];
			MatchHitDataToColliderContact(thisHit);
			checkHitLayer = thisHit.collider.gameObject.layer;
			// Passing true records each accepted collider, so a collider is handled once per hit
			// list.
			if (ReturnCanHit(thisHit.collider, true)) {
				if (thisHit.collider.tag == "Mask") {
					detectedHit = false;
					haltBullet = false;
					// A mask directly followed by a door or wall layer skips that wall, letting
					// shots pass through doorways that are marked with masks.
					if (hitTestList.Length > i+1 && (Cam_Main.doorWallLayers == (Cam_Main.doorWallLayers | 1 << hitTestList[i + 1].collider.gameObject.layer))) {
						//Is a door mask: 
						//Add an extra step if above, move to precise part of path
						i++;
						continue;
					}
				} else {
					if (thisHit.collider.tag == "CharacterPart") {
						// The range modifier is -1 for auto-hit shots. Otherwise it is the band of
						// distance from the shooter's origin away from the sweet spot at myRange.
						myHitData.myRangeMod = AmAutoHit() ? -1 : ReturnRangeIncrement(Vector3.Distance(thisHit.point, myOrigin), myRange, defaultSweetSpotSize, defaultSegmentSize);
						PartLogger hitPart = thisHit.collider.GetComponent<PartLogger>();
						detectedHit = ReturnCharacterHit(hitPart);
					} else if (thisHit.collider.tag == "Character") {
						hitDude = thisHit.collider.GetComponent<Target_Object>();
						if (hitDude && hitDude.SetLastAttacker(myHitData.mySource)) {
							hitDude.DecideLastMinuteDodge(this, myHitData);
						}
						// ReturnCanHit maps every body part to its owner's main collider. Removing
						// that collider here keeps the main-body hit from blocking the parts
						// behind it.
						myHitList.Remove(thisHit.collider);
					} else if (thisHit.collider.tag == "AttackableObject") {
						TargetLink hitLink = thisHit.collider.GetComponent<TargetLink>();
						if (hitLink && hitLink.Contact(myHitData)){
							haltBullet = detectedHit = true;
						}
					} else if (Cam_Main.doorWallLayers == (Cam_Main.doorWallLayers | 1 << checkHitLayer) || checkHitLayer == LayerMask.NameToLayer("BulletBlock") || checkHitLayer == LayerMask.NameToLayer("Fence")) {
						haltBullet = true;
						// Walls always stop the bullet, but NoImpactWall surfaces skip the impact
						// event.
						detectedHit = thisHit.collider.tag != "NoImpactWall";
					} else if (checkHitLayer == LayerMask.NameToLayer("Obstacle") || checkHitLayer == LayerMask.NameToLayer("Decal") || checkHitLayer == LayerMask.NameToLayer("TerrainObstacle")) {
						haltBullet = true;
						// A magic-bullet turn counts as no impact. The bullet still halts for this
						// step, because RedirectBullet already moved it.
						detectedHit = !ReturnRicochetOffObstacle(thisHit, true, myHitData.myDamageBase, myRoom, this, linkedAmmoData.myCard_Explosion);

						Cover_Main hitCover;
						if (thisHit.collider.tag == "Cover") {
							hitCover = thisHit.collider.GetComponentInParent<Cover_Main>();
							if (hitCover) {
								hitCover.ShotByCharacter(myHitData.mySource);
							}
						}
					}
				}
				if (detectedHit) {
					// The bullet snaps to the contact point so the impact event and any debris
					// start from the surface.
					myTransform.position = thisHit.point;
					break;
				}
				// A wall stops the path unless a mask comes right after it.
				if (haltBullet && (hitTestList.Length <= i + 1 || hitTestList[i + 1].collider.tag != "Mask")) {
					break;
				}
			}
		}
		if (haltBullet) {
			// Uses thisHit, the last hit examined in the loop.
			ApplyWallHit(thisHit, linkedAmmoData.myRicochet, true, myHitData.myDamageBase, myRoom, this);
		} else {
			try {
				// The hit helper only runs when nothing solid stopped the step. An exception in it
				// is logged and treated as a miss.
				detectedHit |= CheckCheatHit(inStartTest, inDir, inSpeed);
			} catch {
				Debug.LogError("Bullet Cheat fail! Saw this happen ONCE in a post-Wizard player log.");
			}
		}
		if (detectedHit) {
			BulletImpactEvent(inDir, inSpeed);
			// A redirect or a switch to debris during this step still fires the impact, but the
			// bullet lives on.
			if (dontKillMeThisRound) {
				dontKillMeThisRound = false;
				return false;
			}
			return true;
		} else {
			return false;
		}
	}

	private void BulletImpactEvent (Vector3 inDir, float inSpeed) {
		if (impactBang) {
			WakeupBang.CreateBang(myTransform.position, myTransform.position, 3 + myHitData.myDamage * 0.05f, myHitData.mySource, myRoom, 0.75f, false);
		}
		if (linkedAmmoData.becomeDebrisOnHit) {
			// || and && precedence: the projectile becomes debris when nobody was hit, when the
			// damage is blunt, or when the victim is neither already dying nor Mushy.
			if ( !myHitGuy || myHitData.myDamageType == DamageType.Blunt || !myHitGuy.HaveRunKillMe && !Stats_Manager.HaveTrait(myHitGuy, TraitList.Mushy) ){
				BecomeDebris(inDir * inSpeed, myHitData);
				return;
			}
		} 
		if (linkedAmmoData.myCard_Explosion == null) {
			if (linkedAmmoData.myAOERange > 0) {
				Vector3 epicenter = myTransform.position;
				Vector3 normal = myHitData.myNormal;
				HitData inHitData = myHitData;
				Item_Data_Ammo inAmmo = linkedAmmoData;
				Room_Main inRoom = myRoom;
				Target_Object inSource = myHitData.mySource;
				bool ignoreInvincible = false;
				bool ignoreShooter = true;
				bool ignoreFriendly = true;
				// The character hit directly is left out of the splash, so it does not take damage
				// twice.
				List<Target_Object> invalidTargets = !myHitGuy ? null : new List<Target_Object>() { myHitGuy };
				CreateAOE(epicenter, normal, inHitData, inAmmo, inRoom, inSource, ignoreInvincible, ignoreShooter, ignoreFriendly, invalidTargets);
			}
		} else {
			CreateAOE(myTransform.position, myHitData.myNormal, linkedAmmoData.myCard_Explosion, myRoom, myHitData.mySource);
		}
	}

	static Target_Object hitDude;

	public bool ReturnCanHit(Collider inHitCollider, bool voidTargetOnFail) {
		if (inHitCollider.tag == "CharacterPart") {
			// Body parts are checked and recorded through their owner's collider, so one accepted
			// part blocks the owner's other parts for this bullet.
			inHitCollider = inHitCollider.GetComponent<PartLogger>().myOwner.myCollider;
		}
		if (!inHitCollider ||
			(myHitData.mySource && myHitData.mySource.myTransform == inHitCollider.transform) || //If Transform is Owner's, deny
			(myHitList.Contains(inHitCollider))) {
			return false;
		}
		// With false, as in CheckCheatHit, it is only a query and nothing is recorded.
		if (voidTargetOnFail) {
			myHitList.Add(inHitCollider);
		}
		return true;
	}

	private static void CalculateBonusDamage_Bullet (HitData inHitData, Target_Object inSource, WeaponCategories inWeaponCat) {
		// Bonus is reset first, so recalculating on the same HitData never stacks.
		inHitData.myDamageBonus = 0;
		if (!inSource || !inSource.HaveBonuses()) {
			return;
		}
		inHitData.myDamageBonus += inSource.Bonus_ReturnBonusValue(BonusType.RangedDamage, inHitData.myDamageBase);
		if (inWeaponCat == WeaponCategories.Pistol) {
			inHitData.myDamageBonus += inSource.Bonus_ReturnBonusValue(BonusType.PistolDamage, inHitData.myDamageBase);
		}
		inHitData.myDamageBonus += inSource.Bonus_ReturnBonusValue(BonusType.AllDamage, inHitData.myDamageBase);
	}

	private static void CalculateBonusDamage_Explosion (HitData inHitData, Target_Object inSource, WeaponCategories inWeaponCat) {

		inHitData.myDamageBonus = 0;
		if (!inSource || !inSource.HaveBonuses()) {
			return;
		}
		inHitData.myDamageBonus += inSource.Bonus_ReturnBonusValue(BonusType.ExplosionDamage, inHitData.myDamageBase);
		inHitData.myDamageBonus += inSource.Bonus_ReturnBonusValue(BonusType.AllDamage, inHitData.myDamageBase);
	}

	private void SetHitDataBonuses (HitData inHitData) {
		CalculateBonusDamage_Bullet(inHitData, inHitData.mySource, inHitData.myWeaponStats.WeaponCategory);
		// Knockdown applies only to auto-hit shots that are still seeking and whose ammo heatseek
		// value is 0.
		inHitData.knockdownHit = myAutoHit && amHeatSeek && linkedAmmoData.myHeatseek == 0;
		inHitData.noDeflect = noDeflect;
	}
	private bool noDeflect = false;
	public delegate void CalculateBonusDamage (HitData inHitData, Target_Object inSource, WeaponCategories inWeaponCat);

	public void SetBulletFaction (Factions inFaction) {
		myHitData.myFaction = inFaction;
	}

	public bool ReturnCharacterHit(PartLogger hitPart) {
		// Clearing the target ends seeking on the next Update, since BulletAction_Heatseek then
		// sees no target.
		myHeatSeekTarget = null;
		// Bonuses and hit results go on a clone, so the bullet's own HitData keeps only its base
		// values.
		HitData part_hitdat = myHitData.Clone();
		SetHitDataBonuses(part_hitdat);
		if (Combat_CharacterHit.HitPart(hitPart, part_hitdat)) {

			if (part_hitdat.myHitResult.HitEffects.Count == 0) {
				myHitGuy = hitPart.myOwner;
			} else {
				// Each case is a guard, and only the first effect that matches is applied. Armor
				// deflection comes before block reflection, and block reflection before block
				// deflection.
				switch(part_hitdat.myHitResult.HitEffects) {
					case var _ when part_hitdat.myHitResult.HitEffects.Contains(Combat_CharacterHit.HitEffects.Armor_Deflected):
						// After a deflection the victim becomes the source, so the bullet no
						// longer counts as coming from the shooter and can hit them.
						myHitData.mySource = hitPart.myOwner;
						myHitData.myFaction = Factions.None;
						RedirectBullet(part_hitdat.myHitLocation, Vector3.Reflect(part_hitdat.myDir, part_hitdat.myNormal), true);
						Audio_Manager.PlaySound(Audio_Manager.ArmorSounds.ArmorReflect, part_hitdat.myHitLocation);
						break;
					case var _ when part_hitdat.myHitResult.HitEffects.Contains(Combat_CharacterHit.HitEffects.Block_Reflected):
						myHitData.mySource = hitPart.myOwner;
						myHitData.myFaction = hitPart.myOwner.myFaction;
						RedirectBullet(part_hitdat.myHitLocation, (hitPart.myOwner.aim_Final - part_hitdat.myHitLocation).normalized, true);
						// Block reflections reset recoil to 0 after RedirectBullet set it to 10,
						// so the returned shot can still be steered by ReturnRicochetOffObstacle.
						myRecoil = 0;
						break;
					case var _ when part_hitdat.myHitResult.HitEffects.Contains(Combat_CharacterHit.HitEffects.Block_Deflected):
						myHitData.mySource = hitPart.myOwner;
						myHitData.myFaction = hitPart.myOwner.myFaction;
						RedirectBullet(part_hitdat.myHitLocation, (part_hitdat.myNormal * 10 + PriteVan.randVect(5)).normalized, true);
						myRecoil = 0;
						break;
				}
			}

			// A hit blocked outright applies no DoT and no buff. The buff still needs a combatant
			// and a random roll against its chance.
			if (part_hitdat.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Blocked) {
				if (linkedAmmoData.myCard_DoT) {
					DoT_Manager.AssignDoT(hitPart.myOwner, linkedAmmoData.myCard_DoT);
				}
				if (linkedAmmoData.myBuffEffect_Type != Buffs_Manager.BuffEffects.None && hitPart.myOwner.myType_Combatant && PriteVan.RandomChance(linkedAmmoData.myBuffEffect_Chance)) {
					Buffs_Manager.AddBuff(hitPart.myOwner.myType_Combatant, linkedAmmoData.myBuffEffect_Type, linkedAmmoData.myBuffEffect_Duration);
				}
			}
			return true;
		} else {
			if (hitPart.Vitality == PartLogger.PartVitality.Intangible) {
				// A miss on an intangible part frees the owner's collider so later steps can test
				// that character again.
				myHitList.Remove(hitPart.myOwner.myCollider);
			}
			return false;
		}
	}

	public static bool ReturnRicochetOffObstacle(RaycastHit inHitTest, bool inBulletHole, float inDamage, Room_Main inRoom, Bullet_Main inBullet, StatCard_Explosion inExplosion) {
		// Steering needs a single-shot, non-thrown, non-explosive round whose aiming source can
		// use magic bullets and whose recoil is 0.
		if (inBullet && inBullet.myHitData.mySource && inBullet.myHitData.mySource.can_MagicBullet && inBullet.myRecoil == 0 && inExplosion == null && inBullet.myHitData.myDamageSource != DamageSource.Thrown && inBullet.myHitData.myWeaponStats.Shots == 1 && inBullet.myHitData.mySource.amAiming) {
			Target_Object closestTarget = Combat_Manager.ReturnClosestTarget(inBullet.myHitData.mySource, inHitTest.point, 15, Combat_Manager.TargetType.Foe, null);
			if (closestTarget) {
				// Only foes behind or level with the current direction (dot at most 0) draw the
				// bullet. A foe ahead would already be in its path.
				if (Vector3.Dot(inBullet.myHitData.myDir, closestTarget.myTransform.position - inBullet.myTransform.position) <= 0) {
					Vector3 adjustAim = PriteVan.randVect(5) * 0.25f;
					inBullet.RedirectBullet(inHitTest.point, (closestTarget.ReturnAimPoint_Default().position + adjustAim - inHitTest.point).normalized, true);
					// Setting recoil to 10 makes the next obstacle fail the recoil check, so a
					// bullet is steered at most once until recoil is reset.
					inBullet.myRecoil = 10;
					return true;
				}
			}
		}
		return false;
	}

	public static void ApplyWallHit(RaycastHit inHitTest, GameObject inRicochet, bool inBulletHole, float inDamage, Room_Main inRoom, Bullet_Main inBullet) {
		// Grates get no effects. Debris ammo bounces off them, and the hit list is kept, so it
		// cannot hit the same things again.
		if (inHitTest.collider.tag == "NoImpactWall") {
			//Probably Hit a grate, throw the stone past it. 
			if (inBullet.linkedAmmoData.becomeDebrisOnHit) {
				inBullet.RedirectBullet(inHitTest.point, Vector3.Reflect(inBullet.myHitData.myDir, inHitTest.normal), false);
			}
			return;
		}
		if (inRicochet) {
			// The effect spawns 0.1 off the surface and faces back along the bullet or out along
			// the surface normal, depending on the ammo.
			Instantiate(inRicochet, inHitTest.point + inHitTest.normal * 0.1f, Quaternion.LookRotation(inBullet.linkedAmmoData.impactUsesBulletNormal ? -inBullet.myTransform.forward : inHitTest.normal), inRoom.allDebris);
		}
		if (inHitTest.rigidbody != null) {
			// Loose bodies are pushed along the shot with force 2 + damage / 4, so damage 20 gives
			// 7.
			Toy_Main.ApplyRigidbodyHit(inHitTest.rigidbody, inBullet.myHitData.myDir * (2 + inDamage / 4), inHitTest.point);
		}

		if (inBulletHole){
			if (inHitTest.collider.tag == "GetsBulletHoles" || !inHitTest.rigidbody) {
				// The hole size is 0.15 + damage^0.6 * 0.35, capped at 5. Damage 32 gives 32^0.6 =
				// 8, so 0.15 + 2.8 = 2.95.
				CreateBulletHole(inHitTest.normal, inHitTest.point, inHitTest.collider.transform, Mathf.Min(5, 0.15f + Mathf.Pow(inDamage, 0.6f) * 0.35f), inRoom, BulletHoleCard, false);
			}
		}
		inBullet.impactAction?.Invoke(1f, inHitTest.point);
	}

	public static bool CheckAbsurdScaledObject (Vector3 inScale) {
		// True only when all three scale axes agree within 0.001.
		return Mathf.Abs(inScale.x - inScale.y) < 0.001f && Mathf.Abs(inScale.x - inScale.z) < 0.001f;
	}

	public static void CreateBulletHole(Vector3 inNormal, Vector3 inPoint, Transform inContainer, float inSize, Room_Main inRoom, StatCard_Textures inBulletHoles, bool rotateIfPossible) {
		// Containers without a renderer get no hole or scar.
		if (!inContainer.GetComponent<Renderer>()) {
			return;
		}

		// The small random push out from the surface keeps overlapping holes from sitting on the
		// same plane.
		GameObject bullethole = Instantiate(inBulletHoles.ContainerGameobject, inPoint + inNormal * (0.01f + PriteVan.randNum(100) * 0.0001f), Quaternion.LookRotation(-inNormal));
		bullethole.GetComponent<Renderer>().sharedMaterial = PriteVan.RandomElement(inBulletHoles.Materials);
		if (rotateIfPossible) {
			// A random spin is used only under a container with a scale of exactly one.
			if (inContainer.localScale == Vector3.one) {
				bullethole.transform.Rotate(0, 0, PriteVan.randNum(0, 360));
			}
		}
		bullethole.transform.parent = inContainer;
		// Parenting comes before scaling, so the hole takes on the container's transform and is
		// then scaled by inSize.
		bullethole.transform.localScale *= inSize;
		Decay_Manager.Condemn_BulletHoles(bullethole, inRoom);
	}

	public static void CreateAOE(Vector3 inPoint, Vector3 inNormal, StatCard_Explosion inExplosion, Room_Main inRoom, Target_Object inSource) {
		CreateAOE(inPoint, inNormal, inExplosion, inRoom, inSource, false, false, false);
	}

	public static void CreateAOE(Vector3 inPoint, Vector3 inNormal, StatCard_Explosion inExplosion, Room_Main inRoom, Target_Object inSource, bool ignoreInvincible, bool ignoreShooter = false) {
		CreateAOE(inPoint, inNormal, inExplosion, inRoom, inSource, ignoreInvincible, ignoreShooter, false);
	}

	/// <summary>
	/// Converts a stat card into ExplosionData and uses explosion bonuses, with one effect at the
	/// centre. A missing card does nothing.
	/// </summary>
	public static void CreateAOE(Vector3 inPoint, Vector3 inNormal, StatCard_Explosion inCard, Room_Main inRoom, Target_Object inSource, bool ignoreInvincible, bool ignoreShooter, bool ignoreFriendly) {
		if (!inCard) {
			return;
		}
		ExplosionData expData = new ExplosionData(
			inCard.Range, 
			inCard.Damage, 
			inCard.ArmorPiercing, 
			inCard.Ragdoll, 
			inCard.Dropoff, 
			inCard.RagdollYMultiplier, 
			inCard.Type, 
			inCard.ExplosionEffect, 
			inCard.FloorScar,
			inCard.HitThroughWalls,
			inCard.VictimsImmuneFallDamage,
			inCard.ExplosionSound,
			inCard.DamageOverTimeEffect
		);
		CreateAOE(inPoint, inNormal, expData, WeaponCategories.None, inRoom, inSource, ignoreInvincible, ignoreShooter, ignoreFriendly, false, null, CalculateBonusDamage_Explosion);
	}

	private static GameObject AoE_Visual;

	/// <summary>
	/// Splash from ammo that has no explosion card. It uses the bullet's damage and bullet bonuses,
	/// plays the effect on each victim, and scales a shared range visual to the radius.
	/// </summary>
	public static void CreateAOE(Vector3 inPoint, Vector3 inNormal, HitData inHitData, Item_Data_Ammo inAmmo, Room_Main inRoom, Target_Object inSource, bool ignoreInvincible, bool ignoreShooter, bool ignoreFriendly, List<Target_Object> invalidTargets) {
		ExplosionData expData = new ExplosionData(
			inAmmo.myAOERange,
			inHitData.myDamageBase,
			inHitData.myArmorPiercing,
			0,
			0,
			0,
			inHitData.myDamageType,
			inAmmo.myHitCharEffect,
			null,
			true,
			false,
			"",
			inAmmo.myCard_DoT
		);
		CreateAOE(inPoint, inNormal, expData, inHitData.myWeaponStats.WeaponCategory, inRoom, inSource, ignoreInvincible, ignoreShooter, ignoreFriendly, true, invalidTargets, CalculateBonusDamage_Bullet);
		// The visual prefab is loaded once and cached in a static field.
		AoE_Visual = AoE_Visual ?? Resources.Load("Effects/Effect_AoE_Range") as GameObject;
		Instantiate(AoE_Visual, inPoint, AoE_Visual.transform.rotation, inRoom.allDebris).transform.localScale = Vector3.one * inAmmo.myAOERange;
	}

	public struct ExplosionData {
		public float range;
		public float damage;
		public float armorPiercing;
		public float ragdoll;
		public float dropoff;
		public float ragdollYMultiplier;
		public DamageType type;
		public GameObject explosionEffect;
		public StatCard_Textures card_FloorScar;
		public bool hitThroughWalls;
		public bool victimsImmuneFallDamage;
		public string sound;
		public StatCard_DoT card_DoT;
		public ExplosionData (float inRange, float inDamage, float inPiercing, float inRagdoll, float inDropoff, float inRagdollYMult, DamageType inType, GameObject inExplodeEffect, StatCard_Textures inFloorScar, bool inHitThruWalls, bool inVictimFallDamageImmune, string inSound, StatCard_DoT inDOT) {
			range = inRange;
			damage = inDamage;
			armorPiercing = inPiercing;
			ragdoll = inRagdoll;
			dropoff = inDropoff;
			ragdollYMultiplier = inRagdollYMult;
			type = inType;
			explosionEffect = inExplodeEffect;
			card_FloorScar = inFloorScar.OrOverride();
			hitThroughWalls = inHitThruWalls;
			victimsImmuneFallDamage = inVictimFallDamageImmune;
			sound = inSound;
			card_DoT = inDOT;
		}
	}

	/// <summary>
	/// Static buffers shared by every CreateAOE call and cleared at the start of each one that
	/// finds colliders.
	/// </summary>
	private static HashSet<Target_Object> ignoreTargets = new HashSet<Target_Object>();
	private static List<PartLogger> allHitParts = new List<PartLogger>();
	private static List<MonoBehaviour> allDestructibleTargets = new List<MonoBehaviour>();
	public static void CreateAOE(
		Vector3 inPoint,
		Vector3 inNormal, 
		ExplosionData inExplosion, 
		WeaponCategories inWeaponCat, 
		Room_Main inRoom, 
		Target_Object inSource, 
		bool ignoreInvincible, 
		bool ignoreShooter, 
		bool ignoreFriendly,
		bool explodeEffectOnAllVictims,
		List<Target_Object> invalidTargets,
		CalculateBonusDamage inBonusCalculation
	) {
		if (!inRoom) {
			return;
		}
		// When effects go on each victim, the central effect is skipped.
		if (!explodeEffectOnAllVictims && inExplosion.explosionEffect) {
			Transform expParticle = Instantiate(inExplosion.explosionEffect, inPoint + inNormal * 0.1f, Quaternion.LookRotation(inNormal)).transform;
			expParticle.parent = inRoom.allDebris;
		}

		// The wake-up noise radius is five times the blast range.
		WakeupBang.CreateBang(inPoint, inPoint, inExplosion.range * 5, inSource, inRoom, 0.05f, false);

		if (inRoom == Cam_Main.currentRoom) {
			Audio_Manager.PlaySound( inExplosion.sound, inPoint );
			if (Cam_Main.ReturnCameraSees(inPoint)) {
				// Camera shake is damage^1.75, capped at 50. Damage 8 gives about 38, and damage
				// 10 gives about 56, which is capped to 50.
				float cameraDist = Mathf.Pow(inExplosion.damage, 1.75f);
				Cam_Main.CamShake(Mathf.Min(50, cameraDist), inPoint);
			}
		}

		RaycastHit checkFloorRay;
		// The scar ray starts 1 unit out along the normal and searches up to range + 1 on Terrain.
		// Only unscaled terrain gets a scar, of size range / 1.5 capped at 5.
		if (inExplosion.card_FloorScar && Physics.Raycast(inPoint + inNormal * 1, -inNormal, out checkFloorRay, inExplosion.range + 1, 1 << LayerMask.NameToLayer("Terrain")) && checkFloorRay.transform.localScale == Vector3.one) {
			CreateBulletHole(inNormal, checkFloorRay.point, checkFloorRay.transform, Mathf.Min(inExplosion.range/1.5f, 5), inRoom, inExplosion.card_FloorScar, true);
		}
		// Trigger colliders are included, since character part colliders may be triggers.
		Collider[] hitAll = Physics.OverlapSphere(inPoint, inExplosion.range, (1 << LayerMask.NameToLayer("CharacterHits")) | (1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("TerrainObstacle")), QueryTriggerInteraction.Collide);
		if (hitAll.Length == 0) {
			return;
		}

		ignoreTargets.Clear();
		allHitParts.Clear();
		allDestructibleTargets.Clear();
		if (invalidTargets != null) {
			ignoreTargets.UnionWith(invalidTargets);
		}
		HitData checkOutCollider = new HitData();
		for (int i = 0; i < hitAll.Length; i++) {
			if (hitAll[i].tag == "CharacterPart") {
				PartLogger check_part = hitAll[i].GetComponent<PartLogger>();
				// A part counts only if it is vital, is not the shooter's when the shooter is
				// excluded, and, when friendly fire is excluded, belongs to an attackable faction
				// or has no owner or source.
				if (check_part && check_part.AmVital && (!ignoreShooter || check_part.myOwner != inSource) && (!ignoreFriendly || !inSource || !check_part.myOwner || Combat_Manager.FactionIsAttackable(inSource, check_part.myOwner))) {
					if (!inExplosion.hitThroughWalls) {
						if (Physics.Raycast(inPoint, check_part.myTransform.position - inPoint, (inPoint - check_part.myTransform.position).magnitude, Cam_Main.sightBlockLayer | (1 << LayerMask.NameToLayer("Obstacle")))) {
							//Split the check apart, if anything is blocking check it. 
							continue;
						}
					}
					allHitParts.Add(check_part);
				}
			} else if (hitAll[i].tag == "AttackableObject") {
				TargetLink hitLink = hitAll[i].GetComponent<TargetLink>();
				// Each destructible object is damaged once, however many of its colliders are
				// inside the sphere.
				if (hitLink && !allDestructibleTargets.Contains(hitLink.myLinkedSource)) {
					allDestructibleTargets.Add(hitLink.myLinkedSource);
					// Falloff is damage * lerp(1, 1 - d / range, dropoff). With dropoff 1, a
					// target at half range takes half; with dropoff 0.5, a target at full range
					// takes half.
					float incomingDamage = inExplosion.damage * Mathf.Lerp( 1, 1 - (Vector3.Distance(inPoint, hitLink.myTransform.position)/inExplosion.range), inExplosion.dropoff);
					checkOutCollider = new HitData().SetValues(incomingDamage, inExplosion.armorPiercing, inExplosion.type, DamageSource.Explosion, hitLink.myTransform.position - inPoint, -1, hitLink.myTransform.position - (hitLink.myTransform.position - inPoint).normalized * 0.1f, inNormal, Factions.None, inSource, null);
					inBonusCalculation(checkOutCollider, inSource, inWeaponCat);
					hitLink.Contact(checkOutCollider);
				}
			}
		}

		//Sort by distance to origin
		if (inExplosion.dropoff > 0) {
			// Nearest first, so each owner is damaged through its closest part. ignoreTargets then
			// skips the owner's other parts.
			allHitParts.Sort(delegate (PartLogger a, PartLogger b) {
				return (inPoint - a.myTransform.position).sqrMagnitude.CompareTo((inPoint - b.myTransform.position).sqrMagnitude);
			});
		}

		foreach (PartLogger e in allHitParts) {
			// Adding the owner to ignoreTargets before damage limits each character to one hit per
			// blast, and it also keeps the listed invalid targets out.
			if (e && e.myOwner && !e.myOwner.AmDoorPath_Inside() && !ignoreTargets.Contains(e.myOwner)) {
				ignoreTargets.Add(e.myOwner);
				float usePercentDamage = 1;
				if (inExplosion.dropoff > 0) {
					Vector3 closestPoint = e.myCollider.ClosestPointOnBounds(inPoint);
					// Distance is taken to the closest point on the part's bounds rather than its
					// centre, so large parts near the blast take more.
					usePercentDamage = Mathf.Lerp(1, 1 - Vector3.Distance(inPoint, closestPoint)/inExplosion.range, inExplosion.dropoff);
				}
				float incomingDamage = inExplosion.damage * usePercentDamage;
				if (e.myType_Char && e.myOwner.MySquad != null) {
					incomingDamage = e.myType_Char.myOwner.MySquad.myDamageCheck_Explosions(incomingDamage, inSource, e.myOwner);
				}
				checkOutCollider = new HitData().SetValues(incomingDamage, inExplosion.armorPiercing, inExplosion.type, DamageSource.Explosion, e.myOwner.myTransform.position - inPoint, -1, e.myOwner.myTransform.position - (e.myOwner.myTransform.position - inPoint).normalized * 0.1f, inNormal, Factions.None, inSource, null);
				inBonusCalculation(checkOutCollider, inSource, inWeaponCat);
				if (ignoreInvincible) {
					checkOutCollider.ignoreInvincible = true;
					if (e.myOwner.ReturnAmInvincible()) {
						// Invincible targets get full armour piercing when the blast ignores
						// invincibility.
						checkOutCollider.myArmorPiercing = 1;
					}
				}
				if (Combat_CharacterHit.HitPart(e, checkOutCollider) && e.myType_Char) {
					float usePiercing = inExplosion.ragdoll * usePercentDamage;
					// Ragdoll force is the card's ragdoll value times the damage fraction, divided
					// by scale and doubled. It has to beat (scale - 1) * 10 + 0.05, so scale 1
					// needs just over 0.05 and scale 1.5 needs over 5.05.
					usePiercing = usePiercing / e.myOwner.MyScale * 2;
					if (usePiercing > (e.myOwner.MyScale - 1) * 10 + 0.05f) {
						Vector3 ragdollDirection = e.myTransform.position - inPoint;
						ragdollDirection.y *= inExplosion.ragdollYMultiplier;
						ragdollDirection.Normalize();
						// The push keeps direction away from the blast, with its vertical part
						// scaled by the card, and is then bent halfway toward straight up.
						ragdollDirection = Vector3.Lerp(ragdollDirection, Vector3.up, 0.5f);
						if (e.myOwner.AttemptRagdoll()) {
							e.myOwner.myAnimator.ApplyRagdollForce(ragdollDirection, usePiercing, e);
							e.myOwner.myType_Combatant.CalculateAndApplyRagdollTime();
							e.myOwner.safeFromFallDamage = inExplosion.victimsImmuneFallDamage;
						}
					}
					if (inExplosion.card_DoT) {
						DoT_Manager.AssignDoT(e.myType_Char.myChar, inExplosion.card_DoT);
					}
					if (inSource && e.myOwner.amRagdoll && !inSource.AmDead() && inSource.myController.DoBehavior_CombatEmotes() && Combat_Manager.FactionIsAttackable(inSource, e.myOwner)) {
						Controller_NPC.AttemptAddOneShot(inSource.myController, AI_OneShots.OS_Celebrate);
					}
					if (explodeEffectOnAllVictims && inExplosion.explosionEffect) {
						// Per-victim effects sit just outside the part on the blast side, pushed
						// out further for larger characters.
						Transform expParticle = Instantiate(inExplosion.explosionEffect, e.myTransform.position + (inPoint - e.myTransform.position).normalized * 0.2f * e.myOwner.MyScale, Quaternion.LookRotation(inPoint - e.myTransform.position)).transform;
						expParticle.parent = inRoom.allDebris;
					}
				}
			}
		}
	}

	/// <summary>
	/// Later hit handling and effects read the normal and point from myHitData, so this runs before
	/// each candidate is judged.
	/// </summary>
	public void MatchHitDataToColliderContact (RaycastHit inRH) {
		myHitData.myNormal = inRH.normal;
		myHitData.myHitLocation = inRH.point;
	}
	#endregion
	#region Hit Test Logic

	public static float defaultSegmentSize = 2;
	public static float defaultSweetSpotSize = 2.5f;
	public static int ReturnRangeIncrementFromGun(Target_Object inOwner, Weapon_Stats inGun, Vector3 aimSpot, bool useSegment1) {
		int calc = ReturnRangeIncrement(Vector3.Distance(inOwner.Position, aimSpot), ConvertGunRangeToDistance(inGun), defaultSweetSpotSize, defaultSegmentSize);
		// When segment 1 is not allowed, a result of 1 is promoted to 2.
		return (calc == 1 && !useSegment1) ? 2 : calc;
	}

	public static int ReturnRangeIncrementFromThrown(Combatant_Base inOwner, Weapon_Stats inThrown, Vector3 aimSpot) {
		// The overshoot past the owner's throw distance, clamped to 0 to 2 and floored, so the
		// result is 0, 1 or 2.
		return Mathf.FloorToInt( Mathf.Clamp((inOwner.Position - aimSpot).magnitude - inOwner.myType_Character.ReturnThrowDistance(inOwner.Position, aimSpot), 0, 2));
	}

	/// <summary>
	/// Counts distance bands outside the sweet spot: ceil(max(0, |spStart - d| - spClamp / 2) /
	/// outClamp). With spStart 10, spClamp 2.5 and outClamp 2, d 11 gives 0 and d 14 gives
	/// ceil(2.75 / 2) = 2.
	/// </summary>
	public static int ReturnRangeIncrement(float inDistance, float spStart, float spClamp, float outClamp) {
		return Mathf.CeilToInt( (Mathf.Max(0, Mathf.Abs(spStart - inDistance) - spClamp*0.5f))/outClamp);
	}
	public static float ConvertGunRangeToDistance(Weapon_Stats inGun) {
		return inGun.Range * 1.5f;
	}
	public bool AmAutoHit() {
		// Ammo that cannot be tac-dodged counts as auto-hit even when the flag is off.
		return myAutoHit || !CanPassThruTarget();
	}

	public bool CanPassThruTarget() {
		return linkedAmmoData.canTacDodgeMe;
	}

	private bool CheckCheatHit(Vector3 startCheck, Vector3 inDir, float inDistance) {
		// The hit helper only serves players, only when the game option is on, and only before the
		// bullet's lifetime has run out.
		if (!Game_Manager.gameOptions.Game_HitHelper_On || !myHitData.mySource || !myHitData.mySource.amPlayer || PriteVan.ScaledTimeSinceFrame(frame_Die) > 0) {
			return false;
		}
		float boxSize = 2;
		// A thin box centred halfway along the step and rotated to the camera, 2 units deep, picks
		// up character parts that the ray narrowly missed.
		Collider[] hitsInFrontOfBullet = Physics.OverlapBox(startCheck + inDir * inDistance/2, new Vector3(inDistance/2, 0.05f, boxSize), Cam_Main.gameCam.myTransform.rotation, 1 << LayerMask.NameToLayer("CharacterHits"));
		if (hitsInFrontOfBullet.Length != 0) {
			Plane camPlane;
			Vector3 raycastPlanePoint;
			float camRayLength;
			RaycastHit hitTrue;
			for (int i = 0; i < hitsInFrontOfBullet.Length; i++) {
				// false makes this only a query. ReturnCharacterHit does the real hit once a
				// contact is confirmed.
				if (ReturnCanHit(hitsInFrontOfBullet[i], false)) {
					camPlane = new Plane(Cam_Main.gameCam.myTransform.right, hitsInFrontOfBullet[i].bounds.center);
					if (camPlane.Raycast(new Ray(startCheck, inDir), out camRayLength)) {
						// The ray meets a plane through the part's centre, facing the camera's
						// right, and then backs up by the part's extent so the next ray starts
						// outside the part.
						camRayLength -= hitsInFrontOfBullet[i].bounds.extents.magnitude;
						raycastPlanePoint = startCheck + inDir * camRayLength;
						//And now test, strictly for hit results, from close to that point.
						if (hitsInFrontOfBullet[i].Raycast(new Ray(raycastPlanePoint, hitsInFrontOfBullet[i].bounds.center - raycastPlanePoint), out hitTrue, boxSize)) {
							MatchHitDataToColliderContact(hitTrue);
							myHitData.myRangeMod = AmAutoHit() ? -1 : ReturnRangeIncrement(Vector3.Distance(hitTrue.point, myOrigin), myRange, defaultSweetSpotSize, defaultSegmentSize);
							PartLogger hitPart = hitTrue.collider.GetComponent<PartLogger>();
							if (!hitPart) {
								Debug.LogWarning("ERROR: Bullet " + name + " tried to hit " + hitTrue.collider.name + " and cheat the hit, but it doesnt exist! Did its owner just die?", hitTrue.collider);
							} else {
								// Parts whose owner is in cover, intangible, invincible or already
								// dying are not hit by the helper.
								if (hitPart.myOwner && hitPart.myOwner.myState != StateList.Cover && !hitPart.myOwner.ReturnAmIntangible() && !hitPart.myOwner.ReturnAmInvincible() && !hitPart.myOwner.HaveRunKillMe && ReturnCharacterHit(hitPart)) {
									return true;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}
	#endregion
}
