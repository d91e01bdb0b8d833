/*
 * Reacts to an item being picked up or put down. ItemNowHeld and ItemNowUnheld turn the active
 * sound, the pickup animator's amHeld flag, the held particles and the stow-hidden object on or
 * off. They also set the speed that mySpeed eases toward each update. Subclasses read mySpeed to
 * drive motion.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item_SpecialAddon : Item_Addon
{
	public bool OnlyPlayOnce;

	public List<Transform> ParentToRoomOnPickup = new List<Transform>();

	public float mySpeed;

	public FMODUnity.StudioEventEmitter_Belvelia ActiveSound;

	/// <summary>
	/// The active sound's starting volume multiplier, captured in OnAwake.
	/// </summary>
	protected float default_ActiveSoundVolume;

	public FMODUnity.StudioEventEmitter_Belvelia FiringSound;

	public FMODUnity.StudioEventEmitter_Belvelia DoneFiringSound;

	public Animator pickupAnimator;

	public ParticleSystem HeldEnableParticles;

	public GameObject HideOnStow;

	private float targetSpeed;

	/// <summary>
	/// Records that a held or unheld notification already arrived. If none arrived before Start,
	/// Init applies the unheld state.
	/// </summary>
	private bool assignedAHeldStatus;

	protected override void OnAwake()
	{
		base.OnAwake();
		if ( HeldEnableParticles )
		{
			HeldEnableParticles.Stop( true );
		}
		if ( ActiveSound )
		{
			default_ActiveSoundVolume = ActiveSound.volumeMult;
		}
	}

	protected override void Init()
	{
		base.Init();
		if ( !assignedAHeldStatus )
		{
			ItemNowUnheld();
		}
	}

	protected override void BaseUpdate()
	{
		base.BaseUpdate();
		mySpeed = Mathf.Lerp( mySpeed, targetSpeed, 0.05f * Game_Manager.timeScaled );
		// The lerp runs twice, so mySpeed closes about twice as much of the gap each update.
		// Example: from 0 toward 0.25 at timeScaled 1 it goes 0.0125, then 0.024375.
		mySpeed = Mathf.Lerp( mySpeed, targetSpeed, 0.05f * Game_Manager.timeScaled );
	}

	public override void SetRoom( Room_Main inRoom )
	{
		if ( ActiveSound )
		{
			ActiveSound.SetRoom( inRoom );
		}
		if ( FiringSound )
		{
			FiringSound.SetRoom( inRoom );
		}
		if ( DoneFiringSound )
		{
			DoneFiringSound.SetRoom( inRoom );
			// After a room change the wind-down sound stays off until a subclass enables it again.
			DoneFiringSound.enabled = false;
		}
	}

	public override void ItemNowHeld()
	{
		base.ItemNowHeld();
		assignedAHeldStatus = true;
		if ( ActiveSound )
		{
			ActiveSound.enabled = true;
		}
		targetSpeed = 0.25f;
		if ( pickupAnimator )
		{
			pickupAnimator.SetBool( "amHeld", true );
		}
		if ( HeldEnableParticles )
		{
			HeldEnableParticles.gameObject.SetActive( true );
			HeldEnableParticles.Play( true );
		}

		if ( myItem.myRoom )
		{
			// Moves the listed transforms under the room's debris container so they no longer
			// follow the item.
			for ( int j = 0; j < ParentToRoomOnPickup.Count; j++ )
			{
				ParentToRoomOnPickup[ j ].SetParent( myItem.myRoom.allDebris );
			}
		}

		// The list is cleared even with no room, so this reparenting happens at most once.
		ParentToRoomOnPickup.Clear();
		if ( HideOnStow )
		{
			HideOnStow.SetActive( true );
		}
		if ( OnlyPlayOnce )
		{
			// With OnlyPlayOnce the addon removes itself after the first pickup, leaving the held
			// effects as they are.
			Destroy( this );
		}
	}

	public override void ItemNowUnheld()
	{
		base.ItemNowUnheld();
		assignedAHeldStatus = true;
		if ( ActiveSound )
		{
			ActiveSound.enabled = false;
		}
		targetSpeed = 0f;
		if ( pickupAnimator )
		{
			pickupAnimator.SetBool( "amHeld", false );
		}
		if ( HeldEnableParticles )
		{
			HeldEnableParticles.Stop( true );
		}
		if ( HideOnStow )
		{
			// The stow-hidden object shows only when the item has no owner.
			HideOnStow.SetActive( !myItem.myOwner );
		}
	}

	public override void SetMenuAddon()
	{
		if ( pickupAnimator )
		{
			// Runs the pickup animation 50 times faster on unscaled time.
			pickupAnimator.speed = 50f;
			pickupAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		}
		base.SetMenuAddon();
	}
}
