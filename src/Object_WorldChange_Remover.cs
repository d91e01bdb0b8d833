/*
 * Decides from the current career's world-change records and stage progress whether this object
 * may stay in the scene. If it may not, the object is deactivated and then either despawned
 * through its World_Object or destroyed. Awake and Start both run the check when a career exists
 * and the component is enabled, and alreadyChecked lets only the first completed run act.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class Object_WorldChange_Remover : Object_Remover
{
	[Tooltip("All of these must be TRUE in order to enable this object.")]
	public List<string> RequiredChanges = new List<string>();
	[Tooltip("If any of these are true, then this cannot be on.")]
	public List<string> ForbiddenChanges = new List<string>();
	public List<StatCard_Stage> RequiredStages = new List<StatCard_Stage>();
	public List<StatCard_Stage> ForbiddenStages = new List<StatCard_Stage>();
	public List<StatCard_Stage> PlayedStages = new List<StatCard_Stage>();

	[HideInInspector]
	public List<string> StagesRequired = new List<string>();
	[HideInInspector]
	public List<string> StagesForbidden = new List<string>();
	[HideInInspector]
	public List<string> StagesPlayed = new List<string>();

	[Header("NOTE: This only updates between Scenes, NOT when World Change updates.")]
	[Space(15)]
	[Tooltip("Ignore all conditions and let this object exist?")]
	public bool DebugModeOn;
	public bool DisableOnly;
	private bool alreadyChecked;

	void Awake()
    {
		if(Game_Manager.currentCareer != null && enabled)
		{
			RemoveMyObjects();
		}
    }

	void Start()
    {
		if (Game_Manager.currentCareer != null && enabled)
		{
			RemoveMyObjects();
		}
    }

	public void RemoveMyObjects()
	{
		// This return leaves alreadyChecked unset, so later calls also skip the check.
		if(alreadyChecked || (DebugModeOn && Debug.isDebugBuild))
		{
			return;
		}

		if (ReturnDisabled())
		{
			// Deactivation comes first, so the object is hidden even when DisableOnly keeps it
			// alive.
			gameObject.SetActive(false);
			World_Object myWO = GetComponent<World_Object>();
			if(myWO)
			{
				myWO.DeSpawnImmediate();
			}
			else if(!DisableOnly)
			{
				// With DisableOnly set and no World_Object, the object stays inactive instead.
				DestroyImmediate(gameObject);
			}
		}
		alreadyChecked = true;
	}

	/// <summary>
	/// Returns true at the first failed condition. With every list empty it returns false, so the
	/// object stays. Null entries in the stage-asset lists are skipped, but the string lists have
	/// no null check.
	/// </summary>
	bool ReturnDisabled()
	{
		for(int q = 0; q < RequiredChanges.Count; q++)
		{
			if (!Career_Data.CheckWorldChangeRecord(RequiredChanges[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < RequiredStages.Count; q++)
		{
			if (RequiredStages[q] && !Game_Manager.currentCareer.HaveBeatenStage(RequiredStages[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < ForbiddenChanges.Count; q++)
		{
			if (Career_Data.CheckWorldChangeRecord(ForbiddenChanges[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < ForbiddenStages.Count; q++)
		{
			if (ForbiddenStages[q] && Game_Manager.currentCareer.HaveBeatenStage(ForbiddenStages[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < PlayedStages.Count; q++)
        {
			// A played stage counts here even if it was never beaten.
			if (PlayedStages[q] && !Game_Manager.currentCareer.HavePlayedStage(PlayedStages[q]))
			{
				return true;
			}
        }

		for (int q = 0; q < StagesRequired.Count; q++)
		{
			if (!Game_Manager.currentCareer.HaveBeatenStage(StagesRequired[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < StagesForbidden.Count; q++)
		{
			if (Game_Manager.currentCareer.HaveBeatenStage(StagesForbidden[q]))
			{
				return true;
			}
		}

		for (int q = 0; q < StagesPlayed.Count; q++)
		{
			if (!Game_Manager.currentCareer.HavePlayedStage(StagesPlayed[q]))
			{
				return true;
			}
		}
		return false;
	}
}
