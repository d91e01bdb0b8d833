using System;

[Serializable]
public class WeaponLoadout_STP
{
	/// <summary>
	/// The stock loadout cards a modder can pick by name; Converter_Marker maps each to its card's display name.
	/// </summary>
	public enum LoadoutPools
	{
		Unarmed,
		Melee_ALL,
		Melee_HUGE,
		Melee_T2,
		Melee_T4,
		Melee_T6,
		Melee_T8,
		MERCs_T3,
		MERCs_T5,
		NEXUS_T5,
		NEXUS_T6_Melee,
		NEXUS_T7_Ranged,
		NEXUS_T8,
		Ranged_ALL,
		Ranged_T2_Pistol,
		Ranged_T3_Pistol,
		Ranged_T5_Pistol_Shot,
		Ranged_T5_SMG,
		Ranged_T7_SMG,
		Ranged_T8_Rifle,
		ROBOT_T3,
		Street_T2_Toughs,
		Street_T5_Hunters,
		Tools_T1,
		Tools_T3_MERC,
		Tools_T4_BANDIT,
		Tools_T6
	}

	public string MadCard = "";
	public LoadoutPools Loadout;
	public int Count;
}
