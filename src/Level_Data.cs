/*
 * Keeps a static registry of levels, each holding a prefab loaded from Resources by path when the
 * level is added.
 */
using UnityEngine;
using System.Collections.Generic;


public class Level_Data
{
	public GameObject myPrefab;
	public static List<Level_Data> allLevels = new List<Level_Data>();
	public static void ClearAllLevels()
	{
		allLevels = new List<Level_Data>();
	}

	public static Level_Data addLevel(string inPrefab)
	{
		Level_Data newLevel = new Level_Data();
		// A missing or non-GameObject asset leaves myPrefab null, but the entry is still added.
		newLevel.myPrefab = Resources.Load(inPrefab) as GameObject;
		allLevels.Add(newLevel);
		return newLevel;
	}

	public void addDoorTransition(string startDoor, string endDoor)
	{

	}
}
