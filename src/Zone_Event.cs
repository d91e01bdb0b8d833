using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A task zone placeholder; Converter_Marker replaces it with an Event_Area holding its tasks.
/// </summary>
public class Zone_Event : AreaZone
{
	[Space(10f)] public bool PlayerOnly;
	public string TaskEvent = "";
	public List<ZoneTask> Tasks = new List<ZoneTask>();

	[Serializable]
	public class ZoneTask : ProxyObj_Interact.TaskBase
	{
		public bool TrackPlayer;
		public string TrackSerialNumber = "";
		public Factions TrackFaction = Factions.None;
		public int Amount = 1;
		public string TimerName = "";
		public float TimerLength;
		public bool TrackOutsideArea;
		public bool DisplayTimer;
	}
}
