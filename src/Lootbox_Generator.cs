/*
 * Spawns lootboxes from random spawn points into the room's debris container. SpawnBoxes starts a
 * coroutine that creates CreateCount random lootbox prefabs, one every TimeBetweenSpawn seconds.
 * Each box gets the item list and item count and is launched with randomized velocity and spin.
 * When all boxes are out, it records the drop time and can switch off a parent toggleable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Lootbox_Generator : Static_Object
{
	public List<Lootbox_Object> myLootboxes = new List<Lootbox_Object>();

	public List<StatCard_Item> ItemsToGive = new List<StatCard_Item>();

	public int ItemCountPerBox = 1;

	public int CreateCount = 5;

	public float TimeBetweenSpawn = 1;

	public bool DisableParentedToggleableOnFinish = false;

	/// <summary>
	/// Scaled scene time of the last finished drop. -1 means no drop yet; the arena subclass reads
	/// and writes it.
	/// </summary>
	protected float frame_LastDrop = -1;

	public List<Transform> SpawnFrom;

	public float BoxVelocity;

	[Range(0f, 1f)]
	public float BoxVelocityVary;

	[Range(0f, 1f)]
	public float BoxDirVary;

	private void Awake()
	{
		Init_StaticObject();
		FindRoom();
		if ( SpawnFrom == null || SpawnFrom.Count == 0 )
		{
			// Without spawn points, boxes come from this object's own transform.
			SpawnFrom = new List<Transform>() { transform };
		}
	}

	void Start()
	{
		// Drops spawn points that are null or destroyed.
		SpawnFrom.RemoveAll( o => !o );
	}

	void OnEnable()
	{

	}

	public void SpawnBoxes()
	{
		StartCoroutine( CreateBoxes() );
	}

	IEnumerator CreateBoxes()
	{
		// Disabling the component keeps a subclass's Update from starting another run. The
		// coroutine itself keeps running.
		enabled = false;
		for ( int i = 0; i < CreateCount; i++ )
		{
			Transform tempSpawnTransform = SpawnFrom.RandomElement();
			Lootbox_Object tempLootbox = Instantiate( myLootboxes.RandomElement().gameObject, tempSpawnTransform.position, tempSpawnTransform.rotation, myRoom.allDebris ).GetComponent<Lootbox_Object>();
			tempLootbox.Init();
			// Every box shares the same list reference, not a copy.
			tempLootbox.ItemsToSpawn = ItemsToGive;
			tempLootbox.ItemCount = ItemCountPerBox;
			// Aims along forward, bent toward a random direction by BoxDirVary. At 0 the aim is
			// purely forward.
			tempLootbox.myRigidbody.velocity = myTransform.forward + Vector3.Lerp( Vector3.zero, PriteVan.randFacingVect(), BoxDirVary );
			// Example: BoxVelocityVary 0.5 and a random draw of 2 give a speed factor of 1.5 times
			// BoxVelocity.
			tempLootbox.myRigidbody.velocity *= BoxVelocity * Mathf.Lerp( 1f, PriteVan.randNum( 0, 2f ), BoxVelocityVary );
			tempLootbox.myRigidbody.AddTorque( PriteVan.randVect( 20 ), ForceMode.Impulse );
			yield return new WaitForSeconds( TimeBetweenSpawn );
		}
		// Recorded after the last wait, so drop timing counts from the end of a run.
		frame_LastDrop = Game_Manager.timeInSceneScaled;
		if ( DisableParentedToggleableOnFinish )
		{
			Toggleable_Main tempTog = this.GetComponentInParent<Toggleable_Main>();
			if ( tempTog )
			{
				tempTog.SetState( false );
			}
		}
		enabled = true;
	}
}
