/*
 * Holds, as inspector data, one boss pattern: the line the boss says, module, behavior, trait and
 * bonus lists, a completion event named by string, and phase waypoints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BossPatternData_STP
{
	/// <summary>
	/// TextArea shows a one-to-three-line text box in the inspector.
	/// </summary>
	[TextArea(1, 3)] public string BossSays = "";
	public bool WipeModulesEachPattern;
	public List<string> ConstantModules = new List<string>();
	public List<string> RemoveModules = new List<string>();
	public List<string> PhaseModules = new List<string>();
	public List<string> OneShots = new List<string>();
	public List<BehaviorList> BehaviorAdd = new List<BehaviorList>();
	public List<BehaviorList> BehaviorRemove = new List<BehaviorList>();
	public List<TraitList> TraitAdd = new List<TraitList>();
	public List<TraitList> TraitRemove = new List<TraitList>();
	public List<BonusStats> PatternBonuses = new List<BonusStats>();
	/// <summary>
	/// A string here, where BossPatternData holds an Event_Ticket.
	/// </summary>
	public string CompletionEvent = "";
	public Marker_Waypoint[] PhaseWaypoints = new Marker_Waypoint[0];
}
