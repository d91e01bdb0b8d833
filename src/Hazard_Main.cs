using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base hazard: a trigger collider that hits every character part entering it, each character at
/// most once per FramesBetweenHits, and gives its DoT to those it hurts. Its owner, if linked, is
/// the source of the hits and is never hit by it.
/// </summary>
public class Hazard_Main : MonoBehaviour
{
	public float Damage = 10f;
	public float ArmorPiercing;
	public DamageType myDamageType = DamageType.Blunt;
	public StatCard_DoT DoTCard;
	public float FramesBetweenHits = 30f;

	[HideInInspector] public Collider myCollider;
	[HideInInspector] public StatCard_DoT myDoT;
	// Range mod given to each hit (-1: undodgable).
	[HideInInspector] public int hitRange = -1;
	[HideInInspector] public Target_Object myOwner;

	private Dictionary<Target_Object, float> lastHitFrames = new Dictionary<Target_Object, float>();

	void Awake()
	{
		Init();
	}

	protected virtual void Init()
	{
		myCollider = GetComponent<Collider>();
		myDoT = DoTCard;
	}

	public void LinkToOwner(Target_Object inOwner)
	{
		myOwner = inOwner;
	}

	void OnTriggerStay(Collider inCollider)
	{
		if (!enabled || inCollider.tag != "CharacterPart")
			return;
		PartLogger part = inCollider.GetComponent<PartLogger>();
		if (!part || !part.myOwner || part.myOwner == myOwner || part.myOwner.AmDead())
			return;
		float lastHit;
		if (lastHitFrames.TryGetValue(part.myOwner, out lastHit) && PriteVan.ScaledTimerFrameNotReached(lastHit, FramesBetweenHits))
			return;
		lastHitFrames[part.myOwner] = Game_Manager.timeInSceneScaled;
		Vector3 dir = part.myTransform.position - transform.position;
		HitData hit = new HitData().SetValues(Damage, ArmorPiercing, myDamageType, DamageSource.Hazard, dir.normalized, hitRange, part.myTransform.position, -dir.normalized, myOwner ? myOwner.myFaction : Factions.None, myOwner, null);
		if (Combat_CharacterHit.HitPart(part, hit) && myDoT)
			DoT_Manager.AssignDoT(part.myOwner, myDoT);
	}
}
