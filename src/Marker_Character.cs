/*
 * Sets out, as inspector fields, who a spawned character is and how it starts. This covers its
 * identity, controller and serial, and its held, stowed, thrown and worn gear and keycard. It also
 * lists traits, behaviors, skills and modules to add or remove, and spawn flags. The faction,
 * alertness and chatter settings come from Marker_DataAssigner.
 */
using System.Collections.Generic;
using UnityEngine;

public class Marker_Character : Marker_DataAssigner
{
	/// <summary>
	/// A stock character by its card name, "__" standing for a space; MadCard, when set, is looked up first.
	/// </summary>
	public enum CharacterList
	{
		/// <summary>
		/// Specter is the only stock character this enum lists.
		/// </summary>
		Specter
	}

	public string MadCard = "";
	public CharacterList Character;
	public Controller_Base.ControllerType Controller;
	public string CustomName = "";
	public string AssignSerialNumber = "";

	[Header("Equipment")]
	public bool ClearDefaultWeapons;
	public string Held_R = "";
	public string Held_L = "";
	public string Stow_R = "";
	public string Stow_L = "";
	public string Thrown = "";
	public string[] Worn = new string[0];
	public string Keycard = "";

	[Header("Traits & Behaviors")]
	public List<TraitList> AddTraits = new List<TraitList>();
	public List<TraitList> RemoveTraits = new List<TraitList>();
	public List<BehaviorList> AddBehaviors = new List<BehaviorList>();
	public List<BehaviorList> RemoveBehaviors = new List<BehaviorList>();
	public List<SkillsList> RemoveSkills = new List<SkillsList>();
	public List<string> AddModules = new List<string>();

	[Header("Spawn")]
	public ProxyObj_Door SpawnFromDoor;
	public bool AmEssential;
	public bool FixedInPlace;
	public bool ToPlayerSquad;
	public bool PermanentSquadmate;
	public bool AmInvincible;
}
