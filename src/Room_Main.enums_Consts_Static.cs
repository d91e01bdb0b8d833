/*
 * Declares the cave-in cause kinds, the shared registry of rooms and the batch size used by
 * BuildNodeNetwork.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Room_Main
{
	public enum CaveInEvent
	{
		None,
		MagSlam,
		BigSplode,
		AnySplode
	}

	public static HashSet<Room_Main> allRooms = new HashSet<Room_Main>();

	private static readonly int nodeLoops = 1;
}
