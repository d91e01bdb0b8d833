using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class Target_Main : MonoBehaviour 
{
	public HashSet<Target_Main.TargetType> myTargetTypes = new HashSet<Target_Main.TargetType>();

	public enum TargetType
	{
		Beam,
		RayHitSpot,
		RayHitChars,
		FloorProxim,
		CrosshairProxim,
		TargetLock,
	}

	//target configuration
	Vector3 targetUp = Vector3.up;
	Vector3 targetForward = Vector3.forward;
	protected Transform myTransform;
	public static bool visibleTargetUI=true; //overall visible status, not auto-updating
	protected bool amEnabled=true; //local enabled status
	private List<Combatant_Base> taggedCharacters = new List<Combatant_Base>();

	private Vector3 targetPos;
	//targetting vars
	[NonSerialized] Controller_Player myLinkedController;
	[NonSerialized] Combatant_Base myLinkedCombatant;
	//UI vars
	public GameObject allContents;
	public GameObject myBase;
	public GameObject myBase_SquadOrders;
	public GameObject myBase_ControllerAim;
	public Projector myBase_Projector;
	public Transform myPointer;
	public Transform myNoAmmo;
	public Transform myAccuracy;
	public ParticleSystem myParticles;
	ParticleSystem.EmissionModule myParticleModule;
	public GameObject myBeam;
	public GameObject myBeamHead;
	public Renderer myBeamTransparent;
	public Renderer myBeamHeadTransparent;
	public XftWeapon.XWeaponTrail myTrail;
	[HideInInspector] public float myAccuracyMod=0;

	Color beam_Good = new Color(0.6f, 0.2f, 0);
	Color beam_Bad = new Color(1, 0, 0);
	//cast vars
	int myRange=0; //bullet range
	Renderer r_Pointer;
	Renderer r_NoAmmo;
	Renderer r_Base;
	Renderer r_Accuracy;
	Renderer r_Beam;
	Renderer r_BeamHead;
	Renderer r_BeamTrans;
	Renderer r_BeamHeadTrans;
	//dirty vars
	RaycastHit[] allRayHits;
	Char_PartLogger checkDudePart;
	float targetDistanceFromPlayer=0;
	Color newColor;
	bool wasNoAmmo=false;
	//all active targets
	public static List<Target_Main> allTargets = new List<Target_Main>();
	
	public SpriteRenderer SweetSpot; //SWEETSPOT options
	Transform SweetSpot_Parent;
	bool sweetSpotVisible = true;


	//setup stuff
	void Init() //called before target is initiated on Controller_Player
	{
		//catch UI elements
		r_Pointer = myPointer.GetComponent<Renderer>();
		r_NoAmmo = myNoAmmo.GetComponent<Renderer>();
		r_Beam = myBeam.GetComponent<Renderer>();
		r_BeamHead = myBeamHead.GetComponent<Renderer>();
		r_Base = myBase.GetComponent<Renderer>();
		r_Accuracy = myAccuracy.GetComponent<Renderer>();
		allTargets.Add(this); //requires r_ assignment

		//set other renderer vars
		r_Pointer.material.renderQueue=r_Accuracy.material.renderQueue=3051;
		Material mat1 = r_Base.material;
		Material mat2 = myBase_SquadOrders.GetComponent<Renderer>().material;
		mat1.renderQueue = mat2.renderQueue = 3051;
		r_Beam.sharedMaterial = r_Beam.material;
		r_BeamHead.sharedMaterial = r_BeamHead.material;
		myBeamTransparent.sharedMaterial = myBeamTransparent.material;
		myBeamHeadTransparent.sharedMaterial = myBeamHeadTransparent.material;
		myTrail.MyMaterial=Instantiate(myTrail.MyMaterial); //own copy of the trail material

		//set accuracy circle scale to normal
		ModifyAccuracyCircle(0);

		//set particle values
		myParticleModule = myParticles.emission;
		myParticleModule.enabled=false;

		UseSquadOrdersBase(false);
		UseControllerAimBase(false);

		myTransform = transform; //save important stuff
	}

	private void LateUpdate()
	{
		myBase.transform.rotation = Quaternion.Lerp(myBase.transform.rotation, Quaternion.LookRotation(targetUp, targetForward), targetDistanceFromPlayer/5);
		if ((!myLinkedCombatant) || myLinkedController == null)
		{
			DestroyTarget();
			return;
		}
		ApplyCharacterRecoil();
		ModifyAccuracyCircle(myAccuracyMod);
		myParticles.transform.forward = Vector3.up;
	}

	private void OnDestroy()
	{
		allTargets.Remove(this);
	}

	//interface
	public static void RoomTransition()
	{
		//static overwrite
		for (int i=0; i<allTargets.Count; i++)
		{
			if (allTargets[i])
			{
				allTargets[i].myTrail.enabled=false;
			}
		}
	}
	public static Target_Main CreateTarget(Controller_Player inController)
	{
		Target_Main newTarget = (Instantiate(Resources.Load("GUI/Target_Reticle")) as GameObject).GetComponent<Target_Main>();
		newTarget.Init();
		newTarget.InitSweetSpot();
		newTarget.myLinkedController = inController;
		newTarget.UpdateTargetData();
		//snap target to character position one time
		if (inController.myCombatant)
		{
			newTarget.myTransform.position = inController.myCombatant.myTransform.position + Vector3.forward*5;
		}
		return newTarget;
	}

	public void UpdateTargetData()
	{
		myLinkedCombatant = myLinkedController.myCombatant; //if in controller linkedTo a NEW character, whatev
		SweetSpot_Reconfigure();
		SetDefaultTargetTypes();
	}

	public void SetEnabled(bool setActive) //next frame I do not re-enable
	{
		if (amEnabled == setActive)
		{
			return;
		}
		allContents.SetActive(setActive);
		myTrail.enabled = setActive;
		myBeam.SetActive(setActive);
		amEnabled = setActive;
		SweetSpot_Reconfigure();
		ResetSweetSpotVisible(setActive);
	}
	public void DestroyTarget()
	{
		Destroy(SweetSpot_Parent.gameObject);
		Destroy(gameObject);
	}
	
	public void SetDefaultTargetTypes() //do before anything else perma
	{
		//called at init, or if a character's weapon changes..
		myTargetTypes = new HashSet<TargetType>(); //clear old types
		HashSet<TargetType> possibleTargetTypes = new HashSet<TargetType>();
		possibleTargetTypes.Add(TargetType.Beam);
		possibleTargetTypes.Add(TargetType.TargetLock);
		possibleTargetTypes.Add(TargetType.RayHitSpot);
		foreach (TargetType myType in possibleTargetTypes)
		{
			if (ReturnCanUseTargetType(myLinkedCombatant, myType))
			{
				myTargetTypes.Add(myType);
			}
		}
	}
	public void EnableTargetType(TargetType inType, bool inEnable)
	{
		if (!inEnable)
		{
			myTargetTypes.Remove(inType);
			return;
		}

		if (ReturnCanUseTargetType(myLinkedCombatant, inType))
		{
			myTargetTypes.Add(inType);
		}
	}
	public bool ReturnCanUseTargetType(TargetType inType)
	{
		return ReturnCanUseTargetType(myLinkedCombatant, inType);
	}
	public static bool ReturnCanUseTargetType(Combatant_Base inChar, TargetType inType)
	{
		switch (inType)
		{
			case TargetType.RayHitSpot:
				return (false);

			case TargetType.Beam:
				return inChar && Stats_Manager.HaveSkill(inChar, SkillsList.AimAssist);

			case TargetType.RayHitChars:
			case TargetType.FloorProxim:
			case TargetType.CrosshairProxim:
			default:
				return false;
		}
	}

	//persistent data call
	public void UpdatePosition(Vector3 inFloorPosition, Vector3 inFloorNormal, Vector3 inSource, Vector3 inPointerPosition)
	{
		if (!visibleTargetUI)
		{
			return;
		}
		//index = visual
		myTransform.position = inFloorPosition; 
		targetDistanceFromPlayer = (myTransform.position - inSource).magnitude;
		targetUp = Vector3.Lerp(targetUp, inFloorNormal, .35f);
		targetForward = myLinkedCombatant? myTransform.position - myLinkedCombatant.Position : Vector3.forward;
		targetForward.y = 0;
		//index = cast
		allRayHits = Physics.RaycastAll(inSource, inPointerPosition - inSource, (inPointerPosition - inSource).magnitude, Cam_Main.bulletPathLayer);
		Array.Sort(allRayHits, PriteVan.CompareRayDistance);
		RaycastHit myHit = new RaycastHit();
		checkDudePart = null;
		for (int i=0; i<allRayHits.Length; i++)
		{
			//ensure enemy
			if (allRayHits[i].collider.tag=="CharacterPart")
			{
				checkDudePart = allRayHits[i].collider.GetComponent<Char_PartLogger>();
				if (checkDudePart && checkDudePart.myChar)
				{
					if (!Combat_Manager.FactionIsAttackable(myLinkedCombatant, checkDudePart.myChar))
					{
						continue;
					}
				}
			}
			myHit = allRayHits[i];
			break;
		}

		myPointer.position = myHit.point!=Vector3.zero? myHit.point : inPointerPosition;
		myPointer.localScale = Vector3.one*Mathf.Max((myPointer.position - Cam_Main.gameCam.myTransform.position).magnitude/40f, .8f);
		if (myHit.point != Vector3.zero)
		{
			myBeamHead.transform.position = myHit.point;
		}
		else
		{
			myBeamHead.transform.position = myPointer.transform.position;
		}
		myBeamHead.transform.forward = myBeam.transform.position - inSource;
		myBeam.transform.localScale = new Vector3(1, 1, Mathf.Min((myBeamHead.transform.position - inSource).magnitude*.95f,15));
		myPointer.forward = myPointer.position - Cam_Main.gameCam.myTransform.position;
		myNoAmmo.forward = myNoAmmo.position - Cam_Main.gameCam.myTransform.position;
	}

	//update color
	public void SetColorByPlayer(bool inAmMultiplayer)
	{
		Color playerColor;
		if (inAmMultiplayer)
		{
			playerColor = myLinkedController.ReturnPlayerColor();
			SweetSpot.color = playerColor;
			r_Pointer.sharedMaterial.SetColor("_MainColor", playerColor+Color.white*.2f);
			r_Base.sharedMaterial.SetColor("_MainColor", playerColor+Color.white*.2f);
			r_Beam.sharedMaterial.SetColor("_MainColor", playerColor*.75f);
			r_BeamHead.sharedMaterial.SetColor("_MainColor", playerColor*.75f);
			myBeamTransparent.sharedMaterial.SetColor("_MainColor", playerColor*.75f);
			myBeamHeadTransparent.sharedMaterial.SetColor("_MainColor", playerColor*.75f);
			myTrail.MyMaterial.SetColor("_MainColor", playerColor);
		}
		else
		{
			SweetSpot.color = Color.green;
			myPointer.GetComponent<Renderer>().material.color = new Color(1,.3f,0);
			myBase.GetComponent<Renderer>().material.color = new Color(1, .3f, 0);
			Material brt = myBeam.GetComponent<Renderer>().material;
			Material bht = myBeamTransparent.GetComponent<Renderer>().material;
			Color orange;
			myBeamHead.GetComponent<Renderer>().material.color = orange = myBeamHeadTransparent.GetComponent<Renderer>().material.color = new Color(1, .3f, 0)*.75f;
			bht.color = brt.color = orange;
		}
	}

	public void UseSquadOrdersBase(bool inActive)
	{
		myBase.SetActive(!inActive);
		myBase_SquadOrders.SetActive(inActive);
	}

	public void UseControllerAimBase(bool inActive)
	{
		myBase_ControllerAim.SetActive(inActive);
		myBeamHead.SetActive(!inActive && myTargetTypes.Contains(TargetType.Beam));
	}

	//behaviors
	public void ModifyAccuracyCircle(float inFloat)
	{
		inFloat = Mathf.Pow(inFloat, .6f); //recoil visually accelerates, and accelerates quicker to max
		myAccuracy.localScale = Vector3.Lerp(myAccuracy.localScale, Vector3.one*.1f + Vector3.one*inFloat, 20*Game_Manager.timeReal); //matched shader
		newColor = r_Accuracy.sharedMaterial.GetColor("_MainColor");
		newColor.a = Mathf.Lerp(0, 0.4f, myAccuracy.localScale.x*.5f -.5f);
		r_Accuracy.sharedMaterial.SetColor("_MainColor", newColor);
	}
	public void ApplyCharacterRecoil()
	{
		myAccuracyMod = .05f*myLinkedCombatant.MyRecoil;
	}
	public void ApplyAllColorsAndRenderers(int inRange, Item_Held inWeapon)
	{

		//ammo renderers
		bool newAmmoSituation = inWeapon.HaveAmmo(myLinkedCombatant);
		if (newAmmoSituation != wasNoAmmo)
		{
			r_Pointer.enabled = newAmmoSituation;
			r_NoAmmo.enabled = !newAmmoSituation;
		}
		wasNoAmmo = newAmmoSituation;
	}

	//statics
	public static void ToggleTargetVisible_UI_Menu(bool inVisible)
	{
		visibleTargetUI = inVisible;
		for (int i = 0; i < allTargets.Count; i++)
		{
			allTargets[i].ToggleTargetVisible(inVisible);
			//pair with healthbar
			if (allTargets[i].myLinkedCombatant.myHealthUI && allTargets[i].myLinkedCombatant.myHealthUI.AmPlayer())
			{
				UI_Game_PlayerStats statMe = allTargets[i].myLinkedCombatant.myHealthUI as UI_Game_PlayerStats;
				if (statMe.linkedSelector)
				{
					statMe.linkedSelector.gameObject.SetActive(inVisible);
				}
			}
		}
	}

	public void ToggleTargetVisible(bool inVisible)
	{
		inVisible &= visibleTargetUI;
		SetEnabled(inVisible);
	}

	//SWEETSPOT methods
	protected void InitSweetSpot()
	{
		SweetSpot_Parent = new GameObject().transform;
		SweetSpot_Parent.name = "SweetSpot_Parent";
		SweetSpot.transform.SetParent(SweetSpot_Parent);
		SweetSpot_Parent.gameObject.SetActive(false);
	}

	public void RefreshSweetSpotVisible()
	{
		
		ResetSweetSpotVisible(true);
	}

	bool ResetSweetSpotVisible(bool inVisible)
	{
		inVisible &= Game_Manager.gameOptions.UI_Hud_Enabled;
		inVisible &= amEnabled;
		inVisible &= WeaponIsSweetSpotValid(myLinkedCombatant.ReturnUsedWeapon()) && myLinkedCombatant.ReturnUsedWeapon().LinkedHeld.HaveAmmo();
		inVisible &= myLinkedCombatant.can_SweetSpot;

		if (inVisible != sweetSpotVisible && SweetSpot_Parent)
		{
			SweetSpot_Parent.gameObject.SetActive(inVisible);
		}
		sweetSpotVisible = inVisible;
		
		return inVisible;
	}

	bool WeaponIsSweetSpotValid(Weapon_Stats inWeapon)
	{
		return !inWeapon.LinkedHeld.ReturnAmMeleeOrThrown();
	}

	//call by previous
	public void SweetSpot_Reconfigure() //update barrel to character distance
	{
		if (!myLinkedCombatant)
		{
			return;
		}
		Weapon_Stats usedWeapon = myLinkedCombatant.ReturnUsedWeapon();
		bool validWeapon = WeaponIsSweetSpotValid(usedWeapon);
		ResetSweetSpotVisible(validWeapon);
		if (!validWeapon)
		{
			return;
		}
		SweetSpot.size = new Vector2(Bullet_Main.defaultSweetSpotSize, 1);
		SweetSpot.transform.localPosition = Vector3.forward*Bullet_Main.ConvertGunRangeToDistance(usedWeapon) + Vector3.up*.05f;
		SweetSpot_Update(myLinkedCombatant.myTransform.position, myTransform.position);
	}

	//call from outside
	protected void SweetSpot_Update(Vector3 characterSource, Vector3 inPointAt)
	{
		try
		{
			SweetSpot_Parent.position = characterSource;
			SweetSpot_Parent.rotation = Quaternion.LookRotation(inPointAt - characterSource, Vector3.Lerp(Vector3.up, -Cam_Main.gameCam.myTransform.forward, .5f));
		}
		catch { }
	}
		
	//static
	const float closestTargetRange = 2.0f; //size in p-world
	public static void SetCharacterAim(Controller_Player C, Target_Main inReticle, Vector3 inPoint, Vector3 inNormal, bool holdHeadshot)
	{
		if (!inReticle.isActiveAndEnabled) 
		{
			//WARNING: Failure point. Not hooked up to Act_Attacker shoot check, 
			//so you can keep shooting without a reticle, but the shot will not go off.
#if UNITY_EDITOR_WIN
			Debug.LogError("Warning: Reticle not active & enabled");
#endif
			return;
		}
		//try render targetSpot
		C.lockTarget = Combat_Manager.ReturnClosestTarget(C.myOwner, inPoint, closestTargetRange * C.lockOnTargetRange, Combat_Manager.TargetType.Foe, Combat_Manager.CheckVsParameter_AutoAimTarget);
		int newRange = 2;
		ApplyAimLimits(C.myCombatant, C.lockTarget ?? C.myCombatant, inPoint, closestTargetRange * C.lockOnTargetRange, holdHeadshot); //also save for pathfinding 
		if (C.lockTarget && C.lockTarget != C.myKillTarget)
		{
			AI_Manager.SetKillTarget(C, C.lockTarget);
		}
		Vector3 inSource;
		if (C.myCombatant.ReturnUsedWeapon().AmRanged)
		{
			inSource = C.myCombatant.ReturnUsedWeapon().Return_Shoot().position;
		}
		else
		{
			inSource = C.myCombatant.myAnimator.ReturnPivotPoint().position; //closeEnough visually
		}
		inReticle.UpdatePosition(inPoint, inNormal, inSource, C.myCombatant.aim_PreFinal);
		inReticle.ApplyAllColorsAndRenderers(newRange, C.myCombatant.ReturnUsedWeapon().LinkedHeld);

		//SWEETSPOT
		if (C.myCombatant.can_SweetSpot && C.myCombatant.myTransform.position != inPoint) 
		{
			inReticle.SweetSpot_Update(C.myCombatant.myTransform.position, inPoint);
		}
	}

	public static void ApplyAimLimits(Target_Object inChar, Target_Object inTarget, Vector3 inAimAtFloor, float inTargetRange, bool amHeadshot)
	{
		float lockOnAimProportion = (inChar==inTarget) ? 0 : (inAimAtFloor - inTarget.myTransform.position).magnitude/inTargetRange/inTarget.MyScale;
		lockOnAimProportion = 1 - Mathf.Pow(lockOnAimProportion, 3);
		ApplyAimLimits(inChar, inTarget, inAimAtFloor, amHeadshot, lockOnAimProportion);
	}

	public static void ApplyAimLimits(Target_Object inChar, Target_Object inTarget, Vector3 inAimAtFloor, bool amHeadshot = false, float lerpToLockOnAim = 1f)
	{
		Vector3 inAimFinal = inAimAtFloor;
		if (inChar.pathLock == Pathfind_Main.PathLock.Locked || (!inTarget) || inTarget.failsafe_InitAimColliders==false)
		{
			//ignor the enemy actually, just shoot in frontOfMe
			inAimFinal = inChar.ReturnAimPoint_Default().position + inChar.myTransform.forward*3; 
		}
		else
		{
			try
			{
				//move it targets y
				amHeadshot &= Stats_Manager.HaveSkill(inChar, SkillsList.Headshot);
				inAimFinal.y += (amHeadshot? inTarget.ReturnAimCollider_Head() : inTarget.ReturnAimCollider_Default()).bounds.center.y - inTarget.myTransform.position.y;
				//move it away from charasters
				inAimAtFloor += (amHeadshot? inChar.ReturnAimCollider_Head() : inChar.ReturnAimCollider_Default()).bounds.center - inChar.myTransform.position;
				inAimFinal = Vector3.Lerp(inAimAtFloor, inAimFinal, lerpToLockOnAim);
			}
			catch (Exception e)
			{
				Debug.LogError("ERROR: Targetting error in Target_Main\n" + e);
			}
		}
        
		inChar.aim_PreFinal = inAimFinal;
		//fix for too close enemies
		inAimFinal = CorrectAimForCloseness(inChar, inAimFinal, inAimFinal.y);
		inChar.aim_FinalLastFrame = inChar.aim_Final;
		inChar.aim_Final = inAimFinal;
	}

	public static Vector3 CorrectAimForCloseness(Target_Object inChar, Vector3 aimTarget, float inFloorY)
	{
		float minInRange = 2 + inChar.MyScale + inChar.ReturnUsedWeapon().Length_Full;
		if (PriteVan.CheckInRange(aimTarget, inChar.ReturnAimPoint_Default().position, minInRange))
		{
			aimTarget = (aimTarget - inChar.ReturnAimPoint_Default().position).normalized * minInRange + inChar.myTransform.position; //generic axis correction
			aimTarget.y = inFloorY;
		}
		return aimTarget;
	}

	//geometric
	public static Vector3 CorrectAimForTurret(Combatant_Base inChar, Vector3 aimTarget, Vector3 aimTargetPrev, float inTimeScaleToUse)
	{
		if (inChar.myTurretAimSpeed >= 1)
		{
			return aimTarget;
		}
		//calculate
		Vector3 aimTargetPrevCorrect = aimTargetPrev - inChar.myTransform.position;
		Vector3 aimTargetCorrect = aimTarget - inChar.myTransform.position;
		aimTargetCorrect = Vector3.RotateTowards(aimTargetPrevCorrect, aimTargetCorrect, inChar.myTurretAimSpeed * 90 * Mathf.Deg2Rad * inTimeScaleToUse / 10, 1);
		return inChar.myTransform.position + aimTargetCorrect;
	}

}
