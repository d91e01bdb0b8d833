/*
 * Gives every spawning marker a faction, an alertness and a spawn switch. Two [Serializable]
 * nested classes let chatter and patrol settings show as nested groups in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What every spawning marker holds; Converter_Marker copies it onto a DataAssigner.
/// </summary>
public class Marker_DataAssigner : Marker
{
	/// <summary>
	/// Faction defaults to Any and SpawnEnabled to true.
	/// </summary>
	public Factions Faction = Factions.Any;
	public AI_Wakeup.AlertStatus Alertness;
	public bool SpawnEnabled = true;

	public ChatterParams Chatter;
	public PatrolParams_STP PatrolParams;

	[Serializable]
	public class ChatterParams
	{
		public string SpeakLine = "";
		public string AnimClip = "";
		public float SecondsDelay;
		public bool Narrative;
		public bool PlayInCombat;
	}

	[Serializable]
	public class PatrolParams_STP
	{
		public bool NeverWander;
		public bool FollowLeader;
		public List<PatrolPath_STP> PatrolPaths = new List<PatrolPath_STP>();
	}
}
