/*
 * A waypoint route; GenerateReturnPath defaults to true and LoopPath to false.
 */
using System;
using UnityEngine;

[Serializable]
public class PatrolPath_STP
{
	public bool GenerateReturnPath = true;
	public bool LoopPath;
	public Marker_Waypoint[] PathPoints = new Marker_Waypoint[0];
}
