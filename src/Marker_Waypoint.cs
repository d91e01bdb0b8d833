/*
 * Waypoint marker that adds a category, a floating flag and forced links to other waypoints.
 */
using System;
using System.Collections.Generic;

public class Marker_Waypoint : Marker
{
	public enum MarkerType
	{
		Standard,
		Sniper,
		Spawn
	}

	public MarkerType Type;

	public bool Floating;

	public List<Marker_Waypoint> ForceConnect = new List<Marker_Waypoint>();
}
