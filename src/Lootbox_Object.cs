/*
 * A lootbox that counts down and then bursts open. Init finds the room and starts the countdown,
 * or deletes the box if no room is found. Half a second before the burst, dodge AI is warned. At
 * the burst the box spawns ItemCount items drawn at random from ItemsToSpawn and flings its listed
 * parts off as debris. It then plays its effect and sound, applies its optional explosion and
 * destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Lootbox_Object : Mobile_Object
{
	public float SecondsUntilSplode = 2f;

	public GameObject SplodeEffect;

	[FMODUnity.EventRef]
	public string SplodeSFX;

	public List<Transform> PartsToDebrisOnDestroy = new List<Transform>();

	public StatCard_Explosion SplodeOnCreate;

	public List<StatCard_Item> ItemsToSpawn = new List<StatCard_Item>();

	public int ItemCount = 1;

	void Start()
	{
		// The generator calls Init right after instantiation, so Start only initializes boxes that
		// no spawner has set up yet.
		if ( !myRoom )
		{
			Init();
		}
	}

	public void Init()
	{
		Init_MobileObject();
		FindRoom();
		if ( !myRoom )
		{
			// Deactivated first, so the box does nothing more before the deferred destroy.
			gameObject.SetActive( false );
			Destroy( gameObject );
		}
		else
		{
			StartCoroutine( Countdown() );
		}
	}

	IEnumerator Countdown()
	{
		yield return new WaitForSeconds( SecondsUntilSplode - 0.5f );
		if ( SplodeOnCreate )
		{
			// Dodge AI is warned at the explosion range plus one unit.
			Hazard_DodgeAI.HandleGroupDodgePoint( myTransform.position, myRoom, SplodeOnCreate.Range + 1f );
		}
		yield return new WaitForSeconds( 0.5f );
		if ( myTransform.position.y < -1000f )
		{
			Destroy( gameObject );
		}
		// Items are drawn with replacement. Example: ItemCount 3 spawns three random cards. An
		// empty list spawns nothing.
		while ( ItemCount > 0 && ItemsToSpawn.Count > 0 )
		{
			GenerateItem( ItemsToSpawn.RandomElement() );
			ItemCount--;
		}
		foreach ( Transform tempT in PartsToDebrisOnDestroy )
		{
			Debris_Main tempDeb = tempT.gameObject.AddComponent<Debris_Main>().InitDebris( myRoom, Debris_Main.DebrisType.Destruction );
			if ( !tempDeb.myRigidbody )
			{
				tempDeb.myRigidbody = tempDeb.gameObject.AddComponent<Rigidbody>();
			}
			// Each part is lifted one unit and pushed mostly upward with force 35. It then decays
			// once it comes to rest.
			tempT.position = tempT.position + Vector3.up;
			tempDeb.myRigidbody.AddForce( ( Vector3.up * 3f + PriteVan.randVect() ).normalized * 35f );
			tempDeb.myRigidbody.AddTorque( PriteVan.randVect( 200 ), ForceMode.Impulse );
			tempDeb.DecayOnRest = true;
		}
		if ( SplodeEffect )
		{
			Instantiate( SplodeEffect, myTransform.position, Quaternion.LookRotation( myTransform.up ), myRoom.allDebris );
		}
		Audio_Manager.PlaySound( SplodeSFX, myTransform.position, 1f, myRoom );
		if ( SplodeOnCreate )
		{
			Bullet_Main.CreateAOE( myTransform.position, myTransform.up, SplodeOnCreate, myRoom, null );
		}
		enabled = false;
		Destroy( gameObject );
	}

	void GenerateItem( StatCard_Item inCard )
	{
		Item_Main tempItem = null;
		if ( inCard.ReturnIsType( typeof( StatCard_Collectible ) ) )
		{
			tempItem = Item_Collectible.GenerateCollectible( inCard as StatCard_Collectible, myTransform.position, myTransform.rotation, GetComponentInParent<Room_Main>() );
		}
		else if ( inCard.ReturnIsType( typeof( StatCard_Ammo ) ) )
		{
			tempItem = Item_Powerup_Ammo_OLD.GeneratePowerup( inCard as StatCard_Ammo, ( inCard as StatCard_Ammo ).DefaultPickupAmount, myTransform.position + Vector3.up, myTransform.rotation, GetComponentInParent<Room_Main>() );
			// Ammo is turned to face along the box's up direction.
			tempItem.myTransform.forward = myTransform.up;
		}
		else if ( inCard.ReturnIsType( typeof( StatCard_Weapon ) ) )
		{
			tempItem = Item_Held.CreateHeld( Catalog_Weapons.GenerateWeapon( (StatCard_Weapon)inCard ), myTransform.position + Vector3.up, myTransform.rotation, myRoom );
		}
		if ( tempItem && tempItem.myRigidbody )
		{
			// The direction is normalized, so every item leaves at speed 20, mostly upward.
			tempItem.myRigidbody.velocity = ( Vector3.up * 3f + PriteVan.randVect( 1 ) ).normalized * 20f;
			tempItem.myRigidbody.AddTorque( PriteVan.randVect( 150 ), ForceMode.Impulse );
		}
	}
}
