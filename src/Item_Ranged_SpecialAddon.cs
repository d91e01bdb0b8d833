/*
 * Drives a ranged item's barrel spin, its firing and wind-down sounds and its firing particles
 * from the weapon's firing state. Each update sets chainSpeed from that state and turns chainSpeed
 * into a firing phase. The phase switches the sounds and particles, and chainSpeed times mySpeed
 * spins the barrel.
 */
using UnityEngine;

public class Item_Ranged_SpecialAddon : Item_SpecialAddon
{
	public Transform ChaingunSpinBarrel;

	public ParticleSystem FiringParticles;

	/// <summary>
	/// Set when the particle system destroys itself on stop, so each burst must use a fresh copy.
	/// </summary>
	private bool CloneFiringParticles;

	public FiringPhase myFiringPhase = FiringPhase.Done;

	private ParticleSystem targetParticle;

	public enum FiringPhase
	{
		Firing,
		Cooldown,
		Done
	}

	private float chainSpeed;

	protected override void Init()
	{
		base.Init();
		if ( FiringParticles )
		{
			if ( FiringParticles.main.stopAction == ParticleSystemStopAction.Destroy )
			{
				CloneFiringParticles = true;
				// The template is kept inactive and only copied, so it is never destroyed.
				FiringParticles.gameObject.SetActive( false );
			}
		}
	}

	protected override void BaseUpdate()
	{
		base.BaseUpdate();
		// chainSpeed stays pinned at 25 while the weapon is cooling down or fired this scaled
		// frame. Clicking with no ammo does not count.
		if ( (myItem.amRanged.myCooldown != 0f || myItem.amRanged.lastFiredFrame == Game_Manager.timeInSceneScaled) && !myItem.amRanged.triggerClickedNoAmmo )
		{
			chainSpeed = 25;
		}
		else if ( chainSpeed > 0 )
		{
			// Each update decays chainSpeed by 5 percent scaled by time. Example: 25 at timeScaled
			// 1 becomes 23.75. It snaps to 0 once below 0.05.
			chainSpeed = chainSpeed < 0.05 ? 0 : Mathf.Lerp( chainSpeed, 0, 0.05f * Game_Manager.timeScaled );
		}
		if ( chainSpeed >= 25 )
		{
			myFiringPhase = FiringPhase.Firing;
			if ( DoneFiringSound )
			{
				DoneFiringSound.enabled = false;
			}
		}
		else if ( chainSpeed > 0 )
		{
			// The wind-down sound is enabled only when the phase first moves into Cooldown.
			if ( myFiringPhase != FiringPhase.Cooldown )
			{
				if ( DoneFiringSound )
				{
					DoneFiringSound.enabled = true;
				}
			}
			myFiringPhase = FiringPhase.Cooldown;
		}
		else
		{
			myFiringPhase = FiringPhase.Done;
		}
		if ( FiringSound )
		{
			FiringSound.enabled = (myFiringPhase == FiringPhase.Firing);
		}
		if ( FiringParticles )
		{
			if ( myFiringPhase == FiringPhase.Firing && (!targetParticle || !targetParticle.isEmitting) )
			{
				if ( !targetParticle )
				{
					if ( CloneFiringParticles )
					{
						targetParticle = Instantiate<ParticleSystem>( FiringParticles, FiringParticles.transform.position, FiringParticles.transform.rotation, FiringParticles.transform.parent );
						targetParticle.gameObject.SetActive( true );
					}
					else
					{
						targetParticle = FiringParticles;
					}
				}
				targetParticle.Play( true );
			}
			else if ( myFiringPhase != FiringPhase.Firing && targetParticle && targetParticle.isEmitting )
			{
				targetParticle.Stop( true );
				// A stopped copy destroys itself, so the reference is dropped and the next burst
				// makes a new copy.
				if ( CloneFiringParticles )
				{
					targetParticle = null;
				}
			}
		}
		if ( ChaingunSpinBarrel )
		{
			// Example: mySpeed 0.25, chainSpeed 25 and timeScaled 1 rotate the barrel 187.5
			// degrees about its local up axis in one update.
			ChaingunSpinBarrel.Rotate( Vector3.up * mySpeed * chainSpeed * 30f * Game_Manager.timeScaled );
		}
	}
}
