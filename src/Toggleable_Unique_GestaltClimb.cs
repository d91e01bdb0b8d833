/*
 * Animation events script a climbing boss. Voice, sweep, slam and building-claw events act on
 * points found on the wall. FireballEvent shows a fake fireball, picks a squadmate and drops a
 * real round on a warning that trails them. Sounds are placed through ReturnRelativeSoundPosition,
 * which pulls every source toward FinalLedgePosition. Start initialises the fireball weapon that
 * FireballHazard_Done later fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Unique_GestaltClimb : Mobile_Object
{
	public Animator myAnimator;

	[FMODUnity.EventRef]
	public string[] Voices = new string[10];

	[Space(10f)]
	public Transform[] Claws = new Transform[2];

	public Transform StartLedgePosition;

	public Transform FinalLedgePosition;

	public Target_Object MyAimAtPoint;

	[Space(10f)]
	public Weapon_Simulated FireballWeapon;

	public Animator FireballFake;

	public Transform ClawEffect;

	public StatCard_Explosion ClawHit;

	public GameObject ClawHazard;

	[FMODUnity.EventRef]
	public string ClawSound;

	public ParticleSystem MouthBreath;

	public ParticleSystem MouthBlast;

	private void Start()
	{
		Init_MobileObject();
		FindRoom();
		FireballWeapon.Init(null);
		FireballWeapon.Init_Ranged();
		FireballWeapon.myStats.PostInit();
		MouthBreath.Stop();
		MouthBlast.Stop();
		FireballFake.Play(0, 0, 1f);
		myTransform.position = StartLedgePosition.position;
		MyAimAtPoint.gameObject.SetActive(value: false);
	}

	private void Update()
	{
	}

	private void LateUpdate()
	{
	}

	public void MantleAnim()
	{
		Debug.Log("MANTLE!!");
		MyAimAtPoint.gameObject.SetActive(value: true);
	}

	public void VoiceEvent(int i)
	{
		// The sound plays at the mouth weapon's position, pulled toward the ledge.
		Audio_Manager.PlaySound(Voices[i], ReturnRelativeSoundPosition(FireballWeapon.transform.position));
	}

	public void SweepEvent(int i)
	{
		ClawHazard.SetActive(value: true);
	}

	public void SweepDone()
	{
		ClawHazard.SetActive(value: false);
	}

	public void SlamEvent(int i)
	{
		Vector3[] array = ReturnWallPoint(i);
		Bullet_Main.CreateAOE(array[0], array[1], ClawHit, myRoom, null);
	}

	public void ClawBuilding(int i)
	{
		Vector3[] array = ReturnWallPoint(i);
		Object.Instantiate(ClawEffect, array[0], Quaternion.LookRotation(array[1]));
		Audio_Manager.PlaySound(ClawSound, ReturnRelativeSoundPosition(array[0]));
		Cam_Main.CamShake(20f);
		Cam_Main.CamShake(100f, ReturnRelativeSoundPosition(array[0]));
	}

	private Vector3[] ReturnWallPoint(int i)
	{
		// Casts 5 units backward from claw i against the Terrain layer. It returns the hit point
		// and normal, or else the claw's own position and forward, so callers always get a
		// position in [0] and a direction in [1].
		if (Physics.Raycast(Claws[i].position, -Claws[i].forward, out var hitInfo, 5f, 1 << LayerMask.NameToLayer("Terrain")))
		{
			return new Vector3[2] { hitInfo.point, hitInfo.normal };
		}
		return new Vector3[2] { Claws[i].position, Claws[i].forward };
	}

	public Vector3 ReturnRelativeSoundPosition(Vector3 inPos)
	{
		// Example: a source 100 units from the ledge is moved 40 percent closer, to 60 units, then
		// clamped to 20 units along the same direction.
		inPos = Vector3.Lerp(inPos, FinalLedgePosition.position, 0.4f);
		float num = 20f;
		if ((FinalLedgePosition.position - inPos).sqrMagnitude > num * num)
		{
			inPos = FinalLedgePosition.position + (inPos - FinalLedgePosition.position).normalized * num;
		}
		Debug.DrawRay(inPos, -Vector3.forward * 1000f, Color.white, 10f);
		return inPos;
	}

	public void Breath_Start()
	{
		VoiceEvent(2);
		MouthBreath.Play();
	}

	public void Breath_End()
	{
		MouthBreath.Stop();
		VoiceEvent(0);
	}

	public void FireballEvent()
	{
		FireballFake.gameObject.SetActive(value: true);
		FireballFake.Play(0, 0, 0f);
		FireballFake.transform.position = FireballWeapon.myTransform.position;
		Audio_Manager.PlaySound(FireballWeapon.myDataRanged.myShootSoundPath, ReturnRelativeSoundPosition(FireballWeapon.myTransform.position));
		MouthBlast.Play();
		// With an empty squad the visuals and sound still play; only the warning is skipped.
		List<Combatant_Base> list = Squad_Main.playerSquad.ReturnSquadmateSprites();
		if (list.Count == 0)
		{
			return;
		}
		// Player-controlled squadmates are preferred; any squadmate is used if none are.
		List<Combatant_Base> list2 = list.FindAll((Combatant_Base o) => o.myController.AmType_Player());
		if (list2.Count == 0)
		{
			list2 = list;
		}
		Combatant_Base combatant_Base = PriteVan.RandomElement(list2);
		Hazard_Warning.NewWarning(null, myRoom, combatant_Base, combatant_Base.myTransform.position, 1f, 4f, -1f, FireballHazard_Update, null, FireballHazard_Done);
	}

	private void FireballHazard_Update(Hazard_Warning inWarning)
	{
		if ((bool)inWarning.myLinkedTarget)
		{
			Vector3 position = inWarning.myLinkedTarget.myTransform.position;
			// Uses the target's lastStandPos height rather than its current y.
			position.y = inWarning.myLinkedTarget.lastStandPos.y;
			// Each update closes a 0.025 share of the gap, scaled by game time, so the warning
			// lags behind the target.
			inWarning.myTransform.position = Vector3.Slerp(inWarning.myTransform.position, position, 0.025f * Game_Manager.timeScaled);
		}
	}

	private void FireballHazard_Done(Hazard_Warning inWarning)
	{
		// The real round is fired straight down from 25 units above the warning's final position.
		FireballWeapon.FireRound(false, null, Vector3.down, inWarning.myTransform.position + Vector3.up * 25f, 0f, myRoom, true, false);
	}
}
