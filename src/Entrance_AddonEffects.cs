/*
 * Switches a set of GameObjects and particle systems on or off as a group. Each EffectsCheck
 * method turns them on only when its event matches PlayOn. Init turns them off, and SpawningDone
 * does too if StopWhenSpawningDone is set. Locked is the only trigger with an off event of its
 * own, EffectsCheck_Unlocked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra effects a door shows: switched on by the door event chosen in PlayOn, and off again once
/// the door is done spawning.
/// </summary>
public class Entrance_AddonEffects : MonoBehaviour
{
	public enum Trigger { DoorOpen, CharacterLeaving, AnimEvent, Locked }

	public Trigger PlayOn = Trigger.CharacterLeaving;
	public List<GameObject> Effects = new List<GameObject>();
	public List<ParticleSystem> Particles = new List<ParticleSystem>();
	public bool StopWhenSpawningDone = true;

	public virtual void Init(Entrance_Base inEntrance)
	{
		// Every effect starts off, so nothing shows until a matching event arrives.
		SetEffects(false);
	}

	public void EffectsCheck_DoorOpen(Combatant_Base inChar) { if (PlayOn == Trigger.DoorOpen) SetEffects(true); }
	public void EffectsCheck_CharacterLeaving(Combatant_Base inChar) { if (PlayOn == Trigger.CharacterLeaving) SetEffects(true); }
	public void EffectsCheck_AnimEvent() { if (PlayOn == Trigger.AnimEvent) SetEffects(true); }
	public void EffectsCheck_Locked() { if (PlayOn == Trigger.Locked) SetEffects(true); }
	public void EffectsCheck_Unlocked() { if (PlayOn == Trigger.Locked) SetEffects(false); }

	public void SpawningDone()
	{
		if (StopWhenSpawningDone)
			SetEffects(false);
	}

	protected void SetEffects(bool inOn)
	{
		// Null entries in either list are skipped rather than throwing.
		foreach (GameObject curObj in Effects)
			if (curObj) curObj.SetActive(inOn);
		foreach (ParticleSystem curParticle in Particles)
		{
			if (!curParticle) continue;
			if (inOn) curParticle.Play();
			else curParticle.Stop();
		}
	}
}
