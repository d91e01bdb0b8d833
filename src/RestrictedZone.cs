/*
 * Area zone with a weapon-disable flag that defaults to on, and a list of destination doors.
 */
using System.Collections.Generic;
using UnityEngine;

public class RestrictedZone : AreaZone
{
	[Space(10f)] public bool DisableWeapons = true;

	[Space(10f)] public List<ProxyObj_Door> SendTo = new List<ProxyObj_Door>();
	public bool SendToClosest = true;
}
