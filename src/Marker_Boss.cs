/*
 * A character marker with boss patterns, a defeat speech and a StaggerDeath flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Marker_Boss : Marker_Character
{
	public List<BossPatternData_STP> AllPatterns = new List<BossPatternData_STP>();
	[TextArea(1, 3)] public string BossDefeatSpeech = "";
	public bool StaggerDeath;
}
