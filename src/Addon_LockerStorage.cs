using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Storage beside an interactive: its Contents are spawned into the locker at the stick points and
/// released when the locker opens (the interactive's Locker event, an event action or a boss).
/// </summary>
public class Addon_LockerStorage : World_Object
{
	public bool StartOpen;
	public bool StartSpawned = true;
	public int ExtraMags;
	public bool CloseOnEmpty;
	public bool RespawnOnClose;
	public bool DespawnPreviousOnRespawn;
	public bool WeapsonsAreQuest;
	public float ExpelForce;
	public float PowerupValue;
	public Transform[] ItemStickPoints = new Transform[] { };
	public Transform DropPoint;
	public List<StatCard_Item> Contents = new List<StatCard_Item>();
	public List<string> AssignedSerialNumbers = new List<string>();

	Interactive_Main myInteractive;
	List<Item_Main> storedItems = new List<Item_Main>();
	List<Item_Main> releasedItems = new List<Item_Main>();
	bool amOpen;

	void Awake()
	{
		Interactive_Base linked = GetComponent<Interactive_Base>();
		if (linked) { linked.LinkLocker(this); }
		myInteractive = GetComponent<Interactive_Main>();
	}

	void Start()
	{
		Init_WorldObject();
		FindRoom();
		if (StartSpawned) { RespawnContents(); }
		if (StartOpen) { OpenLockerInteractive(); }
	}

	void Update()
	{
		// Once every released item is taken or gone, a CloseOnEmpty locker shuts and may restock.
		if (!amOpen || !CloseOnEmpty || !releasedItems.TrueForAll(o => !o || o.myOwner)) { return; }
		ResetLockerAndInteractive();
		if (RespawnOnClose) { RespawnContents(); }
	}

	public void GiveItemsToLocker(params StatCard_Item[] inItems)
	{
		foreach (StatCard_Item item in inItems)
		{
			if (item) { Contents.Add(item); }
		}
	}

	/// <summary>
	/// Puts an existing item inside; it comes out with the rest when the locker opens, at once if it is open.
	/// </summary>
	public void GiveItemToLocker(Item_Main inItem)
	{
		if (!inItem) { return; }
		Transform stick = ItemStickPoints.Length > 0 ? ItemStickPoints[storedItems.Count % ItemStickPoints.Length] : myTransform ? myTransform : transform;
		inItem.myTransform.position = stick.position;
		inItem.myTransform.rotation = stick.rotation;
		inItem.SetFrozen(true);
		storedItems.Add(inItem);
		if (amOpen) { GenerateLoot(true); }
	}

	public void RespawnContents()
	{
		if (DespawnPreviousOnRespawn)
		{
			foreach (Item_Main item in releasedItems) { if (item && !item.myOwner) { item.DeSpawn(); } }
			releasedItems.Clear();
		}
		foreach (Item_Main item in storedItems) { if (item) { item.DeSpawn(); } }
		storedItems.Clear();

		Room_Main room = myRoom ? myRoom : GetComponentInParent<Room_Main>();
		for (int i = 0; i < Contents.Count; i++)
		{
			Item_Main item = Item_DataAssigner.Create_Item(Contents[i], room, transform.position, transform.rotation);
			if (!item) { continue; }
			if (ExtraMags > 0 && item as Item_Held) { (item as Item_Held).GiveMags(ExtraMags); }
			if (PowerupValue > 0 && item as Item_Powerup) { (item as Item_Powerup).myAmount = Mathf.RoundToInt(PowerupValue); }
			if (i < AssignedSerialNumbers.Count) { item.SetSerialNumber(AssignedSerialNumbers[i]); }
			GiveItemToLocker(item);
		}
	}

	/// <summary>
	/// Opens the locker and lets its items out, pushed through the drop point when expelled.
	/// </summary>
	public void GenerateLoot(bool inExpel)
	{
		amOpen = true;
		if (storedItems.Count == 0 && releasedItems.Count == 0) { RespawnContents(); }

		Transform exit = DropPoint ? DropPoint : transform;
		foreach (Item_Main item in storedItems)
		{
			if (!item) { continue; }
			item.SetFrozen(false);
			if (DropPoint) { item.myTransform.position = DropPoint.position; }
			item.ItemDrop(myRoom);
			if (inExpel && ExpelForce > 0 && item.myRigidbody) { item.myRigidbody.AddForce(exit.forward * ExpelForce, ForceMode.VelocityChange); }
			if (WeapsonsAreQuest) { item.QuestObject_Assign(); }
			releasedItems.Add(item);
		}
		storedItems.Clear();
	}

	public void OpenLockerInteractive()
	{
		if (myInteractive) { myInteractive.ToggleAnimatorBool(true); }
		GenerateLoot(true);
	}

	/// <summary>
	/// Closes the locker and despawns what is still inside; Contents stay for the next respawn.
	/// </summary>
	public void ResetLockerAndInteractive()
	{
		amOpen = false;
		foreach (Item_Main item in storedItems) { if (item) { item.DeSpawn(); } }
		storedItems.Clear();
		releasedItems.RemoveAll(o => !o || o.myOwner);
		if (myInteractive) { myInteractive.ToggleAnimatorBool(false); }
	}

	public bool LockerContainsItems()
	{
		storedItems.RemoveAll(o => !o);
		return storedItems.Count > 0;
	}

	public bool ReturnLockerOpen()
	{
		return amOpen;
	}
}
