/*
 * Loads all StatCard_Stage assets under RootPath with Resources.LoadAll and casts each one.
 */
using UnityEngine;

public class Catalog_Missions {
	
	public static string RootPath = "Stats/Mission/";

	public static void DefineBaseMissions()
	{
		StatCard_Stage[] allMissions = System.Array.ConvertAll<Object, StatCard_Stage>(Resources.LoadAll(RootPath, typeof(StatCard_Stage)), (o) => { return o as StatCard_Stage; });
	}
}
