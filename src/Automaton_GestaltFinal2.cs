/*
 * Runs the final Gestalt boss body: Init puts it in the sky arena, creates a
 * Controller_GestaltFinal2 and prepares the room. Each update keeps it between the outer
 * PhasePoints1 markers, blends the wing layer and steers any active fire beam. The public attack
 * methods share state such as currentLedge, BeamWarning and amFireBeam, so they need a set order:
 * TeleportToLedge before the FlameLedge steps, and BeamPrep before BeamStart and
 * BeamHazard_Update. Each lost corpus raises myAdvancement, which picks the cutscene, back
 * tanglers and animation speed, and the third loss starts the death path.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_GestaltFinal2 : Automaton_Base
{
	/// <summary>
	/// Lockers that the controller refills and reopens during the fight and that PrepEndLaser
	/// resets.
	/// </summary>
	public List<Addon_LockerStorage> JebWeapons = new List<Addon_LockerStorage>();
	public Toggleable_Main[] Dev_ToggleablesOn;
	[Space(20f)][Header("	-----GESTALT-----")]
	public GameObject[] MyBlockers;
	public Transform PlayVoiceFrom;
	public ParticleSystem BreathEffect;
	public XftWeapon.XWeaponTrail[] WingTrails;
	public GameObject WingCreateEffect;
	public GameObject[] BackTanglers;
	public GameObject BeamWeapon;
	public ParticleSystem BeamBreath;
	public Hazard_Flame[] SideFlameAreas;
	public Animator[] SideFlameWarnings;
	public ParticleSystem RubbleParticles;
	[Space(10f)] [FMODUnity.EventRef] public string FireShootSFX;
	public GameObject FirebeamLoop;
	public Hazard_Flame FirebeamHit;
	public Camera_Area CamArea_Default;
	public Camera_Area CamArea_LedgeFire;
	public Cutscene.Cutscene_Instance[] CorpusCutscenes;
	public Material SkyboxMaterial;
	public Toggleable_Progressive_DissonanceFork LinkedFork;
	public Toggleable_Main NextGestalt;
	public GameObject LinkedLightning;
	public Collider aimAssist;
	private bool floatToCenter;
	[HideInInspector] public bool WingsDisabled;
	private float wingLayerWeight;
	/// <summary>
	/// Index picked by TeleportToLedge into PhasePoints2, which also indexes SideFlameWarnings and
	/// SideFlameAreas, so those arrays must line up with PhasePoints2.
	/// </summary>
	private int currentLedge;
	/// <summary>
	/// Transform the beam points at and stretches to each update while amFireBeam is set.
	/// </summary>
	private Transform fireBeamAimObj;
	private bool amFireBeam;
	private Hazard_Warning BeamWarning;
	/// <summary>
	/// Scaled scene time of the last dodge, used as the cooldown start in DecideLastMinuteDodge.
	/// </summary>
	private float frame_LastDodge;

	public override void Init(Room_Main inRoom)
	{
		base.Init(inRoom);
		// The controller must exist before SetConnection, which puts the controller into its Start
		// phase.
		myController = Controller_Base.NewController<Controller_GestaltFinal2>();
		myController.SetConnection(this);
		// Marks the corpus returned by Health_Manager.ReturnActiveCorpusIndex as broken, asking
		// for the index again on each of three passes.
		for (int i = 0; i < 3; i++)
		{
			MyCorpusTrack[Health_Manager.ReturnActiveCorpusIndex(this)].amBroken = true;
		}
		if (myHealthUI)
		{
			myHealthUI.LostCorpus();
		}
		for (int j = 0; j < BackTanglers.Length; j++)
		{
			BackTanglers[j].SetActive(false);
		}
		for (int k = 0; k < WingTrails.Length; k++)
		{
			WingTrails[k].enabled = false;
		}
		WingCreateEffect.SetActive(false);
		// Starts in Emote, so TeleportToSky uses the centre point PhasePoints1[1] until the state
		// changes.
		SetState(StateList.Emote);
		myTransform.position = PhasePoints1[1].myPosition;
		CamArea_Default.SetOn(true);
		myRoom.ResetDistanceBox(2000f);
		for (int l = 0; l < Dev_ToggleablesOn.Length; l++)
		{
			Dev_ToggleablesOn[l].SetState(true);
		}
		for (int m = 0; m < MyBlockers.Length; m++)
		{
			MyBlockers[m].SetActive(true);
		}
		// Node paths are rebuilt after the blockers are switched on so pathing sees them.
		myRoom.ResetAllNodePaths(true);
		RenderSettings.skybox = SkyboxMaterial;
		LinkedFork.Phase_Gestalt2();
		Career_Data.RefreshSquad(new List<Career_Data.RefreshList>
		{
			Career_Data.RefreshList.CorpusByDifficulty,
			Career_Data.RefreshList.TacBar,
			Career_Data.RefreshList.Trauma
		}, true);
		myRoom.ResetAllNodePaths();
	}

	protected override void UpdateFunction()
	{
		base.UpdateFunction();
		if (floatToCenter)
		{
			// Drifts at 0.1 units per scaled tick toward PhasePoints3[0], with no clamp on x.
			myTransform.position = Vector3.MoveTowards(myTransform.position, PhasePoints3[0].myPosition, 0.1f * Game_Manager.timeScaled);
		}
		else
		{
			// Clamps x between PhasePoints1[0] and PhasePoints1[2]; y and z are left free.
			if (myTransform.position.x < PhasePoints1[0].myPosition.x)
			{
				myTransform.position = new Vector3(PhasePoints1[0].myPosition.x, myTransform.position.y, myTransform.position.z);
			}
			if (myTransform.position.x > PhasePoints1[2].myPosition.x)
			{
				myTransform.position = new Vector3(PhasePoints1[2].myPosition.x, myTransform.position.y, myTransform.position.z);
			}
		}
		// The wing layer ramps by 0.05 per scaled tick, so at timeScaled 1 it takes 20 ticks to go
		// from 0 to 1; it fades out in Base state or while WingsDisabled is set.
		wingLayerWeight = Mathf.MoveTowards(wingLayerWeight, (myState == StateList.Base || WingsDisabled) ? 0 : 1, 0.05f * Game_Manager.timeScaled);
		myAnimator.myAnim.SetLayerWeight(1, wingLayerWeight);
		if (amFireBeam)
		{
			UpdateFireBeam();
		}
	}

	public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
	{
		base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);
		// Volume is 0.75 - 0.75/inDmg: 3 damage gives 0.5, 1 damage gives 0, and large hits
		// approach 0.75.
		Audio_Manager.PlaySound(Audio_Manager.HitSounds.Crit, (bool)Controller_Base.PlayerOne ? Controller_Base.PlayerOne.Position : Cam_Main.gameCam.viewPosition, 0.75f - 0.75f / inDmg);
	}

	public override void LostACorpus()
	{
		base.LostACorpus();
		// Raised before anything else reads it, so the first loss gives 1 and picks
		// CorpusCutscenes[0].
		myController.myType_Automaton.myAdvancement++;
		// Stops any beam or ledge flame that is running when the corpus breaks.
		BeamEnd();
		LinkedLightning.SetActive(true);
		if (myController.myType_Automaton.myAdvancement > 0)
		{
			CorpusCutscenes[myController.myType_Automaton.myAdvancement - 1].gameObject.SetActive(true);
			CorpusCutscenes[myController.myType_Automaton.myAdvancement - 1].enabled = true;
		}
		// Losses one and two switch on a pair of back tanglers: advancement 1 turns on indices 1
		// and 0, advancement 2 turns on 3 and 2. Losses from the third on take the death path.
		if (myController.myType_Automaton.myAdvancement < 3)
		{
			BackTanglers[2 * myController.myType_Automaton.myAdvancement - 1].SetActive(true);
			BackTanglers[2 * myController.myType_Automaton.myAdvancement - 2].SetActive(true);
			SetState(StateList.Stun);
			// Each loss adds 0.3 to phaseMult and 0.1 to attackSpeed, so the animations keep
			// speeding up.
			myAnimator.myAnim.SetFloat("phaseMult", myAnimator.myAnim.GetFloat("phaseMult") + 0.3f);
			myAnimator.myAnim.SetFloat("attackSpeed", myAnimator.myAnim.GetFloat("attackSpeed") + 0.1f);
			myAnimator.SetLayerAnimationFade("Harm" + myController.myType_Automaton.myAdvancement, 0.05f);
			if (!Controller_Base.PlayerOne.AmDead())
			{
				AI_Manager.SetKillTarget(myController, Controller_Base.PlayerOne);
			}
		}
		else
		{
			MakeInvincible();
			KillMe();
			floatToCenter = true;
			VoiceEvent(6);
			LinkedFork.Phase_Gestalt2_b();
		}
		// Speed[0] grows by 2 on every loss, including the final one.
		Speed[0] += 2f;
	}

	protected override void PlayFootstep(int inFoot, bool runStep)
	{
		Audio_Manager.PlaySound(footstepAudio[0], PlayVoiceFrom.position);
	}

	public override void VoiceEvent(int i)
	{
		Audio_Manager.PlaySound(VoiceList[(VoiceTypes)i], PlayVoiceFrom.position, 0.35f);
		// Every voice line also plays the breath particles.
		BreathEvent();
	}

	public void BreathEvent()
	{
		BreathEffect.gameObject.SetActive(true);
		BreathEffect.Play();
	}

	public override void EndAction()
	{
		base.EndAction();
		EndHeadTracking();
	}

	public void CreateWings()
	{
		WingTrails[0].enabled = (WingTrails[1].enabled = true);
		WingCreateEffect.SetActive(true);
	}

	/// <summary>
	/// Left empty; EndAction calls it after the base action ends.
	/// </summary>
	public void EndHeadTracking()
	{
	}

	public void FireballAttack()
	{
		// Aims at PlayerOne if present, or else at any foe within 150 units of the voice point.
		AI_Manager.SetKillTarget(myController, (bool)Controller_Base.PlayerOne ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(this, PlayVoiceFrom.position, 150f, Combat_Manager.TargetType.Foe));
		if ((bool)myController.myKillTarget)
		{
			aim_Intended = myController.myKillTarget.lastStandPos;
			Target_Main.ApplyAimLimits(this, myController.myKillTarget, aim_Intended);
			// Points the muzzle at aim_Final, which is read after ApplyAimLimits has been called.
			Weapons_Gun[0].RangedPoints[0].forward = aim_Final - Weapons_Gun[0].RangedPoints[0].position;
		}
		else
		{
			// With no target the aim falls back to the voice point itself.
			aim_Intended = PlayVoiceFrom.position;
		}
		FireRound(Weapons_Gun[0]);
		// WingCreateEffect is reused as a muzzle flash; the clone is parented under the room's
		// debris and stopAction Destroy removes it once its particles stop.
		ParticleSystem.MainModule main = Object.Instantiate(WingCreateEffect, Weapons_Gun[0].RangedPoints[0].position, Weapons_Gun[0].RangedPoints[0].rotation, myRoom.allDebris).GetComponent<ParticleSystem>().main;
		main.stopAction = ParticleSystemStopAction.Destroy;
		Audio_Manager.PlaySound(Weapons_Gun[0].myDataRanged.myShootSoundPath, PlayVoiceFrom.position);
	}

	public void TeleportToLedge()
	{
		// While on a ledge the boss is unbreakable, and TeleportToSky undoes this.
		MakeUnbreakable();
		// currentLedge stays set after this call, and the FlameLedge methods read it.
		currentLedge = PriteVan.randNum(0, PhasePoints2.Count - 1);
		myTransform.position = PhasePoints2[currentLedge].myPosition;
		WingsDisabled = false;
		CamArea_LedgeFire.SetOn(true);
		myAnimator.NoHeadLookAtTarget = true;
		aimAssist.enabled = false;
	}

	public void TeleportToSky()
	{
		EndUnbreakable();
		// In Emote state it always returns to the centre point; in any other state it picks a
		// random PhasePoints1 entry.
		myTransform.position = ((myState == StateList.Emote) ? PhasePoints1[1].myPosition : PriteVan.RandomElement(PhasePoints1).myPosition);
		WingsDisabled = false;
		CamArea_LedgeFire.SetOn(false);
		myAnimator.NoHeadLookAtTarget = false;
		aimAssist.enabled = true;
	}

	public void FlameLedge_Warn()
	{
		// The warning animator for the current ledge is shown before the flame fires.
		SideFlameWarnings[currentLedge].gameObject.SetActive(true);
		SideFlameWarnings[currentLedge].SetBool("ToggleMe", true);
	}

	public void FlameLedge()
	{
		SideFlameWarnings[currentLedge].SetBool("ToggleMe", false);
		SideFlameAreas[currentLedge].SetState(true);
		Audio_Manager.PlaySound(FireShootSFX, SideFlameWarnings[currentLedge].transform.position, 1.5f, myRoom);
		// The beam aims at the flame area with no looping sound, unlike the beam attack.
		StartFirebeam(SideFlameAreas[currentLedge].myTransform, false);
	}

	/// <summary>
	/// Turns off both the ledge flame and the beam that FlameLedge started.
	/// </summary>
	public void FlameLedgeDone()
	{
		SideFlameAreas[currentLedge].SetState(false);
		EndFirebeam();
	}

	private void StartFirebeam(Transform aimAt, bool soundEmitterOn)
	{
		BeamWeapon.gameObject.SetActive(true);
		BeamBreath.gameObject.SetActive(true);
		BeamBreath.Play();
		if (soundEmitterOn)
		{
			FirebeamLoop.SetActive(true);
		}
		// A shake of 15 marks the start of the beam; UpdateFireBeam then shakes by 5 every update.
		Cam_Main.CamShake(15f);
		myAnimator.NoHeadLookAtTarget = true;
		// Must be set before amFireBeam, because UpdateFireBeam reads fireBeamAimObj on the next
		// update.
		fireBeamAimObj = aimAt;
		amFireBeam = true;
	}

	private void EndFirebeam()
	{
		BeamWeapon.gameObject.SetActive(false);
		BeamBreath.Stop();
		FirebeamLoop.SetActive(false);
		amFireBeam = false;
	}

	private void UpdateFireBeam()
	{
		Cam_Main.CamShake(5f);
		// The beam's up axis points at the target, and its y scale is distance / 105: a target 210
		// units away gives a y scale of 2.
		BeamWeapon.transform.up = fireBeamAimObj.position - BeamWeapon.transform.position;
		Vector3 localScale = BeamWeapon.transform.localScale;
		localScale.y = (fireBeamAimObj.position - BeamWeapon.transform.position).magnitude / 105f;
		BeamWeapon.transform.localScale = localScale;
	}

	public void BeamPrep()
	{
		Target_Object inAttack_Target = (bool)Controller_Base.PlayerOne ? Controller_Base.PlayerOne : Combat_Manager.ReturnAnyTarget(this, myTransform.position, 200f, Combat_Manager.TargetType.Foe);
		// The warning starts at the target's last stand position, or at PhasePoints2[1] when there
		// is no target, and moves each tick through BeamHazard_Update.
		BeamWarning = Hazard_Warning.NewWarning(null, myRoom, inAttack_Target, inAttack_Target ? inAttack_Target.lastStandPos : PhasePoints2[1].myPosition, 1f, -1f, 0f, BeamHazard_Update);
		// The starting heading follows the target's movement direction with the vertical part
		// removed.
		BeamWarning.myVelocity = inAttack_Target.myRigidbody.velocity.normalized;
		BeamWarning.myVelocity.y = 0f;
	}

	public void BeamStart()
	{
		// Needs the BeamWarning made by BeamPrep, whose transform the beam follows.
		StartFirebeam(BeamWarning.myTransform, true);
		FirebeamHit.gameObject.SetActive(true);
		FirebeamHit.SetState(true);
		FirebeamHit.myTransform.position = BeamWarning.myTransform.position;
		BeamWarning.myAnimator.SetBool("ToggleMe", false);
		RubbleParticles.Play(true);
	}

	public void BeamHazard_Update(Hazard_Warning inWarning)
	{
		// Turns the warning's step toward the target by at most 0.03 radians per scaled tick. The
		// step length jumps straight to 0.14 before the beam fires and to 0.075 while it fires,
		// because maxMagnitudeDelta 999 allows any change.
		inWarning.myVelocity = Vector3.RotateTowards(target: (inWarning.myLinkedTarget.lastStandPos - inWarning.myTransform.position).normalized * (amFireBeam ? 0.075f : 0.14f), current: inWarning.myVelocity, maxRadiansDelta: Game_Manager.timeScaled * 0.03f, maxMagnitudeDelta: 999f);
		inWarning.myTransform.position += inWarning.myVelocity;
		// The hit hazard follows the warning only while it is active and up.
		if (FirebeamHit.gameObject.activeSelf && FirebeamHit.amUp)
		{
			FirebeamHit.myTransform.position = inWarning.myTransform.position;
		}
		// Head look, intended aim and final aim all follow the moving warning.
		lookPoint = (aim_Intended = (aim_Final = inWarning.myTransform.position));
	}

	public void BeamEnd()
	{
		EndFirebeam();
		// LostACorpus calls this even when no beam was prepared, so the warning is checked before
		// WarningDone is called.
		if ((bool)BeamWarning && (bool)BeamWarning.gameObject)
		{
			BeamWarning.WarningDone(false);
		}
		if ((bool)FirebeamHit.myTransform)
		{
			FirebeamHit.SetState(false);
		}
	}

	public void HandEvent()
	{
		// Every foe within 100 units of the voice point is targeted.
		List<Target_Object> list = Combat_Manager.ReturnAllTargetsInRange(this, PlayVoiceFrom.position, 100f, Combat_Manager.TargetType.Foe);
		for (int i = 0; i < list.Count; i++)
		{
			// For each target, three rounds go from each of the muzzles of Weapons_Gun[2] and [3],
			// all fired by Weapons_Gun[4]: six rounds per target.
			for (int j = 2; j <= 3; j++)
			{
				for (int k = 0; k <= 2; k++)
				{
					aim_Intended = list[i].lastStandPos;
					Target_Main.ApplyAimLimits(this, list[i], aim_Intended);
					// The direction is random in the up/right plane with a backward tilt of 0 to
					// 1, and y is forced non-negative so no shot points downward.
					Vector3 normalized = (Vector3.up * PriteVan.randNum(-1f, 1f) + Vector3.right * PriteVan.randNum(-1f, 1f)).normalized;
					normalized += -Vector3.forward * PriteVan.randNum(0f, 1f);
					normalized.y = Mathf.Abs(normalized.y);
					Weapons_Gun[4].FireRound(false, list[i], normalized.normalized, Weapons_Gun[j].RangedPoints[0].position);
				}
			}
		}
		Audio_Manager.PlaySound(Weapons_Gun[4].myDataRanged.myShootSoundPath, PlayVoiceFrom.position);
		Weapons_Gun[3].ShootFlare(Vector3.zero, myRoom.allDebris);
		Debug.DrawRay(Weapons_Gun[3].RangedPoints[0].position, Vector3.up * 100f, Color.red, 10f);
	}

	public void HandShot(int inHand)
	{
		// Hand index 0 maps to Weapons_Gun[2] and 1 maps to Weapons_Gun[3].
		inHand += 2;
		// Uses the controller's kill target, or else any foe within 150 units, and fires nothing
		// when neither exists.
		Target_Object target_Object = myController.myKillTarget ? myController.myKillTarget : Combat_Manager.ReturnAnyTarget(this, PlayVoiceFrom.position, 150f, Combat_Manager.TargetType.Foe);
		if (!target_Object)
		{
			return;
		}
		aim_Intended = target_Object.lastStandPos;
		Target_Main.ApplyAimLimits(this, target_Object, aim_Intended);
		Weapons_Gun[inHand].RangedPoints[0].forward = aim_Final - Weapons_Gun[inHand].RangedPoints[0].position;
		FireRound(Weapons_Gun[inHand]);
		ParticleSystem.MainModule main = Object.Instantiate(WingCreateEffect, Weapons_Gun[inHand].RangedPoints[0].position, Weapons_Gun[inHand].RangedPoints[0].rotation, myRoom.allDebris).GetComponent<ParticleSystem>().main;
		main.stopAction = ParticleSystemStopAction.Destroy;
		Audio_Manager.PlaySound(Weapons_Gun[inHand].myDataRanged.myShootSoundPath, PlayVoiceFrom.position);
	}

	public override void DecideLastMinuteDodge(HitData inHit)
	{
		// Dodges only in Base state after the first lost corpus, with a cooldown of 300 - 80 *
		// advancement scaled frames: 220 after one loss, 140 after two.
		if (myState != StateList.Base || myController.myType_Automaton.myAdvancement <= 0 || PriteVan.ScaledTimerFrameNotReached(frame_LastDodge, 300 - myController.myType_Automaton.myAdvancement * 80))
		{
			return;
		}
		// Moves toward the centre: left of PhasePoints1[1] it plays FullMoveR, otherwise
		// FullMoveL.
		myAnimator.SetLayerAnimationFade("FullMove" + ((!(myTransform.position.x < PhasePoints1[1].myPosition.x)) ? "L" : "R"), 0.075f);
		WingsDisabled = true;
		SetState(StateList.Stun);
		frame_LastDodge = Game_Manager.timeInSceneScaled;
	}

	public override void DecideLastMinuteDodge(Bullet_Main inBullet, HitData inHit)
	{
		// Only bullets slower than 200 can trigger a dodge.
		if (inBullet.mySpeed < 200f)
		{
			DecideLastMinuteDodge(inHit);
		}
	}

	public void PrepEndLaser()
	{
		CamArea_Default.SetOn(false);
		CamArea_LedgeFire.SetOn(false);
		// Turns off the blockers and rebuilds node paths so the room opens up again.
		for (int i = 0; i < MyBlockers.Length; i++)
		{
			MyBlockers[i].SetActive(false);
		}
		myRoom.ResetAllNodePaths(true);
		LinkedFork.BlastEffect.Play();
		for (int j = 0; j < JebWeapons.Count; j++)
		{
			JebWeapons[j].ResetLockerAndInteractive();
		}
	}

	public void BossEnd()
	{
		// Switches on the next Gestalt before this one clears the room's weapons and decay and
		// despawns.
		NextGestalt.SetState(true);
		myRoom.DespawnAllWeapons();
		Decay_Manager.ClearAll();
		DeSpawn();
	}
}
