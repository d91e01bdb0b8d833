/*
 * Serializable mission definition holding rewards, a start gate of conditions, action lists for
 * the mission's lifecycle stages, and an array of acts that each carry their own objectives.
 */
using System;

[Serializable]
public class MissionCard
{
	[Serializable]
	public class MissionAct_JSON
	{
		public string Name;

		public string Description;

		public EventCard.Action_JSON[] Actions_Start;

		public EventCard.Action_JSON[] Actions_Completed;

		public MissionObjective_JSON[] Objectives;
	}

	[Serializable]
	public class MissionObjective_JSON
	{
		public string Name;

		public bool CanFail;

		public bool Hidden;

		public bool ShowProgress;

		/// <summary>
		/// Conditions and actions reuse the nested JSON shapes defined on EventCard, so missions
		/// and events share one format.
		/// </summary>
		public EventCard.Condition_JSON[] Conditions_Completed;

		public EventCard.Action_JSON[] Actions_Completed;
	}

	public string Filename;

	public string Type;

	public string Name;

	public string SerialNumber;

	public string Description;

	public bool ShowMission;

	public string EndText;

	public int XP;

	public int Cash;

	public EventCard.Condition_JSON[] Conditions_Start;

	public EventCard.Action_JSON[] Actions_Exists;

	public EventCard.Action_JSON[] Actions_Start;

	public EventCard.Action_JSON[] Actions_Success;

	public EventCard.Action_JSON[] Actions_Failure;

	/// <summary>
	/// Each act bundles its own start and completion actions with the objectives listed for that
	/// act.
	/// </summary>
	public MissionAct_JSON[] Acts;
}
