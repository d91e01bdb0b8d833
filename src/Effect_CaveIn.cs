/*
 * Registers itself with its room and hides on Awake. StartCaveIn shows it again and, if any
 * spawners are listed, has one picked at random create its item.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_CaveIn : Static_Object
{
	public List<Item_DataAssigner> SpawnItems = new List<Item_DataAssigner>();
	public int SpawnCount = 1;

	void Awake()
	{
		Init_StaticObject ();

		FindRoom ();
		myRoom.AddCavein (this);
		gameObject.SetActive (false);
	}

	public void StartCaveIn()
	{
		gameObject.SetActive (true);
		if (SpawnItems.Count > 0) 
		{
			Item_DataAssigner spawnMe = PriteVan.RandomElement (SpawnItems);
			spawnMe.CreateItem ();
		}
	}
}
