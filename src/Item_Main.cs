/*
 * Base behaviour for physical items: Init runs Init_MobileObject, stores the Item_Data, stamps the
 * birth time, then calls the PreInit and PostInit hooks that subclasses extend. Pickup makes the
 * rigidbody kinematic, fires and clears any locker action and marks the item unpickupable; drop
 * restores physics, stamps the drop time, hands the item to the room and makes it pickupable
 * again. Collision callbacks keep amResting, which AmAtRest combines with velocity and the drop
 * time. Menu copies skip fall despawning, pass CanBePickedUp and get a one-frame MenuItemPostInit
 * helper that moves them onto UI layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Item_Main : Mobile_Object {
	//	Delegates
	public delegate void PickupAction( Item_Main inItem );

	//	Static
	protected static StatCard_Textures selectionMaterials_Item;

	[HideInInspector]
	public PickupAction myLockerAction = LockerAction_EMPTY;

	////	Public
	[HideInInspector]
	public Combatant_Base myOwner;
	[HideInInspector]
	public Combatant_Base myClaimant;
	[HideInInspector]
	public bool amPickupable;
	[HideInInspector]
	public GameObject myStickSpot;
	[HideInInspector]
	public List<GameObject> myHitList;
	[HideInInspector]
	public Factions myTeam;
	[HideInInspector]
	public bool amUnreachable;
	[NonSerialized]
	[HideInInspector]
	public Item_Data myData;
	[HideInInspector]
	public Item_Held amHeld;
	[HideInInspector]
	public Item_Ranged amRanged;
	[HideInInspector]
	public Item_Collectible amCollectible;
	public bool amResting;
	[HideInInspector]
	public Item_Effect_ReturnThrown myReturnThrown;
	public bool AmMenuObject { get; private set; }    //	Dictates if the item's collider is disabled
	public bool AmSecondaryObject { get; private set; }
	//////

	////	Protected
	protected float myFrame_Dropped;
	protected float myFrame_Born;
	[HideInInspector]
	public Popup.Popup_Name myNamePopup;

	private void Awake() {
		Awake_Default();
	}

	protected virtual void Awake_Default() { }

	private void Start() {
	}

	private void Update() {
		Update_Default();
	}

	private void OnEnable() {
		EnableMe();
	}

	/// <summary>
	/// myData must be set before PreInit because the base PreInit links the data back to this item
	/// and subclasses read it.
	/// </summary>
	public void Init( Item_Data inData ) {
		Init_MobileObject();
		myData = inData;
		myFrame_Born = Game_Manager.timeInSceneScaled;
		PreInit( inData );
		PostInit();
	}

	protected virtual void PreInit( Item_Data inData ) {
		myData.AssignLinkedItem( this );
		amPickupable = false;
		SetRigidbody();
	}

	protected virtual void PostInit() { }

	public virtual void Update_Default() {
		//	Auto-Despawn if this item falls too fast and too far below its room
		if ( !amResting && !AmMenuObject && myRigidbody && myRigidbody.velocity.y < -200f ) {
			//	Undefined room position check
			if ( !myRoom || myTransform.position.y < myRoom.transform.position.y - 500f ) {
				FallToDeath( true );
			}
		}
	}

	private void OnCollisionEnter( Collision inCollision ) {
		CollisionEnter( inCollision );
	}

	protected virtual void CollisionEnter( Collision inCollision ) {
		if ( amResting || myRigidbody == null ) return;

		// A sqrMagnitude of 0.1 is a speed of about 0.32; contact at or below it counts as
		// resting.
		if ( myRigidbody.velocity.sqrMagnitude <= 0.1f ) SetResting( true );
	}

	private void OnCollisionStay( Collision inCollision ) {
		if ( amResting || myRigidbody == null ) return;

		if ( myRigidbody.velocity.sqrMagnitude <= 0.1f ) SetResting( true );
	}

	private void OnCollisionExit( Collision inCollision ) {
		//	Change the resting value when we no longer have collision
		if ( amResting ) {
			SetResting( false );
		}
	}

	protected virtual void SetResting( bool inResting ) {
		amResting = inResting;
	}

	private static void LockerAction_EMPTY( Item_Main inItem ) { }

	public virtual void ItemPickup( Combatant_Base inChar ) {
		ItemPickup( inChar, 0, false );
	}

	public virtual void ItemPickup( Combatant_Base inChar, int inHand, bool amStowed ) {
		myOwner = inChar;
		//	Turn off physics
		EnableCollision( false, true );
		//	Clear our lockerAction delegate
		myLockerAction( this );
		myLockerAction = LockerAction_EMPTY;
		//	No longer pickupable
		MakeUnpickupable();
		EnterRoom( inChar.myRoom );
	}

	//	Override for weapon/powerup
	public virtual void ItemDrop() {
		ItemDrop( myRoom );
	}

	public virtual void ItemDrop( Room_Main inRoom ) {
		myOwner = null;
		myCollider.enabled = false;
		// With inPhysics true this turns back on the collider disabled just above, along with
		// gravity and dynamic collision detection.
		EnableCollision( true, false );
		// AmAtRest waits until the 10 timer from this stamp is reached before reporting rest.
		myFrame_Dropped = Game_Manager.timeInSceneScaled;
		SetResting( false );
		if ( inRoom != null ) {
			//	No longer owned
			inRoom.GiveToRoom( this );
		}
		MakePickupable( inRoom );
	}


	public void MakePickupable() {
		MakePickupable( myRoom );
	}

	public virtual void MakePickupable( Room_Main inRoom ) {
		if ( AmQuest() )
			AssignQuestIcon();
		amPickupable = true;
	}

	public virtual void MakeUnpickupable() {
		if ( AmQuest() )
			RemoveQuestIcon();
		amPickupable = false;
	}

	public override void DeSpawn() {
		//	Deselect ourselves
		DeselectObject();
		//	Save our data first, before our gameobject is destroyed
		if ( myData != null ) {
			myData.GetDataFromMyWeaponObject();
		}
		//	Clear our lockerAction delegate
		myLockerAction( this );
		myLockerAction = LockerAction_EMPTY;
		base.DeSpawn();
	}

	public void BreakMe() {
		//	Create our destroyed version if it exists
		if ( myData.myCard.DestroyedRef ) {
			Instantiate( myData.myCard.DestroyedRef, myTransform.position, Quaternion.LookRotation( Vector3.up ), myRoom.allDebris );
		}

		// When CheckAndAttemptRespawn returns true the item is kept instead of despawned.
		if ( !CheckAndAttemptRespawn() ) {
			DeSpawn();
		}
	}

	public override bool AmQuest() {
		return myData.amQuest;
	}

	public override void QuestObject_Assign( RespawnInfo inInfo ) {
		//	Call base method after setting variables
		base.QuestObject_Assign( inInfo );
		myData.amQuest = true;
	}

	public override void QuestObject_Remove() {
		//	Call base method after setting variables
		base.QuestObject_Remove();
		myData.amQuest = false;
	}

	public virtual bool AmGrenadeSlot() {
		return false;
	}

	protected virtual void SetRigidbody() {
		myRigidbody = myTransform.GetComponent<Rigidbody>();
		if ( !myRigidbody ) {
			myRigidbody = gameObject.AddComponent<Rigidbody>();
			myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			myRigidbody.angularDrag = 0.0f;
		}
	}

	public void EnableCollision( bool inPhysics , bool inIntangible = false ) {
		//	If there is no rigidbody, return
		if ( !myRigidbody ) return;
		//	If we're trying to enable physics (as well as the collider), upgrade our rigidbody's collision detection mode
		if ( inPhysics ) {
			myRigidbody.isKinematic = false;
			myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		//	Else, we're trying to disable physics (as well as the collider), lower our rigidbody's collision detection mode so no events are called
		else {
			myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
			myRigidbody.interpolation = RigidbodyInterpolation.None;
			myRigidbody.isKinematic = true;
		}

		myRigidbody.useGravity = inPhysics;

		// Example: a held item (inPhysics false) on the Obstacle layer has its collider off; on
		// any other layer it keeps a collider while kinematic.
		myCollider.enabled = inPhysics || gameObject.layer != LayerMask.NameToLayer( "Obstacle" );
	}

	public void BounceUp( float inBounce ) {
		if ( myOwner ) {
			return;
		}
		ItemDrop( myRoom );
		// Lifts the item by 0.02 × inBounce before launch; inBounce 10 raises it 0.2 units and
		// gives an upward velocity of 10.
		myTransform.position += Vector3.up * 0.2f * inBounce * 0.1f;
		myRigidbody.angularVelocity = PriteVan.randVect( -5, 5 );
		myRigidbody.velocity = Vector3.up * inBounce;
		DeselectObject();
	}

	public void SlowForPickup() {
		// sqrMagnitude 7 is a speed of about 2.65; faster items are cut to a quarter, so speed 8
		// becomes 2.
		if ( myRigidbody.velocity.sqrMagnitude > 7f ) {
			myRigidbody.velocity *= 0.25f;
		}
	}

	public virtual bool CanBePickedupBy( Combatant_Base inChar ) {
		return CanBePickedUp();
	}

	public virtual bool CanBePickedUp() {
		if ( AmMenuObject ) return true;
		return ( !amUnreachable && amPickupable && !ReturnAmOwned() );
	}

	public virtual bool ReturnAmOffHandHeld() {
		return ( false );
	}

	public bool AmAtRest() {
		// Kinematic, slower than about 2.65 or flagged resting counts as still, but only after the
		// 10 timer from the last drop is reached.
		return ( myRigidbody.isKinematic || ( myRigidbody.velocity.sqrMagnitude < 7f || amResting ) ) && PriteVan.ScaledTimerFrameReached( myFrame_Dropped, 10f );
	}

	//	Returns true if the weapon is owned and its owner is not the provided character
	public bool ReturnAmOwned( Combatant_Base inChecker ) {
		return ( ReturnAmOwned() && myOwner != inChecker );
	}

	//	Returns true if the weapon is owned and its owner has not been killed
	public bool ReturnAmOwned() {
		// An owner that has run its kill is treated as no owner, so CanBePickedUp stops counting
		// the item as owned.
		return ( myOwner && !myOwner.HaveRunKillMe );
	}

	public virtual void AddBonusesOnEquip( Combatant_Base inChar , bool noBonusBuffs ) {
	}
	public virtual void RemoveBonusesOnUnequip( Combatant_Base inChar ) { }

	public virtual Transform ReturnPickupObject() {
		return transform;
	}

	public override void Select_Assign( Controller_Player.SelectionTypes inType , Controller_Player.SelectionColors inColorIndex , Combatant_Base inUser ) {
		if ( inType == Controller_Player.SelectionTypes.Item ) {
			Select_AssignNameAndIcons( inUser );
		}
		base.Select_Assign( inType , inColorIndex , inUser );
	}

	public virtual bool Select_AssignNameAndIcons( Combatant_Base inUser ) {
		// While the HUD is locked no popup is made and false is returned; otherwise the popup is
		// kept so Deselect_Unassign can end it.
		if ( UI_Game.HudLocked() ) return false;

		//	Name Popup
		myNamePopup = ( Popup.Popup_Name ) UI_Popup.CreatePopup( UI_Popup.PopupType.Name , myTransform , myRoom , null , ReturnPopupName() , -1 , inSizeMod: 1f , globalDirMod: Vector3.down * 0.25f );

		return true;
	}

	protected override void Deselect_Unassign() {
		if ( myNamePopup ) {
			myNamePopup.EndPopup();
		}
		base.Deselect_Unassign();
	}

	protected virtual string ReturnPopupName() {
		return myData.amRegistered ? "<color=#FFBB00>" + myData.myNameShort + "</color>" : myData.myNameShort;
	}

	public override string Return_UseDescript() {
		return "<color=#999999>+</color>" + myData.myName;
	}

	public override Material ReturnDefaultSelectionMaterial( int inColorIndex , Combatant_Base inUser ) {
		// The card is loaded by name once into a static shared by all items; inColorIndex must be
		// a valid index into its Materials.
		if ( !selectionMaterials_Item ) {
			selectionMaterials_Item = StatCard_Base.ReturnCardByName<StatCard_Textures>( "UI_Selection_Items" );
		}
		return selectionMaterials_Item.Materials[inColorIndex];
	}

	public virtual void SetAsMenuObject( Item_Data inData ) {
		inData.AssignLinkedDummyItem( this );
		AmMenuObject = true;
		AmSecondaryObject = true;
		gameObject.AddComponent<MenuItemPostInit>();
		// Only colliders on the root object are disabled; child animated textures and particle
		// systems switch to unscaled time so they animate independently of the game's time scale.
		foreach ( Collider c in GetComponents<Collider>() ) {
			c.enabled = false;
		}
		foreach ( Effect_AnimateOffsetTexture item in GetComponentsInChildren<Effect_AnimateOffsetTexture>() ) {
			item.IgnoreTimeScale();
		}
		foreach ( ParticleSystem item in GetComponentsInChildren<ParticleSystem>() ) {
			ParticleSystem.MainModule foo = item.main;
			foo.useUnscaledTime = true;
		}
	}

	public void SetAsSecondaryObject() {
		AmSecondaryObject = true;
	}

	/// <summary>
	/// Lives for one frame: Awake hides the room renderer enablers, and the first LateUpdate moves
	/// the object to UI layers, restores the enablers, links them to the parent menu camera and
	/// removes itself.
	/// </summary>
	public class MenuItemPostInit : MonoBehaviour {
		Camera linkedCam;
		Effect_Room_RendererEnabler[] foundRenderers;

		void Awake() {
			foundRenderers = GetComponentsInChildren<Effect_Room_RendererEnabler>( true );
			//	Remove renderers that are innately disabled
			for ( int i = 0 ; i < foundRenderers.Length ; i++ ) {
				if ( !foundRenderers[i].enabled ) {
					foundRenderers[i] = null;
				}
				else {
					//	Disable the enabler for its initial frame to prevent flickering
					foundRenderers[i].enabled = false;
				}
			}
		}

		void LateUpdate() {
			UI_Character.SetLayersToUI( gameObject );
			//	Enable all renderers after 1 frame to remove flickering
			for ( int i = 0 ; i < foundRenderers.Length ; i++ ) {
				if ( foundRenderers[i] ) {
					foundRenderers[i].enabled = true;
					foundRenderers[i].DoNotRegisterToRoom = true;
					foundRenderers[i].distanceDisableMultiplier = 0f;

					//	Register the renderer to the menu camera
					linkedCam = linkedCam ?? GetComponentInParent<Camera>();
					foundRenderers[i].LinkMenuCamera( linkedCam );
				}
			}
			Destroy( this );
		}
	}
}
