/*
 * Breakable scene object that takes hits through helper components on its hit-location colliders,
 * subtracts damage from Health and plays sound, ricochet and flash feedback. DestroyMe is a
 * separate, one-shot step that releases remains and debris with impulses, despawns linked objects
 * and destroys this object. Init must run before hits arrive, because it creates the links that
 * route collider hits to Contact.
 */
using System.Collections.Generic;
using UnityEngine;

public class Destructible_Object : Mobile_Object
{
	public bool ResetPathNodesAfterDestroy;
	public bool DisableDestroy;
	public bool Unbreakable;

	public float Health = 10;
	public bool FlashOnHit = true;
	public List<Collider> HitLocations = new List<Collider>();
	public GameObject myRemains;
	public List<Debris_Main> myDebris = new List<Debris_Main>();
	public float DebrisForce = 5;
	public Vector3 DebrisWorldDirection = Vector3.zero;
	public List<World_Object> DespawnOnDestroy = new List<World_Object>();

	[FMODUnity.EventRef]
	public string HitSFX, DestroySFX;
	public GameObject HitRicochet;

	protected List<TargetLink_Destructible> myLinkedColliders = new List<TargetLink_Destructible>();
	[HideInInspector]
	public bool amDestroyed;



	void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
		Init_MobileObject();
		FindRoom();
		for (int i = 0; i < HitLocations.Count; i++)
			myLinkedColliders.Add(HitLocations[i].gameObject.AddComponent<TargetLink_Destructible>().Init(this));
	}



	/// <summary>
	/// False once Health is at or below zero or destruction is disabled; hits then play only the
	/// Block sound and change nothing else.
	/// </summary>
	bool HitDamages()
	{
		return Health > 0 && !DisableDestroy;
	}

	public virtual bool Contact(HitData inHitData)
	{
		// Melee weapons get a sound chosen by outcome: Hit for heavy hits, HitLight for light
		// ones, and Block when the hit no longer damages.
		if (inHitData.myWeaponStats != null && inHitData.myDamageSource == DamageSource.Melee)
			Weapon_Stats.PlaySound(inHitData.myWeaponStats, HitDamages() ? (inHitData.amHeavy ? WeaponSounds.Hit : WeaponSounds.HitLight) : WeaponSounds.Block);

		if (!HitDamages())
			return true;

		float hitDamage = inHitData.myDamage;
		// For example, an explosion dealing 5 removes 15 Health.
		if (inHitData.myDamageSource == DamageSource.Explosion) // explosions hit hard
			hitDamage += 10;

		if (!Unbreakable)
			Health -= hitDamage;

		Audio_Manager.PlaySound(HitSFX, this, 1);

		if (HitRicochet)
			Instantiate(HitRicochet, inHitData.myHitLocation + inHitData.myNormal * .1f, Quaternion.LookRotation(inHitData.myNormal));
		CheckFlashHit();

		return true;
	}

	protected virtual void CheckFlashHit()
	{
		if (FlashOnHit)
			FlashColor(Color.yellow * 0.33f, 15, 1);
	}

	public virtual void DestroyMe()
	{
		// amDestroyed turns repeated calls into no-ops, so remains and debris are released once.
		if (amDestroyed)
			return;
		amDestroyed = true;

		if (myRemains)
		{
			myRemains.transform.parent = myTransform.parent;
			myRemains.SetActive(true);
		}

		Vector3 carryoverMovement = myRigidbody ? myRigidbody.velocity : Vector3.zero;
		for (int i = 0; i < myDebris.Count; i++)
		{
			// Debris without a parent is instantiated at its own pose under this object's parent;
			// debris that already has a parent is used in place.
			myDebris[i] = myDebris[i].transform.parent ? myDebris[i] : Instantiate(myDebris[i].gameObject, myDebris[i].transform.position, myDebris[i].transform.rotation, myTransform.parent).GetComponent<Debris_Main>();
			myDebris[i].gameObject.SetActive(true);
			myDebris[i].InitDebris(myRoom, Debris_Main.DebrisType.Destruction);
			myDebris[i].myRigidbody.isKinematic = false;
			// The impulse points away from this object's centre, offset by DebrisWorldDirection.
			// For example, a piece 1 unit along +x with DebrisForce 5 and no offset gets an
			// impulse of 25 along +x.
			myDebris[i].myRigidbody.AddForce((myDebris[i].myTransform.position - myTransform.position + DebrisWorldDirection) * DebrisForce * 5, ForceMode.Impulse);
			myDebris[i].myRigidbody.AddForce(carryoverMovement, ForceMode.Impulse);
			myDebris[i].myRigidbody.AddTorque(PriteVan.randVect(DebrisForce * 5), ForceMode.Impulse);
		}

		Audio_Manager.PlaySound(DestroySFX, myTransform.position, 1.25f);

		while(DespawnOnDestroy.Count > 0)
		{
			if (DespawnOnDestroy[0])
				DespawnOnDestroy[0].DeSpawn();
			DespawnOnDestroy.RemoveAt(0);
		}

		Destroy(gameObject);

		// reset room pathing since I'm not a node!
		if (ResetPathNodesAfterDestroy)
			myRoom.ResetAllNodePaths();
	}


	public override bool ReturnMatchSelectionLayers(int inLayer)
	{
		return (inLayer == LayerMask.NameToLayer("Obstacle") || inLayer == LayerMask.NameToLayer("TerrainObstacle"));
	}
}
