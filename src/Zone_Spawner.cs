/*
 * Area zone listing characters and squads to enable, with a spawn buffer that defaults to 10.
 */
using System.Collections.Generic;
using UnityEngine;

public class Zone_Spawner : AreaZone
{
	[Space(10f)] public List<Marker_Character> EnableCharacters = new List<Marker_Character>();
	public List<Marker_Squad> EnableSquads = new List<Marker_Squad>();
	public float SpawnBuffer = 10f;
}
