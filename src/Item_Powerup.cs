/*
 * Turns a collectible into a timed pickup: GeneratePowerup adds the subclass chosen by the card to
 * the spawned object, copies the inspector fields across, removes the generic component and calls
 * Init, which registers the powerup with the room and pops it upward. myStatus drives
 * Update_Default: while Waiting the trigger opens once the 60 timer is reached and, unless
 * NoDespawn, the item despawns after its decay time. A player touching the trigger calls
 * CollectMe, which makes it kinematic and pulls it to the collector, then ApplyEffects plays
 * sound, shows a popup and despawns. Subclasses add their reward before calling the base
 * ApplyEffects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Item_Powerup : Item_Main {
	//	Enums
	public enum PowerupTypes {
		Cash,
		Token,
		InfiniteAmmo,
		Damage,
		Speed,
		Invulnerable
	}
	protected enum CollectStatus {
		Waiting,
		Despawning,
		Collecting,
	}

	//	Public
	public GameObject Effect_Despawn;
	public GameObject Effect_Collect;
	public Collider myTrigger;
	public Animator myAnimator;

	//	Private
	private float myFrame_Spawned;
	protected CollectStatus myStatus;
	private float collectProgress;
	/// <summary>
	/// Init overwrites this with DecayTime × 60, so the default 6 gives 360.
	/// </summary>
	private float myDecayTime = 600f;

	//	Protected
	protected Combatant_Base myCollector;
	protected static float DecayTime = 6f;

	//	Data
	public StatCard_Collectible myCard;

	//	Settings
	public bool NoDespawn;
	public int myAmount;
	public bool CollectOnDrop;
	public PowerupTypes Type;

	private static void CopyFromBasePowerup( Item_Powerup inBasePowerup , Item_Powerup inNewPowerup ) {
		inNewPowerup.Effect_Despawn = inBasePowerup.Effect_Despawn;
		inNewPowerup.Effect_Collect = inBasePowerup.Effect_Collect;
		inNewPowerup.myTrigger = inBasePowerup.myTrigger;
		inNewPowerup.myAnimator = inBasePowerup.myAnimator;
		inNewPowerup.myCard = inBasePowerup.myCard;
		inNewPowerup.myAmount = inBasePowerup.myAmount;
		inNewPowerup.CollectOnDrop = inBasePowerup.CollectOnDrop;
		inNewPowerup.NoDespawn = inBasePowerup.NoDespawn;
		// Unity defers Destroy to the end of the frame, so GeneratePowerup can still read
		// basePowerup.myCard after this.
		Destroy( inBasePowerup );
	}

	protected static T GeneratePowerup<T>( StatCard_Collectible inCard , Vector3 inPos , Quaternion inRot , Room_Main inRoom ) where T : Item_Powerup {
		//	Generate the model first
		Item_Powerup basePowerup = inCard.GenerateRefObj( inPos , inRot ) as Item_Powerup;
		basePowerup.myCard = inCard;
		return GeneratePowerup<T>( basePowerup , inPos , inRot , inRoom );
	}

	protected static T GeneratePowerup<T>( Item_Powerup basePowerup , Vector3 inPos , Quaternion inRot , Room_Main inRoom ) where T : Item_Powerup {
		T newPowerup = ( T ) basePowerup.gameObject.AddComponent<T>();
		CopyFromBasePowerup( basePowerup , newPowerup );
		newPowerup.Init( inRoom , basePowerup.myCard );
		return newPowerup;
	}

	public void Init( Room_Main inRoom , StatCard_Collectible inCard ) {
		Init_MobileObject();
		myCard = inCard;
		myRoom = inRoom;
		inRoom.GiveToRoom( this );
		MakePickupable( inRoom );
		myFrame_Spawned = Game_Manager.timeInSceneScaled;
		amResting = false;
		tag = "Powerup";
		myDecayTime = DecayTime * 60f;
		myTrigger.enabled = false;

		//	Push up slightly to guarantee pickup opportunity
		myRigidbody.AddForce(Vector3.up * 25f, ForceMode.Impulse);

		//	Automatic pickup option
		if ( CollectOnDrop && Controller_Base.PlayerOne ) {
			ApplyEffects( Controller_Base.PlayerOne );
		}
	}

	private void Start() {
		// A powerup without myCollider is replaced by the subclass matching Type; it must sit
		// under a Room_Main, because Init calls GiveToRoom on the room found there.
		if ( !myCollider ) {
			ConvertGenericToSpecific();
		}
	}

	public Item_Powerup ConvertGenericToSpecific() {
		Room_Main myRoom = GetComponentInParent<Room_Main>();
		switch ( Type ) {
			case PowerupTypes.Cash:
				return GeneratePowerup<Item_Powerup_Cash>( this , transform.position , transform.rotation , myRoom );
			case PowerupTypes.Token:
				return GeneratePowerup<Item_Powerup_Token>( this , transform.position , transform.rotation , myRoom );
			case PowerupTypes.InfiniteAmmo:
				return GeneratePowerup<Item_Powerup_InfiniteAmmo>( this , transform.position , transform.rotation , myRoom );
			case PowerupTypes.Damage:
				return GeneratePowerup<Item_Powerup_Damage>( this , transform.position , transform.rotation , myRoom );
			case PowerupTypes.Speed:
				return GeneratePowerup<Item_Powerup_Speed>( this , transform.position , transform.rotation , myRoom );
			case PowerupTypes.Invulnerable:
				return GeneratePowerup<Item_Powerup_Invulnerable>( this , transform.position , transform.rotation , myRoom );
			default:
				return null;
		}
	}

	public override void Update_Default() {
		base.Update_Default();

		if ( myStatus == CollectStatus.Waiting ) {
			//	Enable the trigger for collection
			if ( PriteVan.ScaledTimerFrameReached( myFrame_Spawned , 60f ) && !myTrigger.enabled ) {
				myTrigger.enabled = true;
			}//	Check if this object should despawn because it has been in a room too long
			else if ( !NoDespawn && PriteVan.ScaledTimerFrameReached( myFrame_Spawned , myDecayTime ) ) {
				// Leaving Waiting stops this branch from running again while a despawn animation
				// plays.
				myStatus = CollectStatus.Despawning;
				//	Animated
				if ( myAnimator ) {
					myAnimator.Play( "Despawn" );
				}
				else {
					Event_Despawn();
				}
			}
		}
		else if ( myStatus == CollectStatus.Collecting ) {
			// Grows by timeScaled / 10 per update, so at timeScaled 1 it reaches 1 after ten
			// updates.
			collectProgress = Mathf.MoveTowards( collectProgress , 1f , Game_Manager.timeScaled / ( 10f ) );
			if ( !myCollector ) {
				DeSpawn();
				return;
			}
			else {
				if ( collectProgress == 1f ) {
					ApplyEffects( myCollector );
				}
				else {
					// Each update covers collectProgress of the remaining distance, 0.1 then 0.2
					// and so on, so the pull speeds up until collection completes.
					myRigidbody.MovePosition( Position + ( myCollector.ReturnAimPoint_Default().position - Position ) * collectProgress );
				}
			}
		}
	}

	public virtual bool CanCollect() {
		return myStatus != CollectStatus.Collecting;
	}

	public void CollectMe( Combatant_Base inChar ) {
		myStatus = CollectStatus.Collecting;
		myTrigger.enabled = false;
		myCollider.enabled = false;
		myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		// Kinematic with frozen rotation so MovePosition alone steers it; trigger and collider are
		// off so nothing else touches it.
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		myRigidbody.isKinematic = true;
		myCollector = inChar;
	}

	public virtual void ApplyEffects( Combatant_Base inChar ) {
		PlaySound( 1.5f );
		//	Create popup
		CreatePopup( inChar );
		if ( Effect_Collect ) {
			Instantiate( Effect_Collect , myCollector ? myCollector.Position : Position , myTransform.rotation , myTransform.parent );
		}
		DeSpawn();
	}

	public override void MakePickupable( Room_Main inRoom ) {
		// Replaces the base version: the item only joins the room's listPowerups, which DeSpawn
		// removes it from.
		inRoom.listPowerups.Add( this );
	}

	public override void MakeUnpickupable() { }

	public override void DeSpawn() {
		myRoom.listPowerups.Remove( this );
		//	Turn ourselves off
		enabled = false;
		myTrigger.enabled = false;

		//	End this object
		base.DeSpawn();
	}

	public void Event_Despawn() {
		if ( Effect_Despawn ) {
			Instantiate( Effect_Despawn , Position , myTransform.rotation , myTransform.parent );
		}
		DeSpawn();
	}

	private void OnTriggerEnter( Collider other ) {
		//	Return if this is not an item this script should handle
		if ( other.tag != "Character" || !CanCollect() ) return;

		Combatant_Base foundChar = other.GetComponent<Combatant_Base>();
		//	Ignore if its not a char
		if ( foundChar == null || !foundChar.amPlayer ) return;

		CollectMe( foundChar );
	}

	protected static float frame_LastSFX;

	protected void PlaySound( float inVol ) {
		//	Don't play SFX if this is being ticked multiple times a frame
		if ( Time.frameCount > frame_LastSFX && Time.frameCount < frame_LastSFX + 10f )
			return;
		else
			frame_LastSFX = Time.frameCount;

		Audio_Manager.PlaySound( myCard.myCollectSound , Position , inVol );
	}

	protected virtual string MyPopupString {
		get {
			return "BONUS";
		}
	}

	protected void CreatePopup( Combatant_Base inChar ) {
		UI_Popup.CreatePopup( UI_Popup.PopupType.Bonus , myCollector ? myCollector.ReturnAimPoint_Head() : myTransform , myRoom , inChar , MyPopupString , 60 , inSizeMod: 1f , globalDirMod: Vector3.up * 2f );
	}
}
